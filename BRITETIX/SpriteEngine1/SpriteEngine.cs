/*
 * Implements a Windows Forms control that composes layered sprites into an off-screen bitmap and
 * turns raw mouse input into per-sprite events. Layers are painted in list order into the bitmap,
 * each showing one SpriteSpace through a rotated display area. A RegionSimplifier collects dirty
 * rectangles, so each Redraw repaints and copies to the screen only the areas that changed. Redraw
 * is driven from Application.Idle; it throttles to MaximumFramesPerSecond, updates the
 * frames-per-second figure and runs timeline events before drawing. Mouse handling hit-tests from
 * the top layer down, tracks the sprite under the pointer and its parent chain, records per button
 * who was pressed, and turns each press and release pair into click and double-click events.
 */
namespace BRITETIX.SpriteEngine1 {
    
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using BRITETIX.GenericTypes;
    using BRITETIX.WindowsAPI;
    
    public class SpriteEngine : Control {
        
        private System.ComponentModel.Container components;
        /// <summary>
        /// When true, dirty-area tracking is bypassed: RedrawPartsOfBitmapThatNeedRedrawing and
        /// Redraw use an infinite region, and InvalidateSpriteArea returns at once.
        /// </summary>
        private bool fForceCompleteRedrawEveryFrame;
        /// <summary>
        /// Number of frames averaged into FramesPerSecond. It defaults to 10, and its property
        /// setter ignores values of zero or less.
        /// </summary>
        private int fNumberOfFramesUsedToCalculateFramesPerSecond;
        private double fFramesPerSecond;
        private int fMaximumFramesPerSecond;
        /// <summary>
        /// Stays null until the first Redraw, so the first frame neither sleeps nor counts toward
        /// the frames-per-second average.
        /// </summary>
        private long? LastFrameDrawTime;
        private Point fLastMousePosition;
        /// <summary>
        /// Holds one list per mouse button, indexed by the five ArrayIndex fields below. Each list
        /// is a snapshot of MouseEnteredSprites taken when that button went down; it is read and
        /// cleared when the button goes up.
        /// </summary>
        private List<SpriteAndLayer>[] MouseDownLists;
        private int LeftButtonArrayIndex;
        private int MiddleButtonArrayIndex;
        private int RightButtonArrayIndex;
        private int XButton1ButtonArrayIndex;
        private int XButton2ButtonArrayIndex;
        /// <summary>
        /// Off-screen image at client size, never smaller than 1x1. OnPaint and Redraw copy to the
        /// screen from it, and every sprite is drawn into it.
        /// </summary>
        protected internal Bitmap Bitmap;
        protected internal List<Layer> LayerList;
        protected internal List<Timeline> TimelineList;
        /// <summary>
        /// The sprite under the pointer comes first, followed by each of its ancestor sprites, all
        /// paired with the layer of the hit. The list is replaced wholesale on each mouse move and
        /// is empty when the pointer is over no sprite.
        /// </summary>
        protected List<SpriteAndLayer> MouseEnteredSprites;
        protected Stopwatch StopWatch;
        protected List<SpriteSpace> SpriteSpaceList;
        /// <summary>
        /// ID of a registered window message that the engine posts to its own handle to keep
        /// idle-driven animation running.
        /// </summary>
        protected int DummyMessageID;
        /// <summary>
        /// Holds the previous sprite click for double-click detection. It is reset to null once a
        /// double-click fires, so a third quick click starts a new pair instead of producing a
        /// second double-click.
        /// </summary>
        protected ClickInfo? LastSpriteClickInfo;
        protected ClickInfo? LastParentSpriteClickInfo;
        /// <summary>
        /// Accumulates the rectangles that need repainting. CreateSimplifiedRegion turns them into
        /// a Region, and Clear empties them after each bitmap redraw.
        /// </summary>
        private RegionSimplifier fNeedsRedrawingArea;
        /// <summary>
        /// Milliseconds and frame count gathered since the last frames-per-second update; both are
        /// reset to zero each time the figure is recomputed.
        /// </summary>
        private int fTotalFrameTime;
        private int fFrameCount;
        private bool fSharedMouseEventsEnabled;
        private bool fManualRedraw;
        private int fMaxMultiClickDetectionCount;
        private SpriteEngineImageCapturer fSpriteEngineImageCapturer;
        private DiagnosticDisplayMode fDiagnosticDisplayMode;
        private Color fDiagnosticOverlayColor;
        private bool fReactive;
        private bool fPostDummyMessages;
        
        // Initializes a new instance of the SpriteEngine1.SpriteEngine class.
        public SpriteEngine() {
            this.components = null;
            this.fNumberOfFramesUsedToCalculateFramesPerSecond = 10;
            this.MouseDownLists = new List<SpriteAndLayer>[5];
            this.LeftButtonArrayIndex = 0;
            this.MiddleButtonArrayIndex = 1;
            this.RightButtonArrayIndex = 2;
            this.XButton1ButtonArrayIndex = 3;
            this.XButton2ButtonArrayIndex = 4;
            this.MouseEnteredSprites = new List<SpriteAndLayer>();
            this.LastSpriteClickInfo = null;
            this.LastParentSpriteClickInfo = null;
            this.fSharedMouseEventsEnabled = false;
            this.fManualRedraw = false;
            this.fMaxMultiClickDetectionCount = 2;
            // Half-transparent white (alpha 128) is laid over changed areas in OverlayChanges
            // diagnostic mode, so the redrawn content stays visible beneath it.
            this.fDiagnosticOverlayColor = Color.FromArgb(128, 255, 255, 255);
            this.fReactive = false;
            this.fPostDummyMessages = true;
            this.InitializeComponent();
            this.fMaximumFramesPerSecond = 90;
            this.fNeedsRedrawingArea = new RegionSimplifier();
            // The stopwatch is stopped, reset and started so the engine Time begins near zero and
            // runs from construction. Pausing the engine stops this same stopwatch.
            this.StopWatch = new Stopwatch();
            this.StopWatch.Stop();
            this.StopWatch.Reset();
            this.StopWatch.Start();
            this.SpriteSpaceList = new List<SpriteSpace>();
            this.LayerList = new List<Layer>();
            this.TimelineList = new List<Timeline>();
            // Every engine starts with one SpriteSpace and one Layer bound to it, so sprites can
            // be added without any setup.
            int NewSpriteSpaceIndex = this.AddSpriteSpace();
            SpriteSpace NewSpriteSpace = this[NewSpriteSpaceIndex];
            NewSpriteSpace.Name = "Default SpriteSpace";
            int NewLayerIndex = this.AddLayer();
            Layer NewLayer = this.get_Layers(NewLayerIndex);
            NewLayer.Name = "Default Layer";
            NewLayer.SpriteSpace = NewSpriteSpace;
            int i;
            // Each button slot gets an empty list up front. HandleButtonMouseUp reads these lists
            // without a null check, so a release with no prior press just iterates nothing.
            int LoopTo = this.MouseDownLists.GetUpperBound(0);
            for (i = this.MouseDownLists.GetLowerBound(0); i <= LoopTo; i++) {
                this.MouseDownLists[i] = new List<SpriteAndLayer>();
            }
            // RegisterWindowMessage returns the same ID for the same string each time it is
            // called, so every engine instance shares this message number.
            this.DummyMessageID = (int)Messaging.RegisterWindowMessage("BRITETIX Sprite Engine Dummy Message");
            // This must come after the lists and the RegionSimplifier exist, because building the
            // bitmap immediately runs a full redraw over the layers.
            this.EnsureBitmapSizeMatchesEngineSize();
            // Application.Idle and ApplicationExit are static events. They are unsubscribed in
            // Dispose and in ApplicationExit so that they stop calling into this control.
            Application.Idle += new EventHandler(this.ApplicationIdle);
            Application.ApplicationExit += new EventHandler(this.ApplicationExit);
        }
        
        /// <summary>
        /// Peeks with a zero window handle, a 0..0 filter and flag 0. Under Win32 PeekMessage this
        /// checks for any message on the thread's queue without removing it, so the caller can keep
        /// redrawing until input arrives.
        /// </summary>
        private bool NoMessagesPending() {
            BRITETIX.WindowsAPI.Message msg;
            bool result;
            result = !Messaging.PeekMessage(out msg, System.IntPtr.Zero, 0, 0, 0);
            return result;
        }
        
        private void InitializeComponent() {
            this.Name = "SpriteEngine";
        }
        
        //{ Public Properties }
        public bool RedrawSimplificationActive {
            // The property inverts the simplifier's BypassSimplification flag, so setting it false
            // makes the simplifier skip simplification.
            get {
                return !this.fNeedsRedrawingArea.BypassSimplification;
            }
            set {
                this.fNeedsRedrawingArea.BypassSimplification = !value;
            }
        }
        
        /// <summary>
        /// The two cell-count properties pass straight through to the RegionSimplifier's grid
        /// dimensions.
        /// </summary>
        public int RedrawSimplificationVerticalCellCount {
            set {
                this.fNeedsRedrawingArea.VerticalCellCount = value;
            }
            get {
                return this.fNeedsRedrawingArea.VerticalCellCount;
            }
        }
        
        public int RedrawSimplificationHorizontalCellCount {
            set {
                this.fNeedsRedrawingArea.HorizontalCellCount = value;
            }
            get {
                return this.fNeedsRedrawingArea.HorizontalCellCount;
            }
        }
        
        /// <summary>
        /// Integer division: 90 FPS gives 1000/90 = 11 ms, and 1000 FPS gives 1 ms. Any value above
        /// 1000 gives 0, which disables the sleep in Redraw. The MaximumFramesPerSecond setter
        /// keeps the divisor at 1 or more.
        /// </summary>
        public long MinimumDelayBetweenFrames {
            get {
                return (1000 / this.MaximumFramesPerSecond);
            }
        }
        
        public int TimelineCount {
            get {
                return this.TimelineList.Count;
            }
        }
        
        public Timeline get_Timelines(int index) {
            return this.TimelineList[index];
        }
        
        public int LayerCount {
            get {
                return this.LayerList.Count;
            }
        }
        
        public Layer get_Layers(int index) {
            return this.LayerList[index];
        }
        
        /// <summary>
        /// AsReadOnly wraps the live list, so these views reflect later adds and deletes but cannot
        /// modify the list.
        /// </summary>
        public IList<Layer> Layers => this.LayerList.AsReadOnly();
        
        public IList<Timeline> Timelines => this.TimelineList.AsReadOnly();
        
        public IList<SpriteSpace> SpriteSpaces => this.SpriteSpaceList.AsReadOnly();
        
        public int SpriteSpaceCount {
            get {
                return this.SpriteSpaceList.Count;
            }
        }
        
        public SpriteSpace this[int index] {
            get {
                return this.SpriteSpaceList[index];
            }
        }
        
        /// <summary>
        /// Pausing stops the engine stopwatch that Time reads. That stopwatch timestamps mouse
        /// events and the frame timing, and its value is what Redraw hands to the timelines.
        /// </summary>
        public bool Paused {
            get {
                return !this.StopWatch.Active;
            }
            set {
                if (value) {
                    this.StopWatch.Stop();
                }
                else {
                    this.StopWatch.Start();
                }
            }
        }
        
        public long Time {
            get {
                return this.StopWatch.Milliseconds;
            }
        }
        
