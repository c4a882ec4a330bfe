// Stand-in for the Ixtarex engine's cameras and their post effects (not the engine's source):
// nothing is drawn. The World keeps the camera it renders through; each camera switch and each
// post-effect request (blur, exposure, bloom) writes one log line.
namespace Ixtarex.Engine
{
    /// <summary>A camera: the object's transform is the point of view.</summary>
    public class CameraComponent : Component
    {
        /// <summary>Width over height of the view.</summary>
        public float AspectRatio { get; set; } = 16f / 9f;

        public float Blur { get; private set; }
        public float Exposure { get; private set; } = 1f;
        public float BloomIntensity { get; private set; }

        /// <summary>Blurs the view towards blur (0 = sharp) over duration seconds.</summary>
        public void SetBlur(float blur, float sigmaHorizontal, float sigmaVertical, float duration)
        {
            Blur = blur;
            Log.Info("blur: " + GameObject?.Name + " " + blur + " sigma " + sigmaHorizontal + "/" + sigmaVertical + " in " + duration + "s");
        }

        public void SetExposureBloom(float exposure, float bloomIntensity)
        {
            Exposure = exposure;
            BloomIntensity = bloomIntensity;
            Log.Info("exposure: " + GameObject?.Name + " " + exposure + " bloom " + bloomIntensity);
        }
    }

    public partial class World
    {
        private CameraComponent mainCamera;

        /// <summary>The camera the World renders through.</summary>
        public CameraComponent MainCamera
        {
            get { return mainCamera; }
            set
            {
                if (mainCamera == value)
                    return;
                mainCamera = value;
                Log.Info("camera: " + value?.GameObject?.Name);
            }
        }
    }
}
