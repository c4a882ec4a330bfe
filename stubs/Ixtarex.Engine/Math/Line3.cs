// Stand-in for the Ixtarex engine's Line3 (not the engine's source): a segment from Start to End.
namespace Ixtarex.Engine
{
    public struct Line3
    {
        public Vector3 Start;
        public Vector3 End;

        public Line3(Vector3 start, Vector3 end)
        {
            Start = start;
            End = end;
        }

        public Vector3 Direction { get { return (End - Start).GetNormalized(); } }
        public float Length { get { return (End - Start).Length; } }
    }
}
