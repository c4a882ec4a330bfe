/*
 * Turns world-wide character events into events seen from one player, feeds them to medal trackers
 * and collects what the trackers award. OnStart picks one match-specific dispatcher, with its
 * tracker, by the current match's type. It always adds a headshot tracker and hooks every
 * tracker's award into OnMedalEarned. OnUpdate raises WorldUpdateEvent every frame. OnStop unhooks
 * the world handlers, destroys the trackers and the dispatcher, and empties the list, so a later
 * OnStart begins with no leftover trackers.
 */
using System;
using System.Collections.Generic;
using Game.Medals;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// On a player's object: passes the match's character events on as events about this player
	/// (its kills, its deaths, its spawns) to the medal trackers, with the relay of the current
	/// match's own events (control point or uphold). The medals they report are the player's
	/// EarnedMedals, each shown on the HUD.
	/// </summary>
	[Component("Game Specific/Player/Player Medal Event Dispatcher")]
	public class PlayerMedalEventDispatcherComponent : Component
	{
		private PlayerComponent player;
		private PlayerMatchMedalEventDispatcher matchEventDispatcher;
		private readonly List<MedalTracker> trackers = new List<MedalTracker>();

		public event Action<CharacterDeathEventArgs> CharacterDeathEvent;
		public event Action<CharacterDeathEventArgs> EnemyDeathEvent;
		public event Action<CharacterDeathEventArgs> EnemyKilledByPlayerEvent;
		public event Action<CharacterDeathEventArgs> PlayerDeathEvent;
		public event Action<CharacterDeathEventArgs> PlayerKilledByEnemyEvent;
		public event Action<CharacterComponent> CharacterSpawnedEvent;
		public event Action<CharacterComponent> CharacterUnspawnedEvent;
		public event Action<CharacterComponent> PlayerSpawnedEvent;
		public event Action<CharacterComponent> PlayerUnspawnedEvent;
		public event Action WorldUpdateEvent;
		public event Action<Medal> MedalEarnedEvent;

		public readonly List<Medal> EarnedMedals = new List<Medal>();

		public override void OnStart()
		{
			base.OnStart();
			player = GetComponent<PlayerComponent>();
			World.AddHandler<CharacterDeathEventArgs>(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);
			World.AddHandler<CharacterSpawnedEventArgs>(CharacterComponent.CharacterSpawnedEvent, OnCharacterSpawned);
			World.AddHandler<CharacterUnspawnedEventArgs>(CharacterComponent.CharacterStoppedEvent, OnCharacterStopped);

			// With no gameplay or no match, match is null and the plain dispatcher is built with
			// null.
			var match = World.GetGameplay()?.CurrentMatch;
			var controlPointMatch = match as ControlPointMatchComponent;
			var upholdMatch = match as UpholdMatchComponent;
			// A control point match with no current capture zone gets neither the zone tracker nor
			// its dispatcher, and falls through to the plain one.
			if (controlPointMatch != null && controlPointMatch.CurrentCaptureZone != null)
			{
				var controlPointEvents = new PlayerControlPointMedalEventDispatcher(this, controlPointMatch);
				trackers.Add(new ZoneCaptureMedalTracker(this, controlPointEvents));
				matchEventDispatcher = controlPointEvents;
			}
			else if (upholdMatch != null)
			{
				var upholdEvents = new PlayerUpholdMedalEventDispatcher(this, upholdMatch);
				trackers.Add(new UpholdTokenMedalTracker(this, upholdEvents));
				matchEventDispatcher = upholdEvents;
			}
			else
				matchEventDispatcher = new PlayerMatchMedalEventDispatcher(this, match);
			trackers.Add(new HeadshotMedalTracker(this));
			foreach (var tracker in trackers)
				tracker.MedalEarnedEvent += OnMedalEarned;
		}

		public override void OnStop()
		{
			base.OnStop();
			World.RemoveHandler<CharacterDeathEventArgs>(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);
			World.RemoveHandler<CharacterSpawnedEventArgs>(CharacterComponent.CharacterSpawnedEvent, OnCharacterSpawned);
			World.RemoveHandler<CharacterUnspawnedEventArgs>(CharacterComponent.CharacterStoppedEvent, OnCharacterStopped);
			foreach (var tracker in trackers)
			{
				tracker.MedalEarnedEvent -= OnMedalEarned;
				tracker.Destroy();
			}
			trackers.Clear();
			matchEventDispatcher?.Destroy();
			matchEventDispatcher = null;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			WorldUpdateEvent?.Invoke();
		}

		private bool IsEnemy(CharacterComponent character)
		{
			// An enemy is a character of another player who is outside this player's squad. With
			// no squad member, every other player's character is an enemy.
			return character.Player != player && (player.SquadMember == null || !player.SquadMember.SameSquad(character.SquadMember));
		}

		private void OnCharacterDeath(object sender, CharacterDeathEventArgs args)
		{
			// Every death raises CharacterDeathEvent first, then the narrower events. The enemy
			// branch and the player branch exclude each other: one needs the victim to belong to
			// another player, the other to this player.
			CharacterDeathEvent?.Invoke(args);
			if (IsEnemy(args.Character))
			{
				EnemyDeathEvent?.Invoke(args);
				if (args.Killer == player)
					EnemyKilledByPlayerEvent?.Invoke(args);
			}
			if (args.Character.Player == player)
			{
				PlayerDeathEvent?.Invoke(args);
				// Dying by one's own hand, or to a squadmate, raises only PlayerDeathEvent.
				if (args.Killer != player && (player.SquadMember == null || !player.SquadMember.SameSquad(args.Killer?.SquadMember)))
					PlayerKilledByEnemyEvent?.Invoke(args);
			}
		}

		private void OnCharacterSpawned(object sender, CharacterSpawnedEventArgs args)
		{
			CharacterSpawnedEvent?.Invoke(args.Character);
			if (args.Character.Player == player)
				PlayerSpawnedEvent?.Invoke(args.Character);
		}

		private void OnCharacterStopped(object sender, CharacterUnspawnedEventArgs args)
		{
			CharacterUnspawnedEvent?.Invoke(args.Character);
			if (args.Character.Player == player)
				PlayerUnspawnedEvent?.Invoke(args.Character);
		}

		private void OnMedalEarned(Medal medal)
		{
			if (medal == null)
				return;
			// The medal is stored before MedalEarnedEvent fires, so a listener that sums
			// EarnedMedals, such as the match stats score, already sees it. The same medal object
			// arriving twice is stored twice.
			EarnedMedals.Add(medal);
			MedalEarnedEvent?.Invoke(medal);
			// The UI is told last, with the medal's id and score. With no UI, the medal is still
			// stored and announced.
			World.GetUI()?.DispatchEvent("MEDAL_EARNED", new { id = medal.Id, score = medal.Score });
		}
	}
}
