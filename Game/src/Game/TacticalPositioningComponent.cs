using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// A squad commander's tactical settings for placing its soldiers.
	/// </summary>
	[Component("Game Specific/AI/Tactical Positioning", false)]
	public class TacticalPositioningComponent : Component
	{
		/// <summary>
		/// Soldiers seek cover only against enemies nearer than this.
		/// </summary>
		public float NearEnemyCoverSearchRadius { get; set; } = 20f;
	}
}
