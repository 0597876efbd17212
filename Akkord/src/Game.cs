/* Akkord: Ausgabe einer beliebigen Art von Aufgabe als Probelauf oder zur Bewertung.
 * Sortregler: Regler zum manuellen Sortieren sich bewegender Objekte auf einem Band.
*/

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Drawing;
using Microsoft.Xna.Framework.Content;
using System.IO;
using garralor;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Point = Microsoft.Xna.Framework.Point;

namespace Akkord
{
    internal class Game : IGameState, IDisposable
	{
        private GraphicsDeviceManager graphics;
		private GraphicsDevice graphicsdevice;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Seeded from the integer part of t1 in Initialize; decides whether each new item is
        /// faulty and, if so, which faulty kind it is, so runs with an equal t1 get the same item
        /// sequence.
        /// </summary>
        private Random _rd;

        private SpriteFont font, buttonfont, displayfont;
        private MouseState mousestate;
        private KeyboardState keystate;
        /// <summary>
        /// Static, so the frame lines are built only by the first Initialize of the process; later
        /// Initialize calls skip that block and re-add the lines already held in the fields.
        /// </summary>
        private static bool componentsadded = false;
        /// <summary>
        /// vomBandnehmen is set in Draw when slot 5 passes the flap while it is open, then consumed
        /// and cleared by Update at the next belt shift; brichtigsortiert holds the verdict on slot
        /// 5, recomputed every Draw and read by Update when counting.
        /// </summary>
        private bool bCancel, vomBandnehmen, brichtigsortiert, showLicence;
        private Texture2D produktTexture, aussortTexture, rolleTexture, klappeTexture;
        /// <summary>
        /// Source size of one item in the product sheet, in texture pixels; ItemWidth and
        /// ItemHeight are its scaled forms, and ItemWidth is the belt pitch.
        /// </summary>
        private Vector2 ItemSize;
        private LabelasButton speedup, speeddown, sortout;
        private CancelButton cancelbutton;
        /// <summary>
        /// Upper and lower belt edge on each side of the flap gap.
        /// </summary>
        private Cpline bandl, bandlu, bandr, bandru;
        /// <summary>
        /// Line groups framing the control caption, the time box, the tempo bar with its ticks, the
        /// sort box and the counter box.
        /// </summary>
        private Cpline[] kontrolle_frame, zeit_frame, tempo_frame, aussort_frame, zaehl_frame;
		private CommonFunctions cf = new CommonFunctions();	
        /// <summary>
        /// True for a trial run, which ends with AfterTrial and skips Endabrechnung.
        /// </summary>
        private bool bProbe;
        private int sortenProdukte, anzahlVarianten, anteilFehler, xRes, yRes;
        /// <summary>
        /// ff is the belt offset in screen pixels within one item pitch: Update grows it by fincr
        /// each frame and takes ItemWidth off at every shift; baseincr and deltaincr are the scaled
        /// forms of BaseIncr and DeltaIncr.
        /// </summary>
        private float baseincr, deltaincr, fincr, maxincr, ff, ffmax;
        private int maxSpeed;
        /// <summary>
        /// Sixteen palette colours with components from 0 to 1, filled by SetPal; index 0 clears
        /// the background, 1 is text, 2 is lines and rollers, and 5 and 7 tint the sort bar when it
        /// is active or idle.
        /// </summary>
        private Vector3[] pal = new Vector3[16];
        private string pathtofont;
        /// <summary>
        /// Initialize sets this to false; the first Draw afterwards takes the start second and the
        /// first interval deadline, then sets it back to true.
        /// </summary>
        private bool startzeit_gesetzt= true;
        private int secpos; 
        private int TempoLeft; 
        private int TempoWidth; 
        private int TempoMid;
        private int iMid;
        /// <summary>
        /// iSekunden is the number of whole seconds elapsed since startSekunden and is shown in the
        /// time box; the first Draw sets startSekunden one second ahead.
        /// </summary>
        private int iSekunden, startSekunden;
        /// <summary>
        /// fRightOld and fFalseOld keep the cumulative correct and wrong totals at the last
        /// interval, so each interval logs only its own increase; sortouttyp is the Band value of
        /// the item last taken off slot 5.
        /// </summary>
        private int fRightOld, fFalseOld, sortouttyp;
        private float rotation;
		/// <summary>
		/// Sizes in reference pixels: groesseRolle is the roller diameter; groesseFalltuer is both
		/// the width of the gap around iMid, which the two flap halves span, and the spacing
		/// between rollers.
		/// </summary>
		private int groesseRolle = 12, groesseFalltuer = 56;
        private int ItemWidth, ItemHeight;
        private int rndTyp, rndFehler;
        /// <summary>
        /// Flap opening, starting at 0 for closed. Each Draw changes it by 0.02 times the speed,
        /// and it scales a quarter turn for both flap halves.
        /// </summary>
        private float oeffnungsgrad;
        private float skalierung;
        /// <summary>
        /// Shared scratch value: an item's x position in Draw and the time in milliseconds in
        /// Update.
        /// </summary>
        private double tx;
		/// <summary>
		/// Static belt slots, of which the loops use indexes 0 to 10, with 0 the newest item. The
		/// value 1 is a good item, 2 and above a faulty kind whose texture column is the value
		/// minus 1, and 0 a slot emptied by removal. Slot 5 is the one checked at the flap.
		/// </summary>
		private static int[] Band = new int[12];
        private string produktbmp;
        private string TempoText;
        private string PfeilText;
        /// <summary>
        /// Static so that other code can read the results; Initialize zeroes them. Each belt shift
        /// adds one to Stueck_produziert and one to either Stueck_ausortiert or
        /// Stueck_auf_Band_belassen.
        /// </summary>
        public static int Stueck_produziert = 0, Stueck_ausortiert = 0, Stueck_falsch_aussortiert = 0,
            Stueck_auf_Band_belassen = 0, Stueck_falsch_auf_Band_belassen = 0;
        public static int Stueck_produziert_max_moeglich = 0;
        /// <summary>
        /// Snapshots taken once, when N reaches half the run, so Endabrechnung can score the two
        /// halves separately.
        /// </summary>
        private int Stueck_produziert_h1, Stueck_produziert_moeglich_h1, Stueck_falsch_aussortiert_h1, Stueck_falsch_auf_Band_belassen_h1;
        private string strStkProduziert, strStkAussortiert, strStkFalschAussortiert, strStkAufBandBelassen, strStkFalschAufBandBelassen;

        int iAnzahlLaeufe;
        private int mouse_x, mouse_y, mousewheel, mousewheelold;
        /// <summary>
        /// Latch flags that make each key or button press act once: a flag is set on the first
        /// frame the input is down and cleared only once the input is up again.
        /// </summary>
        private bool clicked, rclicked, mclicked, shiftpressed, tempoPressed, speedupPressed, 
            speeddownPressed, sortoutPressed, rgedrueckt = false, lgedrueckt = false, dgedrueckt = false;
        /// <summary>
        /// Starts at 99999 ms, so no interval closes before the first Draw sets the real deadline.
        /// </summary>
        private double t6 = 99999; // Zeitpunkt nach Ablauf der Aufgabe

        /// <summary>
        /// Divides each 0–255 component by 255 so the XNA Color(Vector3) constructor gets values
        /// from 0 to 1; reads exactly 16 entries of Pal.
        /// </summary>
        public void SetPal(Vector3[] Pal) { for (int i = 0; i < 16; i++) pal[i] = Pal[i] / 255.0f; }
        public bool BCancel { get { return bCancel; } }
        public bool BAbbruchbutton { get; set; }
        public float BaseIncr { get; set; }
        public float DeltaIncr { get; set; }
        public string StrProbelauf { get; set; }
        public string StrTempo { get; set; }
        public string StrAussortieren { get; set; }
        public string StrEndeDerSchicht { get; set; }
        public string StrKontrolle { get; set; }
        public string StrMusterOK { get; set; }
        public string StrStueckProduziert { get; set; }
        public String StrAussortiert { get; set; }
        public String Strfaelschlich { get; set; }
        public String StraufBandBelassen { get; set; }
        public String Strdavonfaelschlich { get; set; }
        public String StrIhreSchichtdauert { get; set; }
        public Texture2D strProbelaufTexture { get; set; }
        public Texture2D strTempoTexture { get; set; }
        public Texture2D strAussortierenTexture { get; set; }
        public Texture2D strEndederSchichtTexture { get; set; }
        public Texture2D strKontrolleTexture { get; set; }
        public Texture2D strMusterOKTexture { get; set; }
        public Texture2D strStueckproduziertTexture { get; set; }
        public Texture2D strAussoriertTexture { get; set; }
        public Texture2D strfaelschlichTexture { get; set; }
        public Texture2D straufBandbelassenTexture { get; set; }
        public Texture2D strdavonfaelschlichTexture { get; set; }
        public Texture2D strIhreSchichtdauertTexture { get; set; }
        public SizeF strProbelaufTextSize { get; set; }
        public SizeF strTempoTextSize { get; set; }
        public SizeF strKontrolleTextSize { get; set; }
        public SizeF strMusterOKTextSize { get; set; }
        public SizeF strAussortierenTextSize { get; set; }
        public SizeF strEndederSchichtTextSize { get; set; }
        public SizeF strStueckproduziertTextSize { get; set; }
        public SizeF strAussortiertTextSize { get; set; }
        public SizeF strfaelschlichTextSize { get; set; }
        public SizeF straufBandbelassenTextSize { get; set; }
        public SizeF strdavonfaelschlichTextSize { get; set; }
        public SizeF strIhreSchichtdauertTextSize { get; set; }

