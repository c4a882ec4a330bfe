using System;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	public class TurretSpawnedEventArgs : RoutedEventArgs
	{
		public readonly TurretComponent Turret;

		public TurretSpawnedEventArgs(TurretComponent turret)
		{
			Turret = turret;
		}
	}

	/// <summary>
	/// A turret placed in the level with its weapon: it tells the level when it starts, and when
	/// it is destroyed, which its health running out does.
	/// </summary>
	[Component("Game Specific/Weapon/Turret", false)]
	public class TurretComponent : Component
	{
		/// <summary>
		/// Raised on the turret's object when it starts.
		/// </summary>
		public static readonly RoutedEvent<TurretSpawnedEventArgs> TurretSpawnedEvent = new RoutedEvent<TurretSpawnedEventArgs>(RoutingStrategy.Bubble);

		private static uint turretIdCounter;

		public event EventHandler<TurretComponent> DestroyedEvent;

		public uint TurretID { get; private set; }

		public WeaponComponent Weapon => GetComponent<WeaponComponent>();

		protected override void OnCreate()
		{
			base.OnCreate();
			TurretID = ++turretIdCounter;
		}

		public override void OnStart()
		{
			base.OnStart();
			var health = GetComponent<HealthComponent>();
			if (health != null)
				health.DeathEvent += OnDeath;
			GameObject.RaiseEvent(TurretSpawnedEvent, new TurretSpawnedEventArgs(this));
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			DestroyedEvent?.Invoke(this, this);
		}

		private void OnDeath(object sender, DamageReceivedEventArgs e)
		{
			GameObject.Destroy();
		}
	}
}
