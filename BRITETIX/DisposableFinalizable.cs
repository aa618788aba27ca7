/*
 * Provides a disposal base whose Dispose(bool) runs under the instance lock, a pausable
 * millisecond stopwatch built on the 32-bit tick count, a static nudger, and a list of text lines
 * loaded from a file or stream. Each stopwatch registers with the nudger when built and
 * unregisters when disposed. The nudger's hourly timer calls each registered stopwatch's Nudge, so
 * a tick-count wraparound is seen even if nobody reads the stopwatch. Stopwatch methods lock on
 * the instance and the nudger locks on its type; Monitor locks are re-entrant, so nested calls
 * within one class do not block themselves.
 */
using System;


namespace BRITETIX
{


/// <summary>
/// Subclasses implement Dispose(bool), and every call to it goes through LockedDispose, so it runs
/// holding the instance lock that Stopwatch also uses for its timing state.
/// </summary>
public abstract class DisposableObject : IDisposable
{
   protected abstract void Dispose(bool disposing);
   internal void LockedDispose(bool disposing)
   {
      System.Threading.Monitor.Enter(this);
      try
      {
         Dispose(disposing);
      }
      finally
      {
         System.Threading.Monitor.Exit(this);
      }
   }
   /// <summary>
   /// Finalization is suppressed first, so a FinalizableObject disposed here does not later run its
   /// finalizer and call Dispose(false) again.
   /// </summary>
   public void Dispose()
   {
      System.GC.SuppressFinalize(this);
      LockedDispose(true);
   }

} // end DisposableObject 


public abstract class FinalizableObject : DisposableObject
{
   ~FinalizableObject()
   {
      LockedDispose(false);
   }

} // end FinalizableObject 


public sealed class Stopwatch : DisposableObject
{
   private bool         fActive;
   private bool         fPaused;
   private long         StartTime;
   private long         AccumulatedTime;
   private long         TimeAdjustment;
   /// <summary>
   /// Counts wraps of the tick count past its 32-bit maximum since Start; each wrap adds 2^32 ms to
   /// GetCurrentTime.
   /// </summary>
   private uint         WrapCount;
   /// <summary>
   /// A reading smaller than this previous one means the tick count wrapped.
   /// </summary>
   private uint         PreviousWrapCountCheckTime;
   /// <summary>
   /// Records whether the watch was running at Pause, so UnPause restarts it only in that case.
   /// </summary>
   private bool         PrePausedActiveState;

   public TimeSpan TimeSpan { get { return System.TimeSpan.FromMilliseconds(Milliseconds); } }
   /// <summary>
   /// Running: the current run plus earlier runs plus the adjustment, e.g. started at 1000, now
   /// 4000, accumulated 500, adjustment -200 gives 3300. Stopped: accumulated plus adjustment.
   /// </summary>
   public long Milliseconds
   {
      get
      {
         if (Active)
            return GetCurrentTime() - StartTime
                    + AccumulatedTime
                    + TimeAdjustment;
         else
            return AccumulatedTime + TimeAdjustment; 
      }
   }
   /// <summary>
   /// Extends the tick count to 64 bits: with WrapCount 1 and a tick of 5 the result is 4294967296
   /// + 5 = 4294967301. It is only comparable with a StartTime from the same run, since Start
   /// resets WrapCount.
   /// </summary>
   private long GetCurrentTime()
   {
      System.Threading.Monitor.Enter(this);
      try
      {
         uint Milliseconds = BRITETIX.WindowsAPI.SystemFunctions.GetTickCount();
         UpdateWrapCount(Milliseconds);   // note re-entrancy
         return (Milliseconds + 0x100000000L * WrapCount);
      }
      finally
      {
         System.Threading.Monitor.Exit(this);
      }
   }
   /// <summary>
   /// A reading of 10 after 4294967290 increments WrapCount. Two wraps between checks would count
   /// as one, so a check is needed at least once per wrap period of about 49.7 days.
   /// </summary>
   private void UpdateWrapCount(uint msec)
   {
      System.Threading.Monitor.Enter(this);
      try
      {
         if (PreviousWrapCountCheckTime > msec) WrapCount++;
          PreviousWrapCountCheckTime = msec; 
      }
      finally
      {
         System.Threading.Monitor.Exit(this);
      }
   }
   /// <summary>
   /// Runs on the nudger's timer thread; stopped watches are skipped because Start clears the wrap
   /// state anyway.
   /// </summary>
   internal void Nudge()
   {
      System.Threading.Monitor.Enter(this);
      try
      {
         if (Active)
            UpdateWrapCount(BRITETIX.WindowsAPI.SystemFunctions.GetTickCount());
      }
      finally
      {
         System.Threading.Monitor.Exit(this);
      }                             
   }
   /// <summary>
   /// Stopwatch has no finalizer, so this is reached only through Dispose() with true;
   /// unregistering drops the nudger's reference and may stop its timer.
   /// </summary>
   protected override void Dispose(bool disposing)
   {
      System.Diagnostics.Debug.Assert(disposing, "disposing");
      if (disposing)
        StopwatchNudger.Unregister(this);
   }
   public Stopwatch() : base()
   {
      AccumulatedTime = 0;
      TimeAdjustment = 0;
      fActive = false;
      StopwatchNudger.Register(this);
   }

