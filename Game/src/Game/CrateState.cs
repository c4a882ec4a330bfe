namespace Game
{
    /// <summary>
    /// The state of an energy crate slot: closed, its timer launched, then validated.
    /// </summary>
    public enum CrateState
    {
        Closed,
        Launched,
        Validated,
    }
}
