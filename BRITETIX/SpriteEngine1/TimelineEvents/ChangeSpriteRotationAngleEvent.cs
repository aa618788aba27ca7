/*
 * Rotates a sprite linearly from a start angle to an end angle over the event's Duration.
 * OnUnmutedStart may take the sprite's current angle as the start and, after a muted start,
 * back-extrapolate it so that the line still reaches EndRotationAngle at the end. OnUpdate then
 * sets RotationAngle from the stored start, the end and the elapsed fraction on each tick. Angles
 * are interpolated as plain numbers with no wrap-around, so a start of 350 and an end of 10 pass
 * through 180 at the midpoint.
 */
namespace BRITETIX.SpriteEngine1.TimelineEvents
{
   using System;

   // ===================================================================
   public class ChangeSpriteRotationAngleEvent
   : FromCurrentStateSpriteEvent
   {
      // --------------------------------------------------------------
      // fStartRotationAngle
      private double fStartRotationAngle;
      // --------------------------------------------------------------
      public double StartRotationAngle
      { get { return fStartRotationAngle; } set { fStartRotationAngle = value; } }

      // --------------------------------------------------------------
      // fEndRotationAngle
      private double fEndRotationAngle;
      // --------------------------------------------------------------
      public double EndRotationAngle
      { get { return fEndRotationAngle; } set { fEndRotationAngle = value; } }

      // --------------------------------------------------------------
      // OnUpdate
      protected
      override void OnUpdate( SpriteTimeEventArgs e )
      {
         double Fraction = 1.0;
         if ( Duration > 0 )
         {
            // Example: StartTime 0, Duration 40, e.Time 10 gives Fraction 0.25; with a Duration of
            // 0 or less, Fraction stays 1 and the end angle is set at once.
            Fraction = (double)( e.Time - StartTime ) / Duration;
         }
         double d_angle = fEndRotationAngle - fStartRotationAngle;
         // Example: start 30, end 90, Fraction 0.5 gives 30 + 0.5 * 60 = 60.
         Sprite.RotationAngle = fStartRotationAngle + Fraction * d_angle;
         base.OnUpdate( e );
      }

      // --------------------------------------------------------------
      // OnUnmutedStart
      protected
      override void OnUnmutedStart( SpriteTimeEventArgs e )
      {
         if ( StartFromCurrent )
         {
            // Only under StartFromCurrent is the current angle used; otherwise the configured
            // StartRotationAngle stays.
            fStartRotationAngle = Sprite.RotationAngle;
            if ( StartMutePeriod > 0 )
            {
               // After a muted period, only the time from UnmutedStartTime to EndTime is left to
               // play.
               long RemainingTime = EndTime - UnmutedStartTime;
               if ( RemainingTime > 0 )
               {
                  double d_angle = fEndRotationAngle - fStartRotationAngle;
                  // Example: Duration 90, 30 remaining, angle 60, end 90: delta 30 * 3 = 90, so
                  // the start becomes 0.
                  double Stretch = (double)Duration / RemainingTime;
                  d_angle *= Stretch;
                  fStartRotationAngle = fEndRotationAngle - d_angle;
               }
            }
         }
         base.OnUnmutedStart( e );
      }

      // --------------------------------------------------------------
      // GetMetaClass
      public override SpriteEngineEvent.MetaClass GetMetaClass()
      {
         // Returns this class's singleton, so GetMetaClass gives the rotation event's MetaClass.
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
         { get { return ChangeSpriteRotationAngleEvent.MetaClass.instance; } }

         // -----------------------------------------------------------
         // ctor is internal, so no one else can create this class.
         internal protected MetaClass()
         {
         }

         // -----------------------------------------------------------
         // ActualType
         public override Type ActualType
         {
            get { return typeof( ChangeSpriteRotationAngleEvent ); }
         }

         // -----------------------------------------------------------
         // new
         public override object @new()
         {
            // Each call returns a new event with both angles at 0.
            return new ChangeSpriteRotationAngleEvent();
         }
      }
   }
}
