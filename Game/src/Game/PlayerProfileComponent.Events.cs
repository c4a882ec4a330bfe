using System.Collections.Generic;
using System.Linq;

namespace Game
{
    /// <summary>
    /// The player's part in the live events: the operations and the weekly contract.
    /// </summary>
    public partial class PlayerProfileComponent
    {
        public List<OperationData> Operations { get; set; } = new List<OperationData>();
        public TLContractData TLContractData { get; set; } = new TLContractData();

        /// <summary>
        /// The player's operation of that id; null for one the player does not have.
        /// </summary>
        public OperationData GetOperation(string operationId)
        {
            return Operations.FirstOrDefault(x => x.Id == operationId);
        }

        /// <summary>
        /// The player's milestone of the current contract; null for an unknown id.
        /// </summary>
        public AchievementData GetTLContractMilestone(string milestoneId)
        {
            return TLContractData.Milestones.FirstOrDefault(x => x.Id == milestoneId);
        }

        public void AddTLContractMilestone(string milestoneId, int progression)
        {
            TLContractData.Milestones.Add(new AchievementData { Id = milestoneId, Progression = progression });
        }
    }
}
