/*
 * Holds the body-side state of a character and the steps of its life. OnCreate caches sibling
 * components and creates the state machine and timers. OnStart hooks health death and a
 * friendly-fire override and announces the spawn. OnStop cancels pending work, unhooks those and
 * announces the stop. Each frame OnUpdate advances the state machine, finishes a queued weapon
 * swap, and turns fire and reload wishes into weapon calls. Weapons pass through _swapToWeapon:
 * AddWeapon or RemoveCurrentWeapon put one there and EndSwap makes it current. Death sets the
 * respawn wait, and Respawn resets position, look and health.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// Which camera a character or a weapon is drawn for.
	/// </summary>
	public enum PointOfView
	{
		ThirdPerson,
		FirstPerson
	}

	/// <summary>
	/// The body of the character: its player, squad, health and weapons, its movement values, and
	/// its life cycle (spawn, death, respawn), announced through the routed character events.
	/// </summary>
	public partial class CharacterComponent
	{
		/// <summary>
		/// All three are raised on the character's game object with bubble routing. The character
		/// cache listens for all three on the world.
		/// </summary>
		public static readonly RoutedEvent<CharacterSpawnedEventArgs> CharacterSpawnedEvent = new RoutedEvent<CharacterSpawnedEventArgs>(RoutingStrategy.Bubble);
		public static readonly RoutedEvent<CharacterDeathEventArgs> CharacterDeathEvent = new RoutedEvent<CharacterDeathEventArgs>(RoutingStrategy.Bubble);
		public static readonly RoutedEvent<CharacterUnspawnedEventArgs> CharacterStoppedEvent = new RoutedEvent<CharacterUnspawnedEventArgs>(RoutingStrategy.Bubble);

		private static Dictionary<Ixtarex.Aspects.FastTokenKey, int> __FastAccessMap;
		/// <summary>
		/// Shared by every character. Each new one takes the next value in OnCreate, so ids start
		/// at 1 and 0 means not yet assigned.
		/// </summary>
		private static uint characterIdCounter;

		private uint characterId;
		private bool isSpawned;
		private PlayerComponent player;
		public event EventHandler<CharacterPlayerChangedEventArgs> PlayerChangedEvent;
		/// <summary>
		/// Holds the normal range while an override from SetLookElevationRangeOverride is in place.
		/// Null means no override.
		/// </summary>
		private Range<float>? savedLookElevationRange;
		public readonly MathCombo LocoSpeedMultiplier = new MathCombo();
		public readonly RemoteCharacterSpeedMultiplier RemoteSpeedMultiplier;
		public readonly MathCombo RotateSpeedMultiplier = new MathCombo();
		public readonly MathCombo ElixirMaxStackCountCombo = new MathCombo();
		private Angle lookElevation;
		private Angle _horizontalRotation;
		private bool _isZoomed;
		public bool IsGamePadConnected { get; set; }
		private bool holdToSprint;
		private bool areWeUsingGamepad;
		private bool amIMoving;
		private bool wasIMoving;
		/// <summary>
		/// Both flags start true, so SafeToSwapPointOfView allows a swap unless a weapon swap is
		/// pending.
		/// </summary>
		private bool primaryStateIsSafeToSwap = true;
		private HashSet<Type> safePrimaryStateSwapTypes = new HashSet<Type>();
		private bool secondaryStateIsSafeToSwap = true;
		private HashSet<Type> safeSecondaryStateSwapTypes = new HashSet<Type>();
		private SceneTimer temporaryUnzoomTimer;
		private bool unzoomedToReload;
		private bool turning180;
		private Time turn180Start;
		private Time reloadPressTime;
		private bool reloadWasInterruptedBySprint;
		public bool SprintCancelsReload { get; set; } = true;
		public bool AutoShootSwitcher { get; set; }
		public bool ReturnToIronSightAfterReload { get; set; }
		public bool ReloadInterruptedByAbility { get; set; }
		private bool weaponBroke;
		public event EventHandler WeaponBrokeEvent;
		private bool _isWaitingToDie;
		public event EventHandler<CharacterSwitchedWeaponEventArgs> WeaponSwitchedEvent;
		private WeaponComponent _swapToWeapon;
		private SceneTimer postSwapTimer;
		public readonly MathCombo VisibilityCombo = new MathCombo();
		public bool CanBePulled { get; set; } = true;
		public event EventHandler CanBePulledChangedEvent;
		private bool isInvincible;
		private bool isCloaked;
		private CharacterRigComponent rig;
		private CharacterMeshHelperComponent meshHelper;
		private HealthComponent health;
		private IWeaponAim aim;
		public Component TagComponent { get; set; }
		private Component walkCycle;
		public event EventHandler FootStepEvent;
		public event EventHandler WeaponSwapEvent;
		public event EventHandler Respawned;
		public event EventHandler<DamageReceivedEventArgs> DeathEvent;
		public event EventHandler<CharacterSpawningStateChangedEventArgs> SpawningStateChanged;
		public event EventHandler<MeleeBlow> MeleeEvent;
		public event EventHandler MeleeChargeEvent;
		public event EventHandler TeleportEvent;
		public event EventHandler TeleportWithDelayStartEvent;
		public event EventHandler TeleportWithDelayStopEvent;
		public event EventHandler CookingGrenadeEvent;
		public event EventHandler ThrowGrenadeEvent;
		public event EventHandler ReloadEvent;
		public event EventHandler EnterFireStateEvent;
		public event EventHandler<DamageReceivedEventArgs> EnteredDeathEvent;
		public event EventHandler<CharacterWaitsForDeathEventArgs> EnteredWaitingDeathEvent;
		public event EventHandler<PointOfViewChangedArgs> PointOfViewChangedEvent;
		public event EventHandler CutsceneActingEndedEvent;
		public event EventHandler ZoomChangedEvent;
		public event EventHandler<CharacterStunnedEventArgs> CharacterStunnedEvent;
		public event EventHandler<CharacterUnStunnedEventArgs> CharacterUnStunnedEvent;
		public event EventHandler<DamageReceivedEventArgs> DamageReceivedByEquipmentEvent;
		public event EventHandler MeleeChargeStateChangedEvent;
		private int meleeChargeState;
		public bool AimAssist { get; set; } = true;
		public bool AutoShootAssistant { get; set; }
		public bool AutoMeleeAssistant { get; set; }
		public WeaponComponent CurrentShootingComponent { get; private set; }
		public BulletDeflectionComponent ActiveBulletDeflection { get; set; }
		private Stack<object> spatialReasoningStack = new Stack<object>();
		internal Time readyToSpawnTime;
		public GameObject TeslaTetherAttachment { get; set; }
		private SceneTimer speedHandicapTimer;
		private MathCombo.Handle speedHandicapHandle;
		private SceneTimer stumbleTimer;
		private SceneTimer meleeStunTimer;
		private Vector3 stumbleDirection;
		private float stumbleSpeed;
		private MathCombo.Handle stunSpeedMultiplierHandle;
		private MathCombo.Handle stunRotationMultiplierHandle;
		private CharacterInputComponent input;
		private object autoExitSprintHelper;
		private CharacterInputComponent filteredInput;
		private CharacterStateMachine csm;
		private CharacterControllerComponent controller;
		private Component characterSynchronization;
		private Vector2 viewKick;
		private MathCombo.Handle weaponWalkSpeedModifierHandle;
		private CharacterCacheComponent characterCache;
		private CancellationTokenSource cancelOnStopSource;
		private Component visComp;
		private Component debugComp;
		private bool forceFire;
		private MercsComponent mercsComponent;
		private MultiplayerComponent multiplayer;
		private bool isTaggable = true;
		public event EventHandler CharacterTagAvailabilityChanged;
		private Task readyToPlayChangedTask;
		private bool isReadyToPlay;
		private object characterNotReadyInputFilter;
		private MathCombo.Handle visibilityHandle;
		public float SlowDown { get; set; } = 1f;
		public Time SlowDownTime { get; set; }
		private Task changeVisibilityTask;
		public event Action SwapWeaponEnded;
		private WeaponComponent currentWeapon;
		private WeaponComponent previousWeapon;
		private FriendlyFireDamageOverride friendlyFireDamageOverride;
		private Component visibilityComponent;
		private bool showVisibility;
		public event EventHandler WantToChargeEvent;
		private SemaphoreSlim setPovLock = new SemaphoreSlim(1, 1);
		private int formerMercSkinId;
		private int mercSkinId;
		/// <summary>
		/// IsStunned is true while this holds any entry.
		/// </summary>
		private Dictionary<int, object> stunFilters = new Dictionary<int, object>();
		private List<int> expiringStunFiltersToCancelOnDeath = new List<int>();
		private int stunIdCounter;
		private PointOfView pointOfView;
		private int pulseDaggerTagCount;

		public CharacterComponent()
		{
			// A field initializer cannot reference this, so the constructor builds the multiplier
			// that needs the character.
			RemoteSpeedMultiplier = new RemoteCharacterSpeedMultiplier(this);
		}

		/// <summary>
		/// The template of the player object made for a character that gets no player (an AI).
		/// </summary>
		public string DefaultPlayerTemplate { get; set; }
		public float ShootingRotationSpeedPercentage { get; set; } = 100f;

		/// <summary>
		/// Where the character looks: its facing, raised by the look elevation.
		/// </summary>
		public Vector3 LookDirection => GameObject.WorldRotation * (Quaternion.FromAngleAxis(-LookElevation.Radians, Vector3.Right) * Vector3.Front);

		public uint CharacterID => characterId;
		public bool IsSpawned => isSpawned;

		/// <summary>
		/// The player the character plays for; the player's CurrentCharacter follows.
		/// </summary>
		public PlayerComponent Player
		{
			get { return player; }
			set
			{
				var previous = player;
				// When NotifySet reports no change, the rest is skipped and no event fires.
				if (!NotifySet(ref player, value))
					return;
				// The old player is cleared only if it still points at this character, so a player
				// that has already moved to another character keeps it.
				if (previous != null && previous.CurrentCharacter == this)
					previous.CurrentCharacter = null;
				if (value != null)
				{
					value.CurrentCharacter = this;
					// The character's squad member takes the new player's squad name. When the
					// character has none of its own, SquadMember is the player's, so the name is
					// copied onto itself.
					if (SquadMember != null && value.SquadMember != null)
						SquadMember.SquadName = value.SquadMember.SquadName;
				}
				// The previous player is passed along and may be null.
				PlayerChangedEvent?.Invoke(this, new CharacterPlayerChangedEventArgs(this, previous));
			}
		}

		/// <summary>
		/// Degrees; LookElevation stays inside it.
		/// </summary>
		public Range<float> LookElevationRange { get; set; } = new Range<float>(-80f, 80f);
		public bool HasAI { get; set; }
		public bool HasCamera { get; set; } = true;
		public bool IsPlayer => !HasAI;
		public float WalkAnimationSpeed { get; set; } = 1f;
		public float WalkSpeed { get; set; } = 4f;
		public float WalkSpeedIronsight { get; set; } = 2f;
		public float WallSpeedMultiplier { get; set; } = 1f;
		public float SprintAnimationSpeed { get; set; } = 1f;
		public float SprintSpeed { get; set; } = 7f;
		public Time ClimbDuration { get; set; } = Time.FromSeconds(0.8);
		public string ClimbFirstPersonAnim { get; set; }
		public Time JumpOnDuration { get; set; } = Time.FromSeconds(0.5);
		public Time JumpOverDuration { get; set; } = Time.FromSeconds(0.6);
		public float JumpOverHeight { get; set; } = 1f;
		public float SpeedMultiplierAfterHit { get; set; } = 1f;
		public Time SpeedMultiplierAfterHitDuration { get; set; }

		/// <summary>
		/// Whether the character comes back after death, and how many more times; a negative count
		/// sets no limit.
		/// </summary>
		public bool CanRespawn { get; set; } = true;
		public int RespawnCount { get; set; } = -1;
		public Angle WallRunMaxRotationTowardsWall { get; set; }
		public Angle WallRunMaxRotationOffTheWall { get; set; }
		public Time SprintToAutoshootWaitToAimDelay { get; set; }
		public Time SprintToAutoshootBackToSprintDelay { get; set; }
		public float DefaultDeathImpulseFont { get; set; }
		public float DefaultDeathImpulseUp { get; set; }
		public float ExplosionDeathImpulseFront { get; set; }
		public float ExplosionDeathImpulseUp { get; set; }
		public float TrainDeathImpulseFront { get; set; }
		public float TrainDeathImpulseUp { get; set; }
		public Time ExitSprintToAutoShootDelay { get; set; }

		/// <summary>
		/// Degrees per second at full turn input, before RotateSpeedMultiplier.
		/// </summary>
		public float RotateSpeed { get; set; } = 180f;
		/// <summary>
		/// Example: a RotateSpeed of 180 with a RotateSpeedMultiplier value of 0.5 gives 90 degrees
		/// per second.
		/// </summary>
		public float CurrentRotationSpeed => RotateSpeed * RotateSpeedMultiplier;
		public bool IsMenuCharacter { get; set; }
		public float ElixirGainMultiplier { get; set; } = 1f;
		public int DefaultElixirMaxStackCount { get; set; }
		/// <summary>
		/// The cast truncates. Example: a default of 3 with a combo value of 1.5 gives 4.5, which
		/// becomes 4.
		/// </summary>
		public int ElixirMaxStackCount => (int)(DefaultElixirMaxStackCount * ElixirMaxStackCountCombo);
		public bool FireEnabled { get; set; } = true;
		public bool SprintEnabled { get; set; } = true;
		public bool ZoomEnabled { get; set; } = true;
		public bool MeleeChargeEnabled { get; set; } = true;
		public string MercClass { get; set; }
		public int MercClassId { get; set; }
		public int Level { get; set; } = 1;
		public bool IsParkouring { get; set; }
		public bool IsPulled { get; set; }
		/// <summary>
		/// Walking and sprinting split the moving states on IsSprinting, and both are false with no
		/// controller. IsIdle, in contrast, counts a missing controller as idle.
		/// </summary>
		public bool IsWalking => !IsDead && controller != null && controller.Velocity.LengthSq > 0 && !IsSprinting;
		public bool IsSprinting => !IsDead && SprintEnabled && WantToSprint && controller != null && controller.Velocity.LengthSq > 0;
		public bool IsIdle => !IsDead && (controller == null || controller.Velocity.LengthSq == 0);
		public bool WantsToRelax { get; set; }
		public bool IsJumping { get; set; }
		public bool IsJumpingOn { get; set; }
		public bool IsJumpingOver { get; set; }
		public bool IsFalling { get; set; }
		public bool IsLanding { get; set; }
		public bool IsClimbing { get; set; }
		public bool IsInTouchdownState { get; set; }
		public bool IsPositionningMissileStrike { get; set; }
		public bool IsMeleeCharging { get; set; }
		public bool IsWallRunning { get; set; }
		public bool IsReloading => currentWeapon != null && currentWeapon.IsReloading;
		public bool IsSwappingWeapon => _swapToWeapon != null;
		public bool IsWeaponBreaking { get; set; }
		public bool IsTaunting { get; set; }
		public bool IsFiring => currentWeapon != null && currentWeapon.TriggerPulled;
		public bool IsMeleeing { get; set; }
		/// <summary>
		/// A character without a HealthComponent is never dead and reports a health amount of 0.
		/// </summary>
		public bool IsDead => health != null && !health.Alive;
		public float HealthAmount => health != null ? health.Amount : 0f;
		/// <summary>
		/// Guarded against a Max of zero or less. Example: an Amount of 30 with a Max of 120 gives
		/// 0.25.
		/// </summary>
		public float HealthRatio => health != null && health.Max > 0 ? health.Amount / health.Max : 0f;
		public bool IsHoldingGunDown { get; set; }
		public bool IsCookingGrenade { get; set; }
		public bool IsThrowingGrenade { get; set; }
		public bool IsBacktracking { get; set; }

		/// <summary>
		/// Raises PointOfViewChangedEvent when it changes.
		/// </summary>
		public PointOfView PointOfView
		{
			get { return pointOfView; }
			set
			{
				// PointOfViewChangedEvent fires only when NotifySet reports a change, with the new
				// value.
				if (NotifySet(ref pointOfView, value))
					PointOfViewChangedEvent?.Invoke(this, new PointOfViewChangedArgs(value));
			}
		}

		public Angle LookElevation
		{
			get { return lookElevation; }
			// The value is clamped in degrees against the current range. Example: with the default
			// -80..80, setting 95 degrees stores 80.
			set { lookElevation = Angle.FromDegrees(LookElevationRange.Clamp(value.Degrees)); }
		}

		public Angle ViewKickElevation => Angle.FromDegrees(viewKick.Y);
		public Angle ViewKickHorizontal => Angle.FromDegrees(viewKick.X);
		public float LookElevationVelocity { get; set; }

		public Angle HorizontalRotation
		{
			get { return _horizontalRotation; }
			set
			{
				_horizontalRotation = value;
				// The game object's world rotation is replaced by a pure turn around Up, so any
				// other rotation it had is lost.
				if (GameObject != null)
					GameObject.WorldRotation = Quaternion.FromAngleAxis(value.Radians, Vector3.Up);
			}
		}

		public float HorizontalRotationVelocity { get; set; }
		public bool ChargeHitDone { get; set; }
		public bool IsZoomed => _isZoomed;
		public bool GoingToZoom { get; set; }
		private bool toggleSprint;
		/// <summary>
		/// Requires both state flags and no queued weapon swap.
		/// </summary>
		public bool SafeToSwapPointOfView => primaryStateIsSafeToSwap && secondaryStateIsSafeToSwap && !IsSwappingWeapon;
		public bool TemporaryUnzoom { get; set; }
		public bool ZoomedFromSprint { get; set; }
		public Vector2 MoveInput { get; set; }
		public bool WantToSprint { get; set; }
		public bool WantToFire { get; set; }
		public bool WantToMelee { get; set; }
		public bool WantToContinueMelee { get; set; }
		public bool WantToReload { get; set; }
		public bool WantToInterruptReload { get; set; }
		public bool WantToTaunt { get; set; }
		public bool WantToUseEquipment { get; set; }
		public bool WantToActivateGrenade { get; set; }
		public bool WantToThrowGrenade { get; set; }
		public bool WantToCharge { get; set; }
		public bool WeaponBroke => weaponBroke;
		public bool WantToSpecialShoot { get; set; }
		public bool CanMeleeCombo { get; set; }
		public bool IsWaitingToDie => _isWaitingToDie;
		public bool ImmuneToHeadshots { get; set; }
		public WeaponComponent SwapToWeapon => _swapToWeapon;
		/// <summary>
		/// True when no post-swap timer exists or it is not Started. EndSwap starts it after every
		/// swap.
		/// </summary>
		public bool SwapDelayOver => postSwapTimer == null || !postSwapTimer.Started;
		public bool QueuedMeleeHit { get; set; }
		/// <summary>
		/// Needs a positive combined visibility value and no cloak.
		/// </summary>
		public bool IsVisible => VisibilityCombo.Value > 0 && !IsCloaked;
		public bool OverrideAutoTransform { get; set; }

		public bool IsInvincible
		{
			get { return isInvincible; }
			set { isInvincible = value; }
		}

		public bool IsCloaked
		{
			get { return isCloaked; }
			set { isCloaked = value; }
		}

		/// <summary>
		/// True for the character of the local player.
		/// </summary>
		public bool IsOwner => player != null && multiplayer != null && multiplayer.MyPlayer == player;
		public string SquadName => SquadMember?.SquadName;

		/// <summary>
		/// The character's own squad member, or else its player's.
		/// </summary>
		public SquadMemberComponent SquadMember => GetComponent<SquadMemberComponent>() ?? player?.SquadMember;
		internal MercIdentifierComponent MercComponent => GetComponent<MercIdentifierComponent>();
		public CharacterRigComponent CharacterRig => rig;
		public CharacterMeshHelperComponent MeshHelper => meshHelper;
		public IWeaponAim Aim => aim;
		public CharacterControllerComponent Controller => controller;
		public HealthComponent Health => health;
		public bool ShowDebug { get; set; }
		public Component WalkCycle => walkCycle;
		public Angle CutSceneLookRotationHorizontalLimit { get; set; }
		public Angle CutSceneLookRotationVerticalLimit { get; set; }
		public float CutSceneLookRotationLimitSmoothing { get; set; }

		/// <summary>
		/// Run, one after the other, when a point of view is applied to the character.
		/// </summary>
		public readonly SetPointOfViewEvent ApplySetPointOfViewEvent = new SetPointOfViewEvent();
		public bool AutoShootStickyWhileAiming { get; set; }
		/// <summary>
		/// Returns the most recently pushed entry of the stack, or null when it is empty.
		/// </summary>
		public object SpatialReasoning => spatialReasoningStack.Count > 0 ? spatialReasoningStack.Peek() : null;
		public CharacterStateMachine StateMachine => csm;

		/// <summary>
		/// How long a dead character waits before it may respawn.
		/// </summary>
		public Time ReadyToSpawnTime { get; set; } = Time.FromSeconds(3);
		public object BtRoot { get; set; }

		public bool IsTaggable
		{
			get { return isTaggable; }
			set
			{
				if (isTaggable == value)
					return;
				isTaggable = value;
				CharacterTagAvailabilityChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool CanBeTargetedByGadgets => !IsDead && !IsCloaked && !IsInvincible;
		public CharacterInputComponent Input => input;
		public bool IsReadyToPlay => isReadyToPlay;
		public WeaponComponent CurrentWeapon => currentWeapon;
		public bool ShowVisibility
		{
			get { return showVisibility; }
			set { showVisibility = value; }
		}
		/// <summary>
		/// A fixed standing height from CharacterHeight, the same for every pose.
		/// </summary>
		public float HeadHeight => CharacterHeight();
		/// <summary>
		/// Recomputed from the game object's feet position on every read.
		/// </summary>
		public Vector3 EyesPosition => HeadPosition(GameObject.WorldPosition);
		public float UnzoomTransitionRatio { get; set; }
		public int MercSkinId => mercSkinId;
		public bool ShowVisibilityGraph { get; set; }
		public bool IsStunned => stunFilters.Count > 0;

		/// <summary>
		/// How many pulse-dagger tags are on the character.
		/// </summary>
		public int PulseDaggerTagCount
		{
			get { return pulseDaggerTagCount; }
			set { NotifySet(ref pulseDaggerTagCount, value); }
		}

		/// <summary>
		/// A standing character's height, to its eyes.
		/// </summary>
		public static float CharacterHeight()
		{
			// A constant for every character. HeadHeight, HeadPosition and CanSee all depend on
			// it.
			return 1.7f;
		}

		/// <summary>
		/// Adds CharacterHeight straight up from the given feet position.
		/// </summary>
		public static Vector3 HeadPosition(Vector3 feetPosition)
		{
			return feetPosition + Vector3.Up * CharacterHeight();
		}

		/// <summary>
		/// True when nothing that blocks the line of sight stands between the two points; with
		/// atHeadHeight both points are feet positions and the line runs between the heads.
		/// </summary>
		public static bool CanSee(Vector3 from, Vector3 to, World world, bool atHeadHeight)
		{
			if (atHeadHeight)
			{
				from = HeadPosition(from);
				to = HeadPosition(to);
			}
			// Any collider on the visibility line-of-sight mask between the two points blocks
			// sight. Colliders on other masks do not.
			return !world.CollideAnyWithLine(new Line3(from, to), CollisionMask.VisibilityLineOfSight);
		}

		public bool CanSee(CharacterComponent other)
		{
			// Both feet positions are raised to head height, so sight is tested eye to eye.
			return CanSee(GameObject.WorldPosition, other.GameObject.WorldPosition, World, true);
		}

		protected override void OnCreate()
		{
			base.OnCreate();
			// Sibling components are looked up once and cached. Any of them may be missing, which
			// is why most users here check for null.
			health = GetComponent<HealthComponent>();
			rig = GetComponent<CharacterRigComponent>();
			meshHelper = GetComponent<CharacterMeshHelperComponent>();
			input = GetComponent<CharacterInputComponent>();
			// The filtered input starts as the raw input.
			filteredInput = input;
			controller = GetComponent<CharacterControllerComponent>();
			aim = GetComponent<IWeaponAim>();
			multiplayer = World.LevelComponents.GetComponent<MultiplayerComponent>();
			characterCache = World.GetCharacterCache();
			// Without a meta game, mercsComponent stays null.
			mercsComponent = World.GetMetaGame()?.GetComponent<MercsComponent>();
			csm = new CharacterStateMachine();
			postSwapTimer = new SceneTimer(World);
			temporaryUnzoomTimer = new SceneTimer(World);
			// An id already set is kept. Otherwise the shared counter is pre-incremented, so the
			// first character gets 1.
			if (characterId == 0)
				characterId = ++characterIdCounter;
		}

		public override void OnStart()
		{
			base.OnStart();
			// A fresh source is made on every start, and OnStop cancels it.
			cancelOnStopSource = new CancellationTokenSource();
			if (health != null)
				health.DeathEvent += OnHealthDeath;
			// The friendly-fire override is built from the squad member found at start. A
			// character with no squad member gets none.
			if (SquadMember != null)
			{
				friendlyFireDamageOverride = new FriendlyFireDamageOverride(SquadMember);
				health?.AddDamageOverride(friendlyFireDamageOverride);
			}
			// Both flags are set before the events below, so their handlers already see the
			// character as spawned and ready.
			isSpawned = true;
			isReadyToPlay = true;
			SpawningStateChanged?.Invoke(this, new CharacterSpawningStateChangedEventArgs(this, true));
			// The character cache adds the character on this event.
			GameObject.RaiseEvent(CharacterSpawnedEvent, new CharacterSpawnedEventArgs(this));
		}

		public override void OnStop()
		{
			base.OnStop();
			// Cancels first, before health is unhooked and the stopped event is raised.
			cancelOnStopSource?.Cancel();
			if (health != null)
			{
				health.DeathEvent -= OnHealthDeath;
				health.RemoveDamageOverride(friendlyFireDamageOverride);
			}
			isSpawned = false;
			isReadyToPlay = false;
			// The character cache drops the character on this event.
			GameObject.RaiseEvent(CharacterStoppedEvent, new CharacterUnspawnedEventArgs(this));
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			// The state machine runs first each frame, with the frame's delta time, before the
			// swap and weapon steps.
			csm.Update(World.DeltaTime);
			if (_swapToWeapon != null)
				EndSwap();
			if (currentWeapon != null)
			{
				// Recomputed every frame, so the trigger is released as soon as any condition
				// fails. Example: WantToFire set while stunned leaves the trigger released.
				currentWeapon.TriggerPulled = WantToFire && FireEnabled && !IsDead && !IsStunned;
				if (WantToReload && !IsDead)
				{
					// The wish is consumed before the attempt, so a refused reload is not retried
					// every frame. While dead the wish is kept and is acted on in the first update
					// after respawn. ReloadEvent fires only when Reload reports success.
					WantToReload = false;
					if (currentWeapon.Reload())
						ReloadEvent?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		private void OnHealthDeath(object sender, DamageReceivedEventArgs e)
		{
			// The trigger and the fire wish are cleared at once, without waiting for the next
			// update.
			if (currentWeapon != null)
				currentWeapon.TriggerPulled = false;
			WantToFire = false;
			// Example: dying at a total time of 60 s with the default 3 s wait gives a
			// readyToSpawnTime of 63 s.
			readyToSpawnTime = World.TotalTime + ReadyToSpawnTime;
			// The plain events fire first, in this order, then the routed event.
			DeathEvent?.Invoke(this, e);
			EnteredDeathEvent?.Invoke(this, e);
			GameObject.RaiseEvent(CharacterDeathEvent, new CharacterDeathEventArgs(this, e.Damage));
		}

		/// <summary>
		/// Brings a dead (or pooled) character back at the position, facing the rotation, with
		/// full health, drawn there; one respawn fewer is left.
		/// </summary>
		public void Respawn(Vector3 position, Angle horizontalRotation)
		{
			// Only a positive count goes down. A negative count means no limit and is left as it
			// is, and so is 0.
			if (RespawnCount > 0)
				RespawnCount--;
			GameObject.WorldPosition = position;
			// Setting HorizontalRotation also sets the object's world rotation. The look elevation
			// is then reset to level.
			HorizontalRotation = horizontalRotation;
			LookElevation = Angle.Zero;
			// Health is refilled by setting Amount to Max.
			if (health != null)
				health.Amount = health.Max;
			Log.Info("render: " + GameObject.Name + " respawns at " + position);
			Respawned?.Invoke(this, EventArgs.Empty);
			// Raising CharacterSpawnedEvent again lets the character cache see the respawn, and
			// its duplicate check keeps a single entry.
			GameObject.RaiseEvent(CharacterSpawnedEvent, new CharacterSpawnedEventArgs(this));
		}

		/// <summary>
		/// Makes a weapon from the config's template (with its attachments) in the character's
		/// hands. With equip it becomes the current weapon, at once when instant, else on the next
		/// frame.
		/// </summary>
		public WeaponComponent AddWeapon(WeaponConfig config, bool equip, bool instant = false)
		{
			// The weapon object is made as a child of the character's object, and each attachment
			// as a child of the weapon object.
			var weaponObject = GameObject.AddGameObjectFromFile(config.WeaponTemplate);
			if (config.AttachmentTemplates != null)
			{
				foreach (var attachment in config.AttachmentTemplates)
					weaponObject.AddGameObjectFromFile(attachment);
			}
			var weapon = weaponObject.GetComponent<WeaponComponent>();
			// If the template has no WeaponComponent, the made object is destroyed again and null
			// is returned.
			if (weapon == null)
			{
				weaponObject.Destroy();
				return null;
			}
			// Owner is the player the character has at this moment.
			weapon.Owner = player;
			// Fetches aim again if OnCreate found none.
			weapon.WeaponAim = aim ?? (aim = GetComponent<IWeaponAim>());
			weapon.DamageSource = GetComponent<DamageSourceComponent>();
			if (equip)
			{
				// Equipping only queues the weapon. A second equipping AddWeapon before the next
				// update replaces the queued one, and that one never becomes current.
				_swapToWeapon = weapon;
				WeaponSwapEvent?.Invoke(this, EventArgs.Empty);
				if (instant)
					EndSwap();
			}
			return weapon;
		}

		/// <summary>
		/// Takes the weapon out of the character's hands and destroys it.
		/// </summary>
		public void RemoveWeapon(WeaponComponent weapon)
		{
			if (weapon == null)
				return;
			// The current and queued references are cleared before the destroy, so OnUpdate and
			// EndSwap never pick up the removed weapon.
			if (weapon == currentWeapon)
			{
				currentWeapon = null;
				CurrentShootingComponent = null;
			}
			if (weapon == _swapToWeapon)
				_swapToWeapon = null;
			weapon.GameObject.Destroy();
		}

		/// <summary>
		/// Removes the current weapon; with selectNext the weapon held before it becomes current
		/// again, else another weapon the character holds.
		/// </summary>
		public void RemoveCurrentWeapon(bool selectNext)
		{
			var previous = previousWeapon;
			RemoveWeapon(currentWeapon);
			if (selectNext)
			{
				// Falls back to the first weapon on the character's object that is not destroyed.
				// With none left, nothing is equipped and no switch event fires. The swap ends at
				// once, and since currentWeapon was just cleared, previousWeapon becomes null.
				_swapToWeapon = previous != null && !previous.GameObject.IsDestroyed ? previous : GameObject.AllComponents.OfType<WeaponComponent>().FirstOrDefault(x => !x.GameObject.IsDestroyed);
				if (_swapToWeapon != null)
					EndSwap();
			}
		}

		private void EndSwap()
		{
			// The outgoing weapon becomes previousWeapon, which RemoveCurrentWeapon returns to.
			previousWeapon = currentWeapon;
			currentWeapon = _swapToWeapon;
			CurrentShootingComponent = currentWeapon;
			_swapToWeapon = null;
			// Starting the timer makes SwapDelayOver false until the timer is no longer Started.
			postSwapTimer.StartTimer();
			WeaponSwitchedEvent?.Invoke(this, new CharacterSwitchedWeaponEventArgs(this));
			SwapWeaponEnded?.Invoke();
		}

		public void Unzoom()
		{
			// ZoomChangedEvent fires only when zoom was on.
			if (!_isZoomed)
				return;
			_isZoomed = false;
			ZoomChangedEvent?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Limits the look elevation to range until RemoveLookElevationRangeOverride.
		/// </summary>
		public void SetLookElevationRangeOverride(Range<float> range)
		{
			// Only the first override saves the range, so after several overrides in a row the
			// removal still restores the range from before them.
			if (savedLookElevationRange == null)
				savedLookElevationRange = LookElevationRange;
			LookElevationRange = range;
			// Setting the elevation again clamps it into the new range. Example: an elevation of
			// 60 with a new range of -30..30 becomes 30.
			LookElevation = lookElevation;
		}

		public void RemoveLookElevationRangeOverride()
		{
			// With no override in place this does nothing. Restoring keeps the current elevation
			// as it is.
			if (savedLookElevationRange == null)
				return;
			LookElevationRange = savedLookElevationRange.Value;
			savedLookElevationRange = null;
		}
	}
}
