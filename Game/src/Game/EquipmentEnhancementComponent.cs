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

		/// <summary>
		/// How far the current use has gone, from 0 to 1.
		/// </summary>
		public virtual float Progress => 0f;

		/// <summary>
		/// Starts a use: the equipment is enabled (in use) until StopAbility; the server part runs
		/// on the server, then the parts of every peer.
		/// </summary>
		public void StartAbility(CharacterEnhancement.AbilityRequestData abilityRequestData)
		{
			Enabled = true;
			if (IsServer)
				StartAbilityOnServer(abilityRequestData);
			StartAbilityOnClients(abilityRequestData);
			StartAbilityOnClientsAndServer(abilityRequestData);
		}

		/// <summary>
		/// Ends the use on every peer and disables the equipment until its next use.
		/// </summary>
		public void StopAbility()
		{
			StopAbilityOnClientsAndServer();
			Enabled = false;
		}

		protected virtual void StartAbilityOnServer(CharacterEnhancement.AbilityRequestData abilityRequestData)
		{
		}

		protected virtual void StartAbilityOnClients(CharacterEnhancement.AbilityRequestData abilityRequestData)
		{
		}

		protected virtual void StartAbilityOnClientsAndServer(CharacterEnhancement.AbilityRequestData abilityRequestData)
		{
		}

		protected virtual void StopAbilityOnClientsAndServer()
		{
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			UpdateUse();
		}

		public override void OnPostUpdate()
		{
			base.OnPostUpdate();
			UpdateUse();
		}

		/// <summary>
		/// Looked at before and after each frame's updates, so a use that ends between two frames
		/// is seen.
		/// </summary>
		private void UpdateUse()
		{
			var inUse = IsInUse();
			if (wasInUse && !inUse)
				lastUseEndTime = World.TotalTime;
			wasInUse = inUse;
		}
	}
}
