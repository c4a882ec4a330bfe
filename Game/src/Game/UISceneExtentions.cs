using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Finds the UI objects of a scene.
    /// </summary>
    public static class UISceneExtentions
    {
        /// <summary>
        /// The scene's UI bridge, or null when the scene has none (e.g. a headless server).
        /// </summary>
        public static UIComponent GetUI(this World world)
        {
            return world.GetGlobalComponent<UIComponent>();
        }

        /// <summary>
        /// The main menu's object (its stages, cameras, 3D loader and animations), or null out of
        /// the menu.
        /// </summary>
        public static GameObject GetMainMenu(this World world)
        {
            return world.GetGlobalComponent<MainMenuComponent>()?.GameObject;
        }
    }
}
