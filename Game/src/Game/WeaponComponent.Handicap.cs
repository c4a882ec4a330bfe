using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	public partial class WeaponComponent
	{
		/// <summary>
		/// Bases the weapon's damage multiplier on the weapon handicap of the level's wave system
		/// (the handicap of the wave being spawned), or 1 without one.
		/// </summary>
		public void UpdateDamageMultiplier()
		{
			var waveSystem = World.GetGlobalComponent<WaveSystemComponent>();
			DamageMultiplier.BaseValue = waveSystem != null ? waveSystem.WeaponHandicap : 1f;
		}
	}
}
