 /*
  * Per-level merc upgrade rows and a collection keyed by level. The collection tracks the lowest
  * and highest level as rows are added. It also answers XP-threshold lookups and sums XP or health
  * across levels.
  */
 using System;
using System.Linq;
using Ixtarex.Engine.TableLoader;

namespace Game
{
    public class MercUpgrade : GenericElement<int>
    {
        /// <summary>
        /// Returns Level, so rows are keyed by their level.
        /// </summary>
        public int Id { get { return Level; } }
        [Ixtarex.Engine.ColumnName("Star")]
        public int Stars { get; set; }
        public int Level { get; set; }
        public int SoftCurrencyCost { get; set; }

        [Ixtarex.Engine.ColumnName("Health.Max")]
        public int Health { get; set; }

        [Ixtarex.Engine.ColumnName("Weapon.DamageMax")]
        public int Damage { get; set; }

        public int ModsSlots { get; set; }
        public int PerkLevel { get; set; }

        public int FatigueValue { get; set; }

        /// <summary>
        /// XPRequired is read from the "MercsPortraitsCost" column.
        /// </summary>
        [Ixtarex.Engine.ColumnName("MercsPortraitsCost")]
        public int XPRequired { get; set; }
        public int XPGranted { get; set; }
        public string Tiers { get; set; }
    }

    public class MercUpgradesCollection : GenericTable<int, MercUpgrade>
    {
        /// <summary>
        /// Sentinels chosen so the first added row sets both bounds. On an empty table MaxLevel is
        /// 0 and MinLevel is Int32.MaxValue, and Clear restores these values.
        /// </summary>
        private int maxLevel = 0;
        private int minLevel = Int32.MaxValue;
        public int MaxLevel
        {
            get { return maxLevel; }
        }
        public int MinLevel
        {
            get { return minLevel; }
        }

        public override void AddElement(object element)
        {
            base.AddElement(element);
            // Every added element must be a MercUpgrade, because the as cast yields null otherwise
            // and the next line would dereference it.
            var upgrade = element as MercUpgrade;
            if (maxLevel < upgrade.Level)
                maxLevel = upgrade.Level;
            if (minLevel > upgrade.Level)
                minLevel = upgrade.Level;
        }
        public override void Clear()
        {
            base.Clear();
            maxLevel = 0;
            minLevel = Int32.MaxValue;
        }

        /// <summary>
        /// Returns the row with the largest XPRequired not above xp. For example, with levels 1, 2
        /// and 3 at 0, 100 and 250, xp 180 gives level 2. Returns null when every row needs more
        /// XP.
        /// </summary>
        public MercUpgrade FindByXp(int xp)
        {
            var currentXp = -1;
            var bestLvl = -1;
            foreach (var key in Table.Keys)
            {
                if (Table[key].XPRequired <= xp && Table[key].XPRequired > currentXp)
                {
                    currentXp = Table[key].XPRequired;
                    bestLvl = key;
                }
            }
            if (bestLvl >= 0)
            {
                return Table[bestLvl];
            }
            else
                return null;
        }


        /// <summary>
        /// Returns the row with the smallest XPRequired strictly above xp. With the same rows, xp
        /// 180 gives level 3 and xp 250 gives null.
        /// </summary>
        public MercUpgrade FindNextByXp(int xp)
        {
            var nextXp = Int32.MaxValue;
            var nextLvl = -1;
            foreach (var key in Table.Keys)
            {
                if (Table[key].XPRequired > xp && Table[key].XPRequired < nextXp)
                {
                    nextXp = Table[key].XPRequired;
                    nextLvl = key;
                }
            }
            if (nextLvl >= 0)
            {
                return Table[nextLvl];
            }
            else
                return null;
        }

        /// <summary>
        /// Indexes the table by MaxLevel, so the table must be non-empty.
        /// </summary>
        public MercUpgrade GetMaxLevelUpgrade()
        {
            return Table[MaxLevel];
        }

        /// <summary>
        /// Adds up XPRequired for every level up to and including level. For example, 0 + 100 + 250
        /// gives 350 for level 3.
        /// </summary>
        public int GetCumulativeXpByLevel(int level)
        {
            var sum = 0;
            var xps = Table.Where(x => x.Key <= level).Select(y => y.Value.XPRequired);
            foreach (var xp in xps)   {
                sum += xp;
            }

            return sum;

        }

        /// <summary>
        /// Health values add up across levels. For example, rows of 50, 10 and 10 give 70 at level
        /// 3.
        /// </summary>
        public int GetHealth(int level)
        {
            var sum = 0;
            foreach (var upgrade in Table)
            {
                if(upgrade.Value.Level <= level)
                    sum += upgrade.Value.Health;
            }
            return sum;
        }
        /// <summary>
        /// Mod slots come from the highest-level row alone, not from a sum.
        /// </summary>
        public int GetMaxSlots()
        {
            return GetMaxLevelUpgrade().ModsSlots;
        }
    }
}
