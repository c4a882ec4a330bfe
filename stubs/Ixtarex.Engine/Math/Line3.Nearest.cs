// Stand-in for the Ixtarex engine's Line3 (not the engine's source): nearest-point queries.
namespace Ixtarex.Engine
{
    public static class Line3Nearest
    {
        /// <summary>The point of the segment nearest to point.</summary>
        public static Vector3 NearestPoint(this Line3 line, Vector3 point)
        {
            var d = line.End - line.Start;
            if (d.LengthSq <= 0)
                return line.Start;
            var t = GameMath.Clamp(Vector3.Dot(point - line.Start, d) / d.LengthSq, 0f, 1f);
            return line.Start + d * t;
        }

        /// <summary>
        /// The point of this line (taken as unbounded) nearest to the other line: where they cross
        /// when they do; the start when they are parallel.
        /// </summary>
        public static Vector3 NearestPointToLine(this Line3 line, Line3 other)
        {
            var d1 = line.End - line.Start;
            var d2 = other.End - other.Start;
            var w = line.Start - other.Start;
            float a = d1.Dot(d1), b = d1.Dot(d2), c = d2.Dot(d2), d = d1.Dot(w), e = d2.Dot(w);
            var denominator = a * c - b * b;
            if (System.Math.Abs(denominator) < 1e-9f)
                return line.Start;
            return line.Start + d1 * ((b * e - c * d) / denominator);
        }
    }
}
