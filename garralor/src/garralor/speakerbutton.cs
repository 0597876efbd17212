/*
 * Draws a square button with a speaker picture and a bevelled edge, which can be moved after it is
 * built. LoadContent picks one of two speaker textures from the enabled flag and, with bUseSprite
 * true as initialised, builds no primitives. Update recomputes the eight edge colours from
 * pressed, and Draw paints the picture and the one-pixel edges from textures. Position setters
 * only change x_start and y_start; Draw copies them into the rect each frame, so the bounds follow
 * the most recent Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace garralor
{
    public class SpeakerButton : DrawableGameComponent
    {
        private SpriteBatch spriteBatch;

        private int x_start;
        private int y_start;
        private float size;
        private float thickness;
        private Rectangle speakerrect;

        public Rectangle rect
        {
            get { return speakerrect; }
        }

        /// <summary>
        /// Hintergrundtexture is stretched and tinted to draw every edge line; Speakertexture is
        /// the picture that fills the button.
        /// </summary>
        private Texture2D Hintergrundtexture, Speakertexture;

        /// <summary>
        /// Both are write-only flags; enabled is read only in LoadContent, and pressed on every
        /// Update and Draw.
        /// </summary>
        private bool pressed, enabled;
        private BasicPrimitiveRendering.BasicPrimitives Speakerbtn;
        private BasicPrimitiveRendering.BasicPrimitives SpeakerbtnR1, SpeakerbtnR2, SpeakerbtnR3, SpeakerbtnR4, SpeakerbtnR5,
            SpeakerbtnR6, SpeakerbtnR7, SpeakerbtnR8;
        private BasicPrimitiveRendering.BasicPrimitives SpeakerbtnC1, SpeakerbtnC2;

        private Color colorSpeakerbtnR1, colorSpeakerbtnR2, colorSpeakerbtnR3, colorSpeakerbtnR4, colorSpeakerbtnR5, colorSpeakerbtnR6,
            colorSpeakerbtnR7, colorSpeakerbtnR8;

        private int i1, j1, i2, j2;

        /// <summary>
        /// With true, Draw draws the edges from the texture; with false, LoadContent builds line
        /// primitives and Draw renders them.
        /// </summary>
        private bool bUseSprite = true;

        public bool Pressed
        {
            set { pressed = value; }
        }

        /// <summary>
        /// Setting this after LoadContent does not change the loaded picture, because LoadContent
        /// is the only place the texture is chosen.
        /// </summary>
        public bool IsEnabled
        {
            set { enabled = value; }
        }

        /// <summary>
        /// Moves the button for the next Draw; the rect property follows only after that Draw, and
        /// any primitives built earlier keep their old position.
        /// </summary>
        public int xPosition
        {
            set { x_start = value; }
        }

        public int yPosition
        {
            set { y_start = value; }
        }

        public SpeakerButton(Game game, int ia, int ja, float ba, float thickness = 2f)
            : base(game)
        {
            x_start = ia;
            y_start = ja;
            size = ba;
            this.thickness = thickness;

            // Truncates the float size; the Draw code uses (int)size in the same way for every
            // rectangle.
            speakerrect = new Rectangle(x_start, y_start, (int)size, (int)size);

        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            // Chooses one of two texture assets once, from enabled as it stands when content
            // loads.
            if (enabled)
            {
                Speakertexture = Game.Content.Load<Texture2D>(".\\speaker");
            }
            else
            {
                Speakertexture = Game.Content.Load<Texture2D>(".\\speakerhell");
            }
            Hintergrundtexture = Game.Content.Load<Texture2D>(".\\Hintergrundrect");

            // Primitives are built only in line mode, so Update and RenderSpkbtn rely on that mode
            // having built them.
            if (!bUseSprite)
            {
                PaintLabelSpeaker(x_start, y_start, size, thickness);
            }
        }

        /// <summary>
        /// Frees the batch created in LoadContent; Draw must not run after this.
        /// </summary>
        protected override void UnloadContent()
        {
            spriteBatch.Dispose();
        }

        /// <summary>
        /// Works as in the cancel button: pressed gives the top and left edges the colours the
        /// bottom and right edges have when unpressed, and the reverse.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            colorSpeakerbtnR1 = pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
            colorSpeakerbtnR2 = pressed ? new Color(0, 0, 0) : new Color(241, 239, 226);
            colorSpeakerbtnR3 = pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
            colorSpeakerbtnR4 = pressed ? new Color(0, 0, 0) : new Color(241, 239, 226);
            colorSpeakerbtnR5 = pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
            colorSpeakerbtnR6 = pressed ? new Color(241, 239, 226) : new Color(0, 0, 0);
            colorSpeakerbtnR7 = pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
            colorSpeakerbtnR8 = pressed ? new Color(241, 239, 226) : new Color(0, 0, 0);

            // The primitives get new colours only in line mode, where they exist.
            if (!bUseSprite)
            {
                SpeakerbtnR1.Colour = colorSpeakerbtnR1;
                SpeakerbtnR2.Colour = colorSpeakerbtnR2;
                SpeakerbtnR3.Colour = colorSpeakerbtnR3;
                SpeakerbtnR4.Colour = colorSpeakerbtnR4;
                SpeakerbtnR5.Colour = colorSpeakerbtnR5;
                SpeakerbtnR6.Colour = colorSpeakerbtnR6;
                SpeakerbtnR7.Colour = colorSpeakerbtnR7;
                SpeakerbtnR8.Colour = colorSpeakerbtnR8;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Syncs the hit rectangle with positions set through xPosition and yPosition before
            // anything is drawn.
            speakerrect.X = x_start;
            speakerrect.Y = y_start;
            spriteBatch.Begin();
            //Draw White Rectangle
            if (pressed)
            {
                // When pressed, the picture moves one pixel right and down and grows by one pixel,
                // so with x_start 10 and size 24 it covers 12 to 34 rather than 11 to 32.
                spriteBatch.Draw(Speakertexture, new Rectangle(x_start + 2, y_start + 2, (int)size - 1, (int)size - 1), new Color(224, 223, 227));
            }
            else
            {
                // The tint multiplies the texture colours; the picture fills the inner square and
                // leaves one pixel for the outer edge.
                spriteBatch.Draw(Speakertexture, new Rectangle(x_start + 1, y_start + 1, (int)size - 2, (int)size - 2), new Color(224, 223, 227));
            }

            if (bUseSprite)
            {
                //Top Row
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start, y_start, 1, (int)size - 1), colorSpeakerbtnR1);
                // The edge layout matches the cancel button. The inner lines are at offset 1 and
                // size − 1, the outer lines at offset 0 and size, so the bottom and right outer
                // lines fall just outside rect.
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start + 1, y_start, 1, (int)size - 2), colorSpeakerbtnR2);
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start, y_start, (int)size, 1), colorSpeakerbtnR3);
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start + 1, y_start + 1, (int)size, 1), colorSpeakerbtnR4);
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start + 1, y_start + (int)size - 1, (int)size, 1), colorSpeakerbtnR5);
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start, y_start + (int)size, (int)size + 1, 1), colorSpeakerbtnR6);
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start + (int)size - 1, y_start + 1, 1, (int)size - 1), colorSpeakerbtnR7);
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start + (int)size, y_start, 1, (int)size), colorSpeakerbtnR8);
            } else {
                // Line mode renders only the eight edge primitives; no picture-specific shape is
                // built for it.
                RenderSpkbtn();
            }
            spriteBatch.End();
        }
        /// <summary>
        /// The parameters hide the fields of the same name, so every coordinate here comes from the
        /// values passed in. Those are taken when content loads.
        /// </summary>
        private void PaintLabelSpeaker(int x_start, int y_start, float ba, float thickness)
        {
            Speakerbtn = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            SpeakerbtnR1 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            SpeakerbtnR2 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            SpeakerbtnR3 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            SpeakerbtnR4 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            SpeakerbtnR5 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            SpeakerbtnR6 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            SpeakerbtnR7 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            SpeakerbtnR8 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);

            // The corner values are stored but not read in this method; the lines below recompute
            // each coordinate from x_start, y_start and ba.
            i1 = x_start;
            j1 = y_start;
            i2 = x_start + (int)ba;
            j2 = y_start + (int)ba;

            //Create Buttonrectangle
            Speakerbtn.CreateSquare(new Vector2(x_start, y_start), new Vector2(x_start + (int)ba, y_start + (int)ba));
            Speakerbtn.Depth = 1.0f;
            // Triangulates the square's fill using counter-clockwise winding, as the cancel button
            // does.
            Speakerbtn.CalculateFillInShape(Triangulator.WindingOrder.CounterClockwise);
            Speakerbtn.Colour = new Color(224, 223, 227);

            //Buttonedge: create the top two rectangles first, start at the top left and rotate clock wise
            SpeakerbtnR1.AddVector(new Vector2(x_start, y_start));
            // The left outer line ends at ba − 1, and the left inner line at ba − 2, so with
            // y_start 10 and ba 24 they end at 33 and 32.
            SpeakerbtnR1.AddVector(new Vector2(x_start, y_start + (int)ba - 1));
            SpeakerbtnR1.Colour = pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
            SpeakerbtnR2.AddVector(new Vector2(x_start + 1, y_start));
            SpeakerbtnR2.AddVector(new Vector2(x_start + 1, y_start + (int)ba - 2));
            SpeakerbtnR2.Colour = pressed ? new Color(0, 0, 0) : new Color(241, 239, 226);

            SpeakerbtnR3.AddVector(new Vector2(x_start, y_start));
            SpeakerbtnR3.AddVector(new Vector2(x_start + (int)ba, y_start));
            SpeakerbtnR3.Colour = pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
            SpeakerbtnR4.AddVector(new Vector2(x_start + 1, y_start + 1));
            SpeakerbtnR4.AddVector(new Vector2(x_start + (int)ba, y_start + 1));
            SpeakerbtnR4.Colour = pressed ? new Color(0, 0, 0) : new Color(241, 239, 226);

            SpeakerbtnR5.AddVector(new Vector2(x_start + 1, y_start + (int)ba - 1));
            SpeakerbtnR5.AddVector(new Vector2(x_start + (int)ba, y_start + (int)ba - 1));
            SpeakerbtnR5.Colour = pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
            SpeakerbtnR6.AddVector(new Vector2(x_start, y_start + (int)ba));
            // In line mode the bottom outer line ends at x_start + ba, while the texture version
            // in Draw stretches it one pixel further.
            SpeakerbtnR6.AddVector(new Vector2(x_start + (int)ba, y_start + (int)ba));
            SpeakerbtnR6.Colour = pressed ? new Color(241, 239, 226) : new Color(0, 0, 0);

            SpeakerbtnR7.AddVector(new Vector2(x_start + (int)ba - 1, y_start + 1));
            SpeakerbtnR7.AddVector(new Vector2(x_start + (int)ba - 1, y_start + (int)ba - 1));
            SpeakerbtnR7.Colour = pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
            SpeakerbtnR8.AddVector(new Vector2(x_start + (int)ba, y_start));
            SpeakerbtnR8.AddVector(new Vector2(x_start + (int)ba, y_start + (int)ba));
            SpeakerbtnR8.Colour = pressed ? new Color(241, 239, 226) : new Color(0, 0, 0);
        }

        /// <summary>
        /// Renders the eight edge lines in the order they were built.
        /// </summary>
        private void RenderSpkbtn()
        {
            SpeakerbtnR1.RenderOutline();
            SpeakerbtnR2.RenderOutline();
            SpeakerbtnR3.RenderOutline();
            SpeakerbtnR4.RenderOutline();
            SpeakerbtnR5.RenderOutline();
            SpeakerbtnR6.RenderOutline();
            SpeakerbtnR7.RenderOutline();
            SpeakerbtnR8.RenderOutline();

        }
    }
}
