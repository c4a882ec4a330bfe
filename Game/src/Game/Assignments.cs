/*
 * Stores one set of achievement assignments: the set's own flags for age, completion and claim,
 * its tier count, and the achievements it contains. A new instance starts unclaimed with one tier
 * and an empty list. IsAllClaimed and ClaimedCount both walk List and read each entry's Claimed
 * flag.
 */
using System;
using System.Collections.Generic;

namespace Game
{
    public class Assignments
    {
        public string Id { get; set; }

        public DateTime CreationDate { get; set; }

        public bool IsOld { get; set; }

        public bool IsOldComplete { get; set; }

        public bool Claimed { get; set; }

        public List<AchievementData> List { get; set; }

        public int Tiers { get; set; }



        public Assignments()
        {
            IsOld = false;
            IsOldComplete = false;
            Claimed = false;
            Tiers = 1;
            List = new List<AchievementData>();
        }

        public bool IsAllClaimed()
        {
            // The result is true only if the set's own Claimed flag and every entry's flag are
            // true. With an empty list, the result is just Claimed.
            bool allClaimed = true;

            allClaimed &= Claimed;

            List<AchievementData>.Enumerator enm = this.List.GetEnumerator();
            while (enm.MoveNext())
            {
                var item = enm.Current;
                allClaimed &= item.Claimed;
            }

            return allClaimed;
        }

        /// <summary>
        /// Counts only claimed entries in List. The set's own Claimed flag is not included.
        /// </summary>
        public int ClaimedCount
        {
            get
            {
                int total = 0;
                List<AchievementData>.Enumerator enm = List.GetEnumerator();
                while (enm.MoveNext())
                {
                    var item = enm.Current;
                    if (item.Claimed)
                    {
                        total++;
                    }
                }
                return total;
            }
        }
    }
}
