using System;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Carries the healing station that was destroyed.
	/// </summary>
	public class HealingStationDestroyedEventArgs : EventArgs
	{
		public readonly HealingStationComponent HealingStation;

		public HealingStationDestroyedEventArgs(HealingStationComponent healingStation)
		{
			HealingStation = healingStation;
		}
	}

	/// <summary>
	/// A healing station placed by an ability. Each time its object is enabled it starts with full
	/// health and, on the master, heals the living characters within Radius (those of its
	/// ability's squad, or all when it has no ability) by HealingPerSecond. Its object is disabled
	/// after Duration, or when its health runs out, which destroys it.
	/// </summary>
	[Component("Game Specific/Character/Enhancements/Healing Station")]
	public class HealingStationComponent : Component
	{
		private HealthComponent health;
		private Time activationTime;

		public event Action HealingStationActivatedEvent;
		public event EventHandler<HealingStationDestroyedEventArgs> HealingStationDestroyedEvent;

		public float HealingPerSecond { get; set; } = 10f;
		public float Radius { get; set; } = 3f;
		public Time Duration { get; set; } = Time.FromSeconds(10);

		public override void OnStart()
		{
			base.OnStart();
			activationTime = World.TotalTime;
			health = GetComponent<HealthComponent>();
			if (health != null)
			{
				health.Amount = health.Max;
				health.DeathEvent += OnDeath;
			}
			HealingStationActivatedEvent?.Invoke();
		}

		public override void OnStop()
		{
			base.OnStop();
			if (health != null)
				health.DeathEvent -= OnDeath;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (!Authority.IsMaster(World))
				return;
			if (World.TotalTime - activationTime >= Duration)
			{
				GameObject.Enabled = false;
				return;
			}
			var owner = GetComponent<OwnedByAbilityComponent>()?.Ability?.Character;
			foreach (var character in World.EnumerateActiveComponents<CharacterComponent>().ToList())
			{
				if (character.IsDead || Vector3.Distance(character.GameObject.WorldPosition, GameObject.WorldPosition) > Radius)
					continue;
				if (owner == null || SquadMemberComponent.SameSquad(owner, character))
					character.Health?.Heal(new Healing(GameObject, HealingPerSecond * World.DeltaTime.Seconds, Healing.Type.Station));
			}
		}

		private void OnDeath(object sender, DamageReceivedEventArgs e)
		{
			HealingStationDestroyedEvent?.Invoke(this, new HealingStationDestroyedEventArgs(this));
			GameObject.Enabled = false;
		}
	}
}