   public void AdjustMilliseconds(long RelativeChange)
    { TimeAdjustment += RelativeChange; }
   /// <summary>
   /// The cast to long truncates fractional milliseconds.
   /// </summary>
   public void AdjustTimespan(TimeSpan RelativeChange)
   { AdjustMilliseconds((long)RelativeChange.TotalMilliseconds); }
   public void Stop()
   {
      System.Threading.Monitor.Enter(this);
      try
      {
         if (fActive)
         {
            // Folds the finished run into AccumulatedTime so later runs add to it.
            AccumulatedTime = AccumulatedTime + GetCurrentTime() - StartTime;
            fActive = false;
         }
      }
      finally
      {
         System.Threading.Monitor.Exit(this);
      }
   }
   public void Start()
   {
      System.Threading.Monitor.Enter(this);
      try
      {
         // Start on a running watch does nothing, so it never restarts the current run.
         if (!fActive)
         {
            // A zero previous check time means the first reading of a run never counts as a wrap.
            WrapCount = 0;
            PreviousWrapCountCheckTime = 0;
            StartTime = GetCurrentTime();
            fActive = true;
            fPaused = false;
         }
      }
      finally
      {
         System.Threading.Monitor.Exit(this);
      }
   }
   public void Reset()
   {
      System.Threading.Monitor.Enter(this);
      try
      {
         // Stop folds in the current run before both totals are zeroed, leaving the watch stopped
         // at 0.
         Stop();
         AccumulatedTime = 0;
         TimeAdjustment = 0;
      }
      finally
      {
         System.Threading.Monitor.Exit(this);
      }
   }
   public void Pause()
   {  
      System.Threading.Monitor.Enter(this);
      try
      {
         if (! Paused)
         {
            PrePausedActiveState = Active;
            Stop();
            fPaused = true;
         }
      }
      finally
      {
         System.Threading.Monitor.Exit(this);
      }
   }
   public void UnPause()
   {
      if (Paused)
      {
         // A watch that was stopped when paused stays stopped after UnPause.
         if (PrePausedActiveState)
            Start();
         fPaused = false;
      }
   }

   public bool Active
     { get { return fActive; } set { if (fActive != value) if (value) Start(); else Stop(); } } 
   public bool Paused
     { get { return fPaused; } set { if (value != fPaused) if (value) Pause(); else UnPause(); } }
}


// This class's sole purpose is to nudge registered
// stopwatches every so often, so that wraparounds
// of the tick count are noticed.
static class StopwatchNudger
{
   /// <summary>
   /// Holds strong references to registered stopwatches; every access is under the lock on the
   /// class type.
   /// </summary>
   static private System.Collections.Generic.List<Stopwatch> StopwatchList;
   /// <summary>
   /// Exists only while the list is non-empty.
   /// </summary>
   static private System.Threading.Timer OnceAnHourTimer;

