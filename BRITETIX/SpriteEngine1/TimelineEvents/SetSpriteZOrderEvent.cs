/*
 * Gives a sprite a fixed ZOrder: OnUpdate assigns the stored integer to the sprite as it is and
 * then runs the base OnUpdate. ZOrder defaults to 0. GetMetaClass returns a single static
 * MetaClass whose @new builds a new event and whose ActualType is this class.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class SetSpriteZOrderEvent : OneTimeSpriteEvent
	{
		private int fZOrder;

		public int ZOrder
		{
			get
			{
				return this.fZOrder;
			}
			set
			{
				this.fZOrder = value;
			}
		}

		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			this.Sprite.ZOrder = this.fZOrder;
			base.OnUpdate(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return SetSpriteZOrderEvent.MetaClass.instance;
		}

		public class MetaClass : OneTimeSpriteEvent.MetaClass
		{
			internal static readonly SetSpriteZOrderEvent.MetaClass instance = new SetSpriteZOrderEvent.MetaClass();

			public static SetSpriteZOrderEvent.MetaClass Instance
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
				return new SetSpriteZOrderEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(SetSpriteZOrderEvent);
				}
			}
		}
	}
}
