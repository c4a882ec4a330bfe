using Ixtarex.Engine.TableLoader;

namespace Game
{
	/// <summary>
	/// A medal a player can earn in a match, and the score it is worth (one row of the medals
	/// table).
	/// </summary>
	public class Medal : GenericElement<string>
	{
		public string Id { get; set; }
		public int Score { get; set; }
	}
}
