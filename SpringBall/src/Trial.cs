/*
 * Shows the instruction screen before play: a heading and the instruction text, then either a
 * yes/no question about a trial run or a single forward button, plus an optional speaker button
 * that plays recorded instructions and an optional exit button. Res, RefRes and the text settings
 * must be set first. Initialize(Ball, bool) then builds the widgets and adds them to the game's
 * component list, LoadContent loads the font and the instruction song, and Update polls the
 * gamepad, keyboard, mouse and touch and returns the next game state. A choice sets
 * currentGameState and clears neugezeichnet, so the choice is returned only after Draw has shown
 * the pressed button. Probelauf and BCanceled report the outcome, and Unload disposes the widgets
 * Initialize created.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;
using SizeF = System.Drawing.SizeF;
using garralor;

namespace SpringBall
{
    /// <summary>
    /// <para> This class controlls the trial run.</para>
    /// </summary>
    class Trial : IGameState, IDisposable
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint MessageBox(IntPtr hWnd, String text, String caption, uint type);
        private CommonFunctions cf = new CommonFunctions();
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
        /// State that Update returns once neugezeichnet is true again; Trial until a choice is
        /// made.
        /// </summary>
        private EGameState currentGameState;
        private SpeakerButton speak;
        private float sizeF;
        /// <summary>
        /// False after a choice until the next Draw, so the new state is not returned before the
        /// pressed button has been drawn.
        /// </summary>
        private bool neugezeichnet = false;
        private bool bCanceled = false;
        /// <summary>
        /// True when the yes/no trial question is offered instead of the forward button.
        /// </summary>
        private bool probe = false;
        private bool clicked = false;
        private bool speakit = false;
        /// <summary>
        /// Set while F1 is held; releasing F1 turns it into one playback toggle.
        /// </summary>
        private bool speakgedrueckt = false;
        /// <summary>
        /// Set when the speaker button is touched or clicked; releasing it turns this into one
        /// playback toggle.
        /// </summary>
        private bool speakclicked = false;
        /// <summary>
        /// yesclicked and noclicked mirror which of the yes and no buttons carries the keyboard
        /// frame, and Enter acts on it.
        /// </summary>
        private bool yesclicked = false;
        private bool noclicked = false;
        private bool mitProbelauf = false;
        /// <summary>
        /// Makes Tab toggle the selection once per press rather than on every frame it is held.
        /// </summary>
        private bool gedrueckt = false;
        private bool showLicence = false;
        /// <summary>
        /// Copied from ball.SpeakInstru; it decides whether a speaker button exists at all, and
        /// every use of speak is guarded by it.
        /// </summary>
        private bool spoken = false;
        /// <summary>
        /// True when the instruction song file exists; it gates playback and every MediaPlayer.Stop
        /// call.
        /// </summary>
        private bool songfound = false;
        private int mouse_x, mouse_y;
        private string pathtofont;
        private string pathtoinstruction;
        private string pathtoinstruwav;
        private string fontpath;
        private string instruUeberschrift;
        private string instruText;
        private string trialrun;
        private string strja;
        private string strnein;
        private ContentManager content;
        private Song song;
        private string pathtosong;

        /// <summary>
        /// Font path.
        /// </summary>
        public string Fontpath
        {
            set
            {
                fontpath = value;
            }
        }

        /// <summary>
        /// Path to instruction text.
        /// </summary>
        public string PathToInstruction
        {
            set
            {
                pathtoinstruction = value;
            }
        }

        public string PathToInstruwav
        {
            set
            {
                pathtoinstruwav = value;
            }
        }

        /// <summary>
        /// Images scaling to higher resolutions.
        /// </summary>
        public int scale
        {
            set
            {
                // Stored as a float multiplier, e.g. 2 becomes 2.0f, used on button sizes and text
                // scale.
                sizeF = (float)value;
            }
        }

        /// <summary>
        /// returns true of probe should be run.
        /// </summary>
        public bool Probelauf
        {
            get
            {
                return mitProbelauf;
            }
        }

        /// <summary>
        /// return true of exit game button was pressed.
        /// </summary>
        public bool BCanceled
        {
            get
            {
                return bCanceled;
            }
        }

        /// <summary>
        /// True if exit game button should be shown.
        /// </summary>
        public bool BAbbruchbutton
        {
            get;
            set;
        }

        public Keys Abbruchtast1
        {
            get;
            set;
        }

        public Keys Abbruchtast2
        {
            get;
            set;
        }

        /// <summary>
        /// Current resolution of the screen.
        /// </summary>
        public Vector2 Res
        {
            get;
            set;
        }

        /// <summary>
        /// Reference resolution.
        /// </summary>
        public Vector2 RefRes
        {
            get;
            set;
        }

        /// <summary>
        /// Codepage of file encoding (Asian languages use UTF = 65001)
        /// </summary>
        public int Codepage
        {
            get;
            set;
        }

        /// <summary>
        /// Setting the text of the probe question.
        /// </summary>
        public string Doyouwantatrialrun
        {
            set
            {
                trialrun = value;
            }
        }

        /// <summary>
        /// Setting the text for yes.
        /// </summary>
        public string ja
        {
            set
            {
                strja = value;
            }
        }

        /// <summary>
        /// Setting the text for no.
        /// </summary>
        public string nein
        {
            set
            {
                strnein = value;
            }
        }

        /// <summary>
        /// Setting the text for the license.
        /// </summary>
        public string Licence
        {
            get;
            set;
        }

        /// <summary>
        /// Language of the game (e.g. de, en, fr)
        /// </summary>
        public string language
        {
            get;
            set;
        }

        /// <summary>
        /// Subdirectory of Content directory of the game.
        /// </summary>
        public string ContentsubDir
        {
            get;
            set;
        }

        /// <summary>
        /// Text of the forward button.
        /// </summary>
        public string WeiterText
        {
            get;
            set;
        }

        /// <summary>
        /// Asian language mode.
        /// </summary>
        public bool isasian
        {
            get;
            set;
        }

        /// <summary>
        /// True if game is running on a device as a touch driven one.
        /// Mouse is hidden and key controll is disabled.
        /// </summary>
        public bool istouch
        {
            get;
            set;
        }

        public Texture2D Ueberschrifttexture
        {
            get;
            set;
        }

        public Texture2D Instrutexture
        {
            get;
            set;
        }

        public Texture2D Lizenztexture
        {
            get;
            set;
        }

        public Texture2D Trialtexture
        {
            get;
            set;
        }

        public Texture2D Weitertexture
        {
            get;
            set;
        }

        public SizeF TrialTextSize
        {
            get;
            set;
        }

        public SizeF LizenzTextSize
        {
            get;
            set;
        }

        public SizeF WeiterTextSize
        {
            get;
            set;
        }

        /// <summary>
        /// Instance of this class.
        /// </summary>
        /// <param name="graphics"></param>
        public Trial(GraphicsDeviceManager graphics)
            : base()
        {
            this.graphics = graphics;
            sizeF = 1.0f;
        }

        /// <summary>
        /// For backward compatibility only.
        /// </summary>
        public void Initialize()
        { }

        /// <summary>
        /// For backward compatibility only.
        /// </summary>
        /// <param name="probe">dummy</param>
        public void Initialize(bool probe)
        { }

        public void Initialize(Ball ball)
        {
            // Offers the trial question by default and clears the Tab latch.
            Initialize(ball, true);
            gedrueckt = false;
        }

        public void Initialize(Ball ball, bool probeoffer)
        {
            ball.IsMouseVisible = true;
            // The wait cursor stays until the first Draw sets the arrow cursor.
            Mouse.SetCursor(MouseCursor.Wait);
            currentGameState = EGameState.Trial;
            probe = probeoffer;
            bCanceled = false;
            // Starting true lets Update return currentGameState, which is Trial here, from the
            // first frame on.
            neugezeichnet = true;
            // Sizes are given at reference resolution and scaled to the current height by yScal.
            int w = yScal(60); // Breite
            int h = yScal(20); // Höhe
            int wer = yScal(120); // Breite Weiterknopf
            int hoer = yScal(30); // Höhe Weiterknopf
            int xpos = yScal(80); // x-Pos. Speakerknopf
            pathtofont = fontpath + ContentsubDir + "ButtonFont";
            mitProbelauf = false;

            spoken = ball.SpeakInstru;
            if (BAbbruchbutton)
            {
                // Places the exit button at the top right, its scaled width plus a margin from the
                // right edge.
                cancelbutton = new CancelButton(ball, graphics.GraphicsDevice.DisplayMode.Width - (int)(yScal(15) * sizeF + yScal(15)), yScal(15), yScal((int)(15 * sizeF)), 2f);
                // Moves the element placed at xpos further left so that it sits beside the exit
                // button.
                xpos = yScal(115);
            }
            // The instruction audio is looked up beside the program under the Content folder as a
            // Song .xnb; playback is only offered when it exists.
            this.pathtosong = Path.Combine(AppContext.BaseDirectory, ball.Content.RootDirectory, ContentsubDir.Replace('\\', Path.DirectorySeparatorChar) + this.pathtoinstruwav + ".xnb");
            songfound = System.IO.File.Exists(pathtosong);
            // Without the song file, the name falls back to its first four characters plus a fixed
            // suffix, which is what LoadContent loads if it runs afterwards; the name must have at
            // least four characters or Substring throws.
            if (!songfound) this.pathtoinstruwav = this.pathtoinstruwav.Substring(0,4) + "01DE";

            if (spoken)
            {
                // The y value set here is replaced in Draw, which moves the button just below the
                // instruction text.
                speak = new SpeakerButton(ball, yScal(5), yScal(400), yScal(24), 2f);
                // The button is shown but disabled when there is no recording to play.
                speak.IsEnabled = songfound;
            }
           
            Zennonor zennonor = new Zennonor(ball,
                graphics.GraphicsDevice.DisplayMode.Width - xpos, yScal(15),
                new Color(170, 170, 170),
                yScaleFloat(sizeF / 2f),
                1.0f);
            Cpline line = new Cpline(ball, 0, yScal(50), graphics.GraphicsDevice.DisplayMode.Width, yScal(50), Color.Black, sizeF);

            // Yes sits w right of the screen centre and no sits 2.5 w right of it, e.g. with w =
            // 60 at x = W/2 + 60 and W/2 + 150 (integer 60 * 5 / 2).
            ok = new LabelasButton(ball,
                                pathtofont,
                                graphics.GraphicsDevice.DisplayMode.Width / 2 + w,
                                yScal(400),
                                w * sizeF, h * sizeF,
                                3f, strja,
                                isasian, true, true,
                                false);
            cancel = new LabelasButton(ball,
                                pathtofont,
                                graphics.GraphicsDevice.DisplayMode.Width / 2 + w * 5 / 2,
                                yScal(400),
                                w * sizeF, h * sizeF,
                                3f, strnein,
                                isasian, true, true,
                                false);
            // The forward button is centred horizontally and placed two scaled button heights
            // above the bottom edge.
            weiter = new LabelasButton(ball, pathtofont,
                                graphics.GraphicsDevice.DisplayMode.Width / 2 - ((int)((wer/2) * sizeF)),
                                graphics.GraphicsDevice.DisplayMode.Height - ((int)(2 * hoer * sizeF)),
                                wer * sizeF, 
                                hoer * sizeF,
                                6 * sizeF,
                                WeiterText, false, true,
                                false, true);
            weiter.Pressed = true;
            // Reads the heading and the text from the instruction file, decoded with Codepage.
            Instruction instru = new Instruction(pathtoinstruction, Codepage);
            instruUeberschrift = instru.Ueberschrift;
            instruText = instru.InstruText;
            // The keyboard selection starts on yes, and yesclicked mirrors it so that Enter
            // accepts the trial right away.
            ok.Frame = true;
            yesclicked = ok.Frame;

            ball.Components.Add(line);
            ball.Components.Add(zennonor);
            ball.Components.Add(ok);
            ball.Components.Add(cancel);
            if (spoken) ball.Components.Add(speak);
            ball.Components.Add(weiter);
            if (BAbbruchbutton)
            {
                ball.Components.Add(cancelbutton);
            }
            // Only one set of controls is visible: the yes/no pair when the trial is offered,
            // otherwise the forward button.
            if (probeoffer)
            {
                ok.Visible = true;
                cancel.Visible = true;
                weiter.Visible = false;
            }
            else
            {
                ok.Visible = false;
                cancel.Visible = false;
                weiter.Visible = true;
            }
            if (istouch)
            {
                // On touch devices the cursor is parked at (0,0), which Update treats as no touch.
                Mouse.SetPosition(0, 0);
                ball.IsMouseVisible = false;
            }
        }

        public EGameState Update(GameTime gameTime)
        {
            // Gamepad Back, Escape or both abort keys together all cancel the game and return
            // Result at once, stopping any playing instruction.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                bCanceled = true;
                if (songfound) MediaPlayer.Stop();
                return EGameState.Result;
            }
            keystate = Keyboard.GetState();
            if ((keystate.IsKeyDown(Abbruchtast1) && keystate.IsKeyDown(Abbruchtast2)) ||
                keystate.IsKeyDown(Keys.Escape))
            {
                bCanceled = true;
                if (songfound) MediaPlayer.Stop();
                return EGameState.Result;
            }
            // The licence is shown only while F9 is held.
            if (keystate.IsKeyDown(Keys.F9))
            {
                showLicence = true;
            }
            else
            {
                showLicence = false;
            }
            if (probe)
            {
                // Right or Down selects no and Left or Up selects yes; the frame flags and the
                // click flags are kept in step.
                if (keystate.IsKeyDown(Keys.Right) || keystate.IsKeyDown(Keys.Down))
                {
                    ok.Frame = false;
                    cancel.Frame = true;
                    yesclicked = false;
                    noclicked = true;
                }
                else if (keystate.IsKeyDown(Keys.Left) || keystate.IsKeyDown(Keys.Up))
                {
                    ok.Frame = true;
                    cancel.Frame = false;
                    yesclicked = true;
                    noclicked = false;
                }
                else if (keystate.IsKeyDown(Keys.Tab) && !gedrueckt)
                {
                    // Flipping both frames keeps exactly one button framed, since they start as
                    // yes framed and no unframed.
                    ok.Frame = !ok.Frame;
                    cancel.Frame = !cancel.Frame;
                    yesclicked = !yesclicked;
                    noclicked = !noclicked;
                    gedrueckt = true;
                }
                else
                {
                    // Releasing Tab rearms the toggle.
                    if (keystate.IsKeyUp(Keys.Tab))
                    {
                        gedrueckt = false;
                    }
                }
            }
            Keys[] keys = keystate.GetPressedKeys();
            if (probe)
            {
                // Each pressed key is checked against the yes and no labels; a match records the
                // choice and waits for the next Draw through neugezeichnet.
                foreach (Keys key in keys)
                {
                    if (cf.CheckButtonText(strja, key))
                    {
                        ok.Pressed = true;
                        cancel.Pressed = false;
                        mitProbelauf = true;
                        neugezeichnet = false;
                        if (songfound) MediaPlayer.Stop();
                        this.currentGameState = EGameState.Intro;
                    }
                    else if (cf.CheckButtonText(strnein, key))
                    {
                        ok.Pressed = false;
                        cancel.Pressed = true;
                        mitProbelauf = false;
                        neugezeichnet = false;
                        if (songfound) MediaPlayer.Stop();
                        this.currentGameState = EGameState.Game;
                    }
                }
            }
            // Edge detection for F1: holding it shows the speaker pressed, and releasing it
            // requests one playback toggle through speakit.
            if (keystate.IsKeyDown(Keys.F1) && spoken && songfound)
            {
                speak.Pressed = true;
                speakgedrueckt = true;
            }
            else
            {
                if (keystate.IsKeyUp(Keys.F1))
                {
                    if (speakgedrueckt)
                    {
                        speakit = true;
                        speakgedrueckt = false;
                    }
                    if (spoken) speak.Pressed = false;
                }
            }
            // Enter, keypad plus, OemPlus or OemBackslash confirm the framed choice; yes returns
            // Intro at once, and without the trial question the forward action returns Game at
            // once.
            if (keystate.IsKeyDown(Keys.Enter) || keystate.IsKeyDown(Keys.Add) ||
                keystate.IsKeyDown(Keys.OemPlus) || keystate.IsKeyDown(Keys.OemBackslash))
            {
                if (yesclicked && probe)
                {
                    ok.Pressed = true;
                    cancel.Pressed = false;
                    mitProbelauf = true;
                    neugezeichnet = false;
                    if (songfound) MediaPlayer.Stop();
                    return EGameState.Intro;
                }
                else if (noclicked && probe)
                {
                    ok.Pressed = false;
                    cancel.Pressed = true;
                    mitProbelauf = false;

                    if (songfound) MediaPlayer.Stop();
                    // neugezeichnet is left unchanged here, so Game is returned at the end of this
                    // same Update when it is already true.
                    this.currentGameState = EGameState.Game;
                }
                else if (!probe)
                {
                    mitProbelauf = false;
                    if (songfound) MediaPlayer.Stop();
                    return EGameState.Game;
                }
            }

            mouseState = Mouse.GetState();
            mouse_x = mouseState.X;
            mouse_y = mouseState.Y;

            if (mouseState.LeftButton == ButtonState.Pressed || istouch)
            {
                // A press counts only away from (0,0), the parked touch position; on touch devices
                // any other position counts as pressed even without a button state.
                if ((mouse_x != 0) || (mouse_y != 0))
                {
                    clicked = true;
                }
                else
                {
                    clicked = false;
                }
            }
            else
            {
                clicked = false;
            }
            if (BAbbruchbutton)
            {
                // A hit on the exit button cancels at once, like the abort keys.
                if (cancelbutton.rect.Contains(new Point(mouse_x, mouse_y)) && clicked)
                {
                    cancelbutton.Pressed = true;
                    bCanceled = true;
                    if (songfound) MediaPlayer.Stop();
                    return EGameState.Result;
                }
            }
            // Yes and no react only while the trial question is offered and the forward button
            // only when it is not, so hidden buttons cannot be hit.
            if (ok.rect.Contains(new Point(mouse_x, mouse_y)) && clicked && probe)
            {
                ok.Pressed = true;
                cancel.Pressed = false;
                mitProbelauf = true;
                neugezeichnet = false;
                if (songfound) MediaPlayer.Stop();
                this.currentGameState = EGameState.Intro;
            }
            else if (cancel.rect.Contains(new Point(mouse_x, mouse_y)) && clicked && probe)
            {
                cancel.Pressed = true;
                ok.Pressed = false;
                mitProbelauf = false;
                neugezeichnet = false;
                if (songfound) MediaPlayer.Stop();
                this.currentGameState = EGameState.Game;
            }
            else if (weiter.rect.Contains(new Point(mouse_x, mouse_y)) && clicked && !probe)
            {
                mitProbelauf = false;
                if (songfound) MediaPlayer.Stop();
                return EGameState.Game;
            }
            if (spoken)
            {
                // Pressing the speaker marks it; on touch the cursor is parked again so that the
                // next frame counts as a release.
                if (speak.rect.Contains(new Point(mouse_x, mouse_y)) && clicked && songfound)
                {
                    speak.Pressed = true;
                    speakclicked = true;
                    if (istouch) Mouse.SetPosition(0, 0);
                }
                else if ((speak.rect.Contains(new Point(mouse_x, mouse_y)) && !clicked) || istouch)
                {
                    if (speakclicked && songfound)
                    {
                        speakit = true;
                        speakclicked = false;
                    }
                    speak.Pressed = false;
                }
            }
            if (speakit)
            {
                // Toggles playback: a playing song is stopped, otherwise the instruction song
                // starts from the beginning.
                if (MediaPlayer.State == MediaState.Playing) MediaPlayer.Stop();
                else
                {
                    MediaPlayer.Play(song);
                }
                speakit = false;
            }
            // On touch devices the chosen state is returned without waiting for a Draw.
            if (neugezeichnet || istouch) return this.currentGameState;
            else return EGameState.Trial;
        }

        public void Draw(GameTime gameTime)
        {
            graphicsdevice.Clear(new Color(192, 192, 192));
            spriteBatch.Begin();
            if (isasian)
            {
                Vector2 textpos;
                // Asian text uses textures that were rendered beforehand and are stretched into
                // fixed rectangles at reference coordinates; the question texture is offset left
                // of the centre by its scaled measured width.
                textpos.X = (float)(graphics.GraphicsDevice.DisplayMode.Width / 2 - (int)(sizeF * TrialTextSize.Width));
                textpos.Y = yScal(400);
                spriteBatch.Draw(Ueberschrifttexture, new Rectangle(yScal(2), yScal(15), yScal(640), yScal(25)), Color.White);
                spriteBatch.Draw(Instrutexture, new Rectangle(yScal(2), yScal(100), yScal(640), yScal(250)), Color.White);
                // Keeps the speaker button just below the instruction texture's pixel height.
                if (spoken) speak.yPosition = yScal(100) + Instrutexture.Height;
                if (probe)
                {
                    spriteBatch.Draw(Trialtexture, textpos, new Rectangle(0, 0, yScal(640), yScal(25)), Color.White,
                        0.0f, Vector2.Zero, yScaleFloat(sizeF / 2.0f), SpriteEffects.None, 0.0f);
                }
            }
            else
            {
                spriteBatch.DrawString(font, instruUeberschrift, new Vector2(yScal(5), yScal(20)), Color.Black, 0.0f, Vector2.Zero, yScaleFloat(sizeF / 2.0f), SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(font, instruText, new Vector2(yScal(5), yScal(70)), Color.Black, 0.0f, Vector2.Zero, yScaleFloat(sizeF / 2.0f), SpriteEffects.None, 0.0f);
                // Places the speaker button below the instruction text, using its measured height
                // times the same text scale, e.g. scale 1 and text 200 pixels high put it at
                // yScal(70) + 200.
                if (spoken) speak.yPosition = yScal(70) + (int)(yScaleFloat(sizeF / 2.0f) * (font.MeasureString(instruText).Y));
                if (probe)
                {
                    spriteBatch.DrawString(font, trialrun,
                        new Vector2(graphics.GraphicsDevice.DisplayMode.Width / 2 - (yScaleFloat(sizeF / 2.0f) * font.MeasureString(trialrun).X),
                                    yScal(400)),
                        Color.Black, 0.0f, Vector2.Zero, yScaleFloat(sizeF / 2.0f), SpriteEffects.None, 0.0f);
                }
            }
            if (showLicence)
            {
                // Stretches the licence texture to the full screen width, with scale = screen
                // width / measured text width, and places it two text heights above the bottom
                // edge.
                spriteBatch.Draw(Lizenztexture, new Vector2(5, graphics.GraphicsDevice.DisplayMode.Height-(int)(LizenzTextSize.Height)*2),
                    new Rectangle(0, 0, (int)(LizenzTextSize.Width)+1, (int)(LizenzTextSize.Height)+1), Color.Black, 0.0f,
                    Vector2.Zero, (graphics.GraphicsDevice.DisplayMode.Width / (LizenzTextSize.Width)), SpriteEffects.None, 0.0f);
            }
            spriteBatch.End();
            // Replaces the wait cursor set in Initialize once something has been drawn.
            Mouse.SetCursor(MouseCursor.Arrow);
            // Marks the frame as shown, so the next Update may return a pending choice.
            neugezeichnet = true;
        }

        public void Unload(Ball ball)
        {
            // Each widget is disposed under the same condition under which Initialize created it.
            if (BAbbruchbutton) cancelbutton.Dispose();
            ok.Dispose();
            if (spoken) speak.Dispose();
            weiter.Dispose();
            cancel.Dispose();
            ball.Components.Clear();
            ball.IsMouseVisible = false;
        }

        public void Dispose()
        {
        }

        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {
            this.graphicsdevice = graphicsdevice;
            this.content = content;
            spriteBatch = new SpriteBatch(graphicsdevice);
            font = content.Load<SpriteFont>(fontpath + ContentsubDir + "SpriteFont2");
            // Loads the instruction song named by ContentsubDir plus pathtoinstruwav, which
            // Initialize may have replaced by the fallback name.
            song = content.Load<Song>(ContentsubDir + pathtoinstruwav);
        }

        private float xScaleFloat(float wert)
        {
            // The helpers pass the current resolution from Res and the reference resolution RefRes
            // to CommonFunctions, so both must be set before Initialize uses them.
            return cf.xScaleFloat(wert, Convert.ToInt32(Res.X), RefRes);
        }

        private float yScaleFloat(float wert)
        {
            return cf.yScaleFloat(wert, Convert.ToInt32(Res.Y), RefRes);
        }

        private int xScal(int wert)
        {
            return cf.xScal(wert, Convert.ToInt32(Res.X), RefRes);
        }

        private int yScal(int wert)
        {
            return cf.yScal(wert, Convert.ToInt32(Res.Y), RefRes);
        }
    }
}
