/*
 * Shows numbered page images from one folder inside a target rectangle over a solid background,
 * with four button sprites on top, and turns sprite clicks and timer ticks into one ClickEvent
 * plus play and stop sound events. The constructor routes every sprite click to ButtonClicked and
 * the timer tick to TimerTick, then Load finds the button strips and page files, reads
 * configuration.xml and applies the current visible state. The CurrentPageIndex setter does most
 * of the work on a page change: it fires the old page's hide sounds, reloads the image, updates
 * the buttons, fires the new page's show sounds and starts the one-shot timer. Visible attaches
 * all sprites to Parent or detaches them, which is why Parent and TargetRectangle can only be
 * changed while hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using BRITETIX.GenericTypes;

namespace BRITETIX.SpriteEngine1
  {
  /// <summary>
  /// Shows numbered page images ("page 1", "page 2", ...) from one folder in a target rectangle,
  /// with optional back, done, previous and next buttons, timed page advance, and per-page sound
  /// signals raised as events.
  /// </summary>
  public class PageDisplayer : DisposableObject
    {
    /// <summary>
    /// Default options disable Previous on the first page and Next on the last page but keep both
    /// shown. Attributes in configuration.xml can override them during Load.
    /// </summary>
    private bool fDisablePreviousPageButtonOnFirstPage = true;
    private bool fDisableNextPageButtonOnLastPage = true;
    private bool fHidePreviousPageButtonOnFirstPage;
    private bool fHideNextPageButtonOnLastPage;
    /// <summary>
    /// When true, the black background sprite covers the target rectangle whenever the displayer is
    /// visible.
    /// </summary>
    private bool fUseBackground = true;

    private string fPagesFolder;

    /// <summary>
    /// Zero-based, so it starts on the first page. XML page elements are one-based, so "Page1"
    /// refers to index 0.
    /// </summary>
    private int fCurrentPageIndex;
    private System.Drawing.RectangleF fTargetRectangle;
    private SpriteContainer fParent;
    /// <summary>
    /// Starts false, so Load in the constructor runs with every sprite detached and no image loaded
    /// until Show.
    /// </summary>
    private bool fVisible;

    /// <summary>
    /// Also true for any negative index.
    /// </summary>
    public bool CurrentPageIsFirstPage
      {
      get
        {
        return (CurrentPageIndex <= 0);
        }
      }

    /// <summary>
    /// With zero pages, PageCount - 1 is -1, so index 0 counts as both first and last page. With 3
    /// pages, index 2 is the last page.
    /// </summary>
    public bool CurrentPageIsLastPage
      {
      get
        {
        return (CurrentPageIndex >= (PageCount - 1));
        }
      }

    /// <summary>
    /// Per-page display time in milliseconds, where 0 means "use DefaultPageTime". The list holds
    /// structs, so the setter reads a copy, changes it and writes it back; changing the copy alone
    /// would leave the list unchanged.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("PageTimes")]
    public int this[int PageIndex]
      {
      // The list indexer throws ArgumentOutOfRangeException for an index outside 0..PageCount-1.
      get
        {
        return PageFilenameAndDisplayTimeList[PageIndex].Milliseconds;
        }

      set
        {
        PageFilenameAndDisplayTime tmpPageFilenameAndDisplayTime = PageFilenameAndDisplayTimeList[PageIndex];
        tmpPageFilenameAndDisplayTime.Milliseconds = value;
        PageFilenameAndDisplayTimeList[PageIndex] = tmpPageFilenameAndDisplayTime;
        }
      }

    /// <summary>
    /// Filled from configuration.xml during Load. PlayOrStopPageSounds scans all of it on every
    /// show, hide and page change.
    /// </summary>
    private List<PageSoundEvent> PageSoundEvents = new List<PageSoundEvent>();

    public System.Drawing.RectangleF TargetRectangle
      {
      // The background is resized here, but the page sprite's rectangle is derived from the target
      // only when an image loads. For example, a new target takes effect on the page at the next
      // Show.
      set
        {
        if (Visible)
          throw new System.Exception ("Cannot set PageDisplayer's target rectangle while it's visible");

        fTargetRectangle = value;
        BackgroundSprite.Rectangle = value;
        }

      get
        {
        return fTargetRectangle;
        }
      }

    private SolidColorSprite fBackgroundSprite;
    private StandardSprite fPageSprite;
    private ButtonSprite fBackButton;
    private ButtonSprite fDoneButton;
    private ButtonSprite fPreviousPageButton;
    private ButtonSprite fNextPageButton;

    /// <summary>
    /// The constructor makes this frame PageSprite.Frame1. Page images are loaded into and cleared
    /// from this field.
    /// </summary>
    private SpriteFrame fPageSpriteSpriteFrame = new SpriteFrame();

    /// <summary>
    /// Load passes each frame set to its button through SetFrameSet, even when no image file was
    /// found for it.
    /// </summary>
    private FrameSet fBackButtonFrameSet = new FrameSet();
    private FrameSet fDoneButtonFrameSet = new FrameSet();
    private FrameSet fPreviousPageButtonFrameSet = new FrameSet();
    private FrameSet fNextPageButtonFrameSet = new FrameSet();

    /// <summary>
    /// One entry per page, in page-number order, so list index = page number - 1.
    /// </summary>
    private List<PageFilenameAndDisplayTime> fPageFilenameAndDisplayTimeList = new List<PageFilenameAndDisplayTime>();

    /// <summary>
    /// A Windows Forms timer raises Tick through the UI message loop, so TimerTick runs on the same
    /// thread as the sprite click handlers.
    /// </summary>
    private System.Windows.Forms.Timer fTimer = new System.Windows.Forms.Timer();
    /// <summary>
    /// Stays 0 (no timed advance) unless the DefaultPageTime property or an AllPages NextPageTime
    /// attribute sets it.
    /// </summary>
    private int fDefaultPageTime;
    private bool fPreviousPageButtonTriggersPageChangeAutomatically = true;
    private bool fNextPageButtonTriggersPageChangeAutomatically = true;
    /// <summary>
    /// By default a page or background click moves forward, and on the last page it raises done.
    /// </summary>
    private bool fPageClickTriggersNextPageAutomatically = true;
    private bool fPageClickOnLastPageTriggersDone = true;
    /// <summary>
    /// False by default, so Next on the last page raises done only when code or XML turns this on.
    /// </summary>
    private bool fNextPageButtonTriggersDoneOnLastPage;
    /// <summary>
    /// When true, each done event disables the timer before handlers run.
    /// </summary>
    private bool fWhenDoneStopTimedPageChanges = true;

    protected SolidColorSprite BackgroundSprite
      {
      get
        {
        return fBackgroundSprite;
        }

      set
        {
        fBackgroundSprite = value;
        }
      }

    protected StandardSprite PageSprite
      {
      get
        {
        return fPageSprite;
        }

      set
        {
        fPageSprite = value;
        }
      }

    protected ButtonSprite BackButton
      {
      get
        {
        return fBackButton;
        }

      set
        {
        fBackButton = value;
        }
      }

    protected ButtonSprite DoneButton
      {
      get
        {
        return fDoneButton;
        }

      set
        {
        fDoneButton = value;
        }
      }

    protected ButtonSprite PreviousPageButton
      {
      get
        {
        return fPreviousPageButton;
        }

      set
        {
        fPreviousPageButton = value;
        }
      }

    protected ButtonSprite NextPageButton
      {
      get
        {
        return fNextPageButton;
        }

      set
        {
        fNextPageButton = value;
        }
      }

    protected SpriteFrame PageSpriteSpriteFrame
      {
      get
        {
        return fPageSpriteSpriteFrame;
        }

      set
        {
        fPageSpriteSpriteFrame = value;
        }
      }

    protected FrameSet BackButtonFrameSet
      {
      get
        {
        return fBackButtonFrameSet;
        }

      set
        {
        fBackButtonFrameSet = value;
        }
      }

    protected FrameSet DoneButtonFrameSet
      {
      get
        {
        return fDoneButtonFrameSet;
        }

      set
        {
        fDoneButtonFrameSet = value;
        }
      }

    protected FrameSet PreviousPageButtonFrameSet
      {
      get
        {
        return fPreviousPageButtonFrameSet;
        }

      set
        {
        fPreviousPageButtonFrameSet = value;
        }
      }

    protected FrameSet NextPageButtonFrameSet
      {
      get
        {
        return fNextPageButtonFrameSet;
        }

      set
        {
        fNextPageButtonFrameSet = value;
        }
      }

    protected List<PageFilenameAndDisplayTime> PageFilenameAndDisplayTimeList
      {
      get
        {
        return fPageFilenameAndDisplayTimeList;
        }

      set
        {
        fPageFilenameAndDisplayTimeList = value;
        }
      }

    protected System.Windows.Forms.Timer Timer
      {
      get
        {
        return fTimer;
        }

      set
        {
        fTimer = value;
        }
      }

    public SpriteContainer Parent
      {
      get
        {
        return fParent;
        }

      set
        {
        // While visible, every sprite is attached to fParent. Refusing the change here keeps the
        // stored Parent matching the container the sprites are actually in.
        if (Visible)
          throw new System.Exception ("PageDisplayer's Parent property can only be set while it's visible property is set to false.");

        fParent = value;
        }
      }

    public int CurrentPageIndex
      {
      get
        {
        return fCurrentPageIndex;
        }

      // Assigning the current index again does nothing: no sounds, no reload, no timer change. The
      // index is not range-checked, so out-of-range values show no image and start no timer.
      set
        {
        // Comparing with the field rather than the property means the setter's own work cannot
        // affect the check.
        bool CurrentPageIndexIsChanging = (fCurrentPageIndex != value);

        if (CurrentPageIndexIsChanging)
          {
          // Hide sounds for the old page fire before the index changes, and show sounds for the
          // new page fire after it. Stop events come before play events, so a page can stop a
          // sound and then start one with the same name.
          PlayOrStopPageSounds (SoundEventType.StopOnHide, fCurrentPageIndex);
          PlayOrStopPageSounds (SoundEventType.PlayOnHide, fCurrentPageIndex);

          fCurrentPageIndex = value;

          // A hidden displayer does not load the image here. ChangeVisibleState loads it when the
          // displayer is shown.
          if (Visible)
            LoadCurrentPageImageIfPossible();

          // Buttons are updated even while hidden. The visibility methods include Visible, so
          // hidden buttons stay hidden and only their enabled states change.
          UpdatePreviousPageButtonsVisibility();
          UpdateNextPageButtonsVisibility();
          UpdatePreviousAndNextPageButtonsEnabledStates();

          // Unlike the image load and the timer start, the new page's show sounds fire even while
          // the displayer is hidden.
          PlayOrStopPageSounds (SoundEventType.StopOnShow, value);
          PlayOrStopPageSounds (SoundEventType.PlayOnShow, value);

          // This only starts the timer when it is idle and the pages are shown. A page change
          // while it runs keeps the old interval until the next tick.
          if (Visible)
            TriggerTimerIfNecessary();
          }
        }
      }

    public int PageCount
      {
      get
        {
        // Fixed once FillPageFilenameAndDisplayTimeList has run in Load. It is 0 when no "page 1"
        // image exists.
        return PageFilenameAndDisplayTimeList.Count;
        }
      }

    public bool Visible
      {
      get
        {
        return fVisible;
        }

      set
        {
        // Setting the same value does nothing. Load calls ChangeVisibleState directly to force a
        // pass with an unchanged value.
        if (fVisible != value)
          ChangeVisibleState (value);
        }
      }

    public string PagesFolder
      {
      get
        {
        return fPagesFolder;
        }
      }

    public int DefaultPageTime
      {
      get
        {
        return fDefaultPageTime;
        }

      set
        {
        fDefaultPageTime = value;
        }
      }

    /// <summary>
    /// Passes the extensions in the order png, bmp, jpg. Every caller treats an empty string as "no
    /// such file".
    /// </summary>
    private string FindImageFilename (string Folder, string BaseFilename)
      {
      string Result = FileUtilities.FindFileWithOneOfTheseExtensions (
        Folder, BaseFilename, new string[] { "png", "bmp", "jpg" });

      return Result;
      }

    /// <summary>
    /// Reads the optional "configuration.xml" in the pages folder. If it is missing, the defaults
    /// stay. Only top-level "PageSequence" elements are read, and unknown child elements are
    /// ignored.
    /// </summary>
    private void LoadXML()
      {
      // The file is looked up directly inside the pages folder, next to the page images.
      string FilenameForXMLFile = Path.Combine (PagesFolder, "configuration.xml");

      if (!File.Exists (FilenameForXMLFile))
        return;

      XmlDocument TheXMLDocument = new XmlDocument();
      // With no resolver, the document does not fetch external DTDs or entities while loading.
      TheXMLDocument.XmlResolver = null;
      // A malformed file makes XmlDocument.Load throw XmlException. Nothing here catches it, so it
      // escapes through Load and the constructor.
      TheXMLDocument.Load (FilenameForXMLFile);
      // FirstChild may be an XML declaration or a comment, so the loop walks the siblings until it
      // reaches the PageSequence root element.
      XmlNode CurrentNode = TheXMLDocument.FirstChild;

      while (CurrentNode != null)
        {
        // Element and attribute names are compared case-sensitively throughout this reader.
        if (CurrentNode.Name == "PageSequence")
          {
          XmlNode CurrentSubNode = CurrentNode.FirstChild;

          while (CurrentSubNode != null)
            {
            if (CurrentSubNode.Name == "PreviousPageButton")
              HandleButtonInXML (CurrentSubNode, PreviousPageButton);

            if (CurrentSubNode.Name == "NextPageButton")
              HandleButtonInXML (CurrentSubNode, NextPageButton);

            if (CurrentSubNode.Name == "BackButton")
              HandleButtonInXML (CurrentSubNode, BackButton);

            if (CurrentSubNode.Name == "DoneButton")
              HandleButtonInXML (CurrentSubNode, DoneButton);

            if (CurrentSubNode.Name == "AllPages")
              HandleAllPagesInXML (CurrentSubNode);

            // This also matches every name that starts with "Page", including "PageSequence"-like
            // names. HandlePageInXML drops any whose remaining text is not a number in
            // 1..PageCount.
            if (CurrentSubNode.Name.StartsWith ("Page"))
              HandlePageInXML (CurrentSubNode);

            CurrentSubNode = CurrentSubNode.NextSibling;
            }
          }

        CurrentNode = CurrentNode.NextSibling;
        }
      }

    /// <summary>
    /// Also called with an unchanged value from Load, to set sprite visibility and parenting.
    /// Sounds and the timer react only to a real change.
    /// </summary>
    private void ChangeVisibleState (bool value)
      {
      // False when Load calls this with the current value. In that case only the sprite states
      // below are refreshed.
      bool VisibleIsChanging = (fVisible != value);

      if (VisibleIsChanging)
        {
        if (value)
          {
          // fVisible is updated only after the sounds fire, so sound handlers that read Visible
          // still see the old value.
          LoadCurrentPageImageIfPossible ();
          PlayOrStopPageSounds (SoundEventType.StopOnShow, CurrentPageIndex);
          PlayOrStopPageSounds (SoundEventType.PlayOnShow, CurrentPageIndex);
          }
        else
          {
          ClearCurrentPageImage();
          PlayOrStopPageSounds (SoundEventType.StopOnHide, CurrentPageIndex);
          PlayOrStopPageSounds (SoundEventType.PlayOnHide, CurrentPageIndex);
          }

        fVisible = value;
        }

      // The update methods below read Visible, which fVisible now already holds for a real change.
      UpdateBackgroundSpritesVisibility();

      // The page sprite stays hidden while its frame has no image, so a missing or unreadable page
      // file shows only the background.
      PageSprite.Visible = value && (!PageSprite.Frame1.IsEmpty);

      // Back and done do not depend on the page. They show whenever the displayer is visible and
      // the button has a frame set.
      BackButton.Visible = value && (BackButton.FrameSet != null);
      DoneButton.Visible = value && (DoneButton.FrameSet != null);

      UpdatePreviousPageButtonsVisibility();
      UpdateNextPageButtonsVisibility();

      SpriteContainer TheParent;

      if (value)
        TheParent = Parent;
      else
        TheParent = null;

      // Hiding detaches every sprite from the container by setting its parent to null. Showing
      // reattaches them to Parent, so Parent must be set before Show.
      BackgroundSprite.Parent = TheParent;
      PageSprite.Parent = TheParent;
      fBackButton.Parent = TheParent;
      fDoneButton.Parent = TheParent;
      fPreviousPageButton.Parent = TheParent;
      fNextPageButton.Parent = TheParent;

      if (TheParent != null)
        {
        // The order of the BringToFront calls sets the stacking order: background at the bottom,
        // then the page, then the buttons on top.
        BackgroundSprite.BringToFront();
        PageSprite.BringToFront();
        fBackButton.BringToFront();
        fDoneButton.BringToFront();
        fPreviousPageButton.BringToFront();
        fNextPageButton.BringToFront();
        }

      // Hiding disables the timer, so a pending timed advance is dropped. Showing starts a fresh
      // countdown for the current page.
      if (VisibleIsChanging)
        {
        if (value)
          TriggerTimerIfNecessary();
        else
          fTimer.Enabled = false;
        }
      }

    /// <summary>
    /// If WhenDoneStopTimedPageChanges is false, a running timer keeps going after done. A
    /// last-page countdown can then still raise its own timer done later.
    /// </summary>
    private void StopTimedPageChangesIfNecessary()
      {
      if (WhenDoneStopTimedPageChanges)
        fTimer.Enabled = false;
      }

    /// <summary>
    /// Order matters here. Button frame sets and the page list must exist before LoadXML, because
    /// the XML indexes pages by PageCount and edits button positions. Button strips hold 3 frames
    /// for back/done and 4 for previous/next.
    /// </summary>
    protected void Load()
      {
      // Base names are fixed: "back", "done", "previous page" and "next page" in the pages folder.
      // An empty result means the file is absent and the strip stays unloaded.
      string s = FindImageFilename (PagesFolder, "back");
      if (s != "") BackButtonFrameSet.LoadHorizontalStripFromFile (s, 3);

      BackButton.SetFrameSet (BackButtonFrameSet, true);

      s = FindImageFilename (PagesFolder, "done");
      if (s != "") DoneButtonFrameSet.LoadHorizontalStripFromFile (s, 3);
      DoneButton.SetFrameSet (DoneButtonFrameSet, true);

      s = FindImageFilename (PagesFolder, "previous page");
      if (s != "") PreviousPageButtonFrameSet.LoadHorizontalStripFromFile (s, 4);
      PreviousPageButton.SetFrameSet (PreviousPageButtonFrameSet, true);

      s = FindImageFilename (PagesFolder, "next page");
      if (s != "") NextPageButtonFrameSet.LoadHorizontalStripFromFile (s, 4);
      NextPageButton.SetFrameSet (NextPageButtonFrameSet, true);

      // The page list must exist before the image load below and before LoadXML, because both
      // check indices against PageCount.
      FillPageFilenameAndDisplayTimeList ();

      // During construction Visible is still false, so this is skipped and the image waits for
      // Show.
      if (Visible)
        LoadCurrentPageImageIfPossible ();

      // Runs after the button frame sets are attached, so ButtonX/ButtonY from the XML overwrite
      // any positions set so far.
      LoadXML ();

      // A forced pass even though Visible is unchanged. It applies the XML hide options and
      // attaches or detaches the sprites for the current state.
      ChangeVisibleState (Visible);
      // Needed even when the XML changed nothing. With the default options and index 0, this is
      // where Previous first becomes disabled.
      UpdatePreviousAndNextPageButtonsEnabledStates();
      }

    /// <summary>
    /// Collects "page 1", "page 2", ... until the first number with no png, bmp or jpg file. A gap
    /// ends the sequence, so with pages 1, 2 and 4 present PageCount is 2. All times start at 0.
    /// </summary>
    protected void FillPageFilenameAndDisplayTimeList()
      {
      PageFilenameAndDisplayTimeList.Clear();

      int PageNumber = 1;
      // Ends only through the return below, at the first page number that has no image file.
      for (; ; )
        {
        // Names contain a space before the number: "page 1", "page 2", and so on.
        string PageFilename = FindImageFilename (PagesFolder, "page " + PageNumber.ToString());

        if (PageFilename == "")
          return;

        // Both struct fields are assigned before Add, which satisfies definite assignment for the
        // local struct.
        PageFilenameAndDisplayTime tmpPageFilenameAndDisplayTime;

        tmpPageFilenameAndDisplayTime.Filename = PageFilename;
        tmpPageFilenameAndDisplayTime.Milliseconds = 0;
        PageFilenameAndDisplayTimeList.Add (tmpPageFilenameAndDisplayTime);

        ++PageNumber;
        }
      }

    protected void LoadCurrentPageImageIfPossible()
      {
      // Clearing first means an out-of-range index or a failed load leaves the frame empty rather
      // than showing the previous page.
      ClearCurrentPageImage();

      int PageIndex = CurrentPageIndex;
      if ((PageIndex >= 0) && (PageIndex < PageCount))
        {
        PageSprite.Invalidate (true);

        string PageFilename = PageFilenameAndDisplayTimeList[PageIndex].Filename;

        PageSpriteSpriteFrame.LoadFromFile (PageFilename);

        // When the file could not be read the image is null, and PageSprite keeps the rectangle of
        // the last page that loaded.
        if (PageSpriteSpriteFrame.Image != null)
          {
          // The image is scaled to fit the target while keeping its aspect ratio. For example, a
          // 800x600 image in a 400x400 target fits at about 400x300.
          SizeF ForegroundImageSize = GraphicUtilities.AspectRatioWithinBounds (PageSpriteSpriteFrame.Image.Width, 
            PageSpriteSpriteFrame.Image.Height, TargetRectangle.Width, TargetRectangle.Height);
          RectangleF Result = GraphicUtilities.PositionRectangleWithinRectangle (ForegroundImageSize, TargetRectangle, 0, 0);

          PageSprite.Rectangle = Result;
          }
        }

      PageSprite.Invalidate (true);
      }

    protected void ClearCurrentPageImage()
      {
      PageSpriteSpriteFrame.Clear();
      }

    /// <summary>
    /// A page time of 0 falls back to DefaultPageTime. If both are 0, that page gets no timed
    /// advance.
    /// </summary>
    protected void TriggerTimerIfNecessary()
      {
      // ResumeTimedPageChanges also comes here, so it does nothing while a countdown is already
      // running.
      if (Timer.Enabled)
        return;

      bool CurrentPageInRange = (CurrentPageIndex >= 0) && (CurrentPageIndex < PageCount);

      if (CurrentPageInRange)
        {
        // The indexer supplies this page's own time in milliseconds.
        int PageTime = this[CurrentPageIndex];

        if (PageTime == 0)
          PageTime = fDefaultPageTime; // Use default.

        if (PageTime != 0)
          {
          Timer.Interval = PageTime;

          Timer.Enabled = true;
          }
        }
      }

    /// <summary>
    /// The timer is one-shot: it is disabled on each tick and restarted only for the next page. On
    /// the last page it raises a done click instead of advancing.
    /// </summary>
    protected void TimerTick (object sender, System.EventArgs e)
      {
      // Disabling first makes each tick one-shot. It also lets the page change inside GoToNextPage
      // restart the timer with the new page's interval, because TriggerTimerIfNecessary only
      // returns early while the timer is enabled.
      fTimer.Enabled = false;

      bool DoneClicked;
      PageDisplayerClickEventArgs EventArgs = new PageDisplayerClickEventArgs();

      // With 3 pages, a tick at index 2 raises done, and a tick at index 0 or 1 advances.
      DoneClicked = (CurrentPageIndex == (PageCount - 1));
      if (DoneClicked)
        {
        EventArgs.FakeClick = true;
        EventArgs.FakeClickFromTimer = true;
        EventArgs.DoneClicked = true;

        StopTimedPageChangesIfNecessary();

        // A timed done does not change the page. The timer stays off until something restarts it.
        OnClick (EventArgs);
        }
      else
        {
        GoToNextPage();

        EventArgs.FakeClick = true;
        EventArgs.FakeClickFromTimer = true;
        EventArgs.NextPageClicked = true;

        // Raised after the page change, so handlers already see the new CurrentPageIndex.
        OnClick (EventArgs);

        // Usually returns at once, because the CurrentPageIndex setter already restarted the timer
        // for the visible displayer.
        TriggerTimerIfNecessary();
        }
      }

    public PageDisplayer (string _PagesFolder)
      {
      // Kept for the life of the object. PagesFolder has no setter, so the page set is fixed at
      // construction.
      fPagesFolder = _PagesFolder;

      // The handler is attached to the timer created with this object.
      Timer.Tick += new EventHandler(TimerTick);

      fBackgroundSprite = new SolidColorSprite();
      fBackgroundSprite.Color = Color.Black;
      // Background and page clicks both go to ButtonClicked, which treats them the same way.
      fBackgroundSprite.ClickEvent += new SpriteEngineMouseEventHandler(ButtonClicked);
      fPageSprite = new StandardSprite();
      fPageSprite.ClickEvent += new SpriteEngineMouseEventHandler(ButtonClicked);

      fBackButton = new ButtonSprite();
      fBackButton.ClickEvent += new SpriteEngineMouseEventHandler(ButtonClicked);

      fDoneButton = new ButtonSprite();
      fDoneButton.ClickEvent += new SpriteEngineMouseEventHandler(ButtonClicked);

      fPreviousPageButton = new ButtonSprite();
      fPreviousPageButton.ClickEvent += new SpriteEngineMouseEventHandler(ButtonClicked);

      fNextPageButton = new ButtonSprite();
      fNextPageButton.ClickEvent += new SpriteEngineMouseEventHandler(ButtonClicked);

      // Sharing this frame with PageSprite makes later loads and clears of PageSpriteSpriteFrame
      // change what the page sprite shows.
      fPageSprite.Frame1 = fPageSpriteSpriteFrame;

      // Runs while Visible is false and Parent is null. File and XML errors raised during loading
      // propagate out of the constructor.
      Load();
      }

    /// <summary>
    /// Frame images, sprites and the timer are disposed only when disposing is true. Nothing is
    /// freed on the finalizer path.
    /// </summary>
    protected override void Dispose (bool disposing)
      {
      // The frames are disposed first, then the sprites that draw them, then the timer.
      if (disposing)
        {
        fPageSpriteSpriteFrame.Dispose();
        fBackButtonFrameSet.Dispose();
        fDoneButtonFrameSet.Dispose();
        fPreviousPageButtonFrameSet.Dispose();
        fNextPageButtonFrameSet.Dispose();

        fBackgroundSprite.Dispose();
        fPageSprite.Dispose();
        fBackButton.Dispose();
        fDoneButton.Dispose();
        fPreviousPageButton.Dispose();
        fNextPageButton.Dispose();

        Timer.Dispose();
        }
      }

    /// <summary>
    /// Does nothing when already visible. Use Refresh to redo a visible display.
    /// </summary>
    public void Show()
      {
      Visible = true;
      }

    public void Hide()
      {
      Visible = false;
      }

    /// <summary>
    /// At the last page, the index stays unchanged and nothing fires. With 3 pages, index 2 gives
    /// 3, which is not below 3, so the result is false.
    /// </summary>
    public bool GoToNextPage()
      {
      int NewPageIndex = CurrentPageIndex + 1;

      bool PageExists = NewPageIndex < PageCount;

      if (PageExists)
        CurrentPageIndex = NewPageIndex;

      return PageExists;
      }

    /// <summary>
    /// At index 0 the candidate index is -1, so the method returns false and leaves the page as it
    /// is.
    /// </summary>
    public bool GoToPreviousPage()
      {
      int NewPageIndex = CurrentPageIndex - 1;

      bool PageExists = NewPageIndex >= 0;

      if (PageExists)
        CurrentPageIndex = NewPageIndex;

      return PageExists;
      }

    /// <summary>
    /// The countdown restarts from the full interval of the current page, or from DefaultPageTime
    /// when the page time is 0.
    /// </summary>
    public void ResumeTimedPageChanges()
      {
      TriggerTimerIfNecessary();
      }

    /// <summary>
    /// Unparsable coordinates keep the current position; like all XML numbers they take a dot as
    /// the decimal separator. Boolean options are true only for a case-insensitive "TRUE"; any
    /// other text sets them to false.
    /// </summary>
    private void HandleButtonInXML (XmlNode ANode, ButtonSprite Button)
      {
      XmlAttributeCollection Attributes = ANode.Attributes;

      // Count holds the last index, so the loop visits every attribute of the element once, in
      // document order.
      int Count = Attributes.Count - 1;
      for (int i = 0; (i <= Count); ++i)
        {
        XmlAttribute Attribute = Attributes[i];

        string ANodeAttributeName = Attribute.Name;
        string ANodeAttributeValue = Attribute.Value;

        if (ANodeAttributeName == "ButtonX")
          Button.X = XmlUtilities.ReadNumericAttributeValueDef (ANode, ANodeAttributeName, Button.X);

        if (ANodeAttributeName == "ButtonY")
          Button.Y = XmlUtilities.ReadNumericAttributeValueDef (ANode, ANodeAttributeName, Button.Y);

        // The check compares object references. Hide and disable attributes on Back or Done
        // elements are simply ignored.
        if (Button == PreviousPageButton)
          {
          if (ANodeAttributeName == "HideOnFirstPage")
            HidePreviousPageButtonOnFirstPage = (ANodeAttributeValue.ToUpper() == "TRUE");

          if (ANodeAttributeName == "DisableOnFirstPage")
            DisablePreviousPageButtonOnFirstPage = (ANodeAttributeValue.ToUpper() == "TRUE");
          }

        if (Button == NextPageButton)
          {
          if (ANodeAttributeName == "HideOnLastPage")
            HideNextPageButtonOnLastPage = (ANodeAttributeValue.ToUpper() == "TRUE");

          if (ANodeAttributeName == "DisableOnLastPage")
            DisableNextPageButtonOnLastPage = (ANodeAttributeValue.ToUpper() == "TRUE");

          // Goes through the property setters, so visibility and enabled states update at once.
          if (ANodeAttributeName == "TriggersDoneOnLastPage")
            NextPageButtonTriggersDoneOnLastPage = (ANodeAttributeValue.ToUpper() == "TRUE");
          }
        }
      }

    private void HandleAllPagesInXML (XmlNode ANode)
      {
      XmlAttributeCollection Attributes = ANode.Attributes;

      int Count = Attributes.Count - 1;
      for (int i = 0; (i <= Count); ++i)
        {
        XmlAttribute Attribute = Attributes[i];

        string ANodeAttributeName = Attribute.Name;
        string ANodeAttributeValue = Attribute.Value;

        // Like the button options, any text other than "true" in any case switches these off.
        if (ANodeAttributeName == "ClickTriggersNextPage")
          PageClickTriggersNextPageAutomatically = (ANodeAttributeValue.ToUpper() == "TRUE");

        if (ANodeAttributeName == "ClickTriggersDoneOnLastPage")
          PageClickOnLastPageTriggersDone = (ANodeAttributeValue.ToUpper() == "TRUE");

        // Sets the default time directly. A value that cannot be parsed becomes 0, which turns off
        // timed advance for pages without their own time.
        if (ANodeAttributeName == "NextPageTime")
          fDefaultPageTime = Delphi.StrToIntDef (ANodeAttributeValue, 0);
        }
      }

    /// <summary>
    /// Element names are one-based: "Page3" configures index 2. Sound attributes add events, so
    /// repeated elements add more events and do not replace earlier ones.
    /// </summary>
    private void HandlePageInXML (XmlNode ANode)
      {
      // "Page12" gives "12", then 12, then index 11, which is kept only if there are at least 12
      // pages. "Page0" or "PageX" gives -1 and is dropped.
      string PageString = ANode.Name.Remove (0, "Page".Length);
      int PageNumber = Delphi.StrToIntDef (PageString, 0);
      --PageNumber;

      if ((PageNumber >= 0) && (PageNumber < PageCount))
        {
        XmlAttributeCollection Attributes = ANode.Attributes;

        int Count = Attributes.Count - 1;
        for (int i = 0; (i <= Count); ++i)
          {
          XmlAttribute Attribute = Attributes[i];

          string ANodeAttributeName = Attribute.Name;
          string ANodeAttributeValue = Attribute.Value;

          // A per-page time overrides DefaultPageTime. An unparsable value stores 0, which falls
          // back to the default.
          if (ANodeAttributeName == "NextPageTime")
            this[PageNumber] = Delphi.StrToIntDef (ANodeAttributeValue, 0);

          // Each branch below assigns all three fields before Add, so the struct is fully set
          // every time it is stored.
          PageSoundEvent tmpPageSoundEvent;

          if (ANodeAttributeName == "PlaySoundOnShow")
            {
            // The raw attribute text becomes the sound name passed to the play and stop handlers.
            tmpPageSoundEvent.SoundName = ANodeAttributeValue;
            tmpPageSoundEvent.PageIndex = PageNumber;
            tmpPageSoundEvent.SoundEventType = SoundEventType.PlayOnShow;
            PageSoundEvents.Add (tmpPageSoundEvent);
            }

          if (ANodeAttributeName == "StopSoundOnShow")
            {
            tmpPageSoundEvent.SoundName = ANodeAttributeValue;
            tmpPageSoundEvent.PageIndex = PageNumber;
            tmpPageSoundEvent.SoundEventType = SoundEventType.StopOnShow;

            PageSoundEvents.Add (tmpPageSoundEvent);
            }

          if (ANodeAttributeName == "PlaySoundOnHide")
            {
            tmpPageSoundEvent.SoundName = ANodeAttributeValue;
            tmpPageSoundEvent.PageIndex = PageNumber;
            tmpPageSoundEvent.SoundEventType = SoundEventType.PlayOnHide;

            PageSoundEvents.Add (tmpPageSoundEvent);
            }

          if (ANodeAttributeName == "StopSoundOnHide")
            {
            tmpPageSoundEvent.SoundName = ANodeAttributeValue;
            tmpPageSoundEvent.PageIndex = PageNumber;
            tmpPageSoundEvent.SoundEventType = SoundEventType.StopOnHide;

            PageSoundEvents.Add (tmpPageSoundEvent);
            }
          }
        }
      }

    /// <summary>
    /// Frame images are dropped so they reload when next needed. A visible displayer is hidden and
    /// shown again, which also refires hide and show sounds for the current page.
    /// </summary>
    public void Refresh()
      {
      // Button images are dropped here too, so edited files in the pages folder can be picked up.
      fBackButtonFrameSet.ClearNowAndReloadLaterIfNeededAgain();
      fDoneButtonFrameSet.ClearNowAndReloadLaterIfNeededAgain();
      fPreviousPageButtonFrameSet.ClearNowAndReloadLaterIfNeededAgain();
      fNextPageButtonFrameSet.ClearNowAndReloadLaterIfNeededAgain();

      fPageSpriteSpriteFrame.ClearNowAndReloadLaterIfNeededAgain();

      // A hidden displayer only drops the images. The page reloads on its next Show.
      if (Visible)
        {
        // The Hide/Show pair also restarts the timer from the full interval of the current page.
        Hide();
        Show();
        }
      }

    /// <summary>
    /// These pass straight through to the sprite. ButtonX/ButtonY in configuration.xml overwrite
    /// them during Load.
    /// </summary>
    public System.Drawing.PointF BackButtonXY
      {
      get
        {
        return BackButton.XY;
        }

      set
        {
        BackButton.XY = value;
        }
      }

    public double BackButtonX
      {
      get
        {
        return BackButton.X;
        }

      set
        {
        BackButton.X = value;
        }
      }

    public double BackButtonY
      {
      get
        {
        return BackButton.Y;
        }

      set
        {
        BackButton.Y = value;
        }
      }

    public System.Drawing.PointF DoneButtonXY
      {
      get
        {
        return DoneButton.XY;
        }

      set
        {
        DoneButton.XY = value;
        }
      }

    public double DoneButtonX
      {
      get
        {
        return DoneButton.X;
        }

      set
        {
        DoneButton.X = value;
        }
      }

    public double DoneButtonY
      {
      get
        {
        return DoneButton.Y;
        }

      set
        {
        DoneButton.Y = value;
        }
      }

    public System.Drawing.PointF PreviousPageButtonXY
      {
      get
        {
        return PreviousPageButton.XY;
        }

      set
        {
        PreviousPageButton.XY = value;
        }
      }

    public double PreviousPageButtonX
      {
      get
        {
        return PreviousPageButton.X;
        }

      set
        {
        PreviousPageButton.X = value;
        }
      }

    public double PreviousPageButtonY
      {
      get
        {
        return PreviousPageButton.Y;
        }

      set
        {
        PreviousPageButton.Y = value;
        }
      }

    public System.Drawing.PointF NextPageButtonXY
      {
      get
        {
        return NextPageButton.XY;
        }

      set
        {
        NextPageButton.XY = value;
        }
      }

    public double NextPageButtonX
      {
      get
        {
        return NextPageButton.X;
        }

      set
        {
        NextPageButton.X = value;
        }
      }

    public double NextPageButtonY
      {
      get
        {
        return NextPageButton.Y;
        }

      set
        {
        NextPageButton.Y = value;
        }
      }

    public bool PreviousPageButtonTriggersPageChangeAutomatically
      {
      get
        {
        return fPreviousPageButtonTriggersPageChangeAutomatically;
        }

      set
        {
        fPreviousPageButtonTriggersPageChangeAutomatically = value;
        }
      }

    public bool NextPageButtonTriggersPageChangeAutomatically
      {
      get
        {
        return fNextPageButtonTriggersPageChangeAutomatically;
        }

      set
        {
        fNextPageButtonTriggersPageChangeAutomatically = value;
        }
      }

    public bool PageClickTriggersNextPageAutomatically
      {
      get
        {
        return fPageClickTriggersNextPageAutomatically;
        }

      set
        {
        fPageClickTriggersNextPageAutomatically = value;
        }
      }

    public bool PageClickOnLastPageTriggersDone
      {
      get
        {
        return fPageClickOnLastPageTriggersDone;
        }

      set
        {
        fPageClickOnLastPageTriggersDone = value;
        }
      }

    public System.Drawing.Color BackgroundColor
      {
      get
        {
        return BackgroundSprite.Color;
        }

      set
        {
        BackgroundSprite.Color = value;
        }
      }

    /// <summary>
    /// Takes effect at once, even while visible.
    /// </summary>
    public bool UseBackground
      {
      get
        {
        return fUseBackground;
        }

      set
        {
        fUseBackground = value;

        UpdateBackgroundSpritesVisibility();
        }
      }

    public bool HideNextPageButtonOnLastPage
      {
      get
        {
        return fHideNextPageButtonOnLastPage;
        }

      set
        {
        bool NewHideNextPageButtonOnLastPageOption = value;
        // The setter updates the button only when the option actually changes.
        bool OptionIsChanged = (fHideNextPageButtonOnLastPage != value);

        if (OptionIsChanged)
          {
          fHideNextPageButtonOnLastPage = NewHideNextPageButtonOnLastPageOption;

          UpdateNextPageButtonsVisibility();
          }
        }
      }

    public bool HidePreviousPageButtonOnFirstPage
      {
      get
        {
        return fHidePreviousPageButtonOnFirstPage;
        }

      set
        {
        bool NewHidePreviousPageButtonOnFirstPageOption = value;
        bool OptionIsChanged = (fHidePreviousPageButtonOnFirstPage != value);

        if (OptionIsChanged)
          {
          fHidePreviousPageButtonOnFirstPage = NewHidePreviousPageButtonOnFirstPageOption;

          UpdatePreviousPageButtonsVisibility();
          }
        }
      }

    public bool DisableNextPageButtonOnLastPage
      {
      get
        {
        return fDisableNextPageButtonOnLastPage;
        }

      set
        {
        bool NewDisableNextPageButtonOnLastPageOption = value;
        bool OptionIsChanged = (fDisableNextPageButtonOnLastPage != value);

        if (OptionIsChanged)
          {
          fDisableNextPageButtonOnLastPage = NewDisableNextPageButtonOnLastPageOption;

          UpdatePreviousAndNextPageButtonsEnabledStates();
          }
        }
      }

    public bool DisablePreviousPageButtonOnFirstPage
      {
      get
        {
        return fDisablePreviousPageButtonOnFirstPage;
        }

      set
        {
        bool NewDisablePreviousPageButtonOnFirstPageOption = value;
        bool OptionIsChanged = (fDisablePreviousPageButtonOnFirstPage != value);

        if (OptionIsChanged)
          {
          fDisablePreviousPageButtonOnFirstPage = NewDisablePreviousPageButtonOnFirstPageOption;

          UpdatePreviousAndNextPageButtonsEnabledStates();
          }
        }
      }

    /// <summary>
    /// Read only in ButtonClicked, when Next is pressed while already on the last page.
    /// </summary>
    public bool NextPageButtonTriggersDoneOnLastPage
      {
      get
        {
        return fNextPageButtonTriggersDoneOnLastPage;
        }

      set
        {
        fNextPageButtonTriggersDoneOnLastPage = value;
        }
      }

    /// <summary>
    /// Checked by StopTimedPageChangesIfNecessary before every done event, from the timer, a page
    /// click or a button.
    /// </summary>
    public bool WhenDoneStopTimedPageChanges
      {
      get
        {
        return fWhenDoneStopTimedPageChanges;
        }

      set
        {
        fWhenDoneStopTimedPageChanges = value;
        }
      }

    /// <summary>
    /// The explicit event accessors keep subscribers in this field so OnClick can invoke them
    /// directly.
    /// </summary>
    private PageDisplayerClickEventHandler fClickEventHandlers;

    public event PageDisplayerClickEventHandler ClickEvent
      {
      add { fClickEventHandlers = (PageDisplayerClickEventHandler)System.Delegate.Combine (fClickEventHandlers, value);}
      remove { fClickEventHandlers = (PageDisplayerClickEventHandler)System.Delegate.Remove (fClickEventHandlers, value); }
      }

    /// <summary>
    /// Handlers run synchronously. Callers such as TimerTick continue only after every handler has
    /// returned.
    /// </summary>
    protected void OnClick (PageDisplayerClickEventArgs e)
      {
      if (fClickEventHandlers != null)
        fClickEventHandlers (this, e);
      }

    /// <summary>
    /// Sender is matched by reference against each sprite. Only one branch applies, because each
    /// sprite is a different object.
    /// </summary>
    protected void ButtonClicked (object Sender, SpriteEngineMouseEventArgs Args)
      {
      PageDisplayerClickEventArgs PageDisplayerClickEventArgs;

      // A page or background click raises the done event first (on the last page, if enabled) and
      // always raises a PageClicked event after it.
      if ((Sender == PageSprite) || (Sender == BackgroundSprite))
        {
        // A click on the last page never advances. It can only raise done.
        if (CurrentPageIsLastPage)
          {
          if (PageClickOnLastPageTriggersDone)
            {
            PageDisplayerClickEventArgs = new PageDisplayerClickEventArgs();
            PageDisplayerClickEventArgs.FakeClick = true;
            PageDisplayerClickEventArgs.DoneClicked = true;

            StopTimedPageChangesIfNecessary();
            OnClick (PageDisplayerClickEventArgs);
            }
          }
        else
          {
          // The page changes before the PageClicked event below, so handlers see the new index.
          if (PageClickTriggersNextPageAutomatically)
            GoToNextPage();
          }

        PageDisplayerClickEventArgs = new PageDisplayerClickEventArgs();
        PageDisplayerClickEventArgs.PageClicked = true;
        OnClick (PageDisplayerClickEventArgs);
        }

      // Back only reports the click. It changes neither the page nor the timer.
      if (Sender == BackButton)
        {
        PageDisplayerClickEventArgs = new PageDisplayerClickEventArgs();
        PageDisplayerClickEventArgs.BackClicked = true;
        OnClick (PageDisplayerClickEventArgs);
        }

      if (Sender == DoneButton)
        {
        PageDisplayerClickEventArgs = new PageDisplayerClickEventArgs
          ();
        PageDisplayerClickEventArgs.DoneClicked = true;

        StopTimedPageChangesIfNecessary();
        OnClick (PageDisplayerClickEventArgs);
        }

      if (Sender == PreviousPageButton)
        {
        // On the first page GoToPreviousPage returns false, but PreviousPageClicked is still
        // raised.
        if (PreviousPageButtonTriggersPageChangeAutomatically)
          GoToPreviousPage();

        PageDisplayerClickEventArgs = new PageDisplayerClickEventArgs();
        PageDisplayerClickEventArgs.PreviousPageClicked = true;
        OnClick (PageDisplayerClickEventArgs);
        }

      if (Sender == NextPageButton)
        {
        // The last-page state is captured before the page change, so done fires only when the
        // click started on the last page, not when it moved onto it.
        bool CurrentPageIndexIsLast = CurrentPageIsLastPage;

        if (NextPageButtonTriggersPageChangeAutomatically)
          GoToNextPage();

        PageDisplayerClickEventArgs = new PageDisplayerClickEventArgs();
        PageDisplayerClickEventArgs.NextPageClicked = true;

        OnClick (PageDisplayerClickEventArgs);

        if (NextPageButtonTriggersDoneOnLastPage && CurrentPageIndexIsLast)
          {
          PageDisplayerClickEventArgs = new PageDisplayerClickEventArgs();
          PageDisplayerClickEventArgs.FakeClick = true;
          PageDisplayerClickEventArgs.DoneClicked = true;

          StopTimedPageChangesIfNecessary();
          OnClick (PageDisplayerClickEventArgs);
          }
        }
      }

    protected void UpdateBackgroundSpritesVisibility()
      {
      BackgroundSprite.Visible = Visible && UseBackground;
      }

    protected void UpdatePreviousPageButtonsVisibility()
      {
      // With HidePreviousPageButtonOnFirstPage on, Previous is hidden at index 0 and shown from
      // index 1 onward, as long as the displayer is visible and the button has a frame set.
      PreviousPageButton.Visible = (Visible && (PreviousPageButton.FrameSet != null)
        && ((!HidePreviousPageButtonOnFirstPage) || (!CurrentPageIsFirstPage)));
      }

    protected void UpdateNextPageButtonsVisibility()
      {
      NextPageButton.Visible = (Visible && (NextPageButton.FrameSet != null)
        && ((!HideNextPageButtonOnLastPage) || (!CurrentPageIsLastPage)));
      }

    protected void UpdatePreviousAndNextPageButtonsEnabledStates()
      {
      // These enabled states depend only on position and options, not on Visible.
      PreviousPageButton.Enabled = CurrentPageIsFirstPage ? !DisablePreviousPageButtonOnFirstPage : true;
      // With 1 page, index 0 is both first and last, so both buttons follow their disable options.
      NextPageButton.Enabled = CurrentPageIsLastPage ? !DisableNextPageButtonOnLastPage : true;
      }

    /// <summary>
    /// Separate subscriber lists for play and stop requests, filled through the explicit event
    /// accessors below.
    /// </summary>
    private PageSoundEventHandler fPlaySoundEventHandlers;
    private PageSoundEventHandler fStopSoundEventHandlers;

    public event PageSoundEventHandler PlaySoundEvent
      {
      add { fPlaySoundEventHandlers = (PageSoundEventHandler)System.Delegate.Combine ((System.Delegate)fPlaySoundEventHandlers, (System.Delegate)value);}
      remove { fPlaySoundEventHandlers = (PageSoundEventHandler)System.Delegate.Remove ((System.Delegate)fPlaySoundEventHandlers, (System.Delegate)value); }
      }

    public event PageSoundEventHandler StopSoundEvent
      {
      add { fStopSoundEventHandlers = (PageSoundEventHandler)System.Delegate.Combine ((System.Delegate)fStopSoundEventHandlers, (System.Delegate)value);}
      remove { fStopSoundEventHandlers = (PageSoundEventHandler)System.Delegate.Remove ((System.Delegate)fStopSoundEventHandlers, (System.Delegate)value); }
      }

    /// <summary>
    /// Events are matched by type and page index, in the order they were read from the XML.
    /// </summary>
    protected void PlayOrStopPageSounds (SoundEventType SoundEventType, int PageIndex)
      {
      // Every stored event is checked on each call. Several matching events fire one after another
      // in list order.
      for (int i = 0, loopTo = PageSoundEvents.Count - 1; (i <= loopTo); ++i)
        {
        PageSoundEvent CurrentPageSoundEvent = PageSoundEvents[i];

        if ((CurrentPageSoundEvent.SoundEventType == SoundEventType) && (CurrentPageSoundEvent.PageIndex == PageIndex))
          {
          // StopOnShow and StopOnHide fall to the default branch and send stop requests.
          switch (CurrentPageSoundEvent.SoundEventType)
            {
            case SoundEventType.PlayOnShow:
            case SoundEventType.PlayOnHide:
              PlaySound (CurrentPageSoundEvent.SoundName);

              break;

            default:
              StopSound (CurrentPageSoundEvent.SoundName);

              break;
            }
          }
        }
      }

    /// <summary>
    /// With no subscribers, nothing happens. Each subscriber call gets a newly built args object.
    /// </summary>
    protected void PlaySound (string SoundName)
      {
      if (fPlaySoundEventHandlers != null)
        {
        PageSoundEventArgs PageSoundEventArgs = new PageSoundEventArgs();
        PageSoundEventArgs.SoundName = SoundName;
        PageSoundEventArgs.Play = true;
        
        fPlaySoundEventHandlers (this, PageSoundEventArgs);
        }
      }

    protected void StopSound (string SoundName)
      {
      if (fStopSoundEventHandlers != null)
        {
        PageSoundEventArgs PageSoundEventArgs = new PageSoundEventArgs();
        PageSoundEventArgs.SoundName = SoundName;
        PageSoundEventArgs.Play = false;

        fStopSoundEventHandlers (this, PageSoundEventArgs);
        }
      }

    #region Run-time class identification
    /// <summary>
    /// Virtual, so a subclass can return its own MetaClass singleton.
    /// </summary>
    public virtual MetaClass GetMetaClass()
      {
      return PageDisplayer.MetaClass.Instance;
      }

    /// <summary>
    /// Describes PageDisplayer at run time and can build a new instance from a folder path.
    /// </summary>
    public class MetaClass 
      {
      protected internal MetaClass()
        {
        }

      // class properites for RunTime Type identification....
      public static MetaClass Instance 
        {
        get { return instance; } 
        }

      /// <summary>
      /// Created once when the class is initialized. Instance always returns this object.
      /// </summary>
      internal static readonly MetaClass instance = new MetaClass(); // singleton

      public virtual System.Type ActualType 
        { 
        get { return typeof(PageDisplayer); } 
        }

      /// <summary>
      /// Builds a full displayer, so the folder's files and XML are loaded before this returns.
      /// </summary>
      public virtual object @new (string _PagesFolder) 
        { 
        return new PageDisplayer (_PagesFolder); 
        }
      }
    #endregion
    }
  }
