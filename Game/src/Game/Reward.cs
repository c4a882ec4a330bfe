namespace Game
{
    /// <summary>
    /// A reward as a live event lists it: an item id and its quantity.
    /// </summary>
    public class Reward
    {
        public string Item { get; set; }
        public int Quantity { get; set; }
    }
}
