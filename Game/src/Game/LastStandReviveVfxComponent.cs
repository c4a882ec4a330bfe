/*
 * Sets up the revive effect on a character: it picks a render layer from the point of view,
 * attaches the effect to the active character and weapon meshes, then fills in shape position and
 * direction parameters.
 */
using Ixtarex.Engine;
using Ixtarex.Aspects;

namespace Game
{
    /// <summary>
    /// Used to add the revive vfx to the player
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/Character/Enhancements/Last Stand/Revive VFX", false)]
    public class LastStandReviveVfxComponent : CharacterSkinVfxComponent
    {
        protected override void Apply()
        {
            // First-person characters render on the FirstPerson layer, and any other point of view
            // uses Default.
            GameObject.RenderLayers = character.PointOfView == PointOfView.FirstPerson ? "FirstPerson" : "Default";
            vfx.ApplyToMeshes(meshHelper.ActiveCharacterAndWeaponMeshes);

            // The name prefix decides which setter a material gets: torso materials start 0.25
            // times the torso front vector ahead of the torso and point along the negated front,
            // while root materials use the rig's world position and the pelvis up vector.
            vfx.ApplyParameters(new[]
            {
                new VfxAnimatorComponent.MaterialParameterSetter(
                    "UV0_PShape_Pos",
                    x => x.StartsWith("_torso_"),
                    p => p.SetValue(character.CharacterRig.TorsoPosition + 0.25f * character.CharacterRig.TorsoFront)),
                new VfxAnimatorComponent.MaterialParameterSetter(
                    "UV0_PShape_Dir",
                    x => x.StartsWith("_torso_"),
                    p => p.SetValue(-character.CharacterRig.TorsoFront)),
                new VfxAnimatorComponent.MaterialParameterSetter(
                    "UV0_PShape_Pos",
                    x => x.StartsWith("_root_"),
                    p => p.SetValue(character.CharacterRig.GameObject.WorldPosition)),
                new VfxAnimatorComponent.MaterialParameterSetter(
                    "UV0_PShape_Dir",
                    x => x.StartsWith("_root_"),
                    p => p.SetValue(character.CharacterRig.PelvisUp))
            });
        }
    }
}
