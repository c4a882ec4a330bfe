using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Where a hit landed on a character.
	/// </summary>
	public enum BodyPart
	{
		Body,
		Head,
		Limb
	}

	/// <summary>
	/// One hit: who dealt it (Inflictor, null for the world), with what, how much, of which type
	/// and where.
	/// </summary>
	public class Damage
	{
		public enum Type
		{
			Bullet,
			ElectricBullet,
			Explosion,
			Melee,
			Fire,
			Poison,
			Train,
			Fall
		}

		public readonly PlayerComponent Inflictor;
		public readonly DamageSourceComponent DamageSource;
		public readonly float Amount;
		public readonly Type DamageType;
		public readonly Vector3 CollisionPosition;
		public readonly Vector3 Direction;
		public readonly BodyPart BodyPart;
		public readonly int HitId;

		/// <summary>
		/// Where the victim stood when the server applied the hit; set by the health it hit.
		/// </summary>
		public Vector3 VictimPositionOnServer;

		public Damage(PlayerComponent inflictor, DamageSourceComponent damageSource, float amount, Type damageType, Vector3 collisionPosition, Vector3 direction, BodyPart bodyPart, int hitId)
		{
			Inflictor = inflictor;
			DamageSource = damageSource;
			Amount = amount;
			DamageType = damageType;
			CollisionPosition = collisionPosition;
			Direction = direction;
			BodyPart = bodyPart;
			HitId = hitId;
		}
	}

	/// <summary>
	/// Health given back: Amount is added by Heal; a death override's healing is the health the
	/// character keeps instead of dying.
	/// </summary>
	public class Healing
	{
		public enum Type
		{
			Regen,
			Pistol,
			Station,
			LastStand
		}

		public readonly GameObject Source;
		public readonly float Amount;
		public readonly Type HealingType;

		public Healing(GameObject source, float amount, Type healingType)
		{
			Source = source;
			Amount = amount;
			HealingType = healingType;
		}
	}

	/// <summary>
	/// Names what dealt a damage that no weapon of a character dealt (a helicopter, a bomb…).
	/// </summary>
	[Component("Game Specific/Character/Damage Source")]
	public class DamageSourceComponent : Component
	{
	}
}
