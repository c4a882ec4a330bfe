using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Team deathmatch spawning: keeps the active weight penalty areas, which make spawn points
	/// inside them worse for the squads other than the area's own.
	/// </summary>
	[Component("Game Specific/Gameplay/Team Death Match Spawning", false)]
	public class TeamDeathMatchSpawningComponent : Component
	{
		private readonly List<SpawnPointWeightPenalty> weightPenalties = new List<SpawnPointWeightPenalty>();

		public void AddWeightPenalty(SpawnPointWeightPenalty penalty)
		{
			if (!weightPenalties.Contains(penalty))
				weightPenalties.Add(penalty);
		}

		public void RemoveWeightPenalty(SpawnPointWeightPenalty penalty)
		{
			weightPenalties.Remove(penalty);
		}

		/// <summary>
		/// The weight of a spawn point for a character of the squad: the sum of the penalties of
		/// the other squads' areas around it, on the ground plane, each going from CenterPenalty at
		/// the centre to EdgePenalty at Radius. For example, halfway to the edge of a -10/-5 area
		/// gives -7.5; outside every area it is 0.
		/// </summary>
		public float GetSpawnPointWeight(SpawnPointComponent spawnPoint, string squadName)
		{
			var weight = 0f;
			foreach (var penalty in weightPenalties)
			{
				var distance = spawnPoint.GameObject.WorldPosition.Distance2D(penalty.GameObject.WorldPosition);
				if (penalty.squadName != squadName && distance <= penalty.Radius)
					weight += GameMath.Lerp(penalty.CenterPenalty, penalty.EdgePenalty, distance / penalty.Radius);
			}
			return weight;
		}
	}
}