        // Einstellungen zu den Parametern
        public string ProduktBMP { set { produktbmp = value; } }
        public int SortenProdukte { set { sortenProdukte = value; } }
        public int AnzahlVarianten { set { anzahlVarianten = value; } }
        public int FehlerProdukte { set { anteilFehler = value; } }
        public double t1 { get; set; } // Startzeit
        /// <summary>
        /// In seconds: it is multiplied by 1000 to move the millisecond deadline t6 forward, so
        /// each interval lasts t2 seconds.
        /// </summary>
        public double t2 { get; set; } // Zeitabstand zwischen zwei Zeitpunkten zum Feststellen falscher Sortierungen
        /// <summary>
        /// Run length as Endabrechnung uses it: divided by 60 for rates per minute and by item
        /// counts for time per item. Update ends the run by interval count, not by this value.
        /// </summary>
        public double totaltime { get; set; }
        /// <summary>
        /// Belt speed step, kept between 1 and maxSpeed by increaseSpeed and decreaseSpeed; static
        /// and shared, like aussort_aktiv and Klappenstatus.
        /// </summary>
        public static int iSpeed { get; set; }
        public static bool aussort_aktiv { get; set; }
        public static Klappe Klappenstatus { get; set; }

        /// <summary>
        /// Win32 MessageBox imported from user32.dll for a native dialog.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);

        // Properties
        public int XRes { set { xRes = value; } }
        public int YRes { set { yRes = value; } }
        public Vector2 RefRes { get; set; }
        public bool bForward { get; set; }
        public bool isasian { get; set; }
        public String language { get; set; }
        public bool istouch { get; set; }
        /// <summary>
        /// NN is the interval count of a scored run and NProb that of a trial; Initialize copies
        /// one of them into iAnzahlLaeufe.
        /// </summary>
        public int NN { get; set; }
        public int NProb { get; set; }
        public int Ncancel { get; set; }
        public Keys Abbruchtast1 { get; set; }
        public Keys Abbruchtast2 { get; set; }
        public Texture2D Lizenztexture { get; set; }
        public SizeF LizenzTextSize { get; set; }
        public string ContentsubDir { get; set; }
        /// <summary>
        /// fe through iss are written only by Endabrechnung and hold the final scores for the
        /// caller to read after End is returned.
        /// </summary>
        public int fe { get; set; }
        public int feh1 { get; set; }
        public int nr { get; set; }
        public float aw { get; set; }
        public float awh1 { get; set; }
        public float awh2 { get; set; }
        public long v2 { get; set; }
        public long v3 { get; set; }
        public long v4 { get; set; }
        public float z4 { get; set; }
        public double ts { get; set; }
        public double tk { get; set; }
        public int iss { get; set; }
        public int N { get; set; }
        public string strEW { get; set; }
        public string strEWT { get; set; }


        /// <summary>
        /// Fills slots 0 to 10 with 1, so the belt starts full of good items; since Band is static,
        /// this resets the belt for every instance.
        /// </summary>
        public Game(GraphicsDeviceManager graphics)
		{			
     		this.graphics = graphics;
			bForward = true;
			oeffnungsgrad = 0;
			for (int i = 0; i <= 10; Band[i++] = 1);
		}
		
        /// <summary>
        /// No-op overload; the working setup is Initialize(Akkord, bool).
        /// </summary>
        public void Initialize()
        {
        }

		/// <summary>
		/// Also a no-op; probe takes effect only through Initialize(Akkord, bool).
		/// </summary>
		public void Initialize(bool probe)
		{
		}

		/// <summary>
		/// Defaults to a trial run.
		/// </summary>
		public void Initialize(Akkord akkord)
        {
            Initialize(akkord, true);
		}

