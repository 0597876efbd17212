/*
 * Draws a row of seven letter shapes at a fixed screen position as a drawable game component,
 * either from one texture or as outlines built from polyline primitives. The constructor stores
 * position, colour, scale and stroke thickness along with unscaled letter metrics. LoadContent
 * then creates the SpriteBatch and, in outline mode, PaintZennonor turns those metrics into point
 * lists on twenty-one primitives. Most letters are an outer outline plus an inner one inset by the
 * stroke distance, and a running x coordinate steps from letter to letter. Draw opens one batch
 * per frame and either draws the scaled texture or has RenderZennoNor trace every primitive, while
 * Update changes nothing, so the geometry stays fixed once content is loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace garralor
{
    public class Zennonor : Microsoft.Xna.Framework.DrawableGameComponent
    {
	    SpriteBatch spriteBatch;
        Texture2D GarralorTexture;
		/// <summary>
		/// Top-left corner of the first letter in screen pixels. Every letter is placed relative to
		/// it.
		/// </summary>
		int										x_start, y_start;
		/// <summary>
		/// Unscaled metrics. PaintZennonor scales copies of them, so these fields keep their scale
		/// 1 values.
		/// </summary>
		float					b_breite, b_hoehe, l_abstand, b_abstand, serif, scale, l_dicke;
		Color					colour;
		/// <summary>
		/// LoadContent and Draw both branch on this flag, so it must hold the same value across
		/// both calls. The primitives exist only when it is false, and the texture is loaded only
		/// when it is true.
		/// </summary>
		bool					bUseSprite = false;


        /// <summary>
        /// The scale parameter multiplies every metric. The thickness parameter sets the stroke
        /// width and also widens the inset and gap by thickness minus 1.
        /// </summary>
        public Zennonor(Game game, int ia, int ja, Color colour, float scale = 1.0f, float thickness = 1.0f)
            : base(game)
        {
            x_start = ia;
            y_start = ja;
            // Base layout at scale 1: letter width 16, height 28, inner stroke inset 2, letter gap
            // 3, serif length 7. PaintZennonor derives all outline geometry from these.
            b_breite = 16;
            b_hoehe = 28;
            l_abstand = 2;
            b_abstand = 3;
            serif = 7;
            this.colour = colour;
            this.scale = scale;
            this.l_dicke = thickness;

        }


        /// <summary>
        /// The base DrawableGameComponent.Initialize is what triggers LoadContent, where the
        /// drawing state is built.
        /// </summary>
        public override void Initialize()
        {


            base.Initialize();
        }

        protected override void LoadContent()
        {
            // This must be created before PaintZennonor, because each primitive is handed this
            // spriteBatch when it is constructed.
            spriteBatch = new SpriteBatch(base.Game.GraphicsDevice);
            if (bUseSprite)
                GarralorTexture = Game.Content.Load<Texture2D>("garralor");
            else
                PaintZennonor(x_start, y_start, b_breite, b_hoehe, l_abstand, b_abstand, serif, colour, scale, l_dicke);
        }

        protected override void UnloadContent()
        {

        }
        /// <summary>
        /// Nothing moves, so there is no per-frame state to update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // One Begin/End pair wraps both modes. The primitives receive this spriteBatch in
            // PaintZennonor, so RenderZennoNor runs inside this batch.
            spriteBatch.Begin();

            if (bUseSprite)
            {
                // This stretches the texture to the unscaled row width of seven letters and six
                // gaps, 7*16 + 6*3 = 130, times scale. For example, a 260 pixel wide texture at
                // scale 1 gets scale2 = 0.5.
                float scale2 = scale * (7 * b_breite + 6 * b_abstand) / GarralorTexture.Width;
                // The source rectangle is the whole texture, and with a zero origin its top-left
                // lands on x_start, y_start, tinted by colour.
                spriteBatch.Draw(GarralorTexture, new Vector2(x_start, y_start), new Rectangle(0, 0, GarralorTexture.Width,
                   GarralorTexture.Height), colour, 0, Vector2.Zero, scale2, SpriteEffects.None, 0);
            }
            else
            {
                RenderZennoNor();
            }
            spriteBatch.End();
        }


        /// <summary>
        /// One polyline per field, grouped by letter. They are filled once in PaintZennonor and
        /// traced every frame by RenderZennoNor.
        /// </summary>
        BasicPrimitiveRendering.BasicPrimitives C1, C2;
        BasicPrimitiveRendering.BasicPrimitives O1, O2;
        BasicPrimitiveRendering.BasicPrimitives G1, G2;
        BasicPrimitiveRendering.BasicPrimitives P1, P2, P3, P4;
        BasicPrimitiveRendering.BasicPrimitives A1, A2, A3;
        BasicPrimitiveRendering.BasicPrimitives C3, C4;
        BasicPrimitiveRendering.BasicPrimitives K1, K2, K3, K4, K5, K6;
        /// <summary>
        /// The parameter ba is the letter width, h the height, d the inner inset, z the letter gap
        /// and a the serif length. All are scaled here, so the caller passes unscaled values.
        /// </summary>
        void PaintZennonor(int ia, int ja, float ba, float h, float d, float z, float a, Color colour, float scale, float thickness = 1.0f)
        {
            C1 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            C2 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            C3 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            C4 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            O1 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            O2 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            G1 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            G2 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            P1 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            P2 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            P3 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            P4 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            A1 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            A2 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            A3 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            K1 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            K2 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            K3 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            K4 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            K5 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);
            K6 = new BasicPrimitiveRendering.BasicPrimitives(GraphicsDevice, spriteBatch);

            // y stays fixed for the whole row, while x advances to the left edge of each letter in
            // turn.
            int x = ia;
            int y = ja;

            int lspace2, cspace2;
            // ba2 is the current letter width. It is widened for the A and K and narrowed back for
            // the second C.
            float ba2 = ba * scale;
            // The extra thickness beyond 1 is added to the inset and the gap but not to a or h. At
            // scale 1 with thickness 3, d becomes 4 and z becomes 5.
            d = d * scale + (thickness - 1);
            z = z * scale + (thickness - 1);
            a *= scale;
            h *= scale;
            // The half-height line sets the G's crossbar, the P's and A's bowl bottom, and where
            // the K's arms meet the stem.
            float h2 = h * 0.5f;

            //C1
            C1.Colour = colour; C1.Thickness = thickness;
            // This is the outer C, which starts a serif length below the top right, runs around
            // the left side and stops a serif length above the bottom. At scale 1 it leaves a 28 -
            // 2*7 = 14 pixel opening on the right.
            C1.AddVector(new Vector2(x + ba2, y + a));
            C1.AddVector(new Vector2(x + ba2, y));
            C1.AddVector(new Vector2(x, y));
            C1.AddVector(new Vector2(x, y + h));
            C1.AddVector(new Vector2(x + ba2, y + h));
            C1.AddVector(new Vector2(x + ba2, y + h - a));

            //C2
            C2.Colour = colour; C2.Thickness = thickness;
            // The inner C follows the same path, inset by d on the top, left and bottom. Its open
            // ends share the outer C's serif heights.
            C2.AddVector(new Vector2(x + ba2 - d, y + a));
            C2.AddVector(new Vector2(x + ba2 - d, y + d));
            C2.AddVector(new Vector2(x + d, y + d));
            C2.AddVector(new Vector2(x + d, y + h - d));
            C2.AddVector(new Vector2(x + ba2 - d, y + h - d));
            C2.AddVector(new Vector2(x + ba2 - d, y + h - a));

            // O1
            x = x + (int)(ba2 + z);
            // The x step before this block is width plus gap truncated to whole pixels, so at
            // scale 1 the O starts 19 pixels right of the C. The outer point list repeats its
            // first point.
            O1.Colour = colour; O1.Thickness = thickness;
            O1.AddVector(new Vector2(x, y));
            O1.AddVector(new Vector2(x + ba2, y));
            O1.AddVector(new Vector2(x + ba2, y + h));
            O1.AddVector(new Vector2(x, y + h));
            O1.AddVector(new Vector2(x, y));
            // O2
            O2.Colour = colour; O2.Thickness = thickness;
            O2.AddVector(new Vector2(x + d, y + d));
            O2.AddVector(new Vector2(x + ba2 - d, y + d));
            O2.AddVector(new Vector2(x + ba2 - d, y + h - d));
            O2.AddVector(new Vector2(x + d, y + h - d));
            O2.AddVector(new Vector2(x + d, y + d));

            // G1
            x = x + (int)(ba2 + z);
            G1.Colour = colour; G1.Thickness = thickness;
            // This is like the C, except the right side comes back up only to the half-height line
            // and then turns inward by a. At scale 1 the turn reaches x+9, y+14.
            G1.AddVector(new Vector2(x + ba2, y + a));
            G1.AddVector(new Vector2(x + ba2, y));
            G1.AddVector(new Vector2(x, y));
            G1.AddVector(new Vector2(x, y + h));
            G1.AddVector(new Vector2(x + ba2, y + h));
            G1.AddVector(new Vector2(x + ba2, y + h2));
            G1.AddVector(new Vector2(x + ba2 - a, y + h2));
            // G2
            G2.Colour = colour; G2.Thickness = thickness;
            // The inner G's crossbar sits d below the outer one, at y+16 at scale 1.
            G2.AddVector(new Vector2(x + ba2 - d, y + a));
            G2.AddVector(new Vector2(x + ba2 - d, y + d));
            G2.AddVector(new Vector2(x + d, y + d));
            G2.AddVector(new Vector2(x + d, y + h - d));
            G2.AddVector(new Vector2(x + ba2 - d, y + h - d));
            G2.AddVector(new Vector2(x + ba2 - d, y + h2 + d));
            G2.AddVector(new Vector2(x + ba2 - a, y + h2 + d));

            // P1
            x = x + (int)(ba2 + z);
            P1.Colour = colour; P1.Thickness = thickness;
            P1.AddVector(new Vector2(x, y));
            // At scale 1, lspace2 is x+3, the inner edge of the stem, and cspace2 is x+1. These
            // are truncated to whole pixels.
            lspace2 = (int)(x + d + d * 0.5f);
            cspace2 = (int)(x + d * 0.5f);
            P1.AddVector(new Vector2(x + ba2, y));
            // The outer path goes across the top, down the right side to half height, back to the
            // stem's inner edge, then down and out by d/2 to make a foot.
            P1.AddVector(new Vector2(x + ba2, y + h2));
            P1.AddVector(new Vector2(lspace2, y + h2));
            P1.AddVector(new Vector2(lspace2, y + h - d));
            P1.AddVector(new Vector2(lspace2 + d * 0.5f, y + h - d));

            // P2
            P2.Colour = colour; P2.Thickness = thickness;
            P2.AddVector(new Vector2(x, y + d));
            P2.AddVector(new Vector2(cspace2, y + d));
            P2.AddVector(new Vector2(cspace2, y + h - d));
            P2.AddVector(new Vector2(x, y + h - d));
            // P3
            P3.Colour = colour; P3.Thickness = thickness;
            // The inner bowl runs from x+3 to x+14 and from y+2 to y+12 at scale 1, and is closed
            // by repeating its first point.
            P3.AddVector(new Vector2(lspace2, y + d));
            P3.AddVector(new Vector2(x + ba2 - d, y + d));
            P3.AddVector(new Vector2(x + ba2 - d, y + h2 - d));
            P3.AddVector(new Vector2(lspace2, y + h2 - d));
            P3.AddVector(new Vector2(lspace2, y + d));
            // P4
            P4.Colour = colour; P4.Thickness = thickness;
            // This bottom edge closes the stem from x to the end of the foot drawn by P1.
            P4.AddVector(new Vector2(x, y + h));
            P4.AddVector(new Vector2(lspace2 + d * 0.5f, y + h));

            // A1
            x = x + (int)(ba2 + z - 1);  // -1, to overlap columns
            // The A is widened by d, giving 18 at scale 1, and after the one pixel overlap it
            // starts at ia+75.
            ba2 = ba2 + d;
            lspace2 = (int)(x + d + d * 0.5f);
            cspace2 = (int)(x + d * 0.5f);
            // At scale 1, rspace2 = x+18-2-1 = x+15, which mirrors lspace2 = x+3 across the
            // widened letter.
            int rspace2 = (int)(x + ba2 - d - d * 0.5f);
            A1.Colour = colour; A1.Thickness = thickness;
            A1.AddVector(new Vector2(x, y + h - d));
            A1.AddVector(new Vector2(cspace2, y + h - d));
            A1.AddVector(new Vector2(cspace2, y));
            A1.AddVector(new Vector2(x + ba2 - d * 0.5f, y));
            A1.AddVector(new Vector2(x + ba2 - d * 0.5f, y + h - d));
            A1.AddVector(new Vector2(x + ba2, y + h - d));
            // A2
            A2.Colour = colour; A2.Thickness = thickness;
            // The closed counter of the A spans x+3 to x+15 and y+2 to y+12 at scale 1.
            A2.AddVector(new Vector2(lspace2, y + d));
            A2.AddVector(new Vector2(rspace2, y + d));
            A2.AddVector(new Vector2(rspace2, y + h2 - d));
            A2.AddVector(new Vector2(lspace2, y + h2 - d));
            A2.AddVector(new Vector2(lspace2, y + d));
            // A3
            A3.Colour = colour; A3.Thickness = thickness;
            // This bottom edge runs out to each leg's inner side and up to half height, which cuts
            // the gap between the two legs.
            A3.AddVector(new Vector2(x, y + h));
            A3.AddVector(new Vector2(lspace2, y + h));
            A3.AddVector(new Vector2(lspace2, y + h2));
            A3.AddVector(new Vector2(rspace2, y + h2));
            A3.AddVector(new Vector2(rspace2, y + h));
            A3.AddVector(new Vector2(x + ba2, y + h));

            // C3
            x = x + (int)(ba2 + z);
            // The step above still used the A's widened width of 18, so this C starts 21 pixels
            // after the A at scale 1. The width then drops back to 16, and the outlines repeat the
            // first C's shape.
            ba2 = ba2 - d;
            C3.Colour = colour; C3.Thickness = thickness;
            C3.AddVector(new Vector2(x + ba2, y + a));
            C3.AddVector(new Vector2(x + ba2, y));
            C3.AddVector(new Vector2(x, y));
            C3.AddVector(new Vector2(x, y + h));
            C3.AddVector(new Vector2(x + ba2, y + h));
            C3.AddVector(new Vector2(x + ba2, y + h - a));
            // C4
            C4.Colour = colour; C4.Thickness = thickness;
            C4.AddVector(new Vector2(x + ba2 - d, y + a));
            C4.AddVector(new Vector2(x + ba2 - d, y + d));
            C4.AddVector(new Vector2(x + d, y + d));
            C4.AddVector(new Vector2(x + d, y + h - d));
            C4.AddVector(new Vector2(x + ba2 - d, y + h - d));
            C4.AddVector(new Vector2(x + ba2 - d, y + h - a));

            // K1
            x = x + (int)(ba2 + z);
            // The K is widened by 1.5*d, to 19 at scale 1. With truncation that puts lspace2 at
            // x+3, rspace2 at x+16 and cspace2s at x+18.
            ba2 = ba2 + d + d * 0.5f;
            lspace2 = (int)(x + d + d * 0.5f);
            cspace2 = (int)(x + d * 0.5f);
            rspace2 = (int)(x + ba2 - d - d * 0.5f);
            int cspace2s = (int)(x + ba2 - d * 0.5f);

            K1.Colour = colour; K1.Thickness = thickness;
            // The stem's outer and inner outlines are four-point lists that do not repeat their
            // first point.
            K1.AddVector(new Vector2(x, y));
            K1.AddVector(new Vector2(lspace2, y));
            K1.AddVector(new Vector2(lspace2, y + h));
            K1.AddVector(new Vector2(x, y + h));
            // K2
            K2.Colour = colour; K2.Thickness = thickness;
            K2.AddVector(new Vector2(x, y + d));
            K2.AddVector(new Vector2(cspace2, y + d));
            K2.AddVector(new Vector2(cspace2, y + h - d));
            K2.AddVector(new Vector2(x, y + h - d));
            // K3
            K3.Colour = colour; K3.Thickness = thickness;
            // These two paths form the lower leg, with K3 and K4 running from half height to the
            // bottom right edge at x+ba2.
            K3.AddVector(new Vector2(lspace2, y + h2));
            K3.AddVector(new Vector2(cspace2s, y + h2));
            K3.AddVector(new Vector2(cspace2s, y + h - d));
            K3.AddVector(new Vector2(x + ba2, y + h - d));
            // K4
            K4.Colour = colour; K4.Thickness = thickness;
            K4.AddVector(new Vector2(rspace2, y + h2));
            K4.AddVector(new Vector2(rspace2, y + h));
            K4.AddVector(new Vector2(x + ba2, y + h));
            // K5
            int plus2 = (int)(x + ba2 * 0.6f);
            K5.Colour = colour; K5.Thickness = thickness;
            K5.AddVector(new Vector2(plus2, y + h2));
            K5.AddVector(new Vector2(plus2, y + d));
            K5.AddVector(new Vector2(x + ba2, y + d));
            // K6
            K6.Colour = colour; K6.Thickness = thickness;
            K6.AddVector(new Vector2(plus2 - d, y + h2));
            K6.AddVector(new Vector2(plus2 - d, y));
            K6.AddVector(new Vector2(x + ba2, y));
        }

        /// <summary>
        /// Only valid after PaintZennonor has filled every primitive. Called between
        /// spriteBatch.Begin and End in Draw.
        /// </summary>
        void RenderZennoNor()
        {
            // Each primitive draws the points PaintZennonor gave it, using the Colour and
            // Thickness set there.
            C1.RenderOutline();
            C2.RenderOutline();

            C3.RenderOutline();
            C4.RenderOutline();

            O1.RenderOutline();
            O2.RenderOutline();

            G1.RenderOutline();
            G2.RenderOutline();

            P1.RenderOutline();
            P2.RenderOutline();
            P3.RenderOutline();
            P4.RenderOutline();

            A1.RenderOutline();
            A2.RenderOutline();
            A3.RenderOutline();

            K1.RenderOutline();
            K2.RenderOutline();
            K3.RenderOutline();
            K4.RenderOutline();
            K5.RenderOutline();
            K6.RenderOutline();
        }
    }
}
