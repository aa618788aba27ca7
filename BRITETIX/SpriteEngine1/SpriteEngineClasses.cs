/*
 * Provides the sprite engine's image frames, sprite groups, a container space bound to an engine,
 * a text sprite and timeline event data. SpriteFrameList.FilenameToSpriteFrame reuses a frame
 * whose filename matches case-insensitively, or loads a new one and appends it. A SpriteFrame
 * holds an Image and the filename it came from, and can drop the image while keeping the filename
 * so that reading Image reloads it. TextSprite.Draw multiplies its own colour factors by the
 * layer's and fills the background. It then draws the text, and when WidthToFit is set it first
 * finds a font size through repeated fl searches that go from coarse steps to fine ones.
 * TimelineTimeEventArgs only carries three time values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using BRITETIX.GenericTypes;
namespace BRITETIX.SpriteEngine1
{
//==========================================
//  SpriteFrameList
//==========================================
public class
    SpriteFrameList : DisposingList<SpriteFrame>
{
/// <summary>
/// Calls Clear on every frame, which drops both image and filename, so these frames can no longer
/// reload; the frames themselves stay in the list.
/// </summary>
public void ClearEachSpriteFrame()
{
int i ;
SpriteFrame  CurrentSpriteFrame;

  int iEnd = Count-1;
  for ( i=0 ; i<=iEnd ; i=i+1 ) {
    CurrentSpriteFrame = this[i];
    CurrentSpriteFrame.Clear();
    }
}

/// <summary>
/// Disposes each frame's loaded image but keeps its filename, so a later read of Image reloads it.
/// Returns true only if every frame had a filename; an empty list returns true.
/// </summary>
public bool ClearEachSpriteFrameNowAndReloadLaterIfNeededAgain()
{
int i ;
SpriteFrame CurrentSpriteFrame;
bool AllSucceeded;
  AllSucceeded = true;

  int iEnd = Count-1;
  for ( i=0 ; i<=iEnd ; i=i+1 ) {
    CurrentSpriteFrame = this[i];
    // The call is made before combining with &&, so the remaining frames are cleared even after
    // one returns false (it has no filename).
    AllSucceeded = CurrentSpriteFrame.ClearNowAndReloadLaterIfNeededAgain()  &&  AllSucceeded;
    }
  return AllSucceeded ;
}

/// <summary>
/// Loads each frame that has a filename but no image. The result is true only if this call loaded
/// every frame, so a frame already loaded or without a filename makes it false; an empty list gives
/// true. A missing file throws and stops the loop.
/// </summary>
public bool LoadEachSpriteNowFromItsFilenameIfNotAlreadyLoaded()
{
int i ;
SpriteFrame CurrentSpriteFrame;
bool JustNow;
bool Succeeded;
  Succeeded = true;

  int iEnd = Count-1;
  for ( i=0 ; i<=iEnd ; i=i+1 ) {
    CurrentSpriteFrame = this[i];
    JustNow = CurrentSpriteFrame.LoadNowFromFilenameIfNotAlreadyLoaded() ;
    // JustNow is computed on the line above before combining, so an earlier false does not skip
    // loading the later frames.
    Succeeded = Succeeded  &&  JustNow;
    }

  return Succeeded ;
}

/// <summary>
/// Linear search over StartIndex..EndIndex inclusive, returning the first match or -1. The indices
/// go straight to the list indexer without further checks.
/// </summary>
public int IndexOfFilename( string Filename , int StartIndex , int EndIndex )
{
SpriteFrame CurrentSpriteFrame;
int i;
  for ( i=StartIndex ; i<=EndIndex ; i=i+1 ) {
    CurrentSpriteFrame = this[i];
    // Compare with ignoreCase true, so "Hero.PNG" and "hero.png" count as the same file.
    if ( string.Compare(CurrentSpriteFrame.Filename , Filename, true) == 0 ) {
      return i ;
      }
    }
  return -1 ;
}

public int IndexOfFilename( string Filename , int StartIndex )
{
  // With an empty list EndIndex is -1, so the loop body never runs and -1 is returned.
  return IndexOfFilename( Filename , StartIndex , Count-1 );
}

public int IndexOfFilename( string Filename )
{
  return IndexOfFilename( Filename , 0 , Count-1 );
}

/// <summary>
/// Returns the frame already holding this filename, or loads a new one. The new frame is added only
/// after LoadFromFile succeeds; on any failure it is disposed and the exception is rethrown, so the
/// list never gains a frame that failed to load.
/// </summary>
public SpriteFrame FilenameToSpriteFrame( string Filename )
{
SpriteFrame  WrkSpriteFrame;
int ExSpriteFrameIndex ;
  ExSpriteFrameIndex = IndexOfFilename( Filename );
  if ( ExSpriteFrameIndex >= 0 ) {
    WrkSpriteFrame = this[ExSpriteFrameIndex];
    }
  else {
    WrkSpriteFrame = new SpriteFrame();
    try {
      WrkSpriteFrame.LoadFromFile( Filename );
      Add( WrkSpriteFrame );
      }
    catch {
      WrkSpriteFrame.Dispose();
      throw;
      }
    }
  return WrkSpriteFrame;
}

public SpriteFrameList(): base()
{
}

public SpriteFrameList( int capacity ): base( capacity )// constructs a list that is initially capable of holding "capacity" things
{
}

public SpriteFrameList( IEnumerable<SpriteFrame> collection): base( collection )// constructs a list initially holding all things in "collection"
{
}

}// class SpriteFrameList{ constructor },{ access }

//==========================================
//  SpriteFrame
//==========================================
public class
    SpriteFrame : DisposableObject
{
/// <summary>
/// The frame's state comes from fImage together with fFilename: both unset means empty, a filename
/// with a null image means it will reload on demand, and an image with no filename came from
/// SetImage.
/// </summary>
private Image fImage;
public bool IsEmpty
{
  // A frame that is waiting to reload still has a filename, so it is not reported empty.
  get { return (fImage == null)  &&  (fFilename == ""); }
}

public Image Image
{
  // Reading Image can hit the disk and throw FileNotFoundException if the file is gone by the time
  // a postponed or cleared frame reloads.
  get { LoadNowFromFilenameIfNotAlreadyLoaded(); return fImage; }
}

/// <summary>
/// The image is released only on explicit disposal; the finalizer path does nothing here.
/// </summary>
protected override void Dispose( bool disposing )
{
  if ( disposing ) {
    Clear();
    }
}

private string fFilename="";
public SpriteFrame(): base()
{
}

/// <summary>
/// With PostponeLoadingUntilNeeded the file is not checked now, so a missing file surfaces only at
/// the first Image access; otherwise the constructor throws at once.
/// </summary>
public SpriteFrame( string AFilename , bool PostponeLoadingUntilNeeded = false ): base()
{
   // if requested to do so, we store the given filename without loading the associated file:
   if ( PostponeLoadingUntilNeeded ) {
      LoadLaterFromFileIfNeeded( AFilename );
      }

   // otherwise, we just go ahead and load the given image file:
   else {
      LoadFromFile( AFilename );
      }
}

/// <summary>
/// The image is detached from the field before it is disposed, so the frame never keeps a reference
/// to a disposed image.
/// </summary>
public void Clear()
{
Image OldImage;
  fFilename = "";
  OldImage = fImage;
  fImage = null;
  if ( OldImage != null ) {
    OldImage.Dispose();
    }
}

/// <summary>
/// Returns false and keeps the image when there is no filename, since it could not be reloaded;
/// otherwise disposes the image and keeps the filename.
/// </summary>
public bool ClearNowAndReloadLaterIfNeededAgain()  // gets rid of the visible image now, but reloads it later, if and when needed again
{
Image OldImage;
bool fnResult;

  fnResult = (fFilename != "");
  if ( fnResult ) {
    OldImage = fImage;
    fImage = null;
    if ( OldImage != null ) {
      OldImage.Dispose();
      }
    }
  return( fnResult );
}

/// <summary>
/// Files ending in .emf or .wmf (any case) become a Metafile, anything else a Bitmap. Existence is
/// checked before Clear, so a missing file leaves the old contents intact; once Clear has run, a
/// decode error leaves the frame empty.
/// </summary>
public void LoadFromFile( string SourceFilename )
{
MemoryStream  TransferStream;
bool          UseMetafile;
  if ( ! System.IO.File.Exists( SourceFilename ) ) {
    throw( new System.IO.FileNotFoundException( "File not found:\r\n"+SourceFilename ) );
    }

  UseMetafile = SourceFilename.EndsWith( ".emf", StringComparison.OrdinalIgnoreCase )  ||
                SourceFilename.EndsWith( ".wmf", StringComparison.OrdinalIgnoreCase )    ;

  Clear();

  TransferStream = StreamUtilities.CreateMemoryStreamCopyOfFile( SourceFilename );
  if ( UseMetafile ) {
    fImage = new Metafile( TransferStream );
    }
  else {
    fImage = new Bitmap( TransferStream );
    }
  // The filename is recorded only after decoding succeeded, so a failed load never leaves a
  // filename pointing at an undecodable file.
  fFilename = SourceFilename ;
}

/// <summary>
/// Nothing is read here; LoadNowFromFilenameIfNotAlreadyLoaded, called by the Image getter,
/// performs the load later.
/// </summary>
public void LoadLaterFromFileIfNeeded( string SourceFilename )
// records the filename but doesn't actually load the graphic ... LoadNowFromFilenameIfNotAlreadyLoaded loads the actual graphic when it is needed
{
  Clear();
  fFilename = SourceFilename ;
}

/// <summary>
/// Returns true only when this call loaded the image; false when it was already loaded or there is
/// no filename.
/// </summary>
public bool LoadNowFromFilenameIfNotAlreadyLoaded()
{
bool fnResult;
  fnResult = false;
  if ( (fImage==null)  &&  (fFilename!="") ) {
    LoadFromFile ( fFilename );
    fnResult = true;
    }
  return fnResult;
}

/// <summary>
/// Without cloning, the frame takes ownership of i and disposes it on its next Clear or Dispose.
/// Clear also erases the filename, so a set image cannot be reloaded and
/// ClearNowAndReloadLaterIfNeededAgain keeps it and returns false.
/// </summary>
public void SetImage( Image i , bool UseACloneNotThisExactInstance )
{
  // When i is already the held image and no clone is wanted, going on would let Clear dispose the
  // very image being set.
  if ( fImage != null )
    if ( ! UseACloneNotThisExactInstance )
      if ( Object.ReferenceEquals( fImage , i ) )
        return;  // this action would have no effect, leaving the state exactly the same as it was before

  // The clone is taken before Clear, which disposes i when i is this frame's own image.
  object o = null;
  if ( UseACloneNotThisExactInstance )
    o = i.Clone();

  Clear();

  if ( UseACloneNotThisExactInstance ) {
    fImage = (Image)o;
    }
  else {
    fImage = i ;
    }
}

public class MetaClass 
{
  protected internal MetaClass(){}
  public static MetaClass Instance{ get { return instance; } }

  internal static readonly MetaClass instance=new MetaClass();
  public virtual Type ActualType{ get{ return typeof(SpriteFrame); } }


  public virtual object /* SpriteFrame */ @new(
    string AFilename, bool PostponeLoadingUntilNeeded=false
   )
    { return new SpriteFrame( AFilename, PostponeLoadingUntilNeeded); }//constructor


  public virtual object  /* SpriteFrame */ @new(
   )
     { return new SpriteFrame(); }//constructor
}
/// <summary>
/// Virtual so that a subclass can hand out its own metaclass.
/// </summary>
public virtual MetaClass GetMetaClass()
{
  return MetaClass.Instance;
}
public string Filename
{
  get { return fFilename ; }
}

}// class SpriteFrame{ constructor },{ access }


