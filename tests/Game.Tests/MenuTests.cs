using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Host;
using Ixtarex.Engine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The main menu of the start's menu level: model drag and slide, the crate opening and its
    /// lottery show, the menu camera steps, the crate animation and VFX.
    /// </summary>
    public class MenuTests : StartedWorldTest
    {
        private readonly GameObject mainMenu;

        public MenuTests()
        {
            Start();
            mainMenu = world.GetMainMenu();
            log.Clear();
        }

        private void Run(params string[] lines)
        {
            foreach (var line in lines)
                Program.Execute(world, line, TextWriter.Null);
        }

        /// <summary>Runs frames until a log line holds text (at most 60 s of game time).</summary>
        private void TickUntil(string text)
        {
            for (var i = 0; i < 1800 && !log.Any(x => x.Contains(text)); i++)
                Run("tick");
            Assert.Contains(log, x => x.Contains(text));
        }

        private static float Yaw(GameObject go)
        {
            return go.LocalRotation.ToEulerDeg().Y;
        }

        private T Get<T>(string name) where T : class
        {
            return mainMenu.GetChildByName(name).GetComponent<T>();
        }

        [Fact]
        public void DragTurnsTheMercEasesOutAndGoesBackAndTheSlideEasesOut()
        {
            var merc = mainMenu.GetChildByName("MercRotationTarget");
            // The first step is halved, and each one moves at most 0.03 screen width from the last.
            Run("call RotateObject {\"x\":0.1,\"y\":0}", "tick", "call RotateObject {\"x\":0.1,\"y\":0}", "tick");
            Assert.Equal(0.06f * 170f, Yaw(merc), 2);

            Run("call ReleaseObject", "tick 5");
            var easing = Yaw(merc);
            Assert.True(easing > 0.06f * 170f);
            Run("tick 30");
            Assert.True(Yaw(merc) > easing);
            // The ease-out ends, then after 2 s the merc turns back to its pose in 2 s.
            Run("tick 360");
            Assert.Equal(Quaternion.Identity.ToEulerDeg(), merc.LocalRotation.ToEulerDeg());

            Run("call RotateObject {\"x\":0.1,\"y\":0}", "tick", "call ResetObjectOrientation");
            Assert.Equal(Quaternion.Identity, merc.LocalRotation);

            var camera = world.MainCamera.GameObject;
            Run("call StartSlide {\"x\":0.2,\"y\":0}", "tick");
            Assert.Equal(-0.1f, camera.LocalPosition.X, 3);
            Run("call StopSlide", "tick 10");
            Assert.True(camera.LocalPosition.X < -0.1f);
            Assert.Equal(new[] { "info: input: HudGamepad Aiming on", "info: input: HudGamepad Aiming off" }, log.Where(x => x.Contains("Aiming")).Take(2));
        }

        [Fact]
        public void OpeningACrateGivesItsRewardsAndPrintsEachOneToTheCallback()
        {
            var profile = world.GetProfileComponent();
            Run("call OpenCrate cb Crate_Basic");
            Assert.Equal(new[] { 100, 5 }, new[] { profile.SoftCurrency, profile.HardCurrency });
            // Pressed during the wheel's intro, the printer skips nothing.
            Run("tick 200", "call PrinterNextState");

            // Each reward is printed; the player skips its beauty shot, then goes to the next.
            var printed = new List<string>();
            foreach (var type in new[] { "MercPortrait", "SoftCurrency", "HardCurrency", "MercSkin" })
            {
                TickUntil("ui: cb {\"id\":\"canSkipBeautyShot\"");
                log.Clear();
                Run("tick", "call PrinterNextState");
                TickUntil("ui: cb {\"index\":");
                printed.Add(log.Single(x => x.StartsWith("ui: cb {\"index\":")));
                Assert.Contains("\"type\":\"" + type + "\"", printed.Last());
                Run("call PrinterNextState");
            }
            // Pressed during the leave, it does not stop the exit.
            Run("tick", "call PrinterNextState");
            TickUntil("ui: cb {\"action\":\"exit\"}");
            Assert.Contains("\"quantity\":5,", printed[2]);
            Assert.Contains("\"oldCount\":0,\"totalCount\":5", printed[2]);
        }

        [Fact]
        public void TheCrateOpeningAndTheLotteryRunTheirTimedMenuSteps()
        {
            Run("call OpenCrate cb Crate_Basic");
            TickUntil("ui: crate_printer_zoom_in");
            // The crate opening: fades, the cut to the crate, its opening, the printer background.
            Assert.Equal(new[]
            {
                "info: camera: VoidCamera",
                "info: camera: CrateOpeningCamera",
                "info: [AnimatorComponent] animation: CrateModel isOpening=True",
                "info: [SpriteComponent] sprite: Picture texture Textures/Menu/Background_blue_red.png",
                "info: [SpriteComponent] sprite: Picture position (26, 0, 0) in 0.5s",
                "info: camera: LotteryAnimatedCamera",
                "ui: crate_printer_zoom_in",
            }, log.Where(x => x.Contains("camera: ") || x.Contains("sprite: ") || x.Contains("isOpening") || x.StartsWith("ui: ")));
            Assert.Contains("info: material: Picture Opacity=0", log);
            Assert.Contains("info: material: Smoke Opacity=0", log);

            // A print with a beauty shot: its UI events, the wheel, the merc's cheer and voice line.
            TickUntil("ui: crate_reveal_merc_zoom_end");
            TickUntil("VO/Mercs/Damian/Selection");
            Assert.Contains("info: [AnimatorComponent] animation: LotteryPrintingWheel printMercUnlock=True", log);
            Assert.Contains("info: [AnimatorComponent] animation: Skin_Damian_1 isCheering=True", log);

            // A print without: the printer's VFX and the UI events.
            TickUntil("ui: cb {\"index\":0");
            log.Clear();
            Run("call PrinterNextState");
            TickUntil("ui: crate_reveal_merc_zoom_end");
            Assert.Equal(new[] { "ui: crate_reveal_currency", "ui: cb {\"id\":\"canSkipBeautyShot\",\"value\":\"\"}", "ui: crate_reveal_merc_zoom", "info: template: Templates/Vfx/Lottery/LotteryPrintVFX.tx" },
                log.Where(x => x.StartsWith("ui: ") || x.Contains("template: ")).Take(4));

            // Leaving: the wheel's outro, the background and camera back, then the UI's exit.
            for (var i = 0; i < 10 && !log.Contains("ui: cb {\"action\":\"exit\"}"); i++)
                Run("call PrinterNextState", "tick 300");
            Assert.Contains("ui: cb {\"action\":\"exit\"}", log);
            // The merc skin reward's model shows and cheers.
            Assert.Contains("info: [AnimatorComponent] animation: Skin_Damian_2 isCheering=True", log);
            Assert.Contains("ui: crate_printer_zoom_out", log);
            Assert.Contains("info: [AnimatorComponent] animation: LotteryPrintingWheel isOutro=True", log);
            Assert.Contains("info: [SpriteComponent] sprite: Picture position (0, 0, 0) in 0.5s", log);

            // Back from the crate opening: the plain background, the crate hidden, the explore camera.
            log.Clear();
            Run("call BackFromCrateOpening back");
            TickUntil("ui: back");
            Assert.Equal(new[] { "info: [SpriteComponent] sprite: Picture texture Textures/Menu/Background_plain.png", "info: camera: VoidCamera", "ui: back" },
                log.Where(x => x.Contains("sprite: ") || x.Contains("camera: ") || x.StartsWith("ui: ")));
            Assert.Contains("info: material: CrateModel Opacity=0", log);
        }

        [Fact]
        public void TheCrateOpensAtItsClipsOpenEventAndItsVfxPlay()
        {
            Run("call OpenCrate cb Crate_Basic");
            TickUntil("CrateModel isOpening=True");
            Assert.DoesNotContain(log, x => x.Contains("Vfx/Menu/CrateOpening"));
            // The crate's clip reaches its "open" event: the opening effect in the crate's colour
            // and the background's opening VFX.
            TickUntil("template: Templates/Vfx/Background/CrateOpeningVFX.tx");
            Assert.Equal(new[]
            {
                "info: template: Templates/Vfx/Menu/CrateOpening.tx",
                "info: template: Templates/Vfx/Background/CrateOpeningVFX.tx",
            }, log.Where(x => x.Contains("template: ") && x.Contains("CrateOpening")));

            var vfx = mainMenu.GetChildByName("CratesStage").GetChildByName("Vfx");
            var cratesVfx = vfx.GetComponent<AssetsCratesVfxComponent>();
            cratesVfx.InitClosed();
            cratesVfx.InitOpening();
            Assert.Equal(new[] { "Templates/Vfx/Lottery/CrateExplosionVFX.tx", "Templates/Vfx/Crates/CrateExplosionVFX.tx" }, log.Where(x => x.Contains("template: Templates/Vfx/") && x.Contains("Explosion")).Select(x => x.Substring(x.IndexOf("Templates"))));
            Assert.Single(vfx.Children);
            cratesVfx.PlayOut();
            Run("tick 20");
            Assert.Empty(vfx.Children);
        }

        [Fact]
        public void AnUnknownCrateAnswersAnErrorAndNothingElseStarts()
        {
            Run("call OpenCrate cb Nope", "tick 60", "call BackFromCrateOpening back", "tick 60");
            Assert.Equal(new[] { "ui: cb {\"error\":\"unknown crate\"}" }, log.Where(x => x.StartsWith("ui: ") || x.Contains("camera: ")));
            Assert.Equal(0, world.GetProfileComponent().SoftCurrency);
        }

        [Fact]
        public void TheShuffleShowsTheCratesCarouselBeforeThePrints()
        {
            Run("call OpenCrate cb Crate_Basic");
            TickUntil("ui: crate_reveal_portrait");
            Assert.True(log.Count(x => x == "ui: crate_printer_shuffle") > 3);
            // The carousel's entries show in turn, with the shuffle's effect; the weapon entry is the
            // merc's default weapon in its camo.
            var rewards = mainMenu.GetChildByName("RewardContainer");
            foreach (var entry in new[] { "Portrait_Damian_LowPoly", "DamianSMG_3_LowPoly", "SoftCurrency_LowPoly" })
                Assert.NotNull(rewards.GetChildByName(entry).GetChildByName("LotteryShuffle"));
            // Each entry and reward loads a registered model: only effects are left as art.
            Assert.DoesNotContain(log, x => x.Contains("template: Templates/") && !x.Contains("/Vfx/"));
        }

        [Fact]
        public void AShuffleOverAnEmptyCarouselShowsNothingAndMovesOn()
        {
            var lottery = mainMenu.GetChildByName("LotteryStage").GetComponent<LotteryComponentDemoMode>();
            var reward = RewardHelper.CreateRewardItem("SoftCurrency", 10, new RewardItem.TrackingSource());
            lottery.OpenSchematicLottery("cb", "NoSuchCrate", new List<RewardItem> { reward });
            TickUntil("ui: crate_reveal_currency");
            Assert.DoesNotContain(log, x => x.Contains("LotteryShuffle"));
        }

        [Fact]
        public void DragRotationStaysWithinItsLimitsFromTheStartPose()
        {
            var cameras = mainMenu.GetComponent<MenuCamerasComponent>();
            var target = mainMenu.GetChildByName("WeaponRotationTarget");
            var start = Quaternion.FromEulerDeg(0, 10, 0);
            cameras.RotateObject(target, start, new Vector2(1, 0), new Vector2(-15, -38), Vector2.Zero, 170);
            Assert.Equal(-5f, Yaw(target), 2);
            cameras.RotateObject(target, start, new Vector2(0.1f, 0.1f), Vector2.NaN, Vector2.NaN, 100);
            var angles = target.LocalRotation.ToEulerDeg();
            Assert.Equal(new[] { 10f, 20f, 0f }, new[] { angles.X, angles.Y, angles.Z }.Select(x => (float)Math.Round(x, 3)));
        }

        [Fact]
        public void AQueuedStepWaitsItsDelayAndTheQueueLastsUntilItsLongestStep()
        {
            var animations = mainMenu.GetComponent<MenuCameraAnimationComponentDemoMode>();
            animations.TestDoubleAnim();
            Run("tick 60");
            Assert.Contains("info: material: Picture Opacity=0.2", log);
            Assert.DoesNotContain(log, x => x.Contains("blur: "));
            // The second fade fires 3 s after the first, the blur on the next frame.
            Run("tick 32");
            Assert.Contains(log, x => x.Contains("blur: MercCamera 1 sigma 1/1 in 2s"));
            Assert.True(animations.InAnimation);
            Run("tick 65");
            Assert.False(animations.InAnimation);
            Assert.Contains("info: material: Picture Opacity=0.7", log);
        }
    }
}
