/*
 * Animates a sprite's alpha, red, green and blue linearly from a start colour to an end colour
 * over the event's Duration. Each channel has one backing field that two public properties read
 * and write, a short name such as StartA and a long name such as StartAlpha. OnUnmutedStart may
 * replace the start colour with the sprite's current colour and back-extrapolate it after a muted
 * start. OnUpdate then interpolates between the stored start and end colours on each tick and sets
 * all four channels on the sprite. All eight values default to 1, so an unconfigured event keeps
 * every channel at 1.
 */
namespace BRITETIX.SpriteEngine1.TimelineEvents
{
   using System;

   // ===================================================================
   public class ChangeSpriteARGBEvent
   : FromCurrentStateSpriteEvent
   {
      // --------------------------------------------------------------
      // fStartA
      private float fStartA = 1.0f;
      // --------------------------------------------------------------
      public float StartA
      {
         // The short-named and long-named properties share fields, so StartA and StartAlpha always
         // return the same value.
         get { return fStartA; }
         set { fStartA = value; }
      }

      // --------------------------------------------------------------
      // fEndA
      private float fEndA = 1.0f;
      // --------------------------------------------------------------
      public float EndA
      {
         get { return fEndA; }
         set { fEndA = value; }
      }

      // --------------------------------------------------------------
      // fStartR
      private float fStartR = 1.0f;
      // --------------------------------------------------------------
      public float StartR
      {
         get { return fStartR; }
         set { fStartR = value; }
      }

      // --------------------------------------------------------------
      // fEndR
      private float fEndR = 1.0f;
      // --------------------------------------------------------------
      public float EndR
      {
         get { return fEndR; }
         set { fEndR = value; }
      }

      // --------------------------------------------------------------
      // fStartG
      private float fStartG = 1.0f;
      // --------------------------------------------------------------
      public float StartG
      {
         get { return fStartG; }
         set { fStartG = value; }
      }

      // --------------------------------------------------------------
      // fEndG
      private float fEndG = 1.0f;
      // --------------------------------------------------------------
      public float EndG
      {
         get { return fEndG; }
         set { fEndG = value; }
      }

      // --------------------------------------------------------------
      // fStartB
      private float fStartB = 1.0f;
      // --------------------------------------------------------------
      public float StartB
      {
         get { return fStartB; }
         set { fStartB = value; }
      }

      // --------------------------------------------------------------
      // fEndB
      private float fEndB = 1.0f;
      // --------------------------------------------------------------
      public float EndB
      {
         get { return fEndB; }
         set { fEndB = value; }
      }

      // --------------------------------------------------------------
      // StartAlpha
      public float StartAlpha
      {
         // The long-named properties below alias the same eight fields as the short ones above;
         // for example, setting StartAlpha = 0.5 makes StartA read 0.5 as well.
         get { return fStartA; }
         set { fStartA = value; }
      }

      // --------------------------------------------------------------
      // EndAlpha
      public float EndAlpha
      {
         get { return fEndA; }
         set { fEndA = value; }
      }

      // --------------------------------------------------------------
      // StartRed
      public float StartRed
      {
         get { return fStartR; }
         set { fStartR = value; }
      }

      // --------------------------------------------------------------
      // EndRed
      public float EndRed
      {
         get { return fEndR; }
         set { fEndR = value; }
      }

      // --------------------------------------------------------------
      // StartGreen
      public float StartGreen
      {
         get { return fStartG; }
         set { fStartG = value; }
      }

      // --------------------------------------------------------------
      // EndGreen
      public float EndGreen
      {
         get { return fEndG; }
         set { fEndG = value; }
      }

      // --------------------------------------------------------------
      // StartBlue
      public float StartBlue
      {
         get { return fStartB; }
         set { fStartB = value; }
      }

      // --------------------------------------------------------------
      // EndBlue
      public float EndBlue
      {
         get { return fEndB; }
         set { fEndB = value; }
      }

      // --------------------------------------------------------------
      // OnUpdate
      protected
      override void OnUpdate( SpriteTimeEventArgs e )
      {
         // Fraction is used as computed, with no clamping: an e.Time before StartTime gives a
         // negative value and one past the end gives more than 1, and the colour follows the same
         // straight line.
         double Fraction = 1.0;
         if ( Duration > 0 )
         {
            // Progress fraction; with a non-positive Duration, Fraction = 1 and the end colour is
            // set immediately.
            Fraction = (double)( e.Time - StartTime ) / Duration;
         }
         // Each channel is interpolated in double and cast back to float; the extra braces only
         // scope the delta variables.
         float A;
         {
            // Example: StartA 0.2, EndA 1, Fraction 0.25 gives d_A 0.8 and A = 0.2 + 0.25 * 0.8 =
            // 0.4.
            float d_A = EndA - StartA;
            A = (float)(StartA + Fraction * d_A);
         };
         float R;
         {
            float d_R = EndR - StartR;
            R = (float)( StartR + Fraction * d_R );
         };
         float G;
         {
            float d_G = EndG - StartG;
            G = (float)( StartG + Fraction * d_G );
         };
         float B;
         {
            float d_B = EndB - StartB;
            B = (float)( StartB + Fraction * d_B );
         };
         // All four channels are set in one call, so every update sees a single consistent colour.
         Sprite.SetARGB( A, R, G, B );
         // The base update runs only after the new colour has been set on the sprite.
         base.OnUpdate( e );
      }

      // --------------------------------------------------------------
      // OnUnmutedStart
      protected
      override void OnUnmutedStart( SpriteTimeEventArgs e )
      {
         if ( StartFromCurrent )
         {
            // Under StartFromCurrent, the sprite's present colour replaces any configured start
            // colour.
            StartA = Sprite.Alpha;
            // The start is read from Red, Green and Blue, not from the Absolute values that
            // drawing multiplies by the layer colour.
            StartR = Sprite.Red;
            StartG = Sprite.Green;
            StartB = Sprite.Blue;
            if ( StartMutePeriod > 0 )
            {
               // A muted start means part of the span has already passed; the colour is
               // back-extrapolated only when time remains.
               long RemainingTime = EndTime - UnmutedStartTime;
               if ( RemainingTime > 0 )
               {
                  // Each delta is scaled by Duration/remaining. Example: Duration 100, 50
                  // remaining, alpha 0.8, end 1: delta 0.2 * 2 = 0.4, start = 0.6; starts may
                  // leave the 0 to 1 range.
                  float Stretch = (float)Duration / RemainingTime;
                  // The deltas are measured from the colour just captured, not from any configured
                  // start.
                  float d_A, d_R, d_G, d_B;
                  d_A = EndA - StartA;
                  d_R = EndR - StartR;
                  d_G = EndG - StartG;
                  d_B = EndB - StartB;
                  d_A *= Stretch;
                  d_R *= Stretch;
                  d_G *= Stretch;
                  d_B *= Stretch;
                  // Only the start values move and the end stays fixed; with Fraction equal to 1 -
                  // remaining/Duration at UnmutedStartTime, the interpolation gives back the
                  // captured colour there.
                  StartA = EndA - d_A;
                  StartR = EndR - d_R;
                  StartG = EndG - d_G;
                  StartB = EndB - d_B;
               }
            }
         }
         // The base start runs only after the start colour is final.
         base.OnUnmutedStart( e );
      }

      // --------------------------------------------------------------
      // SetStartARGB
      public
      void SetStartARGB( float A, float R, float G, float B )
      {
         // These are plain assignments with no range check; under StartFromCurrent they are
         // overwritten at the unmuted start.
         StartA = A; StartR = R; StartG = G; StartB = B;
      }

      // --------------------------------------------------------------
      // SetEndARGB
      public
      void SetEndARGB( float A, float R, float G, float B )
      {
         // End values are never changed by OnUnmutedStart, so the colour always heads towards what
         // is set here.
         EndA = A; EndR = R; EndG = G; EndB = B;
      }

      // --------------------------------------------------------------
      // SetARGB
      public
      void SetARGB( float _StartA, float _StartR, float _StartG, float _StartB,
                    float _EndA,   float _EndR,   float _EndG,   float _EndB )
      {
         // Start values are set before end values; each set method only assigns fields.
         SetStartARGB( _StartA, _StartR, _StartG, _StartB );
         SetEndARGB( _EndA, _EndR, _EndG, _EndB );
      }

      // --------------------------------------------------------------
      // GetMetaClass
      public override SpriteEngineEvent.MetaClass GetMetaClass()
      {
         // Returns this class's own singleton, so code that holds a base reference still gets the
         // ARGB event's MetaClass.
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
         /// <summary>
         /// Instance returns the same object as the internal field, created once when the class is
         /// initialised.
         /// </summary>
         public static MetaClass Instance
         { get { return ChangeSpriteARGBEvent.MetaClass.instance; } }

         // -----------------------------------------------------------
         // ctor is internal, so no one else can create this class.
         internal protected MetaClass()
         {
         }

         // -----------------------------------------------------------
         // ActualType
         public override Type ActualType
         {
            // ActualType reports the event type that @new creates.
            get { return typeof( ChangeSpriteARGBEvent ); }
         }

         // -----------------------------------------------------------
         // new
         public override object @new()
         {
            // Each call gives a new event with every channel at its default of 1.
            return new ChangeSpriteARGBEvent();
         }
      }
   }
}
