using System;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// A VFX template member of an ability effect that the effect keeps in a pool: poolSize
	/// objects, used only once the ability's evolution is on (evolutionOnly), drawn in the
	/// first-person view (firstPerson).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class AbilityEvolutionPooledVfxAttribute : Attribute
	{
		public AbilityEvolutionPooledVfxAttribute(int poolSize, bool evolutionOnly, bool firstPerson)
		{
			PoolSize = poolSize;
			EvolutionOnly = evolutionOnly;
			FirstPerson = firstPerson;
		}

		public int PoolSize { get; private set; }
		public bool EvolutionOnly { get; private set; }
		public bool FirstPerson { get; private set; }
	}

	/// <summary>
	/// The effects of an ability that change with its evolution. The gun effect, shown while the
	/// ability's weapon is in hand, is GunVfx, or EvolutionGunVfx once the ability's evolution is
	/// on; it ends at once when the effect follows another ability.
	/// </summary>
	public abstract class AbilityEvolutionVfxComponent : Component
	{
		private GameObject gunVfx;

		[FileName("All", "*.*")]
		public string GunVfx { get; set; }

		[FileName("All", "*.*")]
		public string EvolutionGunVfx { get; set; }

		protected abstract CharacterEnhancement Enhancement { get; }

		protected abstract event EventHandler<EnhancementSetEventArgs> EnhancementSetEvent;

		protected override void OnCreate()
		{
			base.OnCreate();
			EnhancementSetEvent += OnEnhancementSet;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			EnhancementSetEvent -= OnEnhancementSet;
			StopGunVfx(true);
		}

		public virtual void StopEnhancing()
		{
			StopGunVfx(false);
		}

		/// <summary>
		/// Shows the gun effect under parent, or under the enhanced character's weapon when null.
		/// </summary>
		protected void SpawnGunVfx(GameObject parent)
		{
			StopGunVfx(true);
			var template = Enhancement.EvolutionActivated && !string.IsNullOrEmpty(EvolutionGunVfx) ? EvolutionGunVfx : GunVfx;
			parent = parent ?? Enhancement.Character?.CurrentWeapon?.GameObject;
			if (!string.IsNullOrEmpty(template) && parent != null)
				gunVfx = parent.AddGameObjectFromFile(template);
		}

		/// <summary>
		/// Ends the gun effect: at once, or letting its animation play its end.
		/// </summary>
		protected void StopGunVfx(bool immediately)
		{
			if (gunVfx == null)
				return;
			var animator = gunVfx.GetComponent<VfxAnimatorComponent>();
			if (immediately || animator == null)
				gunVfx.Destroy();
			else
				animator.TriggerEnd();
			gunVfx = null;
		}

		private void OnEnhancementSet(object sender, EnhancementSetEventArgs e)
		{
			StopGunVfx(true);
		}
	}
}
