// Stand-in for the Ixtarex engine's low-res asset switch (not the engine's source): the quality
// setting that leaves out the assets kept for high-end devices; this stand-in keeps them all.
namespace Ixtarex.Engine
{
    public class DisableOnLowResAssetComponent : Component
    {
        public static bool DisableLowResAssets { get; set; }
    }
}
