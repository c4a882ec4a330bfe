/*
 * Extension methods on World decide whether the client-side SDK path applies and only then fetch
 * the world's global NicePlayComponent.
 */
using Ixtarex.Engine;

namespace Ixtarex.NicePlaySDK
{
    public static class NicePlayExtensions
    {
        public static bool Is9sPlay(this World world)
        {
            // Because of short-circuiting, Enabled is never queried on servers.
            return !world.IsServer() && NicePlaySDKDLL.Enabled;
        }

        [System.Obsolete("Use GetNicePlayComponent instead.")]
        public static NicePlayComponent TryGetNicePlayComponent(this World world)
        {
            // Obsolete alias that behaves exactly like GetNicePlayComponent, including its null
            // result.
            return world.GetNicePlayComponent();
        }

        public static NicePlayComponent GetNicePlayComponent(this World world)
        {
            // Returns null on servers or when the SDK is disabled, so callers must null-check.
            if (!world.Is9sPlay())
            {
                return null;
            }

            return world.GetGlobalComponent<NicePlayComponent>();
        }
    }

}
