using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The first-person glow of an enhancement: each time the enhancement comes into use, the
	/// meshes of the character it enhances take EmissiveIntensity for GetDuration(), then lose it.
	/// </summary>
	[KeepInHeadlessMode(false)]
	public abstract class FirstPersonEnhancementEmissiveIntensityComponent : Component, IFirstPersonCharacterEnhancementCompanion
	{
		private CharacterEnhancement enhancement;
		private bool wasInUse;
		private Time? glowEndTime;
		private List<MeshComponent> litMeshes = new List<MeshComponent>();

		public float EmissiveIntensity { get; set; } = 1f;

		public CharacterComponent EnhancedCharacter => enhancement?.Character;

		protected abstract Time GetDuration();

		public virtual void Setup(CharacterEnhancement enhancement)
		{
			this.enhancement = enhancement;
		}

		public void StartEnhancing(FirstPersonEnhancementManagerComponent firstPerson)
		{
			wasInUse = enhancement.IsInUse();
		}

		public void StopEnhancing()
		{
			if (glowEndTime.HasValue)
				SetEmissiveIntensity(0f);
			glowEndTime = null;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (enhancement == null)
				return;
			var inUse = enhancement.IsInUse();
			if (inUse && !wasInUse)
			{
				glowEndTime = World.TotalTime + GetDuration();
				SetEmissiveIntensity(EmissiveIntensity);
			}
			else if (glowEndTime.HasValue && World.TotalTime >= glowEndTime.Value)
			{
				glowEndTime = null;
				SetEmissiveIntensity(0f);
			}
			wasInUse = inUse;
		}

		private void SetEmissiveIntensity(float intensity)
		{
			// The glow ends on the meshes it lit, though the weapon may have been swapped since.
			if (intensity > 0f)
				litMeshes = EnhancedCharacter.MeshHelper.ActiveCharacterAndWeaponMeshes.ToList();
			foreach (var material in litMeshes.SelectMany(x => x.Materials))
				material.GetParameter("EmissiveIntensity").SetValue(intensity);
		}
	}
}
