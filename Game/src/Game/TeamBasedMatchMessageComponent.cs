using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Tells the HUD the objectives and messages of a team match, from the viewer's side. It reads
	/// the current match and the multiplayer state when activated.
	/// </summary>
	[KeepInHeadlessMode(false)]
	public class TeamBasedMatchMessageComponent : Component
	{
		protected GameMatch match;
		protected MultiplayerComponent multiplayerComponent;

		public override void OnActivate()
		{
			base.OnActivate();
			match = World.GetGameplay()?.CurrentMatch;
			multiplayerComponent = World.LevelComponents.GetComponent<MultiplayerComponent>();
		}

		/// <summary>
		/// Shows an objective message (a localization key) on the HUD.
		/// </summary>
		protected void DisplayObjective(string message)
		{
			World.GetUI()?.DispatchEvent("DISPLAY_OBJECTIVE", new { message });
		}
	}
}
