/*
 * Runs one session of a ball-and-paddle exercise. A ball drops in from above the screen, follows a
 * scaled parabola and bounces off the side limits, and it must be caught by a paddle steered with
 * the mouse or, when cursor steering is on, with the arrow or A/D keys. The host sets the
 * setter-only properties, then calls LoadContent and Initialize, and then calls Update and Draw
 * each frame. Update returns Game, AfterTrial or Result as the next EGameState. BallInit, BallMove
 * and Zwischenabrechnung share per-ball counters, and in adaptive mode they also move a difficulty
 * stage that resizes the paddle and changes the time step. Endabrechnung fills the read-only
 * results after the last ball.
 */
using Microsoft.Xna.Framework;
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using garralor;
using Microsoft.Xna.Framework.Content;
using System.IO;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace SpringBall

{
    /// <summary>
    /// Most settings are write-only properties backed by private fields, so they must be assigned
    /// before Initialize, which derives sizes, speeds and ball counts from them. The results other
    /// than BCancel and StrEW keep their -999 markers until the last ball of a non-probe run has
    /// finished.
    /// </summary>
    internal class Game : IGameState, IDisposable
    {
        readonly CommonFunctions cf = new CommonFunctions();

        /// <summary>
        /// Colour table of 16 RGB entries filled by SetPal. Entry 0 is the background, 1 the score
        /// text, 2 the task counter, 3 the paddle, 4 the walls, and 6 to 14 the ball colours.
        /// </summary>
        Vector3[] pal = new Vector3[16];
        /// <summary>
        /// Score percentages that stay at -999 until Endabrechnung overwrites them.
        /// </summary>
        float aw = -999;
        float awh1 = -999;
        float awh2 = -999;
        /// <summary>
        /// Text scale, passed through yScaleFloat before it is used as the scale of every label
        /// drawn in Draw.
        /// </summary>
        float scale = (float)0.8;
        GraphicsDeviceManager graphics;
        private GraphicsDevice graphicsdevice;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Screen size in pixels: xRes bounds the paddle and the ball horizontally, and yRes places
        /// the paddle line.
        /// </summary>
        public int XRes { set { xRes = value; } }
        public int YRes { set { yRes = value; } }
        Texture2D Balltexture;
        Texture2D Hitstexture;
        Texture2D Stagetexture;
        Texture2D Aufgtexture;
        /// <summary>
        /// Reference resolution handed to every scaling helper together with xRes or yRes; yScalLog
        /// also reads its Y directly.
        /// </summary>
        public Vector2 RefRes { get; set; }
        /// <summary>
        /// Update cancels the session only while both keys are held at the same time.
        /// </summary>
        public Keys Abbruchtast1 { get; set; }
        public Keys Abbruchtast2 { get; set; }
        /// <summary>
        /// Working copy of TimeIncrement taken in Initialize. Adaptive mode overwrites it from
        /// timeIncrementStartAdap whenever the stage changes, so setting the public property later
        /// has no effect on the running session.
        /// </summary>
        float timeIncrement;
        float timeIncrementStartAdap;
        Random _rd;
        /// <summary>
        /// Copies the first 16 entries component by component into the own array, so Pal must hold
        /// at least 16 colours or the loop throws IndexOutOfRangeException.
        /// </summary>
        public void SetPal(Vector3[] Pal)
        {
            for (int i = 0; i < 16; i++)
            {
                pal[i].X = Pal[i].X;
                pal[i].Y = Pal[i].Y;
                pal[i].Z = Pal[i].Z;
            }
        }
        String pathToBitmap;
        public String PathToBitmap
        {
            set { pathToBitmap = value; }
        }
        String pathToFonts;
        public String PathToFonts
        {
            set { pathToFonts = value; }
        }
       String pathToSounds;
       public String PathToSounds
       {
           set { pathToSounds = value; }
       }
       bool bSound;
        public bool Sound
        {
            set { bSound = value; }
        }
        bool bBorderline;
        public bool DrawWalls
        {
            set { bBorderline = value; }
        }
        bool bTxtBallCount;
        public bool WriteNofBalls
        {
            set { bTxtBallCount = value; }
        }
        bool bTxtHits;
        public bool WriteNofPoints
        {
            set { bTxtHits = value; }
        }
        bool bTxtAdaptiveStep;
        public bool WriteAdaptiveStageinAdaptiveTrials
        {
            set { bTxtAdaptiveStep = value; }
        }
        bool isadapt;
        public bool PermanentlyAdaptiveTrial
        {
            set { isadapt = value; }
        }
        bool bTxtAufNo;
        public bool WriteAufNo
        {
            set { bTxtAufNo = value; }
        }
        bool bBallzufallsfarbe;
        public bool BallZufallsfarbe
        {
            set { bBallzufallsfarbe = value; }
        }
        int racketLen;
        public int Schlaegerbreite
        {
            set { racketLen = value; }
        }
        int racketHeight;
        public int Schlaegerhoehe
        {
            set { racketHeight = value; }
        }
        int radius;
        public int Ballradius
        {
            set { radius = value; }
        }
        float acceleration;
        public float Acceleration
        {
            set { acceleration = value; }
        }
        int pelsPerKeystroke;
        public int PelsPerKeystroke
        {
            set { pelsPerKeystroke = value; }
        }

        /// <summary>
        /// Copied into timeIncrement by Initialize; outside adaptive mode it is the fixed time step
        /// BallMove adds per frame.
        /// </summary>
        public float TimeIncrement { get; set; }
        public float TimeIncrementStartAdap { get; set; }
        float ySpeedDecrement;
        /// <summary>
        /// Horizontal damping: DecreaseXSpeed takes this amount off the magnitude of xSpeed at
        /// every wall contact and every contact with the paddle.
        /// </summary>
        public float Daempfung_hor
        {
            set { xSpeedDecrement = value; }
        }
        /// <summary>
        /// Vertical damping: each paddle hit launches the ball ySpeedDecrement slower than the
        /// previous one. Initialize also counts maxHits with it, so it must be positive or that
        /// counting loop never ends.
        /// </summary>
        public float Daempfung_ver
        {
            set { ySpeedDecrement = value; }
        }
        float xSpeedDecrement;
        float tPause;
        /// <summary>
        /// Seconds the stopped ball blinks before it disappears, plus one; BallMove turns this into
        /// stoptime.
        /// </summary>
        public float BallRuhe
        {
            set { tAuslauf = 1.0f + value; }
        }
        /// <summary>
        /// Delay in seconds, plus one, between BallInit and the first movement of each ball;
        /// BallInit adds it to the current time as starttime.
        /// </summary>
        public float BallPause
        {
            set { tPause = 1.0f + value; }
        }
        String balltxt;
        public String Balltxt
        {
            set { balltxt = value; }
        }
        String hitstxt;
        public String Hitstxt
        {
            set { hitstxt = value; }
        }
        String stagetxt;
        public String Stagetxt
        {
            set { stagetxt = value; }
        }
        int nohneProb;
        /// <summary>
        /// Number of balls in a non-probe run; Initialize(false) copies it to nn, while NProb is
        /// used when probe is true.
        /// </summary>
        public int NN
        {
            set { nohneProb = value; }
        }
        bool bProbe;
        public bool Probelauf
        {
            set { bProbe = value; }
        }
        int nProb;
        public int NProb
        {
            set { nProb = value; }
        }
        String strPrb;
        public String Probtxt
        {
            set { strPrb = value; }
        }
        /// <summary>
        /// Set by Endabrechnung to the final paddle length before scaling; V2 likewise receives
        /// maxHits.
        /// </summary>
        public long V1
        {
            get { return v1; }
            set
            {
                v1 = value;
            }
        }
        public long V2
        {
            get { return v2; }
            set
            {
                v2 = value;
            }
        }

        // Output-Parmeter
        public int N
        { get { return n; } }
        /// <summary>
        /// Number of the last ball scored by Zwischenabrechnung, so after a cancel it tells how
        /// many balls were completed.
        /// </summary>
        public int NCancel
        { get { return nCancel; } }
        public bool BCancel
        { get { return bCancel; } }
        /// <summary>
        /// Comma-terminated list of hits per finished ball, for example "3,0,4," after three balls.
        /// </summary>
        public String StrEW
        { get { return strEW; } }
        /// <summary>
        /// Overall percentage of achieved hits, computed as SumHits*100/(nn*maxHits); Aw1 and Aw2
        /// give the same figure for the first and second half of the balls.
        /// </summary>
        public float Aw
        { get { return aw; } }
        public float Aw1
        { get { return awh1; } }
        public float Aw2
        { get { return awh2; } }
        public int Nr
        { get { return nr; } }
        /// <summary>
        /// Hits missed overall, maxHits*nn minus SumHits; Feh1 gives the same for the first half
        /// only.
        /// </summary>
        public int Fe
        { get { return fe; } }
        public int Feh1
        { get { return feh1; } }
        /// <summary>
        /// Current adaptive stage from 1 to 9, starting at 3. It stays -999 outside adaptive mode,
        /// because only ResetVariables and Zwischenabrechnung change it, and both do so only when
        /// PermanentlyAdaptiveTrial is set.
        /// </summary>
        public int Kadap
        { get { return kadap; } }
        /// <summary>
        /// One stage digit per finished ball in adaptive mode, for example "344" after three balls.
        /// </summary>
        public String Stradp
        { get { return strAdp; } }
        #region Members
        string strAdp;
        string strBallCount;
        string strBallCount_jp;
        string strHits;
        string strHits_jp;
        string strAdaptiveStep;
        string strAdaptiveStep_jp;
        string strAufgabennr;
        /// <summary>
        /// Two-character window over the last two balls, with "1" for a good ball and "0"
        /// otherwise. Zwischenabrechnung shifts it and changes kadap on "00" or "11".
        /// </summary>
        string strVnn;
        int n;
        int nCancel;
        /// <summary>
        /// Number of the ball that closes the first half (nn/2, rounded down); SumHits1 is captured
        /// when this ball is scored.
        /// </summary>
        int n1;
        /// <summary>
        /// How many times ySpeedDecrement can be subtracted from maxSpeed before the result turns
        /// negative. It is computed once in Initialize and used as the per-ball maximum in every
        /// percentage.
        /// </summary>
        int maxHits;
        int nHits;
        /// <summary>
        /// Paddle hits summed over all balls; SumHits1 holds this sum as it stood after ball n1.
        /// </summary>
        int SumHits;
        int SumHits1;
        /// <summary>
        /// Number of balls in this run, taken from NProb or NN by Initialize.
        /// </summary>
        int nn;
        String strEW;
        Rectangle racket;
        int xRes;
        int yRes;
        int xMin;
        int xMax;
        int yMax;
        int xStart;
        int yStart;
        int xPos;
        int yPos;
        int _mouse_xpos;
        /// <summary>
        /// Milliseconds between blink toggles of a stopped ball. Initialize sets 600, and the first
        /// toggle lowers it to 100 for the rest of the session.
        /// </summary>
        int blinkZeit;
        int textpos = 40;
        int ballradius;
        int spriteLen;
        /// <summary>
        /// Palette index of the ball: 6, or a random value from 6 to 14 when BallZufallsfarbe is
        /// set.
        /// </summary>
        int ballcolor;

        #endregion
        float maxSpeed;
        float xSpeed;
        float ySpeed;
        /// <summary>
        /// Launch speed of the last paddle hit. Each new hit launches with this value minus
        /// ySpeedDecrement, and a new ball starts from maxSpeed.
        /// </summary>
        float ySpeedSave;
        /// <summary>
        /// Time since the current trajectory segment began. It is reset to zero at every wall or
        /// paddle contact, so each segment restarts from xStart and yStart.
        /// </summary>
        float timeElapsed;
        /// <summary>
        /// Set once the launch speed has dropped to zero or below. From then on the ball rolls
        /// along the paddle line instead of bouncing up.
        /// </summary>
        bool bAuslauf;
        /// <summary>
        /// Set when the rolling ball has stopped and its blink phase runs, or when the ball was
        /// missed.
        /// </summary>
        bool bFinito;
        bool bCancel;
        bool showLicence;
        int kadap;
        int kadaplast;
        long v1;
        long v2;

        /// <summary>
        /// Seed for _rd; with the same seed and the same sequence of calls, start positions, speeds
        /// and colours repeat.
        /// </summary>
        public int t1 { get; set; }
        float bounceSpeed;

        int nr;
        int fe;
        int feh1;

        /// <summary>
        /// Length of the blink phase in seconds, already including the added second.
        /// </summary>
        float tAuslauf;

        bool soundplayed;
        bool bouncesoundplayed;
        /// <summary>
        /// Set at start and whenever the current ball is finished; the next Update then either
        /// launches a new ball or ends the run.
        /// </summary>
        bool bNewBall;
        /// <summary>
        /// Set by BallInit so that BallMove counts the ball and plays the entry sound on its first
        /// call only.
        /// </summary>
        bool bBallentered;
        DateTime starttime;
        DateTime stoptime;
        DateTime aktuelleZeit;
        bool bBallVisible;
        bool btimeset;
        /// <summary>
        /// Size measured by the last RenderText call; Initialize copies it into BallSize, HitsSize,
        /// StageSize or AufgSize right after each call.
        /// </summary>
        System.Drawing.SizeF TextSize;
        System.Drawing.SizeF BallSize;
        System.Drawing.SizeF HitsSize;
        System.Drawing.SizeF StageSize;
        System.Drawing.SizeF AufgSize;

        Texture2D _BallTexture;
        Texture2D _PanelTexture;
        Texture2D _BorderTextureR;
        Texture2D _BorderTextureL;
        Texture2D _BorderTextureU;
        Vector2 _BallPosition;
        Vector2 _PanelPosition;
        SpriteFont font;
        SoundEffect ballenter;
        SoundEffect ballbounce;
        SoundEffect leavesound;
        SoundEffect balldelete;
        MouseState mousestate;
        KeyboardState keystate;
        string strBallCountN;
        string strHitsN;
        string strAdaptiveStepN;
        int iScorePos;
        #region Initialization
        /// <summary>
        /// Only stores the device manager and clears the result strings; all sizes and content come
        /// later from LoadContent and Initialize.
        /// </summary>
        public Game(GraphicsDeviceManager graphics)
        {
            this.graphics = graphics;

            strEW = "";
            strAdp = "";
        }

        public void Initialize()
        {
            Initialize(true);
        }

        /// <summary>
        /// Requires LoadContent first, because Score measures strings with font and RenderText
        /// creates textures on graphicsdevice. Resolution, RefRes, sizes and counts must already be
        /// set. Each call reseeds _rd and resets the counters, so calling it again restarts the
        /// run.
        /// </summary>
        public void Initialize(Boolean probe)
        {
            _rd = new Random(t1);
            // -999 marks results that Endabrechnung has not produced yet.
            nr = -999;
            fe = -999;
            feh1 = -999;
            kadap = -999;
            aktuelleZeit = System.DateTime.Now;
            blinkZeit = 600;
            bCancel = false;
            bProbe = probe;
            bNewBall = true;

            if (bProbe)
            {
                nn = nProb;
            }
            else
            {
                nn = nohneProb;
            }
            timeIncrement = TimeIncrement;
            timeIncrementStartAdap = TimeIncrementStartAdap;

            // ballradius is the scaled radius. spriteLen is the diameter plus one, and it serves
            // as the ball's size in all position limits.
            ballradius = xScal(radius);
            spriteLen = 2 * ballradius + 1;
            racket = new Rectangle();
            racket.Width = xScal(racketLen);
            racket.Height = xScal(racketHeight);
            _mouse_xpos = xRes / 2;
            // Lowest y for the ball's top edge, leaving room for the ball and the paddle at the
            // bottom. For example, yRes 768, spriteLen 21 and paddle height 15 give 768-(21+15+1)
            // = 731.
            yMax = yRes - (spriteLen + racket.Height + 1);
            // Speed reached by falling from one ball height down to yMax under acceleration, v =
            // sqrt(2·a·h). The height is divided by yScaleFloat(1), the factor BallMove later
            // multiplies vertical distances by.
            maxSpeed = (float)Math.Sqrt(2f * acceleration * (yMax - spriteLen) / yScaleFloat(1));
            maxHits = 0;
            bounceSpeed = maxSpeed;
            // Counts decrements until the speed is negative. For example, maxSpeed 10 and
            // ySpeedDecrement 3 give 7, 4, 1 and -2, so maxHits is 4.
            while (bounceSpeed >= 0)
            {
                bounceSpeed -= ySpeedDecrement;
                maxHits++;
            }
            // Must follow the nn assignment, because ResetVariables derives n1 from nn; it also
            // overrides the paddle width just computed when adaptive mode is on.
            ResetVariables();
            Score();
            Aufno();
            // Label bitmaps are rendered only for these two languages; Draw uses them when isasian
            // is set.
            if (language == "kr" || language == "jp")
            {
                this.Balltexture = this.RenderText(String.Format("{0}:", balltxt));
                BallSize = TextSize;
                this.Hitstexture = this.RenderText(String.Format("{0}:", hitstxt));
                HitsSize = TextSize;
                this.Stagetexture = this.RenderText(String.Format("{0}:", stagetxt));
                StageSize = TextSize;
                if (bProbe)
                {
                    this.Aufgtexture = this.RenderText(String.Format("{0}:", strPrb));
                    AufgSize = TextSize;
                }
            }
        }

        #endregion
   
        #region Update and Draw

        /// <summary>
        /// This is called when the game should update itself.
        /// </summary>
        public EGameState Update(GameTime gameTime)
        {
            // Both cancel paths set bCancel and return Result without scoring the current ball.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                return Abbruch();
            }
            this.mousestate = Mouse.GetState();
            this.keystate = Keyboard.GetState();
            if ((this.keystate.IsKeyDown(this.Abbruchtast1)) && (this.keystate.IsKeyDown(this.Abbruchtast2)))
            {
                return Abbruch();
            }

            // Move the sprite around.
            // Assitance by keyboard
            if (iscursorin)
            {
                // Keyboard steering moves the paddle centre by the scaled PelsPerKeystroke once
                // per frame while a key is held, and then clamps it to 0..xRes.
                if (this.keystate.IsKeyDown(Keys.Left) || this.keystate.IsKeyDown(Keys.A))
                {this._mouse_xpos -= xScal(this.pelsPerKeystroke);}
                else if (this.keystate.IsKeyDown(Keys.Right) || this.keystate.IsKeyDown(Keys.D))
                {this._mouse_xpos += xScal(this.pelsPerKeystroke);}

                if (this._mouse_xpos < 0)
                {this._mouse_xpos = 0;}

                if (this._mouse_xpos > this.xRes)
                { this._mouse_xpos = this.xRes; }
            }
            else
            {
                // Move the sprite around.
                this._mouse_xpos = this.mousestate.X;
            }
            // The licence text is shown only while F9 is held, unless the licence is invalid; in
            // that case Draw shows it on every frame.
            if (keystate.IsKeyDown(Keys.F9))
            {
                showLicence = true;
            }
            else { showLicence = false; }
            // The paddle is centred on the steering x and sits one pixel above the bottom edge;
            // racket mirrors this position.
            this._PanelPosition = new Vector2((float)(this._mouse_xpos - (this.racket.Width / 2)), (float)(this.yRes - this.racket.Height - 1));
            this.racket.X = (int)this._PanelPosition.X;
            this.racket.Y = (int)this._PanelPosition.Y;
            // The texts are refreshed every frame, because n and SumHits change inside BallMove.
            this.Aufno();
            this.Score();

            //Collision
            if (bNewBall && (n < nn))
            {
                // A new ball is prepared only while fewer than nn balls have entered; n itself is
                // counted later, when the ball first moves.
                BallInit();
                bNewBall = false;
            }
            else if ((n >= nn) && bNewBall)
            {
                // Reached once the last ball is finished; a probe run ends here without final
                // scoring.
                bUebungsende = true;
                if (bProbe)
                {
                    return EGameState.AfterTrial;
                }
                else
                {
                    DateTime waitStart = DateTime.Now;
                    n++;
                    Endabrechnung();
                    // Busy-waits for about one second on the update thread before the Result state
                    // is returned.
                    while (DateTime.Now < waitStart + TimeSpan.FromSeconds(1))
                    {
                        ballradius++;
                    }
                    return EGameState.Result;
                }

            }

            // Movement starts only after the BallPause delay that BallInit stored in starttime.
            if ((DateTime.Now > starttime) && (n <= nn))
            {
                this.BallMove(gameTime);
            }

            this._BallPosition.X = this.xPos;
            this._BallPosition.Y = this.yPos;

            return EGameState.Game;
        }

        // This is called when the game should draw itself.
        public void Draw(GameTime gameTime)
        {
            // Draws everything in a single SpriteBatch pass: background, score lines, task
            // counter, ball, paddle, optional walls and the licence text.
            graphicsdevice.Clear(new Color(pal[0]));

            this.spriteBatch.Begin();

            if (bTxtBallCount)
            {
                // With isasian, the label is a RenderText bitmap placed left of the screen centre,
                // and the number is drawn as text starting at the centre. These textures exist
                // only if Initialize ran with language "kr" or "jp".
                if (isasian)
                {
                    spriteBatch.Draw(Balltexture,
                                new Vector2(xRes / 2 - (int)(yScaleFloat(scale) * BallSize.Width), textpos),
                                new Rectangle(0, 0, yScal(100), yScal(50)),
                                Color.White,
                                0.0f,
                                Vector2.Zero,
                                yScaleFloat(scale),
                                SpriteEffects.None,
                                1f);
                    spriteBatch.DrawString(this.font, strBallCount_jp, new Vector2(xRes / 2 , textpos) , new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(scale), SpriteEffects.None, 1f);
                }
                else
                {
                    // Labels start iScorePos scaled pixels left of the centre, where iScorePos is
                    // the widest label. Numbers end at the centre plus the width of " 00", so the
                    // numbers line up under each other.
                    spriteBatch.DrawString(this.font, strBallCount, new Vector2((xRes / 2 - yScaleFloat(scale) * iScorePos) / 1, textpos), new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(scale), SpriteEffects.None, 1f);
                    spriteBatch.DrawString(this.font, strBallCountN, new Vector2(xRes / 2 + font.MeasureString(" 00").X - font.MeasureString(strBallCountN).X, textpos), new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(scale), SpriteEffects.None, 1f);
                }
            }
            if (bTxtHits)
            {
                if (isasian)
                {
                    spriteBatch.Draw(Hitstexture,
                                new Vector2(xRes / 2 - (int)(yScaleFloat(scale) * HitsSize.Width), textpos + (int)(yScaleFloat(scale) * BallSize.Height) + 1),
                                new Rectangle(0, 0, yScal(100), yScal(50)),
                                Color.White,
                                0.0f,
                                Vector2.Zero,
                                yScaleFloat(scale),
                                SpriteEffects.None,
                                1f);
                    spriteBatch.DrawString(this.font, strHits_jp, new Vector2(xRes / 2, textpos + (int)(yScaleFloat(scale) * BallSize.Height) + 1), new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(scale), SpriteEffects.None, 1f);
                }
                else
                {
                    // The hits line is moved down by one scaled line height plus one pixel.
                    spriteBatch.DrawString(this.font, strHits, new Vector2((xRes / 2 - yScaleFloat(scale) * iScorePos) / 1, textpos + yScaleFloat(scale) * font.MeasureString(strHits).Y + 1), new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(scale), SpriteEffects.None, 1f);
                    spriteBatch.DrawString(this.font, strHitsN, new Vector2(xRes / 2 + font.MeasureString(" 00").X - font.MeasureString(strHitsN).X, textpos + yScaleFloat(scale) * font.MeasureString(strHits).Y + 1), new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(scale), SpriteEffects.None, 1f);
                }
            }
            if (bTxtAdaptiveStep)
            {
                if (isasian)
                {
                    spriteBatch.Draw(Stagetexture,
                                new Vector2(xRes / 2 - (int)(yScaleFloat(scale) * StageSize.Width), textpos + (int)(yScaleFloat(scale) * (BallSize.Height + HitsSize.Height)) + 2),
                                new Rectangle(0, 0, yScal(100), yScal(50)),
                                Color.White,
                                0.0f,
                                Vector2.Zero,
                                yScaleFloat(scale),
                                SpriteEffects.None,
                                1f);
                    spriteBatch.DrawString(this.font, strAdaptiveStep_jp, new Vector2(xRes / 2, textpos + (int)(yScaleFloat(scale) * (BallSize.Height + HitsSize.Height)) + 2), new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(scale), SpriteEffects.None, 1f);
                }
                else
                {
                    // The stage line sits below whichever of the two lines above are enabled.
                    spriteBatch.DrawString(this.font, strAdaptiveStep, new Vector2((xRes / 2 - yScaleFloat(scale) * iScorePos) / 1, textpos + yScaleFloat(scale) * ((bTxtHits ? font.MeasureString(strHits).Y : 0) + (bTxtBallCount ? font.MeasureString(strBallCount).Y : 0)) + 2), new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(scale), SpriteEffects.None, 1f);
                    spriteBatch.DrawString(this.font, strAdaptiveStepN, new Vector2(xRes / 2 + font.MeasureString(" 00").X - font.MeasureString(strAdaptiveStepN).X, textpos + yScaleFloat(scale) * ((bTxtHits ? font.MeasureString(strHits).Y : 0) + (bTxtBallCount ? font.MeasureString(strBallCount).Y : 0)) + 2), new Color(pal[1]), 0, Vector2.Zero, yScaleFloat(scale), SpriteEffects.None, 1f);
                }
            }
            if (bTxtAufNo)
            {
                if (isasian)
                {
                    if (bProbe)
                    {
                        spriteBatch.Draw(Aufgtexture,
                                new Vector2(xRes - (int)(yScaleFloat(scale) * (AufgSize.Width + font.MeasureString(strAufgabennr).X + 30f)), textpos),
                                new Rectangle(0, 0, yScal(100), yScal(50)),
                                Color.White,
                                0.0f,
                                Vector2.Zero,
                                yScaleFloat(scale),
                                SpriteEffects.None,
                                1f);
                        spriteBatch.DrawString(this.font, strAufgabennr, new Vector2(xRes - (int)(yScaleFloat(scale) * (font.MeasureString(strAufgabennr).X + 30f)), textpos), new Color(pal[2]), 0, Vector2.Zero, yScaleFloat(scale), SpriteEffects.None, 1f);
                    }
                    else
                    {
                        spriteBatch.DrawString(this.font, strAufgabennr, new Vector2(xRes - (int)(yScaleFloat(scale) * (font.MeasureString(strAufgabennr).X + 30f)), textpos), new Color(pal[2]), 0, Vector2.Zero, yScaleFloat(scale), SpriteEffects.None, 1f);
                    }
                }
                else
                {
                    // The task counter is right-aligned with a margin of 30 before scaling, in
                    // colour 2.
                    spriteBatch.DrawString(this.font, strAufgabennr, new Vector2(xRes - yScaleFloat(scale) * (font.MeasureString(strAufgabennr).X + 30f), textpos), new Color(pal[2]), 0, Vector2.Zero, yScaleFloat(scale), SpriteEffects.None, 1f);
                }
            }
                if (this.bBallVisible)
                {
                    // The texture is scaled so that its width equals the ball diameter
                    // 2·ballradius.
                    this.spriteBatch.Draw(this._BallTexture, this._BallPosition, null, new Color(pal[ballcolor]), 0f, Vector2.Zero, (float)((Convert.ToDouble(2 * this.ballradius) / Convert.ToDouble(this._BallTexture.Width))), SpriteEffects.None, 0f);
                }
                // The paddle texture is scaled uniformly so that its width matches racket.Width.
                this.spriteBatch.Draw(this._PanelTexture, this._PanelPosition, null, new Color(pal[3]), 0f, Vector2.Zero, (float)((Convert.ToDouble(this.racket.Width) / Convert.ToDouble(this._PanelTexture.Width))), SpriteEffects.None, 1f);
                if (this.bBorderline)
                {
                    // Walls are half the paddle height wide and full screen high, matching the
                    // xMin and xMax that BallInit uses when walls are on; a one-pixel-high source
                    // strip is stretched to fill them.
                    this.spriteBatch.Draw(this._BorderTextureL, new Rectangle(0, 0, racket.Height / 2, this.yRes), new Rectangle(0, 0, racketHeight/2, 1), new Color(pal[4]));
                    this.spriteBatch.Draw(this._BorderTextureR, new Rectangle(this.xRes-racket.Height/2, 0, racket.Height / 2, this.yRes), new Rectangle(0, 0, racketHeight/2, 1), new Color(pal[4]));
                }
                // Lizenztexture and LizenzTextSize come from the host; the text is stretched to
                // the display width and placed near the bottom.
                if (showLicence || !validLicence)
                {
                    this.spriteBatch.Draw(this.Lizenztexture,
                                new Vector2(5, graphics.GraphicsDevice.DisplayMode.Height - (int)LizenzTextSize.Height * 2),
                                new Rectangle(0, 0, (int)LizenzTextSize.Width + 1, (int)LizenzTextSize.Height + 1),
                                Color.White,
                                0.0f,
                                Vector2.Zero,
                                graphics.GraphicsDevice.DisplayMode.Width / LizenzTextSize.Width,
                                SpriteEffects.None,
                                0f);
                }
                this.spriteBatch.End();
        }
        #endregion

        /// <summary>
        /// Empties the given ball's Components collection.
        /// </summary>
        public void Unload(Ball ball)
        {
            ball.Components.Clear();
        }

        public void Dispose()
        {

        }

        #region Additional Methods

        /// <summary>
        /// Loads the font, sprites and sounds from the path prefixes plus ContentsubDir, so those
        /// paths must be set first. It must run before Initialize.
        /// </summary>
        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {
            this.graphicsdevice = graphicsdevice;
            this.spriteBatch = new SpriteBatch(this.graphicsdevice);
            this.font = content.Load<SpriteFont>(pathToFonts + this.ContentsubDir + "SpriteFont1");
            _BallTexture = content.Load<Texture2D>(pathToBitmap + this.ContentsubDir + "Ball");
            _PanelTexture = content.Load<Texture2D>(pathToBitmap + this.ContentsubDir + "Panel");
            _BorderTextureU = content.Load<Texture2D>(pathToBitmap + this.ContentsubDir + "BorderU");
            _BorderTextureR = content.Load<Texture2D>(pathToBitmap + this.ContentsubDir + "BorderR");
            _BorderTextureL = content.Load<Texture2D>(pathToBitmap + this.ContentsubDir + "BorderL");
            ballenter = content.Load<SoundEffect>(pathToSounds + this.ContentsubDir + "Ball1");
            ballbounce = content.Load<SoundEffect>(pathToSounds + this.ContentsubDir + "Ball2");
            leavesound = content.Load<SoundEffect>(pathToSounds + this.ContentsubDir + "Ball3");
            balldelete = content.Load<SoundEffect>(pathToSounds + this.ContentsubDir + "Ball4");
        }

        /// <summary>
        /// Resets the per-run counters and the hit list before the first ball.
        /// </summary>
        void ResetVariables()
        {
            if (isadapt)
            {
                // Start stage 3. The formula below then gives a paddle length of 36+(10-3)·8 = 92
                // before scaling, ranging from 108 at stage 1 to 44 at stage 9.
                kadap = 3;
                strAdp = "";
                // Starting from "01" lets the first ball alone raise the stage, since one good
                // ball turns the window into "11".
                strVnn = "01";
                // Schlaegerlängen-Einstellung nach Adaptiver Stufe
                racketLen = 36 + (10 - kadap) * 8;
                racket.Width = xScal(racketLen);
                // The time step grows with the stage. Stage 3 gives base·(1+3·1.111111), about
                // 4.33·base, so higher stages move the ball faster.
                timeIncrement = timeIncrementStartAdap + kadap * timeIncrementStartAdap * 1.111111f;
            }
            n = 0;
            nCancel = 0;
            bCancel = false;
            SumHits = 0;
            // Integer division: with nn = 7, the first half holds 3 balls and the second 4.
            n1 = nn / 2;
            strEW = "";
        }

        /// <summary>
        /// Prepares one ball above the visible area with a random start column, horizontal speed
        /// and optional colour; its motion begins only when starttime is reached.
        /// </summary>
        void BallInit()
        {
            soundplayed = false;
            bouncesoundplayed = false;
            bNewBall = false;
            bAuslauf = false;
            bFinito = false;
            bBallVisible = true;
            btimeset = false;
            xMin = 0;
            xMax = xRes - spriteLen;
            if (bBallzufallsfarbe)
            {
                // Next(9) returns 0 to 8, which gives palette entries 6 to 14.
                ballcolor = _rd.Next(9)+6;
            }
            else
            {
                ballcolor = 6;
            }
            // With walls drawn, the ball bounces off their inner edge instead of the screen edge.
            if (bBorderline)
            {
                xMin = racket.Height / 2;
                xMax = xRes - (spriteLen + racket.Height / 2);
            }
            nHits = 0;
            // Random horizontal speed from 0.5 up to just under 2.5.
            xSpeed = 0.5f + (float)_rd.NextDouble()*2f;
            ySpeed = 0f;
            // The first paddle hit therefore launches with maxSpeed minus ySpeedDecrement.
            ySpeedSave = maxSpeed;
            // Starts one sprite height above the screen top with no vertical speed, so the ball
            // falls in freely.
            yStart = -1 * spriteLen;
            xStart = xMin + _rd.Next(xMax);
            // A ball starting in the right half moves left, and one starting in the left half
            // moves right.
            if (xStart > xMax / 2)
            {
                xSpeed *= -1f;
            }
            xPos = xStart;
            yPos = yStart;
            starttime = System.DateTime.Now + TimeSpan.FromSeconds(tPause);
            bBallentered = true;
            timeElapsed = 0;
        }
        /// <summary>
        /// berechnet die Bewegung des Balles
        /// </summary>
        void BallMove(GameTime gameTime)
        {
            // The ball is counted and the entry sound played only on the first move after
            // BallInit.
            if (bBallentered)
            {
                n++;
                if (!soundplayed && bSound)
                {
                    ballenter.Play();
                    soundplayed = true;
                }
            }
            bBallentered = false;
            soundplayed = false;
            // The bounce sound is re-armed once the ball is more than half a sprite above the
            // paddle line.
            if (yPos < yMax - spriteLen / 2)
            {
                bouncesoundplayed = false;
            }
            // Time advances by a fixed step per call, independent of the frame time in gameTime.
            timeElapsed += timeIncrement;
            // Position follows the closed-form parabola from the segment start: x = xStart +
            // xSpeed·t and y = yStart − ySpeed·t + a·t²/2. Each term is rounded and passed through
            // the scaling helpers.
            xPos = xStart + (int)xScaleFloat((float)(Math.Round(xSpeed * timeElapsed)));
            int yRise = (int)yScaleFloat((float)(Math.Round(Convert.ToDouble(ySpeed * timeElapsed), MidpointRounding.AwayFromZero)));
            int yFall = (int)yScaleFloat((float)(Math.Round((acceleration / 2.0f) * Math.Pow(timeElapsed, 2.0), MidpointRounding.AwayFromZero)));
            yPos= yStart - yRise + yFall;

            // Wall contact: the ball is clamped to the limit, the new segment starts there, and
            // the horizontal speed is reversed and damped.
            if (xPos < xMin || xPos > xMax)
            {
                if (bSound)
                {ballbounce.Play();}

                // A wall hit below the paddle line is kept on that line.
                if (yPos > yMax) {yPos = yMax;}

                if (xPos > xMax)
                {
                    xPos = xMax;
                    xStart = xMax;
                    yStart = yPos;
                }
                else
                {
                    xPos = xMin;
                    xStart = xMin;
                    yStart = yPos;
                }
                xSpeed *= -1f;
                soundplayed = false;
                DecreaseXSpeed();
                // v = v0 − a·t is the vertical velocity at the moment of contact, so the next
                // segment continues the same vertical motion from the new origin.
                ySpeed -= timeElapsed * acceleration;
                timeElapsed = 0f;
                return;
            }
            // The ball has reached the paddle line; it is kept within the side limits and then
            // tested against the paddle.
            if (yPos >= yMax)
            {
                if (xPos < xMin){xPos = xMin;}
                if (xPos >= xMax){xPos = xMax;}
                // Compares the ball's left edge shifted by half a sprite, that is its centre, with
                // the paddle span. For example, paddle centre 400, width 100 and spriteLen 21
                // accept xPos from 340 to 440.
                if ((xPos >= _mouse_xpos - spriteLen / 2 - racket.Width / 2) && (xPos <= _mouse_xpos - spriteLen / 2 + racket.Width / 2))
                {
                    // der Ball trifft auf das Schläger-Brett
                    if (bAuslauf)
                    {// der Ball läuft aus
                        // Rolling phase: the ball stays on the line and moves xSpeed·timeIncrement
                        // per frame, while DecreaseXSpeed slows it until xSpeed is exactly zero.
                        yPos = yMax;
                        if (xSpeed == 0f)
                        {
                            if (bFinito)
                            {// der Ball läuft eine Zeitlang (tAuslauf) hin und her
                                // Once stopped, the ball blinks until stoptime and is then scored
                                // and removed.
                                if (DateTime.Now > stoptime)
                                {// der ball verschwindet
                                    this.bBallVisible = false;
                                    if ((bSound) && (!soundplayed))
                                    {
                                        balldelete.Play();
                                        soundplayed = true;
                                    }
                                    Zwischenabrechnung();
                                    bNewBall = true;
                                }
                                else if (DateTime.Now > aktuelleZeit + TimeSpan.FromMilliseconds(blinkZeit))
                                {
                                    aktuelleZeit = System.DateTime.Now;
                                    blinkZeit = 100;
                                    this.bBallVisible = !this.bBallVisible;
                                }
                            }
                            else
                            {
                                // stoptime is set only once per ball, on the first frame after the
                                // ball stops.
                                if (!btimeset)
                                {
                                    stoptime = System.DateTime.Now + System.TimeSpan.FromSeconds(tAuslauf);
                                    aktuelleZeit = System.DateTime.Now;
                                    btimeset = true;
                                }
                                bFinito = true;
                            }
                        }
                        xStart = xPos;
                        DecreaseXSpeed();
                        timeElapsed = 0;
                        return;
                    }
                    else
                    {
                        // Der Ball trifft auf den Schläger
                        if (!bouncesoundplayed && bSound)
                        {
                            // The bounce sound plays once per contact and is re-armed by the
                            // height check near the top of this method.
                            ballbounce.Play();
                            bouncesoundplayed = true;
                        }
                        // Ball fliegt nach oben
                        yPos = yMax;
                        xStart = xPos;
                        yStart = yMax;
                        DecreaseXSpeed();
                        // The launch speed drops by ySpeedDecrement with each hit. For example,
                        // maxSpeed 10 and decrement 3 give launches of 7, 4, 1 and then -2, which
                        // starts the rolling phase after the fourth hit.
                        ySpeed = ySpeedSave;
                        ySpeed -= ySpeedDecrement;
                        ySpeedSave = ySpeed;
                        timeElapsed = 0;
                        nHits++;
                        SumHits++;
                        Score();
                        if (ySpeed <= 0f)
                        {
                            bAuslauf = true;
                        }
                    }
                }
                else
                {// der Schläger verfehlt den Ball
                    // Missed ball: sound, scoring, and the ball is moved below the paddle line and
                    // hidden. The next Update launches the next ball or ends the run.
                    if (!soundplayed && bSound)
                    {
                        leavesound.Play();
                        soundplayed = true;
                        this.bBallVisible = false;
                    }
                    Zwischenabrechnung();
                    yPos = yMax + 2 * spriteLen;
                    this.bBallVisible = false;
                    bFinito = true;
                    bNewBall = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the score texts from n, SumHits and kadap, and sets iScorePos to the widest
        /// enabled label so that Draw can align the numbers. It needs font, so LoadContent must
        /// have run.
        /// </summary>
        void Score()
        {
            if (bTxtBallCount)
            {
                strBallCount = String.Format("{0} ", balltxt);
                // "{0,2}" pads to two characters, for example 7 becomes " 7".
                strBallCountN = String.Format("{0,2}", n);
                strBallCount_jp = String.Format(" {0} ", n.ToString());
            }
            if (bTxtHits)
            {
                strHits = String.Format("{0} ", hitstxt);
                strHitsN = String.Format("{0,2}", SumHits);
                strHits_jp = String.Format(" {0} ", SumHits.ToString());
            }
            if (bTxtAdaptiveStep)
            {
                strAdaptiveStep = String.Format("{0} ", stagetxt);
                strAdaptiveStepN = String.Format("{0,2}", kadap);
                strAdaptiveStep_jp = String.Format(" {0} ", kadap.ToString());
            }
            iScorePos = (int)Math.Max(bTxtBallCount ? font.MeasureString(strBallCount).X : 0, 
                                      bTxtHits ? font.MeasureString(strHits).X : 0);
            if (bTxtAdaptiveStep)
            {
                // Measures stagetxt without the trailing space that strAdaptiveStep carries.
                iScorePos = (int)Math.Max((float)iScorePos, font.MeasureString(stagetxt).X);
            }
        }

        void Aufno()
        {
            strAufgabennr = "";
            // In a probe run with other languages, the text includes the probe label and NProb,
            // for example "label  2/5". Otherwise it reads " 2/10", using nn.
            if (bProbe && language != "kr" && language != "jp")
                strAufgabennr = String.Format("{0}  {1}/{2}", strPrb, n, nProb);
            else
                strAufgabennr = String.Format(" {0}/{1}", n, nn);
        }

        /// <summary>
        /// vermindert den Betrag der Horizontal-Geschwindigkeit des Balles
        /// </summary>
        void DecreaseXSpeed()
        {
            // Moves xSpeed toward zero by xSpeedDecrement without crossing zero, for example −0.3
            // with decrement 0.5 becomes 0.
            if (xSpeed != 0)
            {
                if (xSpeed > 0)
                {
                    xSpeed -= xSpeedDecrement;
                    if (xSpeed < 0)
                    {
                        xSpeed = 0;
                    }
                }
                else
                {
                    xSpeed += xSpeedDecrement;
                    if (xSpeed > 0)
                    {
                        xSpeed = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Scores a finished ball: it records the first-half sum, updates the adaptive stage,
        /// appends the ball's hits to strEW and applies a new stage to the paddle and the time
        /// step.
        /// </summary>
        void Zwischenabrechnung()
        {
            if (n == n1)
            {
                SumHits1 = SumHits;
            }
            if (isadapt)
            {
                String vn = "0";
                // A ball counts as good when more than 90 percent of maxHits were reached, using
                // integer division. With maxHits 10, 10 hits pass and 9 do not.
                if (nHits*100/maxHits > 90)
                {
                    vn = "1";
                }
                // Drops the older digit and appends the new one, for example "01" and a good ball
                // give "11".
                strVnn = strVnn.Substring(1) + vn;
                kadaplast = kadap;
                // Two poor balls in a row lower the stage. The window stays "00", so each further
                // poor ball lowers it again.
                if (strVnn == "00")
                {
                    kadap--;
                }
                else if (strVnn == "11")
                {
                    // Two good balls in a row raise the stage and reset the window to "00". A
                    // single poor ball right after the rise lowers the stage again, because after
                    // the shift the window reads "00".
                    kadap++;
                    strVnn = "00";
                }
                // Clamps the stage to 1..9; the digit is appended even when clamping kept the
                // stage unchanged.
                kadap = Math.Max(1, Math.Min(kadap, 9));
                strAdp += String.Format("{0}", kadap);
            }

            // nCancel follows, so it always equals the number of the last scored ball.
            strEW += String.Format("{0},", nHits);
            nCancel = n;
            if (isadapt)
            {
                // The paddle and time step change only when the stage actually changed.
                if (kadap != kadaplast)
                {
                    racketLen = 36 + (10 - kadap) * 8;
                    racket.Width = xScal(racketLen);
                    timeIncrement = timeIncrementStartAdap + kadap * timeIncrementStartAdap * 1.111111f;
                }
            }
        }

        /// <summary>
        /// Computes the final results. The divisions are done in float, so nn or n1 of zero yields
        /// NaN or infinity rather than an exception. For example, nn 10, maxHits 4 and SumHits 30
        /// give aw = 3000/40 = 75.
        /// </summary>
        void Endabrechnung()
        {
            v1 = racketLen;
            v2 = maxHits;
            aw = (float)SumHits * 100 / (nn * maxHits);
            awh1 = (float)(SumHits1 * 100) / (float)(n1 * maxHits);
            awh2 = (float)((SumHits - SumHits1) * 100) / ((nn - n1) * (float)maxHits);
            nr = SumHits;
            // Missed possible hits: with the numbers above, 4·10 − 30 = 10.
            fe = (maxHits * nn) - SumHits;
            feh1 = (maxHits * n1) - SumHits1;
        }
        /// <summary>
        /// Marks the run as cancelled and asks for the result state; the scores are left as they
        /// are.
        /// </summary>
        EGameState Abbruch()
        {
            bCancel = true;
            return EGameState.Result;
        }

        /// <summary>
        /// The label is drawn into a 200×100 bitmap, saved as PNG and loaded as a texture; longer
        /// text is cut off. The memory stream is rewound to the start before it is read.
        /// </summary>
        private Texture2D RenderText(String Text)
        {
                MemoryStream s = new MemoryStream(256);
                System.Drawing.Font myFont = new System.Drawing.Font("Arial Unicode MS", 14.0f, System.Drawing.FontStyle.Regular);
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(200, 100);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
                g.DrawString(Text, myFont, System.Drawing.Brushes.LightGray, 0, 0, System.Drawing.StringFormat.GenericTypographic);
                // Stored in the shared TextSize field for the caller to copy before the next
                // RenderText call.
                TextSize = g.MeasureString(Text, myFont);
                bitmap.Save(s, System.Drawing.Imaging.ImageFormat.Png);
                s.Position = 0;
                Microsoft.Xna.Framework.Graphics.Texture2D txt = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(graphicsdevice, s);
                bitmap.Dispose();
                g.Dispose();
                myFont.Dispose();
                s.Dispose();
                return txt;
        }
        #endregion

        #region common Functions
        /// <summary>
        /// The four helpers pass the current xRes or yRes together with RefRes to cf; the rest of
        /// the class uses their results as pixel sizes and offsets.
        /// </summary>
        float xScaleFloat(float wert)
        {
            return cf.xScaleFloat(wert, xRes, RefRes);
        }
        float yScaleFloat(float wert)
        {
            return cf.yScaleFloat(wert, yRes, RefRes);
        }
        int xScal(int wert)
        {
            return cf.xScal(wert, xRes, RefRes);
        }
        int yScal(int wert)
        {
              return cf.yScal(wert, yRes, RefRes);
        }
        /// <summary>
        /// Returns a random value from 0 up to 96·wert·yRes/RefRes.Y, evaluated left to right in
        /// integers. For example, wert 2, yRes 1080 and RefRes.Y 768 give Next(270).
        /// </summary>
        int yScalLog(int wert)
        {
            int f = 1;
            int yy = Convert.ToInt32(RefRes.Y);
            return _rd.Next(96 / f * wert * yRes / yy);
        }
        #endregion

        #region IGameState Members

        /// <summary>
        /// Only "kr" and "jp" are checked: they trigger the bitmap labels in Initialize and the
        /// shorter task counter in Aufno.
        /// </summary>
        public String language { get; set; }

        /// <summary>
        /// Chooses the bitmap-label layout in Draw, independently of language.
        /// </summary>
        public bool isasian { get; set; }
        public bool istouch { get; set; }
        /// <summary>
        /// When set, the paddle is steered by keys from its last position instead of following the
        /// mouse.
        /// </summary>
        public bool iscursorin { get; set; }
        /// <summary>
        /// When false, Draw shows the licence text on every frame.
        /// </summary>
        public bool validLicence { get; set; }
        public String ContentsubDir { get; set; }
        public Texture2D Lizenztexture { get; set; }
        public System.Drawing.SizeF LizenzTextSize { get; set; }
        /// <summary>
        /// Set by Update once all balls are finished.
        /// </summary>
        public bool bUebungsende { get; set; }

        #endregion
    }
}
