// The game's namespaces that some files name in using directives only; their types are not used.
namespace Game.Networking
{
	internal static class NetworkingNamespace
	{
	}
}

namespace Game.Scripting
{
	internal static class ScriptingNamespace
	{
	}
}