        /// <summary>
        /// Layers are deleted before sprite spaces, and each loop removes index 0 until the list is
        /// empty because DeleteLayer and DeleteSpriteSpace dispose what they remove.
        /// </summary>
        protected override void Dispose(bool aDisposing) {
            if (aDisposing) {
                if (this.components != null) {
                    this.components.Dispose();
                }
                if ((this.Bitmap != null)) {
                    this.Bitmap.Dispose();
                }
                for (; this.LayerCount > 0;) {
                    this.DeleteLayer(0);
                }
                for (; this.SpriteSpaceCount > 0;) {
                    this.DeleteSpriteSpace(0);
                }
                this.StopWatch.Dispose();
                this.fNeedsRedrawingArea.Dispose();
                // Detaches the static Application events so the disposed control is no longer
                // invoked by them.
                Application.Idle -= new EventHandler(this.ApplicationIdle);
                Application.ApplicationExit -= new EventHandler(this.ApplicationExit);
            }
            base.Dispose(aDisposing);
        }
        
        //{ Handled events from Windows.Forms.Control }
        protected override void OnPaint(PaintEventArgs pe) {
            // Paint only blits the cached bitmap; sprites are rendered by Redraw and by bitmap
            // resizing, not here.
            this.EnsureBitmapSizeMatchesEngineSize();
            pe.Graphics.DrawImageUnscaled(this.Bitmap, 0, 0);
        }
        
        /// <summary>
        /// Left empty so the base background fill does not run before the bitmap is drawn over the
        /// whole client area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pe) {
        }
        
        //{ Protected Methods }
        
