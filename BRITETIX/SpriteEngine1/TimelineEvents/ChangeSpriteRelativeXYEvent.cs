/*
 * Shifts a sprite's X and Y together by OffsetX and OffsetY over the event's Duration, relative to
 * the position the sprite holds when the event becomes unmuted. OnUnmutedStart records that
 * position, skipping the capture when no sprite is attached. OnUpdate then applies the same
 * elapsed fraction to both offsets, so the sprite moves along a straight line.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class ChangeSpriteRelativeXYEvent : SpriteEvent
	{
		private double fStartY;
		private double fStartX;
		private double fOffsetX;
		private double fOffsetY;

		public double StartX
		{
			get
			{
				return this.fStartX;
			}
		}

		public double StartY
		{
			get
			{
				return this.fStartY;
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

		public double OffsetY
		{
			get
			{
				return this.fOffsetY;
			}
			set
			{
				this.fOffsetY = value;
			}
		}

		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			// Example: a start of (0, 0), offsets of (40, 20), Duration 100 and e.Time 25 past
			// StartTime give a fraction of 0.25 and a position of (10, 5). A Duration of 0 gives a
			// fraction of 1.
			double Fraction = 1.0;
			if (this.Duration > 0L)
			{
				Fraction = (double)(e.Time - StartTime) / (double)Duration;
			}
			this.Sprite.X = this.StartX + Fraction * this.fOffsetX;
			this.Sprite.Y = this.StartY + Fraction * this.fOffsetY;
			base.OnUpdate(e);
		}

		protected override void OnUnmutedStart(SpriteTimeEventArgs e)
		{
			if (this.Sprite != null)
			{
				this.fStartX = this.Sprite.X;
				this.fStartY = this.Sprite.Y;
			}
			base.OnUnmutedStart(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return ChangeSpriteRelativeXYEvent.MetaClass.instance;
		}

		public class MetaClass : SpriteEvent.MetaClass
		{
			internal static readonly ChangeSpriteRelativeXYEvent.MetaClass instance = new ChangeSpriteRelativeXYEvent.MetaClass();

			public static ChangeSpriteRelativeXYEvent.MetaClass Instance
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
				return new ChangeSpriteRelativeXYEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(ChangeSpriteRelativeXYEvent);
				}
			}
		}
	}
}
