/*
 * Runs an instruction screen that draws a heading and instruction text, can ask the user to pick a
 * variant lettered A, B, C and so on, and then offers a trial run with yes and no buttons or shows
 * a single continue button. Initialize builds every button and registers it hidden, and
 * LoadContent loads the font and the instruction sound. On each call, Update reads the gamepad,
 * keyboard and mouse and returns Trial, Intro, Game or Result, and Draw paints the text or
 * prebuilt textures. Update and Draw share the neugezeichnet flag, so a choice is only returned
 * after a Draw has run since it was made. The chosen variant goes to the static
 * Akkord.TrialVariante, and Unload removes and disposes the components.
 */
namespace Akkord
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using garralor;
    using Microsoft.Win32;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using Drawing = System.Drawing;

    internal class Trial : IGameState, IDisposable
    {
        private SpriteFont font;

        private GraphicsDeviceManager graphics;

        private GraphicsDevice graphicsdevice;

        private SpriteBatch spriteBatch;

        private KeyboardState keystate;

        private MouseState mouseState;

        private CancelButton cancelbutton;

        private LabelasButton ok;

        private LabelasButton weiter;

        private LabelasButton cancel;

        /// <summary>
        /// One button per variant, sized from NVarianten in Initialize. Slot i is labelled with the
        /// character 65 + i, so slot 0 shows A and slot 2 shows C, and the same letter key selects
        /// it in Update.
        /// </summary>
        private LabelasButton[] Variante;

        /// <summary>
        /// Holds the state Update returns once a Draw has followed the choice. It stays Trial until
        /// yes, no or continue is chosen, and any other value also makes the next Update stop the
        /// instruction sound.
        /// </summary>
        private EGameState currentGameState;

        private Zennonor logo;

        private Cpline cpline;

        private SpeakerButton speak;

        /// <summary>
        /// Selects which input rules Update applies. Initialize sets it, and Update sets it again
        /// on the first call of each phase.
        /// </summary>
        private TrialState trialState = TrialState.ask_Variante;

        /// <summary>
        /// Set to true at the end of every Draw. A choice clears it, so that Update returns Trial
        /// until the next Draw has shown the pressed button, and only then returns
        /// currentGameState.
        /// </summary>
        private bool neugezeichnet;

        /// <summary>
        /// Factor for button sizes and text scale. It stays 1 unless the scale setter replaces it.
        /// </summary>
        private float sizeF;

        private bool bCanceled;

        /// <summary>
        /// When true, the yes and no buttons for a trial run are offered; when false, only the
        /// continue button is shown.
        /// </summary>
        private bool probe;

        private bool clicked;

        /// <summary>
        /// Requests one toggle of the instruction sound at the end of Update. It is set on the
        /// release of F1 or of the speaker button and cleared after it is handled.
        /// </summary>
        private bool speakit;

        /// <summary>
        /// Remembers that F1 went down, so the toggle fires once, on release, and not on every
        /// frame the key is held.
        /// </summary>
        private bool speakgedrueckt;

        /// <summary>
        /// Same as speakgedrueckt, but for a mouse or touch press on the speaker button.
        /// </summary>
        private bool speakclicked;

        /// <summary>
        /// yesclicked and noclicked mirror which of the yes and no buttons has keyboard focus.
        /// Enter acts on whichever is true.
        /// </summary>
        private bool yesclicked;

        private bool noclicked;

        private bool mitProbelauf;

        /// <summary>
        /// Edge flag for Tab, so one press moves the focus once even though Update sees the key
        /// down on many frames.
        /// </summary>
        private bool gedrueckt;

        /// <summary>
        /// rgedrueckt and lgedrueckt are edge flags for the Right and Left arrows while a variant
        /// is being picked, giving one step per press.
        /// </summary>
        private bool rgedrueckt;

        private bool lgedrueckt;

        /// <summary>
        /// Edge flag for the confirm keys, so a held Enter or Space confirms once. It is only
        /// cleared after every confirm key of the current phase is up.
        /// </summary>
        private bool entergedrueckt;

        /// <summary>
        /// Copied from Akkord.SpeakInstru. The speaker button exists only when this is true, so
        /// every use of speak is guarded by it.
        /// </summary>
        private bool spoken;

        /// <summary>
        /// True when the instruction .ogg file exists. It gates playback, stopping and the speaker
        /// button's enabled state.
        /// </summary>
        private bool songfound;

        private bool showLicence;

        private int mouse_x;

        private int mouse_y;

        private Color textcolor;

        /// <summary>
        /// VariantenButtongeladen and ProbelaufButtongeladen make the show-and-hide step at the top
        /// of Update run once per phase.
        /// </summary>
        private bool VariantenButtongeladen;

        private bool ProbelaufButtongeladen;

        /// <summary>
        /// True while a variant still has to be chosen. Picking one clears it, and the next Update
        /// then moves on to the trial run question.
        /// </summary>
        private bool askvariante;

        private string pathtofont;

        private string pathtoinstruwav;

        private string pathtoinstruction;

        private int textbreite;

        /// <summary>
        /// Position of the variant that has keyboard focus, from 0 to variantenzahl - 1.
        /// </summary>
        private int index;

        private int variantenzahl;

        private Song song;

        private string pathtosong;

        private ContentManager content;

        private CommonFunctions cf = new CommonFunctions();
        /// <summary>
        /// Binds the Win32 MessageBox function from user32.dll.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        public string PathToInstruction
        {
            set
            {
                this.pathtoinstruction = value;
            }
        }

        public string PathToInstruwav
        {
            set
            {
                this.pathtoinstruwav = value;
            }
        }

        /// <summary>
        /// Takes an int and stores it as the float sizeF, so a value of 2 gives 2f and fractional
        /// factors cannot be set here.
        /// </summary>
        public int scale
        {
            set
            {
                this.sizeF = value;
            }
        }

        /// <summary>
        /// True only after yes has been chosen for the trial run.
        /// </summary>
        public bool Probelauf
        {
            get
            {
                return this.mitProbelauf;
            }
        }

        /// <summary>
        /// True when the screen was left through the gamepad Back button, the two-key abort
        /// combination or the cancel button.
        /// </summary>
        public bool BCanceled
        {
            get
            {
                return this.bCanceled;
            }
        }

        public bool BAbbruchbutton { get; set; }

        public Keys Abbruchtast1 { get; set; }

        public Keys Abbruchtast2 { get; set; }

        public bool istouch { get; set; }

        public Vector2 Res { get; set; }

        public Vector2 RefRes { get; set; }

        public int Codepage { get; set; }

        /// <summary>
        /// Has to be set before Initialize, because Initialize sizes the Variante array from it and
        /// every variant loop runs up to it. With 0, no variant button is built.
        /// </summary>
        public int NVarianten
        {
            set
            {
                this.variantenzahl = value;
            }
        }

        public string InstruUeberschrift { get; set; }

        public string InstruText { get; set; }

        public string WeiterText { get; set; }

        public string TrialRun { get; set; }

        public string Strja { get; set; }

        public string Strnein { get; set; }

        public string Strwelvar { get; set; }

        public String language { get; set; }

        public bool isasian { get; set; }

        public string Licence { get; set; }

        public string ContentsubDir { get; set; }

        public Texture2D Ueberschrifttexture { get; set; }

        public Texture2D Instrutexture { get; set; }

        public Texture2D Lizenztexture { get; set; }

        public Texture2D Trialtexture { get; set; }

        public Texture2D Variantentexture { get; set; }

        public Texture2D Weitertexture { get; set; }

        public System.Drawing.SizeF UeberschriftTextSize { get; set; }

        public System.Drawing.SizeF InstruTextSize { get; set; }

        public System.Drawing.SizeF TrialTextSize { get; set; }

        public System.Drawing.SizeF LizenzTextSize { get; set; }

        public System.Drawing.SizeF VariantenTextSize { get; set; }

        public System.Drawing.SizeF WeiterTextSize { get; set; }

        /// <summary>
        /// TrialVariante is static on Akkord and is reset to -1 here. It stays -1 until a variant
        /// is chosen, also if the variant question is skipped.
        /// </summary>
        public Trial(GraphicsDeviceManager graphics)
        {
            this.graphics = graphics;
            Akkord.TrialVariante = -1;
            this.sizeF = 1f;
        }

        /// <summary>
        /// Does nothing. The setup is done by the overloads that take an Akkord.
        /// </summary>
        public void Initialize()
        {
        }

        public void Initialize(bool probe)
        {
        }

        /// <summary>
        /// Uses the full setup with both the trial run question and the variant question turned on.
        /// </summary>
        public void Initialize(Akkord akkord)
        {
            this.Initialize(akkord, true, true);
        }

        /// <summary>
        /// Resets the flags of a previous run, builds every button, registers each with the game's
        /// components and hides it. Update makes the buttons of the current phase visible on its
        /// first call. Unload has to be called before running this again, or the old components
        /// stay registered.
        /// </summary>
        public void Initialize(Akkord akkord, bool probeoffer, bool askvariante)
        {
            this.currentGameState = EGameState.Trial;
            this.VariantenButtongeladen = false;
            this.ProbelaufButtongeladen = false;
            this.askvariante = askvariante;
            akkord.IsMouseVisible = true;
            Mouse.SetCursor(MouseCursor.Wait);
            this.probe = probeoffer;
            this.bCanceled = false;
            this.gedrueckt = false;
            this.entergedrueckt = false;
            this.neugezeichnet = true;
            this.mitProbelauf = false;
            this.spoken = akkord.SpeakInstru;
            this.textcolor = Color.Black;
            // The array is recreated on each call, so variantenzahl has to be final before this
            // line.
            this.Variante = new LabelasButton[this.variantenzahl];
            if (askvariante)
            {
                this.trialState = TrialState.ask_Variante;
            }
            else
            {
                this.trialState = TrialState.ask_Probelauf;
            }

            // All layout values go through yScal, so they follow the vertical resolution Res.Y and
            // RefRes.
            int intbuttonWidth = this.yScal(60);
            int okbuttonheight = this.yScal(20);
            int weiterbuttonWidth = this.yScal(120);
            int weiterbuttonheight = this.yScal(30);
            int Variantebuttonwidth = this.yScal(24);
            int Variantebuttonheight = this.yScal(24);
            int speakerVypos = this.yScal(80);
            this.pathtofont = this.ContentsubDir + "ButtonFont";
            if (this.BAbbruchbutton)
            {
                this.cancelbutton = new CancelButton(
                    akkord, 
                    this.graphics.GraphicsDevice.DisplayMode.Width - (int)((this.yScal(15) * this.sizeF) + this.yScal(15)), 
                    this.yScal(15), 
                    this.yScal((int)(15.0f * this.sizeF)), 
                    2f);
                // With a cancel button in the top right corner, this value moves the logo further
                // left. It is used below as the logo's distance from the right edge, not as a
                // vertical position.
                speakerVypos = this.yScal(115);
            }

            // The audio file is Content/ + subdir + name + ".ogg" beside the program. If it is
            // missing, the name is cut to its first five characters plus "DE", so LoadContent
            // loads that sound instead and the speaker button is disabled. Names shorter than five
            // characters throw here.
            this.pathtosong = Path.Combine(AppContext.BaseDirectory, "Content", this.ContentsubDir + this.pathtoinstruwav + ".ogg");
            this.songfound = System.IO.File.Exists(this.pathtosong);
            if (!this.songfound)
            {
                this.pathtoinstruwav = this.pathtoinstruwav.Substring(0, 5) + "DE";
            }

            if (this.spoken)
            {
                this.speak = new SpeakerButton(akkord, this.yScal(5), this.yScal(400), this.yScal(24), 2f);
                this.speak.IsEnabled = this.songfound;
            }

            this.logo = new Zennonor(
                akkord, 
                this.graphics.GraphicsDevice.DisplayMode.Width - speakerVypos, 
                this.yScal(15), 
                new Color(170, 170, 170), 
                this.yScaleFloat(this.sizeF / 2f), 
                1f);
            this.cpline = new Cpline(
                akkord, 
                0, 
                this.yScal(50), 
                this.graphics.GraphicsDevice.DisplayMode.Width, 
                this.yScal(50), 
                Color.Black, 
                this.sizeF);
            this.ok = new LabelasButton(
                akkord, 
                this.pathtofont, 
                (this.graphics.GraphicsDevice.DisplayMode.Width / 2) + intbuttonWidth, 
                this.yScal(400), 
                intbuttonWidth * this.sizeF, 
                okbuttonheight * this.sizeF, 
                3.0f, 
                this.Strja, 
                this.isasian, 
                true, 
                true, 
                false);
            this.cancel = new LabelasButton(
                akkord, 
                this.pathtofont, 
                (this.graphics.GraphicsDevice.DisplayMode.Width / 2) + (intbuttonWidth * 5 / 2), 
                this.yScal(400), 
                intbuttonWidth * this.sizeF, 
                okbuttonheight * this.sizeF, 
                3.0f, 
                this.Strnein, 
                this.isasian, 
                true, 
                true, 
                false);
            this.weiter = new LabelasButton(
                akkord, 
                this.pathtofont, 
                (this.graphics.GraphicsDevice.DisplayMode.Width / 2) - (int)((weiterbuttonWidth / 2) * this.sizeF), 
                this.graphics.GraphicsDevice.DisplayMode.Height - (int)(2 * weiterbuttonheight * this.sizeF), 
                weiterbuttonWidth * this.sizeF, 
                weiterbuttonheight * this.sizeF, 
                6f * this.sizeF, 
                this.WeiterText, 
                false, 
                true, 
                false, 
                true);
            // Sets Pressed on the continue button right after construction; nothing else in this
            // code reads it.
            this.weiter.Pressed = true;
            for (int i = 0; i < this.variantenzahl; i++)
            {
                this.Variante[i] = new LabelasButton(
                    akkord, 
                    this.pathtofont, 
                    (int)((this.graphics.GraphicsDevice.DisplayMode.Width / 2) - (((0.75f * this.variantenzahl) - 0.5f) * Variantebuttonwidth) + (1.5f * Variantebuttonwidth * i)), 
                    this.yScal(400), 
                    Variantebuttonwidth * this.sizeF, 
                    Variantebuttonheight * this.sizeF, 
                    2f, 
                    Convert.ToChar(65 + i).ToString(), 
                    false, 
                    true, 
                    true, 
                    false);
            }

            // The first variant starts framed and focused, so Enter without an arrow key picks
            // it, also when it is the only one.
            this.index = 0;
            if (this.variantenzahl > 0)
            {
                this.Variante[0].Frame = true;
            }

            // Yes starts with the focus, and yesclicked copies it, so Enter without an arrow key
            // picks the trial run. noclicked takes cancel's Frame as it was constructed.
            this.ok.Frame = true;
            this.yesclicked = this.ok.Frame;
            this.noclicked = this.cancel.Frame;
            // Components are added in this order, and each button is hidden right away so that
            // none shows before Update's phase step.
            akkord.Components.Add(this.cpline);
            akkord.Components.Add(this.logo);
            // speak exists only when spoken is set.
            if (this.spoken) akkord.Components.Add(this.speak);
            akkord.Components.Add(this.ok);
            akkord.Components.Add(this.cancel);
            akkord.Components.Add(this.weiter);
            this.ok.Visible = false;
            this.cancel.Visible = false;
            this.weiter.Visible = false;
            for (int i = 0; i < this.variantenzahl; i++)
            {
                akkord.Components.Add(this.Variante[i]);
                this.Variante[i].Visible = false;
            }

            if (this.BAbbruchbutton)
            {
                akkord.Components.Add(this.cancelbutton);
            }

            // In touch mode the cursor is hidden and parked at 0,0, and Update moves it back there
            // after each touch.
            if (this.istouch)
            {
                Mouse.SetPosition(0, 0);
                akkord.IsMouseVisible = false;
            }
        }

        /// <summary>
        /// Processes input in a fixed order: the phase step, the abort paths (gamepad and key
        /// combination), F1 and F9, focus keys, letter and answer keys, confirm keys, mouse or
        /// touch, and finally sound toggling. Abort and variant picks return early and skip the
        /// later steps.
        /// </summary>
        public EGameState Update(GameTime gameTime)
        {
            // Runs on the first call after Initialize or after a variant has been chosen. Clearing
            // askvariante is what switches to the trial run question, which hides the letters and
            // shows yes and no, or continue.
            if (this.askvariante && !this.VariantenButtongeladen)
            {
                this.VariantenButtongeladen = true;
                for (int i = 0; i < this.variantenzahl; i++)
                {
                    this.Variante[i].Visible = true;
                }

                Mouse.SetCursor(MouseCursor.Arrow);
                this.trialState = TrialState.ask_Variante;
            }
            else if (!this.askvariante && !this.ProbelaufButtongeladen)
            {
                this.ProbelaufButtongeladen = true;
                for (int i = 0; i < this.variantenzahl; i++)
                {
                    this.Variante[i].Visible = false;
                }

                if (this.probe)
                {
                    this.ok.Visible = true;
                    this.cancel.Visible = true;
                }
                else
                {
                    this.weiter.Visible = true;
                }

                Mouse.SetCursor(MouseCursor.Arrow);
                this.trialState = TrialState.ask_Probelauf;
            }

            // Gamepad Back leaves at once with BCanceled set and the sound stopped.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                this.bCanceled = true;
                if (this.songfound)
                {
                    MediaPlayer.Stop();
                }

                return EGameState.Result;
            }

            // After a choice, this stops the sound on the next call, including the call that
            // finally returns the chosen state.
            if (this.currentGameState != EGameState.Trial)
            {
                if (this.songfound)
                {
                    MediaPlayer.Stop();
                }
            }

            this.keystate = Keyboard.GetState();
            // Both abort keys have to be down in the same call, so either key alone has no effect.
            if (this.keystate.IsKeyDown(this.Abbruchtast1) && this.keystate.IsKeyDown(this.Abbruchtast2))
            {
                this.bCanceled = true;
                if (this.songfound)
                {
                    MediaPlayer.Stop();
                }

                return EGameState.Result;
            }

            // F1 holds the speaker button pressed; speakit is only set when the key comes back up.
            if (this.keystate.IsKeyDown(Keys.F1) && this.spoken && this.songfound)
            {
                this.speak.Pressed = true;
                this.speakgedrueckt = true;
            }
            else if (this.keystate.IsKeyUp(Keys.F1))
            {
                if (this.speakgedrueckt)
                {
                    this.speakit = true;
                    this.speakgedrueckt = false;
                }

                if (this.spoken)
                {
                    this.speak.Pressed = false;
                }
            }

            // The licence stays visible only while F9 is held.
            if (this.keystate.IsKeyDown(Keys.F9))
            {
                this.showLicence = true;
            }
            else
            {
                this.showLicence = false;
            }

            if (this.trialState == TrialState.ask_Probelauf)
            {
                // Arrow keys need no edge flag here because they set a fixed focus. Right or Down
                // moves it to no, and Left or Up moves it to yes.
                if (this.keystate.IsKeyDown(Keys.Right) || this.keystate.IsKeyDown(Keys.Down))
                {
                    this.ok.Frame = false;
                    this.cancel.Frame = true;
                    this.yesclicked = false;
                    this.noclicked = true;
                }
                else if (this.keystate.IsKeyDown(Keys.Left) || this.keystate.IsKeyDown(Keys.Up))
                {
                    this.ok.Frame = true;
                    this.cancel.Frame = false;
                    this.yesclicked = true;
                    this.noclicked = false;
                }
                else if (this.keystate.IsKeyDown(Keys.Tab) && !this.gedrueckt)
                {
                    this.ok.Frame = !this.ok.Frame;
                    this.cancel.Frame = !this.cancel.Frame;
                    this.yesclicked = !this.yesclicked;
                    this.noclicked = !this.noclicked;
                    this.gedrueckt = true;
                }
                else if (this.keystate.IsKeyUp(Keys.Tab))
                {
                    this.gedrueckt = false;
                }
            }
            else if (this.trialState == TrialState.ask_Variante)
            {
                // Right wraps around: with three variants, index 2 goes back to 0.
                if (this.keystate.IsKeyDown(Keys.Right) && !this.rgedrueckt)
                {
                    // index is reset to the first variant by Initialize. Variante needs at least
                    // one element here.
                    this.Variante[this.index].Frame = false;
                    this.rgedrueckt = true;
                    if (this.index < (this.variantenzahl - 1))
                    {
                        this.index++;
                    }
                    else
                    {
                        this.index = 0;
                    }

                    this.Variante[this.index].Frame = true;
                }
                else if (this.keystate.IsKeyUp(Keys.Right))
                {
                    this.rgedrueckt = false;
                }

                // Left wraps the other way: index 0 goes to variantenzahl - 1.
                if (this.keystate.IsKeyDown(Keys.Left) && !this.lgedrueckt)
                {
                    this.Variante[this.index].Frame = false;
                    this.lgedrueckt = true;
                    if (this.index > 0)
                    {
                        this.index--;
                    }
                    else
                    {
                        this.index = this.variantenzahl - 1;
                    }

                    this.Variante[this.index].Frame = true;
                }
                else if (this.keystate.IsKeyUp(Keys.Left))
                {
                    this.lgedrueckt = false;
                }

                // Tab steps forward and Shift+Tab steps back, and unlike the arrows neither wraps.
                // With three variants, Tab on index 2 leaves it at 2.
                if (this.keystate.IsKeyDown(Keys.Tab) && !this.gedrueckt)
                {
                    this.Variante[this.index].Frame = false;
                    this.gedrueckt = true;
                    if ((this.keystate.IsKeyDown(Keys.RightShift) || this.keystate.IsKeyDown(Keys.LeftShift))
                        && (this.index > 0))
                    {
                        this.index--;
                    }
                    else if ((this.index < (this.variantenzahl - 1)) && !(
                                 this.keystate.IsKeyDown(Keys.RightShift)
                                 || this.keystate.IsKeyDown(Keys.LeftShift)))
                    {
                        this.index++;
                    }

                    this.Variante[this.index].Frame = true;
                }
                else if (this.keystate.IsKeyUp(Keys.Tab))
                {
                    this.gedrueckt = false;
                }
            }

            // Key names are compared in lower case, so Keys.B gives "b" and matches slot 1's
            // letter B.
            Keys[] keysArray = this.keystate.GetPressedKeys();
            foreach (Keys keyb in keysArray)
            {
                string keys = keyb.ToString().ToLower();
                if (this.trialState == TrialState.ask_Variante)
                {
                    for (int i = 0; i < this.variantenzahl; i++)
                    {
                        if (keys == Convert.ToChar(65 + i).ToString().ToLower())
                        {
                            // Clears the frame and pressed mark of every variant, so only the
                            // chosen one stays marked.
                            for (int j = 0; j < this.variantenzahl; j++)
                            {
                                this.Variante[j].Frame = false;
                                this.Variante[j].Pressed = false;
                            }

                            this.Variante[i].Frame = true;
                            this.Variante[i].Pressed = true;
                            Akkord.TrialVariante = i;
                            Mouse.SetCursor(MouseCursor.Wait);
                            // askvariante is only cleared if a Draw has run since the last choice,
                            // so a letter pressed again before drawing does not move on.
                            if (this.neugezeichnet)
                            {
                                this.askvariante = false;
                            }

                            this.neugezeichnet = false;
                            return EGameState.Trial;
                        }
                    }
                }
                else if (this.trialState == TrialState.ask_Probelauf && this.probe)
                {
                    // When CheckButtonText matches the key against the yes text, this acts like
                    // choosing yes, and the no text acts like choosing no. Either choice is only
                    // returned after the next Draw.
                    if (this.cf.CheckButtonText(this.Strja, keyb))
                    {
                        this.ok.Pressed = true;
                        this.cancel.Pressed = false;
                        this.ok.Frame = true;
                        this.cancel.Frame = false;
                        this.mitProbelauf = true;
                        Mouse.SetCursor(MouseCursor.Wait);
                        this.neugezeichnet = false;
                        this.currentGameState = EGameState.Intro;
                    }
                    else if (this.cf.CheckButtonText(this.Strnein, keyb))
                    {
                        this.ok.Pressed = false;
                        this.cancel.Pressed = true;
                        this.ok.Frame = false;
                        this.cancel.Frame = true;
                        this.mitProbelauf = false;
                        Mouse.SetCursor(MouseCursor.Wait);
                        this.neugezeichnet = false;
                        this.currentGameState = EGameState.Game;
                    }
                }
            }

            if (this.trialState == TrialState.ask_Variante)
            {
                if (this.keystate.IsKeyDown(Keys.Enter) || this.keystate.IsKeyDown(Keys.Space))
                {
                    if (!this.entergedrueckt)
                    {
                        this.entergedrueckt = true;
                        // Picks the last framed variant. If none is framed, TrialVariante keeps
                        // its previous value.
                        for (int i = 0; i < this.variantenzahl; i++)
                        {
                            if (this.Variante[i].Frame)
                            {
                                Akkord.TrialVariante = i;
                            }
                        }

                        Mouse.SetCursor(MouseCursor.Wait);
                        this.askvariante = false;
                    }
                }

                if (this.keystate.IsKeyUp(Keys.Space) && this.keystate.IsKeyUp(Keys.Enter))
                {
                    this.entergedrueckt = false;
                }
            }
            else if (this.trialState == TrialState.ask_Probelauf)
            {
                // Besides Enter and Space, the plus keys and OemBackslash also confirm the focused
                // answer.
                if (!this.entergedrueckt)
                {
                    if (this.keystate.IsKeyDown(Keys.Enter) || this.keystate.IsKeyDown(Keys.Space)
                        || this.keystate.IsKeyDown(Keys.OemPlus) || this.keystate.IsKeyDown(Keys.Add)
                        || this.keystate.IsKeyDown(Keys.OemBackslash))
                    {
                        if (this.yesclicked && this.probe)
                        {
                            this.ok.Pressed = true;
                            this.cancel.Pressed = false;
                            this.ok.Frame = true;
                            this.cancel.Frame = false;
                            this.mitProbelauf = true;
                            Mouse.SetCursor(MouseCursor.Wait);
                            this.neugezeichnet = false;
                            this.currentGameState = EGameState.Intro;
                        }
                        else if (this.noclicked && this.probe)
                        {
                            this.ok.Pressed = false;
                            this.cancel.Pressed = true;
                            this.ok.Frame = false;
                            this.cancel.Frame = true;
                            this.mitProbelauf = false;
                            Mouse.SetCursor(MouseCursor.Wait);
                            this.neugezeichnet = false;
                            this.currentGameState = EGameState.Game;
                        }
                        else if (!this.probe)
                        {
                            this.mitProbelauf = false;
                            Mouse.SetCursor(MouseCursor.Wait);
                            if (this.songfound)
                            {
                                MediaPlayer.Stop();
                            }
                            return EGameState.Game;
                        }
                    }
                }

                if (this.keystate.IsKeyUp(Keys.Space) && this.keystate.IsKeyUp(Keys.Enter) && this.keystate.IsKeyUp(Keys.OemPlus) && this.keystate.IsKeyUp(Keys.Add) && this.keystate.IsKeyUp(Keys.OemBackslash))
                {
                    this.entergedrueckt = false;
                }
            }

            this.mouseState = Mouse.GetState();
            this.mouse_x = this.mouseState.X;
            this.mouse_y = this.mouseState.Y;
            // In touch mode every call counts as a click, and the cursor is sent back to 0,0
            // afterwards.
            if (this.mouseState.LeftButton == ButtonState.Pressed || this.istouch)
            {
                this.clicked = true;
                if (this.istouch)
                {
                    Mouse.SetPosition(0, 0);
                }
            }
            else
            {
                this.clicked = false;
            }

            if (this.BAbbruchbutton)
            {
                // Clicking the cancel button aborts like the key combination does.
                if (this.cancelbutton.rect.Contains(new Point(this.mouse_x, this.mouse_y)) && this.clicked)
                {
                    this.cancelbutton.Pressed = true;
                    this.bCanceled = true;
                    Mouse.SetCursor(MouseCursor.Wait);
                    if (this.songfound)
                    {
                        MediaPlayer.Stop();
                    }

                    return EGameState.Result;
                }
            }

            if (this.spoken)
            {
                if (this.speak.rect.Contains(new Point(this.mouse_x, this.mouse_y)) && this.clicked && this.songfound)
                {
                    this.speak.Pressed = true;
                    this.speakclicked = true;
                    if (this.istouch)
                    {
                        Mouse.SetPosition(0, 0);
                    }
                }
                else if (this.speak.rect.Contains(new Point(this.mouse_x, this.mouse_y)) && !this.clicked || this.istouch)
                {
                    if (this.speakclicked && this.songfound)
                    {
                        this.speakit = true;
                        this.speakclicked = false;
                    }

                    this.speak.Pressed = false;
                }
            }

            if (this.trialState == TrialState.ask_Probelauf)
            {
                // A click on yes starts the trial run, which leads to Intro. A click on no, or on
                // continue when no trial run is offered, leads to Game. Each is returned only
                // after the next Draw, because neugezeichnet has been cleared or has not yet been
                // set.
                if (this.ok.rect.Contains(new Point(this.mouse_x, this.mouse_y)) && this.clicked && this.probe)
                {
                    this.ok.Pressed = true;
                    this.cancel.Pressed = false;
                    this.ok.Frame = true;
                    this.cancel.Frame = false;
                    this.mitProbelauf = true;
                    Mouse.SetCursor(MouseCursor.Wait);
                    this.neugezeichnet = false;
                    this.currentGameState = EGameState.Intro;
                }
                else if (this.cancel.rect.Contains(new Point(this.mouse_x, this.mouse_y)) && this.clicked && this.probe)
                {
                    this.cancel.Pressed = true;
                    this.ok.Pressed = false;
                    this.cancel.Frame = true;
                    this.ok.Frame = false;
                    this.mitProbelauf = false;
                    Mouse.SetCursor(MouseCursor.Wait);
                    this.neugezeichnet = false;
                    if (this.songfound)
                    {
                        MediaPlayer.Stop();
                    }

                    this.currentGameState = EGameState.Game;
                }
                else if (this.weiter.rect.Contains(new Point(this.mouse_x, this.mouse_y)) && this.clicked && !this.probe)
                {
                    this.mitProbelauf = false;
                    this.weiter.Frame = true;
                    Mouse.SetCursor(MouseCursor.Wait);
                    if (this.songfound)
                    {
                        MediaPlayer.Stop();
                    }

                    this.currentGameState = EGameState.Game;
                }
            }
            else if (this.trialState == TrialState.ask_Variante)
            {
                // Clicking a variant chooses it right away, and askvariante is cleared without
                // waiting for a Draw.
                for (int i = 0; i < this.variantenzahl; i++)
                {
                    if (this.Variante[i].rect.Contains(new Point(this.mouse_x, this.mouse_y)) && this.clicked)
                    {
                        for (int j = 0; j < this.variantenzahl; j++)
                        {
                            this.Variante[j].Frame = false;
                        }

                        this.Variante[i].Frame = true;
                        Akkord.TrialVariante = i;
                        Mouse.SetCursor(MouseCursor.Wait);
                        this.askvariante = false;
                        return EGameState.Trial;
                    }
                }
            }

            // Toggles the sound: playing stops it, anything else starts the loaded song from
            // LoadContent.
            if (this.speakit)
            {
                if (MediaPlayer.State == MediaState.Playing)
                {
                    MediaPlayer.Stop();
                }
                else
                {
                    MediaPlayer.Play(this.song);
                }

                this.speakit = false;
            }

            // Holds back any chosen state until Draw has set neugezeichnet again, so the pressed
            // button is drawn at least once.
            if (!this.neugezeichnet)
            {
                return EGameState.Trial;
            }

            return this.currentGameState;
        }

        /// <summary>
        /// Needs LoadContent to have run, for the sprite batch, the font and graphicsdevice. The
        /// isasian branch draws the caller's prebuilt textures instead of DrawString, using the
        /// given text sizes for placement.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            this.graphicsdevice.Clear(new Color(192, 192, 192));
            this.spriteBatch.Begin();
            if (this.isasian)
            {
                this.spriteBatch.Draw(
                    this.Ueberschrifttexture, 
                    new Microsoft.Xna.Framework.Rectangle(this.yScal(2), this.yScal(15), this.yScal(640), this.yScal(25)), 
                    Color.White);
                this.spriteBatch.Draw(this.Instrutexture, new Microsoft.Xna.Framework.Rectangle(this.yScal(2), this.yScal(100), this.yScal(640), this.yScal(250)), Color.White);
                if (this.spoken)
                {
                    // Moves the speaker button below the instruction texture each frame, so its
                    // position follows the texture height.
                    this.speak.yPosition = this.yScal(115) + this.Instrutexture.Height;
                }

                if (this.trialState == TrialState.ask_Variante)
                {
                    this.spriteBatch.Draw(
                        this.Variantentexture, 
                        new Vector2(
                            (this.graphics.GraphicsDevice.DisplayMode.Width / 2)
                            - this.yScaleFloat((this.sizeF / 2f) * this.VariantenTextSize.Width / 2), 
                            this.yScal(360)), 
                        new Microsoft.Xna.Framework.Rectangle(0, 0, this.yScal(640), this.yScal(25)), 
                        Color.White, 
                        0f, 
                        Vector2.Zero, 
                        this.yScaleFloat(this.sizeF / 2f), 
                        SpriteEffects.None, 
                        0f);
                }
                else if (this.probe)
                {
                    this.spriteBatch.Draw(
                        this.Trialtexture, 
                        new Vector2(
                            (this.graphics.GraphicsDevice.DisplayMode.Width / 2)
                            - this.yScaleFloat((this.sizeF / 2f) * this.TrialTextSize.Width), 
                            this.yScal(400)), 
                        new Microsoft.Xna.Framework.Rectangle(0, 0, this.yScal(640), this.yScal(25)), 
                        Color.White, 
                        0f, 
                        Vector2.Zero, 
                        this.yScaleFloat(this.sizeF / 2f), 
                        SpriteEffects.None, 
                        0f);
                }
            }
            else
            {
                this.spriteBatch.DrawString(
                    this.font, 
                    this.InstruUeberschrift, 
                    new Vector2(this.yScal(5), this.yScal(20)), 
                    this.textcolor, 
                    0f, 
                    Vector2.Zero, 
                    this.yScaleFloat(this.sizeF / 2f), 
                    SpriteEffects.None, 
                    0f);
                this.spriteBatch.DrawString(
                    this.font, 
                    this.InstruText, 
                    new Vector2(this.yScal(5), this.yScal(70)), 
                    this.textcolor, 
                    0f, 
                    Vector2.Zero, 
                    this.yScaleFloat(this.sizeF / 2f), 
                    SpriteEffects.None, 
                    0f);
                if (this.spoken)
                {
                    // Places the speaker just below the measured, scaled instruction text, so a
                    // longer text pushes the button down.
                    this.speak.yPosition = this.yScal(74) + (int)(this.yScaleFloat(this.sizeF / 2f) * this.font.MeasureString(this.InstruText).Y);
                }

                if (this.trialState == TrialState.ask_Variante)
                {
                    this.spriteBatch.DrawString(
                        this.font, 
                        this.Strwelvar, 
                        new Vector2(
                            (this.graphics.GraphicsDevice.DisplayMode.Width / 2)
                            - this.yScaleFloat((this.sizeF / 2f) * this.font.MeasureString(this.Strwelvar).X / 2), 
                            this.yScal(360)), 
                        Color.Black, 
                        0f, 
                        Vector2.Zero, 
                        this.yScaleFloat(this.sizeF / 2f), 
                        SpriteEffects.None, 
                        0f);
                }
                else if (this.probe)
                {
                    this.spriteBatch.DrawString(
                        this.font, 
                        this.TrialRun, 
                        new Vector2(
                            (this.graphics.GraphicsDevice.DisplayMode.Width / 2)
                            - this.yScaleFloat((this.sizeF / 2f) * this.font.MeasureString(this.TrialRun).X), 
                            this.yScal(400)), 
                        Color.Black, 
                        0f, 
                        Vector2.Zero, 
                        this.yScaleFloat(this.sizeF / 2f), 
                        SpriteEffects.None, 
                        0f);
                }
            }

            if (this.showLicence)
            {
                // Draws the licence texture near the bottom, two text heights above the edge,
                // scaled by display width divided by text width. With a width of 1920 and a text
                // width of 960, the scale is 2.
                this.spriteBatch.Draw(
                    this.Lizenztexture, 
                    new Vector2(
                        5, 
                        this.graphics.GraphicsDevice.DisplayMode.Height - ((int)this.LizenzTextSize.Height * 2)), 
                    new Microsoft.Xna.Framework.Rectangle(
                        0, 
                        0, 
                        (int)this.LizenzTextSize.Width + 1, 
                        (int)this.LizenzTextSize.Height + 1), 
                    Color.Black, 
                    0f, 
                    Vector2.Zero, 
                    this.graphics.GraphicsDevice.DisplayMode.Width / this.LizenzTextSize.Width, 
                    SpriteEffects.None, 
                    0f);
            }
            this.spriteBatch.End();
            // Marks that a frame has been drawn; Update uses this to release a pending choice.
            this.neugezeichnet = true;
        }

        /// <summary>
        /// Clears the game's component list before disposing, so the disposed buttons are no longer
        /// in it. Only the buttons that Initialize created are disposed, matching the same
        /// BAbbruchbutton and spoken checks.
        /// </summary>
        public void Unload(Akkord akkord)
        {
            akkord.Components.Clear();
            this.logo.Dispose();
            this.cpline.Dispose();
            if (this.BAbbruchbutton)
            {
                this.cancelbutton.Dispose();
            }

            this.ok.Dispose();
            this.weiter.Dispose();
            this.cancel.Dispose();
            if (this.spoken)
            {
                this.speak.Dispose();
            }

            for (int i = 0; i < this.variantenzahl; i++)
            {
                this.Variante[i].Dispose();
            }

            akkord.IsMouseVisible = false;
            Mouse.SetCursor(MouseCursor.Wait);
        }

        /// <summary>
        /// Does no work; the components created in Initialize are released in Unload.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Runs after Initialize, because Initialize may replace pathtoinstruwav with its fallback
        /// name, which is then loaded here. ContentsubDir is used as the prefix for both assets.
        /// </summary>
        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {
            this.graphicsdevice = graphicsdevice;
            this.content = content;
            this.spriteBatch = new SpriteBatch(graphicsdevice);
            this.font = content.Load<SpriteFont>(this.ContentsubDir + "SpriteFont2");
            this.textbreite = (int)this.font.MeasureString(this.Strwelvar).X;
            this.song = content.Load<Song>(this.ContentsubDir + this.pathtoinstruwav);
        }

        /// <summary>
        /// The four helpers hand a value, the rounded Res.X or Res.Y and RefRes to the matching
        /// method of cf and return its result. Draw and Initialize use only the vertical ones.
        /// </summary>
        private float xScaleFloat(float wert)
        {
            return this.cf.xScaleFloat(wert, Convert.ToInt32(this.Res.X), this.RefRes);
        }

        private float yScaleFloat(float wert)
        {
            return this.cf.yScaleFloat(wert, Convert.ToInt32(this.Res.Y), this.RefRes);
        }

        private int xScal(int wert)
        {
            return this.cf.xScal(wert, Convert.ToInt32(this.Res.X), this.RefRes);
        }

        private int yScal(int wert)
        {
            return this.cf.yScal(wert, Convert.ToInt32(this.Res.Y), this.RefRes);
        }

        /// <summary>
        /// The variant question comes first when it is asked. The trial run question, or the
        /// continue button, comes after it.
        /// </summary>
        private enum TrialState
        {
            ask_Variante, 

            ask_Probelauf
        }
    }
}
