// Stand-in for the Ixtarex online platform's seasons namespace (not its source): the medal code
// names it in a using directive only.
namespace Ixtarex.Seasons
{
    internal static class SeasonsNamespace
    {
    }
}
