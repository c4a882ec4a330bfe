using System;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// The crates of the meta-game, and their opening: the UI's "OpenCrate" draws a crate's rewards
    /// and gives them to the player, then the main menu plays the crate's opening and the lottery
    /// prints each reward.
    /// </summary>
    [Component("Game Specific/MetaGame/Crates", false)]
    [KeepInHeadlessMode]
    public class CratesInventoryComponent : TableComponent
    {
        private string cratesSpecsTableName;
        private string cratesRarityTableName;
        private CratesSpecsCollection cratesSpecs;
        private CratesRarityCollection cratesRarity;

        [Choice("Table_Values")]
        public string CratesSpecsTableName
        {
            get { return cratesSpecsTableName; }
            set { NotifySet(ref cratesSpecsTableName, value, "CratesSpecsTableName"); }
        }

        [Choice("Table_Values")]
        public string CratesRarityTableName
        {
            get { return cratesRarityTableName; }
            set { NotifySet(ref cratesRarityTableName, value, "CratesRarityTableName"); }
        }

        protected override void OnTableRefreshed()
        {
            base.OnTableRefreshed();
            cratesSpecs = GetTable<CratesSpecsCollection>(CratesSpecsTableName);
            cratesRarity = GetTable<CratesRarityCollection>(CratesRarityTableName);
        }

        public override void OnStart()
        {
            base.OnStart();
            World.GetUI()?.OverrideNativeFunction("OpenCrate", (Action<string, string>)NativeOpenCrate, true, false);
        }

        public override void OnStop()
        {
            base.OnStop();
            World.GetUI()?.RemoveNativeFunctionOverride("OpenCrate");
        }

        /// <summary>
        /// The specs of a crate; null for an unknown crate.
        /// </summary>
        public CrateSpecs GetSpecsByCrateId(string crateId, PlayerProfileComponent profile)
        {
            return cratesSpecs?[crateId];
        }

        /// <summary>
        /// The colour ("#RRGGBB") of the crate's rarity; null for an unknown crate.
        /// </summary>
        public string GetCrateRarityColor(string crateId, PlayerProfileComponent profile)
        {
            var rarity = GetSpecsByCrateId(crateId, profile)?.Rarity;
            return rarity != null ? cratesRarity?[rarity]?.Color : null;
        }

        /// <summary>
        /// UI: opens a crate. Its rewards are drawn and given to the player; the lottery then sends
        /// each one to callback as it is printed, and { action = "exit" } at the end. An unknown
        /// crate answers callback { error = "unknown crate" }.
        /// </summary>
        public void NativeOpenCrate(string callback, string crateId)
        {
            var profile = World.GetProfileComponent();
            var rewards = World.GetGlobalComponent<RewardComponent>()?.GetRewardsFromTableName(GetSpecsByCrateId(crateId, profile)?.RewardsTableName, profile, GameTrackingComponent.IncomeSource.PVP_CRATE);
            if (rewards == null)
            {
                World.GetUI()?.DispatchEvent(callback, new { error = "unknown crate" });
                return;
            }
            foreach (var reward in rewards)
                reward.Claim(World, profile);

            var mainMenu = World.GetMainMenu();
            var lottery = mainMenu?.GetComponent<MainMenuComponent>().LotteryStageGameObject?.GetComponent<LotteryComponentDemoMode>();
            mainMenu?.GetComponent<MenuCameraAnimationComponentDemoMode>()?.CrateOpeningTransition(crateId, () => lottery?.OpenSchematicLottery(callback, crateId, rewards));
        }
    }
}
