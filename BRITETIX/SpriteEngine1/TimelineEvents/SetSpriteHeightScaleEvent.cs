/*
 * Writes a fixed HeightScale onto the sprite on each OnUpdate, before the base OnUpdate runs.
 * GetMetaClass hands back one shared MetaClass instance. Its @new returns a fresh event with
 * HeightScale at the default of 0, and its ActualType names this class.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	public class SetSpriteHeightScaleEvent : OneTimeSpriteEvent
	{
		private double fHeightScale;

		public double HeightScale
		{
			get
			{
				return this.fHeightScale;
			}
			set
			{
				this.fHeightScale = value;
			}
		}

		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			// The value is assigned as stored; no range is checked here.
			this.Sprite.HeightScale = this.fHeightScale;
			base.OnUpdate(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return SetSpriteHeightScaleEvent.MetaClass.instance;
		}

		public class MetaClass : OneTimeSpriteEvent.MetaClass
		{
			internal static readonly SetSpriteHeightScaleEvent.MetaClass instance = new SetSpriteHeightScaleEvent.MetaClass();

			public static SetSpriteHeightScaleEvent.MetaClass Instance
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
				return new SetSpriteHeightScaleEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(SetSpriteHeightScaleEvent);
				}
			}
		}
	}
}
