// Stand-in for the Ixtarex engine's object scale (not the engine's source): kept for the
// renderer, which draws nothing.
namespace Ixtarex.Engine
{
    public partial class GameObject
    {
        public Vector3 LocalScale { get; set; } = Vector3.One;
    }
}
