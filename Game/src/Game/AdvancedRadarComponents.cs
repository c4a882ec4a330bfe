/*
 * Runs a timed radar boost as a character enhancement. Starting the ability records a start time
 * on server and clients, and clients play announcer lines chosen by squad. Both sides switch the
 * minimap into advanced radar mode when the local player is on the owner's team. Only the server
 * ends the ability, once Duration has passed or on hack, and stopping turns the radar off wherever
 * a minimap is known. The minimap is found through the first-person manager, either at creation or
 * when its started event fires, and is looked up again whenever the followed character changes.
 */
using System;
using System.Linq;
using Game.TeamGame;
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
    public class AdvancedRadarEnhancementComponent : EquipmentEnhancementComponent
    {
        [Sound]
        public string ActivationSound { get; set; }

        public float Duration { get; set; } = 10;
        private Time startTime;
        /// <summary>
        /// Fraction of Duration elapsed, clamped to 0..1. With Duration 10, 4 seconds in gives 0.4
        /// and 12 seconds gives 1.
        /// </summary>
        public override float Progress => GameMath.Clamp01((World.TotalTime - startTime).Seconds / Duration);

        private MinimapComponent minimap;
        private MultiplayerComponent _multiplayer;
        /// <summary>
        /// Looked up on first use and then cached. While no active component exists, the lookup
        /// repeats on every access.
        /// </summary>
        private MultiplayerComponent multiplayer => _multiplayer ?? (_multiplayer = World.EnumerateActiveComponents<MultiplayerComponent>().FirstOrDefault());

        protected override void OnCreate()
        {
            base.OnCreate();
            var firstPersonManager = World.EnumerateActiveComponents<FirstPersonManagerComponent>().FirstOrDefault();
            // If the manager already exists, its started event has passed, so the handler is
            // called directly instead of waiting for it.
            if (firstPersonManager != null)
            {
                OnFirstPersonManagerStarted(this, new FirstPersonManagerStartedEventArgs(firstPersonManager));
            }
            else
            {
                World.AddHandler(FirstPersonManagerComponent.FirstPersonManagerStartedEvent, OnFirstPersonManagerStarted);
            }
        }
        public override bool IsInUse() => IsActive;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            var firstPersonManager = World.EnumerateActiveComponents<FirstPersonManagerComponent>().FirstOrDefault();
            if (firstPersonManager != null)
            {
                firstPersonManager.FirstPersonCharacterChangedEvent -= OnCameraFollowChanged;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Only the server times the ability out; clients keep startTime only for Progress.
            if (IsServer && IsActive)
            {
                if ((World.TotalTime - startTime).Seconds >= Duration)
                {
                    StopAbility();
                }
            }
        }

        protected override void StartAbilityOnServer(CharacterEnhancement.AbilityRequestData abilityRequestDataObj)
        {
            base.StartAbilityOnServer(abilityRequestDataObj);

            startTime = World.TotalTime;
        }

        protected override void StartAbilityOnClients(CharacterEnhancement.AbilityRequestData abilityRequestDataObj)
        {
            base.StartAbilityOnClients(abilityRequestDataObj);
            startTime = World.TotalTime;
            var myCharacter = World.LevelComponents.GetComponent<MultiplayerComponent>().MyCharacter?.GetComponent<CharacterComponent>();
            // Without a local character no sounds play, but startTime is already set.
            if (myCharacter == null)
            {
                return;
            }
            var announcer = World.GetAnnouncer();
            // A local character in the owner's squad hears the activation sound and the own-team
            // lines; others hear the opposing-team lines. Each call passes a TeamA and a TeamB
            // variant together with the local character's team.
            if (myCharacter.SquadMember.SameSquad(Character.Player.SquadMember))
            {
                World.Audio.PlaySound(GameObject, ActivationSound, myCharacter.GameObject.WorldPosition);
                announcer.PlaySoundForTeam(TeamHelper.GetCharacterTeam(myCharacter), announcer.ActivatingAdvancedRadarOwnTeam_TeamA, announcer.ActivatingAdvancedRadarOwnTeam_TeamB);
            }
            else
            {
                announcer.PlaySoundForTeam(TeamHelper.GetCharacterTeam(myCharacter), announcer.AdvancedRadarActivatedByOpposingTeam_TeamA, announcer.AdvancedRadarActivatedByOpposingTeam_TeamB);
            }
        }

        protected override void StartAbilityOnClientsAndServer(CharacterEnhancement.AbilityRequestData abilityRequestDataObj)
        {
            base.StartAbilityOnClientsAndServer(abilityRequestDataObj);
            var player = multiplayer.MyPlayer;
            // minimap stays null until the first-person manager is found, and the radar starts
            // only for viewers on the owner's team.
            if (minimap != null && player != null && TeamHelper.GetPlayerTeam(player) == TeamHelper.GetPlayerTeam(Character.Player))
            {
                minimap.StartAdvancedRadar();
            }
        }

        protected override void StopAbilityOnClientsAndServer()
        {
            base.StopAbilityOnClientsAndServer();
            // There is no team check here: the radar is stopped whenever a minimap is known.
            if (minimap != null)
            {
                minimap.StopAdvancedRadar();
            }
        }

        private void OnFirstPersonManagerStarted(object sender, FirstPersonManagerStartedEventArgs e)
        {
            // The handler removes itself so it runs once, whether OnCreate calls it directly or
            // the event fires it.
            World.RemoveHandler(FirstPersonManagerComponent.FirstPersonManagerStartedEvent, OnFirstPersonManagerStarted);
            minimap = e.FirstPersonManager.GetComponent<MinimapComponent>();
            e.FirstPersonManager.FirstPersonCharacterChangedEvent += OnCameraFollowChanged;
        }
        private void OnCameraFollowChanged(object sender, CameraFollowChangedEventArgs e)
        {
            // Takes the first MinimapComponent anywhere under the root, not the manager's own one.
            // First throws if there is none.
            minimap = World.Root.AllComponents.OfType<MinimapComponent>().First();
        }

        protected override void OnHack()
        {
            // Only the server stops the ability, the same path that the timeout in OnUpdate uses.
            if (IsServer)
                StopAbility();
        }
    }

    public class FirstPersonAdvancedRadarComponent : FirstPersonEquipmentComponent
    {
        private AdvancedRadarEnhancementComponent advancedRadar;

        public override void Setup(CharacterEnhancement enhancement)
        {
            base.Setup(enhancement);
            // The as cast leaves advancedRadar null if the enhancement is of another type.
            advancedRadar = enhancement as AdvancedRadarEnhancementComponent;
        }
    }
}
