// An example of the application forms in BRITETIX/: title pages, then a menu page with exit, help
// and play buttons, help pages and goodbye pages. Play shows one screen in which a sprite is moved,
// rotated and recoloured by timeline events; a click there returns to the menu.
using System;
using System.Drawing;
using System.Windows.Forms;
using BRITETIX;
using BRITETIX.SpriteEngine1;
using BRITETIX.SpriteEngine1.TimelineEvents;

namespace SpriteForms
{
    /// <summary>
    /// Application form whose play button shows a full-screen black background with one white
    /// sprite animated by timeline events.
    /// </summary>
    public class ExampleForm : SimpleSpriteEngineApplicationForm
    {
        StandardSprite fPlayBackground;
        StandardSprite fMover;

        /// <summary>
        /// Builds a sprite whose first frame is a 64x64 bitmap filled with one colour, sized to
        /// width by height.
        /// </summary>
        static StandardSprite PlainSprite(Color color, double width, double height)
        {
            var image = new Bitmap(64, 64);
            using (Graphics g = Graphics.FromImage(image))
                g.Clear(color);
            var frame = new SpriteFrame();
            frame.SetImage(image, false);
            var sprite = new StandardSprite(true);
            sprite.Frame1 = frame;
            sprite.Width = width;
            sprite.Height = height;
            return sprite;
        }

        public StandardSprite Mover
        {
            get { return fMover; }
        }

        public override void MenuPlayButtonClick(int ZeroBasedPlayButtonIndex)
        {
            // The sprites are created, and their click handlers attached, only on the first play.
            // Later plays reuse them, so no handler is attached twice.
            if (fMover == null)
            {
                fPlayBackground = PlainSprite(Color.Black, VirtualScreenWidth, VirtualScreenHeight);
                fMover = PlainSprite(Color.White, 200, 100);
                fPlayBackground.ClickEvent += PlayScreenClicked;
                fMover.ClickEvent += PlayScreenClicked;
            }
            // Reattached on every play, because PlayScreenClicked detaches both sprites.
            fPlayBackground.Parent = InitialSpriteSpace;
            fMover.Parent = InitialSpriteSpace;
            MainTimeline.Unpause();
            // All three events start at the same time and last 3000 time units. Over that span the
            // sprite moves from (100, 100) to (700, 550), turns through 360 degrees, and goes from
            // colour (1, 1, 1) to (1, 0.2, 0).
            long now = MainTimeline.Time;
            MainTimeline.Events.Add(new ChangeSpriteXYEvent { Sprite = fMover, StartX = 100, StartY = 100, EndX = 700, EndY = 550, StartTime = now, EndTime = now + 3000 });
            MainTimeline.Events.Add(new ChangeSpriteRotationAngleEvent { Sprite = fMover, StartRotationAngle = 0, EndRotationAngle = 360, StartTime = now, EndTime = now + 3000 });
            MainTimeline.Events.Add(new ChangeSpriteARGBEvent { Sprite = fMover, StartR = 1, StartG = 1, StartB = 1, EndR = 1, EndG = 0.2f, EndB = 0, StartTime = now, EndTime = now + 3000 });
        }

        void PlayScreenClicked(object Sender, SpriteEngineMouseEventArgs Args)
        {
            // The mover's events are removed first, so a click before the animation ends stops it.
            // Then both sprites leave the space and the menu page shows again.
            MainTimeline.RemoveSpriteEvents(fMover);
            fPlayBackground.Parent = null;
            fMover.Parent = null;
            ShowMenuPage();
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            var form = new ExampleForm();
            form.Run();
            Application.Run(form);
        }
    }
}
