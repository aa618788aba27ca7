/*
 * Moves a sprite's Y by OffsetY relative to where the sprite is when the event starts unmuted.
 * OnUnmutedStart records the sprite's Y as StartY, and each OnUpdate sets Y to StartY plus the
 * elapsed fraction of OffsetY. The motion is therefore relative to the position at that moment
 * rather than to a fixed start.
 */
namespace BRITETIX.SpriteEngine1.TimelineEvents
{
   using System;

   // ===================================================================
   public class ChangeSpriteRelativeYEvent
   : SpriteEvent
   {
      // --------------------------------------------------------------
      // fStartY
      private double fStartY;
      // --------------------------------------------------------------
      public double StartY
      { get { return fStartY; } }

      // --------------------------------------------------------------
      // fOffsetY
      private double fOffsetY;
      // --------------------------------------------------------------
      public double OffsetY
      { get { return fOffsetY; } set { fOffsetY = value; } }

      // --------------------------------------------------------------
      // OnUpdate
      protected
      override void OnUpdate( SpriteTimeEventArgs e )
      {
         double Fraction = 1.0;
         if ( Duration > 0 )
         {
            // Example: StartTime 100, Duration 50, e.Time 125 gives Fraction = 0.5. The long
            // difference is cast to double first so the division is not integer division.
            Fraction = (double)( e.Time - StartTime ) / Duration;
         }
         // Example: StartY 30, OffsetY 20 and Fraction 0.5 give Y 40. Fraction is not clamped, so
         // later times keep moving past 50.
         Sprite.Y = StartY + Fraction * OffsetY;
         base.OnUpdate( e );
      }

      // --------------------------------------------------------------
      // OnUnmutedStart
      protected
      override void OnUnmutedStart( SpriteTimeEventArgs e )
      {
         // With no sprite, StartY is left as it was, which is 0 before any capture.
         if ( Sprite != null )
         {
            // StartY has no setter, so this capture is the only way it changes.
            this.fStartY = Sprite.Y;
         }
         base.OnUnmutedStart( e );
      }

      // --------------------------------------------------------------
      // GetMetaClass
      public override SpriteEngineEvent.MetaClass GetMetaClass()
      {
         // Returns this class's meta-class singleton, which hides the base MetaClass through new.
         return MetaClass.instance;
      }

      // ==============================================================
      // MetaClass
      public new class MetaClass
      : SpriteEvent.MetaClass
      {
         // -----------------------------------------------------------
         // Create singleton instance.
         internal static readonly MetaClass instance = new MetaClass();
         public static MetaClass Instance
         { get { return ChangeSpriteRelativeYEvent.MetaClass.instance; } }

         // -----------------------------------------------------------
         // ctor is internal, so no one else can create this class.
         internal protected MetaClass()
         {
         }

         // -----------------------------------------------------------
         // ActualType
         public override Type ActualType
         {
            get { return typeof( ChangeSpriteRelativeYEvent ); }
         }

         // -----------------------------------------------------------
         // new
         public override object @new()
         {
            // Factory that the meta-class uses to create this event.
            return new ChangeSpriteRelativeYEvent();
         }
      }
   }
}
