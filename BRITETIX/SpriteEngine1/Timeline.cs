/*
 * Keeps a pausable, scalable clock derived from the sprite engine's time, plus a list of events
 * kept in unmuted-start-time order. Each ProcessEvents call converts engine time to timeline time,
 * raises the before hook, starts due events, starts chained parallel events, finishes and removes
 * completed non-continuous events (letting each trigger its successor), updates the rest, then
 * raises the after hook. Timeline time reads zero until the first unpause, and the multiplier is
 * frozen from then on.
 */
using System;
using System.Collections.Generic;
using BRITETIX.GenericTypes;
using BRITETIX.SpriteEngine1.TimelineEvents;

namespace BRITETIX.SpriteEngine1
{
  public class Timeline
  {
    /// <summary>
    /// Ordered by OrderByUnmutedStartTimeComparer (set in the constructor), which lets
    /// StartAnyNewEvents stop at the first future start.
    /// </summary>
    private OrderedList<SpriteEngineEvent> fEvents;
    private double fTimeMultiplier;
    private bool fPaused;
    private SpriteEngine fSpriteEngine;
    /// <summary>
    /// True until the first Unpause; GetTime returns 0 and TimeMultiplier stays settable while it
    /// holds.
    /// </summary>
    private bool NeverUnpausedAsOfYet;
    /// <summary>
    /// The pause fields are unscaled engine time; the multiplier is applied only in GetTime.
    /// </summary>
    private long TimeLastPaused;
    private long TotalTimePausedUpUntilNow;
    private long TimeOfFirstUnpause;
    private TimelineTimeEventHandler fBeforeEventProcessing;
    private TimelineTimeEventHandler fAfterEventProcessing;

    public long Time
    {
      get
      {
        return GetTime(SpriteEngine.Time);
      }
    }

    /// <summary>
    /// Iterates a snapshot so changes to Events during start callbacks don't disturb indexing.
    /// Active events are skipped. The first inactive event whose start is still ahead ends the
    /// scan, relying on start-time order.
    /// </summary>
    protected void StartAnyNewEvents(long CurrentTime)
    {
      SpriteEngineEvent[] eventsCopy = new SpriteEngineEvent[Events.Count];
      Events.CopyTo(eventsCopy);
      for (int index = 0; index < eventsCopy.Length; index++)
      {
        SpriteEngineEvent current = eventsCopy[index];
        if (!current.Active)
        {
          if (CurrentTime >= current.UnmutedStartTime)
            StartNewEvent(current, false);
          else
            return;
        }
      }
    }

    protected void StartParallelEvents()
    {
      SpriteEngineEvent[] eventsCopy = new SpriteEngineEvent[Events.Count];
      Events.CopyTo(eventsCopy);
      for (int index = 0; index < eventsCopy.Length; index++)
        StartParallelEvent(eventsCopy[index]);
    }

    /// <summary>
    /// Scans back to front so RemoveAt doesn't shift unvisited entries. Removed events then get a
    /// final OnUpdate at their own end time in start order, and afterwards OnUnmutedEnd and
    /// TriggerNextEvent in end-time order. For example, with events ending at 120 and 100 both due
    /// at 150, the end callbacks run for 100 first, then 120.
    /// </summary>
    protected void RemoveCompletedEvents(long CurrentTime)
    {
      OrderedList<SpriteEngineEvent> endedEvents = new OrderedList<SpriteEngineEvent>(new OrderByUnmutedEndTimeComparer());
      List<SpriteEngineEvent> removedEvents = new List<SpriteEngineEvent>();
      for (int index = Events.Count - 1; index >= 0; index--)
      {
        SpriteEngineEvent current = Events[index];
        if (!current.Continuous && current.UnmutedEndTime <= CurrentTime)
        {
          removedEvents.Add(current);
          Events.RemoveAt(index);
          endedEvents.Add(current);
        }
      }
      for (int index = removedEvents.Count - 1; index >= 0; index--)
      {
        SpriteEngineEvent current = removedEvents[index];
        current.OnUpdate(current.UnmutedEndTime);
      }
      int endedCount = endedEvents.Count;
      for (int index = 0; index < endedCount; index++)
      {
        SpriteEngineEvent current = endedEvents[index];
        current.OnUnmutedEnd(current.UnmutedEndTime);
        current.TriggerNextEvent(current.UnmutedEndTime, this);
      }
      endedEvents.Clear();
    }

