using System;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// A token dropped by a death (its Spawner is the dead character). On the master, the
	/// first living character that comes within Radius enters it and raises EnteredUpholdTokenEvent.
	/// </summary>
	[Component("Game Specific/Multiplayer/Uphold/UpholdToken")]
	public class UpholdTokenComponent : Component
	{
		public event EventHandler<EnteredUpholdTokenEventArgs> EnteredUpholdTokenEvent;

		public CharacterComponent Spawner { get; set; }

		[Radius]
		public float Radius { get; set; } = 1.5f;

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (!Authority.IsMaster(World))
				return;
			var capturer = World.EnumerateActiveComponents<CharacterComponent>()
				.FirstOrDefault(x => x.IsSpawned && !x.IsDead && x.GameObject.WorldPosition.DistanceSq(GameObject.WorldPosition) < Radius * Radius);
			if (capturer != null)
				EnteredUpholdTokenEvent?.Invoke(this, new EnteredUpholdTokenEventArgs(capturer, this));
		}
	}
}
