using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// What the first-person HUD shows, sent to the UI.
	/// </summary>
	[KeepInHeadlessMode(false)]
	[Component("Game Specific/UI/First Person Hud Interface", false)]
	public class FirstPersonHudInterfaceComponent : Component
	{
		private int lastStandSeconds = -1;

		/// <summary>
		/// Shows the last stand countdown in whole seconds, rounded up (zero hides it); the UI
		/// hears of each new value once.
		/// </summary>
		public void UpdateLastStand(Time timeLeft)
		{
			var seconds = (int)System.Math.Ceiling(timeLeft.Seconds);
			if (seconds == lastStandSeconds)
				return;
			lastStandSeconds = seconds;
			World.GetUI()?.DispatchEvent("UpdateLastStand", seconds);
		}
	}
}
