/*
 * Keeps a list of the world's characters. It is seeded at start from every spawned
 * CharacterComponent, then updated from the three routed character events the world receives: a
 * spawn adds a character once, a stop removes it, and a death leaves the list unchanged. Each
 * event is then raised again as a plain event with the same arguments, so listeners need no routed
 * handler. Stopping unhooks the handlers and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// The level's list of spawned characters, kept from the routed character events, which it
	/// passes on as plain events.
	/// </summary>
	[Component("Game Specific/Character/Character Cache")]
	public class CharacterCacheComponent : Component
	{
		public class CharacterCacheInfo
		{
			public CharacterCacheInfo(CharacterComponent character)
			{
				Character = character;
			}

			public CharacterComponent Character { get; private set; }
		}

		private readonly List<CharacterCacheInfo> characters = new List<CharacterCacheInfo>();

		public event EventHandler<CharacterSpawnedEventArgs> CharacterSpawnedEvent;
		public event EventHandler<CharacterDeathEventArgs> CharacterDeathEvent;
		public event EventHandler<CharacterUnspawnedEventArgs> CharacterStoppedEvent;

		/// <summary>
		/// Spawned characters, dead ones included, until they stop.
		/// </summary>
		public IEnumerable<CharacterCacheInfo> Characters => characters.ToList();

		public override void OnStart()
		{
			base.OnStart();
			// Seeding picks up characters that spawned before this component started, since their
			// spawn events were raised before the handlers below were added.
			foreach (var character in World.Root.AllComponents.OfType<CharacterComponent>().Where(x => x.IsSpawned))
				Add(character);
			World.AddHandler(CharacterComponent.CharacterSpawnedEvent, OnCharacterSpawned);
			World.AddHandler(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);
			World.AddHandler(CharacterComponent.CharacterStoppedEvent, OnCharacterStopped);
		}

		public override void OnStop()
		{
			base.OnStop();
			World.RemoveHandler(CharacterComponent.CharacterSpawnedEvent, OnCharacterSpawned);
			World.RemoveHandler(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);
			World.RemoveHandler(CharacterComponent.CharacterStoppedEvent, OnCharacterStopped);
			characters.Clear();
		}

		private void Add(CharacterComponent character)
		{
			// A character already listed is skipped. So a respawn, which raises
			// CharacterSpawnedEvent again, or a character both seeded and then announced, is never
			// listed twice.
			if (characters.All(x => x.Character != character))
				characters.Add(new CharacterCacheInfo(character));
		}

		private void OnCharacterSpawned(object sender, CharacterSpawnedEventArgs e)
		{
			Add(e.Character);
			// The plain event is raised after the list update, so its handlers already find the
			// character in Characters.
			CharacterSpawnedEvent?.Invoke(this, e);
		}

		private void OnCharacterDeath(object sender, CharacterDeathEventArgs e)
		{
			CharacterDeathEvent?.Invoke(this, e);
		}

		private void OnCharacterStopped(object sender, CharacterUnspawnedEventArgs e)
		{
			// RemoveAll drops every entry for the character. Because Add checks for duplicates,
			// there is at most one.
			characters.RemoveAll(x => x.Character == e.Character);
			CharacterStoppedEvent?.Invoke(this, e);
		}
	}

	public static class CharacterCacheSceneExtentions
	{
		public static CharacterCacheComponent GetCharacterCache(this World world)
		{
			return world.LevelComponents.GetComponent<CharacterCacheComponent>();
		}
	}
}
