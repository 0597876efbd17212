/*
 * Runs the instruction screen before a trial. It shows a heading, an instruction text and a choice
 * among variant buttons labelled A, B, C and so on, or a single continue button. A speaker button
 * can toggle a spoken instruction track, and a cancel button or key pair can leave early. The
 * expected order is: set the properties, call Initialize to build and register the components,
 * call LoadContent, call Update and Draw each frame, then call Unload. Update and Draw share the
 * neugezeichnet flag, so a screen change is only reported after the pressed button has been drawn
 * once.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using garralor;
using System.Runtime.InteropServices;
using SizeF = System.Drawing.SizeF;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;

namespace XNAlauf {
    /// <summary>
    /// Implements IGameState: Update returns the state the caller should switch to, and Trial means
    /// stay on this screen.
    /// </summary>
    class Trial : IGameState, IDisposable {

        SpriteFont font;
        GraphicsDeviceManager graphics;
        GraphicsDevice graphicsdevice;
        SpriteBatch spriteBatch;
        KeyboardState keystate;
        MouseState mouseState;
        int mouse_x;
        int mouse_y;
        EGameState currentGameState;
        ContentManager content;
        /// <summary>
        /// Components created in Initialize, added to lauf.Components there and disposed in Unload.
        /// </summary>
        Zennonor logo;
        Cpline cpline;
        SpeakerButton speak;
        CancelButton cancelbutton;
        LabelasButton weiter;
        /// <summary>
        /// One button per variant, sized by NVarianten; index f shows the letter 'A' + f.
        /// </summary>
        LabelasButton[] Variante;
        Song song;
        /// <summary>
        /// True shows the variant buttons and hides the continue button; false does the opposite.
        /// </summary>
        Boolean askvariante;
        Color textcolor;
        /// <summary>
        /// Size multiplier for buttons and text, set through scale; the constructor sets it to 1.
        /// </summary>
        float sizeF;

        Boolean showLicence;
        Boolean clicked;
        Boolean speakit;
        /// <summary>
        /// Edge-detection flags: each records that a key or button was held on an earlier frame, so
        /// a hold acts once and speakit fires on release.
        /// </summary>
        Boolean speakgedrueckt;
        Boolean speakclicked;
        Boolean rgedrueckt;
        Boolean lgedrueckt;
        Boolean entergedrueckt;
        Boolean gedrueckt;
        /// <summary>
        /// Set to false when a choice is made and back to true by Draw, which holds Update on Trial
        /// until one more frame has been drawn.
        /// </summary>
        Boolean neugezeichnet;
        Boolean bCanceled;
        Boolean spoken;
        /// <summary>
        /// Whether the compiled audio file for pathtoinstruwav existed when Initialize checked;
        /// gates the speaker button and every MediaPlayer.Stop call.
        /// </summary>
        Boolean songfound;

        String pathtofont;
        String pathtoinstruwav;
        String pathtosong;
        int textbreite;
        /// <summary>
        /// Position of the keyboard-framed variant for arrow and Tab navigation; starts at 0, which
        /// matches the frame Initialize sets on the first button.
        /// </summary>
        int index;
        int variantenzahl;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern UInt32 MessageBox(
        IntPtr hWnd,
        String text,
        String caption,
        UInt32 type);

        public Boolean isasian { get; set; }
        public Boolean istouch { get; set; }
        public String ContentsubDir { get; set; }
        public Boolean BAbbruchbutton { get; set; }
        public Vector2 Res { get; set; }
        public Vector2 RefRes { get; set; }
        public Keys Abbruchtast1 { get; set; }
        public Keys Abbruchtast2 { get; set; }
        public int scale { set { sizeF = value; } }


        public String InstruUeberschrift { get; set; }
        public String InstruText { get; set; }
        public String WeiterText { get; set; }
        public String PathToInstruwav { set { pathtoinstruwav = value; } }
        public String Strwelvar { get; set; }
        public String language { get; set; }
        public int Codepage { get; set; }

        /// <summary>
        /// Reports whether the screen was left by cancelling (gamepad Back, both Abbruchtast keys,
        /// or the cancel button) rather than by a choice.
        /// </summary>
        public Boolean BCanceled { get { return bCanceled; } }
        public Texture2D Lizenztexture { get; set; }
        public SizeF LizenzTextSize { get; set; }
        public Texture2D Ueberschrifttexture { get; set; }
        public Texture2D Instrutexture { get; set; }
        public Texture2D Variantentexture { get; set; }
        public Texture2D Weitertexture { get; set; }

        public SizeF UeberschriftTextSize { get; set; }
        public SizeF InstruTextSize { get; set; }
        public SizeF VariantenTextSize { get; set; }
        public SizeF WeiterTextSize { get; set; }

        public int NVarianten { set { variantenzahl = value; } }

        private CommonFunctions cf = new CommonFunctions();

        /// <summary>
        /// Resets the shared Lauf.TrialVariante to -1, so no variant counts as chosen until Update
        /// stores an index.
        /// </summary>
        public Trial(GraphicsDeviceManager graphics) {
            this.graphics = graphics;
            Lauf.TrialVariante = -1;
            this.sizeF = 1;
        }
       
        public void Initialize() {
        }

        public void Initialize(Boolean probe) {
        }

        /// <summary>
        /// Shows the variant choice by default.
        /// </summary>
        public void Initialize(Lauf lauf) {
            Initialize(lauf, true);
        }

        /// <summary>
        /// Builds every on-screen component from the properties set so far; NVarianten,
        /// ContentsubDir, PathToInstruwav and the flags must already be set.
        /// </summary>
        public void Initialize(Lauf lauf, Boolean askvariante) {
            this.currentGameState = EGameState.Trial;
            this.askvariante = askvariante;

            lauf.IsMouseVisible = true;
            Mouse.SetCursor(MouseCursor.Wait);
            this.bCanceled = false;
            this.neugezeichnet = true;
            this.spoken = lauf.SpeakInstru;
            this.textcolor = Color.Black;
            
            // Sized by NVarianten; with zero variants the array is empty and no variant buttons
            // exist.
            this.Variante = new LabelasButton[this.variantenzahl];

            // Base sizes in reference pixels, rescaled to the current resolution by yScal: d is a
            // button width, e a button height including text spacing, g space for the logo, k
            // twice the continue-button width, n the continue-button height.
            int d = yScal(24); //Größe eines Buttonabschnitts
            int e = yScal(24); //+Schriftabstand
            int g = yScal(80); //Platz für Logobreite
            int k = yScal(120); //*2 Größe des weiter-buttons
            int n = yScal(30); //Schriftabstand des weiter-buttons

            pathtofont = ContentsubDir + "ButtonFont";

            if (this.BAbbruchbutton) {
                // Placed at the top right, its x pulled in by its own scaled size plus a 15-unit
                // margin; the logo is then moved further left by the larger g.
                this.cancelbutton = new CancelButton(lauf, graphics.GraphicsDevice.DisplayMode.Width - (int)(yScal(15)*sizeF + yScal(15)), yScal(15), yScal((int)(15 * sizeF)), 2.0f);
                g = yScal(115); //Extra Platz für cancelbutton
            }

            // Builds the path of the compiled .xnb under the application base directory and the
            // content root, converting backslashes in ContentsubDir to the platform separator.
            this.pathtosong = System.IO.Path.Combine(AppContext.BaseDirectory, lauf.Content.RootDirectory, this.ContentsubDir.Replace('\\', System.IO.Path.DirectorySeparatorChar) + this.pathtoinstruwav + ".xnb");
            this.songfound = System.IO.File.Exists(this.pathtosong);
            if (!this.songfound) {
                // Falls back to the first six characters of the name followed by "DE"; songfound
                // is not checked again, so the speaker button stays disabled after this fallback.
                this.pathtoinstruwav = this.pathtoinstruwav.Substring(0, 6) + "DE";
            }

            if (this.spoken) {
                // The speaker's y position is only a starting value; Draw moves it below the
                // instruction text each frame.
                this.speak = new SpeakerButton(lauf, yScal(5), yScal(400), yScal(24), 2.0f);
                this.speak.IsEnabled = songfound;
            }

            this.logo = new Zennonor(lauf, graphics.GraphicsDevice.DisplayMode.Width - g, yScal(15), new Color(170, 170, 170), this.yScaleFloat(sizeF / 2), 1.0f);

            this.cpline = new Cpline(lauf, 0, yScal(50), graphics.GraphicsDevice.DisplayMode.Width, yScal(50), Color.Black, sizeF);
            
            // Centred horizontally and placed two button heights above the bottom edge; it starts
            // pressed.
            this.weiter = new LabelasButton(lauf, pathtofont, graphics.GraphicsDevice.DisplayMode.Width / 2 - (int)(k/2 * sizeF), graphics.GraphicsDevice.DisplayMode.Height - (int)(2*n*sizeF), k * sizeF, n * sizeF, 6.0f*sizeF, WeiterText, false, true, false, true);
            this.weiter.Pressed = true;

            // Up to 17 variants fit in one row; above that, the first row takes half, rounded up.
            // Example: 21 variants give a = 10 + 1 = 11 in the first row and 10 in the second.
            int a = variantenzahl;
            if (variantenzahl > 17) {
                a = variantenzahl / 2 + variantenzahl % 2;
            }

            for (int f = 0; f < variantenzahl; f++) {
                // Each row is centred on the screen middle with a step of 1.5d between buttons.
                // Example: with 3 buttons in a row and d = 24, the x offsets from the centre are
                // -42, -6 and 30. The second row sits 1.5e lower.
                Variante[f] = new LabelasButton(lauf, pathtofont, (int)(graphics.GraphicsDevice.DisplayMode.Width / 2 - (0.75f * (f < a ? a : variantenzahl - a) - 0.5f) * d + 1.5f * d * (f < a ? f : f - a)), yScal(400) + (f < a ? 0 : (int)(1.5f * e)), d * sizeF, e * sizeF, 2.0f, Convert.ToChar(65 + f).ToString(), false, true, true, false);
            }
            // The first variant starts framed so Enter or Space has a target, also when it is the
            // only one.
            if (variantenzahl > 0) {
                Variante[0].Frame = true;
            }

            // Components are registered hidden, and Update sets their visibility on its first
            // call, according to askvariante.
            lauf.Components.Add(this.cpline);
            lauf.Components.Add(this.logo);
            if (this.spoken) lauf.Components.Add(this.speak);
            lauf.Components.Add(this.weiter);
            this.weiter.Visible = false;
            for (int f = 0; f < variantenzahl; f++) {
                lauf.Components.Add(this.Variante[f]);
                this.Variante[f].Visible = false;
            }
            if (this.BAbbruchbutton) {
                lauf.Components.Add(this.cancelbutton);
            }
            // On touch devices the pointer is parked at (0, 0) and hidden, because Update treats
            // touch input as a constant click at the pointer position.
            if (this.istouch) {
                Mouse.SetPosition(0, 0);
                lauf.IsMouseVisible = false;
            }
        }

        /// <summary>
        /// Handles one frame of input and returns Trial to stay, Result after a cancel, or Game
        /// once a choice has been made and drawn. Cancel checks come first, so they win over a
        /// choice made in the same frame.
        /// </summary>
        public EGameState Update(GameTime gameTime) {

            Mouse.SetCursor(MouseCursor.Arrow);
            
            //Zeichne Variantenbuttons oder Weiter-Button
            if (this.askvariante) {
                this.weiter.Visible = false;
                for (int f = 0; f < variantenzahl; f++) {
                    this.Variante[f].Visible = true;
                }
            }
            else {
                for (int f = 0; f < variantenzahl; f++) {
                    this.Variante[f].Visible = false;
                }
                this.weiter.Visible = true;
            }

            // Gamepad Back cancels at once, without waiting for a redraw.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed) {
                this.bCanceled = true;
                if (this.songfound) {
                    MediaPlayer.Stop();
                }
                return EGameState.Result;
            }

            keystate = Keyboard.GetState();

            // Both cancel keys must be held together.
            if (keystate.IsKeyDown(this.Abbruchtast1) && keystate.IsKeyDown(this.Abbruchtast2)) {
                this.bCanceled = true;
                if (this.songfound) {
                    MediaPlayer.Stop();
                }
                return EGameState.Result;
            }

            // F1 works like a button: holding it shows the speaker as pressed, and releasing it
            // sets speakit once.
            if (keystate.IsKeyDown(Keys.F1) && this.spoken && this.songfound) {
                this.speak.Pressed = true;
                this.speakgedrueckt = true;
            }
            else if (keystate.IsKeyUp(Keys.F1)) {
                if (this.speakgedrueckt == true) {
                    this.speakit = true;
                    this.speakgedrueckt = false;
                }
                if (this.spoken) {
                    this.speak.Pressed = false;
                }
            }

            // The licence line is shown only while F9 is held.
            if (keystate.IsKeyDown(Keys.F9)) {
                this.showLicence = true;
            }
            else {
                this.showLicence = false;
            }

            if (this.askvariante) {
                // Right and Left wrap around the ends; each needs a key release before it moves
                // again.
                if (keystate.IsKeyDown(Keys.Right) && !rgedrueckt) {
                    Variante[index].Frame = false;
                    rgedrueckt = true;
                    if (index < variantenzahl-1) {
                        index++;
                    }
                    else {
                        index = 0;
                    }
                    Variante[index].Frame = true;
                }
                else if (keystate.IsKeyUp(Keys.Right)) {
                    rgedrueckt = false;
                }

                if (keystate.IsKeyDown(Keys.Left) && !lgedrueckt) {
                    Variante[index].Frame = false;
                    lgedrueckt = true;
                    if (index > 0) {
                        index--;
                    } else {
                        index = variantenzahl-1;
                    }
                    Variante[index].Frame = true;
                }
                else if (keystate.IsKeyUp(Keys.Left)) {
                    lgedrueckt = false;
                }

                // Tab moves forward and Shift+Tab moves back; unlike the arrows, both stop at the
                // ends instead of wrapping.
                if (keystate.IsKeyDown(Keys.Tab) && !gedrueckt) {
                    Variante[index].Frame = false;
                    gedrueckt = true;
                    if (keystate.IsKeyDown(Keys.RightShift) || keystate.IsKeyDown(Keys.LeftShift)) {
                        if (index > 0) {
                            index--;
                        }
                    }
                    else if (index < variantenzahl-1) {
                        index++;
                    }
                    Variante[index].Frame = true;
                }
                else if (keystate.IsKeyUp(Keys.Tab)) {
                    this.gedrueckt = false;
                }
            }


            Keys[] keys = keystate.GetPressedKeys();

            // Pressed key names are compared with the variant letters, so pressing A chooses
            // variant 0 and B chooses variant 1, with no Enter needed.
            foreach (Keys taste in keys) {
                String t = taste.ToString().ToLower();

                if (this.askvariante) {
                    for (int f = 0; f < variantenzahl; f++) {
                        if (t == Convert.ToChar(65+f).ToString().ToLower()) {
                            for (int h = 0; h < variantenzahl; h++) {
                                this.Variante[h].Frame = false;
                                this.Variante[h].Pressed = false;
                            }
                            this.Variante[f].Frame = true;
                            this.Variante[f].Pressed = true;
                            Lauf.TrialVariante = f;
                            Mouse.SetCursor(MouseCursor.Wait);
                            // Clearing neugezeichnet makes this Update return Trial, and the next
                            // Update, after Draw has shown the pressed button, returns Game.
                            this.neugezeichnet = false;
                            if (this.songfound) {
                                MediaPlayer.Stop();
                            }
                            this.currentGameState = EGameState.Game;
                        }
                    }
                }
            }
            
            if (this.askvariante) {
                // Enter or Space chooses whichever variant is framed; entergedrueckt stops a held
                // key from firing again.
                if (keystate.IsKeyDown(Keys.Enter) || keystate.IsKeyDown(Keys.Space))
                  {
                     if (!this.entergedrueckt) {
                        this.entergedrueckt = true;
                        for (int f = 0; f < variantenzahl; f++) {
                            if (this.Variante[f].Frame) {
                                Lauf.TrialVariante = f;
                            }
                        }
                        // One button is always framed here, because Initialize frames the first.
                        this.Variante[Lauf.TrialVariante].Frame = true;
                        this.Variante[Lauf.TrialVariante].Pressed = true;
                     
                        Mouse.SetCursor(MouseCursor.Wait);
                        this.neugezeichnet = false;
                        if (this.songfound) {
                            MediaPlayer.Stop();
                        }
                        this.currentGameState = EGameState.Game;
                    }
                }
                // The latch is released only once both keys are up.
                if (keystate.IsKeyUp(Keys.Space) && keystate.IsKeyUp(Keys.Enter)) {
                    this.entergedrueckt = false;
                }
            }
            else {
                // Without a variant choice, any of these keys continues at once and returns Game
                // directly, skipping the redraw wait.
                if (!this.entergedrueckt) {
                    if (keystate.IsKeyDown(Keys.Enter) ||
                        keystate.IsKeyDown(Keys.Space) ||
                        keystate.IsKeyDown(Keys.OemPlus) ||
                        keystate.IsKeyDown(Keys.Add) ||
                        keystate.IsKeyDown(Keys.OemBackslash)) {

                        Mouse.SetCursor(MouseCursor.Wait);
                        if (this.songfound) {
                            MediaPlayer.Stop();
                        }
                        return EGameState.Game;
                    }
                }
            }

            this.mouseState = Mouse.GetState();
            mouse_x = this.mouseState.X;
            mouse_y = this.mouseState.Y;

            // Check for mouse clicks
            if (this.mouseState.LeftButton == ButtonState.Pressed || this.istouch) {
                this.clicked = true;
                if (this.istouch) {
                    Mouse.SetPosition(0, 0);
                }
            }
            else {
                this.clicked = false;
            }
            
            if (this.BAbbruchbutton) {
                // Cancelling by click returns Result on the same frame.
                if (this.cancelbutton.rect.Contains(new Point(mouse_x, mouse_y))) {
                    if (clicked) {
                        this.cancelbutton.Pressed = true;
                        this.bCanceled = true;
                        Mouse.SetCursor(MouseCursor.Wait);
                        if (this.songfound) {
                            MediaPlayer.Stop();
                        }
                        return EGameState.Result;
                    }
                }
            }


            // A mouse click on the speaker arms speakclicked, and releasing the button over it
            // sets speakit. With touch, the parked pointer or the next frame releases it, so a tap
            // plays once.
            if (this.spoken) {
                if (this.speak.rect.Contains(new Point(mouse_x, mouse_y))) {
                    if (this.clicked && this.songfound) {
                        this.speak.Pressed = true;
                        this.speakclicked = true;
                        if (this.istouch) {
                            Mouse.SetPosition(0, 0);
                        }
                    }
                    else {
                        if (!this.clicked || this.istouch) {
                            if (this.speakclicked && this.songfound) {
                                this.speakit = true;
                                this.speakclicked = false;
                            }
                            this.speak.Pressed = false;
                        }
                    }
                }
                else {
                    if (this.istouch) {
                        if (this.speakclicked && this.songfound) {
                            this.speakit = true;
                            this.speakclicked = false;
                        }
                        this.speak.Pressed = false;
                    }
                }
            }

            
            // A click on a variant button works like its letter key: it frames and presses the
            // button, stores the index and waits for the next redraw.
            if (this.askvariante) {
                for (int f = 0; f < variantenzahl; f++) {
                    if (this.Variante[f].rect.Contains(new Point(mouse_x, mouse_y))) {
                        if (this.clicked) {
                            for (int j = 0; j < variantenzahl; j++) {
                                this.Variante[j].Frame = false;
                            }
                            this.Variante[f].Frame = true;
                            this.Variante[f].Pressed = true;
                            Lauf.TrialVariante = f;
                            Mouse.SetCursor(MouseCursor.Wait);
                            this.neugezeichnet = false;
                            if (this.songfound) {
                                MediaPlayer.Stop();
                            }
                            this.currentGameState = EGameState.Game;
                        }
                    }
                }
            }
            else {
                // The continue button is handled only when the variants are hidden.
                if (this.weiter.rect.Contains(new Point(mouse_x, mouse_y))) {
                    if (this.clicked) {
                        this.weiter.Frame = true;
                        Mouse.SetCursor(MouseCursor.Wait);
                        this.neugezeichnet = false;
                        if (this.songfound) {
                            MediaPlayer.Stop();
                        }
                        this.currentGameState = EGameState.Game;
                    }
                }
            }
            

            // speakit toggles the instruction track: it stops playback if something is playing and
            // starts the song otherwise.
            if (this.speakit) {
                if (MediaPlayer.State == MediaState.Playing) {
                    MediaPlayer.Stop();
                }
                else {
                    MediaPlayer.Play(this.song);
                }
                this.speakit = false;
            }

            // currentGameState stays Trial until a choice is made, so an untouched screen keeps
            // returning Trial.
            if (this.neugezeichnet) {
                return this.currentGameState;
            }
            else {
                return EGameState.Trial;
            }
        }
        
        /// <summary>
        /// Needs the spriteBatch and font from LoadContent. It also moves the speaker button,
        /// because its position depends on the drawn text height.
        /// </summary>
        public void Draw(GameTime gameTime) {
            graphicsdevice.Clear(new Color(192, 192, 192));

            // zeichne überschriften

            this.spriteBatch.Begin();


            // For Asian languages the heading, instructions and variant prompt are prepared
            // textures drawn into fixed rectangles instead of SpriteFont strings.
            if (this.isasian) {
                spriteBatch.Draw(this.Ueberschrifttexture, new Rectangle(yScal(2), yScal(15), yScal(640), yScal(25)), Color.White);
                spriteBatch.Draw(this.Instrutexture, new Rectangle(yScal(2), yScal(100), yScal(640), yScal(250)), Color.White);

                if (this.spoken) {
                    this.speak.yPosition = yScal(100) + yScal(this.Instrutexture.Height / 2);
                }

                if (askvariante) {
                    // Centred using half of VariantenTextSize.Width at the same scale the texture
                    // is drawn with.
                    spriteBatch.Draw(this.Variantentexture, new Vector2(graphics.GraphicsDevice.DisplayMode.Width / 2 - this.yScaleFloat((sizeF / 2) * (VariantenTextSize.Width / 2)), yScal(360)), new Rectangle(0, 0, yScal(640), yScal(25)), Color.White, 0.0f, Vector2.Zero, this.yScaleFloat(sizeF / 2), SpriteEffects.None, 0.0f);
                }
            }
            else {
                spriteBatch.DrawString(font, InstruUeberschrift, new Vector2(yScal(5), yScal(20)), textcolor, 0.0f, Vector2.Zero, this.yScaleFloat(sizeF / 2), SpriteEffects.None, 0.0f);
                
                spriteBatch.DrawString(font, InstruText, new Vector2(yScal(5), yScal(70)), textcolor, 0.0f, Vector2.Zero, this.yScaleFloat(sizeF / 2), SpriteEffects.None, 0.0f);

                if (this.spoken) {
                    // Puts the speaker just below the instruction text: the measured text height
                    // at the drawn scale, added to the text's top offset.
                    this.speak.yPosition = yScal(74) + (int)(this.yScaleFloat(sizeF / 2) * font.MeasureString(InstruText).Y);
                }

                if (askvariante) {
                    // The prompt is centred by subtracting half its measured width at the drawn
                    // scale.
                    spriteBatch.DrawString(font, Strwelvar, new Vector2(graphics.GraphicsDevice.DisplayMode.Width / 2 - this.yScaleFloat((sizeF/2)* (font.MeasureString(Strwelvar).X / 2)), yScal(360)), Color.Black, 0.0f, Vector2.Zero, this.yScaleFloat(sizeF/2), SpriteEffects.None, 0.0f);
                }
            }
           
            if (showLicence) {
                // Drawn near the bottom edge and scaled so that the texture's text width fills the
                // display width.
                spriteBatch.Draw(this.Lizenztexture, new Vector2(5, graphics.GraphicsDevice.DisplayMode.Height - ((int)LizenzTextSize.Height*2)), new Rectangle(0, 0, (int)LizenzTextSize.Width + 1, (int)LizenzTextSize.Height + 1), Color.Black, 0.0f, Vector2.Zero, (graphics.GraphicsDevice.DisplayMode.Width / LizenzTextSize.Width), SpriteEffects.None, 0.0f);
            }

            spriteBatch.End();
            // Marks that a frame has been drawn, so the next Update may report a pending switch to
            // Game.
            neugezeichnet = true;
        }

        /// <summary>
        /// Disposes the components created in Initialize, using the same flags and count;
        /// BAbbruchbutton, speaker mode and NVarianten must not change in between.
        /// </summary>
        public void Unload(Lauf lauf) {
            lauf.Components.Clear();
            this.logo.Dispose();
            this.cpline.Dispose();
            if (this.BAbbruchbutton) {
                this.cancelbutton.Dispose();
            }
            if (this.spoken) {
                this.speak.Dispose();
            }
            this.weiter.Dispose();
            for (int f = 0; f < variantenzahl; f++) {
                this.Variante[f].Dispose();
            }

            lauf.IsMouseVisible = false;
            Mouse.SetCursor(MouseCursor.Wait);
        }
        
        public void Dispose() {
        }

        /// <summary>
        /// Loads the font and the instruction song. The song name includes any language fallback
        /// only if Initialize has already run.
        /// </summary>
        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice) {
            this.graphicsdevice = graphicsdevice;
            this.content = content;

            // wird auflösungsunabhängig
            this.spriteBatch = new SpriteBatch(graphicsdevice);
            this.font = content.Load<SpriteFont>(ContentsubDir + "SpriteFont2");
            // Width of the variant prompt in font units, measured once at load time.
            this.textbreite = (int)font.MeasureString(Strwelvar).X;
            this.song = content.Load<Song>(ContentsubDir + pathtoinstruwav);
            
        }

        /// <summary>
        /// These helpers pass the current resolution and RefRes to CommonFunctions to convert
        /// reference-layout values into screen values.
        /// </summary>
        private float xScaleFloat(float wert) {
            return cf.xScaleFloat(wert, Convert.ToInt32(this.Res.X), this.RefRes);
        }

        private float yScaleFloat(float wert) {
            return cf.yScaleFloat(wert, Convert.ToInt32(this.Res.Y), this.RefRes);
        }

        private int xScal(int wert) {
            return cf.xScal(wert, Convert.ToInt32(this.Res.X), this.RefRes);
        }
        private int yScal(int wert) {
            return cf.yScal(wert, Convert.ToInt32(this.Res.Y), this.RefRes);
        }
    }
}
