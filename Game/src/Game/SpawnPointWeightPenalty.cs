/*
 * Tags a world position with a squad name and offers it to the first active team deathmatch
 * spawning component found at creation. The component registers itself when activated and
 * deregisters when deactivated. Initialize places the object, and when the position is fixed,
 * every post-update snaps it back to that start position.
 */
using System.Linq;

namespace Game
{
	using Ixtarex.Engine;
	[Component("Game Specific/Gameplay/Spawn Point Weight Penalty", false)]
	public class SpawnPointWeightPenalty : Component
	{
		TeamDeathMatchSpawningComponent spawningComponent;

		public string squadName { get; private set; }

		/// <summary>
		/// By default the centre penalty is twice the edge penalty, over a radius of 10 units.
		/// </summary>
		public float CenterPenalty {get; set; } = -10.0f;

		public float EdgePenalty {get; set; } = -5.0f;

		public float Radius {get; set; } = 10.0f;

		Vector3? fixedWorldPosition;

		protected override void OnCreate()
		{
			base.OnCreate();
			// If no spawning component is active at creation, activation and deactivation do
			// nothing.
			spawningComponent = World.EnumerateActiveComponents<TeamDeathMatchSpawningComponent>().FirstOrDefault();
		}

		public void Initialize(string squadName, Vector3 startPosition, bool isFixed = true)
		{
			this.squadName = squadName;
			GameObject.WorldPosition = startPosition;
			if (isFixed)
			{
				fixedWorldPosition = startPosition;
			}
		}

		public override void OnActivate()
		{
			base.OnActivate();
			if (spawningComponent != null)
			{
				spawningComponent.AddWeightPenalty(this);
			}
		}

		public override void OnDeactivate()
		{
			base.OnDeactivate();
			if (spawningComponent != null)
			{
				spawningComponent.RemoveWeightPenalty(this);
			}
		}

		public override void OnPostUpdate()
		{
			base.OnPostUpdate();
			if (fixedWorldPosition != null)
			{
				// Reapplied after every update, so any movement during the frame is undone.
				GameObject.WorldPosition = fixedWorldPosition.Value;
			}
		}
	}
}
