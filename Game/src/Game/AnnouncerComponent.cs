/*
 * Holds the announcer's voice lines as paired strings, a TeamA and a TeamB version for each match
 * event, on a level component that GetAnnouncer finds. Callers pass a line's pair and a team to
 * PlaySoundForTeam, which picks the team's string and plays it from the announcer's own game
 * object.
 */
using Ixtarex.Engine;
using Game.TeamGame;

namespace Game
{
	/// <summary>
	/// The match announcer's lines; each line is voiced once per team.
	/// </summary>
	[Component("Game Specific/Gameplay/Announcer")]
	public class AnnouncerComponent : Component
	{
		/// <summary>
		/// Each pair below is two versions of one event and is passed to PlaySoundForTeam as a
		/// pair. A null or empty value leaves that team silent for the event.
		/// </summary>
		public string OpeningBomberMap_TeamA { get; set; }
		public string OpeningBomberMap_TeamB { get; set; }
		public string ActivatingRadarOwnTeam_TeamA { get; set; }
		public string ActivatingRadarOwnTeam_TeamB { get; set; }
		public string RadarActivatedByOpposingTeam_TeamA { get; set; }
		public string RadarActivatedByOpposingTeam_TeamB { get; set; }
		public string ActivatingAdvancedRadarOwnTeam_TeamA { get; set; }
		public string ActivatingAdvancedRadarOwnTeam_TeamB { get; set; }
		public string AdvancedRadarActivatedByOpposingTeam_TeamA { get; set; }
		public string AdvancedRadarActivatedByOpposingTeam_TeamB { get; set; }
		public string DominatingTeamA { get; set; }
		public string DominatingTeamB { get; set; }
		public string DominatedTeamA { get; set; }
		public string DominatedTeamB { get; set; }
		public string ZoneACapturedTeamA { get; set; }
		public string ZoneACapturedTeamB { get; set; }
		public string ZoneACapturingTeamA { get; set; }
		public string ZoneACapturingTeamB { get; set; }
		public string ZoneALosingTeamA { get; set; }
		public string ZoneALosingTeamB { get; set; }
		public string ZoneALostTeamA { get; set; }
		public string ZoneALostTeamB { get; set; }
		public string ZoneBCapturedTeamA { get; set; }
		public string ZoneBCapturedTeamB { get; set; }
		public string ZoneBCapturingTeamA { get; set; }
		public string ZoneBCapturingTeamB { get; set; }
		public string ZoneBLosingTeamA { get; set; }
		public string ZoneBLosingTeamB { get; set; }
		public string ZoneBLostTeamA { get; set; }
		public string ZoneBLostTeamB { get; set; }
		public string ZoneCCapturedTeamA { get; set; }
		public string ZoneCCapturedTeamB { get; set; }
		public string ZoneCCapturingTeamA { get; set; }
		public string ZoneCCapturingTeamB { get; set; }
		public string ZoneCLosingTeamA { get; set; }
		public string ZoneCLosingTeamB { get; set; }
		public string ZoneCLostTeamA { get; set; }
		public string ZoneCLostTeamB { get; set; }

		/// <summary>
		/// Plays the line in the voice of the team: soundTeamA for team A, soundTeamB for team B,
		/// nothing for an unassigned team or an empty line.
		/// </summary>
		public void PlaySoundForTeam(Team team, string soundTeamA, string soundTeamB)
		{
			// Example: team TeamB with the pair ("x", "y") picks "y". Any Team value other than
			// TeamA or TeamB gives null, which the check below turns into no sound.
			var sound = team == Team.TeamA ? soundTeamA : team == Team.TeamB ? soundTeamB : null;
			// Null and empty both skip playback. Otherwise the sound is played on the announcer's
			// game object, not on any character of the team.
			if (!string.IsNullOrEmpty(sound))
				World.Audio.PlaySound(GameObject, sound);
		}
	}

	public static class AnnouncerSceneExtentions
	{
		/// <summary>
		/// Looks the announcer up among the level components on every call, with no caching, so
		/// callers may keep the result themselves.
		/// </summary>
		public static AnnouncerComponent GetAnnouncer(this World world)
		{
			return world.LevelComponents.GetComponent<AnnouncerComponent>();
		}
	}
}
