using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// An enhancement the character uses on demand. Once a use ends it can be used again after
	/// Cooldown, and never while it is hacked; hacking it calls OnHack.
	/// </summary>
	public abstract class EquipmentEnhancementComponent : CharacterEnhancement, IFirstPersonCharacterEnhancementCompanionProvider
	{
		private bool isHacked;
		private bool wasInUse;
		private Time? lastUseEndTime;

		[FileName("All", "*.*")]
		public string FirstPersonCompanionTemplate { get; set; }

		public Time Cooldown { get; set; }

		protected bool IsOwner => Character != null && Character.IsOwner;

		protected bool IsServer => Authority.IsMaster(World);

		public bool IsHacked
		{
			get { return isHacked; }
			set
			{
				if (NotifySet(ref isHacked, value) && value)
					OnHack();
			}
		}

		/// <summary>
		/// For example, a use that ended at 30 s with a 20 s cooldown allows the next one from 50 s.
		/// </summary>
		public bool CanUseNow => !IsHacked && !IsInUse() && (!lastUseEndTime.HasValue || World.TotalTime - lastUseEndTime.Value >= Cooldown);

		protected virtual void OnHack()
		{
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			var inUse = IsInUse();
			if (wasInUse && !inUse)
				lastUseEndTime = World.TotalTime;
			wasInUse = inUse;
		}
	}
}
