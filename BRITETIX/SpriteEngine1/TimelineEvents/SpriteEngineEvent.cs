/*
 * Timeline events built on a base event with a start and end time whose edges can be muted, so
 * that only the span from UnmutedStartTime to UnmutedEndTime counts. Subclasses bind events to a
 * sprite. The time setters keep the unmuted edge fixed while moving the outer edge, and StartTime,
 * EndTime and StartMutePeriod ignore writes while the event is Active. Events chain through
 * NextEvent: TriggerNextEvent moves the follow-up event so its unmuted part begins at the trigger
 * time, then hands it to the timeline. Subclasses change behaviour through the protected virtuals
 * behind SupportsMuting, OneTimeEvent and Continuous, and each type has a MetaClass singleton that
 * creates instances.
 */
namespace BRITETIX.SpriteEngine1.TimelineEvents {
	using System;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using BRITETIX.SpriteEngine1;

	public class SpriteEngineEvent {
	// Fields
		private SpriteEngineEvent fParallelEvent;
		private SpriteEngineEvent fNextEvent;
		private Int64 fEndTime;
		private Int64 fStartTime;
		private Int64 fEndMutePeriod;
		private Int64 fStartMutePeriod;
		protected Boolean fContinuous;
		/// <summary>
		/// Written only from inside the assembly; while true, the time setters ignore writes.
		/// </summary>
		internal Boolean fActive;

		// Events
		private SpriteTimeEventHandler UpdateEventHandler;
		private SpriteTimeEventHandler UnmutedStartEventHandler;
		private SpriteTimeEventHandler UnmutedEndEventHandler;
		// Private Methods
		private void TriggerEndingEvent() {
		}
// Public Methods
		protected virtual Boolean GetSupportsMuting() {
			// With muting off, both mute setters ignore writes, so both mutes stay 0 unless a
			// subclass returns true.
			return false;
		}
		protected virtual void SetOneTimeEvent(Boolean value) {}
		protected virtual Boolean GetOneTimeEvent() {
			return false;
		}
		/// <summary>
		/// Virtual so a subclass can refuse changes, as ContinuousSpriteEvent does.
		/// </summary>
		protected virtual void SetContinuous(Boolean value) {
			fContinuous = value;
		}
		protected virtual void OnUpdate(SpriteTimeEventArgs e) {
			if (UpdateEventHandler != null)
				UpdateEventHandler(this, e);
		}
		protected virtual void OnUnmutedStart(SpriteTimeEventArgs e) {
			if (UnmutedStartEventHandler != null)
				UnmutedStartEventHandler(this, e);
		}
		protected virtual void OnUnmutedEnd(SpriteTimeEventArgs e) {
			if (UnmutedEndEventHandler != null)
				UnmutedEndEventHandler(this, e);
		}

		/// <summary>
		/// Does nothing when there is no next event or it is already running. Example: a next event
		/// from 100 to 300 with mutes 20 and 10, triggered at 500, ends up spanning 480 to 680 with
		/// the same mutes, unmuted from 500 to 670.
		/// </summary>
		internal void TriggerNextEvent(Int64 TimeOfTrigger, Timeline ATimeline) {
			if (NextEvent != null && !NextEvent.Active) {
				Int64 oldDuration = NextEvent.Duration;
				Int64 oldStartMutePeriod = NextEvent.StartMutePeriod;
				Int64 oldEndMutePeriod = NextEvent.EndMutePeriod;
				// Backdating by the start mute puts the unmuted start exactly at the trigger time.
				// The start setter clamps the mute to 0 on this move, which is why the mutes are
				// saved first.
				NextEvent.StartTime = TimeOfTrigger - oldStartMutePeriod;
				NextEvent.Duration = oldDuration;
				// The time setters keep the old unmuted times, so the mutes are put back to move
				// with the event.
				NextEvent.StartMutePeriod = oldStartMutePeriod;
				NextEvent.EndMutePeriod = oldEndMutePeriod;
				SpriteEngineEvent tempSpriteEngineEvent_Ref = NextEvent;
				// The link is cleared before the timeline starts the event, so a second trigger
				// finds no next event and cannot start it again.
				fNextEvent = null;
				ATimeline.StartNewEvent(tempSpriteEngineEvent_Ref, true);
			}
		}
		internal void OnUpdate(Int64 Time) {
			OnUpdate(new SpriteTimeEventArgs(Time));
		}
		internal void OnUnmutedStart(Int64 Time) {
			OnUnmutedStart(new SpriteTimeEventArgs(Time));
		}
		internal void OnUnmutedEnd(Int64 Time) {
			OnUnmutedEnd(new SpriteTimeEventArgs(Time));
		}

