/*
 * A sprite that shows one image frame, with an optional transition that blends a first and a
 * second frame. GetFinalFrame1 and GetFinalFrame2 decide what each slot holds: with a frame set
 * they index into it, otherwise they return ProtectedFrame1 or ProtectedFrame2. Draw and
 * PointVisibleToMouse both go through these getters and use the transition state to choose a slot.
 * When the sprite owns its frames and frame set, replacing or clearing them disposes the old
 * objects. Dispose clears them through the properties for that reason, and the setters invalidate
 * so changes are redrawn.
 */
namespace BRITETIX.SpriteEngine1 {
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using BRITETIX.SpriteEngine1;

	public class FrameBasedSpriteBase : Sprite {
		// Images/Frames
		private FrameSet fProtectedFrameSet;
		private int fProtectedFrameIndex2;
		private int fProtectedFrameIndex1;
		private float fProtectedTransitionState;
		private FrameTransition.MetaClass fProtectedTransition;
		private SpriteFrame fProtectedFrame2;
		private SpriteFrame fProtectedFrame1;
		private Boolean fProtectedOwnsFramesAndFrameSet;
		protected override void Dispose(Boolean disposing) {
                    if (disposing == true)
                    {
				// Order matters when both slots hold the same frame. Clearing slot 1 leaves the
				// frame alone because slot 2 still uses it, and clearing slot 2 then disposes it
				// exactly once.
				ProtectedFrame1 = null;
				ProtectedFrame2 = null;
				ProtectedFrameSet = null;
			}
		}
		/// <summary>
		/// Compares by reference against both slots; virtual so subclasses can report further uses
		/// that should keep a frame alive.
		/// </summary>
		protected virtual Boolean FrameStillInUse(SpriteFrame AFrame) {
			Boolean Result = true;
			if (ProtectedFrame1 == AFrame)
				return Result;
			if (ProtectedFrame2 == AFrame)
				return Result;
			return false;
		}
		protected void DisposeOfFrameIfNotStillInUse(SpriteFrame AFrame) {
                    // Null is ignored. A frame still held in slot 1 or slot 2 is kept, so an
                    // object assigned to both slots is not disposed while one of them still needs
                    // it.
                    if (AFrame == null)
                    {
				return;
			}
			if (FrameStillInUse(AFrame)) {
				return;
			}
			AFrame.Dispose();
		}
		protected SpriteFrame GetFinalFrame1() {
			SpriteFrame Result;
			// With a frame set, ProtectedFrame1 is ignored. An index outside 0 to FrameCount-1
			// (for example 5 in a 5-frame set, or -1) yields null, and then nothing is drawn.
			if (ProtectedFrameSet != null) {
				Result = null;
				if (ProtectedFrameIndex1 >= 0 && ProtectedFrameIndex1 < ProtectedFrameSet.FrameCount) {
					Result = ProtectedFrameSet[ProtectedFrameIndex1];
				}
			}
			else {
				Result = ProtectedFrame1;
			}
			return Result;
		}
		protected SpriteFrame GetFinalFrame2() {
			SpriteFrame Result;
			if (ProtectedFrameSet != null) {
				Result = null;
				if (ProtectedFrameIndex2 >= 0 && ProtectedFrameIndex2 < ProtectedFrameSet.FrameCount) {
					Result = ProtectedFrameSet[ProtectedFrameIndex2];
				}
			}
			else {
				Result = ProtectedFrame2;
			}
			return Result;
		}
		protected void ProtectedSetFrameSet(FrameSet AFrameSet, Boolean _SetWidthAndHeightFromFrameSet) {
			// Assigning through ProtectedFrameSet disposes an owned previous set before the new
			// size is read. Invalidate runs even when the set is null or unchanged.
			ProtectedFrameSet = AFrameSet;
			if (ProtectedFrameSet != null) {
				if (_SetWidthAndHeightFromFrameSet)
					ProtectedSetWidthAndHeightFromFrameSet();
			}
			Invalidate(true);
		}
		/// <summary>
		/// Requires ProtectedFrameSet to be non-null. A set whose loading was postponed is loaded
		/// here, because its frame size is known only once it is loaded.
		/// </summary>
		protected void ProtectedSetWidthAndHeightFromFrameSet() {
			if (!ProtectedFrameSet.FrameWidthAndHeightKnown)
				ProtectedFrameSet.LoadNowFromFilenameIfNotAlreadyLoaded();
			Width = ProtectedFrameSet.FrameWidth;
			Height = ProtectedFrameSet.FrameHeight;
		}
		public FrameBasedSpriteBase() : base() {
			fProtectedTransition = null;
			fProtectedTransitionState = 0.0f;
		}
		public FrameBasedSpriteBase(SpriteContainer _Parent) : this() {
			Parent = _Parent;
		}
		public FrameBasedSpriteBase(Boolean _OwnsFramesAndFrameSet) : this() {
			fProtectedOwnsFramesAndFrameSet = _OwnsFramesAndFrameSet;
		}
		public FrameBasedSpriteBase(SpriteContainer _Parent, Boolean _OwnsFramesAndFrameSet) : this() {
			Parent = _Parent;
			fProtectedOwnsFramesAndFrameSet = _OwnsFramesAndFrameSet;
		}
		/// <summary>
		/// With a transition, the transition draws both final frames itself, using the state as its
		/// progress. Without one, the state is a switch: below 1.0 shows frame 1, and 1.0 or above
		/// shows frame 2 (0.99 still shows frame 1).
		/// </summary>
		public override void Draw(Graphics Graphics, Layer Layer) {
			SpriteFrame frameToUse;
			Image image;
			RectangleF destinationRectangle;
			Single red, green, blue, alpha;
			if (ProtectedTransition != null) {
				SpriteFrame frame1 = GetFinalFrame1();
				SpriteFrame frame2 = GetFinalFrame2();
				ProtectedTransition.SpriteDraw(this, Graphics, Layer, frame1, frame2, ProtectedTransitionState);
			} else {
				if (!(ProtectedTransitionState < 1.0F))
					frameToUse = GetFinalFrame2();
				else
					frameToUse = GetFinalFrame1();
				if (frameToUse != null) {
					image = frameToUse.Image;
					if (image != null) {
						// Draws at the origin, stretched to FinalWidth by FinalHeight, with each
						// colour channel and alpha multiplied by the sprite's absolute value and
						// the layer's.
						destinationRectangle = new RectangleF(0f, 0f, (float)FinalWidth, (float)FinalHeight);
						red = AbsoluteRed * Layer.Red;
						green = AbsoluteGreen * Layer.Green;
						blue = AbsoluteBlue * Layer.Blue;
						alpha = AbsoluteAlpha * Layer.Alpha;
						GraphicUtilities.DrawImage(Graphics, image, destinationRectangle, alpha, red, green, blue);
					}
				}
			}
		}
		public override Boolean PointVisibleToMouse(PointF SurfacePoint, Double LayerAlpha) {
			Boolean Result = false;
			Boolean useFrame1;
			// With a transition, hit testing switches frames at the halfway point, so a state
			// below 0.5 tests frame 1. Without one it uses the same 1.0 switch as Draw.
			if (ProtectedTransition != null)
				useFrame1 = ProtectedTransitionState < 0.5;
			else
				useFrame1 = ProtectedTransitionState < 1.0;
			SpriteFrame frameToUse;
			if (useFrame1)
				frameToUse = GetFinalFrame1();
			else
				frameToUse = GetFinalFrame2();
			if (frameToUse == null) {
				return Result;
			}
			if (frameToUse.IsEmpty) {
				return Result;
			}
			Image image = frameToUse.Image;
			// Non-bitmap images cannot be sampled per pixel, so any point over them counts as
			// visible, with no bounds check.
			if (!(image is Bitmap)) {
				Result = true;
				return Result;
			}
			Bitmap bitmap = (Bitmap)image;
			// Treats the point as relative to the sprite's top-left and scales it onto the bitmap.
			// For example, X 50 on a sprite 100 wide over a 200-pixel bitmap gives pixel 100.
			// Rounding can reach Width itself at the right edge, which the bounds check rejects.
			int x = (Int32)Math.Round((Double)(SurfacePoint.X / FinalWidth * bitmap.Width));
			int y = (Int32)Math.Round((Double)(SurfacePoint.Y / FinalHeight * bitmap.Height));
			if (x < 0 || x >= bitmap.Width || y < 0 || y >= bitmap.Height) {
				Result = false;
				return Result;
			}
			Color color = bitmap.GetPixel(x, y);
			// Color.A is on a 0–255 scale before scaling. For example, A 200 with sprite alpha 0.5
			// and layer alpha 1 gives 100, which is then compared with VisibleToMouseThreshold.
			Double alpha = (Double)(color.A * AbsoluteAlpha * LayerAlpha);
			return !(alpha < VisibleToMouseThreshold);
		}
		public override ColorControlSpriteContainer.MetaClass GetMetaClass() {
			return FrameBasedSpriteBase.MetaClass.instance;
		}
		protected SpriteFrame ProtectedFrame1 {
			get  {
				return fProtectedFrame1;
			}
			set {
				// Assigning the same frame does nothing. A different one disposes the previous
				// frame when owned and not still in slot 2, then invalidates; ProtectedFrame2
				// mirrors this.
				if (fProtectedFrame1 != value) {
					SpriteFrame oldValue = fProtectedFrame1;
					fProtectedFrame1 = value;
					if (fProtectedOwnsFramesAndFrameSet)
						DisposeOfFrameIfNotStillInUse(oldValue);
					Invalidate(true);
				}
			}
		}
		protected SpriteFrame ProtectedFrame2 {
			get  {
				return fProtectedFrame2;
			}
			set {
				if (fProtectedFrame2 != value) {
					SpriteFrame oldValue = fProtectedFrame2;
					fProtectedFrame2 = value;
					if (fProtectedOwnsFramesAndFrameSet)
						DisposeOfFrameIfNotStillInUse(oldValue);
					Invalidate(true);
				}
			}
		}
		protected Int32 ProtectedFrameIndex1 {
			get {
				return fProtectedFrameIndex1;
			}
			set {
				if (fProtectedFrameIndex1 != value) {
					fProtectedFrameIndex1 = value;
					Invalidate(true);
				}
			}
		}
		protected Int32 ProtectedFrameIndex2 {
			get {
				return fProtectedFrameIndex2;
			}
			set {
				if (fProtectedFrameIndex2 != value) {
					fProtectedFrameIndex2 = value;
					Invalidate(true);
				}
			}
		}
		protected FrameSet ProtectedFrameSet {
			get {
				return fProtectedFrameSet;
			}
			set {
				// Unlike frames, an owned old set is disposed with no in-use check.
				if (fProtectedFrameSet != value) {
					FrameSet oldValue = fProtectedFrameSet;
					fProtectedFrameSet = value;
					if (fProtectedOwnsFramesAndFrameSet && oldValue != null)
						oldValue.Dispose();
					Invalidate(true);
				}
			}
		}
		/// <summary>
		/// Changing this does not touch frames already assigned; it only decides whether later
		/// replacements dispose the old value.
		/// </summary>
		protected Boolean ProtectedOwnsFramesAndFrameSet {
			get  {
				return fProtectedOwnsFramesAndFrameSet;
			}
			set {
				fProtectedOwnsFramesAndFrameSet = value;
			}
		}
		protected FrameTransition.MetaClass ProtectedTransition {
			get  {
				return fProtectedTransition;
			}
			set {
				fProtectedTransition = value;
				Invalidate(true);
			}
		}
		protected internal Single ProtectedTransitionState {
			get  {
				return fProtectedTransitionState;
			}
			set {
				// Every write invalidates, even an unchanged value; Draw and PointVisibleToMouse
				// read it as a progress value or a slot switch.
				fProtectedTransitionState = value;
				Invalidate(true);
			}
		}

