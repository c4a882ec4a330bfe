// Stand-in for the Ixtarex engine's renderer contracts (not the engine's source): draws nothing.
namespace Ixtarex.Engine
{
    /// <summary>How the renderer builds the mip levels of an environment map.</summary>
    public interface IEnvMapConfig
    {
        int GetMipmapCount(int size);
        float GetRoughness(int size, int level);
        float GetMipmapLevel(int size, float roughness);
        Vector3 GetNormalizationFactor(Color avgColor);
    }
}
