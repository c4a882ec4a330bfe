using System;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	public class BomberSpawnedEventArgs : RoutedEventArgs
	{
		public readonly BomberComponent Bomber;

		public BomberSpawnedEventArgs(BomberComponent bomber)
		{
			Bomber = bomber;
		}
	}

	/// <summary>
	/// A bomber raid: the bomber flies at Speed from the bombing start point to the end point,
	/// dropping a bomb every MinDistanceBetweenBombs to MaxDistanceBetweenBombs metres (picked at
	/// random each time), and leaves the zone, then the level, once it passes the end point.
	/// </summary>
	[Component("Game Specific/Cards/Bomber", false)]
	public class BomberComponent : Component
	{
		public class BomberInfo
		{
			public PlayerComponent Owner { get; set; }
			public Vector3 BombingStartPoint { get; set; }
			public Vector3 BombingEndPoint { get; set; }
			public float MinDistanceBetweenBombs { get; set; }
			public float MaxDistanceBetweenBombs { get; set; }
		}

		/// <summary>
		/// Raised on the bomber's object when it starts flying.
		/// </summary>
		public static readonly RoutedEvent<BomberSpawnedEventArgs> BomberSpawnedEvent = new RoutedEvent<BomberSpawnedEventArgs>(RoutingStrategy.Bubble);

		private static uint bomberIdCounter;

		private BomberInfo bomberInfo;
		private BombExplosionComponent.BombExplosionInfo explosionInfo;
		private Angle maxInitialRotationAngle;
		private float rotationSpeed;
		private float distanceFlown;
		private float nextBombDistance;
		private bool leftZone;

		public event Action<BomberComponent> BomberLeftZoneEvent;

		[FileName("All", "*.*")]
		public string BombTemplate { get; set; }

		/// <summary>
		/// Metres a second.
		/// </summary>
		public float Speed { get; set; } = 30f;

		public uint BomberID { get; private set; }

		protected override void OnCreate()
		{
			base.OnCreate();
			BomberID = ++bomberIdCounter;
		}

		/// <summary>
		/// Each bomb leaves tilted by up to maxInitialRotationAngle and then turns by rotationSpeed
		/// degrees a second while it falls.
		/// </summary>
		public void Initialize(BomberInfo bomberInfo, BombExplosionComponent.BombExplosionInfo explosionInfo, Angle maxInitialRotationAngle, float rotationSpeed)
		{
			this.bomberInfo = bomberInfo;
			this.explosionInfo = explosionInfo;
			this.maxInitialRotationAngle = maxInitialRotationAngle;
			this.rotationSpeed = rotationSpeed;
			distanceFlown = 0f;
			leftZone = false;
			nextBombDistance = NextBombSpacing();
		}

		public override void OnStart()
		{
			base.OnStart();
			GameObject.RaiseEvent(BomberSpawnedEvent, new BomberSpawnedEventArgs(this));
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (bomberInfo == null || leftZone)
				return;
			var path = bomberInfo.BombingEndPoint - bomberInfo.BombingStartPoint;
			var pathLength = path.Length;
			distanceFlown += Speed * World.DeltaTime.Seconds;
			GameObject.WorldPosition = bomberInfo.BombingStartPoint + path.GetNormalized() * distanceFlown;
			while (nextBombDistance <= distanceFlown && nextBombDistance <= pathLength)
			{
				DropBomb(bomberInfo.BombingStartPoint + path.GetNormalized() * nextBombDistance);
				nextBombDistance += NextBombSpacing();
			}
			if (distanceFlown >= pathLength)
			{
				leftZone = true;
				BomberLeftZoneEvent?.Invoke(this);
				GameObject.Destroy();
			}
		}

		private float NextBombSpacing()
		{
			return GameRandom.NonDeterministic.NextFloatInRange(bomberInfo.MinDistanceBetweenBombs, bomberInfo.MaxDistanceBetweenBombs);
		}

		private void DropBomb(Vector3 position)
		{
			var tilt = Quaternion.FromAngleAxis(GameRandom.NonDeterministic.NextFloatInRange(0f, maxInitialRotationAngle.Radians), Vector3.Right);
			var bombObject = World.Root.AddGameObjectFromFile(BombTemplate, null, position, GameObject.WorldRotation * tilt);
			var bomb = bombObject.GetComponent<BombComponent>();
			bomb.Owner = bomberInfo.Owner;
			bomb.ExplosionInfo = explosionInfo;
			bomb.Drop(rotationSpeed);
		}
	}
}
