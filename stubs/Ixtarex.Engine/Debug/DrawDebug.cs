// Stand-in for the Ixtarex engine's debug drawing (not the engine's source): nothing is drawn;
// each request writes one debug log line.
namespace Ixtarex.Engine
{
    public static class DrawDebug
    {
        public static void DrawLine(Vector3 from, Vector3 to, Color color)
        {
            Log.Debug("draw line: " + from + " " + to);
        }

        public static void DrawLine(Line3 line, Color color)
        {
            DrawLine(line.Start, line.End, color);
        }

        public static void DrawCircle(Vector3 center, float radius, Color color)
        {
            Log.Debug("draw circle: " + center + " " + radius);
        }

        public static void DrawAABB(Vector3 min, Vector3 max, Color color)
        {
            Log.Debug("draw box: " + min + " " + max);
        }
    }
}
