// Stand-in for the Ixtarex engine's template pool attribute (not the engine's source): it marks a
// template path whose instances the engine keeps in a pool; the stand-in keeps no pool.
using System;

namespace Ixtarex.Engine
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class PoolableGameObjectTemplateAttribute : Attribute
    {
        public PoolableGameObjectTemplateAttribute(int count, bool preload, bool autoRelease = false, bool persistent = false)
        {
            Count = count;
            Preload = preload;
            AutoRelease = autoRelease;
            Persistent = persistent;
        }

        public int Count { get; private set; }
        public bool Preload { get; private set; }
        public bool AutoRelease { get; private set; }
        public bool Persistent { get; private set; }
    }
}
