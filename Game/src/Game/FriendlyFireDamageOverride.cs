namespace Game
{
	/// <summary>
	/// Zeroes the damage that a member of the owner's own squad deals.
	/// </summary>
	public class FriendlyFireDamageOverride : IDamageOverride
	{
		private readonly SquadMemberComponent owner;

		public FriendlyFireDamageOverride(SquadMemberComponent owner)
		{
			this.owner = owner;
		}

		public Damage GetOverriddenDamage(HealthComponent health, Damage damage)
		{
			if (damage.Inflictor != null && owner.SameSquad(damage.Inflictor.SquadMember))
				return new Damage(damage.Inflictor, damage.DamageSource, 0f, damage.DamageType, damage.CollisionPosition, damage.Direction, damage.BodyPart, damage.HitId);
			return damage;
		}
	}
}
