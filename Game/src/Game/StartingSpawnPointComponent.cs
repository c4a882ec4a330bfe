/*
 * Spawn point variant for starting positions, listed in the component menu and colored blue.
 */
using System;
using Ixtarex.Engine;

namespace Game
{
	[Component(path: "Game Specific/Environment/Starting SpawnPoint")]
	public class StartingSpawnPointComponent : SpawnPointComponent
	{
		public StartingSpawnPointComponent()
		{
			Color = Ixtarex.Engine.Color32.Blue;
		}
	}
}
