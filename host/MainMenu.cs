/*
 * Builds the main menu from the database in two passes. First it registers template builders for
 * the models the menu may load: each merc's base skin from the Mercs table, plus the merc skins,
 * weapon camos and currencies that each crate's carousel table and rewards table name. Then it
 * builds the menu's object tree under the level components and hands each stage object to the
 * MainMenuComponent through its fields. The Crates table drives both passes, once for reward
 * models and once for one crate object per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game.Host
{
    /// <summary>
    /// The main menu's objects, built in code as the engine would build them from the menu level:
    /// the main menu object with its cameras, 3D loader, background manager, animations and HUD;
    /// its stages (weapon, mercs, crates with a crate model per crate of the crates table,
    /// background, lottery printer); the merc models' base skin templates, and the models that
    /// the crates' carousels and rewards name.
    /// </summary>
    public static class MainMenu
    {
        public static void Build(World world)
        {
            // Database.Current must hold the Mercs, MercWeapons and Crates tables, as well as the
            // carousel and rewards tables that each crate names.
            var database = Database.Current;
            foreach (var merc in database.GetTable<MercSpecsCollection>("Mercs"))
            {
                // Every merc has its base skin, "1": a rigged model that the menu animates.
                GameObject.TemplateBuilders["Templates/Mercs/" + merc.Id + "/Skin_1.tx"] = BuildMercModel;
                // The low-poly copy gets the same builder. A key registered again, for example a
                // base skin also named by a crate, simply has its builder replaced with an equal
                // one.
                GameObject.TemplateBuilders["Templates/Mercs/" + merc.Id + "/Skin_1_LowPoly.tx"] = BuildMercModel;
            }
            // The models that the crates' carousels and rewards name (each with its low-poly copy):
            // a merc's skin, rigged as the base skin; each weapon of the merc in a camo; a currency.
            var mercWeapons = database.GetTable<MercWeaponSpecsCollection>("MercWeapons");
            foreach (var crate in database.GetTable<CratesSpecsCollection>("Crates"))
            {
                // The rewards table is read untyped, through its Item column. The carousel table
                // is read typed, through RewardID.
                var rewards = database.Tables[crate.RewardsTableName];
                var items = database.GetTable<CarouselInfos>(crate.CarouselTableName).Select(x => x.RewardID)
                    .Concat(rewards.Rows.Select(x => x[rewards.GetFieldIndex("Item")].ToString()));
                // Each id is split at '_' into kind, owner and variant. For example, MercSkin_M_3
                // registers Templates/Mercs/M/Skin_3.tx and Skin_3_LowPoly.tx. A MercSkin or
                // WeaponCamo id needs at least three parts, and an owner or variant containing '_'
                // would shift them.
                foreach (var id in items.Select(x => x.Split('_')))
                {
                    // Kinds are compared exactly. Any kind that ends in Currency gets a model
                    // named by the kind alone, and the rest of its id is ignored. Every other kind
                    // registers nothing.
                    if (id[0] == "MercSkin")
                        RegisterModel("Templates/Mercs/" + id[1] + "/Skin_" + id[2], BuildMercModel);
                    else if (id[0] == "WeaponCamo")
                    {
                        // A camo applies to each weapon of the merc named in the id. If merc M has
                        // weapons W1 and W2, WeaponCamo_M_C registers Templates/Weapons/W1/W1_C
                        // and W2/W2_C, each with its low-poly copy. A merc with no weapons
                        // registers nothing.
                        foreach (var weapon in mercWeapons.Where(x => x.Merc == id[1]))
                            RegisterModel("Templates/Weapons/" + weapon.Id + "/" + weapon.Id + "_" + id[2], go => go.AddComponent<MeshComponent>());
                    }
                    else if (id[0].EndsWith("Currency"))
                        RegisterModel("Templates/Currencies/" + id[0], go => go.AddComponent<MeshComponent>());
                }
            }

            // The menu object goes under the level components rather than under Root.
            var menu = world.LevelComponents.AddGameObject("MainMenu");
            var mainMenu = menu.AddComponent<MainMenuComponent>();
            menu.AddComponent<MenuCamerasComponent>();
            menu.AddComponent<Menu3DLoaderComponent>();
            menu.AddComponent<MenuBackgroundManagerComponent>();
            menu.AddComponent<MenuCameraAnimationComponentDemoMode>();
            menu.AddComponent<HudMenuComponent>();

            var cameras = menu.AddGameObject("Cameras");
            foreach (var name in new[] { "MercCamera", "MercCameraZoomSwipeRightEnd", "WeaponCamera", "CratesCamera", "VoidCamera", "CrateOpeningCamera", "WeaponBeautyShot" })
                cameras.AddGameObject(name).AddComponent<CameraComponent>();
            // The attachment camera turns around its pivot.
            cameras.AddGameObject("AttachmentPivot").AddGameObject("AttachmentCamera").AddComponent<CameraComponent>();

            mainMenu.WeaponStageGameObject = menu.AddGameObject("WeaponStage");
            mainMenu.WeaponStageGameObject.AddGameObject("WeaponRotationTarget").AddComponent<MeshComponent>();
            mainMenu.MercsStageGameObject = menu.AddGameObject("MercsStage");
            mainMenu.MercsStageGameObject.AddGameObject("MercRotationTarget").AddComponent<MeshComponent>();

            mainMenu.CratesStageGameObject = menu.AddGameObject("CratesStage");
            mainMenu.CratesStageGameObject.AddGameObject("Vfx").AddComponent<AssetsCratesVfxComponent>();
            // One child per row of the Crates table, named by the crate's id and kept in table
            // order, sits under one shared Crate object that carries the fade.
            var crates = mainMenu.CratesStageGameObject.AddGameObject("Crate");
            crates.AddComponent<FadeComponent>();
            foreach (var crate in database.GetTable<CratesSpecsCollection>("Crates"))
            {
                var go = crates.AddGameObject(crate.Id);
                go.AddComponent<CrateAnimatorComponent>();
                var model = go.AddGameObject("CrateModel");
                // The crate's open clip carries its "open" event.
                model.AddComponent<AnimatorComponent>().Clips["isOpening"] = new List<KeyValuePair<string, Time>> { new KeyValuePair<string, Time>("open", Time.FromSeconds(0.5)) };
                model.AddComponent<MeshComponent>();
            }
            var reveal = mainMenu.CratesStageGameObject.AddGameObject("Chest_reveal").AddComponent<EmbeddedAnimatorComponent>();
            reveal.Clips.Add(new KeyValuePair<string, float>("reveal", 3000f));

            mainMenu.BackgroundStageGameObject = menu.AddGameObject("Background");
            foreach (var name in new[] { "Picture", "Smoke", "LotteryBG" })
            {
                var sprite = mainMenu.BackgroundStageGameObject.AddGameObject(name);
                sprite.AddComponent<SpriteComponent>();
                // Picture and Smoke can fade, while LotteryBG is only a sprite.
                if (name != "LotteryBG")
                    sprite.AddComponent<FadeComponent>();
            }
            mainMenu.BackgroundStageGameObject.AddGameObject("Vfx").AddComponent<AssetsBackgroundVfxComponent>();

            mainMenu.LotteryStageGameObject = menu.AddGameObject("LotteryStage");
            var lottery = mainMenu.LotteryStageGameObject.AddComponent<LotteryComponentDemoMode>();
            lottery.PrinterStatesList = new List<string> { "ShufflePortraits", "PrintMercPortrait", "PrintSoftCurrency", "PrintHardCurrency", "PrintWeaponCamo", "PrintMercSkin" };
            mainMenu.LotteryStageGameObject.AddComponent<LotteryTintManagerComponent>();
            mainMenu.LotteryStageGameObject.AddComponent<LotteryExposureBloomManagerComponent>();
            // The lottery is given the menu's background stage that was built above, not a stage
            // of its own.
            lottery.BackgroundStageGameObject = mainMenu.BackgroundStageGameObject;
            var wheelTarget = mainMenu.LotteryStageGameObject.AddGameObject("WheelTarget");
            // The wheel and the lottery's animated camera share the WheelTarget parent.
            var wheel = wheelTarget.AddGameObject("LotteryPrintingWheel");
            wheel.AddComponent<LotteryWheelAnimatorComponent>();
            wheel.AddComponent<AnimatorComponent>();
            wheel.AddComponent<MeshComponent>();
            wheelTarget.AddGameObject("LotteryAnimatedCamera").AddComponent<CameraComponent>();
            lottery.RewardContainerGameObject = mainMenu.LotteryStageGameObject.AddGameObject("RewardContainer");
            // The print VFX lives inside the reward container, and its CharacterBase child carries
            // a mesh.
            var printVfx = lottery.RewardContainerGameObject.AddGameObject("LotteryPrintVFX");
            printVfx.AddComponent<LotteryVFXAnimatorComponent>();
            printVfx.AddGameObject("CharacterBase").AddComponent<MeshComponent>();
        }

        private static void RegisterModel(string template, Action<GameObject> build)
        {
            // template is a path without an extension. For example, Templates/Currencies/XCurrency
            // becomes XCurrency.tx and XCurrency_LowPoly.tx, both with the same builder, and any
            // earlier entry under either key is replaced.
            GameObject.TemplateBuilders[template + ".tx"] = build;
            GameObject.TemplateBuilders[template + "_LowPoly.tx"] = build;
        }

        private static void BuildMercModel(GameObject model)
        {
            // Base skins and crate skins share this builder: a mesh, an animator, the menu's
            // character animator and one empty child, b_hipRoot.
            model.AddComponent<MeshComponent>();
            model.AddComponent<AnimatorComponent>();
            model.AddComponent<CharacterMenuAnimatorComponent>();
            model.AddGameObject("b_hipRoot");
        }
    }
}
