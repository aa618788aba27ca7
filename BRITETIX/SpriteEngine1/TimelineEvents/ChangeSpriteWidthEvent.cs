/*
 * Animates a sprite's Width linearly from a start width to an end width across the event's
 * Duration. OnUnmutedStart may take the start from the sprite's current width and, after a mute
 * period, extend it backward so the line still ends at EndWidth. Each OnUpdate then writes the
 * interpolated width before running the base update.
 */
namespace BRITETIX.SpriteEngine1.TimelineEvents
{
   using System;

   // ===================================================================
   public class ChangeSpriteWidthEvent
   : FromCurrentStateSpriteEvent
   {
      // --------------------------------------------------------------
      // fStartWidth
      private double fStartWidth;
      // --------------------------------------------------------------
      public double StartWidth
      { get { return fStartWidth; } set { fStartWidth = value; } }

      // --------------------------------------------------------------
      // fEndWidth
      private double fEndWidth;
      // --------------------------------------------------------------
      public double EndWidth
      { get { return fEndWidth; } set { fEndWidth = value; } }

      // --------------------------------------------------------------
      // OnUpdate
      protected
      override void OnUpdate( SpriteTimeEventArgs e )
      {
         double Fraction = 1.0;
         if ( Duration > 0 )
         {
            // Cast before dividing to avoid integer division; Fraction = 1 when Duration is not
            // positive, so the end width is applied immediately.
            Fraction = (double)( e.Time - StartTime ) / Duration;
         }
         double d_width = fEndWidth - fStartWidth;
         // Example: start 40, end 120 and Fraction 0.5 give 80. Fraction is not clamped, so times
         // past the end overshoot EndWidth.
         Sprite.Width = fStartWidth + Fraction * d_width;
         base.OnUpdate( e );
      }

      // --------------------------------------------------------------
      // OnUnmutedStart
      protected
      override void OnUnmutedStart( SpriteTimeEventArgs e )
      {
         // Otherwise the configured StartWidth is kept.
         if ( StartFromCurrent )
         {
            fStartWidth = Sprite.Width;
            // Without a mute period the animation runs from the current width.
            if ( StartMutePeriod > 0 )
            {
               long RemainingTime = EndTime - UnmutedStartTime;
               // When no time remains, the captured width is used unchanged.
               if ( RemainingTime > 0 )
               {
                  double d_width = fEndWidth - fStartWidth;
                  // Example: Duration 100, RemainingTime 50, current width 60 and end 100 turn the
                  // change of 40 into 80 and the start into 20, so Fraction 0.5 yields 60 and
                  // Fraction 1 yields 100.
                  double Stretch = (double)Duration / RemainingTime;
                  d_width *= Stretch;
                  fStartWidth = fEndWidth - d_width;
               }
            }
         }
         // The start width is final before base.OnUnmutedStart runs.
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
         { get { return ChangeSpriteWidthEvent.MetaClass.instance; } }

         // -----------------------------------------------------------
         // ctor is internal, so no one else can create this class.
         internal protected MetaClass()
         {
         }

         // -----------------------------------------------------------
         // ActualType
         public override Type ActualType
         {
            get { return typeof( ChangeSpriteWidthEvent ); }
         }

         // -----------------------------------------------------------
         // new
         public override object @new()
         {
            return new ChangeSpriteWidthEvent();
         }
      }
   }
}
