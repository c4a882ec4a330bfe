using System.Linq;
using Game.TeamGame;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// What the match knows about a kill beyond the death itself: the zone it defended, that is a
	/// zone held by the killer's team in which the victim died (null when none).
	/// </summary>
	public class ExtendedKillInfo
	{
		public readonly CaptureZoneComponent zoneDefended;

		public ExtendedKillInfo(World world, CharacterDeathEventArgs deathEventArgs)
		{
			var killerTeam = TeamHelper.GetPlayerTeam(deathEventArgs.Killer);
			if (killerTeam != Team.TeamUnassigned)
				zoneDefended = world.EnumerateActiveComponents<CaptureZoneComponent>().FirstOrDefault(x => x.ControllingTeam == killerTeam && x.IsInsideZone(deathEventArgs.DeathDamage.VictimPositionOnServer));
		}
	}
}
