/*
 * Runs xUnit facts over the foundation collections and helpers: sorted and named lists, disposing
 * lists, a pixel array tied to a bitmap, rectangle, aspect-ratio and circle geometry, stream
 * copying, XML path lookup with defaulted attribute reads, file lookup by extension, number
 * parsing, string splitting and a line list. Each fact builds its own inputs and checks the
 * results against worked values, so the facts share no state. The only shared type is Counted,
 * whose counter shows whether a list disposed an item exactly once. Facts that touch the disk
 * create temp files or folders and remove them themselves, and the XML fact restores the thread
 * culture in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using BRITETIX;
using BRITETIX.GenericTypes;
using Xunit;

// The foundation libraries in BRITETIX/ and BRITETIX/GenericTypes/.
public class FoundationTests
{
    /// <summary>
    /// Disposal probe: each Dispose call adds one to Disposals, so an assertion of 1 proves the
    /// item was disposed once, not skipped and not twice.
    /// </summary>
    class Counted : IDisposable
    {
        public int Disposals;
        public void Dispose() { Disposals++; }
    }

    /// <summary>
    /// Adding 5, 1, 4, 1, 3 must read back as 1, 1, 3, 4, 5, so the list sorts on insert and keeps
    /// duplicates by default. IndexOf(3) is 2 because both 1s sit at indexes 0 and 1.
    /// </summary>
    [Fact]
    public void OrderedListKeepsItemsSortedAndRulesDuplicates()
    {
        var list = new OrderedList<int>();
        foreach (int i in new[] { 5, 1, 4, 1, 3 })
            list.Add(i);
        Assert.Equal(new[] { 1, 1, 3, 4, 5 }, list);
        Assert.Equal(2, list.OccurrenceCount(1));
        Assert.Equal(2, list.IndexOf(3));
        // RemoveAllOccurrences returns how many items it removed, here the two 1s, which leaves 3,
        // 4, 5.
        Assert.Equal(2, list.RemoveAllOccurrences(1));
        Assert.Equal(new[] { 3, 4, 5 }, list);

        // By reference, searching only the items equal to one that is not in the list.
        Assert.Equal(-1, list.IndexOfObjectReference(2, false));
        Assert.Equal(-1, list.LastIndexOfObjectReference(2, false));
        int first, last;
        // When nothing matches, both out values come back as -1.
        list.FirstAndLastIndexOfObjectReference(2, out first, out last, false);
        Assert.Equal(new[] { -1, -1 }, new[] { first, last });
        Assert.Equal(0, list.RemoveAllObjectReferences(2, false));

        var unique = new OrderedList<int>();
        // With duplicates turned off, a second Add of an equal value throws and the list keeps
        // only the first copy.
        unique.AllowDuplicateItems = false;
        unique.Add(2);
        Assert.ThrowsAny<Exception>(() => unique.Add(2));
        Assert.Single(unique);
    }

    [Fact]
    public void NamedObjectListFindsNamesIgnoringCaseAndDisposesOnRequest()
    {
        var list = new NamedObjectList<Counted>();
        // The comparer is set before any Add, so the lookup by "BOOM" finds "Boom". Adding "boom"
        // counts as a duplicate name and throws.
        list.NameComparer = StringComparer.OrdinalIgnoreCase;
        var boom = new Counted();
        list.Add("Boom", boom);
        list.Add("Alpha", new Counted());
        Assert.Same(boom, list["BOOM"]);
        Assert.True(list.IndexOf("missing") < 0);
        Assert.ThrowsAny<Exception>(() => list.Add("boom", new Counted()));

        // Passing true disposes the item as well as removing it: the counter reaching 1 and Count
        // dropping to 1 confirm both.
        list.Remove("boom", true);
        Assert.Equal(1, boom.Disposals);
        Assert.Equal(1, list.Count);
    }

    [Fact]
    public void DisposingListsDisposeTheirItems()
    {
        var a = new Counted();
        var b = new Counted();
        // Leaving the using block disposes the list, which disposes each of its items once.
        using (var list = new DisposingList<Counted> { a, b }) { }
        Assert.Equal(1, a.Disposals);
        Assert.Equal(1, b.Disposals);

        var named = new DisposingNamedObjectList<Counted>();
        var c = new Counted();
        named.Add("c", c);
        // Disposes every disposable item and also empties the list.
        named.DisposeOfAllDisposableItemsAndRemoveThemFromList();
        Assert.Equal(1, c.Disposals);
        Assert.Equal(0, named.Count);
    }

    [Fact]
    public void BitmapArrayPixelsAndBitmapStayTheSame()
    {
        // A 4-wide, 3-high array whose writes show up in its Bitmap and whose reads see what is
        // drawn on that Bitmap.
        using (var pixels = new BitmapArray(4, 3))
        {
            pixels[1, 2] = GraphicUtilities.ARGBToInt(255, 10, 20, 30);
            // Reading the same colour back through GetPixel shows that the packed int written to
            // the array is the bitmap's pixel.
            Assert.Equal(Color.FromArgb(255, 10, 20, 30), pixels.Bitmap.GetPixel(1, 2));

            pixels.set_PixelsA(1, 2, 200);
            // 999 does not fit a byte and reads back as 255, not the 231 that wrapping would give.
            // R still reads 10, so setting A and G leaves the other channels alone.
            pixels.set_PixelsG(1, 2, 999);
            Assert.Equal(200, pixels.get_PixelsA(1, 2));
            Assert.Equal(255, pixels.get_PixelsG(1, 2));
            Assert.Equal(10, pixels.get_PixelsR(1, 2));
            // Row-major with width 4: x 3, y 1 gives 1 * 4 + 3 = 7.
            Assert.Equal(7, pixels.GetPixelIndex(3, 1));

            // Drawing through Graphics on the Bitmap must be visible through the array's getters.
            // Both corners of an opaque blue clear are checked.
            using (Graphics g = Graphics.FromImage(pixels.Bitmap))
                g.Clear(Color.FromArgb(255, 0, 0, 255));
            Assert.Equal(255, pixels.get_PixelsB(0, 0));
            Assert.Equal(0, pixels.get_PixelsR(3, 2));
        }

        using (var source = new Bitmap(2, 2))
        {
            source.SetPixel(1, 1, Color.FromArgb(128, 1, 2, 3));
            // Building from an existing Bitmap carries its pixels over, alpha 128 included.
            using (var copy = new BitmapArray(source))
                Assert.Equal(128, copy.get_PixelsA(1, 1));
        }
    }

    [Fact]
    public void RectangleAndAspectRatioHelpers()
    {
        // The new height is 200 * 300 / 400 = 150. A zero source width gives 0 instead of failing.
        Assert.Equal(150, GraphicUtilities.AspectRatioGetHeight(400, 300, 200));
        Assert.Equal(0, GraphicUtilities.AspectRatioGetHeight(0, 300, 200));
        // A 4:3 source is scaled up to fill the width of a 1000 square, giving 1000x750. 1024x768
        // is scaled down to 400x300.
        Assert.Equal(new Size(1000, 750), GraphicUtilities.AspectRatioWithinBounds(400, 300, 1000, 1000));
        Assert.Equal(new Size(400, 300), GraphicUtilities.AspectRatioWithinBounds(1024, 768, 400, 400));

        var inner = new Rectangle(0, 0, 100, 50);
        var outer = new Rectangle(10, 20, 300, 150);
        // Both offsets 0 centre the rectangle: x = 10 + 150 - 50 = 110 and y = 20 + 75 - 25 = 70.
        // The offsets -1 and 1 put it at the left edge (x 10) and the bottom edge (y 20 + 150 - 50
        // = 120).
        Assert.Equal(new Rectangle(110, 70, 100, 50), GraphicUtilities.PositionRectangleWithinRectangle(inner, outer, 0, 0));
        Assert.Equal(new Rectangle(10, 120, 100, 50), GraphicUtilities.PositionRectangleWithinRectangle(inner, outer, -1, 1));

        // The negative sizes are flipped: x = 5 - 3 = 2, y = 4 - 4 = 0, width 3, height 4.
        Assert.Equal(new Rectangle(2, 0, 3, 4), GraphicUtilities.UnreverseRectangle(new Rectangle(5, 4, -3, -4)));
        Assert.True(GraphicUtilities.RectangleIsEntirelyWithinRectangle(new Rectangle(20, 30, 5, 5), outer));
        // x 5 starts left of the outer left edge at 10.
        Assert.False(GraphicUtilities.RectangleIsEntirelyWithinRectangle(new Rectangle(5, 30, 10, 5), outer));
        // The edges move outwards to whole numbers: left 1.2 becomes 1, top 0.5 becomes 0, right
        // 4.7 becomes 5 and bottom 1.7 becomes 2, giving width 4 and height 2.
        Assert.Equal(new RectangleF(1, 0, 4, 2), GraphicUtilities.RoundRectangleLarger(new RectangleF(1.2f, 0.5f, 3.5f, 1.2f)));
        // The result spans both rectangles: right edge 5 + 15 = 20, bottom edge 5 + 25 = 30.
        Assert.Equal(new Rectangle(0, 0, 20, 30), GraphicUtilities.ExpandRectangleToAccomodateAnotherRectangle(new Rectangle(0, 0, 10, 10), new Rectangle(5, 5, 15, 25)));
    }

    [Fact]
    public void CirclesIntersectOnlyWhenTheyOverlap()
    {
        // Centres 3 apart with radii summing to 4 overlap. Centres exactly 4 apart only touch and
        // must return false.
        Assert.True(BRITETIXMath.CirclesIntersect(0, 0, 2, 3, 0, 2));
        Assert.False(BRITETIXMath.CirclesIntersect(0, 0, 2, 4, 0, 2));
        // The numbers match circles inscribed in the rectangles: centres at x 5 and 13 are 8
        // apart, less than 5 + 5. At x 5 and 15 they are 10 apart, equal to the sum, which counts
        // as not intersecting.
        Assert.True(BRITETIXMath.CirclesIntersectR(new RectangleF(0, 0, 10, 10), new RectangleF(8, 0, 10, 10)));
        Assert.False(BRITETIXMath.CirclesIntersectR(new RectangleF(0, 0, 10, 10), new RectangleF(10, 0, 10, 10)));
    }

    [Fact]
    public void StreamsAreCopied()
    {
        var source = new MemoryStream(Encoding.ASCII.GetBytes("0123456789"));
        var destination = new MemoryStream();
        // Returns the number of bytes copied, 4, and leaves the source positioned after "0123".
        // The remaining-data copy therefore adds the other 6, for 10 in all.
        Assert.Equal(4, StreamUtilities.CopyStreamDataToStream(source, destination, 4, 3));
        Assert.Equal("0123", Encoding.ASCII.GetString(destination.ToArray()));
        Assert.Equal(6, StreamUtilities.CopyRemainingDataInStreamToStream(source, destination));
        Assert.Equal(10, destination.Length);

        string file = Path.GetTempFileName();
        File.WriteAllText(file, "file data");
        using (MemoryStream copy = StreamUtilities.CreateMemoryStreamCopyOfFile(file))
        {
            // The file is deleted before the copy is read, so the copy must already hold the whole
            // file in memory.
            File.Delete(file);
            Assert.Equal("file data", Encoding.ASCII.GetString(copy.ToArray()));
        }
    }

    [Fact]
    public void XmlPathsAndAttributesAreReadWithDefaults()
    {
        var doc = new XmlDocument();
        doc.LoadXml("<root><a><b n='7' f='1.5' s='' y='yes'/><b n='x'/></a><a><b n='9'/></a></root>");
        // The path matches b elements under every a, three in all. The overload with a final 2
        // returns two of them.
        Assert.Equal(3, XmlUtilities.FindXmlNodesByPath(doc, "root/a/b").Count);
        Assert.Equal(2, XmlUtilities.FindXmlNodesByPath(doc, '/', "root/a/b", 2).Count);
        Assert.Null(XmlUtilities.FindXmlNodeByPath(doc, "root/c"));

        XmlNode first = XmlUtilities.FindXmlNodeByPath(doc, "root/a/b");
        XmlNode second = XmlUtilities.FindXmlNodesByPath(doc, "root/a/b")[1];
        Assert.Equal(7, XmlUtilities.ReadIntegerAttributeValueDef(first, "n", -1));
        // The attribute "x" is not an integer, so the default comes back, as it does for a missing
        // attribute.
        Assert.Equal(-1, XmlUtilities.ReadIntegerAttributeValueDef(second, "n", -1));
        Assert.Equal(-1, XmlUtilities.ReadIntegerAttributeValueDef(first, "missing", -1));
        Assert.Equal(1.5, XmlUtilities.ReadNumericAttributeValueDef(first, "f", 0), 3);
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // de-DE uses a comma as the decimal separator. Still reading 1.5 shows the numeric read
        // ignores the thread culture. The finally block restores the culture for other tests on
        // this thread.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(1.5, XmlUtilities.ReadNumericAttributeValueDef(first, "f", 0), 3);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
        // An attribute that is present but empty yields "", and only an absent attribute yields
        // the default.
        Assert.Equal("", XmlUtilities.ReadStringAttributeValueDef(first, "s", "default"));
        Assert.Equal("default", XmlUtilities.ReadStringAttributeValueDef(second, "s", "default"));
        Assert.True(XmlUtilities.ReadBooleanAttributeValueDef(first, "y", false));
        Assert.True(XmlUtilities.ReadBooleanAttributeValueDef(first, "n", true));
    }

    [Fact]
    public void FileIsFoundByBaseNameInExtensionOrder()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "Picture.JPG"), "");
        File.WriteAllText(Path.Combine(folder, "picture.png"), "");
        // Base name and extension match ignoring case, and extensions are tried in the given
        // order. Asking for png first returns picture.png even though Picture.JPG also exists. The
        // returned path keeps the file's own casing.
        Assert.Equal(Path.Combine(folder, "picture.png"), FileUtilities.FindFileWithOneOfTheseExtensions(folder, "PICTURE", "png", "jpg"));
        Assert.Equal(Path.Combine(folder, "Picture.JPG"), FileUtilities.FindFileWithOneOfTheseExtensions(folder, "picture", "bmp", "jpg"));
        // No match returns "", unless the boolean argument is true, in which case it throws
        // FileNotFoundException.
        Assert.Equal("", FileUtilities.FindFileWithOneOfTheseExtensions(folder, "other", "png"));
        Assert.Throws<FileNotFoundException>(() => FileUtilities.FindFileWithOneOfTheseExtensions(folder, "other", true, "png"));
        Directory.Delete(folder, true);
    }

    [Fact]
    public void NumbersAreReadWithDefaultsAndStringsAreSplit()
    {
        Assert.Equal(42, Delphi.StrToIntDef("42", 0));
        // Trailing junk ("4x") and null both fall back to the default.
        Assert.Equal(-1, Delphi.StrToIntDef("4x", -1));
        Assert.Equal(-1, Delphi.StrToIntDef(null, -1));
        // The input comes from ToString in the current culture, so parsing must accept that
        // culture's separator.
        Assert.Equal(2.5, Delphi.StrToFloatDef(2.5.ToString(), 0));
        Assert.Equal(9, Delphi.StrToFloatDef("", 9));
        // With both flags true, each piece is trimmed and empty pieces are dropped. With both
        // false, pieces keep their spaces and the trailing comma yields a last empty string.
        Assert.Equal(new List<string> { "fling", "bring to front" }, StringUtilities.SplitString(" fling, ,bring to front ,", ',', true, true));
        Assert.Equal(new List<string> { " a", " ", "" }, StringUtilities.SplitString(" a, ,", ',', false, false));
    }

    [Fact]
    public void StringListLoadsLinesTrimsAndDropsBlankOnes()
    {
        // Lines split on CRLF and on LF alike, giving " one ", "", "   " and "two".
        var list = new StringList(new MemoryStream(Encoding.ASCII.GetBytes(" one \r\n\r\n   \ntwo")));
        Assert.Equal(4, list.Count);
        // false removes only the truly empty line. true then also removes the whitespace-only one,
        // leaving two lines of length 3 once trimmed.
        list.RemoveBlankLines(false);
        Assert.Equal(3, list.Count);
        list.RemoveBlankLines(true);
        list.TrimAllStrings();
        Assert.Equal("one", list[0]);
        Assert.Equal("two", list[1]);
        Assert.True(list.AllStringLengthsAreEqual);
    }
}
