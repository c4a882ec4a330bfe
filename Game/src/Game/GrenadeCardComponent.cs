/*
 * A card that gives the owner's character a frag grenade weapon and throws it over the network.
 * When a character registers, the server adds the grenade weapon, and the handler attaches a
 * WeaponThrowComponent wired to this card's activation and weapon-switch events. Assigning Grenade
 * configures its explosion from the card parameters. Starting execution activates the grenade on
 * the client and raises the weapon switch on the server. The throw is relayed from the owner
 * through ThrowGrenadeRemote and BroadcastThrowGrenade, and the server puts the card into cooldown
 * on explosion or when the switch back ends.
 */
using System;
using System.Globalization;
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Engine.Math;
using Ixtarex.Sequences;
using Ixtarex.Util;

namespace Game
{
    [Component("Game Specific/Cards/Grenade Card", false)]
    public class GrenadeCardComponent : CardComponent, IFastAccess
    {
        public event Action<GrenadeCardComponent> GrenadeCardExecutionStartedEvent;
        public event Action<GrenadeCardComponent> GrenadeCardExecutionEndedEvent;

        [FileName]
        public string FragGrenadeTemplate { get; set; }

        public event Action GrenadeActivatedEvent;
        public event Action SwitchWeaponEvent;

        private WeaponComponent _grenade;
        [SyncReliable]
        public WeaponComponent Grenade
        {
            get { return _grenade; }
            private set
            {
                // Only a new non-null grenade is configured. The grenadeThrow check covers the
                // case where the grenade is assigned after the throw component was already
                // attached.
                if (value != _grenade)
                {
                    _grenade = value;
                    if (value != null)
                    {
                        if (grenadeThrow != null)
                        {
                            if (PlayerOwner.CurrentCharacter != null)
                            {
                                grenadeThrow.Initialize(ref GrenadeActivatedEvent, ref SwitchWeaponEvent, Grenade);
                            }
                        }

                        BombExplosionComponent.BombExplosionInfo bombExplosion = new BombExplosionComponent.BombExplosionInfo();
                        // Card parameters are parsed with the invariant culture, so a value like
                        // 2.5 reads the same under any locale. MinDamage, MaxDamage and
                        // ExplosionRadius fill the explosion info, while Velocity and
                        // ExplosionTime (in seconds) go to the grenade itself.
                        bombExplosion.MinDamage = float.Parse(GetCardParameterValue(card, "MinDamage"), CultureInfo.InvariantCulture);
                        bombExplosion.MaxDamage = float.Parse(GetCardParameterValue(card, "MaxDamage"), CultureInfo.InvariantCulture);
                        bombExplosion.Radius = float.Parse(GetCardParameterValue(card, "ExplosionRadius"), CultureInfo.InvariantCulture);
                        FragGrenadeComponent fragGrenade = value.GetComponent<FragGrenadeComponent>();
                        fragGrenade.Initialize(PlayerOwner, bombExplosion, false);
                        fragGrenade.VelocityLength = float.Parse(GetCardParameterValue(card, "Velocity"), CultureInfo.InvariantCulture);
                        fragGrenade.TimeBeforeExplosion = Time.FromSeconds(float.Parse(GetCardParameterValue(card, "ExplosionTime"), CultureInfo.InvariantCulture));
                    }
                }
            }
        }

        WeaponThrowComponent grenadeThrow;

        public override bool RequiresPositionningPhase()
        {
            // Makes CardDisplayManagerComponent present this card as a button rather than a card.
            return true;
        }

        protected override void InitializeCard(Card card)
        {
            base.InitializeCard(card);
            // Drops any previous throw component reference. A character that is already present is
            // handled at once, and later characters through the events.
            grenadeThrow = null;
            CharacterComponent playerCharacter = PlayerOwner.CurrentCharacter;
            if (playerCharacter != null)
            {
                OnCharacterRegistered(this, playerCharacter);
            }
            PlayerOwner.CharacterRegisteredEvent += OnCharacterRegistered;
            PlayerOwner.CharacterUnregisteredEvent += OnCharacterUnregistered;
        }

        private void OnCharacterRegistered(object sender, CharacterComponent character)
        {
            if (IsServer)
            {
                // Only the server creates the weapon. At this point grenadeThrow has not yet been
                // created for this character, so the setter skips the throw wiring and the lines
                // below do it.
                Grenade = character.AddWeapon(new WeaponConfig { WeaponTemplate = FragGrenadeTemplate }, false);
            }
            grenadeThrow = character.GameObject.AddComponent<WeaponThrowComponent>();
            if (Grenade != null) grenadeThrow.Initialize(ref GrenadeActivatedEvent, ref SwitchWeaponEvent, Grenade);
            grenadeThrow.WeaponThrownEvent += OnGrenadeThrown;
            grenadeThrow.SwitchBackToWeaponEndedEvent += OnSwitchBackToWeaponEnded;
        }

