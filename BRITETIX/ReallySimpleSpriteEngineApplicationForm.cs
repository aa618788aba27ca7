/*
 * Sets up title and goodbye pages for a sprite engine form. After the base Run, it checks for
 * "Title" and "Goodbye" subfolders of the graphics folder and, for each one that exists, makes a
 * PageDisplayer that covers the whole virtual screen on the initial sprite space. Title pages are
 * shown at once from Run; if there are none, FirstIdle calls TitlePagesDone instead. A click
 * flagged as done leads to TitlePagesDone or GoodbyePagesDone, and GoodbyePagesDone exits the
 * application. Sound requests from both displayers go to the shared SoundStore when it is not
 * null.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using BRITETIX.SpriteEngine1;

namespace BRITETIX {
	//*******************************************************************************
	//The class ReallySimpleSpriteEngineApplicationForm defines a form that 
	//maintains a graphic engine that displays sprites. 
	//It handles both initial and goodbye pages.
	public class ReallySimpleSpriteEngineApplicationForm : SpriteEngineForm {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		//********************************************************************************

		//********** Protected ***************
		protected override void Dispose(bool disposing) {
			// Releases the designer container before the base form is disposed.
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		private string fTitlePagesFolder;
		public string TitlePagesFolder {get {return fTitlePagesFolder;}}

		private string fGoodbyePagesFolder;
		public string GoodbyePagesFolder {get {return fGoodbyePagesFolder;}}

		private PageDisplayer fTitlePagesDisplayer = null;
		public PageDisplayer TitlePagesDisplayer {get {return fTitlePagesDisplayer;}}

		private PageDisplayer fGoodbyePagesDisplayer = null;
		public PageDisplayer GoodbyePagesDisplayer {get {return fGoodbyePagesDisplayer;}}

		private string fButtonClickSoundName = "click";
		public string ButtonClickSoundName {get {return fButtonClickSoundName;} set {fButtonClickSoundName = value;}}
	
		//********** Public ***************

		//************ Constructor

		public ReallySimpleSpriteEngineApplicationForm() {
			InitializeComponent();
		}
		//*****************************
		//Override the Run method and add new sprites to the spritespace.
		public override void Run(int _VirtualScreenWidth, int _VirtualScreenHeight, bool _SoundEnabled, bool _FullScreen, XmlDocument _Configuration, string ConfigurationFilename, bool _LogFileEnabled) {
			// The base setup runs first, because the lines below read GraphicsFolder,
			// InitialSpriteSpace and the virtual screen size.
			base.Run(_VirtualScreenWidth, _VirtualScreenHeight, _SoundEnabled, _FullScreen, _Configuration, ConfigurationFilename, _LogFileEnabled);
			// For example, a GraphicsFolder of "Graphics" gives "Graphics\Title" and
			// "Graphics\Goodbye" on Windows.
			fTitlePagesFolder = Path.Combine(GraphicsFolder, "Title");
			fGoodbyePagesFolder = Path.Combine(GraphicsFolder, "Goodbye");

			// Without this folder the goodbye displayer stays null, so ShowGoodbyePages exits the
			// application straight away.
			if(Directory.Exists(GoodbyePagesFolder)) {
				//create special goodbye page displayer
				fGoodbyePagesDisplayer = new PageDisplayer(GoodbyePagesFolder);
				fGoodbyePagesDisplayer.Parent = InitialSpriteSpace;
				// The page area spans the full virtual screen; an 800 by 600 screen gives the
				// rectangle 0, 0, 800, 600.
				fGoodbyePagesDisplayer.TargetRectangle = new RectangleF(0, 0, VirtualScreenWidth, VirtualScreenHeight);
				fGoodbyePagesDisplayer.ClickEvent += new PageDisplayerClickEventHandler(fGoodbyePagesDisplayer_ClickEvent);
				fGoodbyePagesDisplayer.PlaySoundEvent += new PageSoundEventHandler(TitleAndGoodbyePagesDisplayers_PlaySoundEvent);
				fGoodbyePagesDisplayer.StopSoundEvent += new PageSoundEventHandler(TitleAndGoodbyePagesDisplayers_StopSoundEvent);
			}

			// Without this folder the title displayer stays null, so Run shows nothing and
			// FirstIdle ends the title phase.
			if(Directory.Exists(TitlePagesFolder)) {
				//create special title page displayer
				fTitlePagesDisplayer = new PageDisplayer(TitlePagesFolder);
				fTitlePagesDisplayer.Parent = InitialSpriteSpace;
				fTitlePagesDisplayer.TargetRectangle = new RectangleF(0, 0, VirtualScreenWidth, VirtualScreenHeight);
				fTitlePagesDisplayer.ClickEvent += new PageDisplayerClickEventHandler(TitlePagesDisplayer_ClickEvent);
				fTitlePagesDisplayer.PlaySoundEvent += new PageSoundEventHandler(TitleAndGoodbyePagesDisplayers_PlaySoundEvent);
				fTitlePagesDisplayer.StopSoundEvent += new PageSoundEventHandler(TitleAndGoodbyePagesDisplayers_StopSoundEvent);
			}

			//Invoke the title pages.
			if(TitlePagesDisplayer != null) ShowTitlePages();
		}
		public override void FirstIdle() {
			// With no title pages, the title phase still ends on the first idle, so overrides of
			// TitlePagesDone are still called.
			if(TitlePagesDisplayer == null) TitlePagesDone();
		}
		private void TitleAndGoodbyePagesDisplayers_StopSoundEvent(object Sender, PageSoundEventArgs Args) {
			// When SoundStore is null, stop requests are dropped.
			if(SoundStore != null) SoundStore.Stop(Args.SoundName);
		}

		private void TitleAndGoodbyePagesDisplayers_PlaySoundEvent(object Sender, PageSoundEventArgs Args) {
			// When SoundStore is null, play requests are dropped.
			if(SoundStore != null) SoundStore.Play(Args.SoundName);
		}
		//***
		protected override void CustomDispose(bool disposing) {
			// Each field is set to null before its displayer is disposed, so the properties
			// already return null while that disposal runs.
			base.CustomDispose (disposing);
			if(disposing) {
				if(fTitlePagesDisplayer != null) {
					PageDisplayer Temp = fTitlePagesDisplayer;
					fTitlePagesDisplayer = null;
					Temp.Dispose();
				}
				if(fGoodbyePagesDisplayer != null) {
					PageDisplayer Temp1 = fGoodbyePagesDisplayer;
					fGoodbyePagesDisplayer = null;
					Temp1.Dispose();
				}
			}
		}

		public virtual void ShowTitlePages() {
			if(TitlePagesDisplayer != null) {
				// Points the initial layer at the sprite space that holds the displayer, and
				// rewinds to page 0 so every call starts from the first page.
				InitialLayer.SpriteSpace = InitialSpriteSpace;
				TitlePagesDisplayer.CurrentPageIndex = 0;
				TitlePagesDisplayer.Show();
			}
		}
		public virtual void ShowGoodbyePages() {
			if(GoodbyePagesDisplayer == null) {
				// With no goodbye pages, the application exits at once.
				Application.Exit();
			}
			else {
				InitialLayer.SpriteSpace = InitialSpriteSpace;
				GoodbyePagesDisplayer.CurrentPageIndex = 0;
				GoodbyePagesDisplayer.Show();
			}
		}
		public virtual void TitlePagesDone() {
			if(TitlePagesDisplayer != null) {
				TitlePagesDisplayer.Hide();
			}
		}
		public virtual void GoodbyePagesDone() {
			// Stops every sound, not only the ones the pages started, before hiding the pages and
			// exiting.
			if(SoundStore != null) SoundStore.StopAll();
			if(GoodbyePagesDisplayer != null) {
				GoodbyePagesDisplayer.Hide();
			}
			Application.Exit();
		}
		private void TitlePagesDisplayer_ClickEvent(object Sender, BRITETIX.SpriteEngine1.PageDisplayerClickEventArgs Args) {
			// Only a click flagged as done ends the title phase; other clicks are ignored here.
			if(Args.DoneClicked) {
				TitlePagesDone();
			}
		}
		private void fGoodbyePagesDisplayer_ClickEvent(object Sender, BRITETIX.SpriteEngine1.PageDisplayerClickEventArgs Args) {
			// Only a click flagged as done ends the goodbye phase and the application.
			if(Args.DoneClicked) {
				GoodbyePagesDone();
			}
		}
	}
}
