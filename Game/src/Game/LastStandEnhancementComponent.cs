/*
 * Gives a character a timed last stand: a non-head bullet or electric-bullet hit that would kill
 * it is turned into healing, and the synced State then runs Falling, then LastStand, then either
 * death or a revive, and back to WaitingForLastStand. Every State change goes through NotifySet,
 * and OnPropertyChanged then restarts the one shared timer, switches which of the three character
 * state-machine states is active, and raises LastStandChangedEvent. On the master, OnUpdate moves
 * State on once the timer passes FallDuration, LastStandDuration or ReviveDuration. A kill by this
 * character's player starts a revive, while timer expiry or Forfeit deals lethal damage through
 * StopAndDie.
 */
using System;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Util;
using Ixtarex.Collections;
using Game;
using Game.CharacterState;

namespace Game
{
	[Ixtarex.Engine.Component("Game Specific/Character/Enhancements/Last Stand", false)]
	public class LastStandEnhancementComponent : CharacterEnhancement, IFirstPersonCharacterEnhancementCompanionProvider, IDeathOverride, IDamageOverride, IRegenOverride
	{
		/// <summary>
		/// One timer is shared by Falling, LastStand and Revive and is restarted on each of those
		/// State changes.
		/// </summary>
		private SteadyTimer lastStandTimer;
		private LastStandEnter lastStandEnterState;
		private LastStand lastStandState;
		private LastStandReviving lastStandReviveState;
		private HealthComponent health;
		private HealthRegenComponent healthRegen;
		/// <summary>
		/// The hit that started the last stand; StopAndDie reuses its inflictor, source, type and
		/// position for the final lethal damage.
		/// </summary>
		private Damage lastStandDamage;

		public Vector3 CameraOffset { get; set; }
		[FileName("All", "*.*")]
		public string FirstPersonCompanionTemplate { get; set; }
		public Time FallDuration { get; set; } = Time.FromSeconds(1.0f);
		public Time ReviveDuration { get; set; } = Time.FromSeconds(1.0f);
		public float ReviveHealthRatio { get; set; } = 1.0f;
		public Time LastStandDuration { get; set; } = Time.FromSeconds(15.0f);
		public float LastStandHealthRatio { get; set; } = 0.5f;
		public float LastStandRotateSpeedMultiplier { get; set; } = 0.25f;

		/// <summary>
		/// Seconds remaining, clamped at zero: with LastStandDuration 15 s and 4 s elapsed this
		/// gives 11 s, and with 16 s elapsed it gives 0. In any other state it is zero.
		/// </summary>
		public Time TimeLeft => State == LastStandState.LastStand ? Time.FromSeconds(GameMath.Max(LastStandDuration.Seconds - lastStandTimer.Elapsed.Seconds, 0.0f)) : Time.Zero;

		public event Action LastStandChangedEvent;

		public event Action<CharacterComponent> CharacterSetupEvent;
		public event Action ReviveEvent;
		public event Action DeathEvent;

		public override bool IsInUse()
		{
			return true;
		}

		public override void OnStart()
		{
			base.OnStart();

			Character.Respawned += OnRespawn;

			health = Character.GetComponent<HealthComponent>();
			healthRegen = Character.GetComponent<HealthRegenComponent>();

			lastStandEnterState = new LastStandEnter(Character);
			Character.StateMachine.AddState(lastStandEnterState);
			lastStandState = new LastStand(Character, this);
			Character.StateMachine.AddState(lastStandState);
			lastStandReviveState = new LastStandReviving(Character);
			Character.StateMachine.AddState(lastStandReviveState);

			lastStandTimer = new SteadyTimer();

			State = LastStandState.WaitingForLastStand;

			// Listens to every character death in the world so it can spot kills made by this
			// character's player.
			World.AddHandler<CharacterDeathEventArgs>(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);

			if (CharacterSetupEvent != null)
			{
				CharacterSetupEvent(Character);
			}

			// The death, damage and regen overrides are registered only where this runs as server
			// or not as a server slave, but OnStop removes them in every case.
			if (World.IsServer() || !World.Synchronization.IsServerSlave)
			{
				health.AddDeathOverride(this);
				health.AddDamageOverride(this);
				health.DeathEvent += OnDeath;

				healthRegen.AddRegenOverride(this);
			}
		}