        private void OnCharacterUnregistered(object sender, CharacterComponent character)
        {
            if (grenadeThrow != null)
            {
                grenadeThrow.WeaponThrownEvent -= OnGrenadeThrown;
                grenadeThrow.SwitchBackToWeaponEndedEvent -= OnSwitchBackToWeaponEnded;
                grenadeThrow = null;
            }
            // The component is removed from the character even when no reference to it was kept.
            character.GameObject.RemoveComponent<WeaponThrowComponent>();
        }

        protected override void StartExecutionClient()
        {
            base.StartExecutionClient();
            GrenadeCardExecutionStartedEvent?.Invoke(this);
            // Grenade must already be set here; the fuse is activated before GrenadeActivatedEvent
            // is raised.
            Grenade.GetComponent<FragGrenadeComponent>().ActivateGrenade();
            GrenadeActivatedEvent?.Invoke();
        }

        protected override void StopExecutionClient()
        {
            base.StopExecutionClient();
            GrenadeCardExecutionEndedEvent?.Invoke(this);
        }

        protected override void StartExecutionServer()
        {
            base.StartExecutionServer();
            if (World.IsServer())
            {
                SwitchWeaponEvent?.Invoke();
            }
            // Subscribed on each execution and removed in StopExecutionServer, so one execution
            // adds one handler.
            Grenade.GetComponent<BombComponent>().BombExplodedEvent += OnGrenadeExploded;
        }

        protected override void StopExecutionServer()
        {
            base.StopExecutionServer();
            Grenade.GetComponent<BombComponent>().BombExplodedEvent -= OnGrenadeExploded;
        }

        private void OnGrenadeThrown()
        {
            if (IsOwner)
            {
                // Only the owner captures the throw pose. Position and rotation come from the
                // grenade's visual; the direction comes from its aim cone, else the character's
                // front, else Vector3.Front.
                Vector3 targetPosition = Grenade.Visual.WorldPosition;
                Quaternion targetRotation = Grenade.Visual.WorldRotation;
                Vector3 targetDirection = Grenade.WeaponAim == null ? PlayerOwner.CurrentCharacter?.GameObject.Front ?? Vector3.Front : Grenade.WeaponAim.GetAimCone().Direction;
                // A client owner throws locally at once; a server owner throws inside
                // ThrowGrenadeRemote.
                if (!IsServer)
                {
                    ThrowGrenade(targetPosition, targetRotation, targetDirection);
                }
                ThrowGrenadeRemote(targetPosition, targetRotation, targetDirection);
            }
        }

        [Remote(RemoteAttribute.Permission.ServerAndClient, RemoteAttribute.Permission.ServerAndClient, true)]
        void ThrowGrenadeRemote(Vector3 targetPosition, Quaternion targetRotation, Vector3 targetDirection)
        {
            RemoteRequestContext remoteContext = this.RemoteRequest();
            // When ShouldInvoke is set, the call is forwarded and this run ends. Otherwise this
            // side throws, broadcasts to the other peers and, on the server, raises
            // SwitchWeaponEvent.
            if (remoteContext.ShouldInvoke)
            {
                remoteContext.InvokeAsync(targetPosition, targetRotation, targetDirection).FireAndForget();
                return;
            }
            else
            {
                ThrowGrenade(targetPosition, targetRotation, targetDirection);
                BroadcastThrowGrenade(targetPosition, targetRotation, targetDirection);
                if (World.IsServer())
                {
                    SwitchWeaponEvent?.Invoke();
                }
            }
        }

        [Remote(RemoteAttribute.Permission.ServerAndClient, RemoteAttribute.Permission.Server, true)]
        void BroadcastThrowGrenade(Vector3 targetPosition, Quaternion targetRotation, Vector3 targetDirection)
        {
            RemoteCallContext remoteContext = this.RemoteCall(true);
            if (remoteContext.ShouldInvoke)
            {
                remoteContext.Invoke(targetPosition, targetRotation, targetDirection);
                return;
            }
            // The owner has already thrown the grenade locally, so only the other peers throw
            // here.
            if (!IsOwner)
            {
                ThrowGrenade(targetPosition, targetRotation, targetDirection);
            }
        }

        void OnSwitchBackToWeaponEnded()
        {
            if (IsServer)
            {
                // The server also puts the card into cooldown when the grenade explodes.
                State = ExecutionState.CoolingDown;
            }
        }

        void ThrowGrenade(Vector3 targetPosition, Quaternion targetRotation, Vector3 targetDirection)
        {
            // Does nothing if the grenade has no FragGrenadeComponent.
            Grenade.GetComponent<FragGrenadeComponent>()?.Throw(targetPosition, targetRotation, targetDirection, false);
        }

        private void OnGrenadeExploded(BombComponent bomb)
        {
            State = ExecutionState.CoolingDown;
        }
    }
}
