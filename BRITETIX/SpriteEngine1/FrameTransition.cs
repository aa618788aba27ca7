/*
 * Blends two sprite frame images into one transition image for a time value ts and draws it tinted
 * by sprite and layer colour factors. The static methods forward to the single
 * FrameTransition.MetaClass instance, whose virtual methods do the work. SpriteDraw calls Render,
 * which replaces a missing source with a blank bitmap before calling RenderDummiesProvided. The
 * base RenderDummiesProvided returns null, so the base meta-class draws nothing.
 */
namespace BRITETIX.SpriteEngine1
{
   using System;
   using System.Drawing.Imaging;
   using System.Drawing;

   // ===================================================================
   public class FrameTransition
   {
      // --------------------------------------------------------------
      // GetMetaClass
      public virtual MetaClass GetMetaClass()
      {
         return MetaClass.instance;
      }

      // --------------------------------------------------------------
      // SpriteDraw
      public static void SpriteDraw(
           FrameBasedSpriteBase Sprite
         , System.Drawing.Graphics Graphics
         , Layer Layer
         , SpriteFrame Frame1
         , SpriteFrame Frame2
         , float ts
         )
      {
         // Dispatches through FrameTransition.MetaClass.instance itself, not through any derived
         // meta-class.
         MetaClass.instance.SpriteDraw( Sprite, Graphics, Layer, Frame1, Frame2, ts );
      }

      // --------------------------------------------------------------
      // RenderDummiesProvided
      public static Image RenderDummiesProvided( Image SourceImage1, Image SourceImage2, float ts )
      {
         return MetaClass.instance.RenderDummiesProvided( SourceImage1, SourceImage2, ts );
      }

      // --------------------------------------------------------------
      // Render
      public static Image Render( Image SourceImage1, Image SourceImage2, float ts )
      {
         return MetaClass.instance.Render( SourceImage1, SourceImage2, ts );
      }

      // ==============================================================
      // MetaClass
      public class MetaClass
      {
         // -----------------------------------------------------------
         // Create singleton instance.
         internal static readonly MetaClass instance = new MetaClass();
         public static MetaClass Instance
         { get { return FrameTransition.MetaClass.instance; } }

         // -----------------------------------------------------------
         // ctor is internal, so no one else can create this class.
         internal protected MetaClass()
         {
         }

         // -----------------------------------------------------------
         // ActualType
         public virtual Type ActualType
         {
            get { return typeof( FrameTransition ); }
         }

         // -----------------------------------------------------------
         // SpriteDraw
         public virtual void SpriteDraw(
              FrameBasedSpriteBase Sprite
            , System.Drawing.Graphics Graphics
            , Layer Layer
            , SpriteFrame Frame1
            , SpriteFrame Frame2
            , float ts
            )
         {
            // A null frame gives a null source image, which Render replaces with a blank bitmap.
            Image SourceImage1 = null;
            if ( Frame1 != null )
            {
               SourceImage1 = Frame1.Image;
            }
            Image SourceImage2 = null;
            if ( Frame2 != null )
            {
               SourceImage2 = Frame2.Image;
            }
            // The rendered image is disposed when this block ends, so Render must return a new
            // image held by no one else, not a frame's own image.
            using ( Image TransitionimImage = Render( SourceImage1, SourceImage2, ts ) )
            {

               // Render returns null when both frames are null or when RenderDummiesProvided gives
               // no image, and nothing is drawn then.
               if ( TransitionimImage != null )
               {
                  RectangleF Rectangle = new RectangleF(
                      0
                    , 0
                    , (float)Sprite.FinalWidth
                    , (float)Sprite.FinalHeight
                    );
                  // Each factor is the sprite's absolute value times the layer's; for example,
                  // sprite alpha 0.5 under layer alpha 0.8 draws at 0.4.
                  float R = Sprite.AbsoluteRed * Layer.Red;
                  float G = Sprite.AbsoluteGreen * Layer.Green;
                  float B = Sprite.AbsoluteBlue * Layer.Blue;
                  float A = Sprite.AbsoluteAlpha * Layer.Alpha;
                  // The argument order here puts alpha before red, green and blue.
                  GraphicUtilities.DrawImage(
                       Graphics
                     , TransitionimImage
                     , Rectangle
                     , A
                     , R
                     , G
                     , B
                     );
               }
            }
         }

         // -----------------------------------------------------------
         // RenderDummiesProvided
         public virtual Image RenderDummiesProvided( Image SourceImage1, Image SourceImage2, float ts )
         {
            // The base behaviour makes no blend; when called from Render, both inputs are
            // non-null.
            return null;
         }

         // -----------------------------------------------------------
         // Render
         public virtual Image Render( Image SourceImage1, Image SourceImage2, float ts )
         {
            if ( (SourceImage1 == null) && (SourceImage2 == null) ) return null;
            Image SImage1 = null, SImage2 = null;
            int SWidth1 = 0, SHeight1 = 0, SWidth2 = 0, SHeight2 = 0;
            if ( SourceImage1 != null )
            {
               SWidth1 = SourceImage1.Width;
               SHeight1 = SourceImage1.Height;
            }
            if ( SourceImage2 != null )
            {
               SWidth2 = SourceImage2.Width;
               SHeight2 = SourceImage2.Height;
            }
            // Placeholder size is the larger of each dimension, so a 100x50 image with a null
            // partner gets a 100x50 blank partner. When both images exist these sizes are unused
            // and nothing is resized.
            int SWidth = Math.Max( SWidth1, SWidth2 );
            int SHeight = Math.Max( SHeight1, SHeight2 );
            try
            {
               if ( SourceImage1 == null )
               {
                  SImage1 = new Bitmap( SWidth, SHeight, PixelFormat.Format32bppArgb );
                  SourceImage1 = SImage1;
               }
               if ( SourceImage2 == null )
               {
                  SImage2 = new Bitmap( SWidth, SHeight, PixelFormat.Format32bppArgb );
                  SourceImage2 = SImage2;
               }
               // The result must not be either placeholder, since the finally block disposes both
               // before the caller uses the result.
               return RenderDummiesProvided( SourceImage1, SourceImage2, ts );
            }
            finally
            {
               // Only bitmaps made here are disposed; caller-supplied images are left alone.
               if ( SImage2 != null ) SImage2.Dispose();
               if ( SImage1 != null ) SImage1.Dispose();
            }
         }

         // -----------------------------------------------------------
         // new
         public object @new()
         {
            // Factory that creates a FrameTransition through the meta-class.
            return new FrameTransition();
         }
      }
   }
}
