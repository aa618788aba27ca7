/*
 * Plays a sequence of frames on a Timeline, asking the subclass's GetNextFrame for each new frame
 * until it reports that none remain. When a transition is set, one continuous event runs on each
 * update and moves ProtectedTransitionState from 0 to 1 over FrameTime while Frame1 fades into
 * Frame2. Without a transition, a one-time event fires every FrameTime and swaps in the next frame
 * whole. The sprite keeps a reference to the event it scheduled so that StopFrameRequests can take
 * it off the timeline, and each frame or timeline change calls it first so the previous chain is
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRITETIX.SpriteEngine1.TimelineEvents;

namespace BRITETIX.SpriteEngine1
{
	/// <summary>
	/// One-time timeline event marking the end of a frame's display time when no transition is
	/// used. Its MetaClass reports the type and creates instances.
	/// </summary>
	public class FrameTransitionSpriteBaseFrameTimeCompleteEvent : OneTimeSpriteEvent
	{
		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return MetaClass.instance;
		}

		public new class MetaClass : OneTimeSpriteEvent.MetaClass
		{
			protected internal MetaClass() { }
			public static MetaClass Instance { get { return instance; } }
			internal static readonly MetaClass instance = new MetaClass();
			
			public override Type ActualType
			{
				get
				{
					return typeof(FrameTransitionSpriteBaseFrameTimeCompleteEvent);
				}
			}

			public override object @new()
			{
				return new FrameTransitionSpriteBaseFrameTimeCompleteEvent();
			}
		}
	}

	/// <summary>
	/// Timeline event that stays in place and drives the transition state on each update.
	/// </summary>
	public class FrameTransitionContinuousSpriteEvent : ContinuousSpriteEvent
	{
		public override SpriteEngineEvent.MetaClass GetMetaClass()
		{
			return MetaClass.instance;
		}

		public new class MetaClass : ContinuousSpriteEvent.MetaClass
		{
			protected internal MetaClass() { }
			public static MetaClass Instance { get { return instance; } }
			internal static readonly MetaClass instance = new MetaClass();
			
			public override Type ActualType
			{
				get
				{
					return typeof(FrameTransitionContinuousSpriteEvent);
				}
			}

			public override object @new()
			{
				return new FrameTransitionContinuousSpriteEvent();
			}
		}

	}

	public abstract class FrameTransitionSpriteBase : FrameBasedSpriteBase
	{
		/// <summary>
		/// Display time of each frame in timeline time units; 100 until changed.
		/// </summary>
		private long fFrameTime = 100L;
		private Timeline fTimeline;
		private bool fActive;
		private SpriteFrame fFrame;
		private bool fUseTransitionOnInitialSettingOfFrame;
		private SpriteFrame fMidTransitionFrame;
		private FrameTransitionSpriteBaseFrameTimeCompleteEvent fLastActiveNoTransitionFrameTimeCompleteEvent;
		private long fTimeOfLastFrameRequest;
		private FrameTransitionContinuousSpriteEvent fActiveContinuousTransitionEvent;
		
		protected FrameTransitionSpriteBase()
		{}

		protected FrameTransitionSpriteBase(SpriteContainer _Parent)
			: base(_Parent)
		{}

		protected FrameTransitionSpriteBase(bool _OwnsFramesAndFrameSet)
			: base(_OwnsFramesAndFrameSet)
		{}

		protected FrameTransitionSpriteBase(SpriteContainer _Parent, bool _OwnsFramesAndFrameSet)
			: base(_Parent, _OwnsFramesAndFrameSet)
		{}

		/// <summary>
		/// The mid-transition frame is owned here and disposed with the sprite, and the frame
		/// events still scheduled are taken off the timeline.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				StopFrameRequests();
				if (fMidTransitionFrame != null)
				{
					fMidTransitionFrame.Dispose();
				}
			}
		}


		protected long FrameTime
		{
			get
			{
				return fFrameTime;
			}
			set
			{
				// Zero or below is rejected because FrameTime divides elapsed time into the
				// transition state and spaces the frame events. With zero, a new frame would be
				// due on every update.
				if (value <= 0)
				{
					throw new Exception("Frame time must be greater than zero");
				}
				fFrameTime = value;
			}
		}

		protected SpriteFrame Frame
		{
			get
			{
				return fFrame;
			}
		}

		protected bool UseTransitionOnInitialSettingOfFrame
		{
			get
			{
				return fUseTransitionOnInitialSettingOfFrame;
			}
			set
			{
				fUseTransitionOnInitialSettingOfFrame = value;
			}
		}

		protected Timeline Timeline
		{
			get
			{
				return fTimeline;
			}
			set
			{
				// Changing the timeline first removes pending events from the old one, so no
				// handler fires from a timeline the sprite no longer uses.
				if (fTimeline != value)
				{
					StopFrameRequests();
					fTimeline = value;
				}
			}
		}

		protected SpriteFrame MidTransitionFrame
		{
			get
			{
				return fMidTransitionFrame;
			}
			set
			{
				fMidTransitionFrame = value;
			}
		}

		protected bool Active { get { return fActive; } }

		protected FrameTransitionSpriteBaseFrameTimeCompleteEvent LastActiveNoTransitionFrameTimeCompleteEvent
		{
			get
			{
				return fLastActiveNoTransitionFrameTimeCompleteEvent;
			}
			set
			{
				fLastActiveNoTransitionFrameTimeCompleteEvent = value;
			}
		}

		protected long TimeOfLastFrameRequest
		{
			get
			{
				return fTimeOfLastFrameRequest;
			}
			set
			{
				fTimeOfLastFrameRequest = value;
			}
		}

		protected FrameTransitionContinuousSpriteEvent ActiveContinuousTransitionEvent
		{
			get
			{
				return fActiveContinuousTransitionEvent;
			}
			set
			{
				fActiveContinuousTransitionEvent = value;
			}
		}

		protected void ChangeFrame(SpriteFrame value)
		{
			// A timeline must be set before any frame change, since both paths schedule events on
			// it.
			if (Timeline == null)
			{
				throw new Exception("A timeline must be set for this sprite");
			}
			fFrame = value;
			if (ProtectedTransition != null)
			{
				ChangeFrameWithTransition(value);
			}
			else
			{
				ChangeFrameWithoutTransition(value);
			}
		}

		protected void ChangeFrameWithTransition(SpriteFrame value)
		{
			StopFrameRequests();
			fActive = true;
			// Frame timing counts from now, so the first GetNextFrame call comes one FrameTime
			// after this change.
			fTimeOfLastFrameRequest = Timeline.Time;
			FrameTransitionContinuousSpriteEvent ContinuousEvent = new FrameTransitionContinuousSpriteEvent();
			ContinuousEvent.StartTime = Timeline.Time;
			ContinuousEvent.Duration = 0;
			ContinuousEvent.Sprite = this;
			ContinuousEvent.UpdateEvent += new SpriteTimeEventHandler(TransitionContinuousUpdateEventHandler);
			Timeline.Events.Add(ContinuousEvent);
			ActiveContinuousTransitionEvent = ContinuousEvent;
			NewFrameReady(value);
			ProtectedTransitionState = 0f;
		}

		protected void ChangeFrameWithoutTransition(SpriteFrame value)
		{
			StopFrameRequests();
			fActive = true;
			// Both frames are the same, so the sprite shows value at once whatever the transition
			// state. The next frame is requested one FrameTime from now.
			ProtectedFrame1 = value;
			ProtectedFrame2 = value;
			ProtectedTransitionState = 0f;
			FrameTransitionSpriteBaseFrameTimeCompleteEvent NewEvent = new FrameTransitionSpriteBaseFrameTimeCompleteEvent();
			NewEvent.StartTime = Timeline.Time + FrameTime;
			NewEvent.Duration = 0;
			NewEvent.UpdateEvent += new SpriteTimeEventHandler(NoTransitionFrameTimeCompleteEventHandler);
			Timeline.Events.Add(NewEvent);
			LastActiveNoTransitionFrameTimeCompleteEvent = NewEvent;
		}

		protected void StopFrameRequests()
		{
			// Events are removed only when a request chain is active and a timeline exists; Active
			// is cleared in every case.
			if (Active && Timeline != null)
			{
				if (LastActiveNoTransitionFrameTimeCompleteEvent != null)
				{
					Timeline.Events.Remove(LastActiveNoTransitionFrameTimeCompleteEvent);
					LastActiveNoTransitionFrameTimeCompleteEvent = null;
				}
				if (ActiveContinuousTransitionEvent != null)
				{
					Timeline.Events.Remove(ActiveContinuousTransitionEvent);
					ActiveContinuousTransitionEvent = null;
				}
			}
			fActive = false;
		}

		protected void NoTransitionFrameTimeCompleteEventHandler(Object Sender, SpriteTimeEventArgs Args)
		{
			// The event now firing is forgotten first, so that StopFrameRequests below does not
			// try to remove it.
			LastActiveNoTransitionFrameTimeCompleteEvent = null;
			SpriteFrame NextFrame;
			FrameTransitionSpriteBaseFrameTimeCompleteEvent NewEvent;
			bool NoMoreFrames;
			NextFrame = GetNextFrame(out NoMoreFrames);
			if (NoMoreFrames)
			{
				// when there are no more frames, finish
				StopFrameRequests();
			}
			else
			{
				// next frame
				ProtectedFrame1 = NextFrame;
				ProtectedFrame2 = NextFrame;
				// With both frames equal, state 1 simply shows NextFrame in full.
				ProtectedTransitionState = 1f;
				if (Timeline != null)
				{
					NewEvent = new FrameTransitionSpriteBaseFrameTimeCompleteEvent();
					// Scheduling from Args.Time plus FrameTime chains each event one frame time
					// after this one.
					NewEvent.StartTime = Args.Time + FrameTime;
					NewEvent.Duration = 0;
					NewEvent.Sprite = this;
					NewEvent.UpdateEvent += new SpriteTimeEventHandler(NoTransitionFrameTimeCompleteEventHandler);
					Timeline.Events.Add(NewEvent);
					LastActiveNoTransitionFrameTimeCompleteEvent = NewEvent;
				}
			}

		}

		protected void TransitionContinuousUpdateEventHandler(Object Sender, SpriteTimeEventArgs Args)
		{
			SpriteFrame NextFrame;
			long TimeSinceLastFrameRequest;
			float NewTransitionState;
			bool NewFrameTimeDue;
			// Example with FrameTime 100 and the last request at 0: an update at 250 is due, so it
			// moves the request time to 100, fetches one frame, and sets the state to 150/100
			// clamped to 1. An update at 260 fetches another frame and gives 0.6. Advancing by
			// FrameTime, rather than jumping to Args.Time, keeps frames on a fixed schedule.
			TimeSinceLastFrameRequest = Args.Time - TimeOfLastFrameRequest;
			NewFrameTimeDue = TimeSinceLastFrameRequest >= FrameTime;
			if (NewFrameTimeDue)
			{
				TimeOfLastFrameRequest = TimeOfLastFrameRequest + FrameTime;
				bool NoMoreFrames;
				NextFrame = GetNextFrame(out NoMoreFrames);
				if (NoMoreFrames)
				{
					// With no frames left, the events are removed and the last frame is held fully
					// shown: Frame1 takes Frame2's value and the state is 1.
					StopFrameRequests();
					ProtectedFrame1 = ProtectedFrame2;
					ProtectedTransitionState = 1;
					return;
				}
				NewFrameReady(NextFrame);
			}
			TimeSinceLastFrameRequest = Args.Time - TimeOfLastFrameRequest;
			NewTransitionState = (float)TimeSinceLastFrameRequest / FrameTime;
			NewTransitionState = Math.Min(NewTransitionState, 1);
			ProtectedTransitionState = NewTransitionState;
		}

		protected void NewFrameReady(SpriteFrame NewFrame)
		{
			// Shifts the pair along: the old target becomes the fade source, the new frame becomes
			// the target, and the fade restarts at 0 from whatever was showing.
			ProtectedFrame1 = ProtectedFrame2;
			ProtectedFrame2 = NewFrame;
			ProtectedTransitionState = 0;
		}


		/// <summary>
		/// Subclasses return the frame to show next, or set NoMoreFrames to end playback; in that
		/// case both handlers ignore the returned frame.
		/// </summary>
		protected abstract SpriteFrame GetNextFrame(out bool NoMoreFrames);

		public override ColorControlSpriteContainer.MetaClass GetMetaClass()
		{
			return MetaClass.instance;
		}

		public new class MetaClass : FrameBasedSpriteBase.MetaClass
		{
			protected internal MetaClass() { }
			public static MetaClass Instance { get { return instance; } }
			internal static readonly MetaClass instance = new MetaClass();
			
			public override Type ActualType
			{
				get
				{
					return typeof(FrameTransitionSpriteBase);
				}
			}

			/// <summary>
			/// The class is abstract, so every factory overload throws instead of creating an
			/// instance.
			/// </summary>
			public override object @new(SpriteContainer _Parent, bool _OwnsFramesAndFrameSet)
			{
				throw new Exception("Abstract Class");
			}
			public override object @new(bool _OwnsFramesAndFrameSet)
			{
				throw new Exception("Abstract Class");
			}
			public override object @new(SpriteContainer _Parent)
			{
				throw new Exception("Abstract Class");
			}
			public override object @new()
			{
				throw new Exception("Abstract Class");
			}
		}

	}
}