		public SpriteEngineEvent() {
		}
		/// <summary>
		/// Shortens the active tail by growing the end mute instead of moving EndTime, so Duration
		/// is unchanged. Example: an event from 0 to 100 with no mutes, trimmed at 60, gets end
		/// mute 40 and unmuted end 60. Trims at or after the unmuted end do nothing, and the mute
		/// is capped so both mutes together never exceed Duration. On events without muting only
		/// the NextEvent clearing takes effect.
		/// </summary>
		public void TrimRight(Int64 TrimTime, [System.Runtime.InteropServices.DefaultParameterValue(true)] Boolean ClearNextEvent) {
			if (ClearNextEvent)
				NextEvent = null;
			if (TrimTime > EndTime)
				return;
			Int64 TimeEndingUnmuted = EndTime - EndMutePeriod;
			if (TrimTime >= TimeEndingUnmuted)
				return;
			Int64 NewEndMutePeriod = EndTime - TrimTime;
			if (NewEndMutePeriod < EndMutePeriod)
				return;
			if (StartMutePeriod + NewEndMutePeriod > Duration)
				NewEndMutePeriod = Duration - StartMutePeriod;
			EndMutePeriod = NewEndMutePeriod;
		}
		/// <summary>
		/// Mirrors TrimRight for the start: an event starting at 100, trimmed at 130, gets start
		/// mute 30 and unmuted start 130. It is ignored while Active or without muting, and it
		/// leaves NextEvent alone.
		/// </summary>
		public void TrimLeft(Int64 TrimTime) {
			if (TrimTime < StartTime)
				return;
			Int64 NewStartMutePeriod = TrimTime - StartTime;
			if (NewStartMutePeriod < StartMutePeriod) {
				return;
			}
			if (NewStartMutePeriod + EndMutePeriod > Duration)
				NewStartMutePeriod = Duration - EndMutePeriod;
			StartMutePeriod = NewStartMutePeriod;
		}
		public virtual SpriteEngineEvent.MetaClass GetMetaClass() {
			return SpriteEngineEvent.MetaClass.instance;
		}

