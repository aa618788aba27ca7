#nullable disable
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace BRITETIX.SpriteEngine1;

/// <summary>Sprites are drawing objects that exist in SpriteSpaces.</summary>
public abstract class Sprite : ColorControlSpriteContainer
{
	private double fHeight;
	/// <summary>Grants quick access to the sprite's height.</summary>
	public double Height
	{
		get => fHeight; 
		set
		{
			// Each geometry setter follows the same order. It invalidates the old area, drops the
			// cached transform, stores the value, then invalidates again. The second call
			// recomputes the area under the new geometry, so both the old and the new screen areas
			// get repainted. An equal value is ignored.
			if (fHeight != value)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fHeight = value;
				Invalidate(true);
			}
		}
	}

	private double fHeightScale = 1.0;
	/// <summary>A scaling factor applied to the sprite's clipping area. The sprite's final Height is Height times HeightScale</summary>
	public double HeightScale
	{
		get => fHeightScale;
		set
		{
			if (fHeightScale != value)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fHeightScale = value;
				Invalidate(true);
			}
		}
	}
	
	private double fWidth;
	/// <summary>Grants quick access to the sprite's width.</summary>
	public double Width 
	{
		get => fWidth; 
		set
		{
			if (fWidth != value)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fWidth = value;
				Invalidate(true);
			}
		}
	}

	private double fWidthScale = 1.0;
	/// <summary>A scaling factor applied to the sprite's clipping area. The Sprite's final Width is Width times WidthScale</summary>
	public double WidthScale
	{
		get => fWidthScale;
		set
		{
			if (fWidthScale != value)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fWidthScale = value;
				Invalidate(true);
			}
		}
	}


	/// <summary>Grants quick access to the sprite's bounding rectangle.</summary>
	public RectangleF Rectangle
	{
		// Width and Height here are the unscaled values; the scale factors are not applied.
		get => new((float)X, (float)Y, (float)Width, (float)Height);
		set
		{
			// One invalidation pair covers all four values, instead of the four pairs that setting
			// X, Y, Width and Height one by one would cause.
			if (fX != value.X || fY != value.Y || fWidth != value.Width || fHeight != value.Height)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fX = value.X;
				fY = value.Y;
				fWidth = value.Width;
				fHeight = value.Height;
				Invalidate(true);
			}
		}
	}

	/// <summary>Grants quick access to the sprite's x y coordinates.</summary>
	public PointF XY
	{
		get => new((float)X, (float)Y);
		set
		{
			if (fX != value.X || fY != value.Y)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fX = value.X;
				fY = value.Y;
				Invalidate(true);
			}
		}
	}

	/// <summary>The position of the sprite among the sprites of its parent. The value is limited to the range of valid indexes.</summary>
	public int ZOrder
	{
		get
		{
			int Index = 0;
			if(Parent != null)
			{
				Index = Parent.IndexOf(this);
			}
			return Index;
		}
		set
		{
			// With no parent there is no sibling list, so the setter does nothing and the getter
			// reports 0.
			if(Parent == null) return;

			// The value is clamped to 0 through SpriteCount - 1. For example, 7 among 3 siblings
			// becomes 2.
			if(value < 0)
			{
				value = 0;
			}
			int MaxZOrder = Parent.SpriteCount - 1;
			if(value > MaxZOrder)
			{
				value = MaxZOrder;
			}
			int CurrentIndex = Parent.IndexOf(this);
			Parent.ChangeSpriteIndex(CurrentIndex, value);
		}
	}

	/// <summary>The sprite engine of the sprite space that holds the sprite, if any.</summary>
	public SpriteEngine SpriteEngine
	{
		get
		{
			SpriteEngine Engine = null;
			if(this.SpriteSpace != null)
			{
				Engine = this.SpriteSpace.SpriteEngine;
			}
			return Engine;
		}
	}

	/// <summary>The nearest sprite space among the sprite's parents, if any.</summary>
	public SpriteSpace SpriteSpace
	{
		get
		{
			SpriteContainer Container = Parent;
			while(Container != null)
			{
				if(Container is SpriteSpace)
				{
					return (SpriteSpace)Container;
				}
				Container = Container.Parent;
			}
			return null;
		}
	}

	/// <summary>Describes whether all parent sprites of the sprite are visible.</summary>
	public bool ParentSpritesAreVisible
	{
		get
		{
			bool Result = true;
			if(Parent is Sprite)
			{
				Sprite ParentSprite = (Sprite)Parent;
				if(!ParentSprite.Visible)
				{
					return false;
				}
				Result = ParentSprite.ParentSpritesAreVisible;
			}
			return Result;
		}
	}

	/// <summary>The corners of the sprite's area transformed into sprite space.</summary>
	public PointF[] PositionInSpriteSpace
	{
		get
		{
			PointF[] Corners = new PointF[4];
			// The corners are the last pixel inside the area, so a 10 by 4 sprite gives corners
			// (0,0), (9,0), (9,3) and (0,3) before they are transformed.
			double Right = FinalWidth - 1;
			double Bottom = FinalHeight - 1;
			Corners[0].X = 0f;
			Corners[0].Y = 0f;
			Corners[1].X = (float)Right;
			Corners[1].Y = 0f;
			Corners[2].X = (float)Right;
			Corners[2].Y = (float)Bottom;
			Corners[3].X = 0f;
			Corners[3].Y = (float)Bottom;
			// The cached matrix is built on demand; every geometry setter leaves it null.
			if(SpriteSpaceTransformation == null)
			{
				UpdateSpriteSpaceTransformation(false);
			}
			SpriteSpaceTransformation.TransformPoints(Corners);
			return Corners;
		}
	}

	/// <summary>Describes whether the sprite is visible or not. A sprite will not be processed by the engine if it is not visible.</summary>
	private bool fVisible = true;
	public bool Visible
	{
		get => fVisible;
		set
		{
			// Only a repaint is requested, with false, so the area is invalidated even though the
			// sprite may now be hidden. The transform stays valid because visibility does not
			// change geometry.
			if (fVisible != value)
			{
				fVisible = value;
				Invalidate(false);
			}
		}
	}

	/// <summary>The X origin is a scaling factor applied to the sprite's width before sprite space transformations of the sprite are determined. The natural position of the sprite is left-edge-aligned and the flip sets it to right-edge-aligned. If flipped horizontally in this way, the width is negated which causes the points describing the sprite's area to be reversed, thereby flipping the sprite right to left around its left side.</summary>
	private double fXOrigin;
	public double XOrigin
	{
		get => fXOrigin;
		set
		{
			if (fXOrigin != value)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fXOrigin = value;
				Invalidate(true);
			}
		}
	}

	/// <summary>The Y origin is a scaling factor applied to the sprite's height before sprite space transformations of the sprite are determined. The natural position of a sprite is top-edge-aligned and the flip sets it to bottom-edge-aligned. If flipped vertically in this way, the height is negated which causes the points describing the sprite's area to be reversed, thereby flipping the sprite top to bottom around its top side.</summary>
	private double fYOrigin;
	public double YOrigin
	{
		get => fYOrigin;
		set
		{
			if (fYOrigin != value)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fYOrigin = value;
				Invalidate(true);
			}
		}
	}

	/// <summary>The X position of the sprite in 2D space. This is transformed according to the X origin and other transformations to establish the sprite's area.</summary>
	private double fX = 0.0;
	public double X 
	{
		get => fX; 
		set
		{
			if (fX != value)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fX = value;
				Invalidate(true);
			}
		}
	}

	/// <summary>The Y position of the sprite in 2D space. This is transformed according to the Y origin and other transformations to establish the sprite's area.</summary>
	private double fY = 0.0;
	public double Y
	{
		get => fY; 
		set
		{
			if (fY != value)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fY = value;
				Invalidate(true);
			}
		}
	}

	public double FinalHeight 
	{ 
		get => Height * HeightScale; 
	}

	public double FinalWidth 
	{ 
		get => Width * WidthScale; 
	}

	/// <summary>Describes whether the sprite can currently take part in mouse interaction.</summary>
	public bool MouseInteractable
	{
		get
		{
			SpriteEngine Engine = this.SpriteEngine;
			bool Result;
			if(Engine != null)
			{
				// A sprite outside an engine never takes part. Shared events also need the
				// engine-wide switch.
				Result = fMouseEventsRequired || (fSharedMouseEventsRequired && Engine.SharedMouseEventsEnabled);
			}
			else
			{
				Result = false;
			}
			return Result;
		}
	}

	/// <summary>The number of sprites directly above the sprite in its chain of parents.</summary>
	public int ParentSpriteCount
	{
		get
		{
			int Count = 0;
			SpriteContainer Container = Parent;
			while(Container != null)
			{
				// Counting stops at the first container that is not a sprite, such as the sprite
				// space itself.
				if(!(Container is Sprite))
				{
					return Count;
				}
				Count++;
				Container = Container.Parent;
			}
			return Count;
		}
	}

	/// <summary>The amount in degrees a sprite is to be rotated when drawn.</summary>
	private double fRotationAngle = 0.0;
	public double RotationAngle
	{
		get => fRotationAngle;
		set
		{
			if (fRotationAngle != value)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fRotationAngle = value;
				Invalidate(true);
			}
		}
	}

	/// <summary>The relative X position of the center of rotation around which the sprite will be rotated, if at all.</summary>
	private double fRotationCenterX = 0.0;
	public double RotationCenterX
	{
		get => fRotationCenterX;
		set
		{
			if (fRotationCenterX != value)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fRotationCenterX = value;
				Invalidate(true);
			}
		}
	}

	/// <summary>The relative Y position of the center of rotation around which the sprite will be rotated, if at all.</summary>
	private double fRotationCenterY = 0.0;
	public double RotationCenterY
	{
		get => fRotationCenterY;
		set
		{
			if (fRotationCenterY != value)
			{
				Invalidate(true);
				ClearSpriteSpaceTransformation(); 
				fRotationCenterY = value;
				Invalidate(true);
			}
		}
	}

	/// <summary>A region that can be used to limit the area in which child sprites are drawn.</summary>
	private Region fChildLimitingRegion;
	public Region ChildLimitingRegion
	{
		get => fChildLimitingRegion;
		set
		{
			// Storing a clone of the value isn't necessary because the region
			// is not referred to by anything other than the sprite, which disposes the one it
			// replaces.
			if (fChildLimitingRegion != null && fChildLimitingRegion != value)
				fChildLimitingRegion.Dispose();
			fChildLimitingRegion = value;
			Invalidate(true);
		}
	}

	/// <summary>Provides access to the sprite's transformation from sprite space to surface space.</summary>
	protected internal Matrix fSpriteSpaceTransformation;

	public Matrix SpriteSpaceTransformation
	{
		get => fSpriteSpaceTransformation; 
	}

	/// <summary>Specifies a sprite's name.  This is for informational purposes within the context of the sprite engine.</summary>
	private string fName;

	public string Name
	{
		get => fName;
		set => fName = value;
	}

	/// <summary>Specifies a sprite's tag.  This is for informational purposes within the context of the sprite engine.</summary>
	
	private object fTag;

	public object Tag
	{
		get => fTag;
		set => fTag = value;
	}

	/// <summary>Specifies whether the sprite raises any kind of mouse events.  If the sprite does raise mouse events, then regardless of whether parent sprites raise mouse events, the sprite can have its own events raised.  Any events this sprite might cause its parent sprites to raise depends on the parent sprite's interactions with the events raised by this sprite.</summary>
	
	private bool fMouseEventsRequired = true;

	public bool MouseEventsRequired
	{
		get => fMouseEventsRequired;
		set => fMouseEventsRequired = value;
	}

	/// <summary>Specifies whether the sprite requires shared mouse events in order to raise mouse events.  Shared mouse events are defined to be the mouse events that may be raised by any sprite.  For example, if a sprite must receive move events regardless of whether a parent or the sprite itself indicates that it requires mouse events, then this property may be set to true.  In this case, mouse moves will still be processed on behalf of the affected sprite, but no others.  This implies that there is a performance cost associated with shared mouse events.</summary>
	private bool fSharedMouseEventsRequired = false;

	public bool SharedMouseEventsRequired
	{
		get => fSharedMouseEventsRequired;
		set => fSharedMouseEventsRequired = value;
	}

	/// <summary>Specifies the effective percentage opacity of the alpha channel that must be passed by the mouse pointer to consider the sprite visible for mouse events.</summary>
	private double fVisibleToMouseThreshold = (1.0/255.0)*4.0;

	public double VisibleToMouseThreshold
	{
		get => fVisibleToMouseThreshold;
		set => fVisibleToMouseThreshold = value;
	}

	private bool fEnabled = true;

	/// <summary>Specifies whether the sprite should have its Process method called during SpriteEngine.Process calls.</summary>
	public bool Enabled
	{
		get => fEnabled;
		set => SetEnabled(value);
	}

	/// <summary>Updates the sprite's Enabled property.  Override this method if needed to process specialized Sprite descendants.</summary>
	protected virtual void SetEnabled(bool value)
	{
		// fEnabled is declared in the interface of the Sprite class.
		fEnabled = value;
	}

	/// <summary>Describes a sprite that exists in sprite space 2D coordinate space.</summary>
	public Sprite() : base() { }

	/// <summary>A constructor that throws an exception if called.  Use the default constructor to instantiate Sprite descendant classes.</summary>
	public Sprite(SpriteContainer _Parent) : base(_Parent)
	{
		// Construction with a parent is refused. Descendants must use the parameterless
		// constructor and be attached afterwards.
		throw new SpriteEngineException( "Descendants of the Sprite class should not call the base class's constructor where a parent SpriteContainer is passed as a parameter." );
	}

	/// <summary>Clears the sprite space transformation if it exists.</summary>
	internal void ClearSpriteSpaceTransformation()
	{
		if(fSpriteSpaceTransformation != null)
		{
			// The field is cleared before Dispose, so a reentrant read never sees a disposed
			// matrix.
			Matrix OldSpriteSpaceTransformation = fSpriteSpaceTransformation;
			fSpriteSpaceTransformation = null;
			OldSpriteSpaceTransformation.Dispose();
		}
	}

	/// <summary>Updates the sprite space transformation.</summary>
	internal virtual void UpdateSpriteSpaceTransformation( [DefaultParameterValue(false)] bool FullyUpdateChildren )
	{
		double Width, Height;
		PointF _Center = default;
		Sprite NewParentSprite = null;

		if(Parent != null && Parent is Sprite)
		{
			NewParentSprite = (Sprite)Parent;
			// The parent's matrix must exist before it is cloned below. Building it with false
			// only marks this sprite's siblings and children invalid, so it does not recurse back
			// into this call.
			if(NewParentSprite.SpriteSpaceTransformation == null)
			{
				NewParentSprite.UpdateSpriteSpaceTransformation(false);
			}
		}
		
		// The old matrix is disposed only after the parent is brought up to date. The field is
		// null until one of the two assignments below runs.
		ClearSpriteSpaceTransformation();

		if(NewParentSprite != null)
		{
			fSpriteSpaceTransformation = NewParentSprite.SpriteSpaceTransformation.Clone();
		}
		else
		{
			fSpriteSpaceTransformation = new Matrix();
		}

		Width = FinalWidth;
		Height = FinalHeight;
		// Moves the sprite so that the XOrigin fraction of its final width lands on X. With
		// FinalWidth 40 and XOrigin 1.0 the offset is X - 40, so the right edge sits at X; with
		// XOrigin 0 the left edge sits at X.
		double OffsetX = X + -Width * XOrigin;
		double OffsetY = Y + -Height * YOrigin;
		// Prepend applies the offset in the sprite's own coordinates, ahead of the parent's
		// transform cloned above, so a child's position is relative to its parent sprite.
		fSpriteSpaceTransformation.Translate((float)OffsetX, (float)OffsetY, MatrixOrder.Prepend);
		// The rotation center is a fraction of the final size. With FinalWidth 40, FinalHeight 20
		// and centers 0.5, 0.5 the sprite turns about (20, 10) in its own coordinates.
		_Center.X = (float)(Width * RotationCenterX);
		_Center.Y = (float)(Height * RotationCenterY);
		// Prepended after the translation, so the rotation happens in the sprite's local space,
		// before it is offset and before the parent's transform.
		fSpriteSpaceTransformation.RotateAt((float)RotationAngle, _Center, MatrixOrder.Prepend);

		// With true the whole subtree is rebuilt now. With false the children's matrices are
		// dropped and rebuilt lazily when they are next needed.
		if(FullyUpdateChildren)
		{
			UpdateChildSpriteSpaceTransformations();
		}
		else
		{
			MarkChildSpriteSpaceTransformationsAsInvalid();
		}
	}

	/// <summary>Calls UpdateSpriteSpaceTransformation for all child sprites of the current sprite.</summary>
	internal void UpdateChildSpriteSpaceTransformations()
	{
		int TopSpriteIndex;
		int SpriteIndex;

		if(SupportsContainment)
		{
			TopSpriteIndex = SpriteCount - 1;
			for(SpriteIndex = 0; SpriteIndex <= TopSpriteIndex; ++SpriteIndex)
			{
				this[SpriteIndex].UpdateSpriteSpaceTransformation(true);
			}
		}
	}
 
	/// <summary>Marks the sprite space transformation as being invalid.</summary>
	internal void MarkSpriteSpaceTransformationAsInvalid()
	{
		ClearSpriteSpaceTransformation();
		MarkChildSpriteSpaceTransformationsAsInvalid();
	}

	/// <summary>Calls MarkSpriteSpaceTransformationAsInvalid for all child sprites of the current sprite.</summary>
	internal void MarkChildSpriteSpaceTransformationsAsInvalid()
	{
		int TopSpriteIndex;
		int SpriteIndex;

		if(SupportsContainment)
		{
			TopSpriteIndex = SpriteCount - 1;
			for(SpriteIndex = 0; SpriteIndex <= TopSpriteIndex; ++SpriteIndex)
			{
				this[SpriteIndex].MarkSpriteSpaceTransformationAsInvalid();
			}
		}
	}

	/// <summary>Invalidates a sprite by telling the sprite engine to invalidate its area of the layer.</summary>
	public bool Invalidate(bool OnlyIfVisibleAndParentsVisible)
	{
		bool SpriteIsInSpriteEngine = (this.SpriteEngine != null);

		if(SpriteIsInSpriteEngine)
		{
				// Notify that the sprite is dirty.
			this.SpriteEngine.InvalidateSpriteArea(this, OnlyIfVisibleAndParentsVisible);
		}

		return SpriteIsInSpriteEngine;
	}

	/// <summary>Draws a sprite to a Graphics object.</summary>
	public virtual void Draw(Graphics Graphics, Layer Layer)
	{
		// Draw in this base class only draws children. Without children there is nothing to clip
		// or draw.
		if(this.SpriteCount == 0) return;

		// Instead of using a graphics SetClip call, which I don't trust when there is already
		// clipping in place, we'll use a Region object.

		// The clip is read, and set below, in device coordinates: the ones that the regions below
		// are transformed into. The caller's clip is kept to be put back at the end.
		Region OldClip;
		Region CallerClip;
		using (Matrix WorldTransform = Graphics.Transform)
		{
			Graphics.ResetTransform();
			OldClip = Graphics.Clip;
			CallerClip = Graphics.Clip;
			Graphics.Transform = WorldTransform;
		}

		try
		{
			// Graphics.Transform also returns a copy. That copy is disposed and then the variable
			// is reused for each child's matrix.
			Matrix TempNewTransformation = Graphics.Transform;
			try
			{
				// Get the area in which to draw the sprite and limit the clipping to that area.

				Region ChildSpriteLimitingRegion = null;
				try
				{
					if(ChildLimitingRegion != null)
					{
						ChildSpriteLimitingRegion = (Region)ChildLimitingRegion.Clone();
						using Matrix TempMatrix = new Matrix();
						// The limiting region is in unscaled sprite units, so the scale is applied
						// first and the current device transform after it.
						TempMatrix.Scale((float)WidthScale, (float)HeightScale, MatrixOrder.Append);
						TempMatrix.Multiply(TempNewTransformation, MatrixOrder.Append);
						ChildSpriteLimitingRegion.Transform(TempMatrix);
					}
					else
					{
						// Create a region from a rectangle describing the entire area of the sprite:
						RectangleF SpriteLimitingRectangle = new RectangleF(0, 0, (float)this.FinalWidth, (float)this.FinalHeight);
						ChildSpriteLimitingRegion = new Region(SpriteLimitingRectangle);
						ChildSpriteLimitingRegion.Transform(TempNewTransformation);
					}

					// After this the clip is the old clip narrowed to this sprite's area or its
					// limiting region, so children cannot draw outside it.
					OldClip.Intersect(ChildSpriteLimitingRegion);
				}
				finally
				{
					ChildSpriteLimitingRegion.Dispose();
				}
			}
			finally
			{
				TempNewTransformation.Dispose();
			}

			if(this.SpriteCount > 0)
			{

				Region ExposedLimitingRegion;
	
				// The narrowed clip is installed and kept as the visible area that each child is
				// tested against. Children are drawn from index 0 upward, so higher ZOrder paints
				// on top.
				Graphics.ResetTransform();
				Graphics.Clip = OldClip;
				ExposedLimitingRegion = OldClip;

				RectangleF SourceRectangle;
				int TopSpriteIndex = this.SpriteCount - 1;
				for(int SpriteIndex = 0; SpriteIndex <= TopSpriteIndex; ++SpriteIndex)
				{
					Sprite ChildSprite = this[SpriteIndex]; 

					if(ChildSprite.Visible)
					{
						// A new matrix is returned here because we're going to mess around with
						// the transformation and it would be a copy of a copy or such
						// kinds of crazy things.
					
						if(ChildSprite.SpriteSpaceTransformation == null)
						{
							ChildSprite.UpdateSpriteSpaceTransformation(false);
						}
						
						// The child's matrix is cloned because Multiply changes the matrix in
						// place, and the cached one must stay in sprite-space units.
						TempNewTransformation = ChildSprite.SpriteSpaceTransformation.Clone();
						try
						{
							// Layer.Matrix2 is appended last, so the layer's mapping applies after
							// the child's own transform.
							TempNewTransformation.Multiply(Layer.Matrix2, MatrixOrder.Append);

							Graphics.Transform = TempNewTransformation;
							// Crop the Region object describing the raw 2D space of the sprite to the 2D clippable area
							// of the sprite and create a graphics region from it.  The Region class allows us to specify
							// a rectangle as it's description and then transform that rectangle into whatever shape
							// the affine transformation calls for. Once we've done that, we can see if any of it
							// is actually going to end up being visible on screen using the IsEmpty method
							// of the Region class where the only argument we have to supply is a graphics object.

							SourceRectangle = new RectangleF(0, 0, (float)ChildSprite.FinalWidth, (float)ChildSprite.FinalHeight);
							bool RegionIsVisible;
							using(Region RectRegion = new Region(SourceRectangle))
							{
								RectRegion.Transform(TempNewTransformation);
								RectRegion.Intersect(ExposedLimitingRegion);

								// A child whose transformed area misses the visible area is
								// skipped entirely, together with its subtree.
								RegionIsVisible = !RectRegion.IsEmpty(Graphics);
							}

							if(RegionIsVisible)
							{
								ChildSprite.Draw(Graphics, Layer);
							}
						}
						finally
						{
							TempNewTransformation.Dispose();
						}
					}
				}
			}
		}
		finally
		{
			// The narrowed clip is taken off again, so later siblings and the caller are not
			// clipped to this sprite's area.
			using (Matrix WorldTransform = Graphics.Transform)
			{
				Graphics.ResetTransform();
				Graphics.Clip = CallerClip;
				Graphics.Transform = WorldTransform;
			}
			CallerClip.Dispose();
			OldClip.Dispose();
		}
	}

	/// <summary>Limits the area within which a sprite is drawn.  This is very helpful for sprites that need to draw themselves and their children, but don't want children sprites accidentally drawing within an area of the canvas that they should not.</summary>
	public void LimitGraphicsToAreaOfSprite(Graphics Graphics)
	{
		// This clips in the current Graphics coordinates, so the sprite's transform must already
		// be set on the Graphics object.
		Graphics.SetClip(new RectangleF(0, 0, (float)this.FinalWidth, (float)this.FinalHeight), CombineMode.Intersect);
	}

	/// <summary>A convenience method for showing a sprite.  Setting Visible to true shows the sprite.  The shortcut is valuable when using LINQ and functional programming methods.</summary>
	public void Show() 
	{
		Visible = true;
	}

	/// <summary>A convenience method for hiding a sprite.  Setting Visible to false hides the sprite.  The shortcut is valuable when using LINQ and functional programming methods.</summary>
	public void Hide() 
	{
		Visible = false;
	}

	/// <summary>Brings a sprite to the front within its parent</summary>
	public void BringToFront()
	{
		if(Parent != null)
		{
			// Front is SpriteCount - 1, the last index drawn, never SpriteCount itself.
			int MaxZOrder = Parent.SpriteCount - 1;
			// The ZOrder may never equal the number of sprites. If it does, certain
			// mouse event pre-hashing schemes may act in ways that are unexpected,
			// so adjust the maximal ZOrder (in the definition of "front", the number
			// of sprites minus one is in "front"):
			ZOrder = MaxZOrder;
		}
	}

	/// <summary>Sends a sprite to the back within its parent</summary>
	public void SendToBack()
	{
		if(Parent != null)
		{
			ZOrder = 0;
		}
	}

	/// <summary>Determines whether a point on a sprite surface is visible (ie. draws an alpha channel on its layer that's numerically above the visible threshold at surface point SurfacePoint).</summary>
	public virtual bool PointVisibleToMouse(PointF SurfacePoint, double LayerAlpha)
	{
		return true;
	}

	public override ColorControlSpriteContainer.MetaClass GetMetaClass()
	{
		return Sprite.MetaClass.instance;
	}

	public new class MetaClass : ColorControlSpriteContainer.MetaClass
	{
		protected internal MetaClass() : base() {}

		internal static readonly MetaClass instance = new ();

		public static MetaClass Instance
		{
			get => instance;
		}

		/// <summary>Gets the actual Type of self, regardless of what the current scope's class reference actually refers to. Compares to eg: self - Method(TObject), which returns the Type of the current scope's class reference - which is class Sprite because we are in a static method (class method) of class Sprite - not the Type of self, which could be any type.</summary>
		public override Type ActualType 
		{ 
			get => typeof(Sprite);
		}

		public virtual object @new(SpriteContainer _Parent)
		{
			throw new Exception("Abstract Class");
		}

		public override object @new()
		{
			throw new Exception("Abstract Class");
		}
	}

	
	public event SpriteEngineMouseEventHandler EnterEvent 
	{
		add => fOnEnter = System.Delegate.Combine(fOnEnter, value) as SpriteEngineMouseEventHandler;
		remove => fOnEnter = System.Delegate.Remove(fOnEnter, value) as SpriteEngineMouseEventHandler;
	}
	private SpriteEngineMouseEventHandler fOnEnter;
	protected internal virtual void OnEnter(SpriteEngineMouseEventArgs e)
	{
		if(fOnEnter != null) fOnEnter(this, e);
	}

	
	public event SpriteEngineMouseEventHandler LeaveEvent 
	{
		add => fOnLeave = System.Delegate.Combine(fOnLeave, value) as SpriteEngineMouseEventHandler;
		remove => fOnLeave = System.Delegate.Remove(fOnLeave, value) as SpriteEngineMouseEventHandler;
	}
	private SpriteEngineMouseEventHandler fOnLeave;
	protected internal virtual void OnLeave(SpriteEngineMouseEventArgs e)
	{
		if(fOnLeave != null) fOnLeave(this, e);
	}

	
	public event SpriteEngineMouseEventHandler MouseDownEvent 
	{
		add => fOnMouseDown = System.Delegate.Combine(fOnMouseDown, value) as SpriteEngineMouseEventHandler;
		remove => fOnMouseDown = System.Delegate.Remove(fOnMouseDown, value) as SpriteEngineMouseEventHandler;
	}
	private SpriteEngineMouseEventHandler fOnMouseDown;
	protected internal virtual void OnMouseDown(SpriteEngineMouseEventArgs e)
	{
		if(fOnMouseDown != null) fOnMouseDown(this, e);
	}

	
	public event SpriteEngineMouseEventHandler ParentMouseDownEvent 
	{
		add => fOnParentMouseDown = System.Delegate.Combine(fOnParentMouseDown, value) as SpriteEngineMouseEventHandler;
		remove => fOnParentMouseDown = System.Delegate.Remove(fOnParentMouseDown, value) as SpriteEngineMouseEventHandler;
	}
	private SpriteEngineMouseEventHandler fOnParentMouseDown;
	protected internal virtual void OnParentMouseDown(SpriteEngineMouseEventArgs e)
	{
		if(fOnParentMouseDown != null) fOnParentMouseDown(this, e);
	}

	
	public event SpriteEngineMouseEventHandler MouseUpEvent 
	{
		add => fOnMouseUp = System.Delegate.Combine(fOnMouseUp, value) as SpriteEngineMouseEventHandler;
		remove => fOnMouseUp = System.Delegate.Remove(fOnMouseUp, value) as SpriteEngineMouseEventHandler;
	}
	private SpriteEngineMouseEventHandler fOnMouseUp;
	protected internal virtual void OnMouseUp(SpriteEngineMouseEventArgs e)
	{
		if(fOnMouseUp != null) fOnMouseUp(this, e);
	}

	
	public event SpriteEngineMouseEventHandler ParentSpriteMouseUpEvent 
	{
		add => fOnParentSpriteMouseUp = System.Delegate.Combine(fOnParentSpriteMouseUp, value) as SpriteEngineMouseEventHandler;
		remove => fOnParentSpriteMouseUp = System.Delegate.Remove(fOnParentSpriteMouseUp, value) as SpriteEngineMouseEventHandler;
	}
	private SpriteEngineMouseEventHandler fOnParentSpriteMouseUp;
	protected internal virtual void OnParentSpriteMouseUp(SpriteEngineMouseEventArgs e)
	{
		if(fOnParentSpriteMouseUp != null) fOnParentSpriteMouseUp(this, e);
	}

	
	public event SpriteEngineMouseEventHandler ClickEvent 
	{
		add => fOnClick = System.Delegate.Combine(fOnClick, value) as SpriteEngineMouseEventHandler;
		remove => fOnClick = System.Delegate.Remove(fOnClick, value) as SpriteEngineMouseEventHandler;
	}
	private SpriteEngineMouseEventHandler fOnClick;
	protected internal virtual void OnClick(SpriteEngineMouseEventArgs e)
	{
		// Click alone is suppressed while disabled; the other notifications are still raised.
		if(!Enabled) return;
		if(fOnClick != null) fOnClick(this, e);
	}

	
	public event SpriteEngineMouseEventHandler DoubleClickEvent 
	{
		add => fOnDoubleClick = System.Delegate.Combine(fOnDoubleClick, value) as SpriteEngineMouseEventHandler;
		remove => fOnDoubleClick = System.Delegate.Remove(fOnDoubleClick, value) as SpriteEngineMouseEventHandler;
	}
	private SpriteEngineMouseEventHandler fOnDoubleClick;
	protected internal virtual void OnDoubleClick(SpriteEngineMouseEventArgs e)
	{
		if(fOnDoubleClick != null) fOnDoubleClick(this, e);
	}

	
	public event SpriteEngineMouseEventHandler ParentClickEvent 
	{
		add => fOnParentClick = System.Delegate.Combine(fOnParentClick, value) as SpriteEngineMouseEventHandler;
		remove => fOnParentClick = System.Delegate.Remove(fOnParentClick, value) as SpriteEngineMouseEventHandler;
	}
	private SpriteEngineMouseEventHandler fOnParentClick;
	protected internal virtual void OnParentClick(SpriteEngineMouseEventArgs e)
	{
		if(fOnParentClick != null) fOnParentClick(this, e);
	}

	
	public event SpriteEngineMouseEventHandler ParentDoubleClickEvent 
	{
		add => fOnParentDoubleClick = System.Delegate.Combine(fOnParentDoubleClick, value) as SpriteEngineMouseEventHandler;
		remove => fOnParentDoubleClick = System.Delegate.Remove(fOnParentDoubleClick, value) as SpriteEngineMouseEventHandler;
	}
	private SpriteEngineMouseEventHandler fOnParentDoubleClick;
	protected internal virtual void OnParentDoubleClick(SpriteEngineMouseEventArgs e)
	{
		if(fOnParentDoubleClick != null) fOnParentDoubleClick(this, e);
	}

	
	public event SpriteEngineMouseEventHandler MouseMoveEvent 
	{
		add => fOnMouseMove = System.Delegate.Combine(fOnMouseMove, value) as SpriteEngineMouseEventHandler;
		remove => fOnMouseMove = System.Delegate.Remove(fOnMouseMove, value) as SpriteEngineMouseEventHandler;
	}
	private SpriteEngineMouseEventHandler fOnMouseMove;
	protected internal virtual void OnMouseMove(SpriteEngineMouseEventArgs e)
	{
		if(fOnMouseMove != null) fOnMouseMove(this, e);
	}


	/// Override the SpriteContainer.Dispose method so that we don't get into deep shit

	protected override void Dispose( bool disposing )
	{
		// The base is disposed first. Then the sprite detaches from its parent and releases the
		// region and the matrix that it owns.
		base.Dispose(disposing);

		if(disposing)
		{
			this.Parent = null;

			if(fChildLimitingRegion != null)
			{
				// Temporarily store any existing child limiting region in a local variable.  We nil
				// the fChildLimitingRegion reference first in fear that the disposal of the region
				// could cause garbage collection to occur and the reference to the region, pointing to
				// a disposed object, will be attempted to be reclaimed a second time:
				
				object _LocalOldChildLimitingRegion = fChildLimitingRegion;
				fChildLimitingRegion = null;
				((IDisposable)_LocalOldChildLimitingRegion).Dispose();
			}

			ClearSpriteSpaceTransformation();
		}
	}

	/// <summary>Invalidates the sprite whenever a color control alteration occurs.</summary>

	protected override void ColorControlSettingsChanged()
	{
		base.ColorControlSettingsChanged();

		// We must always refresh at this point since the sprite
		// has moved along when its colors have changed:
		Invalidate(true);
	}
}
