using System.Collections.Generic;
using System.Linq;

namespace Ixtarex.Engine
{
    /// <summary>
    /// Spots on the walkable ground (the nav mesh beside it, else the level's first), two per
    /// TileSize square: a standing and a crouching one (spot 2 × tile, then 2 × tile + 1), and
    /// which spots can be seen from a position: a spot is seen when a line reaches its standing or
    /// crouching eye height.
    /// </summary>
    [Component("AI/Visibility Graph", false)]
    public class VisibilityGraphComponent : Component
    {
        public static readonly float HeightStandUp = 1.7f;
        public static readonly float HeightCrouch = 1.0f;

        public float TileSize { get; set; } = 2f;

        private NavMeshComponent navMesh;
        private int tilesX, tilesZ;

        private NavMeshComponent NavMesh
        {
            get
            {
                if (navMesh == null)
                {
                    navMesh = GetComponent<NavMeshComponent>() ?? World.Root.AllComponents.OfType<NavMeshComponent>().FirstOrDefault();
                    if (navMesh != null)
                    {
                        tilesX = (int)System.Math.Ceiling((navMesh.Max.X - navMesh.Min.X) / TileSize);
                        tilesZ = (int)System.Math.Ceiling((navMesh.Max.Z - navMesh.Min.Z) / TileSize);
                    }
                }
                return navMesh;
            }
        }

        /// <summary>
        /// How many spots there are.
        /// </summary>
        public int Count => NavMesh == null ? 0 : tilesX * tilesZ * 2;

        public bool IsCrouchIndex(int index)
        {
            return index % 2 == 1;
        }

        public Vector3 PositionFromIndex(int index)
        {
            int tile = index / 2;
            return NavMesh.Min + new Vector3((tile % tilesX + 0.5f) * TileSize, 0f, (tile / tilesX + 0.5f) * TileSize);
        }

        private Vector3 eyeFromIndex(int index)
        {
            return PositionFromIndex(index) + Vector3.Up * (IsCrouchIndex(index) ? HeightCrouch : HeightStandUp);
        }

        /// <summary>
        /// The standing spot of the tile under position; false off the ground.
        /// </summary>
        public bool IndexFromPosition(Vector3 position, out int index)
        {
            index = -1;
            if (NavMesh == null || !navMesh.IsOverNavMesh(position, -1f))
                return false;
            int x = GameMath.Clamp((int)((position.X - navMesh.Min.X) / TileSize), 0, tilesX - 1);
            int z = GameMath.Clamp((int)((position.Z - navMesh.Min.Z) / TileSize), 0, tilesZ - 1);
            index = (z * tilesX + x) * 2;
            return true;
        }

        /// <summary>
        /// The spots that a line of sight reaches from position, and the tile under it (-1 off the
        /// ground).
        /// </summary>
        public void VisibleBy(Vector3 position, out List<int> visibleIndices, out int lastTileQueried)
        {
            visibleIndices = new List<int>();
            int index;
            lastTileQueried = IndexFromPosition(position, out index) ? index / 2 : -1;
            var sees = seesFrom(position);
            for (int i = 0; i < Count; ++i)
            {
                if (sees(i))
                    visibleIndices.Add(i);
            }
        }

        /// <summary>
        /// The spots that a line of sight reaches from position.
        /// </summary>
        public void VisibleBy(Vector3 position, out List<Vector3> visiblePositions)
        {
            visiblePositions = new List<Vector3>();
            var sees = seesFrom(position);
            for (int i = 0; i < Count; ++i)
            {
                if (sees(i))
                    visiblePositions.Add(PositionFromIndex(i));
            }
        }

        /// <summary>
        /// Whether a line of sight from position reaches a spot's eye height, past the level's
        /// line-of-sight colliders as they stand now.
        /// </summary>
        private System.Func<int, bool> seesFrom(Vector3 position)
        {
            var colliders = World.EnumerateActiveComponents<PhysicsObjectComponent>().Where(x => (x.Mask & CollisionMask.VisibilityLineOfSight) != 0).ToList();
            return i => !colliders.Any(x => x.Intersect(new Line3(position, eyeFromIndex(i))).HasValue);
        }

        /// <summary>
        /// The spots within radius of center across the ground, and, for a height of 0 or more,
        /// from center up to that height; with standUpOnly, the standing spots only.
        /// </summary>
        public void AllSpotsInCylinder(Vector3 center, float radius, float height, bool standUpOnly, out List<Vector3> spots)
        {
            spots = new List<Vector3>();
            for (int i = 0; i < Count; ++i)
            {
                if (standUpOnly && IsCrouchIndex(i))
                    continue;
                var spot = PositionFromIndex(i);
                if (spot.Distance2DSq(center) < radius * radius && (height < 0f || (spot.Y >= center.Y && spot.Y <= center.Y + height)))
                    spots.Add(spot);
            }
        }
    }
}
