/*
 * Shows the screen that follows a practice run: a centred message, an optional licence image, and
 * either one continue button or two buttons to repeat the instructions or start the main run.
 * LoadContent must run before Initialize(Ball), which measures the button labels with the loaded
 * font, places the buttons and adds them to the game's components. Each frame Update reads
 * keyboard and mouse, records the choice and returns the next game state, while Draw renders the
 * message and marks the frame as drawn. Unload disposes the buttons and clears the component list.
 * The choice to repeat the instructions is kept in a static flag read through Instru.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using garralor;

#endregion

namespace SpringBall
{
    class AfterTrial
    {

        SpriteFont font;

        GraphicsDeviceManager graphics;
        GraphicsDevice graphicsdevice;

        SpriteBatch spriteBatch;
        KeyboardState keystate;
        MouseState mouseState;

        EGameState currentGameState;

        #region buttons
        private LabelasButton btn1;
        private LabelasButton btn2;
        private LabelasButton weiter;
        #endregion

        /// <summary>
        /// Latch for Tab, so that holding the key toggles the selection once rather than on every
        /// frame.
        /// </summary>
        private bool gedrueckt;
        /// <summary>
        /// Cleared when a choice is made and set again at the end of Draw, so Update hands back the
        /// chosen state only after one more frame has been drawn.
        /// </summary>
        private bool neugezeichnet;
        /// <summary>
        /// Text scale applied on top of resolution scaling: 0.8 by default, lowered to 0.7 for
        /// Spanish in Initialize; it also shrinks the height of the continue button.
        /// </summary>
        private float sizeF;

        private bool clicked;
        /// <summary>
        /// Keyboard selection: yesclicked marks the repeat button and noclicked the start button,
        /// and Enter or Space confirms whichever is set.
        /// </summary>
        private bool yesclicked;
        private bool noclicked;
        private bool showLicence;
        /// <summary>
        /// Static, so the choice to repeat the instructions is shared by every instance and
        /// survives after this screen is unloaded; it is reset to false at each Initialize(Ball)
        /// and read through Instru.
        /// </summary>
        private static bool mitInstru;
        private int mouse_x;
        private int mouse_y;

        private string prbe;
        private string strnochmal;
        private string strstarteUeb;

        public Microsoft.Xna.Framework.Graphics.Texture2D Lizenztexture { get; set; }
        public Microsoft.Xna.Framework.Graphics.Texture2D ATrialtexture { get; set; }
        public System.Drawing.SizeF Textsize { get; set; }
        public System.Drawing.SizeF LizenzTextSize { get; set; }

        CommonFunctions cf = new CommonFunctions();
        private string fontpath;
        private string pathtofont;

        #region properties
        public string Fontpath { set { fontpath = value; } }
        public Vector2 Res { get; set; }
        public Vector2 RefRes { get; set; }

        public string Prbe { set { prbe = value; } }
        public string Strnochmal { set { strnochmal = value; } }
        public string StrstarteUeb { set { strstarteUeb = value; } }

        public bool BInstrunochmal { get; set; }

        public bool Instru
        {
            get { return mitInstru; }
        }

        public bool isasian { get; set; }
        public bool istouch { get; set; }

        public string language { get; set; }

        public string ContentsubDir { get; set; }

        public string WeiterText { get; set; }
        #endregion

        public AfterTrial(GraphicsDeviceManager graphics)
        {
            this.graphics = graphics;
            sizeF = .8f;
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Needs the font from LoadContent and needs the label strings, Fontpath, ContentsubDir,
        /// Res and RefRes set beforehand; BInstrunochmal chooses between the two-button layout and
        /// the single continue button.
        /// </summary>
        public void Initialize(Ball ball)
        {
            currentGameState = EGameState.AfterTrial;
            neugezeichnet = true;
            mitInstru = false;
            // The first two values are replaced by the font measurements below; distx and disty
            // size and place the continue button.
            int size1 = yScal(120);
            int size2 = yScal(40);
            int distx = yScal(80);
            int disty = yScal(30);

            pathtofont = fontpath + ContentsubDir + "ButtonFont";
            // Both buttons share the size of the larger label plus padding (10 wide, 20 high), so
            // they line up; labels 150 and 180 pixels wide give size1 = 190.
            size1 = (int)System.Math.Max(font.MeasureString(strnochmal).X + 10, font.MeasureString(strstarteUeb).X + 10);
            size2 = (int)System.Math.Max(font.MeasureString(strnochmal).Y + 20, font.MeasureString(strstarteUeb).Y + 20);
            ball.IsMouseVisible = true;
            Mouse.SetCursor(MouseCursor.Wait);
            if (language == "es")
            {
                sizeF = .7f;
            }
            if (BInstrunochmal)
            {
                // The buttons sit on either side of the screen centre with a gap of yScal(20) each
                // way, three button heights above the bottom; with a 1920-wide display, size1 190
                // and a gap of 20, btn1 starts at 960 - 210 = 750 and btn2 at 980.
                btn1 = new LabelasButton(ball, pathtofont,
                    graphics.GraphicsDevice.DisplayMode.Width / 2 - (yScal(20) + size1), graphics.GraphicsDevice.DisplayMode.Height - 3 * size2, size1, size2, 10, strnochmal, isasian, false, true, false);
                btn2 = new LabelasButton(ball, pathtofont,
                    graphics.GraphicsDevice.DisplayMode.Width / 2 + yScal(20), graphics.GraphicsDevice.DisplayMode.Height - 3 * size2, size1, size2, 10, strstarteUeb, isasian, false, true, false);
                // The repeat button starts selected, so Enter alone repeats the instructions.
                btn1.Frame = true;
                yesclicked = btn1.Frame;
                gedrueckt = false;
            }
            else
            {
                // The continue button goes in the bottom-right corner, distx wide and disty*sizeF
                // high, with its right edge disty from the screen edge and its top 2*disty above
                // the bottom.
                weiter = new LabelasButton(ball, pathtofont,
                    graphics.GraphicsDevice.DisplayMode.Width - distx - disty, graphics.GraphicsDevice.DisplayMode.Height - 2 * disty, distx, disty * sizeF, 6, this.WeiterText, false, true, false, true);
                weiter.Pressed = true;
            }
            // The buttons become game components, so Unload must remove and dispose of them.
            if (BInstrunochmal)
            {
                ball.Components.Add(btn1);
                ball.Components.Add(btn2);
            }
            else
            {
                ball.Components.Add(weiter);
            }
            Mouse.SetCursor(MouseCursor.Arrow);
            if (istouch)
            {
                // On touch screens Update treats any position other than the origin as a tap, so
                // the cursor is parked at (0,0) to keep an old position from selecting a button at
                // once.
                Mouse.SetPosition(0, 0);
            }
        }

        /// <summary>
        /// Returns AfterTrial until a choice is made and drawn; in single-button mode a continue
        /// key or click returns Game at once and skips the redraw wait.
        /// </summary>
        public EGameState Update(GameTime gameTime)
        {
            keystate = Keyboard.GetState();
            // The licence image is shown only while F9 is held.
            if (keystate.IsKeyDown(Keys.F9))
            {
                showLicence = true;
            }
            else
            {
                showLicence = false;
            }

            if (BInstrunochmal)
            {
                // Arrow keys select a button outright and take precedence over Tab in this chain.
                if (keystate.IsKeyDown(Keys.Right) || keystate.IsKeyDown(Keys.Down))
                {
                    btn1.Frame = false;
                    btn2.Frame = true;
                    yesclicked = false;
                    noclicked = true;
                }
                else
                    if (keystate.IsKeyDown(Keys.Left) || keystate.IsKeyDown(Keys.Up))
                    {
                        btn1.Frame = true;
                        btn2.Frame = false;
                        yesclicked = true;
                        noclicked = false;
                    }
                    else
                        if (keystate.IsKeyDown(Keys.Tab) && !gedrueckt)
                        {
                            btn1.Frame = !btn1.Frame;
                            btn2.Frame = !btn2.Frame;
                            yesclicked = !yesclicked;
                            noclicked = !noclicked;
                            gedrueckt = true;
                        }
                        else
                            if (keystate.IsKeyUp(Keys.Tab))
                            {
                                gedrueckt = false;
                            }
            }

            if (BInstrunochmal)
            {
                // Any pressed key that CheckButtonText matches to a button label picks that button
                // directly, as if it were clicked; btn1 leads to Trial with instructions and btn2
                // to Game.
                Keys[] capturedKeys = keystate.GetPressedKeys();
                foreach (var key in capturedKeys)
                {
                    {
                        if (cf.CheckButtonText(strnochmal, key))
                        {
                            btn1.Pressed = true;
                            btn2.Pressed = false;
                            mitInstru = true;
                            neugezeichnet = false;
                            currentGameState = EGameState.Trial;
                        }
                        else
                            if (cf.CheckButtonText(strstarteUeb, key))
                            {
                                btn1.Pressed = false;
                                btn2.Pressed = true;
                                mitInstru = false;
                                neugezeichnet = false;
                                currentGameState = EGameState.Game;
                            }
                    }
                }

                // Enter or Space confirms the current keyboard selection.
                if (keystate.IsKeyDown(Keys.Enter) || keystate.IsKeyDown(Keys.Space))
                {
                    if (yesclicked)
                    {
                        btn1.Pressed = true;
                        btn2.Pressed = false;
                        mitInstru = true;
                        neugezeichnet = false;
                        currentGameState = EGameState.Trial;
                    }
                    else
                        if (noclicked)
                        {
                            btn1.Pressed = false;
                            btn2.Pressed = true;
                            mitInstru = false;
                            neugezeichnet = false;
                            currentGameState = EGameState.Game;
                        }
                }
            }
            else
            {
                // In single-button mode these keys continue straight to the game without waiting
                // for a redraw.
                if (keystate.IsKeyDown(Keys.Enter) || keystate.IsKeyDown(Keys.Space) || keystate.IsKeyDown(Keys.OemPlus)
                    || keystate.IsKeyDown(Keys.Add) || keystate.IsKeyDown(Keys.OemBackslash))
                {
                    mitInstru = false;
                    return EGameState.Game;
                }

            }
            mouseState = Mouse.GetState();
            mouse_x = mouseState.X;
            mouse_y = mouseState.Y;

            // Touch input has no button state, so any position other than (0,0) counts as a press;
            // with a mouse, a left press at the exact origin is ignored as well.
            if (mouseState.LeftButton == ButtonState.Pressed || istouch)
            {
                if (mouse_x != 0 || mouse_y != 0)
                { clicked = true; }
                else
                { clicked = false; }
            }
            else
            {
                clicked = false;
            }
            if (BInstrunochmal == false)
            {
                if (weiter.rect.Contains(new Point(mouse_x, mouse_y)) && clicked)
                {
                    mitInstru = false;
                    return EGameState.Game;
                }
            }
            else
            {
                // Mouse handling runs after the keyboard, so a click can override a keyboard
                // choice made in the same frame.
                if (btn1.rect.Contains(new Point(mouse_x, mouse_y)) && clicked)
                {
                    btn1.Pressed = true;
                    btn2.Pressed = false;
                    mitInstru = true;
                    neugezeichnet = false;
                    currentGameState = EGameState.Trial;
                }
                else
                    if (btn2.rect.Contains(new Point(mouse_x, mouse_y)) && clicked)
                    {
                        btn2.Pressed = true;
                        btn1.Pressed = false;
                        mitInstru = false;
                        neugezeichnet = false;
                        currentGameState = EGameState.Game;
                    }
            }

            // A choice clears neugezeichnet, so the new state is returned only after Draw has run
            // once more and shown the pressed button, while touch input skips this wait; before
            // any choice currentGameState is still AfterTrial.
            if (neugezeichnet || istouch)
            {
                return currentGameState;
            }
            else
            {
                return EGameState.AfterTrial;
            }
        }

        public void Draw(GameTime gameTime)
        {
            graphicsdevice.Clear(Color.MidnightBlue);

            spriteBatch.Begin();
            // Asian-language text comes as a pre-rendered texture of width Textsize.Width, cut to
            // a yScal(640) by yScal(40) region, scaled like the plain text and centred
            // horizontally.
            if (isasian)
            {
                Vector2 position;
                position.X = graphics.GraphicsDevice.DisplayMode.Width / 2 -
                    (int)(yScaleFloat(sizeF * Textsize.Width) / 2);
                position.Y = graphics.GraphicsDevice.DisplayMode.Height / 2;

                spriteBatch.Draw(ATrialtexture, position, new Rectangle(0, 0, yScal(640), yScal(40)),
                    Color.White, 0, Vector2.Zero, yScaleFloat(sizeF), 0, 0);
            }
            else
            {
                // Other languages draw prbe with the sprite font, centred by half its scaled
                // width, with its top edge at mid-height.
                spriteBatch.DrawString(font, prbe,
                    new Vector2(graphics.GraphicsDevice.DisplayMode.Width / 2 - yScaleFloat(sizeF * font.MeasureString(prbe).X) / 2,
                    (graphics.GraphicsDevice.DisplayMode.Height / 2)), Color.White, 0, Vector2.Zero, yScaleFloat(sizeF), 0, 0);
            }
            // The licence texture is scaled by display width / LizenzTextSize.Width so that it
            // spans the screen, e.g. 1920 / 640 gives a scale of 3, and it is placed two text
            // heights above the bottom.
            if (showLicence)
                spriteBatch.Draw(Lizenztexture, new Vector2(5, graphics.GraphicsDevice.DisplayMode.Height - (int)LizenzTextSize.Height * 2),
                    new Rectangle(0, 0, (int)LizenzTextSize.Width + 1, (int)LizenzTextSize.Height + 1),
                    Color.White, 0, Vector2.Zero, graphics.GraphicsDevice.DisplayMode.Width / LizenzTextSize.Width, 0, 0);
            spriteBatch.End();
            // Marks a finished frame, so Update can release a pending choice.
            neugezeichnet = true;
        }

        /// <summary>
        /// BInstrunochmal must still hold the value it had at Initialize, since only that mode's
        /// buttons were created; clearing Components removes every component of the game, not only
        /// these buttons.
        /// </summary>
        public void Unload(Ball ball)
        {
            if (BInstrunochmal)
            {
                btn1.Dispose();
                btn2.Dispose();
            }
            else
            {
                weiter.Dispose();
            }
            ball.Components.Clear();
            ball.IsMouseVisible = false;
        }

        public void Dispose()
        {
        }

        #region fnloadcontent
        /// <summary>
        /// Must be called before Initialize(Ball), which measures the labels with this font.
        /// </summary>
        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {
            this.graphicsdevice = graphicsdevice;
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(graphicsdevice);

            font = content.Load<SpriteFont>(fontpath + ContentsubDir + "SpriteFont2");
        }
        #endregion
        /// <summary>
        /// Scales a value from the reference resolution RefRes to the current height Res.Y; Res.Y
        /// is first converted to an int by rounding.
        /// </summary>
        private int yScal(int wert)
        {
           return cf.yScal(wert, System.Convert.ToInt32(Res.Y), RefRes);
        }
        private int xScal(int wert)
        {
            return cf.xScal(wert, System.Convert.ToInt32(Res.X), RefRes);
        }
        private float yScaleFloat(float wert)
        {
            return cf.yScaleFloat(wert, System.Convert.ToInt32(Res.Y), RefRes);
        }
        private float xScaleFloat(float wert)
        {
            return cf.xScaleFloat(wert, System.Convert.ToInt32(Res.X), RefRes);
        }
    }
}
