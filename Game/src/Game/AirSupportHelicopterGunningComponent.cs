/*
 * Drives a helicopter's front gun in bursts. On the server it picks the nearest living, targetable
 * character outside the owner's squad that can see the helicopter, fires for BurstTime, then
 * pauses for BurstInterval before choosing again. Setting GunningParams, through Initialize or
 * sync, reaches OnPropertyChanged, which configures the WeaponComponent and sets Initialized;
 * OnUpdate does nothing until then. IsFiring and CurrentTarget are synced, so non-server instances
 * only mirror the trigger state while their gun fires blanks. The gun uses this component as its
 * IWeaponAim, and GetAimCone scatters each shot inside GunningParams.shootingRadius around the
 * target.
 */
using Ixtarex.Engine;
using Ixtarex.Templates;
using System.Linq;
using Ixtarex.Util;
using Ixtarex.Aspects;
using System.ComponentModel;

namespace Game
{
	[Component("Game Specific/Cards/Air Support Helicopter Gunning")]
	public class AirSupportHelicopterGunningComponent : Ixtarex.Engine.Component, IWeaponAim
	{
		enum TargetAcquisitionResult
		{
			LostTarget,
			NewTarget,
			SameTarget,
			NoTargetAvailable
		}


		public Time BurstTime { get; set; } = Time.FromSeconds(3.0f);
		public Time BurstInterval { get; set; } = Time.FromSeconds(3.0f);
		public bool LoseTargetBetweenBurst { get; set; } = true;

		/// <summary>
		/// True on the server, and also in any world that is not a server slave, so such a world
		/// runs the targeting logic itself.
		/// </summary>
		bool IsServer { get => World.Synchronization.IsServer || !World.Synchronization.IsServerSlave; }
		public bool Initialized { get; private set; } = false;
		public bool CanShoot { get; set; } = true;

		SceneTimer burstTimer;
		SceneTimer burstIntervalTimer;

		WeaponComponent frontGun;
		GameObject firingPoint;
		AnimatorComponent helicopterAnimator;
		AirSupportHelicopterAnimatorProxy helicopterAnimatorProxy;

		AirSupportHelicopterGunningParameters gunningParams;
		[SyncReliable, TemplateIgnore(true)]
		private AirSupportHelicopterGunningParameters GunningParams
		{
			get => gunningParams;
			set => NotifySet(ref gunningParams, value);
		}

		[TemplateIgnore(true), Sync]
		GameObject CurrentTarget { get; set; } = null;

		[TemplateIgnore(true), Sync]
		public bool IsFiring { get; set; } = false;
		/// <summary>
		/// Aim point used by GetAimCone when CurrentTarget is null; it is refreshed on each pass
		/// that acquires or keeps a target.
		/// </summary>
		private Vector3 lastKnownTargetPosition;

		#region Targeting
		private static float GetDistanceToStop(float currentSpeed, float decelerationRate)
		{
			return currentSpeed * currentSpeed / (2.0f * decelerationRate);
		}

		public void Initialize(AirSupportHelicopterGunningParameters helicopterParams)
		{
			GunningParams = helicopterParams;
		}

		private bool IsValidTarget(GameObject target)
		{
			CharacterComponent character = target.GetComponent<CharacterComponent>();
			SquadMemberComponent squadMember = character?.SquadMember;
			SquadMemberComponent squadMemberOwner = GunningParams?.owner?.SquadMember;
			// Both squad members must exist, so every candidate is rejected while GunningParams
			// has no owner.
			if (character.IsDead == false && character.Enabled && character.CanBeTargetedByGadgets && squadMember != null && squadMemberOwner != null 
				&& squadMember.SameSquad(squadMemberOwner) == false && CharacterComponent.CanSee(character.GameObject.WorldPosition, GameObject.WorldPosition, World, true)
			)
			{
				return true;
			}
			return false;
		}

