/*
 * Puts a TabStrip on a form, skins it from the Skin folder beside the executable, and checks
 * layout, colours and events. Host records each selection, close and button event as a short
 * string so that tests can compare whole sequences, with a null tab written as "none". Clicks go
 * through Mouse as a move, press and release. At calls Pump(0) and then renders the strip into a
 * bitmap to read one pixel. Tabs are 150 wide and the strip is 30 high, so test positions are
 * built from tab.X and those sizes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRITETIX.TabStrip;
using Xunit;
using static EngineHost;

// BRITETIX/TabStrip: the TabStrip on a form, skinned from the example's skin files.
public class TabStripTests
{
    /// <summary>
    /// The fills the skin gives unselected, hovered and selected tabs, as read back in the tests.
    /// </summary>
    static readonly Color Unselected = Color.FromArgb(150, 150, 150), Over = Color.FromArgb(120, 170, 230), Selected = Color.FromArgb(250, 250, 250);

    class Host : IDisposable
    {
        public readonly Form Form = new Form();
        public readonly TabStrip Strip = new TabStrip();
        public readonly List<string> Events = new List<string>();

        public Host(params string[] tabs)
        {
            // 640 wide leaves room past three 150-wide tabs, where (600, 10) shows the strip's own
            // background (60, 60, 80).
            Form.ClientSize = new Size(640, 100);
            Strip.Dock = DockStyle.Top;
            Strip.GraphicsFolder = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Skin");
            Strip.DefaultTabWidth = 150;
            Form.Controls.Add(Strip);
            foreach (string tab in tabs)
                Strip.Tabs[Strip.Tabs.Add()].Text = tab;
            Strip.TabSelectionChanging += (sender, e) => Events.Add("changing " + Text(e.Tab));
            Strip.TabSelectionChanged += (sender, e) => Events.Add("changed " + Text(e.Tab));
            Strip.TabCloseClicked += (sender, e) => Events.Add("close " + Text(e.Tab));
            Strip.ButtonClicked += (sender, e) => Events.Add("button " + e.ButtonIndex);
            Form.Show();
            Pump(20);
        }

        static string Text(Tab tab)
        {
            return tab == null ? "none" : tab.Text;
        }

        public Tab this[string text]
        {
            // Single throws unless exactly one tab has the text, so tests keep titles unique.
            get { return Enumerable.Range(0, Strip.Tabs.Count).Select(i => Strip.Tabs[i]).Single(t => t.Text == text); }
        }

        public string[] Order
        {
            get { return Enumerable.Range(0, Strip.Tabs.Count).Select(i => Strip.Tabs[i].Text).ToArray(); }
        }

        public void Click(int x, int y)
        {
            Mouse(Strip, "move", x, y);
            Mouse(Strip, "down", x, y);
            Mouse(Strip, "up", x, y);
            Pump(0);
        }

        public void CloseClick(Tab tab)
        {
            // 14 pixels in from the tab's right edge at y 13 is the close button, the same spot
            // that reads (200, 60, 60).
            Click(tab.X + tab.Width - 14, 13);
        }

        public Color At(int x, int y)
        {
            Pump(0);
            // The bitmap matches the strip's size and is disposed once the pixel is read.
            using (var bitmap = new Bitmap(Strip.Width, Strip.Height))
            {
                Strip.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                return bitmap.GetPixel(x, y);
            }
        }

        public void Dispose()
        {
            Form.Dispose();
        }
    }

    [Fact]
    public void TabsAreDrawnFromTheSkinWithTheirTextAndState()
    {
        using (var host = new Host("One", "A name much too long to fit in its tab", "Three"))
        {
            host.Strip.Tabs.SelectedTabIndex = 0;
            Tab second = host.Strip.Tabs[1], third = host.Strip.Tabs[2];
            Assert.Equal(30, host.Strip.Height);
            Same(Selected, host.At(20, 25));
            Same(Unselected, host.At(second.X + 30, 25));
            Same(Color.FromArgb(200, 60, 60), host.At(third.X + third.Width - 14, 13));
            // Hovering the third tab gives it the Over fill.
            Mouse(host.Strip, "move", third.X + 30, 20);
            Same(Over, host.At(third.X + 30, 25));
            Same(Color.FromArgb(60, 60, 80), host.At(600, 10));

            var colours = new HashSet<int>();
            // The long tab's text puts more than two colours across its middle, yet 24 pixels from
            // its right edge the fill is plain, so the text stops short of the close button.
            for (int x = second.X + 10; x < second.X + second.Width - 20; x++)
                colours.Add(host.At(x, 15).ToArgb());
            Assert.True(colours.Count > 2);
            Same(Unselected, host.At(second.X + second.Width - 24, 15));
        }
    }

    [Fact]
    public void SelectingByClickOrByCodeRaisesChangingThenChanged()
    {
        using (var host = new Host("One", "Two", "Three"))
        {
            host.Strip.Tabs.SelectedTabIndex = 0;
            host.Events.Clear();
            Tab two = host["Two"];
            // Changing carries the tab being left and changed carries the tab now chosen, so
            // clicking Two records "changing One" and then "changed Two".
            host.Click(two.X + 30, 20);
            Assert.Same(two, host.Strip.SelectedTab);
            host.Strip.Tabs.SelectedTab = host["Three"];
            // Setting the same tab again raises nothing, which is why Three appears only once.
            host.Strip.Tabs.SelectedTab = host["Three"];
            Assert.Equal(new[] { "changing One", "changed Two", "changing Two", "changed Three" }, host.Events);
            Same(Selected, host.At(host["Three"].X + 30, 25));
        }
    }

    [Fact]
    public void TheCloseButtonRaisesItsEventAndClosesTheTabWhenAsked()
    {
        using (var host = new Host("One", "Two", "Three"))
        {
            host.Strip.Tabs.SelectedTabIndex = 1;
            // With closing off, the close button only raises its event, and all three tabs stay.
            host.Strip.CloseTabsWhenCloseIsClicked = false;
            host.Events.Clear();
            host.CloseClick(host["Two"]);
            Assert.Equal(new[] { "close Two" }, host.Events);
            Assert.Equal(3, host.Strip.Tabs.Count);

            host.Strip.CloseTabsWhenCloseIsClicked = true;
            host.Events.Clear();
            // With closing on, the selected tab Two is removed after its close event, another tab
            // is selected, and "changed" comes last.
            host.CloseClick(host["Two"]);
            Assert.Equal(new[] { "One", "Three" }, host.Order);
            Assert.Equal("close Two", host.Events[0]);
            Assert.NotNull(host.Strip.SelectedTab);
            Assert.Equal("changed " + host.Strip.SelectedTab.Text, host.Events.Last());
        }
    }

    [Fact]
    public void TabsAreAddedInsertedRemovedMovedSwappedAndDragged()
    {
        using (var host = new Host("One", "Two"))
        {
            // Insert returns the new tab, while Add returns its index.
            host.Strip.Tabs.Insert(1).Text = "Between";
            host.Strip.Tabs[host.Strip.Tabs.Add()].Text = "Last";
            Assert.Equal(new[] { "One", "Between", "Two", "Last" }, host.Order);
            // ChangeTabIndex(3, 0) moves Last to the front and shifts the rest right; SwapTabs
            // then trades the two ends.
            host.Strip.Tabs.ChangeTabIndex(3, 0);
            Assert.Equal(new[] { "Last", "One", "Between", "Two" }, host.Order);
            host.Strip.Tabs.SwapTabs(0, 3);
            Assert.Equal(new[] { "Two", "One", "Between", "Last" }, host.Order);
            host.Strip.Tabs.Remove(host["Between"]);
            host.Strip.Tabs.RemoveAt(0);
            Assert.Equal(new[] { "One", "Last" }, host.Order);
            Assert.Equal(1, host.Strip.Tabs.IndexOfTabText("Last"));

            host.At(0, 0);
            Tab last = host["Last"];
            int x = last.X + 30;
            // Dragging Last left in 10-pixel steps until x reaches 10 carries it past One's
            // centre, so the two trade places on release.
            Mouse(host.Strip, "move", x, 20);
            Mouse(host.Strip, "down", x, 20);
            for (x -= 10; x > 10; x -= 10)
                Mouse(host.Strip, "move", x, 20);
            Mouse(host.Strip, "up", x, 20);
            Assert.Equal(new[] { "Last", "One" }, host.Order);

            // One quick move past the centres of two tabs.
            host.Strip.Tabs[host.Strip.Tabs.Add()].Text = "Third";
            host.At(0, 0);
            // The order is now Last, One, Third, with Last at 0–150. One move to x 430 passes
            // One's centre at 225 and Third's at 375, so Last goes to the end.
            x = host["Last"].X + 30;
            Mouse(host.Strip, "move", x, 20);
            Mouse(host.Strip, "down", x, 20);
            Mouse(host.Strip, "move", x + 10, 20);
            Mouse(host.Strip, "move", x + 400, 20);
            Mouse(host.Strip, "up", x + 400, 20);
            Assert.Equal(new[] { "One", "Third", "Last" }, host.Order);

            host.Strip.Tabs.SelectedTabIndex = 1;
            host.Events.Clear();
            // Index 1 is Third, so Clear raises changing for it and then changed with no tab.
            host.Strip.Tabs.Clear();
            Assert.Null(host.Strip.SelectedTab);
            Assert.Equal(new[] { "changing Third", "changed none" }, host.Events);
        }
    }

    [Fact]
    public void OnlyTheSelectedTabSetIsShown()
    {
        using (var host = new Host("One", "Two"))
        {
            // TabSets.Add returns the new set's index. The first set keeps One and Two with Two
            // selected, so (30, 25) is an unselected One.
            int second = host.Strip.TabSets.Add();
            TabCollection other = host.Strip.TabSets[second];
            other[other.Add()].Text = "Red";
            other.SelectedTabIndex = 0;
            host.Strip.Tabs.SelectedTabIndex = 1;
            Same(Unselected, host.At(30, 25));

            // Selecting the set makes Tabs return it. Its only tab, Red, fills 0–150 as selected,
            // and (250, 25) is bare background.
            host.Strip.TabSets.SelectedIndex = second;
            Assert.Same(other, host.Strip.Tabs);
            Same(Selected, host.At(30, 25));
            Same(Color.FromArgb(60, 60, 80), host.At(250, 25));
            // The click lands on the other set's tab, so the first set's One is never selected.
            host.Click(30, 20);
            Assert.DoesNotContain("changed One", host.Events);
        }
    }

    [Fact]
    public void HiddenAndTrashedTabsTakeNoRoomAndGetNoClicks()
    {
        using (var host = new Host("One", "Two", "Three"))
        {
            host.Strip.Tabs.SelectedTabIndex = 2;
            host.At(0, 0);
            int secondX = host["Two"].X;
            // Hidden and trashed tabs take no width, so Two moves to x 0 and then Three does.
            host["One"].Visible = false;
            host.At(0, 0);
            Assert.Equal(0, host["Two"].X);
            host["Two"].InTrashCan = true;
            host.At(0, 0);
            Assert.Equal(0, host["Three"].X);

            host.Events.Clear();
            // Three is already selected, so clicking it at x 30 raises nothing, and Two's old
            // place at secondX + 30 is now empty.
            host.Click(30, 20);
            host.Click(secondX + 30, 20);
            Assert.Empty(host.Events);
            // secondX + 160 lies past Three's 150-pixel width, on bare background.
            Same(Color.FromArgb(60, 60, 80), host.At(secondX + 160, 25));
        }
    }

    [Fact]
    public void AnExtraButtonRaisesButtonClicked()
    {
        using (var host = new Host("One"))
        {
            string skin = host.Strip.GraphicsFolder;
            // Buttons.Add takes the up, down and over images and returns the index; this first
            // button's index is 0.
            int index = host.Strip.Buttons.Add(Path.Combine(skin, "button up.png"), Path.Combine(skin, "button down.png"), Path.Combine(skin, "button over.png"));
            // Right-aligned, the button sits at the strip's right end, where x 625 reads its
            // green.
            host.Strip.Buttons[index].Alignment = TabStripButtonAlignment.Right;
            host.Strip.Buttons[index].X = 4;
            host.Strip.Buttons[index].Y = 4;
            Same(Color.FromArgb(60, 160, 60), host.At(640 - 15, 15));
            // The click on the button records "button 0", and the one on empty strip at x 400
            // records nothing.
            host.Click(640 - 15, 15);
            host.Click(400, 15);
            Assert.Equal(new[] { "button 0" }, host.Events);
        }
    }
}
