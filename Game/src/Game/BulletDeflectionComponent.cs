/*
 * Ties a bullet deflector to a character when it starts and registers it as a damage override on
 * that character's health. While Activated is true it zeroes bullet and electric-bullet damage.
 * Activated also sets the character's ActiveBulletDeflection and raises a routed change event.
 * Stopping deactivates the deflector and unregisters it.
 */
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// A bullet deflector carried by a character: while activated it is the character's active
	/// deflection and the bullets that hit the character do no damage.
	/// </summary>
	[Component("Game Specific/Character/Bullet Deflection")]
	public class BulletDeflectionComponent : Component, IDamageOverride
	{
		public static readonly RoutedEvent<BulletDeflectionAddedEventArgs> BulletDeflectionAddedEvent = new RoutedEvent<BulletDeflectionAddedEventArgs>();
		public static readonly RoutedEvent<BulletDeflectionActivationChangeEventArgs> BulletDeflectionActivationChangeEvent = new RoutedEvent<BulletDeflectionActivationChangeEventArgs>();

		private bool activated;
		private CharacterComponent character;

		public bool Activated
		{
			get { return activated; }
			set
			{
				// Setting the value it already has does nothing, so the change event is raised
				// only on a real change.
				if (activated == value)
					return;
				activated = value;
				// With no character found at start, the routed event is still raised.
				if (character != null)
					character.ActiveBulletDeflection = value ? this : null;
				GameObject.RaiseEvent(BulletDeflectionActivationChangeEvent, new BulletDeflectionActivationChangeEventArgs(this, value));
			}
		}

		public override void OnStart()
		{
			base.OnStart();
			// The first object in ParentsAndSelf that carries a CharacterComponent supplies the
			// character. If no object has one, character stays null and no override is registered.
			character = GameObject.ParentsAndSelf.Select(x => x.GetComponent<CharacterComponent>()).FirstOrDefault(x => x != null);
			character?.Health?.AddDamageOverride(this);
			GameObject.RaiseEvent(BulletDeflectionAddedEvent, new BulletDeflectionAddedEventArgs(this));
		}

		public override void OnStop()
		{
			base.OnStop();
			// Deactivating before unregistering clears the character's ActiveBulletDeflection and
			// raises the change event with false.
			Activated = false;
			character?.Health?.RemoveDamageOverride(this);
		}

		public Damage GetOverriddenDamage(HealthComponent health, Damage damage)
		{
			// The replacement copies every field but sets the amount to 0, so the hit position,
			// direction, body part and hit id still reach whoever handles the damage.
			if (activated && (damage.DamageType == Damage.Type.Bullet || damage.DamageType == Damage.Type.ElectricBullet))
				return new Damage(damage.Inflictor, damage.DamageSource, 0f, damage.DamageType, damage.CollisionPosition, damage.Direction, damage.BodyPart, damage.HitId);
			return damage;
		}
	}
}
