/*
 * Places a sprite at a fixed position: OnUpdate writes X and then Y to the sprite before calling
 * the base OnUpdate. Both coordinates default to 0. The MetaClass is held in one static field and
 * exposed through Instance and GetMetaClass, and its @new and ActualType refer to this class.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class SetSpriteXYEvent : OneTimeSpriteEvent
	{
		private double fX;
		private double fY;

		public double X
		{
			get
			{
				return this.fX;
			}
			set
			{
				this.fX = value;
			}
		}

		public double Y
		{
			get
			{
				return this.fY;
			}
			set
			{
				this.fY = value;
			}
		}

		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			this.Sprite.X = this.fX;
			this.Sprite.Y = this.fY;
			base.OnUpdate(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return SetSpriteXYEvent.MetaClass.instance;
		}

		public class MetaClass : OneTimeSpriteEvent.MetaClass
		{
			internal static readonly SetSpriteXYEvent.MetaClass instance = new SetSpriteXYEvent.MetaClass();

			public static SetSpriteXYEvent.MetaClass Instance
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
				return new SetSpriteXYEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(SetSpriteXYEvent);
				}
			}
		}
	}
}
