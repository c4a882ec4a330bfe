using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// The main menu's root: names the stage objects that the menu's screens show (weapons,
    /// mercs, crates, background and lottery). The menu's cameras, 3D loader, background manager
    /// and animations sit on the same object, which <see cref="UISceneExtentions.GetMainMenu"/>
    /// finds.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/UI/Main Menu", false)]
    public class MainMenuComponent : Component
    {
        [Field]
        public GameObject WeaponStageGameObject { get; set; }
        [Field]
        public GameObject MercsStageGameObject { get; set; }
        [Field]
        public GameObject CratesStageGameObject { get; set; }
        [Field]
        public GameObject BackgroundStageGameObject { get; set; }
        [Field]
        public GameObject LotteryStageGameObject { get; set; }
    }
}
