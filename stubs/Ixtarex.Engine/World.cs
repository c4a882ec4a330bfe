// Stand-in for the Ixtarex engine's World (not the engine's source): one scene with its object
// tree and frame loop. In this stand-in one process is server, client and local player at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Util;

namespace Ixtarex.Engine
{
    public partial class World : IRoutedEventNode
    {
        /// <summary>
        /// What each level path stands for: the start registers, in code, the objects and
        /// components a level holds, since no level file is read.
        /// </summary>
        public static readonly Dictionary<string, Action<World>> LevelBuilders = new Dictionary<string, Action<World>>(StringComparer.OrdinalIgnoreCase);

        private readonly bool isServer;
        private RoutedEventNodeHandlers routedEventHandlers;
        private CancellationTokenSource levelCancellation = new CancellationTokenSource();
        private readonly CancellationTokenSource worldCancellation = new CancellationTokenSource();

        public World() : this(true, true, false, "SceneComponents.tx")
        {
        }

        public World(bool isServer, bool isClient, bool headless, string sceneName)
        {
            this.isServer = isServer;
            IsClient = isClient;
            Headless = headless;
            Root = new GameObject(this, "Root");
            SceneComponents = Root.AddGameObject(sceneName);
            LevelComponents = Root.AddGameObject("LevelComponents");
        }

        public GameObject Root { get; private set; }

        /// <summary>The objects that live as long as the World, across levels.</summary>
        public GameObject SceneComponents { get; private set; }

        /// <summary>The current level's own components; replaced by each level load.</summary>
        public GameObject LevelComponents { get; private set; }

        public string CurrentLevelPath { get; set; }
        public bool IsClient { get; private set; }
        public bool Headless { get; private set; }

        /// <summary>The fixed step of one frame.</summary>
        public Time DeltaTime { get; set; } = Time.FromSeconds(1.0 / 30.0);
        public Time TotalTime { get; private set; } = Time.Zero;

        public CancellationToken LevelCancellationToken { get { return levelCancellation.Token; } }
        public CancellationToken CancellationToken { get { return worldCancellation.Token; } }

        public bool IsServer()
        {
            return isServer;
        }

        IRoutedEventNode IRoutedEventNode.Parent { get { return null; } }

        public IRoutedEventNodeHandlers GetRoutedEventNodeHandlers(bool create)
        {
            if (routedEventHandlers == null && create)
                routedEventHandlers = new RoutedEventNodeHandlers();
            return routedEventHandlers;
        }

        /// <summary>
        /// Runs one frame: new components get OnCreate, then OnStart; active ones get OnUpdate,
        /// then OnPostUpdate.
        /// </summary>
        public void Update()
        {
            TotalTime += DeltaTime;
            var all = Root.AllComponentsOfSubtree();
            foreach (var component in all.Where(x => !x.IsCreated && !x.IsDestroyed))
                component.Create();
            var starting = all.Where(x => !x.IsStarted && x.IsActive && !x.IsDestroyed).ToList();
            foreach (var component in starting)
                component.Start();
            foreach (var component in starting.Where(x => x.IsStarted))
                component.OnPostStart();
            foreach (var component in all.Where(x => x.IsStarted && x.IsActive))
                component.OnUpdate();
            foreach (var component in all.Where(x => x.IsStarted && x.IsActive))
                component.OnPostUpdate();
        }

        /// <summary>
        /// Replaces the current level with the one registered for path: the old level's objects
        /// are destroyed, then the builder adds the new ones and their baked data is made. The
        /// World's scene objects stay.
        /// </summary>
        public Task LoadLevelFromFile(string path, CancellationToken ct)
        {
            Action<World> builder;
            if (!LevelBuilders.TryGetValue(path, out builder))
                throw new ArgumentException("No level is registered for '" + path + "'", nameof(path));
            levelCancellation.Cancel();
            levelCancellation = new CancellationTokenSource();
            foreach (var go in Root.Children.Where(x => x != SceneComponents))
                go.Destroy();
            LevelComponents = Root.AddGameObject("LevelComponents");
            CurrentLevelPath = path;
            Log.Info("level: " + path);
            builder(this);
            // A level's file holds what its components baked in the editor: built in code, the
            // level bakes what has no data yet once its objects exist.
            foreach (var bakeable in Root.AllComponents.OfType<IBakeable>().Where(x => x.IsDirty).ToList())
            {
                ((Component)bakeable).Create();
                bakeable.Bake();
            }
            return Task.CompletedTask;
        }

        public IEnumerable<T> EnumerateActiveComponents<T>() where T : class
        {
            return Root.AllActiveComponents.OfType<T>();
        }

        public T GetGlobalComponent<T>() where T : class
        {
            return Root.AllComponents.OfType<T>().FirstOrDefault();
        }

        /// <summary>Ends the World: every object is destroyed.</summary>
        public void Dispose()
        {
            levelCancellation.Cancel();
            worldCancellation.Cancel();
            foreach (var go in Root.Children)
                go.Destroy();
            GameApplication.Instance.Worlds.Remove(this);
        }
    }
}
