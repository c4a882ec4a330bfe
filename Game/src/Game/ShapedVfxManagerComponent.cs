using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// A lottery reward effect shaped to the reward shown; the lottery fades it out when it clears
    /// its effects.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/MetaGame/Shaped VFX Manager", false)]
    public class ShapedVfxManagerComponent : AssetsVfxHelperComponent
    {
    }
}
