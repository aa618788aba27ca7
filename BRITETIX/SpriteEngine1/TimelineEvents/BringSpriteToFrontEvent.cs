/*
 * Timeline event that, when updated, moves its sprite in front of its siblings and then lets the
 * base one-time event handle the update. Its nested meta-class is one shared object that reports
 * the event's type and creates new events.
 */
using System;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
	/// <summary>
	/// Brings the sprite in front of its siblings once.
	/// </summary>
	public class BringSpriteToFrontEvent : OneTimeSpriteEvent
	{
		protected override void OnUpdate(SpriteTimeEventArgs e)
		{
			this.Sprite.BringToFront();
			base.OnUpdate(e);
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return BringSpriteToFrontEvent.MetaClass.instance;
		}

		public class MetaClass : OneTimeSpriteEvent.MetaClass
		{
			/// <summary>
			/// GetMetaClass and the Instance property both return this one object.
			/// </summary>
			internal static readonly BringSpriteToFrontEvent.MetaClass instance = new BringSpriteToFrontEvent.MetaClass();

			public static BringSpriteToFrontEvent.MetaClass Instance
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
				return new BringSpriteToFrontEvent();
			}

			public override Type ActualType
			{
				get
				{
					return typeof(BringSpriteToFrontEvent);
				}
			}
		}
	}
}