		public override void OnStop()
		{
			base.OnStop();

			// Runs before the states are removed, because setting State calls OnPropertyChanged,
			// which uses the state objects and the timer.
			Reset();

			Character.StateMachine.RemoveState(lastStandEnterState);
			Character.StateMachine.RemoveState(lastStandState);
			Character.StateMachine.RemoveState(lastStandReviveState);

			lastStandEnterState = null;
			lastStandState = null;
			lastStandReviveState = null;

			Character.Respawned -= OnRespawn;

			health.RemoveDeathOverride(this);
			health.RemoveDamageOverride(this);

			health.DeathEvent -= OnDeath;

			healthRegen.RemoveRegenOverride(this);

			World.RemoveHandler<CharacterDeathEventArgs>(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);

			if (LastStandChangedEvent != null)
			{
				LastStandChangedEvent();
			}
		}

		public enum LastStandState
		{
			WaitingForLastStand,
			Falling,
			LastStand,
			Revive,
			LastStandUsed,
		}

		/// <summary>
		/// Replicated reliably; the setter's NotifySet call with the name "State" is what drives
		/// OnPropertyChanged.
		/// </summary>
		[SyncReliable(dirtyMode = SyncAttribute.DirtyAttributeMode.BROADCAST)]
		public LastStandState State
		{
			get { return _state; }
			private set { NotifySet(ref _state, value, "State"); }
		}
		private LastStandState _state;

		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == "State")
			{
				switch(State)
				{
					case LastStandState.Falling:
						lastStandTimer.Start();
						lastStandEnterState.IsActive = true;
						lastStandState.IsActive = false;
						lastStandReviveState.IsActive = false;
						break;
					// Restarting the timer here means LastStandDuration counts from the end of the
					// fall: with a 1 s fall and 15 s duration the character dies about 16 s after
					// the hit.
					case LastStandState.LastStand:
						lastStandTimer.Start();
						lastStandEnterState.IsActive = false;
						lastStandState.IsActive = true;
						lastStandReviveState.IsActive = false;
						break;
					case LastStandState.Revive:
						// The timer restarts here, so OnUpdate counts ReviveDuration from the revive.
						lastStandTimer.Start();

						if (ReviveEvent != null)
						{
							ReviveEvent();
						}

						lastStandEnterState.IsActive = false;
						lastStandState.IsActive = false;
						lastStandReviveState.IsActive = true;
						break;
					// Covers WaitingForLastStand and LastStandUsed, where none of the three
					// character states is active.
					default:
						lastStandEnterState.IsActive = false;
						lastStandState.IsActive = false;
						lastStandReviveState.IsActive = false;
						break;
				}

				if (LastStandChangedEvent != null)
				{
					LastStandChangedEvent();
				}
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			// Only the master advances State; other peers just mirror the replicated value.
			if (Authority.IsMaster(World))
			{
				switch (State)
				{
					case LastStandState.Falling:
						if (lastStandTimer.Elapsed >= FallDuration)
						{
							State = LastStandState.LastStand;
						}
						break;
					case LastStandState.LastStand:
						if (lastStandTimer.Elapsed >= LastStandDuration)
						{
							StopAndDie();
						}
						break;
					case LastStandState.Revive:
						if (lastStandTimer.Elapsed >= ReviveDuration)
						{
							State = LastStandState.WaitingForLastStand;
							Revived();
						}
						break;
					default:
						break;
				}
			}

			// Raised every frame during LastStand on every peer so listeners can refresh the
			// countdown.
			if (State == LastStandState.LastStand)
			{
				if (LastStandChangedEvent != null)
				{
					LastStandChangedEvent();
				}
			}
		}

