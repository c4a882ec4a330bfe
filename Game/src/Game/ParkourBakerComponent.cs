using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Bakes the level's parkour data from its static obstacles: the ground contour around each
	/// obstacle (edges p to q, turning left, corner to corner), and across each obstacle low enough
	/// to jump over, a jump link from each side's middle to a landing range beyond the far side.
	/// </summary>
	[Component("Game Specific/Environment/Parkour Baker", false)]
	public class ParkourBakerComponent : Component
	{
		public class Edge
		{
			public Vector3 p;
			public Vector3 q;

			public Edge(Vector3 p, Vector3 q)
			{
				this.p = p;
				this.q = q;
			}
		}

		public struct PositionRange
		{
			public Vector3 Min;
			public Vector3 Max;
		}

		public class JumpLink
		{
			public Vector3 Start;
			public PositionRange LandingRange;
		}

		public List<List<Edge>> Contours { get; private set; }
		public List<JumpLink> JumpOverLinks { get; private set; } = new List<JumpLink>();

		/// <summary>
		/// The highest obstacle a character jumps over.
		/// </summary>
		public float JumpOverHeightMax { get; set; } = 1.0f;

		/// <summary>
		/// Where landing starts past the obstacle, and how long the landing range runs.
		/// </summary>
		public float LandingDistance { get; set; } = 0.5f;
		public float LandingLength { get; set; } = 1.0f;

		public void Bake()
		{
			Contours = new List<List<Edge>>();
			JumpOverLinks = new List<JumpLink>();

			foreach (PhysicsObjectComponent obstacle in World.EnumerateActiveComponents<PhysicsObjectComponent>())
			{
				if ((obstacle.Mask & CollisionMask.STATIC_ENV) == 0)
					continue;

				Vector3 center = obstacle.GameObject.WorldPosition;
				Vector3 half = obstacle.HalfExtents;
				float ground = center.Y - half.Y;
				Vector3[] corners =
				{
					new Vector3(center.X + half.X, ground, center.Z - half.Z),
					new Vector3(center.X + half.X, ground, center.Z + half.Z),
					new Vector3(center.X - half.X, ground, center.Z + half.Z),
					new Vector3(center.X - half.X, ground, center.Z - half.Z),
				};

				List<Edge> contour = new List<Edge>();
				for (int i = 0; i < corners.Length; ++i)
					contour.Add(new Edge(corners[i], corners[(i + 1) % corners.Length]));
				Contours.Add(contour);

				if (2f * half.Y > JumpOverHeightMax)
					continue;

				foreach (Edge edge in contour)
				{
					// Across the obstacle: the side's inward normal, and the obstacle's depth along it.
					Vector3 inward = (edge.q - edge.p).Cross(Vector3.Up).GetNormalized();
					float depth = GameMath.Abs(inward.X) * 2f * half.X + GameMath.Abs(inward.Z) * 2f * half.Z;
					Vector3 start = (edge.p + edge.q) / 2f;
					JumpLink link = new JumpLink { Start = start };
					link.LandingRange.Min = start + inward * (depth + LandingDistance);
					link.LandingRange.Max = link.LandingRange.Min + inward * LandingLength;
					JumpOverLinks.Add(link);
				}
			}
		}
	}
}
