/*
 * Applies cash changes to players and reports them. OnStart takes the world's character cache and
 * subscribes to its death event. OnStop unsubscribes and drops the cache, so OnStop has to follow
 * an OnStart. When a dead character carries a CashRewardComponent, its KillCashReward goes through
 * ProcessTransaction to a killer other than the victim's own player. ProcessTransaction adds the
 * signed amount to the target's CashComponent and refuses debits larger than the balance, but only
 * where CanUpdateCash allows. CashChangeEvent is raised after every transaction that has a target
 * and is not refused. ResetPlayerCash sets every player's cash to zero.
 */
#define _Debug
using System;
using System.Collections.Generic;
using System.Linq;

using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
    [Component("Game Specific/MetaGame/Cash Manager")]
    public class CashManagerComponent : Component
    {
        public bool Debug { get; set; } = false;
        protected CharacterCacheComponent characterCache;

        public event EventHandler<CashManagerEvent> CashChangeEvent;

#region Component Callbacks
        public override void OnStart()
        {
            characterCache = World.GetCharacterCache();
            characterCache.CharacterDeathEvent += OnCharacterDeath;
        }

        public override void OnStop()
        {
            // Unsubscribing with the same handler stops death events from reaching this manager
            // after it stops.
            characterCache.CharacterDeathEvent -= OnCharacterDeath;
            characterCache = null;
        }

        /// <summary>
        /// The killed character's kill reward goes to its killer's cash; a suicide earns nothing.
        /// </summary>
        private void OnCharacterDeath(object sender, CharacterDeathEventArgs e)
        {
            // A character without a reward component pays nothing. A reward of zero still goes
            // through ProcessTransaction and raises CashChangeEvent.
            var reward = e.Character.GetComponent<CashRewardComponent>();
            // The killer must also hold a CashComponent for the reward to be paid.
            if (reward != null && e.Killer != e.Character.Player && e.Killer.GetComponent<CashComponent>() != null)
                ProcessTransaction(this, new CashManagerEvent(e.Killer, reward.KillCashReward, CashManagerEvent.CashChangeReason.Kill, null));
        }
#endregion

#region Cash Managing
        public static bool IsMoneyAmountAvailable(CashComponent cash, int amount)
        {
            // Example: cash 100 with amount 40 gives true, and cash 30 with amount 50 gives false.
            // The second test also rejects every request while the balance is negative.
            return (cash.CashAmount >= amount) && (cash.CashAmount >= 0);
        }

        public void ResetPlayerCash()
        {
            // Searches every component under the world root, so it covers all players present at
            // the time of the call.
            IEnumerable<PlayerComponent> playerList = World.Root.AllComponents.OfType<PlayerComponent>();

            foreach (PlayerComponent player in playerList)
            {
                CashComponent cash = player.GameObject.GetComponent<CashComponent>();
                // Players without a CashComponent are skipped. Going through the setter leaves
                // TotalCashObtained unchanged, because the change is never positive.
                if (cash != null)
                    cash.CashAmount = 0;
            }
        }

        // Only Server (we don't accept SyncRole.Master if IsServerSlave) can sync Cash Amount
        private bool CanUpdateCash { get { return World.Synchronization.IsServer || !World.Synchronization.IsServerSlave; } }

        /// <summary>
        /// Returns false when there is no target or cash component, or when a debit exceeds the available cash. On
        /// peers that may not update cash, the amount is left alone, but the event still fires and
        /// the call returns true.
        /// </summary>
        public bool ProcessTransaction(object sender, CashManagerEvent cashEvent)
        {
            // Set target cash 
            if (cashEvent.target != null)
            {
                // On peers that may not update cash, the component and balance checks are skipped
                // as well, so there a missing component or a short balance never makes the call
                // fail.
                if(CanUpdateCash)
                {
                    CashComponent cash = cashEvent.target.GetComponent<CashComponent>();
                    if (cash == null)
                        return false;
                    // Only debits are checked. With cash 30, an amount of -50 asks for 50 and is
                    // refused with no event, while an amount of -20 leaves 10. Credits are always
                    // applied.
                    if (( cashEvent.cashAmount < 0 ) &&
                        ( IsMoneyAmountAvailable(cash, -cashEvent.cashAmount) == false ) )
                    {
                        return false;
                    }
                    cash.CashAmount += cashEvent.cashAmount;
                }

                // Listeners get the original sender and the same event object.
                if (CashChangeEvent != null)
                    CashChangeEvent(sender, cashEvent);

                return true;
            }

            // A null target is refused before anything else, and no event is raised.
            return false;
        }

#endregion
    }

#region CashManagerEvent
    /// <summary>
    /// Immutable description of one cash change: the player it applies to, a signed amount where
    /// negatives are debits, a reason and optional free text.
    /// </summary>
    public class CashManagerEvent : EventArgs
    {
        public readonly PlayerComponent target;
        public readonly int cashAmount;
        public readonly CashChangeReason reason;
        public readonly string extraInfo;

        public CashManagerEvent(PlayerComponent target, int cashAmount, CashChangeReason reason, string extraInfo)
        {
            this.target = target;
            this.cashAmount = cashAmount;
            this.reason = reason;
            this.extraInfo = extraInfo;
        }

        public enum CashChangeReason
        {
            Initialize,
            Kill,
            Assist,
            Defense,
            Capture,
            KillTurret,
            KillHelicopter,
            CardUsed
        }
    }
#endregion
}
