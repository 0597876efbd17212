// Stand-in for the BasicPrimitiveRendering library, which no package registry serves: only the
// members garralor's components call. Lines are drawn as stretched one-pixel sprites into the
// SpriteBatch the caller has already begun.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Triangulator;

namespace BasicPrimitiveRendering
{
    public class BasicPrimitives
    {
        private static Texture2D pixel;
        private readonly SpriteBatch spriteBatch;
        private readonly List<Vector2> vectors = new List<Vector2>();
        private readonly List<Vertex[]> fill = new List<Vertex[]>();
        private float dots;

        public Color Colour { get; set; }
        public float Thickness { get; set; }
        public float Depth { get; set; }

        public BasicPrimitives(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch)
        {
            this.spriteBatch = spriteBatch;
            Colour = Color.White;
            Thickness = 1f;
            if (pixel == null || pixel.IsDisposed || pixel.GraphicsDevice != graphicsDevice)
            {
                pixel = new Texture2D(graphicsDevice, 1, 1);
                pixel.SetData(new[] { Color.White });
            }
        }

        public void AddVector(Vector2 vector)
        {
            vectors.Add(vector);
        }

        public void CreateLine(Vector2 start, Vector2 end)
        {
            vectors.Clear();
            vectors.Add(start);
            vectors.Add(end);
        }

        public void CreateSquare(Vector2 topLeft, Vector2 bottomRight)
        {
            vectors.Clear();
            vectors.Add(topLeft);
            vectors.Add(new Vector2(bottomRight.X, topLeft.Y));
            vectors.Add(bottomRight);
            vectors.Add(new Vector2(topLeft.X, bottomRight.Y));
            vectors.Add(topLeft);
        }

        /// <summary>
        /// Each segment is drawn as this many dots, evenly spaced from its start.
        /// </summary>
        public void SetDottedLines(float count)
        {
            dots = count;
        }

        /// <summary>
        /// Splits the (convex) shape into a fan of triangles in the given winding order.
        /// </summary>
        public void CalculateFillInShape(WindingOrder order)
        {
            fill.Clear();
            for (int i = 1; i + 1 < vectors.Count; i++)
            {
                Vertex a = new Vertex(vectors[0], 0), b = new Vertex(vectors[i], i), c = new Vertex(vectors[i + 1], i + 1);
                fill.Add(order == WindingOrder.Clockwise ? new[] { a, b, c } : new[] { a, c, b });
            }
        }

        /// <summary>
        /// The open polyline through the points in the order added. An axis-parallel segment
        /// covers the strip from its upper or left end, Thickness pixels to the right or down.
        /// </summary>
        public void RenderOutline()
        {
            for (int i = 1; i < vectors.Count; i++)
            {
                Vector2 a = vectors[i - 1], b = vectors[i];
                if (dots >= 1f)
                {
                    int n = (int)dots;
                    for (int d = 0; d < n; d++)
                    {
                        Vector2 p = a + (b - a) * d / n;
                        spriteBatch.Draw(pixel, new Rectangle((int)p.X, (int)p.Y, (int)Math.Max(1f, Thickness), (int)Math.Max(1f, Thickness)), null, Colour, 0f, Vector2.Zero, SpriteEffects.None, Depth);
                    }
                }
                else if (a.Y == b.Y || a.X == b.X)
                {
                    int x = (int)Math.Min(a.X, b.X), y = (int)Math.Min(a.Y, b.Y);
                    int w = a.Y == b.Y ? (int)Math.Abs(b.X - a.X) : (int)Math.Max(1f, Thickness);
                    int h = a.Y == b.Y ? (int)Math.Max(1f, Thickness) : (int)Math.Abs(b.Y - a.Y);
                    spriteBatch.Draw(pixel, new Rectangle(x, y, w, h), null, Colour, 0f, Vector2.Zero, SpriteEffects.None, Depth);
                }
                else
                {
                    float angle = (float)Math.Atan2(b.Y - a.Y, b.X - a.X);
                    spriteBatch.Draw(pixel, a, null, Colour, angle, new Vector2(0f, 0.5f), new Vector2(Vector2.Distance(a, b), Thickness), SpriteEffects.None, Depth);
                }
            }
        }
    }
}
