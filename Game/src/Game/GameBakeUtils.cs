using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Which of the level's geometry a bake reads: the high-resolution meshes only, or the
	/// level's current choice.
	/// </summary>
	public static class GameBakeUtils
	{
		public enum ResType
		{
			Current,
			HighResOnly
		}

		private static ResType resType = ResType.Current;

		/// <summary>
		/// The resolution bakes now read; the returned one is the one to go back to.
		/// </summary>
		public static ResType SwitchToResType(ResType type, World world)
		{
			ResType previous = resType;
			resType = type;
			return previous;
		}

		public static void SwitchToOriginal(ResType previous)
		{
			resType = previous;
		}
	}
}
