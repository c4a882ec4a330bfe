// Stand-in for the Ixtarex engine's double-precision maths (not the engine's source): only its namespace.
namespace Ixtarex.MathD
{
    /// <summary>
    /// The engine's Ixtarex.MathD namespace (double-precision maths); nothing of it is used here.
    /// </summary>
    internal static class MathDNamespace
    {
    }
}
