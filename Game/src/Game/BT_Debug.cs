using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Debug drawings of the behaviour tree's blocks, kept by key: each element holds boxes and
	/// lines that are drawn again every frame until the element is removed.
	/// </summary>
	[Component("Game Specific/AI/BT Debug", false)]
	public class BT_Debug : Component
	{
		public class DebugAABB
		{
			public Vector3 Min;
			public Vector3 Max;
			public Color Color;

			public DebugAABB(Vector3 min, Vector3 max, Color color)
			{
				Min = min;
				Max = max;
				Color = color;
			}

			/// <summary>
			/// A box as tall as height around position, or standing on it when not centered.
			/// </summary>
			public DebugAABB(Vector3 position, float height, Color color, bool centered = true)
			{
				if (centered)
					init(position, height, color);
				else
					initButtom(position, height, color);
			}

			public void init(Vector3 center, float size, Color color)
			{
				Vector3 half = Vector3.One * size / 2f;
				Min = center - half;
				Max = center + half;
				Color = color;
			}

			public void initButtom(Vector3 bottom, float height, Color color)
			{
				init(bottom + Vector3.Up * height / 2f, height, color);
			}

			public void Draw()
			{
				DrawDebug.DrawAABB(Min, Max, Color);
			}
		}

		public class DebugLine
		{
			public Vector3 From;
			public Vector3 To;
			public Color Color;

			public DebugLine(Vector3 from, Vector3 to, Color color)
			{
				init(from, to, color);
			}

			public DebugLine(Line3 line, Color color)
				: this(line.Start, line.End, color)
			{
			}

			public void init(Vector3 from, Vector3 to, Color color)
			{
				From = from;
				To = to;
				Color = color;
			}

			public virtual void Draw()
			{
				DrawDebug.DrawLine(From, To, Color);
			}
		}

		/// <summary>
		/// A line with a small box at its end, showing its direction.
		/// </summary>
		public class DebugVector : DebugLine
		{
			public DebugVector(Vector3 from, Vector3 to, Color color)
				: base(from, to, color)
			{
			}

			public override void Draw()
			{
				base.Draw();
				DrawDebug.DrawAABB(To - Vector3.One * 0.05f, To + Vector3.One * 0.05f, Color);
			}
		}

		public class DebugCircle
		{
			public Vector3 Center;
			public float Radius;
			public Color Color;

			public DebugCircle(Vector3 center, float radius, Color color)
			{
				Center = center;
				Radius = radius;
				Color = color;
			}

			public void Draw()
			{
				DrawDebug.DrawCircle(Center, Radius, Color);
			}
		}

		public class DebugStruct
		{
			public readonly List<DebugAABB> AABB = new List<DebugAABB>();
			public readonly List<DebugLine> Lines = new List<DebugLine>();
		}

		private readonly Dictionary<string, DebugStruct> elements = new Dictionary<string, DebugStruct>();

		/// <summary>
		/// Set by a block to stop the game once this frame's drawings are done.
		/// </summary>
		public bool shouldPauseAfterDraw;

		/// <summary>
		/// The element under key; with create, a new empty one when there is none (created then
		/// tells so).
		/// </summary>
		public DebugStruct getElement(string key, bool create, out bool created)
		{
			DebugStruct element;
			created = false;
			if (!elements.TryGetValue(key, out element) && create)
			{
				element = new DebugStruct();
				elements[key] = element;
				created = true;
			}
			return element;
		}

		public void Remove(string key)
		{
			elements.Remove(key);
		}

		public void addAABB(DebugStruct element, Vector3 center, float size, Color color)
		{
			element.AABB.Add(new DebugAABB(center, size, color));
		}

		public void setAABB(DebugStruct element, int index, Vector3 center, float size, Color color)
		{
			element.AABB[index].init(center, size, color);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			foreach (DebugStruct element in elements.Values)
			{
				foreach (DebugAABB box in element.AABB)
					box.Draw();
				foreach (DebugLine line in element.Lines)
					line.Draw();
			}
			if (shouldPauseAfterDraw)
			{
				shouldPauseAfterDraw = false;
				Log.Info("BT debug: pause after draw");
			}
		}

		/// <summary>
		/// The jet colour map (dark blue, blue, cyan, yellow, red, dark red) in count RGB rows.
		/// </summary>
		public static void ColormapJet(int count, out float[,] colormap)
		{
			colormap = new float[count, 3];
			for (int i = 0; i < count; i++)
			{
				float t = count > 1 ? (float)i / (count - 1) : 0f;
				colormap[i, 0] = GameMath.Clamp01(1.5f - GameMath.Abs(4f * t - 3f));
				colormap[i, 1] = GameMath.Clamp01(1.5f - GameMath.Abs(4f * t - 2f));
				colormap[i, 2] = GameMath.Clamp01(1.5f - GameMath.Abs(4f * t - 1f));
			}
		}

		/// <summary>
		/// The colour of value between min and max (the low end first, or the high end when
		/// inverted); a value when min equals max takes the low end.
		/// </summary>
		public static Color ValueToColor(float value, float min, float max, float[,] colormap, int count, bool inverted)
		{
			float t = max > min ? GameMath.Clamp01((value - min) / (max - min)) : 0f;
			if (inverted)
				t = 1f - t;
			int i = GameMath.RoundInt(t * (count - 1));
			return new Color(colormap[i, 0], colormap[i, 1], colormap[i, 2]);
		}
	}
}
