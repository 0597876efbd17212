/*
 * Runs a ball-and-racket task as a MonoGame/XNA Game. The constructor parses the command line and
 * a chain of configuration, text and palette files, derives flag words and settings, and hands
 * them to the Intro, Trial, AfterTrial, Game, End and Result state objects. Initialize renders the
 * licence text (and, for "kr" and "jp", the instruction and prompt texts) to PNG in memory
 * streams, turns them into textures, sizes the back buffer to the display and enters the Trial
 * state. Update and Draw forward each frame to the object for the current EGameState, and a
 * changed state goes through the GameState setter, which unloads the old state and initializes the
 * new one.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;

//********************************************************
namespace SpringBall
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Ball : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Created in the constructor and shared with Intro, Trial, AfterTrial and Game, so all of
        /// them draw through the same device manager.
        /// </summary>
        GraphicsDeviceManager graphics;

        /// <summary>
        /// Fixed reference screen copied into refresolution in Initialize; unlike xRes/yRes from
        /// the config, it never changes with the real display.
        /// </summary>
        private static int xRes_ref = 640;
        private static int yRes_ref = 480;

        //**********************

        private EGameState gameState;
        /// <summary>
        /// One instance per game state, created once in the constructor and reused; the GameState
        /// setter calls Unload and Initialize on them, so a state can be entered more than once.
        /// </summary>
        private Intro intro;
        private Trial trial;
        private AfterTrial aftertrial;
        private Game game;
        private End end;
        private Result result;
        private Nothing nothing;

        /// <summary>
        /// strEdatei and strProzess come from the command line; strRdat is the result file name
        /// appended to csaPath[9] in readResults.
        /// </summary>
        private string strEdatei, strRdat, strProzess;
        /// <summary>
        /// Language folder built as csaPath[1] + language + separator; testUnicode, ReadEdatei and
        /// ReadPRB all resolve their files under it.
        /// </summary>
        private string strInn;
        /// <summary>
        /// Measured text sizes from System.Drawing, passed along with the matching textures so the
        /// state classes can place them.
        /// </summary>
        private System.Drawing.SizeF ATrialTextSize, TrialTextSize, LizenzTextSize;

        private string language;
        public Vector2 resolution;
        public Vector2 refresolution;

        // Main.Config Values
        private int k, ksc, maus, nn, nprob;
        /// <summary>
        /// Copied from CVOR in ReadCVOR; the back buffer is later sized from the display mode
        /// instead.
        /// </summary>
        private int xRes, yRes;
        private int khar;
        private int iMchoiTimerInterval;
        private int tavs;
        /// <summary>
        /// Flag words from CVOR; single entries are read with cf.fnisbit, for example kmod index 3
        /// for adaptive mode and index 4 for the trial offer.
        /// </summary>
        private int kmod, kout, kva;
        private int kfmod;
        private double t1;
        private int vtast, vscan;
        private string strGXXTriple;
        private string strWavPfadUser;
        private string strMainFont;
        private int charset;


        // Main.Edatei Values
        private string strKart;
        /// <summary>
        /// racketHeight is fixed at 4 in the constructor, while racketLen and radius come from the
        /// parameter line of the E-file.
        /// </summary>
        private int racketLen, racketHeight, radius;
        /// <summary>
        /// Set to 5 in ReadEdatei, not read from the file.
        /// </summary>
        private int pelsPerKeystroke;
        /// <summary>
        /// Parsed with the invariant culture in ReadEdatei and handed to Game unchanged.
        /// </summary>
        private float acceleration, xSpeedDecrement, ySpeedDecrement, tAuslauf, tPause;
        /// <summary>
        /// Offset added to lasttxt to choose which stored text line holds the palette indexes.
        /// </summary>
        private int iColorLine;

        //Main.PRB Values
        private string strPrb, strPrbw, strJa, strNein, strPrbe, strRichtig, strFalsch, strWelvar, strBW, strInstrWav;
        private string strWeiterCaption, strWeiterKeys, strInstruct, strInochmal, strStarteUeb, strOK, strEnter;

        //Pfade
        private string ja1, nein1;

        private string pathToBitmap, pathToFonts, pathToSounds;
        /// <summary>
        /// ReadEdatei fills at most indices 0 to 20, stopping at the first line that starts with
        /// "**".
        /// </summary>
        private string[] csaText = new string[50];
        /// <summary>
        /// Replaced as a whole by the array from CVOR in ReadCVOR; indices 0, 1, 9 and 15 are used
        /// in this class.
        /// </summary>
        private string[] csaPath = new string[16];
        private string[] csaInstructionLine = new string[50];
        /// <summary>
        /// lasttxt is the index of the last text line stored before the "**" marker; kabot, kused
        /// and vty collect masks and end up in Result.
        /// </summary>
        private int vty, kabot, kused, kart, lasttxt;
        /// <summary>
        /// kfb starts as kfmod masked in the constructor and gains masks for hits and sound; kgw
        /// and iss are set once there.
        /// </summary>
        private int kfb, kgw, iss;
        private string strKkv;

        // to hold test content info
        private string strLicence;
        // to hold if license is valid, read by trial
        private bool bvalidLicence;

        /// <summary>
        /// Single helper instance used for every fnisbit, fntonum and Lweg call in this class.
        /// </summary>
        private garralor.CommonFunctions cf = new garralor.CommonFunctions();

        private bool isasian, bSound, bTxtBallCount, bTxtHits, bAufNo, bBorderline, bTxtAdaptiveStep, isadapt, bOffer, bOfferUsed, bProbe, bCancel, bZufallsfarbe, bAbbruchbutton, bInstrunochmal, bInstrusprechen;

        // File handler, also needed for UnicodeDetection
        private StreamReader file;

        /// <summary>
        /// Read from the display mode in Initialize and used for the back buffer and Game's
        /// XRes/YRes.
        /// </summary>
        private int height, width;
        private double ratio;

        /// <summary>
        /// Stored by the constructor before ReadCommandline parses it.
        /// </summary>
        private string commandline;

        //**********************************************
        private int help = -999;
        /// <summary>
        /// v1 and v2 go to Game; nothing in this class assigns v3, v4, ts, tk, z3, z4 or help after
        /// these initializers, so readResults passes these values on.
        /// </summary>
        private long v1 = -30000, v2 = -30000, v3 = -30000, v4 = -30000;
        /// <summary>
        /// Defaults only; ReadEdatei overwrites both from fields 6 and 7 of the parameter line.
        /// </summary>
        private float timeIncrement = 1f, timeIncrementStartAdap = 2f;
        private double ts = -999, tk = -999;
        /// <summary>
        /// z1 and z2 are overwritten in the constructor with acceleration and timeIncrement.
        /// </summary>
        private float z1 = -99999;
        private float z2 = -99999;
        private float z3 = -99999;
        private float z4 = -99999;
        /// <summary>
        /// pal64 is loaded from "stdvga64"; pal holds the 16 colours chosen from it, scaled to
        /// 0..1, and goes to Game through SetPal.
        /// </summary>
        private Vector3[] pal64 = new Vector3[64];
        private Vector3[] pal16 = new Vector3[16];
        private Vector3[] pal = new Vector3[16];
        /// <summary>
        /// Set from testUnicode; decides the code page for every reader, the CheckCustomer overload
        /// and Result's output.
        /// </summary>
        public bool isUnicode { get; set; }

        /// <summary>
        /// Native Win32 MessageBox import; nothing in this class calls it.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, string text, string caption, uint type);

        /// <summary>
        /// Write-only; Ball reads bProbe itself when entering the Game state.
        /// </summary>
        public bool BProbe
        {
            set { bProbe = value; }
        }

        /// <summary>
        /// Derived from vscan in the constructor; Keys.None when vscan has no listed value.
        /// </summary>
        public Keys Abbruchtast1
        {
            get ;
            set ;
        }

        /// <summary>
        /// Derived from vtast in the constructor; values outside the listed ones give Keys.None.
        /// </summary>
        public Keys Abbruchtast2
        {
            get;
            set;
        }

        // for generating the paths in the respective LoadContent

        public string ContentsubDir
        {
            // Fixed subfolder prefix, with a Windows separator, handed to every state class for
            // building content paths.
            get
            {
                return "ball\\";
            }
        }

        /// <summary>
        /// -1 when the E-file is Unicode, so readers use the StreamReader default; otherwise 850,
        /// passed to Encoding.GetEncoding.
        /// </summary>
        public int Codepage
        {
            get;
            set;
        }

        // To be set if the machine has touchtips in Ctrout.txt
        public bool isTouch
        {
            // Taken from tavs index 2 in the constructor and forwarded to every state class.
            get;
            set;
        }

        public bool isCursorin
        {
            // Taken from kart index 14 and forwarded to Game.
            get;
            set;
        }

        public bool SpeakInstru
        {
            // Taken from tavs index 1 in the constructor.
            get { return bInstrusprechen; }
        }

        /// <summary>
        /// Chooses between the E-file name with and without ".txt": the plain name wins whenever it
        /// exists and then counts as non-Unicode; the ".txt" file must be Unicode, otherwise it
        /// throws.
        /// </summary>
        public bool testUnicode()
        {
            // Only when the plain name is missing is the ".txt" file opened; reading one character
            // makes StreamReader detect the encoding from a byte order mark, so CurrentEncoding
            // reports "Unicode" for a UTF-16 little-endian file.
            if (!System.IO.File.Exists(strInn + strEdatei) && System.IO.File.Exists(strInn + strEdatei + ".txt"))
            {
                StreamReader file = new StreamReader(strInn + strEdatei + ".txt");
                file.Read();
                if (file.CurrentEncoding.EncodingName == "Unicode")
                {
                    file.Close();
                    return true;
                } else
                {
                    file.Close();
                    // A ".txt" E-file without that encoding stops startup instead of being read
                    // with code page 850.
                    throw new Exception("wrong encoding in Efile");
                }
            }
            else if (!System.IO.File.Exists(strInn + strEdatei))
                throw new Exception("Efile not found.");
            else
                return false;

        }

        //Memory streams for texture buffering
        System.IO.MemoryStream Ueberschriftbuffer = new System.IO.MemoryStream(256);
        /// <summary>
        /// Only filled when isasian is set; Lizenzbuffer is filled on every start. Capacity 256 is
        /// just a starting size, the streams grow as PNG data is written.
        /// </summary>
        System.IO.MemoryStream Instrubuffer = new System.IO.MemoryStream(256);
        System.IO.MemoryStream Lizenzbuffer = new System.IO.MemoryStream(256);
        System.IO.MemoryStream Trialbuffer = new System.IO.MemoryStream(256);
        System.IO.MemoryStream ATrialbuffer = new System.IO.MemoryStream(256);

        #region Main

        /// <summary>
        /// The commandline is given to Ball from Program.cs.
        /// </summary>
        /// <param name="commandline">Commandline from MAIN.ZAW</param>
        public Ball(string commandline)
        {
            // Reach is checked first, so a card without that profile stops the game before any
            // file is read.
            GraphicsProfile graphicsProfile = GraphicsProfile.Reach;

            if (!GraphicsAdapter.DefaultAdapter.IsProfileSupported(graphicsProfile))
                throw new Exception("no suitable graphics card found.");
       
            // obtain graphics device manager, set up game methods, set windows processor path
            graphics = new GraphicsDeviceManager(this);
            // obtain content path (set by program.cs)
            Content.RootDirectory = "Content";
            
            // obtain commandline for processing in physicals subclass below.
            this.commandline = commandline;

            // Instantiate GameState subclasses
            intro = new Intro(graphics);
            // Trial, AfterTrial and Game take the shared device manager; End, Result and Nothing
            // need no arguments.
            trial = new Trial(graphics);
            aftertrial = new AfterTrial(graphics);
            game = new Game(graphics);
            end = new End();
            result = new Result();
            nothing = new Nothing();


            //Wegen Bildschirmskalierung werden Höhe (yRes) und Breite (xRes) später geändert, deswegen mit refresolution zur Breitenberechnung arbeiten
            racketHeight = 4;
            // Name of the result file later combined with csaPath[9] in readResults.
            strRdat = "R.DAT";

            strInstrWav = "Instrwav";

            // Read statics from main.config etc.
            ReadCommandline();
            // Order matters: ReadCommandline supplies strProzess for ReadCVOR, which supplies
            // csaPath and the flag words that everything below uses.
            ReadCVOR();
            isTouch = cf.fnisbit(tavs, 2);
            // Lower-cased once here, so the "kr"/"jp" test in Initialize and all state classes see
            // the same form; ReadCharset still gets csaPath[15] as read.
            language = (csaPath[15]).ToLower();
            // main.ezw
            strInn = csaPath[1] + language + System.IO.Path.DirectorySeparatorChar;
            // Must run before ReadPRB and ReadEdatei, since Codepage selects their encoding.
            isUnicode = testUnicode();
            
            if (isUnicode)
                Codepage = -1;
            else 
                Codepage = 850;

            // Read_PAL64 has to precede the palette loop below, and ReadEdatei supplies strKart,
            // lasttxt, iColorLine and csaText used next.
            ReadCharset();
            ReadPRB();
            Read_PAL64();
            ReadEdatei();            
            // kabot and kused only ever gain bits through |=, so flags set here survive the later
            // state changes.
            kabot |= (int)cf.fntonum("b100000000");
            kused |= (int)cf.fntonum("b100000000");
            kfb = (int)cf.fntonum("b11000000000") & kfmod;
            // kart is the numeric form of the first field of the E-file parameter line; each flag
            // below reads one index of it.
            kart = (int)cf.fntonum(strKart);


            if (cf.fnisbit(kart, 0))
                bSound = true;
            else
                bSound = false;

            if (cf.fnisbit(kart, 1))
                bTxtBallCount= true;
            else
                bTxtBallCount = false;

            if (cf.fnisbit(kart, 2))
                bTxtHits = true;
            else
                bTxtHits = false;

            if (cf.fnisbit(kart, 3))
                bBorderline = true;
            else
                bBorderline= false;

            // Inverted compared with the other flags: random ball colour is on when kart index 4
            // is clear.
            if (cf.fnisbit(kart, 4))
                bZufallsfarbe = false;
            else
                bZufallsfarbe = true;

            if (cf.fnisbit(kart, 5))
                bTxtAdaptiveStep = true;
            else
                bTxtAdaptiveStep = false;

            // Fixed values that readResults later hands to Result unchanged.
            kgw = 3;
            vty = 1;
            strKkv = "V";

            ///****************************
            isadapt = cf.fnisbit(kmod, 3);
            // Adaptive mode is on if either kmod index 3 or kart index 13 is set.
            if (!isadapt)
                isadapt = cf.fnisbit(kart, 13);

            isCursorin = cf.fnisbit(kart, 14);
            // In adaptive mode vty, kabot and kused get an extra mask; otherwise the adaptive-step
            // text is forced off even if kart requested it.
            if (isadapt)
            {
                vty |= (int)cf.fntonum("b10000");
                kabot |= (int)cf.fntonum("b1000");
                kused |= (int)cf.fntonum("b1000");
            }
            else
                bTxtAdaptiveStep = false;

            // The hits and sound flags each add their own mask to kfb, which Result receives.
            if (bTxtHits)
                kfb |= (int)cf.fntonum("b1000000");
            if (bSound)
                kfb |= (int)cf.fntonum("b11");

            if (cf.fnisbit(kmod, 7))
                bAufNo = true;
            else
                bAufNo = false;

            // Constant mask reported unchanged to Result.
            iss = (int)cf.fntonum("b011000000111"); //01  A100
            // Keeps the values in force at startup for Result, before Game runs with them.
            z1 = acceleration;
            z2 = timeIncrement;

            // The colour line is one of the stored text lines, picked as lasttxt + iColorLine; its
            // comma-separated fields, stripped of surrounding quotes, are indexes into pal64.
            string strLineValues = csaText[lasttxt + iColorLine];

            string[] arrLineValues;

            // Trim only strips quotes at both ends of the whole line, so each field must be a
            // plain integer for int.Parse below.
            char[] charsToTrim = {'"'}; arrLineValues = strLineValues.Trim(charsToTrim).Split(',');

            // define the abort keys

            if (vscan == 8)
                this.Abbruchtast1 = Keys.LeftAlt;     // abbruchtaste im Grafikbetrieb
            else if (vscan == 4)
                this.Abbruchtast1 = Keys.LeftControl; 
            else
                this.Abbruchtast1 = Keys.None;

            // Abort keys come from two independent config values; either may be Keys.None.
            if (vtast == 14)
                this.Abbruchtast2 = Keys.Back;     // abbruchtaste im Grafikbetrieb
            else if (vtast == 16)
                this.Abbruchtast2 = Keys.Q;
            else if (vtast == 45)
                this.Abbruchtast2 = Keys.X;
            else if (vtast == 46)
                this.Abbruchtast2 = Keys.C;
            else if (vtast == 83)
                this.Abbruchtast2 = Keys.Delete;
            else
                this.Abbruchtast2 = Keys.None;

            // Needs at least 16 fields, each an index 0 to 63 into pal64. Vector3 components are
            // floats, so dividing by 255 scales them; a stored 255 becomes 1.0.
            for (int i = 0; i < 16; i++)
            {
                pal[i].X = pal64[int.Parse(arrLineValues[i])].X / 255;
                pal[i].Y = pal64[int.Parse(arrLineValues[i])].Y / 255;
                pal[i].Z = pal64[int.Parse(arrLineValues[i])].Z / 255;
            }


        

            // passing values from ball.cs to trial.cs



        trial.PathToInstruction = csaPath[9];
            // Trial gets the yes/no prompt texts and the code page now; its display settings
            // follow in Initialize.
            trial.Doyouwantatrialrun = strPrbw;
            trial.Codepage = Codepage;

        trial.ja = strJa;
            trial.nein = strNein;

            // Abort button visibility comes from khar index 11.
            if (cf.fnisbit(khar, 11))
                bAbbruchbutton = true;
            else
                bAbbruchbutton = false;

            // tavs index 0 allows repeating the instruction after the trial run.
            if (cf.fnisbit(tavs, 0))
                bInstrunochmal = true;
            else
                bInstrunochmal = false;

            if (cf.fnisbit(tavs, 1))
                bInstrusprechen = true;
            else
                bInstrusprechen = false;

            // ReadInstrWav needs Codepage and csaPath[9], both set by now.
            trial.PathToInstruwav = "ball" + ReadInstrWav();
            // A trial run is offered unless nprob is zero or kmod index 4 is clear;
            // Convert.ToInt16 throws OverflowException when nprob is outside the Int16 range.
            bProbe = true;
            bOffer = true;
            if ((Convert.ToInt16(nprob) == 0) || (!cf.fnisbit(kmod, 4))) //probelauf oder abbruchbutton wird nie gewählt
            {
                bProbe = false;
                bOffer = false;
            }
            else
                kabot |= (int)cf.fntonum("b10000");   //faktisch nur Abbruchbutton für Game bzw execution

            // Texts for BallGame

            strLicence = ReadCustomer();

            // Define where content lies in suffix and execution context
            pathToBitmap = "";
            pathToFonts = "";
            pathToSounds = "";

        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // For all languages we need a texture Version of the headlines under the exceptional circumstances of:
            // the different ascenders of languages like japanese, arabian, hindi etc.
            // therefore we open a stream and transfer the headlines as texture
            Font myFontAsian = new Font("Arial Unicode MS", 22);
            // Test if this is an asian language with different settings

            if ((language == "kr") || (language == "jp"))
                isasian = true;
            else
                isasian = false;

            // For "kr" and "jp" the headline, instruction, trial question and after-trial text are
            // drawn with System.Drawing using the Arial Unicode MS font and handed over as
            // textures instead of being rendered as text later.
            if (isasian)
            {
                // Reads the instruction from csaPath[9] with the same code page as the other text
                // files.
                garralor.Instruction ins = new garralor.Instruction(csaPath[9], Codepage);

                // Create Bitmap with textual information on instruction
                Bitmap Ueberschriftbitmap = new Bitmap(1280, 50);
                Graphics UberschriftGraphics = Graphics.FromImage(Ueberschriftbitmap);
                UberschriftGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                // The headline alone is drawn antialiased with GenericDefault; the others use
                // GenericTypographic. Text past the fixed 1280-pixel-wide bitmaps is cut off.
                UberschriftGraphics.DrawString(ins.Ueberschrift, myFontAsian, Brushes.Black, 0, 0, StringFormat.GenericDefault);
                Ueberschriftbitmap.Save(Ueberschriftbuffer, System.Drawing.Imaging.ImageFormat.Png);
                Ueberschriftbitmap.Dispose();
                UberschriftGraphics.Dispose();

                Bitmap Instrubitmap = new Bitmap(1280, 500);
                Graphics InstrubitmapGraphics = Graphics.FromImage(Instrubitmap);
                InstrubitmapGraphics.DrawString(ins.InstruText, myFontAsian, Brushes.Black, 0, 0, StringFormat.GenericTypographic);
                Instrubitmap.Save(Instrubuffer, System.Drawing.Imaging.ImageFormat.Png);
                Instrubitmap.Dispose();
                InstrubitmapGraphics.Dispose();

                Bitmap Trialbitmap = new Bitmap(1280, 50);
                Graphics TrialbitmapGraphics = Graphics.FromImage(Trialbitmap);
                TrialbitmapGraphics.DrawString(strPrbw, myFontAsian, Brushes.Black, 0, 0, StringFormat.GenericTypographic);
                // The size is measured with the same font so Trial can place the texture; the
                // bitmap stays 1280 by 50 regardless of the measured size.
                TrialTextSize = TrialbitmapGraphics.MeasureString(strPrbw, myFontAsian);
                Trialbitmap.Save(Trialbuffer, System.Drawing.Imaging.ImageFormat.Png);
                Trialbitmap.Dispose();
                TrialbitmapGraphics.Dispose();

                Bitmap ATrialbitmap = new Bitmap(1280, 100);
                Graphics ATrialbitmapGraphics = Graphics.FromImage(ATrialbitmap);
                ATrialbitmapGraphics.DrawString(strPrbe, myFontAsian, Brushes.LightGray, 0, 0, StringFormat.GenericTypographic);
                // AfterTrial gets its text in LightGray on a 1280 by 100 bitmap, together with its
                // measured size.
                ATrialTextSize = ATrialbitmapGraphics.MeasureString(strPrbe, myFontAsian);
                ATrialbitmap.Save(ATrialbuffer, System.Drawing.Imaging.ImageFormat.Png);
                ATrialbitmap.Dispose();
                ATrialbitmapGraphics.Dispose();

                // Each stream is rewound, because Save leaves it positioned after the PNG data.
                Ueberschriftbuffer.Position = 0;
                Instrubuffer.Position = 0;
                Trialbuffer.Position = 0;
                ATrialbuffer.Position = 0;
                // FromStream decodes the PNG bytes, so it needs GraphicsDevice to exist already
                // when Initialize runs.
                trial.Ueberschrifttexture = Texture2D.FromStream(GraphicsDevice, Ueberschriftbuffer);
                trial.Instrutexture = Texture2D.FromStream(GraphicsDevice, Instrubuffer);
                trial.Trialtexture = Texture2D.FromStream(GraphicsDevice, Trialbuffer);
                trial.TrialTextSize = TrialTextSize;

                aftertrial.ATrialtexture = Texture2D.FromStream(GraphicsDevice, ATrialbuffer);
                aftertrial.Textsize = ATrialTextSize;

            }

            // Texture2D for customer license from KBALLVERSION saveguard
            Bitmap Lizenzbitmap = new Bitmap(1280, 50);
            // This first bitmap only serves to measure the licence text; it is disposed without
            // being saved.
            Graphics LizenzbitmapGraphics = Graphics.FromImage(Lizenzbitmap);
            LizenzbitmapGraphics.DrawString(strLicence, myFontAsian, Brushes.DimGray, 0, 0, StringFormat.GenericTypographic);
            LizenzTextSize = LizenzbitmapGraphics.MeasureString(strLicence, myFontAsian);
            Lizenzbitmap.Dispose();
            LizenzbitmapGraphics.Dispose();


            // The second bitmap is cut to the measured size; the int cast truncates, so one pixel
            // is added: a measured 312.7 by 33.4 gives a 313 by 34 bitmap.
            Bitmap Lizenzbitmapdyn = new Bitmap((int)LizenzTextSize.Width + 1, (int)LizenzTextSize.Height + 1);
            Graphics LizenzbitmapGraphicsdyn = Graphics.FromImage(Lizenzbitmapdyn);
            LizenzbitmapGraphicsdyn.DrawString(strLicence, myFontAsian, Brushes.DimGray, 0, 0, StringFormat.GenericTypographic);
            Lizenzbitmapdyn.Save(Lizenzbuffer, System.Drawing.Imaging.ImageFormat.Png);
            Lizenzbitmapdyn.Dispose();
            LizenzbitmapGraphicsdyn.Dispose();

            Lizenzbuffer.Position = 0;
            // One texture instance is shared by Trial, Game and AfterTrial, so none of them can
            // dispose it without affecting the others.
            Texture2D LizenzTexture = Texture2D.FromStream(GraphicsDevice, Lizenzbuffer);

            trial.Lizenztexture = LizenzTexture;
            game.Lizenztexture = LizenzTexture;
            aftertrial.Lizenztexture = LizenzTexture;
            //pass the text size on to game            
            game.LizenzTextSize = LizenzTextSize;
            trial.LizenzTextSize = LizenzTextSize;
            aftertrial.LizenzTextSize = LizenzTextSize;




            // Width and height come from the current display mode, not from xRes/yRes in the
            // config, so the back buffer matches the monitor.
            height = graphics.GraphicsDevice.DisplayMode.Height;
            width = graphics.GraphicsDevice.DisplayMode.Width;
            ratio = graphics.GraphicsDevice.Adapter.CurrentDisplayMode.AspectRatio;

            //Wegen Bildscirmskalierung (y-Verzerrung des Kreises) werden die Variablen yRes and xRes auf die Monitorauflösung
            //in OnLoadContent zugewiesen, hier wurden die Werte aus der ctrout.txt zugewiesen.

            // Diese XRes-Werte werden an ball.cs und ins game durch die Konstruktur weiter gegeben (Resolution hat nur die Breite).
            graphics.PreferredBackBufferWidth = width;

            graphics.PreferredBackBufferHeight = height;
            // resolution is public and handed to Trial and AfterTrial as the real screen size.
            resolution.X = width;
            resolution.Y = height;

            // Definition eines Referenabildschirms um die Größe aller Texte zu bestimmen. Dann kann man bei einer unüblichen Aufloesung z.B. 1024 * 800 trotzdem
            // einen Textabstand beibehalten wie bei einer für den Kreis nichtoptimalen Aufloesung z.B. 1024 * 768. Die skalierten Texte verschieben sich um 
            // 0..8 Pixel was aber für die Textpositionierung nicht relevant ist

            refresolution.X = xRes_ref; refresolution.Y = yRes_ref;

            // moved from trial.cs
            trial.Fontpath = pathToFonts;
            // Abortbutton for trial
            trial.BAbbruchbutton = bAbbruchbutton;
            

            // Pass the run specific Parameters stored here or in Physicals to the dependend classes

            // Abort keys for trial
            trial.Abbruchtast1 = Abbruchtast1; //Abbruchtast1
            trial.Abbruchtast2 = Abbruchtast2; //Abbruchtast2
            // Trial gets both sizes: the real one for placement and the reference one for scaling
            // texts.
            trial.Res = resolution;
            trial.RefRes = refresolution;
            trial.ContentsubDir = ContentsubDir;

            trial.language = language;
            trial.Codepage = Codepage;
            trial.isasian = isasian;
            trial.WeiterText = strWeiterCaption;
            trial.istouch = isTouch;

            // passing values on to game
            game.XRes = width;
            // Game gets the screen size as XRes/YRes, replacing the config values it would
            // otherwise use.
            game.YRes = height;
            game.RefRes = refresolution;
            // Integer division after the double division truncates: t1 = 2500 gives 2.
            game.t1 = (int)(t1 / 1000);
            game.PathToBitmap = pathToBitmap;
            game.PathToFonts = pathToFonts;
            game.PathToSounds = pathToSounds;

            game.Abbruchtast1 = Abbruchtast1;
            game.Abbruchtast2 = Abbruchtast2;

            // Game gets the 16 colours derived in the constructor.
            game.SetPal(pal);

            game.Acceleration = acceleration;
            game.PelsPerKeystroke = pelsPerKeystroke;
            game.Sound = bSound;
            game.DrawWalls = bBorderline;
            game.WriteAdaptiveStageinAdaptiveTrials = bTxtAdaptiveStep;
            game.WriteNofBalls = bTxtBallCount;
            game.WriteNofPoints = bTxtHits;
            // Adaptive mode as decided from kmod or kart in the constructor.
            game.PermanentlyAdaptiveTrial = isadapt;
            game.Schlaegerbreite = racketLen;
            game.Schlaegerhoehe = racketHeight;
            game.Ballradius = radius;
            game.Daempfung_hor = xSpeedDecrement;
            game.Daempfung_ver = ySpeedDecrement;
            game.BallRuhe = tAuslauf;
            game.BallPause = tPause;
            game.Balltxt = csaText[1]; //"Ball";
            game.Hitstxt = csaText[2]; //"Anzahl Treffer";
            game.Stagetxt = csaText[3];//"Step";
            game.WriteAufNo = bAufNo;
            game.BallZufallsfarbe = bZufallsfarbe;
            game.TimeIncrement = timeIncrement;
            game.TimeIncrementStartAdap = timeIncrementStartAdap;
            // Game starts as a normal run; GameState passes bProbe to game.Initialize when the
            // game state is entered.
            game.Probelauf = false;
            game.bUebungsende = false;
            game.Probtxt = strPrb;
            game.NN = nn;
            game.NProb = nprob;
            game.V1 = v1;
            game.V2 = v2;
            game.ContentsubDir = ContentsubDir;

            game.language = language;
            game.isasian = isasian;

            // Valid only after ReadCustomer ran in the constructor.
            game.validLicence = bvalidLicence;
            game.istouch = isTouch;
            game.iscursorin = isCursorin;

            // Reset before the first state is entered; Trial or Game later set it from their
            // cancel results.
            bCancel = false;

            //Introtexte
            intro.StrProbelauf = strPrb;
            // Intro gets only texts and display settings, no resolution.
            intro.Fontpath = pathToFonts;

            intro.ContentsubDir = ContentsubDir;
            intro.language = language;
            intro.isasian = isasian;
            intro.istouch = isTouch;

            // AfterTrial gets the repeat-instruction flag so it can offer the instruction again.
            aftertrial.Res = resolution;
            aftertrial.RefRes = refresolution;
            aftertrial.Strnochmal = strInochmal;
            aftertrial.StrstarteUeb = strStarteUeb;
            aftertrial.Prbe = strPrbe;
            aftertrial.BInstrunochmal = this.bInstrunochmal;
            aftertrial.Fontpath = pathToFonts;
            aftertrial.ContentsubDir = ContentsubDir;
            aftertrial.language = language;
            aftertrial.isasian = isasian;
            aftertrial.istouch = isTouch;
            aftertrial.WeiterText = strWeiterCaption;

            //this is needed to set XRes to screen res but fail on Mac and Surface
            graphics.ApplyChanges();

            //and this starts fullscreen, but fails on mac (and Surface)
            graphics.ToggleFullScreen();

            

            // Goes through the setter, which first unloads whatever state the default enum value
            // names, then initializes Trial. base.Initialize afterwards calls LoadContent, so
            // trial.Initialize runs before the state classes load their content.
            GameState = EGameState.Trial;
            
            //base.Initialize() has been moved to the end
            base.Initialize();

        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // load content in each of the gamestates
            intro.LoadContent(Content, GraphicsDevice);
            // Each state loads its own assets from the shared ContentManager; Nothing is never
            // loaded here.
            trial.LoadContent(Content, GraphicsDevice);
            aftertrial.LoadContent(Content, GraphicsDevice);
            game.LoadContent(Content, GraphicsDevice);
            end.LoadContent(Content, GraphicsDevice);
            result.LoadContent(Content, GraphicsDevice);

        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// Since all content loading was passed to respective gamestate classes,
        /// method seems empty in ball.cs. 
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

            // currently update only a subset of gamestates dependent on current gamestate
            EGameState newState;

            // Each case calls the state's Update, which returns the next state; outputs such as
            // Probelauf or BCancel are read before assigning GameState, because the setter unloads
            // the old state right away.
            switch (gameState)
            {
                case EGameState.Intro:

                    newState = intro.Update(gameTime);

                    // change gamestate if necessary
                    if (newState != EGameState.Intro)
                    {
                        // Leaving Intro marks the offer as used.
                        bOfferUsed = true;
                        GameState = newState;
                    }

                    break;

                case EGameState.Trial:

                    newState = trial.Update(gameTime);

                    // change gamestate if necessary
                    if (newState != EGameState.Trial)
                    {
                        // The trial's choice decides whether the next Game run is a trial run;
                        // bCancel records an abort in the trial.
                        bProbe = trial.Probelauf;

                        bCancel = trial.BCanceled;
                        GameState = newState;



                    }

                    break;

                case EGameState.AfterTrial:

                    newState = aftertrial.Update(gameTime);

                    // change gamestate if necessary
                    if (newState != EGameState.AfterTrial)
                    {

                        // A requested repeat of the instruction is recorded in kused.
                        if (aftertrial.Instru)
                        {
                            kused |= (int)cf.fntonum("b1000000000");
                        }

                        // After the trial run no further trial is offered or run, so a later Trial
                        // or Game entry sees both flags false.
                        bProbe = false;
                        bOffer = false;

                        GameState = newState;
                    }

                    break;

                case EGameState.Game:

                    newState = game.Update(gameTime);

                    // change gamestate if necessary
                    if (newState != EGameState.Game)
                    {
                        // Kept for Result, which receives it through result.Initialize when that
                        // state is entered.
                        bCancel = game.BCancel;

                        GameState = newState;
                    }

                    break;

                case EGameState.End:
                    newState = end.Update(gameTime);

                    // change gamestate if necessary
                    if (newState != EGameState.End)
                    {

                        GameState = newState;
                    }

                    break;

                case EGameState.Result:
                    newState = result.Update(gameTime);

                    // change gamestate if necessary
                    if (newState != EGameState.Result)
                    {
                        GameState = newState;
                    }

                    break;

                // Nothing and unknown values do no work; entering Nothing already called Exit in
                // the setter.
                case EGameState.Nothing:
                default:

                    break;
            }

            // Runs after the state update so registered components also update.
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // clear everything to black
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

            // Only the current state draws, on a screen cleared to black each frame.
            switch (gameState)
            {
                // launch draw routine for current gamestate
                case EGameState.Trial:
                    trial.Draw(gameTime);
                    break;
                case EGameState.AfterTrial:
                    aftertrial.Draw(gameTime);
                    break;
                case EGameState.Intro:
                    intro.Draw(gameTime);
                    break;
                case EGameState.Game:

                    game.Draw(gameTime);

                    break;

                case EGameState.End:
                    end.Draw(gameTime);
                    break;
                case EGameState.Result:
                    result.Draw(gameTime);
                    break;
                // This is neccessary because if one game state is unloaded and the next is not yet initialized
                // we want XNA to DO nothing instead of unloading unloaded assets.
                case EGameState.Nothing:
                // Nothing draws nothing so no unloaded assets are used between states.
                default:
                    break;
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Every assignment, even to the same state, unloads the old state and then initializes the
        /// new one, so state objects are re-initialized on each entry.
        /// </summary>
        public EGameState GameState
        {
            // getter
            get { return gameState; }
            // setter
            set
            {
                // copy old state
                EGameState gameStateOld = gameState;

                // unload assets loaded by old game state
                switch (gameStateOld)
                {
                    // Unload receives this Game instance.
                    case EGameState.Nothing:
                        nothing.Unload(this);
                        break;
                    case EGameState.Trial:
                        trial.Unload(this);
                        break;
                    case EGameState.AfterTrial:
                        aftertrial.Unload(this);
                        break;
                    case EGameState.Intro:
                        intro.Unload(this);
                        break;
                    case EGameState.Game:

                        game.Unload(this);
                        break;
                    case EGameState.End:
                        end.Unload(this);
                        break;
                    case EGameState.Result:
                        result.Unload(this);
                        break;
                }

                // set new gamestate
                gameState = value;

                // init new gamestate
                switch (gameState)
                {
                    // Entering Nothing ends the program.
                    case EGameState.Nothing:
                        this.Exit();
                        break;
                    case EGameState.Trial:
                        // bOffer decides whether Trial offers a trial run; when it does, kabot
                        // records that.
                        trial.Initialize(this, bOffer);
                        if (bOffer)
                        {
                            kabot |= (int)cf.fntonum("b10000");
                        }

                        break;
                    case EGameState.AfterTrial:
                        aftertrial.Initialize(this);
                        // kabot marks the repeat-instruction option whenever AfterTrial is entered
                        // with it enabled.
                        if (bInstrunochmal)
                        {
                            kabot |= (int)cf.fntonum("b1000000000");
                        }

                        break;
                    case EGameState.Intro:
                        intro.Initialize();
                        break;
                    case EGameState.Game:

                        // A trial run is recorded in kused before Game starts with bProbe.
                        if (bProbe)
                        {
                            kused |= (int)cf.fntonum("b10000");
                        }
                        
                        //Load Assets for game
                        game.Initialize(bProbe);
                        break;
                    case EGameState.End:
                        end.Initialize();
                        break;
                    case EGameState.Result:
                        // readResults must come first, since it copies Game's and Ball's values
                        // into Result before result.Initialize uses them with bCancel.
                        readResults();
                        result.Initialize(bCancel);
                        break;

                }
            }
        }

        /// <summary>
        /// Reads the E-file: a header, the quoted text lines up to a "**" marker, some skipped
        /// blocks and then one comma-separated parameter line; any failure is rethrown with the
        /// prefix "Error while reading Edatei: ".
        /// </summary>
        protected void ReadEdatei()
        {
            // Same name choice as testUnicode: ".txt" is appended only when the plain name is
            // missing.
            string filenameEdatei = strInn + strEdatei;
            if (!System.IO.File.Exists(strInn + strEdatei))
                filenameEdatei += ".txt";

            try
            {
                // With Codepage -1 StreamReader uses its default handling; otherwise code page 850
                // is forced.
                if (Codepage == -1)
                    file = new StreamReader(filenameEdatei);
                else 
                    file = new StreamReader(filenameEdatei, System.Text.Encoding.GetEncoding(Codepage));

                // Lweg is called with line counts; its bool result is only checked in the ksc loop
                // below.
                cf.Lweg(file, 2);
                String temp;
                String[] instruction;
                // At most 21 lines are read. A "**" line at i = 3 gives lasttxt = 2 with
                // csaText[0..2] filled; without a marker lasttxt keeps its earlier value. A null
                // from ReadLine at end of file throws on StartsWith and is wrapped below.
                for (int i = 0; i <= 20; i++)
                {
                    temp = file.ReadLine();
                    if (temp.StartsWith("**"))
                    {
                        lasttxt = i - 1;
                        break;
                    }
                    // Only the surrounding quotes are removed; the rest of the line is stored as
                    // is.
                    csaText.SetValue(temp.Trim('"'), i);
                }
                // One Lweg call per index from 2 to ksc: ksc = 4 makes three calls, ksc below 2
                // makes none. A false result throws "MAIN:input past end:".
                for (int i = 2; i <= ksc; i++)
                    if (!cf.Lweg(file, 3))
                        throw new Exception("MAIN:input past end:");

                cf.Lweg(file, 1);

                temp = file.ReadLine();

                // Needs 11 fields; fewer throws IndexOutOfRangeException, which the catch wraps.
                instruction = temp.Split(',');
                strKart = instruction[0];
                racketLen = Convert.ToInt32(instruction[1]);
                radius = Convert.ToInt32(instruction[2]);

                // Invariant culture makes "." the decimal separator whatever the machine locale.
                acceleration = (float)Convert.ToDouble(instruction[3], System.Globalization.CultureInfo.InvariantCulture);
                xSpeedDecrement = (float)Convert.ToDouble(instruction[4], System.Globalization.CultureInfo.InvariantCulture);
                ySpeedDecrement = (float)Convert.ToDouble(instruction[5], System.Globalization.CultureInfo.InvariantCulture);
                timeIncrement = (float)Convert.ToDouble(instruction[6], System.Globalization.CultureInfo.InvariantCulture);
                timeIncrementStartAdap = (float)Convert.ToDouble(instruction[7], System.Globalization.CultureInfo.InvariantCulture);
                tAuslauf = (float)Convert.ToDouble(instruction[8], System.Globalization.CultureInfo.InvariantCulture);
                tPause = (float)Convert.ToDouble(instruction[9], System.Globalization.CultureInfo.InvariantCulture);
                iColorLine = Convert.ToInt32(instruction[10]);
                pelsPerKeystroke = 5;

                file.Close();

            }
            catch (Exception e)
            {
                // The reader is kept in the file field, so the catch can close it before
                // rethrowing with the original exception text appended.
                if (file != null) file.Close();
                throw new Exception("Error while reading Edatei: " + e);
            }
        }

        /// <summary>
        /// Copies the run settings from CVOR, built from the process folder given on the command
        /// line.
        /// </summary>
        protected void ReadCVOR()
        {
            // A process folder holding a space comes quoted from Commandline; the path has none.
            garralor.CVOR cvor = new garralor.CVOR(strProzess.Trim('"'));

            xRes = cvor.xRes;
            yRes = cvor.yRes;
            khar = cvor.khar;
            iMchoiTimerInterval = cvor.iMchoiTimerInterval;
            tavs = cvor.tavs;
            kmod = cvor.kmod;
            kout = cvor.kout;
            kva = cvor.kva;
            kfmod = cvor.kfmod;
            t1 = cvor.t1;
            vscan = cvor.vscan;
            vtast = cvor.vtast;
            // The whole csaPath array is replaced by CVOR's, so its length comes from there.
            csaPath = cvor.csaPath;
            strGXXTriple = cvor.strGXXTriple;
            strWavPfadUser = cvor.strWavPfadUser;

        }

        /// <summary>
        /// Charset and main font come from csaPath[0] and the language as it appears in
        /// csaPath[15].
        /// </summary>
        protected void ReadCharset()
        {
            garralor.Charset ch = new garralor.Charset(csaPath[0], csaPath[15]);

            charset = ch._charset;
            strMainFont = ch.strMainFont;
        }

        protected void Read_PAL64 ()
        {
            // The local of the same name shadows the field; this.pal64 receives its Pal64 array.
            garralor.PAL64 pal64 = new garralor.PAL64(csaPath[0], "stdvga64");
            this.pal64 = pal64.Pal64;
        }
        /// <summary>
        /// Same loader with "stdvga16", keeping its Pal16 array in pal16.
        /// </summary>
        protected void Read_PAL16()
        {
            garralor.PAL64 pal16 = new garralor.PAL64(csaPath[0], "stdvga16");
            this.pal16 = pal16.Pal16;
        }

        // non-imperative
        protected void ReadPRB()
        {
            // Needs strInn and Codepage, so it must run after testUnicode.
            garralor.PRB prb = new garralor.PRB(strInn, Codepage);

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

        /// <summary>
        /// Parses the command line; a missing E-file name stops startup with an exception.
        /// </summary>
        protected void ReadCommandline()
        {
            garralor.Commandline cl = new garralor.Commandline(commandline);

            strProzess = cl.strProzess;
            strEdatei = cl.strEdatei;
            if (strEdatei.Length == 0)
            {
                throw new Exception("Edatei wurde nicht übergeben.");
            }

            // ksc sets how many blocks ReadEdatei skips; nn and nprob go to Game, and nprob also
            // decides the trial offer.
            k = cl.k;
            ksc = cl.ksc;

            maus = cl.maus;
            nn = cl.nn;
            nprob = cl.nprob;



        }

        /// <summary>
        /// Fills Result from the values Game has after its run and from the flag words collected in
        /// this class; called by the GameState setter just before result.Initialize.
        /// </summary>
        protected void readResults()
        {

            // Result gets isUnicode so it can match the encoding of the input files.
            result.isUnicode = isUnicode;
            result.Aw = game.Aw;
            result.Awh1 = game.Aw1;
            result.Awh2 = game.Aw2;
            result.Fe = game.Fe;
            result.Feh1 = game.Feh1;
            result.Help = help;
            result.Iss = iss;
            result.Kabot = kabot;
            result.Kadap = game.Kadap;
            result.Kart = kart;
            result.Kfb = kfb;
            result.Kgw = kgw;
            result.Kused = kused;
            result.N = game.N;
            result.Ncancel = game.NCancel;
            result.Nr = game.Nr;
            result.StrAdp = game.Stradp;
            result.StrEW = game.StrEW;
            // The results file lands in csaPath[9] as "R.DAT".
            result.StrFilename = csaPath[9] + strRdat;
            result.StrKkv = strKkv;
            // ts, tk, v3, v4, z3 and z4 still hold their field initializers, since this class
            // never assigns them again.
            result.Tk = tk;
            result.Ts = ts;
            result.V1 = game.V1;
            result.V2 = game.V2;
            result.V3 = v3;
            result.V4 = v4;
            result.Vty = vty;
            result.Z1 = z1;
            result.Z2 = z2;
            result.Z3 = z3;
            result.Z4 = z4;

        }

        /// <summary>
        /// Builds a short name from the first line of the InstrWav file in csaPath[9]; Trial
        /// prefixes it with "ball".
        /// </summary>
        private string ReadInstrWav()
        {
            // ".txt" is appended when the plain name is missing, as for the E-file.
            string filenameInstruwav = csaPath[9] + strInstrWav;
            if (!System.IO.File.Exists(filenameInstruwav))
                filenameInstruwav += ".txt";
            try
            {
                // Uses the same code page choice as the E-file.
                if (Codepage == -1)
                    file = new StreamReader(filenameInstruwav);
                else
                    file = new StreamReader(filenameInstruwav, System.Text.Encoding.GetEncoding(Codepage));

                string temp = file.ReadLine();

                string instrWav;

                // Takes the last characters and the first two: for "PQRSTUVW" position 3 holds
                // "S", so the result is "RS" + "PQ" = "RSPQ"; for "PQR_TUVW" it is "QR_" + "PQ" =
                // "QR_PQ". Lines under 7 characters throw and are wrapped below.
                if (temp.Substring(temp.Length - 5, 1) == "_")
                    instrWav = temp.Substring(temp.Length - 7, 3) + temp.Substring(0, 2);
                else
                    instrWav = temp.Substring(temp.Length - 6, 2) + temp.Substring(0, 2);

                file.Close();
                return instrWav;
            }
            catch (Exception e)
            {
                // Closes the reader and rethrows with the prefix "Error while reading INSTRWAV: ".
                if (file != null) file.Close();
                throw new Exception("Error while reading INSTRWAV: " + e);
            }
        }

        /// <summary>
        /// Sets bvalidLicence as a side effect and returns the trimmed licence text, which
        /// Initialize renders into the shared licence texture.
        /// </summary>
        private string ReadCustomer()
        {
            string licence;
            // The Unicode case passes csaPath[9] and csaPath[0] separately.
            if (isUnicode)
            {
                garralor.CheckCustomer cc = new garralor.CheckCustomer(csaPath[9], csaPath[0]);
                this.bvalidLicence = cc.ValidLicence;
                licence = cc.Licence.Trim();
            }
            else
            {
                // The non-Unicode case passes a single path built from csaPath[9], "CKON5" and the
                // language from csaPath[15].
                garralor.CheckCustomer cc = new garralor.CheckCustomer(csaPath[9] + "CKON5" + csaPath[15]);
                this.bvalidLicence = cc.ValidLicence;
                licence = cc.Licence.Trim();
            }

            return licence;


        }
    }
    #endregion
}
