/*
 * Describes the requested view for a character and its weapon. When no weapon view is passed, the
 * weapon follows the character's view, and skin and camo stay null unless given.
 */
namespace Game
{
	public struct PointOfViewConfig
	{
		public PointOfView CharacterPointOfView;
		public PointOfView WeaponPointOfView;
		public int? SkinId;
		public int? WeaponCamoId;
		public bool PreloadOnly;

		public PointOfViewConfig(PointOfView characterPointOfView, PointOfView? weaponPointOfView = null, int? characterSkinId = null, int? weaponCamoId = null, bool preloadOnly = false)
		{
			CharacterPointOfView = characterPointOfView;
			WeaponPointOfView = weaponPointOfView ?? characterPointOfView;
			SkinId = characterSkinId;
			WeaponCamoId = weaponCamoId;
			PreloadOnly = preloadOnly;
		}
	}
}