        /// <summary>
        /// Prepares one run. It needs LoadContent, SetPal and the text and size properties set
        /// first, because it measures fonts, divides the product texture by SortenProdukte and
        /// AnzahlVarianten, and builds buttons and lines in palette colours. Calling it again
        /// restarts counters, speed and flap and adds the components anew, while Unload clears them
        /// between runs.
        /// </summary>
        public void Initialize(Akkord akkord, bool probe)
        {
            bProbe = probe;
            N = 1;
            Ncancel = 0;
            fRightOld = 0;
            fFalseOld = 0;
            // Rücksetzen der statischen Variablen
            Stueck_produziert = 0;
            Stueck_produziert_max_moeglich = 0;
            Stueck_ausortiert = 0;
            Stueck_falsch_aussortiert = 0;
            Stueck_auf_Band_belassen = 0;
            Stueck_falsch_auf_Band_belassen = 0;
            Stueck_produziert_moeglich_h1 = 0;
            Stueck_produziert_h1 = 0;
            Stueck_falsch_aussortiert_h1 = 0;
            Stueck_falsch_auf_Band_belassen_h1 = 0;
            startzeit_gesetzt = false;
            strEW = "";
            strEWT = "";

            // The product sheet holds sortenProdukte columns and anzahlVarianten rows separated by
            // one-pixel lines, both found by integer division. For example, a 256×130 sheet with 4
            // kinds and 2 variants gives 64×64 items, with rows starting at y 0 and 65, as Draw
            // reads them.
            ItemSize = new Vector2(produktTexture.Width / sortenProdukte, (produktTexture.Height - anzahlVarianten) / anzahlVarianten);
            ItemHeight = (int)xScaleFloat(ItemSize.Y);
            ItemWidth = (int)xScaleFloat(ItemSize.X);
            // Number of t2 intervals the run aims at; Update ends the run when N reaches it.
            iAnzahlLaeufe = probe ? NProb : NN;
            Klappenstatus = Klappe.geschlossen;
            akkord.IsMouseVisible = true;
            // Zufallszahlgenerator
            _rd = new System.Random((int)t1);

            float width = yScaleFloat(100);
            float height = yScaleFloat(30);
            rotation = 0;
            baseincr = xScaleFloat(BaseIncr);
            deltaincr = xScaleFloat(DeltaIncr);
            ff = 0.0f;
            ffmax = 0.0f;
            // Speed runs from 1 to 13; at 4, the speed marker sits 32 reference pixels into the
            // tempo bar.
            iSpeed = 4; // Startgeschwindigkeit
            maxSpeed = 13; // Höchstgeschwindigkeit
            aussort_aktiv = false;
            speeddownPressed = false;
            speedupPressed = false;
            sortoutPressed = false;
            pathtofont = ContentsubDir + "ButtonFont";
            // Unicode arrows ↓, ← and →, parsed from hexadecimal code points and used in button
            // labels and the tempo caption.
            char arrowdown = (char)Convert.ToInt32("0x2193", 16);
            char arrowleft = (char)Convert.ToInt32("0x2190", 16);
            char arrowright = (char)Convert.ToInt32("0x2192", 16);
            // Buttons zur Veränderung der Geschwindigkeit und zum Aussortieren
            skalierung = 0.45f;
            // Button height is two scaled line spacings at 0.45. Width fits the longer of the
            // tempo and sort labels plus one height of padding, so all three buttons share one
            // size.
            height = yScaleFloat(skalierung * buttonfont.LineSpacing) * 2;
            width = yScaleFloat(skalierung * Math.Max((int)buttonfont.MeasureString(StrTempo + arrowright).X,
                (int)buttonfont.MeasureString(StrAussortieren + arrowdown).X) + (int)height);
            // iMid is the flap's reference x: 336 for a belt running right and 304 for one running
            // left.
            if (bForward)
                iMid = 336;
            else
                iMid = 304;
            // Three buttons in one row at y 410: speedup is centred on iMid, speeddown sits one
            // width plus 10 to its left, and sortout sits to its right with the same 10-unit gap.
            Vector2 dbl = new Vector2(xScal(iMid) - 3 * width / 2 - yScaleFloat(10), yScaleFloat(410));
            Vector2 dbr = new Vector2(xScal(iMid) - width / 2, yScaleFloat(410));
            Vector2 btl = new Vector2(xScal(iMid) + width / 2 + yScaleFloat(10), yScaleFloat(410));
            speeddown = new LabelasButton(akkord, pathtofont, (int)dbl.X, (int)dbl.Y, width, height, 2, arrowleft + StrTempo, isasian, false, true, false);
            speedup = new LabelasButton(akkord, pathtofont, (int)dbr.X, (int)dbr.Y, width, height, 2, StrTempo + arrowright, isasian, false, true, false);
            sortout = new LabelasButton(akkord, pathtofont, (int)btl.X, (int)btl.Y, width, height, 2, StrAussortieren + arrowdown, isasian, false, true, false);
            // Abbruch-Button
            if (BAbbruchbutton)
            {
                // Placed 30 scaled units left of the display's right edge and 15 units from the
                // top; the cancel button exists only when BAbbruchbutton is set.
                cancelbutton = new CancelButton(akkord, graphics.GraphicsDevice.DisplayMode.Width - (yScal(15) + yScal(15)), yScal(15), yScal(15), 2);
                akkord.Components.Add(cancelbutton);
            }
            // Hinzufügen der Buttons
            akkord.Components.Add(speedup);
            // Unlike the frame lines, the buttons are created anew on every Initialize and
            // disposed in Unload.
            akkord.Components.Add(speeddown);
            akkord.Components.Add(sortout);

            // Einstellungen 
            TempoWidth = 112; // Balkenbreite
            // One tick pair every 8 reference pixels: 112 / 8 gives 14 ticks, so tempo_frame needs
            // 4 sides plus 28 ticks, 32 lines in all.
            int nbSticks = TempoWidth / 8;
            int n = 4 + 2 * nbSticks;			// Anzahl der Komponenten
            // Everything up to componentsadded = true is layout in reference coordinates, passed
            // through xScal and yScal for the current resolution.
            if (!componentsadded)
			{				
				// Bandlinien
				bandl = new Cpline(akkord, 0, yScal(240), xScal(iMid - groesseFalltuer / 2), yScal(240), new Color(pal[2]), 3.0f);
				// Together with bandl, draws the left belt as two lines groesseRolle - 2 apart,
				// ending at the gap edge iMid - 28; bandr and bandru mirror this from iMid + 28 to
				// the right screen edge.
				bandlu = new Cpline(akkord, 0, yScal(240 + groesseRolle - 2), xScal(iMid - groesseFalltuer / 2), yScal(240 + groesseRolle - 2), new Color(pal[2]), 3.0f);
				bandr = new Cpline(akkord, xScal(iMid + groesseFalltuer / 2), yScal(240), xRes, yScal(240), new Color(pal[2]), 3.0f);
				bandru = new Cpline(akkord, xScal(iMid + groesseFalltuer / 2), yScal(240 + groesseRolle - 2), xRes, yScal(240 + groesseRolle - 2), new Color(pal[2]), 3.0f);
				// Kontrolle-Block
				float lenK = font.MeasureString(StrKontrolle).X + 1;
                // Box around the control caption: the text width lenK plus 7 units on each side,
                // centred on iMid, from y 60 to 92; Draw centres StrKontrolle at y 76 inside it.
                kontrolle_frame = new Cpline[4];
                kontrolle_frame[0] = new Cpline(akkord, (int)(xScal(iMid) - (lenK / 2 + yScal(7))), yScal(60), (int)(xScal(iMid) + (lenK / 2 + yScal(7))), yScal(60), new Color(pal[2]), yScal(1));
                kontrolle_frame[1] = new Cpline(akkord, (int)(xScal(iMid) - (lenK / 2 + yScal(7))), yScal(60), (int)(xScal(iMid) - (lenK / 2 + yScal(7))), yScal(92), new Color(pal[2]), yScal(1));
                kontrolle_frame[2] = new Cpline(akkord, (int)(xScal(iMid) - (lenK / 2 + yScal(7))), yScal(92), (int)(xScal(iMid) + (lenK / 2 + yScal(7))), yScal(92), new Color(pal[2]), yScal(1));
                kontrolle_frame[3] = new Cpline(akkord, (int)(xScal(iMid) + (lenK / 2 + yScal(7))), yScal(60), (int)(xScal(iMid) + (lenK / 2 + yScal(7))), yScal(92), new Color(pal[2]), yScal(1));
                // Zeitanzeige als Balken mit numerischer Anzeige und Frame
                if (bForward)
                    secpos = 115;
				else
					secpos = 95;
                // Time box from x 19 to secpos (115 or 95) and from y 327 to 359; Draw centres the
                // seconds and the "sec" caption on it.
                zeit_frame = new Cpline[4];
                zeit_frame[0] = new Cpline(akkord, xScal(19), yScal(327), xScal(secpos), yScal(327), new Color(pal[2]), yScal(1));
                zeit_frame[1] = new Cpline(akkord, xScal(19), yScal(327), xScal(19), yScal(359), new Color(pal[2]), yScal(1));
                zeit_frame[2] = new Cpline(akkord, xScal(19), yScal(359), xScal(secpos), yScal(359), new Color(pal[2]), yScal(1));
                zeit_frame[3] = new Cpline(akkord, xScal(secpos), yScal(327), xScal(secpos), yScal(359), new Color(pal[2]), yScal(1));
                // Geschwindigkeitsanzeige
                TempoText = arrowleft + " " + StrTempo + " " + arrowright;
                if (bForward) // Positionierung
                    TempoLeft = 139;
                else
                    TempoLeft = 114;
                // Centre of the tempo bar, used to centre its caption.
                TempoMid = TempoLeft + TempoWidth / 2;
                tempo_frame = new Cpline[n];
                tempo_frame[0] = new Cpline(akkord, xScal(TempoLeft), yScal(327), xScal(TempoLeft + TempoWidth), yScal(327), new Color(pal[2]), yScal(1));
                tempo_frame[1] = new Cpline(akkord, xScal(TempoLeft), yScal(327), xScal(TempoLeft), yScal(359), new Color(pal[2]), yScal(1));
                tempo_frame[2] = new Cpline(akkord, xScal(TempoLeft), yScal(359), xScal(TempoLeft + TempoWidth), yScal(359), new Color(pal[2]), yScal(1));
                tempo_frame[3] = new Cpline(akkord, xScal(TempoLeft + TempoWidth), yScal(327), xScal(TempoLeft + TempoWidth), yScal(359), new Color(pal[2]), yScal(1));
                // Ticks from the top and bottom edges, 7 units long, at offsets 0 to 104. Draw
                // puts the speed marker at TempoLeft + iSpeed * 8, so speed 13 lands on the last
                // tick at 104.
                for (int i = 0; i < nbSticks; i++)
                {
                    tempo_frame[2 * i + 4] = new Cpline(akkord, xScal(TempoLeft + (8 * i)), yScal(327), xScal(TempoLeft + (8 * i)), yScal(334), new Color(pal[2]), 1.0f);
                    tempo_frame[2 * i + 5] = new Cpline(akkord, xScal(TempoLeft + (8 * i)), yScal(352), xScal(TempoLeft + (8 * i)), yScal(359), new Color(pal[2]), 1.0f);
                }
                // Aussortier-Feld
                PfeilText = arrowdown + "";
                // Sort box 120 units wide, centred on iMid and as tall as the time and tempo
                // boxes; Draw fills it with the tinted bar.
                aussort_frame = new Cpline[4];
                aussort_frame[0] = new Cpline(akkord, xScal(iMid - 60), yScal(327), xScal(iMid + 60), yScal(327), new Color(pal[2]), yScal(1));
                aussort_frame[1] = new Cpline(akkord, xScal(iMid - 60), yScal(327), xScal(iMid - 60), yScal(359), new Color(pal[2]), yScal(1));
                aussort_frame[2] = new Cpline(akkord, xScal(iMid - 60), yScal(359), xScal(iMid + 60), yScal(359), new Color(pal[2]), yScal(1));
                aussort_frame[3] = new Cpline(akkord, xScal(iMid + 60), yScal(327), xScal(iMid + 60), yScal(359), new Color(pal[2]), yScal(1));
                // Zählfeld
                zaehl_frame = new Cpline[4];
                // Counter box 200 by 96 units at x 411, holding the five labels and counts that
                // Draw places from y 270.
                zaehl_frame[0] = new Cpline(akkord, xScal(411), yScal(263), xScal(411 + 200), yScal(263), new Color(pal[2]), yScal(1));
                zaehl_frame[1] = new Cpline(akkord, xScal(411), yScal(263), xScal(411), yScal(359), new Color(pal[2]), yScal(1));
                zaehl_frame[2] = new Cpline(akkord, xScal(411), yScal(359), xScal(411 + 200), yScal(359), new Color(pal[2]), yScal(1));
                zaehl_frame[3] = new Cpline(akkord, xScal(411 + 200), yScal(263), xScal(411 + 200), yScal(359), new Color(pal[2]), yScal(1));
                componentsadded = true;
			}
            // Five-digit, zero-padded strings, so 42 becomes 00042; Update refreshes them every
            // frame.
            strStkProduziert = String.Format("{0:D5}", Stueck_produziert);
            strStkAussortiert = String.Format("{0:D5}", Stueck_ausortiert);
            strStkFalschAussortiert = String.Format("{0:D5}", Stueck_falsch_aussortiert);
            strStkAufBandBelassen = String.Format("{0:D5}", Stueck_auf_Band_belassen);
            strStkFalschAufBandBelassen = String.Format("{0:D5}", Stueck_falsch_auf_Band_belassen);
			// Einfügen der Grafikelemente in der Reihenfolge ihrer Erstellung			
            akkord.Components.Add(bandl);
            // The lines are added on every Initialize, because Unload clears all components.
            akkord.Components.Add(bandlu);
            akkord.Components.Add(bandr);
            akkord.Components.Add(bandru);
            for (int i = 0; i < 4; i++)
            {
                akkord.Components.Add(kontrolle_frame[i]);
                akkord.Components.Add(zeit_frame[i]);
                akkord.Components.Add(tempo_frame[i]);
                akkord.Components.Add(aussort_frame[i]);							
                akkord.Components.Add(zaehl_frame[i]);				
			}
            // The ticks follow the four sides, at indexes 4 to 4 + 2 * nbSticks - 1.
            for (int i = 0; i < nbSticks * 2; i++)
            {
                akkord.Components.Add(tempo_frame[i + 4]);
            }
            // Mauszeiger setzen
            if (istouch)
                Mouse.SetPosition(0, 0);
            Mouse.SetCursor(MouseCursor.Arrow);
        }
		
