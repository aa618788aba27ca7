/*
 * Keeps track of which parts of a bitmap of a given width and height need redrawing, as a Region.
 * Each added rectangle is rounded outward. In bypass mode it is unioned into one exact region;
 * otherwise it is clipped into a grid of cells, and each cell keeps only one bounding rectangle of
 * what fell into it. CreateSimplifiedRegion hands out a new Region that the caller owns. That
 * region is infinite while a complete redraw is pending, and otherwise is the exact union or the
 * union of the cells. Changing the grid size, the bitmap size or the mode forces a complete
 * redraw, and Clear resets both the coverage and that flag.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BRITETIX.SpriteEngine1
{
    public class RegionSimplifier : DisposableObject
    {
        /// <summary>
        /// Exact union of the added rectangles, used only in bypass mode. It stays null until the
        /// first rectangle arrives, and this object owns and disposes it.
        /// </summary>
        private Region _region = null;
        private bool fBypassSimplification = false;
        /// <summary>
        /// Starts true, so the first region handed out covers everything.
        /// </summary>
        private bool fCompleteRedrawRequired = true;
        public bool BypassSimplification
        {
            // Switching modes drops whatever was recorded in the old mode, so a complete redraw is
            // forced. Leaving bypass mode also disposes the exact region, because the grid takes
            // over.
            set
            {
                if (fBypassSimplification != value)
                {
                    fBypassSimplification = value;
                    ForceCompleteRedraw();
                    if (!value)
                    {
                        Region Temp = _region;
                        _region = null;
                        if (Temp != null)
                            Temp.Dispose();
                    }
                }
            }
            get
            {
                return fBypassSimplification;
            }
        }
        /// <summary>
        /// Width and height are still zero here, so the 3 by 3 grid gets zero-sized cell bounds
        /// until UpdateSpriteEngineBitmapSize supplies a real size.
        /// </summary>
        public RegionSimplifier()
        {
            SetCellCount(3, 3);
        }
        /// <summary>
        /// Releases the exact region whatever the disposing flag is. The field is nulled first, so
        /// a second call finds nothing to dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Region Temp = _region;
            _region = null;
            if (Temp != null)
                Temp.Dispose();
        }
        /// <summary>
        /// Splits the bitmap with integer division, so neighbouring cells share edges exactly, and
        /// the last column and row take the remainder. Example: width 100 with 3 columns gives X
        /// values of 0, 33 and 66, with widths 33, 33 and 34.
        /// </summary>
        private void CalculateCellBounds(RegionSimplifierCell[,] CellArray, int _HorizontalCellCount, int _VerticalCellCount)
        {
            int LastHorizontalPosition = _HorizontalCellCount - 1;
            int LastVerticalPosition = _VerticalCellCount - 1;
            for (int XPos = 0; XPos <= LastHorizontalPosition; XPos++)
            {
                for (int YPos = 0; YPos <= LastVerticalPosition; YPos++)
                {
                    int lx = XPos * SpriteEngineBitmapWidth / _HorizontalCellCount;
                    int ly = YPos * SpriteEngineBitmapHeight / _VerticalCellCount;
                    CellArray[XPos, YPos].CellBounds.X = lx;
                    CellArray[XPos, YPos].CellBounds.Y = ly;
                    int sizeX;
                    if (XPos == LastHorizontalPosition)
                    {
                        sizeX = SpriteEngineBitmapWidth - lx;
                        CellArray[XPos, YPos].CellBounds.Width = sizeX;
                    }
                    else
                    {
                        int rx = (XPos + 1) * SpriteEngineBitmapWidth / _HorizontalCellCount;
                        sizeX = rx - lx;
                        CellArray[XPos, YPos].CellBounds.Width = sizeX;
                    }
                    int sizeY;
                    if (YPos == LastVerticalPosition)
                    {
                        sizeY = SpriteEngineBitmapHeight - ly;
                        CellArray[XPos, YPos].CellBounds.Height = sizeY;
                    }
                    else
                    {
                        int ry = (YPos + 1) * SpriteEngineBitmapHeight / _VerticalCellCount;
                        sizeY = ry - ly;
                        CellArray[XPos, YPos].CellBounds.Height = sizeY;
                    }
                }
            }
        }
        /// <summary>
        /// Resets the coverage and clears the complete-redraw flag, so call it after the current
        /// region has been used. The exact region is emptied rather than disposed, so later
        /// rectangles union into the same object.
        /// </summary>
        public void Clear()
        {
            fCompleteRedrawRequired = false;
            for (int XPos = 0; XPos <= HorizontalCellCount - 1; XPos++)
            {
                for (int YPos = 0; YPos <= VerticalCellCount - 1; YPos++)
                {
                    cells[XPos, YPos].CoveredRectangle = Rectangle.Empty;
                }
            }
            if (_region != null)
                _region.MakeEmpty();
        }
        /// <summary>
        /// Returns a new Region that the caller must dispose. It is infinite when a complete redraw
        /// is pending, a clone of the exact region (or an empty one) in bypass mode, and otherwise
        /// the union of the covered rectangles of the cells.
        /// </summary>
        public Region CreateSimplifiedRegion()
        {
            Region Result;
            if (CompleteRedrawRequired)
            {
                Result = new Region();
                try
                {
                    Result.MakeInfinite();
                }
                catch
                {
                    // If building the region throws, the half-built region is disposed before the
                    // exception is rethrown; the other branches do the same.
                    Result.Dispose();
                    throw;
                }
            }
            else
            {
                if (BypassSimplification)
                {
                    if (_region != null)
                    {
                        Result = _region.Clone();
                    }
                    else
                    {
                        Result = new Region();
                        try
                        {
                            Result.MakeEmpty();
                        }
                        catch
                        {
                            Result.Dispose();
                            throw;
                        }
                    }
                }
                else
                {
                    Region aResult = new Region();
                    Result = aResult;
                    try
                    {
                        Result.MakeEmpty();
                        for (int XPos = 0; XPos <= HorizontalCellCount - 1; XPos++)
                        {
                            for (int YPos = 0; YPos <= VerticalCellCount - 1; YPos++)
                            {
                                // A cell with nothing recorded holds an empty rectangle, which
                                // adds no area to the union.
                                Rectangle Temp = cells[XPos, YPos].CoveredRectangle;
                                Result.Union(Temp);
                            }
                        }
                    }
                    catch
                    {
                        Result.Dispose();
                        throw;
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// Rounding outward keeps fractional edges inside the recorded area.
        /// </summary>
        public void AddRectangle(RectangleF ARectangleF)
        {
            Rectangle ra;
            GraphicUtilities.RoundRectangleLarger(ARectangleF, out ra);
            ra = GraphicUtilities.UnreverseRectangle(ra);
            if (BypassSimplification)
            {
                if (_region != null)
                {
                    _region.Union(ra);
                }
                else
                {
                    // The first rectangle in bypass mode creates the exact region, and later ones
                    // union into it.
                    _region = new Region(ra);
                }
            }
            else
            {
                Rectangle r;
                Rectangle rd;
                bool b;
                // Clips the rectangle to each cell it overlaps and grows that cell's covered
                // rectangle to enclose the piece. Example with a 300 by 300 bitmap and 3 by 3
                // cells: adding (10,10,20,20) and then (80,80,10,10) leaves cell (0,0) covering
                // (10,10,80,80), extra area included.
                for (int XPos = 0; XPos <= HorizontalCellCount - 1; XPos++)
                {
                    for (int YPos = 0; YPos <= VerticalCellCount - 1; YPos++)
                    {
                        rd = cells[XPos, YPos].CellBounds;
                        r = Rectangle.Intersect(rd, ra);
                        b = !r.IsEmpty;
                        if (b)
                        {
                            rd = cells[XPos, YPos].CoveredRectangle;
                            // An empty covered rectangle means nothing has been recorded yet, so
                            // the clipped piece is taken as it is instead of being merged.
                            if (rd.IsEmpty)
                            {
                                rd = r;
                            }
                            else
                            {
                                rd = GraphicUtilities.ExpandRectangleToAccomodateAnotherRectangle(rd, r);
                            }
                            cells[XPos, YPos].CoveredRectangle = rd;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Order matters here: Clear resets the flag, so the flag can only be set back to true
        /// afterwards.
        /// </summary>
        public void ForceCompleteRedraw()
        {
            Clear();
            fCompleteRedrawRequired = true;
        }
        /// <summary>
        /// Ignores non-positive or unchanged counts. Otherwise it builds and fills a fresh grid
        /// before swapping it in, then forces a complete redraw, because coverage from the old grid
        /// is dropped.
        /// </summary>
        public void SetCellCount(int _HorizontalCellCount, int _VerticalCellCount)
        {
            if (_HorizontalCellCount > 0 && _VerticalCellCount > 0)
            {
                if (_HorizontalCellCount != fHorizontalCellCount || _VerticalCellCount != fVerticalCellCount)
                {
                    RegionSimplifierCell[,] NewCells = new RegionSimplifierCell[_HorizontalCellCount, _VerticalCellCount];
                    for (int XPos = 0; XPos <= _HorizontalCellCount - 1; XPos++)
                    {
                        for (int YPos = 0; YPos <= _VerticalCellCount - 1; YPos++)
                        {
                            // Called on the array element itself, which changes the stored struct;
                            // calling it on a copy in a local would be lost.
                            NewCells[XPos, YPos].Clear();
                        }
                    }
                    CalculateCellBounds(NewCells, _HorizontalCellCount, _VerticalCellCount);
                    cells = NewCells;
                    fHorizontalCellCount = _HorizontalCellCount;
                    fVerticalCellCount = _VerticalCellCount;
                    ForceCompleteRedraw();
                }
            }
        }
        private int fVerticalCellCount;
        private int fHorizontalCellCount;
        /// <summary>
        /// Both count setters go through SetCellCount, so a non-positive value is silently ignored.
        /// </summary>
        public int HorizontalCellCount
        {
            get
            {
                return fHorizontalCellCount;
            }
            set
            {
                SetCellCount(value, VerticalCellCount);
            }
        }
        public int VerticalCellCount
        {
            get
            {
                return fVerticalCellCount;
            }
            set
            {
                SetCellCount(HorizontalCellCount, value);
            }
        }
        private int fSpriteEngineBitmapWidth;
        private int fSpriteEngineBitmapHeight;
        /// <summary>
        /// Recomputes the cell bounds in the current grid only when the size changes. It forces a
        /// complete redraw, since the old coverage no longer matches the new bounds.
        /// </summary>
        public void UpdateSpriteEngineBitmapSize(int w, int h)
        {
            if (fSpriteEngineBitmapWidth != w || fSpriteEngineBitmapHeight != h)
            {
                fSpriteEngineBitmapWidth = w;
                fSpriteEngineBitmapHeight = h;
                CalculateCellBounds(cells, HorizontalCellCount, VerticalCellCount);
                ForceCompleteRedraw();
            }
        }
        public bool CompleteRedrawRequired
        {
            get
            {
                return fCompleteRedrawRequired;
            }
        }
        public int SpriteEngineBitmapWidth
        {
            get
            {
                return fSpriteEngineBitmapWidth;
            }
        }
        public int SpriteEngineBitmapHeight
        {
            get
            {
                return fSpriteEngineBitmapHeight;
            }
        }
        private RegionSimplifierCell[,] cells;
    }
    /// <summary>
    /// One grid cell: its fixed bounds within the bitmap, and the bounding box of everything added
    /// inside it, which stays empty while nothing has been added.
    /// </summary>
    internal struct RegionSimplifierCell
    {
        public Rectangle CoveredRectangle;
        public Rectangle CellBounds;
        public void Clear()
        {
            CellBounds = Rectangle.Empty;
            CoveredRectangle = Rectangle.Empty;
        }
    }
}
