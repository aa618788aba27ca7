/*
 * Draws a horizontal strip of skinned tabs and extra buttons, and handles hover, selection, close
 * clicks and drag reordering, with tabs sliding into place. All drawing goes into one cached
 * off-screen bitmap. Setters and mouse handlers call RequestRedraw, and OnPaint rebuilds that
 * bitmap only while NeedRedraw is set, then copies it to the screen. Tab widths come from
 * CalculateTabWidths, which resize and margin changes call, and positions come from
 * CalculateTabXCoordinates, which runs at each redraw. Painting and hit testing share one routine
 * per item, so a pointer test follows the same layout that was painted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace BRITETIX.TabStrip
{
    /// <summary>
    /// Owns the tab sets and button collection it creates in its constructor, each of which is
    /// given this control.
    /// </summary>
    public class TabStrip : Control
    {
        /// <summary>
        /// Folder the skin images are read from; while it is empty, LoadBitmaps loads no tab edge
        /// images.
        /// </summary>
        private string graphicsFolder = "";
        /// <summary>
        /// Off-screen image the whole strip is drawn into and copied from in OnPaint;
        /// PrepareBitmapIfNecessary sizes it to the client area, and it is released when the
        /// control is hidden.
        /// </summary>
        private Bitmap Bitmap;
        /// <summary>
        /// Set by RequestRedraw and cleared after DrawBitmap; while false, OnPaint copies the
        /// cached image again without redrawing it.
        /// </summary>
        private bool NeedRedraw;
        private Bitmap BackgroundBitmap;
        /// <summary>
        /// Tab edge images indexed by [(int)TabState, (int)TabBitmap] and filled by LoadBitmaps;
        /// any entry stays null when its file is missing, and drawing then skips that piece.
        /// </summary>
        private Bitmap[,] TabBitmaps = new Bitmap[3, 3];
        private Bitmap TabCloseBitmap;
        private Bitmap TabCloseDownBitmap;
        private Bitmap TabCloseOverBitmap;
        /// <summary>
        /// Width each tab gets while all tabs fit; CalculateTabWidths only goes below it when space
        /// runs out.
        /// </summary>
        private int defaultTabWidth = 178;
        /// <summary>
        /// Space left above and below tab text; together with the client height these give
        /// TextHeight and so the font's pixel size.
        /// </summary>
        private int topTextMargin = 6;
        private int bottomTextMargin = 8;
        private int closeButtonTop = 7;
        private int leftMargin = 0;
        private int rightMargin = 0;
        private bool showCloseButtonOnAllTabs = true;
        private bool closeTabsWhenCloseIsClicked = true;
        private Color textColor = Color.Black;
        /// <summary>
        /// Cached pixel-sized font built in ActualFont; it is disposed and rebuilt when TextHeight
        /// changes.
        /// </summary>
        private Font actualFont = null;
        internal bool TabWidthsAreCorrect = false;
        /// <summary>
        /// Point where the left button was pressed on a tab; while this and DragTab are set, a drag
        /// can start once the pointer moves far enough.
        /// </summary>
        private Point? DragMouseDownPoint = null;
        /// <summary>
        /// Pointer position from the previous move, used to tell which way a drag is heading.
        /// </summary>
        private Point LastDragMousePoint;
        private Tab DragTab = null;
        /// <summary>
        /// True only while a pressed tab follows the pointer; CalculateTabXCoordinates then
        /// animates the other tabs and leaves this one where it is.
        /// </summary>
        internal bool DraggingTab = false;
        /// <summary>
        /// X of the dragged tab when the drag began; the pointer's offset from the press point is
        /// added to it.
        /// </summary>
        private int TabXBeforeDragging;
        private TabSets tabSets;
        private TabStripButtonCollection buttons;
        /// <summary>
        /// Reset and started in the constructor and disposed with the control; it is internal, so
        /// other types in the assembly can reach it.
        /// </summary>
        internal Stopwatch Stopwatch = new Stopwatch();
        /// <summary>
        /// Passed to Tab.SetX for animated moves; CalculateTabXCoordinates clamps negative values
        /// to zero.
        /// </summary>
        private int tabAnimationTime = 150;
        /// <summary>
        /// Height of the background image while one is loaded; SetBoundsCore forces this height on
        /// every bounds change.
        /// </summary>
        private int? CorrectHeight = null;

        #region Events
        /// <summary>
        /// Raised from OnMouseUp before the tab's own CloseButtonClicked and before any automatic
        /// close.
        /// </summary>
        public event TabEventHandler TabCloseClicked;
        public event TabEventHandler TabSelectionChanged;
        public event TabEventHandler TabSelectionChanging;
        /// <summary>
        /// Raised after the button's own OnClicked, carrying the button's index in Buttons.
        /// </summary>
        public event TabStripButtonEventHandler ButtonClicked;
        #endregion

        public int LeftMargin
        {
            get { return this.leftMargin; }
            // A margin change changes the width left for tabs, so widths are recalculated before
            // the redraw.
            set
            {
                this.leftMargin = value;
                this.CalculateTabWidths();
                this.RequestRedraw();
            }
        }

        public int RightMargin
        {
            get { return this.rightMargin; }
            set
            {
                this.rightMargin = value;
                this.CalculateTabWidths();
                this.RequestRedraw();
            }
        }

        public TabStripButtonCollection Buttons
        {
            get { return buttons; }
        }

        public TabSets TabSets { get { return this.tabSets; } }
        /// <summary>
        /// Read each time CalculateTabXCoordinates starts an animated move, so a change applies
        /// from the next move on.
        /// </summary>
        public int TabAnimationTime
        {
            get
            {
                return tabAnimationTime;
            }
            set
            {
                tabAnimationTime = value;
            }
        }

        /// <summary>
        /// When false, a close click only raises the events, and removing the tab is left to the
        /// handlers.
        /// </summary>
        public bool CloseTabsWhenCloseIsClicked
        {
            get { return this.closeTabsWhenCloseIsClicked; }
            set { this.closeTabsWhenCloseIsClicked = value; }
        }

        public bool ShowCloseButtonOnAllTabs
        {
            get { return this.showCloseButtonOnAllTabs; }
            set
            {
                this.showCloseButtonOnAllTabs = value;
                this.RequestRedraw();
            }
        }

        public int CloseButtonTop
        {
            get { return this.closeButtonTop; }
            set
            {
                this.closeButtonTop = value;
                this.RequestRedraw();
            }
        }

        /// <summary>
        /// Always the selected tab set, so switching sets changes what is drawn and hit-tested.
        /// </summary>
        public TabCollection Tabs
        {
            get { return this.TabSets.SelectedTabSet; }
        }

        public Tab SelectedTab
        {
            get { return this.TabSets.SelectedTabSet.SelectedTab; }
        }

        /// <summary>
        /// Worked: a client area 30 pixels high with margins 6 and 8 gives 16 pixels of text
        /// height.
        /// </summary>
        public int TextHeight
        {
            get { return this.RequiredBitmapHeight - this.TopTextMargin - this.BottomTextMargin; }
        }

        private int RequiredBitmapWidth
        {
            get { return this.ClientSize.Width; }
        }

        private int RequiredBitmapHeight
        {
            get { return this.ClientSize.Height; }
        }

        /// <summary>
        /// Client width minus both margins; tab widths and the drag limits are worked out within
        /// this span.
        /// </summary>
        private int AvailableWidthForTabs
        {
            get { return RequiredBitmapWidth - this.LeftMargin - this.RightMargin; }
        }

        public string GraphicsFolder
        {
            get { return graphicsFolder; }
            set
            {
                // Only a different path reloads the images; assigning the same path does nothing.
                if (graphicsFolder != value)
                {
                    this.RequestRedraw();
                    graphicsFolder = value;
                    this.ClearBitmaps();
                    this.LoadBitmaps();
                }
            }
        }

        /// <summary>
        /// The font size is TextHeight in pixels, so the text fills the band between the margins
        /// whatever size the control's Font has. The margins must leave a positive height, because
        /// a Font needs a size above zero.
        /// </summary>
        public Font ActualFont
        {
            get
            {
                if (this.actualFont == null)
                {
                    actualFont = new Font(this.Font.FontFamily,
                            this.TextHeight, this.Font.Style, GraphicsUnit.Pixel);
                }
                else
                {
                    int textHeight = this.TextHeight;
                    // The old font is disposed only after the new one has been stored, so the
                    // field never holds a disposed font.
                    if (actualFont.Unit != GraphicsUnit.Pixel ||
                        actualFont.Size != textHeight)
                    {
                        Font fontToDispose = this.actualFont;
                        actualFont = new Font(this.Font.FontFamily,
                            textHeight, this.Font.Style, GraphicsUnit.Pixel);
                        fontToDispose.Dispose();
                    }
                }
                return actualFont;
            }
        }

        protected void OnButtonClicked(TabStripButtonEventArgs e)
        {
            if (ButtonClicked != null)
                ButtonClicked(this, e);
        }

        public int DefaultTabWidth
        {
            get { return defaultTabWidth; }
            set
            {
                defaultTabWidth = value;
                RequestRedraw();
            }
        }

        public Color TextColor { get { return textColor; } set { textColor = value; this.RequestRedraw(); } }

        public int TopTextMargin
        {
            get { return topTextMargin; }
            set
            {
                topTextMargin = value;
                RequestRedraw();
            }
        }

        public int BottomTextMargin
        {
            get { return bottomTextMargin; }
            set
            {
                bottomTextMargin = value;
                RequestRedraw();
            }
        }

        /// <summary>
        /// Calls UpdateState only on the tabs of the selected set; other sets are not touched.
        /// </summary>
        public void UpdateStatesOfAllTabs()
        {
            for (int i = 0; i < this.Tabs.Count; i++)
            {
                Tab tab = this.Tabs[i];
                tab.UpdateState();
            }
        }

        /// <summary>
        /// Cheap to call many times: it only marks the cache as stale and queues a paint, and the
        /// rebuild happens once in OnPaint.
        /// </summary>
        public void RequestRedraw()
        {
            NeedRedraw = true;
            Invalidate();
        }

        /// <summary>
        /// Builds the image from the stream that StreamUtilities.CreateMemoryStreamCopyOfFile
        /// returns instead of from the path; callers check that the file exists first.
        /// </summary>
        private Bitmap LoadBitmap(string Filename)
        {
            Bitmap loadedBitmap = null;
            MemoryStream memoryStream = StreamUtilities.CreateMemoryStreamCopyOfFile(Filename);
            loadedBitmap = new Bitmap(memoryStream);
            return loadedBitmap;
        }

        /// <summary>
        /// Disposes whatever image the variable held and leaves it null when the file is absent, so
        /// a missing file clears the old skin part instead of keeping it.
        /// </summary>
        private void LoadBitmap(ref Bitmap BitmapVariable, string Filename)
        {
            Bitmap bitmapToDispose = BitmapVariable;
            BitmapVariable = null;
            if (bitmapToDispose != null)
                bitmapToDispose.Dispose();
            if (File.Exists(Filename))
            {
                BitmapVariable = LoadBitmap(Filename);
            }
        }

        /// <summary>
        /// Has no existence check of its own; LoadBitmaps calls it only after File.Exists succeeds.
        /// </summary>
        private void LoadBitmap(TabState ts, TabBitmap tb, string Filename)
        {
            Bitmap bitmapToDispose = TabBitmaps[(int)ts, (int)tb];
            if (bitmapToDispose != null)
            {
                this.TabBitmaps[(int)ts, (int)tb] = null;
                bitmapToDispose.Dispose();
            }
            TabBitmaps[(int)ts, (int)tb] = LoadBitmap(Filename);
        }

        /// <summary>
        /// Starts from an empty set, so any part whose file is missing stays null and is not drawn.
        /// Tab part files are named after the enum members; for example, part Left in state
        /// Selected gives "tab Left Selected.png" under GraphicsFolder.
        /// </summary>
        private void LoadBitmaps()
        {
            RequestRedraw();
            ClearBitmaps();
            if (this.GraphicsFolder != "")
            {
                for (TabState ts = TabState.Unselected; ts <= TabState.Selected; ts++)
                {
                    for (TabBitmap tb = TabBitmap.Left; tb <= TabBitmap.Right; tb++)
                    {
                        string Filename = "tab " + tb.ToString() + " " + ts.ToString() + ".png";
                        Filename = Path.Combine(this.GraphicsFolder, Filename);
                        if (File.Exists(Filename))
                        {
                            LoadBitmap(ts, tb, Filename);
                        }
                    }
                }
            }
            LoadBitmap(ref this.BackgroundBitmap, Path.Combine(this.GraphicsFolder, "tab background.png"));
            LoadBitmap(ref this.TabCloseBitmap, Path.Combine(this.GraphicsFolder, "tab close.png"));
            LoadBitmap(ref this.TabCloseDownBitmap, Path.Combine(this.GraphicsFolder, "tab close down.png"));
            LoadBitmap(ref this.TabCloseOverBitmap, Path.Combine(this.GraphicsFolder, "tab close over.png"));
            // The background image's height becomes the control's height; setting Height goes
            // through SetBoundsCore, which holds it there from then on.
            if (this.BackgroundBitmap != null)
            {
                CorrectHeight = BackgroundBitmap.Height;
                Height = CorrectHeight.Value;
            }
            else
                CorrectHeight = null;
        }

        /// <summary>
        /// Once a background is loaded, any requested height is replaced by CorrectHeight; x, y and
        /// width pass through unchanged.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (!CorrectHeight.HasValue)
                base.SetBoundsCore(x, y, width, height, specified);
            else
                base.SetBoundsCore(x, y, width, CorrectHeight.Value, specified);
        }

        /// <summary>
        /// Each image is taken out of its field before it is disposed, so no field goes on pointing
        /// at a disposed image.
        /// </summary>
        private void ClearBitmaps()
        {
            RequestRedraw();
            Bitmap bitmapToDispose;
            for (TabState ts = TabState.Unselected; ts <= TabState.Selected; ts++)
            {
                for (TabBitmap tb = TabBitmap.Left; tb <= TabBitmap.Right; tb++)
                {
                    bitmapToDispose = TabBitmaps[(int)ts, (int)tb];
                    this.TabBitmaps[(int)ts, (int)tb] = null;
                    if (bitmapToDispose != null)
                        bitmapToDispose.Dispose();
                }
            }
            bitmapToDispose = BackgroundBitmap;
            this.BackgroundBitmap = null;
            if (bitmapToDispose != null)
                bitmapToDispose.Dispose();
            bitmapToDispose = TabCloseBitmap;
            this.TabCloseBitmap = null;
            if (bitmapToDispose != null)
                bitmapToDispose.Dispose();
            bitmapToDispose = TabCloseDownBitmap;
            this.TabCloseDownBitmap = null;
            if (bitmapToDispose != null)
                bitmapToDispose.Dispose();
            bitmapToDispose = TabCloseOverBitmap;
            this.TabCloseOverBitmap = null;
            if (bitmapToDispose != null)
                bitmapToDispose.Dispose();
        }

        /// <summary>
        /// A width change alters the room for tabs, so widths are recalculated; the cached image is
        /// resized at the next paint.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            CalculateTabWidths();
            RequestRedraw();
        }

        /// <summary>
        /// Creates the cache at client size, or replaces it when the size has changed, and marks it
        /// stale, since a new bitmap starts out blank.
        /// </summary>
        private void PrepareBitmapIfNecessary()
        {
            int width = RequiredBitmapWidth;
            int height = RequiredBitmapHeight;
            if (Bitmap == null)
            {
                Bitmap = new Bitmap(width, height, PixelFormat.Format32bppRgb);
                this.RequestRedraw();
            }
            else
            {
                if (Bitmap.Width != width || Bitmap.Height != height)
                {
                    // Throw it away and start again
                    Bitmap bitmapToDispose = Bitmap;
                    Bitmap = null;
                    bitmapToDispose.Dispose();
                    Bitmap = new Bitmap(width, height, PixelFormat.Format32bppRgb);
                    this.RequestRedraw();
                }
            }
        }

        /// <summary>
        /// Called from OnPaint; a size change sets NeedRedraw inside PrepareBitmapIfNecessary, so a
        /// new bitmap is always drawn before it is copied.
        /// </summary>
        private void PrepareAndDrawBitmapIfNecessary()
        {
            PrepareBitmapIfNecessary();
            if (NeedRedraw)
            {
                DrawBitmap();
                NeedRedraw = false;
            }
        }

        /// <summary>
        /// The background is tiled unscaled from x = 0 in steps of its own width, and the last tile
        /// is clipped at the edge; for example, a 50 pixel image on a 120 pixel strip is drawn at
        /// 0, 50 and 100.
        /// </summary>
        private void DrawBitmap()
        {
            using (Graphics g = Graphics.FromImage(Bitmap))
            {
                if (this.BackgroundBitmap != null)
                {
                    for (int x = 0; x < Bitmap.Width; x += BackgroundBitmap.Width)
                    {
                        g.DrawImageUnscaled(this.BackgroundBitmap, x, 0);
                    }
                }
                // Positions are refreshed on each redraw, so moving and dragged tabs appear at
                // their current X.
                this.CalculateTabXCoordinates();
                bool havePaintedSelectedTab = false;
                // Painting from the last tab to the first leaves lower-indexed tabs on top where
                // tabs overlap; the selected tab is skipped here and drawn last, so it covers its
                // neighbours.
                for (int i = Tabs.Count - 1; i >= 0; i--)
                {
                    Tab tab = this.Tabs[i];
                    if (tab == this.TabSets.SelectedTabSet.SelectedTab)
                    {
                        havePaintedSelectedTab = true;
                        continue;
                    }
                    DrawTab(g, tab);
                }
                if (havePaintedSelectedTab)
                {
                    DrawTab(g, this.TabSets.SelectedTabSet.SelectedTab);
                }
                // Buttons are drawn last, above every tab.
                DrawButtons(g);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point MousePoint = new Point(e.X, e.Y);
            // Drag state is dropped when the press point or the tab is gone, as after OnMouseUp
            // has cleared them.
            DraggingTab = DraggingTab && this.DragMouseDownPoint.HasValue && this.DragTab != null;
            if (DraggingTab)
            {
                int delta = MousePoint.X - DragMouseDownPoint.Value.X;
                int x = TabXBeforeDragging + delta;
                // Keeps the tab inside the strip; for example, LeftMargin 0, 600 pixels available
                // and a 157 pixel tab keep X between 0 and 443.
                x = Math.Max(x, this.LeftMargin);
                x = Math.Min(x, this.LeftMargin + AvailableWidthForTabs - DragTab.Width);
                DragTab.SetX(x, 0);
                RequestRedraw();
                int dragX;
                // The edge leading in the direction of travel is what gets compared with the
                // neighbours' centres: the left edge when moving left or not at all, and the right
                // edge when moving right.
                if (MousePoint.X <= LastDragMousePoint.X)
                    dragX = DragTab.X;
                else
                    dragX = DragTab.X + DragTab.Width;
                // The dragged tab moves into the place of each neighbour whose centre it passes,
                // and dragIndex follows it, so one quick move past several tabs keeps their order.
                int dragIndex = Tabs.IndexOf(DragTab);
                for (int i = 0; i < Tabs.Count; i++)
                {
                    Tab tab = Tabs[i];
                    if (tab != DragTab)
                    {
                        int centreX = tab.X + tab.Width / 2;
                        // Example: the dragged tab is at index 1 and moving right with its right
                        // edge at 320, and the tab at index 2 spans 294 to 451 with its centre at
                        // 372, so nothing changes until the edge passes 372.
                        if (centreX < dragX)
                        {
                            if (i > dragIndex)
                            {
                                Tabs.ChangeTabIndex(dragIndex, i);
                                dragIndex = i;
                            }
                        }
                        else if (centreX > dragX)
                        {
                            if (i < dragIndex)
                            {
                                Tabs.ChangeTabIndex(dragIndex, i);
                                dragIndex = i;
                            }
                        }
                    }
                }
            }
            else
            {
                // A press on a tab becomes a drag only once the pointer is more than half the
                // system drag size away from the press point on either axis; with a drag width of
                // 4, a move of 3 pixels starts it (6 > 4), but 2 does not.
                if (this.DragMouseDownPoint.HasValue && this.DragTab != null)
                {
                    int changeFromMouseDown = MousePoint.X - DragMouseDownPoint.Value.X;
                    int changeYFromMouseDown = MousePoint.Y - DragMouseDownPoint.Value.Y;
                    bool xBeyondDragBounds = Math.Abs(changeFromMouseDown * 2) > SystemInformation.DragSize.Width;
                    bool yBeyondDragBounds = Math.Abs(changeYFromMouseDown * 2) > SystemInformation.DragSize.Height;
                    bool drag = xBeyondDragBounds || yBeyondDragBounds;
                    if (drag)
                    {
                        DraggingTab = true;
                        TabXBeforeDragging = DragTab.X;
                        // The drag starts with the tab already shifted by the distance moved so
                        // far, so it does not lag behind the pointer.
                        DragTab.SetX(TabXBeforeDragging + changeFromMouseDown, 0);
                        RequestRedraw();
                    }
                }
                // Hover is tracked only while no drag is under way.
                UpdateMousedOverStates(MousePoint);
            }
            // Recorded on every move, so the next move can compare directions.
            LastDragMousePoint = MousePoint;
        }

        /// <summary>
        /// Clears the hover flags of the selected set's tabs; strip buttons keep their MouseOver
        /// state.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            for (int i = 0; i < Tabs.Count; i++)
            {
                Tab Tab = Tabs[i];
                Tab.MouseIsOverThisTab = false;
                Tab.MouseIsOverCloseButton = false;
            }
        }

        /// <summary>
        /// Acts on the left button only. Hover is recomputed first, so the press acts on whatever
        /// is under the pointer right now.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                Point MousePoint = new Point(e.X, e.Y);
                UpdateMousedOverStates(MousePoint);
                for (int i = 0; i < Tabs.Count; i++)
                {
                    Tab Tab = Tabs[i];
                    // A press on a close button marks it as pressed but neither selects the tab
                    // nor arms a drag.
                    if (Tab.MouseIsOverCloseButton)
                    {
                        Tab.MousedDownOverCloseButton = true;
                    }
                    else
                    {
                        if (Tab.MouseIsOverThisTab)
                        {
                            // The selection changes on the press, before any drag or release.
                            this.TabSets.SelectedTabSet.SelectedTab = Tab;
                            this.DragMouseDownPoint = MousePoint;
                            this.LastDragMousePoint = MousePoint;
                            this.DragTab = Tab;
                        }
                    }
                }
                for (int i = 0; i < Buttons.Count; i++)
                {
                    TabStripButton button = Buttons[i];
                    // Only the button under the pointer is marked as pressed; every other button
                    // is cleared.
                    button.MouseDown = button.MouseOver;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                if (DraggingTab)
                {
                    this.DraggingTab = false;
                    // Ends the drag by animating every tab, the dragged one included, to its slot
                    // in the new order.
                    this.CalculateTabXCoordinates(true);
                }
                DragMouseDownPoint = null;
                DragTab = null;
                Point MousePoint = new Point(e.X, e.Y);
                UpdateMousedOverStates(MousePoint);
                for (int i = 0; i < Tabs.Count; i++)
                {
                    Tab Tab = Tabs[i];
                    // A close click needs both the press and the release over the same tab's close
                    // button; pressing on one and releasing elsewhere does nothing.
                    if (Tab.MouseIsOverCloseButton && Tab.MousedDownOverCloseButton)
                    {
                        // The order is the strip's event, then the tab's own handler, then the
                        // optional close, so both handlers still see the tab in its set.
                        if (this.TabCloseClicked != null)
                        {
                            TabEventArgs tabClicked = new TabEventArgs(this.TabSets.SelectedTabSet, Tab);
                            this.TabCloseClicked(this, tabClicked);
                        }
                        if (Tab.CloseButtonClicked != null)
                        {
                            EventArgs tabClicked = new EventArgs();
                            Tab.CloseButtonClicked(Tab, tabClicked);
                        }
                        if (CloseTabsWhenCloseIsClicked)
                        {
                            Tabs.CloseTabAndSelectAnotherIfNecessary(Tab);
                        }
                    }
                    // The pressed flag is cleared on every tab after each release.
                    Tab.MousedDownOverCloseButton = false;
                }
                for (int i = 0; i < Buttons.Count; i++)
                {
                    TabStripButton button = Buttons[i];
                    if (button.MouseDown)
                    {
                        // A button clicks only when it is released over after being pressed on;
                        // its own OnClicked runs before the strip's ButtonClicked event.
                        if (button.MouseOver)
                        {
                            EventArgs clickEventArgs = new EventArgs();
                            button.OnClicked(clickEventArgs);
                            TabStripButtonEventArgs buttonEventArgs = new TabStripButtonEventArgs(i);
                            OnButtonClicked(buttonEventArgs);
                        }
                        button.MouseDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// Finds at most one tab body, one close button and one strip button under the point. Tabs
        /// are tested in paint order, and a later match overwrites an earlier one, so the topmost
        /// tab wins.
        /// </summary>
        private void UpdateMousedOverStates(Point MousePoint)
        {
            bool haveProcessedSelectedTab = false;
            Tab tabOverTab = null;
            Tab tabOverButton = null;
            int overButtonIndex = -1;
            // Loop through the tabs. When steping through them, only step through them in the z-order,
            // going from selected tab and then the tabs to the left of the selected tab.
            for (int i = Tabs.Count - 1; i >= 0; i--)
            {
                Tab Tab = Tabs[i];
                if (Tab == this.TabSets.SelectedTabSet.SelectedTab)
                {
                    haveProcessedSelectedTab = true;
                    continue;
                }
                bool overTab, overCloseButton;
                DrawOrDetectItemsAtPointInTab(null, Tab, MousePoint, out overTab, out overCloseButton);
                if (overTab)
                    tabOverTab = Tab;
                if (overCloseButton)
                    tabOverButton = Tab;
            }
            if (haveProcessedSelectedTab)
            {
                // Last to do is the selected tab
                bool overTab, overCloseButton;
                DrawOrDetectItemsAtPointInTab(null, this.TabSets.SelectedTabSet.SelectedTab,
                    MousePoint, out overTab, out overCloseButton);
                if (overTab)
                    tabOverTab = this.TabSets.SelectedTabSet.SelectedTab;
                if (overCloseButton)
                    tabOverButton = this.TabSets.SelectedTabSet.SelectedTab;
            }
            for (int i = 0; i < this.Buttons.Count; i++)
            {
                TabStripButton button = Buttons[i];
                bool Over;
                DrawOrDetectPointInButton(null, button, MousePoint, out Over);
                if (Over)
                    overButtonIndex = i;
            }
            // A strip button under the pointer takes precedence over any tab beneath it.
            if (overButtonIndex >= 0)
            {
                tabOverTab = null;
                tabOverButton = null;
            }
            // Now apply the results
            for (int i = Tabs.Count - 1; i >= 0; i--)
            {
                Tab tab = Tabs[i];
                tab.MouseIsOverThisTab = tab == tabOverTab;
                tab.MouseIsOverCloseButton = tab == tabOverButton;
            }
            for (int i = 0; i < Buttons.Count; i++)
            {
                TabStripButton button = Buttons[i];
                button.MouseOver = i == overButtonIndex;
            }
        }

        /// <summary>
        /// Passing a Graphics switches the shared routine into drawing; the point and the results
        /// are not used here.
        /// </summary>
        private void DrawTab(Graphics g, Tab Tab)
        {
            bool overTab;
            bool overCloseIcon;
            Point MousePoint = new Point(0, 0);
            DrawOrDetectItemsAtPointInTab(g, Tab, MousePoint, out overTab, out overCloseIcon);
        }

        /// <summary>
        /// With g null this only hit-tests MousePoint, and with g set it only paints; both walk the
        /// same layout. Hidden tabs and tabs in the trash can are neither drawn nor hit. Images are
        /// chosen by the tab's current state, so each state can have its own skin.
        /// </summary>
        private void DrawOrDetectItemsAtPointInTab(Graphics g, Tab Tab, Point MousePoint, out bool OverTab, out bool OverCloseIcon)
        {
            bool drawTab = g != null;
            OverTab = false;
            OverCloseIcon = false;
            if (!Tab.Visible || Tab.InTrashCan)
                return;
            TabState ts = Tab.State;
            int x = Tab.X;
            Rectangle DestRect;
            Rectangle SourceRect;
            int leftWidth = 0;
            // The left edge image is drawn at its natural size at Tab.X and is hit-tested by pixel
            // alpha.
            Bitmap LeftBitmap = TabBitmaps[(int)ts, (int)TabBitmap.Left];
            if (LeftBitmap != null)
            {
                DestRect = new Rectangle(x, 0,
                    LeftBitmap.Width, LeftBitmap.Height);
                SourceRect = new Rectangle(0, 0, LeftBitmap.Width, LeftBitmap.Height);
                if (drawTab)
                    g.DrawImage(LeftBitmap, DestRect, SourceRect, GraphicsUnit.Pixel);
                else
                    OverTab = OverTab || PixelInDrawArea(LeftBitmap, DestRect, SourceRect, MousePoint, false);
                leftWidth = LeftBitmap.Width;
                x += leftWidth;
            }
            int rightWidth = 0;
            Bitmap RightBitmap = TabBitmaps[(int)ts, (int)TabBitmap.Right];
            if (RightBitmap != null)
            {
                rightWidth = RightBitmap.Width;
            }
            int start_x = x;
            int middleWidth = 0;
            Bitmap MiddleBitmap = TabBitmaps[(int)ts, (int)TabBitmap.Middle];

            int middleDrawWidth;
            if (MiddleBitmap != null)
            {
                middleWidth = MiddleBitmap.Width;    // Original width
                // The middle fills whatever the edges leave; for example, Tab.Width 157 with 10
                // pixel edges leaves 137, which a 20 pixel tile covers with six whole tiles (120)
                // plus a 17 pixel slice of the tile's left part.
                middleDrawWidth = Tab.Width - leftWidth - rightWidth;
                if (drawTab)
                {
                    SourceRect = new Rectangle(0, 0, MiddleBitmap.Width, MiddleBitmap.Height);
                    // Draw blocks of original image
                    while (middleDrawWidth >= middleWidth)
                    {
                        DestRect =
                            new Rectangle(x, 0, MiddleBitmap.Width, MiddleBitmap.Height);
                        g.DrawImage(MiddleBitmap, DestRect, SourceRect, GraphicsUnit.Pixel);
                        x += middleWidth;
                        middleDrawWidth -= middleWidth;
                    }
                    // Remainder
                    if (middleDrawWidth > 0)
                    {
                        SourceRect = new Rectangle(0, 0, middleDrawWidth, MiddleBitmap.Height);
                        DestRect = new Rectangle(x, 0, middleDrawWidth, MiddleBitmap.Height);
                        g.DrawImage(MiddleBitmap, DestRect, SourceRect, GraphicsUnit.Pixel);
                        x += middleDrawWidth;
                    }
                }
                else
                {
                    DestRect = new Rectangle(x, 0, middleDrawWidth, MiddleBitmap.Height);
                    // We'll say the whole middle is mouse sensitive, although this
                    //   could give unpleasant results with pixel transparency bitmaps
                    OverTab = OverTab || PixelInDrawArea(null, DestRect, new Rectangle(), MousePoint, true);
                    x += middleDrawWidth;
                }
            }
            // Width of the middle as it was actually laid out; the close button and the text share
            // it.
            int middleDrawWidthActual = x - start_x;
            if (RightBitmap != null)
            {
                DestRect = new Rectangle(x, 0,
                    RightBitmap.Width, RightBitmap.Height);
                SourceRect = new Rectangle(0, 0, RightBitmap.Width, RightBitmap.Height);
                if (drawTab)
                    g.DrawImage(RightBitmap, DestRect, SourceRect, GraphicsUnit.Pixel);
                else
                    OverTab = OverTab || PixelInDrawArea(RightBitmap, DestRect, SourceRect, MousePoint, false);
                x += RightBitmap.Width;
            }
            int remaining = middleDrawWidthActual;
            if (this.ShowCloseButtonOnAllTabs || Tab == this.TabSets.SelectedTabSet.SelectedTab)
            {
                // All three close images must be loaded, or no close button is shown or hit.
                if (TabCloseBitmap != null && TabCloseDownBitmap != null && TabCloseOverBitmap != null)
                {
                    Bitmap CloseBitmap = TabCloseBitmap;
                    if (Tab.CloseButtonState == ButtonState.Over)
                        CloseBitmap = TabCloseOverBitmap;
                    if (Tab.CloseButtonState == ButtonState.MouseDown)
                        CloseBitmap = TabCloseDownBitmap;
                    // Is there enough room for the close box (i.e. 4 bitmaps worth, or the selected tab)?
                    if (CloseBitmap != null)
                    {
                        // An unselected tab shows the button only when its middle is at least four
                        // buttons wide, while the selected tab needs just one button's width. With
                        // a 12 pixel button, 137 qualifies (137 >= 48); the button sits at start_x
                        // + 125, and 125 pixels are left for the text.
                        if (remaining >= (CloseBitmap.Width * 4) || (Tab == this.TabSets.SelectedTabSet.SelectedTab && remaining >= CloseBitmap.Width))
                        {
                            int right = start_x + remaining - CloseBitmap.Width;
                            DestRect = new Rectangle(right, this.CloseButtonTop,
                                CloseBitmap.Width, CloseBitmap.Height);
                            SourceRect = new Rectangle(0, 0, CloseBitmap.Width, CloseBitmap.Height);
                            if (drawTab)
                                g.DrawImage(CloseBitmap, DestRect, SourceRect, GraphicsUnit.Pixel);
                            else
                                OverCloseIcon = PixelInDrawArea(CloseBitmap, DestRect, SourceRect, MousePoint, true);
                            remaining -= CloseBitmap.Width;
                        }
                    }
                }
            }
            if (drawTab)
            {
                // The text fills the part of the middle left of the close button, between the
                // vertical margins, and is trimmed with an ellipsis when it does not fit; nothing
                // is drawn when no width remains.
                int textHeight = Bitmap.Height - this.TopTextMargin - this.BottomTextMargin;
                RectangleF r = new RectangleF(start_x, this.TopTextMargin, remaining, textHeight);
                if (r.Width > 0)
                {
                    using (StringFormat sf = new StringFormat(StringFormat.GenericDefault))
                    {
                        sf.Trimming = StringTrimming.EllipsisCharacter;
                        using (Brush b = new SolidBrush(this.textColor))
                        {
                            g.DrawString(Tab.Text, this.ActualFont, b, r, sf);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the point from the destination rectangle back into the source image by proportion
        /// and tests that pixel's alpha, so transparent areas of a skin do not count. Example:
        /// destination 20 wide at X 100, source 10 wide, point X 110; the ratio 0.5 gives source X
        /// 5. With SimpleRectangular only the rectangle counts, and Bitmap may be null.
        /// </summary>
        private bool PixelInDrawArea(Bitmap Bitmap, Rectangle DestRect, Rectangle SourceRect, Point MousePoint, bool SimpleRectangular)
        {
            bool InDestRect = DestRect.Contains(MousePoint);
            if (SimpleRectangular || !InDestRect)
                return InDestRect;
            if (DestRect.Width == 0 || DestRect.Height == 0)
                return false;

            double dx = MousePoint.X - DestRect.Left;
            double dy = MousePoint.Y - DestRect.Top;
            double Xratio = dx / DestRect.Width;
            double Yratio = dy / DestRect.Height;

            int x = (int)Math.Round(Xratio * SourceRect.Width + SourceRect.Left);
            int y = (int)Math.Round(Yratio * SourceRect.Height + SourceRect.Top);
            // Rounding can land one past the last pixel at the far edge, so coordinates out of
            // range count as a miss.
            if (x < 0 || x >= Bitmap.Width ||
                y < 0 || y >= Bitmap.Height)
                return false;

            return Bitmap.GetPixel(x, y).A > 0; // Non-zero alpha is opaque
        }

        private void DrawButtons(Graphics g)
        {
            for (int i = 0; i < this.Buttons.Count; i++)
            {
                DrawButton(g, Buttons[i]);
            }
        }

        private void DrawButton(Graphics g, TabStripButton Button)
        {
            bool overButton;
            DrawOrDetectPointInButton(g, Button, new Point(), out overButton);
        }

        /// <summary>
        /// Works like the tab routine: g null means hit-test only. Nothing is drawn or hit while
        /// the button has no image for its state.
        /// </summary>
        private void DrawOrDetectPointInButton(Graphics g, TabStripButton Button, Point MousePoint,
            out bool OverButton)
        {
            bool draw = g != null;
            OverButton = false;
            int x;
            int y = Button.Y;
            switch (Button.Alignment)
            {
                case TabStripButtonAlignment.Left:
                    x = Button.X;
                    break;
                case TabStripButtonAlignment.Right:
                    // Right alignment measures Button.X from the right edge of the cached image;
                    // for example, width 600, X 5 and a 20 pixel button give 575.
                    x = this.Bitmap.Width - Button.X - Button.Width;
                    break;
                default:
                // Unknown alignments land here as well. X starts at the right end of the rightmost
                // tab in the selected set, never left of LeftMargin, then Button.X is added, and
                // the result is kept at 0 or above.
                case TabStripButtonAlignment.FollowTabEdge:
                    x = this.LeftMargin;
                    for (int i = 0; i < this.TabSets.SelectedTabSet.Count; i++)
                    {
                        Tab tab = this.TabSets.SelectedTabSet[i];
                        x = Math.Max(x, tab.X + tab.Width);
                    }
                    x = x + Button.X;
                    x = Math.Max(x, 0);
                    break;
            }
            Bitmap buttonBitmap = Button.StateBitmap;
            if (buttonBitmap != null)
            {
                Rectangle DestRect = new Rectangle(x, y,
                    buttonBitmap.Width, buttonBitmap.Height);
                Rectangle SourceRect = new Rectangle(0, 0, buttonBitmap.Width, buttonBitmap.Height);
                if (draw)
                    g.DrawImage(buttonBitmap, DestRect, SourceRect, GraphicsUnit.Pixel);
                else
                    OverButton = PixelInDrawArea(buttonBitmap, DestRect, SourceRect, MousePoint, false);
            }
        }

        /// <summary>
        /// Redraws the cached image first only when it is stale, then copies it to the screen at
        /// 1:1.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            PrepareAndDrawBitmapIfNecessary();
            Rectangle bitmapRect = new Rectangle(0, 0, Bitmap.Width, Bitmap.Height);
            Rectangle actualRect = bitmapRect;
            e.Graphics.DrawImage(Bitmap, actualRect, bitmapRect, GraphicsUnit.Pixel);
            base.OnPaint(e);
        }

        /// <summary>
        /// Hiding frees the cached image; the next paint creates a new one through
        /// PrepareBitmapIfNecessary and marks it stale.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            if (!value)
            {
                Bitmap bitmapToDispose = Bitmap;
                this.Bitmap = null;
                if (bitmapToDispose != null)
                    bitmapToDispose.Dispose();
            }
            base.SetVisibleCore(value);
        }

        /// <summary>
        /// Gives each visible tab DefaultTabWidth, but never less than its edge images need, plus
        /// the close image for the selected tab. Hidden and trashed tabs start at zero. When the
        /// total exceeds the space, the tabs shrink to equal shares.
        /// </summary>
        internal void CalculateTabWidths()
        {

            #region Lots of define
            int minWidth = 0;
            // Edge widths are read from row 0 of TabBitmaps only and are used for every state.
            Bitmap LeftBitmap = TabBitmaps[0, 0];
            if (LeftBitmap != null)
            {
                minWidth += LeftBitmap.Width;
            }
            int rightWidth = 0;
            Bitmap RightBitmap = TabBitmaps[0, 2];
            if (RightBitmap != null)
            {
                rightWidth = RightBitmap.Width;
            }
            int closeWidth = 0;
            if (TabCloseBitmap != null)
            {
                closeWidth = TabCloseBitmap.Width;
            }
            // The right edge width is taken off here and added back to each share below, because
            // neighbouring tabs overlap by that width in CalculateTabXCoordinates.
            int availableWidth = AvailableWidthForTabs - rightWidth;
            int minTabWidth = minWidth + rightWidth;
            int minSelectedWidth = minTabWidth + closeWidth;
            #endregion

            int totalTabWidthDeclared = 0;
            bool haveProcessedSelectedTab = false;
            
            for (int i = 0; i < this.Tabs.Count; i++)
            {
                Tab tab = Tabs[i];
                if (tab.Visible && !tab.InTrashCan)
                {
                    // All tabs are at least the default tab width
                    if (tab == this.TabSets.SelectedTabSet.SelectedTab)
                    {
                        haveProcessedSelectedTab = true;
                        tab.width = Math.Max(this.DefaultTabWidth, minSelectedWidth);
                    }
                    else
                        tab.width = Math.Max(this.DefaultTabWidth, minTabWidth);
                }
                else
                    tab.width = 0;
                totalTabWidthDeclared += tab.width;
            }
            // Worked: 600 pixels available, 10 pixel edges, a 12 pixel close image and four tabs
            // at 178 declare 712 > 590. Each share is floor(590 / 4) + 10 = 157, which is above
            // the selected tab's minimum of 32, so all four tabs become 157.
            if (totalTabWidthDeclared > availableWidth && Tabs.Count > 0)
            {
                int equalTabWidth = (int)Math.Floor((double)availableWidth / (double)Tabs.Count);
                equalTabWidth += rightWidth;
                // Only when the even share cannot fit the selected tab's edges and close image
                // does the selected tab keep its minimum while the rest divide what is left, never
                // going below their own minimum.
                if (haveProcessedSelectedTab && equalTabWidth < minSelectedWidth)
                {
                    // Too small for a selected tab, so the other tabs get split up
                    this.TabSets.SelectedTabSet.SelectedTab.width = minSelectedWidth;
                    if (this.Tabs.Count > 1)
                    {
                        int available = availableWidth - this.TabSets.SelectedTabSet.SelectedTab.width;
                        equalTabWidth = (int)Math.Floor((double)available / (double)(this.Tabs.Count - 1));
                        equalTabWidth += rightWidth;
                        equalTabWidth = Math.Max(equalTabWidth, minTabWidth);
                        for (int i = 0; i < Tabs.Count; i++)
                        {
                            Tab tab = Tabs[i];
                            if (tab != this.TabSets.SelectedTabSet.SelectedTab)
                            {
                                tab.width = equalTabWidth;
                            }
                        }
                    }
                }
                else
                {
                    // Just split up the tabs evenly
                    equalTabWidth = Math.Min(this.DefaultTabWidth, equalTabWidth);
                    equalTabWidth = Math.Max(equalTabWidth, minTabWidth);
                    for (int i = 0; i < Tabs.Count; i++)
                    {
                        Tab tab = Tabs[i];
                        tab.width = equalTabWidth;
                    }
                }
            }
            TabWidthsAreCorrect = true;
        }

        internal void CalculateTabXCoordinates()
        {
            CalculateTabXCoordinates(false);
        }

        /// <summary>
        /// Lays tabs out left to right from LeftMargin, each starting one right edge width before
        /// the previous one ends, so neighbouring edges overlap; 157 pixel tabs with a 10 pixel
        /// overlap start at 0, 147, 294 and 441. Hidden and trashed tabs get the current X but take
        /// up no room.
        /// </summary>
        internal void CalculateTabXCoordinates(bool EndOfDragOperation)
        {
            int overlap = 0;
            Bitmap RightBitmap = TabBitmaps[0, 2];
            if (RightBitmap != null)
            {
                overlap = RightBitmap.Width;
            }
            int x = this.LeftMargin;
            for (int i = 0; i < Tabs.Count; i++)
            {
                Tab tab = Tabs[i];
                // After a drag every tab animates. During a drag the other tabs animate and the
                // dragged one stays under the pointer. Otherwise tabs are placed without the
                // animation time argument.
                if (EndOfDragOperation)
                    tab.SetX(x, Math.Max(0, this.TabAnimationTime));
                else if (DraggingTab && DragTab == tab)
                {
                    // Don't move drag tab
                }
                else if (DraggingTab)
                {
                    tab.SetX(x, Math.Max(0, this.TabAnimationTime));
                }
                else
                {
                    tab.SetX(x);
                }
                if (tab.Visible && !tab.InTrashCan)
                    x += tab.Width - overlap;
            }
        }

        protected internal void OnTabSelectionChanging(TabEventArgs e)
        {
            if (this.TabSelectionChanging != null)
                this.TabSelectionChanging(this, e);
        }
        protected internal void OnTabSelectionChanged(TabEventArgs e)
        {
            if (this.TabSelectionChanged != null)
                this.TabSelectionChanged(this, e);
        }

        /// <summary>
        /// Application.Idle and ApplicationExit are static events, so subscribing keeps this
        /// control reachable until Dispose or application exit removes the handlers.
        /// </summary>
        public TabStrip()
        {
            this.DoubleBuffered = true;
            this.tabSets = new TabSets(this);
            this.buttons = new TabStripButtonCollection(this);
            this.Stopwatch.Reset();
            this.Stopwatch.Start();
            Application.Idle += new EventHandler(Application_Idle);
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
        }

        /// <summary>
        /// At exit the handlers are removed, so the static events no longer reference this control.
        /// </summary>
        void Application_ApplicationExit(object sender, EventArgs e)
        {
            Application.Idle -= new EventHandler(Application_Idle);
            Application.ApplicationExit -= new EventHandler(Application_ApplicationExit);
        }

        /// <summary>
        /// Runs whenever the message queue empties. The queued UpdateAnimations call is itself a
        /// message, so once it has run the queue empties again and Idle fires again; this repeats
        /// until no tab is moving.
        /// </summary>
        void Application_Idle(object sender, EventArgs e)
        {
            // Are any tabs moving needing screen updates?
            bool needUpdateAll = false;
            for (int i = 0; i < this.Tabs.Count; i++)
            {
                Tab tab = this.Tabs[i];
                needUpdateAll = needUpdateAll || tab.Moving;
            }
            if (needUpdateAll)
            {
                // Update the animations through BeginInvoke rather than directly from the idle event.
                BeginInvoke(new UpdateAnimationsDelegate(UpdateAnimations));
            }
        }

        /// <summary>
        /// Advances each moving tab by one step; tabs that have stopped are skipped.
        /// </summary>
        private void UpdateAnimations()
        {
            for (int i = 0; i < this.Tabs.Count; i++)
            {
                Tab tab = this.Tabs[i];
                if (tab.Moving)
                    tab.UpdateMovementPosition();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes the idle and exit handlers so a disposed control is no longer called
                // on each idle pass, nor kept alive by the static events. A new delegate over the
                // same method and target removes the earlier subscription.
                Application.Idle -= new EventHandler(Application_Idle);
                Application.ApplicationExit -= new EventHandler(Application_ApplicationExit);
                ((DisposableObject)this.Stopwatch).Dispose();
                // Releases the cached image, all skin images, the cached font and the button
                // collection.
                if (Bitmap != null)
                {
                    Bitmap.Dispose();
                }
                ClearBitmaps();
                if (actualFont != null)
                {
                    actualFont.Dispose();
                }
                this.Buttons.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