		/// <summary>
		/// One frame of game logic. It returns Game to continue, AfterTrial or End when the
		/// interval count is reached, or Result on cancel. Input is read before the belt moves, and
		/// the slot 5 removal runs before the shift, so the item removed is the one Draw flagged.
		/// </summary>
		public EGameState Update(GameTime gameTime)
        {
            // Geschwindigkeitsberechnung
            fincr = baseincr + deltaincr * iSpeed;
            ff += fincr;
            // Rollers turn by distance over radius (2 * fincr / diameter radians), with the sign
            // set by belt direction, and the angle wraps after a full turn.
            rotation += 2 * fincr / yScal(groesseRolle) * (bForward ? 1 : -1);
            if (System.Math.Abs(rotation) > 2 * 3.1416)
                rotation -= (2 * 3.1416f * (bForward ? 1 : -1));
            // nach totaltime Sekunden abbrechen
            iSekunden = (int)gameTime.TotalGameTime.TotalSeconds - startSekunden;
            strStkProduziert = String.Format("{0:D5}", Stueck_produziert);
            strStkAussortiert = String.Format("{0:D5}", Stueck_ausortiert);
            strStkFalschAussortiert = String.Format("{0:D5}", Stueck_falsch_aussortiert);
            strStkAufBandBelassen = String.Format("{0:D5}", Stueck_auf_Band_belassen);
            strStkFalschAufBandBelassen = String.Format("{0:D5}", Stueck_falsch_auf_Band_belassen);

            keystate = Keyboard.GetState();
            // Holding both configured cancel keys at the same time ends the run through Abbruch.
            if (keystate.IsKeyDown(Abbruchtast1) && keystate.IsKeyDown(Abbruchtast2))
                return Abbruch();
            // Bedienung über Tastatur
            if (keystate.IsKeyDown(Keys.F9))
                showLicence = true;
            else
                showLicence = false;
            // Each arrow key acts once per press: the latch stays set while the key is held, so
            // holding it does not repeat the step.
            if (keystate.IsKeyDown(Keys.Right) && !rgedrueckt)
            {
                rgedrueckt = true;
                increaseSpeed();
            }
            else if (keystate.IsKeyUp(Keys.Right))
                rgedrueckt = false;
            if (keystate.IsKeyDown(Keys.Left) && !lgedrueckt)
            {
                lgedrueckt = true;
                decreaseSpeed();
            }
            else if (keystate.IsKeyUp(Keys.Left))
                lgedrueckt = false;
            if (keystate.IsKeyDown(Keys.Down) && !dgedrueckt)
            {
                dgedrueckt = true;
                aussortieren();
            }
            else if (keystate.IsKeyUp(Keys.Down))
                dgedrueckt = false;
            // shiftpressed decides whether the tempo key below speeds up or slows down.
            if (keystate.IsKeyDown(Keys.LeftShift) || keystate.IsKeyDown(Keys.RightShift))
            {
                shiftpressed = true;
            }
            else if (keystate.IsKeyUp(Keys.LeftShift) || keystate.IsKeyUp(Keys.RightShift))
                shiftpressed = false;
            // When no key, or only Shift, is down, the tempo latch and the button highlights are
            // released; a held letter key therefore fires once and not again until it is let go.
            Keys[] pressedKeys = keystate.GetPressedKeys();
            // False immer dann wenn keine taste gedrückt ist
            if (pressedKeys.Length == 0 || (pressedKeys.Length == 1 && shiftpressed == true))
            {
                tempoPressed = false;
                speedup.Pressed = false;
                speeddown.Pressed = false;
                sortout.Pressed = false;
            }
            // tempoPressed is shared by the three branches, so only one of them fires per press,
            // until the release check above clears it.
            for (int i = 0; i < pressedKeys.Length; ++i)
            {
                // Shift with the Tempo key calls increaseSpeed and highlights speedup, while the
                // key alone calls decreaseSpeed and highlights speeddown.
                if (cf.CheckButtonText(StrTempo.Trim(), pressedKeys[i]) && shiftpressed == true && tempoPressed == false)
                {
                    speedup.Pressed = true;
                    tempoPressed = true;
                    increaseSpeed();
                }
                else if (cf.CheckButtonText(StrTempo.Trim(), pressedKeys[i]) && shiftpressed == false && tempoPressed == false)
                {
                    speeddown.Pressed = true;
                    tempoPressed = true;
                    decreaseSpeed();
                }
                else if (cf.CheckButtonText(StrAussortieren.Trim(), pressedKeys[i]) && tempoPressed == false)
                {
                    sortout.Pressed = true;
                    tempoPressed = true;
                    aussortieren();
                }
            }
            // Bedienung mit der Maus
            mousestate = Mouse.GetState();
            mouse_x = mousestate.X;
            mouse_y = mousestate.Y;
            mousewheel = mousestate.ScrollWheelValue;
            // Any upward wheel change raises the speed by one step and any downward change lowers
            // it by one, however far the wheel turned in one frame.
            if (mousewheel > mousewheelold)
            {
                mousewheelold = mousewheel;
                increaseSpeed();
            }
            else if (mousewheel < mousewheelold)
            {
                mousewheelold = mousewheel;
                decreaseSpeed();
            }
            // clicked is true while the left button is down. On touch devices, a pointer away from
            // 0,0 counts as a tap, after which the pointer is parked at 0,0 again, as Initialize
            // also does.
            if (mousestate.LeftButton == ButtonState.Pressed)
                clicked = true;
            else
            {
                if (istouch && (mouse_x != 0 || mouse_y != 0))
                {
                    clicked = true;
                    Mouse.SetPosition(0, 0);
                }
                else
                {
                    // On release, all button highlights and mouse latches clear, so the next click
                    // can act.
                    clicked = false;
                    speedup.Pressed = false;
                    speeddown.Pressed = false;
                    sortout.Pressed = false;
                    speeddownPressed = false;
                    speedupPressed = false;
                    sortoutPressed = false;
                }
            }
            // The right button opens the flap, once per press.
            if (mousestate.RightButton == ButtonState.Pressed)
            {
                if (!rclicked)
                {
                    rclicked = true;
                    aussortieren();
                }
            }
            else if (mousestate.RightButton == ButtonState.Released)
                rclicked = false;
            // The middle button closes the flap: it clears aussort_aktiv only when the flap is not
            // already marked closed, then forces the status to closed, so a click while the flap
            // is still opening leaves the opening running.
            if (mousestate.MiddleButton == ButtonState.Pressed)
            {
                if (!mclicked)
                {
                    mclicked = true;
                    if (Klappenstatus != Klappe.geschlossen)
                        aussort_aktiv = false;
                    Klappenstatus = Klappe.geschlossen;
                }
            }
            else if (mousestate.MiddleButton == ButtonState.Released)
                mclicked = false;
            // Abfragen auf Klickposition
            if (BAbbruchbutton)
            {
                // Clicking inside the cancel button's rectangle ends the run as cancelled.
                if (cancelbutton.rect.Contains(new Point(mouse_x, mouse_y)) && clicked)
                {
                    cancelbutton.Pressed = true;
                    bCancel = true;
                    return Abbruch();
                }
            }
            // The else-if chain lets only one on-screen button act per frame, and each latch holds
            // until the left button is released.
            if (speedup.rect.Contains(new Point(mouse_x, mouse_y)) && clicked && !speedupPressed)
            {
                speedupPressed = true;
                speedup.Pressed = true;
                increaseSpeed();
            }
            else if (speeddown.rect.Contains(new Point(mouse_x, mouse_y)) && clicked && !speeddownPressed)
            {
                speeddownPressed = true;
                speeddown.Pressed = true;
                decreaseSpeed();
            }
            else if (sortout.rect.Contains(new Point(mouse_x, mouse_y)) && clicked && !sortoutPressed)
            {
                sortoutPressed = true;
                sortout.Pressed = true;
                aussortieren();
            }

            // Berechnung des Spielgeschehens

            // Spielfeldwechsel
            // Band verrückt sich um eine Stelle
            if (aussort_aktiv && vomBandnehmen)
            {
                // Runs when Draw has flagged slot 5 while the flap was open and active: the slot
                // is emptied and its kind kept in sortouttyp. If the slot was already 0,
                // sortouttyp keeps the earlier kind.
                if (Band[5] > 0) // sortiert
                {
                    sortouttyp = Band[5];
                }
                Band[5] = 0; // aussortiert durch Klappe-offen-Bedingung in nächster Anweisung
                // As Draw decides it for an emptied slot 5: a belt shift in this Update counts
                // the item removed rightly when it was faulty.
                brichtigsortiert = sortouttyp > 1;

            }
            // A shift happens when the offset reaches half an item minus one step. With ItemWidth
            // 64 and fincr 3, ff ≥ 29 triggers it, and subtracting 64 leaves about -35, so ff
            // swings around 0 and items are drawn near their slot positions.
            if (ff >= ItemWidth / 2 - fincr)
            {
                // Moves every item one slot on, walking downward so no value is copied twice; the
                // item in slot 10 drops off, and slot 0 is refilled below.
                for (int i = 10; i >= 1; i--)
                {
                    Band[i] = Band[i - 1];
                }
                // und ein neues wird reingelegt
                // jedesmal, wenn ein Stück produziert wird:
                Stueck_produziert += 1;
                // wenn ausprobiert wurde, zählen, ob aussortiert
                if (vomBandnehmen)
                {
                    // The verdict brichtigsortiert belongs to the item that was in slot 5 before
                    // this shift; Draw sets it, or the removal step above sets it in this same
                    // Update.
                    Stueck_ausortiert += 1;
                    if (!brichtigsortiert)
                        Stueck_falsch_aussortiert += 1;
                }
                else
                {
                    // An item left on the belt counts as wrong when brichtigsortiert is false,
                    // that is, when slot 5 did not hold a good item.
                    Stueck_auf_Band_belassen += 1;
                    if (!brichtigsortiert)
                        Stueck_falsch_auf_Band_belassen += 1;
                }
                // ausprobiert wird zurückgesetzt
                vomBandnehmen = false;
                // Each shift ends the sort action: if the flap is fully open, klappe_schliessen
                // clears aussort_aktiv, and Draw then swings the flap shut.
                if (Klappenstatus == Klappe.offen)
                    klappe_schliessen();
                // Next(0, 101) yields 0 to 100, and the loop rejects 0, leaving 1 to 100.
                // anteilFehler is therefore a percentage: with 20, draws of 1 to 20 make a faulty
                // item, about one in five.
                do
                {
                    rndFehler = _rd.Next(0, 101);
                }
                while (rndFehler == 0 || rndFehler == 101);
                if (rndFehler > anteilFehler)
                {
                    Band[0] = 1;
                }
                else
                {
                    // Next(0, sortenProdukte) yields 0 to sortenProdukte - 1, and 0 is rejected.
                    // With 4 kinds, Band[0] becomes 2, 3 or 4, which are texture columns 1 to 3,
                    // while column 0 is the good item.
                    do
                    {
                        rndTyp = _rd.Next(0, sortenProdukte);
                    }
                    while (rndTyp == 0 || rndTyp == sortenProdukte);
                    Band[0] = rndTyp + 1;
                }
                // Subtracting a whole pitch, rather than resetting to 0, keeps the remainder, so
                // movement stays even across shifts.
                ff -= ItemWidth;
            }
            // Interval bookkeeping: tx holds the game time in milliseconds here. When it passes
            // t6, the next deadline is set t2 seconds ahead.
            tx = gameTime.TotalGameTime.TotalMilliseconds;
            if (tx > t6)
            {
                t6 = tx + t2 * 1000;
                // This local fe hides the property of the same name. strEW receives the correct
                // items of this interval and strEWT the wrong ones, each followed by a comma: 50
                // produced with 3 errors, after 40 correct at the last interval, appends 7 to
                // strEW.
                int fe = Stueck_falsch_auf_Band_belassen + Stueck_falsch_aussortiert;
                strEW += String.Format("{0:D},", (Stueck_produziert - fe) - fRightOld);
                fRightOld = Stueck_produziert - fe;
                strEWT += String.Format("{0:D},", fe - fFalseOld);
                fFalseOld = fe;
                // N starts at 1 and grows by one per interval, so Ncancel is the number of
                // finished intervals.
                N += 1;
                Ncancel = N-1;
                // Half-time snapshot for Endabrechnung, found by integer division: with 10 runs it
                // is taken at N 6, after 5 intervals; with 9 runs, at N 5, after 4.
                if (N == (iAnzahlLaeufe/2+1))
                {
                    Stueck_produziert_h1 = Stueck_produziert;
                    Stueck_falsch_aussortiert_h1 = Stueck_falsch_aussortiert;
                    Stueck_falsch_auf_Band_belassen_h1 = Stueck_falsch_auf_Band_belassen;
                }
            }
            // N reaches iAnzahlLaeufe after iAnzahlLaeufe - 1 finished intervals, for example 9
            // intervals for 10. A trial returns without scoring.
            if (N == iAnzahlLaeufe)
            {
                if (bProbe)
                    return EGameState.AfterTrial;
                else
                {
                    Endabrechnung();
                    return EGameState.End;
                }
            }
            return EGameState.Game;
        }


