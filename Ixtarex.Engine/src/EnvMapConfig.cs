/*
 * Converts between environment-map mip level and roughness on a log2 scale, and gives per-channel
 * reciprocals of an average color. The mip count ignores size and comes from
 * GameApplication.EnvMipmap; with 6 levels, level 5 gives roughness 1 and level 3 gives 0.25.
 */
using Ixtarex.Math;

namespace Ixtarex.Engine
{
    public class EnvMapConfig : IEnvMapConfig
    {
        public int GetMipmapCount(int size)
        {
            return GameApplication.EnvMipmap;
        }

        public float GetRoughness(int size, int level)
        {
            // Each level below the top halves roughness, and Clamp01 caps the result at 1.
            return GameMath.Clamp01(GameMath.Pow(2f, level - GetMipmapCount(size) + 1f));
        }

        public float GetMipmapLevel(int size, float roughness)
        {
            // This inverts GetRoughness: with 6 levels, roughness 0.25 gives log2 of -2 plus 5,
            // which is level 3.
            return GameMath.Log(GameMath.Clamp01(roughness), 2) + GetMipmapCount(size) - 1;
        }

        public Vector3 GetNormalizationFactor(Color avgColor)
        {
            // A zero channel gets factor 1, so it is left unscaled and no division by zero occurs.
            return new Vector3(
                avgColor.R != 0.0f ? 1.0f / avgColor.R : 1.0f,
                avgColor.G != 0.0f ? 1.0f / avgColor.G : 1.0f,
                avgColor.B != 0.0f ? 1.0f / avgColor.B : 1.0f
                );
        }
    }
}
