/*
 * Declares a settable position, a tracked game object, and a read-only change flag.
 */
using Ixtarex.Engine.Math;

namespace Ixtarex.Engine
{
    public interface ISamplePosition
    {
        GameObject TrackedGameObject { get; set; }
        Vector3 Position { get; set; }

        bool HasChanged { get; }
    }
}
