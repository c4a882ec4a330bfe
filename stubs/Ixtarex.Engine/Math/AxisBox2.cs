// Stand-in for the Ixtarex engine's AxisBox2 (not the engine's source): an axis-aligned rectangle.
namespace Ixtarex.Engine
{
    public struct AxisBox2
    {
        public Vector2 Min;
        public Vector2 Max;

        public static AxisBox2 FromPoints(Vector2 a, Vector2 b)
        {
            return new AxisBox2 { Min = new Vector2(System.Math.Min(a.X, b.X), System.Math.Min(a.Y, b.Y)), Max = new Vector2(System.Math.Max(a.X, b.X), System.Math.Max(a.Y, b.Y)) };
        }

        /// <summary>The point itself when inside the rectangle, else the nearest point of its edge.</summary>
        public Vector2 PointOnRect(Vector2 point)
        {
            return new Vector2(GameMath.Clamp(point.X, Min.X, Max.X), GameMath.Clamp(point.Y, Min.Y, Max.Y));
        }
    }
}
