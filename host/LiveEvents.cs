using Ixtarex.Engine;

namespace Game.Host
{
    /// <summary>
    /// The live events' parts of the meta-game, built in code as the engine would attach them from
    /// the meta-game template: the missions that start operation matches, the weekly contracts and
    /// the maps on the meta-game object, the gameplay choice that outlives the menu on the World's
    /// scene objects, and the local player's live events on the player's CRM entity, which is
    /// named by the player's FedId.
    /// </summary>
    public static class LiveEvents
    {
        public static void Build(World world)
        {
            var metaGame = world.GetMetaGame();
            if (metaGame.GetComponent<MissionsComponent>() != null)
                return;
            metaGame.AddComponent<MissionsComponent>().DefaultPVP = new LivePVPEvent();
            metaGame.AddComponent<TLContractsComponent>();
            metaGame.AddComponent<MapsComponent>().MapsTableName = "Maps";
            world.SceneComponents.AddComponent<PersistentGamePlayComponent>();

            var fedId = world.GetProfileComponent().FedId.ToString();
            world.SceneComponents.AddGameObject(fedId).AddComponent(new GameTimeLimitedEventsComponent { FedId = fedId });
        }
    }
}
