/*
 * Drives a sprite-engine application form with synthetic mouse clicks and key presses, then checks
 * what it shows and which overridable hooks it calls. The nested Program loads the configuration
 * XML, sets its FullScreen attribute, runs and shows the form, and records the play, easter-egg
 * and refresh hooks in Calls. Click and At convert virtual-screen coordinates to engine pixels.
 * MenuShown infers the menu from the sprite at the centre and from the page displayers being
 * hidden. Each test builds its own form and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using BRITETIX;
using BRITETIX.SpriteEngine1;
using Xunit;
using static EngineHost;

// The sprite-engine application forms in BRITETIX/, run the way a program built on them runs them, with
// the forms example's files beside the program.
public class ApplicationFormsTests
{
    class Program : SimpleSpriteEngineApplicationForm
    {
        public readonly List<string> Calls = new List<string>();

        public static string Folder
        {
            get { return Path.GetDirectoryName(Application.ExecutablePath); }
        }

        /// <summary>
        /// fullScreen is written into the Screen element before Run, so one configuration file
        /// serves both the windowed and the full-screen checks.
        /// </summary>
        public Program(string fullScreen = "No")
        {
            var configuration = new XmlDocument();
            configuration.Load(Path.Combine(Folder, "sprite forms configuration.xml"));
            ((XmlElement)configuration.SelectSingleNode("Configuration/Screen")).SetAttribute("FullScreen", fullScreen);
            Run(0, 0, true, true, configuration, null, true);
            Show();
            // Pump(50) runs six passes of about 10 ms each (waited = 0, 10 … 50), so the form
            // settles before anything is inspected.
            Pump(50);
        }

        public override void MenuPlayButtonClick(int ZeroBasedPlayButtonIndex) { Calls.Add("play " + ZeroBasedPlayButtonIndex); }
        public override void EasterEggTriggered(string UpperCaseTrigger) { Calls.Add(UpperCaseTrigger); }
        protected override void RefreshRequest() { Calls.Add("refresh"); }

        public void Click(double x, double y)
        {
            // Scales from virtual-screen to engine pixels, truncating at the end. For example,
            // with a 1024-wide virtual screen and an 800-pixel engine, x = 512 gives 400.
            int px = (int)(x * SpriteEngine.Width / VirtualScreenWidth), py = (int)(y * SpriteEngine.Height / VirtualScreenHeight);
            // A move comes before down and up, like a real click. Pump(0) then makes exactly one
            // pass so the click is handled.
            Mouse(SpriteEngine, "move", px, py);
            Mouse(SpriteEngine, "down", px, py);
            Mouse(SpriteEngine, "up", px, py);
            Pump(0);
        }

        public void Key(Keys key)
        {
            // The protected OnKeyDown is invoked by reflection, so the key reaches the engine as a
            // real key press would.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SpriteEngine, new object[] { new KeyEventArgs(key) });
        }

        public Sprite At(double x, double y)
        {
            return SpriteEngine.GetTopmostSpriteWhoseOpaqueAreaContainsPointXY(new Point((int)(x * SpriteEngine.Width / VirtualScreenWidth), (int)(y * SpriteEngine.Height / VirtualScreenHeight)));
        }

        public bool MenuShown
        {
            // The menu counts as shown when the topmost sprite at the centre is a click-sound
            // button and neither the title pages nor the help pages are visible.
            get { return At(512, 384) is ButtonSpriteWithClickSound && !TitlePagesDisplayer.Visible && !HelpPagesDisplayer.Visible; }
        }

        public void ToMenu()
        {
            // The first click moves from title page 0 to page 1, and the second reaches the menu.
            Click(500, 300);
            Click(500, 300);
            Assert.True(MenuShown);
        }

        public unsafe bool ClickPlaying
        {
            // Reads the playing flag of the click sound's native effect.
            get { return SoundStore.GetSoundEffect("click").Native->isPlaying(); }
        }
    }

    [Fact]
    public void TheEngineFillsTheWindowAtTheVirtualScreensShapeAndFindsItsFiles()
    {
        Rectangle screen = Screen.PrimaryScreen.Bounds;
        string log = Path.Combine(Program.Folder, "log.txt");
        // The log is emptied first and deleted afterwards, so only the two lines written here are
        // compared.
        File.WriteAllText(log, "");
        try
        {
            using (var program = new Program())
            {
                Assert.False(program.FullScreen);
                // Windowed, the form is half the screen in each dimension. The engine fills the
                // client area in one dimension and keeps a 4:3 shape: width*3 - height*4 stays
                // within 4 (800x600 gives 0), and the engine is centred horizontally.
                Assert.Equal(new Size(screen.Width / 2, screen.Height / 2), program.Size);
                Rectangle client = program.ClientRectangle, engine = program.SpriteEngine.Bounds;
                Assert.True(engine.Width == client.Width || engine.Height == client.Height);
                Assert.InRange(engine.Width * 3 - engine.Height * 4, -4, 4);
                Assert.Equal((client.Width - engine.Width) / 2, engine.X);

                Assert.True(program.SoundStore.SoundExists("click"));
                Assert.Equal(Path.Combine(program.GraphicsFolder, "Menu", "background.png"), program.FindGraphicFile(Path.Combine(program.GraphicsFolder, "Menu"), "BACKGROUND"));
                Assert.Equal(Path.Combine(program.SoundsFolder, "click.wav"), program.FindSoundFile(program.GraphicsFolder, program.SoundsFolder, "click", true, false));
                Assert.Throws<FileNotFoundException>(() => program.FindGraphicFile(program.GraphicsFolder, "missing", true));

                Assert.True(program.LogFileEnabled);
                program.WriteLineToLogFile("first");
                program.WriteLineToLogFile("second");
                Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, File.ReadAllText(log));

                // F5 reaches RefreshRequest, and nothing else is recorded.
                program.Key(Keys.F5);
                Assert.Equal(new[] { "refresh" }, program.Calls);
            }
        }
        finally
        {
            File.Delete(log);
        }

        // Full screen removes the border and covers the primary screen's bounds.
        using (var program = new Program("Yes"))
        {
            Assert.Equal(FormBorderStyle.None, program.FormBorderStyle);
            Assert.Equal(screen, program.Bounds);
        }
    }

    [Fact]
    public void AltTypedNamesReachEasterEggTriggered()
    {
        using (var program = new Program())
        {
            // Each character is sent with Alt, and a space goes as Keys.Space. The extra letters
            // before the first name still give a trigger equal to just the name, and a plain key
            // between the two names does not stop the second one.
            foreach (char c in "XXROSA VARGA")
                program.Key((c == ' ' ? Keys.Space : (Keys)c) | Keys.Alt);
            program.Key(Keys.A);
            foreach (char c in "ABE MORROW")
                program.Key((c == ' ' ? Keys.Space : (Keys)c) | Keys.Alt);
            Assert.Equal(new[] { "ROSA VARGA", "ABE MORROW" }, program.Calls);
        }

        // The buffer keeps only the newest characters. After ABCDEF, a 4-slot buffer holds CDEF,
        // and a comparison longer than the buffer fails. Shrinking it to 2 keeps the newest two,
        // EF.
        var buffer = new CyclingCharBuffer(4);
        foreach (char c in "ABCDEF")
            buffer.Add(c);
        Assert.Equal("CDEF", buffer.ToString());
        Assert.True(buffer.CompareWithMostRecentlyAddedCharacters("DEF"));
        Assert.False(buffer.CompareWithMostRecentlyAddedCharacters("BCDEF"));
        buffer.BufferSize = 2;
        Assert.Equal("EF", buffer.ToString());
    }

    [Fact]
    public void TitlePagesLeadToTheMenuAndGoodbyePagesEndTheProgram()
    {
        using (var program = new Program())
        {
            Assert.True(program.TitlePagesDisplayer.Visible);
            Assert.Equal(0, program.TitlePagesDisplayer.CurrentPageIndex);
            program.Click(500, 300);
            Assert.Equal(1, program.TitlePagesDisplayer.CurrentPageIndex);
            program.Click(500, 300);
            Assert.True(program.MenuShown);

            // The button at (904, 710) opens the goodbye pages, and one click on them hides the
            // form.
            program.Click(904, 710);
            Assert.True(program.GoodbyePagesDisplayer.Visible);
            Assert.False(program.MenuShown);
            program.Click(500, 300);
            Assert.False(program.Visible);
        }
    }

    [Fact]
    public void MenuButtonsClickWithTheirSoundAndPlayReportsItsIndex()
    {
        using (var program = new Program())
        {
            program.ToMenu();
            // The click sound plays only once a menu button is clicked. Play then records index 0
            // and leaves no sprite at the centre.
            Assert.False(program.ClickPlaying);
            program.Click(512, 384);
            Assert.True(program.ClickPlaying);
            Assert.Equal(new[] { "play 0" }, program.Calls);
            Assert.Null(program.At(512, 384));
        }
    }

    [Fact]
    public void HelpPagesOpenFromTheMenuAndGoBack()
    {
        using (var program = new Program())
        {
            program.ToMenu();
            // Help opened from the menu records the menu's request source. Two clicks page through
            // the help pages and return to the menu.
            program.Click(120, 710);
            Assert.True(program.HelpPagesDisplayer.Visible);
            Assert.Same(program.MenuPageShowHelpPagesRequestSource, program.ShowHelpPagesRequestSource);
            Assert.False(program.MenuShown);
            program.Click(500, 300);
            Assert.Equal(1, program.HelpPagesDisplayer.CurrentPageIndex);
            program.Click(500, 300);
            Assert.False(program.HelpPagesDisplayer.Visible);
            Assert.True(program.MenuShown);
        }
    }
}
