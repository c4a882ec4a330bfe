using System;
using System.Collections.Generic;
using System.Linq;
using Game.TeamGame;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// A zone that the team standing in it captures over time. Each frame the master lists the
	/// characters inside, tells who entered and left, and lets the zone kind advance its capture
	/// (UpdateCapture); a new controlling team raises ZoneCapturedEvent and the routed ZoneCaptured
	/// event, a new capturing team raises ZoneCapturingEvent.
	/// </summary>
	public abstract class CaptureZoneComponent : Component
	{
		public static readonly RoutedEvent<ZoneCapturedEventArgs> ZoneCaptured = new RoutedEvent<ZoneCapturedEventArgs>(RoutingStrategy.Bubble);

		public event EventHandler<CaptureZoneComponent> ZoneCapturedEvent;
		public event EventHandler<CaptureZoneComponent> ZoneCapturingEvent;
		public event Action<CharacterComponent> CharacterEnteredCaptureZoneEvent;
		public event Action<CharacterComponent> CharacterLeftCaptureZoneEvent;

		private List<CharacterComponent> charactersInside = new List<CharacterComponent>();

		public abstract string ZoneText { get; }
		public abstract int ZoneId { get; }
		public abstract string ControlZoneName { get; }

		/// <summary>
		/// How long one character takes to capture the zone.
		/// </summary>
		public Time TimeToCapture { get; set; } = Time.FromSeconds(5);

		/// <summary>
		/// The share of the frame time that each extra character of the capturing team adds.
		/// </summary>
		public float CaptureSpeedIncreasePerPlayer { get; set; } = 0.5f;

		public Team ControllingTeam { get; set; }
		public Team CapturingTeam { get; set; }
		public Team CapturedTimeOwner { get; set; }
		public Time CapturedTime { get; set; }
		public bool Contested { get; set; }
		public int TeamAInsideCount { get; set; }
		public int TeamBInsideCount { get; set; }

		public abstract bool IsInsideZone(Vector3 position);

		protected abstract void UpdateCapture();

		/// <summary>
		/// The living characters inside the zone.
		/// </summary>
		public List<CharacterComponent> GetCharactersInside()
		{
			return World.EnumerateActiveComponents<CharacterComponent>().Where(x => x.IsSpawned && !x.IsDead && IsInsideZone(x.GameObject.WorldPosition)).ToList();
		}

		/// <summary>
		/// Whether the character stands in the zone; with aliveOnly, a dead character never does.
		/// </summary>
		public bool IsCharacterInside(CharacterComponent character, bool aliveOnly)
		{
			return character != null && (!aliveOnly || !character.IsDead) && IsInsideZone(character.GameObject.WorldPosition);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (!Authority.IsMaster(World))
				return;

			var inside = GetCharactersInside();
			foreach (var character in inside.Except(charactersInside).ToList())
				CharacterEnteredCaptureZoneEvent?.Invoke(character);
			foreach (var character in charactersInside.Except(inside).ToList())
				CharacterLeftCaptureZoneEvent?.Invoke(character);
			charactersInside = inside;

			var controllingTeam = ControllingTeam;
			var capturingTeam = CapturingTeam;
			UpdateCapture();
			if (CapturingTeam != capturingTeam && CapturingTeam != Team.TeamUnassigned)
				ZoneCapturingEvent?.Invoke(this, this);
			if (ControllingTeam != controllingTeam)
			{
				ZoneCapturedEvent?.Invoke(this, this);
				var capturers = inside.Where(x => x.GetCharacterTeam() == ControllingTeam && x.Player != null).Select(x => x.Player).ToList();
				GameObject.RaiseEvent(ZoneCaptured, new ZoneCapturedEventArgs(this, capturers));
			}
		}
	}

	/// <summary>
	/// A zone changed hands: the zone and the players whose characters took it.
	/// </summary>
	public class ZoneCapturedEventArgs : RoutedEventArgs
	{
		public readonly CaptureZoneComponent Zone;
		public readonly IEnumerable<PlayerComponent> Capturers;

		public ZoneCapturedEventArgs(CaptureZoneComponent zone, IEnumerable<PlayerComponent> capturers)
		{
			Zone = zone;
			Capturers = capturers;
		}
	}
}