    /// <summary>
    /// Snapshot again; only events still active get an update at the current time.
    /// </summary>
    protected void UpdateActiveEvents(long CurrentTime)
    {
      SpriteEngineEvent[] eventsCopy = new SpriteEngineEvent[Events.Count];
      Events.CopyTo(eventsCopy);
      for (int index = 0; index < eventsCopy.Length; index++)
      {
        SpriteEngineEvent current = eventsCopy[index];
        if (current.Active)
          current.OnUpdate(CurrentTime);
      }
    }

    protected virtual void OnBeforeEventProcessing(TimelineTimeEventArgs e)
    {
      if (fBeforeEventProcessing != null)
        fBeforeEventProcessing(this, e);
    }

    protected virtual void OnAfterEventProcessing(TimelineTimeEventArgs e)
    {
      if (fAfterEventProcessing != null)
        fAfterEventProcessing(this, e);
    }

    protected void OnBeforeEventProcessing(long TimelineTime, long SpriteEngineTime, long TimeSinceLastProcessing)
    {
      OnBeforeEventProcessing(new TimelineTimeEventArgs(TimelineTime, SpriteEngineTime, TimeSinceLastProcessing));
    }

    protected void OnAfterEventProcessing(long TimelineTime, long SpriteEngineTime, long TimeSinceLastProcessing)
    {
      OnAfterEventProcessing(new TimelineTimeEventArgs(TimelineTime, SpriteEngineTime, TimeSinceLastProcessing));
    }

    /// <summary>
    /// No-op for an already active event. A one-time event has its end collapsed onto its unmuted
    /// start with no end mute. fActive is set before OnUnmutedStart runs.
    /// </summary>
    internal void StartNewEvent(SpriteEngineEvent Event, bool AddToTimelineEvents)
    {
      if (Event.Active)
        return;
      if (AddToTimelineEvents)
        Events.Add(Event);
      if (Event.OneTimeEvent)
      {
        Event.EndTime = Event.UnmutedStartTime;
        Event.EndMutePeriod = 0L;
      }
      Event.fActive = true;
      Event.OnUnmutedStart(Event.UnmutedStartTime);
    }

    /// <summary>
    /// Walks the ParallelEvent chain, clearing each link before starting the follower so the chain
    /// isn't walked twice. The follower's StartTime is its predecessor's unmuted start minus the
    /// follower's StartMutePeriod: for a predecessor at 500 and a mute of 100, it becomes 400. The
    /// walk stops at null or an already active follower.
    /// </summary>
    internal void StartParallelEvent(SpriteEngineEvent Event)
    {
      SpriteEngineEvent parallel = Event.ParallelEvent;
      while (parallel != null && !parallel.Active)
      {
        Event.ParallelEvent = null;
        parallel.StartTime = Event.UnmutedStartTime - parallel.StartMutePeriod;
        StartNewEvent(parallel, true);
        Event = parallel;
        parallel = Event.ParallelEvent;
      }
    }

    /// <summary>
    /// Timeline time of the previous pass, so the first pass's delta is measured from 0.
    /// </summary>
    private long TimeOfLastProcessEventsCall = 0L;

    /// <summary>
    /// fPaused starts true so that Unpause performs the first unpause, anchoring time at the
    /// current engine time.
    /// </summary>
    public Timeline(SpriteEngine ASpriteEngine, bool StartInPausedState)
    {
      fSpriteEngine = ASpriteEngine;
      fPaused = true;
      fTimeMultiplier = 1d;
      NeverUnpausedAsOfYet = true;
      fEvents = new OrderedList<SpriteEngineEvent>(new OrderByUnmutedStartTimeComparer());
      if (!StartInPausedState)
        Unpause();
    }

    public void ProcessEvents()
    {
      ProcessEvents(SpriteEngine.Time);
    }

    /// <summary>
    /// Starting comes before removal so that due one-time events end in the same pass. Removal
    /// comes before updating so finished events get only their end-time update.
    /// </summary>
    public void ProcessEvents(long SpriteEngineTime)
    {
      long timelineTime = GetTime(SpriteEngineTime);
      long timeSinceLastProcessing = timelineTime - TimeOfLastProcessEventsCall;
      TimeOfLastProcessEventsCall = timelineTime;
      OnBeforeEventProcessing(timelineTime, SpriteEngineTime, timeSinceLastProcessing);
      StartAnyNewEvents(timelineTime);
      StartParallelEvents();
      RemoveCompletedEvents(timelineTime);
      UpdateActiveEvents(timelineTime);
      OnAfterEventProcessing(timelineTime, SpriteEngineTime, timeSinceLastProcessing);
    }