		void SetupGun()
		{
			// Without an owner the gun is left unconfigured and Initialized stays false, so
			// OnUpdate never drives it.
			if (GunningParams.owner != null)
			{
				frontGun.DamageMin = GunningParams.damagePerBullet;
				frontGun.DamageMax = GunningParams.damagePerBullet;
				frontGun.FireRateHeld = GunningParams.fireRate;
				frontGun.InfiniteAmmo = true;
				frontGun.WeaponAim = this;
				frontGun.WeaponAnimator = helicopterAnimatorProxy;
				frontGun.Owner = GunningParams.owner;
				frontGun.DamageSource = GetComponent<DamageSourceComponent>();
				frontGun.Firepoint.WorldPosition = firingPoint.WorldPosition;
				frontGun.Firepoint.WorldRotation = firingPoint.WorldRotation;
				// Non-server instances fire blanks, driven only by the synced IsFiring.
				frontGun.FireBlanks = !IsServer;
				// Unsubscribed again in OnStop or in OnPlayerOwnerDisconnected.
				frontGun.Owner.PlayerDisconnected += OnPlayerOwnerDisconnected;
				BurstTime = GunningParams.burstTime;
				BurstInterval = GunningParams.timeBetweenBurst;
				Initialized = true;
			}
		}

		public override void OnStart()
		{
			frontGun = GetComponent<WeaponComponent>();
			// FirstOrDefault may yield null; the proxy then stays null and the animation updates
			// in OnUpdate are skipped.
			helicopterAnimator = GameObject.GetChildByName("FrontInverter").AllComponents.OfType<AnimatorComponent>().FirstOrDefault();
			if (helicopterAnimator != null)
				helicopterAnimatorProxy = new AirSupportHelicopterAnimatorProxy(helicopterAnimator);
			firingPoint = GameObject.GetChildByName("att_Helicopter_FrontGun_fx", true);
			burstTimer = new SceneTimer(World);
			burstIntervalTimer = new SceneTimer(World);

			CharacterCacheComponent characterCache = World.GetCharacterCache();
			characterCache.CharacterDeathEvent += OnCharacterDeath;
			characterCache.CharacterStoppedEvent += OnCharacterStopped;
		}

		public override void OnStop()
		{
			base.OnStop();
			if (frontGun.Owner != null)
			{
				frontGun.Owner.PlayerDisconnected -= OnPlayerOwnerDisconnected;
			}

			CharacterCacheComponent characterCache = World.GetCharacterCache();
			characterCache.CharacterDeathEvent -= OnCharacterDeath;
			characterCache.CharacterStoppedEvent -= OnCharacterStopped;
		}

		private void OnCharacterDeath(object sender, CharacterDeathEventArgs args)
		{
			if (IsServer)
			{
				if (CurrentTarget == args.Character.GameObject)
				{
					LoseTarget();
				}
			}
		}

		private void OnCharacterStopped(object sender, CharacterUnspawnedEventArgs args)
		{
			if (IsServer)
			{
				if (CurrentTarget == args.Character.GameObject)
				{
					LoseTarget();
				}
			}
		}

		/// <summary>
		/// Detaches the owner and stops shooting for good; no code here sets CanShoot back to true.
		/// </summary>
		private void OnPlayerOwnerDisconnected()
		{
			if (frontGun.Owner != null)
			{
				frontGun.Owner.PlayerDisconnected -= OnPlayerOwnerDisconnected;
				frontGun.Owner = null;
			}
			CanShoot = false;
		}

		/// <summary>
		/// Starting the interval timer makes the next acquisition wait BurstInterval.
		/// </summary>
		private void LoseTarget()
		{
			burstTimer.StopTimer();
			burstIntervalTimer.StartTimer();
			IsFiring = false;
			CurrentTarget = null;
		}

		private bool AcquireTarget()
		{
			var characterCache = World.GetCharacterCache();
			var potentialTargets = characterCache.Characters.Where(x => IsValidTarget(x.Character.GameObject));

			if (potentialTargets.Any())
			{
				var target = potentialTargets.MinBy(x => Vector3.Distance(x.Character.GameObject.WorldPosition, GameObject.WorldPosition));
				CurrentTarget = target.Character.GameObject;
				return true;
			}
			return false;
		}

