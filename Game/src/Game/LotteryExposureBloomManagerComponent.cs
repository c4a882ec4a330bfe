/*
 * Switches one named camera between the lottery's exposure and bloom and the default pair. The
 * camera is looked up by CameraName from the world root on every Apply or Reset, so a camera that
 * appears later is still found. When no child matches, or it has no CameraComponent, both calls do
 * nothing.
 */
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Sets the lottery camera's exposure and bloom while the lottery shows, and puts the default
    /// values back.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/MetaGame/Lottery Exposure Bloom Manager", false)]
    public class LotteryExposureBloomManagerComponent : Component
    {
        [Field]
        public string CameraName { get; set; } = "LotteryAnimatedCamera";
        [Field]
        public float Exposure { get; set; } = 1.4f;
        [Field]
        public float BloomIntensity { get; set; } = 0.6f;
        [Field]
        public float DefaultExposure { get; set; } = 1f;
        [Field]
        public float DefaultBloomIntensity { get; set; } = 0f;

        public void Apply()
        {
            Camera?.SetExposureBloom(Exposure, BloomIntensity);
        }

        public void Reset()
        {
            Camera?.SetExposureBloom(DefaultExposure, DefaultBloomIntensity);
        }

        private CameraComponent Camera
        {
            get { return World.Root.GetChildByName(CameraName)?.GetComponent<CameraComponent>(); }
        }
    }
}
