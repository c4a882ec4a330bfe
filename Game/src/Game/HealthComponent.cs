using System;
using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Changes the damage a health receives (shields, domes, last stand…).
	/// </summary>
	public interface IDamageOverride
	{
		Damage GetOverriddenDamage(HealthComponent health, Damage damage);
	}

	/// <summary>
	/// Called when a damage would kill: the healing returned (or null) decides the health kept.
	/// </summary>
	public interface IDeathOverride
	{
		Healing OverrideDeath(HealthComponent health, Damage damage, Healing healing);
	}

	/// <summary>
	/// Changes the amount a health regenerates.
	/// </summary>
	public interface IRegenOverride
	{
		float GetOverriddenRegen(float amount);
	}

	public class DamageReceivedEventArgs : EventArgs
	{
		public readonly Damage Damage;

		public DamageReceivedEventArgs(Damage damage)
		{
			Damage = damage;
		}
	}

	public class HealthChangedEventArgs : EventArgs
	{
		public readonly float OldHealth;
		public readonly float NewHealth;

		public HealthChangedEventArgs(float oldHealth, float newHealth)
		{
			OldHealth = oldHealth;
			NewHealth = newHealth;
		}
	}

	public class HealingReceivedEventArgs : EventArgs
	{
		public readonly Healing Healing;

		public HealingReceivedEventArgs(Healing healing)
		{
			Healing = healing;
		}
	}

	/// <summary>
	/// Health of a character or an object: damage lowers it (after the damage overrides), healing
	/// raises it up to Max, and reaching Min kills unless a death override gives a healing back.
	/// </summary>
	[Component("Game Specific/Character/Health")]
	public class HealthComponent : Component
	{
		private float amount = 100f;
		private readonly List<IDamageOverride> damageOverrides = new List<IDamageOverride>();
		private readonly List<IDeathOverride> deathOverrides = new List<IDeathOverride>();

		public event EventHandler<DamageReceivedEventArgs> DamageReceivedEvent;
		public event EventHandler<DamageReceivedEventArgs> DeathEvent;
		public event EventHandler<HealthChangedEventArgs> HealthChangedEvent;
		public event EventHandler<HealingReceivedEventArgs> HealingReceivedEvent;

		public float Max { get; set; } = 100f;
		public float Min { get; set; } = 0f;

		[SyncReliable]
		public float Amount
		{
			get { return amount; }
			set
			{
				var old = amount;
				if (NotifySet(ref amount, value))
					HealthChangedEvent?.Invoke(this, new HealthChangedEventArgs(old, value));
			}
		}

		public bool Alive => Amount > Min;

		public CharacterComponent Character => GetComponent<CharacterComponent>();

		public void AddDamageOverride(IDamageOverride damageOverride) { damageOverrides.Add(damageOverride); }
		public void RemoveDamageOverride(IDamageOverride damageOverride) { damageOverrides.Remove(damageOverride); }
		public void AddDeathOverride(IDeathOverride deathOverride) { deathOverrides.Add(deathOverride); }
		public void RemoveDeathOverride(IDeathOverride deathOverride) { deathOverrides.Remove(deathOverride); }

		/// <summary>
		/// Only the master applies damage, and only to a living health. Each override sees the
		/// damage the previous one returned; the hit that lands is drawn.
		/// </summary>
		public void ApplyDamage(Damage damage)
		{
			if (!Alive || !Authority.IsMaster(World))
				return;
			foreach (var damageOverride in damageOverrides.ToArray())
				damage = damageOverride.GetOverriddenDamage(this, damage);
			if (Character != null && Character.IsInvincible)
				return;
			damage.VictimPositionOnServer = GameObject.WorldPosition;
			Log.Info("render: hit " + GameObject.Name + " " + damage.BodyPart + " " + damage.Amount);
			var newAmount = Amount - damage.Amount;
			if (newAmount > Min)
			{
				Amount = newAmount;
				DamageReceivedEvent?.Invoke(this, new DamageReceivedEventArgs(damage));
				return;
			}
			Healing healing = null;
			foreach (var deathOverride in deathOverrides.ToArray())
				healing = deathOverride.OverrideDeath(this, damage, healing);
			Amount = healing != null ? GameMath.Clamp(healing.Amount, Min, Max) : Min;
			DamageReceivedEvent?.Invoke(this, new DamageReceivedEventArgs(damage));
			if (!Alive)
				DeathEvent?.Invoke(this, new DamageReceivedEventArgs(damage));
		}

		/// <summary>
		/// Adds the healing to a living health, up to Max; healing that lands is drawn.
		/// </summary>
		public void Heal(Healing healing)
		{
			if (!Alive)
				return;
			if (Amount < Max)
				Log.Info("render: heal " + GameObject.Name + " " + healing.HealingType + " " + (GameMath.Min(Max, Amount + healing.Amount) - Amount));
			Amount = GameMath.Min(Max, Amount + healing.Amount);
			HealingReceivedEvent?.Invoke(this, new HealingReceivedEventArgs(healing));
		}
	}
}
