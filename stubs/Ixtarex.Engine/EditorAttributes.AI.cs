// Stand-in for the Ixtarex engine's editor attributes (not the engine's source): they only mark
// members for the editor.
using System;

namespace Ixtarex.Engine
{
    /// <summary>Shows a block or component property in the editor only while the named bool member is true.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class VisibleIfAttribute : Attribute
    {
        public VisibleIfAttribute(string memberName)
        {
            MemberName = memberName;
        }

        public string MemberName { get; private set; }
    }

    /// <summary>A property the editor draws as a radius around the object.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class RadiusAttribute : Attribute
    {
    }
}

namespace Ixtarex.Templates
{
    /// <summary>A member that templates do not save.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class TemplateIgnoreAttribute : Attribute
    {
        public TemplateIgnoreAttribute(bool ignore = true)
        {
            Ignore = ignore;
        }

        public bool Ignore { get; private set; }
    }
}
