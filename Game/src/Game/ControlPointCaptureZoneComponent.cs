using System;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// A zone-control zone that the match can lock: a locked zone keeps its state and cannot be
	/// captured until it is unlocked.
	/// </summary>
	[Component("Game Specific/Multiplayer/ZoneControl/ControlPointCaptureZone", false)]
	public class ControlPointCaptureZoneComponent : ZoneControlCaptureZoneComponent
	{
		private bool isZoneLocked;

		public event EventHandler<CaptureZoneComponent> ZoneLockedChangeEvent;

		public bool IsZoneLocked
		{
			get { return isZoneLocked; }
			set
			{
				if (NotifySet(ref isZoneLocked, value))
					ZoneLockedChangeEvent?.Invoke(this, this);
			}
		}

		protected override void UpdateCapture()
		{
			if (!IsZoneLocked)
				base.UpdateCapture();
		}
	}
}
