/*
 * Builds a menu page and help pages on top of the sprite-engine application form. Run calls the
 * base Run, then creates a PageDisplayer for the Help graphics folder and, if a Menu graphics
 * folder exists, the menu background, exit, help and numbered play buttons, placed from the
 * Configuration/Menu XML, and then shows the title pages. TitlePagesDone and the help displayer's
 * Back and Done clicks lead to ShowMenuPage, the help button to ShowHelpPages, the exit button to
 * ShowGoodbyePages, and play buttons to the overridable MenuPlayButtonClick. The menu is shown or
 * hidden through MenuPageVisible, which attaches its sprites to InitialSpriteSpace or detaches
 * them.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;




using BRITETIX.SpriteEngine1;

namespace BRITETIX {
    //SimpleSpriteEngineApplicationForm
    public class SimpleSpriteEngineApplicationForm : ReallySimpleSpriteEngineApplicationForm {
        

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set in Run from GraphicsFolder, so it is null before Run.
        /// </summary>
        private string fHelpPagesFolder;

        private string fMenuPageFolder;
        /// <summary>
        /// Fixed at Run time; when false no menu sprites are created and ShowMenuPage goes straight
        /// to the first play-button action.
        /// </summary>
        private bool fMenuPageFolderExists;

        private PageDisplayer fHelpPagesDisplayer;

        private StandardSprite fMenuBackgroundSprite;
        private SpriteFrame fMenuBackgroundSpriteFrame;
        private ButtonSpriteWithClickSound fMenuExitButton;
        private ButtonSpriteWithClickSound fMenuHelpButton;
        /// <summary>
        /// Holds one button per numbered play-button graphic found, in file-number order, so list
        /// position i matches file number i + 1 and the index passed to MenuPlayButtonClick.
        /// </summary>
        private List<ButtonSpriteWithClickSound> fMenuPlayButtons = new List<ButtonSpriteWithClickSound>();

        /// <summary>
        /// Starts false, matching the menu sprites having no parent when they are created.
        /// </summary>
        private bool fMenuPageVisible;

        /// <summary>
        /// Last object passed to ShowHelpPages, handed back to HelpPagesBack and HelpPagesDone so
        /// overrides can tell who asked for the help pages.
        /// </summary>
        private object fShowHelpPagesRequestSource;
        /// <summary>
        /// Token the menu help button passes to ShowHelpPages; overrides can compare a request
        /// source with it by reference to see that the request came from the menu.
        /// </summary>
        private object fMenuPageShowHelpPagesRequestSource = new object();

        public SimpleSpriteEngineApplicationForm() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // SimpleSpriteEngineApplicationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(342, 126);
            this.Name = "SimpleSpriteEngineApplicationForm";
            this.ResumeLayout(false);

        }
        public bool MenuPageFolderExists {
            get { return fMenuPageFolderExists; }
        }

        public string HelpPagesFolder {
            get {
                return fHelpPagesFolder;
            }
        }
        public string MenuPageFolder {
            get {
                return fMenuPageFolder;
            }
        }

        public PageDisplayer HelpPagesDisplayer {
            get { return fHelpPagesDisplayer; }
        }

        StandardSprite MenuBackgroundSprite {
            get { return fMenuBackgroundSprite; }
            set { fMenuBackgroundSprite = value; }
        }
        SpriteFrame MenuBackgroundSpriteFrame {
            get { return fMenuBackgroundSpriteFrame; }
            set { fMenuBackgroundSpriteFrame = value; }
        }
        ButtonSpriteWithClickSound MenuExitButton {
            get { return fMenuExitButton; }
        }
        ButtonSpriteWithClickSound MenuHelpButton {
            get { return fMenuHelpButton; }
        }
        List<ButtonSpriteWithClickSound> MenuPlayButtons {
            get { return fMenuPlayButtons; }
        }

        /// <summary>
        /// Showing attaches the background and every button to InitialSpriteSpace, and hiding sets
        /// each Parent to null. Work happens only on a change, so setting false while already false
        /// touches no sprite, which keeps the call harmless when the Menu folder is missing and the
        /// sprites were never created.
        /// </summary>
        bool MenuPageVisible {
            get { return fMenuPageVisible; }
            set {
                if (fMenuPageVisible != value) {
                    fMenuPageVisible = value;
                    if (value) {
                        MenuBackgroundSprite.Parent = InitialSpriteSpace;


                        MenuExitButton.Parent = InitialSpriteSpace;
                        MenuHelpButton.Parent = InitialSpriteSpace;
                        for (int i = 0; i != MenuPlayButtons.Count; i++) {
                            MenuPlayButtons[i].Parent = InitialSpriteSpace;
                        }
                    } else {
                        MenuBackgroundSprite.Parent = null;

                        MenuExitButton.Parent = null;
                        MenuHelpButton.Parent = null;
                        for (int i = 0; i != MenuPlayButtons.Count; i++) {
                            MenuPlayButtons[i].Parent = null;
                        }
                    }
                }
            }
        }

        public object ShowHelpPagesRequestSource {
            get { return fShowHelpPagesRequestSource; }
        }

        public object MenuPageShowHelpPagesRequestSource {
            get { return fMenuPageShowHelpPagesRequestSource; }
        }


        #region Services for handling menu page

        /// <summary>
        /// The base Run goes first; the steps after it read GraphicsFolder, InitialSpriteSpace and
        /// the virtual screen size from the base. Title pages are shown last, once the help
        /// displayer and menu elements exist.
        /// </summary>
        public override void Run(
                int _VirtualScreenWidth, int _VirtualScreenHeight,
                bool _SoundEnabled, bool _FullScreen,
                XmlDocument _Configuration, string ConfigurationFilename, bool _LogFileEnabled) {
            #region Preliminary work

            base.Run(_VirtualScreenWidth, _VirtualScreenHeight,
                _SoundEnabled, _FullScreen, _Configuration, ConfigurationFilename, _LogFileEnabled);

            #endregion Preliminary work

            fHelpPagesFolder = Path.Combine(GraphicsFolder, "Help");

            fMenuPageFolder = Path.Combine(GraphicsFolder, "Menu");
            fMenuPageFolderExists = Directory.Exists(MenuPageFolder);



            #region Create page displayers
            fHelpPagesDisplayer = new PageDisplayer(HelpPagesFolder);
            HelpPagesDisplayer.Parent = InitialSpriteSpace;
            // The help pages cover the whole virtual screen.
            HelpPagesDisplayer.TargetRectangle = new RectangleF(
                    0, 0, VirtualScreenWidth, VirtualScreenHeight);
            HelpPagesDisplayer.ClickEvent +=
                new PageDisplayerClickEventHandler(HelpPagesDisplayer_ClickEvent);
            #endregion Create page displayers

            CreateMenuPageElements();
            ShowTitlePages();
        }

        /// <summary>
        /// The base cleanup runs first, and each field is cleared before its object is disposed.
        /// Menu sprites are disposed only when detached from any parent; the background frame is
        /// disposed after that step whether or not its sprite was.
        /// </summary>
        protected override void CustomDispose(bool disposing) {
            base.CustomDispose(disposing);
            if (disposing) {

                if (fHelpPagesDisplayer != null) {
                    PageDisplayer displayer = fHelpPagesDisplayer;
                    fHelpPagesDisplayer = null;
                    displayer.Dispose();
                }
                DisposeOfMenuPageElementsIfTheyHaveNoParent();
                if (fMenuBackgroundSpriteFrame != null) {
                    SpriteFrame frame = fMenuBackgroundSpriteFrame;
                    fMenuBackgroundSpriteFrame = null;
                    frame.Dispose();
                }
            }
        }

        public override void ShowTitlePages() {
            // Don't want the menu stuff to show up while the title pages are onscreen.
            MenuPageVisible = false;
            base.ShowTitlePages();
        }

        public override void ShowGoodbyePages() {
            // If menu page is visible, want to do some "cleaning up".
            MenuPageVisible = false;
            // The help displayer is hidden too, so neither the menu nor the help pages stay over
            // the goodbye pages.
            HelpPagesDisplayer.Visible = false;
            base.ShowGoodbyePages();
        }

        /// <summary>
        /// Without a Menu folder this returns at once, leaving the menu fields null and the
        /// play-button list empty.
        /// </summary>
        private void CreateMenuPageElements() {
            if (!MenuPageFolderExists) {
                return;
            }
            fMenuBackgroundSprite = new StandardSprite();
            string filename = FindGraphicFileOrLogError(MenuPageFolder, "background", true);
            fMenuBackgroundSpriteFrame = new SpriteFrame(filename, false);
            MenuBackgroundSprite.Frame1 = MenuBackgroundSpriteFrame;
            MenuBackgroundSprite.Rectangle = new RectangleF(
                    0, 0, VirtualScreenWidth, VirtualScreenHeight);
            filename = FindGraphicFileOrLogError(MenuPageFolder, "exit button", true);
            // Each button graphic is a strip three frames wide and one high holding three frames,
            // owned by the button and loaded now rather than on demand.
            fMenuExitButton = new ButtonSpriteWithClickSound(true, filename, 3, 1, 3, false);

            filename = FindGraphicFileOrLogError(MenuPageFolder, "help button", true);
            fMenuHelpButton = new ButtonSpriteWithClickSound(true, filename, 3, 1, 3, false);

            int playButtonIndex = 1;
            string playButtonFilename;
            ButtonSpriteWithClickSound playButton;
            // Tries "play button 1", "play button 2" and so on with any of GraphicFileExtensions,
            // stopping at the first lookup that returns an empty string. With files for 1 and 2,
            // both become buttons and the lookup for 3 ends the loop; with only "play button",
            // index 1 falls back to it, then "play button 2" is not found and the loop ends with
            // one button.
            do {
                playButtonFilename = "play button " + playButtonIndex;
                playButtonFilename =
                        FileUtilities.FindFileWithOneOfTheseExtensions(
                                    MenuPageFolder, playButtonFilename, GraphicFileExtensions);
                if (playButtonFilename == "" && playButtonIndex == 1) {
                    playButtonFilename =
                            FileUtilities.FindFileWithOneOfTheseExtensions(
                                        MenuPageFolder, "play button", GraphicFileExtensions);
                }
                if (playButtonFilename != "") {
                    playButton = new ButtonSpriteWithClickSound(true, playButtonFilename, 3, 1, 3, false);
                    MenuPlayButtons.Add(playButton);
                    playButton.ClickEvent += new SpriteEngineMouseEventHandler(PlayButton_ClickEvent);
                    playButtonIndex++;
                }
            } while (playButtonFilename != "");


            MenuExitButton.ClickEvent += new SpriteEngineMouseEventHandler(fMenuExitButton_ClickEvent);
            MenuHelpButton.ClickEvent += new SpriteEngineMouseEventHandler(fMenuHelpButton_ClickEvent);

            // Without a configuration the buttons keep their current X and Y.
            if (Configuration == null) {
                return;
            }
            XmlNode menuNode = XmlUtilities.FindXmlNodeByPath(Configuration, "Configuration/Menu");
            XmlNode exitButtonNode = XmlUtilities.FindXmlNodeByPath(menuNode, "ExitButton");
            XmlNode helpButtonNode = XmlUtilities.FindXmlNodeByPath(menuNode, "HelpButton");

            // Each coordinate read passes the button's current value as the last argument.
            MenuExitButton.X = XmlUtilities.ReadNumericAttributeValueDef(exitButtonNode, "X", MenuExitButton.X);
            MenuExitButton.Y = XmlUtilities.ReadNumericAttributeValueDef(exitButtonNode, "Y", MenuExitButton.Y);
            MenuHelpButton.X = XmlUtilities.ReadNumericAttributeValueDef(helpButtonNode, "X", MenuHelpButton.X);
            MenuHelpButton.Y = XmlUtilities.ReadNumericAttributeValueDef(helpButtonNode, "Y", MenuHelpButton.Y);
            for (int i = 0; i != MenuPlayButtons.Count; i++) {
                ButtonSpriteWithClickSound playButton2 = MenuPlayButtons[i];
                // Node names are one-based: list position 0 reads PlayButton1 and falls back to a
                // plain PlayButton node, but only for that first button.
                string playButtonNodeName = "PlayButton" + (i + 1);
                XmlNode playButtonNode = XmlUtilities.FindXmlNodeByPath(menuNode, playButtonNodeName);
                if (playButtonNode == null && i == 0) {
                    playButtonNode = XmlUtilities.FindXmlNodeByPath(menuNode, "PlayButton");
                }
                playButton2.X = XmlUtilities.ReadNumericAttributeValueDef(playButtonNode, "X", playButton2.X);
                playButton2.Y = XmlUtilities.ReadNumericAttributeValueDef(playButtonNode, "Y", playButton2.Y);
            }

        }

        /// <summary>
        /// A call with both arguments null comes from ShowMenuPage when there is no Menu folder; it
        /// runs the first play button's action without touching the menu. Otherwise the menu is
        /// hidden and the sender is matched by reference against the list to get its zero-based
        /// index, and a sender not in the list triggers no action.
        /// </summary>
        void PlayButton_ClickEvent(object Sender, SpriteEngineMouseEventArgs Args) {
            // Hack to fake things out.
            if (Sender == null && Args == null) {
                MenuPlayButtonClick(0);
                return;
            }
            MenuPageVisible = false;
            for (int i = 0; i != MenuPlayButtons.Count; i++) {
                if (MenuPlayButtons[i] == Sender) {
                    MenuPlayButtonClick(i);
                    break;
                }
            }
        }
        void fMenuHelpButton_ClickEvent(object Sender, SpriteEngineMouseEventArgs Args) {
            // Originally, TitlePagesDone method was wired directly to ClickEvent Event instead.
            // There may be some reasons to show both for awhile when program first starts,
            // and yet still have menu help button, though.
            // So leave it here instead.
            ShowHelpPages(MenuPageShowHelpPagesRequestSource);
        }


        void fMenuExitButton_ClickEvent(object Sender, SpriteEngineMouseEventArgs Args) {
            ShowGoodbyePages();
        }

        /// <summary>
        /// Sprites still attached to a parent are left alone; detached ones are disposed and their
        /// fields or list slots set to null, so a second call skips them. The play-button list
        /// keeps its length, holding null entries.
        /// </summary>
        private void DisposeOfMenuPageElementsIfTheyHaveNoParent() {
            if (fMenuBackgroundSprite != null) {
                if (MenuBackgroundSprite.Parent == null) {
                    Sprite sprite = fMenuBackgroundSprite;
                    fMenuBackgroundSprite = null;
                    sprite.Dispose();

                }
            }
            if (fMenuExitButton != null) {
                if (MenuExitButton.Parent == null) {
                    Sprite sprite = fMenuExitButton;
                    fMenuExitButton = null;
                    sprite.Dispose();
                }
            }
            for (int i = 0; i != MenuPlayButtons.Count; i++) {
                if (fMenuPlayButtons[i] != null) {
                    if (MenuPlayButtons[i].Parent == null) {
                        Sprite sprite = fMenuPlayButtons[i];
                        fMenuPlayButtons[i] = null;
                        sprite.Dispose();

                    }
                }
            }
            if (fMenuHelpButton != null) {
                if (MenuHelpButton.Parent == null) {
                    Sprite sprite = fMenuHelpButton;
                    fMenuHelpButton = null;
                    sprite.Dispose();

                }
            }
        }

        #endregion Services for handling menu page

        #region Event triggers, and virtuals for responding to them

        /// <summary>
        /// Records the request source for the later Back or Done callback, then opens the help
        /// displayer at its first page.
        /// </summary>
        public virtual void ShowHelpPages(object _ShowHelpPagesRequestSource) {
            fShowHelpPagesRequestSource = _ShowHelpPagesRequestSource;
            // Help pages want to be shown on top of the menu page.
            InitialLayer.SpriteSpace = InitialSpriteSpace;
            // But also pretty much want to hide the menu page.
            MenuPageVisible = false;
            HelpPagesDisplayer.CurrentPageIndex = 0;
            HelpPagesDisplayer.Show();
        }
        /// <summary>
        /// Same as passing null as the request source.
        /// </summary>
        public virtual void ShowHelpPages() {
            ShowHelpPages(null);
        }
        /// <summary>
        /// With no Menu folder there is nothing to show, so control goes to the first play button's
        /// action through the null-argument path of PlayButton_ClickEvent.
        /// </summary>
        public virtual void ShowMenuPage() {
            if (MenuPageFolderExists) {
                InitialLayer.SpriteSpace = InitialSpriteSpace;
                // The menu page might be the initial one (after the title pages),
                // but it also might be shown after the help pages;
                // either way, want the help pages gone in either case.
                HelpPagesDisplayer.Visible = false;
                MenuPageVisible = true;
                return;
            }
            PlayButton_ClickEvent(null, null);
        }

        public override void TitlePagesDone() {
            // Doing this instead of directly taking over ClickEvent in the event
            // that we want some other way to get out of the first page.
            // Not pretty, I know! But first page has to invoke, directly or indirectly,
            // exactly one of the following:
            // TitlePagesDone
            // ShowGoodbyePages
            base.TitlePagesDone();
            // After the base handling, the title pages are followed by the menu page or, without a
            // Menu folder, by the first play action.
            ShowMenuPage();
        }

        /// <summary>
        /// The request source is not used here and is passed on so overrides can react to whoever
        /// opened the help pages. Both this and HelpPagesBack hide the displayer and return to the
        /// menu page.
        /// </summary>
        public virtual void HelpPagesDone(object _ShowHelpPagesRequestSource) {
            HelpPagesDisplayer.Hide();
            ShowMenuPage();
        }
        public virtual void HelpPagesBack(object _ShowHelpPagesRequestSource) {
            HelpPagesDisplayer.Hide();
            ShowMenuPage();
        }

        /// <summary>
        /// Empty hook for derived forms. The index is zero-based, so both the first play button and
        /// the no-menu path pass 0.
        /// </summary>
        public virtual void MenuPlayButtonClick(int ZeroBasedPlayButtonIndex) {
        }

        /// <summary>
        /// Plays the click sound for real clicks when a sound name is set. Back and Done are
        /// checked separately, so if both flags are set, both callbacks run, each after hiding the
        /// displayer.
        /// </summary>
        private void HelpPagesDisplayer_ClickEvent(object Sender, PageDisplayerClickEventArgs Args) {
            if (!Args.FakeClick && ButtonClickSoundName != "") {
                SoundStore.Play(ButtonClickSoundName);
            }
            if (Args.BackClicked) {
                HelpPagesDisplayer.Hide();
                HelpPagesBack(ShowHelpPagesRequestSource);
            }
            if (Args.DoneClicked) {
                HelpPagesDisplayer.Hide();
                HelpPagesDone(ShowHelpPagesRequestSource);
            }
        }

        #endregion Event triggers, and virtuals for responding to them
    }
}
