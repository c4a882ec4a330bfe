/*
 * Runs a timed hunting ability for a character: when the owner wants to use its equipment, a
 * request goes to the server, which starts hunting through remote calls. While hunting, the side
 * where Authority.IsMaster holds adds a locomotion speed bonus. The owner collects each character
 * that IsEnemy accepts, raises EnemyTraceShownEvent for it, and follows spawns and removals
 * through the world's character cache. The server ends the hunt after StalkDuration, or when the
 * component is hacked. Ending removes the bonus, raises EnemyTraceHiddenEvent for the tracked
 * enemies and marks the ability used. State moves from WaitingForHunter to Hunting to HuntingUsed,
 * and back to WaitingForHunter once CanUseNow allows, with each change reported through
 * StateChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Ixtarex.Engine;
using Ixtarex.Util;


namespace Game
{
    [Component("Game Specific/Character/Enhancements/Hunter")]
    public class HunterEnhancementComponent : EquipmentEnhancementComponent
    {
        // Sounds
        [SoundAttribute, Category("Sound")]
        public string EnemyNotificationSound { get; set; }

        [SoundAttribute, Category("Sound")]
        public string ActivationSound { get; set; }

        [FileName("All", "*.*")]
        public string TraceTemplate { get; set; }


        /// <summary>
        /// These two are raised only on the owner, since every path to HuntEnemy and
        /// StopHuntingEnemy runs inside an IsOwner check.
        /// </summary>
        public event Action<CharacterComponent> EnemyTraceShownEvent;
        public event Action<CharacterComponent, bool> EnemyTraceHiddenEvent;
        public event Action<CharacterComponent> HuntedEnemyDeathEvent;
        /// <summary>
        /// Set when RequestHunting is not forwarded; OnUpdate consumes it on its next pass.
        /// </summary>
        private bool huntingRequested = false;
        private SquadMemberComponent characterSquad;
        /// <summary>
        /// Enemies currently traced; non-null only on the owner between StartHunting and
        /// StopHunting, which is what OnNewCharacter and OnCharacterRemoved test before touching
        /// it.
        /// </summary>
        private List<CharacterComponent> enemies;

        public Time TracesVisibilityDuration { get; set; } = Time.FromSeconds(4);
        public float DistanceBetweenSteps { get; set; } = 1;
        public Time StalkDuration { get; set; } = Time.FromSeconds(25);
        public float StalkSpeedBoost { get; set; } = 1.25f;
        private Time huntingStartTime;
        /// <summary>
        /// Handle from adding StalkSpeedBoost to the speed multiplier, kept so StopHunting removes
        /// exactly that bonus.
        /// </summary>
        private MathCombo.Handle speedBonusHandle;
        public enum HunterState
        {
            WaitingForHunter,
            Hunting,
            HuntingUsed
        }
        private HunterState state;
        /// <summary>
        /// Writes go through NotifySet so OnPropertyChanged can raise StateChangedEvent.
        /// </summary>
        private HunterState State
        {
            get
            {
                return state;
            }
            set
            {
                NotifySet(ref state, value, nameof(State));
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            characterSquad = Character.GetComponent<SquadMemberComponent>();
            State = HunterState.WaitingForHunter;
            // Spawns, deaths and stops are followed so enemies appearing or leaving during a hunt
            // are traced or untraced; OnStop removes each subscription.
            var characterCache = World.GetCharacterCache();
            characterCache.CharacterDeathEvent += OnCharacterDeath;
            characterCache.CharacterSpawnedEvent += OnCharacterSpawned;
            characterCache.CharacterStoppedEvent += OnCharacterStopped;
        }

        public override void OnStop()
        {
            base.OnStop();
            var characterCache = World.GetCharacterCache();
            characterCache.CharacterDeathEvent -= OnCharacterDeath;
            characterCache.CharacterSpawnedEvent -= OnCharacterSpawned;
            characterCache.CharacterStoppedEvent -= OnCharacterStopped;
            characterSquad = null;
            // StopHunting leaves the state at HuntingUsed, so it is reset afterwards to leave the
            // component ready.
            StopHunting();
            State = HunterState.WaitingForHunter;
        }

        public override bool IsInUse()
        {
            return State == HunterState.Hunting;
        }

        private bool IsEnemy(CharacterComponent character)
        {
            // When this character has no squad component, every other character is an enemy;
            // otherwise only characters outside its squad.
            return character != Character && (characterSquad == null || !characterSquad.SameSquad(character.GetComponent<SquadMemberComponent>()));
        }
        private void OnCharacterSpawned(object sender, CharacterSpawnedEventArgs args)
        {
            if (State == HunterState.Hunting && IsEnemy(args.Character))
            {
                OnNewCharacter(args.Character);
            }
        }

        private void OnNewCharacter(CharacterComponent character)
        {
            if (IsOwner)
            {
                if (enemies != null && IsEnemy(character))
                {
                    enemies.Add(character);
                    HuntEnemy(character);
                }
            }
        }

        private void OnCharacterDeath(object sender, CharacterDeathEventArgs args)
        {
            HuntedEnemyDeathEvent?.Invoke(args.Character);
            OnCharacterRemoved(args.Character);
        }

        private void OnCharacterStopped(object sender, CharacterUnspawnedEventArgs args)
        {
            OnCharacterRemoved(args.Character);
        }

        private void HuntEnemy(CharacterComponent enemy)
        {
            EnemyTraceShownEvent?.Invoke(enemy);
        }

        private void StopHuntingEnemy(CharacterComponent enemy, bool keepVisibleTraces)
        {
            EnemyTraceHiddenEvent?.Invoke(enemy, keepVisibleTraces);
        }
        private void OnCharacterRemoved(CharacterComponent character)
        {
            if (IsOwner)
            {
                // Remove returns false for characters that were never traced, so their removal
                // raises no hidden event.
                if (enemies != null && enemies.Remove(character))
                {
                    StopHuntingEnemy(character, false);
                }
            }
        }
        // ---------- Server <-> Client ------------
        public event EventHandler<HunterState> StateChangedEvent;
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (nameof(State) == propertyName)
                StateChangedEvent?.Invoke(this, State);
        }
        // ---------- Server <-> Client ------------
        [Remote(RemoteAttribute.Permission.Owner | RemoteAttribute.Permission.Server, RemoteAttribute.Permission.Server, true)]
        private void RequestHunting()
        {
            if (IsHacked)
                return;
            // When the call is forwarded it runs remotely; otherwise the request is only flagged,
            // and OnUpdate starts the hunt.
            var remoteCall = this.RemoteCall(true, nameof(RequestHunting));
            if (remoteCall.ShouldInvoke)
            {
                remoteCall.Invoke();
            }
            else
                huntingRequested = true;
        }

        [Remote(RemoteAttribute.Permission.Server, RemoteAttribute.Permission.Owner, true)]
        public void StartHunting()
        {
            if (IsHacked)
                return;
            var remoteCall = this.RemoteCall(true, nameof(StartHunting));
            if (remoteCall.ShouldInvoke)
            {
                remoteCall.Invoke();
            }
            // Recorded on every side; the server's OnUpdate measures StalkDuration from it.
            huntingStartTime = World.TotalTime;
            // Speed changes only where Authority.IsMaster holds; StopHunting removes the bonus
            // under the same check.
            if (Authority.IsMaster(World))
            {
                speedBonusHandle = Character.LocoSpeedMultiplier.Add(StalkSpeedBoost);
            }

            if (IsOwner)
            {
                World.Audio.PlaySound(GameObject, ActivationSound);
                // Snapshot of the cached characters that IsEnemy accepts; later arrivals are added
                // through OnCharacterSpawned.
                enemies = World.GetCharacterCache().Characters
                    .Where(x => IsEnemy(x.Character))
                    .Select(y=>y.Character)
                    .ToList();
                foreach (var enemy in enemies)
                {
                    // No need to notify the server.
                    // It is not interested in visibility purposes.
                    HuntEnemy(enemy);
                }
            }
            // Raises StateChangedEvent and makes IsInUse report true.
            State = HunterState.Hunting;
        }

        /// <summary>
        /// Forwards the stop through a remote call when the call reports it should, then stops
        /// locally in any case.
        /// </summary>
        [Remote(RemoteAttribute.Permission.Server, RemoteAttribute.Permission.Owner, true)]
        public void StopHuntingRemote()
        {
            var remoteCall = this.RemoteCall(true, nameof(StopHuntingRemote));
            if (remoteCall.ShouldInvoke)
            {
                remoteCall.Invoke();
            }
            StopHunting();
        }

        public void StopHunting()
        {

            if (Authority.IsMaster(World))
            {
                Character.LocoSpeedMultiplier.Remove(speedBonusHandle);
            }

            // Each listed enemy gets one hidden event before the list is dropped, which also stops
            // OnNewCharacter and OnCharacterRemoved from tracking further.
            if (IsOwner && enemies != null)
            {
                enemies.ForEach(x => StopHuntingEnemy(x, false));
                enemies.Clear();
                enemies = null;
            }
            State = HunterState.HuntingUsed;
        }
        public override void OnUpdate()
        {
            base.OnUpdate();

            // A pending request starts hunting only from WaitingForHunter; a request arriving
            // while hunting or used is dropped.
            if (huntingRequested)
            {
                if (State == HunterState.WaitingForHunter)
                    StartHunting();
                huntingRequested = false;
            }
            // Re-arms the ability once the base class reports it can be used again.
            if (CanUseNow && State == HunterState.HuntingUsed)
            {
                State = HunterState.WaitingForHunter;
            }
            // Held input repeats the request on each update until the state leaves
            // WaitingForHunter.
            if (IsOwner && Character.WantToUseEquipment && State == HunterState.WaitingForHunter)
            {
                RequestHunting();
            }

            // With the default 25 s, a hunt started at TotalTime 100 s ends on the first server
            // update at or after 125 s.
            if (IsServer && State == HunterState.Hunting
                && World.TotalTime - huntingStartTime >= StalkDuration)
            {
                State = HunterState.HuntingUsed;
                StopHuntingRemote();
            }
        }

        /// <summary>
        /// A hack during an active hunt ends it from the server; StartHunting and RequestHunting
        /// also return early while IsHacked.
        /// </summary>
        protected override void OnHack()
        {
            if (State == HunterState.Hunting && IsServer)
            {
                StopHuntingRemote();
            }
        }
    }
}
