using Ixtarex.Engine;
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// generic object describing ALL information of the event (including static content)
    /// </summary>
    public class TLContractSpecs : CompletionSpecs
    {
        // 5. player rewards are static, defined in table 
        public List<RewardItem> Rewards { get; set; } = new List<RewardItem>();
    }
}
