namespace Game
{
    /// <summary>
    /// Base of the meta-game data rows that carry weapon stats (mods).
    /// </summary>
    public class WeaponMetaStatsDataHolder
    {
    }
}
