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
    }
}
