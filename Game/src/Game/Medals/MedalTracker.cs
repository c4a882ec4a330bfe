/*
 * Base for per-player medal rules, built on a player's medal event dispatcher component. The
 * constructor reads the player, world and medal info from that component. It then subscribes only
 * those virtual handlers that a subclass overrides, so a tracker receives no calls for events it
 * ignores. Subclasses react in their overrides and call MedalEarned, which raises
 * MedalEarnedEvent. Destroy is the only code that detaches the handlers again.
 */
using System;
using System.Reflection;
using Game.Networking;
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;
using Ixtarex.Seasons;
using Ixtarex.Sequences;
using Ixtarex.Util;

namespace Game.Medals
{
    internal class MedalTracker
    {
        public event System.Action<Medal> MedalEarnedEvent;

        protected readonly PlayerComponent player;
        protected readonly MedalInfoComponent medalInfo;
        protected readonly World World;
        private readonly PlayerMedalEventDispatcherComponent playerEventDispatcher;

        public MedalTracker(PlayerMedalEventDispatcherComponent playerEventDispatcher)
        {
            this.playerEventDispatcher = playerEventDispatcher;
            World = playerEventDispatcher.World;
            player = playerEventDispatcher.GetComponent<PlayerComponent>();
            medalInfo = World.GetMedalInfo();

            // Each string must name a method declared on this class, because IsOverridden
            // dereferences the reflection lookup result; renaming a handler without updating its
            // string here makes construction throw.
            if (IsOverridden("OnEnemyKilledByPlayer")) playerEventDispatcher.EnemyKilledByPlayerEvent += OnEnemyKilledByPlayer;
            if (IsOverridden("OnPlayerDeath")) playerEventDispatcher.PlayerDeathEvent += OnPlayerDeath;
            if (IsOverridden("OnPlayerKilledByEnemy")) playerEventDispatcher.PlayerKilledByEnemyEvent += OnPlayerKilledByEnemy;
            if (IsOverridden("OnUpdate")) playerEventDispatcher.WorldUpdateEvent += OnUpdate;
            if (IsOverridden("OnEnemyDeath")) playerEventDispatcher.EnemyDeathEvent += OnEnemyDeath;
            if (IsOverridden("OnCharacterDeath")) playerEventDispatcher.CharacterDeathEvent += OnCharacterDeath;
            if (IsOverridden("OnPlayerCharacterSpawned")) playerEventDispatcher.PlayerSpawnedEvent += OnPlayerCharacterSpawned;
            if (IsOverridden("OnPlayerCharacterUnspawned")) playerEventDispatcher.PlayerUnspawnedEvent += OnPlayerCharacterUnspawned;
            if (IsOverridden("OnCharacterSpawned")) playerEventDispatcher.CharacterSpawnedEvent += OnCharacterSpawned;
            if (IsOverridden("OnCharacterUnspawned")) playerEventDispatcher.CharacterUnspawnedEvent += OnCharacterUnspawned;
        }

        /// <summary>
        /// GetBaseDefinition gives the declaration in this base class, while the lookup on GetType
        /// finds the most-derived override, so the two declaring types differ when a subclass
        /// overrides the method; for a subclass overriding OnUpdate the pair is that subclass
        /// versus MedalTracker, giving true.
        /// </summary>
        protected bool IsOverridden(string methodName)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Public| BindingFlags.NonPublic | BindingFlags.Instance);
            return method.GetBaseDefinition().DeclaringType != method.DeclaringType;
        }

        /// <summary>
        /// Removes every handler, including those the constructor never added; for a plain C#
        /// event, removing a delegate that is not attached leaves the event unchanged.
        /// </summary>
        public virtual void Destroy()
        {
            playerEventDispatcher.EnemyKilledByPlayerEvent -= OnEnemyKilledByPlayer;
            playerEventDispatcher.PlayerDeathEvent -= OnPlayerDeath;
            playerEventDispatcher.PlayerKilledByEnemyEvent -= OnPlayerKilledByEnemy;
            playerEventDispatcher.WorldUpdateEvent -= OnUpdate;
            playerEventDispatcher.EnemyDeathEvent -= OnEnemyDeath;
            playerEventDispatcher.CharacterDeathEvent -= OnCharacterDeath;
            playerEventDispatcher.PlayerSpawnedEvent -= OnPlayerCharacterSpawned;
            playerEventDispatcher.PlayerUnspawnedEvent -= OnPlayerCharacterUnspawned;
            playerEventDispatcher.CharacterSpawnedEvent -= OnCharacterSpawned;
            playerEventDispatcher.CharacterUnspawnedEvent -= OnCharacterUnspawned;
        }

        protected void MedalEarned(Medal medal)
        {
            MedalEarnedEvent?.Invoke(medal);
        }

        /// <summary>
        /// Empty defaults; overriding one of these is what gets it subscribed, since the
        /// constructor checks each one by name.
        /// </summary>
        protected virtual void OnEnemyKilledByPlayer(CharacterDeathEventArgs deathEventArgs) { }
        protected virtual void OnPlayerDeath(CharacterDeathEventArgs deathEventArgs) { }
        protected virtual void OnPlayerKilledByEnemy(CharacterDeathEventArgs deathEventArgs) { }
        protected virtual void OnEnemyDeath(CharacterDeathEventArgs deathEventArgs) { }
        protected virtual void OnCharacterDeath(CharacterDeathEventArgs deathEventArgs) { }
        protected virtual void OnPlayerCharacterSpawned(CharacterComponent character) { }
        protected virtual void OnPlayerCharacterUnspawned(CharacterComponent character) { }
        protected virtual void OnCharacterSpawned(CharacterComponent character) { }
        protected virtual void OnCharacterUnspawned(CharacterComponent character) { }
        protected virtual void OnUpdate() { }
    }
}
