namespace Game
{
    /// <summary>
    /// A merc lent for a trial, as a reward: item id "TrialMerc_&lt;mercId&gt;", where "random"
    /// names no merc in particular.
    /// </summary>
    public class TrialMercRewardItem : RewardItem
    {
        public string MercId
        {
            get { return Subtype; }
        }
    }
}
