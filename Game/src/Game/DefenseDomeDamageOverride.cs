/*
 * Damage filter that passes bullet, electric bullet, explosion and train damage through unchanged.
 */
using Ixtarex.Engine;
using System.Collections.Generic;

namespace Game
{
	internal class DefenseDomeDamageOverride : IDamageOverride
	{
		private HashSet<Damage.Type> allowedDamageTypes = new HashSet<Damage.Type>
		{
			Damage.Type.Bullet,
			Damage.Type.ElectricBullet,
			Damage.Type.Explosion,
			Damage.Type.Train
		};

		public Damage GetOverriddenDamage(HealthComponent health, Damage damage)
		{
			// Every other type is rebuilt with a zero amount while keeping its inflictor, source,
			// position, direction and body part.
			if (!allowedDamageTypes.Contains(damage.DamageType))
			{
				return new Damage(damage.Inflictor, damage.DamageSource, 0f, damage.DamageType, damage.CollisionPosition, damage.Direction, damage.BodyPart, -1);
			}

			return damage;
		}
	}
}
