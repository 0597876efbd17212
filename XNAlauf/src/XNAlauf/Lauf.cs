/*
 * Sets up and runs a full-screen XNA session whose screens are the intro, trial, after-trial,
 * game, end and result objects. The constructor reads all settings up front, and its order
 * matters. The command line gives the process file, which gives csaPath and the language folder.
 * The E-file's encoding decides Codepage before any text file is read. The E-file then supplies
 * the timing, list and colour fields that the list header, variant choice and palette depend on.
 * Initialize pre-renders text into textures, hands the settings to trial and game, and enters the
 * Trial state. The GameState setter unloads the old screen and initializes the new one, while
 * Update and Draw forward to whichever screen is current. Every file reader reuses the single file
 * field, opening and closing it in turn.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using System.IO;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;


namespace XNAlauf
{
	/// <summary>
	/// Holds every setting read from the process, E-file, list, delay and VAR files, and passes
	/// them into the screen objects. Those objects run the actual session.
	/// </summary>
	public class Lauf : Microsoft.Xna.Framework.Game
	{
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, string text, string caption, uint type);

        /// <summary>
        /// Returns the input locale handle for a thread; its low word is the language identifier,
        /// which the constructor extracts as four hex digits.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetKeyboardLayout(uint dwLayout);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetKeyboardLayoutName")]
        private static extern Int64 GetKeyboardLayoutName(System.Text.StringBuilder pwszKLID);
        private const Int32 KL_NAMELENGTH = 9; // number of characters in klid value buffer + 1 (null terminator)

        /// <summary>
        /// Reference resolution, passed to trial and game as RefRes next to the real back-buffer
        /// size.
        /// </summary>
        static int xRes_ref = 640;
        static int yRes_ref = 480;
        /// <summary>
        /// Stays "00000000" unless the foreground layout appears in supportedKeyLayout; then it
        /// holds that eight-digit identifier.
        /// </summary>
        public static string keyboardlayout;
        /// <summary>
        /// Left true by the constructor for any layout, listed or not, except the two identifiers
        /// it tests explicitly.
        /// </summary>
        public static bool klayoutsupported = false;

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// Flag 1 activates the loaded layout as well as loading it; both the constructor and
        /// Update call it that way.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "LoadKeyboardLayout")]
        private static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint Flags);
        
        /// <summary>
        /// Helper whose fnisbit, fntonum and Lweg calls drive the bit tests, binary-string
        /// conversions and line positioning throughout this class.
        /// </summary>
        private garralor.CommonFunctions cf = new garralor.CommonFunctions();

        
        GraphicsDeviceManager graphics;
        /// <summary>
        /// One reader field shared by every file method; each method assigns a new StreamReader and
        /// closes it again on success.
        /// </summary>
        StreamReader file;
        string commandline;
        string language;

        SizeF TextSize;

        /// <summary>
        /// Static so that screens can read and set it; -1 means a variant still has to be picked on
        /// screen, otherwise it holds the variant number minus one, which varSelected adds back.
        /// </summary>
        public static int TrialVariante{get;set;}
        /// <summary>
        /// Fixed content subfolder handed to trial and game so they load their assets from it.
        /// </summary>
        public string ContentsubDir
        {
            get { return "lauf\\"; }
        }
        /// <summary>
        /// Set from testUnicode; it decides Codepage, whether the keyboard list is read and which
        /// CheckCustomer constructor is used.
        /// </summary>
        public bool isUnicode { get; set; }
        /// <summary>
        /// -1 when isUnicode, otherwise 850; every reader that honours it opens the default UTF-8
        /// reader for -1 and Encoding.GetEncoding(Codepage) otherwise.
        /// </summary>
        public int Codepage { get; set; }
        public bool isTouch { get; set; }
        /// <summary>
        /// Exposes bInstrusprechen, which the constructor derives from tavs.
        /// </summary>
        public bool SpeakInstru
        {
            get { return bInstrusprechen; }
        }
        /// <summary>
        /// Backing field of GameState; Update and Draw switch on it, and transitions go through the
        /// property so the unload and initialize calls run.
        /// </summary>
        EGameState gameState;

        #region Dateien
        string strRdat = "R.DAT"; //Resultatedatei
        string strInstrWav = "Instrwav"; //Instruwav-Pfad
        /// <summary>
        /// Language folder built from csaPath[1] plus the language code; the E-file, PRB texts and
        /// list files are all looked up in it.
        /// </summary>
        string strInn;     //Pfad der Edatei
        #endregion

        /// <summary>
        /// Shared random source for a negative start position and for shuffling the task order in
        /// ReadList.
        /// </summary>
        Random _rd;

        // Bildschirmauflösung
        int height;
        int width;
        /// <summary>
        /// Aspect ratio of the current display mode, passed to game as a float.
        /// </summary>
        double ratio;

        // Abbruchbuttons
        bool bAbbruchbutton = false;
        /// <summary>
        /// Derived from vscan in the constructor; stays Keys.None for any code other than 8 or 4.
        /// </summary>
        public Keys Abbruchtast1{get; set;}
        /// <summary>
        /// Derived from vtast in the constructor; only the codes 14, 16, 45, 46 and 83 map to a
        /// key, all others give Keys.None.
        /// </summary>
        public Keys Abbruchtast2{get; set;}

        // Gültigkeit der Lizenz
        bool bvalidLicence = false;

        // Asiansprachen
        bool isasian = false;

        /// <summary>
        /// Copied from trial.BCanceled or game.BCancel when those states are left, and handed to
        /// result.Initialize.
        /// </summary>
        bool bCancel = false;

        Intro intro;
        Trial trial;
        AfterTrial aftertrial;
        Game game;
        End end;
        Result result;
        Nothing nothing;

        String strLicence;
        

        /// <summary>
        /// Licence line rendered by RenderAsianText; the same texture and size are given to both
        /// trial and game.
        /// </summary>
        Texture2D Lizenztexture;
        SizeF Lizenztexturesize;

        #region AAPRO Variablenvereinbarung
        int xRes; //xDisplayRes
        int yRes; //yDisplayRes
        /// <summary>
        /// The constructor tests this with fnisbit at 11 to decide bAbbruchbutton.
        /// </summary>
        int khar;  //harware configuration
        int iMchoiTimerInterval;  //mouse timer events in milliseconds
        /// <summary>
        /// In the constructor, fnisbit(tavs, 1) sets bInstrusprechen and fnisbit(tavs, 2) sets
        /// isTouch.
        /// </summary>
        int tavs; // Bit 0: Instruktion soll gesprochen werden
                  // Bit 1: Instruktion soll nicht angezeigt werden
        int kmod;
        int kout;
        int nBitPPixelDX; //bit per pixel depth, bei null wird die aktuelle Bittiefe des Graphics Treibers verwendet.
        /// <summary>
        /// Selects the variant rule in CheckVariant: 1 advances the stored variant, 2 asks on
        /// screen when there is more than one, 3 and 4 force the first or second variant.
        /// </summary>
        int kva;  //Erzeugung von Variantenkennziffern
        /// <summary>
        /// Masked with the binary constant in the constructor to give kfb, which goes into the
        /// result.
        /// </summary>
        int kfmod; //FBmodus
        double t1;
        /// <summary>
        /// Mapped to Abbruchtast1: 8 gives LeftAlt, 4 gives LeftControl.
        /// </summary>
        int vscan; //Abbruchtaste 1 in scancode (DX)
        int vtast; //Abbruchtaste 2 in ASCII-Code (AAPRO)
        string strGXXTriple; //laguage triplet for pro-find
        string strWavPfadUser;
        string strProzess;  //Prozessdateiname
        string strEdatei;   //Listendateiname

        /// <summary>
        /// Together with ksc this forms the one-based position (k - 1) * 20 + ksc inside the VAR
        /// file.
        /// </summary>
        int k;      //Kursnummer
        /// <summary>
        /// Also decides how many blocks ReadEdatei passes before it reads the timing record.
        /// </summary>
        int ksc;    //Szenariennummer
        int maus;   //Maus oder Touch true(Modell 4160) or false(Modell 4151)
        
        /// <summary>
        /// Task count per run: ReadList reads this many tasks when not skipping, and the variant
        /// count is the free task count divided by it.
        /// </summary>
        int nn;     //n von der Kommandozeile
        #endregion

        //Werte aus CPRB und PRB werden in folgende Variablen geschrieben
        int nprob;
        int charset ;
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
        string strWeiter;
        string strWeiterCaption;
        string strWeiterKeys;
        string strInstruct;
        string strInochmal;
        string strStarteUeb;
        string strOK;
        string strEnter;

        string ja1;
        string nein1;

        Vector3[] pal64;
        Vector3[] pal16;
        Vector3[] PalExtra;

        /// <summary>
        /// Index of the last text line stored before the "**" marker; GetEdateiColors adds
        /// iColorLine to it to find the colour line.
        /// </summary>
        int lasttxt;//letzter benutzter text - 1

        /// <summary>
        /// Bit field from the E-file record: bit 0 is rejected, bit 1 turns on running text and
        /// bDX, bit 2 speed shift, bit 5 shuffling, bit 13 variants, bit 14 sound.
        /// </summary>
        int kart;    //Aktivierungskennung der Setvariablen aus der Edatei
        int cline;  //Draw Linie Nummer cline-te Linie
        double tdemo;  //Zeit im normalen 4ms Raster bis ein weiteres Vorschauzeichen kommt
        double tantw; //Reaktionszeit für die Antwort
        double tfb; //Zeit im aktuellen 4ms Raster für Feedback auf Fehler bzw für die Vorprüfung
        /// <summary>
        /// Read from field 6 of the E-file record and passed to game unchanged.
        /// </summary>
        int nMaxAnsw; //maximale Zahl erlaubter Antworten, wird zu 6 gesetzt, wenn im Modus touch.
        float sigchars;
        string strListfile; //Listendateiname
        /// <summary>
        /// Tasks passed at the start of the list before reading; a negative value is replaced by a
        /// random start in the constructor.
        /// </summary>
        float von; //Von-te Aufgabe
        /// <summary>
        /// When above zero ReadList stops after this many tasks; the skip mode sets it to -1 so
        /// that no cap applies.
        /// </summary>
        float bis; //bis-te Aufgabe
        int iColorLine; //Angabe der Zeile, in der die Farben neu definiert werden.
        double t1_x;
        double tdemo_x;
        double tantw_x;
        double tfb_x;
        
        //Alle ableitungen von KART
        bool bSpeedShift;
        bool isVaria; 
        bool isRunTxt;
        

        /// <summary>
        /// Frames per new letter, always the truncated value of fIncrease * 2, for example 2.0
        /// gives 4 and 2.7 gives 5.
        /// </summary>
        int iSpeed; //Framecounter for new letters

        bool bDX;   //true=Darstellung von Text mit Schriftarten von Dealindex
		
		bool soundon;
        /// <summary>
        /// Second line of the delay file; the running-text speeds are divided by it.
        /// </summary>
        float dxTuneFactor; //Factor for Speedshift and Directx

        /// <summary>
        /// First line of the list file; its first whitespace-separated token is read as the total
        /// task count and the text "/skip" switches on isSkip.
        /// </summary>
        string strAlfa; // String aus der Listendatei in erster Zeile
        int n; //Enthält in Blockentwurfeingabe die Anzahl der einzugebenen Probleme.
        /// <summary>
        /// Tasks passed after von so that each variant starts on its own slice of the list; set in
        /// varSelected.
        /// </summary>
        int nz; //Zahl der Probleme, die durch die Variantenfunktion am Anfang übersprungen werden beim B
        /// <summary>
        /// Free tasks: the total from strAlfa minus von.
        /// </summary>
        int g; //freie Probleme in Liste
        /// <summary>
        /// Number of variants, the free tasks divided by nn and capped at 26 so that 64 plus the
        /// number stays within 'A' to 'Z'.
        /// </summary>
        int nVarianten; //Anzahl der Varianten
        int varnumber; //gewählte Variante ohne Leseschutz
        bool isSkip; //Probleme überspringen
        bool bVariante; //Indikator ob Variantenauswahl global durchgeführt wurde

        bool bInstrusprechen; //Variable ob die Instruktion gesprochen werden soll.

        string strKkv;

        /// <summary>
        /// Original list position of each task read, filled from index 1 and shuffled in ReadList
        /// when kart bit 5 is set.
        /// </summary>
        float[] z = new float[200]; 
        /// <summary>
        /// Task prompt for each index from 1 upward, joined from all lines before the "*" answer
        /// line.
        /// </summary>
        string[] csaVorgabe = new string[200]; //Vorgaben aus der Edatei
        string[] csaLoesung = new string[200]; //Lösugen aus der Edatei
       
        /// <summary>
        /// Quoted text lines from the top of the E-file, stored with their quotes removed.
        /// </summary>
        string[] csaText = new string[50];
        string[] csaPath = new string[16];
        string[] csaInstructionLine = new string[50];
        
        #region Defaultzeiten
        int FontLaufHeight = 60;    //Ursprung: t8 Ylage / 480*w1
        float fIncrease = 2.0f;     //Ursprung: t2         //BufferSize Vertikal = 2*Fontsize
        float DeltaIncr = 0.5f;     //Ursprung: t3

        int[] Color = new int[16];
        Vector3[] pal = new Vector3[16];

        /// <summary>
        /// Up to 20 keyboard entries from the keyboard list: column 0 holds the description and
        /// column 1 the eight-digit layout identifier.
        /// </summary>
        string[,] KeyBoardID = new string[20,2];
        /// <summary>
        /// Layout identifiers compared in the constructor; in Unicode mode Initialize overwrites
        /// its first entries with those from the keyboard list.
        /// </summary>
        public string[] supportedKeyLayout = new string[]{"00000407", 
                                   "00000408", 
                                   "00000409", 
                                   "00000425", 
                                   "00000410", 
                                   "00000411", 
                                   "00000412", 
                                   "00000413", 
                                   "00000414", 
                                   "00000415", 
                                   "0000040A", 
                                   "0000040C", 
                                   "00000427", 
                                   "00000816", 
                                   "00000419", 
                                   "0000041F",
                                   "00000424"};
        /// <summary>
        /// Number of rows filled in KeyBoardID; it stays 0 when the keyboard list is not read.
        /// </summary>
        int AnzahlKeyboardIDs;
        /// <summary>
        /// Row of KeyBoardID whose layout is active, or -1 when none matches; Update compares it
        /// with game.comboCursor to notice a change.
        /// </summary>
        int keyboardCursor=0;
        string keyboardCode = "";
        #endregion






        #region globale DX-Variablen

        public Vector2 resolution;
        public Vector2 refresolution;

        #endregion

        #region global Variablen

        int help = -999;
        int kabot;
        int kused;
        /// <summary>
        /// Default values in this region that are not changed before readResults are written to the
        /// result unchanged.
        /// </summary>
        int kadap = -999; //kennziffer für Adaptivität
        int kgw = 8; //kennziffer für gleitwortmethode
        int kfb; //Kennziffer welcher Feedback verwendet wird.
        int vty = 7;

        /// <summary>
        /// Never assigned again in this class, so readResults always passes -99999 for v1 to v4.
        /// </summary>
        long v1 = -99999;   //reserve parameter for ReadRdat
        long v2 = -99999;   //reserve parameter for ReadRdat
        long v3 = -99999;   //reserve parameter for ReadRdat
        long v4 = -99999;   //reserve parameter for ReadRdat
        float z1 = -99999; //reserve Parameter for ReadRdat
        float z2 = -99999;  //reserve Parameter for ReadRdat
        float z3 = -99999;  //reserve Parameter for ReadRdat
        float z4 = -99999;  //reserve parameter for ReadRdat

        double ts = -999;
        double tk = -999;

#endregion

        /// <summary>
        /// The reads below depend on each other, so their order must be kept.
        /// </summary>
        public Lauf(String commandline)
        {
            keyboardlayout = "00000000";
            klayoutsupported = true;

            // Asks which layout the thread owning the foreground window uses, activates that
            // layout for this process and remembers its identifier.
            uint id = 0;
            // The handle is printed in hex, and the last four digits are its low word; for example
            // a handle ending in ABCD gives kbl "0000ABCD".
            string foregroundid = GetKeyboardLayout(GetWindowThreadProcessId(GetForegroundWindow(), out id)).ToString("X");
            string kbl = "0000"+foregroundid.Substring(foregroundid.Length-4);
            LoadKeyboardLayout(kbl, 1);
            keyboardCode = kbl;
            // Stops at the first match; an unlisted layout leaves keyboardlayout at its default
            // but is still loaded and stored in keyboardCode.
            for (int i = 0; i < supportedKeyLayout.Length; i++)
            {
                if (kbl == supportedKeyLayout[i])
                {
                    keyboardlayout = kbl;
                    if (kbl == "00000411" || kbl == "00000412") klayoutsupported = false;
                    break;
                }
            }
            // XNA needs the graphics device manager to be created in the Game constructor, before
            // Initialize runs.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            z = new float[200];
            csaVorgabe = new string[200];
            csaLoesung = new string[200];
            _rd = new Random();

            this.commandline = commandline;
            // Each screen is given the same graphics manager; Result and Nothing are created
            // without it.
            intro = new Intro(graphics);
            trial = new Trial(graphics);
            aftertrial = new AfterTrial(graphics);
            game = new Game(graphics);
            end = new End(graphics);
            result = new Result();

            nothing = new Nothing();


           

           
            //Dateieinlesen
            
            #region Entscheiden Touch oder Maus

            ReadCommandline();
            // ReadCommandline must come first, because it supplies strProzess, the file that
            // ReadCVOR opens.
            ReadCVOR();

            isTouch = cf.fnisbit(tavs, 2);
            #endregion

            // csaPath only exists after ReadCVOR; for example csaPath[1] "data\" and language "de"
            // give strInn "data\de\".
            language = csaPath[15].ToLower();
            strInn = csaPath[1] + language + System.IO.Path.DirectorySeparatorChar;

            //nach EFile-Prefixen mit *.TXT und ohne *_uni.txt suchen und Codepage eintragen.
            isUnicode = testUnicode();
            // testUnicode needs strInn and strEdatei, and must run before ReadPRB, ReadEdatei and
            // the other readers that choose their decoder by Codepage.
            if (isUnicode) Codepage = -1; //Für eine UTF8-Datei gilt Codepage -1, sonst ISO-8859-15 = Codepage 850
            else Codepage = 850;

            #region Abbruchtasten anlegen
            // The scan code from the process file picks the first abort key.
            switch (vscan)
            {
                case 8:
                    Abbruchtast1 = Keys.LeftAlt;
                    break;
                case 4:
                    Abbruchtast1 = Keys.LeftControl;
                    break;
                default:
                    Abbruchtast1 = Keys.None;
                    break;
            }
            // The second abort key comes from the process file's key code; for example 45 selects
            // Keys.X.
            switch (vtast)
            {
                case 14:
                    Abbruchtast2 = Keys.Back;
                    break;
                case 16:
                    Abbruchtast2 = Keys.Q;
                    break;
                case 45:
                    Abbruchtast2 = Keys.X;
                    break;
                case 46:
                    Abbruchtast2 = Keys.C;
                    break;
                case 83:
                    Abbruchtast2 = Keys.Delete;
                    break;
                default:
                    Abbruchtast2 = Keys.None;
                    break;
            }
            
            // Bit 11 of khar decides whether an on-screen abort button is offered; trial and game
            // both receive the flag.
            if (cf.fnisbit(khar, 11))
            {
                bAbbruchbutton = true;
            }
            else
            {
                bAbbruchbutton = false;
            }
            #endregion

            // ReadPRB and Read_PAL64 only need csaPath, strInn and Codepage, which are all set by
            // this point.
            ReadCharset();
            ReadPRB();   //PRB einlesen
            Read_PAL64(); //PAL64 einlesen

            // ReadEdatei must run before GetEdateiColors and ReadListHeader, which use lasttxt,
            // iColorLine and strListfile from it.
            ReadEdatei(); //Edatei einlesen
            //Default-Wert für Instruktionszeile setzen
            csaInstructionLine.SetValue("*", 1);

            // The keyboard list is only read in Unicode mode; without it AnzahlKeyboardIDs stays
            // 0.
            if (isUnicode) ReadKeyboardlist("keyboardID.txt"); 
            // The delay factor has to be known before the running-text speeds below are scaled.
            ReadDelay();
            if (isRunTxt)
            {
                // Running-text speeds are scaled by dxTuneFactor. For example, fIncrease 2 with a
                // factor 0.5 becomes 4. A factor of 0 gives infinity, not an exception. iSpeed is
                // derived again from the scaled fIncrease, as in ReadEdatei.
                fIncrease /= dxTuneFactor;
                // DeltaIncr is scaled the same way, for example 0.5 with factor 0.5 becomes 1.0.
                DeltaIncr /= dxTuneFactor;
                iSpeed = (int)(fIncrease * 2.0f);
            }
          
            // ORs into kabot the bit pattern that fntonum returns for this binary string; the
            // other bits keep their value.
            kabot = kabot|(int)cf.fntonum("b10000000");
           

            // The demo time from the E-file is reported as Z3, while Z1 and Z2 come from game.
            z3 = (float)tdemo;

            // Only the bits of kfmod that are also set in this binary mask are kept as kfb.
            kfb = (int)cf.fntonum("b11000011111")&kfmod;
            // Needs lasttxt and iColorLine, so it can only run after ReadEdatei.
            GetEdateiColors(); 
            ReadListHeader(strListfile);
            if (strAlfa.Contains("/skip"))
            {
                isSkip = true;
            }
            else 
            {
                isSkip = false;
            }
            // In skip mode the whole list is read from its start, with no start offset and no
            // upper limit.
            if (isSkip)
            {
                von = 0;
                bis = -1;
            }
            else
            {
                // A negative von asks for a random start between 0 and |von|. For example, -10
                // gives a whole number from 0 to 9, the count of tasks that ReadList skips.
                if (von < 0) von = (float)Math.Floor(_rd.NextDouble() * Math.Abs(von)); //Zufällige Position, wenn von negativ angegeben ist
            }
         
            if (isVaria)
            {
                // Split(null) splits on whitespace; for example a header "120 ..." with von 20
                // gives g = 100, and nn 10 then gives nVarianten 10.
                g = (int)(Convert.ToInt32(strAlfa.Split(null).GetValue(0)) - von);
                nVarianten = Math.Min(g / nn, 26);
                // CheckVariant returns a one-based variant number, or 99 when the player has to
                // choose one on screen.
                varnumber = CheckVariant();
                if (varnumber == 99)
                {
                    //Variantenauswahl wird gestartet
                    bVariante = true;
                    // -1 tells the trial screen that no variant is chosen yet; bVariante makes
                    // trial.Initialize show the selection.
                    TrialVariante = -1;
                }
                else
                {
                    bVariante = false;
                    TrialVariante = varnumber -1;
                }
            }
            else bVariante = false;
            // Bit 1 of tavs asks for the instruction to be spoken.
            if (cf.fnisbit(tavs, 1)) bInstrusprechen = true;
            else bInstrusprechen = false;
            // Builds the trial's path to the instruction sound from the fixed prefix and the
            // mnemonic returned by ReadInstrWav.
            trial.PathToInstruwav = @"lauf" + ReadInstrWav();
            //varSelected wird mit der globalen Variantenauswahl in Game ausgeführt    
        }

        /// <summary>
        /// Prefers the E-file name without extension; only when that is missing and a .txt copy
        /// exists is the copy checked for a Unicode byte order mark.
        /// </summary>
        public bool testUnicode()
        {
            if (!File.Exists(strInn + strEdatei) && File.Exists(strInn + strEdatei + ".txt"))
            {
                StreamReader reader = new StreamReader(strInn + strEdatei + ".txt");
                // StreamReader only detects the encoding from the byte order mark once it has
                // read, so one character is read before CurrentEncoding is checked.
                reader.Read();
                if (reader.CurrentEncoding.EncodingName == "Unicode")
                {
                    reader.Close();
                    return true;
                }
                throw new Exception("wrong encoding in Efile");
            }
            // When both names exist, the plain file wins and the session runs with Codepage 850.
            if (File.Exists(strInn + strEdatei)) return false;
            throw new Exception("Efile not found.");
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // -1 from the process file means "use the desktop's current display mode" for that
            // dimension.
            if(yRes ==-1)
            {
                height = graphics.GraphicsDevice.DisplayMode.Height;
            }
            else
            {
                height = yRes;
            }
            
            if (xRes == -1)
            {
                width = graphics.GraphicsDevice.DisplayMode.Width;
            }
            else
            {
                width = xRes;
            }
            // The preferred size only takes effect at the ApplyChanges call further down.
            graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;
           
            
           
            ratio = graphics.GraphicsDevice.Adapter.CurrentDisplayMode.AspectRatio;

            // Shared font for every texture rendered through RenderAsianText, the licence line
            // included.
            Font arialUnicode = new Font("Arial Unicode MS", 22, FontStyle.Regular);

            // For these two language codes the headline, instruction and button texts are drawn
            // from pre-rendered bitmaps instead of sprite fonts.
            if (language == "kr" || language == "jp") isasian = true;
            else isasian = false;


            string[] Instruction = new string[2];

            // Reads the headline and instruction body from csaPath[9] with the session's Codepage;
            // a newline is appended to the body.
            garralor.Instruction instr = new garralor.Instruction(csaPath[9], Codepage);
            Instruction[0] = instr.Ueberschrift;
            Instruction[1] = instr.InstruText+"\n";
            //wird nur für Nichtlateiner verwendet, die sich in 65535 Zeichen-UNICODE befinden.

            if (isasian)
            {
                // RenderAsianText stores the measured size in the TextSize field, so each
                // texture's size must be copied before the next call overwrites it.
                trial.Ueberschrifttexture = RenderAsianText(Instruction[0], new Size(1280, 50), arialUnicode, System.Drawing.Brushes.Black);
                trial.UeberschriftTextSize = TextSize;

                trial.Weitertexture = RenderAsianText(strWeiterCaption, new Size(200, 100), arialUnicode, System.Drawing.Brushes.Black);
                trial.WeiterTextSize = TextSize;

                trial.Instrutexture = RenderAsianText(Instruction[1], new Size(1280, 500), arialUnicode, System.Drawing.Brushes.Black);
                trial.InstruTextSize = TextSize;

                trial.Variantentexture = RenderAsianText(strWelvar, new Size(1280, 50), arialUnicode, System.Drawing.Brushes.Black);
                trial.VariantenTextSize = TextSize;

                game.strF2Texture = RenderAsianText(csaText[13].ToString(), new Size(200, 100), arialUnicode, System.Drawing.Brushes.White);
                game.strF2TextSize = TextSize;

                game.strF3Texture = RenderAsianText(csaText[14].ToString(), new Size(200, 100), arialUnicode, System.Drawing.Brushes.White);
                game.strF3TextSize = TextSize;

                game.strF4Texture = RenderAsianText(csaText[15].ToString(), new Size(200, 100), arialUnicode, System.Drawing.Brushes.White);
                game.strF4TextSize = TextSize;

                // Wraps the tempo label between U+2190 and U+2192, the left and right arrows, with
                // spaces between.
                game.strTempoTexture = RenderAsianText((char)Convert.ToInt32("0x2190",16)+" "+csaText[16]+" "+(char)Convert.ToInt32("0x2192",16), new Size(200, 100), arialUnicode, System.Drawing.Brushes.White);
                game.strTempoTextSize = TextSize;

                game.strRichtigTexture = RenderAsianText(strRichtig, new Size(200, 100), arialUnicode, System.Drawing.Brushes.White);
                game.strRichtigTextSize = TextSize;
                
                game.strFalschTexture = RenderAsianText(strFalsch, new Size(200, 100), arialUnicode, System.Drawing.Brushes.White);
                game.strFalschTextSize = TextSize;
            }

            // ReadCustomer also sets bvalidLicence as a side effect.
            strLicence = ReadCustomer();
          
            //Workaround für Schattenrand
            Lizenztexture = RenderAsianText(strLicence, new Size(1280, 50), arialUnicode, System.Drawing.Brushes.DimGray);
            // The first pass on a 1280 by 50 bitmap only serves to measure the text.
            Lizenztexturesize = TextSize;
            // The second pass draws on a bitmap one pixel wider and taller than the measured text,
            // so the texture fits the text tightly.
            Lizenztexture = RenderAsianText(strLicence, new Size((int)Lizenztexturesize.Width+1, (int)Lizenztexturesize.Height + 1), arialUnicode, System.Drawing.Brushes.DimGray);
            Lizenztexturesize = TextSize;

            
            trial.Lizenztexture = Lizenztexture;
            trial.LizenzTextSize = Lizenztexturesize;
            game.Lizenztexture = Lizenztexture;
            game.LizenzTextSize = Lizenztexturesize;

            // resolution and refresolution are public so that other code can read the actual and
            // reference sizes.
            resolution.X = width;
            resolution.Y = height;
            refresolution.X = Lauf.xRes_ref;
            refresolution.Y = Lauf.yRes_ref;

            // The trial screen receives the variant count and the abort settings it needs for the
            // selection and instruction pages.
            trial.NVarianten = nVarianten;

            trial.BAbbruchbutton = bAbbruchbutton;
            trial.Abbruchtast1 = Abbruchtast1;
            trial.Abbruchtast2 = Abbruchtast2;
            trial.Res = resolution;
            trial.RefRes = refresolution;
            trial.ContentsubDir = ContentsubDir;
            trial.language = language;
            trial.Codepage = Codepage;
            trial.isasian = isasian;
            trial.Strwelvar = strWelvar;


            trial.InstruUeberschrift = Instruction[0];
            trial.InstruText = Instruction[1];
            trial.WeiterText = strWeiterCaption;
            trial.istouch = isTouch;

            // The game screen receives the actual back-buffer size and the reference size for its
            // layout.
            game.XRes = width;
            game.YRes = height;
            game.Ratio = (float)ratio;
            game.RefRes = new Vector2(Lauf.xRes_ref, Lauf.yRes_ref);
            game.FontLaufHeight = FontLaufHeight;
            game.BAbbruchbutton = bAbbruchbutton;
            game.Abbruchtast1 = Abbruchtast1;
            game.Abbruchtast2 = Abbruchtast2;
            game.ContentsubDir = ContentsubDir;
            game.SetPal(PalExtra);
            game.isasian = isasian;
            game.NMaxAnsw = nMaxAnsw;
            game.sigCHARS = (int)sigchars;
            game.csaTxt = csaText;

            game.strBW = strBW;
            game.strRichtig = strRichtig;
            game.strFalsch = strFalsch;
            game.Weiter = strWeiter;
            game.OK = strOK;
            game.NN = nn;
            game.ts = ts;
            game.tk = tk;

            // iSpeed is static on Game, so it is shared by every Game instance.
            Game.iSpeed = iSpeed;

            // Tempo control is offered only when speed shift and DX text are both on.
            game.tempo = (bSpeedShift & bDX);
            game.soundon = soundon;
            game.bDX = bDX;
            game.istouch = isTouch;

            // The back-buffer size set above is applied before the switch to full screen.
            graphics.ApplyChanges();
            graphics.ToggleFullScreen();
            // Builds the description and identifier lists for the game's layout selection and
            // finds the row of the layout active at start.
            if (isUnicode)
            {
                string[] kbDescriptions = new string[AnzahlKeyboardIDs];
                string[] kbIDs = new string[AnzahlKeyboardIDs];
                keyboardCursor = -1;
                for (int i = 0; i < AnzahlKeyboardIDs; i++)
                {
                    kbDescriptions.SetValue(KeyBoardID[i, 0], i);
                    kbIDs.SetValue(KeyBoardID[i, 1], i);
                    // Copies each listed identifier into supportedKeyLayout at the same row.
                    supportedKeyLayout.SetValue(KeyBoardID[i, 1], i);
                    if (keyboardlayout == KeyBoardID[i, 1]) keyboardCursor = i;
                }

                game.keyboardid = kbDescriptions;
                game.keyboardname = kbIDs;

                // Both cursors start equal, so Update only reloads a layout after the game screen
                // changes comboCursor.
                game.comboCursor = keyboardCursor;
            }

            // Setting the property, not the field, runs trial.Initialize(this, bVariante) for the
            // first screen.
            GameState = EGameState.Trial;

            

            // base.Initialize calls LoadContent, so the screens' content is loaded after
            // trial.Initialize has run.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Only trial, game and result load content; the other screens are given nothing here.
            trial.LoadContent(Content, GraphicsDevice);
            game.LoadContent(Content, GraphicsDevice);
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
           if (isUnicode)
           {
               // If a keyboard change was detected, switch keyboardlayout in os.
               if (keyboardCursor != game.comboCursor)
               {
                   // The new row's identifier is activated for the whole process with the same
                   // activate flag used in the constructor.
                   keyboardCursor = game.comboCursor;
                   LoadKeyboardLayout(KeyBoardID[keyboardCursor, 1],1);
               }
           }
            // Allows the game to exit
           if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();

            // Each screen's Update returns the state it wants next; a transition only happens
            // through the property when that differs from the current state.
            EGameState newState ;
            switch (gameState)
            {
                case EGameState.Intro:
                    newState = intro.Update(gameTime);
                    if (newState != EGameState.Intro) GameState = newState; 
                    break;
                case EGameState.Trial:
                    newState = trial.Update(gameTime);
                    if (newState != EGameState.Trial)
                    {
                        // The cancel flag must be read before the setter unloads the trial screen.
                        bCancel =trial.BCanceled;
                        GameState = newState;
                    }
                    break;
                case EGameState.AfterTrial:
                    newState = aftertrial.Update(gameTime);
                    if (newState != EGameState.AfterTrial)
                    {
                        // Clearing bVariante here means any later Trial.Initialize or varSelected
                        // no longer treats the variant as chosen on screen.
                        bVariante = false;
                        GameState = newState;
                    }
                    break;
                case EGameState.Game:
                    newState = game.Update(gameTime);
                    if (newState != EGameState.Game)
                    {
                        // The game's cancel flag is kept for the result screen, which receives it
                        // in result.Initialize.
                        bCancel =game.BCancel;
                        GameState = newState;
                    }
                    break;
                case EGameState.End:
                    newState = end.Update(gameTime);
                    if (newState != EGameState.End) GameState = newState;
                    break;
                case EGameState.Result:
                    newState = result.Update(gameTime);
                    if (newState != EGameState.Result) GameState = newState;
                    break;
                // Nothing has no screen object to update; entering it already called Exit in the
                // setter.
                case EGameState.Nothing:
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
            
            // The screen is cleared each frame before the current screen draws.
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);
            //kDarstellung mittels DX
                
                switch (gameState)
                {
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
                    case EGameState.Nothing:
                        break;
                }
           
            base.Draw(gameTime);
        }

        /// <summary>
        /// Every state change goes through this setter, which releases the old screen before
        /// preparing the new one.
        /// </summary>
        public EGameState GameState
            
        {
            get
            {
                return gameState;
            }

            set
            {
                // Unloading uses the previous value, so this switch has to run before gameState is
                // overwritten.
                EGameState oldState = gameState;
                switch (oldState)
                {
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
                gameState = value;
                
                switch (gameState)
                {
                    case EGameState.Nothing:
                        // Entering Nothing ends the program.
                        this.Exit();
                        break;
                    case EGameState.Trial:
                        trial.Initialize(this,bVariante);
                        break;
                    case EGameState.AfterTrial:
                        aftertrial.Initialize(this);
                        break;
                    case EGameState.Intro:
                        intro.Initialize();
                        break;
                    case EGameState.Game:
                        // The variant choice and the task list must be settled before
                        // game.Initialize, because ReadList fills game's task arrays and offsets.
                        varSelected(); //Variantenauswahl triggern
                        game.Initialize(this);
                        break;
                    case EGameState.End:
                        end.Initialize(this);
                        break;
                    case EGameState.Result:
                        //Input holen und in Variablen kopieren
                        readResults();
                        result.Initialize(bCancel);
                        break;                   
                }
            }
        }
        /// <summary>
        /// ReadCommandline liest die Attributvariablen von der Kommandozeile ein.
        /// </summary>
        private void ReadCommandline()
        {
            // Parses the raw command line once and copies its fields; an empty E-file name stops
            // the start with an exception.
            garralor.Commandline commz = new garralor.Commandline(commandline);
           
            strProzess = commz.strProzess;
            strEdatei = commz.strEdatei;
            if (strEdatei.Length == 0)
            {
                throw new Exception("Edatei wurde nicht übergeben.");
            }
            k = commz.k;
            ksc = commz.ksc;
            maus = commz.maus;
            nn = commz.nn;
            nprob = commz.nprob;

            
        }

        /// <summary>
        /// ReadCVOR aus Prozessdatei einlesen
        /// </summary>
        private void ReadCVOR()
        {
            // A process folder holding a space comes quoted from Commandline; the path has none.
            garralor.CVOR cvor = new garralor.CVOR(strProzess.Trim('"'));

            // csaPath is replaced by the process file's array, so every later path index refers to
            // that data.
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
        private void ReadCharset()
        {
            // Uses the resource folder and the language code to read the character set and main
            // font name.
            garralor.Charset characterSet = new garralor.Charset(csaPath[0], csaPath[15]);

            charset = characterSet._charset;
            strMainFont = characterSet.strMainFont;
        }
        
        /// <summary>
        /// ReadPRB liest vom Pfad der PRB die strPrb-Variablen ein
        /// </summary>
        private void ReadPRB()
        {
            // The PRB texts come from the language folder and are decoded with the session's
            // Codepage.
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
            strWeiter = prb.strWeiter;
            strWeiterCaption = prb.strWeiterCaption;
            strWeiterKeys = prb.strWeiterKeys;
            strInstruct = prb.strInstruct;
            strInochmal = prb.strInochmal;
            strStarteUeb = prb.strStarteUeb;
            strOK = prb.strOK;
            strEnter = prb.strEnter;
        }
        private void Read_PAL64()
        {
            // Only pal64 is kept; the palette passed to game is PalExtra from the E-file.
            garralor.PAL64 pal64i = new garralor.PAL64(csaPath[0],"stdvga64");

            pal64 = pal64i.Pal64;
        }
        /// <summary>
        ///  Ist derzeit nicht in Verwendung
        /// </summary>
        private void Read_PAL16() //Nachbau der ReadPAL16
        {
            // Loads the 16-colour palette through the same loader with the "stdvga16" name.
            garralor.PAL64 pal16i = new garralor.PAL64(csaPath[0], "stdvga16");

            pal16 = pal16i.Pal16;
        }
        
        /// <summary>
        /// ReadEdatei liest die Lexikonliste ein inklusive der Lesezeichenei und *-Weiterzeichen.
        /// </summary>
        private void ReadEdatei()
        {
            // Uses the same name lookup as testUnicode: the plain name first, then the name with
            // ".txt".
            string strPfad = strInn + strEdatei;
            if (!File.Exists(strInn + strEdatei)) strPfad += ".txt"; //nach .txt suchen
            try
            {

                if (Codepage == -1) file = new StreamReader(strPfad); //Codepage -1 means UTF-8
                else file = new StreamReader(strPfad, Encoding.GetEncoding(Codepage));

                // Lweg returns false when the input is exhausted, which aborts the read with an
                // exception.
                if (!cf.Lweg(file, 2))
                {
                    throw new Exception("Main:input past end.");
                }
                string str;
                int xi;
                // Stores text lines from index 0 until one starts with "**"; for example "**"
                // found at index 12 gives lasttxt 11. A file ending first yields a null line, and
                // the resulting exception is wrapped below.
                for (xi = 0; xi <= 50; xi++)
                {
                    str = file.ReadLine();
                    if (str.StartsWith("**")) //Erkennung --> Lesezeichen
                    {
                        break;
                    }
                    else
                    {
                        csaText.SetValue(str.Trim('"'), xi);
                    }
                }
                lasttxt = xi -1 ;
                // Calls Lweg(file, 3) once for each scenario from 2 to ksc, so ksc 1 makes no call
                // and ksc 4 makes three.
                for (xi = 2; xi <= ksc; xi++) //zu einem bestimmten Text positionieren
                {
                    if (!cf.Lweg(file, 3))
                    {
                        throw new Exception("MAIN:input past end:");
                    }
                }
                //Zeit Anfang
                //Vorspialzeichen Kursnummer und Szenariennummer
                if (!cf.Lweg(file, 1))
                {
                    throw new Exception("MAIN:input past end:");
                }
                str = file.ReadLine();
                // Comma-separated record: field 0 goes through fntonum as the kart bits, field 1
                // is not used, fields 2 to 11 give line, times, answers, list name, range and
                // colour line, and 12 and 13 are read only for running text.
                string[] asatx = str.Split(',');
                kart = (int)(cf.fntonum(asatx[0]));
                cline = Convert.ToInt32(asatx[2],System.Globalization.CultureInfo.InvariantCulture);
                tdemo = Convert.ToDouble(asatx[3], System.Globalization.CultureInfo.InvariantCulture);
                tantw = Convert.ToDouble(asatx[4], System.Globalization.CultureInfo.InvariantCulture);
                tfb = Convert.ToDouble(asatx[5], System.Globalization.CultureInfo.InvariantCulture);
                nMaxAnsw = Convert.ToInt32(asatx[6], System.Globalization.CultureInfo.InvariantCulture);
                sigchars = (float)(Convert.ToDouble(asatx[7], System.Globalization.CultureInfo.InvariantCulture));
                strListfile = asatx[8];
                von = Convert.ToInt32(asatx[9], System.Globalization.CultureInfo.InvariantCulture);
                bis = Convert.ToInt32(asatx[10], System.Globalization.CultureInfo.InvariantCulture);
                iColorLine = Convert.ToInt32(asatx[11], System.Globalization.CultureInfo.InvariantCulture);

                if (cf.fnisbit(kart, 0))
                {
                    // A set bit 0 ends the run here, since no bitmap tasks are handled.
                    throw new Exception("istif=TRUE, but Program does not handle Bitmaps");
                }
               
                if (cf.fnisbit(kart, 2))
                {
                    bSpeedShift = true;
                }
                else
                {
                    bSpeedShift = false;
                }
                if (cf.fnisbit(kart, 14)) //Sound ein/aus
                {
                    soundon = true;
                }
                else
                {
                    soundon = false;
                }
                isVaria = cf.fnisbit(kart, 13);

                // Running text and DX drawing are switched on together by bit 1.
                if (cf.fnisbit(kart, 1)) //Bit 1=1 --> dx
                {
                    isRunTxt = true;
                    bDX = true;
                }
                else
                {
                    isRunTxt = false;
                    bDX = false;
                }

                // Font height and speed are only overridden for running text; otherwise the
                // defaults 60 and 2.0 remain.
                if (isRunTxt)
                {
                    FontLaufHeight = Convert.ToInt32(asatx[12], System.Globalization.CultureInfo.InvariantCulture);
                    fIncrease = Convert.ToInt32(asatx[13], System.Globalization.CultureInfo.InvariantCulture);
                }
                //Umrechnung von fIncrease auf iSpeed
                iSpeed = (int)(fIncrease * 2.0f); //4ms

                file.Close();
            }
            catch (Exception exc)
            {
                throw new Exception("Error while reading Edatei: " + exc);
            }
        }
        /// <summary>
        /// ReadDelay, delaywert aus der Datei zum Angleich an directx
        /// </summary>
        private void ReadDelay()
        {
            // There is no ".txt" fallback here: the file must be named exactly "delay".
            string strPath = csaPath[9] +"delay"; //EFile
            try
            {
               
               file = new StreamReader(strPath);
                // The first line is skipped; only the second line holds the factor, parsed with
                // invariant culture.
                file.ReadLine();
                dxTuneFactor = (float)Convert.ToDouble(file.ReadLine(), System.Globalization.CultureInfo.InvariantCulture);
                file.Close();
            }
            catch (Exception exc)
            {
                throw new Exception("Error while reading delay: " + exc);
            }
        }

        private void GetEdateiColors()
        {
            int xi;
            int ix = 0;
            PalExtra = new Vector3[16];
            string str;
            string strSubs;
            string[] lesen;
            // The colour line is looked up relative to the last text line, for example lasttxt 11
            // and iColorLine 2 give csaText[13].
            str = csaText[lasttxt + iColorLine]; 
             
            strSubs = str.Trim('"');
            if (strSubs.StartsWith(@"@RGB"))
            {
                strSubs = strSubs.Substring(4);
                lesen = strSubs.Split(',');
                // Values come in groups of four: index, red, green, blue; for example
                // "@RGB1,255,0,0,2,0,0,255" has 8 fields, gives 2 groups and sets entries 1 and 2.
                // Any leftover fields beyond a full group are ignored.
                int color = lesen.Length / 4;

                for (xi = 0; xi < color; xi++)
                {
                    ix = Convert.ToInt32(lesen[4 * xi]);

                    // Components keep the file's raw numbers rather than being scaled to 0 to 1.
                    PalExtra[ix].X = Convert.ToInt32(lesen[4 * xi + 1]);
                    PalExtra[ix].Y = Convert.ToInt32(lesen[4 * xi + 2]);
                    PalExtra[ix].Z = Convert.ToInt32(lesen[4 * xi + 3]);
                }
            }
            else
            {
                // A line without the @RGB prefix stops the start.
                throw new Exception("Farbzeile in Edatei falsch");
            }
        }
        /// <summary>
        /// ReadInstrwav
        /// </summary>
        /// <returns>Rückgabewert ist String,der den Mnemonic des gewählten Instruktionswavs enthält.</returns>
        private string ReadInstrWav()
        {
            // The plain name is tried first, then the ".txt" variant.
            string strPath = csaPath[9] + strInstrWav;
            if(!File.Exists(strPath)) strPath += ".txt";
            try
            {
                //Dateistruktur: "BIN_ENUS"

                if (Codepage == -1) file = new StreamReader(strPath); //Codepage -1 means UTF-8
                else file = new StreamReader(strPath, Encoding.GetEncoding(Codepage));
                
                // Only the first line is used. If the fifth character from the end is "_", three
                // characters from the seventh-to-last are joined with the first two. For
                // "BIN_ENUS" this gives "IN_" plus "BI", so "IN_BI". Otherwise two characters from
                // the sixth-to-last are used, so "ABCDEFGH" gives "CDAB".
                string str = file.ReadLine() ;
                string ret;
                if (str.Substring(str.Length-5,1) == "_") ret = str.Substring(str.Length - 7, 3) + str.Substring(0, 2);
                else ret = str.Substring(str.Length - 6, 2) + str.Substring(0, 2);
                file.Close();
                return ret;
            }
            catch (Exception exc)
            {
                throw new Exception("Error while reading INSTRWAV: " + exc);
            }
        }
        /// <summary>
        /// Copies the session values into the result screen; counters and answers come from game,
        /// while codes such as kart, kabot, kfb, Z3 and the reserve values come from this class.
        /// </summary>
        protected void readResults()
        {
            //Parameter im Result werden mit den Werten aus dem Game gefüllt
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
            result.StrEWno = game.strEWno;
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
            result.V2 = v2;
            result.V3 = v3;
            result.Z1 = game.z1;
            result.Z2 = game.z2;
            result.Z3 = z3;
            result.N = game.N;
            result.Iss = game.iss;
            result.Kfb = kfb;
            result.Kgw = kgw;
            result.Kadap = kadap;
            result.V4 = v4;
            result.Z4 = z4;
            result.NN = game.NN;
        }
        
        /// <summary>
        /// Draws the text at the top left of a new bitmap, records its measured size in TextSize,
        /// encodes the bitmap as PNG in memory and loads that as a texture. Text larger than the
        /// bitmap is cut off.
        /// </summary>
        private Texture2D RenderAsianText(string Text, Size BitmapSize, System.Drawing.Font font, Brush brush)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream(256);
            Bitmap bitmap = new Bitmap(BitmapSize.Width, BitmapSize.Height); //BitmapSize
            Graphics graph = Graphics.FromImage(bitmap);
            // Anti-aliased drawing smooths the glyph edges on the bitmap's initially transparent
            // pixels.
            graph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            graph.DrawString(Text, font, brush, 0, 0, StringFormat.GenericDefault);
            // Callers read TextSize immediately after each call, since the next call replaces it.
            TextSize = graph.MeasureString(Text,font);             
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            bitmap.Dispose();
            graph.Dispose();
            // Save leaves the stream positioned after the PNG data, so it is rewound first.
            stream.Position = 0;
            return Texture2D.FromStream(GraphicsDevice, stream);          
        }

        /// <summary>
        /// Reads firstline from Listfile, where the alpha-parameter is preserved.
        /// </summary>
        /// <param name="listfile">Name of the listfile</param>
        private void ReadListHeader(string listfile)
        {
            // Only the header line is read here; the tasks themselves are read later by ReadList,
            // once the variant is known.
            string strPath = strInn+ listfile.Trim();
            try
            {
                if (Codepage == -1) file = new StreamReader(strPath); //Codepage -1 means UTF-8
                else file = new StreamReader(strPath, Encoding.GetEncoding(Codepage));

                strAlfa = file.ReadLine();
                file.Close();
            }
            catch (Exception exc)
            {
                throw new Exception("File "+strPath+" could not be opened. " + exc);
            }
        }

        /// <summary>
        /// Reads tasks into csaVorgabe, csaLoesung and z from index 1 and hands the arrays and
        /// offsets to game. Each task is a group of prompt lines ended by a line starting with "*",
        /// and a line starting with "***" ends the whole list.
        /// </summary>
        private void ReadList(string listfile)
        {
            bool dollar = false;
            string strPath;
            string csa, strq;
            float sw;
            int xi;
            int LoopLength = 199;

            
            strPath = strInn + listfile.Trim();
            try
            {
                if (Codepage == -1) file = new StreamReader(strPath); //Codepage -1 means UTF-8
                else file = new StreamReader(strPath, Encoding.GetEncoding(Codepage));

                //Überlesen der ersten Zeile mit dem Alphaliste
                file.ReadLine();

                // With isSkip the loop reads the whole list, up to 199 tasks, and ignores any
                // variant offset.
                if (isSkip)
                {
                    nz = 0;//Variantentraining überspringen.
                }
                else
                {
                    // von lines are skipped first.
                    for (int xk = 1; xk <= von; xk++) //unabhängig ob variant oder nicht die richtige Position suchen
                    {
                        cf.Lweg(file, 1);
                    }
                    // Outside skip mode exactly nn tasks are read, unless the file or bis ends the
                    // reading earlier.
                    LoopLength = nn;
                }
                // After von, another nz tasks are passed so that the chosen variant's slice
                // begins.
                for (xi = 1; xi <= nz; xi++)
                {
                    cf.Lweg(file, 1); //entsprechend der Kursnummer die Listen nach vorne gehen
                }

                for (xi = 1; xi <= LoopLength; xi++)
                {
                    if (file.EndOfStream) break;
                    // With bis above zero the loop stops before task bis + 1, so at most bis tasks
                    // are read.
                    if(bis>0)
                    {
                        if(xi == (bis+1))break;
                    }
                    // Records the task's position in the full list; for example von 20, nz 30 and
                    // xi 1 give 51.
                    z[xi] = xi + von + nz;
                    strq = "";
                    while (!file.EndOfStream)
                    {
                        csa = file.ReadLine();
                        // This test must come before the single "*" test, because "***" also
                        // starts with "*".
                        if (csa.StartsWith("***"))
                        {
                            dollar = true;
                            break;
                        }
                        if (csa.EndsWith("\r"))
                        {
                            csa = csa.Substring(0, csa.Length - 1);
                        }
                        // An answer line closes the task: for example prompt lines "Haus" then
                        // "*house," give the prompt "Haus" and the answer "house".
                        if (csa.StartsWith("*"))
                        {
                            csaVorgabe.SetValue(strq.TrimEnd('\n'), xi);
                            csaLoesung.SetValue(csa.Trim('*').Trim(','), xi);
                            break;
                        }
                        strq = strq + csa + "\n"; //was heißt hier das \r, wurde náhmlich einfach in der Zuweiung gelöscht.

                    }
                    if (dollar) break;
                }
                // The loop leaves xi on the first index that was not filled, so after this step xi
                // is the number of tasks read.
                xi--;
                file.Close();

                //Randomisierung
                if (cf.fnisbit(kart, 5))
                {
                    // Each position 1 to xi swaps its z value with a random position; for example
                    // with xi 3, position 1 may swap with 3, then 2 with 2.
                    for (int xxi = 1; xxi <= xi; xxi++)
                    {
                        // Next(1, xi + 1) takes any of the tasks 1 to xi.
                        int zufall = _rd.Next(1, xi + 1);
                        sw = z[zufall];
                        z.SetValue(z[xxi], zufall);
                        z.SetValue(sw, xxi);
                    }
                }
                // game receives the same array references, so it sees exactly the values and order
                // set here.
                game.csaVorgabe = csaVorgabe;
                game.csaLoesung = csaLoesung;
                game.z = z;
                game.nz = nz;
                game.von = von;
            }
            catch (Exception exc)
            {
                throw new Exception("error reading list file: " + exc);
            }
        }
        /// <summary>
        /// Reads the licence line and its validity flag; Unicode sessions pass the instruction and
        /// resource folders, others a single file name built from "CKON5" and the language code.
        /// </summary>
        private string ReadCustomer()
        {
            string lic;
            if (isUnicode)
            {
                garralor.CheckCustomer checkCustomer = new garralor.CheckCustomer(csaPath[9], csaPath[0]);

                lic = checkCustomer.Licence.Trim();
                bvalidLicence = checkCustomer.ValidLicence;
            }
            else
            {
                garralor.CheckCustomer checkCustomer = new garralor.CheckCustomer(csaPath[9] + "CKON5" + csaPath[15]);

                lic = checkCustomer.Licence.Trim();
                bvalidLicence = checkCustomer.ValidLicence;
            }
            return lic;
        }
        /// <summary>
        /// Turns the chosen variant into a start offset and then reads the task list.
        /// </summary>
        private void varSelected()
        {
            varnumber = TrialVariante+1;
            if (isVaria)
            {
                // The variant is only written back when it was chosen on screen; 64 plus the
                // number stores a letter, for example 3 becomes 'C'.
                if(bVariante) WriteVar(((k - 1) * 20 + ksc), (byte)(varnumber + 64));
                // Integer division happens first: g 100, nVarianten 10 and variant 3 give 10 * 2 =
                // 20 tasks skipped.
                nz = g / nVarianten * (varnumber - 1);
            }
            else
            {
                nz = 0;
            }
            ReadList(strListfile);
        }
        /// <summary>
        /// Returns the variant to use as a number from 1, after writing its letter into the VAR
        /// file; 99 means the choice is left to the screen.
        /// </summary>
        private int CheckVariant()
        {

            

            byte bNewVariant = 64;
            // One-based character position in the VAR file, for example k 2 and ksc 5 give 25.
            int location = ((k - 1) * 20 + ksc);
            

            switch (kva)
            {
                // Advances the letter stored last, for example 'B' (66) becomes 'C' (67); a result
                // beyond the last variant wraps to 'A' below.
                case 1:
                    //alte Variantenzahl holen und um 1 erhöhen.                    
                    bNewVariant = (byte)(1+ReadVAR(location));
                    break;
                case 2:
                    // With only one variant there is nothing to choose, so 'A' is taken directly;
                    // otherwise 99 returns before anything is written.
                    if (nVarianten == 1)
                    {
                        bNewVariant = 65;
                    }
                    //So Lange im Variantenscreen verweilen, bis eine gültige Variante gewählt wurde.
                    else return 99;
                    break;
                    //Weiter bei Auswahl
                case 3:
                    bNewVariant = 65;
                    break;
                case 4:
                    bNewVariant = 66;
                    break;
            }
            // Any letter beyond the variant count falls back to 65, the first variant.
            if (bNewVariant > nVarianten + 64)
            {
                bNewVariant = 65;
            }
            // The chosen letter is stored before returning, so the next run with kva 1 starts from
            // it.
            WriteVar(location, bNewVariant);
            return bNewVariant - 64;
        }

        private byte ReadVAR(int location)
        {
            //VAR in die eine Variantendatei für verschiedene Aufgaben eingetragen werden.
            string strPath = csaPath[9] + "VAR";
            // Reads the whole file as ASCII and returns the low byte of the character at the
            // one-based location; a location beyond the file's length throws and is wrapped.
            try
            {
                
                file = new StreamReader(strPath,Encoding.ASCII);
              
                string readyfile = file.ReadToEnd().Substring(location-1,1);
      
                char letzteVar = Convert.ToChar(readyfile);
                file.Close();

                byte[] letztevariantenNummer = BitConverter.GetBytes(letzteVar);

                return letztevariantenNummer[0];
            }
            catch (Exception exc)
            {
                throw new Exception("Error reading file VAR: " + exc);
            }
        }

        /// <summary>
        /// Replaces the single character at the one-based location and writes the whole file back
        /// through a StreamWriter with its default encoding.
        /// </summary>
        public void WriteVar(int location, byte wert)
        {
            //VAR in die eine Variantendatei für verschiedene Aufgaben eingetragen werden.
            string strPath = csaPath[9] + "VAR";
            try
            {
                
                //Codepage -1 means UTF-8
                if (Codepage == -1) file = new StreamReader(strPath); 
                else file = new StreamReader(strPath, Encoding.GetEncoding(Codepage));
               
                string readyfile = file.ReadToEnd();
                file.Close();
                // Keeps everything before and after the location, for example location 25 keeps
                // characters 0 to 23, writes the new one at 24 and appends the rest from 25.
                readyfile = readyfile.Substring(0, location-1) + Convert.ToChar(wert).ToString() + readyfile.Substring(location);
                StreamWriter writer = new StreamWriter(strPath);
                writer.Write(readyfile);
                writer.Close();
                
                
            }
            catch (Exception exc)
            {
                throw new Exception("Error writing file VAR: " + exc);
            }
            // Runs only when the write succeeded, since failures are rethrown above; the letter is
            // kept for the result file.
            strKkv = Convert.ToChar(wert).ToString(); //Variantenkennziffer für Editor

        }

        /// <summary>
        /// Reads up to the line "*" or the end of the file; each line is a quoted description and a
        /// quoted short identifier, padded with "0000" to eight digits.
        /// </summary>
        public void ReadKeyboardlist(string keyboardlistdatei)
        {
            string path = csaPath[0]+keyboardlistdatei;
            int i = 0;
            try
            {
                file = new StreamReader(path,Encoding.ASCII);

                while(!file.EndOfStream)
                {                  
                    string str = file.ReadLine();
                    if (str == "*") break;
                    string[] fields = str.Split(',');
                    string desc = fields[0].Trim('"');
                    // For example the line "Name","ABCD" stores the description Name with the
                    // identifier "0000ABCD".
                    string kbl = "0000"+fields[1].Trim('"');
                    KeyBoardID[i, 0] = desc;
                    KeyBoardID[i,1] =kbl;
                    i++;
                }
                // The count of rows read decides how many rows Initialize copies into the game's
                // layout lists.
                AnzahlKeyboardIDs = i;
            }     
            catch (Exception exc)
            {
                throw new Exception("Error reading file KeyBoardID: " + exc);
            }
        }
    }

}
