using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	public partial class GameplayComponent
	{
		/// <summary>
		/// The rules of the match being played, or null.
		/// </summary>
		public GameMatch CurrentMatch => World.EnumerateActiveComponents<GameMatch>().FirstOrDefault();
	}

	public static partial class GameUtil
	{
		/// <summary>
		/// The current match when it is of the given kind, else null.
		/// </summary>
		public static T GetMatchComponent<T>(World world) where T : GameMatch
		{
			return world.GetGameplay()?.CurrentMatch as T;
		}
	}
}
