/*
 * Reports rewards for the zone events raised by the control-point event manager. OnStart
 * subscribes to its capture and zone-kill events, and OnStop unsubscribes before calling the base.
 * Each reward goes through SendMatchRewardEvent with the match's elixir gain and a score from the
 * player's zone-control stats.
 */
using Ixtarex.Engine;
using Ixtarex.Sequences;
using Ixtarex.Util;
using Game.Scripting;

namespace Game
{
	public class PlayerZoneControlMatchEventRewardManager : PlayerMatchEventRewardManager
	{
		public override void OnStart()
		{
			base.OnStart();

			var manager = (PlayerZoneControlMatchEventManager)matchEventManager;
			manager.ZoneKillEvent += OnZoneKillEvent;
			manager.CaptureEvent += OnCaptureEvent;
		}

		public override void OnStop()
		{
			var manager = (PlayerZoneControlMatchEventManager)matchEventManager;
			if (manager != null)
			{
				manager.ZoneKillEvent -= OnZoneKillEvent;
				manager.CaptureEvent -= OnCaptureEvent;
			}

			base.OnStop();
		}

		private void OnCaptureEvent(object sender, CaptureEventArgs e)
		{
			var controlPoint = gameplay.CurrentMatch as ControlPointMatchComponent;
			if (controlPoint != null)
			{
				if (Authority.IsMaster(World))
				{
					// Only the master raises the elixir target, but the reward event is sent
					// either way.
					elixirManager.TargetElixirAmount += controlPoint.ElixirCaptureGain;
				}
				SendMatchRewardEvent(new MatchEventRewardEventArgs(e, controlPoint.ElixirCaptureGain, (player.PlayerMatchStats as PlayerZoneControlMatchStatsComponent)?.ScoreByZoneCapture ?? 0));
			}
		}

		private void OnZoneKillEvent(object sender, ZoneKillEventArgs e)
		{
			var stats = player.PlayerMatchStats as PlayerZoneControlMatchStatsComponent;
			var controlPoint = gameplay.CurrentMatch as ControlPointMatchComponent;
			if (controlPoint != null)
			{
				// The reported score sums the zone-kill and plain kill scores, for example 50 +
				// 100 = 150, and is 0 without zone-control stats.
				SendMatchRewardEvent(new MatchEventRewardEventArgs(e, controlPoint.ElixirKillGain, stats != null ? stats.ScoreByZoneKill + stats.ScoreByKill : 0));
			}
		}
	}
}