    public void Pause()
    {
      Pause(SpriteEngine.Time);
    }

    public void Unpause()
    {
      Unpause(SpriteEngine.Time);
    }

    /// <summary>
    /// Repeated pauses are ignored, keeping the earliest pause time.
    /// </summary>
    public void Pause(long ExactTimeOfPause)
    {
      if (!Paused)
      {
        TimeLastPaused = ExactTimeOfPause;
        fPaused = true;
      }
    }

    /// <summary>
    /// The first unpause sets the time origin; later unpauses add the paused span to the running
    /// total.
    /// </summary>
    public void Unpause(long ExactTimeOfUnpause)
    {
      if (Paused)
      {
        if (NeverUnpausedAsOfYet)
        {
          TimeOfFirstUnpause = ExactTimeOfUnpause;
          fPaused = false;
          NeverUnpausedAsOfYet = false;
        }
        else
        {
          TotalTimePausedUpUntilNow += ExactTimeOfUnpause - TimeLastPaused;
          fPaused = false;
        }
      }
    }

    /// <summary>
    /// Example: first unpause at 1000, paused from 3000 to 4000, snapshot 6000, giving 6000 − 1000
    /// − 1000 = 4000; with multiplier 0.5 the result is 2000. While paused, time past
    /// TimeLastPaused is subtracted, so the value stays frozen. Truncation rounds toward zero.
    /// </summary>
    public long GetTime(long SpriteEngineTimeSnapshot)
    {
      if (NeverUnpausedAsOfYet)
        return 0L;
      long result = SpriteEngineTimeSnapshot - TimeOfFirstUnpause - TotalTimePausedUpUntilNow;
      if (Paused)
        result -= SpriteEngineTimeSnapshot - TimeLastPaused;
      return (long)Math.Truncate(result * TimeMultiplier);
    }

    /// <summary>
    /// Drops SpriteEvents whose Sprite is the same reference, with no end callbacks, and returns
    /// how many were dropped.
    /// </summary>
    public int RemoveSpriteEvents(Sprite ASprite)
    {
      int removedCount = 0;
      for (int index = Events.Count - 1; index >= 0; index--)
      {
        SpriteEvent spriteEvent = Events[index] as SpriteEvent;
        if (spriteEvent != null && ReferenceEquals(spriteEvent.Sprite, ASprite))
        {
          Events.RemoveAt(index);
          removedCount++;
        }
      }
      return removedCount;
    }

    public OrderedList<SpriteEngineEvent> Events
    {
      get
      {
        return fEvents;
      }
    }

    public SpriteEngine SpriteEngine
    {
      get
      {
        return fSpriteEngine;
      }
    }

    /// <summary>
    /// GetTime scales the whole elapsed time, so a later change would rescale times already
    /// reported; the setter therefore throws once unpaused.
    /// </summary>
    public double TimeMultiplier
    {
      get
      {
        return fTimeMultiplier;
      }
      set
      {
        if (NeverUnpausedAsOfYet)
          fTimeMultiplier = value;
        else
          throw new SpriteEngineException("Time multiplier can only be set for a Timeline prior to the first unpausing");
      }
    }

    /// <summary>
    /// Setting uses the current engine time as the pause or unpause moment.
    /// </summary>
    public bool Paused
    {
      get
      {
        return fPaused;
      }
      set
      {
        if (value)
          Pause();
        else
          Unpause();
      }
    }
    public event TimelineTimeEventHandler BeforeEventProcessingEvent
    {
      add
      {
        fBeforeEventProcessing = Delegate.Combine(fBeforeEventProcessing, value) as TimelineTimeEventHandler;
      }
      remove
      {
        fBeforeEventProcessing = Delegate.Remove(fBeforeEventProcessing, value) as TimelineTimeEventHandler;
      }
    }

    public event TimelineTimeEventHandler AfterEventProcessingEvent
    {
      add
      {
        fAfterEventProcessing = Delegate.Combine(fAfterEventProcessing, value) as TimelineTimeEventHandler;
      }
      remove
      {
        fAfterEventProcessing = Delegate.Remove(fAfterEventProcessing, value) as TimelineTimeEventHandler;
      }
    }
  }
}
