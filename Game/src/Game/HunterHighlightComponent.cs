/*
 * Applies the hunter highlight effect to the character's active body and weapon meshes, on a
 * render layer chosen by its point of view.
 */
using Ixtarex.Engine;

namespace Game
{
    [Component("Game Specific/Character/Enhancements/Hunter/Hunter Highlight Component"), KeepInHeadlessMode(false)]
    public class HunterHighlightComponent : CharacterSkinVfxComponent
    {
        protected override void Apply()
        {
            GameObject.RenderLayers = character.PointOfView == PointOfView.FirstPerson ? "FirstPerson" : "FirstPerson + 1";
            vfx.ApplyToMeshes(meshHelper.ActiveCharacterAndWeaponMeshes);
        }
    }
}
