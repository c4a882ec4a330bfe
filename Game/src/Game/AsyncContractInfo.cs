/*
 * Serializable state of one async contract against an opponent, held as an int State code that
 * Launch, Finish, Claim and Reset overwrite without checking the current value. The boolean
 * properties decode that code: 0 available, 1 launched, 2 won, 3 lost, above 10 claimed.
 */
using System;

namespace Game
{
    [Serializable]
    public class AsyncContractInfo
    {
        public string OpponentId { get; set; }

        public DateTime LaunchTime { get; set; }

        public string SquadId { get; set; }

        /// <summary>
        /// Starts at 0, so a new contract reports Available.
        /// </summary>
        public int State { get; set; } = 0;

        public int dps = 0;

        public int Streak { get; set; }

        public AsyncContractInfo()
        {
        }

        public AsyncContractInfo( string opponentId )
        {
            OpponentId = opponentId;
        }

        public bool Available
        {
            get { return State == 0; }
        }

        public bool Launched
        {
            get { return State == 1; }
        }

        public bool Finished
        {
            get { return State == 2 || State == 3; }
        }

        /// <summary>
        /// Claim writes 100, so after claiming Finished, ToClaim and InProgress all turn false.
        /// </summary>
        public bool Claimed 
        {
            get { return State > 10; }
        }

        public bool ToClaim
        {
            get { return Finished && !Claimed; }
        }

        /// <summary>
        /// ToClaim implies Finished, so this is true for states 1, 2 and 3.
        /// </summary>
        public bool InProgress
        {
            get { return Finished || Launched || ToClaim; }
        }

        public bool Won
        {
            get { return State == 2; }
        }

        public bool Lost
        {
            get { return State == 3; }
        }

        public void Launch( string squadId, DateTime timeLaunched )
        {
            State = 1;
            SquadId = squadId;
            LaunchTime = timeLaunched;
        }

        public void Finish( bool won, int streak )
        {
            State = won ? 2 : 3;
            Streak = streak;
        }

        public void Claim()
        {
            State = 100;
        }

        /// <summary>
        /// Clears only State and OpponentId; SquadId, LaunchTime and Streak keep their previous
        /// values.
        /// </summary>
        public void Reset()
        {
            State = 0;
            OpponentId = null;
        }
    }
}
