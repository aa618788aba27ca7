/*
 * Runs a full-screen jigsaw puzzle game as one Windows Forms form drawn by a sprite engine, with
 * every position kept in a 1024x768 virtual screen that
 * PositionSpriteEngineOnFormAndRepositionLayers scales onto the engine's bounds. MainForm_Load
 * reads the XML configuration, generates piece images for every menu item at every selectable
 * size, caches the graphics folder listing and loads sounds. It then builds three sprite spaces
 * and layers (background and buttons, puzzle pieces, picture preview) and shows the title screen.
 * The ProgramState field steers Click through the title, menu, game, help, well-done and exit
 * screens, and timers and clicks can both advance them. A drag measures MouseDown, MouseMove and
 * MouseUp from a start point, clamps the piece to configured rectangles and snaps it to the grid
 * cell under the mouse. Each drop either completes the puzzle or hands pieces that share a cell to
 * configured policy lists, which move them at once or add timed events to the engine's timeline.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml;
using static BRITETIX.Delphi;
using static BRITETIX.StringUtilities;
using static BRITETIX.GraphicUtilities;
using BRITETIX.AudiereUtilities;
using BRITETIX.SpriteEngine1;
using BRITETIX.SpriteEngine1.TimelineEvents;
using BRITETIX.GenericTypes;



namespace Jigsaw
{
  /// <summary>
  /// All game state lives in private fields reached through matching properties, and the methods
  /// use the properties, so a change to a property body affects every use.
  /// </summary>
  internal class MainForm : Form
  {
    #region fields
    /// <summary>
    /// Its Tick calls ExitDone; ExitProgram enables it only when at least one exit screen exists
    /// and ExitScreenTimeOut is above zero.
    /// </summary>
    System.Windows.Forms.Timer ExitTimer;
    /// <summary>
    /// PuzzleCompleted sets its interval from WellDoneTimeOut; the Tick and a click on the
    /// background both end in ReturnFromWellDone, which disables the timer first.
    /// </summary>
    System.Windows.Forms.Timer WellDoneTimer;
    /// <summary>
    /// ShowTitle sets its interval from TitleScreenTimeOut and enables it only for a positive
    /// timeout; CloseTitle switches it off, whether the tick or a click reached it.
    /// </summary>
    System.Windows.Forms.Timer CloseTitleTimer;
    // The screens' timeouts from the configuration, in milliseconds; 0 waits for a click.
    int TitleScreenTimeOut = 5000;
    /// <summary>
    /// These keep their initial values unless the configuration names them, and
    /// LoadConfigurationFileReadMilliseconds passes the current value as its fallback, so an
    /// element without a usable Milliseconds attribute also leaves the value unchanged.
    /// </summary>
    int ExitScreenTimeOut = 5000;
    /// <summary>
    /// A zero or negative value leaves WellDoneTimer off, so the well-done screen stays until the
    /// background is clicked.
    /// </summary>
    int WellDoneTimeOut = 100;
    System.ComponentModel.IContainer components;

    /// <summary>
    /// The menu XML is opened afresh on each use: once at load to generate piece images, once to
    /// count pages, and again on every LoadMenuPage call.
    /// </summary>
    string fMenuPagesFilename;
    string fSoundsFolder;
    string fApplicationFolder;
    string fGraphicsFolder;
    string fPuzzlesFolder;

    /// <summary>
    /// Every sprite coordinate, configured rectangle and button position uses this space; only the
    /// engine's Bounds are in form pixels, and GetVirtualSpriteEnginePoint converts mouse points
    /// back into this space. Neither size has a setter.
    /// </summary>
    int fVirtualScreenWidth = 1024;
    int fVirtualScreenHeight = 768;
    /// <summary>
    /// One generator serves background choice, piece placement, the fling policy and random move
    /// directions.
    /// </summary>
    Random fRandom = new Random();

    /// <summary>
    /// Click tests this first, so the same click means close title, next help page, exit, or a
    /// button press depending on its value.
    /// </summary>
    ProgramState fProgramState;
    /// <summary>
    /// ShowHelp copies the current state, background list and index into these before loading the
    /// help screens, and ReturnFromHelp restores them, so help opened from the menu or a game
    /// returns to the same screen.
    /// </summary>
    ProgramState fAfterHelpState;
    List<string> fAfterHelpBackgroundList;
    int fAfterHelpBackgroundListIndex;
    /// <summary>
    /// Holds the background-space sprites that were visible when help opened; only these are shown
    /// again on return, so sprites hidden before help stay hidden.
    /// </summary>
    List<Sprite> fAfterHelpReshowList = new List<Sprite>();
    /// <summary>
    /// PuzzleCompleted stores the game backdrop in use here, and ReturnFromWellDone loads it back.
    /// </summary>
    List<string> fAfterPuzzleCompletedBackgroundList;
    int fAfterPuzzleCompletedBackgroundListIndex;

    SpriteEngine fSpriteEngine;
    Timeline fTimeline;
    /// <summary>
    /// Configured rectangles in virtual coordinates: the first bounds the scaled puzzle image and
    /// contains the locking surface, the second is the game layer's sprite-space area and the clamp
    /// while dragging, and the third bounds dropped pieces and random layout positions.
    /// </summary>
    Rectangle fScreenAreaOccupiedByCompletedPuzzle;
    Rectangle fPuzzlePieceClippingArea;
    Rectangle fScreenAreaLimitingPuzzlePieces;
    /// <summary>
    /// When true, MouseMove skips the clipping-area clamp, so a dragged piece follows the mouse
    /// freely until MouseUp clamps it.
    /// </summary>
    bool fJigsawPieceClippingDuringDraggingEnabled;
    bool fFullScreenEnabled;
    /// <summary>
    /// Filled in configuration order; the frame index of NumberOfPiecesSprite selects an entry, so
    /// the "number of pieces" strip is split into exactly this many frames and frame i must picture
    /// size i.
    /// </summary>
    List<Size> fUserSelectablePuzzleSizes = new List<Size>();

    /// <summary>
    /// Kept in this order in the engine: the background space (index 0) holds the background, all
    /// buttons and menu items, the game space holds the locking surface and pieces, and the
    /// over-everything space holds the picture preview.
    /// </summary>
    SpriteSpace fBackgroundSpriteSpace;
    SpriteSpace fGameSpriteSpace;
    SpriteSpace fOverEverythingSpriteSpace;
    Layer fBackgroundLayer;
    Layer fGameLayer;
    Layer fOverEverythingLayer;

    /// <summary>
    /// A half-transparent grey by default; a configured alpha of 0 makes CreateLockingSurfaceSprite
    /// hide the locking surface.
    /// </summary>
    Color fLockingAreaColor = Color.FromArgb(192, 192, 192, 192);
    /// <summary>
    /// Fill colour of SolidSprite, which covers the whole virtual screen behind the preview
    /// picture.
    /// </summary>
    Color fShowingPictureBackgroundColor = Color.Black;

    /// <summary>
    /// Filled at load by FillScreenList from numbered graphics files such as "Title 1", "Title 2";
    /// only the exit list may stay empty.
    /// </summary>
    List<string> fTitleScreens = new List<string>();
    List<string> fExitScreens = new List<string>();
    List<string> fMenuScreens = new List<string>();
    List<string> fGameBackdropScreens = new List<string>();
    List<string> fHelpScreens = new List<string>();
    List<string> fWellDoneScreens = new List<string>();

    /// <summary>
    /// The one sprite covering the whole virtual screen; each screen change swaps the image in its
    /// single frame instead of creating a new sprite.
    /// </summary>
    StandardSprite fBackgroundSprite;
    SpriteFrame fBackgroundSpriteFrame;
    /// <summary>
    /// Every LoadBackgroundFromList call records its list and index here; the page buttons step
    /// through this list, and ShowHelp and PuzzleCompleted copy it before replacing it.
    /// </summary>
    List<string> fLastUsedBackgroundList;
    int fLastUsedBackgroundListIndex;
    /// <summary>
    /// Groups let the menu controls and the in-game controls be hidden or shown with one call.
    /// </summary>
    SpriteGroup fMenuButtons = new SpriteGroup();
    SpriteGroup fInGameButtons = new SpriteGroup();
    /// <summary>
    /// Bare file names of the graphics folder, taken once at load and searched by every
    /// GetGraphicsFilename call.
    /// </summary>
    string[] fFilesInGraphicsFolder;
    /// <summary>
    /// Zero-based index of the current menu page; MenuPageCount comes from counting Page elements
    /// in the menu XML.
    /// </summary>
    int fMenuPageIndex;
    int fMenuPageCount;
    /// <summary>
    /// Frames for the current page's thumbnails, disposed together whenever RemoveMenuItems runs.
    /// </summary>
    DisposingList<SpriteFrame> fMenuItemSpriteFrames = new DisposingList<SpriteFrame>();
    /// <summary>
    /// Thumbnail buttons of the current page; Click tests membership here to start a puzzle.
    /// </summary>
    List<Sprite> fMenuItemSprites = new List<Sprite>();
    /// <summary>
    /// Piece frames in row order (all of row 0, then row 1, and so on), the order
    /// CreateJigsawPieceSpritesAndAttachRelevantSpriteFrames reads them by running index.
    /// </summary>
    DisposingList<SpriteFrame> fJigsawPiecesFrames = new DisposingList<SpriteFrame>();

    /// <summary>
    /// Fills LockingPuzzleSurfaceRectangle behind the pieces; it stays in the game space even when
    /// invisible, and its position bounds the occupied-space checks and the random layout strips.
    /// </summary>
    StandardSprite fLockingSurfaceSprite;
    SpriteFrame fLockingSurfaceSpriteFrame;
    /// <summary>
    /// Wraps the unscaled puzzle bitmap; shared by the preview sprite and, when used, the
    /// completed-puzzle sprite.
    /// </summary>
    SpriteFrame fPreviewPictureSpriteFrame;

    ButtonSprite fPreviousPageButton;
    ButtonSprite fNextPageButton;
    ButtonSprite fLessPiecesButton;
    ButtonSprite fMorePiecesButton;
    StandardSprite fNumberOfPiecesSprite;
    ButtonSprite fMenuHelpButton;
    ButtonSprite fMenuExitButton;
    ButtonSprite fInGameHelpButton;
    ButtonSprite fNewButton;
    ButtonSprite fPictureButton;
    ButtonSprite fInGameExitButton;
    /// <summary>
    /// Stays null when no "return from preview" graphic exists; Click then closes the preview on a
    /// click on the picture or its backdrop.
    /// </summary>
    ButtonSprite fReturnFromPreviewButton;
    SolidColorSprite fSolidSprite;
    StandardSprite fPreviewPictureSprite;
    /// <summary>
    /// Created only when CompletedPuzzleComposedOfIndividualPieces is false; it shows the whole
    /// picture over the locking surface once the puzzle is done.
    /// </summary>
    StandardSprite fCompletedPuzzleSprite;

    FrameSet fPreviousPageButtonFrameSet;
    FrameSet fNextPageButtonFrameSet;
    FrameSet fLessPiecesButtonFrameSet;
    FrameSet fMorePiecesButtonFrameSet;
    FrameSet fNumberOfPiecesFrameSet;
    FrameSet fMenuHelpButtonFrameSet;
    FrameSet fMenuExitButtonFrameSet;
    FrameSet fInGameHelpButtonFrameSet;
    FrameSet fNewButtonFrameSet;
    FrameSet fPictureButtonFrameSet;
    FrameSet fInGameExitButtonFrameSet;
    FrameSet fReturnFromPreviewButtonFrameSet;

    /// <summary>
    /// Null except during a drag; MouseDown sets it and MouseUp clears it.
    /// </summary>
    Sprite fPieceWeAreDragging;
    /// <summary>
    /// Both in virtual coordinates; each mouse event places the piece at the start position plus
    /// the total mouse offset, so no error builds up across events.
    /// </summary>
    PointF fPieceDragStartMouseXY;
    PointF fPieceDragStartPieceXY;
    /// <summary>
    /// PlayJigsaw disposes and replaces it for each new puzzle.
    /// </summary>
    Bitmap fCurrentPuzzleBitmapUnscaled;
    /// <summary>
    /// Area where pieces snap and where a finished piece must lie; its size is the on-screen puzzle
    /// size.
    /// </summary>
    Rectangle fLockingPuzzleSurfaceRectangle;
    int fNumberOfPiecesHighInCurrentPuzzle;
    int fNumberOfPiecesWideInCurrentPuzzle;
    /// <summary>
    /// Set in PlayJigsaw from the locking rectangle; snapping, completion checks, clamps and layout
    /// all place a piece sprite's top-left one lug size up and left of the piece body.
    /// </summary>
    int fLugSizeInCurrentPuzzle;
    Size fPieceSizeInCurrentPuzzle;
    /// <summary>
    /// Piece body plus one lug size on every side.
    /// </summary>
    Size fPieceSizePlusBordersInCurrentPuzzle;

    /// <summary>
    /// Virtual-screen positions from the configuration; PositionInGameButtons applies the first
    /// four each time a puzzle starts.
    /// </summary>
    Point fInGameHelpButtonPosition;
    Point fNewButtonPosition;
    Point fPictureButtonPosition;
    Point fInGameExitButtonPosition;
    Point fReturnFromPreviewButtonPosition;
    /// <summary>
    /// Menu background index saved when a puzzle starts, so NewPuzzle goes back to the same menu
    /// screen.
    /// </summary>
    int fPreservedMenuBackgroundIndex;

    SoundStore fSounds = new SoundStore();
    /// <summary>
    /// When false, LoadSounds is skipped at startup.
    /// </summary>
    bool fSoundEnabled = true;
    /// <summary>
    /// When false, CloseTitle stops the title sound as the menu appears.
    /// </summary>
    bool fTitleSoundPlaysToEndEnabled = true;
    string fDropPieceSoundFilename;
    /// <summary>
    /// Selects which of the two clamps LimitNewPositionForJigsawPiece applies.
    /// </summary>
    bool fLugsMustRemainInLimitedArea = false;
    /// <summary>
    /// When false, the finished puzzle is shown as one picture sprite and the pieces are hidden.
    /// </summary>
    bool fCompletedPuzzleComposedOfIndividualPieces = true;
    /// <summary>
    /// Lower-case instructions from the configuration's OccupiedSpacePolicy element, run in order
    /// on the dropped piece and on each piece already in its cell.
    /// </summary>
    List<string> fOccupiedSpacePolicyForDroppedPiece = new List<string>();
    List<string> fOccupiedSpacePolicyForOccupyingPiece = new List<string>();
    /// <summary>
    /// Lower-cased button names whose click sound is suppressed; ButtonUsesClickSound lower-cases
    /// the name it checks, so matching ignores case.
    /// </summary>
    List<string> fPreventButtonClickSoundsList = new List<string>();
    #endregion fields

    #region constructor
    /// <summary>
    /// All game setup waits for the Load event; the constructor only builds the designer parts.
    /// </summary>
    public MainForm()
    {
      InitializeComponent();
    }



    /// <summary>
    /// The three timers are created in the components container, so disposing the container
    /// disposes them; the 5000 intervals here are replaced when ShowTitle or ExitProgram use a
    /// positive configured timeout, and SetScreenMode replaces the client size.
    /// </summary>
    void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
      this.CloseTitleTimer = new System.Windows.Forms.Timer(this.components);
      this.WellDoneTimer = new System.Windows.Forms.Timer(this.components);
      this.ExitTimer = new System.Windows.Forms.Timer(this.components);
      this.SuspendLayout();
      //
      // CloseTitleTimer
      //
      this.CloseTitleTimer.Interval = 5000;
      this.CloseTitleTimer.Tick += new System.EventHandler(this.CloseTitleTimer_Tick);
      //
      // WellDoneTimer
      //
      this.WellDoneTimer.Tick += new System.EventHandler(this.WellDoneTimer_Tick);
      //
      // ExitTimer
      //
      this.ExitTimer.Interval = 5000;
      this.ExitTimer.Tick += new System.EventHandler(this.ExitTimer_Tick);
      //
      // MainForm
      //
      this.ClientSize = new System.Drawing.Size(960, 489);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "MainForm";
      this.Text = "Jigsaw";
      this.Resize += new System.EventHandler(this.MainForm_Resize);
      this.ResizeEnd += new System.EventHandler(this.MainForm_ResizeEnd);
      this.Load += new System.EventHandler(this.MainForm_Load);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
      this.ResumeLayout(false);
    }



    /// <summary>
    /// When disposing, frees the timers, piece frames, background frame, thumbnail frames, preview
    /// and locking-surface frames and the sound store before the base form's own disposal.
    /// </summary>
    protected override void Dispose(bool aDisposing)
    {
      if (aDisposing)
      {
        if (components != null)
          components.Dispose();

        // Empties the game sprite space before disposing the piece frames, so no piece sprite is
        // left holding one.
        ClearJigsawPieceSpriteFrames();
        BackgroundSpriteFrame.Dispose();
        MenuItemSpriteFrames.DisposeOfAllDisposableItemsAndRemoveThemFromList();
        ClearPreviewPictureSpriteFrame();
        ClearLockingSurfaceSpriteFrame();
        Sounds.Dispose();
      }
      base.Dispose(aDisposing);
    }
    #endregion constructor

    #region Events
    /// <summary>
    /// Ticks and clicks both go to CloseTitle, whose state test makes the second of the two do
    /// nothing.
    /// </summary>
    void CloseTitleTimer_Tick(object sender, EventArgs e)
    {
      CloseTitle();
    }



    void ExitTimer_Tick(object sender, EventArgs e)
    {
      ExitDone();
    }



    /// <summary>
    /// ReturnFromWellDone only disables the timer if a click already left the well-done state.
    /// </summary>
    void WellDoneTimer_Tick(object sender, EventArgs e)
    {
      ReturnFromWellDone();
    }



    /// <summary>
    /// Resize keeps the letterboxed engine and layers fitted while the window changes size;
    /// ResizeEnd refits once more when a resize drag ends.
    /// </summary>
    void MainForm_Resize(object sender, EventArgs e)
    {
      PositionSpriteEngineOnFormAndRepositionLayers();
    }



    void MainForm_ResizeEnd(object sender, EventArgs e)
    {
      PositionSpriteEngineOnFormAndRepositionLayers();
    }



    /// <summary>
    /// Runs the whole startup in a fixed order, each step relying on the ones before it.
    /// </summary>
    void MainForm_Load(object sender, EventArgs e)
    {
      fApplicationFolder = Path.GetDirectoryName(Application.ExecutablePath);
      fGraphicsFolder = Path.Combine(fApplicationFolder, "Graphics");
      fPuzzlesFolder = Path.Combine(fGraphicsFolder, "Puzzles");
      fSoundsFolder = Path.Combine(fApplicationFolder, "Sounds");
      fMenuPagesFilename = Path.Combine(fApplicationFolder, "menu pages.xml");

      // Comes first: the configured sizes feed piece generation and the number-of-pieces strip,
      // and the rectangles feed layer positioning.
      LoadConfigurationFile();
      // Generates piece images for each menu item at each selectable size; folders that already
      // exist are skipped, so later startups only do work for new puzzles or sizes.
      CreateAndSavePieceImages();

      // Must precede LoadSpriteFrames and FillScreenLists, whose filename lookups search only this
      // cached list.
      FindFilesInGraphicsFolder();

      if (SoundEnabled)
        LoadSounds();

      // Setting Parent puts the engine on the form; its Bounds come from the positioning call
      // below.
      SpriteEngine = new SpriteEngine();

      SpriteEngine.Parent = this;
      // The first timeline is kept in Timeline and receives every animation event the
      // occupied-space policies add.
      SpriteEngine.AddTimeline(false);

      Timeline = SpriteEngine.Timelines[0];
      SpriteEngine.DiagnosticDisplayMode = DiagnosticDisplayMode.NormalDisplay;

      // Spaces must exist first, because CreateSpriteEngineLayers attaches the game and
      // over-everything spaces to their layers.
      CreateSpriteSpaces();
      CreateSpriteEngineLayers();

      // Needs all three layers, since it sets the sprite-space and display areas of each.
      PositionSpriteEngineOnFormAndRepositionLayers();
      // Frame sets load before CreateSprites attaches them, and the optional return-from-preview
      // button is only made when its frame set loaded.
      LoadSpriteFrames();
      CreateSprites();
      SpriteEngine.Focus();

      // Throws when the first numbered file of a required screen type is missing, and the
      // exception leaves MainForm_Load.
      FillScreenLists();

      // The drag handlers convert the engine point each event carries into virtual coordinates.
      SpriteEngine.SpriteClickEvent += Click;
      SpriteEngine.SpriteMouseDownEvent += MouseDown;
      SpriteEngine.SpriteMouseUpEvent += MouseUp;
      SpriteEngine.SpriteMouseMoveEvent += MouseMove;

      // Sets MenuPageCount for page-button wrapping; ShowFirstMenuPage loads the first page later.
      CountMenuPages();

      BackColor = Color.Black;
      // Changing Bounds raises Resize, which refits the engine to the new client area.
      SetScreenMode(FullScreenEnabled);
      ShowTitle();

      // Hooked last, once every sprite the idle handler touches exists.
      Application.Idle += ApplicationIdle;
    }



    void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Stops anything still playing before the Idle handler is unhooked below.
      Sounds.StopAll();

      // make sure this event no longer points to an object that no longer exists
      Application.Idle -= ApplicationIdle;
    }
    #endregion events

    #region methods
    /// <summary>
    /// Runs whenever the message queue empties, keeping the More and Less buttons' enabled states
    /// in step with the pieces selector without each click updating them.
    /// </summary>
    public void ApplicationIdle(object sender, EventArgs e)
    {
      UpdateButtonEnabledStates();
    }



    /// <summary>
    /// Letterboxes the virtual screen in the client area: the engine takes the size
    /// AspectRatioWithinBounds fits and is centred by half the leftover width and height, so a
    /// 1920x1080 client with a 1440x1080 fit gives offsets 240 and 0. The background and
    /// over-everything layers map the whole virtual screen onto the engine, while the game layer
    /// maps only PuzzlePieceClippingArea onto the matching scaled region.
    /// </summary>
    public void PositionSpriteEngineOnFormAndRepositionLayers()
    {
      Rectangle R;
      int SmallestFittingWidth;
      int SmallestFittingHeight;

      AspectRatioWithinBounds(VirtualScreenWidth, VirtualScreenHeight, ClientRectangle.Width, ClientRectangle.Height, out SmallestFittingWidth, out SmallestFittingHeight);

      int HalfWidthDifference = (ClientRectangle.Width - SmallestFittingWidth) / 2;
      int HalfHeightDifference = (ClientRectangle.Height - SmallestFittingHeight) / 2;
      R = new Rectangle(HalfWidthDifference, HalfHeightDifference, SmallestFittingWidth, SmallestFittingHeight);
      SpriteEngine.Bounds = R;

      BackgroundLayer.SetSpriteSpaceArea(new RectangleF(0, 0, VirtualScreenWidth, VirtualScreenHeight));
      BackgroundLayer.SetDisplayArea(new RectangleF(0, 0, SpriteEngine.Width, SpriteEngine.Height));

      GameLayer.SetSpriteSpaceArea(PuzzlePieceClippingArea);
      GameLayer.SetDisplayArea(VirtualScreenRectangleFToSpriteEngineRectangleF(PuzzlePieceClippingArea));

      OverEverythingLayer.SetSpriteSpaceArea(new RectangleF(0, 0, VirtualScreenWidth, VirtualScreenHeight));
      OverEverythingLayer.SetDisplayArea(new RectangleF(0, 0, SpriteEngine.Width, SpriteEngine.Height));
    }



    /// <summary>
    /// Space 0 already exists in the engine and becomes the background space; AddSpriteSpace
    /// returns the index of each added space.
    /// </summary>
    public void CreateSpriteSpaces()
    {
      BackgroundSpriteSpace = SpriteEngine.SpriteSpaces[0];

      int i = SpriteEngine.AddSpriteSpace();
      GameSpriteSpace = SpriteEngine.SpriteSpaces[i];

      i = SpriteEngine.AddSpriteSpace();
      OverEverythingSpriteSpace = SpriteEngine.SpriteSpaces[i];
    }



    /// <summary>
    /// Layer 0 already exists and is kept with space 0; the over-everything layer starts hidden and
    /// is shown only while the picture preview is open.
    /// </summary>
    public void CreateSpriteEngineLayers()
    {
      BackgroundLayer = SpriteEngine.Layers[0];

      int i = SpriteEngine.AddLayer();
      GameLayer = SpriteEngine.Layers[i];
      GameLayer.SpriteSpace = GameSpriteSpace;

      i = SpriteEngine.AddLayer();
      OverEverythingLayer = SpriteEngine.Layers[i];
      OverEverythingLayer.SpriteSpace = OverEverythingSpriteSpace;
      OverEverythingLayer.Hide();
    }



    /// <summary>
    /// Standard buttons use three-frame strips, the Less and More buttons four to match
    /// SetIndexesForUpOverMouseDownAndDisabled in CreateSprites, and the number-of-pieces strip one
    /// frame per selectable size; passing true makes a missing required graphic throw.
    /// </summary>
    public void LoadSpriteFrames()
    {
      // Background.
      BackgroundSpriteFrame = new SpriteFrame();


      // Menu buttons.
      PreviousPageButtonFrameSet = new FrameSet();
      NextPageButtonFrameSet = new FrameSet();
      LessPiecesButtonFrameSet = new FrameSet();
      MorePiecesButtonFrameSet = new FrameSet();
      NumberOfPiecesFrameSet = new FrameSet();
      MenuHelpButtonFrameSet = new FrameSet();
      MenuExitButtonFrameSet = new FrameSet();
      PreviousPageButtonFrameSet.LoadHorizontalStripFromFile(GetGraphicsFilename("previous menu page button", true), 3, false);
      NextPageButtonFrameSet.LoadHorizontalStripFromFile(GetGraphicsFilename("next menu page button", true), 3, false);
      LessPiecesButtonFrameSet.LoadHorizontalStripFromFile(GetGraphicsFilename("less pieces button", true), 4, false);
      MorePiecesButtonFrameSet.LoadHorizontalStripFromFile(GetGraphicsFilename("more pieces button", true), 4, false);
      NumberOfPiecesFrameSet.LoadHorizontalStripFromFile(GetGraphicsFilename("number of pieces", true), UserSelectablePuzzleSizes.Count, false);
      MenuHelpButtonFrameSet.LoadHorizontalStripFromFile(GetGraphicsFilename("menu help button", true), 3, false);
      MenuExitButtonFrameSet.LoadHorizontalStripFromFile(GetGraphicsFilename("menu exit button", true), 3, false);


      // In-game buttons.
      InGameHelpButtonFrameSet = new FrameSet();
      NewButtonFrameSet = new FrameSet();
      PictureButtonFrameSet = new FrameSet();
      InGameExitButtonFrameSet = new FrameSet();
      InGameHelpButtonFrameSet.LoadHorizontalStripFromFile(GetGraphicsFilename("in-game help button", true), 3, false);
      NewButtonFrameSet.LoadHorizontalStripFromFile(GetGraphicsFilename("new button", true), 3, false);
      PictureButtonFrameSet.LoadHorizontalStripFromFile(GetGraphicsFilename("picture button", true), 3, false);
      InGameExitButtonFrameSet.LoadHorizontalStripFromFile(GetGraphicsFilename("in-game exit button", true), 3, false);

      // "Return From Preview" button.
      string s = GetGraphicsFilename("return from preview button", false);
      // GetGraphicsFilename returns "" for a missing optional graphic, which leaves the frame set
      // null so CreateSprites skips the button.
      if (s != "")
      {
        ReturnFromPreviewButtonFrameSet = new FrameSet();
        ReturnFromPreviewButtonFrameSet.LoadHorizontalStripFromFile(s, 3, false);
      }
    }



    /// <summary>
    /// Adds both the .wav and the .ogg files from the sounds folder.
    /// </summary>
    public void LoadSounds()
    {
      Sounds.AddFromFolder(SoundsFolder, "*.wav");
      Sounds.AddFromFolder(SoundsFolder, "*.ogg");
    }



    /// <summary>
    /// Every menu and in-game control starts hidden in the background space; menu controls are
    /// positioned and shown by each page's XML, and in-game controls by PositionInGameButtons when
    /// a puzzle starts.
    /// </summary>
    public void CreateSprites()
    {
      // The background Sprite that shows the background image(s) (title, menu, help, etc.).
      BackgroundSprite = new StandardSprite(BackgroundSpriteSpace);
      // Covers the whole virtual screen; Click's well-done branch reacts only to clicks on this
      // sprite.
      BackgroundSprite.X = 0;
      BackgroundSprite.Y = 0;
      BackgroundSprite.Width = VirtualScreenWidth;
      BackgroundSprite.Height = VirtualScreenHeight;
      BackgroundSprite.Name = "The background";
      BackgroundSprite.Frame1 = BackgroundSpriteFrame;


      // The background sprite is the first sprite in the BackgroundSpriteSpace sprite space (the bottom row).


      // Menu buttons.
      PreviousPageButton = new ButtonSprite();
      PreviousPageButton.SetFrameSet(PreviousPageButtonFrameSet, true);
      MenuButtons.Add(PreviousPageButton);      // SpriteGroup FMenuButtons will own/dispose the sprite - we're not responsible.
      PreviousPageButton.Hide();
      BackgroundSpriteSpace.Add(PreviousPageButton);

      NextPageButton = new ButtonSprite();
      NextPageButton.SetFrameSet(NextPageButtonFrameSet, true);
      MenuButtons.Add(NextPageButton);       // as above
      NextPageButton.Hide();
      BackgroundSpriteSpace.Add(NextPageButton);

      LessPiecesButton = new ButtonSprite();
      LessPiecesButton.SetFrameSet(LessPiecesButtonFrameSet, true);
      LessPiecesButton.SetIndexesForUpOverMouseDownAndDisabled();      // to make this with 4 frames
      MenuButtons.Add(LessPiecesButton);       // as above
      LessPiecesButton.Hide();
      BackgroundSpriteSpace.Add(LessPiecesButton);

      MorePiecesButton = new ButtonSprite();
      MorePiecesButton.SetFrameSet(MorePiecesButtonFrameSet, true);
      MorePiecesButton.SetIndexesForUpOverMouseDownAndDisabled();      // to make this with 4 frames
      MenuButtons.Add(MorePiecesButton);       // as above
      MorePiecesButton.Hide();
      BackgroundSpriteSpace.Add(MorePiecesButton);

      // Not a button, but grouped with the menu buttons so it hides and shows with them; its
      // current frame index is the selected puzzle size.
      NumberOfPiecesSprite = new StandardSprite();
      NumberOfPiecesSprite.SetFrameSet(NumberOfPiecesFrameSet, true);
      MenuButtons.Add(NumberOfPiecesSprite);    // as above
      NumberOfPiecesSprite.Hide();
      BackgroundSpriteSpace.Add(NumberOfPiecesSprite);

      MenuHelpButton = new ButtonSprite();
      MenuHelpButton.SetFrameSet(MenuHelpButtonFrameSet, true);
      MenuButtons.Add(MenuHelpButton);       // as above
      MenuHelpButton.Hide();
      BackgroundSpriteSpace.Add(MenuHelpButton);

      MenuExitButton = new ButtonSprite();
      MenuExitButton.SetFrameSet(MenuExitButtonFrameSet, true);
      MenuButtons.Add(MenuExitButton);       // as above
      MenuExitButton.Hide();
      BackgroundSpriteSpace.Add(MenuExitButton);


      // In-game buttons.
      InGameHelpButton = new ButtonSprite();
      InGameHelpButton.SetFrameSet(InGameHelpButtonFrameSet, true);
      InGameButtons.Add(InGameHelpButton);      // SpriteGroup FInGameButtons will own/dispose the sprite - we're not responsible.
      InGameHelpButton.Hide();
      BackgroundSpriteSpace.Add(InGameHelpButton);

      NewButton = new ButtonSprite();
      NewButton.SetFrameSet(NewButtonFrameSet, true);
      InGameButtons.Add(NewButton);       // as above
      NewButton.Hide();
      BackgroundSpriteSpace.Add(NewButton);

      PictureButton = new ButtonSprite();
      PictureButton.SetFrameSet(PictureButtonFrameSet, true);
      InGameButtons.Add(PictureButton);       // as above
      PictureButton.Hide();
      BackgroundSpriteSpace.Add(PictureButton);

      InGameExitButton = new ButtonSprite();
      InGameExitButton.SetFrameSet(InGameExitButtonFrameSet, true);
      InGameButtons.Add(InGameExitButton);       // as above
      InGameExitButton.Hide();
      BackgroundSpriteSpace.Add(InGameExitButton);


      // OverEverythingSpriteSpace sprites.
      SolidSprite = new SolidColorSprite();
      // Covers the whole virtual screen in the over-everything space, hiding the game while the
      // preview is open.
      SolidSprite.Color = ShowingPictureBackgroundColor;
      OverEverythingSpriteSpace.Add(SolidSprite);
      SolidSprite.X = 0;
      SolidSprite.Y = 0;
      SolidSprite.Width = VirtualScreenWidth;
      SolidSprite.Height = VirtualScreenHeight;


      // Its frame and size are set per puzzle by PlayJigsaw and SetPreviewPictureSize.
      PreviewPictureSprite = new StandardSprite();
      OverEverythingSpriteSpace.Add(PreviewPictureSprite);


      if (ReturnFromPreviewButtonFrameSet != null)
      {
        ReturnFromPreviewButton = new ButtonSprite();
        ReturnFromPreviewButton.SetFrameSet(ReturnFromPreviewButtonFrameSet, true);
        OverEverythingSpriteSpace.Add(ReturnFromPreviewButton);
        ReturnFromPreviewButton.Hide();
        // Uses the position LoadConfigurationFile read earlier.
        ReturnFromPreviewButton.XY = ReturnFromPreviewButtonPosition;
      }
    }



    public void FindFilesInGraphicsFolder()
    {
      // Read only here at load, so graphics added to the folder while running are not found.
      FilesInGraphicsFolder = Directory.GetFiles(GraphicsFolder);

      // Convert FilesInGraphicsFolder entries to filename only, or GraphicsFileExistsInGraphicsFolder() will say the file exists
      // only if the pattern matches the first part of the files path.
      for (int i = 0; i <= FilesInGraphicsFolder.Length - 1; i++)
        FilesInGraphicsFolder[i] = Path.GetFileName(FilesInGraphicsFolder[i]);
    }



    /// <summary>
    /// Only the exit list may be empty; with no exit screens ExitProgram quits at once.
    /// </summary>
    public void FillScreenLists()
    {
      FillScreenList(TitleScreens, "Title", true);
      FillScreenList(ExitScreens, "Exit", false);
      FillScreenList(MenuScreens, "Menu", true);
      FillScreenList(GameBackdropScreens, "Game Backdrop", true);
      FillScreenList(HelpScreens, "Help", true);
      FillScreenList(WellDoneScreens, "Well Done", true);
    }



    /// <summary>
    /// Collects "Prefix 1", "Prefix 2" and so on, stopping at the first missing number: with "Help
    /// 1", "Help 2" and "Help 4" present, the list holds two entries. The list is cleared first, so
    /// a second call replaces its contents.
    /// </summary>
    public void FillScreenList(List<string> AList, string Prefix, bool ErrorIfNoScreensFound)
    {
      AList.Clear();

      int i = 1;
      while (true)
      {
        string FilenameWithoutExtension = Prefix + " " + i.ToString();
        string Filename = GetGraphicsFilename(FilenameWithoutExtension, false);
        if (Filename == "")
        {
          if ((i == 1) && ErrorIfNoScreensFound)
            throw new Exception(@"No graphic file found matching pattern """ + FilenameWithoutExtension + @".*""");
          break;
        }
        AList.Add(Filename);
        ++i;
      }
    }



    /// <summary>
    /// Index must be within the list, so an empty list throws here; callers facing a list that may
    /// be empty go through LoadRandomBackgroundFromList.
    /// </summary>
    public void LoadBackgroundFromList(List<string> AList, int Index)
    {
      string s = AList[Index];
      BackgroundSpriteFrame.LoadLaterFromFileIfNeeded(s);
      BackgroundSprite.Invalidate(true);

      // Save the last used list and index so we can turn back to the
      // user if they 'Close' the help.
      LastUsedBackgroundList = AList;
      LastUsedBackgroundListIndex = Index;
    }



    public void LoadRandomBackgroundFromList(List<string> AList)
    {
      if (AList.Count > 0)
      {
        // The upper bound is exclusive, so indexes run from 0 to Count - 1; an empty list leaves
        // the current background and the recorded list and index as they were.
        int i = Random.Next(0, AList.Count);
        LoadBackgroundFromList(AList, i);
      }
    }



    public void LoadNextBackgroundInTheSequence()
    {
      // Wraps: with three entries, index 2 moves to 0.
      int i = LastUsedBackgroundListIndex + 1;
      if (i >= LastUsedBackgroundList.Count)
        i = 0;

      LoadBackgroundFromList(LastUsedBackgroundList, i);
    }



    public void LoadPreviousBackgroundInTheSequence()
    {
      // Wraps: index 0 moves to the last entry.
      int i = LastUsedBackgroundListIndex - 1;
      if (i < 0)
        i = LastUsedBackgroundList.Count - 1;

      LoadBackgroundFromList(LastUsedBackgroundList, i);
    }



    // Return true if we managed to load the next one, else false.
    public bool LoadNextBackgroundButDontWrapBackToFirstOne()
    {
      // Drives help paging: with three help screens, clicks on the first two advance, and the
      // click on the third returns false so Click calls ReturnFromHelp.
      int i = LastUsedBackgroundListIndex + 1;
      bool Result = i < LastUsedBackgroundList.Count;
      if (Result)
        LoadBackgroundFromList(LastUsedBackgroundList, i);

      return Result;
    }



    /// <summary>
    /// Checks run in a set order: title, help and exit states act on any click whatever the sprite,
    /// then the buttons are compared by reference, then the preview, and last the menu thumbnails.
    /// Each branch returns, so one click triggers one action.
    /// </summary>
    public void Click(object Sender, SpriteEngineMouseEventArgs Args)
    {
      if (ProgramState == ProgramState.Title)
      {
        CloseTitle();
        return;
      }


      if (ProgramState == ProgramState.Help)
      {
        if (!LoadNextBackgroundButDontWrapBackToFirstOne())
          ReturnFromHelp();

        return;
      }


      if (ProgramState == ProgramState.Exit)
      {
        ExitDone();
        return;
      }


      // Only clicks on the background end the well-done screen; other clicks fall through to the
      // button checks.
      if ((ProgramState == ProgramState.WellDone) && (Args.Sprite == BackgroundSprite))
      {
        ReturnFromWellDone();
        return;
      }


      if (Args.Sprite == PreviousPageButton)
      {
        if (ButtonUsesClickSound("previous page"))
          Sounds.Play("button click");

        // Wraps: with four pages, page 0 goes to page 3. The background also steps back one in the
        // last used list, wrapping on that list's own count.
        --MenuPageIndex;
        if (MenuPageIndex < 0)
          MenuPageIndex = MenuPageCount - 1;

        LoadMenuPage();
        LoadPreviousBackgroundInTheSequence();
        return;
      }


      if (Args.Sprite == NextPageButton)
      {
        if (ButtonUsesClickSound("next page"))
          Sounds.Play("button click");

        // Needs MenuPageCount above zero; with four pages, page 3 goes to page 0.
        MenuPageIndex = (MenuPageIndex + 1) % MenuPageCount;
        LoadMenuPage();
        LoadNextBackgroundInTheSequence();
        return;
      }


      if (Args.Sprite == MorePiecesButton)
      {
        if (ButtonUsesClickSound("more pieces"))
          Sounds.Play("button click");

        // Stops at the last frame, the last configured size, where UpdateButtonEnabledStates
        // disables the button.
        if (NumberOfPiecesSprite.FrameIndex1 < NumberOfPiecesFrameSet.FrameCount - 1)
          NumberOfPiecesSprite.FrameIndex1 = NumberOfPiecesSprite.FrameIndex1 + 1;
        return;
      }


      if (Args.Sprite == LessPiecesButton)
      {
        if (ButtonUsesClickSound("less pieces"))
          Sounds.Play("button click");

        // Stops at frame 0, the first configured size.
        if (NumberOfPiecesSprite.FrameIndex1 > 0)
          NumberOfPiecesSprite.FrameIndex1 = NumberOfPiecesSprite.FrameIndex1 - 1;
        return;
      }


      if (Args.Sprite == MenuHelpButton)
      {
        if (ButtonUsesClickSound("menu help"))
          Sounds.Play("button click");

        ShowHelp();
        return;
      }


      if (Args.Sprite == InGameHelpButton)
      {
        if (ButtonUsesClickSound("in game help"))
          Sounds.Play("button click");

        ShowHelp();
        return;
      }


      if (Args.Sprite == MenuExitButton)
      {
        if (ButtonUsesClickSound("menu exit"))
          Sounds.Play("button click");

        ExitProgram();
        return;
      }


      if (Args.Sprite == InGameExitButton)
      {
        if (ButtonUsesClickSound("in game exit"))
          Sounds.Play("button click");

        ExitProgram();
        return;
      }


      if (Args.Sprite == NewButton)
      {
        if (ButtonUsesClickSound("new"))
          Sounds.Play("button click");

        NewPuzzle();
        return;
      }


      if (Args.Sprite == PictureButton)
      {
        if (ButtonUsesClickSound("picture"))
          Sounds.Play("button click");

        // Showing the layer puts the backdrop and the picture over the game; BringToFront keeps
        // the picture above the backdrop within that space.
        OverEverythingLayer.Show();
        PreviewPictureSprite.BringToFront();

        // It is possible for return from preview being visible in front of/behind
        // the picture itself, so ignore ReturnFromPreviewButton if it does not exist.
        if (ReturnFromPreviewButton != null)
        {
          ReturnFromPreviewButton.Show();
          ReturnFromPreviewButton.BringToFront();
        }

        return;
      }


      // clicking on the preview image or the 'return from preview' button.
      if ((ReturnFromPreviewButton != null) ?
          (Args.Sprite == ReturnFromPreviewButton) :
          ((Args.Sprite == SolidSprite) || (Args.Sprite == PreviewPictureSprite)))
      {
        // With a return button, only that button closes the preview; without one, a click on the
        // backdrop or the picture does.
        if (ReturnFromPreviewButton != null)
          ReturnFromPreviewButton.Hide();
        OverEverythingLayer.Hide();
        return;
      }


      // One of the menu item (puzzle thumbnail) sprites.
      if (MenuItemSprites.IndexOf(Args.Sprite) >= 0)
      {
        // The thumbnail's Name holds the full image path set in LoadMenuPageProcessMenuItem, and
        // the selector's frame index picks the size, so frame 1 picks the second
        // UserSelectablePuzzleSizes entry.
        Size S = UserSelectablePuzzleSizes[NumberOfPiecesSprite.FrameIndex1];
        PlayJigsaw(Args.Sprite.Name, S.Width, S.Height);
      }
    }



    /// <summary>
    /// A drag starts only when none is running, the puzzle isn't already complete, the pressed
    /// sprite is a piece and the engine gave a point; otherwise the press does nothing.
    /// </summary>
    public void MouseDown(object Sender, SpriteEngineMouseEventArgs Args)
    {
      if (PieceWeAreDragging == null)
      {
        if (!CheckIfThePuzzleIsComplete())
        {
          if (SpriteIsAJigsawPiece(Args.Sprite))
          {
            if (Args.SpriteEnginePoint != null)
            {
              PieceWeAreDragging = Args.Sprite;
              // Both start points are kept in virtual coordinates so later events can measure from
              // them.
              PieceDragStartMouseXY = GetVirtualSpriteEnginePoint((Point)Args.SpriteEnginePoint);
              PieceDragStartPieceXY = new PointF((float)PieceWeAreDragging.X, (float)PieceWeAreDragging.Y);
              // Lifts the piece above the others while it is dragged and after it is dropped.
              PieceWeAreDragging.BringToFront();
              Sounds.Play("Pick Up Piece");
            }
          }
        }
      }
    }



    /// <summary>
    /// Places the piece at its start point plus the mouse offset: piece start (80, 90) and mouse
    /// moving from (100, 100) to (150, 120) give (130, 110). The clamps to the clipping and
    /// limiting areas come next, and snapping by mouse position comes last, so a drop over the
    /// locking surface always lands on a cell.
    /// </summary>
    public void MouseUp(object Sender, SpriteEngineMouseEventArgs Args)
    {
      if (PieceWeAreDragging != null)
      {
        if (Args.SpriteEnginePoint != null)
        {
          PointF MouseXY = GetVirtualSpriteEnginePoint((Point)Args.SpriteEnginePoint);
          double XOffset = MouseXY.X - PieceDragStartMouseXY.X;
          double YOffset = MouseXY.Y - PieceDragStartMouseXY.Y;
          double NewX = PieceDragStartPieceXY.X + XOffset;
          double NewY = PieceDragStartPieceXY.Y + YOffset;
          LimitNewPositionForJigsawPiece(PuzzlePieceClippingArea, PieceWeAreDragging, ref NewX, ref NewY);
          LimitNewPositionForJigsawPiece(ScreenAreaLimitingPuzzlePieces, PieceWeAreDragging, ref NewX, ref NewY);
          LockPieceCoordinateIfPossible(ref NewX, ref NewY, MouseXY.X, MouseXY.Y);
          PieceWeAreDragging.X = NewX;
          PieceWeAreDragging.Y = NewY;
        }

        // Cleared before the completion check and policy run, so later mouse events don't move the
        // dropped piece.
        Sprite DroppedPiece = PieceWeAreDragging;
        PieceWeAreDragging = null;
        Sounds.Play("Drop Piece");

        // The occupied-space policy runs only on drops that don't finish the puzzle.
        if (CheckIfThePuzzleIsComplete())
          PuzzleCompleted();
        else
          CheckIfSpaceOccupiedAndHandleIfItIs(DroppedPiece);
      }
    }



    /// <summary>
    /// Places the piece as MouseUp does; the limiting-area clamp waits for MouseUp, and the
    /// clipping clamp is skipped when JigsawPieceClippingDuringDraggingEnabled is true.
    /// </summary>
    public void MouseMove(object Sender, SpriteEngineMouseEventArgs Args)
    {
      if (PieceWeAreDragging != null)
      {
        if (Args.SpriteEnginePoint != null)
        {
          PointF MouseXY = GetVirtualSpriteEnginePoint((Point)Args.SpriteEnginePoint);
          double XOffset = MouseXY.X - PieceDragStartMouseXY.X;
          double YOffset = MouseXY.Y - PieceDragStartMouseXY.Y;
          double NewX = PieceDragStartPieceXY.X + XOffset;
          double NewY = PieceDragStartPieceXY.Y + YOffset;
          if (!JigsawPieceClippingDuringDraggingEnabled)
            LimitNewPositionForJigsawPiece(PuzzlePieceClippingArea, PieceWeAreDragging, ref NewX, ref NewY);
          LockPieceCoordinateIfPossible(ref NewX, ref NewY, MouseXY.X, MouseXY.Y);
          PieceWeAreDragging.X = NewX;
          PieceWeAreDragging.Y = NewY;
        }
      }
    }



    /// <summary>
    /// Clamps a piece's top-left. With a left edge of 100, a right edge of 900, a piece sprite 120
    /// wide and a lug size of 10, the strict mode keeps X from 100 to 780, and the loose mode lets
    /// lugs overhang, keeping X from 90 to 790.
    /// </summary>
    public void LimitNewPositionForJigsawPiece(RectangleF LimitingArea, Sprite JigsawPiece, ref double NewX, ref double NewY)
    {
      double clip;
      
      if (LugsMustRemainInLimitedArea)
      {
        // The whole piece, lugs included, must stay within the limiting area.
        if (NewX < LimitingArea.Left)
          NewX = LimitingArea.Left;
        if (NewY < LimitingArea.Top)
          NewY = LimitingArea.Top;
        clip = LimitingArea.Right - JigsawPiece.Width;
        if (NewX > clip)
          NewX = clip;
        clip = LimitingArea.Bottom - JigsawPiece.Height;
        if (NewY > clip)
          NewY = clip;
      }
      else
      {
        // The lugs may stick out past the limiting area.
        clip = LimitingArea.Left - LugSizeInCurrentPuzzle;
        if (NewX < clip)
          NewX = clip;
        clip = LimitingArea.Top - LugSizeInCurrentPuzzle;
        if (NewY < clip)
          NewY = clip;
        clip = LimitingArea.Right - JigsawPiece.Width + (float)LugSizeInCurrentPuzzle;
        if (NewX > clip)
          NewX = clip;
        clip = LimitingArea.Bottom - JigsawPiece.Height + (float)LugSizeInCurrentPuzzle;
        if (NewY > clip)
          NewY = clip;
      }
    }



    /// <summary>
    /// With a positive TitleScreenTimeOut the title closes by timer or by click; otherwise only by
    /// click.
    /// </summary>
    public void ShowTitle()
    {
      LoadRandomBackgroundFromList(TitleScreens);
      ProgramState = ProgramState.Title;

      if (TitleScreenTimeOut > 0)
      {
        CloseTitleTimer.Interval = TitleScreenTimeOut;
        CloseTitleTimer.Enabled = true;
      }
      Sounds.Play("title");
    }



    /// <summary>
    /// The state test makes this run once, whether the timer or a click comes first.
    /// </summary>
    public void CloseTitle()
    {
      if (ProgramState != ProgramState.Title)
        return;

      CloseTitleTimer.Enabled = false;
      ShowFirstMenuPage();

      // With TitleSoundPlaysToEndEnabled true, the title sound keeps playing under the menu music
      // until it ends.
      if (!TitleSoundPlaysToEndEnabled)
        Sounds.Stop("title");

      Sounds.Play("menu");
    }



    /// <summary>
    /// The menu always opens on the first menu screen and first page; LoadMenuPage then shows the
    /// buttons that page lists.
    /// </summary>
    public void ShowFirstMenuPage()
    {
      ProgramState = ProgramState.Menu;
      LoadBackgroundFromList(MenuScreens, 0);
      MenuButtons.Hide();
      LoadMenuPage(0);
    }



    /// <summary>
    /// Saves the state and background before LoadBackgroundFromList overwrites the last used list
    /// and index; in the other order ReturnFromHelp would restore a help screen.
    /// </summary>
    public void ShowHelp()
    {
      AfterHelpState = ProgramState;
      AfterHelpBackgroundList = LastUsedBackgroundList;
      AfterHelpBackgroundListIndex = LastUsedBackgroundListIndex;
      ProgramState = ProgramState.Help;
      LoadBackgroundFromList(HelpScreens, 0);

      // Save the visible sprites that are not the background.
      AfterHelpReshowList.Clear();
      // Hides every visible background-space sprite except the background, remembering each, and
      // the layer below hides the pieces, so the help image shows alone.
      for (int i = 0; i <= BackgroundSpriteSpace.SpriteCount - 1; i++)
      {
        Sprite Sprite = BackgroundSpriteSpace.Sprites[i];
        if (Sprite != BackgroundSprite)
          AfterHelpReshowListProcessSprite(Sprite);
      }

      GameLayer.Hide();
    }



    /// <summary>
    /// Restores the saved screen; only sprites that were visible when help opened are shown again.
    /// </summary>
    public void ReturnFromHelp()
    {
      ProgramState = AfterHelpState;
      LoadBackgroundFromList(AfterHelpBackgroundList, AfterHelpBackgroundListIndex);

      for (int i = 0; i <= AfterHelpReshowList.Count - 1; i++)
      {
        Sprite Sprite = AfterHelpReshowList[i];
        Sprite.Show();
      }
      AfterHelpReshowList.Clear();

      GameLayer.Show();
    }



    /// <summary>
    /// Disabling the timer first stops a pending tick from running this again, and the state test
    /// makes a second call do nothing. The saved game backdrop returns with the finished puzzle on
    /// it.
    /// </summary>
    public void ReturnFromWellDone()
    {
      WellDoneTimer.Enabled = false;

      if (ProgramState == ProgramState.WellDone)
      {
        ProgramState = ProgramState.Game;
        LoadBackgroundFromList(AfterPuzzleCompletedBackgroundList, AfterPuzzleCompletedBackgroundListIndex);

        GameLayer.Show();
        InGameButtons.Show();
        Sounds.Stop("puzzle complete");

        // Pairs with PuzzleCompleted: "after complete" plays only when a "puzzle complete" sound
        // exists, the same case in which the "in game" music was stopped.
        if (Sounds.SoundExists("puzzle complete"))
          Sounds.Play("after complete");
      }
    }



    /// <summary>
    /// Returns from a game to the menu page last shown, on the menu screen saved when the game
    /// began. Clearing the game space removes the pieces, locking surface and completed sprite
    /// before their frames are disposed.
    /// </summary>
    public void NewPuzzle()
    {
      ClearJigsawPieceSpriteFrames();
      ClearPreviewPictureSpriteFrame();
      InGameButtons.Hide();
      LoadBackgroundFromList(MenuScreens, PreservedMenuBackgroundIndex);
      LoadMenuPage();
      ClearLockingSurfaceSpriteFrame();

      Sounds.Stop("in game");
      Sounds.Stop("after complete");
      Sounds.Play("menu");
    }



    /// <summary>
    /// The field is set to null before disposing, so it never refers to a disposed frame; calling
    /// again, or with no frame, does nothing.
    /// </summary>
    public void ClearLockingSurfaceSpriteFrame()
    {
      SpriteFrame Frame = LockingSurfaceSpriteFrame;
      LockingSurfaceSpriteFrame = null;
      if (Frame != null)
        Frame.Dispose();
    }



    /// <summary>
    /// Same pattern as ClearLockingSurfaceSpriteFrame, for the preview frame.
    /// </summary>
    public void ClearPreviewPictureSpriteFrame()
    {
      SpriteFrame Frame = PreviewPictureSpriteFrame;
      PreviewPictureSpriteFrame = null;
      if (Frame != null)
        Frame.Dispose();
    }



    /// <summary>
    /// Extensions are tried in this order and the first match wins, so with "Title 1.png" and
    /// "Title 1.jpg" both present the .png is used. Returns the bare filename, or "" when nothing
    /// matches and ErrorIfNotFound is false.
    /// </summary>
    protected string GetGraphicsFilenameWithoutFolderPart(string MainFilenameWithoutFolderOrExtension, [DefaultParameterValue(false)] bool ErrorIfNotFound)
    {
      // Try each supported graphics file type in turn.
      string[] Extensions = { ".emf", ".wmf", ".png", ".bmp", ".jpg" };
      foreach (string Extension in Extensions)
      {
        string s = MainFilenameWithoutFolderOrExtension + Extension;
        if (GraphicsFileExistsInGraphicsFolder(s))
          return s;
      }

      if (ErrorIfNotFound)
        throw new Exception(@"No graphic file found matching pattern """ + MainFilenameWithoutFolderOrExtension + @".*""");

      return "";
    }



    public string GetGraphicsFilename(string MainFilenamePartWithoutFolderOrExtension, [DefaultParameterValue(false)] bool ErrorIfNotFound)
    {
      string s = GetGraphicsFilenameWithoutFolderPart(MainFilenamePartWithoutFolderOrExtension, ErrorIfNotFound);
      // "" passes through without a folder, so callers keep testing for "".
      if (s != "")
        s = Path.Combine(GraphicsFolder, s);

      return s;
    }



    /// <summary>
    /// A linear, whole-name, case-insensitive match against the cached listing; a partial name
    /// never matches.
    /// </summary>
    public bool GraphicsFileExistsInGraphicsFolder(string FilenameWithoutFolderPart)
    {
      // case insensitive search (after all, filenames are case insensitive on windows).
      for (int i = 0; i <= FilesInGraphicsFolder.Length - 1; i++)
      {
        if (String.Compare(FilenameWithoutFolderPart, FilesInGraphicsFolder[i], true) == 0)
          return true;
      }
      return false;
    }



    /// <summary>
    /// Counts every start or self-closing element named Page at any depth. The resolver is cleared
    /// so no external resources are fetched while reading.
    /// </summary>
    public void CountMenuPages()
    {
      MenuPageCount = 0;

      XmlTextReader Reader = new XmlTextReader(MenuPagesFilename);
      try
      {
        Reader.XmlResolver = null;
        Reader.WhitespaceHandling = WhitespaceHandling.None;
        // The loop's first Read moves past the root element, so the root itself is never counted.
        Reader.MoveToContent();

        while (Reader.Read())
        {
          // Count the "Page" tags.
          if ((Reader.Name == "Page") && (Reader.NodeType != XmlNodeType.EndElement))
            ++MenuPageCount;
        }
      }
      finally
      {
        Reader.Close();
      }
    }



    public void LoadMenuPage(int index)
    {
      MenuPageIndex = index;
      LoadMenuPage();
    }



    /// <summary>
    /// Rebuilds the menu from scratch: old thumbnails are removed and every menu control hidden,
    /// then only the page at MenuPageIndex is processed and the others are skipped whole. An index
    /// with no matching page leaves the menu empty.
    /// </summary>
    public void LoadMenuPage()
    {
      RemoveMenuItems();
      MenuButtons.Hide();

      XmlTextReader Reader = new XmlTextReader(MenuPagesFilename);
      try
      {
        Reader.XmlResolver = null;
        Reader.WhitespaceHandling = WhitespaceHandling.None;
        Reader.MoveToContent();

        int PageNumber = 0;
        // An empty document returns here; the finally still closes the reader.
        if (!Reader.Read())
          return;

        do
        {
          if ((Reader.Name == "Page") && (Reader.NodeType != XmlNodeType.EndElement))
          {
            // LoadMenuPageProcessPage normally stops on this page's end tag, which the else branch
            // then reads past; Skip moves past an unwanted page's whole subtree.
            if (PageNumber == MenuPageIndex)
              LoadMenuPageProcessPage(Reader);
            else
              Reader.Skip();
            ++PageNumber;
          }
          else
            Reader.Read();
        }
        while (!Reader.EOF);
      }
      finally
      {
        Reader.Close();
      }
    }



    /// <summary>
    /// Detaches each thumbnail from its sprite space before disposing the frames it drew with.
    /// </summary>
    public void RemoveMenuItems()
    {
      while (MenuItemSprites.Count > 0)
      {
        Sprite Sprite = MenuItemSprites[0];

        Sprite.Parent = null;   // in effect removes it from BackgroundSpriteSpace.
        MenuItemSprites.RemoveAt(0);
      }

      MenuItemSpriteFrames.DisposeOfAllDisposableItemsAndRemoveThemFromList();
    }



    public void PositionInGameButtons()
    {
      NewButton.XY = NewButtonPosition;
      PictureButton.XY = PictureButtonPosition;
      InGameExitButton.XY = InGameExitButtonPosition;
      InGameHelpButton.XY = InGameHelpButtonPosition;
    }



    /// <summary>
    /// Starts a puzzle of NumberOfPiecesWide by NumberOfPiecesHigh from ImageFilename, using the
    /// pieces generated at startup.
    /// </summary>
    public void PlayJigsaw(string ImageFilename, int NumberOfPiecesWide, int NumberOfPiecesHigh)
    {
      NumberOfPiecesHighInCurrentPuzzle = NumberOfPiecesHigh;
      NumberOfPiecesWideInCurrentPuzzle = NumberOfPiecesWide;

      RemoveMenuItems();
      MenuButtons.Hide();
      ProgramState = ProgramState.Game;

      // Save for use in after completed.
      PreservedMenuBackgroundIndex = LastUsedBackgroundListIndex;

      // PreservedMenuBackgroundIndex was saved just above because this call overwrites
      // LastUsedBackgroundListIndex.
      LoadRandomBackgroundFromList(GameBackdropScreens);

      // Pieces first get random positions in the clipping area;
      // LayPiecesOutRandomlyOutsideOfLockingArea moves them at the end, once the locking surface
      // and sizes it needs exist.
      LoadAndCreateJigsawPieceSpritesAndAttachRelevantSpriteFrames(ImageFilename, NumberOfPiecesWide, NumberOfPiecesHigh);

      if (CurrentPuzzleBitmapUnscaled != null)
      {
        Bitmap Bmp = CurrentPuzzleBitmapUnscaled;
        CurrentPuzzleBitmapUnscaled = null;
        Bmp.Dispose();
      }

      // A Bitmap made from a file keeps that file open until the bitmap is disposed.
      CurrentPuzzleBitmapUnscaled = new Bitmap(ImageFilename);

      ClearPreviewPictureSpriteFrame();
      PreviewPictureSpriteFrame = new SpriteFrame();
      PreviewPictureSpriteFrame.SetImage(CurrentPuzzleBitmapUnscaled, true);
      PreviewPictureSprite.Frame1 = PreviewPictureSpriteFrame;
      SetPreviewPictureSize();


      Size OnScreenSize = GetOnScreenPuzzleImageSize(CurrentPuzzleBitmapUnscaled, NumberOfPiecesWide, NumberOfPiecesHigh);
      // The locking rectangle has the scaled puzzle size and is placed within
      // ScreenAreaOccupiedByCompletedPuzzle.
      LockingPuzzleSurfaceRectangle = PositionRectangleWithinRectangle(new Rectangle(new Point(0, 0), OnScreenSize), ScreenAreaOccupiedByCompletedPuzzle, 0, 0);

      CreateLockingSurfaceSprite();
      if (!CompletedPuzzleComposedOfIndividualPieces)
      {
        CreateCompletedPuzzleSprite();
        CompletedPuzzleSprite.Frame1 = PreviewPictureSpriteFrame;
        PositionCompletedPuzzleSprite();
        CompletedPuzzleSprite.Hide();
      }

      // A 600x450 locking rectangle at 4x3 gives a lug of min(50, 50) = 50, pieces of 150x150 and
      // 250x250 with borders. Piece generation uses the same GetOnScreenPuzzleImageSize and
      // GetLugSize, so snapping lines up with the generated images.
      LugSizeInCurrentPuzzle = GetLugSize(LockingPuzzleSurfaceRectangle.Width, LockingPuzzleSurfaceRectangle.Height, NumberOfPiecesWide, NumberOfPiecesHigh);
      PieceSizeInCurrentPuzzle = new Size(LockingPuzzleSurfaceRectangle.Width / NumberOfPiecesWide, LockingPuzzleSurfaceRectangle.Height / NumberOfPiecesHigh);
      PieceSizePlusBordersInCurrentPuzzle = new Size(PieceSizeInCurrentPuzzle.Width + LugSizeInCurrentPuzzle * 2, PieceSizeInCurrentPuzzle.Height + LugSizeInCurrentPuzzle * 2);

      // Configure the in-game buttons.
      PositionInGameButtons();
      InGameButtons.Show();

      Sounds.Stop("menu");
      Sounds.Play("game starting");
      Sounds.Play("in game");
      // Comes last because it needs LockingSurfaceSprite and the lug and piece sizes set above.
      LayPiecesOutRandomlyOutsideOfLockingArea();
    }



    /// <summary>
    /// Builds a solid bitmap of the locking rectangle's size in LockingAreaColor, wraps it in a
    /// frame and puts the sprite on the rectangle. Sending it to back keeps it behind the pieces;
    /// with alpha 0 it is hidden but still used for layout and drop checks.
    /// </summary>
    public void CreateLockingSurfaceSprite()
    {
      ClearLockingSurfaceSpriteFrame();

      int Width = LockingPuzzleSurfaceRectangle.Width;
      int Height = LockingPuzzleSurfaceRectangle.Height;

      using (Bitmap Bmp = new Bitmap(Width, Height, PixelFormat.Format32bppArgb))
      using (Graphics Graph = Graphics.FromImage(Bmp))
      {
        using (Brush B = new SolidBrush(LockingAreaColor))
          Graph.FillRectangle(B, 0, 0, Width, Height);

        LockingSurfaceSpriteFrame = new SpriteFrame();
        LockingSurfaceSpriteFrame.SetImage(Bmp, true);
      }

      LockingSurfaceSprite = new StandardSprite();
      GameSpriteSpace.Add(LockingSurfaceSprite);
      LockingSurfaceSprite.Frame1 = LockingSurfaceSpriteFrame;

      LockingSurfaceSprite.Width = LockingSurfaceSpriteFrame.Image.Width;
      LockingSurfaceSprite.Height = LockingSurfaceSpriteFrame.Image.Height;

      // Point it at where the Sprite Engine thinks our puzzle surface should be located.
      LockingSurfaceSprite.Y = LockingPuzzleSurfaceRectangle.Top;
      LockingSurfaceSprite.X = LockingPuzzleSurfaceRectangle.Left;

      // Put it behind all the jigsaw pieces.
      LockingSurfaceSprite.SendToBack();

      // Turn it off (not visible) if the LockingColor is Alpha = 0 (completely transparent).
      LockingSurfaceSprite.Visible = LockingAreaColor.A != 0;
    }



    /// <summary>
    /// Does nothing when the setting is true, matching the test around its call in PlayJigsaw.
    /// </summary>
    public void CreateCompletedPuzzleSprite()
    {
      // if don't want the completed puzzle made in individual pieces and fitted back together and shown at the
      // end then create a new sprite that will display the puzzle image as a single picture for the completed picture.
      if (!CompletedPuzzleComposedOfIndividualPieces)
      {
        CompletedPuzzleSprite = new StandardSprite();
        GameSpriteSpace.Add(CompletedPuzzleSprite);
        CompletedPuzzleSprite.Hide();
      }
    }



    /// <summary>
    /// Covers exactly the locking surface, so the picture lands where the snapped pieces would form
    /// it.
    /// </summary>
    public void PositionCompletedPuzzleSprite()
    {
      // move the sprite over the locking surface sprite so we can change it's sprite frame to the completed
      // puzzle image after adding the last piece to the puzzle.
      CompletedPuzzleSprite.Rectangle = LockingSurfaceSprite.Rectangle;
    }



    /// <summary>
    /// Clears every sprite in the game space, locking surface included, before disposing the piece
    /// frames.
    /// </summary>
    public void ClearJigsawPieceSpriteFrames()
    {
      GameSpriteSpace.Clear();
      JigsawPiecesFrames.DisposeOfAllDisposableItemsAndRemoveThemFromList();
    }



    /// <summary>
    /// The frame index runs row by row as y * wide + x, so at 4 wide piece (1, 2) takes frame 9,
    /// matching the load order in LoadJigsawPieceFrames. Each PieceInfo records the home cell used
    /// by completion and neighbour lookups. Random.Next throws if a piece is larger than the
    /// clipping area, since its argument would be negative.
    /// </summary>
    public void CreateJigsawPieceSpritesAndAttachRelevantSpriteFrames(int NumberOfPiecesWide, int NumberOfPiecesHigh)
    {
      GameSpriteSpace.Clear();     // free up the old pieces.

      int SpriteFrameIndex = 0;
      for (int y = 0; y <= NumberOfPiecesHigh - 1; y++)
      {
        for (int x = 0; x <= NumberOfPiecesWide - 1; x++)
        {
          StandardSprite Sprite = new StandardSprite();

          GameSpriteSpace.Add(Sprite);
          SpriteFrame SpriteFrame = JigsawPiecesFrames[SpriteFrameIndex];
          Sprite.Frame1 = SpriteFrame;
          Sprite.Width = SpriteFrame.Image.Width;
          Sprite.Height = SpriteFrame.Image.Height;

          Sprite.Y = PuzzlePieceClippingArea.Top + Random.Next((int)Math.Truncate(PuzzlePieceClippingArea.Height - Sprite.Height));
          Sprite.X = PuzzlePieceClippingArea.Left + Random.Next((int)Math.Truncate(PuzzlePieceClippingArea.Width - Sprite.Width));

          Sprite.Tag = new PieceInfo();

          (Sprite.Tag as PieceInfo).PositionInPuzzle = new Point(x, y);
          ++SpriteFrameIndex;
        }
      }
    }



    /// <summary>
    /// Leaves the locking surface and the completed-puzzle sprite as they are.
    /// </summary>
    public void HideJigsawPieces()
    {
      for (int i = 0; i <= GameSpriteSpace.SpriteCount - 1; i++)
      {
        Sprite Sprite = GameSpriteSpace.Sprites[i];

        if (SpriteIsAJigsawPiece(Sprite))
          Sprite.Hide();
      }
    }



    /// <summary>
    /// Reads the layout CreateAndSavePieceImages writes: for "Puzzles\Cat.jpg" at 4x3, the files
    /// "Puzzles\Pieces\Cat (4x3)\0,0.png" through "3,2.png", added row by row. Both methods must
    /// build names the same way.
    /// </summary>
    public void LoadJigsawPieceFrames(string ImageFilename, int NumberOfPiecesWide, int NumberOfPiecesHigh)
    {
      // Clear off old SpriteFrames, if any.
      JigsawPiecesFrames.DisposeOfAllDisposableItemsAndRemoveThemFromList();

      // Locate the sub-folder that contains the Sprite Frames to load.
      string Folder = Path.GetDirectoryName(ImageFilename);
      Folder = Path.Combine(Folder, "Pieces");
      string Filename = Path.GetFileName(ImageFilename);
      string MainFilename = Path.GetFileNameWithoutExtension(Filename);
      Folder = Path.Combine(Folder, MainFilename + " (" + NumberOfPiecesWide.ToString() + "x" + NumberOfPiecesHigh.ToString() + ")");

      // For each piece we must load, load them.
      for (int y = 0; y <= NumberOfPiecesHigh - 1; y++)
      {
        for (int x = 0; x <= NumberOfPiecesWide - 1; x++)
        {
          Filename = Path.Combine(Folder, x.ToString() + "," + y.ToString() + ".png");

          SpriteFrame SpriteFrame = new SpriteFrame(Filename, false);
          JigsawPiecesFrames.Add(SpriteFrame);
        }
      }
    }



    public void LoadAndCreateJigsawPieceSpritesAndAttachRelevantSpriteFrames(string ImageFilename, int NumberOfPiecesWide, int NumberOfPiecesHigh)
    {
      // Frames load first, since sprite creation indexes into them.
      LoadJigsawPieceFrames(ImageFilename, NumberOfPiecesWide, NumberOfPiecesHigh);
      CreateJigsawPieceSpritesAndAttachRelevantSpriteFrames(NumberOfPiecesWide, NumberOfPiecesHigh);
    }



    /// <summary>
    /// Walks every page of the menu XML, unlike LoadMenuPage which processes one, so every
    /// thumbnail gets pieces at startup.
    /// </summary>
    public void CreateAndSavePieceImages()
    {
      XmlTextReader Reader = new XmlTextReader(MenuPagesFilename);
      try
      {
        Reader.XmlResolver = null;
        Reader.WhitespaceHandling = WhitespaceHandling.None;
        Reader.MoveToContent();

        if (!Reader.Read())
          return;

        do
        {
          if ((Reader.Name == "Page") && (Reader.NodeType != XmlNodeType.EndElement))
            CreateAndSavePieceImagesProcessPage(Reader);
          else
            Reader.Read();
        }
        while (!Reader.EOF);
      }
      finally
      {
        Reader.Close();
      }
    }



    /// <summary>
    /// A menu item naming a missing file throws here, and the exception leaves MainForm_Load;
    /// otherwise one set of pieces is made per configured size.
    /// </summary>
    public void CreateAndSavePieceImages(string ImageFilename)
    {
      if (!File.Exists(ImageFilename))
        throw new FileNotFoundException("File not found: " + Environment.NewLine + ImageFilename);

      for (int i = 0; i <= UserSelectablePuzzleSizes.Count - 1; i++)
      {
        Size S = UserSelectablePuzzleSizes[i];
        CreateAndSavePieceImages(ImageFilename, S.Width, S.Height);
      }
    }



    public void CreateAndSavePieceImages(string ImageFilename, int NumberOfPiecesWide, int NumberOfPiecesHigh)
    {
      string ImageFolder;

      // First - work out the folder name that we want to put the graphics files in:
      // the main part of the image filename, less the extension.
      string Folder = Path.GetFileName(ImageFilename);
      // The folder name is the image name without its extension plus the size, such as "Cat
      // (4x3)", inside a "Pieces" folder beside the image.
      Folder = Path.GetFileNameWithoutExtension(ImageFilename);

      // Add '(WidthxHeight)' to the folder name so each puzzle size gets its own folder.
      Folder = Folder + " (" + NumberOfPiecesWide.ToString() + "x" + NumberOfPiecesHigh.ToString() + ")";

      // Now put the folder in the "Pieces" sub-folder of the image's folder.
      ImageFolder = Path.GetDirectoryName(ImageFilename);
      ImageFolder = Path.Combine(ImageFolder, "Pieces");
      Folder = Path.Combine(ImageFolder, Folder);

      // If the main folder already exists that means our work is already done.
      if (Directory.Exists(Folder))
        return;

      // Else - create the main folder.
      Directory.CreateDirectory(Folder);

      // Load and rescale the original image.
      // We rescale it first so the lug sizes are based on the on-screen size of the puzzle.
      using (Bitmap SourceImage = new Bitmap(ImageFilename))
      {
        // Scaled to the on-screen size PlayJigsaw computes, so the saved pieces need no scaling
        // when drawn.
        Size ImageSize = GetOnScreenPuzzleImageSize(SourceImage, NumberOfPiecesWide, NumberOfPiecesHigh);
        Bitmap ScaledImage = new Bitmap(ImageSize.Width, ImageSize.Height, PixelFormat.Format32bppArgb);
        try
        {
          using (Graphics G = Graphics.FromImage(ScaledImage))
          {
            G.DrawImage(SourceImage, new Rectangle(0, 0, ScaledImage.Width, ScaledImage.Height));
          }
          BRITETIX.BitmapArray JigsawPieceImages = new BRITETIX.BitmapArray(ScaledImage);
          try
          {
            // Disposed once the bitmap array exists and set to null, so the outer finally does not
            // dispose it a second time.
            ScaledImage.Dispose();
            ScaledImage = null;

            LugMap Map = new LugMap(NumberOfPiecesWide, NumberOfPiecesHigh);
            Map.OutputFolder = Folder;
            Map.LugSize = GetLugSize(ImageSize.Width, ImageSize.Height, NumberOfPiecesWide, NumberOfPiecesHigh);
            // The lug offset is 15% of the lug size, rounded: a lug of 40 gives 6.
            Map.LugOffset = (int)Math.Round(Map.LugSize * 0.15);
            // Divides exactly, because the scaled size was rounded down to whole multiples of the
            // piece counts.
            Map.PieceSize = new Size(ImageSize.Width / NumberOfPiecesWide, ImageSize.Height / NumberOfPiecesHigh);
            Map.PieceSizePlusBorders = new Size(Map.PieceSize.Width + Map.LugSize * 2, Map.PieceSize.Height + Map.LugSize * 2);
            Map.DetermineInitialLugAndHolePositionsForAllPieces();
            Map.FindDrawingPositionsForPiecesLugsHolesAndRectangularPartOfPieces();
            Map.EliminateLugAndHoleCollisionsBetweenPieces();
            Map.DrawAndSaveIndividualPieces(JigsawPieceImages);
          }
          finally
          {
            if (JigsawPieceImages != null) ((IDisposable)JigsawPieceImages).Dispose();
          }
        }
        finally
        {
          if (ScaledImage != null)
            ScaledImage.Dispose();
        }
      }
    }



    /// <summary>
    /// One third of the smaller piece side: 600x450 at 4x3 gives 50 and 50, so 50; 800x450 at 4x3
    /// gives 66 and 50, so 50.
    /// </summary>
    public int GetLugSize(int ImageWidthOnScreen, int ImageHeightOnScreen, int NumberOfPiecesWide, int NumberOfPiecesHigh)
    {
      int Size1 = (int)Math.Truncate((double)ImageWidthOnScreen / NumberOfPiecesWide / 3);
      int Size2 = (int)Math.Truncate((double)ImageHeightOnScreen / NumberOfPiecesHigh / 3);
      return Math.Min(Size1, Size2);
    }



    /// <summary>
    /// Fits the image's aspect ratio into ScreenAreaOccupiedByCompletedPuzzle, then rounds each
    /// side down to a multiple of the piece count: a fitted 803x602 at 4x3 becomes 800x600. The
    /// configuration must be loaded before this runs.
    /// </summary>
    public Size GetOnScreenPuzzleImageSize(int OriginalImageWidthInFile, int OriginalImageHeightInFile, int NumberOfPiecesWide, int NumberOfPiecesHigh)
    {
      Size Result = AspectRatioWithinBounds(OriginalImageWidthInFile, OriginalImageHeightInFile, ScreenAreaOccupiedByCompletedPuzzle.Width, ScreenAreaOccupiedByCompletedPuzzle.Height);
      Result.Width = Result.Width / NumberOfPiecesWide * NumberOfPiecesWide;
      Result.Height = Result.Height / NumberOfPiecesHigh * NumberOfPiecesHigh;
      return Result;
    }



    public Size GetOnScreenPuzzleImageSize(Image ImageStraightFromFileNotRescaled, int NumberOfPiecesWide, int NumberOfPiecesHigh)
    {
      return GetOnScreenPuzzleImageSize(ImageStraightFromFileNotRescaled.Width, ImageStraightFromFileNotRescaled.Height, NumberOfPiecesWide, NumberOfPiecesHigh);
    }



    /// <summary>
    /// A file named for the primary screen size, such as "configuration 1920x1080.xml", is used
    /// when present, else "configuration.xml". Elements are read in document order; unknown ones
    /// are ignored and absent ones leave defaults. The sizes list is cleared first, and each
    /// UserSelectablePuzzleSize element appends one size.
    /// </summary>
    public void LoadConfigurationFile()
    {
      // See if we have an alternative configuration for this size monitor.
      string ConfigurationFilename = "configuration " + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width.ToString() + "x" + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height.ToString() + ".xml";
      ConfigurationFilename = Path.Combine(ApplicationFolder, ConfigurationFilename);
      if (!File.Exists(ConfigurationFilename))
        ConfigurationFilename = Path.Combine(ApplicationFolder, "configuration.xml");

      XmlTextReader Reader = new XmlTextReader(ConfigurationFilename);
      try
      {
        UserSelectablePuzzleSizes.Clear();

        Reader.XmlResolver = null;
        Reader.WhitespaceHandling = WhitespaceHandling.None;
        Reader.MoveToContent();

        while (true)
        {
          if (!Reader.Read())
            break;

          if (Reader.NodeType == XmlNodeType.Element)
          {
            if (Reader.Name == "ScreenAreaOccupiedByCompletedPuzzle")
              ScreenAreaOccupiedByCompletedPuzzle = LoadConfigurationFileReadRectangle(Reader);
            else if (Reader.Name == "PuzzlePieceClippingArea")
              PuzzlePieceClippingArea = LoadConfigurationFileReadRectangle(Reader);
            else if (Reader.Name == "ScreenAreaLimitingPuzzlePieces")
              ScreenAreaLimitingPuzzlePieces = LoadConfigurationFileReadRectangle(Reader);
            else if (Reader.Name == "TitleScreenTimeOut")
              TitleScreenTimeOut = LoadConfigurationFileReadMilliseconds(TitleScreenTimeOut, Reader);
            else if (Reader.Name == "ExitScreenTimeOut")
              ExitScreenTimeOut = LoadConfigurationFileReadMilliseconds(ExitScreenTimeOut, Reader);
            else if (Reader.Name == "WellDoneTimeOut")
              WellDoneTimeOut = LoadConfigurationFileReadMilliseconds(WellDoneTimeOut, Reader);
            else if (Reader.Name == "UserSelectablePuzzleSize")
              UserSelectablePuzzleSizes.Add(LoadConfigurationFileReadSize(Reader));
            else if (Reader.Name == "JigsawPieceClippingDuringDragging")
              JigsawPieceClippingDuringDraggingEnabled = LoadConfigurationFileReadEnabled(Reader);
            else if (Reader.Name == "TitleSoundPlaysToEnd")
              TitleSoundPlaysToEndEnabled = LoadConfigurationFileReadEnabled(Reader);
            else if (Reader.Name == "FullScreen")
              FullScreenEnabled = LoadConfigurationFileReadEnabled(Reader);
            else if (Reader.Name == "Sound")
              SoundEnabled = LoadConfigurationFileReadEnabled(Reader);
            else if (Reader.Name == "LugsMustRemainInLimitedArea")
              LugsMustRemainInLimitedArea = LoadConfigurationFileReadEnabled(Reader);
            else if (Reader.Name == "CompletedPuzzleComposedOfIndividualPieces")
              CompletedPuzzleComposedOfIndividualPieces = LoadConfigurationFileReadEnabled(Reader);
            else if (Reader.Name == "LockingArea")
              LockingAreaColor = LoadConfigurationFileReadRGBA(Reader);
            else if (Reader.Name == "ShowingPictureBackground")
              ShowingPictureBackgroundColor = LoadConfigurationFileReadRGBA(Reader);
            else if (Reader.Name == "InGameHelpButton")
              InGameHelpButtonPosition = LoadConfigurationFileReadPoint(Reader);
            else if (Reader.Name == "NewButton")
              NewButtonPosition = LoadConfigurationFileReadPoint(Reader);
            else if (Reader.Name == "PictureButton")
              PictureButtonPosition = LoadConfigurationFileReadPoint(Reader);
            else if (Reader.Name == "InGameExitButton")
              InGameExitButtonPosition = LoadConfigurationFileReadPoint(Reader);
            else if (Reader.Name == "ReturnFromPreviewButton")
              ReturnFromPreviewButtonPosition = LoadConfigurationFileReadPoint(Reader);
            else if (Reader.Name == "OccupiedSpacePolicy")
            {
              // A policy or click-sounds element that ends badly stops the whole read, so elements
              // after it keep their defaults.
              if (!LoadConfigurationFileReadOccupiedSpacePolicy(Reader))
                return;
            }
            else if (Reader.Name == "PreventButtonClickSounds")
            {
              if (!GetTextStringIntoPreventButtonClickSoundsList("PreventButtonClickSounds", Reader))
                return;
            }
          }
        }
      }
      finally
      {
        Reader.Close();
      }
    }



    /// <summary>
    /// Scales a virtual rectangle into engine pixels: with the engine 1440x1080, (100, 50, 800,
    /// 600) becomes (140.625, 70.3125, 1125, 843.75).
    /// </summary>
    public RectangleF VirtualScreenRectangleFToSpriteEngineRectangleF(RectangleF r)
    {
      PointF p = new PointF(r.X, r.Y);
      p = VirtualScreenCoordinateToSpriteEngineCoordinate(p);

      var Result = new RectangleF();
      Result.X = p.X;
      Result.Y = p.Y;
      Result.Width = (float)(((double)r.Width * SpriteEngine.Width) / VirtualScreenWidth);
      Result.Height = (float)(((double)r.Height * SpriteEngine.Height) / VirtualScreenHeight);
      return Result;
    }



    /// <summary>
    /// Multiplies by engine size over virtual size; GetVirtualSpriteEnginePoint does the reverse.
    /// </summary>
    public PointF VirtualScreenCoordinateToSpriteEngineCoordinate(PointF p)
    {
      var Result = new PointF();
      Result.X = (float)((double)p.X * SpriteEngine.Width / VirtualScreenWidth);
      Result.Y = (float)((double)p.Y * SpriteEngine.Height / VirtualScreenHeight);
      return Result;
    }



    /// <summary>
    /// Every game-space sprite other than the locking surface and the completed-puzzle sprite
    /// counts as a piece.
    /// </summary>
    public bool SpriteIsAJigsawPiece(Sprite ASprite)
    {
      return (ASprite.Parent == GameSpriteSpace) && !ReferenceEquals(ASprite, LockingSurfaceSprite) && !ReferenceEquals(ASprite, CompletedPuzzleSprite);
    }



    /// <summary>
    /// Needs an exact match of the top-left, which snapped pieces meet because snapping puts them
    /// on whole cell positions.
    /// </summary>
    public bool JigsawPieceExistsAtLocation(PointF p)
    {
      for (int i = 0; i <= GameSpriteSpace.SpriteCount - 1; i++)
      {
        Sprite Sprite = GameSpriteSpace.Sprites[i];
        if (SpriteIsAJigsawPiece(Sprite) && (Sprite.XY == p))
          return true;
      }

      return false;
    }



    /// <summary>
    /// With the engine 1440 wide, engine X 720 maps to virtual X 512.
    /// </summary>
    public PointF GetVirtualSpriteEnginePoint(Point SpriteEnginePoint)
    {
      var r = new PointF();
      r.X = (float)(((double)(SpriteEnginePoint.X) / SpriteEngine.Width) * VirtualScreenWidth);
      r.Y = (float)(((double)(SpriteEnginePoint.Y) / SpriteEngine.Height) * VirtualScreenHeight);
      return r;
    }




    // if the sprite's x,y coordinates were within the piece moving area and the mouse is also currently within an area
    // that would fit the piece we should snap the piece to the correct position.
    // (Can lead to some confusion as to where the sprite position is vs where you dropped it
    // it's a design decision on how this snapping is achieved).
    public void LockPieceCoordinateIfPossible(ref double NewX, ref double NewY, double MouseX, double MouseY)
    {
      // Snaps to the cell under the mouse, not under the piece. With the locking surface at (200,
      // 100), 150x150 pieces and lug 50, a mouse at (530, 260) gives offsets (330, 160), cell (2,
      // 1), cell corner (300, 150) and a piece at (450, 200), where CheckIfThePuzzleIsComplete
      // expects piece (2, 1).
      if ((MouseX >= LockingPuzzleSurfaceRectangle.Left) && (MouseX < LockingPuzzleSurfaceRectangle.Right) && (MouseX >= LockingPuzzleSurfaceRectangle.Left) && (MouseY >= LockingPuzzleSurfaceRectangle.Top) && (MouseY < LockingPuzzleSurfaceRectangle.Bottom))
      {
        // Eliminate locking area offsets.
        MouseX -= LockingPuzzleSurfaceRectangle.Left;
        MouseY -= LockingPuzzleSurfaceRectangle.Top;

        // Simplify calculation of which area, since all areas are the same width - truncate
        // off fractional X,Y counts, e.g.
        // convert 200,300 to 2,3
        MouseX = Math.Truncate(MouseX / PieceSizeInCurrentPuzzle.Width);
        MouseY = Math.Truncate(MouseY / PieceSizeInCurrentPuzzle.Height);

        // Convert back to the offset of the top-left of that area.
        MouseX = (int)(MouseX * PieceSizeInCurrentPuzzle.Width);
        MouseY = (int)(MouseY * PieceSizeInCurrentPuzzle.Height);

        NewX = MouseX + LockingPuzzleSurfaceRectangle.Left - LugSizeInCurrentPuzzle;
        NewY = MouseY + LockingPuzzleSurfaceRectangle.Top - LugSizeInCurrentPuzzle;
      }
    }



    /// <summary>
    /// Compares each piece's truncated position with where its home cell snaps to; one wrong
    /// coordinate makes the result false. With no pieces in the game space, as before any puzzle,
    /// the result is true.
    /// </summary>
    public bool CheckIfThePuzzleIsComplete()
    {
      bool Result = true;

      for (int i = 0; i <= GameSpriteSpace.SpriteCount - 1; i++)
      {
        Sprite Sprite = GameSpriteSpace.Sprites[i];
        if (SpriteIsAJigsawPiece(Sprite))
        {
          PieceInfo Info = Sprite.Tag as PieceInfo;

          // NOTE THIS IS STILL X THEN Y.
          int X = Info.PositionInPuzzle.X;
          int Y = Info.PositionInPuzzle.Y;

          // With the numbers above, piece (2, 1) is expected at 2 * 150 + 200 - 50 = 450 and 1 *
          // 150 + 100 - 50 = 200.
          double ExpectedX = Math.Truncate((double)(X * PieceSizeInCurrentPuzzle.Width + LockingPuzzleSurfaceRectangle.Left - LugSizeInCurrentPuzzle));
          double ExpectedY = Math.Truncate((double)(Y * PieceSizeInCurrentPuzzle.Height + LockingPuzzleSurfaceRectangle.Top - LugSizeInCurrentPuzzle));

          if ((int)ExpectedX != (int)Math.Truncate(Sprite.X))
            Result = false;

          if ((int)ExpectedY != (int)Math.Truncate(Sprite.Y))
            Result = false;
        }
      }

      return Result;
    }



    /// <summary>
    /// Fits the unscaled image's aspect ratio in the virtual screen and places that rectangle
    /// within it; does nothing until a preview frame exists.
    /// </summary>
    public void SetPreviewPictureSize()
    {
      if (PreviewPictureSpriteFrame != null)
      {
        int ImageHeight = PreviewPictureSpriteFrame.Image.Height;
        int ImageWidth = PreviewPictureSpriteFrame.Image.Width;
        int WidthWithinBounds;
        int HeightWithinBounds;
        AspectRatioWithinBounds(ImageWidth, ImageHeight, VirtualScreenWidth, VirtualScreenHeight, out WidthWithinBounds, out HeightWithinBounds);

        Rectangle Source = new Rectangle(0, 0, WidthWithinBounds, HeightWithinBounds);
        Rectangle Dest = new Rectangle(0, 0, VirtualScreenWidth, VirtualScreenHeight);

        Rectangle R = PositionRectangleWithinRectangle(Source, Dest, 0, 0);
        PreviewPictureSprite.X = R.X;
        PreviewPictureSprite.Y = R.Y;
        PreviewPictureSprite.Width = R.Width;
        PreviewPictureSprite.Height = R.Height;
      }
    }



    /// <summary>
    /// Saves the game backdrop before the well-done screen replaces it, hides the pieces and
    /// in-game buttons, and leaves the well-done screen by timer or by a background click.
    /// </summary>
    public void PuzzleCompleted()
    {
      ProgramState = ProgramState.WellDone;

      // Save values so we can revert back to them if we come back from help.
      AfterPuzzleCompletedBackgroundList = LastUsedBackgroundList;
      AfterPuzzleCompletedBackgroundListIndex = LastUsedBackgroundListIndex;
      LoadRandomBackgroundFromList(WellDoneScreens);

      GameLayer.Hide();
      InGameButtons.Hide();

      // NOTE: If (new) sound file 'puzzle complete' does not exist then the previously
      // existing sound will player does playback continues.
      // A silent sound file should be used to stop playback entirely.
      if (Sounds.SoundExists("puzzle complete"))
        Sounds.Stop("in game");
      Sounds.Play("puzzle complete");


      // WellDoneTimeOut may be zero if want to wait for a tap before proceeding with not
      // timing.
      if (WellDoneTimeOut > 0)
      {
        WellDoneTimer.Interval = WellDoneTimeOut;
        WellDoneTimer.Enabled = true;
      }

      // If ! CompletedPuzzleComposedOfIndividualPieces then we have the completed puzzle
      // as a single image sprite that is sitting behind it all, move it in front of the
      // rest of the sprites in that space and show it.
      if (!this.CompletedPuzzleComposedOfIndividualPieces)
      {
        // Hides the pieces and shows the whole picture in their place.
        HideJigsawPieces();
        CompletedPuzzleSprite.Show();
        CompletedPuzzleSprite.BringToFront();
      }
    }



    /// <summary>
    /// Shows a random exit screen and waits, or quits at once when there are none; menu thumbnails
    /// are removed either way.
    /// </summary>
    public void ExitProgram()
    {
      ProgramState = ProgramState.Exit;
      bool ExitScreensExist = ExitScreens.Count > 0;

      if (ExitScreensExist)
      {
        LoadRandomBackgroundFromList(ExitScreens);
        GameLayer.Hide();
        InGameButtons.Hide();
        MenuButtons.Hide();
      }

      // Remove the (possibly very numerous) menu item (item = jigsaw puzzle thumbnail image) Sprites and free their memory.
      RemoveMenuItems();

      Sounds.Stop("menu");
      Sounds.Stop("in game");
      Sounds.Stop("after complete");
      Sounds.Play("exit");

      // If we have an exit screen then display it and don't actually Close() the form.
      if (ExitScreensExist)
      {
        // With an exit screen and a timeout of 0, the program waits for a click, which calls
        // ExitDone.
        if (ExitScreenTimeOut > 0)
        {
          ExitTimer.Interval = ExitScreenTimeOut;
          ExitTimer.Enabled = true;
        }
      }

      // Else - we have no exit screen so exit now.
      else
        ExitDone();
    }



    /// <summary>
    /// Application.Exit closes the form, which raises FormClosing, stopping sounds and unhooking
    /// the Idle handler.
    /// </summary>
    public void ExitDone()
    {
      ExitTimer.Enabled = false;
      Sounds.Stop("exit");
      Application.Exit();
    }



    /// <summary>
    /// Windowed mode uses half the primary screen's size: a 1920x1080 screen gives a 960x540
    /// window, placed within the screen by PositionRectangleWithinRectangle.
    /// </summary>
    public void SetScreenMode(bool FullScreen)
    {
      if (FullScreen)
      {
        this.FormBorderStyle = FormBorderStyle.None;
        Bounds = Screen.PrimaryScreen.Bounds;
      }
      else
      {
        this.FormBorderStyle = FormBorderStyle.Sizable;
        Rectangle ScreenR = Screen.PrimaryScreen.Bounds;
        Rectangle WindowR = new Rectangle(0, 0, ScreenR.Width / 2, ScreenR.Height / 2);

        Rectangle WindowRWithinScreenR = PositionRectangleWithinRectangle(WindowR, ScreenR, 0, 0);

        Bounds = WindowRWithinScreenR;
      }
    }



    /// <summary>
    /// Returns null for a null sprite or one whose Tag isn't a PieceInfo.
    /// </summary>
    public PieceInfo GetPieceInfo(Sprite Piece)
    {
      PieceInfo Result = null;
      if (Piece == null)
        return Result;

      if (Piece.Tag == null)
        return Result;

      if (!(Piece.Tag is PieceInfo))
        return Result;

      return (PieceInfo)Piece.Tag;
    }



    /// <summary>
    /// Finds the piece whose home cell is one column left; null for a piece in column 0 or a sprite
    /// without PieceInfo.
    /// </summary>
    public Sprite GetCorrectPieceToLeft(Sprite Piece)
    {
      Sprite Result = null;

      PieceInfo Info = GetPieceInfo(Piece);
      if (Info != null)
      {
        Point P = Info.PositionInPuzzle;
        P.X = P.X - 1;
        Result = FindJigsawPiece(P);
      }

      return Result;
    }



    /// <summary>
    /// Null for a piece in the last column.
    /// </summary>
    public Sprite GetCorrectPieceToRight(Sprite Piece)
    {
      Sprite Result = null;

      PieceInfo Info = GetPieceInfo(Piece);
      if (Info != null)
      {
        Point P = Info.PositionInPuzzle;
        P.X = P.X + 1;
        Result = FindJigsawPiece(P);
      }

      return Result;
    }



    /// <summary>
    /// Null for a piece in the bottom row.
    /// </summary>
    public Sprite GetCorrectPieceBelow(Sprite Piece)
    {
      Sprite Result = null;

      PieceInfo Info = GetPieceInfo(Piece);
      if (Info != null)
      {
        Point P = Info.PositionInPuzzle;
        P.Y = P.Y + 1;
        Result = FindJigsawPiece(P);
      }

      return Result;
    }



    /// <summary>
    /// Null for a piece in the top row.
    /// </summary>
    public Sprite GetCorrectPieceAbove(Sprite Piece)
    {
      Sprite Result = null;

      PieceInfo Info = GetPieceInfo(Piece);
      if (Info != null)
      {
        Point P = Info.PositionInPuzzle;
        P.Y = P.Y - 1;
        Result = FindJigsawPiece(P);
      }


      return Result;
    }



    /// <summary>
    /// A linear scan returning the first piece with that home cell, or null.
    /// </summary>
    public Sprite FindJigsawPiece(Point XY)
    {
      Sprite Result = null;

      for (int i = 0; i <= GameSpriteSpace.SpriteCount - 1; i++)
      {
        Sprite sprite = GameSpriteSpace.Sprites[i];
        if (SpriteIsAJigsawPiece(sprite))
        {
          PieceInfo Info = GetPieceInfo(sprite);

          if ((Info != null) && (Info.PositionInPuzzle == XY))
          {
            Result = sprite;
            return Result;
          }
        }
      }

      return Result;
    }



    /// <summary>
    /// With three sizes, frame 2 disables More and frame 0 disables Less.
    /// </summary>
    public void UpdateButtonEnabledStates()
    {
      bool Enabled = NumberOfPiecesSprite.FrameIndex1 < NumberOfPiecesFrameSet.FrameCount - 1;
      MorePiecesButton.Enabled = Enabled;
      Enabled = NumberOfPiecesSprite.FrameIndex1 > 0;
      LessPiecesButton.Enabled = Enabled;
    }



    // Used to finalize the drop.
    public void CheckIfSpaceOccupiedAndHandleIfItIs(Sprite DroppedPiece)
    {
      // if overlays locking puzzle surface.
      if (DroppedPiece.X + LugSizeInCurrentPuzzle >= LockingSurfaceSprite.X)
      {
        // These four tests accept a drop when the piece body, the sprite less one lug on each
        // side, lies inside the locking surface: with lug 50 and the surface at X 200, a piece at
        // X 150 passes the first test.
        if (DroppedPiece.Y + LugSizeInCurrentPuzzle >= LockingSurfaceSprite.Y)
        {
          if (DroppedPiece.X + DroppedPiece.Width - LugSizeInCurrentPuzzle <= LockingSurfaceSprite.X + LockingSurfaceSprite.Width)
          {
            if (DroppedPiece.Y + DroppedPiece.Height - LugSizeInCurrentPuzzle <= LockingSurfaceSprite.Y + LockingSurfaceSprite.Height)
            {
              // Pieces share a cell only at exactly the same position, which snapping produces.
              List<Sprite> OccupiedSprites = new List<Sprite>();

              for (int i = 0; i <= GameSpriteSpace.SpriteCount - 1; i++)
              {
                Sprite sprite = GameSpriteSpace.Sprites[i];
                if ((sprite != DroppedPiece) && SpriteIsAJigsawPiece(sprite))
                {
                  if (sprite.XY == DroppedPiece.XY)
                    OccupiedSprites.Add(sprite);
                }
              }

              if (OccupiedSprites.Count > 0)
              {
                // The dropped piece's policy runs first, then the occupying policy for each piece
                // found.
                RunOccupiedSpacePolicy(DroppedPiece, OccupiedSpacePolicyForDroppedPiece);

                for (int i = 0; i <= OccupiedSprites.Count - 1; i++)
                  RunOccupiedSpacePolicy(OccupiedSprites[i], OccupiedSpacePolicyForOccupyingPiece);
              }
            }
          }
        }
      }
    }




    // Execute the occupied space policy.
    public void RunOccupiedSpacePolicy(Sprite Piece, List<string> Policy)
    {
      // Time is read once, so every instruction in the list schedules from the same moment.
      long T = Timeline.Time;
      for (int i = 0; i <= Policy.Count - 1; i++)
        ExecuteOccupiedSpacePolicyItem(Piece, Policy[i], T);
    }



    /// <summary>
    /// Every instruction is tested against every keyword. A prefix match alone is not enough: "move
    /// x" also prefixes "move xy 1", but the rest ("y 1") fails to parse, so only the move xy
    /// branch acts. Amounts are counted in piece sizes.
    /// </summary>
    public void ExecuteOccupiedSpacePolicyItem(Sprite Piece, string PolicyItem, long Time)
    {
      int PuzzleCentreX;
      double PieceCentreX;
      int PuzzleCentreY;
      double PieceCentreY;

      // "Outward" moves the piece away from the centre of the completed-puzzle area. Example: area
      // centre X 512 and piece centre X 300 give a negative Amount, so the piece moves left.
      PuzzleCentreX = ScreenAreaOccupiedByCompletedPuzzle.X + ScreenAreaOccupiedByCompletedPuzzle.Width / 2;
      PuzzleCentreY = ScreenAreaOccupiedByCompletedPuzzle.Y + ScreenAreaOccupiedByCompletedPuzzle.Height / 2;
      PieceCentreX = Piece.Width / 2 + Piece.X;
      PieceCentreY = Piece.Height / 2 + Piece.Y;
      if (PolicyItem == "hide")
        Piece.Hide();
      if (PolicyItem == "show")
        Piece.Show();
      if (PolicyItem == "bring to front")
        Piece.BringToFront();

      if (PolicyItem == "send to back")
      {
        // Only jigsaw pieces are compared, so the piece takes the ZOrder of the lowest piece below
        // it and never goes behind the locking surface.
        int Order = Piece.ZOrder;

        for (int i = 0; i <= GameSpriteSpace.SpriteCount - 1; i++)
        {
          Sprite Sprite = GameSpriteSpace.Sprites[i];
          if (SpriteIsAJigsawPiece(Sprite) && (Sprite.ZOrder < Order))
            Order = Sprite.ZOrder;
        }
        Piece.ZOrder = Order;
      }

      if ((PolicyItem == "bring to front after move") || (PolicyItem == "bring to front after fling"))
      {
        var BringEvent = new BringSpriteToFrontEvent();
        BringEvent.Sprite = Piece;
        // Scheduled 300 after the policy's time, equal to the 300 duration of the moves below, so
        // the piece comes to the front as a move started with it ends.
        BringEvent.StartTime = Time + 300;
        BringEvent.EndTime = BringEvent.StartTime;
        Timeline.Events.Add(BringEvent);
      }

      double Amount;

      // An instant move: "offset x -1" shifts the piece one piece width left at once.
      if (PolicyItemIsThis("offset x", out Amount, PolicyItem))
      {
        PointF XY = Piece.XY;
        XY.X = (float)(XY.X + Amount * PieceSizeInCurrentPuzzle.Width);
        Piece.XY = XY;
      }

      if (PolicyItemIsThis("offset y", out Amount, PolicyItem))
      {
        PointF XY = Piece.XY;
        XY.Y = (float)(XY.Y + Amount * PieceSizeInCurrentPuzzle.Height);
        Piece.XY = XY;
      }

      if (PolicyItemIsThis("offset x outward", out Amount, PolicyItem))
      {
        // The configured sign is ignored; the direction comes from which side of the centre the
        // piece lies on.
        Amount = Math.Abs(Amount);
        if (PuzzleCentreX > PieceCentreX)
          Amount = -Amount;
        PointF XY = Piece.XY;
        XY.X = (float)(XY.X + Amount * PieceSizeInCurrentPuzzle.Width);
        Piece.XY = XY;
      }

      if (PolicyItemIsThis("offset y outward", out Amount, PolicyItem))
      {
        Amount = Math.Abs(Amount);
        if (PuzzleCentreY > PieceCentreY)
          Amount = -Amount;
        PointF XY = Piece.XY;
        XY.Y = (float)(XY.Y + Amount * PieceSizeInCurrentPuzzle.Height);
        Piece.XY = XY;
      }

      // Animated from the current position over a duration of 300: "move y 2" ends two piece
      // heights lower.
      if (PolicyItemIsThis("move x", out Amount, PolicyItem))
      {
        var MoveEvent = new ChangeSpriteXEvent();
        MoveEvent.Sprite = Piece;
        MoveEvent.StartX = Piece.XY.X;
        MoveEvent.EndX = Piece.XY.X + Amount * PieceSizeInCurrentPuzzle.Width;
        MoveEvent.StartTime = Time;
        MoveEvent.Duration = 300;
        Timeline.Events.Add(MoveEvent);
      }

      if (PolicyItemIsThis("move y", out Amount, PolicyItem))
      {
        var MoveEvent = new ChangeSpriteYEvent();
        MoveEvent.Sprite = Piece;
        MoveEvent.StartY = Piece.XY.Y;
        MoveEvent.EndY = Piece.XY.Y + Amount * PieceSizeInCurrentPuzzle.Height;
        MoveEvent.StartTime = Time;
        MoveEvent.Duration = 300;
        Timeline.Events.Add(MoveEvent);
      }

      if (PolicyItemIsThis("move x outward", out Amount, PolicyItem))
      {
        Amount = Math.Abs(Amount);
        if (PuzzleCentreX > PieceCentreX)
          Amount = -Amount;

        var MoveEvent = new ChangeSpriteXEvent();
        MoveEvent.Sprite = Piece;
        MoveEvent.StartX = Piece.XY.X;
        MoveEvent.EndX = Piece.XY.X + Amount * PieceSizeInCurrentPuzzle.Width;
        MoveEvent.StartTime = Time;
        MoveEvent.Duration = 300;
        Timeline.Events.Add(MoveEvent);
      }

      if (PolicyItemIsThis("move y outward", out Amount, PolicyItem))
      {
        Amount = Math.Abs(Amount);
        if (PuzzleCentreY > PieceCentreY)
          Amount = -Amount;

        var MoveEvent = new ChangeSpriteYEvent();
        MoveEvent.Sprite = Piece;
        MoveEvent.StartY = Piece.XY.Y;
        MoveEvent.EndY = Piece.XY.Y + Amount * PieceSizeInCurrentPuzzle.Height;
        MoveEvent.StartTime = Time;
        MoveEvent.Duration = 300;
        Timeline.Events.Add(MoveEvent);
      }

      var Destination = new PointF();

      // Tries the eight cells Amount steps away in the order up-left, up-right, down-right,
      // down-left, up, right, down, left, taking the first with no piece at that exact position;
      // when all eight are taken it picks a random direction without checking it. With Amount 1
      // and 150x150 pieces, the first try is 150 left and 150 up.
      if (PolicyItemIsThis("move xy", out Amount, PolicyItem))
      {
        Destination.X = (float)(Piece.X - Amount * PieceSizeInCurrentPuzzle.Width);
        Destination.Y = (float)(Piece.Y - Amount * PieceSizeInCurrentPuzzle.Height);
        if (JigsawPieceExistsAtLocation(Destination))
        {
          Destination.X = (float)(Piece.X + Amount * PieceSizeInCurrentPuzzle.Width);
          Destination.Y = (float)(Piece.Y - Amount * PieceSizeInCurrentPuzzle.Height);
          if (JigsawPieceExistsAtLocation(Destination))
          {
            Destination.X = (float)(Piece.X + Amount * PieceSizeInCurrentPuzzle.Width);
            Destination.Y = (float)(Piece.Y + Amount * PieceSizeInCurrentPuzzle.Height);
            if (JigsawPieceExistsAtLocation(Destination))
            {
              Destination.X = (float)(Piece.X - Amount * PieceSizeInCurrentPuzzle.Width);
              Destination.Y = (float)(Piece.Y + Amount * PieceSizeInCurrentPuzzle.Height);
              if (JigsawPieceExistsAtLocation(Destination))
              {
                Destination.X = (float)(Piece.X);
                Destination.Y = (float)(Piece.Y - Amount * PieceSizeInCurrentPuzzle.Height);
                if (JigsawPieceExistsAtLocation(Destination))
                {
                  Destination.X = (float)(Piece.X + Amount * PieceSizeInCurrentPuzzle.Width);
                  Destination.Y = (float)(Piece.Y);
                  if (JigsawPieceExistsAtLocation(Destination))
                  {
                    Destination.X = (float)(Piece.X);
                    Destination.Y = (float)(Piece.Y + Amount * PieceSizeInCurrentPuzzle.Height);
                    if (JigsawPieceExistsAtLocation(Destination))
                    {
                      Destination.X = (float)(Piece.X - Amount * PieceSizeInCurrentPuzzle.Width);
                      Destination.Y = (float)(Piece.Y);
                      if (JigsawPieceExistsAtLocation(Destination))
                      {
                        PointF F = FindFirstNonZeroBetweenMinusOneAndOne();
                        Destination.X = (float)(Piece.X + Amount * F.X * PieceSizeInCurrentPuzzle.Width);
                        Destination.Y = (float)(Piece.Y + Amount * F.Y * PieceSizeInCurrentPuzzle.Height);
                      }
                    }
                  }
                }
              }
            }
          }
        }

        var MoveEvent = new ChangeSpriteXYEvent();
        MoveEvent.Sprite = Piece;
        MoveEvent.StartX = Piece.XY.X;
        MoveEvent.EndX = Destination.X;
        MoveEvent.StartY = Piece.XY.Y;
        MoveEvent.EndY = Destination.Y;
        MoveEvent.StartTime = Time;
        MoveEvent.Duration = 300;
        Timeline.Events.Add(MoveEvent);
      }

      if (PolicyItem == "fling")
      {
        // Tries up to 10 random spots outside the locking area for one that overlaps no piece.
        Destination = GetRandomPiecePositionOutsideOfLockingArea(10);

        var MoveEvent = new ChangeSpriteXYEvent();
        MoveEvent.Sprite = Piece;
        MoveEvent.StartX = Piece.XY.X;
        MoveEvent.EndX = Destination.X;
        MoveEvent.StartY = Piece.XY.Y;
        MoveEvent.EndY = Destination.Y;
        MoveEvent.StartTime = Time;
        MoveEvent.Duration = 300;
        Timeline.Events.Add(MoveEvent);
      }
    }



    /// <summary>
    /// Picks one of four strips between ScreenAreaLimitingPuzzlePieces and the locking surface at
    /// random, then a top-left whose body fits in it. Side 0 with limiting left 0, the surface at X
    /// 200, pieces 150 wide and lug 50 gives Min -50 and Max 0, so X runs from -50 to -1 with the
    /// exclusive bound, and the body's right edge stays left of 200.
    /// </summary>
    public PointF GetRandomPiecePositionOutsideOfLockingArea()
    {
      RectangleF LimitingRectangle = ScreenAreaLimitingPuzzlePieces;
      RectangleF ValidRectangle = new RectangleF();
      PointF Result = new PointF();
      int Side = Random.Next(4);
      switch (Side)
      {
        // left edge to locking area,
        case 0:
          ValidRectangle = new RectangleF(LimitingRectangle.Left, LimitingRectangle.Top, (float)(LockingSurfaceSprite.X - LimitingRectangle.Left), LimitingRectangle.Height);
          break;
        // top edge to locking area.
        case 1:
          ValidRectangle = new RectangleF(LimitingRectangle.Left, LimitingRectangle.Top, LimitingRectangle.Width, (float)(LockingSurfaceSprite.Y - LimitingRectangle.Top));
          break;
        // right edge of locking area to right edge of limiting rectangle.
        case 2:
          ValidRectangle = new RectangleF((float)(LockingSurfaceSprite.X + LockingSurfaceSprite.Width), LimitingRectangle.Top, (float)(LimitingRectangle.Right - (LockingSurfaceSprite.X + LockingSurfaceSprite.Width)), LimitingRectangle.Height);
          break;
        // bottom edge of locking area to bottom edge of limiting rectangle.
        case 3:
          ValidRectangle = new RectangleF(LimitingRectangle.Left, (float)(LockingSurfaceSprite.Y + LockingSurfaceSprite.Height), LimitingRectangle.Width, (float)(LimitingRectangle.Bottom - (LockingSurfaceSprite.Y + LockingSurfaceSprite.Height)));
          break;
      }

      int Max;
      int Min = (int)(Math.Ceiling(ValidRectangle.Left) - LugSizeInCurrentPuzzle);
      Max = (int)Math.Floor(ValidRectangle.Right - PieceSizeInCurrentPuzzle.Width - LugSizeInCurrentPuzzle);
      // When the range is empty, sides 2 and 3 take Max and the others Min; across a strip this is
      // the end at the limiting rectangle's edge.
      if (Min < Max)
        Result.X = Random.Next(Min, Max);
      else
      {
        // min and max are to close together to pick amongst so pick one of the two values
        // depending on the side we chose.
        switch (Side)
        {
          case 0:
            Result.X = Min;
            break;
          case 1:
            Result.X = Min;
            break;
          case 2:
            Result.X = Max;
            break;
          case 3:
            Result.X = Min;
            break;
        }
      }

      Min = (int)(Math.Ceiling(ValidRectangle.Top) - LugSizeInCurrentPuzzle);
      Max = (int)Math.Floor(ValidRectangle.Bottom - PieceSizeInCurrentPuzzle.Height - LugSizeInCurrentPuzzle);
      if (Min < Max)
        Result.Y = Random.Next(Min, Max);
      else
      {
        // min and max are too close together to pick amongst so pick one of the two values
        // depending on the side we chose.
        switch (Side)
        {
          case 0:
            Result.Y = Min;
            break;
          case 1:
            Result.Y = Min;
            break;
          case 2:
            Result.Y = Min;
            break;
          case 3:
            Result.Y = Max;
            break;
        }
      }

      return Result;
    }



    /// <summary>
    /// Draws candidates until one's body overlaps no piece body or the attempts run out, and
    /// returns the last candidate either way; lugs are left out of the overlap test. At least one
    /// candidate is drawn even for a count of zero.
    /// </summary>
    public PointF GetRandomPiecePositionOutsideOfLockingArea(int AvoidPieceOverlapUsingXRepititions)
    {
      // Try to find a random position outside of the locking area that doesn't overlap any
      // existing pieces.
      PointF XY;
      bool OverlapFound;
      do
      {
        XY = GetRandomPiecePositionOutsideOfLockingArea();
        var R = new RectangleF(XY.X + LugSizeInCurrentPuzzle, XY.Y + LugSizeInCurrentPuzzle, PieceSizeInCurrentPuzzle.Width, PieceSizeInCurrentPuzzle.Height);

        OverlapFound = false;
        for (int i = 0; i <= GameSpriteSpace.SpriteCount - 1; i++)
        {
          Sprite Piece = GameSpriteSpace.Sprites[i];
          if (SpriteIsAJigsawPiece(Piece))
          {
            var R2 = new RectangleF((float)(Piece.X + LugSizeInCurrentPuzzle), (float)(Piece.Y + LugSizeInCurrentPuzzle), PieceSizeInCurrentPuzzle.Width, PieceSizeInCurrentPuzzle.Height);
            if (R.IntersectsWith(R2))
            {
              OverlapFound = true;
              break;
            }
          }
        }

        --AvoidPieceOverlapUsingXRepititions;
      }
      while (!(!OverlapFound || (AvoidPieceOverlapUsingXRepititions <= 0)));

      return XY;
    }



    /// <summary>
    /// Pieces are moved one at a time, so each later piece avoids those already placed.
    /// </summary>
    public void LayPiecesOutRandomlyOutsideOfLockingArea()
    {
      // Lay the pieces out randomly outside of the locking area, avoiding overlaps where possible.
      for (int i = 0; i <= GameSpriteSpace.SpriteCount - 1; i++)
      {
        Sprite Piece = GameSpriteSpace.Sprites[i];
        if (SpriteIsAJigsawPiece(Piece))
        {
          PointF XY = GetRandomPiecePositionOutsideOfLockingArea(10);
          Piece.XY = XY;
        }
      }
    }


    /// <summary>
    /// Returns true unless the lower-cased name is in the suppression list, so "In Game Help" is
    /// suppressed by an entry "in game help".
    /// </summary>
    public bool ButtonUsesClickSound(string ButtonName)
    {
      ButtonName = ButtonName.ToLower();
      return PreventButtonClickSoundsList.IndexOf(ButtonName) < 0;
    }
    #endregion methods

    #region properties
    public ProgramState ProgramState { get => fProgramState;  set => fProgramState = value; }

    public ProgramState AfterHelpState { get => fAfterHelpState;  set => fAfterHelpState = value; }

    public List<string> AfterHelpBackgroundList { get => fAfterHelpBackgroundList;  set => fAfterHelpBackgroundList = value; }

    public int AfterHelpBackgroundListIndex { get => fAfterHelpBackgroundListIndex;  set => fAfterHelpBackgroundListIndex = value; }

    public List<Sprite> AfterHelpReshowList { get => fAfterHelpReshowList;  set => fAfterHelpReshowList = value; }

    public List<string> AfterPuzzleCompletedBackgroundList { get => fAfterPuzzleCompletedBackgroundList;  set => fAfterPuzzleCompletedBackgroundList = value; }

    public int AfterPuzzleCompletedBackgroundListIndex { get => fAfterPuzzleCompletedBackgroundListIndex;  set => fAfterPuzzleCompletedBackgroundListIndex = value; }

    public string ApplicationFolder
    {
      get { return fApplicationFolder; }
    }



    public string GraphicsFolder
    {
      get { return fGraphicsFolder; }
    }



    public string PuzzlesFolder
    {
      get { return fPuzzlesFolder; }
    }



    public string SoundsFolder
    {
      get { return fSoundsFolder; }
    }



    public Random Random
    {
      get { return fRandom; }
    }



    public SpriteEngine SpriteEngine { get => fSpriteEngine;  set => fSpriteEngine = value; }

    public Timeline Timeline { get => fTimeline;  set => fTimeline = value; }

    public Rectangle ScreenAreaOccupiedByCompletedPuzzle { get => fScreenAreaOccupiedByCompletedPuzzle;  set => fScreenAreaOccupiedByCompletedPuzzle = value; }

    public Rectangle PuzzlePieceClippingArea { get => fPuzzlePieceClippingArea;  set => fPuzzlePieceClippingArea = value; }

    public Rectangle ScreenAreaLimitingPuzzlePieces { get => fScreenAreaLimitingPuzzlePieces;  set => fScreenAreaLimitingPuzzlePieces = value; }

    public bool JigsawPieceClippingDuringDraggingEnabled { get => fJigsawPieceClippingDuringDraggingEnabled;  set => fJigsawPieceClippingDuringDraggingEnabled = value; }

    public bool FullScreenEnabled { get => fFullScreenEnabled;  set => fFullScreenEnabled = value; }

    public List<Size> UserSelectablePuzzleSizes { get => fUserSelectablePuzzleSizes;  set => fUserSelectablePuzzleSizes = value; }

    public SpriteSpace BackgroundSpriteSpace { get => fBackgroundSpriteSpace;  set => fBackgroundSpriteSpace = value; }

    public SpriteSpace GameSpriteSpace { get => fGameSpriteSpace;  set => fGameSpriteSpace = value; }

    public SpriteSpace OverEverythingSpriteSpace { get => fOverEverythingSpriteSpace;  set => fOverEverythingSpriteSpace = value; }

    public Layer BackgroundLayer { get => fBackgroundLayer;  set => fBackgroundLayer = value; }

    public Layer GameLayer { get => fGameLayer;  set => fGameLayer = value; }

    public Layer OverEverythingLayer { get => fOverEverythingLayer;  set => fOverEverythingLayer = value; }

    public int VirtualScreenWidth
    {
      get { return fVirtualScreenWidth; }
    }



    public int VirtualScreenHeight
    {
      get { return fVirtualScreenHeight; }
    }

    public Color LockingAreaColor { get => fLockingAreaColor;  set => fLockingAreaColor = value; }

    public Color ShowingPictureBackgroundColor { get => fShowingPictureBackgroundColor;  set => fShowingPictureBackgroundColor = value; }

    public List<string> TitleScreens { get => fTitleScreens;  set => fTitleScreens = value; }

    public List<string> ExitScreens { get => fExitScreens;  set => fExitScreens = value; }

    public List<string> MenuScreens { get => fMenuScreens;  set => fMenuScreens = value; }

    public List<string> GameBackdropScreens { get => fGameBackdropScreens;  set => fGameBackdropScreens = value; }

    public List<string> HelpScreens { get => fHelpScreens;  set => fHelpScreens = value; }

    public List<string> WellDoneScreens { get => fWellDoneScreens;  set => fWellDoneScreens = value; }

    public StandardSprite BackgroundSprite { get => fBackgroundSprite;  set => fBackgroundSprite = value; }

    public SpriteFrame BackgroundSpriteFrame { get => fBackgroundSpriteFrame;  set => fBackgroundSpriteFrame = value; }

    public List<string> LastUsedBackgroundList { get => fLastUsedBackgroundList;  set => fLastUsedBackgroundList = value; }

    public int LastUsedBackgroundListIndex { get => fLastUsedBackgroundListIndex;  set => fLastUsedBackgroundListIndex = value; }

    public SpriteGroup MenuButtons { get => fMenuButtons;  set => fMenuButtons = value; }

    public SpriteGroup InGameButtons { get => fInGameButtons;  set => fInGameButtons = value; }

    public string[] FilesInGraphicsFolder { get => fFilesInGraphicsFolder;  set => fFilesInGraphicsFolder = value; }

    public int MenuPageIndex { get => fMenuPageIndex;  set => fMenuPageIndex = value; }

    public int MenuPageCount { get => fMenuPageCount;  set => fMenuPageCount = value; }

    public string MenuPagesFilename
    {
      get { return fMenuPagesFilename; }
    }



    public DisposingList<SpriteFrame> MenuItemSpriteFrames { get => fMenuItemSpriteFrames;  set => fMenuItemSpriteFrames = value; }

    public List<Sprite> MenuItemSprites { get => fMenuItemSprites;  set => fMenuItemSprites = value; }

    public DisposingList<SpriteFrame> JigsawPiecesFrames { get => fJigsawPiecesFrames;  set => fJigsawPiecesFrames = value; }

    public StandardSprite LockingSurfaceSprite { get => fLockingSurfaceSprite;  set => fLockingSurfaceSprite = value; }

    public SpriteFrame LockingSurfaceSpriteFrame { get => fLockingSurfaceSpriteFrame;  set => fLockingSurfaceSpriteFrame = value; }

    public SpriteFrame PreviewPictureSpriteFrame { get => fPreviewPictureSpriteFrame;  set => fPreviewPictureSpriteFrame = value; }

    public ButtonSprite PreviousPageButton { get => fPreviousPageButton;  set => fPreviousPageButton = value; }

    public ButtonSprite NextPageButton { get => fNextPageButton;  set => fNextPageButton = value; }

    public ButtonSprite LessPiecesButton { get => fLessPiecesButton;  set => fLessPiecesButton = value; }

    public ButtonSprite MorePiecesButton { get => fMorePiecesButton;  set => fMorePiecesButton = value; }

    public StandardSprite NumberOfPiecesSprite { get => fNumberOfPiecesSprite;  set => fNumberOfPiecesSprite = value; }

    public ButtonSprite MenuHelpButton { get => fMenuHelpButton;  set => fMenuHelpButton = value; }

    public ButtonSprite MenuExitButton { get => fMenuExitButton;  set => fMenuExitButton = value; }

    public ButtonSprite InGameHelpButton { get => fInGameHelpButton;  set => fInGameHelpButton = value; }

    public ButtonSprite NewButton { get => fNewButton;  set => fNewButton = value; }

    public ButtonSprite PictureButton { get => fPictureButton;  set => fPictureButton = value; }

    public ButtonSprite InGameExitButton { get => fInGameExitButton;  set => fInGameExitButton = value; }

    public ButtonSprite ReturnFromPreviewButton { get => fReturnFromPreviewButton;  set => fReturnFromPreviewButton = value; }

    public SolidColorSprite SolidSprite { get => fSolidSprite;  set => fSolidSprite = value; }

    public StandardSprite PreviewPictureSprite { get => fPreviewPictureSprite;  set => fPreviewPictureSprite = value; }

    public StandardSprite CompletedPuzzleSprite { get => fCompletedPuzzleSprite;  set => fCompletedPuzzleSprite = value; }

    public FrameSet PreviousPageButtonFrameSet { get => fPreviousPageButtonFrameSet;  set => fPreviousPageButtonFrameSet = value; }

    public FrameSet NextPageButtonFrameSet { get => fNextPageButtonFrameSet;  set => fNextPageButtonFrameSet = value; }

    public FrameSet LessPiecesButtonFrameSet { get => fLessPiecesButtonFrameSet;  set => fLessPiecesButtonFrameSet = value; }

    public FrameSet MorePiecesButtonFrameSet { get => fMorePiecesButtonFrameSet;  set => fMorePiecesButtonFrameSet = value; }

    public FrameSet NumberOfPiecesFrameSet { get => fNumberOfPiecesFrameSet;  set => fNumberOfPiecesFrameSet = value; }

    public FrameSet MenuHelpButtonFrameSet { get => fMenuHelpButtonFrameSet;  set => fMenuHelpButtonFrameSet = value; }

    public FrameSet MenuExitButtonFrameSet { get => fMenuExitButtonFrameSet;  set => fMenuExitButtonFrameSet = value; }

    public FrameSet InGameHelpButtonFrameSet { get => fInGameHelpButtonFrameSet;  set => fInGameHelpButtonFrameSet = value; }

    public FrameSet NewButtonFrameSet { get => fNewButtonFrameSet;  set => fNewButtonFrameSet = value; }

    public FrameSet PictureButtonFrameSet { get => fPictureButtonFrameSet;  set => fPictureButtonFrameSet = value; }

    public FrameSet InGameExitButtonFrameSet { get => fInGameExitButtonFrameSet;  set => fInGameExitButtonFrameSet = value; }

    public FrameSet ReturnFromPreviewButtonFrameSet { get => fReturnFromPreviewButtonFrameSet;  set => fReturnFromPreviewButtonFrameSet = value; }

    public Sprite PieceWeAreDragging { get => fPieceWeAreDragging;  set => fPieceWeAreDragging = value; }

    public PointF PieceDragStartMouseXY { get => fPieceDragStartMouseXY;  set => fPieceDragStartMouseXY = value; }

    public PointF PieceDragStartPieceXY { get => fPieceDragStartPieceXY;  set => fPieceDragStartPieceXY = value; }

    public Bitmap CurrentPuzzleBitmapUnscaled { get => fCurrentPuzzleBitmapUnscaled;  set => fCurrentPuzzleBitmapUnscaled = value; }

    public Rectangle LockingPuzzleSurfaceRectangle { get => fLockingPuzzleSurfaceRectangle;  set => fLockingPuzzleSurfaceRectangle = value; }

    public int NumberOfPiecesHighInCurrentPuzzle { get => fNumberOfPiecesHighInCurrentPuzzle;  set => fNumberOfPiecesHighInCurrentPuzzle = value; }

    public int NumberOfPiecesWideInCurrentPuzzle { get => fNumberOfPiecesWideInCurrentPuzzle;  set => fNumberOfPiecesWideInCurrentPuzzle = value; }

    public int LugSizeInCurrentPuzzle { get => fLugSizeInCurrentPuzzle;  set => fLugSizeInCurrentPuzzle = value; }

    public Size PieceSizeInCurrentPuzzle { get => fPieceSizeInCurrentPuzzle;  set => fPieceSizeInCurrentPuzzle = value; }

    public Size PieceSizePlusBordersInCurrentPuzzle { get => fPieceSizePlusBordersInCurrentPuzzle;  set => fPieceSizePlusBordersInCurrentPuzzle = value; }

    public Point InGameHelpButtonPosition { get => fInGameHelpButtonPosition;  set => fInGameHelpButtonPosition = value; }

    public Point NewButtonPosition { get => fNewButtonPosition;  set => fNewButtonPosition = value; }

    public Point PictureButtonPosition { get => fPictureButtonPosition;  set => fPictureButtonPosition = value; }

    public Point InGameExitButtonPosition { get => fInGameExitButtonPosition;  set => fInGameExitButtonPosition = value; }

    public Point ReturnFromPreviewButtonPosition { get => fReturnFromPreviewButtonPosition;  set => fReturnFromPreviewButtonPosition = value; }

    public int PreservedMenuBackgroundIndex { get => fPreservedMenuBackgroundIndex;  set => fPreservedMenuBackgroundIndex = value; }

    public SoundStore Sounds { get => fSounds;  set => fSounds = value; }

    public bool SoundEnabled { get => fSoundEnabled;  set => fSoundEnabled = value; }

    public bool TitleSoundPlaysToEndEnabled { get => fTitleSoundPlaysToEndEnabled;  set => fTitleSoundPlaysToEndEnabled = value; }

    public string DropPieceSoundFilename { get => fDropPieceSoundFilename;  set => fDropPieceSoundFilename = value; }

    public bool LugsMustRemainInLimitedArea { get => fLugsMustRemainInLimitedArea;  set => fLugsMustRemainInLimitedArea = value; }

    public bool CompletedPuzzleComposedOfIndividualPieces { get => fCompletedPuzzleComposedOfIndividualPieces;  set => fCompletedPuzzleComposedOfIndividualPieces = value; }

    public List<string> OccupiedSpacePolicyForDroppedPiece { get => fOccupiedSpacePolicyForDroppedPiece;  set => fOccupiedSpacePolicyForDroppedPiece = value; }

    public List<string> OccupiedSpacePolicyForOccupyingPiece { get => fOccupiedSpacePolicyForOccupyingPiece;  set => fOccupiedSpacePolicyForOccupyingPiece = value; }

    public List<string> PreventButtonClickSoundsList { get => fPreventButtonClickSoundsList;  set => fPreventButtonClickSoundsList = value; }

    /// <summary>
    /// Places and shows one menu control from a page element's X and Y; controls the page doesn't
    /// list stay hidden after LoadMenuPage hid them all.
    /// </summary>
    void LoadConfigurationFileReadButton(Sprite Button, XmlTextReader Reader)
    {
      Button.Show();
      Button.X = StrToIntDef(Reader.GetAttribute("X"), 0);
      Button.Y = StrToIntDef(Reader.GetAttribute("Y"), 0);
    }



    /// <summary>
    /// A MenuItem without Filename is ignored. Over and down frames fall back to the up frame,
    /// which also stands in for the down and disabled states. Each frame joins MenuItemSpriteFrames
    /// before it loads, so a frame whose load throws is still disposed with the page.
    /// </summary>
    void LoadMenuPageProcessMenuItem(XmlTextReader Reader)
    {
      string Filename = Reader.GetAttribute("Filename");
      if (Filename != null)
      {
        string MouseOverFilename = Reader.GetAttribute("MouseOverFilename");
        string MouseDownFilename = Reader.GetAttribute("MouseDownFilename");

        Filename = Path.Combine(PuzzlesFolder, Filename);
        if (MouseOverFilename != null)
          MouseOverFilename = Path.Combine(PuzzlesFolder, MouseOverFilename);
        if (MouseDownFilename != null)
          MouseDownFilename = Path.Combine(PuzzlesFolder, MouseDownFilename);

        int X = StrToIntDef(Reader.GetAttribute("X"), 0);
        int Y = StrToIntDef(Reader.GetAttribute("Y"), 0);
        // Width falls back to 1, and the height follows the up image's aspect ratio at that width.
        int Width = StrToIntDef(Reader.GetAttribute("Width"), 1);

        ButtonSprite Button;

        SpriteFrame UpFrame = new SpriteFrame();
        MenuItemSpriteFrames.Add(UpFrame);
        UpFrame.LoadFromFile(Filename);

        SpriteFrame OverFrame = UpFrame;
        SpriteFrame MouseDownFrame = UpFrame;

        if (MouseOverFilename != null)
        {
          OverFrame = new SpriteFrame();
          MenuItemSpriteFrames.Add(OverFrame);
          OverFrame.LoadFromFile(MouseOverFilename);
        }

        if (MouseDownFilename != null)
        {
          MouseDownFrame = new SpriteFrame();
          MenuItemSpriteFrames.Add(MouseDownFrame);
          MouseDownFrame.LoadFromFile(MouseDownFilename);
        }


        Button = new ButtonSprite();
        MenuItemSprites.Add(Button);

        Button.X = X;
        Button.Y = Y;
        Button.Width = Width;
        Button.Height = AspectRatioGetHeight(UpFrame.Image.Width, UpFrame.Image.Height, Width);
        Button.UpFrame = UpFrame;
        Button.DownFrame = UpFrame;
        Button.UpOverFrame = OverFrame;
        Button.DownOverFrame = OverFrame;
        Button.UpMouseDownFrame = MouseDownFrame;
        Button.DownMouseDownFrame = MouseDownFrame;
        Button.UpDisabledFrame = UpFrame;
        Button.DownDisabledFrame = UpFrame;
        // Click passes this full path to PlayJigsaw, which also derives the pieces folder from it.
        Button.Name = Filename;
        BackgroundSpriteSpace.Add(Button);
      }
    }



    /// <summary>
    /// Reads until the next node named Page, normally this page's end tag, so other pages' elements
    /// are never touched; unknown names are ignored.
    /// </summary>
    void LoadMenuPageProcessPage(XmlTextReader Reader)
    {
      while (true)
      {
        if (!Reader.Read() || (Reader.Name == "Page"))
          break;

        string s = Reader.Name;
        if (s == "PreviousPageButton")
          LoadConfigurationFileReadButton(PreviousPageButton, Reader);
        else if (s == "NextPageButton")
          LoadConfigurationFileReadButton(NextPageButton, Reader);
        else if (s == "LessPiecesButton")
          LoadConfigurationFileReadButton(LessPiecesButton, Reader);
        else if (s == "MorePiecesButton")
          LoadConfigurationFileReadButton(MorePiecesButton, Reader);
        else if (s == "NumberOfPieces")
          LoadConfigurationFileReadButton(NumberOfPiecesSprite, Reader);
        else if (s == "HelpButton")
          LoadConfigurationFileReadButton(MenuHelpButton, Reader);
        else if (s == "ExitButton")
          LoadConfigurationFileReadButton(MenuExitButton, Reader);
        else if (s == "MenuItem")
          LoadMenuPageProcessMenuItem(Reader);
      }
    }



    /// <summary>
    /// Records only visible sprites, so ReturnFromHelp doesn't show ones that were hidden.
    /// </summary>
    void AfterHelpReshowListProcessSprite(Sprite ASprite)
    {
      if (ASprite.Visible)
      {
        AfterHelpReshowList.Add(ASprite);
        ASprite.Hide();
      }
    }



    /// <summary>
    /// Each side falls back to 0 through StrToIntDef.
    /// </summary>
    Size LoadConfigurationFileReadSize(XmlTextReader Reader)
    {
      int W = StrToIntDef(Reader.GetAttribute("Width"), 0);
      int H = StrToIntDef(Reader.GetAttribute("Height"), 0);
      return new Size(W, H);
    }



    /// <summary>
    /// Reads Width and Height through LoadConfigurationFileReadSize, then Left and Top.
    /// </summary>
    Rectangle LoadConfigurationFileReadRectangle(XmlTextReader Reader)
    {

      Size s = LoadConfigurationFileReadSize(Reader);
      int L = StrToIntDef(Reader.GetAttribute("Left"), 0);
      int T = StrToIntDef(Reader.GetAttribute("Top"), 0);
      return new Rectangle(L, T, s.Width, s.Height);
    }



    /// <summary>
    /// Accepts 0 and 1, then, ignoring case, anything starting with N or Y, OFF and ON, FALSE and
    /// TRUE; anything else, including a missing attribute, is false. By the first-letter tests
    /// "nope" is false and "yeah" is true.
    /// </summary>
    bool LoadConfigurationFileReadBool(string AttributeName, XmlTextReader Reader)
    {
      string s;
      var Result = false;

      s = Reader.GetAttribute(AttributeName);
      if (string.IsNullOrEmpty(s))
        return Result;

      // 0 or 1?
      if (s == "0")
        return Result;

      if (s == "1")
      {
        Result = true;
        return Result;
      }

      s = s.ToUpper();

      // "N", "No"?
      if (s[0] == 'N')
        return Result;

      // "Y", "Yes"?
      if (s[0] == 'Y')
      {
        Result = true;
        return Result;
      }

      // "Off", "On"?
      if (s == "OFF")
        return Result;

      if (s == "ON")
      {
        Result = true;
        return Result;
      }

      // False, True
      if (s == "FALSE")
        return Result;

      if (s == "TRUE")
      {
        Result = true;
        return Result;
      }

      // else - is not one of the things that represent true - assume false.
      return Result;
    }



    bool LoadConfigurationFileReadEnabled(XmlTextReader Reader)
    {
      return LoadConfigurationFileReadBool("Enabled", Reader);
    }



    /// <summary>
    /// Callers pass the field's current value as the fallback.
    /// </summary>
    int LoadConfigurationFileReadMilliseconds([DefaultParameterValue(3000)] int ADefault, XmlTextReader Reader)
    {
      return StrToIntDef(Reader.GetAttribute("Milliseconds"), ADefault);
    }



    /// <summary>
    /// Alpha falls back to 255, fully opaque, and each colour channel to 0.
    /// </summary>
    Color LoadConfigurationFileReadRGBA(XmlTextReader Reader)
    {
      int A = StrToIntDef(Reader.GetAttribute("Alpha"), 255);
      int R = StrToIntDef(Reader.GetAttribute("Red"), 0);
      int G = StrToIntDef(Reader.GetAttribute("Green"), 0);
      int B = StrToIntDef(Reader.GetAttribute("Blue"), 0);
      return Color.FromArgb(A, R, G, B);
    }



    Point LoadConfigurationFileReadPoint(XmlTextReader Reader)
    {
      var Result = new Point();
      Result.X = StrToIntDef(Reader.GetAttribute("X"), 0);
      Result.Y = StrToIntDef(Reader.GetAttribute("Y"), 0);
      return Result;
    }



    string LoadConfigurationFileReadText(XmlTextReader Reader)
    {
      return Reader.GetAttribute("Filename");
    }



    /// <summary>
    /// Replaces the list with the comma-separated parts of the element's text, lower-cased:
    /// "Hide,Show" gives "hide" and "show". Returns true for an empty element or on reaching the
    /// matching end tag, and false if the document ends first.
    /// </summary>
    bool LoadConfigurationFileReadOccupiedSpacePolicyEntry(List<string> InstructionList, string EndTag, XmlTextReader Reader)
    {
      InstructionList.Clear();
      if (Reader.IsEmptyElement)
        return true;

      while (true)
      {
        if (!Reader.Read())
          return false;

        if (Reader.Name == EndTag)
          return Reader.NodeType == XmlNodeType.EndElement;

        if (Reader.NodeType == XmlNodeType.Text)
        {
          string S = Reader.Value;

          List<string> Parts = SplitString(S, ',', true, true);
          for (int i = 0; i <= Parts.Count - 1; i++)
          {
            string Instruction = Parts[i].ToLower();
            InstructionList.Add(Instruction);
          }
        }
      }
    }



    /// <summary>
    /// Fills the DroppedPiece and OccupyingPiece lists from their children; a child that is absent
    /// leaves its list as before. Returns false when the document ends early.
    /// </summary>
    bool LoadConfigurationFileReadOccupiedSpacePolicy(XmlTextReader Reader)
    {
      // 'OccupiedSpacePolicy' - policy to follow when a piece is dropped onto occupied space.
      if (Reader.IsEmptyElement)
        return true;

      while (true)
      {
        if (!Reader.Read())
          return false;

        if (Reader.Name == "OccupiedSpacePolicy")
          return Reader.NodeType == XmlNodeType.EndElement;

        if (Reader.NodeType == XmlNodeType.Element)
        {
          if ((Reader.Name == "DroppedPiece") && !LoadConfigurationFileReadOccupiedSpacePolicyEntry(OccupiedSpacePolicyForDroppedPiece, "DroppedPiece", Reader))
            return false;

          if ((Reader.Name == "OccupyingPiece") && !LoadConfigurationFileReadOccupiedSpacePolicyEntry(OccupiedSpacePolicyForOccupyingPiece, "OccupyingPiece", Reader))
            return false;
        }
      }
    }



    /// <summary>
    /// Appends rather than replaces, so several PreventButtonClickSounds elements add up.
    /// </summary>
    bool GetTextStringIntoPreventButtonClickSoundsList(string EndTag, XmlTextReader Reader)
    {
      if (Reader.IsEmptyElement)
        return true;

      while (true)
      {
        if (!Reader.Read())
          return false;

        if (Reader.Name == EndTag)
          return Reader.NodeType == XmlNodeType.EndElement;

        if (Reader.NodeType == XmlNodeType.Text)
        {
          string S = Reader.Value;
          List<string> Parts = SplitString(S, ',', true, true);
          for (int i = 0; i <= Parts.Count - 1; i++)
          {
            string Instruction = Parts[i].ToLower();
            PreventButtonClickSoundsList.Add(Instruction);
          }
        }
      }
    }



    /// <summary>
    /// Runs piece generation for every MenuItem with a Filename on the page, stopping at the page's
    /// end tag.
    /// </summary>
    void CreateAndSavePieceImagesProcessPage(XmlTextReader Reader)
    {
      while (true)
      {
        if (!Reader.Read() || (Reader.Name == "Page"))
          break;

        if (Reader.Name == "MenuItem")
        {
          string Filename = Reader.GetAttribute("Filename");
          if (Filename != null)
          {
            Filename = Path.Combine(PuzzlesFolder, Filename);
            CreateAndSavePieceImages(Filename);
          }
        }
      }
    }



    /// <summary>
    /// Strips the keyword and parses the rest: "move x 2" against "move x" leaves "2", giving true
    /// and 2. Parsing uses the current culture's number format; on false the value is 0.
    /// </summary>
    bool PolicyItemIsThis(string PolicyItemText, out double ParameterValue, string PolicyItem)
    {
      string S;

      var Result = false;
      ParameterValue = 0;

      if (PolicyItem.StartsWith(PolicyItemText))
      {
        S = PolicyItem.Remove(0, PolicyItemText.Length);
        S = S.Trim();
        Result = Double.TryParse(S, out ParameterValue);
      }

      return Result;
    }



    /// <summary>
    /// Draws X and Y from -1, 0 and 1 and retries only on (0, 0), leaving eight equally likely
    /// directions.
    /// </summary>
    PointF FindFirstNonZeroBetweenMinusOneAndOne()
    {
      var Result = new PointF();

      // Pick a random direction, other than 0,0.
      bool RandomPositionChosenOK;
      do
      {
        Result.X = -1 + Random.Next(3);
        Result.Y = -1 + Random.Next(3);

        RandomPositionChosenOK = Result.X != 0 || Result.Y != 0;
      }
      while (!RandomPositionChosenOK);

      return Result;
    }
    #endregion properties
  }
}
