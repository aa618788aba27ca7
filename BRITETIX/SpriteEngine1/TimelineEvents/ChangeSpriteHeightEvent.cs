/*
 * Animates a sprite's Height linearly from a start value to an end value over the event's
 * Duration. OnUnmutedStart can replace the start with the sprite's current height and, after a
 * mute period, move it back along the line so the animation still ends at EndHeight. Each OnUpdate
 * then sets the interpolated height before running the base update.
 */
namespace BRITETIX.SpriteEngine1.TimelineEvents
{
   using System;

   // ===================================================================
   public class ChangeSpriteHeightEvent
   : FromCurrentStateSpriteEvent
   {
      // --------------------------------------------------------------
      // fStartHeight
      private double fStartHeight;
      // --------------------------------------------------------------
      public double StartHeight
      { get { return fStartHeight; } set { fStartHeight = value; } }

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
         // Fraction is not clamped, so times outside the event's span extrapolate along the same
         // line.
         if ( Duration > 0 )
         {
            Fraction = (double)( e.Time - StartTime ) / Duration;
         }
         double d_height = fEndHeight - fStartHeight;
         // Example: start 20, end 60 and Fraction 0.25 give 20 + 0.25 * 40 = 30.
         Sprite.Height = fStartHeight + Fraction * d_height;
         base.OnUpdate( e );
      }

      // --------------------------------------------------------------
      // OnUnmutedStart
      protected
      override void OnUnmutedStart( SpriteTimeEventArgs e )
      {
         // When StartFromCurrent is false, the configured StartHeight is kept.
         if ( StartFromCurrent )
         {
            fStartHeight = Sprite.Height;
            // Without a mute period the animation simply runs from the current height.
            if ( StartMutePeriod > 0 )
            {
               long RemainingTime = EndTime - UnmutedStartTime;
               // When no time remains, the captured height is used unchanged.
               if ( RemainingTime > 0 )
               {
                  double d_height = fEndHeight - fStartHeight;
                  // Example: Duration 100, RemainingTime 40, current 10 and end 50 turn the change
                  // of 40 into 100 and the start into -50, so Fraction 0.6 yields 10 and Fraction
                  // 1 yields 50.
                  double Stretch = (double)Duration / RemainingTime;
                  d_height *= Stretch;
                  fStartHeight = fEndHeight - d_height;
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
         { get { return ChangeSpriteHeightEvent.MetaClass.instance; } }

         // -----------------------------------------------------------
         // ctor is internal, so no one else can create this class.
         internal protected MetaClass()
         {
         }

         // -----------------------------------------------------------
         // ActualType
         public override Type ActualType
         {
            get { return typeof( ChangeSpriteHeightEvent ); }
         }

         // -----------------------------------------------------------
         // new
         public override object @new()
         {
            return new ChangeSpriteHeightEvent();
         }
      }
   }
}
