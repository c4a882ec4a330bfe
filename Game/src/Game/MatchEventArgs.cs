using System;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// Something a player did in the match that the match rewards (a kill, a capture...); Name is
	/// what the HUD shows it as.
	/// </summary>
	public class GameMatchEventArgs : EventArgs
	{
		public string Name => GetType().Name.Replace("EventArgs", "");
	}

	/// <summary>
	/// The player killed an enemy character.
	/// </summary>
	public class KillEventArgs : GameMatchEventArgs
	{
		public readonly CharacterComponent Victim;

		public KillEventArgs(CharacterComponent victim)
		{
			Victim = victim;
		}
	}

	/// <summary>
	/// The player killed an enemy character standing in a capture zone.
	/// </summary>
	public class ZoneKillEventArgs : KillEventArgs
	{
		public ZoneKillEventArgs(CharacterComponent victim) : base(victim)
		{
		}
	}

	/// <summary>
	/// The player killed an enemy character in a zone that the player's team holds.
	/// </summary>
	public class DefenseEventArgs : GameMatchEventArgs
	{
		public readonly CharacterComponent Victim;
		public readonly CaptureZoneComponent Zone;

		public DefenseEventArgs(CharacterComponent victim, CaptureZoneComponent zone)
		{
			Victim = victim;
			Zone = zone;
		}
	}

	/// <summary>
	/// The player was one of the capturers of a zone.
	/// </summary>
	public class CaptureEventArgs : GameMatchEventArgs
	{
		public readonly CaptureZoneComponent Zone;

		public CaptureEventArgs(CaptureZoneComponent zone)
		{
			Zone = zone;
		}
	}

	/// <summary>
	/// What a match event earned the player: its elixir and its score.
	/// </summary>
	public class MatchEventRewardEventArgs : EventArgs
	{
		public readonly GameMatchEventArgs MatchEvent;
		public readonly float Elixir;
		public readonly int Score;

		public MatchEventRewardEventArgs(GameMatchEventArgs matchEvent, float elixir, int score)
		{
			MatchEvent = matchEvent;
			Elixir = elixir;
			Score = score;
		}
	}

	/// <summary>
	/// A player's capture count changed.
	/// </summary>
	public class MatchStatsNbCaptureChangedEventArgs : RoutedEventArgs
	{
		public readonly PlayerMatchStatsComponent Stats;
		public readonly int NbCaptures;

		public MatchStatsNbCaptureChangedEventArgs(PlayerMatchStatsComponent stats, int nbCaptures)
		{
			Stats = stats;
			NbCaptures = nbCaptures;
		}
	}
}
