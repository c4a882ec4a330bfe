using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Marks the meta-game object (World.GetMetaGame() finds it) and holds the meta-game tables
    /// shared by the menus: rarity specs and the kill-signature catalogue.
    /// </summary>
    [Component("Game Specific/MetaGame/Metagame", false)]
    [KeepInHeadlessMode]
    public class MetagameComponent : TableComponent
    {
        private string raritySpecsTableName;
        private string killSignaturesTableName;
        private WeaponMetaRaritySpecsCollection raritySpecs;

        [Choice("Table_Values")]
        public string RaritySpecsTableName
        {
            get { return raritySpecsTableName; }
            set { NotifySet(ref raritySpecsTableName, value, "RaritySpecsTableName"); }
        }

        [Choice("Table_Values")]
        public string KillSignaturesTableName
        {
            get { return killSignaturesTableName; }
            set { NotifySet(ref killSignaturesTableName, value, "KillSignaturesTableName"); }
        }

        /// <summary>
        /// Every kill signature (avatar, sound, background) a player can own.
        /// </summary>
        public KillSignaturesCollection KillSignatures { get; private set; }

        protected override void OnTableRefreshed()
        {
            base.OnTableRefreshed();
            raritySpecs = GetTable<WeaponMetaRaritySpecsCollection>(RaritySpecsTableName);
            KillSignatures = GetTable<KillSignaturesCollection>(KillSignaturesTableName);
        }

        public WeaponMetaRaritySpecsCollection GetRaritySpecs(PlayerProfileComponent profile)
        {
            return raritySpecs;
        }

        /// <summary>
        /// One item per reward: items of the same kind and id are summed into the first of them.
        /// </summary>
        public static List<RewardItem> MergeRewards(List<RewardItem> rewards)
        {
            var merged = new List<RewardItem>();
            foreach (var reward in rewards)
            {
                var same = merged.FirstOrDefault(x => x.GetType() == reward.GetType() && x.Id == reward.Id);
                if (same != null)
                    same.Quantity += reward.Quantity;
                else
                    merged.Add(reward);
            }
            return merged;
        }
    }
}
