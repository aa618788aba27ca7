/*
 * Sets a sprite's Height to a fixed value: each OnUpdate writes the stored Height to the sprite
 * and then lets the base class continue. The nested MetaClass is a singleton that reports this
 * type and builds new, blank instances through @new.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class SetSpriteHeightEvent : OneTimeSpriteEvent
	{
		/// <summary>
		/// Defaults to 0 until Height is set.
		/// </summary>
		private double fHeight;

		public double Height
		{
			get
			{
				return this.fHeight;
			}
			set
			{
				this.fHeight = value;
			}
		}

		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			this.Sprite.Height = this.fHeight;
			base.OnUpdate(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return SetSpriteHeightEvent.MetaClass.instance;
		}

		public class MetaClass : OneTimeSpriteEvent.MetaClass
		{
			internal static readonly SetSpriteHeightEvent.MetaClass instance = new SetSpriteHeightEvent.MetaClass();

			public static SetSpriteHeightEvent.MetaClass Instance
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
				return new SetSpriteHeightEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(SetSpriteHeightEvent);
				}
			}
		}
	}
}
