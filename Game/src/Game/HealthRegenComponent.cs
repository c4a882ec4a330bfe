/*
 * Heals a health on the master after a quiet spell. OnStart finds the sibling HealthComponent and
 * listens to its damage event, which stamps lastDamageTime. Each update then adds RegenPerSecond
 * scaled by the frame time, passed through every override and capped at Max. Without a
 * HealthComponent nothing ever heals.
 */
using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// On the master, gives a living, hurt health back RegenPerSecond once RegenDelay has passed
	/// since its last damage; the regen overrides change the amount.
	/// </summary>
	[Component("Game Specific/Character/Health Regen")]
	public class HealthRegenComponent : Component
	{
		private readonly List<IRegenOverride> regenOverrides = new List<IRegenOverride>();
		private HealthComponent health;
		private Time lastDamageTime;

		public float RegenPerSecond { get; set; } = 10f;
		public Time RegenDelay { get; set; } = Time.FromSeconds(5);

		public void AddRegenOverride(IRegenOverride regenOverride) { regenOverrides.Add(regenOverride); }
		public void RemoveRegenOverride(IRegenOverride regenOverride) { regenOverrides.Remove(regenOverride); }

		public override void OnStart()
		{
			base.OnStart();
			health = GetComponent<HealthComponent>();
			if (health != null)
				health.DamageReceivedEvent += OnDamageReceived;
		}

		public override void OnStop()
		{
			base.OnStop();
			if (health != null)
				health.DamageReceivedEvent -= OnDamageReceived;
		}

		private void OnDamageReceived(object sender, DamageReceivedEventArgs e)
		{
			lastDamageTime = World.TotalTime;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (health == null || !health.Alive || health.Amount >= health.Max || !Authority.IsMaster(World) || World.TotalTime - lastDamageTime < RegenDelay)
				return;
			var amount = RegenPerSecond * World.DeltaTime.Seconds;
			// Overrides chain in the order they were added, each receiving the previous one's
			// result. An override added twice applies twice, and Remove takes out only one copy.
			foreach (var regenOverride in regenOverrides)
				amount = regenOverride.GetOverriddenRegen(amount);
			// Example: 10 per second over a 0.1 s frame gives 1. At 99.5 of 100, the cap stops the
			// result at 100.
			health.Amount = GameMath.Min(health.Max, health.Amount + amount);
		}
	}
}
