/*
 * Attribute that can only be placed on classes, attaching a display name exposed read-only as
 * Name.
 */
namespace Ixtarex.Sequences
{
    using System;

    [AttributeUsage(AttributeTargets.Class)]
    public class OperatorAttribute : Attribute
    {
        public string Name { get; private set; }
        public OperatorAttribute(string displayName)
        {
            Name = displayName;
        }
    }
}
