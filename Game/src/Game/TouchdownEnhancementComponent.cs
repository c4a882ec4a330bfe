using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The touchdown equipment; its first-person side shows it on the HUD.
	/// </summary>
	[Component("Game Specific/Character/Enhancements/Touchdown")]
	public class TouchdownEnhancementComponent : EquipmentEnhancementComponent
	{
	}
}
