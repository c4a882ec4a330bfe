// Stand-in for the Ixtarex engine's navigation mesh (not the engine's source): the walkable ground
// is one flat floor, the box between Min and Max (X and Z) at height Min.Y; no mesh is baked.
using System;

namespace Ixtarex.Engine
{
    [Component("Navigation/Nav Mesh")]
    public class NavMeshComponent : Component
    {
        public Vector3 Min { get; set; } = new Vector3(-50, 0, -50);
        public Vector3 Max { get; set; } = new Vector3(50, 0, 50);
    }
}
