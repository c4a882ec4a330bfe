namespace Game
{
    /// <summary>
    /// A reward whose item the game's tracking names.
    /// </summary>
    public interface TrackableItem
    {
        GameTrackingComponent.ItemName TrackingId { get; }
    }
}