                        /// <summary>
                        /// The overloads taking the ownership flag are new virtual, so subclass
                        /// MetaClasses can override them; the other two override
                        /// Sprite.MetaClass's.
                        /// </summary>
                        public new class MetaClass : Sprite.MetaClass {
				protected internal MetaClass() : base() {
				}
			  public new static FrameBasedSpriteBase.MetaClass Instance {
			    get {
			      return instance;
			    }
			  }
			  internal new static readonly FrameBasedSpriteBase.MetaClass instance = new FrameBasedSpriteBase.MetaClass();
				public override Type ActualType {
					get {
						return typeof(FrameBasedSpriteBase);
					}
				}
				public new virtual Object @new(SpriteContainer _Parent, Boolean _OwnsFramesAndFrameSet) {
					return new FrameBasedSpriteBase(_Parent, _OwnsFramesAndFrameSet);
				}
				public new virtual Object @new(Boolean _OwnsFramesAndFrameSet) {
					return new FrameBasedSpriteBase(_OwnsFramesAndFrameSet);
				}
				public override Object @new(SpriteContainer _Parent) {
					return new FrameBasedSpriteBase(_Parent);
				}
				public override Object @new() {
					return new FrameBasedSpriteBase();
				}
			}
	} // FrameBasedSpriteBase
} // namespace
