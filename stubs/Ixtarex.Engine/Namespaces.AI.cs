// Stand-in for namespaces of the Ixtarex engine and its third-party libraries (not their source)
// that the AI code names in using directives only; their types are not used.
namespace Ixtarex.Engine.ScriptInspect
{
    internal static class ScriptInspectNamespace
    {
    }
}

namespace Ixtarex.Engine.AppFramework
{
    internal static class AppFrameworkNamespace
    {
    }
}

namespace Ixtarex.Engine.EditorROComponentExtensions
{
    internal static class EditorROComponentExtensionsNamespace
    {
    }
}

namespace Ixtarex.Engine.LoggerExt
{
    internal static class LoggerExtNamespace
    {
    }
}

namespace Ixtarex.Engine.Resource
{
    internal static class ResourceNamespace
    {
    }
}

namespace Ixtarex.Engine.Resource.Export
{
    internal static class ResourceExportNamespace
    {
    }
}

namespace Easing
{
    internal static class EasingNamespace
    {
    }
}

namespace Ixtarex.ThirdParty.Behaviac
{
    internal static class BehaviacNamespace
    {
    }
}

namespace Ixtarex.ThirdParty.Behaviac.Design
{
    internal static class BehaviacDesignNamespace
    {
    }
}
