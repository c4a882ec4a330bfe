/*
 * On the master only, splits a damage-per-second rate into a small hit on one health each frame.
 * It destroys its own object once the duration has passed or the target is gone or dead. Until
 * Initialize runs, parameters is null and updates do nothing, and the duration is counted from the
 * world time of that call.
 */
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// An effect object that, on the master, damages a health a little every frame for its
	/// duration, then removes itself.
	/// </summary>
	public class DamageOverTimeComponent : Component
	{
		public class InitializationParameters
		{
			public PlayerComponent Inflictor;
			public float DamagePerSecond;
			public Time Duration;
			public Damage.Type DamageType = Damage.Type.Poison;
		}

		private InitializationParameters parameters;
		private HealthComponent healthToDamage;
		private Time startTime;

		public virtual void Initialize(InitializationParameters parameters, HealthComponent healthToDamage)
		{
			this.parameters = parameters;
			this.healthToDamage = healthToDamage;
			startTime = World.TotalTime;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (parameters == null || !Authority.IsMaster(World))
				return;
			if (World.TotalTime - startTime >= parameters.Duration || healthToDamage == null || !healthToDamage.Alive)
			{
				GameObject.Destroy();
				return;
			}
			// Example: 20 per second over a 0.05 s frame deals 1 point. The expiry check comes
			// first, so the frame that reaches Duration deals nothing.
			healthToDamage.ApplyDamage(new Damage(parameters.Inflictor, null, parameters.DamagePerSecond * World.DeltaTime.Seconds, parameters.DamageType, healthToDamage.GameObject.WorldPosition, Vector3.Zero, BodyPart.Body, -1));
		}
	}
}