        //Checks the size of the bitmap.  If it needs updating, it also calls RedrawPartsOfBitmapThatNeedRedrawing.
        protected void EnsureBitmapSizeMatchesEngineSize() {
            // A Bitmap cannot be zero-sized, so a 0x300 client area, for example when the window
            // is minimised, yields a 1x300 bitmap.
            int BitmapWidth = Math.Max(this.ClientSize.Width, 1);
            int BitmapHeight = Math.Max(this.ClientSize.Height, 1);
            if ((this.Bitmap != null)) {
                bool BitmapNotNeedingChange = (this.Bitmap.Size.Width == BitmapWidth) && (this.Bitmap.Size.Height == BitmapHeight);
                if (BitmapNotNeedingChange) {
                    return;
                }
            }
            // The 32bpp RGB format has no alpha channel; diagnostic overlays rely on the source
            // brush's alpha blending onto it.
            Bitmap newBitmap = new Bitmap(BitmapWidth, BitmapHeight, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            Bitmap oldBitmap = this.Bitmap;
            // The field is swapped to the new bitmap before the old one is disposed, so
            // this.Bitmap never refers to a disposed image.
            this.Bitmap = newBitmap;
            if ((oldBitmap != null)) {
                oldBitmap.Dispose();
            }
            // The simplifier is told the new bitmap size before the redraw, which then uses the
            // simplifier's region because it is passed null.
            this.fNeedsRedrawingArea.UpdateSpriteEngineBitmapSize(this.Bitmap.Width, this.Bitmap.Height);
            this.RedrawPartsOfBitmapThatNeedRedrawing(null);
        }
        
        /// <summary>
        /// Repaints into Bitmap only the sprites that overlap the area needing redraw, then clears
        /// the dirty area. A caller-supplied region is used but not disposed. When it is null, or a
        /// complete redraw is forced, the method builds its own region (infinite when forced,
        /// otherwise from the simplifier) and disposes it at the end. Layers and sprites are drawn
        /// in list order, so later ones paint on top.
        /// </summary>
        protected void RedrawPartsOfBitmapThatNeedRedrawing([DefaultParameterValue(null)] Region NeedsRedrawingRegion) {
            int LayerIndex;
            Layer ThisLayer;
            SpriteSpace SpriteSpaceOfLayer;
            PointF TranslationRotationPoint;
            int spriteindex;
            Sprite sprite;
            RectangleF PreTransformSpriteRect;
            Region TempRegion;
            bool TempRegionNotEmpty;
            Region LayerRegion;
            using (Matrix SpriteEngineMatrix = new Matrix()) {
                using (Graphics g = Graphics.FromImage(this.Bitmap)) {
                    Region OwnedNeedsRedrawingRegion = null;
                    // When forced, a caller-supplied region is replaced locally by an infinite
                    // one. The caller's region is left for the caller to dispose.
                    if (((NeedsRedrawingRegion == null) 
                                || this.ForceCompleteRedrawEveryFrame)) {
                        if (this.ForceCompleteRedrawEveryFrame) {
                            NeedsRedrawingRegion = new Region();
                            try {
                                // If MakeInfinite throws, the freshly created region would leak,
                                // so it is disposed before the exception is rethrown.
                                NeedsRedrawingRegion.MakeInfinite();
                            }
                            catch {
                                if ((NeedsRedrawingRegion != null)) {
                                    NeedsRedrawingRegion.Dispose();
                                }
                                throw;
                            }
                        }
                        else {
                            NeedsRedrawingRegion = this.fNeedsRedrawingArea.CreateSimplifiedRegion();
                        }
                        // Marks the region this method created, so only that one is disposed in
                        // the finally block below.
                        OwnedNeedsRedrawingRegion = NeedsRedrawingRegion;
                    }
                    try {
                        // Any diagnostic mode first blackens the whole bitmap with an infinite
                        // clip. In a mode other than OverlayChanges, only the dirty area is then
                        // repainted over the black, so unchanged parts stay black.
                        if ((this.DiagnosticDisplayMode != DiagnosticDisplayMode.NormalDisplay)) {
                            using (Region BackgroundRegion=new Region()) {
                                BackgroundRegion.MakeInfinite();
                                g.Clip = BackgroundRegion;
                                using (SolidBrush BackgroundBrush=new SolidBrush(Color.FromArgb(255, 0, 0, 0))) {
                                    Rectangle BackgroundRect;
                                    BackgroundRect = new Rectangle(0, 0, this.Bitmap.Width, this.Bitmap.Height);
                                    g.FillRectangle(BackgroundBrush, BackgroundRect);
                                }
                            }
                        }
                        // Layer 0 is painted first and the last layer last, so higher indices
                        // appear on top. Mouse hit-testing walks in the opposite direction.
                        int LoopTo = (this.LayerCount - 1);
                        for (LayerIndex = 0; (LayerIndex <= LoopTo); LayerIndex++) {
                            ThisLayer = this.get_Layers(LayerIndex);
                            if (ThisLayer.Visible) {
                                SpriteSpaceOfLayer = ThisLayer.SpriteSpace;
                                if ((SpriteSpaceOfLayer != null)) {
                                    // A layer whose matrices cannot be prepared is skipped
                                    // entirely. Matrix2 is the part used to map sprites into
                                    // bitmap coordinates.
                                    ThisLayer.PrepareMatrix1And2();
                                    if ((ThisLayer.Matrix1 != null) 
                                                && (ThisLayer.Matrix2 != null)) {
                                        RectangleF LayerRect = ThisLayer.GetDisplayArea();
                                        using (LayerRegion = new Region(LayerRect)) {
                                            using (Matrix iRotationMatrix = new Matrix()) {
                                                // The display rectangle is rotated about its own
                                                // top-left corner. For example, a 90 degree angle on
                                                // a rect at (10,20) pivots around (10,20), not
                                                // around its centre.
                                                TranslationRotationPoint = new PointF(LayerRect.Left, LayerRect.Top);
                                                iRotationMatrix.RotateAt(((float)(ThisLayer.DisplayAreaRotationAngle)), TranslationRotationPoint, MatrixOrder.Append);
                                                LayerRegion.Transform(iRotationMatrix);
                                            }
                                            // OverlayChanges skips the dirty-area intersection, so
                                            // every visible layer area is repainted in full before
                                            // the overlay marks what actually changed.
                                            if ((this.DiagnosticDisplayMode != DiagnosticDisplayMode.OverlayChanges)) {
                                                LayerRegion.Intersect(NeedsRedrawingRegion);
                                            }
                                            // The transform is reset to the identity matrix before
                                            // the emptiness test and before setting each sprite's
                                            // clip. Graphics.Clip is interpreted under the current
                                            // transform, and the previous sprite's matrix would
                                            // otherwise still be in effect.
                                            g.Transform = SpriteEngineMatrix;
                                            TempRegionNotEmpty = !LayerRegion.IsEmpty(g);
                                            if (TempRegionNotEmpty) {
                                                int LoopTo1 = (SpriteSpaceOfLayer.SpriteCount - 1);
                                                for (spriteindex = 0; (spriteindex <= LoopTo1); spriteindex++) {
                                                    sprite = SpriteSpaceOfLayer[spriteindex];
                                                    // Only the sprite's own Visible flag is checked
                                                    // here. A missing SpriteSpaceTransformation is
                                                    // computed lazily before use.
                                                    if (sprite.Visible) {
                                                        g.Transform = SpriteEngineMatrix;
                                                        g.Clip = LayerRegion;
                                                        if ((sprite.SpriteSpaceTransformation == null)) {
                                                            sprite.UpdateSpriteSpaceTransformation(false);
                                                        }
                                                        // The clone is disposed by the using block, so the
                                                        // sprite's cached matrix is never modified.
                                                        // Appending Layer.Matrix2 maps sprite-local
                                                        // (0,0)-(FinalWidth,FinalHeight) into bitmap
                                                        // coordinates.
                                                        using (Matrix CombinedMatrix = sprite.SpriteSpaceTransformation.Clone()) {
                                                            CombinedMatrix.Multiply(ThisLayer.Matrix2, MatrixOrder.Append);
                                                            PreTransformSpriteRect = new RectangleF(0F, 0F, (float)(sprite.FinalWidth), (float)(sprite.FinalHeight));
                                                            TempRegion = new Region(PreTransformSpriteRect);
                                                            try {
                                                                TempRegion.Transform(CombinedMatrix);
                                                                // Graphics.Clip returns a copy of the clip region,
                                                                // so disposing it here does not disturb the clip
                                                                // that stays set on g.
                                                                using (Region ClipRegion = g.Clip) {
                                                                    TempRegion.Intersect(ClipRegion);
                                                                }
                                                                TempRegionNotEmpty = !TempRegion.IsEmpty(g);
                                                            }
                                                            finally {
                                                                TempRegion.Dispose();
                                                            }
                                                            // A sprite is drawn only if its transformed
                                                            // rectangle overlaps the clipped layer area. Draw
                                                            // then runs with the combined matrix as the world
                                                            // transform, so the sprite paints in its own local
                                                            // coordinates.
                                                            if (TempRegionNotEmpty) {
                                                                g.Transform = CombinedMatrix;
                                                                sprite.Draw(g, ThisLayer);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The overlay colour is filled across the whole bitmap but clipped to the
                        // dirty region, tinting exactly the areas that were flagged for redraw.
                        if ((this.DiagnosticDisplayMode == DiagnosticDisplayMode.OverlayChanges)) {
                            g.Transform = SpriteEngineMatrix;
                            g.Clip = NeedsRedrawingRegion;
                            using (SolidBrush ChangeOverlayBrush=new SolidBrush(this.DiagnosticOverlayColor)) {
                                Rectangle ChangeOverlayRect = new Rectangle();
                                ChangeOverlayRect = new Rectangle(0, 0, this.Bitmap.Width, this.Bitmap.Height);
                                g.FillRectangle(ChangeOverlayBrush, ChangeOverlayRect);
                            }
                        }
                        // The capturer receives the bitmap together with the region that was
                        // redrawn this pass.
                        if ((this.SpriteEngineImageCapturer != null)) {
                            this.SpriteEngineImageCapturer.ImageReady(this.Bitmap, NeedsRedrawingRegion);
                        }
                        // The dirty area is cleared only after painting succeeds. Callers that
                        // need the region must read it from the simplifier before calling this
                        // method.
                        this.fNeedsRedrawingArea.Clear();
                    }
                    finally {
                        if ((OwnedNeedsRedrawingRegion != null)) {
                            OwnedNeedsRedrawingRegion.Dispose();
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Runs each time the message loop empties. ManualRedraw turns this off entirely. Otherwise
        /// one frame is drawn, and what happens next depends on Reactive and PostDummyMessages.
        /// </summary>
        protected void ApplicationIdle(Object sender, EventArgs e) {
            if (this.ManualRedraw) {
                return;
            }
            this.Redraw();
            // In reactive mode one frame is drawn per idle transition, so animation advances only
            // when other messages arrive.
            if (this.Reactive) {
                return;
            }
            // Posting a message to ourselves makes the loop process it and raise Idle again, which
            // produces a continuous redraw cycle paced by the frame limiter in Redraw.
            if (this.PostDummyMessages) {
                this.PostDummyMessageToSelfToPreventApplicationGoingIdleThusFacilitatingTimedAnimations();
                return;
            }
            // Without dummy messages, frames are drawn inside this handler for as long as the
            // queue stays empty, and control returns to the loop only once input or another
            // message arrives.
            for (; this.NoMessagesPending();) {
                this.Redraw();
            }
        }
        
        /// <summary>
        /// Removes the static handlers at exit so no idle redraw reaches a control whose
        /// application is shutting down.
        /// </summary>
        protected void ApplicationExit(Object sender, EventArgs e) {
            Application.Idle -= new EventHandler(this.ApplicationIdle);
            Application.ApplicationExit -= new EventHandler(this.ApplicationExit);
        }
        
        protected void PostDummyMessageToSelfToPreventApplicationGoingIdleThusFacilitatingTimedAnimations() {
            Messaging.PostMessage(this.Handle, (uint)this.DummyMessageID, System.IntPtr.Zero, System.IntPtr.Zero);
        }
        
        // Returns a collection of sprites whose locations include the point (x,y) in the order from top to bottom.
        // The Disposable type SpriteAndMatrix contains references to the sprite objects as well as matrices
        // that convert from SpriteEngine coordinates to Sprite coordinates to Sprite surface coordinates.
        // Note that the SpriteAndMatrix collection object returned should be disposed after use.
        protected DisposingList<SpriteAndMatrix> GetSpritesAtPoint(double x, double y) {
            // The caller owns the returned list, which holds cloned matrices. If anything throws
            // part-way through, the list is disposed in the catch below before the exception is
            // rethrown.
            DisposingList<SpriteAndMatrix> resultSpriteAndMatrixList = new DisposingList<SpriteAndMatrix>();
            try {
                // The point is treated as a 1x1 rectangle so that it can be intersected with
                // regions; a hit means that pixel overlaps the layer or sprite area.
                RectangleF pointrect = new RectangleF(((float)(x)), ((float)(y)), 1F, 1F);
                using (Graphics graphics = Graphics.FromImage(this.Bitmap)) {
                    int LayerIndex;
                    Layer ThisLayer;
                    int spriteindex;
                    Sprite sprite;
                    SpriteSpace SpriteSpaceOfLayer;
                    PointF TranslationRotationPoint;
                    //begin testing pointrect for hit with the layer
                    int LoopTo = (this.LayerCount - 1);
                    // Entries are appended in the same order the drawing loop paints them, layer 0
                    // and sprite 0 first. The layer visibility, matrix and rotated-area tests
                    // mirror RedrawPartsOfBitmapThatNeedRedrawing.
                    for (LayerIndex = 0; (LayerIndex <= LoopTo); LayerIndex++) {
                        ThisLayer = this.get_Layers(LayerIndex);
                        if (ThisLayer.Visible) {
                            SpriteSpaceOfLayer = ThisLayer.SpriteSpace;
                            if ((SpriteSpaceOfLayer != null)) {
                                ThisLayer.PrepareMatrix1And2();
                                if ((ThisLayer.Matrix1 != null) 
                                            && (ThisLayer.Matrix2 != null)) {
                                    RectangleF LayerRect = ThisLayer.GetDisplayArea();
                                    using (Region LayerRegion=new Region(LayerRect)) {
                                        using (Matrix iRotationMatrix=new Matrix()) {
                                            TranslationRotationPoint = new PointF(LayerRect.Left, LayerRect.Top);
                                            iRotationMatrix.RotateAt(((float)(ThisLayer.DisplayAreaRotationAngle)), TranslationRotationPoint, MatrixOrder.Append);
                                            LayerRegion.Transform(iRotationMatrix);
                                        }
                                        // Layers whose display area does not contain the point are
                                        // skipped before any sprite in them is tested.
                                        LayerRegion.Intersect(pointrect);
                                        if (!LayerRegion.IsEmpty(graphics)) {
                                            //Test for pointrect hit with the sprites in the layer's SpriteSpace
                                            int LoopTo1 = (SpriteSpaceOfLayer.SpriteCount - 1);
                                            for (spriteindex = 0; (spriteindex <= LoopTo1); spriteindex++) {
                                                sprite = SpriteSpaceOfLayer[spriteindex];
                                                if (sprite.Visible) {
                                                    if ((sprite.SpriteSpaceTransformation == null)) {
                                                        sprite.UpdateSpriteSpaceTransformation(false);
                                                    }
                                                    // The hit test uses the sprite's transformed
                                                    // bounding rectangle only, without transparency. Any
                                                    // pixel inside the rectangle counts as a hit.
                                                    using (Matrix CombinedMatrix = sprite.SpriteSpaceTransformation.Clone()) {
                                                        CombinedMatrix.Multiply(ThisLayer.Matrix2, MatrixOrder.Append);
                                                        RectangleF PreTransformSpriteRect = new RectangleF(0F, 0F, (float)(sprite.FinalWidth), (float)(sprite.FinalHeight));
                                                        using (Region TempRegion=new Region(PreTransformSpriteRect)) {
                                                            TempRegion.Transform(CombinedMatrix);
                                                            TempRegion.Intersect(pointrect);
                                                            if (!TempRegion.IsEmpty(graphics)) {
                                                                //found a hit in this sprite, so add it to the list
                                                                Matrix CloneMatrix = CombinedMatrix.Clone();
                                                                SpriteAndMatrix NewSpriteAndMatrix;
                                                                try {
                                                                    // If the wrapper cannot be built, the clone has no
                                                                    // owner yet and is disposed here.
                                                                    NewSpriteAndMatrix = new SpriteAndMatrix(sprite, CloneMatrix);
                                                                }
                                                                catch {
                                                                    CloneMatrix.Dispose();
                                                                    throw;
                                                                }
                                                                try {
                                                                    // If the add fails, the wrapper, which by now owns
                                                                    // the clone, is disposed here instead of leaking.
                                                                    resultSpriteAndMatrixList.Add(NewSpriteAndMatrix);
                                                                }
                                                                catch {
                                                                    NewSpriteAndMatrix.Dispose();
                                                                    throw;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        //end testing pointrect for pointrect hit with the sprites in the layer's SpriteSpace
                                    }
                                }
                            }
                        }
                    }
                    // end testing pointrect for pointrect hit with the layer
                }
            }
            // end iterating through all the layers
            catch {
                resultSpriteAndMatrixList.Dispose();
                throw;
            }
            return resultSpriteAndMatrixList;
        }
        
        #region Reciprocal Methods - Methods that reciprocate Windows Forms events.
        //{ Reciprocal Methods }
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            // Resizing rebuilds the bitmap and redraws it, and Invalidate then triggers OnPaint to
            // show it.
            this.EnsureBitmapSizeMatchesEngineSize();
            this.Invalidate();
        }
        
        protected override void OnMouseDown(MouseEventArgs e) {
            // Each mouse event is stamped with engine time (the engine stopwatch), not wall-clock
            // time. The same time also drives double-click detection.
            this.GenerateMouseEvents(e, true, false, this.Time);
            base.OnMouseDown(e);
        }
        
        protected override void OnMouseUp(MouseEventArgs e) {
            this.GenerateMouseEvents(e, false, true, this.Time);
            base.OnMouseUp(e);
        }
        
        protected override void OnMouseClick(MouseEventArgs e) {
            base.OnMouseClick(e);
        }
        
        protected override void OnMouseDoubleClick(MouseEventArgs e) {
            base.OnMouseDoubleClick(e);
        }
        
        protected override void OnMouseMove(MouseEventArgs e) {
            this.GenerateMouseEvents(e, false, false, this.Time);
            base.OnMouseMove(e);
        }
        #endregion
        
        //Begin Mouse Interaction methods
        protected void GenerateMouseEvents(MouseEventArgs e, bool MouseDown, bool MouseUp, long Time_) {
            // Hit-tests from the top layer down and, within each layer, from the last candidate
            // sprite to the first. The first sprite whose opaque pixel is under the pointer and
            // which wants mouse events receives the move, then any press or release. Without
            // shared mouse events, processing stops there.
            PointF MouseLocationPointF = ((PointF)(e.Location));
            // The current position is stored as LastMousePosition before any event fires, so
            // handlers that read it see the new location.
            bool NewRelativeMousePosition = fLastMousePosition != e.Location;
            this.fLastMousePosition = e.Location;
            Sprite sprite1stack = null;
            //finds the top event stack
            for (int LayerIndex = (this.LayerCount - 1); (LayerIndex >= 0); LayerIndex--) {
                Layer ALayer = this.get_Layers(LayerIndex);
                
                //gets the List of sprites to check
                if (!ALayer.MouseInteractionsEnabled) {
                    continue;
                }
                // The layer returns sprites whose rectangles contain the point, each with the
                // point mapped into sprite and surface coordinates. Pixel opacity is checked
                // below.
                List<SpriteAndMousePosition> SpriteList = ALayer.GetListOfMouseInteractableSpritesWhoseRectanglesContainPointXY(MouseLocationPointF);
                
                for (int spriteindex = (SpriteList.Count - 1); (spriteindex >= 0); spriteindex--) {
                    SpriteAndMousePosition sam = SpriteList[spriteindex];
                    Sprite sprite = sam.Sprite;
                    if (((sprite1stack == null) 
                                || (sprite.SharedMouseEventsRequired && this.fSharedMouseEventsEnabled))) {
                        bool MouseIsOnOpaqueArea;
                        // Opacity is judged with the layer's Alpha, so the same sprite pixel can
                        // count as hit or miss depending on the layer's transparency.
                        MouseIsOnOpaqueArea = sprite.PointVisibleToMouse(sam.SurfacePoint, ALayer.Alpha);
                        if (MouseIsOnOpaqueArea) {
                            if (((sprite1stack == null) 
                                        && sprite.MouseEventsRequired)) {
                                sprite1stack = sprite;
                                SpriteEngineMouseEventArgs te = new SpriteEngineMouseEventArgs();
                                te.Time = Time_;
                                te.Button = null;
                                te.SpriteEnginePoint = this.fLastMousePosition;
                                te.SpritePoint = sam.Point;
                                te.SurfacePoint = sam.SurfacePoint;
                                te.Sprite = sprite1stack;
                                te.Layer = ALayer;
                                te.ClickToFollow = null;
                                // The move is raised before the press or release.
                                // OnSpriteMouseMove refreshes MouseEnteredSprites, which
                                // HandleMouseDown then snapshots as the pressed chain.
                                this.OnSpriteMouseMove(te);
                                if (MouseDown) {
                                    this.HandleMouseDown(e, Time_, this.fLastMousePosition, sam.Point, sam.SurfacePoint);
                                }
                                if (MouseUp) {
                                    this.HandleMouseUp(e, Time_, this.fLastMousePosition);
                                }
                                // With shared events off, the first qualifying sprite ends all
                                // processing, including the empty-area branch below.
                                if (!(this.fSharedMouseEventsEnabled)) {
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            // Over empty area the pointer has left every sprite, and a release still goes to the
            // sprites that were pressed.
            if ((sprite1stack == null)) {
                SpriteEngineMouseEventArgs te = new SpriteEngineMouseEventArgs();
                te.Time = Time_;
                te.Button = null;
                te.SpriteEnginePoint = this.fLastMousePosition;
                // With no Sprite set, OnSpriteMouseMove builds an empty entered list, so every
                // sprite the pointer was in receives a leave event.
                this.OnSpriteMouseMove(te);
                if (MouseUp) {
                    this.HandleMouseUp(e, Time_, this.fLastMousePosition);
                }
            }
        }
        
        
        /// <summary>
        /// Each button is handled separately; only buttons set in e.Button take part, so the five
        /// calls act as a filter.
        /// </summary>
        protected void HandleMouseDown(MouseEventArgs e, long Time_, Point SpriteEnginePoint, PointF SpritePoint, PointF SurfacePoint) {
            this.HandleButtonMouseDown(MouseButtons.Left, this.LeftButtonArrayIndex, e, Time_, SpriteEnginePoint, SpritePoint, SurfacePoint);
            this.HandleButtonMouseDown(MouseButtons.Middle, this.MiddleButtonArrayIndex, e, Time_, SpriteEnginePoint, SpritePoint, SurfacePoint);
            this.HandleButtonMouseDown(MouseButtons.Right, this.RightButtonArrayIndex, e, Time_, SpriteEnginePoint, SpritePoint, SurfacePoint);
            this.HandleButtonMouseDown(MouseButtons.XButton1, this.XButton1ButtonArrayIndex, e, Time_, SpriteEnginePoint, SpritePoint, SurfacePoint);
            this.HandleButtonMouseDown(MouseButtons.XButton2, this.XButton2ButtonArrayIndex, e, Time_, SpriteEnginePoint, SpritePoint, SurfacePoint);
        }
        
        /// <summary>
        /// One args object is shared by all five buttons, and each button overwrites its fields
        /// before use. Buttons are processed in the reverse order of HandleMouseDown, ending with
        /// Left.
        /// </summary>
        protected void HandleMouseUp(MouseEventArgs e, long Time_, Point SpriteEnginePoint) {
            SpriteEngineMouseEventArgs te = new SpriteEngineMouseEventArgs();
            this.HandleButtonMouseUp(MouseButtons.XButton2, this.XButton2ButtonArrayIndex, e, te, Time_, SpriteEnginePoint);
            this.HandleButtonMouseUp(MouseButtons.XButton1, this.XButton1ButtonArrayIndex, e, te, Time_, SpriteEnginePoint);
            this.HandleButtonMouseUp(MouseButtons.Right, this.RightButtonArrayIndex, e, te, Time_, SpriteEnginePoint);
            this.HandleButtonMouseUp(MouseButtons.Middle, this.MiddleButtonArrayIndex, e, te, Time_, SpriteEnginePoint);
            this.HandleButtonMouseUp(MouseButtons.Left, this.LeftButtonArrayIndex, e, te, Time_, SpriteEnginePoint);
        }
        
        /// <summary>
        /// The engine-level event and the sprite's own handler each receive separate clones, so
        /// changes one makes to its args are not seen by the other. Every handler subscribed to the
        /// event shares one clone.
        /// </summary>
        protected virtual void OnSpriteEnter(SpriteEngineMouseEventArgs e) {
            if ((this.SpriteEnterHandler != null)) {
                this.SpriteEnterHandler(this, e.Clone_());
            }
            if ((e.Sprite != null)) {
                e.Sprite.OnEnter(e.Clone_());
            }
        }
        
        protected virtual void OnSpriteLeave(SpriteEngineMouseEventArgs e) {
            if ((this.SpriteLeaveHandler != null)) {
                this.SpriteLeaveHandler(this, e.Clone_());
            }
            if ((e.Sprite != null)) {
                e.Sprite.OnLeave(e.Clone_());
            }
        }
        
        protected virtual void OnSpriteMouseDown(SpriteEngineMouseEventArgs e) {
            if ((this.SpriteMouseDownHandler != null)) {
                this.SpriteMouseDownHandler(this, e.Clone_());
            }
            if ((e.Sprite != null)) {
                e.Sprite.OnMouseDown(e.Clone_());
            }
        }
        
        protected virtual void OnParentSpriteMouseDown(SpriteEngineMouseEventArgs e) {
            if ((this.ParentSpriteMouseDownHandler != null)) {
                this.ParentSpriteMouseDownHandler(this, e.Clone_());
            }
            if ((e.Sprite != null)) {
                e.Sprite.OnParentMouseDown(e.Clone_());
            }
        }
        
        /// <summary>
        /// Lets handlers decide whether a click follows. The engine handler's ClickToFollow is
        /// copied back into e, and the sprite then gets a clone carrying that value. The sprite's
        /// answer is written last and therefore wins.
        /// </summary>
        protected virtual void OnSpriteMouseUp(SpriteEngineMouseEventArgs e) {
            SpriteEngineMouseEventArgs e1;
            if ((this.SpriteMouseUpHandler != null)) {
                e1 = e.Clone_();
                this.SpriteMouseUpHandler(this, e1);
                e.ClickToFollow = e1.ClickToFollow;
            }
            if ((e.Sprite != null)) {
                e1 = e.Clone_();
                e1.Sprite.OnMouseUp(e1);
                e.ClickToFollow = e1.ClickToFollow;
            }
        }
        
        protected virtual void OnParentSpriteMouseUp(SpriteEngineMouseEventArgs e) {
            SpriteEngineMouseEventArgs e1;
            if ((this.ParentSpriteMouseUpHandler != null)) {
                e1 = e.Clone_();
                this.ParentSpriteMouseUpHandler(this, e1);
                e.ClickToFollow = e1.ClickToFollow;
            }
            if ((e.Sprite != null)) {
                e1 = e.Clone_();
                e1.Sprite.OnParentSpriteMouseUp(e1);
                e.ClickToFollow = e1.ClickToFollow;
            }
        }
        
        /// <summary>
        /// Raises the click, then checks for a double-click against the previous click. The two
        /// clicks must fall within the system double-click time, hit the same sprite on the same
        /// layer (by reference), and land inside a double-click-sized box centred on the first
        /// click.
        /// </summary>
        protected virtual void OnSpriteClick(SpriteEngineMouseEventArgs e) {
            if ((this.SpriteClickHandler != null)) {
                this.SpriteClickHandler(this, e.Clone_());
            }
            if ((e.Sprite != null)) {
                e.Sprite.OnClick(e.Clone_());
            }
            //check for a double click
            if ((e.SpriteEnginePoint == null)) {
                return;
            }
            bool MarkLastSpriteClickInfo = true;
            ClickInfo NewSpriteClickInfo = default(ClickInfo);
            NewSpriteClickInfo.Time = e.Time;
            NewSpriteClickInfo.Sprite = e.Sprite;
            NewSpriteClickInfo.Layer = e.Layer;
            NewSpriteClickInfo.SpriteEnginePoint = ((Point)(e.SpriteEnginePoint));
            if ((this.LastSpriteClickInfo != null)) {
                ClickInfo LastSpriteClickInfo_ = ((ClickInfo)(this.LastSpriteClickInfo));
                // Times are engine milliseconds. With a 500 ms system setting, clicks at 1200 and
                // 1650 qualify, and clicks at 1200 and 1750 do not.
                if ((NewSpriteClickInfo.Time - LastSpriteClickInfo_.Time) <= SystemInformation.DoubleClickTime) {
                    if (object.ReferenceEquals(NewSpriteClickInfo.Sprite, LastSpriteClickInfo_.Sprite) 
                                && object.ReferenceEquals(NewSpriteClickInfo.Layer, LastSpriteClickInfo_.Layer)) {
                        // With a 4x4 double-click size and a first click at (100,50), the box
                        // spans x 98..101 and y 48..51. A second click at (101,51) intersects it;
                        // one at (102,50) does not.
                        Rectangle DoubleClickRect = default(Rectangle);
                        DoubleClickRect.X = (LastSpriteClickInfo_.SpriteEnginePoint.X - (SystemInformation.DoubleClickSize.Width / 2));
                        DoubleClickRect.Y = (LastSpriteClickInfo_.SpriteEnginePoint.Y - (SystemInformation.DoubleClickSize.Height / 2));
                        DoubleClickRect.Width = SystemInformation.DoubleClickSize.Width;
                        DoubleClickRect.Height = SystemInformation.DoubleClickSize.Height;
                        if (DoubleClickRect.IntersectsWith(new Rectangle(NewSpriteClickInfo.SpriteEnginePoint.X, NewSpriteClickInfo.SpriteEnginePoint.Y, 1, 1))) {
                            // Clearing the stored click means a third quick click starts a new
                            // pair rather than triggering another double-click.
                            this.LastSpriteClickInfo = null;
                            MarkLastSpriteClickInfo = false;
                            this.OnSpriteDoubleClick(e.Clone_());
                        }
                    }
                }
            }
            if (MarkLastSpriteClickInfo) {
                this.LastSpriteClickInfo = NewSpriteClickInfo;
            }
        }
        
        protected virtual void OnSpriteDoubleClick(SpriteEngineMouseEventArgs e) {
            if ((this.SpriteDoubleClickHandler != null)) {
                this.SpriteDoubleClickHandler(this, e.Clone_());
            }
            if ((e.Sprite != null)) {
                e.Sprite.OnDoubleClick(e.Clone_());
            }
        }
        
        /// <summary>
        /// Same double-click logic as OnSpriteClick, but it keeps its own
        /// LastParentSpriteClickInfo, so parent clicks and direct sprite clicks never pair with
        /// each other.
        /// </summary>
        protected virtual void OnParentSpriteClick(SpriteEngineMouseEventArgs e) {
            if ((this.ParentSpriteClickHandler != null)) {
                this.ParentSpriteClickHandler(this, e.Clone_());
            }
            if ((e.Sprite != null)) {
                e.Sprite.OnParentClick(e.Clone_());
            }
            //check for a double click
            if ((e.SpriteEnginePoint == null)) {
                return;
            }
            bool MarkLastParentSpriteClickInfo = true;
            ClickInfo NewParentSpriteClickInfo = default(ClickInfo);
            NewParentSpriteClickInfo.Time = e.Time;
            NewParentSpriteClickInfo.Sprite = e.Sprite;
            NewParentSpriteClickInfo.Layer = e.Layer;
            NewParentSpriteClickInfo.SpriteEnginePoint = ((Point)(e.SpriteEnginePoint));
            if ((this.LastParentSpriteClickInfo != null)) {
                ClickInfo LastParentSpriteClickInfo_ = ((ClickInfo)(this.LastParentSpriteClickInfo));
                if ((NewParentSpriteClickInfo.Time - LastParentSpriteClickInfo_.Time) <= SystemInformation.DoubleClickTime) {
                    if (object.ReferenceEquals(NewParentSpriteClickInfo.Sprite, LastParentSpriteClickInfo_.Sprite) 
                                && object.ReferenceEquals(NewParentSpriteClickInfo.Layer, LastParentSpriteClickInfo_.Layer)) {
                        Rectangle DoubleClickRect = default(Rectangle);
                        DoubleClickRect.X = (LastParentSpriteClickInfo_.SpriteEnginePoint.X - (SystemInformation.DoubleClickSize.Width / 2));
                        DoubleClickRect.Y = (LastParentSpriteClickInfo_.SpriteEnginePoint.Y - (SystemInformation.DoubleClickSize.Height / 2));
                        DoubleClickRect.Width = SystemInformation.DoubleClickSize.Width;
                        DoubleClickRect.Height = SystemInformation.DoubleClickSize.Height;
                        if (DoubleClickRect.IntersectsWith(new Rectangle(NewParentSpriteClickInfo.SpriteEnginePoint.X, NewParentSpriteClickInfo.SpriteEnginePoint.Y, 1, 1))) {
                            this.LastParentSpriteClickInfo = null;
                            MarkLastParentSpriteClickInfo = false;
                            this.OnParentSpriteDoubleClick(e.Clone_());
                        }
                    }
                }
            }
            if (MarkLastParentSpriteClickInfo) {
                this.LastParentSpriteClickInfo = NewParentSpriteClickInfo;
            }
        }
        
        protected virtual void OnParentSpriteDoubleClick(SpriteEngineMouseEventArgs e) {
            if ((this.ParentSpriteDoubleClickHandler != null)) {
                this.ParentSpriteDoubleClickHandler(this, e.Clone_());
            }
            if ((e.Sprite != null)) {
                e.Sprite.OnParentDoubleClick(e.Clone_());
            }
        }
        
        /// <summary>
        /// Raises the move, then diffs the old and new chains of entered sprites to produce leave
        /// and enter events. A pair counts as the same only when both the sprite and the layer
        /// references match.
        /// </summary>
        protected virtual void OnSpriteMouseMove(SpriteEngineMouseEventArgs e) {
            SpriteEngineMouseEventArgs te = new SpriteEngineMouseEventArgs();
            if ((this.SpriteMouseMoveHandler != null)) {
                this.SpriteMouseMoveHandler(this, e.Clone_());
            }
            if ((e.Sprite != null)) {
                e.Sprite.OnMouseMove(e.Clone_());
            }
            // generate mouseenter events and mouseleave events as needed
            List<SpriteAndLayer> NewMouseEnteredSprites;
            List<SpriteAndLayer> ReferenceMouseEnteredSprites;
            ReferenceMouseEnteredSprites = this.MouseEnteredSprites;
            SpriteAndLayer ParentSprite;
            NewMouseEnteredSprites = new List<SpriteAndLayer>();
            // Walks from the hit sprite up through every Parent that is a Sprite. For a sprite C
            // inside B inside A, the chain is [C, B, A], all tagged with the hit layer.
            Sprite ParentSpriteIterator = e.Sprite;
            if ((ParentSpriteIterator != null)) {
                NewMouseEnteredSprites.Capacity = (ParentSpriteIterator.ParentSpriteCount + 1);
                do {
                    ParentSprite.Sprite = ParentSpriteIterator;
                    ParentSprite.Layer = e.Layer;
                    NewMouseEnteredSprites.Add(ParentSprite);
                    if ((ParentSpriteIterator.Parent is Sprite)) {
                        ParentSpriteIterator = ((Sprite)(ParentSpriteIterator.Parent));
                    }
                    else {
                        ParentSpriteIterator = null;
                    }
                }
                while ((ParentSpriteIterator != null));
            }
            int i;
            int LoopTo = (ReferenceMouseEnteredSprites.Count - 1);
            // Leaves fire in old-chain order, innermost first. Going from old [C, B, A] to new [D,
            // B, A] fires a leave for C only.
            for (i = 0; (i <= LoopTo); i++) {
                ParentSprite = ReferenceMouseEnteredSprites[i];
                bool stillvisible = this.IndexOfSpriteAndLayer(NewMouseEnteredSprites, ref ParentSprite) >= 0;
                if (!stillvisible) {
                    te.Time = e.Time;
                    te.Button = null;
                    te.SpriteEnginePoint = e.SpriteEnginePoint;
                    te.SpritePoint = null;
                    te.SurfacePoint = null;
                    te.Sprite = ParentSprite.Sprite;
                    te.Layer = ParentSprite.Layer;
                    te.ClickToFollow = null;
                    this.OnSpriteLeave(te);
                }
            }
            // Enters fire from the end of the new chain, outermost first. For the same example,
            // only D gets an enter; B and A stay entered with no event.
            for (i = (NewMouseEnteredSprites.Count - 1); (i >= 0); i--) {
                ParentSprite = NewMouseEnteredSprites[i];
                bool wasvisible = this.IndexOfSpriteAndLayer(ReferenceMouseEnteredSprites, ref ParentSprite) >= 0;
                if (!wasvisible) {
                    te.Time = e.Time;
                    te.Button = null;
                    te.SpriteEnginePoint = e.SpriteEnginePoint;
                    te.SpritePoint = null;
                    te.SurfacePoint = null;
                    te.Sprite = ParentSprite.Sprite;
                    te.Layer = ParentSprite.Layer;
                    te.ClickToFollow = null;
                    this.OnSpriteEnter(te);
                }
            }
            // The old list is replaced, not mutated. Mouse-down snapshots that copied from it
            // earlier are therefore unaffected.
            this.MouseEnteredSprites = NewMouseEnteredSprites;
        }
        
        protected virtual void OnFramesPerSecondValueUpdated(EventArgs e) {
            if ((this.FramesPerSecondValueUpdatedHandler != null)) {
                this.FramesPerSecondValueUpdatedHandler(this, e);
            }
        }
        
        //End Mouse Interaction methods
        //{ Private Methods }
        private int IndexOfSpriteAndLayer(List<SpriteAndLayer> List, ref SpriteAndLayer ASpriteAndLayer) {
            // Linear search that matches on both sprite and layer by reference identity; it
            // returns -1 when there is no match.
            int i;
            int LoopTo = (List.Count - 1);
            for (i = 0; (i <= LoopTo); i++) {
                SpriteAndLayer sal = List[i];
                if ((object.ReferenceEquals(sal.Sprite, ASpriteAndLayer.Sprite) 
                            && object.ReferenceEquals(sal.Layer, ASpriteAndLayer.Layer))) {
                    return i;
                }
            }
            return -1;
        }
        
        /// <summary>
        /// For a button present in e.Button, copies the current entered chain into that button's
        /// slot. It then raises events from the outermost parent down to the hit sprite. Only the
        /// hit sprite at index 0 receives SpriteMouseDown with sprite and surface points; ancestors
        /// get ParentSpriteMouseDown without points.
        /// </summary>
        private void HandleButtonMouseDown(MouseButtons Button, int ArrayIndex, MouseEventArgs e, long Time_, Point SpriteEnginePoint, PointF SpritePoint, PointF SurfacePoint) {
            int i;
            List<SpriteAndLayer> WorkingList;
            SpriteEngineMouseEventArgs te = new SpriteEngineMouseEventArgs();
            // MouseButtons values are bit flags, so the AND isolates this button from e.Button.
            if (((Button & e.Button) != 0)) {
                WorkingList = new List<SpriteAndLayer>();
                WorkingList.Capacity = this.MouseEnteredSprites.Count;
                SpriteAndLayer SorAndLayer;
                int LoopTo = (this.MouseEnteredSprites.Count - 1);
                for (i = 0; (i <= LoopTo); i++) {
                    WorkingList.Add(this.MouseEnteredSprites[i]);
                }
                // The snapshot replaces any earlier press list for this button, so a second press
                // before release forgets the first.
                this.MouseDownLists[ArrayIndex] = WorkingList;
                for (int spr_an_layer = (WorkingList.Count - 1); (spr_an_layer >= 0); spr_an_layer--) {
                    SorAndLayer = WorkingList[spr_an_layer];
                    te.Time = Time_;
                    te.Button = Button;
                    te.SpriteEnginePoint = SpriteEnginePoint;
                    te.SpritePoint = null;
                    te.SurfacePoint = null;
                    te.Sprite = SorAndLayer.Sprite;
                    te.Layer = SorAndLayer.Layer;
                    te.ClickToFollow = null;
                    if ((spr_an_layer == 0)) {
                        te.SpritePoint = SpritePoint;
                        te.SurfacePoint = SurfacePoint;
                        this.OnSpriteMouseDown(te);
                    }
                    else {
                        this.OnParentSpriteMouseDown(te);
                    }
                }
            }
        }
        
        /// <summary>
        /// Reports whether the pointer is still inside the given sprite on the given layer.
        /// HandleButtonMouseUp uses this to seed ClickToFollow.
        /// </summary>
        private bool IsInMouseEnteredSprites(SpriteAndLayer ASpriteAndLayer) {
            int i;
            int LoopTo = (this.MouseEnteredSprites.Count - 1);
            for (i = 0; (i <= LoopTo); i++) {
                SpriteAndLayer sal = this.MouseEnteredSprites[i];
                if (((sal.Sprite == ASpriteAndLayer.Sprite) 
                            && (sal.Layer == ASpriteAndLayer.Layer))) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// For a button present in e.Button, replays the chain recorded at press time from the
        /// pressed sprite outward. Each entry gets a mouse-up, followed by a click when
        /// ClickToFollow ends up true, then the recorded list is cleared.
        /// </summary>
        private void HandleButtonMouseUp(MouseButtons Button, int ArrayIndex, MouseEventArgs e, SpriteEngineMouseEventArgs e1, long Time_, Point SpriteEnginePoint) {
            int i;
            List<SpriteAndLayer> BLST;
            SpriteAndLayer SandL;
            if (((Button & e.Button) != 0)) {
                BLST = this.MouseDownLists[ArrayIndex];
                SandL = default(SpriteAndLayer);
                int LoopTo = (BLST.Count - 1);
                for (i = 0; (i <= LoopTo); i++) {
                    SandL = BLST[i];
                    e1.Time = Time_;
                    e1.Button = Button;
                    e1.SpriteEnginePoint = SpriteEnginePoint;
                    e1.SpritePoint = null;
                    e1.SurfacePoint = null;
                    e1.Sprite = SandL.Sprite;
                    e1.Layer = SandL.Layer;
                    // The default is true only if the pointer is still inside that sprite on
                    // release. Pressing on a sprite, dragging off and releasing therefore gives no
                    // click unless a handler sets ClickToFollow to true.
                    e1.ClickToFollow = this.IsInMouseEnteredSprites(SandL);
                    if ((i == 0)) {
                        this.OnSpriteMouseUp(e1);
                        // Handlers may set ClickToFollow to null or false to suppress the click.
                        // The args are refilled afterwards because handlers may have changed other
                        // fields.
                        if (((e1.ClickToFollow != null) 
                                    && ((bool)(e1.ClickToFollow)))) {
                            e1.Time = Time_;
                            e1.Button = Button;
                            e1.SpriteEnginePoint = SpriteEnginePoint;
                            e1.SpritePoint = null;
                            e1.SurfacePoint = null;
                            e1.Sprite = SandL.Sprite;
                            e1.Layer = SandL.Layer;
                            e1.ClickToFollow = null;
                            this.OnSpriteClick(e1);
                        }
                    }
                    else {
                        this.OnParentSpriteMouseUp(e1);
                        if (((e1.ClickToFollow != null) 
                                    && ((bool)(e1.ClickToFollow)))) {
                            e1.Time = Time_;
                            e1.Button = Button;
                            e1.SpriteEnginePoint = SpriteEnginePoint;
                            e1.SpritePoint = null;
                            e1.SurfacePoint = null;
                            e1.Sprite = SandL.Sprite;
                            e1.Layer = SandL.Layer;
                            e1.ClickToFollow = null;
                            this.OnParentSpriteClick(e1);
                        }
                    }
                }
                // Clearing the list makes a later release without a new press raise nothing for
                // this button.
                BLST.Clear();
            }
        }
        //End Private Methods
        //{ Public Methods }
        /// <summary>Pauses the engine.</summary>
        public void Pause() {
            this.Paused = true;
        }
        
        /// <summary>Resumes the engine.</summary>
        public void Unpause() {
            this.Paused = false;
        }
        
        /// <summary>Adds a new SpriteSpace to the SpriteSpaceList and returns the index of the new item.  From within the SpriteEngine Sprite class or derived classes you can access this SpriteSpace by calling the Sprite.SpriteSpace method.</summary>
        /// <returns>
        ///   Returns the SpriteSpaceList index of the newly added SpriteSpace.
        ///   The SpriteSpace can be accessed using the Default SpriteSpaces Property.
        ///   For example:   <br />Engine.SpriteSpaces(NewSpriteSpaceIndex).Name = "Back SpriteSpace"
        /// </returns>
        /// <remarks>
        ///   Description: The AddSpriteSpace function adds a SpriteSpace to the SpriteSpace List.
        ///   Sprites are added to SpriteSpaces and each layer can have a different SpriteSpace containing Sprite objects. 
        /// </remarks>
        /// <seealso cref="SpriteSpace">
        /// </seealso><seealso cref="Default Property SpriteSpaces">
        /// </seealso><seealso cref="Sprite">
        /// </seealso>
        public int AddSpriteSpace() {
            // The returned index is the list count taken before the add. If the add fails, the new
            // SpriteSpace is disposed before the exception is rethrown.
            SpriteSpace NewSpriteSpace = new SpriteSpace(this);
            int NewSpriteSpaceIndex = this.SpriteSpaceList.Count;
            try {
                this.SpriteSpaceList.Add(NewSpriteSpace);
            }
            catch {
                NewSpriteSpace.Dispose();
                throw;
            }
            return NewSpriteSpaceIndex;
        }
        
        /// <summary>
        ///    Deletes the specified SpriteSpace from the SpriteSpaceList.
        /// </summary>
        /// <remarks>
        ///    Description: The DeleteSpriteSpace subroutine deletes a SpriteSpace from the SpriteSpace List.
        ///    SpriteSpaces are referenced by Layers and each layer can have a different SpriteSpace 
        ///    containing Sprites objects. Multiple layers can refer to the same SpriteSpace object. 
        /// </remarks>
        /// <param name="index">The index of the SpriteSpace to be deleted.</param>
        /// <seealso cref="SpriteSpace">
        /// </seealso><seealso cref="Default Property SpriteSpaces">
        /// </seealso><seealso cref="Sprite">
        /// </seealso>
        public void DeleteSpriteSpace(int index) {
            // The space is removed from the list before being disposed. Indices of the spaces
            // after it shift down by one.
            SpriteSpace ThisSpriteSpace = this.SpriteSpaceList[index];
            this.SpriteSpaceList.RemoveAt(index);
            ThisSpriteSpace.Dispose();
        }
        
        public void ClearSpriteSpaces() {
            for (; this.SpriteSpaceCount > 0;) {
                this.DeleteSpriteSpace(0);
            }
        }
        
        /// <summary>
        /// Adds a new layer to the LayerList.  The layer controls how a SpriteSpace associated with the layer is configured to appear over other layers.
        /// </summary>
        /// <returns>
        ///   Returns the LayerList index of the newly added Layer.
        ///   This Layer can be accessed using the Default Layers Property.
        ///   For example:   <br />Engine.Layers(NewLayerIndex).Name = "Background Layer"
        ///   <br />Engine.Layers(SpriteLayerIndex).Visible = false
        /// </returns>
        /// <remarks>
        /// Description: The AddLayer function adds a new layer
        /// to the Layer List. Sprites are added to SpriteSpaces and each
        /// layer can have a different SpriteSpace containing Sprites objects that are visible when the layer is visible.
        /// Multiple layers can refer to the same SpriteSpace object.
        /// </remarks>
        /// <seealso cref="Layer">
        /// </seealso><seealso cref="Default Property Layers">
        /// </seealso><seealso cref="Sprite">
        /// </seealso><seealso cref="AddSpriteSpace">
        /// </seealso>
        public int AddLayer() {
            // The returned index is the list count read before the new Layer is constructed.
            int layerindex = this.LayerList.Count;
            Layer alayer;
            alayer = new Layer(this);
            return layerindex;
        }
        
        /// <summary>Adds a new Timeline to the TimelineList.</summary>
        /// <param name="StartNewTimelineInPausedState">Set to true if you want the new timeline to start out paused.  In other words, you are responsible for starting the timeline (unpausing it).</param>
        /// <returns>
        ///   Returns the TimelineList index of the newly added Timeline.
        ///   This Timeline can be accessed using the Default Property Timelines.
        ///   For example:   <br />Engine.Timelines(TimelineIndex).RemoveAllEvents
        /// </returns>
        /// <seealso cref="Timeline">
        /// </seealso><seealso cref="Default Property Timelines">
        /// </seealso>
        public int AddTimeline(bool StartNewTimelineInPausedState) {
            // Timelines are kept in the list in creation order. ProcessTimelineEvents visits them
            // in that order each frame.
            Timeline NewTimeline = new Timeline(this, StartNewTimelineInPausedState);
            int index = this.TimelineList.Count;
            this.TimelineList.Add(NewTimeline);
            return index;
        }
        
        /// <summary>
        /// Deletes the Timeline from the TimelineList.
        /// </summary>
        /// <seealso cref="Timeline">
        /// </seealso><seealso cref="Default Property Timelines">
        /// </seealso><seealso cref="AddTimeline">
        /// </seealso>
        /// <param name="index">The index of the Timeline to be deleted.</param>
        public void DeleteTimeline(int index) {
            // The timeline is removed but not disposed here, unlike DeleteLayer and
            // DeleteSpriteSpace.
            this.TimelineList.RemoveAt(index);
        }
        
        public void ClearTimelines() {
            for (; this.TimelineCount > 0;) {
                this.DeleteTimeline(0);
            }
        }
        
        /// <summary>
        /// Deletes the Layer from the LayerList.
        /// </summary>
        /// <seealso cref="Layer">
        /// </seealso><seealso cref="Default Property Layers">
        /// </seealso><seealso cref="AddLayer">
        /// </seealso>
        /// <param name="index">The index of the layer to be deleted.</param>
        public void DeleteLayer(int index) {
            // The layer is removed before being disposed. Later layers shift down one index and so
            // move one step lower in drawing order.
            Layer ThisLayer = this.LayerList[index];
            this.LayerList.RemoveAt(index);
            ThisLayer.Dispose();
        }
        
        public void InvalidateInternalBitmap() {
            // Marks the entire bitmap dirty, so the next Redraw repaints everything once.
            this.fNeedsRedrawingArea.ForceCompleteRedraw();
        }
        
        /// <summary>
        /// Adds the sprite's on-screen bounding box to the dirty area, once for each visible layer
        /// that shows the sprite's SpriteSpace. This is how a sprite change gets repainted on the
        /// next Redraw.
        /// </summary>
        public void InvalidateSpriteArea(Sprite SpriteToInvalidate, bool OnlyIfVisibleAndParentsVisible) {
            int LayerIndex;
            Layer ALayer;
            SpriteSpace SpriteSpaceOfLayer;
            PointF TranslationRotationPoint;
            Region InvalidationRegion;
            RectangleF InvalidationRect;
            // Under forced complete redraws the whole bitmap is repainted anyway, so dirty
            // tracking is skipped.
            if (this.ForceCompleteRedrawEveryFrame) {
                return;
            }
            // A sprite without a parent is not placed anywhere that can be drawn, so there is
            // nothing to invalidate.
            if ((SpriteToInvalidate.Parent == null)) {
                return;
            }
            // When asked, hidden sprites and sprites under a hidden ancestor are skipped. Callers
            // invalidating a sprite that just became hidden need to pass false so its old area is
            // still repainted.
            if (OnlyIfVisibleAndParentsVisible) {
                if (!SpriteToInvalidate.Visible) {
                    return;
                }
                if (!SpriteToInvalidate.ParentSpritesAreVisible) {
                    return;
                }
            }
            int LoopTo = (this.LayerCount - 1);
            for (LayerIndex = 0; (LayerIndex <= LoopTo); LayerIndex++) {
                ALayer = this.get_Layers(LayerIndex);
                if (ALayer.Visible) {
                    SpriteSpaceOfLayer = ALayer.SpriteSpace;
                    if ((SpriteSpaceOfLayer != null)) {
                        // Several layers can show the same SpriteSpace, and each such layer
                        // contributes its own rectangle.
                        if ((SpriteSpaceOfLayer == SpriteToInvalidate.SpriteSpace)) {
                            ALayer.PrepareMatrix1And2();
                            if ((ALayer.Matrix1 != null) 
                                        && (ALayer.Matrix2 != null)) {
                                RectangleF LayerRect = ALayer.GetDisplayArea();
                                Region LayerRegion = null;
                                InvalidationRegion = null;
                                try {
                                    LayerRegion = new Region(LayerRect);
                                    using (Matrix iRotationMatrix = new Matrix()) {
                                        TranslationRotationPoint = new PointF(LayerRect.Left, LayerRect.Top);
                                        iRotationMatrix.RotateAt(((float)(ALayer.DisplayAreaRotationAngle)), TranslationRotationPoint, MatrixOrder.Append);
                                        LayerRegion.Transform(iRotationMatrix);
                                    }
                                    Sprite sprite = SpriteToInvalidate;
                                    if ((sprite.SpriteSpaceTransformation == null)) {
                                        sprite.UpdateSpriteSpaceTransformation(false);
                                    }
                                    using (Matrix CombinedMatrix = sprite.SpriteSpaceTransformation.Clone()) {
                                        CombinedMatrix.Multiply(ALayer.Matrix2, MatrixOrder.Append);
                                        InvalidationRect = new RectangleF(0F, 0F, (float)(sprite.FinalWidth), (float)(sprite.FinalHeight));
                                        InvalidationRegion = new Region(InvalidationRect);
                                        InvalidationRegion.Transform(CombinedMatrix);
                                    }
                                    // The area is clipped to the bitmap bounds and to the layer's
                                    // rotated display area, so off-screen or masked parts of the
                                    // sprite are not marked.
                                    InvalidationRegion.Intersect(new Rectangle(0, 0, this.Bitmap.Width, this.Bitmap.Height));
                                    InvalidationRegion.Intersect(LayerRegion);
                                    using (Graphics LayerGraphics = this.CreateGraphics()) {
                                        // Only the axis-aligned bounds are recorded. A rotated
                                        // sprite therefore marks a box larger than the sprite
                                        // itself.
                                        RectangleF BoxBounds = InvalidationRegion.GetBounds(LayerGraphics);
                                        this.fNeedsRedrawingArea.AddRectangle(BoxBounds);
                                    }
                                }
                                finally {
                                    if ((LayerRegion != null)) {
                                        LayerRegion.Dispose();
                                    }
                                    if ((InvalidationRegion != null)) {
                                        InvalidationRegion.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Runs every timeline's ProcessEvents with the same time snapshot, so all timelines see
        /// one consistent time per frame.
        /// </summary>
        public void ProcessTimelineEvents(long TimeSnapshot) {
            // Iterates over a copy of the list, so timelines added or deleted by event handlers
            // during processing do not disturb this pass.
            Timeline[] localTimelineArray = new Timeline[this.TimelineList.Count];
            this.TimelineList.CopyTo(localTimelineArray);
            Timeline[] TimelineArray = localTimelineArray;
            int TimelineArrayLength;
            if ((localTimelineArray != null)) {
                TimelineArrayLength = (TimelineArray.Length);
            }
            else {
                TimelineArrayLength = 0;
            }
            Timeline Atimeline;
            int i;
            int LoopTo = (TimelineArrayLength - 1);
            for (i = 0; (i <= LoopTo); i++) {
                Atimeline = TimelineArray[i];
                Atimeline.ProcessEvents(TimeSnapshot);
            }
        }
        
        /// <summary>
        /// Searches from the top layer and last sprite downward, and returns true with the first
        /// sprite whose pixel under XY is visible at the layer's Alpha. Unlike mouse dispatch, it
        /// ignores MouseEventsRequired. It checks layer mouse enablement only when asked. When
        /// nothing is found, both outputs are null and it returns false.
        /// </summary>
        public bool GetTopmostSpriteWhoseOpaqueAreaContainsPointXY(PointF XY, out Layer ALayer, out Sprite ASprite, bool IgnoreLayersThatDisableMouseInteractions) {
            int LayerIndex;
            List<SpriteAndMousePosition> SpriteList;
            int spriteindex;
            SpriteAndMousePosition sam;
            bool spriteVisible;
            bool result = true;
            for (LayerIndex = (this.LayerCount - 1); (LayerIndex >= 0); LayerIndex--) {
                ALayer = this.get_Layers(LayerIndex);
                
                if ((IgnoreLayersThatDisableMouseInteractions 
                            && !ALayer.MouseInteractionsEnabled)) {
                    continue;
                }
                SpriteList = ALayer.GetListOfMouseInteractableSpritesWhoseRectanglesContainPointXY(XY);
                
                for (spriteindex = (SpriteList.Count - 1); (spriteindex >= 0); spriteindex--) {
                    sam = SpriteList[spriteindex];
                    ASprite = sam.Sprite;
                    spriteVisible = ASprite.PointVisibleToMouse(sam.SurfacePoint, ALayer.Alpha);
                    if (spriteVisible) {
                        return result;
                    }
                }
            }
            ASprite = null;
            ALayer = null;
            return false;
        }
        
        /// <summary>
        /// Convenience overload that returns only the sprite, which is null when nothing is hit.
        /// </summary>
        public Sprite GetTopmostSpriteWhoseOpaqueAreaContainsPointXY(PointF XY, bool IgnoreLayersThatDisableMouseInteractions) {
            Layer ALayer;
            Sprite ASprite;
            bool result;
            result = this.GetTopmostSpriteWhoseOpaqueAreaContainsPointXY(XY, out ALayer, out ASprite, IgnoreLayersThatDisableMouseInteractions);
            return ASprite;
        }
        
        public Sprite GetTopmostSpriteWhoseOpaqueAreaContainsPointXY(PointF XY) {
            return this.GetTopmostSpriteWhoseOpaqueAreaContainsPointXY(XY, true);
        }
        
        /// <summary>
        /// The Point overloads convert to PointF and forward. The single-argument forms skip layers
        /// that have mouse interactions disabled.
        /// </summary>
        public bool GetTopmostSpriteWhoseOpaqueAreaContainsPointXY(Point XY, out Layer ALayer, out Sprite ASprite, bool IgnoreLayersThatDisableMouseInteractions) {
            PointF XYF;
            XYF = ((PointF)(XY));
            return this.GetTopmostSpriteWhoseOpaqueAreaContainsPointXY(XYF, out ALayer, out ASprite, IgnoreLayersThatDisableMouseInteractions);
        }
        
        public Sprite GetTopmostSpriteWhoseOpaqueAreaContainsPointXY(Point XY, bool IgnoreLayersThatDisableMouseInteractions) {
            PointF XYF;
            XYF = ((PointF)(XY));
            return this.GetTopmostSpriteWhoseOpaqueAreaContainsPointXY(XYF, IgnoreLayersThatDisableMouseInteractions);
        }
        
        public Sprite GetTopmostSpriteWhoseOpaqueAreaContainsPointXY(Point XY) {
            return this.GetTopmostSpriteWhoseOpaqueAreaContainsPointXY(XY, true);
        }
        
        /// <summary>
        /// Draws one frame. It sleeps if the frame comes sooner than MinimumDelayBetweenFrames,
        /// updates the frames-per-second average, processes timelines at the frame's time, and then
        /// repaints the dirty area into the bitmap and onto the control.
        /// </summary>
        public void Redraw() {
            long TimeSnapshot = this.Time;
            if ((this.LastFrameDrawTime != null)) {
                // FrameTime is measured from the previous frame's stored time. With a 90 FPS cap
                // (11 ms) and FrameTime 4, the method sleeps 7 ms. The snapshot is retaken after
                // the sleep, so the sleep falls outside the measured frame times.
                long FrameTime = (TimeSnapshot - ((long)(this.LastFrameDrawTime)));
                this.fTotalFrameTime = ((int)((this.fTotalFrameTime + FrameTime)));
                this.fFrameCount = (this.fFrameCount + 1);
                if ((FrameTime < this.MinimumDelayBetweenFrames)) {
                    int SleepTime_ = ((int)((this.MinimumDelayBetweenFrames - FrameTime)));
                    if ((SleepTime_ > 0)) {
                        Thread.Sleep(SleepTime_);
                    }
                    TimeSnapshot = this.Time;
                }
            }
            // After enough frames, the average is recomputed. For example, 10 frames totalling 250
            // ms give 10*1000/250 = 40 FPS; then the counters reset and the update event fires.
            if (((this.FrameCount >= this.NumberOfFramesUsedToCalculateFramesPerSecond) 
                        && (this.FrameCount > 0))) {
                // Forcing the total to at least 1 ms keeps the division finite when several frames
                // completed within the same millisecond.
                if ((this.TotalFrameTime < 1)) {
                    this.TotalFrameTime = 1;
                }
                this.fFramesPerSecond = ((double)(this.FrameCount)) * 1000 / this.TotalFrameTime;
                this.fTotalFrameTime = 0;
                this.fFrameCount = 0;
                this.OnFramesPerSecondValueUpdated(EventArgs.Empty);
            }
            this.LastFrameDrawTime = TimeSnapshot;
            // Timelines run before drawing, so changes they make to sprites show in this same
            // frame.
            this.ProcessTimelineEvents(TimeSnapshot);
            // Diagnostic modes repaint through the simplifier's region internally and then copy
            // the entire bitmap to the screen, ignoring any clip.
            if ((this.DiagnosticDisplayMode != DiagnosticDisplayMode.NormalDisplay)) {
                this.RedrawPartsOfBitmapThatNeedRedrawing(null);
                using (Region EntireDisplay=new Region()) {
                    EntireDisplay.MakeInfinite();
                    using (Graphics PanelGraphics=this.CreateGraphics()) {
                        PanelGraphics.Clip = EntireDisplay;
                        PanelGraphics.DrawImage(this.Bitmap, 0, 0);
                    }
                }
            }
            else {
                Region DisplayNotNeedingRedrawingRegion;
                if (this.ForceCompleteRedrawEveryFrame) {
                    DisplayNotNeedingRedrawingRegion = new Region();
                    try {
                        DisplayNotNeedingRedrawingRegion.MakeInfinite();
                    }
                    catch {
                        if ((DisplayNotNeedingRedrawingRegion != null)) {
                            DisplayNotNeedingRedrawingRegion.Dispose();
                        }
                        throw;
                    }
                }
                else {
                    // The dirty region is taken from the simplifier before the redraw, because
                    // RedrawPartsOfBitmapThatNeedRedrawing clears the simplifier when it finishes.
                    DisplayNotNeedingRedrawingRegion = this.fNeedsRedrawingArea.CreateSimplifiedRegion();
                }
                try {
                    // The region is passed in and not owned by the callee, so this method disposes
                    // it in the finally block below.
                    this.RedrawPartsOfBitmapThatNeedRedrawing(DisplayNotNeedingRedrawingRegion);
                    using (Graphics PanelGraphics=this.CreateGraphics()) {
                        // Only the dirty area is copied from the bitmap to the screen; other
                        // screen pixels are left as they are.
                        PanelGraphics.Clip = DisplayNotNeedingRedrawingRegion;
                        PanelGraphics.DrawImage(this.Bitmap, 0, 0);
                    }
                }
                finally {
                    DisplayNotNeedingRedrawingRegion.Dispose();
                    
                }
            }
        }
        
        /// <summary>
        /// Fills the control surface black and then draws the bitmap over it. Both steps draw on
        /// the screen only; the internal bitmap is not changed.
        /// </summary>
        public void ApplyBlackOut() {
            this.EnsureBitmapSizeMatchesEngineSize();
            using (Graphics PanelGraphics=this.CreateGraphics()) {
                using (SolidBrush BlackBrush=new SolidBrush(Color.Black)) {
                    PanelGraphics.FillRectangle(BlackBrush, new Rectangle(0, 0, this.Bitmap.Width, this.Bitmap.Height));
                    PanelGraphics.DrawImageUnscaled(this.Bitmap, 0, 0);
                }
            }
        }
        
        //End Public Methods
        //{ Script Accessible }
        protected RegionSimplifier NeedsRedrawingArea {
            get {
                return this.fNeedsRedrawingArea;
            }
            set {
                this.fNeedsRedrawingArea = value;
            }
        }
        
        protected int TotalFrameTime {
            get {
                return this.fTotalFrameTime;
            }
            set {
                this.fTotalFrameTime = value;
            }
        }
        
        protected int FrameCount {
            get {
                return this.fFrameCount;
            }
            set {
                this.fFrameCount = value;
            }
        }
        
        public int MaximumFramesPerSecond {
            get {
                return this.fMaximumFramesPerSecond;
            }
            set {
                // Values below 1 are rejected, which keeps MinimumDelayBetweenFrames from dividing
                // by zero.
                if (value < 1) {
                    throw (new SpriteEngineException("MaximumFramesPerSecond cannot be set to a value that is less than 1."));
                }
                this.fMaximumFramesPerSecond = value;
            }
        }
        
        /// <summary>
        /// When enabled, GenerateMouseEvents does not return after the first qualifying sprite, and
        /// keeps examining sprites beneath that need shared events.
        /// </summary>
        public bool SharedMouseEventsEnabled {
            get {
                return this.fSharedMouseEventsEnabled;
            }
            set {
                this.fSharedMouseEventsEnabled = value;
            }
        }
        
        /// <summary>
        /// When true, the idle handler draws nothing, and the host must call Redraw itself.
        /// </summary>
        public bool ManualRedraw {
            get {
                return this.fManualRedraw;
            }
            set {
                this.fManualRedraw = value;
            }
        }
        
        
        //End Script Accessible
        //{ Public Properties }
        public Point LastMousePosition {
            get {
                return this.fLastMousePosition;
            }
        }
        
        public int MaxMultiClickDetectionCount {
            get {
                return this.fMaxMultiClickDetectionCount;
            }
            set {
                this.fMaxMultiClickDetectionCount = value;
            }
        }
        
        public SpriteEngineImageCapturer SpriteEngineImageCapturer {
            get {
                return this.fSpriteEngineImageCapturer;
            }
            set {
                this.fSpriteEngineImageCapturer = value;
            }
        }
        
        
        public DiagnosticDisplayMode DiagnosticDisplayMode {
            get {
                return this.fDiagnosticDisplayMode;
            }
            set {
                this.fDiagnosticDisplayMode = value;
            }
        }
        
        public Color DiagnosticOverlayColor {
            get {
                return this.fDiagnosticOverlayColor;
            }
            set {
                this.fDiagnosticOverlayColor = value;
            }
        }
        
        /// <summary>
        /// When true, the idle handler draws one frame per idle transition and neither posts dummy
        /// messages nor loops.
        /// </summary>
        public bool Reactive {
            get {
                return this.fReactive;
            }
            set {
                this.fReactive = value;
            }
        }
        
        public double FramesPerSecond {
            get {
                return this.fFramesPerSecond;
            }
        }
        
        public int NumberOfFramesUsedToCalculateFramesPerSecond {
            get {
                return this.fNumberOfFramesUsedToCalculateFramesPerSecond;
            }
            set {
                // Zero or negative values are ignored silently, and the previous count remains in
                // effect.
                if (value > 0) {
                    this.fNumberOfFramesUsedToCalculateFramesPerSecond = value;
                }
            }
        }
        
        public bool ForceCompleteRedrawEveryFrame {
            get {
                return this.fForceCompleteRedrawEveryFrame;
            }
            set {
                // begin zap the region simplifier
                if ((value != this.fForceCompleteRedrawEveryFrame)) {
                    this.fForceCompleteRedrawEveryFrame = value;
                    this.InvalidateInternalBitmap();
                    this.Invalidate();
                }
            }
        }
        
        /// <summary>
        /// Chooses how continuous animation is kept going when neither ManualRedraw nor Reactive
        /// applies: posting a message to self when true, or redrawing in a loop while the queue is
        /// empty when false.
        /// </summary>
        public bool PostDummyMessages {
            get {
                return this.fPostDummyMessages;
            }
            set {
                this.fPostDummyMessages = value;
            }
        }
        
        #region Event Management: SpriteEnter [Event]
        /// <summary>
        /// Each event below stores its multicast delegate in a private field through explicit add
        /// and remove accessors. The matching On... method invokes it once with a cloned args
        /// object.
        /// </summary>
        private SpriteEngineMouseEventHandler SpriteEnterHandler;
        
        public event SpriteEngineMouseEventHandler SpriteEnterEvent {
            add {
                this.SpriteEnterHandler = ((SpriteEngineMouseEventHandler) (Delegate.Combine(this.SpriteEnterHandler, value)));
            }
            remove {
                this.SpriteEnterHandler = ((SpriteEngineMouseEventHandler) (Delegate.Remove(this.SpriteEnterHandler, value)));
            }
        }
        #endregion
        
        #region Event Management: SpriteLeave [Event]
        private SpriteEngineMouseEventHandler SpriteLeaveHandler;
        
        public event SpriteEngineMouseEventHandler SpriteLeaveEvent {
            add {
                this.SpriteLeaveHandler = ((SpriteEngineMouseEventHandler) (Delegate.Combine(this.SpriteLeaveHandler, value)));
            }
            remove {
                this.SpriteLeaveHandler = ((SpriteEngineMouseEventHandler) (Delegate.Remove(this.SpriteLeaveHandler, value)));
            }
        }
        #endregion
        
        #region Event Management: SpriteMouseDown [Event]
        private SpriteEngineMouseEventHandler SpriteMouseDownHandler;
        
        public event SpriteEngineMouseEventHandler SpriteMouseDownEvent {
            add {
                this.SpriteMouseDownHandler = ((SpriteEngineMouseEventHandler) (Delegate.Combine(this.SpriteMouseDownHandler, value)));
            }
            remove {
                this.SpriteMouseDownHandler = ((SpriteEngineMouseEventHandler) (Delegate.Remove(this.SpriteMouseDownHandler, value)));
            }
        }
        #endregion
        
        #region Event Management: SpriteMouseUp [Event]
        private SpriteEngineMouseEventHandler SpriteMouseUpHandler;
        
        public event SpriteEngineMouseEventHandler SpriteMouseUpEvent {
            add {
                this.SpriteMouseUpHandler = ((SpriteEngineMouseEventHandler) (Delegate.Combine(this.SpriteMouseUpHandler, value)));
            }
            remove {
                this.SpriteMouseUpHandler = ((SpriteEngineMouseEventHandler) (Delegate.Remove(this.SpriteMouseUpHandler, value)));
            }
        }
        #endregion
        
        #region Event Management: ParentSpriteMouseDown [Event]
        private SpriteEngineMouseEventHandler ParentSpriteMouseDownHandler;
        
        public event SpriteEngineMouseEventHandler ParentSpriteMouseDownEvent {
            add {
                this.ParentSpriteMouseDownHandler = ((SpriteEngineMouseEventHandler) (Delegate.Combine(this.ParentSpriteMouseDownHandler, value)));
            }
            remove {
                this.ParentSpriteMouseDownHandler = ((SpriteEngineMouseEventHandler) (Delegate.Remove(this.ParentSpriteMouseDownHandler, value)));
            }
        }
        #endregion
        
        #region Event Management: ParentSpriteMouseUp [Event]
        private SpriteEngineMouseEventHandler ParentSpriteMouseUpHandler;
        
        public event SpriteEngineMouseEventHandler ParentSpriteMouseUpEvent {
            add {
                this.ParentSpriteMouseUpHandler = ((SpriteEngineMouseEventHandler) (Delegate.Combine(this.ParentSpriteMouseUpHandler, value)));
            }
            remove {
                this.ParentSpriteMouseUpHandler = ((SpriteEngineMouseEventHandler) (Delegate.Remove(this.ParentSpriteMouseUpHandler, value)));
            }
        }
        #endregion
        
        #region Event Management: SpriteClick [Event]
        private SpriteEngineMouseEventHandler SpriteClickHandler;
        
        public event SpriteEngineMouseEventHandler SpriteClickEvent {
            add {
                this.SpriteClickHandler = ((SpriteEngineMouseEventHandler) (Delegate.Combine(this.SpriteClickHandler, value)));
            }
            remove {
                this.SpriteClickHandler = ((SpriteEngineMouseEventHandler) (Delegate.Remove(this.SpriteClickHandler, value)));
            }
        }
        #endregion
        
        #region Event Management: SpriteDoubleClick [Event]
        private SpriteEngineMouseEventHandler SpriteDoubleClickHandler;
        
        public event SpriteEngineMouseEventHandler SpriteDoubleClickEvent {
            add {
                this.SpriteDoubleClickHandler = ((SpriteEngineMouseEventHandler) (Delegate.Combine(this.SpriteDoubleClickHandler, value)));
            }
            remove {
                this.SpriteDoubleClickHandler = ((SpriteEngineMouseEventHandler) (Delegate.Remove(this.SpriteDoubleClickHandler, value)));
            }
        }
        #endregion
        
        #region Event Management: ParentSpriteClick [Event]
        private SpriteEngineMouseEventHandler ParentSpriteClickHandler;
        
        public event SpriteEngineMouseEventHandler ParentSpriteClickEvent {
            add {
                this.ParentSpriteClickHandler = ((SpriteEngineMouseEventHandler) (Delegate.Combine(this.ParentSpriteClickHandler, value)));
            }
            remove {
                this.ParentSpriteClickHandler = ((SpriteEngineMouseEventHandler) (Delegate.Remove(this.ParentSpriteClickHandler, value)));
            }
        }
        #endregion
        
        #region Event Management: ParentSpriteDoubleClick [Event]
        private SpriteEngineMouseEventHandler ParentSpriteDoubleClickHandler;
        
        public event SpriteEngineMouseEventHandler ParentSpriteDoubleClickEvent {
            add {
                this.ParentSpriteDoubleClickHandler = ((SpriteEngineMouseEventHandler) (Delegate.Combine(this.ParentSpriteDoubleClickHandler, value)));
            }
            remove {
                this.ParentSpriteDoubleClickHandler = ((SpriteEngineMouseEventHandler) (Delegate.Remove(this.ParentSpriteDoubleClickHandler, value)));
            }
        }
        #endregion
        
        #region Event Management: SpriteMouseMove [Event]
        private SpriteEngineMouseEventHandler SpriteMouseMoveHandler;
        
        public event SpriteEngineMouseEventHandler SpriteMouseMoveEvent {
            add {
                this.SpriteMouseMoveHandler = ((SpriteEngineMouseEventHandler) (Delegate.Combine(this.SpriteMouseMoveHandler, value)));
            }
            remove {
                this.SpriteMouseMoveHandler = ((SpriteEngineMouseEventHandler) (Delegate.Remove(this.SpriteMouseMoveHandler, value)));
            }
        }
        #endregion
        
        #region Event Management: FramesPerSecondValueUpdated [Event]
        /// <summary>
        /// Raised from Redraw each time the frames-per-second average is recomputed, with empty
        /// event args.
        /// </summary>
        private EventHandler FramesPerSecondValueUpdatedHandler;
        
        public event EventHandler FramesPerSecondValueUpdatedEvent {
            add {
                this.FramesPerSecondValueUpdatedHandler = ((EventHandler) (Delegate.Combine(this.FramesPerSecondValueUpdatedHandler, value)));
            }
            remove {
                this.FramesPerSecondValueUpdatedHandler = ((EventHandler) (Delegate.Remove(this.FramesPerSecondValueUpdatedHandler, value)));
            }
        }
        #endregion
    }
}
