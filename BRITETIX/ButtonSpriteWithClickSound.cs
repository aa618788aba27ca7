/*
 * Adds a click sound to a sprite-engine button. On each click it finds the form hosting the sprite
 * engine and, when that form is a SimpleSpriteEngineApplicationForm, plays that form's
 * button-click sound from its sound store before running the base click handling. The constructors
 * only forward their arguments to ButtonSprite.
 */
using System.Windows.Forms;
using BRITETIX.SpriteEngine1;

namespace BRITETIX {
    public class ButtonSpriteWithClickSound : ButtonSprite {

        /// <summary>
        /// Each constructor passes its arguments unchanged to the matching ButtonSprite constructor
        /// and adds no state of its own.
        /// </summary>
        public ButtonSpriteWithClickSound() : base() { }
        public ButtonSpriteWithClickSound(SpriteContainer _Parent)
                : base(_Parent) {
        }

        public ButtonSpriteWithClickSound(bool _OwnsFramesAndFrameSet)
                : base(_OwnsFramesAndFrameSet) {
        }
        public ButtonSpriteWithClickSound(SpriteContainer _Parent, bool _OwnsFramesAndFrameSet)
                : base(_Parent, _OwnsFramesAndFrameSet) {
        }
        public ButtonSpriteWithClickSound(SpriteContainer _Parent, bool _OwnsFramesAndFrameSet,
                string FrameSetSourceFilename, int FramesWide, int FramesHigh, int _FrameCount,
                bool PostponeActualLoadingUntilFramesAreActuallyNeeded)
                : base(_Parent, _OwnsFramesAndFrameSet, FrameSetSourceFilename,
                FramesWide, FramesHigh, _FrameCount, PostponeActualLoadingUntilFramesAreActuallyNeeded) {
        }
        public ButtonSpriteWithClickSound(bool _OwnsFramesAndFrameSet,
                string FrameSetSourceFilename, int FramesWide, int FramesHigh, int _FrameCount,
                bool PostponeActualLoadingUntilFramesAreActuallyNeeded)
                : base(_OwnsFramesAndFrameSet, FrameSetSourceFilename,
                FramesWide, FramesHigh, _FrameCount, PostponeActualLoadingUntilFramesAreActuallyNeeded) {
        }


        /// <summary>
        /// The sound plays only when the sprite engine exists and its parent control is a
        /// SimpleSpriteEngineApplicationForm; the base handling runs in every case, after any
        /// sound.
        /// </summary>
        protected internal override void OnClick(SpriteEngineMouseEventArgs e) {
            if (SpriteEngine != null) {
                Control c = SpriteEngine.Parent;
                if (c != null) {
                    if (c is SimpleSpriteEngineApplicationForm) {
                        SimpleSpriteEngineApplicationForm myParentForm = (SimpleSpriteEngineApplicationForm)c;
                        myParentForm.SoundStore.Play(myParentForm.ButtonClickSoundName);
                    }
                }
            }
            base.OnClick(e);
        }
    }
}
