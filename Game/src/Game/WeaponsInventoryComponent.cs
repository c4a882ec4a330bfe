using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// The player's weapons in the meta-game. The menu's lottery and camera animations need it on
    /// the meta-game object before they preload weapon models or attachments.
    /// </summary>
    [Component("Game Specific/MetaGame/Weapons", false)]
    [KeepInHeadlessMode]
    public class WeaponsInventoryComponent : Component
    {
    }
}