		public Healing OverrideDeath(HealthComponent health, Damage damage, Healing healing)
		{
			if (Authority.IsMaster(World))
			{
				if (State == LastStandState.WaitingForLastStand)
				{
					// Only a non-head bullet or electric-bullet kill starts a last stand, and only
					// from WaitingForLastStand, so LastStandUsed blocks another one until Reset.
					if ((damage.DamageType == Damage.Type.Bullet || damage.DamageType == Damage.Type.ElectricBullet) && damage.BodyPart != BodyPart.Head)
					{
						StartLastStand();
						lastStandDamage = damage;
						// Health becomes the larger of any incoming healing and Max times
						// LastStandHealthRatio, clamped to Min..Max: with Max 100, ratio 0.5 and
						// no healing, the character is left at 50.
						return new Healing(Character.GameObject, GameMath.Clamp(GameMath.Max(healing != null ? healing.Amount : 0, health.Max * LastStandHealthRatio), health.Min, health.Max), Healing.Type.LastStand);
					}
				}
			}

			return healing;
		}

		public Damage GetOverriddenDamage(HealthComponent health, Damage damage)
		{
			// While Falling, each hit is replaced by a zero-amount copy; once in LastStand, damage
			// passes through unchanged.
			if (State == LastStandState.Falling)
				return new Damage(damage.Inflictor, damage.DamageSource, 0, damage.DamageType, damage.CollisionPosition, damage.Direction, damage.BodyPart, -1);//just apply 0
			else
				return damage;
		}

		public float GetOverriddenRegen(float amount)
		{
			// Regeneration is stopped during both Falling and LastStand.
			return (State == LastStandState.Falling || State == LastStandState.LastStand) ? 0.0f : amount;
		}

		private void StartLastStand()
		{
			State = LastStandState.Falling;
		}

		private void StopAndDie()
		{
			// Amount + 1 is always more than current health. It is applied while State is not
			// WaitingForLastStand, so OverrideDeath will not start a new last stand from this hit.
			health.ApplyDamage(new Damage(lastStandDamage.Inflictor, lastStandDamage.DamageSource, health.Amount + 1, lastStandDamage.DamageType, lastStandDamage.CollisionPosition, lastStandDamage.Direction, lastStandDamage.BodyPart, -1));
			State = LastStandState.LastStandUsed;
		}

		public void Revive()
		{
			// Tops health up to ReviveHealthRatio of Max: with Max 100, ratio 1.0 and 50 health,
			// it heals 50; health already at or above the ratio is left as it is.
			if ((health.Amount / health.Max) < ReviveHealthRatio)
				health.Heal(new Healing(Character.GameObject, (health.Max * ReviveHealthRatio) - health.Amount, Healing.Type.LastStand));

			// OnUpdate returns to WaitingForLastStand after ReviveDuration, so another last stand
			// becomes possible.
			State = LastStandState.Revive;
		}

		public void Revived()
		{
			lastStandDamage = null;
		}

		private void Reset()
		{
			// Reset back to non lastStand state
			lastStandDamage = null;
			State = LastStandState.WaitingForLastStand;
		}
		
		private void OnRespawn(object sender, EventArgs e)
		{
			Reset();
		}

		private void OnDeath(object sender, DamageReceivedEventArgs args)
		{
			// DeathEvent fires only for a death during LastStand. Every death then calls Reset, so
			// the next life can have a last stand again.
			if (State == LastStandState.LastStand)
			{
				if (DeathEvent != null)
				{
					DeathEvent();
				}	
			}

			Reset();
		}

		[Remote(RemoteAttribute.Permission.Server, RemoteAttribute.Permission.Server, true)]

		public void Forfeit()
		{
			// When RemoteCall says to invoke it remotely, the call is forwarded under the server
			// permissions above; otherwise the lethal damage is applied here.
			var remoteCall = this.RemoteCall(true);
			if (remoteCall.ShouldInvoke)
			{
				remoteCall.Invoke();
			}
			else
			{
				StopAndDie();
			}
		}

		private void OnCharacterDeath(object sender, CharacterDeathEventArgs args)
		{
			// Killing someone during Falling or LastStand earns a revive, but only the master acts
			// on it.
			if ((State == LastStandState.LastStand || State == LastStandState.Falling) && args.Character != null && args.Killer == Character.Player)
			{
				if (Authority.IsMaster(World))
				{
					Revive();
				}
			}
		}
	}
}
