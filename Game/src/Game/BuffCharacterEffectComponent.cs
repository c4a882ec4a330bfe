/*
 * Sets the render layer to match the character's first- or third-person view, then applies the
 * effect to the character's active meshes.
 */
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Sequences;

namespace Game
{
	// Component
	[KeepInHeadlessMode(false)]
	public class BuffCharacterEffectComponent : CharacterSkinVfxComponent
	{
		// Methods
		protected override void Apply()
		{
			base.GameObject.RenderLayers = (this.character.PointOfView == PointOfView.FirstPerson) ? "FirstPerson" : "Default";
			this.vfx.ApplyToMeshes(this.meshHelper.ActiveCharacterMeshes);
		}
	}
}
