using System.Linq;
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;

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

        /// <summary>
        /// The profile of the player with that FedId, or null when the world holds none.
        /// </summary>
        public static PlayerProfileComponent GetProfileComponent(this World world, Credential fedId)
        {
            return world.Root.AllComponents.OfType<PlayerProfileComponent>().FirstOrDefault(x => x.FedId == fedId);
        }
    }
}
