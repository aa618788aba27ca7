/*
 * Animates a sprite's Width and Height together, each linearly from its start value to its end
 * value across the event's Duration. OnUnmutedStart may take both start values from the sprite
 * and, after a mute period, extend them backward by one shared stretch factor. OnUpdate then
 * writes both interpolated values from one Fraction before running the base update.
 */
namespace BRITETIX.SpriteEngine1.TimelineEvents
{
   using System;

   // ===================================================================
   public class ChangeSpriteWidthAndHeightEvent
   : FromCurrentStateSpriteEvent
   {
      // --------------------------------------------------------------
      // fStartWidth
      private double fStartWidth;
      // --------------------------------------------------------------
      public double StartWidth
      { get { return fStartWidth; } set { fStartWidth = value; } }

      // --------------------------------------------------------------
      // fStartHeight
      private double fStartHeight;
      // --------------------------------------------------------------
      public double StartHeight
      { get { return fStartHeight; } set { fStartHeight = value; } }

      // --------------------------------------------------------------
      // fEndWidth
      private double fEndWidth;
      // --------------------------------------------------------------
      public double EndWidth
      { get { return fEndWidth; } set { fEndWidth = value; } }

      // --------------------------------------------------------------
      // fEndHeight
      private double fEndHeight;
      // --------------------------------------------------------------
      public double EndHeight
      { get { return fEndHeight; } set { fEndHeight = value; } }

      // --------------------------------------------------------------
      // OnUpdate
      protected
      override void OnUpdate( SpriteTimeEventArgs e )
      {
         double Fraction = 1.0;
         if ( Duration > 0 )
         {
            // Example: Duration 200, e.Time - StartTime = 50 gives Fraction = 0.25; with Duration 0
            // or less, Fraction stays 1 and the end size is applied at once.
            Fraction = (double)( e.Time - StartTime ) / Duration;
         }
         // Example: width 100 to 300 and height 50 to 50 at Fraction 0.25 give Width 150 and an
         // unchanged Height of 50.
         double d_width = fEndWidth - fStartWidth;
         double d_height = fEndHeight - fStartHeight;
         // Both axes share one Fraction, so width and height reach their end values together.
         Sprite.Width = fStartWidth + Fraction * d_width;
         Sprite.Height = fStartHeight + Fraction * d_height;
         base.OnUpdate( e );
      }

      // --------------------------------------------------------------
      // OnUnmutedStart
      protected
      override void OnUnmutedStart( SpriteTimeEventArgs e )
      {
         // Otherwise the configured StartWidth and StartHeight are kept.
         if ( StartFromCurrent )
         {
            // Both start values are captured from the sprite at the same moment, before any
            // stretch.
            fStartWidth = Sprite.Width;
            fStartHeight = Sprite.Height;
            // Without a mute period the animation runs from the current size.
            if ( StartMutePeriod > 0 )
            {
               long RemainingTime = EndTime - UnmutedStartTime;
               // When no time remains, the captured size is used unchanged.
               if ( RemainingTime > 0 )
               {
                  double d_width = fEndWidth - fStartWidth;
                  double d_height = fEndHeight - fStartHeight;
                  // One Stretch of Duration / RemainingTime serves both axes. Example: Duration
                  // 200, RemainingTime 50, current width 80 and end width 100 turn the change of
                  // 20 into 80 and the start into 20, so Fraction 0.75 yields 80 and Fraction 1
                  // yields 100.
                  double Stretch = (double)Duration / RemainingTime;
                  d_width *= Stretch;
                  fStartWidth = fEndWidth - d_width;
                  d_height *= Stretch;
                  // Height follows the same rule, with its remaining change scaled by the same
                  // Stretch.
                  fStartHeight = fEndHeight - d_height;
               }
            }
         }
         // The start values are final before base.OnUnmutedStart runs.
         base.OnUnmutedStart( e );
      }

      // --------------------------------------------------------------
      // GetMetaClass
      public override SpriteEngineEvent.MetaClass GetMetaClass()
      {
         return MetaClass.instance;
      }

      // ==============================================================
      // MetaClass
      public new class MetaClass
      : FromCurrentStateSpriteEvent.MetaClass
      {
         // -----------------------------------------------------------
         // Create singleton instance.
         internal static readonly MetaClass instance = new MetaClass();
         public static MetaClass Instance
         { get { return ChangeSpriteWidthAndHeightEvent.MetaClass.instance; } }

         // -----------------------------------------------------------
         // ctor is internal, so no one else can create this class.
         internal protected MetaClass()
         {
         }

         // -----------------------------------------------------------
         // ActualType
         public override Type ActualType
         {
            get { return typeof( ChangeSpriteWidthAndHeightEvent ); }
         }

         // -----------------------------------------------------------
         // new
         public override object @new()
         {
            return new ChangeSpriteWidthAndHeightEvent();
         }
      }
   }
}
