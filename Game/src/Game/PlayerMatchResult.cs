namespace Game
{
	/// <summary>
	/// One player's line in a match result.
	/// </summary>
	public class PlayerMatchResult
	{
		public PlayerComponent Player;
	}
}
