/*
 * Drives a started game through typed console lines to check the match's support cards and
 * minimap. Each test first calls StartMatch, which temporarily rewrites the saved profile so the
 * game starts with the listed cards, then restores the file, loads the match level and caches the
 * local player. Tests then press HUD card buttons with "call" lines, advance time with "tick"
 * lines and check the cards' states, the player's cash and the UI, sound and effect lines in the
 * log. Several tests earn cash first with KillTheFirstSoldier, since the match's starting cash of
 * 5 covers only the cheaper cards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Game.Host;
using Ixtarex.Engine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Cards in the start's match level, used through the card HUD's typed call lines.
    /// </summary>
    public class CardsInMatchTests : StartedWorldTest
    {
        /// <summary>
        /// Set by StartMatch, so every helper that reads it needs StartMatch to have run first in
        /// the same test.
        /// </summary>
        private PlayerComponent player;

        /// <summary>
        /// The match, with the saved profile edited to hold those cards (the HUD sorts them by
        /// cost) as a user edits data/Profiles.json; the player starts with the match's cash.
        /// </summary>
        private void StartMatch(params string[] cardIds)
        {
            // The file is read from the build output's data folder, next to the running tests, not
            // from the source tree.
            var file = Path.Combine(AppContext.BaseDirectory, "data", "Profiles.json");
            // The exact text is kept so the finally block can put it back, even if it could not be
            // parsed.
            var saved = File.ReadAllText(file);
            // With no ids the profile stays as shipped; the tests show it gives three cards, with
            // the grenade at slot 0, air support at 1 and the bomber at 2.
            if (cardIds.Length > 0)
                File.WriteAllText(file, "{\"local\":{\"Cards\":[" + string.Join(",", cardIds.Select(x => "{\"Id\":\"" + x + "\"}")) + "]}}");
            // The edited profile only needs to exist while Program.Start runs; later reads in the
            // test see the restored file.
            try
            {
                world = Program.Start();
            }
            finally
            {
                // Runs even when Program.Start throws, so a failed start cannot leave later tests
                // with the edited profile.
                File.WriteAllText(file, saved);
            }
            world.LoadLevelFromFile(Match.Level, CancellationToken.None);
            // Two ticks let the level's components start and publish their first HUD and minimap
            // lines before MyPlayer is read.
            Call("tick 2");
            player = world.LevelComponents.GetComponent<MultiplayerComponent>().MyPlayer;
        }

        /// <summary>
        /// Typed lines that turn the local character to squad TeamB's first soldier and shoot it
        /// dead; its kill cash comes.
        /// </summary>
        private void KillTheFirstSoldier()
        {
            // The order matters: 30 ticks turning right aim at the soldier, then 40 ticks with
            // Space held fire. Cash goes from 5 to 105, so one kill pays 100.
            foreach (var line in new[] { "key Right down", "tick 30", "key Right up", "key Space down", "tick 40", "key Space up" })
                Call(line);
        }

        /// <summary>
        /// Single throws when the container holds none or several cards of that type, so each test
        /// relies on its profile giving exactly one.
        /// </summary>
        private T Card<T>() where T : CardComponent
        {
            // The card container is read on every call, so the result always reflects the player's
            // current cards.
            return player.CardContainer.AllComponents.OfType<T>().Single();
        }

        /// <summary>
        /// Read fresh on every use, so asserts see cash as it stands after the last tick.
        /// </summary>
        private int Cash => player.GetComponent<CashComponent>().CashAmount;

        private CharacterComponent Soldier(string name)
        {
            // GetChildByName throws or returns null when the level has no object by that name, so
            // only names from the match level work here.
            return world.Root.GetChildByName(name).GetComponent<CharacterComponent>();
        }

        /// <summary>
        /// Defaults to squad TeamB, the enemy of the local character in these tests.
        /// </summary>
        private CharacterComponent SpawnEnemy(Vector3 position, string squad = "TeamB")
        {
            return SpawnCharacter(squad, position);
        }

        /// <summary>
        /// Cash goes from 5 to 0, so this card costs the full starting cash. The existing comment
        /// pairs 10 s with 301 ticks elsewhere, which gives 30 ticks a second plus one: 301 ticks
        /// end the run, and 450 ticks cover the 15.0 s cooldown.
        /// </summary>
        [Fact]
        public void ACardIsPaidRunsForItsDurationThenCoolsDown()
        {
            StartMatch("5");
            var card = Card<MissileStrikeCardComponent>();

            Call("call CardClick 0");
            Assert.Equal(CardComponent.ExecutionState.Executing, card.State);
            Assert.Equal(0, Cash);
            Assert.Contains("ui: UPDATE_CARD {\"index\":0,\"state\":\"Executing\",\"cooldown\":null}", log);

            Call("tick 301");
            Assert.Equal(CardComponent.ExecutionState.CoolingDown, card.State);
            Assert.Contains("ui: UPDATE_CARD {\"index\":0,\"state\":\"CoolingDown\",\"cooldown\":15.0}", log);
            // A click while cooling down is ignored rather than queued, which the unchanged state
            // shows.
            Call("call CardClick 0");
            Assert.Equal(CardComponent.ExecutionState.CoolingDown, card.State);

            // The cooldown ends with no cash left to pay it again.
            Call("tick 450");
            // NotReady, not Available: cash stays at 0, below the price, so the card cannot be
            // paid again.
            Assert.Equal(CardComponent.ExecutionState.NotReady, card.State);
        }

        /// <summary>
        /// The shipped profile's bomber costs more than the starting 5, so the press and release
        /// are refused with an error, and cash is unchanged.
        /// </summary>
        [Fact]
        public void ACardShortOfCashWaitsUntilTheCashComes()
        {
            StartMatch();
            var card = Card<BomberCardComponent>();
            Assert.Equal(CardComponent.ExecutionState.NotReady, card.State);

            Call("call CardPress 2");
            Call("call CardRelease 2");
            Assert.Contains("ui: UPDATE_CARD_ERROR {\"message\":\"Not enough money to use card.\"}", log);
            Assert.Equal(5, Cash);

            KillTheFirstSoldier();
            Assert.Equal(105, Cash);
            // The kill cash alone moves the card from NotReady to Available and sends a HUD update
            // for slot 2, with no click needed.
            Assert.Equal(CardComponent.ExecutionState.Available, card.State);
            Assert.Contains("ui: UPDATE_CARD {\"index\":2,\"state\":\"Available\",\"cooldown\":null}", log);
        }

        /// <summary>
        /// The two fields are set directly, before the clicks, to force both refusals. One error
        /// line carries the instance-limit text and the other an empty message; neither card leaves
        /// Available, and cash stays at 5 because a refused card is never charged.
        /// </summary>
        [Fact]
        public void ACardAtItsInstanceLimitOrBlockedByAnExclusiveCardIsRefused()
        {
            StartMatch("5", "6");
            var missile = Card<MissileStrikeCardComponent>();
            var turret = Card<TurretCardComponent>();

            missile.UsingExclusiveCard = true;
            turret.MaxExecutingInstancePerTeamCount = 0;
            Call("call CardClick 0");
            Call("call CardClick 1");

            Assert.Contains("ui: UPDATE_CARD_ERROR {\"message\":\"Cannot start, maximum per team instance reached.\"}", log);
            Assert.Contains("ui: UPDATE_CARD_ERROR {\"message\":\"\"}", log);
            Assert.Equal(CardComponent.ExecutionState.Available, missile.State);
            Assert.Equal(CardComponent.ExecutionState.Available, turret.State);
            Assert.Equal(5, Cash);
        }

        /// <summary>
        /// The hit flag turns true only when damage to either soldier is inflicted by the local
        /// player, which covers the helicopter's fire.
        /// </summary>
        [Fact]
        public void AirSupportHelicopterOrbitsTheChosenPointShootsEnemiesAndLeaves()
        {
            StartMatch();
            var hit = false;
            foreach (var soldier in new[] { "Soldier1", "Soldier2" })
                Soldier(soldier).GetComponent<HealthComponent>().DamageReceivedEvent += (s, e) => hit |= e.Damage.Inflictor == player;
            var card = Card<AirSupportCardComponent>();

            Call("call CardClick 1");
            // Clicking the card opens a coordinate request instead of running the card; payment
            // and Executing wait for SetAirSupportCoordinate.
            Assert.Contains("ui: REQUEST_AIR_SUPPORT_COORDINATE {\"Param1\":256.0}", log);
            // The code takes any point, even one off the map.
            Assert.Equal("result: true", Call("call IsAirSupportCoordinateValid 9000 -9000").Trim());
            // Pixel (256, 256) is the middle of the 512 by 512 map, which is world origin, hence
            // the later distance check from Vector3.Zero.
            Call("call SetAirSupportCoordinate true 256 256");
            Assert.Equal(CardComponent.ExecutionState.Executing, card.State);
            Assert.Equal(0, Cash);
            var helicopter = world.Root.GetChildByName("AirSupportCardHelicopter", false);
            // The helicopter appears at the nearest spawn point, at height 20, before it climbs to
            // the patrol height of 45.
            Assert.Equal(new Vector3(-45, 20, 45), helicopter.WorldPosition);
            // The card's burst time reaches the gun.
            Assert.Equal(Time.FromSeconds(2), helicopter.GetComponent<AirSupportHelicopterGunningComponent>().BurstTime);

            // After 300 ticks the helicopter is orbiting, and by then it has hit at least one
            // soldier.
            Call("tick 300");
            // On the 50 m circle around the chosen point, at the patrol height.
            Assert.InRange(helicopter.WorldPosition.Distance2D(Vector3.Zero), 49f, 51f);
            Assert.Equal(45f, helicopter.WorldPosition.Y, 2);
            Assert.True(hit);

            // Another 900 ticks outlast the card; the helicopter is removed and the card cools
            // down.
            Call("tick 900");
            Assert.True(helicopter.IsDestroyed);
            Assert.Equal(CardComponent.ExecutionState.CoolingDown, card.State);
        }

        /// <summary>
        /// Answering false closes the picker and returns the card to Available with cash still at
        /// 5.
        /// </summary>
        [Fact]
        public void DecliningTheAirSupportPointCancelsTheCardUnpaid()
        {
            StartMatch("3");
            var card = Card<AirSupportCardComponent>();

            Call("call CardClick 0");
            Call("call SetAirSupportCoordinate false 0 0");

            Assert.Contains("ui: REQUEST_CLOSE_AIR_SUPPORT_COORDINATE", log);
            Assert.Equal(CardComponent.ExecutionState.Available, card.State);
            Assert.Equal(5, Cash);
            // The coordinate function exists only while a request is open, so a second answer
            // fails with a "No native function" line.
            Assert.Contains("No native function 'SetAirSupportCoordinate'", Call("call SetAirSupportCoordinate true 0 0"));
        }

        /// <summary>
        /// With the wall in line of sight, the helicopter comes from the spawn point at (50, 20,
        /// -50), not from (-45, 20, 45) as in the open-air test.
        /// </summary>
        [Fact]
        public void TheHelicopterComesFromTheNearestClearSpawnPointAndItsLossCoolsTheCardDown()
        {
            StartMatch("3");
            var card = Card<AirSupportCardComponent>();
            // A wall between the nearest spawn point and the point asked for.
            var wall = world.Root.AddGameObject("Wall");
            wall.WorldPosition = new Vector3(-20, 40, 20);
            wall.AddComponent<PhysicsObjectComponent>().HalfExtents = new Vector3(5, 10, 5);
            // One tick lets the wall's physics body register before the spawn point is chosen.
            Call("tick 1");

            Call("call CardClick 0");
            Call("call SetAirSupportCoordinate true 256 256");
            var helicopter = world.Root.GetChildByName("AirSupportCardHelicopter", false);
            Assert.Equal(new Vector3(50, 20, -50), helicopter.WorldPosition);

            var enemy = SpawnEnemy(new Vector3(3, 0, 0));
            // The 1000 bullet damage comes from an enemy player. The card goes to CoolingDown at
            // once, but the helicopter object lingers until after the 100 ticks below.
            helicopter.GetComponent<HealthComponent>().ApplyDamage(new Damage(enemy.Player, null, 1000, Damage.Type.Bullet, helicopter.WorldPosition, Vector3.Up, BodyPart.Body, -1));
            Assert.Equal(CardComponent.ExecutionState.CoolingDown, card.State);
            Assert.Contains("info: sound: HelicopterExplosion on AirSupportCardHelicopter", log);
            Call("tick 100");
            Assert.True(helicopter.IsDestroyed);
        }

        /// <summary>
        /// The kill first raises cash to 105; the raid costs 6, which leaves 99.
        /// </summary>
        [Fact]
        public void ABomberRaidFliesThePathTheCacheTracksAndTheCardCoolsDownWhenItLeaves()
        {
            StartMatch("4");
            KillTheFirstSoldier();
            var card = Card<BomberCardComponent>();
            var cache = world.LevelComponents.GetComponent<BomberCacheComponent>();

            Call("call CardClick 0");
            Assert.Contains("ui: REQUEST_BOMBER_RAID {\"Param1\":102.4,\"Param2\":204.8}", log);
            Assert.Contains("info: sound: Announcer/OpeningBomberMap_A on LevelComponents", log);
            // 200 to 330 pixels is about 25 m across the player's spawn point.
            Assert.Equal("result: true", Call("call IsBomberRaidCoordinateValid 200 256 330 256").Trim());
            Call("call SetBomberRaidCoordinate true 200 256 330 256");
            Assert.Equal(CardComponent.ExecutionState.Executing, card.State);
            Assert.Equal(99, Cash);

            // The bomber is spawned and tracked by the level's bomber cache; it flies at height
            // 60.
            Call("tick 2");
            var bomber = cache.Bombers.Single().Bomber;
            Assert.Equal(60f, bomber.GameObject.WorldPosition.Y);
            // Within 60 ticks the bomber passes over, leaves the cache and is destroyed, and that
            // departure, not the bombs, starts the cooldown.
            Call("tick 60");
            Assert.Contains("info: sound: BomberOverHead on Bomber", log);
            Assert.Empty(cache.Bombers);
            Assert.True(bomber.GameObject.IsDestroyed);
            Assert.Equal(CardComponent.ExecutionState.CoolingDown, card.State);
            // Bombs still explode after the bomber is gone, within the next 120 ticks.
            Call("tick 120");
            Assert.Contains(log, x => x.EndsWith("vfx: explosion Bomb"));
        }

        /// <summary>
        /// A path only 10 pixels long fails the validity check. Submitting it anyway gives the "not
        /// available" error and closes the picker, with no charge, so cash stays at 105.
        /// </summary>
        [Fact]
        public void ABomberPathOutOfRangeIsRefusedUnpaid()
        {
            StartMatch("4");
            KillTheFirstSoldier();
            var card = Card<BomberCardComponent>();

            Call("call CardClick 0");
            Assert.Equal("result: false", Call("call IsBomberRaidCoordinateValid 250 256 260 256").Trim());
            Call("call SetBomberRaidCoordinate true 250 256 260 256");

            Assert.Contains("ui: UPDATE_CARD_ERROR {\"message\":\"Card is currently not available.\"}", log);
            Assert.Contains("ui: CLOSE_BOMBER_RAID_REQUEST", log);
            Assert.Equal(CardComponent.ExecutionState.Available, card.State);
            Assert.Equal(105, Cash);
        }

        [Fact]
        public void TheGrenadeCardThrowsAFragGrenadeOnTheButtonsRelease()
        {
            // While the card is idle, its grenade object hangs under the local character.
            StartMatch();
            var card = Card<GrenadeCardComponent>();
            var character = player.CurrentCharacter;
            Assert.Same(character.GameObject, card.Grenade.GameObject.Parent);
            var enemy = Soldier("Soldier1");
            foreach (var line in new[] { "key Right down", "tick 30", "key Right up" })
                Call(line);
            // A press on an empty HUD slot (three cards, slot 3) leaves the buttons usable.
            Call("call CardPress 3");
            Call("call CardRelease 3");

            // The grenade is prepared on press and thrown on release, with Executing in between.
            Call("call CardPress 0");
            Assert.Equal(CardComponent.ExecutionState.Executing, card.State);
            // While the grenade is in hand the gun does not fire.
            var shots = character.CurrentWeapon.ShotCount;
            Call("key Space down");
            Call("tick 5");
            Call("key Space up");
            Assert.Equal(shots, character.CurrentWeapon.ShotCount);
            Assert.Same(character.GameObject, card.Grenade.GameObject.Parent);

            // Release throws it: the grenade is reparented to the world root and the card starts
            // cooling down. Cash goes from 5 to 3, so it costs 2.
            Call("call CardRelease 0");
            Call("tick 2");
            Assert.Same(world.Root, card.Grenade.GameObject.Parent);
            Assert.Equal(CardComponent.ExecutionState.CoolingDown, card.State);
            Assert.Equal(3, Cash);

            // The grenade explodes within 90 ticks, hurting Soldier1, and returns under the
            // character for the next throw.
            Call("tick 90");
            Assert.True(enemy.HealthAmount < 100);
            Assert.Contains(log, x => x.StartsWith("info: [HealthComponent] render: hit Soldier1 Body"));
            Assert.Same(character.GameObject, card.Grenade.GameObject.Parent);
            // On cooldown the card is unavailable: a press throws nothing and costs nothing.
            Call("call CardPress 0");
            Call("call CardRelease 0");
            Assert.Equal(CardComponent.ExecutionState.CoolingDown, card.State);
            Assert.Equal(3, Cash);
            // 60 more ticks end the cooldown.
            Call("tick 60");
            Assert.Equal(CardComponent.ExecutionState.Available, card.State);
        }

        [Fact]
        public void TheRadarSweepShowsEachEnemyOnceASweepUntilTheCardEnds()
        {
            // The log is cleared so that the two announcer lines are counted from the click alone.
            StartMatch("2");
            log.Clear();
            // A marker from a sweep has a null rotation; the Advanced Radar test checks instead
            // for markers that carry one.
            Func<string, bool> shown = x => x.StartsWith("ui: UPDATE_MINIMAP_ENEMY {\"id\":" + Soldier("Soldier1").CharacterID + ",") && x.EndsWith("\"rotation\":null,\"kill\":false}");

            Call("call CardClick 0");
            Assert.Equal(2, log.Count(x => x == "info: sound: Announcer/RadarOwnTeam_A on LevelComponents"));
            // The soldiers' shots show Soldier1 too, until the character has half its health and they hold their fire.
            Call("tick 30");
            log.Clear();
            // The next sweep starts after the 2 s interval; the line reaches the map's middle 0.5 s in.
            Call("tick 50");
            Assert.Single(log, x => shown(x));

            // After 240 more ticks the card has ended, so a further 60 ticks bring no sweep and no
            // marker.
            Call("tick 240");
            log.Clear();
            Call("tick 60");
            Assert.DoesNotContain(log, x => shown(x));
        }

        [Fact]
        public void TurretSwitchMercAndDummyCardsRunAsCards()
        {
            // Three cards cost 5 in all, since cash ends at 0; the three clicks pay for them in
            // order.
            StartMatch("6", "7", "8");

            Call("call CardClick 0");
            Call("call CardClick 1");
            Call("call CardClick 2");

            Assert.All(player.CardContainer.AllComponents.OfType<CardComponent>(), x => Assert.Equal(CardComponent.ExecutionState.Executing, x.State));
            Assert.Equal(0, Cash);

            // Each ends after its 10 s and cools down (the dummy has no cooldown).
            Call("tick 301");
            Assert.Equal(new[] { CardComponent.ExecutionState.CoolingDown, CardComponent.ExecutionState.CoolingDown }, new[] { Card<TurretCardComponent>().State, Card<SwitchMercCardComponent>().State });
            // The dummy is only required to leave Executing; whether it returns to Available or
            // NotReady is not checked.
            Assert.NotEqual(CardComponent.ExecutionState.Executing, Card<DummyCardComponent>().State);
        }

        [Fact]
        public void AdvancedRadarShowsEveryEnemyWithItsHeadingForItsDuration()
        {
            StartMatch();
            var enemy = SpawnEnemy(new Vector3(10, 0, 10));
            // The enhancement is loaded straight onto the character and started with an empty
            // request, bypassing the card and its payment.
            var radar = player.CurrentCharacter.GameObject.AddGameObjectFromFile(Cards.AdvancedRadar).GetComponent<AdvancedRadarEnhancementComponent>();
            Call("tick 1");
            Func<string, bool> shownWithHeading = x => x.StartsWith("ui: UPDATE_MINIMAP_ENEMY {\"id\":" + enemy.CharacterID + ",") && !x.Contains("\"rotation\":null");

            radar.StartAbility(new CharacterEnhancement.AbilityRequestData());
            Assert.Contains("info: sound: Announcer/AdvancedRadarOwnTeam_A on LevelComponents", log);
            Call("tick 2");
            Assert.Contains(log, x => shownWithHeading(x));

            // 300 ticks end the ability; after 5 more ticks no marker with a heading for the enemy
            // appears.
            Call("tick 300");
            Assert.False(radar.IsInUse());
            log.Clear();
            Call("tick 5");
            Assert.DoesNotContain(log, x => shownWithHeading(x));
        }

        /// <summary>
        /// The turret is placed by the level, not by a card, and is registered in the level's
        /// turret cache at start.
        /// </summary>
        [Fact]
        public void TheLevelsTurretShowsOnTheMinimapUntilItIsShotDown()
        {
            StartMatch();
            var cache = world.LevelComponents.GetComponent<TurretCacheComponent>();
            var turret = cache.Turrets.Single().Turret;
            TurretComponent destroyed = null;
            cache.TurretDestroyedEvent += (s, e) => destroyed = e;
            // Pixel (256, 128) is where the turret is drawn on the 512-pixel map.
            Assert.Contains("ui: UPDATE_MINIMAP_TURRET {\"id\":" + turret.TurretID + ",\"posX\":256.0,\"posY\":128.0,\"rotation\":0.0,\"kill\":false}", log);

            Call("key Space down");
            Call("tick 40");
            Call("key Space up");
            // The destroyed event carries the same turret instance, and the cache drops it.
            Assert.Same(turret, destroyed);
            Assert.Empty(cache.Turrets);
            // The final line for a destroyed turret has zeroed coordinates and kill set to true.
            Assert.Contains("ui: UPDATE_MINIMAP_TURRET {\"id\":" + turret.TurretID + ",\"posX\":0.0,\"posY\":0.0,\"rotation\":0.0,\"kill\":true}", log);
        }

        [Fact]
        public void TheMinimapShowsAlliesAndEnemiesThatFire()
        {
            StartMatch();
            // The enemy fade and life times, both 1.0 s, govern how long a firing enemy stays on
            // the minimap.
            Assert.Contains(log, x => x.StartsWith("ui: INIT_MINIMAP {\"mapWidth\":512.0,\"mapHeight\":512.0,\"miniMapImageFile\":\"Levels/Match/Minimap.png\",\"enemyFadeTime\":1.0,\"enemyLifeTime\":1.0,"));
            Assert.Contains("ui: UPDATE_MINIMAP_ALLY {\"id\":" + Soldier("Ally1").CharacterID + ",\"posX\":204.8,\"posY\":296.96,\"rotation\":0.0,\"kill\":false}", log);
            Func<string, bool> soldierShown = x => x.StartsWith("ui: UPDATE_MINIMAP_ENEMY {\"id\":" + Soldier("Soldier1").CharacterID + ",") && x.EndsWith("\"rotation\":null,\"kill\":false}");

            // Squad TeamB's soldiers fire at the local character until it has half its health left.
            Call("tick 20");
            // The soldiers' shots put Soldier1 on the minimap with no heading.
            Assert.Contains(log, x => soldierShown(x));
            Assert.True(player.CurrentCharacter.HealthAmount <= 50);
            log.Clear();
            // 30 ticks without fire pass the 1.0 s life time, and no new marker is sent.
            Call("tick 30");
            Assert.DoesNotContain(log, x => soldierShown(x));
        }

        /// <summary>
        /// While the helicopter flies, a spawn point under it is weighted -10 for the enemy squad
        /// TeamB and 0 for the local squad TeamA.
        /// </summary>
        [Fact]
        public void TheHelicoptersPenaltyAreaLowersEnemySpawnPointsUnderItWhileItFlies()
        {
            StartMatch("3");
            var spawning = world.LevelComponents.GetComponent<TeamDeathMatchSpawningComponent>();
            var under = world.Root.GetChildByName("HelicopterSpawnPoint1").GetComponent<SpawnPointComponent>();

            Call("call CardClick 0");
            Call("call SetAirSupportCoordinate true 256 256");
            Assert.Equal(-10f, spawning.GetSpawnPointWeight(under, "TeamB"));
            Assert.Equal(0f, spawning.GetSpawnPointWeight(under, "TeamA"));

            var helicopter = world.Root.GetChildByName("AirSupportCardHelicopter", false);
            // Unowned explosion damage destroys the helicopter. Moving the spawn point to the
            // wreck's position after 100 ticks then shows the area is gone, with the weight back
            // to 0.
            helicopter.GetComponent<HealthComponent>().ApplyDamage(new Damage(null, null, 1000, Damage.Type.Explosion, Vector3.Zero, Vector3.Up, BodyPart.Body, -1));
            Call("tick 100");
            under.GameObject.WorldPosition = helicopter.WorldPosition;
            Assert.Equal(0f, spawning.GetSpawnPointWeight(under, "TeamB"));
        }
    }
}
