using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Marks the middle module of the level: its object's axes give the minimap its orientation.
	/// </summary>
	[Component("Game Specific/Minimap/Minimap Call Canvas", false)]
	public class MinimapCallCanvasComponent : Component
	{
	}
}
