using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// The game's tracking of what players earn and own.
    /// </summary>
    public class GameTrackingComponent : Component
    {
        /// <summary>
        /// Where an income comes from.
        /// </summary>
        public enum IncomeSource
        {
            PVP_CRATE,
            CRM_REWARD,
            WEEKLY_CONTRACT,
        }

        /// <summary>
        /// The tracked items, named PLAYER_&lt;KIND&gt;_&lt;id&gt;.
        /// </summary>
        public enum ItemName
        {
        }

        /// <summary>
        /// What the tracking records of a live event: its id and revision.
        /// </summary>
        public static object GetTleInfo(TimeLimitedEvent tle)
        {
            return new { id = tle.Id, revision = tle.Revision };
        }
    }
}
