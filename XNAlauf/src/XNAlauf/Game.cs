/*
 * Runs one round of a reading task: each question's text either scrolls in from the right edge or,
 * in box mode, is revealed letter by letter, while the player may pause it, reverse it or change
 * its speed, then opens an input field and types an answer that is checked against a
 * comma-separated list of solutions. LoadContent must run before Initialize(Lauf), because
 * Initialize and the first newquestion call measure text with the loaded fonts. Update then runs
 * once per frame. It advances the offset versatz, tracks the highest share of the text reached in
 * benoetigt, reads the keyboard and mouse, and returns Game, Result on cancel, or End once N
 * passes NN. Draw renders from the same shared state. Berechnung appends each question's outcome
 * to the strEWT, strEW and strEWno lists, and Endabrechnung turns the running totals into the
 * final values after the last question.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using garralor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using EventInput;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Point = Microsoft.Xna.Framework.Point;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;

namespace XNAlauf
{
    internal class Game : IGameState, IDisposable
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, string text, string caption, uint type);
        /// <summary>
        /// Called with 0, this returns the input locale handle of the calling thread; Update
        /// formats it in hex and keeps its last four digits to find the matching keyboardname
        /// entry.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetKeyboardLayout(uint dwLayout);

        /// <summary>
        /// Label text of the OK button, passed to its LabelasButton in Initialize(Lauf), so it must
        /// be set before that call.
        /// </summary>
        public string OK
        {
            set;
            get;
        }

        /// <summary>
        /// Label of the weiter button; Update also passes its trimmed form to CheckButtonText for
        /// every pressed key, and a match advances to the next question as Enter does.
        /// </summary>
        public string Weiter
        {
            set;
            get;
        }

        /// <summary>
        /// Selected index of the keyboard combo: copied into cpcombo at start and written back from
        /// it in each Update while it lies inside keyboardid, so the choice survives to the caller.
        /// </summary>
        public int comboCursor
        {
            set;
            get;
        }

        /// <summary>
        /// Its value, cast to int, seeds the Random created in Initialize(Lauf).
        /// </summary>
        public double t1 { get; set; }
        /// <summary>
        /// Sum of the capped percentages from Berechnung; it is zeroed at the midpoint question n1,
        /// so at the end it holds only the second half, which Endabrechnung divides by NN - n1.
        /// </summary>
        public double t2 { get; set; }
        public double totaltime { get; set; }
        /// <summary>
        /// Speed level. It multiplies the per-frame scroll step and picks the gauge tick under the
        /// marker. Arrow keys, the wheel and a click on the gauge keep it between 1 and maxSpeed
        /// (13); being static, it carries over to the next instance.
        /// </summary>
        public static int iSpeed { get; set; }
        /// <summary>
        /// Must be set before LoadContent, which loads the two sound effects only when it is true;
        /// every Play in Update is guarded by the same flag.
        /// </summary>
        public bool soundon { get; set; }        
        /// <summary>
        /// Turns on the speed gauge with its F2, F3 and F4 labels, and the keyboard, wheel and
        /// click controls that change speed and direction.
        /// </summary>
        public bool tempo { get; set; }
        /// <summary>
        /// Entries shown in the keyboard combo; keyboardname below is read with the same index.
        /// </summary>
        public string[] keyboardid { set; get; }
        /// <summary>
        /// Compared against "0000" plus the last four hex digits of the active layout; Update moves
        /// the combo cursor to the entry that matches.
        /// </summary>
        public string[] keyboardname { set; get; }

        /// <summary>
        /// Write-only; must be set before Initialize(Lauf), since the start position xposition, the
        /// first laenge and all x scaling use it.
        /// </summary>
        public int XRes { set { xRes = value; } }
        public int YRes { set { yRes = value; } }

        public float Ratio
        {
            set;
            get;
        }

        /// <summary>
        /// Reference resolution handed to every scaling helper together with xRes or yRes; layout
        /// numbers in this class, such as the gauge at 513,100, are given in these reference units.
        /// </summary>
        public Vector2 RefRes
        {
            set;
            get;
        }

        public bool bForward { get; set; }

        /// <summary>
        /// Selects rendering through GDI+ textures made by RenderText instead of SpriteFont text,
        /// for the running text, the instruction line and the right or wrong messages, and adds its
        /// own hit boxes for the F2 to F4 labels.
        /// </summary>
        public bool isasian { get; set; }

        /// <summary>
        /// In touch mode every frame counts as a click, so after each handled touch the mouse is
        /// moved to 0,0, away from the controls, so that the same position does not fire again next
        /// frame.
        /// </summary>
        public bool istouch { set; get; }

        private CommonFunctions cf = new CommonFunctions();

        /// <summary>
        /// Sixteen colours scaled to 0..1 for Color(Vector3). Draw uses index 0 for the background,
        /// 1 for frames and instruction text, 2 for the question text, 3 for the right message and
        /// 4 for the wrong message.
        /// </summary>
        private Vector3[] pal = new Vector3[16];

        /// <summary>
        /// Expects at least 16 entries given as 0..255, for example (255, 128, 0) becomes (1,
        /// 0.502, 0). pal must be set before Initialize(Lauf), which colours the gauge lines with
        /// pal[1].
        /// </summary>
        public void SetPal(Vector3[] Pal) { for (int i=0; i<16; i++) { pal[i] = Pal[i] / 255f; } }

        /// <summary>
        /// Becomes true only through Abbruch, by the two cancel keys or the cancel button, so the
        /// caller can tell a cancelled round from a finished one.
        /// </summary>
        public bool BCancel { get { return bCancel; } }

        /// <summary>
        /// Creates the cancel button in the top right corner and moves the N/NN counter further
        /// left so the two do not overlap.
        /// </summary>
        public bool BAbbruchbutton { get; set; }

        /// <summary>
        /// Desired height of the scrolling text; Draw divides it by the SpriteFont line spacing to
        /// get the scale, and the GDI+ path scales by it over 40.
        /// </summary>
        public int FontLaufHeight { get; set; }
        /// <summary>
        /// True for the scrolling mode; false for box mode, where the text stays in a framed box
        /// near the top and only the letters reached so far are drawn.
        /// </summary>
        public bool bDX { get; set; }
        /// <summary>
        /// Number of questions. N runs from 1 to NN, and Update returns End once N exceeds it.
        /// </summary>
        public int NN { get; set; }
        /// <summary>
        /// Number of wrong answers allowed on one question; when vn reaches it, strBW is shown and
        /// Space no longer opens the input.
        /// </summary>
        public int NMaxAnsw { get; set; }
        /// <summary>
        /// When above zero, only this many leading characters of the typed text and of each
        /// solution are compared.
        /// </summary>
        public int sigCHARS { get; set; }
        /// <summary>
        /// Set to 0 at start and to N in each Berechnung call, so it holds the last question that
        /// has been scored.
        /// </summary>
        public int Ncancel { get; set; }
        /// <summary>
        /// Holding this key together with Abbruchtast2 ends the round at once through Abbruch.
        /// </summary>
        public Keys Abbruchtast1 { get; set; }
        public Keys Abbruchtast2 { get; set; }
        /// <summary>
        /// Question texts, indexed by Fragennummer. Newlines are replaced by spaces for scrolling
        /// but kept in box mode.
        /// </summary>
        public string[] csaVorgabe { get; set; }
        /// <summary>
        /// One comma-separated list of accepted answers per question, indexed like csaVorgabe.
        /// </summary>
        public string[] csaLoesung { get; set; }
        /// <summary>
        /// Interface strings: index 1 is the normal instruction, 2 is the result line whose "/" is
        /// replaced by the reached percentage, 3 is shown while typing, 13 to 15 label the three
        /// direction controls, and 16 is the gauge title.
        /// </summary>
        public string[] csaTxt { get; set; }
        /// <summary>
        /// Drawn while F9 is held, in place of the instruction line, stretched to the display
        /// width.
        /// </summary>
        public Texture2D Lizenztexture { get; set; }
        /// <summary>
        /// Instruction shown once NMaxAnsw wrong answers are used up on a question.
        /// </summary>
        public string strBW { get; set; }
        /// <summary>
        /// This and the other label textures below are used only on the isasian path. Their
        /// matching sizes give the source rectangles and the hit boxes of the F2 to F4 labels.
        /// </summary>
        public Texture2D strTempoTexture { get; set; }
        public Texture2D strF2Texture { get; set; }
        public Texture2D strF3Texture { get; set; }
        public Texture2D strF4Texture { get; set; }
        public Texture2D strRichtigTexture { get; set; }
        public Texture2D strFalschTexture { get; set; }
        /// <summary>
        /// Rebuilt by newquestion for each question on the isasian path. The old texture is
        /// disposed first, and its size is kept in strLauftextTextSize.
        /// </summary>
        public Texture2D strLauftextTexture { get; set; }
        public SizeF strTempoTextSize { get; set; }
        public SizeF strF2TextSize { get; set; }
        public SizeF strF3TextSize { get; set; }
        public SizeF strF4TextSize { get; set; }
        public SizeF strRichtigTextSize { get; set; }
        public SizeF strFalschTextSize { get; set; }
        public SizeF LizenzTextSize { get; set; }
        public SizeF strLauftextTextSize { get; set; }

        /// <summary>
        /// Prefix put before every asset name loaded here and by the button and edit field
        /// components.
        /// </summary>
        public string ContentsubDir { get; set; }
        private GraphicsDeviceManager graphics;
        private GraphicsDevice graphicsdevice;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Lines of the speed gauge: four border lines followed by a top and a bottom tick for each
        /// of the anzahlStriche positions.
        /// </summary>
        garralor.Cpline[] tempo_frame;

        private int xRes;
        private int yRes;

        public float[] z { set; get; }
        public int nz { set; get; }
        public float von { set; get; }

        private Random _rd;
        private SpriteFont font;
        private SpriteFont anweisungfont;
        private SpriteFont buttonfont;
        public string strRichtig { get; set; }
        public string strFalsch { get; set; }
        /// <summary>
        /// Keyboard snapshot taken once per Update, so all key tests in one frame see the same
        /// state.
        /// </summary>
        private KeyboardState keystate;

        /// <summary>
        /// Loaded and played only when soundon is true; tusch plays on a right answer and warn on a
        /// wrong one.
        /// </summary>
        private SoundEffect tusch;
        private SoundEffect warn;

        /// <summary>
        /// Screen x of the gauge centre, used to centre the gauge title above it.
        /// </summary>
        private int TempoMid;
        /// <summary>
        /// Marker position in reference units; Draw scales it when placing the marker.
        /// </summary>
        private int TempoLeft;
        private int TempoTop;
        private Texture2D TempoTexture;
        /// <summary>
        /// Upper bound for iSpeed, matching the gauge's tick count minus one, so the marker never
        /// passes the last tick.
        /// </summary>
        private int maxSpeed;

        /// <summary>
        /// Whether the keyboard combo exists; every access to cpcombo is guarded by this flag.
        /// </summary>
        private bool isunicode;
        private bool bCancel;
        private int mouse_x;
        private int mouse_y;
        /// <summary>
        /// Last and previous wheel values. Only the direction of a change counts, so each frame
        /// moves the speed by at most one step, however far the wheel turned.
        /// </summary>
        private int mousewheel;
        private int mousewheelold;
        /// <summary>
        /// Set while the left button is down, or on every frame in touch mode; rclicked is set only
        /// while the right button alone is down, and both are cleared only when no button is down.
        /// </summary>
        private bool clicked;
        private bool rclicked;
        private bool rgedrueckt;
        private bool lgedrueckt;
        /// <summary>
        /// Set by a press over OK and turned into okpressed when the left button is released, so an
        /// answer is sent on release.
        /// </summary>
        private bool okclicked;
        private bool comboclicked;
        /// <summary>
        /// Consumed by the input branch in Update like Enter or a right click; it is cleared there
        /// when the answer is checked.
        /// </summary>
        private bool okpressed;
        /// <summary>
        /// True only while F9 is held in the current frame.
        /// </summary>
        private bool showLicence;

        private CancelButton cancelbutton;
        private LabelasButton weiter;
        private LabelasButton ok;
        private CpCombo cpcombo;
        private EditField eingabe;
        private char cursor;
        /// <summary>
        /// Typed text after trimming and, when sigCHARS is above zero, cutting to that many
        /// characters.
        /// </summary>
        private string eingetippt = "";
        /// <summary>
        /// Filled by CharacterEntered as characters arrive and copied into the edit field each
        /// frame while it is visible; it is emptied whenever the input opens or an answer is sent.
        /// </summary>
        private string TextBuffer;
        /// <summary>
        /// The csaTxt[16] gauge title with a character on each side, built once in
        /// Initialize(Lauf).
        /// </summary>
        private string TempoText;

        /// <summary>
        /// Gate for opening the input. It turns false when the wrong answers reach NMaxAnsw, and is
        /// set true again for the next question.
        /// </summary>
        bool bSpacebarEnabled;

        /// <summary>
        /// Question number for which newquestion last ran; Update calls newquestion whenever N
        /// differs from it.
        /// </summary>
        private int n;
        /// <summary>
        /// Midpoint question, NN / 2 with integer division. When N reaches it, Berechnung stores
        /// the first-half values and restarts t2.
        /// </summary>
        private int n1;
        public int fe { get; set; }
        public int feh1 { get; set; }
        public int nr { get; set; }
        public float aw { get; set; }
        public float awh1 { get; set; }
        public float awh2 { get; set; }
        public float z1 { get; set; }
        public float z2 { get; set; }
        public long v4 { get; set; }
        public float z4 { get; set; }

        /// <summary>
        /// Letters shown in box mode. Update derives it from versatz in proportion, and it is reset
        /// to 0 for each new question.
        /// </summary>
        private int gezeigteBuchstaben;
        /// <summary>
        /// Highest percentage of the text that versatz has reached on the current question. It only
        /// grows, so moving back does not lower it, and it is reset in zuruecksetzen.
        /// </summary>
        private float benoetigt;
        /// <summary>
        /// Scroll offset in text units, advanced or reduced each frame by the speed step. Draw uses
        /// it as the sprite origin, so larger values move the text further left.
        /// </summary>
        private int versatz;
        /// <summary>
        /// Offset at which the text counts as fully passed on the SpriteFont path: the text width
        /// plus one line spacing plus 1, set per question in newquestion.
        /// </summary>
        private int laenge;
        /// <summary>
        /// Running sum of the capped percentages from Berechnung; Endabrechnung replaces it with
        /// the average over NN.
        /// </summary>
        public double ts { get; set; }
        public double tk { get; set; }
        /// <summary>
        /// Screen x of the scroll origin; it is set to xRes, so the text enters from the right edge
        /// as versatz grows.
        /// </summary>
        private int xposition;
        /// <summary>
        /// Index into csaVorgabe and csaLoesung for position N, recomputed every frame from z[N] -
        /// von - nz.
        /// </summary>
        private int Fragennummer;
        /// <summary>
        /// Answer attempts on the current question. It is written into strEW with a sign for right
        /// or wrong, and Draw shows the feedback line only while it is above zero.
        /// </summary>
        private int vn;
        private string strrichtig;
        private string[] Loesungswort;
        /// <summary>
        /// Instruction line drawn at the bottom. On the isasian path it is rendered to a texture
        /// again only when it differs from Anweisung_alt.
        /// </summary>
        private string Anweisung;
        private string Anweisung_alt;
        public int iss { get; set; }
        public int N { get; set; }
        public float[] Einzelwerte { get; set; }
        /// <summary>
        /// Comma-terminated list, one entry per scored question; entries are the attempt counts,
        /// negated when the question was not answered correctly.
        /// </summary>
        public string strEW { get; set; }
        public string strEWT { get; set; }
        public string strEWno { get; set; }

        /// <summary>
        /// Passed to the edit field. It is true for asian text and also when Lauf reports the
        /// keyboard layout as unsupported.
        /// </summary>
        private bool useasianfont;
        private bool richtigeAntwort;
        /// <summary>
        /// Set in the frame where an answer is sent and handled at the start of the next Update,
        /// which picks the instruction, sound and counters for right or wrong.
        /// </summary>
        private bool geantwortet;
        /// <summary>
        /// Tracks a Space press in progress; the release of that press sets eingeben, which opens
        /// the input.
        /// </summary>
        private bool spacepressed;
        private bool spaceheld;
        private bool weiterpressed;
        private bool eingeben;

        /// <summary>
        /// Stop halts the offset; rueckwaerts makes the step negative. Both are driven by F2, F3,
        /// F4, the direction labels, typing and answers.
        /// </summary>
        bool stop;
        bool rueckwaerts;

        /// <summary>
        /// Size of the unscaled box text, used by Draw to size the frame and clip the box texture;
        /// newquestion sets it per question.
        /// </summary>
        private float textboxlaenge;
        private float textboxhoehe;

        /// <summary>
        /// Gauge layout in reference units: 112 by 32 at left 513 and top 100, which gives 112 / 8
        /// = 14 tick positions 8 units apart.
        /// </summary>
        private int TempoWidth;
        private int TempoHeight;
        private int TempoLeftx;
        private int TempoLefty;
        private int anzahlStriche;

        public MouseState mousestate { get; set; }

        /// <summary>
        /// The graphics manager is kept so layout can use the display mode size and the device.
        /// </summary>
        public Game(GraphicsDeviceManager graphics)
        {
            this.graphics = graphics;
            bForward = true;
        }

        public void Initialize() { }

        public void Initialize(bool probe)
        {

        }

        private Texture2D strAnweisungTexture;
        private Texture2D strBoxTexture;
        private SizeF strAnweisungTextSize;

        private SizeF TextSize;


        /// <summary>
        /// Needs XRes, YRes, RefRes, pal, the string arrays, z, NN and the feature flags set, and
        /// LoadContent already run. It creates and registers the controls and the speed gauge, then
        /// prepares the first question.
        /// </summary>
        public void Initialize(Lauf lauf)
        {
            isunicode = lauf.isUnicode;
            maxSpeed = 13;
            // Routes the window's character messages to CharacterEntered, which fills TextBuffer
            // apart from the polled keyboard state.
            EventInput.InputSystem.Initialize(lauf.Window, Lauf.keyboardlayout);
            EventInput.InputSystem.CharEntered += new CharEnteredHandler(CharacterEntered);
            TextBuffer = "";
            bSpacebarEnabled = true;
            spaceheld = Keyboard.GetState().IsKeyDown(Keys.Space);
            gezeigteBuchstaben = 0;
            cursor = (Char)Convert.ToInt32("0xF00B", 16);
            // Both start at the right edge; newquestion replaces laenge with the measured text
            // width before the first frame.
            xposition = xRes;
            laenge = xRes;
            lauf.IsMouseVisible = true;
            _rd = new Random((int)t1);

            yScaleFloat(100);
            yScaleFloat(30);

            if (BAbbruchbutton)
            {
                // The square is yScal(15) wide and placed two such widths from the right edge of
                // the display, yScal(15) from the top.
                cancelbutton = new CancelButton(lauf, graphics.GraphicsDevice.DisplayMode.Width - (yScal(15) + yScal(15)), yScal(15), yScal(15), 2);
                lauf.Components.Add(cancelbutton);
            }

            int x = 80;
            int y = 30;

            // Button of 80 by 30 reference units, inset by its own width plus half its height from
            // the right edge and by 1.5 heights from the bottom. With a scale of 1.5 on a 1920 by
            // 1080 display that gives x = 1920 - 142 = 1778 and y = 1080 - 67 = 1013.
            weiter = new LabelasButton(lauf, ContentsubDir + "ButtonFont", graphics.GraphicsDevice.DisplayMode.Width -
                (int)((x + 0.5f * y) * yScaleFloat(1f)),
                    graphics.GraphicsDevice.DisplayMode.Height - (int)(y * yScaleFloat(1.5f)), x * yScaleFloat(1f), y * yScaleFloat(1f), 6f * yScaleFloat(1f), Weiter, false, true, false, true);
            lauf.Components.Add(weiter);


            if (isunicode)
            {

                // The combo sits in the bottom right corner, yScal(15) + yScal(20) from both
                // edges, and is shown only while the input field is open.
                cpcombo = new CpCombo(lauf, ContentsubDir + "ButtonFont", keyboardid, graphics.GraphicsDevice.DisplayMode.Width - yScal(15) - yScal(20),
                    graphics.GraphicsDevice.DisplayMode.Height - yScal(15) - yScal(20), yScal(20), yScal(30), yScal(2), lauf.isTouch);
                cpcombo.Cursor = comboCursor;
                cpcombo.Visible = false;
                // Drawn after OK, so the open list can be read where it lies over OK.
                cpcombo.DrawOrder = 1;
                lauf.Components.Add(cpcombo);
            }

            if (isasian || !Lauf.klayoutsupported)
            {
                useasianfont = true;
            }
            else
            {
                useasianfont = false;
            }

            // The field starts at yScal(60) and stops short of the right edge by room for the OK
            // button, which is 3.5 row heights wide, plus a margin. Its row height is the button
            // font's line spacing plus 20, scaled.
            eingabe = new EditField(lauf, ContentsubDir + "ButtonFont",
                yScal(60),
                graphics.GraphicsDevice.DisplayMode.Height - (int)(2.5f * yScal(buttonfont.LineSpacing + 20)),
                graphics.GraphicsDevice.DisplayMode.Width - (2 * yScaleFloat(50f) + (int)(3.5 * yScal(buttonfont.LineSpacing + 20))),
                yScal(buttonfont.LineSpacing + 20), 4, useasianfont);
            // Both input controls start hidden; Update shows them when eingeben opens the input
            // and hides them again after an answer.
            eingabe.Pressed = true;
            eingabe.Visible = false;

            // The OK button sits right of the edit field at about the same height and is twice as
            // wide as it is tall.
            ok = new LabelasButton(lauf, ContentsubDir + "SpriteFont2", graphics.GraphicsDevice.DisplayMode.Width - (int)(3.5 * yScaleFloat(buttonfont.LineSpacing + 20)),
                graphics.GraphicsDevice.DisplayMode.Height - (int)(2.5f * yScal(buttonfont.LineSpacing + 18)), 2 * yScal(buttonfont.LineSpacing + 20), yScal(buttonfont.LineSpacing + 20), 4, OK, isasian, true, true, false);
            ok.Visible = false;

            lauf.Components.Add(eingabe);
            lauf.Components.Add(ok);
            weiter.Visible = false;
            

            TempoWidth = 112;
            TempoHeight = 32;
            TempoLeftx = 625 - TempoWidth;
           

           
            TempoLefty = 100;
            
            // With the 112-unit width this gives 14 ticks and 4 + 2 * 14 = 32 gauge lines.
            anzahlStriche = (int)(TempoWidth / 8f);
            int anzahlFrameKomp = 4 + anzahlStriche * 2;

            char pfeillinks = (Char)Convert.ToInt32("0x2190", 16);
            char pfeilrechts = (Char)Convert.ToInt32("0x2192", 16);

            TempoText = pfeillinks + " " + csaTxt[16] + " " + pfeilrechts;
            // TempoMid is stored scaled for centring the title, while TempoLeft and TempoTop stay
            // in reference units because Draw scales them when placing the marker.
            TempoMid = xScal(TempoLeftx + TempoWidth / 2);
            TempoLeft = TempoLeftx;
            TempoTop = TempoLefty + 12;

            tempo_frame = new garralor.Cpline[anzahlFrameKomp];
            tempo_frame[0] = new garralor.Cpline(lauf, xScal(TempoLeftx), yScal(TempoLefty), xScal(TempoLeftx + TempoWidth), yScal(TempoLefty), new Color(pal[1]), yScal(1));
            tempo_frame[1] = new garralor.Cpline(lauf, xScal(TempoLeftx), yScal(TempoLefty), xScal(TempoLeftx), yScal(TempoLefty + TempoHeight), new Color(pal[1]), yScal(1));
            tempo_frame[2] = new garralor.Cpline(lauf, xScal(TempoLeftx), yScal(TempoLefty + TempoHeight), xScal(TempoLeftx + TempoWidth), yScal(TempoLefty + TempoHeight), new Color(pal[1]), yScal(1));
            tempo_frame[3] = new garralor.Cpline(lauf, xScal(TempoLeftx + TempoWidth), yScal(TempoLefty), xScal(TempoLeftx + TempoWidth), yScal(TempoLefty + TempoHeight), new Color(pal[1]), yScal(1));

            for (int i = 0; i < anzahlStriche; i++)
            {
                // Ticks every 8 units, 7 units long, hanging from the top border and rising from
                // the bottom one. The first tick lies on the left border and the last, at 104,
                // stops short of the right one.
                tempo_frame[2 * i + 4] = new garralor.Cpline(lauf, xScal(TempoLeftx + 8 * i), yScal(TempoLefty), xScal(TempoLeftx + 8 * i), yScal(TempoLefty + 7), new Color(pal[1]), 1f);
                tempo_frame[2 * i + 5] = new garralor.Cpline(lauf, xScal(TempoLeftx + 8 * i), yScal(TempoLefty + TempoHeight - 7), xScal(TempoLeftx + 8 * i), yScal(TempoLefty + TempoHeight), new Color(pal[1]), 1f);
            }

            // Without tempo the gauge lines are built but never added as components, so they are
            // not drawn.
            if (tempo)
            {
                for (int i = 0; i < 4; i++)
                { lauf.Components.Add(tempo_frame[i]); }
                
                for (int i = 0; i < anzahlStriche * 2; i++)
                { lauf.Components.Add(tempo_frame[i + 4]); }
            }

            // In touch mode every frame counts as a click. Parking the pointer at 0,0 keeps its
            // start position from acting as a touch on a control.
            if (istouch)
            {
                Mouse.SetPosition(0, 0);
                lauf.IsMouseVisible = false;
            }
            else
            {
                Mouse.SetCursor(MouseCursor.Arrow);
            }
            // Sets N to 1 and measures the first question, so the first Update does not call
            // newquestion again.
            ersteFrageInit();
        }

        /// <summary>
        /// Runs outside Update, once for each typed character. A code of 32 or more is appended
        /// only while neither Ctrl key is down and the edit field accepts characters. Code 8
        /// removes the last character, so "ab" followed by backspace leaves "a", and an empty
        /// buffer stays empty.
        /// </summary>
        private void CharacterEntered(object sender, CharacterEventArgs e)
        {
            if (e.Character >= 32)
            {
                if (!Keyboard.GetState().IsKeyDown(Keys.LeftControl))
                {
                    if (!Keyboard.GetState().IsKeyDown(Keys.RightControl))
                    {
                        if (eingabe.addCharacter)
                        {
                            TextBuffer += Convert.ToString(e.Character);
                        }
                    }
                }
            }

            if (e.Character == 8)
            {
                if (TextBuffer.Length > 0)
                {
                    TextBuffer = TextBuffer.Remove(TextBuffer.Length - 1);
                }
            }
        }

        /// <summary>
        /// These four helpers pass a reference-unit value, together with the current resolution and
        /// RefRes, to the shared CommonFunctions instance. Many horizontal placements use the y
        /// versions, so those sizes follow the screen height.
        /// </summary>
        private float xScaleFloat(float wert) { return cf.xScaleFloat(wert, xRes, RefRes); }

        private float yScaleFloat(float wert) { return cf.yScaleFloat(wert, yRes, RefRes); }

        private int xScal(int wert) { return cf.xScal(wert, xRes, RefRes); }

        private int yScal(int wert) { return cf.yScal(wert, yRes, RefRes); }

        private int yScalLog(int wert)
        {
            int a = 1;
            int yrefres = Convert.ToInt32(RefRes.Y);
            return (_rd.Next(96 / a * wert * yRes / yrefres));
        }

        private int rd(float a)
        {
            int i;
            i = (int)a;
            if (a > 0)
            {
                if ((a - i > 0.5)) { i = i + 1; }
                else if ((a - i == 0.5) & (i % 2 == 1)) { i = i + 1; };
            }
            else
            {
                if (a - i < -0.5) { i = i - 1; }
                else if ((a - i == -0.5) & (i % 2 == -1)) { i = i - 1; }
            }
            return i;
        }

        /// <summary>
        /// Only newlines are replaced, so a text over several lines scrolls as one line; box mode
        /// draws the raw text and keeps its line breaks.
        /// </summary>
        private string editText(String text)
        {
            return text.Replace("\n", " ");
        }

        /// <summary>
        /// Runs once per question, when Update sees n differ from N, and sets n so it is not
        /// repeated. laenge is the text width plus one line spacing plus 1; with a width of 900 and
        /// a spacing of 30 the text counts as passed at an offset of 931. The solutions are split
        /// on commas only, so "Haus, Hause" gives "Haus" and " Hause", and the spaces are trimmed
        /// when they are compared.
        /// </summary>
        private void newquestion(int question)
        {
            n = N;
            laenge = (int)(font.MeasureString(editText(csaVorgabe[question])).X + font.LineSpacing + 1);
            Loesungswort = csaLoesung[question].Split(',');
            
            if (isasian)
            {
                // The first render exists only to set TextSize for the raw text with its line
                // breaks, which sizes the box frame, so its texture is disposed at once.
                RenderText(csaVorgabe[question]).Dispose();
                textboxlaenge = TextSize.Width;
                textboxhoehe = TextSize.Height;
                if (strLauftextTexture != null) strLauftextTexture.Dispose();
                // The single-line text is rendered laenge pixels wide in a 60-point font; texts
                // wider than that are clipped in the bitmap, while strLauftextTextSize holds the
                // measured size.
                strLauftextTexture = RenderText(editText(csaVorgabe[question]), laenge, 60, 1);
                strLauftextTextSize = TextSize;
          }
            else
            {
                textboxlaenge = anweisungfont.MeasureString(csaVorgabe[question]).X;
                textboxhoehe = anweisungfont.MeasureString(csaVorgabe[question]).Y;
            }
        }


        /// <summary>
        /// Steps are ordered. The answer from the previous frame is applied before the offset
        /// moves, so a right answer stops the text and shows weiter before the end-of-text check
        /// runs, and Berechnung is not called twice for one question.
        /// </summary>
        public EGameState Update(GameTime gameTime)
        {

            if (isunicode)
            {
                // While the combo holds a valid index, the choice is saved in comboCursor. If the
                // active layout no longer matches that entry, the cursor jumps to the entry that
                // does, so a layout change made outside the combo shows up in it.
                if ((cpcombo.Cursor > -1) & (cpcombo.Cursor < keyboardid.GetLength(0)))
                {
                    comboCursor = cpcombo.Cursor;

                    string newlayout = GetKeyboardLayout(0).ToString("X");
                    // Keeps the last four hex digits and pads them with "0000", so a handle
                    // printed as ABCD1234 becomes 00001234. This is the form compared with
                    // keyboardname.
                    newlayout = "0000" + newlayout.Substring(newlayout.Length - 4);
                    if (keyboardname[cpcombo.Cursor] != newlayout)
                    {
                        for (int i = 0; i < keyboardname.GetLength(0); i++)
                        {
                            if (keyboardname[i] == newlayout) { cpcombo.Cursor = i; }
                        }
                    }
                }
            }

            if (isasian)
            {
                // The share reached is the offset over the text width in percent. With versatz 450
                // and a width of 900 it is 50, and it replaces benoetigt only when it is larger.
                if ((float)versatz / strLauftextTextSize.Width * 100f > benoetigt)
                {
                    benoetigt = (float)versatz / strLauftextTextSize.Width * 100f;
                }
            }
            else
            {
                if ((float)versatz / laenge * 100f > benoetigt)
                {
                    benoetigt = (float)versatz / laenge * 100f;
                }
            }
            if (N <= NN)
            {
                // Maps position N to a question index, for example z[N] = 12 with von 10 and nz 0
                // gives question 2.
                Fragennummer = (int)(z[N] - von - nz);
                if (n != N) newquestion(Fragennummer);

                if (geantwortet)
                {
                    geantwortet = false;
                    // A right answer counts in nr, shows the result line with the percentage,
                    // reveals weiter and stops the text until the player moves on.
                    if (richtigeAntwort)
                    {
                        nr = nr + 1;
                        Anweisung = csaTxt[2].Replace(@"/", ((int)benoetigt).ToString());
                        weiter.Visible = true;
                        stop = true;
                    }
                    else
                    {
                        // A wrong answer counts in fe. Retrying is allowed while vn is below
                        // NMaxAnsw; with NMaxAnsw 3, the third wrong answer shows strBW and
                        // disables Space.
                        fe = fe + 1;
                        if (soundon) { warn.Play(); }
                        if (vn < NMaxAnsw)
                        {
                            Anweisung = csaTxt[1];
                            bSpacebarEnabled = true;
                        }
                        else
                        {
                            Anweisung = strBW;
                            bSpacebarEnabled = false;
                        }
                    }
                }
                if (!(isasian))
                {
                    // The step is the speed-scaled rate iSpeed / 30 times the frame's
                    // milliseconds, cut to an integer. At a scale of 1, speed 6 and a 16 ms frame
                    // that is 3.2, so 3 units. A negative offset from moving back is raised to 0
                    // only on the next moving frame.
                    if (versatz < laenge)
                    {
                        if (!(stop))
                        {
                            if (versatz < 0) versatz = 0;
                            if (rueckwaerts)
                            {
                                versatz = versatz - (int)(xScaleFloat(iSpeed / 30f) * gameTime.ElapsedGameTime.Milliseconds);
                            }
                            else
                            {
                                versatz = versatz + (int)(xScaleFloat(iSpeed / 30f) * gameTime.ElapsedGameTime.Milliseconds);
                            }
                        }
                    }
                    else
                    {
                        // When the whole text has passed without a right answer, the question is
                        // scored here with its attempt count and the result line is shown. The
                        // weiter test lets Berechnung run once, and vn = 0 hides the right or
                        // wrong line in Draw.
                        Anweisung = csaTxt[2].Replace(@"/", ((int)benoetigt).ToString());
                        if (!weiter.Visible) { Berechnung(false); }
                        vn = 0;
                        weiter.Visible = true;
                    }
                }
                else
                {
                    // Same movement as above, but the end is the width of the rendered texture
                    // instead of laenge.
                    if (versatz < strLauftextTextSize.Width)
                    {
                        if (!(stop))
                        {
                            if (versatz < 0) versatz = 0;
                            if (rueckwaerts)
                            {
                                versatz = versatz - (int)(xScaleFloat(iSpeed / 30f) * gameTime.ElapsedGameTime.Milliseconds);
                            }
                            else
                            {
                                versatz = versatz + (int)(xScaleFloat(iSpeed / 30f) * gameTime.ElapsedGameTime.Milliseconds);
                            }
                        }
                    }
                    else
                    {
                        Anweisung = csaTxt[2].Replace(@"/", ((int)benoetigt).ToString());
                        if (!weiter.Visible) { Berechnung(false); }
                        vn = 0;
                        weiter.Visible = true;
                    }
                }


                // The combo appears and disappears with the edit field, so the layout can only be
                // changed while typing.
                if (eingabe.Visible)
                {
                    eingabe.text = TextBuffer;
                    if (isunicode)
                    {
                        cpcombo.Visible = true;
                    }
                }
                else
                {
                    if (isunicode)
                    {
                        cpcombo.Visible = false;
                    }
                }

                if (!bDX)
                {
                    // Once every letter is shown the count is no longer updated, so moving back
                    // afterwards does not hide letters again. For example an offset of 300 on a
                    // 600-wide text of 40 letters shows 20.
                    if (isasian)
                    {
                        if (gezeigteBuchstaben < csaVorgabe[Fragennummer].Length)
                        {
                            // The visible letter count follows the offset in proportion. It is kept
                            // between 0 and the full length, so Substring stays in range when a
                            // step runs past the end of the text or back past its start.
                            gezeigteBuchstaben = Math.Max(0, Math.Min(csaVorgabe[Fragennummer].Length, (int)((float)versatz / strLauftextTextSize.Width * csaVorgabe[Fragennummer].Length)));
                        }
                    }
                    else
                    {
                        if (gezeigteBuchstaben < csaVorgabe[Fragennummer].Length)
                        {
                            gezeigteBuchstaben = Math.Max(0, Math.Min(csaVorgabe[Fragennummer].Length, (int)((float)versatz / font.MeasureString(editText(csaVorgabe[Fragennummer])).X * csaVorgabe[Fragennummer].Length)));
                        }
                    }
                }


                keystate = Keyboard.GetState();

                if (keystate.IsKeyDown(Abbruchtast1) && keystate.IsKeyDown(Abbruchtast2))
                {
                    return Abbruch();
                }

                if (keystate.IsKeyDown(Keys.F9))
                {
                    showLicence = true;
                }
                else
                {
                    showLicence = false;
                }

                // Space opens the input only when it is released. Pressing it sets a flag, and
                // releasing it sets eingeben, so the same key cannot also be typed into the box.
                // A Space still held from the screen before is ignored until it is released.
                if (keystate.IsKeyDown(Keys.Space))
                {
                    if (!eingabe.Visible && !spaceheld) { spacepressed = true; }
                }
                else if ((keystate.IsKeyUp(Keys.Space)) & spacepressed)
                {
                    eingeben = true;
                    spacepressed = false;
                    TextBuffer = "";
                }
                else
                {
                    spaceheld = false;
                    // Speed and direction keys act only while the input is closed and Space is
                    // neither held nor just released. F2 runs backwards, F3 stops and F4 runs
                    // forwards. The arrow keys change speed once per press, because rgedrueckt and
                    // lgedrueckt block repeats until the key is released.
                    if ((tempo) & !(eingabe.Visible))
                    {
                        if (keystate.IsKeyDown(Keys.F2)) { rueckwaerts = true; stop = false; }
                        else if (keystate.IsKeyDown(Keys.F3)) { stop = true; }
                        else if (keystate.IsKeyDown(Keys.F4)) { rueckwaerts = false; stop = false; }

                        if (keystate.IsKeyDown(Keys.Right) & !rgedrueckt) { rgedrueckt = true; increaseSpeed(); }
                        else if (keystate.IsKeyUp(Keys.Right)) { rgedrueckt = false; }
                        if (keystate.IsKeyDown(Keys.Left) & !lgedrueckt) { lgedrueckt = true; decreaseSpeed(); }
                        else if (keystate.IsKeyUp(Keys.Left)) { lgedrueckt = false; }
                    }
                }

                // The input opens only while answering is allowed and weiter is hidden. The text
                // stays stopped while it is open, and an answer is sent by Enter, a right click,
                // or OK through okpressed.
                if (eingeben & bSpacebarEnabled & !weiter.Visible)
                {

                    eingabe.Visible = true;
                    Anweisung = csaTxt[3];
                    ok.Visible = true;

                    stop = true;
                    if (keystate.IsKeyDown(Keys.Enter) || rclicked || okpressed)
                    {
                        okpressed = false;
                        vn = vn + 1;
                        richtigeAntwort = false;
                        geantwortet = true;
                        // With sigCHARS 4, a typed "Hausboot" becomes "Haus" and matches a
                        // solution "Hausdach", which is also cut to "Haus". The comparison ignores
                        // case through ToUpper.
                        if (sigCHARS > 0)
                        {
                            eingetippt = eingabe.text.Trim().Substring(0, Math.Min(eingabe.text.Trim().Length, sigCHARS));
                        }
                        else
                        {
                            eingetippt = eingabe.text.Trim();
                        }

                        foreach (string loesung in Loesungswort)
                        {
                            if (sigCHARS > 0)
                            {
                                strrichtig = loesung.Trim().Substring(0, Math.Min(loesung.Trim().Length, sigCHARS));
                            }
                            else
                            {
                                strrichtig = loesung.Trim();
                            }

                            if (strrichtig.ToUpper() == eingetippt.ToUpper())
                            {
                                // The first matching solution scores the question as right with
                                // the current attempt count, and the loop stops there, so one
                                // answer is never scored twice.
                                Berechnung(true);
                                richtigeAntwort = true;
                                if (soundon) { tusch.Play(); };
                                Anweisung = csaTxt[2].Replace(@"/", ((int)benoetigt).ToString());
                                break;
                            }
                        }

                        // The input state is cleared whether or not the answer was right. The
                        // instruction set here is replaced in the next frame by the geantwortet
                        // block, and stop is set again there for a right answer before the offset
                        // can move.
                        eingeben = false;
                        weiterpressed = false;
                        stop = false;
                        Anweisung = csaTxt[1];
                        TextBuffer = "";
                        eingabe.Visible = false;
                        ok.Visible = false;
                    }

                }
                else if ((weiter.Visible) & keystate.IsKeyUp(Keys.Enter))
                {

                    weiterpressed = true;

                }
                else if (weiterpressed && keystate.IsKeyDown(Keys.Enter))
                {
                    zuruecksetzen();
                    weiterpressed = false;

                }

                // The loop has no break, so every matching key found in the same frame calls
                // zuruecksetzen.
                if (weiter.Visible)
                {
                    Keys[] pressedKeys = keystate.GetPressedKeys();
                    foreach (Keys key in pressedKeys)
                    {
                        if (cf.CheckButtonText(Weiter.Trim(), key))
                        {
                            zuruecksetzen();
                            weiterpressed = false;
                        };
                    }
                }

                mousestate = Mouse.GetState();
                mouse_x = mousestate.X;
                mouse_y = mousestate.Y;

                // The wheel changes speed only while the gauge is active and the input is closed.
                // mousewheelold is updated only here, so a wheel change made while typing is
                // applied as one step once the input closes.
                if ((tempo) & !(eingabe.Visible))
                {
                    //rad
                    mousewheel = mousestate.ScrollWheelValue;
                    if (mousewheel > mousewheelold)
                    {
                        mousewheelold = mousewheel;
                        increaseSpeed();
                    }
                    else if (mousewheel < mousewheelold)
                    {
                        mousewheelold = mousewheel;
                        decreaseSpeed();
                    };
                }

                if (mousestate.LeftButton == ButtonState.Pressed) { clicked = true; }
                else if (istouch) { clicked = true; }
                else if (mousestate.RightButton == ButtonState.Pressed) { rclicked = true; }
                else
                {
                    clicked = false;
                    rclicked = false;
                }

                if (BAbbruchbutton)
                {
                    // The cancel button acts on a left press, or at once in touch mode, when the
                    // pointer lies in its rectangle, and it ends the round through Abbruch with
                    // cancel recorded.
                    if (cancelbutton.rect.Contains(new Point(mouse_x, mouse_y)) & clicked)
                    {
                        clicked = false;
                        cancelbutton.Pressed = true;
                        bCancel = true;
                        return Abbruch();
                    }
                }

                if ((!weiter.Visible) & (!eingabe.Visible) & clicked)
                {
                    // A click on the instruction line opens the input, but only once at least 1
                    // percent of the text has passed. An offset of 5 on a 931-wide text gives 0.5,
                    // which is cut to 0, so it does not yet count.
                    if ((int)((isasian ? (float)versatz / strLauftextTextSize.Width : (float)versatz / laenge) * 100) > 0)
                    {
                        // These hit boxes follow the position Draw uses for the instruction line:
                        // centred at the bottom and scaled by yScaleFloat(0.7f).
                        if (isasian && new Rectangle((int)(graphics.GraphicsDevice.DisplayMode.Width / 2f - yScaleFloat(0.7f) * strAnweisungTextSize.Width / 2), (int)(graphics.GraphicsDevice.DisplayMode.Height - yScaleFloat(0.7f) * strAnweisungTextSize.Height * 1.5f), (int)strAnweisungTextSize.Width, (int)strAnweisungTextSize.Height).Contains(new Point(mouse_x, mouse_y)))
                        {
                            eingeben = true;
                            TextBuffer = "";
                        }
                        else if (new Rectangle((int)(graphics.GraphicsDevice.DisplayMode.Width / 2f - yScaleFloat(0.7f) * (anweisungfont.MeasureString(Anweisung).X / 2)),
                        (int)(graphics.GraphicsDevice.DisplayMode.Height - yScaleFloat(0.7f) * anweisungfont.LineSpacing * 1.5f),
                        (int)(yScaleFloat(0.7f) * anweisungfont.MeasureString(Anweisung).X), (int)(yScaleFloat(0.7f) * anweisungfont.LineSpacing * 1.5f))
                        .Contains(new Point(mouse_x, mouse_y)))
                        {
                            eingeben = true;
                            TextBuffer = "";
                        }
                    }
                }

                if ((tempo) & (!eingabe.Visible) & (!weiter.Visible))
                {
                    if (new Rectangle(xScal(TempoLeftx), yScal(TempoLefty), xScal(TempoWidth), yScal(TempoHeight)).Contains(new Point(mouse_x, mouse_y)) &
                        clicked)
                    {
                        // Maps the click across the gauge to speeds 1 to 13. With a scaled width
                        // of 112, a click 56 pixels in gives 1 + 56 * 13 / 112 = 1 + 6 = 7.
                        iSpeed = 1 + (mouse_x - xScal(TempoLeftx)) * (anzahlStriche - 1) / xScal(TempoWidth);

                        if (istouch) { Mouse.SetPosition(0, 0); }
                    }
                    else if ((isasian) && (new Rectangle(yScal(50), yScal(75), (int)(0.7f * strF2TextSize.Width), (int)(0.7f * strF2TextSize.Height)).Contains(new Point(mouse_x, mouse_y)) & clicked))
                    {

                        rueckwaerts = true; stop = false;
                    }
                    else if ((isasian) && (new Rectangle(yScal(50), yScal(75 + (int)(0.7f * strF2TextSize.Height)), (int)(0.7f * strF3TextSize.Width), (int)(0.7f * strF3TextSize.Height)).Contains(new Point(mouse_x, mouse_y)) & clicked))
                    {
                        stop = true;
                    }
                    else if ((isasian) && (new Rectangle(yScal(50), yScal(75 + (int)(0.7f * (strF2TextSize.Height + strF3TextSize.Height))), (int)(0.7f * strF4TextSize.Width), (int)(0.7f * strF4TextSize.Height)).Contains(new Point(mouse_x, mouse_y)) & clicked))
                    {
                        rueckwaerts = false; stop = false;
                    }
                    else if (new Rectangle(xScal(50), yScal(75), (int)xScaleFloat(0.7f * anweisungfont.MeasureString(csaTxt[13]).X),
                        (int)yScaleFloat(0.7f * anweisungfont.MeasureString(csaTxt[13]).Y)).Contains(new Point(mouse_x, mouse_y)) & clicked)
                    {
                        rueckwaerts = true; stop = false;

                    }
                    else if (new Rectangle(xScal(50), yScal(75 + (int)(0.7f * anweisungfont.LineSpacing)), (int)xScaleFloat(0.7f * anweisungfont.MeasureString(csaTxt[14]).X),
                        (int)yScaleFloat(0.7f * anweisungfont.MeasureString(csaTxt[14]).Y)).Contains(new Point(mouse_x, mouse_y)) & clicked)
                    {
                        stop = true;

                    }
                    else if (new Rectangle(xScal(50), yScal(75 + (int)(0.7f * anweisungfont.LineSpacing * 2)), (int)xScaleFloat(0.7f * anweisungfont.MeasureString(csaTxt[15]).X),
                        (int)yScaleFloat(0.7f * anweisungfont.MeasureString(csaTxt[15]).Y)).Contains(new Point(mouse_x, mouse_y)) & clicked)
                    {
                        rueckwaerts = false; stop = false;
                    }

                }
                else
                {
                    // A click on the open keyboard list, which may lie over OK, is the list's: a mouse
                    // press until the button is released, a touch until it is moved away like the others.
                    if (isunicode && cpcombo.Pressed && clicked) { comboclicked = true; }
                    else if (comboclicked && istouch) { comboclicked = false; Mouse.SetPosition(0, 0); mouse_x = 0; mouse_y = 0; }
                    else if (mousestate.LeftButton == ButtonState.Released) { comboclicked = false; }

                    // In touch mode a touch on OK sends the answer at once, while it is not taken
                    // by the open keyboard list.
                    if (ok.Visible && ok.rect.Contains(new Point(mouse_x, mouse_y)) && istouch && !comboclicked)
                    {
                        okpressed = true;
                        Mouse.SetPosition(0, 0);
                    }
                    else if (ok.Visible && ok.rect.Contains(new Point(mouse_x, mouse_y)) && clicked && !comboclicked)
                    {
                        clicked = false;
                        okclicked = true;
                    }
                    else if (okclicked && mousestate.LeftButton == ButtonState.Released)
                    {
                        okclicked = false;
                        okpressed = true;
                    }
                    else if (weiter.Visible && weiter.rect.Contains(new Point(mouse_x, mouse_y)) && clicked)
                    {
                        zuruecksetzen();
                        weiterpressed = false;
                        if (istouch) { Mouse.SetPosition(0, 0); }
                    }
                }
            }
            else
                return EGameState.End;
            return EGameState.Game;
        }

        public void Draw(GameTime gameTime)
        {
            eingabe.Draw(gameTime);
            float scalecoefsmall = yScaleFloat(0.7f);
            float scalecoefverysmall = yScaleFloat(0.5f);
            // Scale for the scrolling SpriteFont text, so that one line spacing is drawn
            // FontLaufHeight reference units tall.
            float scale = yScaleFloat((float)FontLaufHeight / font.LineSpacing);
            graphicsdevice.Clear(new Color(pal[0]));

            // Draw the sprite.
            spriteBatch.Begin();
            if (isasian)
            {
                if (bDX)
                {
                    // The prerendered line is drawn at the right edge, with its origin moved in
                    // proportion to versatz so it slides left, and scaled from its texture width
                    // and FontLaufHeight.
                    spriteBatch.Draw(strLauftextTexture, new Vector2(xRes, (int)(yRes / 2f - strLauftextTextSize.Height / 2)),
                  new Rectangle(0, 0, (int)strLauftextTextSize.Width, (int)strLauftextTextSize.Height), new Color(pal[2]),
                  0, new Vector2(versatz * 1920 / strLauftextTextSize.Width, 0), FontLaufHeight / 40f * yScaleFloat(strLauftextTextSize.Width / 3840), SpriteEffects.None, 0);
                }
                else
                {
                    // Four lines of the stretched Temporect texture frame the box, 10 units away
                    // from the text on each side and scaled with the small text. Math.Max keeps
                    // each line at least one pixel thick.
                    spriteBatch.Draw(TempoTexture, new Rectangle(
          (int)(xRes / 2f - (scalecoefsmall) * (textboxlaenge / 2 + 10)),
          (int)(yRes / 10f - (scalecoefsmall) * 10),
          (int)((scalecoefsmall) * (20 + textboxlaenge)),
          (int)Math.Max((scalecoefsmall) * 1, 1)), new Color(pal[1]));

                    spriteBatch.Draw(TempoTexture, new Rectangle(
                   (int)(xRes / 2f - (scalecoefsmall) * (textboxlaenge / 2 + 10)),
                    (int)(yRes / 10f - (scalecoefsmall) * 10),
                   (int)Math.Max((scalecoefsmall) * 1, 1), (int)((scalecoefsmall) * (20 + textboxhoehe))), new Color(pal[1]));
                    spriteBatch.Draw(TempoTexture, new Rectangle((int)(xRes / 2f + (scalecoefsmall) * (textboxlaenge / 2 + 10)), (int)(yRes / 10f - (scalecoefsmall) * 10),
                    (int)Math.Max((scalecoefsmall) * 1, 1), (int)((scalecoefsmall) * (20 + textboxhoehe))), new Color(pal[1]));
                    spriteBatch.Draw(TempoTexture, new Rectangle(
                     (int)(xRes / 2f - (scalecoefsmall) * (textboxlaenge / 2 + 10)),
                     (int)(yRes / 10f + (scalecoefsmall) * (10 + textboxhoehe)),
                    (int)((scalecoefsmall) * (20 + textboxlaenge)), (int)Math.Max((scalecoefsmall) * 1, 1)), new Color(pal[1]));
                    // In box mode the text is drawn again each frame, showing only the letters
                    // revealed so far. The texture of the frame before is released first.
                    if (strBoxTexture != null) strBoxTexture.Dispose();
                    strBoxTexture = RenderText(csaVorgabe[Fragennummer].Substring(0, gezeigteBuchstaben), 800, 22, 10);
                    spriteBatch.Draw(strBoxTexture,
                    new Vector2((int)(xRes / 2f - (scalecoefsmall) * textboxlaenge / 2), (int)(yRes / 10f)),
                    new Rectangle(0, 0, (int)(textboxlaenge), (int)(textboxhoehe)), new Color(pal[2]), 0, Vector2.Zero, scalecoefsmall, SpriteEffects.None, 0);

                }
            }
            else
            {
                if (bDX)
                {
                    // Position is the right edge and versatz is the origin inside the text, so the
                    // text slides left as versatz grows. When versatz reaches the text width, its
                    // last character has entered the screen, and benoetigt tells how much of the
                    // text has come into view.
                    spriteBatch.DrawString(font, editText(csaVorgabe[Fragennummer]), new Vector2(xposition, yRes / 2f - scale * font.LineSpacing / 2), new Color(pal[2]),
                   0, new Vector2(versatz, 0), scale, SpriteEffects.None, 0);
                }
                else
                {
                    spriteBatch.Draw(TempoTexture, new Rectangle(
           (int)(xRes / 2f - (scalecoefsmall) * (textboxlaenge / 2 + 10)),
           (int)(yRes / 10f - (scalecoefsmall) * 10),
           (int)((scalecoefsmall) * (20 + textboxlaenge)),
           (int)Math.Max((scalecoefsmall) * 1, 1)), new Color(pal[1]));

                    spriteBatch.Draw(TempoTexture, new Rectangle(
                    (int)(xRes / 2f - (scalecoefsmall) * (textboxlaenge / 2 + 10)),
                    (int)(yRes / 10f - (scalecoefsmall) * 10),
                    (int)Math.Max((scalecoefsmall) * 1, 1),
                    (int)((scalecoefsmall) * (20 + textboxhoehe))), new Color(pal[1]));
                    spriteBatch.Draw(TempoTexture, new Rectangle((int)(xRes / 2f + (scalecoefsmall) * (textboxlaenge / 2 + 10)),
                    (int)(yRes / 10f - (scalecoefsmall) * 10),
                    (int)Math.Max((scalecoefsmall) * 1, 1),
                  (int)((scalecoefsmall) * (20 + textboxhoehe))), new Color(pal[1]));
                    spriteBatch.Draw(TempoTexture, new Rectangle(
                    (int)(xRes / 2f - (scalecoefsmall) * (textboxlaenge / 2 + 10)),
                     (int)(yRes / 10f + (scalecoefsmall) * (10 + textboxhoehe)),
                     (int)((scalecoefsmall) * (20 + textboxlaenge)),
                    (int)Math.Max((scalecoefsmall) * 1, 1)), new Color(pal[1]));

                    // Only the letters revealed by Update are drawn, starting at the box's left
                    // edge and top at a tenth of the screen height.
                    spriteBatch.DrawString(anweisungfont, csaVorgabe[Fragennummer].Substring(0, gezeigteBuchstaben), new Vector2(xRes / 2f - (scalecoefsmall) * textboxlaenge / 2, yRes / 10f),
                    new Color(pal[2]),
                    0, Vector2.Zero, scalecoefsmall, SpriteEffects.None, 0);

                }
            }

            if (!showLicence)
            {
                if (isasian)
                {
                    // Rendering is costly, so the texture is rebuilt only when the instruction
                    // text has changed since the last frame that drew it.
                    if (Anweisung != Anweisung_alt)
                    {
                        if (strAnweisungTexture != null) strAnweisungTexture.Dispose();
                        strAnweisungTexture = RenderText(Anweisung);
                        strAnweisungTextSize = TextSize;
                        Anweisung_alt = Anweisung;
                    }
                    spriteBatch.Draw(strAnweisungTexture, new Vector2(graphics.GraphicsDevice.DisplayMode.Width / 2f - (scalecoefsmall) * strAnweisungTextSize.Width / 2,
                    graphics.GraphicsDevice.DisplayMode.Height - (scalecoefsmall) * strAnweisungTextSize.Height * 1.5f),
                    new Rectangle(0, 0, (int)strAnweisungTextSize.Width, (int)strAnweisungTextSize.Height), new Color(pal[1]), 0, Vector2.Zero, scalecoefsmall, SpriteEffects.None, 0);
                }
                else
                {
                    spriteBatch.DrawString(anweisungfont, Anweisung, new Vector2(graphics.GraphicsDevice.DisplayMode.Width / 2f - (scalecoefsmall) * anweisungfont.MeasureString(Anweisung).X / 2,
                     graphics.GraphicsDevice.DisplayMode.Height - (scalecoefsmall) * anweisungfont.LineSpacing * 1.5f), new Color(pal[1]),
                    0, Vector2.Zero, scalecoefsmall, SpriteEffects.None, 0);
                }
            }
            if (BAbbruchbutton)
            {
                // Progress as N/NN in the top right corner, at half scale. It is moved left by
                // yScal(45) instead of yScal(15) when the cancel button takes the corner.
                spriteBatch.DrawString(anweisungfont, N.ToString() + "/" + NN.ToString(), new Vector2(graphics.GraphicsDevice.DisplayMode.Width - (yScal(45) +
                    (int)(scalecoefverysmall * anweisungfont.MeasureString(N.ToString() + "/" + NN.ToString()).X)), yScal(15)),
                new Color(pal[1]),
                0, Vector2.Zero, scalecoefverysmall, SpriteEffects.None, 0);
            }
            else
            {
                spriteBatch.DrawString(anweisungfont, N.ToString() + "/" + NN.ToString(), new Vector2(graphics.GraphicsDevice.DisplayMode.Width - (yScal(15) +
                    (int)(scalecoefverysmall * anweisungfont.MeasureString(N.ToString() + "/" + NN.ToString()).X)), yScal(15)),
                new Color(pal[1]),
            0, Vector2.Zero, scalecoefverysmall, SpriteEffects.None, 0);
            }
            // Feedback shows only after at least one attempt on this question. The right message
            // appears once weiter is visible, and the wrong message while the input is closed.
            if (vn > 0)
            {
                if (richtigeAntwort && weiter.Visible)
                {
                    if (isasian)
                    {
                        spriteBatch.Draw(strRichtigTexture, new Vector2(graphicsdevice.DisplayMode.Width / 2f - (scalecoefsmall) * strRichtigTextSize.Width / 2,
                        graphics.GraphicsDevice.DisplayMode.Height - (scalecoefsmall) * strRichtigTextSize.Height * 2.5f),
                new Rectangle(0, 0, (int)strRichtigTextSize.Width, (int)strRichtigTextSize.Height), new Color(pal[3]), 0, Vector2.Zero, scalecoefsmall, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.DrawString(anweisungfont, strRichtig, new Vector2(graphics.GraphicsDevice.DisplayMode.Width / 2f - (scalecoefsmall) * anweisungfont.MeasureString(strRichtig).X / 2,
                        graphics.GraphicsDevice.DisplayMode.Height - (scalecoefsmall) * anweisungfont.LineSpacing * 2.5f),
                new Color(pal[3]), 0, Vector2.Zero, scalecoefsmall, SpriteEffects.None, 0);
                    }
                }
                else if (richtigeAntwort == false && !eingabe.Visible)
                {
                    if (isasian)
                    {
                        spriteBatch.Draw(strFalschTexture, new Vector2(graphicsdevice.DisplayMode.Width / 2f - (scalecoefsmall) * strFalschTextSize.Width / 2,
                        graphics.GraphicsDevice.DisplayMode.Height - (scalecoefsmall) * strFalschTextSize.Height * 2.5f),
            new Rectangle(0, 0, (int)strFalschTextSize.Width, (int)strFalschTextSize.Height), new Color(pal[4]), 0, Vector2.Zero, scalecoefsmall, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.DrawString(anweisungfont, strFalsch, new Vector2(graphics.GraphicsDevice.DisplayMode.Width / 2f - (scalecoefsmall) * anweisungfont.MeasureString(strFalsch).X / 2,
                         graphics.GraphicsDevice.DisplayMode.Height - (scalecoefsmall) * anweisungfont.LineSpacing * 2.5f),
            new Color(pal[4]), 0, Vector2.Zero, scalecoefsmall, SpriteEffects.None, 0);
                    }
                }
            }
            if (tempo)
            {
                // Marker 4 units wide, centred on tick iSpeed. At speed 7 it spans 567 to 571
                // around the tick at 513 + 56 = 569. The source is an 8 by 8 corner of Temporect.
                spriteBatch.Draw(TempoTexture, new Rectangle(xScal(TempoLeft + iSpeed * 8 - 2), yScal(TempoTop), xScal(4), yScal(8)), new Rectangle(0, 0, 8, 8),
                   new Color(pal[1]), 0, Vector2.Zero, SpriteEffects.None, 0);

                if (isasian)
                {
                    spriteBatch.Draw(strTempoTexture, new Vector2(TempoMid - (int)(yScaleFloat(0.6f * (strTempoTextSize.Width / 2) + 1)), yScal(75)),
                new Rectangle(0, 0, (int)strTempoTextSize.Width, (int)strTempoTextSize.Height), new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(0.6f), SpriteEffects.None, 1f);
                    spriteBatch.Draw(strF2Texture, new Vector2(yScal(50), yScal(75)),
               new Rectangle(0, 0, (int)strF2TextSize.Width, (int)strF2TextSize.Height), new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(0.7f), SpriteEffects.None, 0);
                    spriteBatch.Draw(strF3Texture, new Vector2(yScal(50), yScal(75 + (int)(0.7f * (strF2TextSize.Height)))),
               new Rectangle(0, 0, (int)strF3TextSize.Width, (int)strF3TextSize.Height), new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(0.7f), SpriteEffects.None, 0);
                    spriteBatch.Draw(strF4Texture, new Vector2(yScal(50), yScal(75 + (int)(0.7f * (strF2TextSize.Height + strF3TextSize.Height)))),
               new Rectangle(0, 0, (int)strF4TextSize.Width, (int)strF4TextSize.Height), new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(0.7f), SpriteEffects.None, 0);
                }
                else
                {
                    spriteBatch.DrawString(anweisungfont, TempoText, new Vector2(TempoMid - yScaleFloat(0.6f * (anweisungfont.MeasureString(TempoText).X / 2)), yScal(75)),
                        new Color(pal[1]),
                        0, Vector2.Zero, yScaleFloat(0.6f), SpriteEffects.None, 0);

                    spriteBatch.DrawString(anweisungfont, csaTxt[13], new Vector2(yScal(50), yScal(75)),
                    new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(0.7f), SpriteEffects.None, 0);

                    spriteBatch.DrawString(anweisungfont, csaTxt[14], new Vector2(yScal(50), yScal(75 + (int)(0.7f * anweisungfont.LineSpacing))),
                     new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(0.7f), SpriteEffects.None, 0);

                    spriteBatch.DrawString(anweisungfont, csaTxt[15], new Vector2(yScal(50), yScal(75 + (int)(0.7f * anweisungfont.LineSpacing * 2))),
                    new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(0.7f), SpriteEffects.None, 0);
                }
            }

            if (showLicence)
            {
                // The licence texture is scaled so that its measured width fills the display
                // width, and it is placed two of its heights above the bottom edge.
                spriteBatch.Draw(Lizenztexture, new Vector2(5, graphics.GraphicsDevice.DisplayMode.Height - (int)LizenzTextSize.Height * 2),
            new Rectangle(0, 0, (int)LizenzTextSize.Width + 1, (int)LizenzTextSize.Height + 1), Color.White, 0, Vector2.Zero, graphics.GraphicsDevice.DisplayMode.Width / LizenzTextSize.Width, SpriteEffects.None, 0);

            }

            spriteBatch.End();

        }

        public void Unload(Lauf lauf)
        {
            // Removes every component of lauf, including the controls and gauge lines added by
            // Initialize(Lauf).
            lauf.Components.Clear();
            if (BAbbruchbutton) cancelbutton.Dispose();
            Mouse.SetCursor(MouseCursor.Arrow);
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Must run before Initialize(Lauf); the fonts loaded here measure text there and in
        /// newquestion, and Temporect serves for the box frame and the gauge marker.
        /// </summary>
        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {
            this.graphicsdevice = graphicsdevice;
            spriteBatch = new SpriteBatch(this.graphicsdevice);

            font = content.Load<SpriteFont>(ContentsubDir + "SpriteFont1");

            anweisungfont = content.Load<SpriteFont>(ContentsubDir + "SpriteFont2");
            buttonfont = content.Load<SpriteFont>(ContentsubDir + "ButtonFont");
            if (soundon)
            {
                tusch = content.Load<SoundEffect>(ContentsubDir + "tusch");
                warn = content.Load<SoundEffect>(ContentsubDir + "warn");
            }
            TempoTexture = content.Load<Texture2D>(ContentsubDir + "Temporect");
        }

        /// <summary>
        /// Scores one question. The reached percentage, capped at 100, goes to strEWT and the
        /// running sums. The attempt count goes to strEW, negated unless richtig. For example 37.5
        /// after two right attempts appends "37.500000," and "2,". Invariant culture keeps the
        /// decimal point regardless of the system locale.
        /// </summary>
        private void Berechnung(bool richtig)
        {
            double b = Convert.ToDouble(Math.Min(benoetigt, 100), CultureInfo.InvariantCulture);
            strEWT = strEWT + string.Format(CultureInfo.InvariantCulture, "{0:F6},", b);

            int vnSigned = vn;
            if (!richtig) { vnSigned = -vn; }
            strEW = strEW + string.Format(CultureInfo.InvariantCulture, "{0:D},", vnSigned);
            
            strEWno = strEWno + string.Format(CultureInfo.InvariantCulture, "{0:F6},", z[N]);

            Ncancel = N;

            ts = ts + b;

            t2 = t2 + b;
            // At the midpoint the first-half average and error count are frozen and t2 starts
            // again. With n1 5, ts 200 and fe 2 of NN 10 this gives z1 = 40 and awh1 = 100 - 40 -
            // 2 = 58.
            if (N == n1)
            {
                z1 = (float)(ts / (float)N);
                feh1 = fe;
                awh1 = (float)(100 - ts / (float)N - (float)fe * 10 / NN);
                t2 = 0;

            }

            if (N == NN)
                Endabrechnung();
        }
        /// <summary>
        /// Second-half and overall values. With NN 10, n1 5, t2 250, ts 450, fe 5 and feh1 2, it
        /// gives z2 = 50, awh2 = 100 - 50 - 3 = 47, ts = 45 and aw = 100 - 45 - 5 = 50. Each wrong
        /// answer costs 10 / NN points.
        /// </summary>
        private void Endabrechnung()
        {
            awh2 = (float)(100 - t2 / (float)(NN - n1) - (float)((fe - feh1) * 10) / NN);

            z2 = (float)(t2 / (NN - n1));
            ts = ts / NN;
            aw = (float)(100 - ts - (float)(fe * 10) / NN);
            iss = (int)cf.fntonum("b011100000111");
        }

        /// <summary>
        /// Returns the state that ends the round early, with cancel recorded for the caller.
        /// </summary>
        private EGameState Abbruch()
        {
            bCancel = true;
            return EGameState.Result;
        }


        /// <summary>
        /// Draws the text in white with GDI+ onto a bitmap width wide and two font sizes high per
        /// line, then loads it as a texture through a PNG stream, so the colour given to Draw tints
        /// it. TextSize is set as a side effect and read by callers right after the call. The
        /// caller owns the returned texture and disposes it when replacing it.
        /// </summary>
        private Texture2D RenderText(String Text, int width = 1280, int fontsize = 22, int lines = 1)
        {
            MemoryStream memoryStream = new System.IO.MemoryStream(16 * 1024);
            System.Drawing.Font font = new System.Drawing.Font("Arial Unicode MS", fontsize, FontStyle.Regular);
            System.Drawing.Bitmap b = new System.Drawing.Bitmap(width, fontsize * 2 * lines);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b);
            g.DrawString(Text, font, Brushes.White, 0, 0, StringFormat.GenericTypographic);
            TextSize = g.MeasureString(Text, font);
            b.Save(memoryStream, ImageFormat.Png);

            // The stream's position stays at the end after Save, so it is rewound first.
            memoryStream.Position = 0;
            Texture2D newTexture = Texture2D.FromStream(graphicsdevice, memoryStream);
            b.Dispose();
            g.Dispose();
            font.Dispose();
            memoryStream.Dispose();
            return newTexture;
        }

        /// <summary>
        /// Each call moves the speed by one level and stops at 1 or at maxSpeed, so repeated input
        /// cannot push it out of range.
        /// </summary>
        private void increaseSpeed() { if (iSpeed < maxSpeed) iSpeed = iSpeed + 1; }
        private void decreaseSpeed() { if (iSpeed > 1) iSpeed = iSpeed - 1; }

        /// <summary>
        /// Sets up the first question and clears the result lists and counters. newquestion is
        /// called here with N = 1, so n matches and Update does not call it again. With NN 7 the
        /// midpoint n1 is 3.
        /// </summary>
        private void ersteFrageInit()
        {
            vn = 0;
            Ncancel = 0;
            N = 1;

            Fragennummer = (int)(z[N] - von - nz);
            strEW = "";
            strEWT = "";
            strEWno = "";
            rclicked = false;
            Anweisung = csaTxt[1];
            newquestion(Fragennummer);
            n1 = NN / 2;
            ts = 0;
            fe = 0;
            nr = 0;
            benoetigt = 0;
        }

        /// <summary>
        /// Moves on to the next question and restores forward, moving, answerable state. The next
        /// Update calls newquestion because n no longer equals N, or returns End when N has passed
        /// NN.
        /// </summary>
        private void zuruecksetzen()
        {
            stop = false;
            rueckwaerts = false;
            Anweisung = csaTxt[1];
            benoetigt = 0f;
            bSpacebarEnabled = true;
            eingeben = false;
            eingabe.Visible = false;
            N = N + 1;
            versatz = 0;
            vn = 0;
            weiter.Visible = false;
            stop = false;
            clicked = false;
            gezeigteBuchstaben = 0;
        }

    }
}
