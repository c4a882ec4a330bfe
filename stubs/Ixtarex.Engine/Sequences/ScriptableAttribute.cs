// Stand-in for the Ixtarex scripting runtime's Scriptable attribute (not the engine's source):
// marks a component whose members scripts may reach.
using System;

namespace Ixtarex.Sequences
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ScriptableAttribute : Attribute
    {
    }
}
