/*
 * Animates a sprite's HeightScale linearly from a start value to an end value across the event's
 * Duration. OnUnmutedStart may replace the start with the sprite's current HeightScale and, after
 * a mute period, extend it backward so the line still ends at EndHeightScale. Each OnUpdate then
 * writes the interpolated value before running the base update.
 */
namespace BRITETIX.SpriteEngine1.TimelineEvents
{
   using System;

   // ===================================================================
   public class ChangeSpriteHeightScaleEvent
   : FromCurrentStateSpriteEvent
   {
      // --------------------------------------------------------------
      // fStartHeightScale
      private double fStartHeightScale;
      // --------------------------------------------------------------
      public double StartHeightScale
      { get { return fStartHeightScale; } set { fStartHeightScale = value; } }

      // --------------------------------------------------------------
      // fEndHeightScale
      private double fEndHeightScale;
      // --------------------------------------------------------------
      public double EndHeightScale
      { get { return fEndHeightScale; } set { fEndHeightScale = value; } }

      // --------------------------------------------------------------
      // OnUpdate
      protected
      override void OnUpdate( SpriteTimeEventArgs e )
      {
         double Fraction = 1.0;
         if ( Duration > 0 )
         {
            // Fraction of Duration elapsed; Fraction stays 1 for a non-positive Duration, which
            // applies the end HeightScale at once.
            Fraction = (double)( e.Time - StartTime ) / Duration;
         }
         // Example: start 1.0, end 2.0 and Fraction 0.5 give 1.5. Fraction is not clamped, so
         // times past the end overshoot the end value.
         double d_height = fEndHeightScale - fStartHeightScale;
         Sprite.HeightScale = fStartHeightScale + Fraction * d_height;
         base.OnUpdate( e );
      }

      // --------------------------------------------------------------
      // OnUnmutedStart
      protected
      override void OnUnmutedStart( SpriteTimeEventArgs e )
      {
         // Otherwise the configured StartHeightScale is kept as set.
         if ( StartFromCurrent )
         {
            fStartHeightScale = Sprite.HeightScale;
            // Without a mute period the animation runs from the current scale.
            if ( StartMutePeriod > 0 )
            {
               long RemainingTime = EndTime - UnmutedStartTime;
               // When no time remains, the captured scale is used unchanged.
               if ( RemainingTime > 0 )
               {
                  double d_height = fEndHeightScale - fStartHeightScale;
                  // Example: Duration 100, RemainingTime 25, current 1.5 and end 2.0 turn the
                  // change of 0.5 into 2.0 and the start into 0.0, so Fraction 0.75 yields 1.5 and
                  // Fraction 1 yields 2.0.
                  double Stretch = (double)Duration / RemainingTime;
                  d_height *= Stretch;
                  fStartHeightScale = fEndHeightScale - d_height;
               }
            }
         }
         // The start value is final before base.OnUnmutedStart runs.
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
         { get { return ChangeSpriteHeightScaleEvent.MetaClass.instance; } }

         // -----------------------------------------------------------
         // ctor is internal, so no one else can create this class.
         internal protected MetaClass()
         {
         }

         // -----------------------------------------------------------
         // ActualType
         public override Type ActualType
         {
            get { return typeof( ChangeSpriteHeightScaleEvent ); }
         }

         // -----------------------------------------------------------
         // new
         public override object @new()
         {
            return new ChangeSpriteHeightScaleEvent();
         }
      }
   }
}