   static private bool ExistsInStopwatchList(Stopwatch AStopwatch)
   {
      System.Threading.Monitor.Enter(typeof(BRITETIX.StopwatchNudger));
      try
      {
         return StopwatchList.IndexOf(AStopwatch) >= 0;
      }
      finally
      {
         System.Threading.Monitor.Exit(typeof(BRITETIX.StopwatchNudger));
      }
   }
   static private void Nudge()
   {
      Stopwatch[] Stopwatches;
      System.Threading.Monitor.Enter(typeof(BRITETIX.StopwatchNudger));
      try
      {
         // The list is copied under the class lock, so Register and Unregister cannot change it
         // while it is read. The stopwatches are nudged outside that lock, because a disposing
         // stopwatch holds its own lock while it waits for the class lock to unregister.
         Stopwatches = StopwatchList.ToArray();
      }
      finally
      {
         System.Threading.Monitor.Exit(typeof(BRITETIX.StopwatchNudger));
      }
      for(int i = 0; i <= Stopwatches.Length-1; i++)
          Stopwatches[i].Nudge();
   }
   static private void TimerMethod(object state)
   {
      Nudge();
   }
   static StopwatchNudger()
   {
      StopwatchList = new System.Collections.Generic.List<Stopwatch>();
   }
   static public void Register(Stopwatch AStopwatch)
   {
      System.Threading.Monitor.Enter(typeof(BRITETIX.StopwatchNudger));
      try
      {

         // Registering the same stopwatch twice stores it once.
         if (!ExistsInStopwatchList(AStopwatch))
         {
             StopwatchList.Add(AStopwatch);
             // Created on the first registration; due time and period are both 3600000 ms, one
             // hour, far below the tick count's wrap period.
             if (OnceAnHourTimer == null)
               OnceAnHourTimer = new System.Threading.Timer(
                  new System.Threading.TimerCallback(TimerMethod),
                             null, 3600000, 3600000);  // once an hour 
         }
      }
      finally
      {
         System.Threading.Monitor.Exit(typeof(BRITETIX.StopwatchNudger));
      }
   }
   static public void Unregister(Stopwatch AStopwatch)
   {
      System.Threading.Monitor.Enter(typeof(BRITETIX.StopwatchNudger));
      try
      {
         int Index = StopwatchList.IndexOf(AStopwatch);
         if (Index >= 0)
         {
            StopwatchList.RemoveAt(Index);
            // Removing the last stopwatch disposes the timer; a later Register creates a new one.
            if ((StopwatchList.Count == 0) && (OnceAnHourTimer != null))
            {
               System.Threading.Timer TimerToDestroy = OnceAnHourTimer;
               OnceAnHourTimer = null;
               TimerToDestroy.Dispose();
            }
         }
      }
      finally     
      {
         System.Threading.Monitor.Exit(typeof(BRITETIX.StopwatchNudger));
      }
   }

} // end StopwatchNudger





// this class is mainly about providing the fastest load time possible for
// lists of strings, e.g. word lists.
public class StringList
{
   /// <summary>
   /// An empty list gives true; otherwise each string is compared with the first, e.g. "cat",
   /// "dog", "ox" gives false at index 2.
   /// </summary>
   public bool AllStringLengthsAreEqual
   {
      get
      {
         if (Count == 0) return true;
         else
         {
            int Length = this[0].Length;
            for (int i = 1; i <= (Count - 1); i++)
              if (this[i].Length != Length) return false;
         }
         return true;
      }
   }
   public int Count
   { get { return List.Count; }  }

   /// <summary>
   /// Other .NET languages see this indexer under the name Strings instead of Item.
   /// </summary>
   [System.Runtime.CompilerServices.IndexerName("Strings")]
   public string this[int index]
   {
      get { return List[index]; }
      set { List[index] = value; }
   }
   System.Collections.Generic.List<string> List = new System.Collections.Generic.List<string>();
   
   public StringList(string Filename) { Load(Filename); }
   public StringList(System.IO.Stream AStream) { Load(AStream); }

   public int Add(string s)
   {
      System.Diagnostics.Debug.Assert(s != null, "BRITETIX.StringList.Add(s: System.String): System.Int32 precondition assigned(s)" );
      List.Add(s);
      return 0;
   }
   public void Clear() { List.Clear(); }

   public void Load(string Filename)
   {
      // The file is opened read-only and closed by the using block even if reading fails.
      using (System.IO.FileStream fs = new System.IO.FileStream(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
        Load(fs);
   }
   public void Load(System.IO.Stream AStream)
   {
      // Loading replaces the current contents. The reader is not disposed here, so the caller's
      // stream is not closed by Load.
      Clear();
      System.IO.StreamReader Reader = new System.IO.StreamReader(AStream);
      string s = Reader.ReadLine();
      while (true)
      {
         // ReadLine returns null only at end of stream; an empty line is kept as "".
         if (s == null) break;
         List.Add(s);
         s = Reader.ReadLine();
      }
   }
   public void TrimAllStrings()
   {
      for (int i = 0; i <= (Count - 1); i++)
          this[i] = this[i].Trim();
   }
   public void RemoveBlankLines(bool AlsoRemoveWhereLineConsistsOnlyOfWhitespace)
   {
      int i;
      string s;
      if (AlsoRemoveWhereLineConsistsOnlyOfWhitespace)
      {
        // Walking from the end keeps unvisited indices valid when RemoveAt shifts later entries
        // down.
        for (i = Count - 1; i >= 0; i--) 
        {
            s = this[i];
            if (s.Trim() == "")  RemoveAt(i);
        }
      }
      else
      {
        for (i = Count - 1; i >= 0; i--) 
        {
            s = this[i];
            if (s == "")  RemoveAt(i);
        }
      }
   }
   public void RemoveAt(int index) { List.RemoveAt(index); }
   /// <summary>
   /// Setting it before many Adds avoids repeated growth; a value below Count throws
   /// ArgumentOutOfRangeException.
   /// </summary>
   public int Capacity { get { return List.Capacity; } set { List.Capacity = value; } }

} // end StringList

} // end namespace