		private TargetAcquisitionResult HandleTargetAcquisition()
		{
			if (CurrentTarget == null)
			{
				if (AcquireTarget())
				{
					return TargetAcquisitionResult.NewTarget;
				}
				else
				{
					return TargetAcquisitionResult.NoTargetAvailable;
				}
			}
			else
			{
				// The current target is re-checked on every pass, so it is dropped once it dies,
				// is disabled or loses line of sight.
				if (IsValidTarget(CurrentTarget) == false)
				{
					CurrentTarget = null;
					return TargetAcquisitionResult.LostTarget;
				}
				else
				{
					return TargetAcquisitionResult.SameTarget;
				}
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (!Initialized)
				return;
			
			if (IsServer)
			{
				// With the 3 s default, a pause that started at t=10 allows retargeting only after
				// t=13; with no interval running, acquisition happens every update.
				if (!burstIntervalTimer.Started || burstIntervalTimer.CurrentTime > BurstInterval)
				{
					burstIntervalTimer.StopTimer();
					switch (HandleTargetAcquisition())
					{
						case TargetAcquisitionResult.LostTarget:
							LoseTarget();
							break;
						case TargetAcquisitionResult.NewTarget:
							burstTimer.StartTimer();
							IsFiring = true;
							lastKnownTargetPosition = CurrentTarget.WorldPosition;
							break;
						case TargetAcquisitionResult.SameTarget:
							lastKnownTargetPosition = CurrentTarget.WorldPosition;
							// A burst ends once it runs past BurstTime even if the target is still
							// valid. Dropping the target lets the pass after the interval pick the
							// nearest one afresh.
							if (burstTimer.CurrentTime > BurstTime)
							{
								IsFiring = false;
								burstTimer.StopTimer();
								burstIntervalTimer.StartTimer();
								CurrentTarget = null;
							}
							else
							{
								IsFiring = true;
							}
							break;
						case TargetAcquisitionResult.NoTargetAvailable:
							IsFiring = false;
							break;
					}
				}
			}

			// This runs on every instance, so clients apply the synced IsFiring to their own gun
			// and animator.
			frontGun.TriggerPulled = IsFiring && CanShoot;
			if (helicopterAnimatorProxy != null)
			{
				helicopterAnimatorProxy.WeaponFireRate = frontGun.FireRateHeld;
				helicopterAnimatorProxy.WeaponTriggered = IsFiring && CanShoot;
			}
		}
		#endregion

		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(GunningParams))
			{
				SetupGun();
			}
		}

		public bool IsZoomed()
		{
			return false;
		}

		AimCone IWeaponAim.GetAimCone()
		{
			// Falls back to the last stored position once the target has been cleared.
			Vector3 targetPos = CurrentTarget?.GetComponent<CharacterRigComponent>().TorsoPosition ?? lastKnownTargetPosition;

			float distanceToTarget = (targetPos - firingPoint.WorldPosition).Length;
			Vector3 directionToTarget = (targetPos - firingPoint.WorldPosition).GetNormalized();
			// Tilts the direction by a random angle of at most atan(shootingRadius / distance);
			// for example, radius 1 at distance 10 allows about 5.7 degrees. The next rotation
			// spins that offset randomly around the target direction, which spreads shots over a
			// disc of that radius.
			Quaternion rotationTowardTarget = Quaternion.FromAngleAxis(GameRandom.NonDeterministic.NextFloatInRange(0f, 1f) * GameMath.Atan(GunningParams.shootingRadius / distanceToTarget), GameUtil.GetPerpendicular(directionToTarget));
			Quaternion rotationAtRandomAngleAroundTarget = Quaternion.FromAngleAxis(Angle.FromDegrees(GameRandom.NonDeterministic.NextFloatInRange(0f, 360f)), directionToTarget);
			Vector3 finalShootDir = rotationAtRandomAngleAroundTarget * rotationTowardTarget * directionToTarget;

			if (World.Headless)
			{
				Ray3 shootRay = Ray3.FromPointDirection(firingPoint.WorldPosition, finalShootDir);
				DrawDebug.DrawLine(new Line3(firingPoint.WorldPosition, shootRay.GetPoint(100)), Color.Red);
			}

			// The spread is zero because the random scatter is already applied to the direction.
			return new AimCone(firingPoint.WorldPosition, finalShootDir, Angle.Zero);
		}
	}
}
