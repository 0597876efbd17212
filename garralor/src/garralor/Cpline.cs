/*
 * Draws one fixed straight line as a MonoGame component. The constructor only stores the end
 * points, colour and thickness. LoadContent turns them into a BasicPrimitives line with its own
 * SpriteBatch, and each Draw renders that line.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace garralor
{
    /// <summary>
    /// A straight line from (x1,y1) to (x2,y2) in one colour and thickness.
    /// </summary>
    public class Cpline : DrawableGameComponent
    {
        private SpriteBatch spriteBatch;
        private BasicPrimitiveRendering.BasicPrimitives line;
        private int x1, y1, x2, y2;
        private Color colour;
        private float thickness;

        public Cpline(Game game, int x1, int y1, int x2, int y2, Color colour, float thickness)
            : base(game)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
            this.colour = colour;
            this.thickness = thickness;
        }

        /// <summary>
        /// The graphics device exists only from here on, so the line is built here, and the
        /// constructor's values stay fixed after that.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            line = new BasicPrimitiveRendering.BasicPrimitives(this.GraphicsDevice, this.spriteBatch);
            line.CreateLine(new Vector2(x1, y1), new Vector2(x2, y2));
            line.Thickness = thickness;
            line.Colour = colour;
        }

        public override void Draw(GameTime gameTime)
        {
            // RenderOutline draws into a batch that must already be begun, so it sits between
            // Begin and End.
            spriteBatch.Begin();
            line.RenderOutline();
            spriteBatch.End();
        }
    }
}
