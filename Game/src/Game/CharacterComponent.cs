/*
 * Answers numeric-token reads of this component's members for a fast-access lookup. The explicit
 * IFastAccess.GetFastValue first uses the level argument to decide whether this class or its base
 * should answer. It then maps each token from 1 to 272 to one field, event or property and returns
 * its current value as object. Requests at a nonzero level go to the base implementation with the
 * level lowered by one, so the switch only serves level 0. Any unmapped token at level 0 throws
 * FastAccessException carrying that token.
 */
namespace Game
{
	public partial class CharacterComponent : Ixtarex.Engine.Component, WeaponComponent.ICurrentWeapon, Ixtarex.Aspects.IFastAccess
	{
		/// <summary>
		/// Declared as an explicit interface member, so it is reachable only through an IFastAccess
		/// reference, not as a public method of CharacterComponent. The result is the value at the
		/// moment of the call. A reference-type member comes back as the same object the component
		/// holds, so changes made through it touch component state. Value-type members such as
		/// bools or floats are boxed into a new object on each call, and changing that box leaves
		/// the component unchanged.
		/// </summary>
		object Ixtarex.Aspects.IFastAccess.GetFastValue(int token, int level)
		{
			// The level test runs before the token is looked at, so an out-of-range token is not
			// rejected here when level is nonzero. For example, token 999 with level 2 is passed
			// to base as token 999 with level 1, and what happens then is up to the base method.
			if (level != 0)
				return base.GetFastValue(token, level - 1);

