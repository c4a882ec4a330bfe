using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// The player's league, beside the profile. Leagues are numbered from 1.
    /// </summary>
    [Component("Game Specific/MetaGame/League", false)]
    [KeepInHeadlessMode]
    public class LeagueComponent : Component
    {
        public int PVPLeagueId { get; set; } = 1;
    }
}
