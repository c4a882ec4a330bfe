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
    }
}
