/*
 * Shows the end-of-shift screen: a heading, five labelled counts read from static counters on
 * Game, and a continue button, with the alarm sound played once when sound is on. The host must
 * set Fontpath, ContentsubDir, Res, RefRes and the text, colour and texture properties first.
 * LoadContent must run before Initialize(Akkord) and Draw, because it supplies the sprite batch,
 * the font and the alarm sound. Update is then polled each frame and returns Result once Enter,
 * Space, plus, backslash or a click or tap on the button asks to continue; otherwise it returns
 * End. Unload removes the button by clearing the host's components.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using garralor;


namespace Akkord
{
    /// <summary>
    /// One game state whose layout is given in reference-resolution pixels and converted through
    /// the four scaling helpers at the end of the class.
    /// </summary>
    class End : IGameState, IDisposable
    {
        SpriteFont font;
        SoundEffect alarm;
        GraphicsDeviceManager graphics;
        GraphicsDevice graphicsdevice;
        SpriteBatch spriteBatch;
        KeyboardState keystate;
        MouseState mouseState;

        LabelasButton weiter;

        Boolean gedrueckt;
        /// <summary>
        /// Set once Play reports success, so the alarm sounds only once per Initialize.
        /// </summary>
        bool soundplayed;

        string strSchichtende;        

        /// <summary>
        /// Scale of the heading and of the button geometry; 0.8 by default, and Initialize lowers
        /// it to 0.7 for Spanish, which also shrinks the heading in Draw.
        /// </summary>
        float sizeF;
        /// <summary>
        /// Text scale of the five result rows; the constructor replaces the initializer's 1 with
        /// 0.45.
        /// </summary>
        private float skalierung = 1f;

        private CommonFunctions cf = new CommonFunctions();

        string fontpath;
        string pathtofont;
        /// <summary>
        /// Recomputed every Update from whether F9 is held, so the licence line shows only while
        /// the key is down.
        /// </summary>
        private bool showLicence;

        public string Fontpath { set { this.fontpath = value; } }

        public Vector2 Res { get; set; }
        public Vector2 RefRes { get; set; }        
        public Vector3 Hintergrundfarbe { get; set; }
        public Vector3 Schriftfarbe { get; set; }
        public Vector3 Rahmenfarbe { get; set; }
        public bool isasian { get; set; }
        public bool istouch { get; set; }
        public bool bSound { get; set; }
        
        public Texture2D Lizenztexture { get; set; }
        public Texture2D Schichtendetexture { get; set; }
        public System.Drawing.SizeF SchichtendeTextSize { get; set; }
        public System.Drawing.SizeF LizenzTextSize { get; set; }

        public string language { get; set; }

        public string StrSchichtende { set { this.strSchichtende = value; } }
        public string StrStueckProduziert { get; set; }
        public string StrAussortiert { get; set; }
        public string Strfaelschlich { get; set; }
        public string StraufBandBelassen { get; set; }
        public string Strdavonfaelschlich { get; set; }

        public string WeiterText { get; set; }

        public Texture2D strStueckproduziertTexture { get; set; }
        public Texture2D strAussortiertTexture { get; set; }
        public Texture2D strfaelschlichTexture { get; set; }
        public Texture2D straufBandbelassenTexture { get; set; }
        public Texture2D strdavonfaelschlichTexture { get; set; }
        public Texture2D strIhreSchichtdauertTexture { get; set; }
        public Texture2D Weitertexture { get; set; }

        public System.Drawing.SizeF strStueckproduziertTextSize { get; set; }
        public System.Drawing.SizeF strAussortiertTextSize { get; set; }
        public System.Drawing.SizeF strfaelschlichTextSize { get; set; }
        public System.Drawing.SizeF straufBandbelassenTextSize { get; set; }
        public System.Drawing.SizeF strdavonfaelschlichTextSize { get; set; }
        public System.Drawing.SizeF strIhreSchichtdauertTextSize { get; set; }
        public System.Drawing.SizeF WeiterTextSize { get; set; }

        /// <summary>
        /// Pointer position from the latest Update, kept for the button hit test.
        /// </summary>
        int mouse_x;
        int mouse_y;

        /// <summary>
        /// True for a frame with the left button down, or, on touch setups, a pointer away from the
        /// origin.
        /// </summary>
        bool clicked;

        public string ContentsubDir { get; set; }
        
        public End(GraphicsDeviceManager graphics)
        {
            this.graphics = graphics;
            sizeF = 0.8f;
            skalierung = 0.45f;
        }

        public void Initialize()
        {

        }

        public void Initialize(bool probe)
        {
            
        }

        public void Initialize(Akkord akkord)
        {
            // Button size in reference pixels; at a resolution where yScal returns its input, size
            // is 80 and sizeD is 30.
            int size = yScal(80);
            int sizeD = yScal(30);

            // Font asset path handed to the button; it joins the same prefix and subfolder that
            // LoadContent uses for the main font.
            pathtofont = fontpath + ContentsubDir + "ButtonFont";

            soundplayed = false;

            if (language == "es")
            {
                sizeF = 0.7f;
            }
                // The button sits in the bottom-right corner of the display mode: with size 80,
                // sizeD 30 and sizeF 0.8 it is 64 by 24, placed at x = width − 64 − 48 and y =
                // height − 48; for Spanish (0.7) these become 56 by 21 at width − 98 and height −
                // 42.
                weiter = new LabelasButton(akkord, pathtofont, graphics.GraphicsDevice.DisplayMode.Width - (int)(size * sizeF) - (int)(2 * sizeD * sizeF), graphics.GraphicsDevice.DisplayMode.Height - (int)(2 * sizeD * sizeF), size * sizeF, sizeD * sizeF, 6f * sizeF, WeiterText, false, true, false, true);
                weiter.Pressed = true;                
                akkord.Components.Add(weiter);
        
                // On touch setups the pointer is parked at the origin, so a later tap is detected
                // in Update as a position that is no longer zero.
                if (istouch)
                {
                    Mouse.SetPosition(0, 0);
                }
            
        }


        public EGameState Update(GameTime gameTime)
        {
            // Play is retried on each Update until it returns true, so a failed first attempt does
            // not lose the sound.
            if (bSound == true && soundplayed == false)
            {
                if (alarm.Play())
                    soundplayed = true;
            }

            keystate = Keyboard.GetState();

            if (keystate.IsKeyDown(Keys.F9))
            {
                showLicence = true;
            }
            else
            {
                showLicence = false;
            }
            // Any of these keys continues at once, whatever the pointer is doing.
            if (keystate.IsKeyDown(Keys.Enter) || keystate.IsKeyDown(Keys.Space) || keystate.IsKeyDown(Keys.Add) || keystate.IsKeyDown(Keys.OemPlus) || keystate.IsKeyDown(Keys.OemBackslash))
            {
                return EGameState.Result;                
            }

            mouseState = Mouse.GetState();
            mouse_x = mouseState.X;
            mouse_y = mouseState.Y;

            if (mouseState.LeftButton == ButtonState.Pressed)
            {
                clicked = true;
            }
            else
            {
                // Touch input may not report a pressed button, so any non-zero position counts as
                // a tap, and the pointer is reset so the same tap is not counted again; a tap
                // exactly at (0,0) is not detected.
                if (istouch)
                {
                    if (mouse_x != 0 || mouse_y != 0)
                    {
                        clicked = true;
                        Mouse.SetPosition(0, 0);
                    }
                    else
                        clicked = false;
                }
                else
                    clicked = false;
            }
            
            // Continuing by pointer needs both a click and a position inside the button's
            // rectangle.
            if (weiter.rect.Contains(new Point(mouse_x, mouse_y)) && clicked)
            {
                return EGameState.Result;                
            }
            return EGameState.End;
        }


        public void Draw(GameTime gameTime)
        {
            graphicsdevice.Clear(new Color(Hintergrundfarbe));
            int verschub = 0;
            Vector2 pos;
            
            spriteBatch.Begin();

            // Asian-language text comes as pre-rendered textures whose sizes are given in the
            // matching TextSize properties; other languages are drawn with the sprite font.
            if (isasian)
            {
                // The heading is centred horizontally using the texture's text width scaled by
                // sizeF, and placed a third of the way down.
                pos.X = graphics.GraphicsDevice.DisplayMode.Width / 2 - (int)(yScaleFloat(sizeF * SchichtendeTextSize.Width) / 2);
                pos.Y = graphics.GraphicsDevice.DisplayMode.Height / 3;
                // The heading texture is cropped to a fixed 640 by 40 reference-pixel region,
                // unlike the rows, which use their measured sizes.
                spriteBatch.Draw(Schichtendetexture, pos, new Rectangle(0, 0, yScal(640), yScal(40)), Color.White, 0, Vector2.Zero, yScaleFloat(sizeF), SpriteEffects.None, 0);
                spriteBatch.Draw(strStueckproduziertTexture, new Vector2(pos.X, yScal(270)), new Rectangle(0, 0, (int)strStueckproduziertTextSize.Width, (int)strStueckproduziertTextSize.Height), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.Draw(strAussortiertTexture, new Vector2(pos.X, yScal(286)), new Rectangle(0, 0, (int)strAussortiertTextSize.Width, (int)strAussortiertTextSize.Height), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.Draw(strfaelschlichTexture, new Vector2(pos.X, yScal(302)), new Rectangle(0, 0, (int)strfaelschlichTextSize.Width, (int)strfaelschlichTextSize.Height), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.Draw(straufBandbelassenTexture, new Vector2(pos.X, yScal(318)), new Rectangle(0, 0, (int)straufBandbelassenTextSize.Width, (int)straufBandbelassenTextSize.Height), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.Draw(strdavonfaelschlichTexture, new Vector2(pos.X, yScal(334)), new Rectangle(0, 0, (int)strdavonfaelschlichTextSize.Width, (int)strdavonfaelschlichTextSize.Height), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                
                // verschub becomes the rightmost scaled label edge; e.g. pos.X 300 with label
                // widths 200 and 260 at skalierung 0.45 gives edges 390 and 417, so 417 wins.
                verschub = (int)Math.Max(pos.X + yScaleFloat(skalierung * strStueckproduziertTextSize.Width), pos.X + yScaleFloat(skalierung * strAussortiertTextSize.Width));
                verschub = (int)Math.Max(verschub, pos.X + yScaleFloat(skalierung * strfaelschlichTextSize.Width));
                verschub = (int)Math.Max(verschub, pos.X + yScaleFloat(skalierung * straufBandbelassenTextSize.Width));
                verschub = (int)Math.Max(verschub, pos.X + yScaleFloat(skalierung * strdavonfaelschlichTextSize.Width));
                // Numbers start 15 scaled pixels right of the widest label, so they line up in one
                // column whatever the label lengths.
                spriteBatch.DrawString(font, Game.Stueck_produziert.ToString(), new Vector2(verschub + xScal(15), yScal(270)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, Game.Stueck_ausortiert.ToString(), new Vector2(verschub + xScal(15), yScal(286)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, Game.Stueck_falsch_aussortiert.ToString(), new Vector2(verschub + xScal(15), yScal(302)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, Game.Stueck_auf_Band_belassen.ToString(), new Vector2(verschub + xScal(15), yScal(318)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, Game.Stueck_falsch_auf_Band_belassen.ToString(), new Vector2(verschub + xScal(15), yScal(334)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
            }
            else
            {
                // The heading width is measured with the sprite font and scaled by sizeF, so the
                // string is centred on the display mode width.
                pos.X = graphics.GraphicsDevice.DisplayMode.Width / 2 - yScaleFloat(sizeF * font.MeasureString(strSchichtende).X / 2);
                pos.Y = graphics.GraphicsDevice.DisplayMode.Height / 3;
                spriteBatch.DrawString(font, strSchichtende, new Vector2(pos.X, pos.Y), Color.White, 0, Vector2.Zero, yScaleFloat(sizeF), SpriteEffects.None, 0);
                // Rows sit at fixed reference heights 270 to 334, 16 apart, independent of the
                // heading position.
                spriteBatch.DrawString(font, StrStueckProduziert, new Vector2(pos.X, yScal(270)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, StrAussortiert, new Vector2(pos.X, yScal(286)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, Strfaelschlich, new Vector2(pos.X, yScal(302)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, StraufBandBelassen, new Vector2(pos.X, yScal(318)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, Strdavonfaelschlich, new Vector2(pos.X, yScal(334)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                // Numbers are right-aligned at 185 scaled pixels from the label start: the scaled
                // width of the number is subtracted, so with skalierung 0.45 a number 40 pixels
                // wide starts 18 pixels left of that edge at the reference resolution.
                spriteBatch.DrawString(font, Game.Stueck_produziert.ToString(), new Vector2(pos.X + xScal(185) - (int)yScaleFloat(skalierung * font.MeasureString(Game.Stueck_produziert.ToString()).X), yScal(270)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, Game.Stueck_ausortiert.ToString(), new Vector2(pos.X + xScal(185) - (int)yScaleFloat(skalierung * font.MeasureString(Game.Stueck_ausortiert.ToString()).X), yScal(286)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, Game.Stueck_falsch_aussortiert.ToString(), new Vector2(pos.X + xScal(185) - (int)yScaleFloat(skalierung * font.MeasureString(Game.Stueck_falsch_aussortiert.ToString()).X), yScal(302)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, Game.Stueck_auf_Band_belassen.ToString(), new Vector2(pos.X + xScal(185) - (int)yScaleFloat(skalierung * font.MeasureString(Game.Stueck_auf_Band_belassen.ToString()).X), yScal(318)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(font, Game.Stueck_falsch_auf_Band_belassen.ToString(), new Vector2(pos.X + xScal(185) - (int)yScaleFloat(skalierung * font.MeasureString(Game.Stueck_falsch_auf_Band_belassen.ToString()).X), yScal(334)), new Color(Schriftfarbe), 0, Vector2.Zero, yScaleFloat(skalierung), SpriteEffects.None, 1.0f);
            }

            if (showLicence)
            {
                // The licence texture is drawn 5 pixels from the left and two text heights above
                // the bottom, scaled by display width over texture width so it spans the screen;
                // the source rectangle adds one pixel to cover the truncated fractional size.
                spriteBatch.Draw(Lizenztexture, new Vector2(5, graphics.GraphicsDevice.DisplayMode.Height - (int)LizenzTextSize.Height * 2), new Rectangle(0, 0, (int)LizenzTextSize.Width + 1, (int)LizenzTextSize.Height + 1), Color.Black, 0, Vector2.Zero, graphics.GraphicsDevice.DisplayMode.Width / LizenzTextSize.Width, SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }


        public void Unload(Akkord akkord)
        {
            // Clearing every host component removes the button added in Initialize, along with
            // anything else the host holds.
            akkord.Components.Clear();
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Must precede Draw and Initialize, which rely on the graphics device, sprite batch, font
        /// and sound set here.
        /// </summary>
        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {
            this.graphicsdevice = graphicsdevice;
            spriteBatch = new SpriteBatch(graphicsdevice);
            font = content.Load<SpriteFont>(fontpath + ContentsubDir + "SpriteFont2");
            // The alarm path uses only the content subfolder, without the font prefix.
            alarm = content.Load<SoundEffect>(ContentsubDir + "Werksir");
        }

        private float xScaleFloat(float wert)
        {
            // The x helpers pass the current width and the reference resolution to
            // CommonFunctions.
            return cf.xScaleFloat(wert, Convert.ToInt32(Res.X), RefRes);
        }

        private float yScaleFloat(float wert)
        {
            // The y helpers pass the height, and Draw uses yScaleFloat for every text scale, so
            // text size follows screen height.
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
