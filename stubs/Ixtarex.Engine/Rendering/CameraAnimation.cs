// Stand-in for the Ixtarex engine's camera animations (not the engine's source): nothing is drawn.
// The animator runs the animations it holds each frame and adds up their offsets; each animation
// added or removed writes one log line ("camera animation: ...").
using System.Collections.Generic;
using System.Linq;

namespace Ixtarex.Engine
{
    /// <summary>An offset of the camera that changes over time.</summary>
    public abstract class CameraAnimation
    {
        /// <summary>Set once the animation is over; the animator then removes it.</summary>
        public bool IsDone { get; protected set; }

        public virtual Vector3 Position { get { return Vector3.Zero; } }

        public virtual void Start()
        {
            IsDone = false;
        }

        public virtual void Update(Time dt)
        {
        }
    }

    public class CameraAnimatorComponent : Component
    {
        private readonly List<CameraAnimation> animations = new List<CameraAnimation>();

        /// <summary>The camera's offset: the sum of its animations' positions.</summary>
        public Vector3 Offset { get { return animations.Aggregate(Vector3.Zero, (sum, x) => sum + x.Position); } }

        public IEnumerable<CameraAnimation> Animations { get { return animations; } }

        public void AddAnimation(CameraAnimation animation)
        {
            animations.Add(animation);
            animation.Start();
            Ixtarex.Log.Info("camera animation: " + GameObject?.Name + " add " + animation.GetType().Name);
        }

        public void RemoveAnimation(CameraAnimation animation)
        {
            if (animations.Remove(animation))
                Ixtarex.Log.Info("camera animation: " + GameObject?.Name + " remove " + animation.GetType().Name);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            foreach (var animation in animations.ToList())
            {
                animation.Update(World.DeltaTime);
                if (animation.IsDone)
                    RemoveAnimation(animation);
            }
        }
    }
}
