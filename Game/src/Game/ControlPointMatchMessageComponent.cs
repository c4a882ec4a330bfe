/*
 * Shows a HUD objective message, worded for the viewer's team, when the match's current capture
 * zone is captured. OnActivate subscribes to the match's property changes and to the current
 * zone's capture event. Each change of CurrentCaptureZone moves that subscription to the new zone,
 * and OnDeactivate removes both subscriptions.
 */
using Ixtarex.Engine;
using Game.TeamGame;

namespace Game
{
	[KeepInHeadlessMode(false)]
	internal class ControlPointMatchMessageComponent : TeamBasedMatchMessageComponent
	{
		private ControlPointMatchComponent controlPointMatch;
		/// <summary>
		/// Holds the zone that was actually subscribed to, so the handler can still be removed
		/// after the match has already switched to another zone.
		/// </summary>
		private ControlPointCaptureZoneComponent currentCaptureZone;

		private Team CurrentPlayerTeam => multiplayerComponent.ViewerTeam;

		public override void OnActivate()
		{
			base.OnActivate();

			controlPointMatch = (ControlPointMatchComponent)match;
			controlPointMatch.PropertyChanged += OnMatchPropertyChanged;
			RegisterCaptureZoneCallback();
		}

		public override void OnDeactivate()
		{
			base.OnDeactivate();

			controlPointMatch.PropertyChanged -= OnMatchPropertyChanged;
			UnregisterCaptureZoneCallback();
		}

		private void OnMatchPropertyChanged(Component sender, string propertyName)
		{
			if (propertyName == nameof(ControlPointMatchComponent.CurrentCaptureZone))
			{
				// Unregistering first keeps at most one zone subscription alive; without it,
				// earlier zones would keep raising messages.
				UnregisterCaptureZoneCallback();
				RegisterCaptureZoneCallback();
			}
		}

		private void RegisterCaptureZoneCallback()
		{
			var captureZone = controlPointMatch.CurrentCaptureZone;
			if (captureZone != null)
			{
				captureZone.ZoneCapturedEvent += OnZoneCapturedEvent;
				currentCaptureZone = captureZone;
			}
		}

		private void UnregisterCaptureZoneCallback()
		{
			if (currentCaptureZone != null)
			{
				currentCaptureZone.ZoneCapturedEvent -= OnZoneCapturedEvent;
				currentCaptureZone = null;
			}
		}

		private void OnZoneCapturedEvent(object sender, CaptureZoneComponent e)
		{
			var currentTeam = CurrentPlayerTeam;
			// Viewers without a team get no message.
			if (currentTeam == Team.TeamUnassigned)
				return;

			DisplayObjective(e.ControllingTeam == currentTeam ? "HUD.TeamCapturedZone" : "HUD.EnemyCapturedZone");
		}
	}
}
