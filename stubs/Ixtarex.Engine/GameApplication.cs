// Stand-in for the Ixtarex engine's application object (not the engine's source): the worlds it
// runs and the settings the renderer and the UI read.
using System.Collections.Generic;
using System.Threading;

namespace Ixtarex.Engine
{
    public partial class GameApplication
    {
        /// <summary>The number of mip levels of the environment maps.</summary>
        public static int EnvMipmap = 8;

        private static GameApplication instance;

        public static GameApplication Instance
        {
            get { return instance ?? (instance = new GameApplication()); }
        }

        public List<World> Worlds { get; } = new List<World>();

        public string LanguageCode { get; set; } = "en";

        /// <summary>The main thread's context; the frame loop runs posted work on the same thread.</summary>
        public SynchronizationContext Context { get; set; } = SynchronizationContext.Current ?? new SynchronizationContext();

        /// <summary>Runs one frame of every world.</summary>
        public void Update()
        {
            foreach (var world in Worlds.ToArray())
                world.Update();
        }
    }
}