        /// <summary>
        /// Renders one frame and also carries logic: it advances the flap animation and status,
        /// decides vomBandnehmen and brichtigsortiert for slot 5, and sets the start time on its
        /// first call after Initialize.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            // The flap moves by 0.02 × speed per frame, with speed counted as at least 4: at speed
            // 4 that is 0.08, or 13 frames to open; at speed 13 it is 0.26, or 4 frames.
            // Klappenstatus turns offen only once the opening has reached 1, and turns geschlossen
            // only once it is back at 0.
            int tempo = Math.Max(4, iSpeed);
            // verschiebt die Drehscheibe je nach Geschwindigkeit um einen festen Soll-Wert über einen Wertebereich
            if (oeffnungsgrad < 1 && aussort_aktiv)
                oeffnungsgrad += 2 * 0.01f * tempo;
            else if (aussort_aktiv)
                Klappenstatus = Klappe.offen;
            if (oeffnungsgrad > 0 && !aussort_aktiv)
                oeffnungsgrad -= 2 * 0.01f * tempo;
            else if (!aussort_aktiv)
                Klappenstatus = Klappe.geschlossen; // Endwertabfrage
            // Clamps the closing overshoot, so the next frame can mark the flap closed.
            if (oeffnungsgrad < 0)
                oeffnungsgrad = 0;
            // Löschen des Hintergrundes
            graphicsdevice.Clear(new Color(pal[0]));
            // The bar tint shows whether sorting is active.
            Color c;
            if (aussort_aktiv)
                c = new Color(pal[5]);
            else
                c = new Color(pal[7]);
            // Zeichnen der Grafiken
            spriteBatch.Begin();
            // Balken unter Sortierfenster
            spriteBatch.Draw(aussortTexture, new Rectangle(xScal(iMid - 58), yScal(327) + xScal(2), xScal(116)+1, yScal(32) - xScal(4)+1),
                new Rectangle(0, 0, 116, 28), c, 0.0f, Vector2.Zero, SpriteEffects.None, 0f);
            // Geschwindigkeitsbalken im Balken unter Sortierfenster
            spriteBatch.Draw(aussortTexture, new Rectangle(xScal(TempoLeft + iSpeed * 8 - 2), yScal(339), xScal(4), yScal(8)),
				new Rectangle(0, 0, 8, 8), new Color(pal[2]), 0.0f, Vector2.Zero, SpriteEffects.None, 0f);
			// Rollen links
			int g = iMid - groesseFalltuer / 2;
			// Rollers are drawn outward from each gap edge every groesseFalltuer units and rotated
			// about their centre (16,16 in the 32-pixel source); the g term gives each roller its
			// own phase, 0.2 per unit on the left and 0.1 on the right.
			while (g > 0)
			{
				spriteBatch.Draw(rolleTexture, new Rectangle(xScal(g), yScal(239 + groesseRolle / 2), yScal(groesseRolle), yScal(groesseRolle)),
					new Rectangle(0, 0, 32, 32), new Color(pal[2]), rotation + g * 0.2f, new Vector2(16.0f, 16.0f), SpriteEffects.None, 1f);
				g -= groesseFalltuer;
			}
			// Rollen rechts
			g = iMid + groesseFalltuer / 2;
			while (g < RefRes.X)
			{
				spriteBatch.Draw(rolleTexture, new Rectangle(xScal(g), yScal(239 + groesseRolle / 2), yScal(groesseRolle), yScal(groesseRolle)),
					new Rectangle(0, 0, 32, 32), new Color(pal[2]), rotation + g * 0.1f, new Vector2(16.0f, 16.0f), SpriteEffects.None, 1f);
				g += groesseFalltuer;
			}
			// Klappe
			spriteBatch.Draw(klappeTexture, new Rectangle(xScal(iMid - groesseFalltuer / 2), yScal(243), xScal(28), yScal(6)),
				new Rectangle(0, 0, 28, 6), new Color(pal[2]), oeffnungsgrad * 3.1416f / 2, new Vector2(0, 3), SpriteEffects.None, 1f);
			// The two flap halves are 28 units long each and hinge at the gap edges, so they meet
			// at iMid when closed. The left half turns down by opening × 90 degrees; the right
			// half starts at 180 degrees, is flipped, and turns down by the same amount.
			spriteBatch.Draw(klappeTexture, new Rectangle(xScal(iMid + groesseFalltuer / 2), yScal(243), xScal(28), yScal(6)),
				new Rectangle(0, 0, 28, 6), new Color(pal[2]), 3.1416f - oeffnungsgrad * 3.1416f / 2, new Vector2(0, 3), SpriteEffects.FlipVertically, 1f);
			// Zeichnen der Instruktionen
			if (!isasian)
            {
                // Latin-script languages draw captions with the sprite font; the isasian branch
                // draws pre-rendered text textures at their given sizes instead.
                skalierung = 0.45f;
                //Modus des Spiels anzeigen
                if (bProbe)
                {
                    // Trial label in the top-right corner, moved 30 units further left when the
                    // cancel button occupies that corner.
                    if (BAbbruchbutton)
                        spriteBatch.DrawString(font, StrProbelauf, new Vector2(graphicsdevice.DisplayMode.Width - yScal(45) - (int)yScaleFloat(skalierung * font.MeasureString(StrProbelauf).X), yScal(15)), new Color(pal[1]), 0f,
                            Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 0f);
                    else
                        spriteBatch.DrawString(font, StrProbelauf, new Vector2(graphicsdevice.DisplayMode.Width - yScal(15) - (int)yScaleFloat(skalierung * font.MeasureString(StrProbelauf).X), yScal(15)), new Color(pal[1]), 0f,
                            Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 0f);
                }
                spriteBatch.DrawString(font, StrKontrolle, new Vector2(xScal(iMid) - yScaleFloat(skalierung * font.MeasureString(StrKontrolle).X / 2 + 1), yScal(76) - yScaleFloat(skalierung * font.LineSpacing / 2)), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.DrawString(font, StrMusterOK, new Vector2(xScal(iMid) - yScaleFloat(skalierung * font.MeasureString(StrMusterOK).X / 2 + 1), yScal(92) + yScaleFloat(skalierung * font.LineSpacing / 2)), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                // Centre of the time box: 19 + 96/2 = 67 is the middle of 19 and 115, and 19 +
                // 76/2 = 57 is the middle of 19 and 95.
                spriteBatch.DrawString(font, "sec", new Vector2(xScal(19 + (bForward ? 96 : 76) / 2) - (int)yScaleFloat(skalierung * font.MeasureString("sec").X / 2 + 1),
                    yScal(322) - yScaleFloat(skalierung * font.LineSpacing)), new Color(pal[1]), 0f, 
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.DrawString(font, TempoText, new Vector2(xScal(TempoMid) - (int)yScaleFloat(skalierung * font.MeasureString(TempoText).X / 2 + 1), yScal(322) - yScaleFloat(skalierung * font.LineSpacing)), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                if (aussort_aktiv)
                {
                    spriteBatch.DrawString(font, StrAussortieren, new Vector2(xScal(iMid) - (int)yScaleFloat(skalierung * font.MeasureString(StrAussortieren).X / 2), yScal(343) - yScaleFloat(skalierung * font.LineSpacing / 2)), new Color(pal[1]), 0f,
                        Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                }
                // Pfeil über dem Aussortier-Feld
                skalierung = 1f;
                // The arrow is drawn at scale 1, larger than the 0.45 captions, above the sort
                // box.
                spriteBatch.DrawString(font, PfeilText, new Vector2(xScal(iMid) - (int)yScaleFloat(skalierung * font.MeasureString(PfeilText).X / 2 + 1), yScal(322) - yScaleFloat(font.LineSpacing * skalierung)), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
            }
            else
            {
                // Same layout as the branch above, but using texture sizes instead of measured
                // strings; only "sec" and the arrow still use the sprite font.
                skalierung = 0.45f;
                //Modus des Spiels anzeigen
                if (bProbe)
                {
                    if (BAbbruchbutton)
                        spriteBatch.Draw(strProbelaufTexture, new Vector2(graphicsdevice.DisplayMode.Width - yScal(45) - (int)yScaleFloat(skalierung * strProbelaufTextSize.Width), yScal(15)),
                          new Rectangle(0, 0, (int)strProbelaufTextSize.Width, (int)strProbelaufTextSize.Height), new Color(pal[1]), 0f,
                          Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 0f);
                    else
                        spriteBatch.Draw(strProbelaufTexture, new Vector2(graphicsdevice.DisplayMode.Width - yScal(15) - (int)yScaleFloat(skalierung * strProbelaufTextSize.Width), yScal(15)),
                            new Rectangle(0, 0, (int)strProbelaufTextSize.Width, (int)strProbelaufTextSize.Height), new Color(pal[1]), 0f,
                                Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 0f);
                }
                spriteBatch.Draw(strKontrolleTexture, new Vector2(xScal(iMid) - yScaleFloat(skalierung * strKontrolleTextSize.Width / 2), yScal(76) - yScaleFloat(skalierung * strKontrolleTextSize.Height / 2)),
                    new Rectangle(0, 0, (int)strKontrolleTextSize.Width, (int)strKontrolleTextSize.Height), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.Draw(strMusterOKTexture, new Vector2(xScal(iMid) - yScaleFloat(skalierung * strMusterOKTextSize.Width / 2 + 1), yScal(92) + yScaleFloat(skalierung * strMusterOKTextSize.Height / 2)),
                    new Rectangle(0, 0, (int)strMusterOKTextSize.Width, (int)strMusterOKTextSize.Height), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.DrawString(font, "sec", new Vector2(xScal(19 + (bForward ? 96 : 76) / 2) - (int)yScaleFloat(skalierung * font.MeasureString("sec").X / 2 + 1), yScal(322) - yScaleFloat(skalierung * font.LineSpacing)), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.Draw(strTempoTexture, new Vector2(xScal(TempoMid) - (int)yScaleFloat(skalierung * strTempoTextSize.Width / 2 + 1), yScal(322) - yScaleFloat(skalierung * strTempoTextSize.Height)),
                    new Rectangle(0, 0, (int)strTempoTextSize.Width, (int)strTempoTextSize.Height), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                if (aussort_aktiv)
                {
                    spriteBatch.Draw(strAussortierenTexture, new Vector2(xScal(iMid) - (int)yScaleFloat(skalierung * strAussortierenTextSize.Width / 2), yScal(343) - yScaleFloat(skalierung * strAussortierenTextSize.Height / 2)),
                        new Rectangle(0, 0, (int)strAussortierenTextSize.Width, (int)strAussortierenTextSize.Height), new Color(pal[1]), 0f,
                        Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                }
                // Pfeil über dem Aussortier-Feld
                skalierung = 1f;
                spriteBatch.DrawString(font, PfeilText, new Vector2(xScal(iMid) - (int)yScaleFloat(skalierung * font.MeasureString(PfeilText).X / 2 + 1), yScal(322) - yScaleFloat(font.LineSpacing * skalierung)), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
            }
            // French and Spanish labels get a slightly smaller scale in the counter box.
            if (language == "fr" || language=="es")
                skalierung = 0.39f;
            else
                skalierung = 0.40f;
            //Bewertungsfeld
            if (!isasian)
            {
                // Labels start at x 423 in rows 16 units apart, lined up with the five counts.
                spriteBatch.DrawString(font, StrStueckProduziert, new Vector2(xScal(423), yScal(270)), new Color(pal[1]), 0f,
                Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.DrawString(font, StrAussortiert, new Vector2(xScal(423), yScal(270 + 16)), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.DrawString(font, Strfaelschlich, new Vector2(xScal(423), yScal(270 + 32)), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.DrawString(font, StraufBandBelassen, new Vector2(xScal(423), yScal(270 + 48)), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.DrawString(font, Strdavonfaelschlich, new Vector2(xScal(423), yScal(270 + 64)), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
            }
            else
            {
                spriteBatch.Draw(strStueckproduziertTexture, new Vector2(xScal(423), yScal(270)),
                    new Rectangle(0, 0, (int)strStueckproduziertTextSize.Width, (int)strStueckproduziertTextSize.Height), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.Draw(strAussoriertTexture, new Vector2(xScal(423), yScal(270 + 16)),
                    new Rectangle(0, 0, (int)strAussortiertTextSize.Width, (int)strAussortiertTextSize.Height), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.Draw(strfaelschlichTexture, new Vector2(xScal(423), yScal(270 + 32)),
                    new Rectangle(0, 0, (int)strfaelschlichTextSize.Width, (int)strfaelschlichTextSize.Height), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.Draw(straufBandbelassenTexture, new Vector2(xScal(423), yScal(270 + 48)),
                    new Rectangle(0, 0, (int)straufBandbelassenTextSize.Width, (int)straufBandbelassenTextSize.Height), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
                spriteBatch.Draw(strdavonfaelschlichTexture, new Vector2(xScal(423), yScal(270 + 64)),
                    new Rectangle(0, 0, (int)strdavonfaelschlichTextSize.Width, (int)strdavonfaelschlichTextSize.Height), new Color(pal[1]), 0f,
                    Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
            }
            // Counts are right-aligned at x 580 by subtracting their scaled width.
            spriteBatch.DrawString(displayfont, "" + strStkProduziert, new Vector2(xScal(580) - (int)yScaleFloat(skalierung * displayfont.MeasureString(strStkProduziert).X), yScal(270)), new Color(pal[1]), 0f,
            Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
            spriteBatch.DrawString(displayfont, strStkAussortiert, new Vector2(xScal(580) - (int)yScaleFloat(skalierung * displayfont.MeasureString(strStkAussortiert).X), yScal(270 + 16)), new Color(pal[1]), 0f,
                Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
            spriteBatch.DrawString(displayfont, strStkFalschAussortiert, new Vector2(xScal(580) - (int)yScaleFloat(skalierung * displayfont.MeasureString(strStkFalschAussortiert).X), yScal(270 + 32)), new Color(pal[1]), 0f,
                Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
            spriteBatch.DrawString(displayfont, strStkAufBandBelassen, new Vector2(xScal(580) - (int)yScaleFloat(skalierung * displayfont.MeasureString(strStkAufBandBelassen).X), yScal(270 + 48)), new Color(pal[1]), 0f,
                Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
            spriteBatch.DrawString(displayfont, strStkFalschAufBandBelassen, new Vector2(xScal(580) - (int)yScaleFloat(skalierung * displayfont.MeasureString(strStkFalschAufBandBelassen).X), yScal(270 + 64)), new Color(pal[1]), 0f,
                Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
            skalierung = 0.60f;
            // The seconds are centred in the time box: half the box width plus its left edge,
            // minus half the text width; vertically, the box middle at 343.
            spriteBatch.DrawString(displayfont, iSekunden.ToString(), new Vector2((xScal(secpos - 19) / 2f + xScal(19) - yScaleFloat(skalierung * displayfont.MeasureString(iSekunden.ToString()).X / 2)),
                yScal(32) / 2 + yScal(327) - yScaleFloat(skalierung * displayfont.LineSpacing / 2)), new Color(pal[1]), 0f,
                Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1f);
            // Produkt im Balken-Fenster zeichnen
            int produkt = Akkord.TrialVariante;
            // farbe 0 selects column 0 of the sheet, the good item, and Akkord.TrialVariante picks
            // the row; this sample is drawn above the belt at y 128.
            int farbe = 0;
            spriteBatch.Draw(produktTexture, new Vector2(xScal(iMid), yScal(128)),
                new Rectangle(farbe * (int)ItemSize.X, produkt * (int)(ItemSize.Y + 1), (int)ItemSize.X, (int)ItemSize.Y),
                    Color.White, 0.0f, new Vector2(32, 0), xScaleFloat(1), SpriteEffects.None, 0f);
            if (Band[5] == 0) // Wird ein Objekt aussortiert, bleibt das Sortierungsergebnis im Aussortierfeld zu sehen
            {
                spriteBatch.Draw(produktTexture, new Vector2(xScal(iMid), yScal(260)),
                    new Rectangle((int)((sortouttyp - 1) * ItemSize.X), produkt * (int)(ItemSize.Y + 1), (int)ItemSize.X, (int)ItemSize.Y),
                        Color.White, 0.0f, new Vector2(ItemSize.X / 2, 0), xScaleFloat(1), SpriteEffects.None, 0f);
            }
            // Slot x positions are slot × ItemWidth + rd(ff), mirrored from xRes for a belt
            // running left. With ItemWidth 64 and ff 10, slot 5 sits at 330; the flap check fires
            // once that reaches xScal(iMid) while the flap is open and active.
            for (int bandpos = 0; bandpos <= 10; bandpos++)
            {
                if (Band[bandpos] != 0)
                {
                    // Berücksichtigung, dass Geschwindigkeit und damit fincr nach einem Produktübergang nicht zum alten ff passt
                    if (bForward)
                    {
                        tx = bandpos * ItemWidth + rd(ff);
                        if (tx >= xScal(iMid) && Klappenstatus == Klappe.offen && aussort_aktiv && bandpos == 5)
                            vomBandnehmen = true;
                    }
                    else
                    {
                        tx = bandpos * ItemWidth + rd(ff);
                        tx = xRes - tx;
                        if (tx <= xScal(iMid) && Klappenstatus == Klappe.offen && aussort_aktiv && bandpos == 5)
                            vomBandnehmen = true;
                    }
                    // Produkte zeichnen
                    // vom Band gerissen wird das Objekt beim Durchgang über die Drehscheibe markiert
                    if (Band[bandpos] > 0) // unsortiert
                    {
                        // Only slots above 0 are drawn. The source column is the kind minus 1, and
                        // the origin at the bottom centre stands the item on the belt line.
                        spriteBatch.Draw(produktTexture, new Vector2((int)tx, yScal(240 - groesseRolle / 2)),
                            new Rectangle((Band[bandpos] - 1) * (int)ItemSize.X, produkt * (int)(ItemSize.Y + 1), (int)ItemSize.X, (int)ItemSize.Y),
                                Color.White, 0.0f, new Vector2(ItemSize.X / 2, ItemSize.Y), xScaleFloat(1), SpriteEffects.None, 0f);
                    }
                }
            }
            // Verdict for slot 5, recomputed every frame: when the item is marked for removal, it
            // is right only if the slot is already emptied and the removed kind was faulty;
            // otherwise it is right only if slot 5 holds a good item.
            if (vomBandnehmen)
            {
                if (Band[5] == 0 && sortouttyp > 1)
                    brichtigsortiert = true;
                else
                    brichtigsortiert = false;
            }
            else
            {
                if (Band[5] == 1)
                    brichtigsortiert = true;
                else
                    brichtigsortiert = false;
            }
            if (showLicence)
            {
                // While F9 is held, the licence texture is shown near the bottom, scaled to the
                // display width.
                spriteBatch.Draw(Lizenztexture, new Vector2(5, graphics.GraphicsDevice.DisplayMode.Height - (int)LizenzTextSize.Height*2), 
                    new Rectangle(0, 0, (int)LizenzTextSize.Width + 1, (int)LizenzTextSize.Height + 1), 
                    Color.White, 0.0f, Vector2.Zero, graphics.GraphicsDevice.DisplayMode.Width/LizenzTextSize.Width, SpriteEffects.None, 0f);
            }
            spriteBatch.End();
            // Zeitdifferenz zum Start des Spiels
            if (!startzeit_gesetzt)
            {
                startSekunden = (int)gameTime.TotalGameTime.TotalSeconds + 1; //+ 1 wegen zeitverzögerung
                // The first interval deadline falls t2 seconds after this frame.
                t6 = gameTime.TotalGameTime.TotalMilliseconds + t2 * 1000;
                startzeit_gesetzt = true;
            }
        }

        /// <summary>
        /// Clears every component, frame lines included, then disposes the buttons created by
        /// Initialize; the frame lines stay in their fields for the next Initialize to add again.
        /// </summary>
        public void Unload(Akkord akkord)
        {
            akkord.Components.Clear();
            if (BAbbruchbutton)
                cancelbutton.Dispose();
            speedup.Dispose();
            speeddown.Dispose();
            sortout.Dispose();
            Mouse.SetCursor(MouseCursor.Arrow);
        }

        /// <summary>
        /// Does nothing; the buttons are disposed in Unload.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Must run before Initialize. ContentsubDir prefixes every asset name, and the product
        /// sheet is loaded as "prod" plus ProduktBMP, so both must be set first.
        /// </summary>
        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {
            this.graphicsdevice = graphicsdevice;
            spriteBatch = new SpriteBatch(this.graphicsdevice);
            font = content.Load<SpriteFont>(ContentsubDir + "SpriteFont2");
            buttonfont = content.Load<SpriteFont>(ContentsubDir + "ButtonFont");
            displayfont = content.Load<SpriteFont>(ContentsubDir + "DisplayFont");
            aussortTexture = content.Load<Texture2D>(ContentsubDir + "aussortrect");
            rolleTexture = content.Load<Texture2D>(ContentsubDir + "rolle");
            klappeTexture = content.Load<Texture2D>(ContentsubDir + "klappe");
            produktTexture = content.Load<Texture2D>(ContentsubDir + "prod" + produktbmp);
        }
        
        void ResetVariables()
        {
        }

        void AddProdukt(int anzahlProd, int sortenProdukte, int Fehleranteil)
        {
        }

        /// <summary>
        /// Scores the finished run from the counters; called only when a scored run reaches its
        /// interval count.
        /// </summary>
        private void Endabrechnung()
        {
            // fe is the total of wrong decisions and nr the number of correctly handled items;
            // feh1 is the same total for the first half.
            fe = Stueck_falsch_auf_Band_belassen + Stueck_falsch_aussortiert;
            feh1 = Stueck_falsch_auf_Band_belassen_h1 + Stueck_falsch_aussortiert_h1;
            nr = Stueck_produziert - fe;
            // Rate per minute in which, by operator precedence, each item wrongly left on the belt
            // costs 6 and each wrongly removed item costs 1: 300 produced, 5 wrongly removed and 2
            // wrongly left over 600 seconds give (300 - 5 - 12) / 10 = 28.3.
            aw = ((Stueck_produziert) - (Stueck_falsch_aussortiert) - (Stueck_falsch_auf_Band_belassen) * 6f) / ((float)totaltime / 60f);
            // Same formula for the first half, over half the time; awh2 applies it to the second
            // half, using the differences from the half-time snapshot.
            awh1 = ((Stueck_produziert_h1) - (Stueck_falsch_aussortiert_h1) - (Stueck_falsch_auf_Band_belassen_h1) * 6f) / ((float)totaltime / 60f / 2f);
            awh2 = ((Stueck_produziert - Stueck_produziert_h1) - (Stueck_falsch_aussortiert - Stueck_falsch_aussortiert_h1) - 
                (Stueck_falsch_auf_Band_belassen - Stueck_falsch_auf_Band_belassen_h1) * 6f) / ((float)(totaltime / 60) / 2f);
            v2 = Stueck_falsch_aussortiert;
            // v3 is the correct count of the first half.
            v3 = Stueck_produziert_h1 - feh1;
            v4 = Stueck_falsch_aussortiert_h1;
            z4 = (float)totaltime;
            // Time per produced item and per correct item, with the divisor held at 1 or more and
            // the result capped at 9999.
            ts = Math.Min(9999, totaltime / (Stueck_produziert < 1 ? 1 : Stueck_produziert));
            tk = Math.Min(9999, totaltime / (nr < 1 ? 1 : nr));
            iss = (int)cf.fntonum("b011000000111");
        }

        /// <summary>
        /// Marks the run as cancelled and returns Result; a cancelled trial reports zero finished
        /// intervals in Ncancel.
        /// </summary>
        private EGameState Abbruch()
        {
            bCancel = true;
            if (bProbe)
                Ncancel = 0;
            return EGameState.Result;
        }

        /// <summary>
        /// Stops at maxSpeed (13).
        /// </summary>
        void increaseSpeed()
        {
            if (iSpeed < maxSpeed)
                iSpeed = iSpeed + 1;
        }

        /// <summary>
        /// Stops at 1.
        /// </summary>
        void decreaseSpeed()
        {
            if (iSpeed > 1)
                iSpeed = iSpeed - 1;
        }

        /// <summary>
        /// Only requests opening; Draw animates the flap and sets Klappenstatus to offen once it is
        /// fully open.
        /// </summary>
        void aussortieren()
        {
            aussort_aktiv = true;
        }

        /// <summary>
        /// Only clears the request; Draw sets the status to geschlossen once the flap is back at 0.
        /// </summary>
        void klappe_schliessen()
        {
            aussort_aktiv = false;
        }

        /// <summary>
        /// Draws the text with GDI+ onto a 200 by 100 bitmap, saves it as PNG into memory, and
        /// loads that as a texture on the graphics device. Text beyond the bitmap is cut off, and
        /// the caller owns the returned texture.
        /// </summary>
        private Texture2D RenderText(String Text)
        {
            var mStream = new System.IO.MemoryStream(256);
            System.Drawing.Font drawFont = new System.Drawing.Font("Arial Unicode MS", 14);
            Bitmap bmp = new Bitmap(200,100);
            Graphics graph = Graphics.FromImage(bmp);
            graph.DrawString(Text, drawFont, System.Drawing.Brushes.Gray, 0f, 0f, System.Drawing.StringFormat.GenericTypographic);
            graph.MeasureString(Text, drawFont);
            bmp.Save(mStream, System.Drawing.Imaging.ImageFormat.Png);
            // Rewinds the stream so FromStream reads the PNG from its start.
            mStream.Position = 0;
            Texture2D ttxt = Texture2D.FromStream(this.graphicsdevice, mStream);
            bmp.Dispose();
            graph.Dispose();
            drawFont.Dispose();
            mStream.Dispose();
            return ttxt;
        }

        // diese Funktionen skalieren Eingabewerte auf die Auflösung des Ausgabegerätes
        private float xScaleFloat(float wert)
        {
            // These wrappers pass along the current xRes or yRes together with RefRes, so all
            // three must be set before Initialize.
            return cf.xScaleFloat(wert, xRes, RefRes);
        }

        private float yScaleFloat(float wert)
        {
            return cf.yScaleFloat(wert, yRes, RefRes);
        }

        private int xScal(int wert)
        {
            return cf.xScal(wert, xRes, RefRes);
        }

        private int yScal(int wert)
        {
            return cf.yScal(wert, yRes, RefRes);
        }

		private int yScalLog(int wert)
		{
			// Returns a random value from 0 up to, but not including, 96 × wert × yRes / RefRes.Y
			// in integer arithmetic: wert 1, yRes 1080 and a reference height of 480 give 0 to
			// 215.
			int tx = 1;
			int RH = System.Convert.ToInt32(RefRes.Y);
			return _rd.Next((96 / tx) * wert * yRes / RH);
		}

        // runden anders, wie xna das macht.
        private int rd(float a)
        {
            // Rounds half to even: 2.5 → 2, 3.5 → 4, -2.5 → -2, -3.5 → -4, and other values go to
            // the nearest integer, such as 2.7 → 3. The cast truncates toward zero, and the checks
            // move b one step away from zero when needed.
            int b = (int)a;
            if (a > 0)
            {
                if (a - b > 0.5)
                    b++;
                else if ((a - b) == 0.5 && b % 2 == 1)
                    b++;
            }
            else
            {
                if ((a - b) < -0.5)
                    b--;
                else if ((a - b) == -0.5 && b % 2 == -1)
                    b--;
            }
            return b;
        }
	}
}
