/*
 * Implements a clickable button sprite that picks one of sixteen ButtonState values and shows the
 * image that belongs to it. Mouse handlers and the Down, Lit, SupportsDownState and Enabled
 * setters change flags and then call UpdateState, which chooses a state and passes it to SetState.
 * SetState maps the state through StateToFrame and StateToFrameIndex and writes both results to
 * the inherited ProtectedFrame1 and ProtectedFrameIndex1. Images come either from sixteen
 * separately assigned SpriteFrame slots or from a FrameSet addressed by sixteen indexes, which the
 * SetIndexesFor methods fill with preset layouts. When OwnsFramesAndFrameSet is true, a replaced
 * or cleared slot disposes its old frame unless another slot still holds it. The nested MetaClass
 * is a factory whose @new overloads mirror the constructors.
 */
using System;
using System.Drawing;
using Color = System.Drawing.Color;

namespace BRITETIX.SpriteEngine1 {
    /// <summary>
    /// This class only decides which frame or index to show. The drawing itself, and the storage
    /// behind ProtectedFrame1, ProtectedFrameIndex1 and ProtectedFrameSet, are inherited.
    /// </summary>
    public class ButtonSprite : FrameBasedSpriteBase {
        public class MetaClass : FrameBasedSpriteBase.MetaClass {
            /// <summary>
            /// The constructor is protected internal, so outside code reaches the factory through
            /// Instance rather than creating its own copies.
            /// </summary>
            protected internal MetaClass() {}
            /// <summary>
            /// The new modifier hides the inherited Instance, so ButtonSprite.MetaClass.Instance
            /// gives this subclass's factory and not the base one.
            /// </summary>
            public new static ButtonSprite.MetaClass Instance {get {return instance;}}
            /// <summary>
            /// This is created once, when the type is initialised, and GetMetaClass returns this
            /// same object for every ButtonSprite.
            /// </summary>
            internal new static readonly ButtonSprite.MetaClass instance = new ButtonSprite.MetaClass();
            
            public override Type ActualType {get {return typeof(ButtonSprite);}}
            /// <summary>
            /// This overload and the next are declared virtual without override, so they are new at
            /// this level. They take the arguments of the frame-set-loading constructors.
            /// </summary>
            public virtual object @new(bool _OwnsFramesAndFrameSet, string FrameSetSourceFilename, int FramesWide, int FramesHigh, int _FrameCount, bool PostponeActualLoadingUntilFramesAreActuallyNeeded) {return new ButtonSprite(_OwnsFramesAndFrameSet, FrameSetSourceFilename, FramesWide, FramesHigh, _FrameCount, PostponeActualLoadingUntilFramesAreActuallyNeeded);}
            public virtual object @new(SpriteContainer _Parent, bool _OwnsFramesAndFrameSet, string FrameSetSourceFilename, int FramesWide, int FramesHigh, int _FrameCount, bool PostponeActualLoadingUntilFramesAreActuallyNeeded) {return new ButtonSprite(_Parent, _OwnsFramesAndFrameSet, FrameSetSourceFilename, FramesWide, FramesHigh, _FrameCount, PostponeActualLoadingUntilFramesAreActuallyNeeded);}
            /// <summary>
            /// The remaining overloads override the base factory signatures and return a
            /// ButtonSprite in place of the base type.
            /// </summary>
            public override object @new(SpriteContainer _Parent, bool _OwnsFramesAndFrameSet) {return new ButtonSprite(_Parent, _OwnsFramesAndFrameSet);}
            public override object @new(bool _OwnsFramesAndFrameSet) {return new ButtonSprite(_OwnsFramesAndFrameSet);}
            public override object @new(SpriteContainer _Parent) {return new ButtonSprite(_Parent);}
            public override object @new() {return new ButtonSprite();}
        }

        /// <summary>
        /// True whenever a frame set is assigned. This decides whether the frame setters or the
        /// index setters refresh the display.
        /// </summary>
        protected internal bool UsingFrameSet {get {return FrameSet != null;}}

        /// <summary>
        /// A frame counts as still in use if the base class says so or if any of the sixteen state
        /// slots holds it. This stops an owned frame shared by two states from being disposed when
        /// only one of those slots is replaced.
        /// </summary>
        protected override bool FrameStillInUse(SpriteFrame AFrame) {
            // The base class is asked first. If it still uses the frame, the slot checks are
            // skipped entirely.
            bool result = base.FrameStillInUse(AFrame);
            // From here result is true, so each match below returns true. Only a frame held by no
            // slot falls through to false.
            if (result) {return result;} result = true;
            // All sixteen slots are compared, including the Lit and Disabled ones. Any new frame
            // slot added to this class also needs a line here, or its frame could be disposed
            // while that slot still holds it.
            if (AFrame == UpFrame) {return result;}
            if (AFrame == DownFrame) {return result;}
            if (AFrame == LitUpFrame) {return result;}
            if (AFrame == LitDownFrame) {return result;}
            if (AFrame == UpOverFrame) {return result;}
            if (AFrame == DownOverFrame) {return result;}
            if (AFrame == LitUpOverFrame) {return result;}
            if (AFrame == LitDownOverFrame) {return result;}
            if (AFrame == UpMouseDownFrame) {return result;}
            if (AFrame == DownMouseDownFrame) {return result;}
            if (AFrame == LitUpMouseDownFrame) {return result;}
            if (AFrame == LitDownMouseDownFrame) {return result;}
            if (AFrame == UpDisabledFrame) {return result;}
            if (AFrame == DownDisabledFrame) {return result;}
            if (AFrame == LitUpDisabledFrame) {return result;}
            if (AFrame == LitDownDisabledFrame) {return result;}

            // Reached only when the base does not use the frame and no slot holds it.
            // DisposeOfFrameIfNotStillInUse can then release it.
            return false;
        }
        /// <summary>
        /// Base disposal runs first and the slots are cleared afterwards. Setting a slot to null
        /// calls its setter, which can call DisposeOfFrameIfNotStillInUse on the old frame when
        /// OwnsFramesAndFrameSet is true.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            // The slots are cleared only when disposing is true. On the other path the frame
            // fields are left as they are.
            if (disposing) {
                // Each assignment goes through the property setter. If the current state matches
                // the slot and no frame set is assigned, the setter also calls SetState, which
                // writes null to ProtectedFrame1 after base disposal has already run.
                UpFrame = null;
                DownFrame = null;
                LitUpFrame = null;
                LitDownFrame = null;
                UpOverFrame = null;
                DownOverFrame = null;
                LitUpOverFrame = null;
                LitDownOverFrame = null;
                UpMouseDownFrame = null;
                DownMouseDownFrame = null;
                LitUpMouseDownFrame = null;
                LitDownMouseDownFrame = null;
                UpDisabledFrame = null;
                DownDisabledFrame = null;
                LitUpDisabledFrame = null;
                LitDownDisabledFrame = null;
            }
        }
        
