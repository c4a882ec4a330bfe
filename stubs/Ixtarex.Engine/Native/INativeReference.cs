// Stand-in for the Ixtarex engine's native-object contract (not the engine's source).
using System;

namespace Ixtarex.Engine
{
    /// <summary>
    /// A managed wrapper of a native object: Self is the native handle.
    /// </summary>
    public interface INativeReference
    {
        IntPtr Self { get; }
    }
}

namespace Ixtarex.Plugins
{
    /// <summary>
    /// The engine's plugin namespace; the wrappers of native plugins import it.
    /// </summary>
    internal static class PluginsNamespace
    {
    }
}