			// The token numbers are literal and contiguous from 1 to 272 with no gaps, and each
			// returns a different member. Callers pass these exact numbers, so renumbering or
			// reusing a case silently hands existing callers a different value rather than
			// failing.
			switch (token)
			{
				// Several values are reachable through two tokens: a lower-case or underscored
				// name here and a PascalCase one later. For example, token 1 reads characterId
				// while token 128 reads CharacterID, and token 11 reads _horizontalRotation while
				// token 208 reads HorizontalRotation. Each token reads only its own member, so any
				// logic in the PascalCase member is not applied when the lower-case token is used.
				case 1: return characterId;
				case 2: return isSpawned;
				case 3: return player;
				case 4: return PlayerChangedEvent;
				case 5: return savedLookElevationRange;
				case 6: return LocoSpeedMultiplier;
				case 7: return RemoteSpeedMultiplier;
				case 8: return RotateSpeedMultiplier;
				case 9: return ElixirMaxStackCountCombo;
				case 10: return lookElevation;
				case 11: return _horizontalRotation;
				case 12: return _isZoomed;
				case 13: return IsGamePadConnected;
				case 14: return holdToSprint;
				case 15: return areWeUsingGamepad;
				case 16: return amIMoving;
				case 17: return wasIMoving;
				case 18: return primaryStateIsSafeToSwap;
				case 19: return safePrimaryStateSwapTypes;
				case 20: return secondaryStateIsSafeToSwap;
				case 21: return safeSecondaryStateSwapTypes;
				case 22: return temporaryUnzoomTimer;
				case 23: return unzoomedToReload;
				case 24: return turning180;
				case 25: return turn180Start;
				case 26: return reloadPressTime;
				case 27: return reloadWasInterruptedBySprint;
				case 28: return SprintCancelsReload;
				case 29: return AutoShootSwitcher;
				case 30: return ReturnToIronSightAfterReload;
				case 31: return ReloadInterruptedByAbility;
				case 32: return weaponBroke;
				case 33: return WeaponBrokeEvent;
				case 34: return _isWaitingToDie;
				case 35: return WeaponSwitchedEvent;
				case 36: return _swapToWeapon;
				case 37: return postSwapTimer;
				case 38: return VisibilityCombo;
				case 39: return CanBePulled;
				case 40: return CanBePulledChangedEvent;
				case 41: return isInvincible;
				case 42: return isCloaked;
				case 43: return rig;
				case 44: return meshHelper;
				case 45: return health;
				case 46: return aim;
				case 47: return TagComponent;
				case 48: return walkCycle;
				case 49: return FootStepEvent;
				case 50: return WeaponSwapEvent;
				case 51: return Respawned;
				case 52: return DeathEvent;
				case 53: return SpawningStateChanged;
				case 54: return MeleeEvent;
				case 55: return MeleeChargeEvent;
				case 56: return TeleportEvent;
				case 57: return TeleportWithDelayStartEvent;
				case 58: return TeleportWithDelayStopEvent;
				case 59: return CookingGrenadeEvent;
				case 60: return ThrowGrenadeEvent;
				case 61: return ReloadEvent;
				case 62: return EnterFireStateEvent;
				case 63: return EnteredDeathEvent;
				case 64: return EnteredWaitingDeathEvent;
				case 65: return PointOfViewChangedEvent;
				case 66: return CutsceneActingEndedEvent;
				case 67: return ZoomChangedEvent;
				case 68: return CharacterStunnedEvent;
				case 69: return CharacterUnStunnedEvent;
				case 70: return DamageReceivedByEquipmentEvent;
				case 71: return MeleeChargeStateChangedEvent;
				case 72: return meleeChargeState;
				case 73: return AimAssist;
				case 74: return AutoShootAssistant;
				case 75: return AutoMeleeAssistant;
				case 76: return CurrentShootingComponent;
				case 77: return ActiveBulletDeflection;
				case 78: return spatialReasoningStack;
				case 79: return readyToSpawnTime;
				case 80: return TeslaTetherAttachment;
				case 81: return speedHandicapTimer;
				case 82: return speedHandicapHandle;
				case 83: return stumbleTimer;
				case 84: return meleeStunTimer;
				case 85: return stumbleDirection;
				case 86: return stumbleSpeed;
				case 87: return stunSpeedMultiplierHandle;
				case 88: return stunRotationMultiplierHandle;
				case 89: return input;
				case 90: return autoExitSprintHelper;
				case 91: return filteredInput;
				case 92: return csm;
				case 93: return controller;
				case 94: return characterSynchronization;
				case 95: return viewKick;
				case 96: return weaponWalkSpeedModifierHandle;
				case 97: return characterCache;
				case 98: return cancelOnStopSource;
				case 99: return visComp;
				case 100: return debugComp;
				case 101: return forceFire;
				case 102: return mercsComponent;
				case 103: return multiplayer;
				case 104: return isTaggable;
				case 105: return CharacterTagAvailabilityChanged;
				case 106: return readyToPlayChangedTask;
				case 107: return isReadyToPlay;
				case 108: return characterNotReadyInputFilter;
				case 109: return visibilityHandle;
				case 110: return SlowDown;
				case 111: return SlowDownTime;
				case 112: return changeVisibilityTask;
				case 113: return SwapWeaponEnded;
				case 114: return currentWeapon;
				case 115: return friendlyFireDamageOverride;
				case 116: return visibilityComponent;
				case 117: return showVisibility;
				case 118: return WantToChargeEvent;
				case 119: return setPovLock;
				case 120: return formerMercSkinId;
				case 121: return mercSkinId;
				case 122: return stunFilters;
				case 123: return expiringStunFiltersToCancelOnDeath;
				case 124: return stunIdCounter;
				case 125: return DefaultPlayerTemplate;
				case 126: return ShootingRotationSpeedPercentage;
				// From this token on the cases use PascalCase names, with token 213 toggleSprint
				// the only lower-case name in that run. The naming alone does not tell a
				// maintainer which block a new member belongs in; the number the callers use is
				// what counts.
				case 127: return LookDirection;
				case 128: return CharacterID;
				case 129: return IsSpawned;
				case 130: return Player;
				case 131: return LookElevationRange;
				case 132: return HasAI;
				case 133: return HasCamera;
				case 134: return IsPlayer;
				case 135: return WalkAnimationSpeed;
				case 136: return WalkSpeed;
				case 137: return WalkSpeedIronsight;
				case 138: return WallSpeedMultiplier;
				case 139: return SprintAnimationSpeed;
				case 140: return SprintSpeed;
				case 141: return ClimbDuration;
				case 142: return ClimbFirstPersonAnim;
				case 143: return JumpOnDuration;
				case 144: return JumpOverDuration;
				case 145: return JumpOverHeight;
				case 146: return SpeedMultiplierAfterHit;
				case 147: return SpeedMultiplierAfterHitDuration;
				case 148: return CanRespawn;
				case 149: return RespawnCount;
				case 150: return WallRunMaxRotationTowardsWall;
				case 151: return WallRunMaxRotationOffTheWall;
				case 152: return SprintToAutoshootWaitToAimDelay;
				case 153: return SprintToAutoshootBackToSprintDelay;
				case 154: return DefaultDeathImpulseFont;
				case 155: return DefaultDeathImpulseUp;
				case 156: return ExplosionDeathImpulseFront;
				case 157: return ExplosionDeathImpulseUp;
				case 158: return TrainDeathImpulseFront;
				case 159: return TrainDeathImpulseUp;
				case 160: return ExitSprintToAutoShootDelay;
				case 161: return RotateSpeed;
				case 162: return CurrentRotationSpeed;
				case 163: return IsMenuCharacter;
				case 164: return ElixirGainMultiplier;
				case 165: return DefaultElixirMaxStackCount;
				case 166: return ElixirMaxStackCount;
				case 167: return FireEnabled;
				case 168: return SprintEnabled;
				case 169: return ZoomEnabled;
				case 170: return MeleeChargeEnabled;
				case 171: return MercClass;
				case 172: return MercClassId;
				case 173: return Level;
				case 174: return IsParkouring;
				case 175: return IsPulled;
				case 176: return IsWalking;
				case 177: return IsSprinting;
				case 178: return IsIdle;
				case 179: return WantsToRelax;
				case 180: return IsJumping;
				case 181: return IsJumpingOn;
				case 182: return IsJumpingOver;
				case 183: return IsFalling;
				case 184: return IsLanding;
				case 185: return IsClimbing;
				case 186: return IsInTouchdownState;
				case 187: return IsPositionningMissileStrike;
				case 188: return IsMeleeCharging;
				case 189: return IsWallRunning;
				case 190: return IsReloading;
				case 191: return IsSwappingWeapon;
				case 192: return IsWeaponBreaking;
				case 193: return IsTaunting;
				case 194: return IsFiring;
				case 195: return IsMeleeing;
				case 196: return IsDead;
				case 197: return HealthAmount;
				case 198: return HealthRatio;
				case 199: return IsHoldingGunDown;
				case 200: return IsCookingGrenade;
				case 201: return IsThrowingGrenade;
				case 202: return IsBacktracking;
				case 203: return PointOfView;
				case 204: return LookElevation;
				case 205: return ViewKickElevation;
				case 206: return ViewKickHorizontal;
				case 207: return LookElevationVelocity;
				case 208: return HorizontalRotation;
				case 209: return HorizontalRotationVelocity;
				case 210: return ChargeHitDone;
				case 211: return IsZoomed;
				case 212: return GoingToZoom;
				case 213: return toggleSprint;
				case 214: return SafeToSwapPointOfView;
				case 215: return TemporaryUnzoom;
				case 216: return ZoomedFromSprint;
				case 217: return MoveInput;
				case 218: return WantToSprint;
				case 219: return WantToFire;
				case 220: return WantToMelee;
				case 221: return WantToContinueMelee;
				case 222: return WantToReload;
				case 223: return WantToInterruptReload;
				case 224: return WantToTaunt;
				case 225: return WantToUseEquipment;
				case 226: return WantToActivateGrenade;
				case 227: return WantToThrowGrenade;
				case 228: return WantToCharge;
				case 229: return WeaponBroke;
				case 230: return WantToSpecialShoot;
				case 231: return CanMeleeCombo;
				case 232: return IsWaitingToDie;
				case 233: return ImmuneToHeadshots;
				case 234: return SwapToWeapon;
				case 235: return SwapDelayOver;
				case 236: return QueuedMeleeHit;
				case 237: return IsVisible;
				case 238: return OverrideAutoTransform;
				case 239: return IsInvincible;
				case 240: return IsCloaked;
				case 241: return IsOwner;
				case 242: return SquadName;
				case 243: return SquadMember;
				case 244: return MercComponent;
				case 245: return CharacterRig;
				case 246: return MeshHelper;
				case 247: return Aim;
				case 248: return Controller;
				case 249: return Health;
				case 250: return ShowDebug;
				case 251: return WalkCycle;
				case 252: return CutSceneLookRotationHorizontalLimit;
				case 253: return CutSceneLookRotationVerticalLimit;
				case 254: return CutSceneLookRotationLimitSmoothing;
				case 255: return ApplySetPointOfViewEvent;
				case 256: return AutoShootStickyWhileAiming;
				case 257: return SpatialReasoning;
				case 258: return StateMachine;
				case 259: return ReadyToSpawnTime;
				case 260: return BtRoot;
				case 261: return IsTaggable;
				case 262: return CanBeTargetedByGadgets;
				case 263: return Input;
				case 264: return IsReadyToPlay;
				// Token 265 and token 114 both read a current-weapon member, one through
				// CurrentWeapon and one through the field currentWeapon. Which one a caller gets
				// depends only on the number it passes.
				case 265: return CurrentWeapon;
				case 266: return ShowVisibility;
				case 267: return HeadHeight;
				case 268: return EyesPosition;
				case 269: return UnzoomTransitionRatio;
				case 270: return MercSkinId;
				case 271: return ShowVisibilityGraph;
				// Token 272 is the highest mapped one; a new member added at 273 extends the
				// range, and the default case below stays the catch-all for every number outside 1
				// to 272.
				case 272: return IsStunned;
				default:
					// Reached only at level 0, for token 0, negative tokens and anything above
					// 272; for example, a level-0 request for token 273 throws
					// FastAccessException(273). No fallback to base is tried for an unknown token
					// at this level.
					throw new Ixtarex.Aspects.FastAccessException(token);
			}
		}
	}
}
