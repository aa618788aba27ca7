/*
 * Drives the Jigsaw MainForm end to end through xUnit facts, each with its own Game wrapper that
 * shows a fresh form and pumps its messages. Game converts points on the 1024x768 virtual screen
 * to the sprite engine's pixel size and feeds move, down and up events through EngineHost. It
 * pumps after each event so the form has reacted before the next step or assertion. Timers are
 * reached by reflection on MainForm's private fields and made to fire at once by shrinking their
 * interval. Two facts write a screen-specific configuration beside the executable with one setting
 * changed, and delete it in finally so later facts see the shipped configuration.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BRITETIX.SpriteEngine1;
using Jigsaw;
using Xunit;

// Jigsaw/: the Jigsaw's MainForm as Main starts it, with the data shipped beside the program, driven
// through the sprite engine's mouse input at points of its 1024x768 virtual screen.
public class JigsawTests
{
    /// <summary>
    /// One form per fact. The using block in each fact disposes it even when an assertion fails.
    /// </summary>
    class Game : IDisposable
    {
        public readonly MainForm Form = new MainForm();

        public Game()
        {
            // Showing the form and pumping for 50 ms lets its start-up run before the first
            // assertion reads its state.
            Form.Show();
            Pump(50);
        }

        public void Pump(int milliseconds)
        {
            EngineHost.Pump(milliseconds);
        }

        public void Mouse(string what, double x, double y)
        {
            SpriteEngine engine = Form.SpriteEngine;
            // Scales virtual to engine pixels: with an engine 512 wide, virtual x 500 becomes 500
            // * 512 / 1024 = 250, and the cast truncates any fraction.
            EngineHost.Mouse(engine, what, (int)(x * engine.Width / 1024), (int)(y * engine.Height / 768));
            Pump(0);
        }

        public void Click(double x, double y)
        {
            // Moving first lets the engine see the pointer over the target before the press, as a
            // real mouse would.
            Mouse("move", x, y);
            Mouse("down", x, y);
            Mouse("up", x, y);
        }

        public void Click(Sprite sprite)
        {
            // Aims at the sprite's centre in virtual coordinates.
            Click(sprite.X + sprite.Width / 2, sprite.Y + sprite.Height / 2);
        }

        public void Drag(Sprite piece, double x, double y)
        {
            // The player picks up a piece that no other piece covers.
            piece.BringToFront();
            double fromX = piece.X + piece.Width / 2, fromY = piece.Y + piece.Height / 2;
            Mouse("move", fromX, fromY);
            Mouse("down", fromX, fromY);
            // The halfway move gives the engine a drag step between pick-up and drop. The release
            // at x, y is the drop point the game judges.
            Mouse("move", (fromX + x) / 2, (fromY + y) / 2);
            Mouse("move", x, y);
            Mouse("up", x, y);
        }

        public string Background
        {
            // The file name of the background the form last used, taken from its list at the
            // current index.
            get { return Path.GetFileName(Form.LastUsedBackgroundList[Form.LastUsedBackgroundListIndex]); }
        }

        public Sprite[] Pieces
        {
            get
            {
                // Every sprite in the game space is tested with the form's own piece check, so
                // menu or button sprites there are left out.
                return Enumerable.Range(0, Form.GameSpriteSpace.SpriteCount).Select(i => Form.GameSpriteSpace[i])
                    .Where(Form.SpriteIsAJigsawPiece).ToArray();
            }
        }

        public Sprite Piece(int column, int row)
        {
            // Single throws if no piece, or more than one, claims that position, which makes a bad
            // piece numbering fail the fact.
            return Pieces.Single(p => ((PieceInfo)p.Tag).PositionInPuzzle == new Point(column, row));
        }

        // The middle of the puzzle cell at column, row: where a piece is dropped to lock there.
        public PointF Cell(int column, int row)
        {
            Rectangle area = Form.LockingPuzzleSurfaceRectangle;
            Size size = Form.PieceSizeInCurrentPuzzle;
            // With area X 100 and piece width 200, column 1 gives 100 + 200 + 100 = 400, the
            // middle of the second cell.
            return new PointF(area.X + size.Width * column + size.Width / 2, area.Y + size.Height * row + size.Height / 2);
        }

        public System.Windows.Forms.Timer Timer(string name)
        {
            // Reads a private instance field by name. A wrong name makes GetField return null and
            // the GetValue call throw.
            return (System.Windows.Forms.Timer)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        // Lets the named timer run out now.
        public void TimeOut(string name)
        {
            System.Windows.Forms.Timer timer = Timer(name);
            // Checking Enabled first fails the fact if the timer was never started. An interval of
            // 1 and a 100 ms pump then let it tick.
            Assert.True(timer.Enabled);
            timer.Interval = 1;
            Pump(100);
        }

        public unsafe bool Playing(string sound)
        {
            // Reads the playing flag straight from the native sound object through its pointer,
            // hence unsafe.
            return Form.Sounds.GetSoundEffect(sound).Native->isPlaying();
        }

        public void ToMenu()
        {
            // A click in the middle of the title screen leaves it for the menu.
            Click(500, 400);
            Assert.Equal(ProgramState.Menu, Form.ProgramState);
        }

        public void StartPuzzle()
        {
            ToMenu();
            Click(Form.MenuItemSprites[0]);
            Assert.Equal(ProgramState.Game, Form.ProgramState);
        }

        public void Dispose()
        {
            // Guards against disposing a form that is already disposed.
            if (!Form.IsDisposed)
                Form.Dispose();
        }
    }

    // Writes the configuration that the program reads instead of configuration.xml on this
    // screen, with one setting replaced; the caller deletes it.
    static string WriteScreenConfiguration(string setting, string replacement)
    {
        // The file name carries the primary screen's size, e.g. "configuration 1920x1080.xml".
        // Replace is a plain text swap, so a setting text that is absent leaves an unchanged copy.
        Rectangle screen = Screen.PrimaryScreen.Bounds;
        string folder = Path.GetDirectoryName(Application.ExecutablePath);
        string screenConfiguration = Path.Combine(folder, "configuration " + screen.Width + "x" + screen.Height + ".xml");
        File.WriteAllText(screenConfiguration, File.ReadAllText(Path.Combine(folder, "configuration.xml")).Replace(setting, replacement));
        return screenConfiguration;
    }

    [Fact]
    public void StartsOnATitleScreenThatLeavesOnItsTimeOut()
    {
        using (var game = new Game())
        {
            Assert.Equal(ProgramState.Title, game.Form.ProgramState);
            Assert.Equal("Title 1.png", game.Background);
            // The title starts with its own sound and a 5000 ms timer, and running that timer out
            // moves to the menu and its sound.
            Assert.True(game.Playing("title"));
            Assert.Equal(5000, game.Timer("CloseTitleTimer").Interval);
            game.TimeOut("CloseTitleTimer");
            Assert.Equal(ProgramState.Menu, game.Form.ProgramState);
            Assert.True(game.Playing("menu"));
        }
    }

    [Fact]
    public void ATitleClickShowsTheMenuWhosePagesTurnWithTheirBackgrounds()
    {
        using (var game = new Game())
        {
            game.ToMenu();
            Assert.Equal("Menu 1.png", game.Background);
            // Each menu page shows two thumbnails, parented to the background sprite space and
            // changing with the page.
            Assert.Equal(new[] { "Puzzle 1.png", "Puzzle 2.png" }, game.Form.MenuItemSprites.Select(s => Path.GetFileName(s.Name)));
            Assert.True(game.Form.MenuItemSprites.All(s => s.Visible && s.Parent == game.Form.BackgroundSpriteSpace));

            game.Click(game.Form.NextPageButton);
            Assert.Equal(1, game.Form.MenuPageIndex);
            Assert.Equal("Menu 2.png", game.Background);
            Assert.Equal(new[] { "Puzzle 3.png", "Puzzle 4.png" }, game.Form.MenuItemSprites.Select(s => Path.GetFileName(s.Name)));

            // Next on the last page wraps to page 0, and Previous on page 0 wraps back to page 1.
            game.Click(game.Form.NextPageButton);
            Assert.Equal(0, game.Form.MenuPageIndex);
            game.Click(game.Form.PreviousPageButton);
            Assert.Equal(1, game.Form.MenuPageIndex);
            Assert.Equal("Menu 2.png", game.Background);
        }
    }

    [Fact]
    public void MoreAndLessStepThroughTheSizesAndGreyOutAtTheEnds()
    {
        using (var game = new Game())
        {
            game.ToMenu();
            // Less starts greyed out at the smallest size. After the More clicks, More is greyed
            // at index 1, and one Less click brings the index back to 0 and greys Less again.
            Assert.False(game.Form.LessPiecesButton.Enabled);
            Assert.True(game.Form.MorePiecesButton.Enabled);
            game.Click(game.Form.MorePiecesButton);
            game.Click(game.Form.MorePiecesButton);
            Assert.Equal(1, game.Form.NumberOfPiecesSprite.FrameIndex1);
            Assert.False(game.Form.MorePiecesButton.Enabled);
            Assert.True(game.Form.LessPiecesButton.Enabled);
            game.Click(game.Form.LessPiecesButton);
            Assert.Equal(0, game.Form.NumberOfPiecesSprite.FrameIndex1);
            Assert.False(game.Form.LessPiecesButton.Enabled);

            game.Click(game.Form.MorePiecesButton);
            // One More step and the second thumbnail give a 12-piece puzzle.
            game.Click(game.Form.MenuItemSprites[1]);
            Assert.Equal(12, game.Pieces.Length);
        }
    }

    [Fact]
    public void AThumbnailStartsItsPuzzleWithThePiecesLaidOutsideTheLockingArea()
    {
        using (var game = new Game())
        {
            game.StartPuzzle();
            string pieces = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Graphics", "Puzzles", "Pieces", "Puzzle 1 (3x2)");
            // Puzzle 1 is cut 3x2, so six piece images ship for it and six pieces appear.
            Assert.Equal(6, Directory.GetFiles(pieces, "*.png").Length);
            Assert.Equal("Game Backdrop 1.png", game.Background);
            Assert.Equal(6, game.Pieces.Length);
            Rectangle locking = game.Form.LockingPuzzleSurfaceRectangle;
            int lug = game.Form.LugSizeInCurrentPuzzle;
            Size size = game.Form.PieceSizeInCurrentPuzzle;
            foreach (Sprite piece in game.Pieces)
            {
                // The piece body is the sprite moved in by the lug on the left and top, with the
                // cell size. Each must start outside the locking area, while its top-left lies
                // inside the area allowed for pieces.
                var body = new RectangleF((float)piece.X + lug, (float)piece.Y + lug, size.Width, size.Height);
                Assert.False(body.IntersectsWith(locking), "piece body " + body + " is over the locking area " + locking);
                Assert.True(game.Form.ScreenAreaLimitingPuzzlePieces.Contains(Point.Round(new PointF(body.X + 1, body.Y + 1))));
            }
            // Entering the game swaps the menu buttons for the in-game ones and removes the
            // thumbnails.
            Assert.Equal(new PointF(544, 700), game.Form.PictureButton.XY);
            Assert.True(game.Form.InGameButtons.All(b => b.Visible));
            Assert.DoesNotContain(game.Form.MenuButtons, b => b.Visible);
            Assert.Empty(game.Form.MenuItemSprites);
        }
    }

    [Fact]
    public void ADroppedPieceSnapsToTheCellUnderThePointerAndIsFlungFromAnOccupiedOne()
    {
        using (var game = new Game())
        {
            game.StartPuzzle();
            Sprite first = game.Piece(0, 0);
            PointF cell = game.Cell(1, 1);
            // The drop lands 30 right of and 20 above the middle of cell (1, 1) but still locks
            // there. The sprite sits one lug above and left of the cell corner, e.g. locking X
            // 100, width 200, lug 20 gives 280.
            game.Drag(first, cell.X + 30, cell.Y - 20);
            Rectangle locking = game.Form.LockingPuzzleSurfaceRectangle;
            Size size = game.Form.PieceSizeInCurrentPuzzle;
            int lug = game.Form.LugSizeInCurrentPuzzle;
            Assert.Equal(new PointF(locking.X + size.Width - lug, locking.Y + size.Height - lug), first.XY);

            Sprite second = game.Piece(1, 0);
            // The second piece is dropped on the now occupied cell. The 400 ms pump and Redraw let
            // its fling finish, after which its body must lie outside the locking area.
            game.Drag(second, cell.X, cell.Y);
            game.Pump(400);
            game.Form.SpriteEngine.Redraw();
            Assert.NotEqual(first.XY, second.XY);
            var body = new RectangleF((float)second.X + lug, (float)second.Y + lug, size.Width, size.Height);
            Assert.False(body.IntersectsWith(locking));
        }
    }

    [Fact]
    public void CompletingThePuzzleShowsWellDoneThenTheFinishedBoard()
    {
        using (var game = new Game())
        {
            game.StartPuzzle();
            // Drops each piece on its own cell row by row. The sixth drop completes the puzzle.
            for (int row = 0; row < 2; row++)
                for (int column = 0; column < 3; column++)
                {
                    PointF cell = game.Cell(column, row);
                    game.Drag(game.Piece(column, row), cell.X, cell.Y);
                }
            // Completion hides the game layer behind the Well Done screen with its sound and a
            // 4000 ms timer. After that the finished board returns with the after complete sound.
            Assert.Equal(ProgramState.WellDone, game.Form.ProgramState);
            Assert.Equal("Well Done 1.png", game.Background);
            Assert.False(game.Form.GameLayer.Visible);
            Assert.True(game.Playing("puzzle complete"));
            Assert.Equal(4000, game.Timer("WellDoneTimer").Interval);

            game.TimeOut("WellDoneTimer");
            Assert.Equal(ProgramState.Game, game.Form.ProgramState);
            Assert.Equal("Game Backdrop 1.png", game.Background);
            Assert.True(game.Form.GameLayer.Visible);
            Assert.True(game.Form.CheckIfThePuzzleIsComplete());
            Assert.True(game.Playing("after complete"));
        }
    }

    [Fact]
    public void ThePictureButtonShowsTheWholePictureUntilReturn()
    {
        using (var game = new Game())
        {
            game.StartPuzzle();
            game.Click(game.Form.PictureButton);
            Assert.True(game.Form.OverEverythingLayer.Visible);
            // The preview covers the whole virtual screen on the top layer until Return is
            // clicked.
            Assert.Equal(new RectangleF(0, 0, 1024, 768), game.Form.PreviewPictureSprite.Rectangle);
            game.Click(game.Form.ReturnFromPreviewButton);
            Assert.False(game.Form.OverEverythingLayer.Visible);
            Assert.Equal(ProgramState.Game, game.Form.ProgramState);
        }
    }

    [Fact]
    public void HelpPagesThroughItsScreensAndReturnsToWhereItWas()
    {
        using (var game = new Game())
        {
            game.ToMenu();
            // Help from the menu hides the thumbnails. Each click turns a help page, and a click
            // after the second page returns to the menu with the thumbnails showing.
            game.Click(game.Form.MenuHelpButton);
            Assert.Equal(ProgramState.Help, game.Form.ProgramState);
            Assert.Equal("Help 1.png", game.Background);
            Assert.DoesNotContain(game.Form.MenuItemSprites, s => s.Visible);
            game.Click(500, 400);
            Assert.Equal("Help 2.png", game.Background);
            game.Click(500, 400);
            Assert.Equal(ProgramState.Menu, game.Form.ProgramState);
            Assert.Equal("Menu 1.png", game.Background);
            Assert.True(game.Form.MenuItemSprites.All(s => s.Visible));

            game.Click(game.Form.MenuItemSprites[0]);
            // Help from a game hides the game layer, and after the same two clicks the game
            // returns with its layer and buttons.
            game.Click(game.Form.InGameHelpButton);
            Assert.False(game.Form.GameLayer.Visible);
            game.Click(500, 400);
            game.Click(500, 400);
            Assert.Equal(ProgramState.Game, game.Form.ProgramState);
            Assert.Equal("Game Backdrop 1.png", game.Background);
            Assert.True(game.Form.GameLayer.Visible);
            Assert.True(game.Form.InGameButtons.All(b => b.Visible));
        }
    }

    [Fact]
    public void NewReturnsToTheMenu()
    {
        using (var game = new Game())
        {
            game.StartPuzzle();
            // New drops the puzzle's pieces and brings back menu page 1 with its buttons, two
            // thumbnails and the menu sound.
            game.Click(game.Form.NewButton);
            Assert.Equal("Menu 1.png", game.Background);
            Assert.True(game.Form.MenuButtons.All(b => b.Visible));
            Assert.Equal(2, game.Form.MenuItemSprites.Count);
            Assert.Empty(game.Pieces);
            Assert.DoesNotContain(game.Form.InGameButtons, b => b.Visible);
            Assert.True(game.Playing("menu"));
        }
    }

    [Fact]
    public void ExitShowsTheExitScreenThenTheProgramQuits()
    {
        using (var game = new Game())
        {
            game.StartPuzzle();
            // Exit shows its screen and sound over a hidden game layer. Running out ExitTimer
            // hides the form.
            game.Click(game.Form.InGameExitButton);
            Assert.Equal(ProgramState.Exit, game.Form.ProgramState);
            Assert.Equal("Exit 1.png", game.Background);
            Assert.True(game.Playing("exit"));
            Assert.False(game.Form.GameLayer.Visible);
            game.TimeOut("ExitTimer");
            Assert.False(game.Form.Visible);
        }

        // A timeout of 0 waits for a click.
        string screenConfiguration = WriteScreenConfiguration("<ExitScreenTimeOut Milliseconds=\"3000\" />", "<ExitScreenTimeOut Milliseconds=\"0\" />");
        try
        {
            using (var game = new Game())
            {
                game.StartPuzzle();
                game.Click(game.Form.InGameExitButton);
                Assert.Equal(ProgramState.Exit, game.Form.ProgramState);
                game.Pump(100);
                // With a timeout of 0 the exit timer stays off, and only the click closes the
                // program.
                Assert.False(game.Timer("ExitTimer").Enabled);
                game.Click(500, 400);
                game.Pump(100);
                Assert.False(game.Form.Visible);
            }
        }
        finally
        {
            File.Delete(screenConfiguration);
        }
    }

    [Fact]
    public void TheWindowTakesHalfTheScreenAndKeepsFourByThreeOrFillsTheScreen()
    {
        Rectangle screen = Screen.PrimaryScreen.Bounds;
        using (var game = new Game())
        {
            Assert.Equal(FormBorderStyle.Sizable, game.Form.FormBorderStyle);
            // Windowed, the form starts sizable at half the screen in each dimension.
            Assert.Equal(new Size(screen.Width / 2, screen.Height / 2), game.Form.Size);
            game.Form.ClientSize = new Size(800, 300);
            game.Pump(20);
            // A client of 800x300 keeps 4:3 through the height: 300 high gives 400 wide, centred
            // at (800 - 400) / 2 = 200.
            Assert.Equal(new Rectangle(200, 0, 400, 300), game.Form.SpriteEngine.Bounds);
        }

        string screenConfiguration = WriteScreenConfiguration("<FullScreen Enabled=\"No\" />", "<FullScreen Enabled=\"Yes\" />");
        try
        {
            using (var game = new Game())
            {
                // Full screen makes the form borderless and exactly the screen's bounds.
                Assert.Equal(FormBorderStyle.None, game.Form.FormBorderStyle);
                Assert.Equal(screen, game.Form.Bounds);
            }
        }
        finally
        {
            File.Delete(screenConfiguration);
        }
    }
}
