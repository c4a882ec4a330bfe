using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The pulse-dagger equipment, the source of pulse-dagger tags: using it sends a pulse that is
	/// in use for PulseDuration and tags every living enemy (PulseDaggerTagCount) until
	/// TagDurationStandard seconds after the pulse. Only the master tags.
	/// </summary>
	[Component("Game Specific/Character/Enhancements/Augmented Reality")]
	public class AugmentedRealityComponent : EquipmentEnhancementComponent
	{
		private readonly List<CharacterComponent> taggedEnemies = new List<CharacterComponent>();
		private Time? pulseStartTime;

		public Time PulseDuration { get; set; } = Time.FromSeconds(2);

		/// <summary>
		/// Seconds.
		/// </summary>
		public float TagDurationStandard { get; set; } = 5f;

		public override bool IsInUse() => pulseStartTime.HasValue && World.TotalTime - pulseStartTime.Value < PulseDuration;

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (IsServer && pulseStartTime.HasValue && World.TotalTime - pulseStartTime.Value >= PulseDuration + Time.FromSeconds(TagDurationStandard))
				Untag();
			if (IsOwner && IsServer && Character.WantToUseEquipment && CanUseNow)
				Pulse();
		}

		public override void OnStop()
		{
			base.OnStop();
			Untag();
		}

		private void Pulse()
		{
			Untag();
			pulseStartTime = World.TotalTime;
			foreach (var enemy in World.GetCharacterCache().Characters.Select(x => x.Character).Where(x => !x.IsDead && !SquadMemberComponent.SameSquad(x, Character)))
			{
				enemy.PulseDaggerTagCount++;
				taggedEnemies.Add(enemy);
			}
		}

		private void Untag()
		{
			foreach (var enemy in taggedEnemies)
				enemy.PulseDaggerTagCount--;
			taggedEnemies.Clear();
			pulseStartTime = null;
		}
	}
}
