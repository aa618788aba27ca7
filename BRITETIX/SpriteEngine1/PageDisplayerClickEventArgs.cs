
/*
 * Carries one PageDisplayer click as independent flags, all false until set. Every instance
 * PageDisplayer builds sets exactly one of the clicked flags. Code-made events also set FakeClick,
 * and timer-made ones FakeClickFromTimer as well.
 */
using BRITETIX.GenericTypes;


namespace BRITETIX.SpriteEngine1
  {
  /// <summary>
  /// Describes one click from PageDisplayer. FakeClick marks events made by code (timer or implied
  /// done) rather than a direct button press, and FakeClickFromTimer narrows that to the timer.
  /// </summary>
  public class PageDisplayerClickEventArgs
    {
    /// <summary>
    /// Timer events set both FakeClick and FakeClickFromTimer. A done event implied by a page click
    /// or a Next click on the last page sets only FakeClick.
    /// </summary>
    private bool fFakeClick;
    private bool fFakeClickFromTimer;
    /// <summary>
    /// Set for any page or background click, including one that has just moved to the next page.
    /// </summary>
    private bool fPageClicked;
    private bool fBackClicked;
    private bool fDoneClicked;
    private bool fPreviousPageClicked;
    private bool fNextPageClicked;

    public bool FakeClick
      {
      get
        {
        return fFakeClick;
        }

      set
        {
        fFakeClick = value;
        }
      }

    public bool FakeClickFromTimer
      {
      get
        {
        return fFakeClickFromTimer;
        }

      set
        {
        fFakeClickFromTimer = value;
        }
      }

    public bool PageClicked
      {
      get
        {
        return fPageClicked;
        }

      set
        {
        fPageClicked = value;
        }
      }

    public bool BackClicked
      {
      get
        {
        return fBackClicked;
        }

      set
        {
        fBackClicked = value;
        }
      }

    public bool DoneClicked
      {
      get
        {
        return fDoneClicked;
        }

      set
        {
        fDoneClicked = value;
        }
      }

    public bool PreviousPageClicked
      {
      get
        {
        return fPreviousPageClicked;
        }

      set
        {
        fPreviousPageClicked = value;
        }
      }

    public bool NextPageClicked
      {
      get
        {
        return fNextPageClicked;
        }

      set
        {
        fNextPageClicked = value;
        }
      }
    }
  }
