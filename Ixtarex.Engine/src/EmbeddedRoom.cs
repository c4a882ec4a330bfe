/*
 * Hosts a game world inside the local process and publishes it as a room that clients reach on the
 * loopback address. StartServerScene waits a configured delay, builds and initialises the world
 * through AddServerScene, then starts the embedded server. Only after that does it fill in the
 * room's host, port, id and owner. A cancelled token ends the sequence before the server starts or
 * the room fields are set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixtarex.OnlinePlatform;
using Ixtarex.Engine;
using Ixtarex.Collections;
using Ixtarex.Util;
using Ixtarex.Templates;
using System.Threading;
using System.Reflection;

namespace Ixtarex.Engine
{
    public class EmbeddedRoom : Room
    {
        TaskCompletionSource<bool> tcs;
        public World ServerScene { get; set; }

        ClientLink Link { get; set; }

        public EmbeddedRoom(ClientLink link) : base()
        {
            Link = link;
        }

        public async Task StartServerScene(string levelPath, CancellationToken ct)
        {
            await Task.Delay(Link.Settings.AutomatchEmbeddedDelayMS, ct);
            if (ct.IsCancellationRequested)
                return;
            ServerScene = await AddServerScene(levelPath, ct);
            if (ct.IsCancellationRequested)
                return;

            ServerScene.Server.StartEmbeddedServer(Link.Settings.ServerPort, Link.Settings.MaxConnections);
            this.ControllerHost = "127.0.0.1";
            // The port is read back from the running server rather than taken from ServerPort. The
            // same value ends the id, so mode "X" on port 7777 gives "X-7777".
            this.ControllerPort = ServerScene.Server.GetEmbededServerPort();
            this.Id = string.Format("{0}-{1}", Link.Settings.ClientMode, ServerScene.Server.GetEmbededServerPort());
            Owner = Link.Settings.RoomUser;
        }

        protected async Task<World> AddServerScene(string levelPath, CancellationToken ct)
        {
            var sceneEntity = new World(true, true, true, "SceneComponents.tx");
            sceneEntity.Server.ServerType = Link.Settings.ServerType;
            LevelArguments args;
            if (Link.Settings.LoadFromCurrentLevel)
            {
                // With a CurrentLevel template present, the level comes from that template and
                // levelPath is only recorded on the world. Otherwise the file at levelPath is
                // loaded.
                if (TemplateManager.Default.Templates.Any(x => x.Name == "CurrentLevel"))
                {
                    var fieldInfo = typeof(World).GetFieldOrProperty("CurrentLevelPath", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
                    // If World has no CurrentLevelPath member, the lookup yields null and the
                    // assignment is skipped.
                    fieldInfo?.SetValue(sceneEntity, levelPath);
                    args = LevelArguments.FromTemplate(TemplateManager.Default.GetTemplate("CurrentLevel", null));
                }
                else
                    args = LevelArguments.FromFile(levelPath);
            }
            else
            {
                args = LevelArguments.FromFile(Link.Settings.InitialLevel);
                ct.ThrowIfCancellationRequested();
            }
            var p2pserverComponent = sceneEntity.Root.AllComponents.OfType<P2PServerComponent>().FirstOrDefault();
            // The component is switched on only when it exists and P2P is allowed; otherwise its
            // state is left unchanged.
            if (p2pserverComponent != null && Link.Settings.AllowP2P)
                p2pserverComponent.Enabled = true;
            GameApplication.Instance.Worlds.Add(sceneEntity);
            // LevelToLoad must be set before InitWorld so initialisation loads these arguments.
            sceneEntity.Server.LevelToLoad = args;
            await sceneEntity.Server.InitWorld(ct);
            return sceneEntity;
        }
    }
}
