/*
 * Animates an intro screen that stacks copies of a sample text, or of a texture region when
 * isasian is set, diagonally up and to the right across the display, then hands over to the game
 * state. Initialize and LoadContent derive the spacing from the display mode and the text width.
 * Update places one row every 250 ms, and Draw renders the placed slots. The non-asian Initialize
 * path measures the font that LoadContent loads, while LoadContent uses the sizeF that Initialize
 * sets.
 */
namespace Akkord
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using System;
    using SizeF = System.Drawing.SizeF;

	class Intro : IGameState, IDisposable
	{
        SpriteFont font;
        GraphicsDeviceManager graphics;
        GraphicsDevice graphicsdevice;
        ContentManager content;
        SpriteBatch spriteBatch;
        private Vector2[]   textpos         = new Vector2[30];
        Vector2             textpos0;
        private bool        effect  		= true;
        private float       startzeit, zeit, zwischenzeit, sizeF;
        float               verzoegerung    = 250.0f;
        int                 zeile   		= 0;
        int                 anzahlZeilen    = 16;
        int                 zeilenAbstand   = 64,
                            zeilenVerschiebung = 52;
        string              strProbelauf;
        bool                start           = true;

        public Texture2D    texture { get; set; }
        public SizeF        TextSize { get; set; }
        public string       ContentsubDir { get; set; }
        public string       StrProbelauf { set { strProbelauf=value; }}
        public bool         isasian { get; set; }

        //----------------------------------------------------------------------
        public Intro(GraphicsDeviceManager graphics)
        {
            this.graphics = graphics;
        }
        //----------------------------------------------------------------------
        public void Initialize()
        {
            // Scale is relative to a 480-pixel-high display, so 1080 gives 2.25; the height is
            // split into anzahlZeilen bands, e.g. 480/16 = 30.
            sizeF = graphics.GraphicsDevice.DisplayMode.Height / 480.0f;
            zeilenAbstand = graphics.GraphicsDevice.DisplayMode.Height / anzahlZeilen;
            // Spreads the width left over after one text line across anzahlZeilen+1 horizontal
            // steps, e.g. (640-200)/17 = 25 with integer division.
            if (isasian)
                zeilenVerschiebung = (graphics.GraphicsDevice.DisplayMode.Width - (int)(TextSize.Width)) / (anzahlZeilen + 1);
            else
                zeilenVerschiebung = (graphics.GraphicsDevice.DisplayMode.Width - (int)(font.MeasureString(strProbelauf).X)) / (anzahlZeilen+1);

            textpos0.X = 0;
            // Row 0 sits at the left margin, one band above the bottom edge, e.g. Y = 450 on a
            // 480-high display.
            textpos0.Y = graphics.GraphicsDevice.DisplayMode.Height - zeilenAbstand;

            for (int a=0 ; a<textpos.Length ; a++)
            {
                textpos[a].X = textpos0.X;
                textpos[a].Y = textpos0.Y;
            }
        }
        //----------------------------------------------------------------------
        public void Initialize(bool probe)
        {

        }
        //----------------------------------------------------------------------
        public EGameState Update(GameTime gameTime)
        {
            // The first Update fixes the reference time, so timing counts from the intro's first
            // frame.
            if (start)
            {
                startzeit = (float)gameTime.TotalGameTime.TotalMilliseconds;
                start = false;
            }

            // Row n is due 250·n ms after startzeit; zwischenzeit uses a tenth of that delay for
            // the in-between movement.
            zeit            =(float)gameTime.TotalGameTime.TotalMilliseconds - verzoegerung * zeile;
            zwischenzeit    =(float)gameTime.TotalGameTime.TotalMilliseconds - (verzoegerung / 10) * zeile;

            if (zeit>startzeit && zeile<=anzahlZeilen)
            {
                textpos[zeile].X   = textpos0.X + zeilenVerschiebung * zeile;
                textpos[zeile].Y   = textpos0.Y - zeilenAbstand * zeile;
                zeile++;
            }
            else
            {
                // Between placements, the unplaced slot at index zeile slides each frame by
                // integer-divided steps, e.g. 27/16 = 1 times zeile pixels, until placement
                // overwrites it.
                if (zwischenzeit>startzeit && zeile<=anzahlZeilen && effect)
                {
                    textpos[zeile].X += zeilenVerschiebung / anzahlZeilen * zeile;
                    textpos[zeile].Y -= zeilenAbstand / anzahlZeilen * zeile;
                }
            }

            if (zeile>anzahlZeilen)
                return EGameState.Game;
            else
                return EGameState.Intro;
        }
        //----------------------------------------------------------------------
        public void Draw(GameTime gameTime)
        {
            graphicsdevice.Clear(new Color(192,192,192));

            spriteBatch.Begin();
            // Draws up to index zeile, capped at anzahlZeilen-1, so the sliding slot is visible as
            // well.
            for (int a=0 ; a <= Math.Min(anzahlZeilen-1,zeile) ; a++)
            {
                // The asian path draws the top-left 200×100 region of texture instead of text,
                // scaled by the same factor.
                if (isasian)
                    spriteBatch.Draw(texture, textpos[a], new Rectangle(0,0,200,100), Color.White,
                                     0,
                                     Vector2.Zero,
                                     sizeF,
                                     SpriteEffects.None, 0);
                else
                    spriteBatch.DrawString(font, strProbelauf, textpos[a], Color.Black, 0, Vector2.Zero, sizeF,
                                           SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }
        //----------------------------------------------------------------------
        public void LoadContent(ContentManager content, GraphicsDevice graphicsdevice)
        {
            this.graphicsdevice = graphicsdevice;
            this.content = content;
            spriteBatch = new SpriteBatch(this.graphicsdevice);
            // Recomputes the step from the text width scaled by sizeF over anzahlZeilen, e.g.
            // (int)(640 - 200·1)/16 = 27, replacing the value Initialize computed if it ran first.
            if (isasian)
                zeilenVerschiebung = (int)((graphics.GraphicsDevice.DisplayMode.Width - (int)(TextSize.Width) * sizeF)) / anzahlZeilen;
            else
            {
                font = content.Load<SpriteFont>(ContentsubDir + "SpriteFont2");
                zeilenVerschiebung = (int)((graphics.GraphicsDevice.DisplayMode.Width - (int)(font.MeasureString(strProbelauf).X) * sizeF)) / anzahlZeilen;
            }
        }
        //----------------------------------------------------------------------
        public void Unload(Akkord akkord)
        {
            // Shows a busy cursor and removes all components from akkord while switching states.
            Mouse.SetCursor(MouseCursor.Wait);
            akkord.Components.Clear();
        }
        public void Dispose() { }
	}
}
