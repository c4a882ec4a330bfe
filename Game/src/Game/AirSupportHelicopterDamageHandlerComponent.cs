/*
 * Tracks a helicopter's health to show damage effects and to remove the helicopter after it dies.
 * Initialize sets the synced parameters, and the property-change callback then sets max and
 * current health from them, so OnStart must already have fetched the health component. Each health
 * change picks light or heavy effects by health ratio. Death spawns an explosion and starts a
 * timer that OnUpdate polls to hide the model and then, on the server, raise DestroyedEvent and
 * destroy the object.
 */
using System;
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Templates;
using Ixtarex.Collections;
using Ixtarex.Util;

namespace Game
{
	[Component("Game Specific/Cards/Air Support Helicopter Damage Handler", false)]
	public class AirSupportHelicopterDamageHandlerComponent : Component
	{
		private HealthComponent 										healthComponent;
		private AirSupportHelicopterDamageHandlerParameters				damageHandlerParams;
		private GameObject 												lightDamageVFXGo;
		private GameObject 												heavyDamageVFXGo;
		private GameObject 												explosionVFXGo;
		private SceneTimer												deathTimer;

		[FileName("All", "*.*")]
		public string LightDamageVFX { get; set; }

		[FileName("All", "*.*")]
		public string HeavyDamageVFX { get; set; }

		[FileName("All", "*.*")]
		public string ExplosionVFX { get; set; }

		/// <summary>
		/// The name string passed to NotifySet must match the one checked in OnPropertyChanged, or
		/// health is never reset from these parameters.
		/// </summary>
		[SyncReliable(false)]
		private AirSupportHelicopterDamageHandlerParameters DamageHandlerParams
		{
			get { return damageHandlerParams; }
			set { NotifySet(ref damageHandlerParams, value, "DamageHandlerParams"); }
		}

		public bool Initialized  { get; private set; } = false;

		public float HealthRatioLightDamageFx { get; set; } = 0.5f;
		public float HealthRatioHeavyDamageFx { get; set; } = 0.25f;

		public void Initialize(AirSupportHelicopterDamageHandlerParameters helicopterParams)
		{
			DamageHandlerParams = helicopterParams;

			Initialized = true;
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);

			// Health is rebuilt every time the parameters change, not only on the first Initialize
			// call.
			if (propertyName == "DamageHandlerParams")
			{
				InitializeHealth();
			}
		}

		private void InitializeHealth()
		{
			healthComponent.Max = DamageHandlerParams.StartingHealth;
			// Starts at full health: with a StartingHealth of 200, both Max and Amount become 200.
			healthComponent.Amount = healthComponent.Max;
		}

		public string BdaeObjectName { get; set; } = "Helicopter01_High";

		// Delay before death but fx, hiding the turret object to simulate gets partially destroyed when the
		// vehicle is destroyed
		public Time DelayBeforeHidingTurrentDuringExplosion { get; set; } = Time.FromSeconds(0.5f);

		// Delay before doing a full destroyed of the turret, will exist in a destroyed state for a bit and then get
		// destroyed
		public Time DelayBeforeDestroyingTurretObject { get; set; } = Time.FromSeconds(3.0f);

		private bool IsServer
		{
			// True on the server, and also on any instance that is not a server slave.
			get { return World.Synchronization.IsServer || !World.Synchronization.IsServerSlave; }
		}

		public override void OnStart()
		{
			base.OnStart();

			healthComponent = GetComponent<HealthComponent>();
			healthComponent.HealthChangedEvent += OnHealthChangedEvent;
			healthComponent.DeathEvent += OnDeathEvent;

		}

		public override void OnStop()
		{
			base.OnStop();

			if (lightDamageVFXGo != null)
			{
				lightDamageVFXGo.Destroy();
				lightDamageVFXGo = null;
			}

			if (heavyDamageVFXGo != null)
			{
				heavyDamageVFXGo.Destroy();
				heavyDamageVFXGo = null;
			}

			healthComponent.HealthChangedEvent -= OnHealthChangedEvent;
			healthComponent.DeathEvent -= OnDeathEvent;

			// Clearing the timer stops OnUpdate from hiding or destroying the object once the
			// component has stopped.
			deathTimer = null;

			// Restore BdaeObject visibility, in case it's recycled.
			GameObject.GetChildByName(BdaeObjectName, true).Enabled = true;
		}

		private void OnDeathEvent(object sender, DamageReceivedEventArgs e)
		{
			if (!string.IsNullOrEmpty(ExplosionVFX))
			{
				explosionVFXGo = GameUtil
					.GetWeaponVfxObject(World)
					.AddGameObject(TObject.FromFile(ExplosionVFX), null, GameObject.WorldPosition);
			}

			// The elapsed time of this timer drives the delayed hiding and destruction in
			// OnUpdate.
			deathTimer = new SceneTimer(World);
			deathTimer.StartTimer();
		}

		public event EventHandler<AirSupportHelicopterDamageHandlerComponent> DestroyedEvent;

		public override void OnUpdate()
		{
			base.OnUpdate();

			// With the defaults, the model child is hidden every frame once 0.5 s have passed, and
			// after 3 s the server destroys the object.
			if (deathTimer != null && deathTimer.CurrentTime > DelayBeforeHidingTurrentDuringExplosion)
			{
				GameObject.GetChildByName(BdaeObjectName, true).Enabled = false;

				// Only the server raises DestroyedEvent and destroys the object; other instances
				// just keep the model hidden.
				if (IsServer && deathTimer.CurrentTime > DelayBeforeDestroyingTurretObject)
				{
					DestroyedEvent?.Invoke(this, this);
					GameObject.Destroy();
				}
			}
		}

		private void OnHealthChangedEvent(object sender, HealthChangedEventArgs e)
		{
			// check vfx level
			float curHealth = e.NewHealth / healthComponent.Max;

			// With the defaults, a ratio in (0.25, 0.5] adds the light effect once, a ratio in (0,
			// 0.25] adds the heavy effect once, and zero adds neither.
			if (lightDamageVFXGo == null
				&& curHealth <= HealthRatioLightDamageFx
				&& curHealth > HealthRatioHeavyDamageFx)
			{
				// add light dmg
				if (!string.IsNullOrEmpty(LightDamageVFX))
				{
					lightDamageVFXGo = GameObject.AddGameObject(TObject.FromFile(LightDamageVFX));
				}
			}
			else if (heavyDamageVFXGo == null
				&& curHealth <= HealthRatioHeavyDamageFx
				&& curHealth > 0.0f)
			{
				// add heavy dmg and remove light dmg if necessary
				if (!string.IsNullOrEmpty(HeavyDamageVFX))
				{
					// The light effect is replaced only when a heavy effect file is set; otherwise
					// it stays in place.
					if (lightDamageVFXGo != null)
					{
						lightDamageVFXGo.Destroy();
						lightDamageVFXGo = null;
					}

					heavyDamageVFXGo = GameObject.AddGameObject(TObject.FromFile(HeavyDamageVFX));
				}
			}
		}
	}
}
