/*
 * Per-character cash rewards; the cash manager pays KillCashReward, zero by default, to the
 * character's killer.
 */
using Ixtarex.Engine;

namespace Game
{
    [Component("Game Specific/Character/CashReward")]
    public class CashRewardComponent : Component
    {
        public int KillCashReward { get; set; } = 0;
        public int AssistCashReward { get; set; } = 0;
    }
}
