using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;

namespace Game.Host
{
    /// <summary>
    /// The meta-game objects, built in code as the engine would attach them from the meta-game
    /// template: the meta-game object with its table components (the tables they read are named
    /// as the template sets them), the local player's profile object beside it, and the menu's
    /// reward object.
    /// </summary>
    public static class MetaGame
    {
        /// <summary>The name the local player signs in with.</summary>
        public const string LocalPlayer = "local";

        public static void Build(World world)
        {
            world.LevelComponents.AddGameObject("Rewards").AddComponent<RewardComponent>();
            // The meta-game lives as long as the World: it is built on the first menu only.
            if (world.GetMetaGame() != null)
                return;
            var metaGame = world.SceneComponents.AddGameObject("MetaGame");
            var metagame = metaGame.AddComponent<MetagameComponent>();
            metagame.RaritySpecsTableName = "WeaponRarities";
            metagame.KillSignaturesTableName = "KillSignatures";
            metaGame.AddComponent<CurrenciesComponent>().CurrenciesTableName = "Currencies";
            var cards = metaGame.AddComponent<CardsInventoryComponent>();
            cards.CardsSpecsTableName = "CardsSpecs";
            cards.CardsStatsTableName = "CardsStats";
            metaGame.AddComponent<MercsComponent>().MercsSpecsTableName = "Mercs";
            metaGame.AddComponent<MercWeaponComponent>().MercWeaponsTableName = "MercWeapons";
            var crates = metaGame.AddComponent<CratesInventoryComponent>();
            crates.CratesSpecsTableName = "Crates";
            crates.CratesRarityTableName = "CratesRarity";
            metaGame.AddComponent<WeaponsInventoryComponent>();
            metaGame.AddComponent<MenuVOComponent>();

            var profileObject = metaGame.AddGameObject("Profile");
            var profile = profileObject.AddComponent<PlayerProfileComponent>();
            profile.FedId = (Credential)LocalPlayer;
            profile.PlayerName = LocalPlayer;
            profileObject.AddComponent<VipComponent>().VipLevelsTableName = "VipLevels";
            profileObject.AddComponent<LeagueComponent>();
        }
    }
}
