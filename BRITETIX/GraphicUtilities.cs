/*
 * Static helpers for drawing images with per-channel color scaling, fitting sizes to an aspect
 * ratio, placing, normalizing, rounding and growing rectangles, and converting between Color,
 * packed ARGB ints and ARGBRecord. The four DrawImage overloads fill in a whole-image source
 * rectangle or three destination corners and all end in the parallelogram overload, which does the
 * drawing. The aspect-ratio overloads convert and forward to one double version, and the combined
 * positioning helpers chain a horizontal and a vertical step. Packed ints keep alpha in the top
 * byte and blue in the lowest, the layout BitmapArray stores, and ARGBToInt clamps each channel to
 * 0..255 through RestrictColorElementRange.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

//Public drawing functions...
//
//Scaling
//

namespace BRITETIX
{
	/// <summary>
	/// Unpacked channels of an ARGB int; the fields are plain ints, so values outside 0..255 can be
	/// held and are clamped only when ARGBToInt packs them.
	/// </summary>
	public struct ARGBRecord
	{
		public int a;
		public int r;
		public int g;
		public int b;
	}

	public static class GraphicUtilities
	{
		//Drawing functions...
        //Use one of the overloaded DrawImage functions to draw images using methods that allow scaling and scale colors
        //Each drawing function can define the scaling method with either Rectangles or Paralellograms

        public static void DrawImage(Graphics DestGraphics, Image SourceImage, RectangleF SourceRectangle, PointF[] DestParallelogram, float A = 1, float R = 1, float G = 1, float B = 1)
        {
            // DestParallelogram gives the upper-left, upper-right and lower-left corners of the
            // target, as GDI+ expects, and the source rectangle is in pixels.
            ImageAttributes Attributes;

            // Mono's GDI+ ignores the world transform when it draws an image to a parallelogram,
            // so the corners are mapped through the transform here and drawn untransformed.
            PointF[] DeviceParallelogram = (PointF[])DestParallelogram.Clone();
            // The Transform property returns a copy, so it is disposed here; the corners are
            // mapped on a clone so the caller's array is left unchanged.
            using (System.Drawing.Drawing2D.Matrix WorldTransform = DestGraphics.Transform)
                WorldTransform.TransformPoints(DeviceParallelogram);
            // Saving before ResetTransform lets the finally block restore the caller's transform,
            // clip and other state even if drawing throws.
            System.Drawing.Drawing2D.GraphicsState State = DestGraphics.Save();
            DestGraphics.ResetTransform();
            DestParallelogram = DeviceParallelogram;

            try
            {
                bool DrawNormal = (A == 1 && R == 1 && G == 1 && B == 1);
                DrawNormal = false; //bug - with normal = true (and setcolormatrix), scaling to RectangleF does not work...
                if (DrawNormal) { DestGraphics.DrawImage(SourceImage, DestParallelogram, SourceRectangle, GraphicsUnit.Pixel); }
                else
                {
                    // A new ColorMatrix is the identity; setting the diagonal multiplies each
                    // channel, so A = 0.5 draws at half opacity and R = 0 drops red.
                    ColorMatrix cm = new ColorMatrix();
                    cm[0, 0] = R;
                    cm[1, 1] = G;
                    cm[2, 2] = B;
                    cm[3, 3] = A;

                    // Disposed in the finally block because ImageAttributes holds an unmanaged
                    // GDI+ object.
                    Attributes = new ImageAttributes();
                    try
                    {
                        Attributes.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Default);
                        DestGraphics.DrawImage(SourceImage, DestParallelogram, SourceRectangle, GraphicsUnit.Pixel, Attributes);

                    }
                    finally
                    {
                        Attributes.Dispose();
                    }
                }
            }
            finally
            {
                DestGraphics.Restore(State);
            }

        }


        public static void DrawImage(Graphics DestGraphics, Image SourceImage, RectangleF SourceRectangle, RectangleF DestRectangle, float A = 1, float R = 1, float G = 1, float B = 1)
        {
            // Three corners are enough because GDI+ infers the fourth, so the rectangle maps to
            // its top-left, top-right and bottom-left points.
            PointF[] Corners = new PointF[3];
            Corners[0] = new PointF(DestRectangle.Left, DestRectangle.Top);
            Corners[1] = new PointF(DestRectangle.Right, DestRectangle.Top);
            Corners[2] = new PointF(DestRectangle.Left, DestRectangle.Bottom);

            DrawImage(DestGraphics, SourceImage, SourceRectangle, Corners, A, R, G, B);
        }


        public static void DrawImage(Graphics DestGraphics, Image SourceImage, PointF[] DestParallelogram, float A = 1, float R = 1, float G = 1, float B = 1)
        {
            // Whole-image source rectangle in pixels, e.g. a 640 × 480 image gives (0, 0, 640,
            // 480).
            RectangleF SourceRectangleF = new RectangleF();
            SourceRectangleF.X = 0;
            SourceRectangleF.Y = 0;
            SourceRectangleF.Width = SourceImage.Width;
            SourceRectangleF.Height = SourceImage.Height;

            DrawImage(DestGraphics, SourceImage, SourceRectangleF, DestParallelogram, A, R, G, B);
        }


        public static void DrawImage(Graphics DestGraphics, Image SourceImage, RectangleF DestRectangle, float A = 1, float R = 1, float G = 1, float B = 1)
        {
            // Same whole-image source, passed to the rectangle overload, which turns the
            // destination into corners.
            RectangleF SourceRectangle = new RectangleF();
            SourceRectangle.X = 0;
            SourceRectangle.Y = 0;
            SourceRectangle.Width = SourceImage.Width;
            SourceRectangle.Height = SourceImage.Height;

            DrawImage(DestGraphics, SourceImage, SourceRectangle, DestRectangle, A, R, G, B);
        }



		#region Aspect Ratio functions
		//...return the original width/height * (TargetWidth).../...(TargetHeight)...
		public static double AspectRatioGetHeight(double OriginalWidth, double OriginalHeight, double TargetWidth)
		{
			// A zero width returns 0 instead of dividing; otherwise the height scales by the same
			// factor as the width, e.g. 200 × 100 at width 50 gives 25.
			if (OriginalWidth == 0) {
			  return 0;
			} else {
			  return ((OriginalHeight * 1.0) / OriginalWidth) * TargetWidth;
			}
		}

		public static double AspectRatioGetWidth(double OriginalWidth, double OriginalHeight, double TargetHeight)
		{
			// Mirror of AspectRatioGetHeight: 200 × 100 at height 50 gives width 100, and a zero
			// height gives 0.
			if (OriginalHeight == 0) {
			  return 0;
			} else {
			  return ((OriginalWidth * 1.0) / OriginalHeight) * TargetHeight;
			}
		}

		//...the aspect ratio is preserved...there is extra space all around...
		public static void AspectRatioWithinBounds(double OriginalWidth, double OriginalHeight, double WidthLimit, double HeightLimit, out double NewWidth, out double NewHeight)
		{
		  // Tries filling the width first and falls back to filling the height when that is too
		  // tall; 400 × 300 within 200 × 100 would need height 150, so the height fit 133.33 × 100
		  // is used. With a zero original width the result is WidthLimit × 0.
		  double TargetWidth1 = WidthLimit;
		  double TargetHeight1 = AspectRatioGetHeight(OriginalWidth, OriginalHeight, WidthLimit);
		  double TargetWidth2 = AspectRatioGetWidth (OriginalWidth, OriginalHeight, HeightLimit);
		  double TargetHeight2 = HeightLimit;

		  if (TargetHeight1 <= HeightLimit) {
			NewWidth = TargetWidth1;
			NewHeight = TargetHeight1;
		  } else {
			NewWidth = TargetWidth2;
			NewHeight = TargetHeight2;
		  }
		}

		public static void AspectRatioWithinBounds(double OriginalWidth, double OriginalHeight, double WidthLimit, double HeightLimit, out System.Int32 NewWidth, out System.Int32 NewHeight)
		{
		  double DblWidth, DblHeight;

		  AspectRatioWithinBounds(OriginalWidth, OriginalHeight, WidthLimit, HeightLimit, out DblWidth, out DblHeight);

		  // Math.Round rounds halves to even, so 133.33 becomes 133 and 132.5 becomes 132.
		  NewWidth = (int)Math.Round(DblWidth);
		  NewHeight = (int)Math.Round(DblHeight);
		}

		public static SizeF AspectRatioWithinBounds(double OriginalWidth, double OriginalHeight, double WidthLimit, double HeightLimit)
		{
			double DblWidth, DblHeight;
			AspectRatioWithinBounds(OriginalWidth, OriginalHeight, WidthLimit, HeightLimit, out DblWidth, out DblHeight);
			// Same fit returned as a SizeF, with the doubles narrowed to float.
			return new SizeF((float)DblWidth, (float)DblHeight);
		}

		public static Size AspectRatioWithinBounds(System.Int32 OriginalWidth, System.Int32 OriginalHeight, System.Int32 WidthLimit, System.Int32 HeightLimit)
		{
		  System.Int32 IntWidth, IntHeight;
		  // The ints widen to double, so this calls the out-int overload and returns its rounded
		  // values.
		  AspectRatioWithinBounds(OriginalWidth, OriginalHeight, WidthLimit, HeightLimit, out IntWidth, out IntHeight);
		  return new Size(IntWidth, IntHeight);
		}
		#endregion

		//Position rectangles (or sizes defining a rectangle) within other rectangles
		public static RectangleF PositionRectangleHorizontallyWithinRectangle(RectangleF ThisRectangle, RectangleF InThisRectangle, System.Int32 h)
		{
		  // Only X moves: h < 0 aligns the left edges, 0 centres, h > 0 aligns the right edges.
		  // With an outer X of 10 and width 100, a width-40 rectangle goes to 40 when centred and
		  // to 70 on the right.
		  RectangleF result = ThisRectangle;

		  if (h < 0)
		  {
			//to the left...
			result.X = InThisRectangle.X;
			return result;
		  }
		  else if (h == 0)
		  {
			result.X = (InThisRectangle.X + ((InThisRectangle.Width - ThisRectangle.Width) / 2));
			return result;
		  }
		  else if (h > 0)
		  {
			//to the right...
			result.X = InThisRectangle.Right - ThisRectangle.Width;
			return result;
		  }
		  return result;
		} //end of function

		public static Rectangle PositionRectangleHorizontallyWithinRectangle(Rectangle ThisRectangle, Rectangle InThisRectangle, System.Int32 h)
		{
		  Rectangle result = ThisRectangle;

		  if (h < 0)
		  {
			//to the left...
			result.X = InThisRectangle.X;
			return result;
		  }
		  else if (h == 0)
		  {
			// Integer division truncates, so centring width 41 in width 100 gives an offset of 29,
			// leaving 30 on the right.
			result.X = (InThisRectangle.X + ((InThisRectangle.Width - ThisRectangle.Width) / 2));
			return result;
		  }
		  else if (h > 0)
		  {
			//to the right...
			result.X = InThisRectangle.Right - ThisRectangle.Width;
			return result;
		  }
		  return result;
		}

		public static RectangleF PositionRectangleVerticallyWithinRectangle(RectangleF ThisRectangle, RectangleF InThisRectangle, System.Int32 v)
		{
		  // Vertical counterpart: only Y moves, v < 0 to the top, 0 centred, v > 0 flush with the
		  // bottom.
		  RectangleF result = ThisRectangle;

		  if (v < 0)
		  {
			//to the top...
			result.Y = InThisRectangle.Y;
			return result;
		  }
		  else if (v == 0)
		  {
			result.Y = (InThisRectangle.Y + ((InThisRectangle.Height - ThisRectangle.Height) / 2));
			return result;
		  }
		  else if (v > 0)
		  {
			//down below...
			result.Y = InThisRectangle.Bottom - ThisRectangle.Height;
			return result;
		  }
		  return result;
		}

		public static Rectangle PositionRectangleVerticallyWithinRectangle(Rectangle ThisRectangle, Rectangle InThisRectangle, System.Int32 v)
		{
		  Rectangle result = ThisRectangle;

		  if (v < 0)
		  {
			//to the top...
			result.Y = InThisRectangle.Y;
			return result;
		  }
		  else if (v == 0)
		  {
			// Truncated like the horizontal integer version: height 41 in 100 starts 29 below the
			// top.
			result.Y = (InThisRectangle.Y + ((InThisRectangle.Height - ThisRectangle.Height) / 2));
			return result;
		  }
		  else if (v > 0)
		  {
			//down below...
			result.Y = InThisRectangle.Bottom - ThisRectangle.Height;
			return result;
		  }
		  return result;
		}

		public static RectangleF PositionRectangleWithinRectangle(SizeF ThisRectangle, RectangleF InThisRectangle, System.Int32 h, System.Int32 v)
		{
		  // The size is placed at the origin first; only its width and height matter, since both
		  // coordinates are then overwritten.
		  RectangleF ThisRect = new RectangleF(0,0, ThisRectangle.Width, ThisRectangle.Height);
		  return PositionRectangleWithinRectangle(ThisRect, InThisRectangle, h, v);
		}

		public static RectangleF PositionRectangleWithinRectangle(RectangleF ThisRectangle, RectangleF InThisRectangle, System.Int32 h, System.Int32 v)
		{
		  // Each step changes one coordinate only, so horizontal before vertical gives the same
		  // result as the reverse order.
		  RectangleF NewRectangle = PositionRectangleHorizontallyWithinRectangle(ThisRectangle, InThisRectangle, h);
		  return PositionRectangleVerticallyWithinRectangle(NewRectangle, InThisRectangle, v);
		}

		public static Rectangle PositionRectangleWithinRectangle(Rectangle ThisRectangle, Rectangle InThisRectangle, System.Int32 h, System.Int32 v)
		{
		  Rectangle NewRectangle = PositionRectangleHorizontallyWithinRectangle(ThisRectangle, InThisRectangle, h);
		  return PositionRectangleVerticallyWithinRectangle(NewRectangle, InThisRectangle, v);
		}

		//Check if a rectangle fits within an other...
		public static bool RectangleIsEntirelyWithinRectangle(Rectangle ThisRectangle, Rectangle IsEntirelyWithinThisRectangle)
		{
		  // Both rectangles are normalised first so negative widths or heights compare by their
		  // real edges; touching edges count as inside, e.g. (0, 0, 10, 10) lies within itself.
		  Rectangle R1 = GraphicUtilities.UnreverseRectangle(ThisRectangle);
		  Rectangle R2 = GraphicUtilities.UnreverseRectangle(IsEntirelyWithinThisRectangle);

		  return (R1.Left >= R2.Left && R1.Right <= R2.Right && R1.Top >= R2.Top && R1.Bottom <= R2.Bottom);
		}

		public static bool RectangleIsEntirelyWithinRectangle(RectangleF ThisRectangle, RectangleF IsEntirelyWithinThisRectangle)
		{
		  // Same test for floats, using exact comparisons.
		  RectangleF R1 = GraphicUtilities.UnreverseRectangle(ThisRectangle);
		  RectangleF R2 = GraphicUtilities.UnreverseRectangle(IsEntirelyWithinThisRectangle);

		  return (R1.Left >= R2.Left && R1.Right <= R2.Right && R1.Top >= R2.Top && R1.Bottom <= R2.Bottom);
		}


		//Round a floating point rectangle larger, then use
		//the Rectangle(floatx, floaty, floatWidth, floatHeight) function
		//to create an integer rectangle of the same size...
		public static RectangleF RoundRectangleLarger(RectangleF ARectangleF)
		{
		  float LeftRounded = ARectangleF.X;
		  float RightRounded = ARectangleF.Right;
		  float TopRounded = ARectangleF.Y;
		  float BottomRounded = ARectangleF.Bottom;

		  //...first round larger the X needed for this rectangle, and store it in a floating point return variable...
		  if (LeftRounded <= RightRounded)
		  {
			  // For a normal rectangle the low edge is floored and the high edge ceiled, so X 1.2
			  // with width 2.5 (right edge 3.7) becomes X 1 with width 3.
			  LeftRounded = (float)(Math.Floor(LeftRounded));
			  RightRounded = (float)(Math.Ceiling(RightRounded));
		  }
		  else
		  {
			  // A reversed rectangle has its low edge on the right, so the rounding directions
			  // swap and it still grows: X 3.7 with width -2.5 becomes X 4 with width -3.
			  LeftRounded = (float)(Math.Ceiling(LeftRounded));
			  RightRounded = (float)(Math.Floor(RightRounded));
		  }

		  //...then the Y
		  if (TopRounded <= BottomRounded)
		  {
			  TopRounded = (float)(Math.Floor(TopRounded));
			  BottomRounded = (float)(Math.Ceiling(BottomRounded));
		  }
		  else
		  {
			  TopRounded = (float)(Math.Ceiling(TopRounded));
			  BottomRounded = (float)(Math.Floor(BottomRounded));
		  }

		  // Width and height come from the rounded edges, so a reversed input stays reversed.
		  return new RectangleF(LeftRounded, TopRounded, RightRounded - LeftRounded, BottomRounded - TopRounded);
		}


		public static void RoundRectangleLarger(RectangleF RoundThisRectangleF, out Rectangle Result)
		{
		  RectangleF tmp = RoundRectangleLarger(RoundThisRectangleF);
		  // The edges are already whole numbers, so the int casts lose nothing while the values
		  // fit in an int.
		  Result = new Rectangle((int)(tmp.X), (int)(tmp.Y), (int)(tmp.Width), (int)(tmp.Height));
		}

		public static Rectangle ExpandRectangleToAccomodateAnotherRectangle(Rectangle ExpandThis, Rectangle ToAccomodateThis)
		{
		  // Each edge of the other rectangle is tested against both bounds, so a reversed
		  // ToAccomodateThis still widens the result; with ExpandThis (0, 0, 10, 10) and another
		  // whose Left is 20 and Right is 15, Right becomes 20 and the width 20.
		  System.Int32 Left = ExpandThis.Left;
		  System.Int32 Right = ExpandThis.Right;
		  System.Int32 Top = ExpandThis.Top;
		  System.Int32 Bottom = ExpandThis.Bottom;

		  if (ToAccomodateThis.Left < Left) Left = ToAccomodateThis.Left;
		  if (ToAccomodateThis.Right < Left) Left = ToAccomodateThis.Right;
		  
		  if (ToAccomodateThis.Left > Right) Right = ToAccomodateThis.Left;
		  if (ToAccomodateThis.Right > Right) Right = ToAccomodateThis.Right;
		  
		  if (ToAccomodateThis.Top < Top) Top = ToAccomodateThis.Top;
		  if (ToAccomodateThis.Bottom < Top) Top = ToAccomodateThis.Bottom;
		  
		  if (ToAccomodateThis.Top > Bottom) Bottom = ToAccomodateThis.Top;
		  if (ToAccomodateThis.Bottom > Bottom) Bottom = ToAccomodateThis.Bottom;

		  return new Rectangle(Left, Top, Right - Left, Bottom - Top);
		}

		//...Swap horizontal and/or vertical coordinates if any are reversed...
		public static Rectangle UnreverseRectangle(Rectangle UnreverseThis)
		{
		  // Rebuilds each axis from its smaller edge, so X 10 with width -4 (right edge 6) becomes
		  // X 6 with width 4; axes are handled separately and a normal rectangle comes back
		  // unchanged.
		  int l = UnreverseThis.X;
		  int r = UnreverseThis.Right;
		  int t = UnreverseThis.Y;
		  int b = UnreverseThis.Bottom;

		  Rectangle result = default(Rectangle);

		  if (l <= r)
		  {
			result.X = l;
			result.Width = r-l;
		  }
		  else
		  {
			result.X = r;
			result.Width = l-r;
		  }

		  if (t <= b)
		  {
			result.Y = t;
			result.Height = b-t;
		  }
		  else
		  {
			result.Y = b;
			result.Height = t-b;
		  }

		  return result;
		}

		public static RectangleF UnreverseRectangle(RectangleF UnreverseThis)
		{
		  // Float version with the same per-axis edge swap.
		  float l = UnreverseThis.X;
		  float r = UnreverseThis.Right;
		  float t = UnreverseThis.Y;
		  float b = UnreverseThis.Bottom;

		  RectangleF result = default(RectangleF);

		  if (l <= r)
		  {
			result.X = l;
			result.Width = r-l;
		  }
		  else
		  {
			result.X = r;
			result.Width = l-r;
		  }

		  if (t <= b)
		  {
			result.Y = t;
			result.Height = b - t;
		  }
		  else
		  {
			result.Y = b;
			result.Height = t -b;
		  }

		  return result;
		}



		//Scaling image colors...
		public static System.Drawing.Color ScaleColor(Color SourceColor, float A, float R, float G, float B)
		{
			// Each channel is multiplied, rounded half to even and clamped to 0..255 before
			// Color.FromArgb, which would throw otherwise: R 200 scaled by 1.5 gives 255, and
			// alpha 5 scaled by 0.5 gives 2.5, which rounds to 2.
			int newA, newR, newG, newB;

			newA = (int)(Math.Round(SourceColor.A * A));
			newR = (int)(Math.Round(SourceColor.R * R));
			newG = (int)(Math.Round(SourceColor.G * G));
			newB = (int)(Math.Round(SourceColor.B * B));
		  
			if (newA < 0) newA = 0;
			if (newA > 255) newA = 255;
		  
			if (newR < 0) newR = 0;
			if (newR > 255) newR = 255;
		  
			if (newG < 0) newG = 0;
			if (newG > 255) newG = 255;
		  
			if (newB < 0) newB = 0;
			if (newB > 255) newB = 255;

			return Color.FromArgb(newA, newR, newG, newB);
		}

		public static System.Drawing.Color ScaleColor(Color SourceColor, float A, float RGB)
		{
			// One shared factor for red, green and blue, with a separate alpha factor.
			return ScaleColor(SourceColor, A, RGB, RGB, RGB);
		}

		public static System.Drawing.Color ScaleColor(Color SourceColor, float ARGB)
		{
			return ScaleColor(SourceColor, ARGB, ARGB, ARGB, ARGB);
		}

		//Color to/from integer...
		public static Color IntToColor(int i)
		{
			// Uses the same top-byte-alpha layout that IntToARGB unpacks.
			return Color.FromArgb(i);
		}

		public static void IntToARGB(Int32 i, out System.Int32 A, out System.Int32 R, out System.Int32 G, out System.Int32 B)
		{
		  // The uint cast makes the shifts logical, so -1 (0xFFFFFFFF) unpacks to 255 in all four
		  // channels rather than a sign-extended alpha.
		  uint dw = (uint)i;

		  A = (int)((dw & 0xff000000) >> 0x18);
		  R = (int)((dw & 0xff0000) >> 0x10);
		  G = (int)((dw & 0xff00) >> 0x8);
		  B = (int)(dw & 0xff);
		}

        public static ARGBRecord IntToARGB(Int32 i)
        {
            ARGBRecord ARGB = new ARGBRecord();
            // The out arguments write straight into the struct's fields.
            IntToARGB(i, out ARGB.a, out ARGB.r, out ARGB.g, out ARGB.b);
            return ARGB;
        }

		public static System.Int32 ARGBToInt(System.Int32 A, System.Int32 R, System.Int32 G, System.Int32 B)
		{
		  // Channels are clamped and shifted in from alpha down to blue; (128, 255, 64, 32) packs
		  // to 0x80FF4020, which is negative as an int because alpha is at least 128.
		  uint dw = Convert.ToUInt32(RestrictColorElementRange(A));
		  dw <<= 0x8;
		  dw |= Convert.ToUInt32(RestrictColorElementRange(R));
		  dw <<= 0x8;
		  dw |= Convert.ToUInt32(RestrictColorElementRange(G));
		  dw <<= 0x8;
		  dw |= Convert.ToUInt32(RestrictColorElementRange(B));
		  return (int)dw;
		}

        public static System.Int32 ARGBToInt(ARGBRecord argb)
        {
            return ARGBToInt(argb.a, argb.r, argb.g, argb.b);
        }

        public static Int32 ColorToInt(Color c)
        {
            //... is the same as .ToArgb() on a color...
            return c.ToArgb();
        }

		/// <summary>
		/// Clamps one channel value to 0..255, e.g. 300 gives 255 and -5 gives 0; in-range values
		/// pass through unchanged.
		/// </summary>
		public static int RestrictColorElementRange(int ColorElementValue)
		{
		  if (ColorElementValue > 255) return 255;
		  if (ColorElementValue < 0) return 0;

		  return ColorElementValue;
		}
	}


	internal static class ARGBBitmapArray
	{
		public static Int32[] j;
	}
}
