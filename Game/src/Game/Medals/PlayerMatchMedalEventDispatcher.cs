/*
 * Base for the per-match dispatchers: it reads the player and world from the player's medal
 * dispatcher component and keeps the current match for subclasses. Its Destroy does nothing, so
 * subclasses unsubscribe their own handlers after calling it.
 */
using Ixtarex.Engine;
using Ixtarex.Seasons;

namespace Game.Medals
{
    internal class PlayerMatchMedalEventDispatcher
    {
        protected PlayerComponent player;
        protected World World;
        protected GameMatch Match;
        private GameplayComponent gameplay;
        private PlayerMedalEventDispatcherComponent playerMedalTracker;

        public PlayerMatchMedalEventDispatcher(PlayerMedalEventDispatcherComponent playerMedalTracker, GameMatch currentMatch)
        {
            this.playerMedalTracker = playerMedalTracker;
            player = playerMedalTracker.GetComponent<PlayerComponent>();
            World = playerMedalTracker.World;
            Match = currentMatch;
        }

        public virtual void Destroy()
        {
        }
    }
}
