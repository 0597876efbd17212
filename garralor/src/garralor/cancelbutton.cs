/*
 * Draws a square button with a bevelled edge and a black X, in one of two ways chosen by the
 * bUseSprite flag. With the flag false, as it is initialised, LoadContent builds edge and cross
 * line primitives once, and Draw renders them. With it true, Draw paints the same edges and two
 * rotated strips straight from a texture. Update has to run after LoadContent, because it writes
 * new edge colours into those primitives on every frame. The write-only Pressed flag swaps the
 * light and dark edge colours.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace garralor
{
    public class CancelButton : DrawableGameComponent
    {
        /// <summary>
        /// Created in LoadContent and handed to every primitive, so Draw and the primitives share
        /// one batch and one Begin/End pair.
        /// </summary>
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Top-left corner and side length in pixels, fixed by the constructor; every edge, fill
        /// and cross position is derived from these.
        /// </summary>
        private int x_start;
        private int y_start;
        private float size;
        private float thickness;
        private Rectangle cancelrect;

        /// <summary>
        /// Returns a copy of the bounds struct built once in the constructor, so changing it at the
        /// caller does not move the button.
        /// </summary>
        public Rectangle rect
        {
            get { return cancelrect; }
        }

        private Texture2D Hintergrundtexture;

        /// <summary>
        /// Read by Update on every frame; setting it changes the look only from the next Update
        /// onwards.
        /// </summary>
        private bool pressed;
        private BasicPrimitiveRendering.BasicPrimitives Cancelbtn;
        /// <summary>
        /// R1 to R8 are the two-pixel bevel: an outer and an inner line on the left, top, bottom
        /// and right sides, in that order.
        /// </summary>
        private BasicPrimitiveRendering.BasicPrimitives CancelbtnR1, CancelbtnR2, CancelbtnR3, CancelbtnR4, CancelbtnR5,
            CancelbtnR6, CancelbtnR7, CancelbtnR8;
        private BasicPrimitiveRendering.BasicPrimitives CancelbtnC1, CancelbtnC2;

        private Color colorCancelbtnR1, colorCancelbtnR2, colorCancelbtnR3, colorCancelbtnR4, colorCancelbtnR5, colorCancelbtnR6,
            colorCancelbtnR7, colorCancelbtnR8;

        private int i1, j1, i2, j2;

        /// <summary>
        /// Chooses between texture drawing in Draw (true) and primitives built in LoadContent
        /// (false); LoadContent, Update and Draw all branch on it.
        /// </summary>
        private bool bUseSprite = false;

        public bool Pressed
        {
            set { pressed = value; }
        }

        public CancelButton(Game game, int ia, int ja, float ba, float thickness = 2f)
            : base(game)
        {
            x_start = ia;
            y_start = ja;
            size = ba;
            this.thickness = thickness;

            // The float size is truncated, so a size of 20.7 gives a 20 by 20 rectangle.
            cancelrect = new Rectangle(x_start, y_start, (int)size, (int)size);

        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Loads the texture that serves as the fill and as every line in sprite mode; the
        /// primitives are built here, once the batch exists.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            Hintergrundtexture = Game.Content.Load<Texture2D>(".\\Hintergrundrect");
            
            if (!bUseSprite)
            {
                PaintLabelCancel(x_start, y_start, size, thickness);
            }
        }

        protected override void UnloadContent()
        {

        }

        /// <summary>
        /// Recomputes all eight edge colours on every frame from pressed; the primitives get them
        /// only when bUseSprite is false.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Pressed swaps the colour pairs: the top and left edges (R1 to R4) take the colours
            // that the bottom and right edges (R5 to R8) use when unpressed, and the reverse.
            colorCancelbtnR1 = pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
            colorCancelbtnR2 = pressed ? new Color(0, 0, 0) : new Color(241, 239, 226);
            colorCancelbtnR3 = pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
            colorCancelbtnR4 = pressed ? new Color(0, 0, 0) : new Color(241, 239, 226);
            colorCancelbtnR5 = pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
            colorCancelbtnR6 = pressed ? new Color(241, 239, 226) : new Color(0, 0, 0);
            colorCancelbtnR7 = pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
            colorCancelbtnR8 = pressed ? new Color(241, 239, 226) : new Color(0, 0, 0);

            if (!bUseSprite)
            {
                CancelbtnR1.Colour = colorCancelbtnR1;
                CancelbtnR2.Colour = colorCancelbtnR2;
                CancelbtnR3.Colour = colorCancelbtnR3;
                CancelbtnR4.Colour = colorCancelbtnR4;
                CancelbtnR5.Colour = colorCancelbtnR5;
                CancelbtnR6.Colour = colorCancelbtnR6;
                CancelbtnR7.Colour = colorCancelbtnR7;
                CancelbtnR8.Colour = colorCancelbtnR8;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the fill first and then the edges and cross; the default Begin draws in call
        /// order, so later draws cover the fill.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            //Draw White Rectangle
            spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start + 1, y_start + 1, (int)size - 2, (int)size - 2), new Color(224, 223, 227));

            if (bUseSprite)
            {
                // The diagonal length matches the fill width, which is the size less one pixel on
                // each side.
                float length = size - 2;
                // A strip of length L rotated by 45 degrees spans L/√2 on each axis, and this
                // offset, L(√2−1)/(2√2), centres that span in the fill. For size 20, L is 18, and
                // the offset is (18 − 12.73)/2, about 2.64.
                float tOffset = (float)((length * (Math.Sqrt(2) - 1)) / (Math.Sqrt(2) * 2));
                // The rotation is in radians, about π/4. The source rectangle takes a strip of the
                // texture, thickness pixels tall, and draws it at scale 1 from the top-left inset.
                spriteBatch.Draw(Hintergrundtexture,
                    new Vector2(x_start + 1 + tOffset, y_start + 1 + tOffset),
                    new Rectangle(0, 0, (int)(length - thickness / 2), (int)thickness),
                    Color.Black,
                    0.7854f,
                    Vector2.Zero,
                    1.0f,
                    SpriteEffects.None,
                    1.0f);
                // Starts at the top-right inset and turns by about 3π/4 radians, so it runs down
                // to the left and crosses the first strip.
                spriteBatch.Draw(Hintergrundtexture,
                   new Vector2(x_start + 1 + length - tOffset, y_start + 1 + tOffset),
                   new Rectangle(0, 0, (int)(size - 2 - thickness / 2), (int)thickness),
                   Color.Black,
                   2.3562f,
                   Vector2.Zero,
                   1.0f,
                   SpriteEffects.FlipVertically,
                   1.0f);
                //Top Row
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start, y_start, 1, (int)size - 1), colorCancelbtnR1);
                // The edge lines are one pixel wide and go around the square. With x_start at 10
                // and a size of 20, the fill covers 11 to 28, the inner lines lie at 11 and 29,
                // and the outer lines at 10 and 30.
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start + 1, y_start, 1, (int)size - 2), colorCancelbtnR2);
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start, y_start, (int)size, 1), colorCancelbtnR3);
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start + 1, y_start + 1, (int)size, 1), colorCancelbtnR4);
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start + 1, y_start + (int)size - 1, (int)size, 1), colorCancelbtnR5);
                // The bottom and right outer lines lie at y_start + size and x_start + size, one
                // pixel outside the rect bounds.
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start, y_start + (int)size, (int)size + 1, 1), colorCancelbtnR6);
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start + (int)size - 1, y_start + 1, 1, (int)size - 1), colorCancelbtnR7);
                spriteBatch.Draw(Hintergrundtexture, new Rectangle(x_start + (int)size, y_start, 1, (int)size), colorCancelbtnR8);
            }
            else
            {
                // The primitives were built with this spriteBatch, so they render inside the
                // Begin/End pair that Draw opens.
                RenderCancelbtn();
            }
            spriteBatch.End();
        }
        /// <summary>
        /// Builds all the primitives from corner (ia, ja) and side ba, and must run after
        /// spriteBatch exists. The edges get their first colours from the current pressed value.
        /// </summary>
        private void PaintLabelCancel(int ia, int ja, float ba, float thickness)
        {
            Cancelbtn = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            CancelbtnR1 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            CancelbtnR2 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            CancelbtnR3 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            CancelbtnR4 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            CancelbtnR5 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            CancelbtnR6 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            CancelbtnR7 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            CancelbtnR8 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            CancelbtnC1 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            CancelbtnC2 = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);

            i1 = ia;
            j1 = ja;
            // Corner coordinates truncate ba, as the constructor does; with ia 10 and ba 20, i2 is
            // 30.
            i2 = ia + (int)ba;
            j2 = ja + (int)ba;

            //Create Buttonrectangle
            Cancelbtn.CreateSquare(new Vector2(i1, j1), new Vector2(i2, j2));
            Cancelbtn.Depth = 1.0f;
            // Triangulates the square's fill using counter-clockwise winding.
            Cancelbtn.CalculateFillInShape(Triangulator.WindingOrder.CounterClockwise);
            Cancelbtn.Colour = new Color(224, 223, 227);

            //Buttonedge: create the top two rectangles first, start at the top left and rotate clock wise
            CancelbtnR1.AddVector(new Vector2(i1, j1));
            CancelbtnR1.AddVector(new Vector2(i1, j2 - 1));
            CancelbtnR1.Colour = pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
            CancelbtnR2.AddVector(new Vector2(i1 + 1, j1));
            CancelbtnR2.AddVector(new Vector2(i1 + 1, j2 - 2));
            CancelbtnR2.Colour = pressed ? new Color(0, 0, 0) : new Color(241, 239, 226);

            CancelbtnR3.AddVector(new Vector2(i1, j1));
            CancelbtnR3.AddVector(new Vector2(i2, j1));
            CancelbtnR3.Colour = pressed ? new Color(157, 157, 161) : new Color(255, 255, 255);
            CancelbtnR4.AddVector(new Vector2(i1 + 1, j1 + 1));
            CancelbtnR4.AddVector(new Vector2(i2, j1 + 1));
            CancelbtnR4.Colour = pressed ? new Color(0, 0, 0) : new Color(241, 239, 226);

            CancelbtnR5.AddVector(new Vector2(i1 + 1, j2 - 1));
            CancelbtnR5.AddVector(new Vector2(i2, j2 - 1));
            CancelbtnR5.Colour = pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
            CancelbtnR6.AddVector(new Vector2(i1, j2));
            CancelbtnR6.AddVector(new Vector2(i2 + 1, j2));
            CancelbtnR6.Colour = pressed ? new Color(241, 239, 226) : new Color(0, 0, 0);

            CancelbtnR7.AddVector(new Vector2(i2 - 1, j1 + 1));
            CancelbtnR7.AddVector(new Vector2(i2 - 1, j2 - 1));
            CancelbtnR7.Colour = pressed ? new Color(255, 255, 255) : new Color(157, 157, 161);
            CancelbtnR8.AddVector(new Vector2(i2, j1));
            CancelbtnR8.AddVector(new Vector2(i2, j2));
            CancelbtnR8.Colour = pressed ? new Color(241, 239, 226) : new Color(0, 0, 0);

            //Lines cross
            CancelbtnC1.CreateLine(new Vector2(i1 + 5, j1 + 5), new Vector2(i2 - 5, j2 - 5));
            // The cross lines are inset 5 pixels from each corner, so with i1 10 and i2 30 they
            // run from (15,15) to (25,25) and from (15,25) to (25,15).
            CancelbtnC1.Thickness = thickness;
            CancelbtnC1.Colour = Color.Black;
            CancelbtnC2.CreateLine(new Vector2(i1 + 5, j2 - 5), new Vector2(i2 - 5, j1 + 5));
            CancelbtnC2.Thickness = thickness;
            CancelbtnC2.Colour = Color.Black;
        }

        /// <summary>
        /// Draws the eight edge lines before the two cross lines, so the cross is drawn last.
        /// </summary>
        private void RenderCancelbtn()
        {
            CancelbtnR1.RenderOutline();
            CancelbtnR2.RenderOutline();
            CancelbtnR3.RenderOutline();
            CancelbtnR4.RenderOutline();
            CancelbtnR5.RenderOutline();
            CancelbtnR6.RenderOutline();
            CancelbtnR7.RenderOutline();
            CancelbtnR8.RenderOutline();
            CancelbtnC1.RenderOutline();
            CancelbtnC2.RenderOutline();

        }
    }
}
