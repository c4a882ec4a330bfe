/*
 * Shows a first-person HUD effect while the last-stand state is LastStand or Falling, and ends it
 * when the state leaves those. The last-stand component found in OnCreate is hooked in OnStart, so
 * OnCreate must run first. OnStop unhooks it and destroys any effect that is still present.
 */
using Ixtarex.Engine;
using Ixtarex.Util;
using System.Linq;

namespace Game
{
	public class LastStandFirstPersonVfxComponent : Component
	{
		private LastStandFirstPersonComponent lastStandFp;
		/// <summary>
		/// Null whenever no effect is running, which is what stops a second effect from being
		/// spawned.
		/// </summary>
		private VfxAnimatorComponent lastStandVfx;

		[FileName("All", "*.*")]
		public string LastStandHudVfx { get; set; } = "Templates/Vfx/Hud/LastStandVfx.tx";

		private readonly LastStandEnhancementComponent.LastStandState[] activeStates = new LastStandEnhancementComponent.LastStandState[]{
			LastStandEnhancementComponent.LastStandState.LastStand,
			LastStandEnhancementComponent.LastStandState.Falling
		};

		protected override void OnCreate()
		{
			base.OnCreate();

			lastStandFp = GetComponent<LastStandFirstPersonComponent>();
		}

		public override void OnStart()
		{
			base.OnStart();

			lastStandFp.LastStand.LastStandChangedEvent += OnLastStandChanged;
		}

		public override void OnStop()
		{
			base.OnStop();

			if (lastStandFp.LastStand != null)
			{
				lastStandFp.LastStand.LastStandChangedEvent -= OnLastStandChanged;
			}

			lastStandVfx?.GameObject?.Destroy();
			lastStandVfx = null;
		}

		private void OnLastStandChanged()
		{
			if (activeStates.Contains(lastStandFp.LastStand.State))
			{
				// Repeated change events while already active do nothing, and an empty path means
				// no effect is spawned.
				if (lastStandVfx == null && !string.IsNullOrEmpty(LastStandHudVfx))
				{
					lastStandVfx = GameObject.AddGameObjectFromFile(LastStandHudVfx, null, null, null, CreateOptions.AddChild | CreateOptions.AutostartComponents).GetComponent<VfxAnimatorComponent>();
				}
			}
			else if (lastStandVfx != null)
			{
				// Unlike OnStop, this ends the effect through TriggerEnd instead of destroying its
				// object; dropping the reference lets a later activation spawn a new one.
				lastStandVfx.TriggerEnd();
				lastStandVfx = null;
			}
		}
	}
}
