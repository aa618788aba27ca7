/*
 * Drives the sprite engine through an EngineHost and checks what it draws by reading single pixels
 * back with At and comparing them with Same. Strip writes images into a fresh folder, and they are
 * loaded as frames or frame sets. Sprites go into the host's space, into added layers or inside
 * parent sprites. Mouse feeds press, move and release events to the engine; timeline tests add
 * events, sleep in real time and read pixels again, so their ranges are wide. At takes space
 * coordinates, while Mouse and the engine bitmap run at half that scale, so Mouse (110, 60) lands
 * on At (220, 120).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BRITETIX.SpriteEngine1;
using BRITETIX.SpriteEngine1.TimelineEvents;
using Xunit;
using static EngineHost;

// BRITETIX/SpriteEngine1: the sprite engine on a form, with sprite spaces, layers, sprites and a timeline.
public class SpriteEngineTests
{
    /// <summary>
    /// Built from its channels rather than taken as Color.Black, so it carries no known-colour
    /// name.
    /// </summary>
    static readonly Color Black = Color.FromArgb(0, 0, 0);

    [Fact]
    public void LayersDrawTheirSpriteSpacesScaledAndOnlyChangedAreasAreRedrawn()
    {
        using (var host = new EngineHost())
        {
            Solid(host.Space, Black, 0, 0, 800, 600);
            SolidColorSprite red = Solid(host.Space, Color.Red, 100, 100, 200, 100);
            // The layer shows its whole 400 by 300 space in bitmap pixels 200–400 by 0–150, which
            // is At 400–800 by 0–300: (790, 290) is blue, and (600, 310), just below it, is still
            // the black base.
            Layer second = host.AddLayer(new RectangleF(0, 0, 400, 300), new RectangleF(200, 0, 200, 150));
            Solid(second.SpriteSpace, Color.Blue, 0, 0, 400, 300);

            // Red covers 100–300 by 100–200, so (290, 190) is just inside its far corner and (310,
            // 150) is just outside it.
            Same(Color.Red, host.At(150, 150));
            Same(Color.Red, host.At(290, 190));
            Same(Black, host.At(310, 150));
            Same(Color.Blue, host.At(790, 290));
            Same(Black, host.At(600, 310));

            // This lime pixel is painted straight into the bitmap, well away from the red sprite,
            // and must survive the move, because only the area the sprite left and entered is
            // redrawn.
            host.SpriteEngine.Bitmap.SetPixel(10, 280, Color.Lime);
            // Moving to X 120 puts red at 120–320, so (110, 150) uncovers to black and (310, 150)
            // turns red.
            red.X = 120;
            Same(Black, host.At(110, 150));
            Same(Color.Red, host.At(310, 150));
            Same(Color.Lime, host.SpriteEngine.Bitmap.GetPixel(10, 280));
            // Remove returns true for a sprite that was in the space, and the area it covered is
            // redrawn black.
            Assert.True(host.Space.Remove(red));
            Same(Black, host.At(310, 150));
        }
    }

    [Fact]
    public void SpritesShowTheirFramesPlacedSizedColouredAndOrdered()
    {
        string folder = NewFolder();
        string file = Strip(folder, "picture", 100, 50, Color.Red);
        using (var host = new EngineHost())
        {
            Solid(host.Space, Black, 0, 0, 800, 600);
            var frame = new SpriteFrame(file, true);
            var standard = new StandardSprite();
            host.Space.Add(standard);
            // The 100 by 50 image is shown stretched over the sprite's 200 by 100, so (190, 90) is
            // still red.
            standard.Frame1 = frame;
            standard.Width = 200;
            standard.Height = 100;
            Same(Color.Red, host.At(190, 90));
            // After the file is rewritten, clearing the frame returns true, and Invalidate(false)
            // makes the next draw load the blue image.
            Strip(folder, "picture", 100, 50, Color.Blue);
            Assert.True(frame.ClearNowAndReloadLaterIfNeededAgain());
            standard.Invalidate(false);
            Same(Color.Blue, host.At(190, 90));

            // Handing the frame its own image back keeps its pixels readable as blue.
            frame.SetImage(frame.Image, true);
            Same(Color.Blue, ((Bitmap)frame.Image).GetPixel(0, 0));
            // The list holds one frame given an image in memory and one loaded from file. Clearing
            // each returns false here, and reading list[1].Image afterwards gives the rewritten
            // green file.
            var list = new SpriteFrameList();
            var set = new SpriteFrame();
            set.SetImage(new Bitmap(2, 2), false);
            list.Add(set);
            list.Add(new SpriteFrame(file));
            Strip(folder, "picture", 100, 50, Color.Green);
            Assert.False(list.ClearEachSpriteFrameNowAndReloadLaterIfNeededAgain());
            Same(Color.Green, ((Bitmap)list[1].Image).GetPixel(0, 0));
            // A missing file throws FileNotFoundException and leaves the list at its two frames.
            Assert.Throws<FileNotFoundException>(() => list.FilenameToSpriteFrame(Path.Combine(folder, "missing.png")));
            Assert.Equal(2, list.Count);

            // The sprite takes its width of 100 from the image file, so at X 400 it covers At
            // 400–500 by 0–50 and (450, 40) is lime.
            var fromFile = new ImageFileSprite(Strip(folder, "other", 100, 50, Color.Lime));
            host.Space.Add(fromFile);
            fromFile.X = 400;
            Assert.Equal(100, fromFile.Width);
            Same(Color.Lime, host.At(450, 40));
            // WidthScale 3 widens the 200-wide sprite to 600, reaching x 600, and BringToFront
            // puts it over the lime one, so both (450, 40) and (590, 40) show blue.
            standard.WidthScale = 3;
            standard.BringToFront();
            Same(Color.Blue, host.At(450, 40));
            Same(Color.Blue, host.At(590, 40));
            // Hidden, it uncovers the lime sprite and the black base at (100, 40).
            standard.Visible = false;
            Same(Color.Lime, host.At(450, 40));
            Same(Black, host.At(100, 40));

            // Child positions are relative to the parent at (400, 300), so the child covers At
            // 420–520 by 320–360 and (470, 340) is its white.
            ParentSprite parent = Place(new ParentSprite(), host.Space, 400, 300, 200, 200);
            StandardSprite child = Plain(parent, Color.White, 20, 20, 100, 40);
            Same(Color.White, host.At(470, 340));
            // Halving the red channel leaves about 127 red; the range allows for rounding in the
            // blend.
            child.SetARGB(1, 0.5f, 1, 1);
            Assert.InRange(host.At(470, 340).R, 120, 135);
            // Turning 90 degrees about the child's top-left corner (420, 320) swings its 100-pixel
            // width down to y 420 and its 40-pixel height left to x 380. That leaves (500, 330)
            // black and puts the tinted colour at (400, 370), which is inside the parent.
            child.RotationCenterX = 0;
            child.RotationCenterY = 0;
            child.RotationAngle = 90;
            Same(Black, host.At(500, 330));
            Same(Color.FromArgb(127, 255, 255), host.At(400, 370));
            // A child that has children of its own does not clip the siblings drawn after it.
            ParentSprite inner = Place(new ParentSprite(), parent, 0, 100, 50, 50);
            // The inner parent sits at (0, 100) in the outer one, so its red child covers At
            // 400–450 by 400–450.
            Plain(inner, Color.Red, 0, 0, 50, 50);
            // Added after the inner parent, the yellow square at parent (100, 150) covers At
            // 500–550 by 450–500.
            Solid(parent, Color.Yellow, 100, 150, 50, 50);
            Same(Color.Yellow, host.At(520, 470));
            Same(Color.Red, host.At(420, 420));

            TextSprite text = Place(new TextSprite(), host.Space, 0, 400, 300, 100);
            text.Text = "Jigsaw";
            text.TextColor = Color.White;
            text.BackgroundColor = Color.Green;
            text.TextAlign = ContentAlignment.MiddleLeft;
            text.WidthToFit = true;
            // The returned colour is discarded; the call only brings the bitmap up to date before
            // it is scanned directly.
            host.At(0, 0);
            var seen = new HashSet<int>();
            // Bitmap row 225 is the middle of the sprite's At band 400–500 at half scale. Across
            // bitmap x 0–150, the row must hold the green background and at least two other
            // colours, such as text pixels or the black beyond the fitted width.
            for (int x = 0; x < 150; x++)
                seen.Add(host.SpriteEngine.Bitmap.GetPixel(x, 225).ToArgb());
            Assert.Contains(Color.FromArgb(0, 128, 0).ToArgb(), seen);
            Assert.True(seen.Count > 2);
        }
    }

    /// <summary>
    /// Reaches AnimatedSpriteBase only through its protected setter, handing over the frame set in
    /// the constructor.
    /// </summary>
    class Animated : AnimatedSpriteBase
    {
        public Animated(FrameSet frames)
        {
            ProtectedSetFrameSet(frames, true);
        }
    }

    [Fact]
    public void FrameSetsAreCutFromHorizontalStripsAndTimelineEventsStepAnimatedSprites()
    {
        // A strip of three 40 by 30 frames, red, lime and blue from left to right.
        string file = Strip(NewFolder(), "strip", 40, 30, Color.Red, Color.Lime, Color.Blue);
        using (var host = new EngineHost())
        {
            var frames = new FrameSet();
            frames.LoadHorizontalStripFromFile(file, 3, false);
            Assert.Equal(3, frames.FrameCount);
            Assert.Equal(new Size(40, 30), frames[2].Image.Size);
            // The bottom-right pixel of frame 1 must be lime, so the cut lands exactly on the
            // 40-pixel boundaries.
            Same(Color.Lime, ((Bitmap)frames[1].Image).GetPixel(39, 29));

            var sprite = new StandardSprite();
            host.Space.Add(sprite);
            sprite.SetFrameSet(frames, true);
            // Index 2 is the third colour, blue.
            sprite.FrameIndex1 = 2;
            Same(Color.Blue, host.At(30, 20));

            var postponed = new FrameSet();
            // Even with true as the third argument, the frame set still gives the sprite its 40 by
            // 30 size.
            postponed.LoadHorizontalStripFromFile(file, 3, true);
            var sized = new StandardSprite();
            sized.SetFrameSet(postponed, true);
            Assert.Equal(new PointF(40, 30), new PointF((float)sized.Width, (float)sized.Height));

            var animated = new Animated(frames);
            host.Space.Add(animated);
            animated.X = 400;
            // Each event has equal start and end times, so it acts once: frame 1 at now + 200 and
            // frame 2 at now + 400. The sprite covers At 400–440, so (430, 20) reads frame 0, red,
            // until then.
            long now = host.Timeline.Time;
            for (int frame = 1; frame <= 2; frame++)
                host.Timeline.Events.Add(new AnimatedSpriteBaseSetProtectedFrameIndexEvent { Sprite = animated, NewFrameIndex = frame, StartTime = now + 200 * frame, EndTime = now + 200 * frame });
            Same(Color.Red, host.At(430, 20));
            // Sleeping 300 ms and then 200 ms more lands once between the two event times and once
            // after both.
            Thread.Sleep(300);
            Same(Color.Lime, host.At(430, 20));
            Thread.Sleep(200);
            Same(Color.Blue, host.At(430, 20));
        }
    }

    [Fact]
    public void ButtonSpritesShowTheirStatesAndClickOnlyWhenEnabled()
    {
        // Four 50 by 50 frames. As the checks show, SetIndexesForUpOverMouseDownAndDisabled maps
        // them to red for up, lime for over, blue for down and grey for disabled.
        string file = Strip(NewFolder(), "button", 50, 50, Color.Red, Color.Lime, Color.Blue, Color.Gray);
        using (var host = new EngineHost())
        {
            var frames = new FrameSet();
            frames.LoadHorizontalStripFromFile(file, 4, false);
            var button = new ButtonSprite();
            host.Space.Add(button);
            button.SetFrameSet(frames, true);
            button.SetIndexesForUpOverMouseDownAndDisabled();
            button.X = 200;
            button.Y = 100;
            int clicks = 0;
            // The click count must stay at 1 through every case after the first release.
            button.ClickEvent += (sender, e) => clicks++;

            Same(Color.Red, host.At(220, 120));
            // Mouse (110, 60) is At (220, 120), inside the button's 200–250 by 100–150.
            Mouse(host.SpriteEngine, "move", 110, 60);
            Same(Color.Lime, host.At(220, 120));
            Mouse(host.SpriteEngine, "down", 110, 60);
            Same(Color.Blue, host.At(220, 120));
            // A release over the button raises the click and goes back to the over frame while the
            // pointer stays there.
            Mouse(host.SpriteEngine, "up", 110, 60);
            Assert.Equal(1, clicks);
            Same(Color.Lime, host.At(220, 120));

            // Leaving for empty area, and a press released there.
            Mouse(host.SpriteEngine, "move", 10, 10);
            Same(Color.Red, host.At(220, 120));
            Mouse(host.SpriteEngine, "move", 110, 60);
            Mouse(host.SpriteEngine, "down", 110, 60);
            Mouse(host.SpriteEngine, "up", 10, 10);
            Same(Color.Red, host.At(220, 120));
            Assert.Equal(1, clicks);

            // Disabled, the button shows the grey frame, and a press and release over it adds no
            // click.
            button.Enabled = false;
            Same(Color.Gray, host.At(220, 120));
            Mouse(host.SpriteEngine, "down", 110, 60);
            Mouse(host.SpriteEngine, "up", 110, 60);
            Assert.Equal(1, clicks);
        }
    }

    [Fact]
    public void MouseEventsGoToTheTopmostSpriteOfTheTopmostInteractiveLayer()
    {
        using (var host = new EngineHost())
        {
            SolidColorSprite under = Solid(host.Space, Color.Red, 0, 0, 400, 400);
            SolidColorSprite over = Solid(host.Space, Color.Blue, 100, 100, 100, 100);
            // The top layer maps its whole 800 by 600 space over the whole bitmap and is filled
            // green, so it hides both red sprites and the blue one.
            Layer top = host.AddLayer(new RectangleF(0, 0, 800, 600), new RectangleF(0, 0, 400, 300));
            SolidColorSprite cover = Solid(top.SpriteSpace, Color.Green, 0, 0, 800, 600);
            host.At(0, 0);

            var clicked = new List<Sprite>();
            var downs = new List<Sprite>();
            host.SpriteEngine.SpriteClickEvent += (sender, e) => clicked.Add(e.Sprite);
            host.SpriteEngine.SpriteMouseDownEvent += (sender, e) => downs.Add(e.Sprite);
            // Mouse (75, 75) is At (150, 150), inside all three sprites, and only the topmost
            // sprite of the topmost layer, cover, gets the click.
            Mouse(host.SpriteEngine, "down", 75, 75);
            Mouse(host.SpriteEngine, "up", 75, 75);
            Assert.Equal(new Sprite[] { cover }, clicked);

            // With the top layer off, (75, 75) reaches the blue sprite, and (25, 25), which is At
            // (50, 50), reaches only the red one. SpriteMouseDownEvent reports every press in the
            // same order.
            top.MouseInteractionsEnabled = false;
            Mouse(host.SpriteEngine, "down", 75, 75);
            Mouse(host.SpriteEngine, "up", 75, 75);
            Mouse(host.SpriteEngine, "down", 25, 25);
            Mouse(host.SpriteEngine, "up", 25, 25);
            Assert.Equal(new Sprite[] { cover, over, under }, clicked);
            Assert.Equal(new Sprite[] { cover, over, under }, downs);

            // A layer showing an area away from its space's origin, at half size.
            Layer offset = host.AddLayer(new RectangleF(400, 300, 400, 300), new RectangleF(0, 150, 200, 150));
            SolidColorSprite shown = Solid(offset.SpriteSpace, Color.Yellow, 400, 300, 100, 100);
            Same(Color.Yellow, host.At(50, 350));
            // Mouse (25, 175) is At (50, 350), inside the yellow square, so the click must be
            // mapped back through the layer's offset and scale.
            Mouse(host.SpriteEngine, "down", 25, 175);
            Mouse(host.SpriteEngine, "up", 25, 175);
            Assert.Same(shown, clicked[clicked.Count - 1]);
        }
    }

    [Fact]
    public void TimelineEventsChangeSpritesAsTheClockRuns()
    {
        using (var host = new EngineHost())
        {
            StandardSprite moving = Plain(host.Space, Color.White, 0, 0, 100, 100);
            SolidColorSprite other = Solid(host.Space, Color.Red, 500, 0, 100, 100);
            long now = host.Timeline.Time;
            // X runs 0–400 and Y 0–200, and width grows from the current 100 to 300. Red and green
            // fall from 1 to 0 while blue stays 1, ending pure blue. The other sprite moves by
            // -100 from 500 and turns to 90 degrees. The two zero-length events fire at now + 400.
            var events = new SpriteEngineEvent[]
            {
                new ChangeSpriteXYEvent { Sprite = moving, StartX = 0, StartY = 0, EndX = 400, EndY = 200, StartTime = now, EndTime = now + 1000 },
                new ChangeSpriteWidthEvent { Sprite = moving, StartFromCurrent = true, EndWidth = 300, StartTime = now, EndTime = now + 1000 },
                new ChangeSpriteARGBEvent { Sprite = moving, StartA = 1, EndA = 1, StartR = 1, EndR = 0, StartG = 1, EndG = 0, StartB = 1, EndB = 1, StartTime = now, EndTime = now + 1000 },
                new ChangeSpriteRelativeXEvent { Sprite = other, OffsetX = -100, StartTime = now, EndTime = now + 1000 },
                new ChangeSpriteRotationAngleEvent { Sprite = other, StartRotationAngle = 0, EndRotationAngle = 90, StartTime = now, EndTime = now + 1000 },
                new SetSpriteVisibilityEvent { Sprite = other, Visible = false, StartTime = now + 400, EndTime = now + 400 },
                new BringSpriteToFrontEvent { Sprite = moving, StartTime = now + 400, EndTime = now + 400 },
            };
            foreach (SpriteEngineEvent e in events)
                host.Timeline.Events.Add(e);
            // Sent to the back before the clock runs, so the BringToFront event has a visible
            // effect.
            moving.SendToBack();

            host.At(0, 0);
            Thread.Sleep(500);
            host.At(0, 0);
            // Halfway through, X is near 200 and width near 200; the ranges allow for the real
            // sleep and the drawing time.
            Assert.InRange(moving.X, 160, 370);
            Assert.InRange(moving.Width, 140, 290);
            Assert.False(other.Visible);
            // With two sprites in the space, the front one reports ZOrder 1.
            Assert.Equal(1, moving.ZOrder);

            Thread.Sleep(600);
            host.At(0, 0);
            // After the end, every value sits exactly at its end value: moving covers 400–700 by
            // 200–300 and is blue at (450, 250).
            Assert.Equal(new PointF(400, 200), moving.XY);
            Assert.Equal(300, moving.Width);
            Assert.Equal(400, other.X);
            Assert.Equal(90, other.RotationAngle);
            Same(Color.Blue, host.At(450, 250));
            // Events that have run to their end are removed from the timeline.
            Assert.Empty(host.Timeline.Events);

            // A follow-on event's unmuted part begins when the one before it ends.
            now = host.Timeline.Time;
            var first = new ChangeSpriteXEvent { Sprite = other, StartX = 0, EndX = 100, StartTime = now, EndTime = now + 100 };
            // The times of next are not clock times. When first ends at now + 100, next's
            // UnmutedStartTime becomes that time, and its 50 ms mute period is left as set.
            var next = new ChangeSpriteXEvent { Sprite = other, StartX = 100, EndX = 200, StartTime = 0, EndTime = 300 };
            next.StartMutePeriod = 50;
            first.NextEvent = next;
            host.Timeline.Events.Add(first);
            Thread.Sleep(200);
            host.At(0, 0);
            Assert.Equal(now + 100, next.UnmutedStartTime);
            Assert.Equal(50, next.StartMutePeriod);

            // Pause holds the engine's Time still for 50 ms, and Unpause lets it advance again.
            host.SpriteEngine.Pause();
            Assert.True(host.SpriteEngine.Paused);
            long paused = host.SpriteEngine.Time;
            Thread.Sleep(50);
            Assert.Equal(paused, host.SpriteEngine.Time);
            host.SpriteEngine.Unpause();
            Thread.Sleep(50);
            Assert.True(host.SpriteEngine.Time > paused);
        }
    }

    [Fact]
    public void CrossFadeTransitionBlendsTheTwoFrames()
    {
        string folder = NewFolder();
        using (var host = new EngineHost())
        {
            var sprite = new StandardSprite();
            host.Space.Add(sprite);
            sprite.Width = 100;
            sprite.Height = 100;
            // Two 10 by 10 frames, red and blue, stretched over the 100 by 100 sprite.
            sprite.Frame1 = new SpriteFrame(Strip(folder, "one", 10, 10, Color.Red));
            sprite.Frame2 = new SpriteFrame(Strip(folder, "two", 10, 10, Color.Blue));
            // State 0 shows Frame1 and state 1 shows Frame2; at 0.5, red and blue each come out
            // near half strength. Each later state change is followed by Invalidate(false) before
            // reading.
            sprite.Transition = CrossFadeTransition.MetaClass.Instance;
            sprite.TransitionState = 0;
            Same(Color.Red, host.At(50, 50));
            sprite.TransitionState = 0.5f;
            sprite.Invalidate(false);
            Color middle = host.At(50, 50);
            Assert.InRange(middle.R, 100, 155);
            Assert.InRange(middle.B, 100, 155);
            sprite.TransitionState = 1;
            sprite.Invalidate(false);
            Same(Color.Blue, host.At(50, 50));
        }
    }

    [Fact]
    public void PageDisplayerShowsPagesInTurnWithTheirTimesAndSounds()
    {
        string folder = NewFolder();
        // There is no page 3, so page 4 is not counted and PageCount is 2.
        Strip(folder, "page 1", 80, 60, Color.Red);
        Strip(folder, "page 2", 40, 60, Color.Blue);
        Strip(folder, "page 4", 80, 60, Color.Green);
        Strip(folder, "next page", 20, 20, Color.White, Color.White, Color.White, Color.Gray);
        Strip(folder, "done", 20, 20, Color.Yellow, Color.Yellow, Color.Yellow);
        // Page1's NextPageTime of 150 overrides the 5000 given for all pages, and pages[0] returns
        // it. Page 1 plays "one" when shown; page 2 stops it when shown and plays "bye" when
        // hidden.
        File.WriteAllText(Path.Combine(folder, "configuration.xml"),
            "<?xml version=\"1.0\"?><PageSequence><NextPageButton ButtonX=\"700\" ButtonY=\"500\" DisableOnLastPage=\"true\"/>" +
            "<AllPages NextPageTime=\"5000\"/><Page1 NextPageTime=\"150\" PlaySoundOnShow=\"one\"/><Page2 StopSoundOnShow=\"one\" PlaySoundOnHide=\"bye\"/></PageSequence>");
        using (var host = new EngineHost())
        using (var pages = new PageDisplayer(folder))
        {
            var sounds = new List<string>();
            var clicks = new List<PageDisplayerClickEventArgs>();
            pages.PlaySoundEvent += (sender, e) => sounds.Add("play " + e.SoundName);
            pages.StopSoundEvent += (sender, e) => sounds.Add("stop " + e.SoundName);
            pages.ClickEvent += (sender, e) => clicks.Add(e);
            pages.Parent = host.Space;
            pages.TargetRectangle = new RectangleF(0, 0, 800, 600);
            Assert.Equal(2, pages.PageCount);
            Assert.Equal(150, pages[0]);

            pages.Show();
            Same(Color.Red, host.At(400, 300));
            Assert.Equal(new[] { "play one" }, sounds);

            // Pumps the message loop in 20 ms steps for up to 800 ms, waiting for the 150 ms page
            // timer to move on.
            for (int i = 0; i < 40 && pages.CurrentPageIndex == 0; i++)
            {
                Thread.Sleep(20);
                Application.DoEvents();
            }
            Assert.Equal(1, pages.CurrentPageIndex);
            // The timer's turn is reported as a click on the next-page button with
            // FakeClickFromTimer set.
            Assert.True(clicks[0].NextPageClicked && clicks[0].FakeClickFromTimer);
            Same(Color.Blue, host.At(400, 300));
            Assert.Equal(new[] { "play one", "stop one" }, sounds);
            // On the last page, GoToNextPage returns false.
            Assert.True(pages.CurrentPageIsLastPage);
            Assert.False(pages.GoToNextPage());

            // A click on the background around the last page.
            Mouse(host.SpriteEngine, "down", 50, 150);
            Mouse(host.SpriteEngine, "up", 50, 150);
            // The one click is reported twice: the second-to-last args carry DoneClicked and the
            // last carry PageClicked.
            Assert.True(clicks[clicks.Count - 2].DoneClicked);
            Assert.True(clicks[clicks.Count - 1].PageClicked);

            pages.Hide();
            Assert.Equal("play bye", sounds[2]);
            // Back at page 0 while hidden, 300 ms of pumping, twice page 1's 150 ms, must leave
            // the index at 0.
            pages.CurrentPageIndex = 0;
            for (int i = 0; i < 15; i++)
            {
                Thread.Sleep(20);
                Application.DoEvents();
            }
            Assert.Equal(0, pages.CurrentPageIndex);
        }
    }
}
