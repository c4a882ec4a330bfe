using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The game's options.
	/// </summary>
	public class GameGameOptionsComponent : Component
	{
		/// <summary>
		/// The resource file to load for a file name. The game ships one set of resources, so a
		/// name resolves to itself.
		/// </summary>
		public static string ResolveResFileName(string fileName)
		{
			return fileName;
		}
	}
}
