/*
 * Checks BRITETIX's Windows API wrappers, and the classes built on them, against state the tests
 * can read back. Wallpaper and feature settings land under the folder named by XDG_CONFIG_HOME,
 * and WallpaperState reads the wallpaper one as text. Timing checks sleep in real time, so their
 * bounds are loose.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using BRITETIX;
using BRITETIX.WindowsAPI;
using Xunit;

// BRITETIX/WindowsAPI and BRITETIX/SystemUtilities over the Windows API stand-in, and the jobs that
// rest on it: BRITETIX's Stopwatch, FeatureUnlocker and Wallpaper.
public class Win32StandInTests
{
    /// <summary>
    /// Holds one key=value line per setting, each ending in "\n".
    /// </summary>
    static string WallpaperState()
    {
        return File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "wallpaper"));
    }

    [Fact]
    public void StopwatchCountsOnlyWhileRunning()
    {
        using (var watch = new BRITETIX.Stopwatch())
        {
            Assert.Equal(0, watch.Milliseconds);
            watch.Start();
            Thread.Sleep(120);
            long running = watch.Milliseconds;
            Assert.InRange(running, 100, 1000);

            // Pause holds the count still; UnPause resumes from that held value.
            watch.Pause();
            long paused = watch.Milliseconds;
            Thread.Sleep(120);
            Assert.Equal(paused, watch.Milliseconds);

            watch.UnPause();
            Thread.Sleep(60);
            Assert.True(watch.Milliseconds >= paused + 50);

            // AdjustMilliseconds can push the count below zero; Reset stops it and zeroes it.
            watch.AdjustMilliseconds(-10000);
            Assert.True(watch.Milliseconds < 0);
            watch.Reset();
            Assert.False(watch.Active);
            Assert.Equal(0, watch.Milliseconds);
        }

        // The hourly nudge runs while another thread disposes a running stopwatch.
        var disposed = new BRITETIX.Stopwatch();
        disposed.Start();
        // Nudge is non-public and static, so it is fetched by reflection and invoked with no
        // target.
        MethodInfo nudge = typeof(BRITETIX.Stopwatch).Assembly.GetType("BRITETIX.StopwatchNudger").GetMethod("Nudge", BindingFlags.NonPublic | BindingFlags.Static);
        var nudger = new Thread(() => nudge.Invoke(null, null)) { IsBackground = true };
        var disposer = new Thread(() =>
        {
            // The disposer holds the stopwatch's monitor while the nudge starts, so any lock Nudge
            // takes on this same object waits until Dispose returns. Both joins must end within
            // five seconds.
            lock (disposed)
            {
                nudger.Start();
                Thread.Sleep(200);
                disposed.Dispose();
            }
        }) { IsBackground = true };
        disposer.Start();
        Assert.True(disposer.Join(5000));
        Assert.True(nudger.Join(5000));
    }

    [Fact]
    public void WindowMessagesAreRegisteredOncePerName()
    {
        // Registered ids fall in 0xC000–0xFFFF; the same name gives the same id, and another name
        // gives a different one.
        uint first = Messaging.RegisterWindowMessage("BRITETIX test message");
        Assert.InRange(first, 0xC000u, 0xFFFFu);
        Assert.Equal(first, Messaging.RegisterWindowMessage("BRITETIX test message"));
        Assert.NotEqual(first, Messaging.RegisterWindowMessage("another test message"));
        // Posting to a zero window handle succeeds, yet PeekMessage then finds no message.
        Assert.True(Messaging.PostMessage(IntPtr.Zero, first, IntPtr.Zero, IntPtr.Zero));
        BRITETIX.WindowsAPI.Message message;
        Assert.False(Messaging.PeekMessage(out message, IntPtr.Zero, 0, 0, 0));
    }

    [Fact]
    public void AFailedCallRaisesItsErrorText()
    {
        Assert.Equal("The file was not found.", BRITETIX.SystemUtilities.Errors.SysErrorMessage(2));
        // An unknown code gives empty text and leaves 317 as the last error.
        Assert.Equal("", BRITETIX.SystemUtilities.Errors.SysErrorMessage(54321));
        Assert.Equal(317u, BRITETIX.WindowsAPI.Errors.GetLastError());
        // An empty name makes the raising variant throw, with the system text after a fixed
        // prefix.
        Exception e = Assert.ThrowsAny<Exception>(() => Messaging.RegisterWindowMessageRaisingExceptions(""));
        Assert.Equal("Operating system error:\r\nA parameter is not valid.", e.Message);
    }

    [Fact]
    public void FeatureFlagsAreKeptInTheApplicationDataFolder()
    {
        var store = new BRITETIX.FeatureUnlocker();
        // The store lives under the XDG_CONFIG_HOME folder.
        Assert.StartsWith(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), store.StorageFolder);
        Assert.False(store.FeatureSetExists("Pack"));
        store["Pack", 3] = true;
        store["Pack", 800] = true;

        var again = new BRITETIX.FeatureUnlocker();
        // Names match without regard to case, and flags persist across instances, so a fresh
        // FeatureUnlocker reads them.
        Assert.True(again.FeatureSetExists("PACK"));
        Assert.True(again.GetFeatureActive("pack", 3));
        Assert.True(again["Pack", 800]);
        Assert.False(again["Pack", 4]);

        // Deleting also removes the set from storage, since a new instance no longer finds flag 3.
        again.DeleteFeatureSet("Pack");
        Assert.False(again.FeatureSetExists("Pack"));
        Assert.False(new BRITETIX.FeatureUnlocker()["Pack", 3]);
    }

    [Fact]
    public void WallpaperIsSetOnTheStandInDesktop()
    {
        string image = Path.GetTempFileName();
        // Tiled is stored as style 1, Stretch as 2 and Centered as 0; the position line appears
        // only once a position is set.
        Assert.True(Wallpaper.SetWallpaper(image, WallpaperStyle.Tiled));
        Assert.Contains("image=" + image + "\nstyle=1\n", WallpaperState());
        Assert.True(Wallpaper.SetWallpaperStyle(WallpaperStyle.Stretch));
        Assert.True(Wallpaper.SetWallpaperPosition(10, -20));
        Assert.Equal("image=" + image + "\nstyle=2\nposition=10,-20\n", WallpaperState());
        Assert.True(Wallpaper.SetActiveDesktopWallpaper(image, WallpaperStyle.Centered));
        Assert.Contains("style=0", WallpaperState());

        // A missing image is refused, and the stored image stays the earlier one.
        Assert.False(Wallpaper.SetWallpaperImageFile(image + ".missing"));
        Assert.Contains("image=" + image + "\n", WallpaperState());
    }
}
