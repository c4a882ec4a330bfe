/*
 * Applies the effect to the character's active meshes and weapon meshes, with no render-layer
 * change.
 */
using Ixtarex.Aspects;
using Ixtarex.Engine;

namespace Game
{
	// Component
	[KeepInHeadlessMode(false)]
	[Component("Game Specific/Character/Character Overlay")]
	public class CharacterOverlayComponent : CharacterSkinVfxComponent
	{
		// Methods
		protected override void Apply()
		{
			vfx.ApplyToMeshes(meshHelper.ActiveCharacterAndWeaponMeshes);
		}
	}
}
