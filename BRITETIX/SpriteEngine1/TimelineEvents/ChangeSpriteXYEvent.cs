/*
 * Moves a sprite from (StartX, StartY) to (EndX, EndY) along a straight line over the event's
 * Duration. With StartFromCurrent set, OnUnmutedStart takes the sprite's current position as the
 * start. After a muted stretch at the beginning, it extrapolates that start backwards on both axes
 * by the same factor. The time that remains then still carries the sprite from where it is to the
 * end point by EndTime.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class ChangeSpriteXYEvent : FromCurrentStateSpriteEvent
	{
		private double fStartX;
		private double fStartY;
		private double fEndX;
		private double fEndY;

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

		public double StartY
		{
			get
			{
				return this.fStartY;
			}
			set
			{
				this.fStartY = value;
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

		public double EndY
		{
			get
			{
				return this.fEndY;
			}
			set
			{
				this.fEndY = value;
			}
		}

		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			// A Duration of 0 or less keeps the fraction at 1 and places the sprite on the end
			// point at once.
			double Fraction = 1.0;
			if (this.Duration > 0L)
			{
				Fraction = (double)(e.Time - StartTime) / (double)Duration;
			}
			double d_X = this.fEndX - this.fStartX;
			double d_Y = this.fEndY - this.fStartY;
			this.Sprite.X = this.fStartX + Fraction * d_X;
			this.Sprite.Y = this.fStartY + Fraction * d_Y;
			base.OnUpdate(e);
		}

		protected override void OnUnmutedStart(SpriteTimeEventArgs e)
		{
			if (this.StartFromCurrent)
			{
				this.fStartX = this.Sprite.X;
				this.fStartY = this.Sprite.Y;
				if (StartMutePeriod > 0L)
				{
					long RemainingTime = EndTime - UnmutedStartTime;
					if (RemainingTime > 0L)
					{
						// Example: Duration 100 and RemainingTime 50 give a Stretch of 2. A
						// current position of (60, 30) with an end of (100, 50) yields deltas of
						// (80, 40) and a start of (20, 10).
						double Stretch = (double)Duration / (double)RemainingTime;
						double d_X = this.fEndX - this.fStartX;
						d_X *= Stretch;
						this.fStartX = this.fEndX - d_X;
						double d_Y = this.fEndY - this.fStartY;
						d_Y *= Stretch;
						this.fStartY = this.fEndY - d_Y;
					}
				}
			}
			base.OnUnmutedStart(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return ChangeSpriteXYEvent.MetaClass.instance;
		}

		public class MetaClass : FromCurrentStateSpriteEvent.MetaClass
		{
			internal static readonly ChangeSpriteXYEvent.MetaClass instance = new ChangeSpriteXYEvent.MetaClass();

			public static ChangeSpriteXYEvent.MetaClass Instance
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
				return new ChangeSpriteXYEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(ChangeSpriteXYEvent);
				}
			}
		}
	}
}