        /// <summary>
        /// The base stores the new value first, so UpdateState reads the updated Enabled. For
        /// example, disabling an unlit button with no down support moves it from Up to UpDisabled.
        /// </summary>
        protected override void SetEnabled(bool value) {
            base.SetEnabled(value);
            UpdateState();
        }

        /// <summary>
        /// The flag is set and the state updated before the base event, so handlers see the new
        /// State and frame.
        /// </summary>
        protected internal override void OnEnter(SpriteEngineMouseEventArgs e) {
            fMouseOver = true;
            UpdateState();
            base.OnEnter(e);
        }
        /// <summary>
        /// Leaving clears only fMouseOver. fMouseDown stays set, so a button left while pressed
        /// keeps a MouseDown state until OnMouseUp runs.
        /// </summary>
        protected internal override void OnLeave(SpriteEngineMouseEventArgs e) {
            fMouseOver = false;
            UpdateState();
            base.OnLeave(e);
        }
        /// <summary>
        /// fMouseDown is set even when the button is disabled. With SupportsDownState true,
        /// MouseDown is tested before Enabled, so a disabled button still shows a MouseDown state.
        /// Without down support, Enabled is tested first and the Disabled state stays.
        /// </summary>
        protected internal override void OnMouseDown(SpriteEngineMouseEventArgs e) {
            fMouseDown = true;
            UpdateState();
            base.OnMouseDown(e);
        }
        /// <summary>
        /// Clearing the flag lets UpdateState fall back to an Over or plain state, depending on
        /// whether the mouse is still over the button.
        /// </summary>
        protected internal override void OnMouseUp(SpriteEngineMouseEventArgs e) {
            fMouseDown = false;
            UpdateState();
            base.OnMouseUp(e);
        }
        /// <summary>
        /// Down is toggled before the base click handler runs, so click handlers already see the
        /// new Down value. Disabled buttons, and buttons without down state, never toggle.
        /// </summary>
        protected internal override void OnClick(SpriteEngineMouseEventArgs e) {
            if (Enabled) {
                if (fSupportsDownState && fClicksToggleDownProperty) {
                    // The assignment goes through the Down setter, so UpdateState runs at once.
                    // For example, a button that is Up and unlit becomes Down, or DownMouseDown if
                    // fMouseDown is still set.
                    Down = !Down;
                }
            }
            base.OnClick(e);
        }

        /// <summary>
        /// Every state change in this class ends here. This is the only place that writes fState
        /// and the only place that pushes a frame or index to the base class.
        /// </summary>
        protected internal void SetState(ButtonState value, bool AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred) {
            // The frame is only pushed to ProtectedFrameIndex1 and ProtectedFrame1 when the state
            // changes, unless the caller forces it. Callers that change the frame or index behind
            // the current state must pass true, or the old image stays on screen.
            if (fState != value || AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred) {
                // fState is updated before the two lookups. They read the new value only through
                // the parameter, so the order does not affect which frame is chosen.
                fState = value;
                // Both the index and the frame are always written, whichever source is in use. The
                // base class is expected to use the index with a frame set and the frame without
                // one.
                ProtectedFrameIndex1 = StateToFrameIndex(value);
                ProtectedFrame1 = StateToFrame(value);
            }
        }
        /// <summary>
        /// Without forcing, calling this with the current state does nothing. The constructor and
        /// the SetIndexesFor methods therefore pass true instead.
        /// </summary>
        protected internal void SetState(ButtonState value) {
            this.SetState(value, false);
        }

