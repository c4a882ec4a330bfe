using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// An explosion at its object's position: each living health within Radius takes explosion
	/// damage, MaxDamage at the centre down to MinDamage at the edge.
	/// </summary>
	[Component("Game Specific/Weapon/Bomb Explosion", false)]
	public class BombExplosionComponent : Component
	{
		public class BombExplosionInfo
		{
			public float MinDamage { get; set; }
			public float MaxDamage { get; set; }
			public float Radius { get; set; }
		}

		/// <summary>
		/// For example, 100 to 20 damage over 10 m gives 60 at 5 m.
		/// </summary>
		public void Explode(PlayerComponent owner, BombExplosionInfo explosionInfo)
		{
			var center = GameObject.WorldPosition;
			Log.Info("vfx: explosion " + GameObject.Name);
			foreach (var health in World.EnumerateActiveComponents<HealthComponent>().Where(x => x.Alive).ToList())
			{
				var distance = Vector3.Distance(health.GameObject.WorldPosition, center);
				if (distance > explosionInfo.Radius)
					continue;
				var amount = GameMath.Lerp(explosionInfo.MaxDamage, explosionInfo.MinDamage, distance / explosionInfo.Radius);
				health.ApplyDamage(new Damage(owner, GetComponent<DamageSourceComponent>(), amount, Damage.Type.Explosion, center, (health.GameObject.WorldPosition - center).GetNormalized(), BodyPart.Body, -1));
			}
		}
	}
}
