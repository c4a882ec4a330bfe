using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The zone-control match: its capture zones, the one being fought over (CurrentCaptureZone:
	/// the first unlocked control point, then each zone that a team starts capturing), and the
	/// elixir and score that captures, zone kills and time in a zone are worth.
	/// </summary>
	[Component("Game Specific/Multiplayer/ZoneControl/ControlPointMatch")]
	public class ControlPointMatchComponent : GameMatch
	{
		private ControlPointCaptureZoneComponent currentCaptureZone;

		public readonly List<CaptureZoneComponent> zones = new List<CaptureZoneComponent>();

		public ControlPointCaptureZoneComponent CurrentCaptureZone
		{
			get { return currentCaptureZone; }
			set { NotifySet(ref currentCaptureZone, value); }
		}

		public int ElixirCaptureGain { get; set; } = 3;
		public int ElixirKillGain { get; set; } = 1;
		public int PlayerScorePerObjectiveKill { get; set; } = 50;
		public int PlayerScorePerZoneCapture { get; set; } = 200;
		public int PlayerScorePerSecondInZone { get; set; } = 10;

		protected override void OnCreate()
		{
			base.OnCreate();
			zones.AddRange(World.EnumerateActiveComponents<CaptureZoneComponent>());
			CurrentCaptureZone = zones.OfType<ControlPointCaptureZoneComponent>().FirstOrDefault(x => !x.IsZoneLocked);
			foreach (var zone in zones.OfType<ControlPointCaptureZoneComponent>())
				zone.ZoneCapturingEvent += OnZoneCapturing;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			foreach (var zone in zones.OfType<ControlPointCaptureZoneComponent>())
				zone.ZoneCapturingEvent -= OnZoneCapturing;
		}

		private void OnZoneCapturing(object sender, CaptureZoneComponent zone)
		{
			CurrentCaptureZone = (ControlPointCaptureZoneComponent)zone;
		}
	}
}
