using System;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The tesla tether equipment: using it fires the tether shot, and the tether is in use for
	/// TetherDuration.
	/// </summary>
	[Component("Game Specific/Character/Enhancements/Tesla Tether")]
	public class TeslaTetherEnhancementComponent : EquipmentEnhancementComponent
	{
		private Time? shotTime;

		public Time TetherDuration { get; set; } = Time.FromSeconds(3);

		public event Action ShotFiredEvent;

		public override bool IsInUse() => shotTime.HasValue && World.TotalTime - shotTime.Value < TetherDuration;

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (IsOwner && Character.WantToUseEquipment && CanUseNow)
			{
				shotTime = World.TotalTime;
				ShotFiredEvent?.Invoke();
			}
		}
	}
}
