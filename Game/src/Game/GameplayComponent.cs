using System;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	public enum MatchType
	{
		None,
		TeamDeathMatch,
		ControlPoint,
		Uphold,
		Survivor
	}

	public enum GameMode
	{
		None,
		PVP,
		PVE,
		AsyncPVP
	}

	/// <summary>
	/// The level's match rules: which match is played, and, on the master, each player's
	/// character made from CharacterTemplate at a starting spawn point of its squad with the
	/// starting cash, and brought back at one after its respawn delay while it may respawn.
	/// </summary>
	[Component("Game Specific/Gameplay/Gameplay")]
	public partial class GameplayComponent : Component
	{
		public MatchType CurrentMatchType { get; set; }
		public GameMode GameMode { get; set; }

		/// <summary>
		/// The template of the players' characters.
		/// </summary>
		public string CharacterTemplate { get; set; }

		/// <summary>
		/// The cash a player starts the match with, credited when its first character is made.
		/// </summary>
		public int StartingCash { get; set; }

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (!Authority.IsMaster(World))
				return;
			foreach (var player in World.EnumerateActiveComponents<PlayerComponent>().Where(x => x.CurrentCharacter == null))
				SpawnCharacter(player);
			foreach (var character in World.EnumerateActiveComponents<CharacterComponent>().Where(x => x.IsDead && x.CanRespawn && x.RespawnCount != 0 && World.TotalTime >= x.readyToSpawnTime))
			{
				var spawnPoint = FindSpawnPoint(character.SquadName);
				if (spawnPoint != null)
					character.Respawn(spawnPoint.GameObject.WorldPosition, Facing(spawnPoint));
			}
		}

		private void SpawnCharacter(PlayerComponent player)
		{
			var spawnPoint = FindSpawnPoint(player.SquadMember?.SquadName);
			if (spawnPoint == null || string.IsNullOrEmpty(CharacterTemplate))
				return;
			var character = World.Root.AddGameObjectFromFile(CharacterTemplate, null, spawnPoint.GameObject.WorldPosition).GetComponent<CharacterComponent>();
			if (character == null)
				return;
			character.HorizontalRotation = Facing(spawnPoint);
			character.Player = player;
			World.LevelComponents.GetComponent<CashManagerComponent>()?.ProcessTransaction(this, new CashManagerEvent(player, StartingCash, CashManagerEvent.CashChangeReason.Initialize, null));
		}

		/// <summary>
		/// Of the starting spawn points of the squad (those in no squad are anybody's), the ones
		/// that the team deathmatch spawning weighs best for the squad; of those the first with no
		/// living character on it, else the first one.
		/// </summary>
		private StartingSpawnPointComponent FindSpawnPoint(string squadName)
		{
			var spawning = World.LevelComponents.GetComponent<TeamDeathMatchSpawningComponent>();
			var spawnPoints = World.EnumerateActiveComponents<StartingSpawnPointComponent>().Where(p => (p.GetComponent<SquadMemberComponent>()?.SquadName ?? squadName) == squadName).ToList();
			var living = World.EnumerateActiveComponents<CharacterComponent>().Where(x => !x.IsDead).ToList();
			Func<StartingSpawnPointComponent, bool> taken = p => living.Any(c => c.GameObject.WorldPosition.DistanceSq(p.GameObject.WorldPosition) <= 1f);
			return spawnPoints.OrderByDescending(p => spawning?.GetSpawnPointWeight(p, squadName) ?? 0f).ThenBy(taken).FirstOrDefault();
		}

		private static Angle Facing(StartingSpawnPointComponent spawnPoint)
		{
			var front = spawnPoint.GameObject.Front;
			return Angle.FromRadians(GameMath.Atan2(front.X, front.Z));
		}
	}

	public static class GameplaySceneExtentions
	{
		public static GameplayComponent GetGameplay(this World world)
		{
			return world.LevelComponents.GetComponent<GameplayComponent>();
		}

		/// <summary>
		/// The level's input manager, where devices are added.
		/// </summary>
		public static GameInputManagerComponent GetGameInputManager(this World world)
		{
			return world.GetGlobalComponent<GameInputManagerComponent>();
		}
	}
}
