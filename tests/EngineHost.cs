using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BRITETIX.SpriteEngine1;

// A window with a sprite engine on it, the way a program joins them: a 400x300 engine showing
// an 800x600 sprite space through layer 0, with a running timeline.
class EngineHost : IDisposable
{
    // Mouse input at a pixel of a control, as the window system delivers it.
    public static void Mouse(Control control, string what, int x, int y)
    {
        var e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        typeof(Control).GetMethod(what == "down" ? "OnMouseDown" : what == "up" ? "OnMouseUp" : "OnMouseMove",
            BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
    }

    // Runs the message loop, with its idle time, for about the given time.
    public static void Pump(int milliseconds)
    {
        for (int waited = 0; waited <= milliseconds; waited += 10)
        {
            Application.DoEvents();
            Application.RaiseIdle(EventArgs.Empty);
            Thread.Sleep(10);
        }
    }

    public readonly Form Form = new Form();
    public readonly SpriteEngine SpriteEngine = new SpriteEngine();
    public readonly SpriteSpace Space;
    public readonly Timeline Timeline;

    public EngineHost()
    {
        Form.ClientSize = new Size(400, 300);
        SpriteEngine.Parent = Form;
        SpriteEngine.Bounds = new Rectangle(0, 0, 400, 300);
        SpriteEngine.ManualRedraw = true;
        SpriteEngine.AddTimeline(false);
        Timeline = SpriteEngine.Timelines[0];
        Space = SpriteEngine.SpriteSpaces[0];
        SpriteEngine.Layers[0].SetSpriteSpaceArea(new RectangleF(0, 0, 800, 600));
        SpriteEngine.Layers[0].SetDisplayArea(new RectangleF(0, 0, 400, 300));
        Form.Show();
        Application.DoEvents();
    }

    // The colour the engine shows at a point of the 800x600 sprite space, after a redraw.
    public Color At(int x, int y)
    {
        Application.DoEvents();
        SpriteEngine.Redraw();
        return SpriteEngine.Bitmap.GetPixel(x / 2, y / 2);
    }

    // A new layer above the others, showing a new sprite space's area in the display area.
    public Layer AddLayer(RectangleF spriteSpaceArea, RectangleF displayArea)
    {
        int space = SpriteEngine.AddSpriteSpace();
        Layer layer = SpriteEngine.Layers[SpriteEngine.AddLayer()];
        layer.SpriteSpace = SpriteEngine.SpriteSpaces[space];
        layer.SetSpriteSpaceArea(spriteSpaceArea);
        layer.SetDisplayArea(displayArea);
        return layer;
    }

    public static T Place<T>(T sprite, SpriteContainer parent, double x, double y, double width, double height) where T : Sprite
    {
        parent.Add(sprite);
        sprite.X = x;
        sprite.Y = y;
        sprite.Width = width;
        sprite.Height = height;
        return sprite;
    }

    public static SolidColorSprite Solid(SpriteContainer parent, Color color, double x, double y, double width, double height)
    {
        return Place(new SolidColorSprite { Color = color }, parent, x, y, width, height);
    }

    // A standard sprite showing a plain frame of one colour, so that its colour controls apply.
    public static StandardSprite Plain(SpriteContainer parent, Color color, double x, double y, double width, double height)
    {
        var bitmap = new Bitmap(64, 64);
        using (Graphics g = Graphics.FromImage(bitmap))
            g.Clear(color);
        var frame = new SpriteFrame();
        frame.SetImage(bitmap, false);
        return Place(new StandardSprite { Frame1 = frame }, parent, x, y, width, height);
    }

    // A PNG strip of plain frames, one colour each, in a fresh folder.
    public static string Strip(string folder, string name, int frameWidth, int height, params Color[] colors)
    {
        Directory.CreateDirectory(folder);
        using (var bitmap = new Bitmap(frameWidth * colors.Length, height))
        {
            using (Graphics g = Graphics.FromImage(bitmap))
                for (int i = 0; i < colors.Length; i++)
                    using (var brush = new SolidBrush(colors[i]))
                        g.FillRectangle(brush, i * frameWidth, 0, frameWidth, height);
            string file = Path.Combine(folder, name + ".png");
            bitmap.Save(file, ImageFormat.Png);
            return file;
        }
    }

    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static void Same(Color expected, Color actual)
    {
        if (Math.Abs(expected.R - actual.R) > 3 || Math.Abs(expected.G - actual.G) > 3 || Math.Abs(expected.B - actual.B) > 3)
            throw new Xunit.Sdk.XunitException("expected " + expected + ", got " + actual);
    }

    public void Dispose()
    {
        Form.Dispose();
    }
}
