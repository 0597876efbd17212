/*
 * Runs a timed, screen-based task on XNA, set up from a command line, a settings file, a
 * language-specific text file, palettes, a variant file and a licence file. The constructor and
 * Initialize read all inputs in a fixed order and copy the values onto the Intro, Trial,
 * AfterTrial, Game, End and Result components. Non-Asian screens get plain strings, while Korean
 * and Japanese labels are rendered into textures with GDI+. The GameState setter is the single
 * switch point: it unloads the outgoing component, initializes the incoming one and updates the
 * flag words reported later. Update and Draw forward each frame to the component of the current
 * state, and readResults gathers everything into the Result component.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using garralor;
using System.Globalization;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;



namespace Akkord
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Akkord : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Created in the constructor and handed to every component that draws, so all of them
        /// share one device manager.
        /// </summary>
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Shared reader reused by ReadEdatei, ReadVAR, WriteVar and ReadInstrWav; each of them
        /// closes it before returning normally.
        /// </summary>
        StreamReader file;
        /// <summary>
        /// Backing field of GameState; Update and Draw switch on it to pick the active component.
        /// </summary>
        EGameState gameState;
        /// <summary>
        /// Passed to the End component as its sound flag.
        /// </summary>
        bool mitSound = false;

        CommonFunctions cf = new CommonFunctions();

        /// <summary>
        /// Screen components, one per EGameState value; only one is updated and drawn at a time.
        /// </summary>
        Intro intro;
        Trial trial;
        AfterTrial aftertrial;
        Game game;
        End end;
        Result result;
        Nothing nothing;

        /// <summary>
        /// Raw command line kept until ReadCommandline parses it.
        /// </summary>
        string commandline;

        /// <summary>
        /// Lowercased language code from csaPath[15]; it names the language subfolder, and "kr" or
        /// "jp" switches on texture-rendered text.
        /// </summary>
        String language;
        /// <summary>
        /// Index of the last text line read before the "**" marker in the Edatei; field 11 of the
        /// selected row is added to it to find the colour line.
        /// </summary>
        int lasttxt;
        /// <summary>
        /// First field of the selected Edatei row; bit 2 aborts straight to the result screen and
        /// bit 3 decides bForward.
        /// </summary>
        int kart; 

        /// <summary>
        /// Up to 21 text lines from the Edatei; entries 0 to 10 are the labels handed to the
        /// screens.
        /// </summary>
        readonly string[] csaText = new string[50];
        /// <summary>
        /// Replaced by the array from CVOR. Index 0 holds the charset, palette and licence folder,
        /// 1 the language root, 9 the data folder and 15 the language code.
        /// </summary>
        string[] csaPath = new string[16];
        /// <summary>
        /// Filled by AdditionalInstructionLines at indexes 1 and 2; index 1 is appended to the
        /// instruction text.
        /// </summary>
        readonly string[] csaInstructionLine = new string[50];
        /// <summary>
        /// Cancel keys derived from vscan and vtast in the constructor and copied onto Trial and
        /// Game.
        /// </summary>
        public Keys Abbruchtast1 { get; set; }
        public Keys Abbruchtast2 { get; set; }

        /// <summary>
        /// help and kadap keep -999 and are reported to Result as they are.
        /// </summary>
        int help=-999;
        int kadap=-999;
        /// <summary>
        /// Reset to 10 in Initialize before it reaches Result.
        /// </summary>
        int kgw=8;
        /// <summary>
        /// Overwritten in Initialize with the value of "b11" before it is reported.
        /// </summary>
        int vty=3;
        /// <summary>
        /// Replaced by field 7 of the Edatei row and passed to Game as SortenProdukte.
        /// </summary>
        int v1=-30000;

        /// <summary>
        /// z1 and z2 keep -99999 in this class; z3 is read from field 1 of the Edatei row and also
        /// given to Game truncated to an int.
        /// </summary>
        float z1=-99999;
        float z2=-99999;
        float z3=-99999;

        string strLicence;
        Texture2D Lizenztexture;
        SizeF Lizenztexturesize;
        /// <summary>
        /// Reference layout of 640 by 480 handed to components as RefRes alongside the real
        /// resolution.
        /// </summary>
        static int xRes_ref = 640;
        static int yRes_ref = 480;

        /// <summary>
        /// Gets the currently used Device Resolution
        /// </summary>
        public Vector2 resolution;
        /// <summary>
        /// Back buffer size chosen in Initialize, either from CVOR or from the display mode.
        /// </summary>
        int height;
        int width;
        double ratio;
        public Vector2 refresolution;

        bool bvalidLicence=false;
        /// <summary>
        /// True for the "kr" and "jp" languages; components then use the pre-rendered textures.
        /// </summary>
        bool isasian=false;

        public string ContentsubDir
        {
            // The separator follows the platform, so on Windows this is "akkord\".
            get { return "akkord" + System.IO.Path.DirectorySeparatorChar; }
        }
        /// <summary>
        /// bOffer and bProbe mean a practice run is offered, and bVariante means the variant is
        /// picked in the trial screen. All three are set in the constructor and cleared once the
        /// AfterTrial screen is left.
        /// </summary>
        bool bOffer=false;
        bool bVariante=false;
        bool bProbe=false;
        bool bCancel=false;
        bool bAbbruchbutton=false;
        bool bInstrunochmal=false;
        bool bInstrusprechen=false;

        /// <summary>
        /// True only when the Edatei exists solely as a .txt file in UTF-16 little-endian; then
        /// Codepage is -1 and readers detect the encoding themselves, otherwise code page 850 is
        /// used.
        /// </summary>
        public bool isUnicode { get; set; }
        public int Codepage { get; set; }

        /// <summary>
        /// Result file name, joined to the data folder csaPath[9] in readResults.
        /// </summary>
        string strRdat = "R.DAT";
        /// <summary>
        /// Language folder, csaPath[1] plus the language code plus a separator; PRB and the Edatei
        /// are read from here.
        /// </summary>
        string strInn;
        /// <summary>
        /// Written by every RenderAsianText call, so each caller has to read it right after its own
        /// call, before the next render overwrites it.
        /// </summary>
        SizeF TextSize;

        /// <summary>
        /// Values copied from CVOR; xRes or yRes of -1 means the current display mode is used.
        /// </summary>
        int xRes;
        int yRes;
        int khar;
        int iMchoiTimerInterval;
        int tavs;
        int kmod;
        int kout;
        int nBitPPixelDX;
        int kva;
        int kfmod;
        double t1;
        int vscan;
        int vtast;
        string strGXXTriple;
        string strWavPfadUser;

        bool bForward = false;

        /// <summary>
        /// strProzess is the process folder handed to CVOR, and strEdatei the text file name inside
        /// the language folder.
        /// </summary>
        string strProzess;
        string strEdatei;
        /// <summary>
        /// k and ksc give the one-based VAR position (k - 1) * 20 + ksc; ksc also chooses which row
        /// block of the Edatei is read.
        /// </summary>
        int k;
        int ksc;
        int maus;
        /// <summary>
        /// Starts as given on the command line; Initialize uses it once for totaltime and then
        /// replaces it with 11 or 41.
        /// </summary>
        int nn;
        int nprob;

        int charset;
        string strMainFont;

        string strPrb;
        string strPrbw;
        string strPrbe;
        string strJa;
        string strNein;
        string strRichtig;
        string strFalsch;
        string strWelvar;
        string strBW;
        string strWeiterCaption;
        string strWeiterKeys;
        string strInstruct;
        string strInochmal;
        string strStarteUeb;
        string strOK;
        string strEnter;

        private string ja1;
        private string nein1;

        Vector3[] pal64;    // Array of 64 Vector3's representing the 64 colors
        Vector3[] pal16;    // Array of 16 Vector3's representing the 16 colors

        /// <summary>
        /// The 16 colours in use, each taken from pal64 at the index in Color; entries 0, 1 and 2
        /// become background, text and frame colours.
        /// </summary>
        Vector3[] pal = new Vector3[16];
        /// <summary>
        /// Palette indexes read from the colour line of the Edatei.
        /// </summary>
        int[] Color = new int[16];

        int nVarianten;
        float BaseIncr;
        float DeltaIncr;
        string strBmp;
        int g;

        /// <summary>
        /// Starts as "V" and becomes the variant letter each time WriteVar runs; reported to
        /// Result.
        /// </summary>
        string strKkv;
        int varnumber;
        string strInstrWav;
        /// <summary>
        /// kabot and kused are flag words that collect bits during the run and are reported to
        /// Result.
        /// </summary>
        int kabot;
        int kused;
        int kfb;

        /// <summary>
        /// At least 60; divided into nn - 1 equal intervals of length t2.
        /// </summary>
        float totaltime;
        double t2;

        public bool isTouch { get; set; }

        /// <summary>
        /// Gets whether the instruction is spoken
        /// </summary>
        public bool SpeakInstru 
        { 
            get {return bInstrusprechen;} 
        }

        /// <summary>
        /// Checks whether the Edatei is a Unicode text file
        /// </summary>
        /// <returns>true if the Edatei is Unicode encoded</returns>
        public bool testUnicode()
        {
            // A file found under its plain name counts as non-Unicode. If only the .txt form
            // exists it must be UTF-16 little-endian, whose EncodingName is "Unicode", or an
            // exception is thrown, and if neither file exists another is thrown.
            if (System.IO.File.Exists(strInn + strEdatei) == false && System.IO.File.Exists(strInn + strEdatei + ".txt"))
            {
                System.IO.StreamReader f = new System.IO.StreamReader(strInn + strEdatei + ".txt");
                // StreamReader only detects the encoding from the byte order mark after a first
                // read, so CurrentEncoding is checked after this call.
                f.Read();

                if (f.CurrentEncoding.EncodingName == "Unicode")
                {
                    f.Close();
                    return true;
                }
                else 
                {
                    f.Close();
                    throw new Exception("wrong encoding in Efile");
                }
            }
            else if (System.IO.File.Exists(strInn + strEdatei) == true)
            {
                return false;
            }
            else { throw new Exception("Edatei not found."); }
        }

        /// <summary>
        /// Gets TrialVariante
        /// </summary>
        public static int TrialVariante
        {
            // Zero-based chosen variant, or -1 when the user picks it in the trial screen;
            // WriteVar stores it as a letter, 0 as 'A'.
            get;
            set;
        }

        /// <summary>
        /// Builds the components and reads every file needed before the graphics device exists; the
        /// order of the reads matters because each step uses fields set by the steps before it.
        /// </summary>
        public Akkord(String commandline)
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            this.commandline = commandline;

            intro = new Intro(graphics);
            trial = new Trial(graphics);
            aftertrial = new AfterTrial(graphics);
            game = new Game(graphics);
            end = new End(graphics);
            result = new Result();
            nothing = new Nothing();

            // The command line supplies strProzess for CVOR, and CVOR supplies csaPath, tavs,
            // khar, kmod, kva, vscan and vtast used below.
            ReadCommandline();
            ReadCVOR();

            isTouch = cf.fnisbit(tavs, 2);
            
            language = csaPath[15].ToLower();
            strInn = csaPath[1] + language + System.IO.Path.DirectorySeparatorChar;

            // Must come before ReadCharset, ReadPRB and ReadEdatei, which read with the Codepage
            // chosen here.
            isUnicode = testUnicode();
            if (isUnicode) { Codepage = -1; }
            else { Codepage = 850; }

            // Only vscan values 8 and 4 map to a key; any other value leaves the first cancel key
            // unset.
            if (vscan == 8) { Abbruchtast1 = Keys.LeftAlt; }
            else if (vscan == 4) { Abbruchtast1 = Keys.LeftControl; }
            else { Abbruchtast1 = Keys.None; }

            // Only these five vtast values map to a key; any other value gives Keys.None.
            if (vtast == 14) { Abbruchtast2 = Keys.Back; }
            else if (vtast == 16) { Abbruchtast2 = Keys.Q; }
            else if (vtast == 45) { Abbruchtast2 = Keys.X; }
            else if (vtast == 46) { Abbruchtast2 = Keys.C; }
            else if (vtast == 83) { Abbruchtast2 = Keys.Delete; }
            else { Abbruchtast2 = Keys.None; }

            if (cf.fnisbit(khar, 11)) { bAbbruchbutton = true; }
            else { bAbbruchbutton = false; }

            ReadCharset();
            // Built again from csaPath[1] and the language before ReadPRB reads from that folder.
            strInn = csaPath[1] + language + System.IO.Path.DirectorySeparatorChar;
            ReadPRB();

            // Both reads must precede the loop: Read_PAL64 fills pal64 and ReadEdatei fills Color,
            // and every Color entry must be a valid index into pal64.
            Read_PAL64();
            ReadEdatei();

            for (int i = 0; i < Color.Length; i++)
            {
                pal[i] = pal64[Color[i]];
            }

            strKkv = "V";

            // Bit 0 of tavs lets the instruction be repeated after the practice run; without it
            // the flag keeps its default false.
            if (cf.fnisbit(tavs, 0))
            {
                bInstrunochmal = true;
            }

            if (cf.fnisbit(tavs, 1))
            {
                bInstrusprechen = true;
            }
            else { bInstrusprechen = false; }

            strInstrWav = "Instrwav";
            // The short code from ReadInstrWav is prefixed with "akk" to form the trial's sound
            // path.
            trial.PathToInstruwav = "akk" + ReadInstrWav();
            // A practice run is offered only when nprob is non-zero and bit 4 of kmod is set;
            // either failing condition clears bProbe and bOffer.
            bProbe = true;
            bOffer = true;
            bVariante = true;
            if (Convert.ToInt16(nprob) == 0) { bProbe = false; bOffer = false; }
            else if (cf.fnisbit(kmod, 4)) { }
            else { bProbe = false; bOffer = false; };

            if (bProbe == true) { kabot |= (int)cf.fntonum("b10000"); }

            // g comes from field 6 of the Edatei row, so ReadEdatei must already have run.
            nVarianten = g;
            // CheckVariant returns 99 when the user has to choose among several variants; any
            // other value is one-based, so 2 gives TrialVariante 1.
            varnumber = CheckVariant();
            if (varnumber == 99)
            {
                bVariante = true;
                TrialVariante = -1;
            }
            else
            {
                TrialVariante = varnumber - 1;
                bVariante = false;
            }

            // This takes up to two characters after "prod" and drops a trailing dot. For example,
            // "prod7.bmp" gives "7" and "Prod12.bmp" gives "12". The index is taken on the
            // lowercased string.
            game.ProduktBMP = strBmp.ToLower().Substring(strBmp.ToLower().IndexOf("prod") + 4, 2).TrimEnd('.');

            
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // A height or width of -1 from CVOR falls back to the current display mode.
            if (yRes == -1) { height = graphics.GraphicsDevice.DisplayMode.Height; }
            else { height = yRes; }
            if (xRes == -1) { width = graphics.GraphicsDevice.DisplayMode.Width; }
            else { width = xRes; }

            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
            
            ratio = graphics.GraphicsDevice.Adapter.CurrentDisplayMode.AspectRatio;


            bCancel = false;

            // Bit 2 of kart shows a message box and goes straight to the result screen with
            // bCancel set, skipping the rest of Initialize.
            if (cf.fnisbit(kart, 2))
            {
                MessageBox((IntPtr)0, "Variante mit Bitmaps existiert nicht.", "Akkord", 0);
                readResults();
                bCancel = true;
                GameState = EGameState.Result;
                return;
            }

            if (cf.fnisbit(kart, 3))
            {
                bForward = false;
            }
            else { bForward = true; }

            // For example, nn = 10 gives max(60, 50) = 60 and nn = 80 gives 400.
            totaltime = Math.Max(60, nn * 5);
            kgw = 10;
            kfb = (int)(kfmod | cf.fntonum("b11") << 9);
            kfb = (int)(kfb | cf.fntonum("b11111") << 2);
            kabot = (int)(kabot | cf.fntonum("b10000000"));
            vty = (int)cf.fntonum("b11");

            // nn now counts interval boundaries: 60 seconds of totaltime give nn = 11 and t2 = 6,
            // and 400 give nn = 41 and t2 = 10.
            if (totaltime < 300) { nn = 11; }
            else { nn = 41; }

            t2 = totaltime / (nn - 1);
            // nprob is converted to a number of intervals. For example, nprob = 3 with t2 = 15
            // gives 1 + 15 / 15 = 2. It is at least 2, one interval, so that nprob = 1 with t2 = 6
            // still gives a practice run. A value of 0 is left unchanged.
            if (Convert.ToBoolean(nprob)) { nprob = Math.Max(2, (int)(1 + (nprob * 5) / t2)); }

            // Holds the heading, the instruction body with the extra line, and the practice-run
            // start and end texts.
            string[] instruSegments = new string[4];

            // One 22-point font is used for every texture rendered below, including the licence
            // line.
            Font font1 = new System.Drawing.Font("Arial Unicode MS", 22, FontStyle.Regular);

            if (language == "kr" || language == "jp")
            { isasian = true; }
            else isasian = false;

            Instruction Instru = new Instruction(csaPath[9], Codepage);
            // Must follow the totaltime calculation, because the extra line has totaltime put in
            // place of each "/".
            AdditionalInstructionLines();
            instruSegments[0] = Instru.Ueberschrift;
            instruSegments[1] = Instru.InstruText + "\n";
            instruSegments[1] += csaInstructionLine[1];
            instruSegments[2] = strPrbw;
            instruSegments[3] = strPrbe;

            // For Korean and Japanese, every label is drawn into its own texture and its measured
            // size is stored next to it. Each size assignment has to stay right after its render
            // call, because TextSize is shared.
            if (isasian)
            {
                trial.Ueberschrifttexture = RenderAsianText(instruSegments[0], new Size(1280, 50), font1, Brushes.Black);
                trial.UeberschriftTextSize = this.TextSize;
                trial.Weitertexture = RenderAsianText(strWeiterCaption, new Size(200, 100), font1, Brushes.Black);
                trial.WeiterTextSize = this.TextSize;
                trial.Instrutexture = RenderAsianText(instruSegments[1], new Size(1280, 500), font1, Brushes.Black);
                trial.InstruTextSize = this.TextSize;
                trial.Trialtexture = RenderAsianText(instruSegments[2], new Size(1280, 50), font1, Brushes.Black);
                trial.TrialTextSize = this.TextSize;
                trial.Variantentexture = RenderAsianText(strWelvar, new Size(1280, 50), font1, Brushes.Black);
                trial.VariantenTextSize = this.TextSize;

                aftertrial.ATrialtexture = RenderAsianText(instruSegments[3], new Size(1280, 80), font1, Brushes.LightGray);
                aftertrial.ATrialTextSize = this.TextSize;
                aftertrial.strStueckproduziertTexture = RenderAsianText(csaText[5], new Size(400, 100), font1, Brushes.White);
                aftertrial.strStueckproduziertTextSize = TextSize;
                aftertrial.strAussortiertTexture = RenderAsianText(csaText[6], new Size(400, 100), font1, Brushes.White);
                aftertrial.strAussortiertTextSize = TextSize;
                aftertrial.strfaelschlichTexture = RenderAsianText(csaText[7], new Size(400, 100), font1, Brushes.White);
                aftertrial.strfaelschlichTextSize = TextSize;
                aftertrial.straufBandbelassenTexture = RenderAsianText(csaText[8], new Size(400, 100), font1, Brushes.White);
                aftertrial.straufBandbelassenTextSize = TextSize;
                aftertrial.strdavonfaelschlichTexture = RenderAsianText(csaText[9], new Size(400, 100), font1, Brushes.White);
                aftertrial.strdavonfaelschlichTextSize = TextSize;

                intro.texture = RenderAsianText(strPrb, new Size(200, 100), font1, Brushes.Black);
                intro.TextSize = this.TextSize;

                game.strProbelaufTexture = RenderAsianText(strPrb, new Size(200, 100), font1, Brushes.White);
                game.strProbelaufTextSize = this.TextSize;
                // The tempo label is framed by the left and right arrow characters U+2190 and
                // U+2192.
                game.strTempoTexture = RenderAsianText(((char)(Convert.ToInt32("0x2190", 16))).ToString() + " " + csaText[2] + " " + ((char)(Convert.ToInt32("0x2192", 16))).ToString(), new Size(200, 100), font1, Brushes.White);
                game.strTempoTextSize = this.TextSize;
                game.strKontrolleTexture = RenderAsianText(csaText[0], new Size(200, 100), font1, Brushes.White);
                game.strKontrolleTextSize = this.TextSize;
                game.strMusterOKTexture = RenderAsianText(csaText[1], new Size(200, 100), font1, Brushes.White);
                game.strMusterOKTextSize = this.TextSize;
                game.strAussortierenTexture = RenderAsianText(csaText[3], new Size(200, 100), font1, Brushes.White);
                game.strAussortierenTextSize = this.TextSize;
                game.strEndederSchichtTexture = RenderAsianText(csaText[4], new Size(1280, 50), font1, Brushes.White);
                game.strEndederSchichtTextSize = this.TextSize;
                game.strStueckproduziertTexture = RenderAsianText(csaText[5], new Size(400, 100), font1, Brushes.White);
                game.strStueckproduziertTextSize = this.TextSize;
                game.strAussoriertTexture = RenderAsianText(csaText[6], new Size(400, 100), font1, Brushes.White);
                game.strAussortiertTextSize = this.TextSize;
                game.strfaelschlichTexture = RenderAsianText(csaText[7], new Size(400, 100), font1, Brushes.White);
                game.strfaelschlichTextSize = this.TextSize;
                game.straufBandbelassenTexture = RenderAsianText(csaText[8], new Size(400, 100), font1, Brushes.White);
                game.straufBandbelassenTextSize = this.TextSize;
                game.strdavonfaelschlichTexture = RenderAsianText(csaText[9], new Size(400, 100), font1, Brushes.White);
                game.strdavonfaelschlichTextSize = this.TextSize;
                game.strIhreSchichtdauertTexture = RenderAsianText(csaText[10], new Size(1280, 50), font1, Brushes.White);
                game.strIhreSchichtdauertTextSize = this.TextSize;

                end.strStueckproduziertTexture = RenderAsianText(csaText[5], new Size(400, 100), font1, Brushes.White);
                end.strStueckproduziertTextSize = TextSize;
                end.strAussortiertTexture = RenderAsianText(csaText[6], new Size(400, 100), font1, Brushes.White);
                end.strAussortiertTextSize = TextSize;
                end.strfaelschlichTexture = RenderAsianText(csaText[7], new Size(400, 100), font1, Brushes.White);
                end.strfaelschlichTextSize = TextSize;
                end.straufBandbelassenTexture = RenderAsianText(csaText[8], new Size(400, 100), font1, Brushes.White);
                end.straufBandbelassenTextSize = TextSize;
                end.strdavonfaelschlichTexture = RenderAsianText(csaText[9], new Size(400, 100), font1, Brushes.White);
                end.strdavonfaelschlichTextSize = TextSize;
                end.Schichtendetexture = RenderAsianText(csaText[4], new Size(1280, 50), font1, Brushes.White);
                end.SchichtendeTextSize = this.TextSize;
                end.Weitertexture = RenderAsianText(strWeiterCaption, new Size(200, 100), font1, Brushes.Black);
                end.WeiterTextSize = this.TextSize;
            }

            //Licence texture

            strLicence = ReadCustomer();
            // The first render, 1280 by 50, only measures the licence text; the second redraws it
            // on a bitmap one pixel larger than that size, so the texture fits the text.
            Lizenztexture = RenderAsianText(strLicence, new Size(1280, 50), font1, Brushes.DimGray);
            Lizenztexturesize = TextSize;
            Lizenztexture = RenderAsianText(strLicence, new Size((int)Lizenztexturesize.Width + 1, (int)Lizenztexturesize.Height + 1), font1, Brushes.DimGray);
            Lizenztexturesize = TextSize;
            // The same texture object is shared by Trial, AfterTrial, Game and End.
            trial.Lizenztexture = Lizenztexture;
            trial.LizenzTextSize = this.Lizenztexturesize;
            aftertrial.Lizenztexture = Lizenztexture;
            aftertrial.LizenzTextSize = this.Lizenztexturesize;
            game.Lizenztexture = Lizenztexture;
            game.LizenzTextSize = this.Lizenztexturesize;
            end.Lizenztexture = Lizenztexture;
            end.LizenzTextSize = this.Lizenztexturesize;

            // Resolution

            resolution.X = width;
            resolution.Y = height;

            refresolution.X = xRes_ref;
            refresolution.Y = yRes_ref;

            // Set values for the components

            trial.BAbbruchbutton = bAbbruchbutton;
            trial.Abbruchtast1 = Abbruchtast1;
            trial.Abbruchtast2 = Abbruchtast2;
            trial.Res = resolution;
            trial.RefRes = refresolution;
            trial.ContentsubDir = ContentsubDir;
            trial.language = language;
            trial.Codepage = Codepage;
            trial.isasian = isasian;
            trial.Strja = strJa;
            trial.Strnein = strNein;
            trial.Strwelvar = strWelvar;
            trial.InstruUeberschrift = instruSegments[0];
            trial.InstruText = instruSegments[1];
            trial.TrialRun = instruSegments[2];
            trial.NVarianten = nVarianten;
            trial.WeiterText = strWeiterCaption;
            trial.istouch = isTouch;

            game.isasian = isasian;
            game.StrProbelauf = strPrb;
            game.StrKontrolle = csaText[0];
            game.StrMusterOK = csaText[1];
            game.StrTempo = csaText[2];
            game.StrAussortieren = csaText[3];
            game.StrEndeDerSchicht = csaText[4];
            game.StrStueckProduziert = csaText[5];
            game.StrAussortiert = csaText[6];
            game.Strfaelschlich = csaText[7];
            game.StraufBandBelassen = csaText[8];
            game.Strdavonfaelschlich = csaText[9];
            game.StrIhreSchichtdauert = csaText[10];
            game.XRes = width;
            game.YRes = height;
            game.RefRes = refresolution;
            // t1 is divided by 1000 and truncated, so 2500 becomes 2.
            game.t1 = (int)(t1 / 1000);
            game.BAbbruchbutton = bAbbruchbutton;
            game.Abbruchtast1 = Abbruchtast1;
            game.Abbruchtast2 = Abbruchtast2;
            game.SetPal(pal);
            game.NN = nn;
            game.NProb = nprob;
            game.t2 = t2;
            game.totaltime = totaltime;
            game.SortenProdukte = v1;
            game.AnzahlVarianten = g;
            // The cast truncates, so a z3 of 2.7 becomes 2.
            game.FehlerProdukte = (int)z3;
            game.BaseIncr = BaseIncr;
            game.DeltaIncr = DeltaIncr;
            game.bForward = bForward;
            game.ContentsubDir = ContentsubDir;
            game.language = language;
            game.istouch = isTouch;

            bCancel = false;

            intro.StrProbelauf = strPrb;
            intro.ContentsubDir = ContentsubDir;
            intro.isasian = isasian;
            aftertrial.Res = resolution;
            aftertrial.RefRes = refresolution;
            // Dividing by 255 scales each colour component, so 255 becomes 1.
            aftertrial.Hintergrundfarbe = pal[0] / 255;
            aftertrial.Schriftfarbe = pal[1] / 255;
            aftertrial.Rahmenfarbe = pal[2] / 255;
            aftertrial.Strnochmal = strInochmal;
            aftertrial.StrstarteUeb = strStarteUeb;
            aftertrial.Prbe = strPrbe;
            aftertrial.BInstrunochmal = bInstrunochmal;

            aftertrial.ContentsubDir = ContentsubDir;
            aftertrial.language = language;
            aftertrial.isasian = isasian;
            aftertrial.StrStueckProduziert = csaText[5];
            aftertrial.StrAussortiert = csaText[6];
            aftertrial.Strfaelschlich = csaText[7];
            aftertrial.StraufBandBelassen = csaText[8];
            aftertrial.Strdavonfaelschlich = csaText[9];
            aftertrial.WeiterText = strWeiterCaption;
            aftertrial.istouch = isTouch;

            
            end.ContentsubDir = ContentsubDir;
            end.StrSchichtende = csaText[4];
            end.Res = resolution;
            end.RefRes = refresolution;
            end.bSound = mitSound;
            end.Hintergrundfarbe = pal[0] / 255;
            end.Schriftfarbe = pal[1] / 255;
            end.Rahmenfarbe = pal[2] / 255;
            end.StrStueckProduziert = csaText[5];
            end.StrAussortiert = csaText[6];
            end.Strfaelschlich = csaText[7];
            end.StraufBandBelassen = csaText[8];
            end.Strdavonfaelschlich = csaText[9];
            end.WeiterText = strWeiterCaption;
            end.language = language;
            end.istouch = isTouch;
            end.isasian = isasian;
            // The setter first unloads the component for the current value of gameState and then
            // initializes Trial. This happens before base.Initialize, from which XNA calls
            // LoadContent.
            graphics.ApplyChanges();
            graphics.ToggleFullScreen();
            GameState = EGameState.Trial;
            
            // Game starten
            base.Initialize();

        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Every component except Nothing loads through the shared content manager and the
            // game's graphics device.
            intro.LoadContent(Content, GraphicsDevice);
            trial.LoadContent(Content, GraphicsDevice);
            aftertrial.LoadContent(Content, GraphicsDevice);
            game.LoadContent(Content, GraphicsDevice);
            end.LoadContent(Content, GraphicsDevice);
            result.LoadContent(Content, GraphicsDevice);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();

            // Each component's Update returns the state it wants next; the setter runs only when
            // that state differs from the current one.
            EGameState newState;

            switch (gameState)
            {
                case EGameState.Intro:
                    {
                        newState = intro.Update(gameTime);
                        if (newState != EGameState.Intro) GameState = newState;
                    }
                    break;


                case EGameState.Trial:
                    {
                        newState = trial.Update(gameTime);
                        if (newState != EGameState.Trial)
                        {
                            // The practice-run choice and cancel flag made in the trial screen are
                            // copied before leaving it, so the Game and Result screens see them.
                            bProbe = trial.Probelauf;
                            bCancel = trial.BCanceled;
                            GameState = newState;
                        }
                    }
                    break;

                case EGameState.AfterTrial:
                    {
                        newState = aftertrial.Update(gameTime);
                        if (newState != EGameState.AfterTrial)
                        {
                            // If the instruction was repeated, a bit is added to kused. All
                            // practice and variant flags are then cleared, so the next Game run is
                            // the real one.
                            if (aftertrial.Instru) kused = (int)(kused | cf.fntonum("b1000000000"));
                            bProbe = false; bOffer = false; bVariante = false;
                            // A cancel from here on reports no interval of the practice run.
                            game.Ncancel = 0;
                            GameState = newState;
                        }
                    }
                    break;

                case EGameState.Game:
                    {
                        newState = game.Update(gameTime);
                        if (newState != EGameState.Game)
                        {
                            // Game reports its cancel flag, which the Result screen later receives
                            // through result.Initialize.
                            bCancel = game.BCancel;
                            GameState = newState;
                        }
                    }
                    break;

                case EGameState.End:
                    {
                        newState = end.Update(gameTime);
                        if (newState != EGameState.End)
                        {
                            GameState = newState;
                        }
                    }
                    break;

                case EGameState.Result:
                    {
                        newState = result.Update(gameTime);
                        if (newState != EGameState.Result)
                        {
                            GameState = newState;
                        }
                    }
                    break;

                // Entering Nothing already calls Exit in the setter, so there is nothing left to
                // update.
                case EGameState.Nothing:
                    {
                    }
                    break;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The screen is cleared to black each frame before the active component draws.
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

            switch (gameState)
            {
                case EGameState.Trial:
                    {
                        trial.Draw(gameTime);
                    }
                    break;

                case EGameState.AfterTrial:
                    {
                        aftertrial.Draw(gameTime);
                    }
                    break;

                case EGameState.Intro:
                    {
                        intro.Draw(gameTime);
                    }
                    break;

                case EGameState.Game:
                    {
                        game.Draw(gameTime);
                    }
                    break;

                case EGameState.End:
                    {
                        end.Draw(gameTime);
                    }
                    break;

                case EGameState.Result:
                    {
                        result.Draw(gameTime);
                    }
                    break;

                case EGameState.Nothing:
                    {
                    }
                    break;
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Setting this unloads the previous component, stores the new state and initializes the
        /// new component, adding flag bits on the way. It is the only place gameState is written.
        /// </summary>
        public EGameState GameState
        {
            get { return gameState; }
            set
            {
                EGameState last = gameState;

                //cleanup last state
                switch (last)
                {
                    case EGameState.Nothing: nothing.Unload(this); break;
                    
                    case EGameState.Trial: trial.Unload(this); break;
                    case EGameState.AfterTrial: aftertrial.Unload(this); break;
                    case EGameState.Intro: intro.Unload(this); break;
                    case EGameState.Game: game.Unload(this); break;
                    case EGameState.End: end.Unload(this); break;
                    case EGameState.Result: result.Unload(this); break;
                }
                gameState = value;

                switch (gameState)
                {
                    // Nothing has no screen; entering it ends the game.
                    case EGameState.Nothing: { this.Exit(); }   break;

                    case EGameState.Trial:
                        {
                            // Offering a practice run sets a bit in kabot each time the trial
                            // screen is entered.
                            if (bOffer) kabot = (int)(kabot | cf.fntonum("b10000"));
                            trial.Initialize(this, bOffer, bVariante); 
                        }
                        break;
                    case EGameState.AfterTrial:
                        {
                            if (bInstrunochmal) { kabot = (int)(kabot | cf.fntonum("b1000000000")); }
                            else { bInstrunochmal = false; }
                            aftertrial.Initialize(this); } break;
                    case EGameState.Intro: { intro.Initialize(); } break;
                    case EGameState.Game:
                        {
                            // When the variant was chosen in the trial, its letter, 'A' for
                            // TrialVariante 0, is stored at the same VAR position CheckVariant
                            // uses.
                            if (bVariante) {WriteVar((k - 1) * 20 + ksc, (byte)(TrialVariante + 65));}
                            
                            // A practice run adds a bit to kused before Game starts with the
                            // practice flag.
                            if (bProbe) {kused = (int)(kused | cf.fntonum("b10000"));}
                            game.Initialize(this,bProbe);
                        } break;
                    case EGameState.End: { end.Initialize(this); } break;
                    // Results are gathered right before Result initializes, so they reflect Game's
                    // final fields.
                    case EGameState.Result: { readResults(); result.Initialize(bCancel); } break;
                }
            }
        }

        /// <summary>
        /// Copies settings from this class and counters from Game onto Result. NN is reduced by
        /// one, so 11 boundaries are reported as 10 intervals.
        /// </summary>
        protected void readResults()
        {
            result.StrFilename = csaPath[9] + strRdat;
            result.IsUnicode = isUnicode;
            result.Ncancel = game.Ncancel;
            result.Vty = vty;
            result.StrKkv = strKkv;
            result.Kart = kart;
            result.Kabot = kabot;
            result.Kused = kused;
            result.StrEW = game.strEW;
            result.StrEWT = game.strEWT;
            result.Aw = game.aw;
            result.Awh1 = game.awh1;
            result.Awh2 = game.awh2;
            result.Tk = game.tk;
            result.Ts = game.ts;
            result.Nr = game.nr;
            result.Fe = game.fe;
            result.Feh1 = game.feh1;
            result.Help = help;
            result.V1 = v1;
            result.V2 = game.v2;
            result.V3 = game.v3;
            result.Z1 = z1;
            result.Z2 = z2;
            result.Z3 = z3;
            result.N = game.N;
            result.Iss = game.iss;
            result.Kfb = kfb;
            result.Kgw = kgw;
            result.Kadap = kadap;
            result.V4 = game.v4;
            result.Z4 = game.z4;
            result.NN = game.NN-1;
        }
        protected void ReadCommandline()
        {
            Commandline commandline = new Commandline(this.commandline);
            strProzess = commandline.strProzess;
            strEdatei = commandline.strEdatei;
            // An empty Edatei name stops start-up with an exception.
            if (strEdatei.Length==0) throw new Exception("Edatei wurde nicht übergeben.");

            k = commandline.k;
            ksc = commandline.ksc;
            maus = commandline.maus;
            nn = commandline.nn;
            nprob = commandline.nprob;
        }
        protected void ReadCVOR()
        {
            // A process folder holding a space comes quoted from Commandline; the path has none.
            CVOR cvor = new CVOR(strProzess.Trim('"'));
            xRes = cvor.xRes;
            yRes = cvor.yRes;
            khar = cvor.khar;
            iMchoiTimerInterval = cvor.iMchoiTimerInterval;
            tavs = cvor.tavs;
            kmod = cvor.kmod;
            kout = cvor.kout;
            nBitPPixelDX = cvor.nBitPPixelDX;
            kva = cvor.kva;
            kfmod = cvor.kfmod;
            t1 = cvor.t1;
            vscan = cvor.vscan;
            vtast = cvor.vtast;
            csaPath = cvor.csaPath;
            strGXXTriple = cvor.strGXXTriple;
            strWavPfadUser = cvor.strWavPfadUser;
        }

        /// <summary>
        /// Reads the charset and main font name from csaPath[0] for the language in csaPath[15].
        /// </summary>
        protected void ReadCharset()
        {

            Charset cs = new Charset(csaPath[0],csaPath[15]);
            charset = cs._charset;
            strMainFont = cs.strMainFont;
        }

        protected void ReadPRB()
        {
            // Reads the fixed UI strings from the language folder with the current Codepage.
            garralor.PRB prb = new PRB(strInn,Codepage);
            strPrb = prb.strPrb;
            strPrbw = prb.strPrbw;
            strPrbe = prb.strPrbe;
            strJa = prb.strJa;
            strNein = prb.strNein;
            strRichtig = prb.strRichtig;
            strFalsch = prb.strFalsch;
            strWelvar = prb.strWelvar;
            strBW = prb.strBW;
            strWeiterCaption = prb.strWeiterCaption;
            strWeiterKeys = prb.strWeiterKeys;
            strInstruct = prb.strInstruct;
            strInochmal = prb.strInochmal;
            strStarteUeb = prb.strStarteUeb;
            strOK = prb.strOK;
            strEnter = prb.strEnter;
        }
        protected void Read_PAL64()
        {
            // Loads the 64-colour palette named "stdvga64" from csaPath[0].
            PAL64 pal64 = new PAL64(csaPath[0], "stdvga64");
            this.pal64 = pal64.Pal64;
        }

        protected void Read_PAL16()
        {
            // Loads the 16-colour palette named "stdvga16" from csaPath[0].
            PAL64 pal64 = new PAL64(csaPath[0], "stdvga16");
            pal16 = pal64.Pal16;
        }

        /// <summary>
        /// Reads Edatei
        /// </summary>
        protected void ReadEdatei()
        {
            // The plain name is tried first and ".txt" is appended only when that file is missing,
            // the same rule as testUnicode.
            string FILENAME = strInn + strEdatei;
            if (System.IO.File.Exists(FILENAME) == false) { FILENAME = FILENAME + ".txt"; }

            try
            {
                if (Codepage == -1)
                {
                    this.file = new StreamReader(FILENAME);
                }
                else
                {
                    this.file = new StreamReader(FILENAME, Encoding.GetEncoding(this.Codepage));
                }

                // Lweg with a count of 2 is called first; a false result ends reading with an
                // "input past end" exception.
                if (cf.Lweg(this.file, 2) == false) { throw new Exception("Main:input past end."); }
                string currentLine;
                // Reads at most 21 text lines, stopping at a line starting "**"; a marker on the
                // first line gives lasttxt = -1. At end of file ReadLine returns null and the
                // StartsWith call throws, which the catch below wraps.
                for (int i = 0; i <= 20; i++)
                {
                    if ((currentLine = this.file.ReadLine()).StartsWith("**"))
                    {
                        lasttxt = i - 1;
                        break;
                    }
                    // Surrounding double quotes are removed from each stored text line.
                    csaText.SetValue(currentLine.Trim(new char[] { '"' }), i);
                }
                // Lweg with a count of 3 runs once for each row before ksc, so ksc = 1 calls it
                // zero times and ksc = 3 calls it twice.
                for (int i = 1; i < ksc; i++)
                {
                    if (cf.Lweg(this.file, 3) == false) { throw new Exception("MAIN:input past end:"); }
                }
                if (cf.Lweg(this.file, 1) == false) { throw new Exception("MAIN:input past end:"); }
                currentLine = this.file.ReadLine();
                // Fields used: 0 kart, 1 z3, 4 BaseIncr, 5 DeltaIncr, 6 g, 7 v1, 10 bitmap name
                // and 11 the colour line offset; decimals are parsed with the invariant culture,
                // so "1.5" uses a point.
                string[] csaSplit = currentLine.Split(new char[] { ',' });
                kart = (int)cf.fntonum(csaSplit[0]);
                z3 = (float)Convert.ToDouble(csaSplit[1], CultureInfo.InvariantCulture);
                BaseIncr = (float)Convert.ToDouble(csaSplit[4], CultureInfo.InvariantCulture);
                DeltaIncr = (float)Convert.ToDouble(csaSplit[5], CultureInfo.InvariantCulture);
                g = Convert.ToInt32(csaSplit[6], CultureInfo.InvariantCulture);
                v1 = Convert.ToInt32(csaSplit[7], CultureInfo.InvariantCulture);
                strBmp = csaSplit[10];
                // The colour line is a text line: with lasttxt = 12 and field 11 equal to 2,
                // csaText[14] supplies the 16 comma-separated palette indexes.
                currentLine = csaText[lasttxt + Convert.ToInt32(csaSplit[11])];
                string[] csaSplit1 = currentLine.Split(new char[] { ',' });
                for (int i = 0; i < Color.Length; i++)
                {
                    Color[i] = Convert.ToInt32(csaSplit1[i]);
                }
                this.file.Close();
            }
            catch (Exception exception)
            {
                // Any failure, including a missing file or a short row, is rethrown with the inner
                // exception's full text in the message.
                throw new Exception("Error while reading Edatei: " + exception);
            }
        }

        private void AdditionalInstructionLines()
        {
            int j = 0;
            // Every "/" in csaText[10] is replaced by totaltime, so with totaltime 60 "a / b"
            // becomes " a 60 b".
            j++; this.csaInstructionLine[j] = " " + csaText[10].Replace("/", totaltime.ToString());
            j++; this.csaInstructionLine[j] = "*";
        }
        
        /// <summary>
        /// Chooses the variant letter from kva, stores it in VAR and returns its one-based number,
        /// or 99 when the user must choose and nothing is written.
        /// </summary>
        private int CheckVariant()
        {
            byte charVariant = 64;
            int location;

            switch (kva)
            {
                // The letter saved at this position in VAR is advanced by one, so the variants
                // rotate across runs.
                case 1:
                    charVariant = (byte)(ReadVAR((k - 1) * 20 + ksc) + 1);
                    break;
                case 2:
                    // With only one variant there is nothing to choose, so 'A' is used.
                    if (g == 1) charVariant = 65;
                    else return 99;
                    break;
                case 3:
                    charVariant = 65;
                    break;
                case 4:
                    charVariant = 66;
                    break;
            }

            // Letters past the last variant wrap to 'A': with g = 3, a stored 'C' becomes 'D',
            // which exceeds 67 and becomes 'A'. A kva outside 1 to 4 leaves 64, so 0 is returned
            // and TrialVariante becomes -1.
            if (charVariant > g + 64) charVariant = 65;
            // Twenty one-based positions are reserved per k: k = 2 and ksc = 5 address the 25th
            // character.
            location = (k - 1) * 20 + ksc;

            WriteVar(location, charVariant);
            return (charVariant - 64);
        }
        private byte ReadVAR(int location)
        {
            string strVARPath = csaPath[9] + "VAR";
            try
            {
                file = new StreamReader(strVARPath, Encoding.ASCII);
                // location is one-based, hence the - 1; a file shorter than location makes
                // Substring throw, and the catch wraps that.
                char charVar = Convert.ToChar(file.ReadToEnd().Substring(location - 1, 1));
                file.Close();
                // Takes the first byte from BitConverter, which is the character's low byte on
                // little-endian machines.
                byte[] wert1 = BitConverter.GetBytes(charVar);
                return wert1[0];
            }
            catch (Exception e)
            {
                throw new Exception("Error reading file VAR: " + e);
            }
        }

        /// <summary>
        /// Replaces one character of the VAR file in place, at the one-based location, by reading
        /// the whole file, splicing and writing it back.
        /// </summary>
        public void WriteVar(int location, byte wert)
        {
            string strVARPath = csaPath[9] + "VAR";
            try
            {
                if (Codepage == -1)
                {
                    file = new StreamReader(strVARPath);
                }
                else
                {
                    file = new StreamReader(strVARPath, Encoding.GetEncoding(this.Codepage));
                }
                string fileinput = file.ReadToEnd();
                file.Close();

                // The text before and after the position is kept, so the file length stays the
                // same.
                fileinput = fileinput.Substring(0, location - 1) + Convert.ToChar(wert).ToString() + fileinput.Substring(location);

                StreamWriter sw = new StreamWriter(strVARPath);
                sw.Write(fileinput);
                sw.Close();
            }
            catch (Exception e)
            {
                throw new Exception("Error writing file VAR: " + e);
            }
            // The written letter is also kept in strKkv for the result report.
            strKkv = Convert.ToChar(wert).ToString();
        }

        /// <summary>
        /// Render asian text
        /// </summary>
        /// <param name="Text">Text to render</param>
        /// <param name="BitmapSize">Size of the bitmap</param>
        /// <param name="font">Font used for the text</param>
        /// <param name="brush">Brush used for the text</param>
        /// <returns>Texture holding the rendered text</returns>
        private Texture2D RenderAsianText(string Text, System.Drawing.Size BitmapSize, Font font, Brush brush)
        {
            // Draws the text with GDI+ onto a transparent bitmap, encodes it as PNG in memory and
            // creates an XNA texture from it. Text beyond the bitmap is clipped, while TextSize
            // holds the full measured size.
            MemoryStream memoryStream = new System.IO.MemoryStream(256);
            //Create a bitmap, background transparent
            Bitmap image1 = new System.Drawing.Bitmap(BitmapSize.Width, BitmapSize.Height);
            Graphics draw1 = System.Drawing.Graphics.FromImage(image1);
            draw1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            draw1.DrawString(Text, font, brush, 0, 0, System.Drawing.StringFormat.GenericDefault);
            TextSize = draw1.MeasureString(Text, font);

            // write
            image1.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);

            image1.Dispose();
            draw1.Dispose();
            // FromStream reads from the current position, so the stream is rewound after saving
            // the PNG.
            memoryStream.Position = 0;

            // Needs GraphicsDevice, so rendering can only start once Initialize runs.
            return Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(GraphicsDevice, memoryStream);
        }

        /// <summary>
        /// Win32 message box; the type 0 passed in Initialize shows only an OK button.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        /// <summary>
        /// Reads the name of the instruction sound file from INSTRWAV
        /// </summary>
        private string ReadInstrWav()
        {
            string FILENAME = this.csaPath[9] + strInstrWav;
            if (!System.IO.File.Exists(FILENAME))
            {
                FILENAME = FILENAME + ".txt";
            }
            string returnString;
            try
            {
                if (Codepage == -1)
                {
                    this.file = new StreamReader(FILENAME);
                }
                else
                {
                    this.file = new StreamReader(FILENAME, Encoding.GetEncoding(this.Codepage));
                }

                string currentLine = this.file.ReadLine();
                // The first line must be at least 7 characters long. If the fifth character from
                // the end is "_", three characters starting seven from the end are joined with the
                // first two; otherwise two characters starting six from the end are used. For
                // example, "DEabc_wxyz" gives "bc_DE".
                if (currentLine.Substring(currentLine.Length - 5, 1) == "_")
                {
                    returnString = currentLine.Substring(currentLine.Length - 7, 3) + currentLine.Substring(0, 2);
                }
                else
                {
                    returnString = currentLine.Substring(currentLine.Length - 6, 2) + currentLine.Substring(0, 2);
                }
                this.file.Close();
                return returnString;
            }
            catch (Exception exception)
            {
                throw new Exception("Error while reading INSTRWAV: " + exception);
            }
        }

        /// <summary>
        /// Nimmt die Daten des Kunden aus der Datei CKON5 und prüft gleichzeitig ob es gültig ist.
        /// </summary>
        private string ReadCustomer()
        {
            garralor.CheckCustomer customer;
            string returnString;
            // The Unicode setup passes the data folder and csaPath[0]; otherwise the file name is
            // "CKON5" plus the language code from csaPath[15], as CVOR gives it, not lowercased.
            if (isUnicode)
            {
                customer = new CheckCustomer(csaPath[9],csaPath[0]);
                returnString = customer.Licence.Trim();
                // The validity flag is stored in bvalidLicence and the trimmed licence text is
                // returned for the licence texture.
                bvalidLicence = customer.ValidLicence;
            }
            else
            {
                customer = new CheckCustomer(csaPath[9] + "CKON5" + csaPath[15]);
                returnString = customer.Licence.Trim();
                bvalidLicence = customer.ValidLicence;
            }
            return returnString;
        }

        /// <summary>
        /// Returns the value, but at least 1
        /// </summary>
        private int fnnonul(int value)
        {
            // Clamps to a minimum of 1: 0 and -5 give 1, and 7 stays 7.
            if (value < 1) { return 1; }
            else { return value; };
        }
    }
}
