/*
 * Moves a sprite's X from StartX to EndX over the event's Duration. When StartFromCurrent is set,
 * OnUnmutedStart replaces StartX with the sprite's current X. If part of the event was muted, it
 * also pushes that start back, so the straight line passes through the current X and still reaches
 * EndX at EndTime.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class ChangeSpriteXEvent : FromCurrentStateSpriteEvent
	{
		private double fStartX;
		private double fEndX;

		public double StartX
		{
			get
			{
				return this.fStartX;
			}
			set
			{
				this.fStartX = value;
			}
		}

		public double EndX
		{
			get
			{
				return this.fEndX;
			}
			set
			{
				this.fEndX = value;
			}
		}

		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			double Fraction = 1.0;
			if (Duration > 0L)
			{
				Fraction = (double)(e.Time - StartTime) / (double)Duration;
			}
			double d_X = this.fEndX - this.fStartX;
			this.Sprite.X = this.fStartX + Fraction * d_X;
			base.OnUpdate(e);
		}

		protected override void OnUnmutedStart(SpriteTimeEventArgs e)
		{
			if (this.StartFromCurrent)
			{
				this.fStartX = this.Sprite.X;
				if (StartMutePeriod > 0L)
				{
					long RemainingTime = EndTime - UnmutedStartTime;
					if (RemainingTime > 0L)
					{
						// Example: Duration 100, RemainingTime 60, current X 40 and EndX 100 give
						// a Stretch of about 1.667. d_X grows from 60 to 100 and StartX becomes 0,
						// so at 40 past StartTime OnUpdate gives X 40, the current position.
						double Stretch = (double)Duration / (double)RemainingTime;
						double d_X = this.fEndX - this.fStartX;
						d_X *= Stretch;
						this.fStartX = this.fEndX - d_X;
					}
				}
			}
			base.OnUnmutedStart(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return ChangeSpriteXEvent.MetaClass.instance;
		}

		public class MetaClass : FromCurrentStateSpriteEvent.MetaClass
		{
			internal static readonly ChangeSpriteXEvent.MetaClass instance = new ChangeSpriteXEvent.MetaClass();

			public static ChangeSpriteXEvent.MetaClass Instance
			{
				get
				{
					return instance;
				}
			}

			protected internal MetaClass()
			{
			}

			public override object @new()
			{
				return new ChangeSpriteXEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(ChangeSpriteXEvent);
				}
			}
		}
	}
}
