/*
 * Shows or hides a sprite: OnUpdate copies the stored Visible flag onto the sprite and then calls
 * the base OnUpdate. Visible starts false, so an instance made by MetaClass.@new hides the sprite
 * unless the flag is set. The MetaClass is a single static instance that reports this type.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class SetSpriteVisibilityEvent : OneTimeSpriteEvent
	{
		private bool fVisible;

		public bool Visible
		{
			get
			{
				return this.fVisible;
			}
			set
			{
				this.fVisible = value;
			}
		}

		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			this.Sprite.Visible = this.fVisible;
			base.OnUpdate(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return SetSpriteVisibilityEvent.MetaClass.instance;
		}

		public class MetaClass : OneTimeSpriteEvent.MetaClass
		{
			internal static readonly SetSpriteVisibilityEvent.MetaClass instance = new SetSpriteVisibilityEvent.MetaClass();

			public static SetSpriteVisibilityEvent.MetaClass Instance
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
				return new SetSpriteVisibilityEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(SetSpriteVisibilityEvent);
				}
			}
		}
	}
}
