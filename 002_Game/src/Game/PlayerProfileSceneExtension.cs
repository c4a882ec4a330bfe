using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Finds the meta-game object and the player profiles of a scene.
    /// </summary>
    public static class PlayerProfileSceneExtension
    {
        /// <summary>
        /// The object that carries the meta-game components (cards, mercs, currencies...), or null
        /// outside the meta-game.
        /// </summary>
        public static GameObject GetMetaGame(this World world)
        {
            return world.GetGlobalComponent<MetagameComponent>()?.GameObject;
        }

        /// <summary>
        /// The profile of the player behind a remote call. A call made in place (no source) is the
        /// local player's, which is the only player this world holds.
        /// </summary>
        public static PlayerProfileComponent GetProfileComponent(this World world, RemoteSource source = null)
        {
            return world.GetGlobalComponent<PlayerProfileComponent>();
        }
    }
}
