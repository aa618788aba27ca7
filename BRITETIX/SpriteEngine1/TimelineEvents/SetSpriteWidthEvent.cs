/*
 * Sets a sprite's Width to the stored value each time OnUpdate runs, then defers to the base
 * OnUpdate. Its MetaClass is created once and reached through GetMetaClass or the static Instance.
 * It builds new instances through @new and reports the concrete type through ActualType.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class SetSpriteWidthEvent : OneTimeSpriteEvent
	{
		private double fWidth;

		public double Width
		{
			get
			{
				return this.fWidth;
			}
			set
			{
				this.fWidth = value;
			}
		}

		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			this.Sprite.Width = this.fWidth;
			base.OnUpdate(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return SetSpriteWidthEvent.MetaClass.instance;
		}

		public class MetaClass : OneTimeSpriteEvent.MetaClass
		{
			internal static readonly SetSpriteWidthEvent.MetaClass instance = new SetSpriteWidthEvent.MetaClass();

			public static SetSpriteWidthEvent.MetaClass Instance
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
				return new SetSpriteWidthEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(SetSpriteWidthEvent);
				}
			}
		}
	}
}