//==========================================
//  SpriteGroup
//==========================================
public class
    SpriteGroup : DisposingList<Sprite>
{

/// <summary>
/// Calls Show on each sprite in index order; Hide below mirrors it.
/// </summary>
public void  Show()
{
  int i ;
  int iEnd = Count-1;
  for ( i=0 ; i<=iEnd ; i=i+1 ) {
    this[i].Show();
    }
}

public void  Hide()
{
  int i;
  int iEnd = Count-1;
  for ( i=0 ; i<=iEnd ; i=i+1 ) {
    this[i].Hide();
    }
}

public void ClearAndDisposeOfSprites()
{
 // Delegates to the inherited list helper that disposes the items and removes them.
 DisposeOfAllDisposableItemsAndRemoveThemFromList();
}

public SpriteGroup(): base()
{
}

public SpriteGroup( int capacity ): base( capacity )// constructs a list that is initially capable of holding "capacity" things
{
}

public SpriteGroup( IEnumerable<Sprite> collection): base( collection )// constructs a list initially holding all things in "collection"
{
}

}// class SpriteGroup{ constructor },{ access }



//==============================================================
//   SpriteEngineClasses
//==============================================================


//==========================================
//  SpriteSpace
//==========================================
public class
    SpriteSpace : ColorControlSpriteContainer
{
private SpriteEngine fSpriteEngine;
public SpriteSpace(): base()// constructor
{
  throw( new Exception("Sprite Space needs to be constructed with reference to a sprite engine instance."));
}

public SpriteSpace( SpriteEngine _SpriteEngine ): base()// constructor
{
  // Containment support is enabled before the engine reference is stored.
  EnableContainmentSupport();
  fSpriteEngine = _SpriteEngine;
}

#region "Metabehavioral data and operations"
public class MetaClass: ColorControlSpriteContainer.MetaClass
{
  protected internal MetaClass(){}
  public static MetaClass Instance{ get { return instance; } }
  internal static readonly MetaClass instance=new MetaClass();
  public override Type ActualType{ get{ return typeof(SpriteSpace); } }


  public virtual object /* SpriteSpace */ @new(SpriteEngine _SpriteEngine){ return new SpriteSpace( _SpriteEngine ); }//constructor


  /// <summary>
  /// Overrides the base metaclass's parameterless constructor, but calling it throws through the
  /// SpriteSpace constructor.
  /// </summary>
  public override object  /* SpriteSpace */ @new(){ return new SpriteSpace(); }//constructor
}

public override ColorControlSpriteContainer.MetaClass GetMetaClass()
// provides access to the class-specific metaclass instance
{
return MetaClass.Instance ;
}

#endregion

#region "Sprite-engine data"
public SpriteEngine SpriteEngine{ get { return fSpriteEngine; } }
#endregion


#region "Dependent-instance data"
/// <summary>
/// Backing field for Name; any value, including null, is stored as given.
/// </summary>
private string fk ;
public string Name{ set{ fk = value; } get{ return  fk ; } }
#endregion


}// class SpriteSpace


