/*
 * Holds two effect components. One lengthens a first-person emissive effect by the
 * augmented-reality enhancement's pulse plus tag time. The other, on the master only, adds damage,
 * movement and rotation multipliers to a same-squad character when a damage-over-time effect
 * starts. It keeps the returned handles so that OnStop, which must follow Initialize, removes
 * exactly those contributions.
 */
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Engine.Math;
using Ixtarex.Sequences;
using System.Collections.Generic;

namespace Game
{
	// Component
	[KeepInHeadlessMode(false)]
	public class AugmentedRealityEmissiveIntensityAdjustmentComponent : FirstPersonEnhancementEmissiveIntensityComponent
	{
		// Fields
		private AugmentedRealityComponent augmentedReality;

		// Methods
		public override void Setup(CharacterEnhancement enhancement)
		{
			base.Setup(enhancement);
			// Setup must receive an AugmentedRealityComponent, because GetDuration reads this
			// field without a null check.
			this.augmentedReality = (enhancement as AugmentedRealityComponent);
		}

		protected override Time GetDuration()
		{
			// The tag duration is a number of seconds and is turned into a Time before it is
			// added. For example, a 2 s pulse with TagDurationStandard 3 gives 5 s.
			return (this.augmentedReality.PulseDuration + Time.FromSeconds(this.augmentedReality.TagDurationStandard));
		}
	}

	// Component
	public class BuffCharacterComponent : DamageOverTimeComponent
	{
		// Fields
		private CharacterComponent character;
		private MathCombo.Handle locoSpeedMultiplierHandle;
		private MathCombo.Handle rotateSpeedMultiplierHandle;

		// Methods
		public override void Initialize(DamageOverTimeComponent.InitializationParameters parameters, HealthComponent healthToDamage) {
			base.Initialize(parameters, healthToDamage);
			if (Authority.IsMaster(base.World)) {
				CharacterComponent component = healthToDamage.GetComponent<CharacterComponent>();
				// Only allies of the inflictor get the buff. For anyone else the character stays
				// null, so OnStop removes nothing.
				if ((component != null) && component.SquadMember.SameSquad(parameters.Inflictor.SquadMember)) {
					this.character = component;
					this.buffedWeaponDamageMultiplier = component.CurrentWeapon.DamageMultiplier;
					this.DamageMultiplierHandle = this.buffedWeaponDamageMultiplier.Add(this.DamageMultiplier);
					this.locoSpeedMultiplierHandle = component.LocoSpeedMultiplier.Add(this.MovementSpeedMultiplier);
					this.rotateSpeedMultiplierHandle = component.RotateSpeedMultiplier.Add(this.RotationSpeedMultiplier);
				}
			}
		}

		public override void OnStop() {
			base.OnStop();
			// The damage handle is removed from the weapon it was added to, even if the
			// character has switched weapons during the buff.
			if (Authority.IsMaster(base.World) && (this.character != null)) {
				this.character.LocoSpeedMultiplier.Remove(this.locoSpeedMultiplierHandle);
				this.character.RotateSpeedMultiplier.Remove(this.rotateSpeedMultiplierHandle);
				this.buffedWeaponDamageMultiplier.Remove(this.DamageMultiplierHandle);
				// Clearing the character makes any later OnStop a no-op.
				this.character = null;
			}
		}

		/// <summary>
		/// Stays invalid unless Initialize has buffed an ally.
		/// </summary>
		private MathCombo.Handle DamageMultiplierHandle = MathCombo.Handle.InvalidHandle;
		private MathCombo buffedWeaponDamageMultiplier;

		// Properties
		public float DamageMultiplier { get; set; } = 100f;
		public float MovementSpeedMultiplier { get; set; } = 5f;
		public float RotationSpeedMultiplier { get; set; } = 5f;
	}
}