		// Properties
		public Int64 StartTime {
			get  {
				return fStartTime;
			}
			// Keeps the unmuted start fixed. Start 100 with mute 20, moved to 90, gets mute 30 and
			// is still unmuted from 120; moved past 120, the mute clamps to 0 and the unmuted
			// start follows the new start.
			set {
				if (!Active) {
					if (fStartMutePeriod == 0)
						fStartTime = value;
					else {
						Int64 endUnmutedTime = fStartTime + fStartMutePeriod;
						fStartTime = value;
						fStartMutePeriod = endUnmutedTime - fStartTime;
						if (fStartMutePeriod < 0) {
							fStartMutePeriod = 0;
						}
					}
				}
			}
		}
		public Int64 EndTime {
			get  {
				return fEndTime;
			}
			// Keeps the unmuted end fixed. End 300 with mute 10, moved to 320, gets mute 30, and
			// the unmuted end is still 290.
			set {
				if (!Active) {
					if (fEndMutePeriod == 0L)
						fEndTime = value;
					else {
						Int64 startUnmutedTime = fEndTime - fEndMutePeriod;
						fEndTime = value;
						fEndMutePeriod = fEndTime - startUnmutedTime;
						if (fEndMutePeriod < 0L) {
							fEndMutePeriod = 0L;
						}
					}
				}
			}
		}
		public Int64 StartMutePeriod {
			get  {
				return fStartMutePeriod;
			}
			set {
				if (!Active && SupportsMuting) {
					fStartMutePeriod = value;
				}
			}
		}
		public Int64 EndMutePeriod {
			get  {
				return fEndMutePeriod;
			}
			set {
				// Unlike StartMutePeriod, this is written even while the event is Active, so
				// TrimRight can cut short a running event.
				if (SupportsMuting) {
					fEndMutePeriod = value;
				}
			}
		}
		public Int64 Duration {
			get  {
				return EndTime - StartTime;
			} 
			set {
				// Goes through EndTime, so it is ignored while Active and follows EndTime's mute
				// rules.
				EndTime = StartTime + value;;
			}
		}
		public Boolean SupportsMuting {
			get  { return GetSupportsMuting();}
		}
		public Boolean Active {
			get  { return fActive; }
		}
		public Boolean Continuous {
			get  {
				return fContinuous;
			}
			set {
				SetContinuous(value);
			}
		}
		public Boolean OneTimeEvent {
			get  { return GetOneTimeEvent();}
			set { SetOneTimeEvent(value); }
		}
		public SpriteEngineEvent NextEvent {
			get  {
				return fNextEvent;
			}
			set {
				fNextEvent = value;
			}
		}
		public SpriteEngineEvent ParallelEvent {
			get  {
				return fParallelEvent;
			}
			set {
				fParallelEvent = value;
			}
		}
		private Int32 fPriority;
		public Int32 Priority {
			get  {
				return fPriority;
			}
			set {
				fPriority = value;
			}
		}
		public Int64 UnmutedStartTime {
			get  { return StartTime + StartMutePeriod; }
		}
		public Int64 UnmutedEndTime {
			get  { return EndTime - EndMutePeriod; }
		}
		private Object fTag;
		public Object Tag {
			get  { return fTag; } 
			set { fTag = value; }
		}

			// Events
		public event SpriteTimeEventHandler UpdateEvent {
			add      {
					UpdateEventHandler += value;
			}
			remove   {
					UpdateEventHandler -= value;
			}
		}
		public event SpriteTimeEventHandler UnmutedStartEvent {
			add      {
					UnmutedStartEventHandler += value;
			}
			remove   {
					UnmutedStartEventHandler -= value;
			}
		}
		public event SpriteTimeEventHandler UnmutedEndEvent {
			add      {
					UnmutedEndEventHandler += value;
			}
			remove   {
					UnmutedEndEventHandler -= value;
			}
		}

			public class MetaClass{
				protected internal MetaClass(){}
				public static MetaClass Instance {
					get {
						return instance;
					} }
				internal static readonly MetaClass instance=new MetaClass();
				public virtual Type ActualType {
					get {
						return typeof(SpriteEngineEvent);
					}
				} 
				public virtual Object @new(){
					return new SpriteEngineEvent();
				} }
	} // SpriteEngineEvent
} //namespace BRITETIX.SpriteEngine1.TimelineEvents

namespace BRITETIX.SpriteEngine1.TimelineEvents {
	using System;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using BRITETIX.SpriteEngine1;
	/// <summary>
	/// Adds the sprite that the event acts on; nothing here checks it for null.
	/// </summary>
	public class SpriteEvent : SpriteEngineEvent {
	// Fields
		private Sprite fSprite;
		// Properties
		public Sprite Sprite {
			get  {
				return fSprite;
			}
			set {
				fSprite = value;
			}
		}

		public override SpriteEngineEvent.MetaClass GetMetaClass() {
			return SpriteEvent.MetaClass.instance;
		}
			public new class MetaClass: SpriteEngineEvent.MetaClass {
				protected internal MetaClass():base(){}
				public static new MetaClass Instance {
					get {
						return instance;

					} }
				internal static new readonly MetaClass instance=new MetaClass();
				public override Type ActualType {
					get {
						return typeof(SpriteEvent);
					}
				} 
				public override Object @new(){
					return new SpriteEvent();
				}
			}
			public SpriteEvent() {
		}
	}  // SpriteEvent
} // namespace BRITETIX.SpriteEngine1.TimelineEvents

