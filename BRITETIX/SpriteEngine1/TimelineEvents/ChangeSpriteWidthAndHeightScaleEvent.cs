namespace BRITETIX.SpriteEngine1.TimelineEvents
{
   using System;

   // ===================================================================
   /// <summary>
   /// An event for Timeline that makes the sprite grow or shrink by 
   /// changing both WidthScale and HeightScale values of the sprite.
   /// </summary>
   public class ChangeSpriteWidthAndHeightScaleEvent
   : FromCurrentStateSpriteEvent
   {
      // --------------------------------------------------------------
      // fStartWidthScale
      private double fStartWidthScale;
      // --------------------------------------------------------------
      public double StartWidthScale
      { get { return fStartWidthScale; } set { fStartWidthScale = value; } }

      // --------------------------------------------------------------
      // fStartHeightScale
      private double fStartHeightScale;
      // --------------------------------------------------------------
      public double StartHeightScale
      { get { return fStartHeightScale; } set { fStartHeightScale = value; } }

      // --------------------------------------------------------------
      // fEndWidthScale
      private double fEndWidthScale;
      // --------------------------------------------------------------
      public double EndWidthScale
      { get { return fEndWidthScale; } set { fEndWidthScale = value; } }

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
            // Fraction is 0 at StartTime and 1 at the end; when Duration is not positive, Fraction
            // stays 1 and the end scales are set immediately.
            Fraction = (double)( e.Time - StartTime ) / Duration;
         }
         double d_width = fEndWidthScale - fStartWidthScale;
         double d_height = fEndHeightScale - fStartHeightScale;
         // Both scales use the same Fraction so the sprite grows or shrinks uniformly in time, even
         // when the two deltas differ.
         Sprite.WidthScale = fStartWidthScale + Fraction * d_width;
         Sprite.HeightScale = fStartHeightScale + Fraction * d_height;
         base.OnUpdate( e );
      }

      // --------------------------------------------------------------
      // OnUnmutedStart
      protected
      override void OnUnmutedStart( SpriteTimeEventArgs e )
      {
         if ( StartFromCurrent )
         {
            // The scales are read from the sprite only when StartFromCurrent is set; otherwise the
            // configured start scales apply.
            fStartWidthScale = Sprite.WidthScale;
            fStartHeightScale = Sprite.HeightScale;
            if ( StartMutePeriod > 0 )
            {
               // With a muted start, only EndTime - UnmutedStartTime remains; the adjustment below
               // is skipped when that is not positive.
               long RemainingTime = EndTime - UnmutedStartTime;
               if ( RemainingTime > 0 )
               {
                  double d_width = fEndWidthScale - fStartWidthScale;
                  double d_height = fEndHeightScale - fStartHeightScale;
                  // Stretch each remaining delta by Duration/remaining so the linear path over
                  // Duration passes through the current scale. Example: Duration 60, 30 remaining,
                  // scale 1.5, end 2: delta 0.5 * 2 = 1, start = 1.
                  double Stretch = (double)Duration / RemainingTime;
                  d_width *= Stretch;
                  fStartWidthScale = fEndWidthScale - d_width;
                  d_height *= Stretch;
                  fStartHeightScale = fEndHeightScale - d_height;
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
         { get { return ChangeSpriteWidthAndHeightScaleEvent.MetaClass.instance; } }

         // -----------------------------------------------------------
         // ctor is internal, so no one else can create this class.
         internal protected MetaClass()
         {
         }

         // -----------------------------------------------------------
         // ActualType
         public override Type ActualType
         {
            get { return typeof( ChangeSpriteWidthAndHeightScaleEvent ); }
         }

         // -----------------------------------------------------------
         // new
         public override object @new()
         {
            return new ChangeSpriteWidthAndHeightScaleEvent();
         }
      }
   }
}