        /// <summary>
        /// Maps a state to its frame slot. An unknown state gives null.
        /// </summary>
        protected internal SpriteFrame StateToFrame(ButtonState AState) {
            SpriteFrame result;
            // The unlit cases come in pairs: mouse-down, plain, over and disabled, each in Up and
            // Down. Each state reads exactly the slot whose setter tests for that same state.
            switch (AState) {
                case ButtonState.UpMouseDown : 
                    result = UpMouseDownFrame;
                    break;
                case ButtonState.DownMouseDown : 
                    result = DownMouseDownFrame;
                    break;
                case ButtonState.Down : 
                    result = DownFrame;
                    break;
                case ButtonState.DownOver : 
                    result = DownOverFrame;
                    break;
                case ButtonState.Up : 
                    result = UpFrame;
                    break;
                case ButtonState.UpOver : 
                    result = UpOverFrame;
                    break;
                case ButtonState.DownDisabled : 
                    result = DownDisabledFrame;
                    break;
                case ButtonState.UpDisabled : 
                    result = UpDisabledFrame;
                    break;
                
                // Lit states read only their own slots and never fall back to the unlit ones. If
                // LitUpFrame is unset, LitUp gives null even when UpFrame is set.
                case ButtonState.LitUpMouseDown : 
                    result = LitUpMouseDownFrame;
                    break;
                case ButtonState.LitDownMouseDown : 
                    result = LitDownMouseDownFrame;
                    break;
                case ButtonState.LitDown : 
                    result = LitDownFrame;
                    break;
                case ButtonState.LitDownOver : 
                    result = LitDownOverFrame;
                    break;
                case ButtonState.LitUp : 
                    result = LitUpFrame;
                    break;
                case ButtonState.LitUpOver : 
                    result = LitUpOverFrame;
                    break;
                case ButtonState.LitDownDisabled : 
                    result = LitDownDisabledFrame;
                    break;
                case ButtonState.LitUpDisabled : 
                    result = LitUpDisabledFrame;
                    break;
                // Reached only by a ButtonState value outside the sixteen named ones, for example
                // an integer cast to the enum.
                default : 
                    result = null;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Maps a state to its index in the frame set. An unknown state gives 0.
        /// </summary>
        protected internal int StateToFrameIndex(ButtonState AState) {
            int result;
            // This has the same case layout as StateToFrame, so a state always picks the frame
            // slot and the index field with matching names.
            switch (AState) {
                case ButtonState.UpMouseDown : 
                    result = UpMouseDownFrameIndex;
                    break;
                case ButtonState.DownMouseDown : 
                    result = DownMouseDownFrameIndex;
                    break;
                case ButtonState.Down : 
                    result = DownFrameIndex;
                    break;
                case ButtonState.DownOver : 
                    result = DownOverFrameIndex;
                    break;
                case ButtonState.Up : 
                    result = UpFrameIndex;
                    break;
                case ButtonState.UpOver : 
                    result = UpOverFrameIndex;
                    break;
                case ButtonState.DownDisabled : 
                    result = DownDisabledFrameIndex;
                    break;
                case ButtonState.UpDisabled : 
                    result = UpDisabledFrameIndex;
                    break;
                
                // Lit states read their own index fields. The preset layouts give them the same
                // numbers as the unlit states, but a single property can set them apart.
                case ButtonState.LitUpMouseDown : 
                    result = LitUpMouseDownFrameIndex;
                    break;
                case ButtonState.LitDownMouseDown : 
                    result = LitDownMouseDownFrameIndex;
                    break;
                case ButtonState.LitDown : 
                    result = LitDownFrameIndex;
                    break;
                case ButtonState.LitDownOver : 
                    result = LitDownOverFrameIndex;
                    break;
                case ButtonState.LitUp : 
                    result = LitUpFrameIndex;
                    break;
                case ButtonState.LitUpOver : 
                    result = LitUpOverFrameIndex;
                    break;
                case ButtonState.LitDownDisabled : 
                    result = LitDownDisabledFrameIndex;
                    break;
                case ButtonState.LitUpDisabled : 
                    result = LitUpDisabledFrameIndex;
                    break;
                // A value of 0 is the first frame of the set, so an unknown state shows that frame
                // rather than nothing.
                default : 
                    result = 0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Picks one of sixteen states from four flags: Lit, SupportsDownState with Down,
        /// MouseDown, MouseOver and Enabled. When SupportsDownState is false, Down is ignored and
        /// only Up states are chosen, so a true Down does not show until SupportsDownState is set.
        /// </summary>
        protected internal void UpdateState(bool AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred) {
            if (Lit) {
                // With down support, MouseDown is checked before Enabled and before MouseOver. For
                // example, Lit, Down and pressed gives LitDownMouseDown, even while disabled.
                if (SupportsDownState) {
                    if (MouseDown) {
                        if (Down) {
                            SetState(ButtonState.LitDownMouseDown, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        } else {
                            SetState(ButtonState.LitUpMouseDown, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        }
                    } else if (Down) {
                        if (Enabled) {
                            if (MouseOver) {
                                SetState(ButtonState.LitDownOver, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                            } else {
                                SetState(ButtonState.LitDown, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                            }
                        } else {
                            SetState(ButtonState.LitDownDisabled, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        }
                    } else {
                        if (Enabled) {
                            if (MouseOver) {
                                SetState(ButtonState.LitUpOver, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                            } else {
                                SetState(ButtonState.LitUp, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                            }
                        } else {
                            SetState(ButtonState.LitUpDisabled, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        }
                    }
                } else {
                    // Without down support, Enabled is checked first, then MouseDown, then
                    // MouseOver. For example, Lit true, Enabled true, MouseDown true and MouseOver
                    // true gives LitUpMouseDown, because pressing outranks hovering.
                    if (Enabled) {
                        if (MouseDown) {
                            SetState(ButtonState.LitUpMouseDown, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        } else if (MouseOver) {
                            SetState(ButtonState.LitUpOver, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        } else {
                            SetState(ButtonState.LitUp, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        }
                    } else {
                        SetState(ButtonState.LitUpDisabled, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                    }
                }
            } else {
                // This mirrors the Lit branch above and differs only by picking the unlit state
                // names.
                if (SupportsDownState) {
                    if (MouseDown) {
                        if (Down) {
                            SetState(ButtonState.DownMouseDown, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        } else {
                            SetState(ButtonState.UpMouseDown, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        }
                    } else if (Down) {
                        if (Enabled) {
                            if (MouseOver) {
                                SetState(ButtonState.DownOver, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                            } else {
                                SetState(ButtonState.Down, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                            }
                        } else {
                            SetState(ButtonState.DownDisabled, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        }
                    } else {
                        if (Enabled) {
                            if (MouseOver) {
                                SetState(ButtonState.UpOver, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                            } else {
                                SetState(ButtonState.Up, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                            }
                        } else {
                            SetState(ButtonState.UpDisabled, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        }
                    }
                } else {
                    // The Down flag is not read in this branch. A button with fDown true but no
                    // down support shows Up, UpOver, UpMouseDown or UpDisabled.
                    if (Enabled) {
                        if (MouseDown) {
                            SetState(ButtonState.UpMouseDown, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        } else if (MouseOver) {
                            SetState(ButtonState.UpOver, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        } else {
                            SetState(ButtonState.Up, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                        }
                    } else {
                        SetState(ButtonState.UpDisabled, AlwaysUpdateUnderlyingFrameEvenIfNoChangeHasOccurred);
                    }
                }
            }
        }
        /// <summary>
        /// Most callers use this overload, which pushes the frame only when the chosen state
        /// differs from fState.
        /// </summary>
        protected internal void UpdateState() {
            this.UpdateState(false);
        }

        /// <summary>
        /// Every constructor chains here, so a new button starts with the three-frame layout: up 0,
        /// over 1, mouse-down 2. State is forced to refresh even though fState still holds its
        /// default.
        /// </summary>
        public ButtonSprite() {
            // Field initialisers have already run, so fClicksToggleDownProperty is true and every
            // other flag in this class is false. If the inherited Enabled is true, UpdateState
            // then picks Up, whose index in this layout is 0.
            SetIndexesForUpOverAndMouseDown();
            UpdateState(true);
        }
        /// <summary>
        /// Parent is assigned after the index layout and state are set up, so the sprite is fully
        /// initialised when it is attached.
        /// </summary>
        public ButtonSprite(SpriteContainer _Parent) : this() {
            Parent = _Parent;
        }
        /// <summary>
        /// No slots are filled yet, so setting ownership here disposes nothing. It only affects
        /// frames replaced later.
        /// </summary>
        public ButtonSprite(bool _OwnsFramesAndFrameSet) : this() {
            OwnsFramesAndFrameSet = _OwnsFramesAndFrameSet;
        }
        public ButtonSprite(SpriteContainer _Parent, bool _OwnsFramesAndFrameSet) : this() {
            Parent = _Parent;
            OwnsFramesAndFrameSet = _OwnsFramesAndFrameSet;
        }
        /// <summary>
        /// The frame set is loaded after this() has already set up indexes and state, and the
        /// sprite is then sized to one frame of the strip. No state refresh runs after the load.
        /// </summary>
        public ButtonSprite(SpriteContainer _Parent, bool _OwnsFramesAndFrameSet, string FrameSetSourceFilename, int FramesWide, int FramesHigh, int _FrameCount, bool PostponeActualLoadingUntilFramesAreActuallyNeeded) : this() {
            Parent = _Parent;
            OwnsFramesAndFrameSet = _OwnsFramesAndFrameSet;
            // Assigning through the FrameSet property makes UsingFrameSet true. From then on,
            // index setters refresh the display and frame setters do not.
            FrameSet = new FrameSet();
            // The filename, grid size, frame count and postpone flag go straight to LoadFromFile.
            // Index 0, written earlier for the Up state, already points into this set.
            FrameSet.LoadFromFile(FrameSetSourceFilename, FramesWide, FramesHigh, _FrameCount, PostponeActualLoadingUntilFramesAreActuallyNeeded);
            Width = FrameSet.FrameWidth;
            Height = FrameSet.FrameHeight;
        }
        /// <summary>
        /// This overload is the same as the one above, without a parent.
        /// </summary>
        public ButtonSprite(bool _OwnsFramesAndFrameSet, string FrameSetSourceFilename, int FramesWide, int FramesHigh, int _FrameCount, bool PostponeActualLoadingUntilFramesAreActuallyNeeded) : this() {
            // The frame set is assigned and loaded after ownership, as in the overload with a
            // parent, and the state is not refreshed afterwards.
            OwnsFramesAndFrameSet = _OwnsFramesAndFrameSet;
            FrameSet = new FrameSet();
            FrameSet.LoadFromFile(FrameSetSourceFilename, FramesWide, FramesHigh, _FrameCount, PostponeActualLoadingUntilFramesAreActuallyNeeded);
            Width = FrameSet.FrameWidth;
            Height = FrameSet.FrameHeight;
        }

        // frame types
        // +-------------------------+
        // | button type | sub type  |
        // |-------------+-----------+
        // | up          |           |
        // +-------------------------+
        // | down        |           |
        // +-------------------------+
        // | up          | lit       |
        // +-------------------------+
        // | down        | lit       |
        // +-------------------------+
        // | up          | over      |
        // +-------------------------+
        // | down        | over      |
        // +-------------------------+
        // | up          | lit, over |
        // +-------------------------+
        // | down        | lit, over |
        // +-------------------------+
        // | up          | mousedown |
        // +-------------------------+
        // | down        | mousedown |
        // +-------------------------+
        // | up          | lit, mdown|
        // +-------------------------+
        // | down        | lit,mdown |
        // +-------------------------+
        // | up          | disabled  |
        // +-------------------------+
        // | down        | disabled  |
        // +-------------------------+
        // | up          | lit, dis. |
        // +-------------------------+
        // | down        | lit, dis. |
        // +-------------------------+

        private bool fEnabled = true;
        /// <summary>
        /// These hold one frame per ButtonState and are used when no frame set is assigned. Only
        /// the matching property setters write them, so the ownership and disposal check lives in
        /// one place per slot.
        /// </summary>
        private SpriteFrame fUpFrame;
        private SpriteFrame fDownFrame;
        private SpriteFrame fUpOverFrame;
        private SpriteFrame fDownOverFrame;
        private SpriteFrame fUpMouseDownFrame;
        private SpriteFrame fDownMouseDownFrame;
        private SpriteFrame fUpDisabledFrame;
        private SpriteFrame fDownDisabledFrame;
        /// <summary>
        /// These are the Lit counterparts, selected only while Lit is true. Their frames still
        /// count in FrameStillInUse even when Lit is false.
        /// </summary>
        private SpriteFrame fLitUpFrame;
        private SpriteFrame fLitDownFrame;
        private SpriteFrame fLitUpOverFrame;
        private SpriteFrame fLitDownOverFrame;
        private SpriteFrame fLitUpMouseDownFrame;
        private SpriteFrame fLitDownMouseDownFrame;
        private SpriteFrame fLitUpDisabledFrame;
        private SpriteFrame fLitDownDisabledFrame;
        /// <summary>
        /// These are positions in the frame set, one per state. The SetIndexesFor methods write
        /// them directly, skipping the property setters, and then refresh the current state once.
        /// </summary>
        private int fUpFrameIndex;
        private int fDownFrameIndex;
        private int fUpOverFrameIndex;
        private int fDownOverFrameIndex;
        private int fUpMouseDownFrameIndex;
        private int fDownMouseDownFrameIndex;
        private int fUpDisabledFrameIndex;
        private int fDownDisabledFrameIndex;
        private int fLitUpFrameIndex;
        private int fLitDownFrameIndex;
        private int fLitUpOverFrameIndex;
        private int fLitDownOverFrameIndex;
        private int fLitUpMouseDownFrameIndex;
        private int fLitDownMouseDownFrameIndex;
        private int fLitUpDisabledFrameIndex;
        private int fLitDownDisabledFrameIndex;
        /// <summary>
        /// This starts at the enum's default value, so the constructor forces a refresh instead of
        /// relying on a change being detected.
        /// </summary>
        private ButtonState fState;
        /// <summary>
        /// fMouseOver and fMouseDown are written only by the mouse event overrides and are exposed
        /// read-only below.
        /// </summary>
        private bool fMouseOver;
        private bool fMouseDown;
        /// <summary>
        /// These three flags are written through their properties, and each property calls
        /// UpdateState.
        /// </summary>
        private bool fDown;
        private bool fLit;
        private bool fSupportsDownState;
        /// <summary>
        /// This defaults to true, so once SupportsDownState is set, clicks toggle Down unless this
        /// is turned off.
        /// </summary>
        private bool fClicksToggleDownProperty = true;

        /// <summary>
        /// Two-frame layout: 0 for every normal, over and disabled state, 1 for every mouse-down
        /// state. Lit and down variants share the same frames.
        /// </summary>
        public void SetIndexesForUpAndMouseDown() {
            fUpFrameIndex = 0;
            fDownFrameIndex = 0;
            fLitUpFrameIndex = 0;
            fLitDownFrameIndex = 0;
            fUpOverFrameIndex = 0;
            fDownOverFrameIndex = 0;
            fLitUpOverFrameIndex = 0;
            fLitDownOverFrameIndex = 0;
            // Every MouseDown variant shares index 1, so pressing shows the second frame whatever
            // Lit and Down are.
            fUpMouseDownFrameIndex = 1;
            fDownMouseDownFrameIndex = 1;
            fLitUpMouseDownFrameIndex = 1;
            fLitDownMouseDownFrameIndex = 1;
            fUpDisabledFrameIndex = 0;
            fDownDisabledFrameIndex = 0;
            fLitUpDisabledFrameIndex = 0;
            fLitDownDisabledFrameIndex = 0;
            // The current state is forced to refresh so the new index shows at once, even though
            // fState itself has not changed.
            SetState(fState, true);
        }
        /// <summary>
        /// Three-frame layout: 0 normal and over, 1 mouse-down, 2 disabled.
        /// </summary>
        public void SetIndexesForUpUpMouseDownAndDisabled() {
            fUpFrameIndex = 0;
            fDownFrameIndex = 0;
            fLitUpFrameIndex = 0;
            fLitDownFrameIndex = 0;
            fUpOverFrameIndex = 0;
            fDownOverFrameIndex = 0;
            fLitUpOverFrameIndex = 0;
            fLitDownOverFrameIndex = 0;
            fUpMouseDownFrameIndex = 1;
            fDownMouseDownFrameIndex = 1;
            fLitUpMouseDownFrameIndex = 1;
            fLitDownMouseDownFrameIndex = 1;
            // All four Disabled variants use 2. For example, a Lit, Down, disabled button with
            // down support shows frame 2.
            fUpDisabledFrameIndex = 2;
            fDownDisabledFrameIndex = 2;
            fLitUpDisabledFrameIndex = 2;
            fLitDownDisabledFrameIndex = 2;
            SetState(fState, true);
        }
        /// <summary>
        /// Three-frame layout: 0 normal and disabled, 1 over, 2 mouse-down.
        /// </summary>
        public void SetIndexesForUpOverAndMouseDown() {
            // This is the layout every constructor applies. Disabled states fall back to index 0,
            // so a disabled button looks like its normal up frame.
            fUpFrameIndex = 0;
            fDownFrameIndex = 0;
            fLitUpFrameIndex = 0;
            fLitDownFrameIndex = 0;
            fUpOverFrameIndex = 1;
            fDownOverFrameIndex = 1;
            fLitUpOverFrameIndex = 1;
            fLitDownOverFrameIndex = 1;
            fUpMouseDownFrameIndex = 2;
            fDownMouseDownFrameIndex = 2;
            fLitUpMouseDownFrameIndex = 2;
            fLitDownMouseDownFrameIndex = 2;
            fUpDisabledFrameIndex = 0;
            fDownDisabledFrameIndex = 0;
            fLitUpDisabledFrameIndex = 0;
            fLitDownDisabledFrameIndex = 0;
            SetState(fState, true);
        }
        /// <summary>
        /// Four-frame layout: 0 normal, 1 over, 2 mouse-down, 3 disabled.
        /// </summary>
        public void SetIndexesForUpOverMouseDownAndDisabled() {
            // This is the same as the previous layout plus a separate disabled image, so the set
            // needs at least four frames.
            fUpFrameIndex = 0;
            fDownFrameIndex = 0;
            fLitUpFrameIndex = 0;
            fLitDownFrameIndex = 0;
            fUpOverFrameIndex = 1;
            fDownOverFrameIndex = 1;
            fLitUpOverFrameIndex = 1;
            fLitDownOverFrameIndex = 1;
            fUpMouseDownFrameIndex = 2;
            fDownMouseDownFrameIndex = 2;
            fLitUpMouseDownFrameIndex = 2;
            fLitDownMouseDownFrameIndex = 2;
            fUpDisabledFrameIndex = 3;
            fDownDisabledFrameIndex = 3;
            fLitUpDisabledFrameIndex = 3;
            fLitDownDisabledFrameIndex = 3;
            SetState(fState, true);
        }
        /// <summary>
        /// Five-frame layout with down support. For example, up is 0, down is 1, up over is 2, down
        /// over is 3 and both mouse-downs are 4. Disabled reuses 0 and 1.
        /// </summary>
        public void SetIndexesForUpDownOverAndMouseDown() {
            fUpFrameIndex = 0;
            fDownFrameIndex = 1;
            fLitUpFrameIndex = 0;
            fLitDownFrameIndex = 1;
            fUpOverFrameIndex = 2;
            fDownOverFrameIndex = 3;
            fLitUpOverFrameIndex = 2;
            fLitDownOverFrameIndex = 3;
            // There is one pressed image for both Up and Down, and for both Lit variants.
            fUpMouseDownFrameIndex = 4;
            fDownMouseDownFrameIndex = 4;
            fLitUpMouseDownFrameIndex = 4;
            fLitDownMouseDownFrameIndex = 4;
            // Disabled states reuse the plain images: an UpDisabled button shows frame 0 and a
            // DownDisabled one shows frame 1.
            fUpDisabledFrameIndex = 0;
            fDownDisabledFrameIndex = 1;
            fLitUpDisabledFrameIndex = 0;
            fLitDownDisabledFrameIndex = 1;
            SetState(fState, true);
        }
        /// <summary>
        /// Seven-frame layout: the five above, plus 5 for up disabled and 6 for down disabled. Lit
        /// variants always match the unlit ones.
        /// </summary>
        public void SetIndexesForUpDownOverMouseDownAndDisabled() {
            fUpFrameIndex = 0;
            fDownFrameIndex = 1;
            fLitUpFrameIndex = 0;
            fLitDownFrameIndex = 1;
            fUpOverFrameIndex = 2;
            fDownOverFrameIndex = 3;
            fLitUpOverFrameIndex = 2;
            fLitDownOverFrameIndex = 3;
            fUpMouseDownFrameIndex = 4;
            fDownMouseDownFrameIndex = 4;
            fLitUpMouseDownFrameIndex = 4;
            fLitDownMouseDownFrameIndex = 4;
            // These are the only two indexes that differ from the five-frame layout. For example,
            // a Lit, Down, disabled button shows frame 6.
            fUpDisabledFrameIndex = 5;
            fDownDisabledFrameIndex = 6;
            fLitUpDisabledFrameIndex = 5;
            fLitDownDisabledFrameIndex = 6;
            // This forces the current state to be pushed again, so a change of layout shows even
            // when fState is unchanged.
            SetState(fState, true);
        }
        /// <summary>
        /// This passes the set and the size flag to the inherited ProtectedSetFrameSet. The method
        /// itself calls no SetState.
        /// </summary>
        public void SetFrameSet(FrameSet AFrameSet, bool _SetWidthAndHeightFromFrameSet) {
            ProtectedSetFrameSet(AFrameSet, _SetWidthAndHeightFromFrameSet);
        }
        /// <summary>
        /// Sizes the sprite from the current frame set through the inherited helper. This is the
        /// same sizing the loading constructors apply with FrameWidth and FrameHeight.
        /// </summary>
        public void SetWidthAndHeightFromFrameSet() {
            ProtectedSetWidthAndHeightFromFrameSet();
        }
        /// <summary>
        /// Returns the shared factory, typed as the base meta class so it fits the inherited
        /// signature.
        /// </summary>
        public override ColorControlSpriteContainer.MetaClass GetMetaClass() {return MetaClass.instance;}
        /// <summary>
        /// This hides an inherited FrameSet member and exposes the protected storage publicly.
        /// Assigning it switches UsingFrameSet but does not itself refresh the state.
        /// </summary>
        public new FrameSet FrameSet {
            get {return ProtectedFrameSet;}
            set {ProtectedFrameSet = value;}
        }
        public SpriteFrame UpFrame {
            get { return fUpFrame; }
            set {
                // Assigning the frame already held is a no-op, so that frame is neither refreshed
                // nor disposed.
                if (value != fUpFrame) {
                    SpriteFrame oldframe = fUpFrame;
                    fUpFrame = value;
                    // The displayed frame is only refreshed when no frame set is in use. With a
                    // frame set the index decides the image, so swapping a single frame does not
                    // affect the display.
                    if (fState == ButtonState.Up && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    // The old frame is only disposed after the new one is stored. This way
                    // FrameStillInUse no longer sees this slot, but it still sees any other slot
                    // that shares the same frame.
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        // Example: ownership is on and frame F sits in both UpFrame and
                        // UpOverFrame. Setting UpFrame to null keeps F, because FrameStillInUse
                        // finds it in UpOverFrame. Setting UpOverFrame to null afterwards hands F
                        // to disposal, unless the base still reports it as in use.
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        /// <summary>
        /// The Down-side slots are chosen only while SupportsDownState is true. Otherwise they are
        /// held and disposed like the others but never shown.
        /// </summary>
        public SpriteFrame DownFrame {
            get { return fDownFrame; }
            set {
                if (value != fDownFrame) {
                    SpriteFrame oldframe = fDownFrame;
                    fDownFrame = value;
                    if (fState == ButtonState.Down && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        /// <summary>
        /// This is refreshed immediately only while the state is UpOver, that is, hovered, not
        /// pressed, enabled, and either Down is false or down support is off.
        /// </summary>
        public SpriteFrame UpOverFrame {
            get { return fUpOverFrame; }
            set {
                if (value != fUpOverFrame) {
                    SpriteFrame oldframe = fUpOverFrame;
                    fUpOverFrame = value;
                    if (fState == ButtonState.UpOver && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        public SpriteFrame DownOverFrame {
            get { return fDownOverFrame; }
            set {
                if (value != fDownOverFrame) {
                    SpriteFrame oldframe = fDownOverFrame;
                    fDownOverFrame = value;
                    if (fState == ButtonState.DownOver && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        /// <summary>
        /// UpMouseDown is chosen both with and without down support, so this slot is shown on press
        /// for any unlit button that is not Down.
        /// </summary>
        public SpriteFrame UpMouseDownFrame {
            get { return fUpMouseDownFrame; }
            set {
                if (value != fUpMouseDownFrame) {
                    SpriteFrame oldframe = fUpMouseDownFrame;
                    fUpMouseDownFrame = value;
                    if (fState == ButtonState.UpMouseDown && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        /// <summary>
        /// With down support, DownMouseDown is chosen before Enabled is checked, so this frame also
        /// appears when a disabled button that is Down is pressed.
        /// </summary>
        public SpriteFrame DownMouseDownFrame {
            get { return fDownMouseDownFrame; }
            set {
                if (value != fDownMouseDownFrame) {
                    SpriteFrame oldframe = fDownMouseDownFrame;
                    fDownMouseDownFrame = value;
                    if (fState == ButtonState.DownMouseDown && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        /// <summary>
        /// UpDisabled is shown whenever Enabled is false and the button is unlit and not shown as
        /// Down. The one exception is a press under down support.
        /// </summary>
        public SpriteFrame UpDisabledFrame {
            get { return fUpDisabledFrame; }
            set {
                if (value != fUpDisabledFrame) {
                    SpriteFrame oldframe = fUpDisabledFrame;
                    fUpDisabledFrame = value;
                    if (fState == ButtonState.UpDisabled && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        public SpriteFrame DownDisabledFrame {
            get { return fDownDisabledFrame; }
            set {
                if (value != fDownDisabledFrame) {
                    SpriteFrame oldframe = fDownDisabledFrame;
                    fDownDisabledFrame = value;
                    if (fState == ButtonState.DownDisabled && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        /// <summary>
        /// Shown only while Lit is true. Turning Lit on from Up moves the state to LitUp, which
        /// reads this slot.
        /// </summary>
        public SpriteFrame LitUpFrame {
            get { return fLitUpFrame; }
            set {
                if (value != fLitUpFrame) {
                    SpriteFrame oldframe = fLitUpFrame;
                    fLitUpFrame = value;
                    if (fState == ButtonState.LitUp && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        /// <summary>
        /// As with the unlit Down slot, this is chosen only with down support and Down both true.
        /// </summary>
        public SpriteFrame LitDownFrame {
            get { return fLitDownFrame; }
            set {
                if (value != fLitDownFrame) {
                    SpriteFrame oldframe = fLitDownFrame;
                    fLitDownFrame = value;
                    if (fState == ButtonState.LitDown && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        /// <summary>
        /// This is refreshed on assignment only when no frame set is in use and the current state
        /// is LitUpOver.
        /// </summary>
        public SpriteFrame LitUpOverFrame {
            get { return fLitUpOverFrame; }
            set {
                if (value != fLitUpOverFrame) {
                    SpriteFrame oldframe = fLitUpOverFrame;
                    fLitUpOverFrame = value;
                    if (fState == ButtonState.LitUpOver && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        public SpriteFrame LitDownOverFrame {
            get { return fLitDownOverFrame; }
            set {
                if (value != fLitDownOverFrame) {
                    SpriteFrame oldframe = fLitDownOverFrame;
                    fLitDownOverFrame = value;
                    if (fState == ButtonState.LitDownOver && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        /// <summary>
        /// Without down support, a Lit enabled button that is pressed always shows this slot,
        /// whatever the Down flag is.
        /// </summary>
        public SpriteFrame LitUpMouseDownFrame {
            get { return fLitUpMouseDownFrame; }
            set {
                if (value != fLitUpMouseDownFrame) {
                    SpriteFrame oldframe = fLitUpMouseDownFrame;
                    fLitUpMouseDownFrame = value;
                    if (fState == ButtonState.LitUpMouseDown && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        public SpriteFrame LitDownMouseDownFrame {
            get { return fLitDownMouseDownFrame; }
            set {
                if (value != fLitDownMouseDownFrame) {
                    SpriteFrame oldframe = fLitDownMouseDownFrame;
                    fLitDownMouseDownFrame = value;
                    if (fState == ButtonState.LitDownMouseDown && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        /// <summary>
        /// Without down support, this is the state for every disabled Lit button.
        /// </summary>
        public SpriteFrame LitUpDisabledFrame {
            get { return fLitUpDisabledFrame; }
            set {
                if (value != fLitUpDisabledFrame) {
                    SpriteFrame oldframe = fLitUpDisabledFrame;
                    fLitUpDisabledFrame = value;
                    if (fState == ButtonState.LitUpDisabled && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        /// <summary>
        /// A Lit disabled button that is Down needs down support to reach this state, and it must
        /// not be pressed at the time.
        /// </summary>
        public SpriteFrame LitDownDisabledFrame {
            get { return fLitDownDisabledFrame; }
            set {
                if (value != fLitDownDisabledFrame) {
                    SpriteFrame oldframe = fLitDownDisabledFrame;
                    fLitDownDisabledFrame = value;
                    if (fState == ButtonState.LitDownDisabled && !UsingFrameSet) {
                        SetState(fState, true);
                    }
                    if (OwnsFramesAndFrameSet && oldframe != null) {
                        DisposeOfFrameIfNotStillInUse(oldframe);
                    }
                }
            }
        }
        public int UpFrameIndex {
            get { return fUpFrameIndex; }
            set {
                if (value != fUpFrameIndex) {
                    fUpFrameIndex = value;
                    // The index only matters when a frame set is in use. Without one, changing the
                    // index leaves the display alone.
                    if (fState == ButtonState.Up && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        /// <summary>
        /// No range check is made. Any int, including a negative one or one past the end of the
        /// set, is stored and later handed to ProtectedFrameIndex1 unchanged.
        /// </summary>
        public int DownFrameIndex {
            get { return fDownFrameIndex; }
            set {
                if (value != fDownFrameIndex) {
                    fDownFrameIndex = value;
                    if (fState == ButtonState.Down && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        /// <summary>
        /// Changing this while the button is hovered with a frame set assigned updates the image at
        /// once. Otherwise the new value shows the next time UpOver is entered.
        /// </summary>
        public int UpOverFrameIndex {
            get { return fUpOverFrameIndex; }
            set {
                if (value != fUpOverFrameIndex) {
                    fUpOverFrameIndex = value;
                    if (fState == ButtonState.UpOver && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        public int DownOverFrameIndex {
            get { return fDownOverFrameIndex; }
            set {
                if (value != fDownOverFrameIndex) {
                    fDownOverFrameIndex = value;
                    if (fState == ButtonState.DownOver && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        public int UpMouseDownFrameIndex {
            get { return fUpMouseDownFrameIndex; }
            set {
                if (value != fUpMouseDownFrameIndex) {
                    fUpMouseDownFrameIndex = value;
                    if (fState == ButtonState.UpMouseDown && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        public int DownMouseDownFrameIndex {
            get { return fDownMouseDownFrameIndex; }
            set {
                if (value != fDownMouseDownFrameIndex) {
                    fDownMouseDownFrameIndex = value;
                    if (fState == ButtonState.DownMouseDown && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        /// <summary>
        /// Example: with the seven-frame layout, setting this to 5 while the state is DownDisabled
        /// and a frame set is assigned pushes 5 at once. In any other state it waits until
        /// DownDisabled is next entered.
        /// </summary>
        public int DownDisabledFrameIndex {
            get { return fDownDisabledFrameIndex; }
            set {
                if (value != fDownDisabledFrameIndex) {
                    fDownDisabledFrameIndex = value;
                    if (fState == ButtonState.DownDisabled && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        public int UpDisabledFrameIndex {
            get { return fUpDisabledFrameIndex; }
            set {
                if (value != fUpDisabledFrameIndex) {
                    fUpDisabledFrameIndex = value;
                    if (fState == ButtonState.UpDisabled && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        /// <summary>
        /// The Lit index setters follow the same rule, and the preset layouts overwrite them along
        /// with the unlit ones.
        /// </summary>
        public int LitUpFrameIndex {
            get { return fLitUpFrameIndex; }
            set {
                if (value != fLitUpFrameIndex) {
                    fLitUpFrameIndex = value;
                    if (fState == ButtonState.LitUp && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        public int LitDownFrameIndex {
            get { return fLitDownFrameIndex; }
            set {
                if (value != fLitDownFrameIndex) {
                    fLitDownFrameIndex = value;
                    if (fState == ButtonState.LitDown && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        public int LitUpOverFrameIndex {
            get { return fLitUpOverFrameIndex; }
            set {
                if (value != fLitUpOverFrameIndex) {
                    fLitUpOverFrameIndex = value;
                    if (fState == ButtonState.LitUpOver && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        public int LitDownOverFrameIndex {
            get { return fLitDownOverFrameIndex; }
            set {
                if (value != fLitDownOverFrameIndex) {
                    fLitDownOverFrameIndex = value;
                    if (fState == ButtonState.LitDownOver && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        public int LitUpMouseDownFrameIndex {
            get { return fLitUpMouseDownFrameIndex; }
            set {
                if (value != fLitUpMouseDownFrameIndex) {
                    fLitUpMouseDownFrameIndex = value;
                    if (fState == ButtonState.LitUpMouseDown && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        public int LitDownMouseDownFrameIndex {
            get { return fLitDownMouseDownFrameIndex; }
            set {
                if (value != fLitDownMouseDownFrameIndex) {
                    fLitDownMouseDownFrameIndex = value;
                    if (fState == ButtonState.LitDownMouseDown && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        /// <summary>
        /// Only used when Lit, Down, down support and disabled all hold at once. In the seven-frame
        /// layout it starts at 6.
        /// </summary>
        public int LitDownDisabledFrameIndex {
            get { return fLitDownDisabledFrameIndex; }
            set {
                if (value != fLitDownDisabledFrameIndex) {
                    fLitDownDisabledFrameIndex = value;
                    if (fState == ButtonState.LitDownDisabled && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        public int LitUpDisabledFrameIndex {
            get { return fLitUpDisabledFrameIndex; }
            set {
                if (value != fLitUpDisabledFrameIndex) {
                    fLitUpDisabledFrameIndex = value;
                    if (fState == ButtonState.LitUpDisabled && UsingFrameSet) {
                        SetState(fState, true);
                    }
                }
            }
        }
        /// <summary>
        /// This is read-only and changes only through SetState, which is reached from UpdateState,
        /// the index layouts and the slot setters.
        /// </summary>
        public ButtonState State {
            get {return fState;}
        }
        /// <summary>
        /// This is true between OnEnter and OnLeave.
        /// </summary>
        public bool MouseOver {
            get {return fMouseOver;}
        }
        /// <summary>
        /// This is true between OnMouseDown and OnMouseUp. Leaving the sprite does not clear it.
        /// </summary>
        public bool MouseDown {
            get {return fMouseDown;}
        }
        /// <summary>
        /// Unlike the frame setters, these setters always recompute state even when the value is
        /// the same.
        /// </summary>
        public bool SupportsDownState {
            get {
                return fSupportsDownState;
            }
            set {
                // Turning this off while Down is true keeps fDown but moves the state to an Up
                // variant. Turning it back on shows the Down state again.
                fSupportsDownState = value;
                UpdateState();
            }
        }
        public bool Down {
            get {return fDown;}
            set {
                // This is not checked against SupportsDownState or Enabled here; only OnClick
                // checks those. Direct assignment always stores the value, though it shows only
                // with down support.
                fDown = value;
                UpdateState();
            }
        }
        public bool Lit {
            get {return fLit;}
            set {
                // Example: an unlit Up button becomes LitUp. Under every preset layout LitUp
                // shares Up's index, so with a frame set the image stays the same.
                fLit = value;
                UpdateState();
            }
        }
        /// <summary>
        /// Only read in OnClick. Changing it does not alter the current state.
        /// </summary>
        public bool ClicksToggleDownProperty {
            get { return fClicksToggleDownProperty; }
            set { fClicksToggleDownProperty = value; }
        }
        /// <summary>
        /// This hides an inherited member. It is read by the slot setters each time a frame is
        /// replaced, so changing it disposes nothing now and affects only later replacements.
        /// </summary>
        public new bool OwnsFramesAndFrameSet {
            get {return ProtectedOwnsFramesAndFrameSet;}
            set {ProtectedOwnsFramesAndFrameSet = value;}
        }
    }
}
