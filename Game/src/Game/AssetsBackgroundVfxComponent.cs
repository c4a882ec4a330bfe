using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Plays the menu background's effect of a screen (e.g. "CrateOpening") and stops it.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/MetaGame/Assets Background VFX", false)]
    public class AssetsBackgroundVfxComponent : AssetsVfxHelperComponent
    {
        /// <summary>The template of a screen's effect; {0} is the screen.</summary>
        [Field]
        public string ScreenVfxTemplate { get; set; } = "Templates/Vfx/Background/{0}VFX.tx";

        public void NativePlayBackgroundScreenVfx(string screen)
        {
            Initialize(string.Format(ScreenVfxTemplate, screen), Color32.White);
        }

        public void NativeStopBackgroundScreenVfx()
        {
            FadeOutEffect();
        }
    }
}
