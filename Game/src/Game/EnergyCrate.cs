/*
 * Represents one crate slot, holding an optional crate id, an open state stored as an integer
 * CrateState value, and a server-time deadline. A crate goes Closed, then Launched when its timer
 * starts, then Validated. Empty clears the slot and returns it to Closed. Timer checks compare
 * Deadline against the profile's server time, so the slot needs that profile whenever timing
 * matters.
 */
using System;
using Ixtarex.Engine;
using Ixtarex.Util;
using Ixtarex.Sequences;
using Game;

namespace Game
{
    public class EnergyCrate
    {
        public string CrateId {
            get
            {
                return crateId;
            }
            // Assigning a non-empty id marks the crate as new. Clearing the id leaves IsNew
            // unchanged.
            set
            {
                crateId = value;
                if(!string.IsNullOrEmpty(crateId))
                    IsNew = true;
            }

        }
        private string crateId = null;
        public int State {
            get;
            set;
        } = (int)CrateState.Closed;
        public int TimerSkipCount { get; set; }
        public string SlotId { get; set; }
        public DateTime Deadline { get; set; }
        public int League { get; set; }
        public bool IsNew { get; set; } = true;

        public EnergyCrate()
        {
            
        }

        public EnergyCrate(string slotId)
        {
            SlotId = slotId;
            TrackingTimeleft = 0;                       
        }       

        public bool IsEmpty { get { return String.IsNullOrEmpty(CrateId); } }

        public void Empty()
        {
            TrackingTimeleft = 0;            
            CrateId = null;
            Close();
        }

        public bool IsClosed { get { return State == (int)CrateState.Closed; } }
        public bool IsLaunched { get { return State == (int)CrateState.Launched; } }
        public bool IsValid { get { return State == (int)CrateState.Validated; } }
        public int TrackingTimeleft { get; set; }
        public void Close()
        {
            State = (int)CrateState.Closed;
        }
        public void Launch()
        {
            State = (int)CrateState.Launched;
        }
        public void Validate()
        {
            State = (int)CrateState.Validated;
        }        
        /// <summary>
        /// True only while launched and once no time remains, meaning the deadline is at or before
        /// server time. A closed or validated crate never reports a finished timer.
        /// </summary>
        public bool IsTimerFinished(PlayerProfileComponent profile)
        {
            if (!IsLaunched)
                return false;
            if (profile.CheckDeadlineServerTime(Deadline).TotalSeconds <= 0)
            {
                return true;
            }
            return false;
        }

      
        public bool IsWaitingForUserAction(PlayerProfileComponent profile)
        {
            // True for a slot that holds a crate but is not launched, whether Closed or Validated.
            bool isEmptyNotLaunched = !IsEmpty && !IsLaunched;
            bool needValidation = IsTimerFinished(profile);
            return isEmptyNotLaunched || needValidation;
        }       
    }
}
