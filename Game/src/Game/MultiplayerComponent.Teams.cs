using System;
using Game.TeamGame;

namespace Game
{
	public partial class MultiplayerComponent
	{
		private Team blueTeam;

		/// <summary>
		/// Raised when the local player's team (the one shown in blue) changes.
		/// </summary>
		public event Action BlueTeamChangedEvent;

		/// <summary>
		/// The local player's team, shown in blue.
		/// </summary>
		public Team BlueTeam => TeamHelper.GetPlayerTeam(MyPlayer);

		public bool BlueTeamIsKnown => BlueTeam != Team.TeamUnassigned;

		/// <summary>
		/// The team the local peer watches the match from: the local player's.
		/// </summary>
		public Team ViewerTeam => BlueTeam;

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (BlueTeam == blueTeam)
				return;
			blueTeam = BlueTeam;
			BlueTeamChangedEvent?.Invoke();
		}
	}
}
