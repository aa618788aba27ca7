/*
 * Places a sprite at a fixed Y by writing the stored value in OnUpdate, leaving X as it is, before
 * calling the base OnUpdate. GetMetaClass returns the same static MetaClass instance for every
 * event of this type, and that instance builds new events through @new.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class SetSpriteYEvent : OneTimeSpriteEvent
	{
		private double fY;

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
			this.Sprite.Y = this.fY;
			base.OnUpdate(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return SetSpriteYEvent.MetaClass.instance;
		}

		public class MetaClass : OneTimeSpriteEvent.MetaClass
		{
			internal static readonly SetSpriteYEvent.MetaClass instance = new SetSpriteYEvent.MetaClass();

			public static SetSpriteYEvent.MetaClass Instance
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
				return new SetSpriteYEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(SetSpriteYEvent);
				}
			}
		}
	}
}
