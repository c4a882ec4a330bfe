// Stand-in for namespaces of the online platform's client (not the platform's source) that the
// game's first-person and card files name in using directives only; their types are not used.
namespace Ixtarex.OnlinePlatform.Network
{
    internal static class NetworkNamespace
    {
    }
}

namespace Ixtarex.OnlinePlatform.Analytics
{
    internal static class AnalyticsNamespace
    {
    }
}

namespace Ixtarex.OnlinePlatform.Client
{
    internal static class ClientNamespace
    {
    }
}
