// Stand-in for the Ixtarex engine's SceneTimer (not the engine's source): a stopwatch on the
// World's game time, so it advances with the frames the World runs.
namespace Ixtarex.Engine
{
    public class SceneTimer
    {
        private readonly World world;
        private Time startTime;

        public SceneTimer(World world)
        {
            this.world = world;
        }

        public bool Started { get; private set; }

        /// <summary>The game time since StartTimer; zero while stopped.</summary>
        public Time CurrentTime { get { return Started ? world.TotalTime - startTime : Time.Zero; } }

        /// <summary>Starts (or restarts) counting from now.</summary>
        public void StartTimer()
        {
            startTime = world.TotalTime;
            Started = true;
        }

        public void StopTimer()
        {
            Started = false;
        }
    }
}