namespace BRITETIX.SpriteEngine1.TimelineEvents {
	using System;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using BRITETIX.SpriteEngine1;
	public class OneTimeSpriteEvent : SpriteEvent {
	// Methods
		protected override Boolean GetOneTimeEvent() { 
			// Writes to OneTimeEvent are ignored, because the base setter is empty and not
			// overridden here.
			return true;
		}
		public override SpriteEngineEvent.MetaClass GetMetaClass() {
			return OneTimeSpriteEvent.MetaClass.instance;
		}
			public new class MetaClass: SpriteEvent.MetaClass {
				protected internal MetaClass():base(){}
				public static new MetaClass Instance {
					get {
						return instance;
					} }
				internal static new readonly MetaClass instance=new MetaClass();
				public override Type ActualType {
					get {
						return typeof(OneTimeSpriteEvent);
					}
				} 
				public override Object @new() {
					return new OneTimeSpriteEvent();
				}
			}
			public OneTimeSpriteEvent() : base() { }
	} // OneTimeSpriteEvent
} // namespace BRITETIX.SpriteEngine1.TimelineEvents

namespace BRITETIX.SpriteEngine1.TimelineEvents {
	using System;
	/// <summary>
	/// Event that can take its starting state from the sprite when its unmuted part begins
	/// (StartFromCurrent), instead of the start values it was given. It supports muting.
	/// </summary>
	public class FromCurrentStateSpriteEvent : SpriteEvent {
	// Fields
		private Boolean fStartFromCurrent;
		// Properties
		public Boolean StartFromCurrent {
			get  { return fStartFromCurrent; }
			set { fStartFromCurrent = value; }
		}
	// Methods
		protected override Boolean GetSupportsMuting() {
			// Turning muting on makes the mute setters take effect, so the trims and
			// TriggerNextEvent's mute restoration work for these events.
			return true;
		}
		public override SpriteEngineEvent.MetaClass GetMetaClass() {
			return FromCurrentStateSpriteEvent.MetaClass.instance;
		}
			public new class MetaClass: SpriteEvent.MetaClass {
				protected internal MetaClass():base(){}
				public static new MetaClass Instance {
					get {
						return instance;
					} }
				internal static new readonly MetaClass instance=new MetaClass();
				public override Type ActualType {
					get {
						return typeof(FromCurrentStateSpriteEvent);
					}
				} 
				public override Object @new() {
					return new FromCurrentStateSpriteEvent();
				}
			}
			public FromCurrentStateSpriteEvent() : base() { }
	} // FromCurrentStateSpriteEvent
} // namespace BRITETIX.SpriteEngine1.TimelineEvents

namespace BRITETIX.SpriteEngine1.TimelineEvents {
	using System;
	/// <summary>
	/// Event whose Continuous is always true, so the timeline never ends it by itself. Setting
	/// that property is ignored.
	/// </summary>
	public class ContinuousSpriteEvent : SpriteEvent {
	// Methods
		protected override void SetContinuous(Boolean value) {}
		public override SpriteEngineEvent.MetaClass GetMetaClass() {
			return ContinuousSpriteEvent.MetaClass.instance;
		}
			public new class MetaClass: SpriteEvent.MetaClass {
				protected internal MetaClass():base(){}
				public static new MetaClass Instance {
					get {
						return instance;
					} }
				internal static new readonly MetaClass instance=new MetaClass();
				public override Type ActualType {
					get {
						return typeof(ContinuousSpriteEvent);
					}
				} 
				public override Object @new() {
					return new ContinuousSpriteEvent();
				}
			}
			public ContinuousSpriteEvent() : base() {
				// Written to the field directly, because SetContinuous is overridden to ignore
				// writes.
				fContinuous = true;
			}
	} // ContinuousSpriteEvent
} // namespace BRITETIX.SpriteEngine1.TimelineEvents
