// Stand-in for the Ixtarex engine's editor attributes of templates and effects (not the engine's
// source): they mark members for the editor and the template pool; the stand-in reads none.
using System;

namespace Ixtarex.Engine
{
    /// <summary>A template member whose objects the engine keeps in a pool of poolSize.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class PoolableGameObjectTemplateAttribute : Attribute
    {
        public PoolableGameObjectTemplateAttribute(int poolSize, params bool[] options)
        {
            PoolSize = poolSize;
            Options = options;
        }

        public int PoolSize { get; private set; }
        public bool[] Options { get; private set; }
    }

    /// <summary>A member the editor shows only while the named boolean member is true.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class VisibleIfAttribute : Attribute
    {
        public VisibleIfAttribute(string condition)
        {
            Condition = condition;
        }

        public string Condition { get; private set; }
    }
}
