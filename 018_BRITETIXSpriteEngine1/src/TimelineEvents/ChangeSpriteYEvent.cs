using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	/// <summary>
	/// Moves the sprite's Y linearly from StartY to EndY over Duration; X is left alone.
	/// </summary>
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
			double num = 1.0;
			// With a zero or negative Duration the fraction is 1, so Y jumps to EndY.
			if (this.Duration > 0L)
			{
				num = (double)(e.Time - StartTime) / (double)Duration;
			}
			double num2 = this.fEndY - this.fStartY;
			this.Sprite.Y = this.fStartY + num * num2;
			base.OnUpdate(e);
		}

		protected override void OnUnmutedStart(SpriteTimeEventArgs e)
		{
			// Takes the start from the sprite's current Y. After a muted start it is extrapolated
			// backwards so EndY is still reached at EndTime.
			if (this.StartFromCurrent)
			{
				this.fStartY = this.Sprite.Y;
				if (StartMutePeriod > 0L)
				{
					long num = EndTime - UnmutedStartTime;
					// The adjustment is skipped when no time remains before EndTime, which avoids
					// dividing by zero.
					if (num > 0L)
					{
						double num2 = (double)Duration / (double)num;
						double num3 = this.fEndY - this.fStartY;
						num3 *= num2;
						this.fStartY = this.fEndY - num3;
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
