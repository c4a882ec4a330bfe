using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// The lottery printer's print effect: shown on demand, it rises to the reward's height over
    /// the print's duration. Its "CharacterBase" child is the pedestal under a printed merc.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/MetaGame/Lottery VFX Animator", false)]
    public class LotteryVFXAnimatorComponent : ShapedVfxManagerComponent
    {
        [FileName("All", "*.*")]
        public string PrintVfxTemplate { get; set; } = "Templates/Vfx/Lottery/LotteryPrintVFX.tx";

        private float riseDuration, riseHeight, riseProgress = 1f;

        /// <summary>Shows the print effect, rising to height over duration seconds.</summary>
        public void DisplayVFXManually(float duration, float height)
        {
            GameObject.SetEnabled(true);
            GameObject.GetChildByName("CharacterBase")?.SetEnabled(true);
            Initialize(PrintVfxTemplate, Color32.White);
            riseDuration = duration;
            riseHeight = height;
            riseProgress = 0f;
            Rise(0f);
        }

        public void StopCharacterBase()
        {
            GameObject.GetChildByName("CharacterBase")?.SetEnabled(false);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (riseProgress < 1f)
                Rise(World.DeltaTime.Seconds);
        }

        private void Rise(float dt)
        {
            riseProgress = riseDuration > 0f ? GameMath.Clamp01(riseProgress + dt / riseDuration) : 1f;
            if (Effect != null)
                Effect.LocalPosition = new Vector3(0f, riseHeight * riseProgress, 0f);
        }
    }
}
