/*
 * Applies a stored WidthScale to the sprite in OnUpdate and then runs the base update. The value
 * goes onto the sprite unchanged, with no check on its range. GetMetaClass returns the shared
 * MetaClass singleton, which constructs a blank event with WidthScale 0 and reports this class as
 * its ActualType.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class SetSpriteWidthScaleEvent : OneTimeSpriteEvent
	{
		private double fWidthScale;

		public double WidthScale
		{
			get
			{
				return this.fWidthScale;
			}
			set
			{
				this.fWidthScale = value;
			}
		}

		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			this.Sprite.WidthScale = this.fWidthScale;
			base.OnUpdate(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return SetSpriteWidthScaleEvent.MetaClass.instance;
		}

		public class MetaClass : OneTimeSpriteEvent.MetaClass
		{
			internal static readonly SetSpriteWidthScaleEvent.MetaClass instance = new SetSpriteWidthScaleEvent.MetaClass();

			public static SetSpriteWidthScaleEvent.MetaClass Instance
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
				return new SetSpriteWidthScaleEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(SetSpriteWidthScaleEvent);
				}
			}
		}
	}
}
