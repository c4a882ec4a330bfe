// Stand-in for the Ixtarex engine's Ray3 (not the engine's source): a half-line from Origin along
// Direction.
namespace Ixtarex.Engine
{
    public struct Ray3
    {
        public Vector3 Origin;
        public Vector3 Direction;

        public Ray3(Vector3 origin, Vector3 direction)
        {
            Origin = origin;
            Direction = direction;
        }

        public static Ray3 FromPointDirection(Vector3 origin, Vector3 direction)
        {
            return new Ray3(origin, direction);
        }

        public Vector3 GetPoint(float distance)
        {
            return Origin + Direction * distance;
        }
    }
}
