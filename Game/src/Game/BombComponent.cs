using System;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// A bomb: it explodes with its explosion info for its owner, and tells when it did. A dropped
	/// bomb falls, turning, and explodes when it reaches the ground (the level's walkable floor).
	/// </summary>
	[Component("Game Specific/Weapon/Bomb", false)]
	public class BombComponent : Component
	{
		private static readonly Vector3 Gravity = new Vector3(0, -9.81f, 0);

		private bool dropped;
		private Vector3 velocity;
		private float rotationSpeed;

		public event Action<BombComponent> BombExplodedEvent;

		public PlayerComponent Owner { get; set; }
		public BombExplosionComponent.BombExplosionInfo ExplosionInfo { get; set; }

		/// <summary>
		/// Lets the bomb fall from where it is, its nose turning down by rotationSpeed degrees a
		/// second.
		/// </summary>
		public void Drop(float rotationSpeed)
		{
			dropped = true;
			velocity = Vector3.Zero;
			this.rotationSpeed = rotationSpeed;
		}

		public void Explode()
		{
			dropped = false;
			GetComponent<BombExplosionComponent>().Explode(Owner, ExplosionInfo);
			BombExplodedEvent?.Invoke(this);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (!dropped)
				return;
			var dt = World.DeltaTime.Seconds;
			velocity += Gravity * dt;
			GameObject.WorldPosition += velocity * dt;
			GameObject.WorldRotation = GameObject.WorldRotation * Quaternion.FromAngleAxis(rotationSpeed * GameMath.DegToRad * dt, Vector3.Right);
			var navMesh = World.LevelComponents.AllComponents.OfType<NavMeshComponent>().FirstOrDefault();
			var position = GameObject.WorldPosition;
			if ((navMesh != null ? navMesh.GetHeight(position, position.Y) : position.Y) <= 0f)
			{
				Explode();
				GameObject.Destroy();
			}
		}
	}
}
