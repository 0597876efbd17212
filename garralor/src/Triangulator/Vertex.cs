using Microsoft.Xna.Framework;

namespace Triangulator
{
    /// <summary>
    /// A point of a shape and its index in the shape's list of points.
    /// </summary>
    public struct Vertex
    {
        public readonly Vector2 Position;
        public readonly int Index;

        public Vertex(Vector2 position, int index)
        {
            Position = position;
            Index = index;
        }
    }

    public enum WindingOrder
    {
        Clockwise,
        CounterClockwise
    }
}
