// Stand-in for the Ixtarex engine's editor attributes (not the engine's source): they only mark
// members for the editor.
using System;

namespace Ixtarex.Engine
{
    /// <summary>A property the editor draws as a radius around the object.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class RadiusAttribute : Attribute
    {
    }
}
