// Stand-in for the online platform's shared namespace (not the platform's source): the menu's
// crate files name it in a using; none of its types is used.
namespace Ixtarex.OnlinePlatform.Shared
{
    internal static class SharedNamespace
    {
    }
}
