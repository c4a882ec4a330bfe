namespace Game
{
    /// <summary>
    /// A live event of PvP matches; the missions keep a default one that never ends.
    /// </summary>
    public class LivePVPEvent : TimeLimitedEvent
    {
    }
}
