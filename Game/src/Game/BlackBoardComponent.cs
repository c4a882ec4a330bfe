using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// What an AI character (or a squad's commander) knows, by key: positions, lists of positions,
	/// numbers, strings, objects and the characters it has observed. Each piece of knowledge is
	/// dated; one given a duration is forgotten once that duration has run out. The behaviour
	/// tree's blocks read and write it by the key names their properties hold.
	/// </summary>
	[Component("Game Specific/AI/Black Board", false)]
	public class BlackBoardComponent : Component
	{
		/// <summary>
		/// The characters recently seen, a dictionary of ObservableCharacterInfosKnowledge by name.
		/// </summary>
		public static readonly string Key_VisibleTargets_Recent = "VisibleTargets_Recent";

		#region Knowledge

		public interface ICountable
		{
			int getCount();
		}

		public interface ILocalizable
		{
			Vector3 Location { get; }
			Vector3 FirstLocation { get; }
			Vector3 LastLocation { get; }
		}

		public interface IListLocalizable : ICountable
		{
			Vector3 Location(int index);
		}

		/// <summary>
		/// A piece of knowledge, with the time it was learnt and how long it holds (a negative
		/// duration holds for ever).
		/// </summary>
		public abstract class DatedKnowledge
		{
			public Time Date;
			public float Duration = -1f;

			public bool IsValid(Time now)
			{
				return Duration < 0f || now <= Date + Time.FromSeconds(Duration);
			}

			public void Stamp(float duration, World world)
			{
				Date = world.TotalTime;
				Duration = duration;
			}

			/// <summary>
			/// Brings the location up to date from what it follows (an object, a character).
			/// </summary>
			public virtual void ComputeLocation()
			{
			}
		}

		public class FloatKnowledge : DatedKnowledge
		{
			public float Value;

			public void Add(float value)
			{
				Value += value;
			}
		}

		public class StringKnowledge : DatedKnowledge
		{
			public string Value;
		}

		public class PositionKnowledge : DatedKnowledge, ILocalizable
		{
			public Vector3 Value;

			public Vector3 Location { get { return Value; } }
			public Vector3 FirstLocation { get { return Value; } }
			public Vector3 LastLocation { get { return Value; } }
		}

		/// <summary>
		/// An object, located where it was when last computed.
		/// </summary>
		public class GameObjectKnowledge : DatedKnowledge, ILocalizable
		{
			public GameObject Value;
			private Vector3 location;

			public void Set(GameObject value, float duration, World world)
			{
				Value = value;
				Stamp(duration, world);
				ComputeLocation();
			}

			public override void ComputeLocation()
			{
				if (Value != null)
					location = Value.WorldPosition;
			}

			public Vector3 Location { get { return location; } }
			public Vector3 FirstLocation { get { return location; } }
			public Vector3 LastLocation { get { return location; } }
		}

		/// <summary>
		/// An ordered list of positions, such as a path: first is its start, last its end.
		/// </summary>
		public class ListPositionsKnowledge : DatedKnowledge, IListLocalizable, ILocalizable
		{
			public readonly List<Vector3> Positions = new List<Vector3>();

			public int getCount() { return Positions.Count; }
			public Vector3 Location(int index) { return Positions[index]; }

			Vector3 ILocalizable.Location { get { return FirstLocation; } }
			public Vector3 FirstLocation { get { return Positions.Count > 0 ? Positions[0] : Vector3.Zero; } }
			public Vector3 LastLocation { get { return Positions.Count > 0 ? Positions[Positions.Count - 1] : Vector3.Zero; } }

			/// <summary>
			/// The length still to walk from position: to the nearest point of the path, then
			/// along it to its end.
			/// </summary>
			public float PathRemainingDistance(Vector3 position)
			{
				if (Positions.Count == 0)
					return 0f;
				float best = position.Distance(Positions[0]);
				int bestSegment = -1;
				Vector3 bestPoint = Positions[0];
				for (int i = 0; i + 1 < Positions.Count; ++i)
				{
					Vector3 point = new Line3(Positions[i], Positions[i + 1]).NearestPoint(position);
					float distance = position.Distance(point);
					if (distance < best)
					{
						best = distance;
						bestSegment = i;
						bestPoint = point;
					}
				}
				float remaining = best;
				Vector3 from = bestPoint;
				for (int i = bestSegment + 1; i < Positions.Count; ++i)
				{
					remaining += from.Distance(Positions[i]);
					from = Positions[i];
				}
				return remaining;
			}
		}

		/// <summary>
		/// Positions each with a score.
		/// </summary>
		public class ListScoredPositionKnowledge : DatedKnowledge, IListLocalizable
		{
			public readonly List<Vector3> Positions = new List<Vector3>();
			public readonly List<float> Scores = new List<float>();

			public int getCount() { return Positions.Count; }
			public Vector3 Location(int index) { return Positions[index]; }
			public float Score(int index) { return Scores[index]; }
		}

		/// <summary>
		/// Knowledge by name, such as the characters seen.
		/// </summary>
		public class DictionaryKnowledge : DatedKnowledge, ICountable
		{
			public readonly Dictionary<string, DatedKnowledge> Entries = new Dictionary<string, DatedKnowledge>();

			public int getCount() { return Entries.Count; }

			public IEnumerable<T> Values<T>() where T : DatedKnowledge
			{
				return Entries.Values.OfType<T>();
			}
		}

		/// <summary>
		/// A character observed: who (Observation) and where it was seen.
		/// </summary>
		public class ObservableCharacterInfosKnowledge : DatedKnowledge, ILocalizable
		{
			public CharacterComponent Observation;
			public Vector3 SeenLocation;

			public override void ComputeLocation()
			{
				if (Observation != null && !Observation.IsDead)
					SeenLocation = Observation.GameObject.WorldPosition;
			}

			public Vector3 Location { get { return SeenLocation; } }
			public Vector3 FirstLocation { get { return SeenLocation; } }
			public Vector3 LastLocation { get { return SeenLocation; } }
		}

		#endregion

		private readonly Dictionary<string, DatedKnowledge> knowledges = new Dictionary<string, DatedKnowledge>();

		/// <summary>
		/// A character forgets all it knew when it respawns: it starts afresh.
		/// </summary>
		public override void OnStart()
		{
			base.OnStart();
			if (Character != null)
				Character.Respawned += (sender, e) => knowledges.Clear();
		}

		#region Shortcuts

		public CharacterComponent Character => GetComponent<CharacterComponent>();
		public CharacterAnimatorComponent CharacterAnimator => GetComponent<CharacterAnimatorComponent>();
		public CharacterControllerComponent CharacterController => GetComponent<CharacterControllerComponent>();
		public CharacterInputComponent CharacterInput => GetComponent<CharacterInputComponent>();
		public HealthComponent Health => GetComponent<HealthComponent>();
		public CoverComponent CoverComponent => GetComponent<CoverComponent>();
		public AwarenessComponent Awareness => GetComponent<AwarenessComponent>();
		public TacticalPositioningComponent Tactics => GetComponent<TacticalPositioningComponent>();
		public BT_Debug bt_debug => GetComponent<BT_Debug>();
		public SquadMemberComponent SquadMember => Character?.SquadMember ?? GetComponent<SquadMemberComponent>();
		public Vector3 CharacterPosition => GameObject.WorldPosition;

		public CoverEnvironmentComponent CoverEnvironment => World.Root.AllComponents.OfType<CoverEnvironmentComponent>().FirstOrDefault();
		public NavMeshComponent NavMesh => World.Root.AllComponents.OfType<NavMeshComponent>().FirstOrDefault();
		public VisibilityGraphComponent VisibilityGraph => World.Root.AllComponents.OfType<VisibilityGraphComponent>().FirstOrDefault();

		/// <summary>
		/// Whether the character holds its energy shield up.
		/// </summary>
		public bool ShieldActive { get; set; }

		#endregion

		/// <summary>
		/// A number written as such (invariant culture) rather than a key.
		/// </summary>
		public static bool TryParse(string text, out float value)
		{
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		/// <summary>
		/// The knowledge under key when it is a T and still holds; kn is left as it was otherwise.
		/// With computeLocation, its location is first brought up to date.
		/// </summary>
		public bool TryToExtractKnowledge<T>(string key, ref T kn, bool computeLocation = false) where T : DatedKnowledge
		{
			DatedKnowledge known;
			if (key == null || !knowledges.TryGetValue(key, out known) || !(known is T) || !known.IsValid(World.TotalTime))
				return false;
			kn = (T)known;
			if (computeLocation)
				kn.ComputeLocation();
			return true;
		}

		/// <summary>
		/// The knowledge under key, made empty first when there is none (or not a T).
		/// </summary>
		public void TryToExtractOrCreateKnowledge<T>(string key, ref T kn) where T : DatedKnowledge, new()
		{
			if (!TryToExtractKnowledge(key, ref kn))
				kn = getOrCreate<T>(key);
		}

		/// <summary>
		/// A number: the text itself when it is one, else the FloatKnowledge under it.
		/// </summary>
		public bool TryToExtractFloat(string keyOrValue, ref FloatKnowledge kn, out float value)
		{
			if (TryParse(keyOrValue, out value))
				return true;
			if (!TryToExtractKnowledge(keyOrValue, ref kn))
				return false;
			value = kn.Value;
			return true;
		}

		/// <summary>
		/// The location of the knowledge under key, which must be localizable.
		/// </summary>
		public bool TryToExtractPosition(string key, ref DatedKnowledge kn, out Vector3 position, bool computeLocation)
		{
			position = Vector3.Zero;
			if (!TryToExtractKnowledge(key, ref kn, computeLocation) || !(kn is ILocalizable))
				return false;
			position = ((ILocalizable)kn).Location;
			return true;
		}

		public void AddKnowledge(string key, ref FloatKnowledge kn, float value, float duration = -1f)
		{
			kn = getOrCreate<FloatKnowledge>(key);
			kn.Value = value;
			kn.Stamp(duration, World);
		}

		public void AddKnowledge(string key, ref PositionKnowledge kn, Vector3 value, float duration = -1f)
		{
			kn = getOrCreate<PositionKnowledge>(key);
			kn.Value = value;
			kn.Stamp(duration, World);
		}

		public void AddKnowledge(string key, ref StringKnowledge kn, string value, float duration = -1f)
		{
			kn = getOrCreate<StringKnowledge>(key);
			kn.Value = value;
			kn.Stamp(duration, World);
		}

		public void RemoveKnowledge(string key)
		{
			knowledges.Remove(key);
		}

		/// <summary>
		/// What stands under key when it is a T, else a new T put there.
		/// </summary>
		private T getOrCreate<T>(string key) where T : DatedKnowledge, new()
		{
			DatedKnowledge known;
			if (knowledges.TryGetValue(key, out known) && known is T)
				return (T)known;
			T created = new T();
			created.Stamp(-1f, World);
			knowledges[key] = created;
			return created;
		}
	}
}
