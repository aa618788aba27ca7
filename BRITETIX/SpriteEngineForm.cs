using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace BRITETIX
{
    public class SpriteEngineForm : Form
    {
        // Data.
        #region Private Variables

        private List<string> EasterEggTriggers = new List<string>();

        #endregion Private Variables

        // Components.
        #region Private Components

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        #endregion Private Components

        // Data, with private backing variables.
        #region Protected Variables

        private XmlDocument fConfiguration = null;

        private bool fFullScreen;

        private int fVirtualScreenWidth;
        private int fVirtualScreenHeight;
        private BRITETIX.SpriteEngine1.SpriteEngine fSpriteEngine = null;

        private BRITETIX.SpriteEngine1.Timeline fMainTimeline = null;

        private BRITETIX.SpriteEngine1.SpriteSpace fInitialSpriteSpace = null;
        
        private BRITETIX.SpriteEngine1.Layer fInitialLayer = null;

        private BRITETIX.AudiereUtilities.SoundStore fSoundStore = null;

        private bool fSoundEnabled =  true;

        private CyclingCharBuffer EasterEggKeyBuffer = null;

        private string fApplicationFolder;
        private string fGraphicsFolder;
        private string fSoundsFolder;

        private bool fLogFileEnabled;
        private string fLogFileFilename;

        private string[] fGraphicFileExtensions = new string[] { "png", "bmp", "jpg" };
        private string[] fSoundFileExtensions = new string[] { "wav", "ogg" };

        #endregion Protected Variables

        // Data, without private backing variables.
        #region Public Protected Variables

        public Random Random = new Random();

        #endregion Public Protected Variables

        // Designer's dispose override.
        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // This runs whether or not disposing is true, so overrides must check the flag
            // themselves before touching managed objects.
            CustomDispose(disposing);
            base.Dispose(disposing);
        }

        #endregion Dispose

        // Protected properties with backing variables.
        #region Protected Properties With Backing Variables

        protected BRITETIX.SpriteEngine1.SpriteSpace InitialSpriteSpace
        {
            get { return fInitialSpriteSpace; }
            set { fInitialSpriteSpace = value; }
        }
        
        protected BRITETIX.SpriteEngine1.Layer InitialLayer
        {
            get { return fInitialLayer; }
            set { fInitialLayer = value; }
        }

        #endregion Protected Properties With Backing Variables

        // Properties with backing variables.
        #region Public Properties With Backing Variables

        /// <summary>
        /// The Sprite Engine which this form manages.
        /// </summary>
        public BRITETIX.SpriteEngine1.SpriteEngine SpriteEngine
        {
            get { return fSpriteEngine; }
            set { fSpriteEngine = value; }
        }
        
        public BRITETIX.SpriteEngine1.Timeline MainTimeline
        {
            get { return fMainTimeline; }
            set { fMainTimeline = value; }
        }

        public BRITETIX.AudiereUtilities.SoundStore SoundStore
        {
            get { return fSoundStore; }
        }

        public XmlDocument Configuration
        {
            get { return fConfiguration; }
        }

        public int VirtualScreenWidth
        {
            get { return fVirtualScreenWidth; }
            set 
            { 
                fVirtualScreenWidth = value;
                // The engine is repositioned at once. Before Run, SpriteEngine is null, so this
                // setter must not be used until then.
                PositionSpriteEngineOnFormAndRepositionLayers();
            }
        }

        public int VirtualScreenHeight
        {
            get { return fVirtualScreenHeight; }
            set 
            { 
                fVirtualScreenHeight = value; 
                PositionSpriteEngineOnFormAndRepositionLayers();
            }
        }

        /// <summary>
        /// The folder in which the application is located.
        /// </summary>
        public string ApplicationFolder { get { return fApplicationFolder; } }

        /// <summary>
        /// The folder to look in for Graphics.
        /// </summary>
        public string GraphicsFolder { get { return fGraphicsFolder; } }

        /// <summary>
        /// The folder to look in for sounds.
        /// </summary>
        public string SoundsFolder { get { return fSoundsFolder; } }

        /// <summary>
        /// Is logging to the log file enabled?
        /// </summary>
        /// <remarks>
        /// Can only be enabled if a logging file actually exists and can be written to.
        /// </remarks>
        public bool LogFileEnabled 
        { 
            get { return fLogFileEnabled; }
            // Enabling logging never creates the file. If log.txt does not already exist, logging
            // stays off.
            set { fLogFileEnabled = value && File.Exists(fLogFileFilename); }
        }

        /// <summary>
        /// The logfile which was specified.
        /// </summary>
        /// <remarks>
        /// Logging can only occur if the file was specified and was found on disk.
        /// </remarks>
        public string LogFileFilename { get { return fLogFileFilename; } }

        /// <summary>
        /// The file extensions to look for when searching for graphics.
        /// </summary>
        public string[] GraphicFileExtensions 
        {
            get { return fGraphicFileExtensions; }
            set { fGraphicFileExtensions = value; }
        }

        /// <summary>
        /// The file extensions to look for when searching for sounds.
        /// </summary>
        public string[] SoundFileExtensions
        {
            get { return fSoundFileExtensions; }
            set { fSoundFileExtensions = value; }
        }

        /// <summary>
        /// Is sound enabled?
        /// </summary>
        /// <remarks>
        /// Disabling sound clears the sound store, which could prove costly in terms of memory for lots of sounds and might throw efficiency off.
        /// </remarks>
        public bool SoundEnabled 
        { 
            get { return fSoundEnabled; }
            set
            { 
                // Setting the same value does nothing, so repeated enabling does not reload every
                // sound.
                if( fSoundEnabled != value )
                {
                    fSoundEnabled = value;
                    if( value == true )
                    {
                        LoadSounds();
                    }
                    else
                    {
                        // Before Run, SoundStore is null, so this setter must only be used after
                        // Run.
                        SoundStore.Clear();
                    }
                }
            }
        }

        #endregion Public Properties With Backing Variables

        // Handle additional disposal.
        #region Custom Dispose

        protected virtual void CustomDispose(bool disposing) 
        {
            if (fSoundStore != null)
            {
                // The field is cleared before disposing, so a second Dispose call finds null and
                // skips the store.
                BRITETIX.AudiereUtilities.SoundStore SoundStoreToDispose = fSoundStore;
                fSoundStore = null;
                SoundStoreToDispose.Dispose();
            }
        }

        #endregion Custom Dispose

        #region Constructor

        public SpriteEngineForm()
        {
            InitializeComponent();
            LoadExternalIcon();
        }

        #endregion Constructor

        #region Custom Events

        private void Application_Idle(object sender, EventArgs e)
        {
            // This unhooks first, so FirstIdle runs only on the first idle event, even if it pumps
            // messages itself.
            Application.Idle -= Application_Idle;
            FirstIdle();
        }

        #endregion Custom Events

        // Set up the object for use.
        #region Run

        /// <summary>
        /// Do anything which was supposed to have been done after the constructor.
        /// </summary>
        /// <remarks>
        /// Yes, it's pretty meaningless, but it's cool!
        /// </remarks>
        public virtual void FirstIdle()
        {
        }

        /// <summary>
        /// Carry out all the preparations which are necessary before the game can be run.
        /// </summary>
        /// <param name="_VirtualScreenWidth">The width of the virtual screen to use.  By default, 1024.</param>
        /// <param name="_VirtualScreenHeight">The height of the virtual screen to use.  By default, 768.</param>
        /// <param name="_SoundEnabled">Should sound be enabled?</param>
        /// <param name="_FullScreen">Should the program be played in full screen?</param>
        /// <param name="_Configuration">
        /// A custom-provided configuration.  Sent in AFTER the virtual screen width and height are accepted.
        /// Useful if we have already examined a configuration file, for example.
        /// </param>
        /// <remarks>
        /// This method can be called directly by an object which is inheriting SpriteEngineForm, or it can be invoked using Run().
        /// The virtual screen width and height are set to 1024 and 768 if either is unspecified or rendered 0.
        /// The application folder is set according to whereever the executable file is located.
        /// The log file is looked for specifically at application_folder/log.txt.
        /// The easter egg keyboard buffer is set to intercept alt-keypresses over the whole sprite engine.
        /// </remarks>
        public virtual void Run(int _VirtualScreenWidth, int _VirtualScreenHeight, bool _SoundEnabled, bool _FullScreen, XmlDocument _Configuration, string ConfigurationFilename, bool _LogFileEnabled)
        {
            // A configuration passed in takes precedence over the file name. A null or empty file
            // name with no document leaves the configuration null, and then every parameter is
            // used as given. XmlDocument.Load throws if the named file is absent.
            if (_Configuration == null)
            {
                if (ConfigurationFilename != null && ConfigurationFilename != "")
                {
                    fConfiguration = new XmlDocument();
                    fConfiguration.Load(ConfigurationFilename);
                }
            }
            else
            {
                fConfiguration = _Configuration;
            }

            // Values found in the configuration override the parameters, which act only as
            // defaults. This also sets the window fields that the FullScreen setter reads below.
            ProcessConfiguration(ref _VirtualScreenWidth, ref _VirtualScreenHeight, ref _FullScreen, ref _SoundEnabled);

            fVirtualScreenWidth = _VirtualScreenWidth;
            fVirtualScreenHeight = _VirtualScreenHeight;
            fSoundEnabled = _SoundEnabled;

            // This check runs after the configuration, so a zero or negative size from either the
            // parameters or the file falls back. If either side is invalid, both are replaced,
            // which keeps 1024 by 768 together.
            if (fVirtualScreenWidth <= 0 || fVirtualScreenHeight <= 0)
            {
                fVirtualScreenWidth = 1024;
                fVirtualScreenHeight = 768;
            }

            fApplicationFolder = Path.GetDirectoryName(Application.ExecutablePath);
            fGraphicsFolder = Path.Combine(fApplicationFolder, "Graphics");
            fSoundsFolder = Path.Combine(fApplicationFolder, "Sounds");
            fLogFileFilename = Path.Combine(fApplicationFolder, "log.txt");
            // The same rule applies as in the LogFileEnabled setter: the log file must already
            // exist beside the executable.
            fLogFileEnabled = _LogFileEnabled && File.Exists(fLogFileFilename);

            // This buffer must exist before AddEasterEggTrigger is called below, because that
            // method reads its size.
            EasterEggKeyBuffer = new CyclingCharBuffer(128);

            BackColor = Color.Black;
            SpriteEngine = new SpriteEngine1.SpriteEngine();
            SpriteEngine.Parent = this;
            SpriteEngine.AddTimeline(true);
            MainTimeline = SpriteEngine.get_Timelines(0);
            SpriteEngine.DiagnosticDisplayMode = 0;
            // Sprite spaces come first because CreateSpriteEngineLayers binds the initial layer to
            // InitialSpriteSpace.
            CreateSpriteSpaces();
            CreateSpriteEngineLayers();

            // The handler is attached to the sprite engine, not the form, so keys are only seen
            // while the engine has focus.
            SpriteEngine.KeyDown += KeyDown;
            Resize += ResizeSpriteEngine;
            ResizeEnd += ResizeSpriteEngine;
            // This is set after the engine exists and after the configuration is processed.
            // Changing Bounds can raise Resize, which repositions the engine, and the setter reads
            // the window fields loaded from the configuration.
            FullScreen = _FullScreen;
            // This is called explicitly because assigning the same bounds raises no Resize, and
            // the engine would otherwise keep its default placement.
            PositionSpriteEngineOnFormAndRepositionLayers();
            
            // The store is always created, even with sound off, so that turning SoundEnabled on
            // later has somewhere to load into.
            fSoundStore = new BRITETIX.AudiereUtilities.SoundStore();
            if (fSoundEnabled)
            {
                LoadSounds();
            }

            AddEasterEggTrigger("Oswin Farrow");
            AddEasterEggTrigger("Bertil Quayle");
            AddEasterEggTrigger("Marla Penrose");
            AddEasterEggTrigger("Toby Ashdown");
            AddEasterEggTrigger("Toby Ferncliff");
            AddEasterEggTrigger("Rowan Tillery");
            AddEasterEggTrigger("Ned vanHolt Grieve");
            AddEasterEggTrigger("Ned vanHoltGrieve");
            AddEasterEggTrigger("Wendy Pallister");
            AddEasterEggTrigger("Wendy Palister");
            AddEasterEggTrigger("Greta Mumford");
            AddEasterEggTrigger("Ivy Trelawny");
            AddEasterEggTrigger("Nora Fairbank");
            AddEasterEggTrigger("Nora Westmacott");
            AddEasterEggTrigger("Opal Quennell");
            AddEasterEggTrigger("Rufus Dalgleish");
            AddEasterEggTrigger("Lorna Pibworth");
            AddEasterEggTrigger("Edie Hatherley");
            AddEasterEggTrigger("Cyril Abernant");
            AddEasterEggTrigger("Maude Kettering");
            AddEasterEggTrigger("Abe Langstaff");
            AddEasterEggTrigger("Abe Morrow");
            AddEasterEggTrigger("Nell Oakridge");
            AddEasterEggTrigger("Cora Winstanley");
            AddEasterEggTrigger("Percy Grisedale");
            AddEasterEggTrigger("Flint Harrowby");
            AddEasterEggTrigger("Tess Pemberton");
            AddEasterEggTrigger("Silas Brackwell");
            AddEasterEggTrigger("Otto Lindqvist");
            AddEasterEggTrigger("Ottomar Lindqvist");
            AddEasterEggTrigger("Hester Vayne");
            AddEasterEggTrigger("Ambrose Tindall");
            AddEasterEggTrigger("Barnaby Colquhoun");
            AddEasterEggTrigger("Jasper Ormerod");
            AddEasterEggTrigger("Quentin Sowerby");
            AddEasterEggTrigger("Quentin Galbraith");
            AddEasterEggTrigger("Della Voss");
            AddEasterEggTrigger("Royce Penhallow");
            AddEasterEggTrigger("Lionel Pargeter");
            AddEasterEggTrigger("Iris Coldwell");
            AddEasterEggTrigger("Gideon Pemberton");
            AddEasterEggTrigger("Gideon Thistlewood");
            AddEasterEggTrigger("Basil Brackwell");
            AddEasterEggTrigger("Mabel Fenwick");
            AddEasterEggTrigger("Dora Westmacott");
            AddEasterEggTrigger("Vera Hollins");
            AddEasterEggTrigger("Gwen Eastleigh");
            AddEasterEggTrigger("Lottie Brampton");
            AddEasterEggTrigger("Ewan Stockdale"); 
            AddEasterEggTrigger("Ada Merriweather");
            AddEasterEggTrigger("Lorna Tidmarsh");
            AddEasterEggTrigger("Rosa Varga");

            // Setup still waiting for the message loop is done in FirstIdle. The handler unhooks
            // itself so it runs once.
            Application.Idle += Application_Idle;
        }

        /// <summary>
        /// Overloaded version for zero-parameter invocation, by using default parameters.
        /// </summary>
        public void Run()
        {
            // Width and height of 0 force the 1024 by 768 fallback. Full screen is on by default,
            // and configuration.xml must sit beside the executable, because it is loaded whenever
            // a file name is given.
            Run(0, 0, true, true, null, Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "configuration.xml"), true);
        }

        #endregion Run

        // Handle changes in size.
        #region Resizing

        /// <summary>
        /// Load an external icon which has the same name as the executable, but with the .ico extension.
        /// </summary>
        public void LoadExternalIcon()
        {
            string ThisExecutableFilename = Application.ExecutablePath;
            string ExternalIconFilename = Path.ChangeExtension(ThisExecutableFilename, ".ico");
            if (File.Exists(ExternalIconFilename))
            {
                // The icon is optional. Without an .ico next to the executable, the form keeps its
                // default icon.
                this.Icon = new Icon(ExternalIconFilename);
            }
        }

        public void ProcessConfiguration(ref int _VirtualScreenWidth, ref int _VirtualScreenHeight, ref bool _FullScreen, ref bool _SoundEnabled)
        {
            int IntegerResult;

            if (Configuration == null)
            {
                return;
            }

            XmlNode ScreenXmlNode = XmlUtilities.FindXmlNodeByPath(Configuration, "Configuration/Screen");
            _VirtualScreenWidth = XmlUtilities.ReadIntegerAttributeValueDef(ScreenXmlNode, "VirtualScreenWidth", _VirtualScreenWidth);
            _VirtualScreenHeight = XmlUtilities.ReadIntegerAttributeValueDef(ScreenXmlNode, "VirtualScreenHeight", _VirtualScreenHeight);
            _FullScreen = XmlUtilities.ReadBooleanAttributeValueDef(ScreenXmlNode, "FullScreen", _FullScreen);
            // Only an attribute that is present and readable sets an explicit window size.
            // Otherwise the size stays null and the relative size is used.
            if (XmlUtilities.ReadIntegerAttributeValue(ScreenXmlNode, "WindowWidth", out IntegerResult))
            {
                windowWidth = IntegerResult;
            }
            if (XmlUtilities.ReadIntegerAttributeValue(ScreenXmlNode, "WindowHeight", out IntegerResult))
            {
                windowHeight = IntegerResult;
            }
            // These three are reset to their defaults each time a configuration is read, unlike
            // the window width and height, which keep any earlier value when the attribute is
            // absent.
            windowSizeFixed = XmlUtilities.ReadBooleanAttributeValueDef(ScreenXmlNode, "WindowSizeFixed", false);
            relativeWindowWidth = XmlUtilities.ReadNumericAttributeValueDef(ScreenXmlNode, "RelativeWindowWidth", 0.5);
            relativeWindowHeight = XmlUtilities.ReadNumericAttributeValueDef(ScreenXmlNode, "RelativeWindowHeight", 0.5);

            XmlNode SoundXmlNode = XmlUtilities.FindXmlNodeByPath(Configuration, "Configuration/Sound");
            _SoundEnabled = XmlUtilities.ReadBooleanAttributeValueDef(SoundXmlNode, "Enabled", _SoundEnabled);
        }

        #endregion Resizing

        // Stuff the designer made me do.
        #region Designer Stuff

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SpriteEngineForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "SpriteEngineForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
        }

        #endregion Designer Stuff

        #region Sound Management

        public virtual void LoadSounds()
        {
            // Only the fixed wav and ogg patterns are loaded here; SoundFileExtensions is not
            // consulted.
            SoundStore.AddFromFolder(SoundsFolder, "*.wav");
            SoundStore.AddFromFolder(SoundsFolder, "*.ogg");
        }

        #endregion Sound Management

        // Easter egg management.
        #region Easter Egg Management

        public void AddEasterEggTrigger(string Trigger)
        {
            // Triggers are stored in capitals because the key buffer only ever receives capitals.
            // A trigger with any other character can never match.
            Trigger = Trigger.ToUpper();
            if (EasterEggTriggers.IndexOf(Trigger) < 0)
            {
                EasterEggTriggers.Add(Trigger);
                // The buffer must hold at least the longest trigger, or that trigger could never
                // be compared in full. It starts at 128, so this only grows it. The buffer is
                // created in Run, so this method must not be called before Run.
                if (Trigger.Length > EasterEggKeyBuffer.BufferSize)
                {
                    EasterEggKeyBuffer.BufferSize = Trigger.Length;
                }
            }
        }

        private bool EasterEggShouldTrigger(out int EasterEggTriggerIndex)
        {
            int I;
            for (I = 0; I < EasterEggTriggers.Count; I++)
            {
                {
                    string Trigger = EasterEggTriggers[I];
                    // Triggers are checked in the order they were added, and the first one that
                    // ends the buffer wins. A trigger that is a suffix of a later one will fire
                    // first.
                    if (EasterEggKeyBuffer.CompareWithMostRecentlyAddedCharacters(Trigger))
                    {
                        // We got a match!
                        EasterEggTriggerIndex = I;
                        return true;
                    }
                }
            }
            EasterEggTriggerIndex = -1;
            return false;
        }
        
        #endregion Easter Egg Management

        // Handle adding layers and sprite spaces.
        #region Creation of Layers and Sprite Spaces

        protected virtual void CreateSpriteSpaces()
        {
            // The engine already provides sprite space 0. It is named here rather than created.
            InitialSpriteSpace = SpriteEngine.SpriteSpaces[0];
            InitialSpriteSpace.Name = "InitialSpriteSpace";
        }

        protected virtual void CreateSpriteEngineLayers()
        {
            InitialLayer = SpriteEngine.get_Layers(0);
            InitialLayer.Name = "InitialLayer";
            // Every layer needs a sprite space, so this relies on CreateSpriteSpaces having run
            // first.
            InitialLayer.SpriteSpace = InitialSpriteSpace;
        }

        #endregion Creation of Layers and Sprite Spaces

        // Support for full screen, partial screen.
        #region Full Screen and Sizing

        /// <summary>
        /// Reposition the Sprite Engine resized with the parent form and reposition its layers' virtual areas.
        /// </summary>
        /// <remarks>
        /// The sprite engine keeps the virtual screen proportions and is centred within the form's client area.
        /// </remarks>
        public void PositionSpriteEngineOnFormAndRepositionLayers()
        {
            int DeterminedWidth, DeterminedHeight;
            // The engine gets the largest size that keeps the virtual screen's proportions inside
            // the client area. For example, a 1024 by 768 virtual screen in a 1920 by 1080 client
            // area gives 1440 by 1080.
            GraphicUtilities.AspectRatioWithinBounds(VirtualScreenWidth, VirtualScreenHeight, this.ClientRectangle.Width, this.ClientRectangle.Height, out DeterminedWidth, out DeterminedHeight);
            int Left, Top;
            {
                // The leftover space is split evenly to centre the engine. In the example above,
                // Left is (1920 - 1440) / 2 = 240 and Top is 0.
                Left = (ClientRectangle.Width - DeterminedWidth) / 2;
                Top = (ClientRectangle.Height - DeterminedHeight) / 2;
                Rectangle NewSpriteEngineBounds = new Rectangle(Left, Top, DeterminedWidth, DeterminedHeight);
                SpriteEngine.Bounds = NewSpriteEngineBounds;
                int I;
                for (I = 0; I < SpriteEngine.LayerCount; I++)
                {
                    BRITETIX.SpriteEngine1.Layer Layer = SpriteEngine.get_Layers(I);
                    // The sprite space area stays in virtual coordinates, so game logic never sees
                    // the real pixel size.
                    Layer.SetSpriteSpaceArea(new RectangleF(0F, 0F, VirtualScreenWidth, VirtualScreenHeight));
                    // The display area uses the engine's new pixel size, which stretches the
                    // virtual area onto it.
                    Layer.SetDisplayArea(new RectangleF(0F, 0F, SpriteEngine.Width, SpriteEngine.Height));
                }
            }
        }

        protected void ResizeSpriteEngine(object sender, EventArgs e)
        {
            PositionSpriteEngineOnFormAndRepositionLayers();
        }

        private int? windowWidth = null;
        private int? windowHeight = null;
        private bool windowSizeFixed = false;
        private double relativeWindowWidth = 0.5;
        private double relativeWindowHeight = 0.5;

        public bool FullScreen
        {
            get { return fFullScreen; }
            set
            {
                fFullScreen = value;
                if (value == true)
                {
                    FormBorderStyle = FormBorderStyle.None;
                    MaximizeBox = false;
                    // This covers the whole primary screen, and with no border the form has no
                    // window frame.
                    Bounds = Screen.PrimaryScreen.Bounds;
                }
                else
                {
                    if (windowSizeFixed)
                    {
                        FormBorderStyle = FormBorderStyle.FixedSingle;
                        MaximizeBox = false;
                    }
                    else
                    {
                        FormBorderStyle = FormBorderStyle.Sizable;
                        MaximizeBox = true;
                    }
                    Rectangle PrimaryScreenBounds = Screen.PrimaryScreen.Bounds;
                    Rectangle WindowSizeBounds;
                    // An explicit size is used only when both width and height were given.
                    // Otherwise the window is a fraction of the primary screen.
                    if (windowWidth == null || windowHeight == null)
                    {
                        // This truncates toward zero, so a 1366-pixel-wide screen at 0.5 gives
                        // 683, and 0.7 gives 956.
                        int Width = (int)Math.Truncate(PrimaryScreenBounds.Width * relativeWindowWidth);
                        int Height = (int)Math.Truncate(PrimaryScreenBounds.Height * relativeWindowHeight);
                        WindowSizeBounds = new Rectangle(0, 0, Width, Height);
                    }
                    else
                    {
                        WindowSizeBounds = new Rectangle(0, 0, windowWidth.Value, windowHeight.Value);
                    }
                    
                    Rectangle WindowBounds = GraphicUtilities.PositionRectangleWithinRectangle(WindowSizeBounds, PrimaryScreenBounds, 0, 0);
                    Bounds = WindowBounds;
                }
            }
        }

        #endregion Full Screen and Sizing        

        #region Refresh Request
        
        /// <summary>
        /// Do whatever is necessary to render the current scene again.
        /// </summary>
        /// <remarks>
        /// Can be overridden to something more appropriate in derived classes.
        /// By default, nothing is done.
        /// </remarks>
        protected virtual void RefreshRequest()
        {
        }

        #endregion Refresh Request

        #region Event Handling

        private void KeyDown(Object sender, KeyEventArgs e)
        {
            // Alt keystrokes only feed the trigger buffer. F5 without Alt asks for a refresh.
            if (e.Alt == true)
            {
                Keys KeyCode = e.KeyCode;
                bool Letter = KeyCode >= Keys.A && KeyCode <= Keys.Z;
                bool Number = KeyCode >= Keys.D0 && KeyCode <= Keys.D9;
                bool NumberPad = KeyCode >= Keys.NumPad0 && KeyCode <= Keys.NumPad9;
                bool Space = KeyCode == Keys.Space;
                // Other keys, such as punctuation, are ignored and do not break a sequence already
                // in the buffer.
                if (Letter || Number || Space || NumberPad)
                {
                    // We need the sprite engine to handle triggers.
                    char CharacterToStore;
                    if (NumberPad)
                    {
                        // Keys.D0 to D9 have the same values as the characters '0' to '9', so this
                        // maps a keypad digit onto the top-row digit: NumPad7 becomes '7'. Either
                        // row then matches the same trigger.
                        CharacterToStore = (char)((int)e.KeyCode - (int)Keys.NumPad0 + (int)Keys.D0);
                    }
                    else
                    {
                        // Keys.A to Z equal the capital letters 'A' to 'Z' and Keys.Space equals '
                        // ', so the key code itself can be stored as the character. The buffer
                        // therefore only ever holds capitals, digits and spaces.
                        CharacterToStore = (char)e.KeyCode;
                    }
                    EasterEggKeyBuffer.Add(CharacterToStore);
                    int EasterEggTriggerIndex;
                    if (EasterEggShouldTrigger(out EasterEggTriggerIndex) == true)
                    {
                        EasterEggTriggered(EasterEggTriggers[EasterEggTriggerIndex]);
                    }
                }
            }
            else if (e.KeyCode == Keys.F5)
            {
                RefreshRequest();
            }
        }

        public virtual void EasterEggTriggered(string UpperCaseTrigger)
        {
            // No default action.
        }

        #endregion Event Handling

        #region Log File Services

        /// <summary>
        /// Write a string directly to the file, without any form of flushing or buffering.
        /// </summary>
        /// <param name="s">They string to write.</param>
        public void WriteToLogFile(string s)
        {
            if (LogFileEnabled == false)
            {
                return;
            }
            // If the file disappears while running, logging is switched off until LogFileEnabled
            // is set again, rather than recreating the file.
            if (File.Exists(LogFileFilename) == false)
            {
                fLogFileEnabled = false;
                return;
            }
            using(StreamWriter sr = File.AppendText(LogFileFilename))
            {
                sr.Write(s);
            }
        }

        /// <summary>
        /// Write the string s to a log file, followed by a new-line.
        /// </summary>
        /// <param name="s">They string to write.</param>
        public void WriteLineToLogFile(string s)
        {
            if (LogFileEnabled == false)
            {
                return;
            }
            if (File.Exists(LogFileFilename) == false)
            {
                fLogFileEnabled = false;
                return;
            }
            using (StreamWriter sr = File.AppendText(LogFileFilename))
            {
                sr.WriteLine(s);
            }
        }

        /// <summary>
        /// Write multiple lines of string with newlines automatically added.
        /// </summary>
        /// <param name="Lines">Zero or more strings are sent to the log file.</param>
        public void WriteLinesToLogFile(params string[] Lines)
        {
            int I;
            for (I = 0; I < Lines.Length; I++)
            {
                WriteLineToLogFile(Lines[I]);
            }
        }

        /// <summary>
        /// As per WriteLineToLogFile, but then raises an exception.
        /// </summary>
        /// <param name="s">They string to write.</param>
        public void WriteLineToLogFileAndRaiseException(string s)
        {
            WriteLineToLogFile(s);
            // The line is logged before the throw, so it reaches the file even if the exception is
            // caught elsewhere.
            throw (new Exception(s));
        }

        /// <summary>
        /// Write multiple lines of string with newlines automatically added to log followed by an exception being raised.
        /// </summary>
        /// <param name="Lines">Zero or more strings are sent to the log file.</param>
        public void WriteLinesToLogFileAndRaiseException(params string[] Lines)
        {
            WriteLinesToLogFile(Lines);
            string ExceptionString = "";
            int I;
            for (I = 0; I < Lines.Length; I++)
            {
                ExceptionString += Lines[I];
                // Lines are joined with "\n" and no newline is added after the last one, so { "a",
                // "b" } gives "a\nb". An empty array gives "".
                if (I != Lines.Length - 1) ExceptionString += "\n";
            }
            throw (new Exception(ExceptionString));
        }

        #endregion

        #region Graphics and Sound File Lookups

        public string FindFileOrLogError(string Folder, string FilenameWithoutExtensions, bool RaiseExceptionIfNoFileFound, params string[] Extensions)
        {
            string Result = FileUtilities.FindFileWithOneOfTheseExtensions(Folder, FilenameWithoutExtensions, false, Extensions);
            // An empty string means nothing was found. The error is logged even when no exception
            // is requested.
            if (Result == "")
            {
                // The file doesn't exist; complain!
                string NotFoundError = "File with appropriate extension not found: " + Path.Combine(Folder, FilenameWithoutExtensions) + ".*";
                WriteLineToLogFile(NotFoundError);
                if (RaiseExceptionIfNoFileFound == true)
                {
                    throw (new Exception(NotFoundError));
                }
            }
            return Result;
        }

        /// <summary>
        /// From the list of image file extensions, attempt to find the right path to the named image without the file extension.
        /// </summary>
        /// <param name="FilenameWithoutExtension">The filename without the standard image file extension.</param>
        /// <returns></returns>
        public string FindGraphicFileOrLogError(string Folder, string FilenameWithoutExtensions, bool RaiseExceptionIfNoFileFound) 
        {            
            return FindFileOrLogError(Folder, FilenameWithoutExtensions, RaiseExceptionIfNoFileFound, GraphicFileExtensions);
        }

        /// <summary>
        /// From the list of image file extensions, attempt to find the right path to the named image without the file extension.
        /// </summary>
        /// <param name="FilenameWithoutExtension">The filename without the standard image file extension.</param>
        /// <returns>An empty string if no file was not found, or else the precisely accurate path to the graphic file.</returns>
        public string FindGraphicFile(string Folder, string FilenameWithoutExtensions, bool RaiseExceptionIfNoFileFound)
        {
            string Result = FileUtilities.FindFileWithOneOfTheseExtensions(Folder, FilenameWithoutExtensions, RaiseExceptionIfNoFileFound, GraphicFileExtensions);
            // Each call opens, appends to and closes the file, so every line is on disk straight
            // away and nothing stays open between writes.
            return Result;
        }

        /// <summary>
        /// FindGraphicFile, but without checking for exceptions.
        /// </summary>
        /// <param name="Folder"></param>
        /// <param name="FilenameWithoutExtensions"></param>
        /// <returns></returns>
        public string FindGraphicFile(string Folder, string FilenameWithoutExtensions)        
        {
            return FindGraphicFile(Folder, FilenameWithoutExtensions, false);
        }

        /// <summary>
        /// Find a graphic file in the prefferred folder, else look for that same graphic in the secondary folder.
        /// </summary>
        /// <remarks>
        /// A simple little method to get us out of an impending poo-storm of typing.
        /// </remarks>
        public string FindGraphicFile(string PreferredFolder, string SecondaryFolder, string FilenameWithoutExtensions)
        {
            string Result = FindGraphicFile(PreferredFolder, FilenameWithoutExtensions);
            if (Result == "")
            {
                Result = FindGraphicFile(SecondaryFolder, FilenameWithoutExtensions);
            }
            return Result;
        }

        public string FindGraphicFile(string PreferredFolder, string SecondaryFolder, string FilenameWithoutExtensions, bool RaiseExceptionIfNoFileFound, bool LogErrorIfNoFileFound)
        {
            string Result = FindGraphicFile(PreferredFolder, SecondaryFolder, FilenameWithoutExtensions);
            if (Result == "")
            {
                if (LogErrorIfNoFileFound == true || RaiseExceptionIfNoFileFound == true)
                {
                    string ErrorLog = "Appropriate graphic file matching pattern \"" + FilenameWithoutExtensions +
                        ".*\" not found in either of the following folders:\n" + PreferredFolder + "\n" + SecondaryFolder;
                    // Logging comes before the throw, so with both flags set the message is
                    // written first.
                    if(LogErrorIfNoFileFound == true) WriteLineToLogFile(ErrorLog);
                    if(RaiseExceptionIfNoFileFound == true) throw (new Exception(ErrorLog));
                }
            }
            return Result;
        }

        public string FindSoundFile(string PreferredFolder, string SecondaryFolder, string FilenameWithoutExtensions, bool RaiseExceptionIfNoFileFound, bool LogErrorIfNoFileFound)
        {
            string Result;
            // The preferred folder wins. The secondary folder is searched only when nothing was
            // found there.
            Result = FileUtilities.FindFileWithOneOfTheseExtensions(PreferredFolder, FilenameWithoutExtensions, false, SoundFileExtensions);
            if (Result != "")
            {
                return Result;
            }
            Result = FileUtilities.FindFileWithOneOfTheseExtensions(SecondaryFolder, FilenameWithoutExtensions, false, SoundFileExtensions);
            if (Result != "")
            {
                return Result;
            }
            if (LogErrorIfNoFileFound == true || RaiseExceptionIfNoFileFound == true)
            {
                string ErrorLog = "Appropriate sound file matching pattern \"" + FilenameWithoutExtensions +
                    ".*\" not found in either of the following folders:\n" + PreferredFolder + "\n" + SecondaryFolder;
                if (LogErrorIfNoFileFound == true) WriteLineToLogFile(ErrorLog);
                if (RaiseExceptionIfNoFileFound == true) throw (new Exception(ErrorLog));
            }
            // An empty string signals not found, as with the graphic lookups.
            return "";
        }

        public List<string> FindFilesWithExtensions(string Folder, params string[] FileExtensions)
        {
            List<string> Results = new List<string>();
            for (int I = 0; I < FileExtensions.Length; I++)
            {
                var WildcardFilespec = "*." + FileExtensions[I];
                // Directory.GetFiles throws if the folder does not exist. The results are grouped
                // by extension in the order given, not sorted overall.
                string[] ItemsWithThisExtension = Directory.GetFiles(Folder, WildcardFilespec);
                // This grows capacity once per extension so that the adds below do not reallocate
                // one by one.
                Results.Capacity = Results.Capacity + ItemsWithThisExtension.Length;
                for (int J = 0; J < ItemsWithThisExtension.Length; J++)
                {
                    Results.Add(ItemsWithThisExtension[J]);
                }
            }
            return Results;
        }

        public List<string> FindGraphicFiles(string Folder)
        {
            List<string> Results = FindFilesWithExtensions(Folder, GraphicFileExtensions);
            return Results;
        }

        #endregion Graphics and Sound File Lookups
    }
}
