/*
 * A one-time timeline event that, on update, sets its sprite's frame index to NewFrameIndex, so a
 * timeline can switch an animated sprite to a chosen frame at a given time. Its nested MetaClass
 * singleton creates instances through @new.
 */
namespace BRITETIX.SpriteEngine1 {
	using System;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using BRITETIX.SpriteEngine1;

	using BRITETIX.SpriteEngine1.TimelineEvents;
	public class AnimatedSpriteBaseSetProtectedFrameIndexEvent : OneTimeSpriteEvent {
		// Fields
		private Int32 fNewFrameIndex;
		// Public Methods
		protected override void OnUpdate(SpriteTimeEventArgs e) {
                    // Sprites that are not AnimatedSpriteBase, and a null Sprite, are skipped. The
                    // base OnUpdate is not called, so handlers attached to UpdateEvent never run
                    // for this event.
                    if (Sprite is AnimatedSpriteBase)
                    {
                        (Sprite as AnimatedSpriteBase).ProtectedFrameIndex = fNewFrameIndex;
                    }
		}
		public override SpriteEngineEvent.MetaClass GetMetaClass() {
			return AnimatedSpriteBaseSetProtectedFrameIndexEvent.MetaClass.instance;
		}

		public AnimatedSpriteBaseSetProtectedFrameIndexEvent() {
		}

		// Properties
		public Int32 NewFrameIndex {
			get  {
				return fNewFrameIndex;
			}
			set {
				fNewFrameIndex = value;
			}
		}
			public new class MetaClass: OneTimeSpriteEvent.MetaClass{
				protected internal MetaClass():base(){}
				public static new MetaClass Instance {
					get {
						return instance;
					} }
				internal static new readonly MetaClass instance=new MetaClass();
				public override Type ActualType {
					get {
						return typeof(AnimatedSpriteBaseSetProtectedFrameIndexEvent);
					}
				} 
				public override Object @new(){
					return new AnimatedSpriteBaseSetProtectedFrameIndexEvent();
				}
			}
	} // AnimatedSpriteBaseSetProtectedFrameIndexEvent
} // namespace
