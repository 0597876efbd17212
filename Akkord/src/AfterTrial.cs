/*
 * Shows the results screen after a trial run. It draws a centered heading, five labeled counters
 * read from static Game fields with right-aligned values, and either a pair of choice buttons or a
 * single continue button, depending on BInstrunochmal. Callers set the font path, content
 * subdirectory, resolutions and texts, then call LoadContent before Initialize(Akkord), because
 * Initialize measures the button texts with the loaded font and adds the buttons to the game's
 * components. Each frame Update reads the keyboard and mouse, records the chosen button and target
 * state, and returns the next EGameState, while Draw renders the screen and marks it as redrawn.
 * Unload clears the components and disposes the buttons.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using garralor;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using ButtonState = Microsoft.Xna.Framework.Input.ButtonState;
#endregion

namespace Akkord
{
    /// <summary>
    /// This is the AfterTrial screen
    /// </summary>
    class AfterTrial
    {
        #region Fields

        /// <summary>
        /// Loaded in LoadContent; both Initialize and Draw measure text with it, so LoadContent
        /// must run first.
        /// </summary>
        SpriteFont font;

        private GraphicsDeviceManager graphics;
		private GraphicsDevice graphicsdevice;
		/// <summary>
		/// Created in LoadContent on the device passed there, which Draw also clears.
		/// </summary>
		SpriteBatch spriteBatch;
		
		KeyboardState keystate;

        MouseState mouseState;
        EGameState currentGameState;

        //Buttons
        LabelasButton btn1;
        LabelasButton btn2;
        LabelasButton weiter;
        /// <summary>
        /// gedrueckt latches a Tab press so that holding Tab toggles focus only once. neugezeichnet
        /// turns false when a choice is made and true again after Draw; Update returns the chosen
        /// state only while it is true, or in touch mode.
        /// </summary>
        bool gedrueckt, neugezeichnet;
        /// <summary>
        /// Heading scale: 0.8 from the constructor, lowered to 0.7 by Initialize for Spanish;
        /// nothing raises it back on this instance.
        /// </summary>
        float sizeF;
        /// <summary>
        /// yesclicked and noclicked record keyboard focus on btn1 or btn2 for Enter and Space.
        /// clicked is true while the left button is down, and on every frame in touch mode.
        /// </summary>
        bool clicked, yesclicked, noclicked;
        /// <summary>
        /// Exposed as Instru; true only after btn1 is chosen, and reset to false by Initialize and
        /// by every other choice.
        /// </summary>
        bool mitInstru = false;       
        bool showLicence = false;
        int mouse_x, mouse_y;
        string prbe,strnochmal,strstarteUeb;

        /// <summary>
        /// Counter-row scale; the field starts at 1.0, but Initialize sets it to 0.45 before any
        /// drawing.
        /// </summary>
        float skalierung = 1.0f;

        private CommonFunctions cf = new CommonFunctions();

        string fontpath;
        string pathtofont;

        #endregion

        #region Properties
        /// <summary>
        /// Prefix combined with ContentsubDir for both font asset names, so it must be set before
        /// LoadContent and Initialize.
        /// </summary>
        public String Fontpath
        {
            set { fontpath = value; }
        }
        /// <summary>
        /// Res is the current resolution and RefRes the resolution that layout coordinates are
        /// given in; the scale helpers pass both to CommonFunctions.
        /// </summary>
        public Vector2 Res
        {
            get;
            set;
        }
        public Vector2 RefRes
        {
            get;
            set;
        }

        /// <summary>
        /// Chooses the two-button layout over the single weiter button. Initialize, Update and
        /// Unload all branch on it, and only one layout's buttons are created, so it must not
        /// change between Initialize and Unload.
        /// </summary>
        public bool BInstrunochmal
        {
            get;
            set;
        }
        /// <summary>
        /// Switches Draw from font strings to the prerendered text images, and is passed to the two
        /// choice buttons.
        /// </summary>
        public bool isasian
        {
            get;
            set;
        }
        /// <summary>
        /// In touch mode every frame counts as a click, so a choice depends only on the last
        /// pointer position, and Update returns currentGameState without waiting for a redraw.
        /// </summary>
        public bool istouch
        {
            get;
            set;
        }
        /// <summary>
        /// Drawn only while F9 is held, cropped to LizenzTextSize.
        /// </summary>
        public Texture2D Lizenztexture
        {
            get;
            set;
        }
        /// <summary>
        /// Heading image used in place of prbe when isasian; ATrialTextSize.Width centers it.
        /// </summary>
        public Texture2D ATrialtexture
        {
            get;
            set;
        }
        public System.Drawing.SizeF ATrialTextSize
        {
            get;
            set;
        }
        public System.Drawing.SizeF LizenzTextSize
        {
            get;
            set;
        }
        /// <summary>
        /// Clear color; the components are read as 0 to 1 by Color(Vector3).
        /// </summary>
        public Vector3 Hintergrundfarbe
        {
            get;
            set;
        }

        /// <summary>
        /// Color of labels and counts; the heading is always drawn white.
        /// </summary>
        public Vector3 Schriftfarbe
        {
            get;
            set;
        }
       
        public Vector3 Rahmenfarbe
        {
            get;
            set;
        }
        //Prüfung beendet-Text mit Anzahl gemacher Prüfungen
        public String Prbe
        {
            set { prbe = value; }
        }
        //Text von Schaltfläche nochmal
        public String Strnochmal
        {
            set { strnochmal = value; }
        }
        //Text von Schaltfläche wie gewohnt
        public String StrstarteUeb
        {
            set { strstarteUeb = value; }
        }
        /// <summary>
        /// Used only for the weiter button, in the single-button layout.
        /// </summary>
        public String WeiterText
        {
            get;
            set;
        }

        public bool Instru
        {
            get { return mitInstru; }
        }
        public String language
        {
            get;
            set;
        }
        public String ContentsubDir
        {
            get;
            set;
        }
        public String StrStueckProduziert
        {
            get;
            set;
        }
        public String StrAussortiert
        {
            get;
            set;
        }
        public String Strfaelschlich
        {
            get;
            set;
        }
        public String StraufBandBelassen
        {
            get;
            set;
        }
            public String Strdavonfaelschlich
        {
            get;
            set;
        }
        //Texte aus Bildern ---
        public Texture2D strStueckproduziertTexture
        {
            get;
            set;
        }
        public Texture2D strAussortiertTexture
        {
            get;
            set;
        }
        public Texture2D strfaelschlichTexture
        {
            get;
            set;
        }
        public Texture2D straufBandbelassenTexture
        {
            get;
            set;
        }
        public Texture2D strdavonfaelschlichTexture
        {
            get;
            set;
        }
        /// <summary>
        /// Measured sizes of the five label images; Draw crops each image to its matching size.
        /// </summary>
        public System.Drawing.SizeF strStueckproduziertTextSize
        {
            get;
            set;
        }
        public System.Drawing.SizeF strAussortiertTextSize
        {
            get;
            set;
        }
        public System.Drawing.SizeF strfaelschlichTextSize
        {
            get;
            set;
        }
        public System.Drawing.SizeF straufBandbelassenTextSize
        {
            get;
            set;
        }
        public System.Drawing.SizeF strdavonfaelschlichTextSize
        {
            get;
            set;
        }
        public System.Drawing.SizeF strIhreSchichtdauertTextSize
        {
            get;
            set;
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Only the manager is stored here; the device and sprite batch come later from
        /// LoadContent.
        /// </summary>
        public AfterTrial(GraphicsDeviceManager graphics)
		{
            this.graphics = graphics;
            sizeF = 0.8f;

        }

        public void Initialize()
		{
        
        }

        /// <summary>
        /// Resets the screen to AfterTrial with nothing chosen, sizes and places the buttons for
        /// the current layout, and adds them to akkord.Components. The cursor shows Wait during
        /// setup and Arrow afterwards, and in touch mode the pointer is moved to the origin.
        /// </summary>
        public void Initialize(Akkord akkord)
        {
            currentGameState = EGameState.AfterTrial;
            neugezeichnet = true;
            skalierung = 0.45f;
            mitInstru = false;

            // The breite and hohe values here are overwritten below by the text measurements; only
            // the weiter sizes keep their scaled values.
            int breite = yScal(160);
            int hohe = yScal(40);
            int weiterbreite = yScal(80);
            int weiterhohe = yScal(30);
            // Button font asset name, passed to each LabelasButton.
            pathtofont = fontpath + ContentsubDir +"ButtonFont";
            // Both buttons share one size that fits the longer text: the larger measured width
            // plus 10 and the larger height plus 20. For example, texts 118 and 150 wide give
            // breite 160.
            breite = Math.Max((int)(font.MeasureString(strnochmal).X + 10), (int)(font.MeasureString(strstarteUeb).X + 10));
            hohe = Math.Max((int)(font.MeasureString(strnochmal).Y + 20), (int)(font.MeasureString(strstarteUeb).Y + 20));
            if (language == "es")
            {
                sizeF = 0.7f;
            }
            akkord.IsMouseVisible = true;
            Mouse.SetCursor(MouseCursor.Wait);
            if (BInstrunochmal)
            {
                // The buttons sit on either side of the display-mode center, each yScal(20) away
                // from it, with their top edge 2*hohe above the bottom. With width 1920, yScal(20)
                // at 20 and breite 160, btn1 starts at 780 and btn2 at 980.
                btn1 = new LabelasButton(akkord, pathtofont, graphics.GraphicsDevice.DisplayMode.Width / 2 - (yScal(20) + breite), graphics.GraphicsDevice.DisplayMode.Height - 2 * hohe, breite, hohe, 3, strnochmal, isasian, false, true, false);
                btn2 = new LabelasButton(akkord, pathtofont, graphics.GraphicsDevice.DisplayMode.Width / 2 + yScal(20), graphics.GraphicsDevice.DisplayMode.Height - 2 * hohe, breite, hohe, 3, strstarteUeb, isasian, false, true, false);
                // Focus starts on btn1, and both focus flags are copied from the frames.
                btn1.Frame = true;
                yesclicked = btn1.Frame;
                noclicked = btn2.Frame;
                gedrueckt = false;// to bwtreten von shift+tab zu clicken
            }
            else
            {
                // weiter sits at the bottom right, one weiterhohe in from the right edge and
                // 2*weiterhohe above the bottom.
                weiter = new LabelasButton(akkord, pathtofont, graphics.GraphicsDevice.DisplayMode.Width - weiterbreite - weiterhohe, graphics.GraphicsDevice.DisplayMode.Height - 2 * weiterhohe, weiterbreite, weiterhohe, 6, WeiterText, false, true, false, true);
                weiter.Pressed = true;
               
            }
            if (BInstrunochmal)
            {
                akkord.Components.Add(btn1);
                akkord.Components.Add(btn2);
            }
            else
            {
                akkord.Components.Add(weiter);
            }
            // Because every touch frame counts as a click, moving the pointer to the origin keeps
            // a stale position from landing on a button, unless a button covers (0,0).
            if (istouch)
            {
                Mouse.SetPosition(0, 0);
            }
            Mouse.SetCursor(MouseCursor.Arrow);
        }
        #endregion
        #region Update and Draw
        /// <summary>
        /// Handles keyboard and mouse input and returns the next game state.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public EGameState Update(GameTime gameTime)
		{

            //Tastaturabfrage           
            keystate = Keyboard.GetState();
            // Re-evaluated on every Update, so the licence overlay shows only while F9 is held.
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
                // Arrow keys set focus directly, so holding them does no harm. Right and Down are
                // tested first and win if Left or Up is held at the same time.
                if ((keystate.IsKeyDown(Keys.Right) || keystate.IsKeyDown(Keys.Down)))
                {
                    btn1.Frame = false;
                    btn2.Frame = true;
                    yesclicked = false;
                    noclicked = true;
                   
                }
                else if ((keystate.IsKeyDown(Keys.Left) || keystate.IsKeyDown(Keys.Up)))
                {
                    btn1.Frame = true;
                    btn2.Frame = false;
                    yesclicked = true;
                    noclicked = false;
                    
                }
                else if (keystate.IsKeyDown(Keys.Tab) && !gedrueckt)
                {
                    // Toggling all four flags keeps the pairs opposite, because exactly one of
                    // yesclicked and noclicked is true: Initialize sets both from the frames.
                    btn1.Frame = !btn1.Frame;
                    btn2.Frame = !btn2.Frame;
                    yesclicked = !yesclicked;
                    noclicked = !noclicked;
                    gedrueckt = true;

                }
                else if (keystate.IsKeyUp(Keys.Tab))
                {
                    // Releasing Tab re-arms the toggle; this branch runs only when no arrow key is
                    // held and Tab is not being newly pressed.
                    gedrueckt = false;
                }
            }
            
            if (BInstrunochmal)
            {

                // Each pressed key is tested against both button texts by CheckButtonText. A later
                // key in the array overrides an earlier match in the same frame, and a key
                // matching both texts selects btn1.
                Keys[] keys = keystate.GetPressedKeys();
                foreach (Keys k in keys)
                {
                    if (cf.CheckButtonText(strnochmal, k))
                    {
                        btn1.Pressed = true;
                        btn2.Pressed = false;
                        btn1.Frame = true;
                        btn2.Frame = false;
                        mitInstru = true;
                        neugezeichnet = false;
                        currentGameState = EGameState.Trial;
                    }
                    else if(cf.CheckButtonText(strstarteUeb,k)){
                        btn1.Pressed = false;
                        btn2.Pressed = true;
                        btn1.Frame = false;
                        btn2.Frame = true;
                        mitInstru = false;
                        neugezeichnet = false;
                        currentGameState = EGameState.Game;
                    }
                }
                // Confirms the focused button; it runs after the shortcut keys, so it overrides
                // them in the same frame.
                if (keystate.IsKeyDown(Keys.Enter) || keystate.IsKeyDown(Keys.Space))
                {
                    
                    if(yesclicked){
                        btn1.Pressed=true;
                        btn2.Pressed=false;
                        btn1.Frame = true;
                        btn2.Frame = false;
                        mitInstru = true;
                        neugezeichnet = false;
                        currentGameState = EGameState.Trial;
                    }
                    else if(noclicked){
                        btn1.Pressed=false;
                        btn2.Pressed=true;
                        btn1.Frame = false;
                        btn2.Frame = true;
                        mitInstru = false;
                        neugezeichnet = false;
                        currentGameState = EGameState.Game;
                    }
                }
            }
            else
            {
                // In the single-button layout these keys return Game at once, skipping the redraw
                // wait that mouse choices go through.
                if (keystate.IsKeyDown(Keys.Enter) || keystate.IsKeyDown(Keys.Space) || keystate.IsKeyDown(Keys.Add) || keystate.IsKeyDown(Keys.OemPlus) || keystate.IsKeyDown(Keys.OemBackslash))
                {
                    mitInstru = false;
                    return EGameState.Game;
                }
            }

            //Mausabfrage
            mouseState = Mouse.GetState();
            mouse_x = mouseState.X;
            mouse_y = mouseState.Y;

            // In touch mode clicked is set every frame, so a button is chosen whenever the pointer
            // position lies inside it.
            if (mouseState.LeftButton == ButtonState.Pressed || istouch)
            {
                clicked = true;
            }
            else
            {
                clicked = false;
            }
            // Hit tests use the raw pointer position against the button rectangles. They run after
            // the keyboard checks, so a mouse choice overrides a keyboard one in the same frame.
            if (!BInstrunochmal)
            {
                if (weiter.rect.Contains(new Point(mouse_x, mouse_y)) && clicked)
                    {
                        mitInstru = false;
                        weiter.Frame = true;
                        neugezeichnet = false;
                        currentGameState = EGameState.Game;
                    }
            }
            else
            {
                // btn1 is tested first and wins where the rectangles overlap.
                if (btn1.rect.Contains(new Point(mouse_x, mouse_y)) && clicked)
                {
                    btn1.Pressed = true;
                    btn2.Pressed = false;
                    btn1.Frame = true;
                    btn2.Frame = false;
                    mitInstru = true;
                    neugezeichnet = false;
                    currentGameState = EGameState.Trial;
                }
                else if (btn2.rect.Contains(new Point(mouse_x, mouse_y)) && clicked)
                {
                    btn2.Pressed = true;
                    btn1.Pressed = false;
                    btn2.Frame = true;
                    btn1.Frame = false;
                    mitInstru = false;
                    neugezeichnet = false;
                    currentGameState = EGameState.Game;
                }
            }
          
        // Right after a choice neugezeichnet is false, so this Update returns AfterTrial. Draw
        // then shows the pressed button and sets neugezeichnet, and the next Update returns Trial
        // or Game. Before any choice currentGameState is still AfterTrial from Initialize.
        if (neugezeichnet || istouch)
        return currentGameState;
        else
        return EGameState.AfterTrial;
        }
       
		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
        public void Draw(GameTime gameTime)
        {
            // Needs the device and sprite batch from LoadContent.
            graphicsdevice.Clear(new Color(Hintergrundfarbe));
            spriteBatch.Begin();
            Vector2 location;
            // Both branches set location the same way, and the counter rows below use it whichever
            // branch ran.
            if (isasian)
            {
                // Centers the heading: half the display width minus half its scaled width. With
                // width 1920, a 500-wide text at 0.8 and no resolution scaling, X is 960 - 200 =
                // 760. The heading sits at a third of the height, and the label rows start at the
                // same X, so they line up with its left edge.
                location.X = graphics.GraphicsDevice.DisplayMode.Width / 2 - (int)(yScaleFloat(sizeF * ATrialTextSize.Width) / 2);
                location.Y = graphics.GraphicsDevice.DisplayMode.Height / 3;
                // The fixed source rectangle of yScal(640) by yScal(40) crops the heading image.
                spriteBatch.Draw(ATrialtexture, location, new Rectangle(0, 0, yScal(640), yScal(40)), Color.White, 0.0f, Vector2.Zero, yScaleFloat(sizeF), SpriteEffects.None, 0);
            // Label rows use fixed reference y values from 270 to 334 in steps of 16, independent
            // of location.Y.
            spriteBatch.Draw(strStueckproduziertTexture, new Vector2(location.X, yScal(270)),
                            new Rectangle(0, 0,
                             (int)strStueckproduziertTextSize.Width, // width of text
                            (int)strStueckproduziertTextSize.Height),  // height of text
                            new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
            spriteBatch.Draw(strAussortiertTexture, new Vector2(location.X, yScal(286)),
                new Rectangle(0, 0,
                 (int)strAussortiertTextSize.Width, // width of text
                (int)strAussortiertTextSize.Height),  // height of text
                new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung) , SpriteEffects.None, 1.0f);
            spriteBatch.Draw(strfaelschlichTexture, new Vector2(location.X, yScal(302)),
                new Rectangle(0, 0,
                 (int)strfaelschlichTextSize.Width, // width of text
                (int)strfaelschlichTextSize.Height),  // height of text
                new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung) , SpriteEffects.None, 1.0f);
            spriteBatch.Draw(straufBandbelassenTexture, new Vector2(location.X, yScal(318)),
                new Rectangle(0, 0,
                 (int)straufBandbelassenTextSize.Width, // width of text
                (int)straufBandbelassenTextSize.Height),  // height of text
                new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung) , SpriteEffects.None, 1.0f);
            spriteBatch.Draw(strdavonfaelschlichTexture, new Vector2(location.X, yScal(334)),
                new Rectangle(0, 0,
                 (int)strdavonfaelschlichTextSize.Width, // width of text
                (int)strdavonfaelschlichTextSize.Height),  // height of text
                new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung) , SpriteEffects.None, 1.0f);
            }
            else
            {
                // Same centering as the image branch, but measured from prbe with the font, so
                // prbe must be set.
                location.X = graphics.GraphicsDevice.DisplayMode.Width / 2 - yScaleFloat(sizeF * font.MeasureString(prbe).X / 2);
                location.Y = graphics.GraphicsDevice.DisplayMode.Height / 3;
                spriteBatch.DrawString(font, prbe, location, Color.White, 0.0f, Vector2.Zero, yScaleFloat(sizeF), SpriteEffects.None, 0);
                spriteBatch.DrawString(font, StrStueckProduziert, new Vector2(location.X, yScal(270)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, StrAussortiert, new Vector2(location.X, yScal(286)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, Strfaelschlich, new Vector2(location.X, yScal(302)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, StraufBandBelassen, new Vector2(location.X, yScal(318)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, Strdavonfaelschlich, new Vector2(location.X, yScal(334)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
            }
            // Numbers are right-aligned to location.X + xScal(185) by subtracting their width at
            // the drawn scale. For example, a 20-pixel-wide number at 0.45 moves 9 pixels left at
            // the reference resolution. The rows are 16 reference units apart, from 270 to 334,
            // and match the labels.
            spriteBatch.DrawString(font, Game.Stueck_produziert.ToString(), new Vector2(location.X + xScal(185) - (int)yScaleFloat(skalierung * font.MeasureString(Game.Stueck_produziert.ToString()).X), yScal(270)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
            spriteBatch.DrawString(font, Game.Stueck_ausortiert.ToString(), new Vector2(location.X + xScal(185) - (int)yScaleFloat(skalierung * font.MeasureString(Game.Stueck_ausortiert.ToString()).X), yScal(286)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
            spriteBatch.DrawString(font, Game.Stueck_falsch_aussortiert.ToString(), new Vector2(location.X + xScal(185) - (int)yScaleFloat(skalierung * font.MeasureString(Game.Stueck_falsch_aussortiert.ToString()).X), yScal(302)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
            spriteBatch.DrawString(font, Game.Stueck_auf_Band_belassen.ToString(), new Vector2(location.X + xScal(185) - (int)yScaleFloat(skalierung * font.MeasureString(Game.Stueck_auf_Band_belassen.ToString()).X), yScal(318)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
            spriteBatch.DrawString(font, Game.Stueck_falsch_auf_Band_belassen.ToString(), new Vector2(location.X + xScal(185) - (int)yScaleFloat(skalierung * font.MeasureString(Game.Stueck_falsch_auf_Band_belassen.ToString()).X), yScal(334)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
            if (showLicence)
            {
                // Anchored 5 pixels from the left and twice its height above the bottom, and
                // scaled uniformly by display width over text width, so it spans about the screen
                // width. The source rectangle is one pixel larger than the measured size in each
                // direction.
                spriteBatch.Draw(Lizenztexture, new Vector2(5, graphics.GraphicsDevice.DisplayMode.Height - ((int)(LizenzTextSize.Height) * 2)),
                               new Rectangle(0, 0,
                               (int)LizenzTextSize.Width + 1, // width of text
                                  (int)LizenzTextSize.Height + 1),  // height of text
                               Color.White, 0, Vector2.Zero, graphics.GraphicsDevice.DisplayMode.Width / LizenzTextSize.Width, SpriteEffects.None, 0);
            }
            
            spriteBatch.End();
            // Marks a drawn frame so the next Update may return a chosen state.
            neugezeichnet = true;
            

        }
        #endregion

        /// <summary>
        /// Removes every component of akkord, not only these buttons, then disposes the buttons of
        /// the current layout. The Wait cursor stays until something else sets it.
        /// </summary>
        public void Unload(Akkord akkord)
        {
            akkord.Components.Clear();
            if (BInstrunochmal)
            {
                btn1.Dispose();
                btn2.Dispose();
            }
            else
            {
                weiter.Dispose();
            }
            Mouse.SetCursor(MouseCursor.Wait);
        }
		public void Dispose()
		{
            
        }
        #region LoadContent
        /// <summary>
        /// Stores the device, creates the sprite batch and loads SpriteFont2 from fontpath plus
        /// ContentsubDir, so Fontpath and ContentsubDir must be set first.
        /// </summary>
        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {
            this.graphicsdevice = graphicsdevice;
            spriteBatch = new SpriteBatch(graphicsdevice);
            font = content.Load<SpriteFont>(fontpath + ContentsubDir + "SpriteFont2");
        }
        #endregion
        #region Size methods
        /// <summary>
        /// Converts a reference-resolution value to the current resolution through CommonFunctions,
        /// passing Res.X or Res.Y rounded to an int. Draw scales text sizes with yScaleFloat and
        /// uses xScal only for the number column offset.
        /// </summary>
        private float xScaleFloat(float wert)
        {
            return cf.xScaleFloat(wert, Convert.ToInt32(this.Res.X), RefRes);
        }
        private float yScaleFloat(float wert)
        {
            return cf.yScaleFloat(wert, Convert.ToInt32(this.Res.Y), RefRes);
        }
        /// <summary>
        /// Integer variants, used for layout positions and button sizes.
        /// </summary>
        private int xScal(int wert)
        {
            return cf.xScal(wert, Convert.ToInt32(this.Res.X), RefRes);
        }
        private int yScal(int wert)
        {
            return cf.yScal(wert, Convert.ToInt32(this.Res.Y), RefRes);
        }
        #endregion
    }
}
