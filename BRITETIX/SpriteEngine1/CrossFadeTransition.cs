/*
 * Cross-fades between two sprite frames, either while drawing a sprite or by rendering the blend
 * into a new bitmap. Both static methods forward to one shared MetaClass instance, which holds the
 * drawing code and also reports the type and creates new instances.
 */
using System;
using System.Drawing;

namespace BRITETIX.SpriteEngine1
{
	class CrossFadeTransition : FrameTransition
	{
		public override FrameTransition.MetaClass GetMetaClass()
		{
			return MetaClass.instance;
		}

		public static void SpriteDraw(FrameBasedSpriteBase Sprite, Graphics Graphics, Layer Layer, SpriteFrame Frame1, SpriteFrame Frame2, float ts)
		{
			MetaClass.instance.SpriteDraw(Sprite, Graphics, Layer, Frame1, Frame2, ts);
		}

		public static Image RenderDummiesProvided(Image SourceImage1, Image SourceImage2, float ts)
		{
			return MetaClass.instance.RenderDummiesProvided(SourceImage1, SourceImage2, ts);
		}

		public new class MetaClass : FrameTransition.MetaClass
		{
			protected internal MetaClass() { }
			public static MetaClass Instance { get { return instance; } }
			internal static readonly MetaClass instance = new MetaClass();
			
			public override Type ActualType
			{
				get
				{
					return typeof(CrossFadeTransition);
				}
			}

			/// <summary>
			/// A null frame is skipped, so when one side is missing the other simply fades in or
			/// out. Each colour factor multiplies the sprite's absolute value by the layer's.
			/// </summary>
			public override void SpriteDraw(FrameBasedSpriteBase Sprite, Graphics Graphics, Layer Layer, SpriteFrame Frame1, SpriteFrame Frame2, float ts)
			{
				Image Image1, Image2;
				RectangleF r;
				Image1 = null;
				if (Frame1 != null)
				{
					Image1 = Frame1.Image;
				}

				Image2 = null;
				if (Frame2 != null)
				{
					Image2 = Frame2.Image;
				}

				float red = Sprite.AbsoluteRed * Layer.Red;
				float green = Sprite.AbsoluteGreen * Layer.Green;
				float blue = Sprite.AbsoluteBlue * Layer.Blue;
				float alpha = Sprite.AbsoluteAlpha * Layer.Alpha;

				r = new RectangleF(0, 0, (float)Sprite.FinalWidth, (float)Sprite.FinalHeight);

				// Opacity is split by ts. With alpha 1 and ts 0.25, the first image draws at 0.75
				// and the second at 0.25.
				if (Image1 != null)
				{
					GraphicUtilities.DrawImage(Graphics, Image1, r, alpha * (1 - ts), red, green, blue);
				}

				if (Image2 != null)
				{
					GraphicUtilities.DrawImage(Graphics, Image2, r, alpha * ts, red, green, blue);
				}
			}

			public override Image RenderDummiesProvided(Image SourceImage1, Image SourceImage2, float ts)
			{
				int Width1, Height1, Width2, Height2;
				Width1 = SourceImage1.Width;
				Height1 = SourceImage1.Height;
				Width2 = SourceImage2.Width;
				Height2 = SourceImage2.Height;
				int W, H;
				// The canvas takes the larger size on each axis, so a 32x16 and a 16x32 image give
				// 32x32, and each source is stretched over the whole canvas.
				W = Math.Max(Width1, Width2);
				H = Math.Max(Height1, Height2);
				Image i = new Bitmap(W, H, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				try
				{
					RectangleF r;
					r = new RectangleF(0, 0, W, H);
					using (Graphics Graphics = Graphics.FromImage(i))
					{
						GraphicUtilities.DrawImage(Graphics,
							SourceImage1,
							new RectangleF(0, 0, Width1, Height1),
							r,
							1 - ts,
							1, 1, 1);
						GraphicUtilities.DrawImage(Graphics,
							SourceImage2,
							new RectangleF(0, 0, Width2, Height2),
							r,
							ts,
							1, 1, 1);
					}
				}
				catch
				{
					// The new bitmap is disposed only on failure; on success the caller owns it.
					i.Dispose();
					throw;
				}
				return i;
			}

			public object @new()
			{
				return new CrossFadeTransition();
			}
		}
	}
}
