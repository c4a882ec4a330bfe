// Stand-in for the Ixtarex engine's procedural legs controller (not the engine's source): keeps
// the turn limits it is given; nothing is animated, each change writes one log line.
namespace Ixtarex.Engine.Animation
{
    public class LegsController
    {
        public bool IsActive { get; private set; }
        public Angle MaxLeft { get; private set; }
        public Angle MaxRight { get; private set; }

        public void Activate(Angle maxLeft, Angle maxRight, Time blendTime)
        {
            IsActive = true;
            MaxLeft = maxLeft;
            MaxRight = maxRight;
            Log.Info("animation: legs controller on");
        }

        public void Deactivate()
        {
            IsActive = false;
            Log.Info("animation: legs controller off");
        }
    }
}
