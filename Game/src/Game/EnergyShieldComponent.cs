using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// An energy shield: while the character holds it up, its blackboard says so, and the
	/// character's attached covers shelter its squadmates.
	/// </summary>
	[Component("Game Specific/Enhancements/Energy Shield")]
	public class EnergyShieldComponent : SpecialWeaponEnhancement
	{
		public override void OnStart()
		{
			base.OnStart();
			ActiveWeaponChangedEvent += onActiveWeaponChanged;
		}

		public override void OnStop()
		{
			base.OnStop();
			ActiveWeaponChangedEvent -= onActiveWeaponChanged;
		}

		private void onActiveWeaponChanged(object sender, ActiveWeaponChangedEventArgs e)
		{
			BlackBoardComponent BB = Character?.GetComponent<BlackBoardComponent>();
			if (BB != null)
				BB.ShieldActive = e.SpecialWeaponActive;
		}
	}
}
