/*
 * Places a sprite at a fixed X: OnUpdate writes the stored X to the sprite, leaving Y untouched,
 * and then calls the base OnUpdate. The nested MetaClass is a static singleton whose @new yields a
 * new event with X at 0.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class SetSpriteXEvent : OneTimeSpriteEvent
	{
		private double fX;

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

		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			this.Sprite.X = this.fX;
			base.OnUpdate(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return SetSpriteXEvent.MetaClass.instance;
		}

		public class MetaClass : OneTimeSpriteEvent.MetaClass
		{
			internal static readonly SetSpriteXEvent.MetaClass instance = new SetSpriteXEvent.MetaClass();

			public static SetSpriteXEvent.MetaClass Instance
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
				return new SetSpriteXEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(SetSpriteXEvent);
				}
			}
		}
	}
}