//==========================================
//  TextSprite
//==========================================
public class
    TextSprite : Sprite
{

#region "Constructors and destructor"
public TextSprite(): base()// constructor
{
}

public TextSprite( SpriteContainer _Parent ): base( _Parent )// constructor
{
}

/// <summary>
/// The font family is disposed only on explicit disposal and only when one is set.
/// </summary>
protected override void Dispose( bool disposing )
{
 if ( disposing  &&  (FontFamily != null) )
   FontFamily.Dispose();
}

#endregion

#region "MetaClass support"
public class MetaClass: Sprite.MetaClass
{
  protected internal MetaClass(){}
  public static MetaClass Instance{ get { return instance; } }
  internal static readonly MetaClass instance=new MetaClass();
  public override Type ActualType{ get{ return typeof(TextSprite); } }


  public override object /* TextSprite */ @new(SpriteContainer _Parent)
    { return new TextSprite( _Parent ); }//constructor


  public override object  /* TextSprite */ @new()
    { return new TextSprite(); }//constructor
}

public override ColorControlSpriteContainer.MetaClass GetMetaClass()
// provides access to the class-specific metaclass instance
{
  return MetaClass.Instance ;
}/* method */

#endregion

#region "Sprite Functionality Methods"
/// <summary>
/// Every colour factor is the sprite's absolute factor times the layer's; for example AbsoluteAlpha
/// 0.5 and Layer.Alpha 0.8 scale both colours by 0.4. The background is filled over
/// 0,0,FinalWidth,FinalHeight when its scaled alpha is above zero. Text is drawn only if its scaled
/// alpha is above zero, with a pixel font as tall as the area.
/// </summary>
public override void Draw( Graphics Graphics , Layer Layer )
{
float MyAlpha,MyRed,MyGreen,MyBlue;
Color DrawTextColor;
Color DrawErasingColor;
MyAlpha = AbsoluteAlpha * Layer.Alpha ;
MyRed =   AbsoluteRed   * Layer.Red ;
MyGreen = AbsoluteGreen * Layer.Green ;
MyBlue =  AbsoluteBlue  * Layer.Blue ;
DrawTextColor     = GraphicUtilities.ScaleColor( TextColor, MyAlpha, MyRed, MyGreen, MyBlue );
DrawErasingColor  = GraphicUtilities.ScaleColor( BackgroundColor, MyAlpha, MyRed, MyGreen, MyBlue );

if ( DrawErasingColor.A > 0 ) {
  using ( SolidBrush SolidBrush = new SolidBrush( DrawErasingColor ) )
    Graphics.FillRectangle( SolidBrush  , (float)0 , (float)0 , (float)FinalWidth,(float)FinalHeight );
  }
if ( DrawTextColor.A > 0 ) {

  // The background fill above stays within its own rectangle, so only the text drawing comes after
  // this limit.
  LimitGraphicsToAreaOfSprite(Graphics);

RectangleF DrawingArea;
   DrawingArea = new RectangleF( (float)0, (float)0, (float)FinalWidth, (float)FinalHeight );


   ContentAlignment TextAlign;
   // Fit mode starts at the full area height and searches downward only if that size renders wider
   // than the area.
   if ( WidthToFit ) {
      Font SelectedFont;
      float CurrentSize;
      float TempSize;
      float FittingSize;
      SizeF SizeOfRenderedText;
      bool TooWide;


      CurrentSize = DrawingArea.Height;
      SelectedFont = new Font( FontFamily, CurrentSize, FontStyle, GraphicsUnit.Pixel );
      try {
         SizeOfRenderedText = Graphics.MeasureString( Text, SelectedFont );
         TooWide = ( SizeOfRenderedText.Width > DrawingArea.Width );
         if ( TooWide ) {
            SelectedFont.Dispose();
            SelectedFont = null;

            // font doesn't fit, so we step down in decreasing increments.  After each pass we back up one step
            // above the last fitting size and search again with a finer step.  The final pass verifies that the
            // size we end up with actually fits the drawing area.
            TempSize = (float)(DrawingArea.Height / 4.0);
            // Trace with height 64 where 35 is the largest fitting size: step 16 tries 64, 48, 32
            // and restarts at 48; step 8 tries 48, 40, 32 giving 40; step 2 gives 36; step 8 gives
            // 36; step 1 gives 36; step 0.25 tries 36 down to 35 and settles on 35. When a pass
            // finds no fit, the next one starts from the step size itself.
            if ( fl( CurrentSize , TempSize , out FittingSize , Graphics, DrawingArea) )
               CurrentSize = FittingSize + TempSize ;
             else
               CurrentSize = TempSize ;

            TempSize = (float)(DrawingArea.Height / 8.0);
            if ( fl( CurrentSize , TempSize , out FittingSize , Graphics, DrawingArea) )
               CurrentSize = FittingSize + TempSize ;
             else
               CurrentSize = TempSize ;

            TempSize = (float)(DrawingArea.Height/32.0);
            if ( fl( CurrentSize , TempSize , out FittingSize , Graphics, DrawingArea) )
               CurrentSize = FittingSize + TempSize ;
             else
               CurrentSize = TempSize ;

            TempSize = (float)(8.0);
            if ( fl( CurrentSize , TempSize , out FittingSize , Graphics, DrawingArea) )
               CurrentSize = FittingSize + TempSize ;
             else
               CurrentSize = TempSize ;

            TempSize = (float)(1.0);
            if ( fl( CurrentSize , TempSize , out FittingSize , Graphics, DrawingArea) )
               CurrentSize = FittingSize + TempSize ;
             else
               CurrentSize = TempSize ;

            TempSize = (float)(0.25);
            // If even the finest pass finds nothing, no text is drawn; SelectedFont is null here,
            // so the finally block has nothing to dispose.
            if ( ! fl( CurrentSize , TempSize , out FittingSize , Graphics, DrawingArea) )
               return ;

            // this forces the size to the verified safe value: 
            CurrentSize = FittingSize ;


            // recreate the selected font with the right measurements
            SelectedFont = new Font( FontFamily, CurrentSize, FontStyle, GraphicsUnit.Pixel );

            // if the text needs to be aligned, recalculate the size of the text so we know the correct offset:
            if ( this.TextAlign != ContentAlignment.TopLeft )
               SizeOfRenderedText = Graphics.MeasureString( Text, SelectedFont );
            }

         // When no resizing was needed, SizeOfRenderedText is still the measurement from the
         // full-height font.
         using ( SolidBrush SolidBrush = new SolidBrush( DrawTextColor ) ) {
float LeftX, CenterX, RightX;
float TopY, MiddleY, BottomY;
            LeftX   = DrawingArea.Left;
            // DrawingArea starts at 0,0, so half the spare width centres the text; for example a
            // 200-wide area and 120-wide text give 40. MiddleY is worked out the same way.
            CenterX = (float)((DrawingArea.Right - SizeOfRenderedText.Width) / 2.0);
            RightX  = DrawingArea.Right - SizeOfRenderedText.Width;
            TopY    = DrawingArea.Top;
            MiddleY = (float)((DrawingArea.Bottom - SizeOfRenderedText.Height) / 2.0);
            BottomY = DrawingArea.Bottom - SizeOfRenderedText.Height;
            TextAlign   = this.TextAlign;
            switch ( TextAlign ) {
               case ContentAlignment.TopLeft:
                  Graphics.DrawString( Text, SelectedFont, SolidBrush, LeftX , TopY );
                  break;
               case ContentAlignment.TopCenter:
                  Graphics.DrawString( Text, SelectedFont, SolidBrush, CenterX , TopY );
                  break;
               case ContentAlignment.TopRight:
                  Graphics.DrawString( Text, SelectedFont, SolidBrush, RightX , TopY );
                  break;
               case ContentAlignment.MiddleLeft:
                  Graphics.DrawString( Text, SelectedFont, SolidBrush, LeftX , MiddleY );
                  break;
               case ContentAlignment.MiddleCenter:
                  Graphics.DrawString( Text, SelectedFont, SolidBrush, CenterX , MiddleY );
                  break;
               case ContentAlignment.MiddleRight:
                  Graphics.DrawString( Text, SelectedFont, SolidBrush, RightX , MiddleY );
                  break;
               case ContentAlignment.BottomLeft:
                  Graphics.DrawString( Text, SelectedFont, SolidBrush, LeftX , BottomY );
                  break;
               case ContentAlignment.BottomCenter:
                  Graphics.DrawString( Text, SelectedFont, SolidBrush, CenterX , BottomY );
                  break;
               case ContentAlignment.BottomRight:
                  Graphics.DrawString( Text, SelectedFont, SolidBrush, RightX , BottomY );
                  break;
               }
            }
         }
      finally { if ( SelectedFont != null ) SelectedFont.Dispose(); }
      }
    else  { // not WidthToFit
      // Outside fit mode only the horizontal part of the alignment is used; every case draws at
      // DrawingArea.Top.
      using ( SolidBrush SolidBrush = new SolidBrush( DrawTextColor ) ) {
         using ( Font SelectedFont = new Font( FontFamily, DrawingArea.Height, FontStyle, GraphicsUnit.Pixel ) ) {
SizeF DrawingSize;
            TextAlign = this.TextAlign;
            switch ( TextAlign ) {
               case ContentAlignment.TopLeft:
               case ContentAlignment.MiddleLeft:
               case ContentAlignment.BottomLeft:
                  Graphics.DrawString( Text, SelectedFont, SolidBrush, DrawingArea.Left, DrawingArea.Top );

                  break;
               case ContentAlignment.TopCenter:
               case ContentAlignment.MiddleCenter:
               case ContentAlignment.BottomCenter:
                  DrawingSize = Graphics.MeasureString( Text, SelectedFont);
                  Graphics.DrawString( Text, SelectedFont, SolidBrush,(float)((DrawingArea.Right-DrawingSize.Width)/2.0),DrawingArea.Top);

                  break;
               case ContentAlignment.TopRight:
               case ContentAlignment.MiddleRight:
               case ContentAlignment.BottomRight:
                  DrawingSize = Graphics.MeasureString( Text, SelectedFont);
                  Graphics.DrawString(Text, SelectedFont , SolidBrush,DrawingArea.Right-DrawingSize.Width,DrawingArea.Top);
                  break;
               }//switch
            }//using font
         }
      }
   }
}

/// <summary>
/// The point itself is not examined; the hit depends only on alpha. For example AbsoluteAlpha 1,
/// LayerAlpha 0.5 and TextColor.A 255 give a text alpha of 0.5, which counts if it reaches
/// VisibleToMouseThreshold.
/// </summary>
public override bool PointVisibleToMouse( PointF SurfacePoint ,  double LayerAlpha )
{
  float ScaledSpriteAlpha;
  float ScaledTextAlpha;
  float ScaledBackgroundAlpha;

  ScaledSpriteAlpha = (float)(AbsoluteAlpha*LayerAlpha);
  ScaledTextAlpha = (float)((TextColor.A*ScaledSpriteAlpha)/255.0);
  ScaledBackgroundAlpha = (float)((BackgroundColor.A*ScaledSpriteAlpha)/255.0);

  return ( ScaledBackgroundAlpha >= VisibleToMouseThreshold  ||  ScaledTextAlpha >= VisibleToMouseThreshold ) ;
}

#endregion

#region "Data fields"

/// <summary>
/// By default the background is fully transparent, so Draw skips the fill, and the text is opaque
/// white.
/// </summary>
private Color fBackgroundColor = Color.FromArgb( 0, 0, 0, 0);
private Color fTextColor = Color.FromArgb( 255, 255, 255, 255);
private FontStyle fFontStyle = FontStyle.Regular;
private FontFamily fFontFamily = FontFamily.GenericSansSerif ;

#endregion

#region "Properties and indexers"

/// <summary>
/// The sprite owns its family, and a replaced family is disposed, so callers must not keep using
/// the old instance. Like the other setters, it redraws through Invalidate(true) only when the
/// value really changes.
/// </summary>
public FontFamily FontFamily
{
  set { if ( ! ReferenceEquals( fFontFamily, value ) ) {
   FontFamily OldFontFamily ;
     OldFontFamily = fFontFamily ;
     fFontFamily = value ;
     OldFontFamily.Dispose() ;
     Invalidate( true );
     }
   }
  get { return fFontFamily ; }
}

public FontStyle FontStyle
{
  set { if ( fFontStyle != value ) {
     fFontStyle = value ;
     Invalidate( true );
     }
   }
  get { return fFontStyle ; }
}

public Color TextColor
{
  set { if ( fTextColor != value ) {
     fTextColor = value ;
     Invalidate( true );
     }
   }
  get { return fTextColor ; }
}

public Color BackgroundColor
{
  set { if ( fBackgroundColor != value ) {
     fBackgroundColor = value ;
     Invalidate( true );
     }
   }
  get { return fBackgroundColor ; }
}

private string fText ;
public string Text
{
  set { if ( fText != value ) {
     fText = value ;
     Invalidate( true );
     }
   }
  get { return fText ; }
}

private ContentAlignment fTextAlign;
public ContentAlignment TextAlign
{
  set { if ( value != fTextAlign ) {
     fTextAlign = value ;
     Invalidate( true );
     }
   }
  get { return fTextAlign ; }
}

private bool fWidthToFit ;
public bool WidthToFit
{
  set { if ( fWidthToFit != value ) {
     fWidthToFit = value ;
     Invalidate( true );
     }
   }
  get { return fWidthToFit ; }
}

#endregion

#region "Private utils"
/// <summary>
/// Draw calls this pass after pass with shrinking steps, and each call measures a fresh font, so
/// every step costs one MeasureString.
/// </summary>
private bool fl( float InitialSize , float SizeOfDownwardStep , out float SizeThatFits , Graphics Graphics , RectangleF DrawingArea )
{
 // This routine steps downward from InitialSize until it finds a font size whose rendered text fits the width of DrawingArea.
 //
 // The first fitting size discovered is returned in SizeThatFits, and the function returns true (to indicate success).
 // Every time a step is taken, the size is reduced by SizeOfDownwardStep, so the caller can choose SizeOfDownwardStep such
 // that it will often take only a few steps to find a fitting font.
 //
 // If the size runs down to zero (or stops decreasing) without any fitting size being discovered, the function returns false.

float TempSize;

  SizeThatFits = InitialSize;
  do {
    SizeF SizeOfRenderedText;
    bool TooWide;
    using ( Font SelectedFont = new Font( FontFamily, SizeThatFits, FontStyle, GraphicsUnit.Pixel ) ) {
      SizeOfRenderedText = Graphics.MeasureString( Text, SelectedFont );
      }             
    TooWide = (SizeOfRenderedText.Width > DrawingArea.Width) ;
    if ( ! TooWide )
      return true;  // a fitting size has been found
    TempSize = SizeThatFits;
    SizeThatFits = SizeThatFits-SizeOfDownwardStep ;
    // Stops when subtracting no longer lowers the size, as with a zero or negative step, or at
    // 16777216 where a 0.25 step is lost to float rounding, rather than looping forever.
    if ( TempSize <= SizeThatFits)
      return false;
    } while ( SizeThatFits > 0 ) ;

  return false ;
}
#endregion

}// class TextSprite

//==========================================
//  TimelineTimeEventArgs
//==========================================
public class
    TimelineTimeEventArgs : EventArgs
{
/// <summary>
/// Stores the three times as given; they cannot be changed afterwards.
/// </summary>
public  TimelineTimeEventArgs( long _TimelineTime , long _SpriteEngineTime, long _TimeSinceLastProcessing )
{
  fTimelineTime = _TimelineTime;
  fSpriteEngineTime = _SpriteEngineTime;
  fTimeSinceLastProcessing = _TimeSinceLastProcessing;
}
 
 // storage fields:
 private long fTimeSinceLastProcessing;
 private long fSpriteEngineTime;
 private long fTimelineTime ;
 public long TimelineTime { get{ return fTimelineTime; } }
 public long SpriteEngineTime { get{ return fSpriteEngineTime; } }
 public long TimeSinceLastProcessing { get{ return fTimeSinceLastProcessing; } }
}

}// namespace
