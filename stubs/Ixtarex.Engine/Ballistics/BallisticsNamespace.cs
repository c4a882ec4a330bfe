// Stand-in for the Ixtarex engine's ballistics namespace (not the engine's source): a game file
// names it in a using directive only; none of its types is used.
namespace Ixtarex.Engine.Ballistics
{
    internal static class BallisticsNamespace
    {
    }
}
