using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Shared helpers of the match.
	/// </summary>
	public static class GameUtil
	{
		/// <summary>
		/// The level object that holds the abilities' effects.
		/// </summary>
		public static GameObject GetAbilitiesVfxObject(this World world)
		{
			return world.LevelComponents.GetChildByName("AbilitiesVfx", false) ?? world.LevelComponents.AddGameObject("AbilitiesVfx");
		}

		/// <summary>
		/// The level object that holds the weapons' effects.
		/// </summary>
		public static GameObject GetWeaponVfxObject(this World world)
		{
			return world.LevelComponents.GetChildByName("WeaponVfx", false) ?? world.LevelComponents.AddGameObject("WeaponVfx");
		}
	}
}
