/*
 * Geometry helpers for a triangulator: a triangle type that answers point-in-triangle queries by
 * even-odd ray crossing, and a line segment type that finds where two segments cross using their
 * parametric form. IntersectsWithRay reuses FindIntersection by turning the ray into a long finite
 * segment.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Triangulator
{
    /// <summary>
    /// Represents a triangle made up of 3 vertices
    /// </summary>
    internal struct Triangle
    {
        /// <summary>
        /// Vertex order matters: Equals and GetHashCode compare A, B and C position by position, so
        /// the same three vertices in another order count as a different triangle.
        /// </summary>
        public readonly Vertex A;
        public readonly Vertex B;
        public readonly Vertex C;

        public Triangle(Vertex a, Vertex b, Vertex c)
        {
            A = a;
            B = b;
            C = c;
        }

        /// <summary>
        /// Checkes to see if a point is within the draw area of the triangle
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool ContainsPoint(Vertex point)
        {
            // A point equal to a vertex counts as inside at once. Otherwise each edge crossed by a
            // horizontal ray running left from the point flips ret, and an odd count means inside.
            // Example with A(0,0), B(4,0), C(0,4) and point (1,1): edge CA crosses at x=0, edge AB
            // is skipped as flat, and edge BC crosses at x=3, which is not left of 1, so one flip
            // gives true.
            if (point.Equals(A) || point.Equals(B) || point.Equals(C))
                return true;

            var ret = false;
            if (checkPointToSegment(C, A, point))
                ret = !ret;
            if (checkPointToSegment(A, B, point))
                ret = !ret;
            if (checkPointToSegment(B, C, point))
                ret = !ret;
            return ret;
        }

        public static bool ContainsPoint(Vertex a, Vertex b, Vertex c, Vertex point)
        {
            return new Triangle(a, b, c).ContainsPoint(point);
        }

        /// <summary>
        /// True when the edge straddles the point's Y and meets that horizontal line left of the
        /// point. One end must be strictly below and the other at or above, so a vertex shared by
        /// two edges is counted once and a horizontal edge never reaches the division, keeping its
        /// divisor non-zero.
        /// </summary>
        private static bool checkPointToSegment(Vertex sA, Vertex sB, Vertex point)
        {
            if ((sA.Position.Y < point.Position.Y && sB.Position.Y >= point.Position.Y) ||
                (sB.Position.Y < point.Position.Y && sA.Position.Y >= point.Position.Y))
            {
                var x = sA.Position.X + (point.Position.Y - sA.Position.Y) / (sB.Position.Y - sA.Position.Y) * (sB.Position.X - sA.Position.X);
                if (x < point.Position.X)
                {
                    return true;
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj.GetType() != typeof(Triangle))
                return false;
            return Equals((Triangle)obj);
        }

        public bool Equals(Triangle obj)
        {
            return obj.A.Equals(A) && obj.B.Equals(B) && obj.C.Equals(C);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = A.GetHashCode();
                result = (result * 397) ^ B.GetHashCode();
                result = (result * 397) ^ C.GetHashCode();
                return result;
            }
        }

    }

    /// <summary>
    /// Represents a linesegment made up of 2 Vertices
    /// </summary>
    internal struct LineSegment
    {
        /// <summary>
        /// The first point on the line segment
        /// </summary>
        public Vertex A;

        /// <summary>
        /// The second point on the line segment
        /// </summary>
        public Vertex B;

        public LineSegment(Vertex a, Vertex b)
        {
            A = a;
            B = b;
        }

        public float? IntersectsWithRay(Vector2 origin, Vector2 direction)
        {
            // Makes the ray long enough to reach this segment: twice the larger X offset from
            // origin to either end. Example: ends at X 10 and 4 with origin X 0 give dist 20. The
            // result is the distance from origin to the crossing, or null when they don't meet.
            float dist = MathHelper.Max(A.Position.X - origin.X, B.Position.X - origin.X) * 2f;

            var otherSemgnent = new LineSegment(new Vertex(origin, 0), new Vertex(origin + direction * dist, 0));

            var intersect = FindIntersection(this, otherSemgnent);
            return intersect == null ? (float?)null : Vector2.Distance(origin, intersect.Value);
        }

        /// <summary>
        /// Finds the intersection point of two LineSegments
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns>null if they don't intersect else returns their point of intersection</returns>
        public static Vector2? FindIntersection(LineSegment a, LineSegment b)
        {
            float x1 = a.A.Position.X, y1 = a.A.Position.Y, x2 = a.B.Position.X, y2 = a.B.Position.Y,
                  x3 = b.A.Position.X, y3 = b.A.Position.Y, x4 = b.B.Position.X, y4 = b.B.Position.Y;

            // ua and ub are the fractions along a and b where their lines meet, and both must lie
            // in [0,1] for the segments themselves to touch. Example: a (0,0)-(2,2) and b
            // (0,2)-(2,0) give denom -8 and ua = ub = 0.5, so the result is (1,1).
            float denom = ((y4 - y3) * (x2 - x1) - (x4 - x3) * (y2 - y1));
            float ua = ((x4 - x3) * (y1 - y3) - (y4 - y3) * (x1 - x3)) / denom;
            float ub = ((x2 - x1) * (y1 - y3) - (y2 - y1) * (x1 - x3)) / denom;

            if (MathHelper.Clamp(ua, 0, 1) != ua || MathHelper.Clamp(ub, 0, 1) != ub)
                return null;

            return a.A.Position + (a.B.Position - a.A.Position) * ua;
        }
    }
}
