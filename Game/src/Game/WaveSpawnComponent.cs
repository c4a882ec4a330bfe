using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// A place where the wave system spawns enemies: the upright cylinder of Radius and Height
	/// standing on the object. Its object's name also names a wave's spawn area.
	/// </summary>
	[Component("AI/Spawning/WaveSpawn", false)]
	public class WaveSpawnComponent : Component
	{
		[Radius]
		public float Radius { get; set; } = 5f;

		public float Height { get; set; } = 2f;
	}
}
