/*
 * Each Layer shows a rectangle of a SpriteSpace inside a rectangle of the engine's view, each with
 * its own rotation, and holds red, green, blue and alpha factors. Setters compare first and
 * invalidate the owning SpriteEngine only on a change; visibility, space, area and angle changes
 * also invalidate its internal bitmap, but colour changes do not. PrepareMatrix1And2 turns the
 * current areas and angles into two GDI+ matrices, and hit testing runs them backwards. After
 * checking that a view point lies in the rotated display area, it maps the point through the
 * inverse of Matrix2 and of each sprite's transform onto sprite surfaces, collecting
 * SpriteAndMousePosition entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BRITETIX.SpriteEngine1
{
    /// <summary>
    /// One hit found by the layer. SurfacePoint is in the sprite's surface coordinates, inside 0 to
    /// FinalWidth by 0 to FinalHeight. Point is the sprite-space point mapped through the inverse
    /// of the parent sprite's transform, or left unchanged when the parent is not a Sprite.
    /// </summary>
    public struct SpriteAndMousePosition
    {
        private Sprite fSprite;
        private PointF fPoint;
        private PointF fSurfacePoint;

        public Sprite Sprite
        {
            get { return fSprite; }
            set { fSprite = value; }
        }

        public PointF Point
        {
            get { return fPoint; }
            set { fPoint = value; }
        }

        public PointF SurfacePoint
        {
            get { return fSurfacePoint; }
            set { fSurfacePoint = value; }
        }
    }

    public class Layer : DisposableObject
    {
        SpriteEngine fSpriteEngine;

        bool fVisible;
        double fDisplayAreaRotationAngle;
        double fSpriteSpaceAreaRotationAngle;
        SpriteSpace fSpriteSpace;

        float fAlpha;
        float fRed;
        float fGreen;
        float fBlue;

        internal RectangleF fDisplayArea;     // where on the view
        internal RectangleF fSpriteSpaceArea; // sprite space view (x1, y1) to (x2, y2) is displayed in the area of the view

        Matrix fMatrix1;
        Matrix fMatrix2;

        /// <summary>
        /// Red, Green, Blue and Alpha start at 1.0 in the constructor. A change here invalidates
        /// only the engine's display, unlike the geometry setters, which also invalidate its
        /// internal bitmap.
        /// </summary>
        public float Red
        {
            set
            {
                if (fRed != value)
                {
                    fRed = value;
                    SpriteEngine.Invalidate();
                }
            }
            get
            {
                return fRed;
            }
        }

        public float Green
        {
            set
            {
                if (fGreen != value)
                {
                    fGreen = value;
                    SpriteEngine.Invalidate();
                }
            }
            get
            {
                return fGreen;
            }
        }

        public float Blue
        {
            set
            {
                if (fBlue != value)
                {
                    fBlue = value;
                    SpriteEngine.Invalidate();
                }
            }
            get
            {
                return fBlue;
            }
        }

        public float Alpha
        {
            set
            {
                if (fAlpha != value)
                {
                    fAlpha = value;
                    SpriteEngine.Invalidate();
                }
            }
            get
            {
                return fAlpha;
            }
        }

        /// <summary>
        /// Show and Hide go through this setter. A hidden layer yields no hits.
        /// </summary>
        public bool Visible
        {
            set
            {
                if (fVisible != value)
                {
                    fVisible = value;
                    SpriteEngine.InvalidateInternalBitmap();
                    SpriteEngine.Invalidate();
                }
            }
            get
            {
                return fVisible;
            }
        }

        /// <summary>
        /// The angles are later passed to Matrix.Rotate and Matrix.RotateAt, which take degrees.
        /// </summary>
        void SetDisplayAreaRotationAngle(double value)
        {
            if (fDisplayAreaRotationAngle != value)
            {
                fDisplayAreaRotationAngle = value;
                SpriteEngine.InvalidateInternalBitmap();
                SpriteEngine.Invalidate();
            }
        }

        void SetSpriteSpaceAreaRotationAngle(double value)
        {
            if (fSpriteSpaceAreaRotationAngle != value)
            {
                fSpriteSpaceAreaRotationAngle = value;
                SpriteEngine.InvalidateInternalBitmap();
                SpriteEngine.Invalidate();
            }
        }

        /// <summary>
        /// A null SpriteSpace is accepted; hit testing then returns an empty list.
        /// </summary>
        public SpriteSpace SpriteSpace
        {
            set
            {
                if (fSpriteSpace != value)
                {
                    fSpriteSpace = value;
                    SpriteEngine.InvalidateInternalBitmap();
                    SpriteEngine.Invalidate();
                }
            }
            get
            {
                return fSpriteSpace;
            }
        }

        /// <summary>
        /// Disposing a layer releases only the two cached matrices.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DisposeOfMatrix1();
            DisposeOfMatrix2();
        }

        protected void DisposeOfMatrix1()
        {
            // The field is cleared before disposal, so it never refers to a disposed matrix, even
            // if Dispose throws.
            Matrix lMatrix = fMatrix1;
            fMatrix1 = null;
            if (lMatrix != null)
            {
                lMatrix.Dispose();
            }
        }

        protected void DisposeOfMatrix2()
        {
            Matrix lMatrix = fMatrix2;
            fMatrix2 = null;
            if (lMatrix != null)
            {
                lMatrix.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds both matrices from the current areas and angles on every call, disposing the
        /// earlier ones first.
        /// </summary>
        internal void PrepareMatrix1And2()
        {
            DisposeOfMatrix1();
            DisposeOfMatrix2();
            // A zero-width or zero-height sprite area would make the scale factors below divide by
            // zero. In that case both matrices stay null, and callers must test for that.
            if ((fSpriteSpaceArea.Width == 0) || (fSpriteSpaceArea.Height == 0))
            {
                return;
            }
            // With Prepend, the step added last acts first on a point. The point is rotated by the
            // negative sprite-space angle about the origin, then shifted by minus the area's
            // top-left. With angle 0 and an area at (100, 50), sprite point (100, 50) maps to (0,
            // 0).
            fMatrix1 = new Matrix();
            fMatrix1.Translate(-fSpriteSpaceArea.Left, -fSpriteSpaceArea.Top, MatrixOrder.Prepend);
            fMatrix1.Rotate((float)-SpriteSpaceAreaRotationAngle, MatrixOrder.Prepend);
            // Matrix2 extends Matrix1 into display coordinates: the display steps are appended, so
            // they apply after Matrix1. A 640 by 512 sprite area shown in 1280 by 1024 scales by 2,
            // then turns about the display area's top-left corner, which then moves to the
            // display-left and display-top offset.
            fMatrix2 = fMatrix1.Clone();
            float lDisplayWidthFactor = fDisplayArea.Width / fSpriteSpaceArea.Width;
            float lDisplayHeightFactor = fDisplayArea.Height / fSpriteSpaceArea.Height;
            fMatrix2.Scale(lDisplayWidthFactor, lDisplayHeightFactor, MatrixOrder.Append);
            fMatrix2.Rotate((float)DisplayAreaRotationAngle, MatrixOrder.Append);
            fMatrix2.Translate(fDisplayArea.Left, fDisplayArea.Top, MatrixOrder.Append);
        }
        
        /// <summary>
        /// Returns an empty list when the layer is hidden, has no SpriteSpace, the point lies
        /// outside the rotated display area, or the matrices cannot be built or inverted. Otherwise
        /// the entries follow the SpriteSpace index order.
        /// </summary>
        internal List<SpriteAndMousePosition> GetListOfMouseInteractableSpritesWhoseRectanglesContainPointXY(PointF XY)
        {
            Matrix lMatrix2Inverted;            
            List<SpriteAndMousePosition> lResultSpriteList;
                      
            lResultSpriteList = new List<SpriteAndMousePosition>();

            if (!Visible || (SpriteSpace == null))
            {
                return lResultSpriteList;
            }

            // The Graphics exists only because Region.IsEmpty takes one. An identity transform is
            // set so the region test runs in the bitmap's own pixel coordinates.
            Graphics lGraphics = Graphics.FromImage(SpriteEngine.Bitmap);
            try
            {
                using (Matrix lMatrixIdentity = new Matrix())
                {
                    lGraphics.Transform = lMatrixIdentity;
                }
                RectangleF lDisplayArea = this.GetDisplayArea();
                using (Region lDisplayAreaRegion = new Region(lDisplayArea))
                {
                    PointF lDisplayRotationRotationPivot = new PointF(lDisplayArea.Left, lDisplayArea.Top);
                    using (Matrix lMatrixDisplayRotationRotation = new Matrix())
                    {
                        // Turning about the display area's top-left corner gives the same rotated
                        // rectangle that Matrix2 maps the sprite area onto.
                        lMatrixDisplayRotationRotation.RotateAt((float)DisplayAreaRotationAngle, lDisplayRotationRotationPivot, MatrixOrder.Append);
                        lDisplayAreaRegion.Transform(lMatrixDisplayRotationRotation);
                    }
                    // The point is tested as a 1 by 1 rectangle, because a region is intersected
                    // with an area, not with a point.
                    RectangleF lMouseArea = new RectangleF(XY.X, XY.Y, 1.0f, 1.0f);
                    using (Region lMouseAreaRegion = lDisplayAreaRegion.Clone())
                    {
                        lMouseAreaRegion.Intersect(lMouseArea);
                        if (lMouseAreaRegion.IsEmpty(lGraphics))
                        {
                            return lResultSpriteList;
                        }
                    }
                }
            }
            finally
            {
                lGraphics.Dispose();
            }

            // Rebuilt here so hit testing uses the current areas and angles.
            PrepareMatrix1And2();

            if ((fMatrix1 == null) || (fMatrix2 == null))
            {
                return lResultSpriteList;
            }

            if (!fMatrix2.IsInvertible)
            {
                return lResultSpriteList;
            }

            // A clone is inverted so fMatrix2 keeps mapping sprite space to the view. The clone is
            // disposed whether the loop completes or throws.
            lMatrix2Inverted = fMatrix2.Clone();
            try
            {
                lMatrix2Inverted.Invert();
                for (int SpriteIndex = 0; SpriteIndex <= this.SpriteSpace.SpriteCount - 1; SpriteIndex++)
                {
                    Sprite ASprite = this.SpriteSpace[SpriteIndex];
                    // Sprites not flagged MouseInteractable are skipped here. The helper also
                    // skips invisible sprites and those with hidden parents.
                    if (ASprite.MouseInteractable)
                    {
                        AddToListOfMouseInteractableSpritesWhoseRectanglesContainPointXY(ASprite, ref lResultSpriteList, XY, lMatrix2Inverted);
                    }
                }
            }
            finally
            {
                lMatrix2Inverted.Dispose();
            }

            return lResultSpriteList;
        }

        bool fMouseInteractionsEnabled = true;  // the usual assumption, make it possible to turn off the entire layer.

        /// <summary>
        /// The new layer appends itself to the engine's LayerList. Both areas start as the same
        /// 1280 by 1024 rectangle, so Matrix2 scales by 1 until either area changes.
        /// </summary>
        public Layer(SpriteEngine _SpriteEngine)
            : base()
        {
            this.fVisible = true;
            fSpriteEngine = _SpriteEngine;
            _SpriteEngine.LayerList.Add(this);
            this.fSpriteSpaceArea = new Rectangle(0, 0, 1280, 1024);  // default view
            this.fDisplayArea = new Rectangle(0, 0, 1280, 1024);       // the displayed area
            this.fAlpha = 1.0f;
            this.fRed = 1.0f;
            this.fGreen = 1.0f;
            this.fBlue = 1.0f;
        }

        public void Show()
        {
            Visible = true;
        }

        public void Hide()
        {
            Visible = false;
        }

        /// <summary>
        /// Rectangles are compared by value, so setting an equal one does nothing. The matrices are
        /// not rebuilt here; PrepareMatrix1And2 reads the new area when it next runs.
        /// </summary>
        public void SetDisplayArea(RectangleF value)
        {
            if (fDisplayArea != value)
            {
                fDisplayArea = value;
                SpriteEngine.InvalidateInternalBitmap();
                SpriteEngine.Invalidate();
            }
        }

        public void SetSpriteSpaceArea(RectangleF value)
        {
            if (fSpriteSpaceArea != value)
            {
                fSpriteSpaceArea = value;
                SpriteEngine.InvalidateInternalBitmap();
                SpriteEngine.Invalidate();
            }
        }

        public RectangleF GetDisplayArea()
        {
            return fDisplayArea;
        }

        public RectangleF GetSpriteSpaceArea()
        {
            return fSpriteSpaceArea;
        }

        /// <summary>
        /// PrepareMatrix1And2 and Dispose dispose whatever these fields hold at the time they run.
        /// </summary>
        internal Matrix Matrix1
        {
            get { return fMatrix1; }
            set { fMatrix1 = value; }
        }
        internal Matrix Matrix2
        {
            get { return fMatrix2; }
            set { fMatrix2 = value; }
        }

        public double SpriteSpaceAreaRotationAngle
        {
            get
            {
                return fSpriteSpaceAreaRotationAngle;
            }
            set
            {
                SetSpriteSpaceAreaRotationAngle(value);
            }
        }

        public double DisplayAreaRotationAngle
        {
            get
            {
                return fDisplayAreaRotationAngle;
            }
            set
            {
                SetDisplayAreaRotationAngle(value);
            }
        }

        public bool MouseInteractionsEnabled
        {
            get
            {
                return fMouseInteractionsEnabled;
            }
            set
            {
                fMouseInteractionsEnabled = value;
            }
        }
        
        public SpriteEngine SpriteEngine
        {
            get { return fSpriteEngine; }
        }

        string fName;
        public string Name
        {
            get { return fName; }
            set { fName = value; }
        }

        /// <summary>
        /// Maps a point given in view coordinates in three steps. The inverted Matrix2 gives the
        /// sprite-space point. The inverse of the sprite's own SpriteSpaceTransformation then gives
        /// the surface point, which is tested against the sprite's size. Finally, the inverse of
        /// the parent sprite's transform, applied to the sprite-space point, gives Point.
        /// </summary>
        private void AddToListOfMouseInteractableSpritesWhoseRectanglesContainPointXY(Sprite ASprite, ref List<SpriteAndMousePosition> SpriteList, PointF XY, Matrix Matrix2Inverted)
        {

            PointF[] PA = new PointF[1];

            if (!ASprite.Visible)
            {
                return;
            }

            if (!ASprite.ParentSpritesAreVisible)
            {
                return;
            }

            // A one-element array is used because Matrix.TransformPoints works on arrays in place.
            PA[0] = XY;
            Matrix2Inverted.TransformPoints(PA as PointF[]);

            SpriteAndMousePosition LResultSpriteAndMousePosition = new SpriteAndMousePosition();

            // Saved so the parent step below starts again from the sprite-space point rather than
            // from the surface point.
            PointF MouseScreenPollPosition = PA[0];

            // The transform is created on demand when the sprite has none yet.
            if (ASprite.SpriteSpaceTransformation == null)
            {
                ASprite.UpdateSpriteSpaceTransformation(false);
            }

            Matrix LMatrix_ThisSpriteAndViewButNotParentSprites;
            LMatrix_ThisSpriteAndViewButNotParentSprites = ASprite.SpriteSpaceTransformation;
            // A non-invertible transform, such as one with a zero scale, cannot map the point
            // back, so the sprite counts as not hit.
            if (!LMatrix_ThisSpriteAndViewButNotParentSprites.IsInvertible)
            {
                return;
            }
            using (Matrix LMatrix_ThisSpriteAndViewButNotParentSprites_Inverted = LMatrix_ThisSpriteAndViewButNotParentSprites.Clone())
            {
                LMatrix_ThisSpriteAndViewButNotParentSprites_Inverted.Invert();
                LMatrix_ThisSpriteAndViewButNotParentSprites_Inverted.TransformPoints(PA as PointF[]);
            }

            // RectangleF.Contains includes the left and top edges and excludes the right and
            // bottom ones. With FinalWidth 32, x 0 is a hit and x 32 is not.
            RectangleF lSpriteSurface_Rectangle = new RectangleF(0.0f, 0.0f, (float)ASprite.FinalWidth, (float)ASprite.FinalHeight);

            bool MouseScreenPointIsInSpriteRectangle = lSpriteSurface_Rectangle.Contains(PA[0]);

            if (!MouseScreenPointIsInSpriteRectangle)
            {
                return;
            }

            LResultSpriteAndMousePosition.Sprite = ASprite;
            LResultSpriteAndMousePosition.SurfacePoint = PA[0];

            PA[0] = MouseScreenPollPosition;  // restore to the original mouse position.

            Matrix LMatrix_ParentSpriteAndViewButNotThisSprite = null;
            try
            {
                // A parent that is not a Sprite adds no transform: the identity matrix below
                // leaves Point equal to the sprite-space point.
                if ((ASprite.Parent != null) && (ASprite.Parent is Sprite))
                {
                    LMatrix_ParentSpriteAndViewButNotThisSprite = ((Sprite)(ASprite.Parent)).SpriteSpaceTransformation.Clone();
                    if (!LMatrix_ParentSpriteAndViewButNotThisSprite.IsInvertible)
                    {
                        // Returning here still runs the finally block. The sprite is left out of
                        // the list even though its surface test passed.
                        return;
                    }
                }
                LMatrix_ParentSpriteAndViewButNotThisSprite = LMatrix_ParentSpriteAndViewButNotThisSprite ?? new Matrix();
                using (Matrix LMatrix_ParentSpriteAndViewButNotThisSprite_Inverted = LMatrix_ParentSpriteAndViewButNotThisSprite.Clone())
                {
                    LMatrix_ParentSpriteAndViewButNotThisSprite_Inverted.Invert();
                    LMatrix_ParentSpriteAndViewButNotThisSprite_Inverted.TransformPoints(PA as PointF[]);
                }
            }
            finally
            {
                // Disposes either the parent's clone or the identity matrix created above.
                LMatrix_ParentSpriteAndViewButNotThisSprite?.Dispose();
            }

            LResultSpriteAndMousePosition.Point = PA[0];

            SpriteList.Add(LResultSpriteAndMousePosition);
        }
    }
}
