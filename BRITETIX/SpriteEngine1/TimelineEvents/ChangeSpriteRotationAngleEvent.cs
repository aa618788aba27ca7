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
         double q = 1.0;
         if ( Duration > 0 )
         {
            q = (double)( e.Time - StartTime ) / Duration;
         }
         double d_angle = fEndRotationAngle - fStartRotationAngle;
         Sprite.RotationAngle = fStartRotationAngle + q * d_angle;
         base.OnUpdate( e );
      }

      // --------------------------------------------------------------
      // OnUnmutedStart
      protected
      override void OnUnmutedStart( SpriteTimeEventArgs e )
      {
         if ( StartFromCurrent )
         {
            fStartRotationAngle = Sprite.RotationAngle;
            if ( StartMutePeriod > 0 )
            {
               long timePeriod = EndTime - UnmutedStartTime;
               if ( timePeriod > 0 )
               {
                  double d_angle = fEndRotationAngle - fStartRotationAngle;
                  double q = (double)Duration / timePeriod;
                  d_angle *= q;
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
            return new ChangeSpriteRotationAngleEvent();
         }
      }
   }
}
