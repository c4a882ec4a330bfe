// Stand-in for the Ixtarex engine's template attributes (not the engine's source).
using System;

namespace Ixtarex.Templates
{
    /// <summary>
    /// A member that templates neither save nor load.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class TemplateIgnoreAttribute : Attribute
    {
        public TemplateIgnoreAttribute(bool ignore = true)
        {
            Ignore = ignore;
        }

        public bool Ignore { get; private set; }
    }
}
