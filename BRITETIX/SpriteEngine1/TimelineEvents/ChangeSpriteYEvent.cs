/*
 * Moves a sprite's Y linearly from StartY to EndY over the event's Duration. With StartFromCurrent
 * set, OnUnmutedStart takes the current Y as the start. When a mute period came first, it widens
 * the distance by Duration over the remaining time, so the sprite still arrives at EndY at
 * EndTime.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class ChangeSpriteYEvent : FromCurrentStateSpriteEvent
	{
		private double fStartY;
		private double fEndY;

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
			// A Duration of zero or less skips the division and uses a fraction of 1.
			double Fraction = 1.0;
			if (this.Duration > 0L)
			{
				Fraction = (double)(e.Time - StartTime) / (double)Duration;
			}
			double d_Y = this.fEndY - this.fStartY;
			this.Sprite.Y = this.fStartY + Fraction * d_Y;
			base.OnUpdate(e);
		}

		protected override void OnUnmutedStart(SpriteTimeEventArgs e)
		{
			if (this.StartFromCurrent)
			{
				this.fStartY = this.Sprite.Y;
				if (StartMutePeriod > 0L)
				{
					long RemainingTime = EndTime - UnmutedStartTime;
					if (RemainingTime > 0L)
					{
						// Example: Duration 80, RemainingTime 40, current Y 10 and EndY 30 give a
						// Stretch of 2. d_Y grows from 20 to 40, so StartY becomes -10.
						double Stretch = (double)Duration / (double)RemainingTime;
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
			return ChangeSpriteYEvent.MetaClass.instance;
		}

		public class MetaClass : FromCurrentStateSpriteEvent.MetaClass
		{
			internal static readonly ChangeSpriteYEvent.MetaClass instance = new ChangeSpriteYEvent.MetaClass();

			public static ChangeSpriteYEvent.MetaClass Instance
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
				return new ChangeSpriteYEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(ChangeSpriteYEvent);
				}
			}
		}
	}
}
