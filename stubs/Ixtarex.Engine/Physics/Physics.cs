// Stand-in for the Ixtarex engine's physics (not the engine's source): box colliders on game
// objects and the World's line tests against them (real segment/box maths, no simulation).
using System;
using System.Linq;

namespace Ixtarex.Engine
{
    /// <summary>The layers a collider belongs to; a line test names the layers it hits.</summary>
    [Flags]
    public enum CollisionMask
    {
        None = 0,
        STATIC_ENV = 1,
        Staff = 2,
        Visibility = 4,
        VisibilityLineOfSight = 8,
        Component = 16,
        Character = 32,
        All = ~0
    }

    /// <summary>Something a line test can hit.</summary>
    public interface ICollider
    {
        GameObject GameObject { get; }
    }

    /// <summary>The answer of a closest-hit line test.</summary>
    public struct CollisionResult
    {
        public bool Collided;
        public Vector3 Position;
        public float Distance;
        public ICollider Collider;
    }

    /// <summary>
    /// A solid box centred on its object's world position (axis aligned, HalfExtents each way).
    /// </summary>
    public class PhysicsObjectComponent : Component, ICollider
    {
        public Vector3 HalfExtents { get; set; } = new Vector3(0.5f, 0.5f, 0.5f);
        public CollisionMask Mask { get; set; } = CollisionMask.STATIC_ENV | CollisionMask.Staff | CollisionMask.Visibility | CollisionMask.VisibilityLineOfSight;

        /// <summary>Distance along the line to the box's entry point, or null when missed.</summary>
        public float? Intersect(Line3 line)
        {
            var min = GameObject.WorldPosition - HalfExtents;
            var max = GameObject.WorldPosition + HalfExtents;
            var d = line.End - line.Start;
            float t0 = 0f, t1 = 1f;
            float[] s = { line.Start.X, line.Start.Y, line.Start.Z }, dir = { d.X, d.Y, d.Z };
            float[] lo = { min.X, min.Y, min.Z }, hi = { max.X, max.Y, max.Z };
            for (var i = 0; i < 3; i++)
            {
                if (System.Math.Abs(dir[i]) < 1e-9f)
                {
                    if (s[i] < lo[i] || s[i] > hi[i])
                        return null;
                    continue;
                }
                var a = (lo[i] - s[i]) / dir[i];
                var b = (hi[i] - s[i]) / dir[i];
                t0 = System.Math.Max(t0, System.Math.Min(a, b));
                t1 = System.Math.Min(t1, System.Math.Max(a, b));
                if (t0 > t1)
                    return null;
            }
            return t0 * d.Length;
        }
    }

    public abstract partial class Component
    {
        /// <summary>The layer of game objects' own colliders: ~CollisionMask is the world geometry.</summary>
        public static readonly CollisionMask CollisionMask = CollisionMask.Component | CollisionMask.Character;
    }

    public partial class World
    {
        public bool CollideAnyWithLine(Line3 line, CollisionMask mask)
        {
            return CollideClosestWithLine(line, mask).Collided;
        }

        /// <summary>
        /// The first active collider of the mask's layers that the segment enters; with a filter,
        /// only the colliders it accepts.
        /// </summary>
        public CollisionResult CollideClosestWithLine(Line3 line, CollisionMask mask, Func<ICollider, bool> filter = null)
        {
            var result = new CollisionResult();
            foreach (var collider in EnumerateActiveComponents<PhysicsObjectComponent>().Where(x => (x.Mask & mask) != 0 && (filter == null || filter(x))))
            {
                var distance = collider.Intersect(line);
                if (distance.HasValue && (!result.Collided || distance.Value < result.Distance))
                {
                    result.Collided = true;
                    result.Distance = distance.Value;
                    result.Position = line.Start + line.Direction * distance.Value;
                    result.Collider = collider;
                }
            }
            return result;
        }
    }
}
