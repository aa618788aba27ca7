/*
 * Animates a sprite's WidthScale linearly from a start scale to an end scale across the event's
 * Duration. OnUnmutedStart may take the start from the sprite's current WidthScale and, after a
 * mute period, extend it backward so the line still ends at EndWidthScale. Each OnUpdate then
 * writes the interpolated scale before running the base update.
 */
namespace BRITETIX.SpriteEngine1.TimelineEvents
{
   using System;

   // ===================================================================
   public class ChangeSpriteWidthScaleEvent
   : FromCurrentStateSpriteEvent
   {
      // --------------------------------------------------------------
      // fStartWidthScale
      private double fStartWidthScale;
      // --------------------------------------------------------------
      public double StartWidthScale
      { get { return fStartWidthScale; } set { fStartWidthScale = value; } }

      // --------------------------------------------------------------
      // fEndWidthScale
      private double fEndWidthScale;
      // --------------------------------------------------------------
      public double EndWidthScale
      { get { return fEndWidthScale; } set { fEndWidthScale = value; } }

      // --------------------------------------------------------------
      // OnUpdate
      protected
      override void OnUpdate( SpriteTimeEventArgs e )
      {
         double Fraction = 1.0;
         if ( Duration > 0 )
         {
            // The elapsed time is cast to double before dividing; Fraction = 1 when Duration is not
            // positive.
            Fraction = (double)( e.Time - StartTime ) / Duration;
         }
         double d_width = fEndWidthScale - fStartWidthScale;
         // Example: start 0.5, end 1.5 and Fraction 0.2 give 0.7. Fraction is not clamped, so
         // times past the end overshoot EndWidthScale.
         Sprite.WidthScale = fStartWidthScale + Fraction * d_width;
         base.OnUpdate( e );
      }

      // --------------------------------------------------------------
      // OnUnmutedStart
      protected
      override void OnUnmutedStart( SpriteTimeEventArgs e )
      {
         // Otherwise the configured StartWidthScale is kept.
         if ( StartFromCurrent )
         {
            fStartWidthScale = Sprite.WidthScale;
            // Without a mute period the animation runs from the current scale.
            if ( StartMutePeriod > 0 )
            {
               long RemainingTime = EndTime - UnmutedStartTime;
               // When no time remains, the captured scale is used unchanged.
               if ( RemainingTime > 0 )
               {
                  double d_width = fEndWidthScale - fStartWidthScale;
                  // Example: Duration 80, RemainingTime 20, current 1.0 and end 2.0 turn the
                  // change of 1.0 into 4.0 and the start into -2.0, so Fraction 0.75 yields 1.0
                  // and Fraction 1 yields 2.0.
                  double Stretch = (double)Duration / RemainingTime;
                  d_width *= Stretch;
                  fStartWidthScale = fEndWidthScale - d_width;
               }
            }
         }
         // The start scale is final before base.OnUnmutedStart runs.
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
         { get { return ChangeSpriteWidthScaleEvent.MetaClass.instance; } }

         // -----------------------------------------------------------
         // ctor is internal, so no one else can create this class.
         internal protected MetaClass()
         {
         }

         // -----------------------------------------------------------
         // ActualType
         public override Type ActualType
         {
            get { return typeof( ChangeSpriteWidthScaleEvent ); }
         }

         // -----------------------------------------------------------
         // new
         public override object @new()
         {
            return new ChangeSpriteWidthScaleEvent();
         }
      }
   }
}
