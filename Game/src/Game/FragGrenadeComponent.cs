using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// A frag grenade in a character's hands. Activating it starts its fuse; thrown, it flies at
	/// VelocityLength along the throw and falls until it lies on the ground (or explodes on the
	/// first impact when so initialized). When the fuse reaches TimeBeforeExplosion its bomb
	/// explodes, and the grenade goes back to the hands that threw it.
	/// </summary>
	[Component("Game Specific/Weapon/Frag Grenade", false)]
	public class FragGrenadeComponent : Component
	{
		private static readonly Vector3 Gravity = new Vector3(0, -9.81f, 0);

		private SceneTimer fuseTimer;
		private GameObject holder;
		private Vector3 velocity;
		private bool flying;
		private bool explodeOnImpact;

		public float VelocityLength { get; set; } = 15f;
		public Time TimeBeforeExplosion { get; set; } = Time.FromSeconds(3);

		public bool IsActivated => fuseTimer != null && fuseTimer.Started;

		public void Initialize(PlayerComponent owner, BombExplosionComponent.BombExplosionInfo explosionInfo, bool explodeOnImpact)
		{
			var bomb = GetComponent<BombComponent>();
			bomb.Owner = owner;
			bomb.ExplosionInfo = explosionInfo;
			this.explodeOnImpact = explodeOnImpact;
		}

		public void ActivateGrenade()
		{
			if (fuseTimer == null)
				fuseTimer = new SceneTimer(World);
			fuseTimer.StartTimer();
		}

		/// <summary>
		/// Leaves the hands at position and rotation, flying along direction; a dropped grenade
		/// only falls.
		/// </summary>
		public void Throw(Vector3 position, Quaternion rotation, Vector3 direction, bool drop)
		{
			if (!flying)
				holder = GameObject.Parent;
			World.Root.AddChild(GameObject);
			GameObject.WorldPosition = position;
			GameObject.WorldRotation = rotation;
			velocity = drop ? Vector3.Zero : direction.GetNormalized() * VelocityLength;
			flying = true;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (flying)
				Fly();
			if (IsActivated && fuseTimer.CurrentTime >= TimeBeforeExplosion)
				Explode();
		}

		private void Fly()
		{
			var dt = World.DeltaTime.Seconds;
			velocity += Gravity * dt;
			var position = GameObject.WorldPosition + velocity * dt;
			var navMesh = World.LevelComponents.AllComponents.OfType<NavMeshComponent>().FirstOrDefault();
			var height = navMesh != null ? navMesh.GetHeight(position, position.Y) : position.Y;
			if (height <= 0f)
			{
				position.Y -= height;
				velocity = Vector3.Zero;
				if (explodeOnImpact)
				{
					GameObject.WorldPosition = position;
					Explode();
					return;
				}
			}
			GameObject.WorldPosition = position;
		}

		private void Explode()
		{
			fuseTimer.StopTimer();
			GetComponent<BombComponent>().Explode();
			if (flying && holder != null && !holder.IsDestroyed)
			{
				holder.AddChild(GameObject);
				GameObject.LocalPosition = Vector3.Zero;
				GameObject.LocalRotation = Quaternion.Identity;
			}
			flying = false;
		}
	}
}
