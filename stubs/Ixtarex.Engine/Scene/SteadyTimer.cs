// Stand-in for the Ixtarex engine's SteadyTimer (not the engine's source): a stopwatch on the
// application's steady clock. In this stand-in that clock is the frames the application's World
// runs (the last World added), since no frame runs in real time.
using System.Linq;

namespace Ixtarex.Engine
{
    public class SteadyTimer
    {
        private Time startTime;
        private Time stopTime;
        private bool running;

        private static Time Now
        {
            get
            {
                var world = GameApplication.Instance.Worlds.LastOrDefault();
                return world != null ? world.TotalTime : Time.Zero;
            }
        }

        /// <summary>The time since Start; a stopped timer keeps the time it was stopped at.</summary>
        public Time Elapsed { get { return (running ? Now : stopTime) - startTime; } }

        /// <summary>Starts (or restarts) counting from now.</summary>
        public void Start()
        {
            startTime = Now;
            running = true;
        }

        public void Stop()
        {
            if (!running)
                return;
            stopTime = Now;
            running = false;
        }
    }
}
