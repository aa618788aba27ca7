/*
 * Shifts a sprite's X by OffsetX over the event's Duration, starting from the X the sprite has
 * when the event becomes unmuted. OnUnmutedStart records that X, and each OnUpdate places the
 * sprite at the recorded X plus the elapsed fraction of the offset.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class ChangeSpriteRelativeXEvent : SpriteEvent
	{
		private double fStartX;
		private double fOffsetX;

		public double StartX
		{
			get
			{
				return this.fStartX;
			}
		}

		public double OffsetX
		{
			get
			{
				return this.fOffsetX;
			}
			set
			{
				this.fOffsetX = value;
			}
		}

		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			// With a Duration of 0 or less the fraction stays 1, so the full offset applies at
			// once. Otherwise, a start X of 10 with an offset of 30 gives X 25 halfway through.
			double Fraction = 1.0;
			if (this.Duration > 0L)
			{
				Fraction = (double)(e.Time - StartTime) / (double)Duration;
			}
			this.Sprite.X = this.StartX + Fraction * this.fOffsetX;
			base.OnUpdate(e);
		}

		protected override void OnUnmutedStart(SpriteTimeEventArgs e)
		{
			if (this.Sprite != null)
			{
				this.fStartX = this.Sprite.X;
			}
			base.OnUnmutedStart(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return ChangeSpriteRelativeXEvent.MetaClass.instance;
		}

		public class MetaClass : SpriteEvent.MetaClass
		{
			internal static readonly ChangeSpriteRelativeXEvent.MetaClass instance = new ChangeSpriteRelativeXEvent.MetaClass();

			public static ChangeSpriteRelativeXEvent.MetaClass Instance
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
				return new ChangeSpriteRelativeXEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(ChangeSpriteRelativeXEvent);
				}
			}
		}
	}
}
