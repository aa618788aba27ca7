/*
 * Extends the frame-based sprite with animation settings that subclasses reach through protected
 * properties: frames per second (10 by default), loop mode, ping-pong, a frame sequence, a frame
 * index and a timeline. Writing the frame index also writes the base class's first frame index,
 * which drawing and hit testing read. Changing it therefore redraws the sprite from another frame
 * of its frame set. A nested MetaClass singleton, returned by GetMetaClass, builds instances
 * through @new overloads that mirror the four constructors.
 */
namespace BRITETIX.SpriteEngine1 {
	using System;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using BRITETIX.SpriteEngine1;

	public class AnimatedSpriteBase : FrameBasedSpriteBase {
		private Boolean fProtectedAnimating;
		private Double fProtectedFramesPerSecond = 10;
		private LoopMode fProtectedLoopMode;
		private Boolean fProtectedPingPong;
		/// <summary>
		/// Starts as a one-element array holding frame 0, and the field is never reassigned, so the
		/// getter never returns null.
		/// </summary>
		private Int32[] fProtectedFrameSequence = new int[1];
		private Int32 fProtectedFrameIndex;
		private Timeline fProtectedTimeline;
		public override ColorControlSpriteContainer.MetaClass GetMetaClass() {
                    return AnimatedSpriteBase.MetaClass.instance;
		}
		public AnimatedSpriteBase() : base() { }
		public AnimatedSpriteBase(SpriteContainer _Parent) : base(_Parent) { }
		public AnimatedSpriteBase(Boolean _OwnsFramesAndFrameSet) : base(_OwnsFramesAndFrameSet) { }
		public AnimatedSpriteBase(SpriteContainer _Parent, Boolean _OwnsFramesAndFrameSet) : base(_Parent, _OwnsFramesAndFrameSet) { }

		protected Double ProtectedFramesPerSecond {
			get  {
				return fProtectedFramesPerSecond;
			}
			set {
				fProtectedFramesPerSecond = value;
			}
		}
		protected LoopMode ProtectedLoopMode {
			get  {
				return fProtectedLoopMode;
			}
			set {
				fProtectedLoopMode = value;
			}
		}
		protected Boolean ProtectedPingPong {
			get  {
				return fProtectedPingPong;
			}
			set {
				fProtectedPingPong = value;
			}
		}
		protected Boolean ProtectedAnimating {
			get  {
				return fProtectedAnimating;
			}
			// Setting this throws when no timeline has been assigned, so ProtectedTimeline must be
			// set first.
			set {
				if (fProtectedTimeline == null)
					throw new Exception("Animation cannot be started before a timeline is provided");
			}
		}
		protected Timeline ProtectedTimeline {
			get  {
				return fProtectedTimeline;
			} 
			set {
				fProtectedTimeline = value;
			}
		}
		protected Int32[] ProtectedFrameSequence {
			get  {
				return fProtectedFrameSequence;
			}
			 set {}
		}
		protected internal Int32 ProtectedFrameIndex {
			get {
				return fProtectedFrameIndex;
			} 
			// The sprite shows the frame of its frame set at this index.
			set {
				fProtectedFrameIndex = value;
				// Drawing and hit testing pick slot 1 by ProtectedFrameIndex1, so this forward is
				// what changes the visible frame; that setter invalidates only when the value
				// actually differs.
				ProtectedFrameIndex1 = value;
			}
		}
                        public new class MetaClass : FrameBasedSpriteBase.MetaClass {
				protected internal MetaClass() : base() {}
			  public new static AnimatedSpriteBase.MetaClass Instance {
			    get {
			      return instance;
			    }
			  }
			  /// <summary>
			  /// Declared with new, so this is a separate object from
			  /// FrameBasedSpriteBase.MetaClass.instance rather than a shared one.
			  /// </summary>
			  internal new static readonly AnimatedSpriteBase.MetaClass instance = new AnimatedSpriteBase.MetaClass();
				public override Type ActualType {
					get {
						return typeof(AnimatedSpriteBase);
					}
				}
				public override Object @new(SpriteContainer _Parent, Boolean _OwnsFramesAndFrameSet) {
					return new AnimatedSpriteBase(_Parent, _OwnsFramesAndFrameSet);
				}
				public override Object @new(Boolean _OwnsFramesAndFrameSet) {
					return new AnimatedSpriteBase(_OwnsFramesAndFrameSet);
				}
				public override Object @new(SpriteContainer _Parent) {
					return new AnimatedSpriteBase(_Parent);
				}
				public override Object @new() {
					return new AnimatedSpriteBase();
				}
			}
	} // AnimatedSpriteBase
} // namespace
