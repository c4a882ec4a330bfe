namespace Game
{
	public partial class PlayerComponent
	{
		/// <summary>
		/// The player's kills and score in the match.
		/// </summary>
		public PlayerMatchStatsComponent PlayerMatchStats => GetComponent<PlayerMatchStatsComponent>();
	}
}
