/*
 * Plays a short intro animation: the animation string is stamped repeatedly along a diagonal that
 * climbs from the bottom-left corner, adding one copy every 250 milliseconds, and then control
 * passes to the game state. Initialize derives the row height, the sideways step and the scale
 * from the display size and the text width. LoadContent supplies the sprite batch, the font and
 * the device. Update places the copies and returns Intro until all are placed, and Draw renders
 * them. For Asian text the string is first drawn with System.Drawing into a bitmap, which is
 * turned into a texture. Initialize reads the font and the device that LoadContent assigns, while
 * LoadContent's Asian branch reads TextSize and sizeF, which Initialize sets, so whichever of the
 * two runs later decides zeilenVerschiebung.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Timer = System.Threading.Timer;
using garralor;
using D = System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace SpringBall
{
    /// <summary>
    /// Intro sequence. 
    /// </summary>
    class Intro : IGameState, IDisposable
    {
        private CommonFunctions cf = new CommonFunctions();
        private KeyboardState keystate;
        private SpriteFont font;
        private GraphicsDeviceManager graphics;
        private GraphicsDevice graphicsdevice;
        private ContentManager content;
        private Texture2D texture;
        private Vector2 textpos0;
        private Vector2[] textpos = new Vector2[30];
        private D.SizeF TextSize;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Game time in milliseconds at the first Update; each copy's release time is measured from
        /// it.
        /// </summary>
        private float startzeit;
        private float zeit;
        private float zwischenzeit;
        private bool effect = true;
        /// <summary>
        /// Milliseconds between two copies; copy k becomes due at startzeit + 250 * k.
        /// </summary>
        private float verzoegerung = 250;
        private float sizeF;
        /// <summary>
        /// Rows of the diagonal; copies with indices 0 to anzahlZeilen are placed, so 17 in all.
        /// </summary>
        private int anzahlZeilen = 16;
        private int zeilenAbstand = 64;
        /// <summary>
        /// Index of the next copy to place; it also counts the copies placed so far.
        /// </summary>
        private int zeile = 0;
        private int zeilenVerschiebung = 52;
        /// <summary>
        /// Makes Update record startzeit only once, on its first call.
        /// </summary>
        private bool start = true;
        private string strProbelauf;
        private string fontpath;

        /// <summary>
        /// Subdirectory of Content directory of the game.
        /// </summary>
        public string ContentsubDir
        {
            get;
            set;
        }

        /// <summary>
        /// Path of font file for this game.
        /// </summary>
        public string Fontpath
        {
            set
            {
                fontpath = value;
            }
        }

        /// <summary>
        /// String of animation.
        /// </summary>
        public string StrProbelauf
        {
            set
            {
                strProbelauf = value;
            }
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
        /// Using Asian language text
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

        public Intro(GraphicsDeviceManager graphics)
            : base()
        {
            this.graphics = graphics;
        }

        public void Initialize()
        {
            if (isasian)
            {
                this.texture = RenderText(strProbelauf);
            }
            // Scale relative to a 480-pixel-high reference, e.g. a 960-pixel-high display gives
            // 2.0.
            sizeF = (float)graphics.GraphicsDevice.DisplayMode.Height / 480.0f;
            // Integer row height, e.g. 480 / 16 = 30 pixels.
            zeilenAbstand = graphics.GraphicsDevice.DisplayMode.Height / anzahlZeilen;
            if (isasian)
            {
                // Spreads the horizontal room left beside the text over 17 steps, e.g. (640 - 300)
                // / 17 = 20 pixels per row.
                zeilenVerschiebung = (graphics.GraphicsDevice.DisplayMode.Width - (int)TextSize.Width) / (anzahlZeilen+1);
            }
            else
            {
                zeilenVerschiebung = (graphics.GraphicsDevice.DisplayMode.Width - (int)font.MeasureString(strProbelauf).X) / (anzahlZeilen+1);
            }
            textpos0.X = 0;
            // The lowest row starts one row height above the bottom edge, e.g. 480 - 30 = 450.
            textpos0.Y = graphics.GraphicsDevice.DisplayMode.Height - zeilenAbstand;
            // Every slot starts at the lowest row's origin, so the slot that drifts before it is
            // placed also starts there.
            for (int i = 0; i < 30; i++)
            {
                textpos[i].X = textpos0.X;
                textpos[i].Y = textpos0.Y;
            }
        }

        public void Initialize(bool probe)
        { }

        public EGameState Update(GameTime gameTime)
        {
            if (start)
            {
                startzeit = (float)gameTime.TotalGameTime.TotalMilliseconds;
                start = false;
            }
            // A copy is due once this exceeds startzeit, e.g. with startzeit 1000 and zeile 2 it
            // is due after 1500 ms, because 1500.1 - 500 = 1000.1 > 1000.
            zeit = (float)gameTime.TotalGameTime.TotalMilliseconds - verzoegerung * zeile;
            // Uses a tenth of the delay, so this test is already true while the next copy is not
            // yet due.
            zwischenzeit = (float)gameTime.TotalGameTime.TotalMilliseconds - (verzoegerung / 10f) * zeile;
            if ((zeit > startzeit) && (zeile <= anzahlZeilen))
            {
                // Copy k lands k steps right of and k rows above the origin, e.g. with step 20 and
                // row height 30, k = 3 gives (60, 360).
                textpos[zeile].X = textpos0.X + zeilenVerschiebung * zeile;
                textpos[zeile].Y = textpos0.Y - zeilenAbstand * zeile;
                zeile = zeile + 1;
            }
            else if ((zwischenzeit > startzeit) && (zeile <= anzahlZeilen) && effect)
            {
                // While a copy waits, its slot drifts each frame; the integer division rounds
                // down, e.g. 20 / 16 = 1, so it moves 1 * zeile pixels per frame, and the later
                // placement resets it.
                textpos[zeile].X += zeilenVerschiebung / anzahlZeilen * zeile;
                textpos[zeile].Y -= zeilenAbstand / anzahlZeilen * zeile;
            }
            // Leaves the intro after the copy with index 16 is placed, about 17 * 250 ms after the
            // start.
            if (zeile > anzahlZeilen) 
            {
                return EGameState.Game;
            }
            else return EGameState.Intro;
        }

        public void Draw(GameTime gameTime)
        {
            graphicsdevice.Clear(new Color(192, 192, 192));
            spriteBatch.Begin();
            // Draws indices 0 up to min(15, zeile), including the slot that is still drifting.
            for (int i = 0; i <= Math.Min(anzahlZeilen - 1, zeile); i++)
            {
                if (isasian)
                {
                    // The source rectangle matches the 200 by 100 bitmap made by RenderText,
                    // scaled by sizeF.
                    spriteBatch.Draw(texture, textpos[i], new Rectangle(0, 0, 200, 100), Color.White, 0.0f, Vector2.Zero, sizeF, SpriteEffects.None, 0.0f);
                }
                else
                {
                    spriteBatch.DrawString(font, strProbelauf,
                        textpos[i], Color.Black, 0.0f, Vector2.Zero, sizeF, SpriteEffects.None, 0.0f);
                }
            }
            spriteBatch.End();
        }

        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {
            this.graphicsdevice = graphicsdevice;
            this.content = content;
            spriteBatch = new SpriteBatch(this.graphicsdevice);
            if (isasian)
            {
                // Recomputes the step from the text width scaled by sizeF, divided over
                // anzahlZeilen steps.
                zeilenVerschiebung = (int)(graphics.GraphicsDevice.DisplayMode.Width - (int)TextSize.Width * sizeF) / anzahlZeilen;
            }
            else
            {
                font = content.Load<SpriteFont>(fontpath + ContentsubDir + "SpriteFont2");
                zeilenVerschiebung = (int)(graphics.GraphicsDevice.DisplayMode.Width - (int)font.MeasureString(strProbelauf).X * sizeF) / anzahlZeilen;
            }
        }

        public void Unload(Ball ball)
        {
            // Removes every component from the game's list.
            ball.Components.Clear();
        }

        public void Dispose()
        { }

        /// <summary>
        /// Creates a texture from a string Text
        /// </summary>
        /// <param name="Text"></param>
        /// <returns></returns>
        private Texture2D RenderText(String Text)
        {
            // Renders the text with GDI+ into a 200 by 100 bitmap, stores its measured size in
            // TextSize, encodes the bitmap as PNG in memory and loads that as a texture on
            // graphicsdevice.
            MemoryStream ms = new MemoryStream(256);
            D.Font fnt = new D.Font("Arial Unicode MS", 22, D.FontStyle.Regular);
            D.Bitmap bmp = new D.Bitmap(200, 100);
            D.Graphics gfx = D.Graphics.FromImage(bmp);
            gfx.DrawString(Text, fnt, D.Brushes.Black, 0, 0, D.StringFormat.GenericTypographic);

            // TextSize feeds the step calculations in Initialize and LoadContent.
            this.TextSize = gfx.MeasureString(Text, fnt);

            bmp.Save(ms, ImageFormat.Png);
            // The stream must be rewound, because FromStream reads from the current position,
            // which sits at the end after saving.
            ms.Seek(0, SeekOrigin.Begin);
            Texture2D texture = Texture2D.FromStream(graphicsdevice, ms);
            bmp.Dispose();
            gfx.Dispose();
            fnt.Dispose();
            ms.Dispose();
            return texture;
        }
    }
}
