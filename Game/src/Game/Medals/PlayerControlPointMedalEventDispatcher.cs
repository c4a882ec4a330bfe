/*
 * Adds control-point events to the per-player match dispatcher. It listens to the world's
 * zone-captured event and to the enter and leave events of the capture zone that was current at
 * construction. Captures are re-raised unfiltered. Zone entries and exits are re-raised as
 * character events and, when the character belongs to this player, also as player events.
 */
using Ixtarex.Util;

namespace Game.Medals
{
    internal class PlayerControlPointMedalEventDispatcher : PlayerMatchMedalEventDispatcher
    {
        public event System.Action<CharacterComponent, ControlPointCaptureZoneComponent> CharacterEnteredCaptureZoneEvent;
        public event System.Action<CharacterComponent, ControlPointCaptureZoneComponent> CharacterLeftCaptureZoneEvent;
        public event System.Action<CharacterComponent, ControlPointCaptureZoneComponent> PlayerEnteredCaptureZoneEvent;
        public event System.Action<CharacterComponent, ControlPointCaptureZoneComponent> PlayerLeftCaptureZoneEvent;
        public event System.Action<ZoneCapturedEventArgs> ZoneCapturedEvent;

        public ControlPointCaptureZoneComponent CaptureZone { get; private set; }
        public ControlPointMatchComponent ControlPointMatch { get; private set; }

        public PlayerControlPointMedalEventDispatcher(PlayerMedalEventDispatcherComponent playerMedalTracker, ControlPointMatchComponent controlPointMatch)
            : base(playerMedalTracker, controlPointMatch)
        {
            World.AddHandler<ZoneCapturedEventArgs>(CaptureZoneComponent.ZoneCaptured, OnZoneCaptured);

            ControlPointMatch = controlPointMatch;
            // The zone is read once here, and Destroy unsubscribes from this same stored zone, so
            // this instance does not follow a later change of the match's current zone.
            CaptureZone = ControlPointMatch.CurrentCaptureZone;
            CaptureZone.CharacterEnteredCaptureZoneEvent += OnCharacterEnteredCaptureZone;
            CaptureZone.CharacterLeftCaptureZoneEvent += OnCharacterLeftCaptureZone;
        }

        public override void Destroy()
        {
            base.Destroy();

            CaptureZone.CharacterEnteredCaptureZoneEvent -= OnCharacterEnteredCaptureZone;
            CaptureZone.CharacterLeftCaptureZoneEvent -= OnCharacterLeftCaptureZone;
            World.RemoveHandler<ZoneCapturedEventArgs>(CaptureZoneComponent.ZoneCaptured, OnZoneCaptured);
        }

        private void OnCharacterEnteredCaptureZone(CharacterComponent character)
        {
            // The player-specific event fires before the general one; a null character matches
            // only if player is null too, and it is still passed to the general event.
            if (character?.Player == player)
            {
                PlayerEnteredCaptureZoneEvent?.Invoke(character, CaptureZone);
            }
            
            CharacterEnteredCaptureZoneEvent?.Invoke(character, CaptureZone);
        }

        private void OnCharacterLeftCaptureZone(CharacterComponent character)
        {
            if (character?.Player == player)
            {
                PlayerLeftCaptureZoneEvent?.Invoke(character, CaptureZone);
            }
            
            CharacterLeftCaptureZoneEvent?.Invoke(character, CaptureZone);
        }

        /// <summary>
        /// Forwards every capture in the world, without filtering by zone or player.
        /// </summary>
        private void OnZoneCaptured(object sender, ZoneCapturedEventArgs zoneCaptureArgs)
        {
            ZoneCapturedEvent?.Invoke(zoneCaptureArgs);
        }
    }
}
