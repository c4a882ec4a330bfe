/*
 * Holds a player's current cash and the running total of cash gained, both marked for reliable
 * sync. Raising the amount through CashAmount, or through its alias TargetElixirAmount, adds the
 * gain to the total. Lowering the amount leaves the total alone. A change to the property named
 * CashAmount reaches CashSetEvent listeners through OnPropertyChanged, with the new amount as the
 * argument.
 */
#define _Debug

using System;

using Ixtarex.Engine;

namespace Game
{
    [Component("Game Specific/Player/Cash")]
    public class CashComponent : Component
    {
        /// <summary>
        /// Raised by OnPropertyChanged with the current amount whenever the changed property is
        /// CashAmount.
        /// </summary>
        public event EventHandler<int> CashSetEvent;
        private int cashAmount = 0;
        private int totalCashObtained = 0;

        [SyncReliable]
        public int CashAmount
        {
            get { return cashAmount; }
            set 
            {
                // This is the signed change. From 100 to 150 gives 50, which is added to
                // TotalCashObtained. From 150 to 120 gives -30 and the total stays as it was, so
                // spending never lowers it.
                int diffAmount = value - cashAmount;

                // Increment the total cash cumulated
                if (diffAmount > 0)
                {
                    TotalCashObtained += diffAmount;
                }

                // The total is updated before the new amount is stored.
                NotifySet<int>(ref cashAmount, value); 
            }
        }

        /// <summary>
        /// The elixir (the match cash) the player gets to: adding to it adds cash.
        /// </summary>
        public int TargetElixirAmount
        {
            get { return CashAmount; }
            // Writes go through the CashAmount setter, so gains made this way also count towards
            // the total.
            set { CashAmount = value; }
        }

        [SyncReliable]
        public int TotalCashObtained
        {
            get { return totalCashObtained; }
            // A plain write with no notification that leaves CashAmount untouched.
            set { totalCashObtained = value;}
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == "CashAmount")
            {
                if (CashSetEvent != null)
                    CashSetEvent(this, CashAmount);
            }
        }
    }
}
