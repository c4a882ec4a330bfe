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

        /// <summary>
        /// Whether the point stands above the floor, no higher than maxHeight above it (a negative
        /// maxHeight: any height).
        /// </summary>
        public bool IsOverNavMesh(Vector3 position, float maxHeight)
        {
            var height = GetHeight(position, float.NaN);
            return !float.IsNaN(height) && height >= -0.01f && (maxHeight < 0 || height <= maxHeight);
        }

        /// <summary>The point's height above the floor, or outside when the floor is not under it.</summary>
        public float GetHeight(Vector3 position, float outside)
        {
            if (position.X < Min.X || position.X > Max.X || position.Z < Min.Z || position.Z > Max.Z)
                return outside;
            return position.Y - Min.Y;
        }

        /// <summary>A hash of the floor's geometry.</summary>
        public int GetMeshesHash()
        {
            return HashCode.Combine(Min, Max);
        }
    }
}
