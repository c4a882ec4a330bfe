/*
 * A spawn point component that differs from its base only by a silver Color.
 */
using Ixtarex.Engine;

namespace Game
{
	[Component("Game Specific/Cards/Air Support Helicopter Spawn Point")]
	public class AirSupportHelicopterSpawnPointComponent : SpawnPointComponent
	{
		public AirSupportHelicopterSpawnPointComponent()
		{
			Color = Color32.Silver;
		}
	}
}
