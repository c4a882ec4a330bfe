/*
 * Turns the local player's actions in control-point matches into match events: a capture they took
 * part in, a kill inside a zone, and a kill that defended a zone. Each event is raised for local
 * subscribers and also passed to SendGameMatchEvent. Captures arrive through a world handler added
 * in OnStart and removed in OnStop.
 */
using Ixtarex.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
	public class PlayerZoneControlMatchEventManager : PlayerMatchEventManager
	{
		public event EventHandler<DefenseEventArgs> DefenseEvent;
		public event EventHandler<ZoneKillEventArgs> ZoneKillEvent;
		public event EventHandler<CaptureEventArgs> CaptureEvent;

		/// <summary>
		/// Falls back to an empty sequence outside control-point matches, so zone checks then find
		/// nothing.
		/// </summary>
		private IEnumerable<CaptureZoneComponent> zones => (World.GetGameplay().CurrentMatch as ControlPointMatchComponent)?.zones ?? Enumerable.Empty<CaptureZoneComponent>();

		public override void OnStart()
		{
			base.OnStart();

			World.AddHandler<ZoneCapturedEventArgs>(CaptureZoneComponent.ZoneCaptured, OnZoneCapturedEvent);
		}

		public override void OnStop()
		{
			base.OnStop();

			World.RemoveHandler<ZoneCapturedEventArgs>(CaptureZoneComponent.ZoneCaptured, OnZoneCapturedEvent);
		}

		private void OnZoneCapturedEvent(object sender, ZoneCapturedEventArgs args)
		{
			// A player with no current character gets no capture credit, even if listed among the
			// capturers.
			var localPlayerCaptured = player.CurrentCharacter != null ?
				args.Capturers.FirstOrDefault(x => x == player) : null;

			if (localPlayerCaptured != null)
			{
				var captureEventArgs = new CaptureEventArgs(args.Zone);
				CaptureEvent?.Invoke(this, captureEventArgs);
				SendGameMatchEvent(captureEventArgs);
			}
		}

		protected override void OnEnemyKilledByLocalPlayer(CharacterDeathEventArgs deathEventArgs, ExtendedKillInfo killInfo)
		{
			var dispatchDefaultEvent = true;

			// Tested against the victim's server-side position; a kill that is inside a zone and
			// also defends one raises both events.
			if (zones.Any(x => x.IsInsideZone(deathEventArgs.DeathDamage.VictimPositionOnServer)))
			{
				var zoneKillEventArgs = new ZoneKillEventArgs(deathEventArgs.Character);
				ZoneKillEvent?.Invoke(this, zoneKillEventArgs);
				SendGameMatchEvent(zoneKillEventArgs);

				dispatchDefaultEvent = false;
			}
			if (killInfo.zoneDefended != null)
			{
				var defenseEventArgs = new DefenseEventArgs(deathEventArgs.Character, killInfo.zoneDefended);
				DefenseEvent?.Invoke(this, defenseEventArgs);
				SendGameMatchEvent(defenseEventArgs);

				dispatchDefaultEvent = false;
			}

			// The base kill event fires only when neither zone event was raised, such as a kill
			// outside every zone with no zone defended.
			if (dispatchDefaultEvent)
			{
				base.OnEnemyKilledByLocalPlayer(deathEventArgs, killInfo);
			}
		}
	}
}
