/*
 * Plays the zone control, uphold and survival levels in two ways: by typed key and call lines that
 * drive the local player through the level's layout, or by moving characters and applying lethal
 * damage directly. Each test either loads a level through Load or starts the menu and calls
 * StartMatch or StartPVE, then takes MyPlayer from the level's multiplayer component. Assertions
 * read component state, event arguments caught by handlers, and log lines for sounds, materials,
 * animations and UI events. Tick counts are frames, and the tests' own comments treat 30 of them
 * as a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Game.Host;
using Game.TeamGame;
using Ixtarex.Engine;
using Ixtarex.Util;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The match modes in the start's match levels: zone control, uphold and survival.
    /// </summary>
    public class MatchModesTests : StartedWorldTest
    {
        /// <summary>
        /// Set by Load, or by the tests that start a match through a call line. It stays null until
        /// then.
        /// </summary>
        private PlayerComponent player;

        private void Load(string level)
        {
            // Starts the world straight in the given level and takes the local player from its
            // multiplayer component. Tests that go through the menu set player themselves after a
            // few ticks.
            Start(level);
            player = world.LevelComponents.GetComponent<MultiplayerComponent>().MyPlayer;
        }

        /// <summary>
        /// Read on each use, so after a respawn it gives the player's current character.
        /// </summary>
        private CharacterComponent Character => player.CurrentCharacter;

        private ControlPointCaptureZoneComponent Zone(string letter)
        {
            // Zones are found through the game objects named ZoneA, ZoneB and ZoneC under the
            // root.
            return world.Root.GetChildByName("Zone" + letter).GetComponent<ControlPointCaptureZoneComponent>();
        }

        private static void Kill(CharacterComponent victim, PlayerComponent killer, BodyPart bodyPart = BodyPart.Body)
        {
            // 1000 bullet damage far exceeds the 100 health characters are shown to respawn with,
            // so one call kills. The killer is passed as inflictor so that rewards and stats go to
            // that player.
            victim.Health.ApplyDamage(new Damage(killer, null, 1000, Damage.Type.Bullet, Vector3.Zero, Vector3.Front, bodyPart, -1));
        }

        [Fact]
        public void ZoneIsCapturedOverTimeThenAnimatedAndToldToTheHud()
        {
            Start();
            // ZoneControl_1 is the map StartMatch loads. Five ticks pass before MyPlayer is read.
            Call("call StartMatch op_depot_pvp ZoneControl_1");
            Tick(5);
            player = world.LevelComponents.GetComponent<MultiplayerComponent>().MyPlayer;
            ZoneCapturedEventArgs captured = null;
            // captured stays null until the zone raises ZoneCaptured. This lets the test show that
            // 60 frames of walking into the zone have not yet captured it.
            world.AddHandler(CaptureZoneComponent.ZoneCaptured, (object s, ZoneCapturedEventArgs e) => captured = e);
            // Zone A's edge is 3 m ahead: one second of walking crosses it.
            Call("key W down");
            Tick(30);
            Call("key W up");
            Tick(30);
            // TeamA is capturing, but the zone has no controlling team yet.
            Assert.Equal(Team.TeamA, Zone("A").CapturingTeam);
            Assert.Equal(Team.TeamUnassigned, Zone("A").ControllingTeam);
            Assert.Null(captured);

            // 140 more frames complete the capture. The handler then holds the zone and its
            // capturers, the terminal and floor materials change tint, the terminal animation and
            // vfx play, and the HUD shows the message.
            Tick(140);
            Assert.Equal(Team.TeamA, Zone("A").ControllingTeam);
            Assert.Same(Zone("A"), captured.Zone);
            Assert.Contains(player, captured.Capturers);
            Assert.Contains("info: material: terminal01_baseaura MainTint=rgba(0, 3, 7, 2)", log);
            Assert.Contains("info: [EmbeddedAnimatorComponent] animation: terminal_activation clip terminal_idle_inactive_to_idle_active", log);
            Assert.Contains("info: material: zone_floor MainTint=rgba(0.1, 0.55, 0.85, 0.5)", log);
            Assert.Contains("info: vfx: ZoneCaptured", log);
            Assert.Contains("ui: DISPLAY_OBJECTIVE {\"message\":\"HUD.TeamCapturedZone\"}", log);
            // The match tracks the zone just captured as its current capture zone.
            Assert.Same(Zone("A"), ((ControlPointMatchComponent)world.GetGameplay().CurrentMatch).CurrentCaptureZone);
        }

        [Fact]
        public void ContestedZoneStopsAndEmptyZoneLosesProgress()
        {
            Load(MatchModes.ZoneControlLevel);
            // Teleporting into zone C and waiting 30 frames starts TeamA's capture before the
            // enemy arrives.
            Character.GameObject.WorldPosition = Zone("C").GameObject.WorldPosition;
            Tick(30);
            var enemy = SpawnCharacter("TeamB", Zone("C").GameObject.WorldPosition + new Vector3(1, 0, 0));
            // The progress read one frame after the enemy spawns is the value that must not change
            // while the zone is contested.
            Tick(1);
            var progress = Zone("C").CapturedTime;
            Assert.True(progress > Time.Zero);
            Tick(30);
            Assert.True(Zone("C").Contested);
            Assert.Equal(progress, Zone("C").CapturedTime);

            // With the enemy dead and the player moved to the origin, one frame empties the zone.
            // Its progress drops to zero and its capturing team is cleared.
            Kill(enemy, player);
            Character.GameObject.WorldPosition = Vector3.Zero;
            Tick(1);
            Assert.Equal(Time.Zero, Zone("C").CapturedTime);
            Assert.Equal(Team.TeamUnassigned, Zone("C").CapturingTeam);
        }

        [Fact]
        public void TheSoldierInZoneBHoldsItUntilKilledThenThePlayerCapturesAndDefendsIt()
        {
            Start();
            Call("call StartMatch op_depot_pvp ZoneControl_1");
            Tick(5);
            player = world.LevelComponents.GetComponent<MultiplayerComponent>().MyPlayer;
            // Zone B lies 6 m behind the spawn point, around the low wall where soldier 1 takes
            // cover and starts capturing it for squad TeamB.
            foreach (var line in new[] { "key Right down", "tick 30", "key Right up", "key W down", "tick 30", "key W up" })
                Call(line);
            // Taken after the walk. 30 more frames with soldier 1 in the zone leave the progress
            // unchanged, because the zone is contested.
            var progress = Zone("B").CapturedTime;
            Tick(30);
            Assert.True(Zone("B").Contested);
            Assert.Equal(Team.TeamB, Zone("B").CapturingTeam);
            Assert.Equal(progress, Zone("B").CapturedTime);

            // Stepping back, aiming down then up, and holding fire kills the soldier inside the
            // zone. That makes it a zone kill worth 1 elixir and 150 score, counted in
            // NbZoneKills.
            foreach (var line in new[] { "key S down", "tick 30", "key S up", "key Down down", "tick", "key Down up", "key Space down", "tick 10", "key Up down", "tick", "key Up up", "tick 20", "key Space up" })
                Call(line);
            Assert.Contains("ui: MATCH_REWARD {\"name\":\"ZoneKill\",\"elixir\":1.0,\"score\":150}", log);
            Assert.Equal(1, ((PlayerZoneControlMatchStatsComponent)player.PlayerMatchStats).NbZoneKills);

            // The soldier comes back from its spawn point in zone B to its cover and holds the zone;
            // killed again (then a reload), it leaves time for the capture.
            foreach (var line in new[] { "key W down", "tick 30", "key W up", "tick 90" })
                Call(line);
            // The soldier is back in its cover, so the zone is contested again.
            Assert.True(Zone("B").Contested);
            // 40 frames of fire kill it again, R reloads, and 150 frames let TeamA finish the
            // capture. The capture pays 3 elixir and 200 score and plays the zone B announcer
            // line.
            foreach (var line in new[] { "key Space down", "tick 40", "key Space up", "key R down", "tick", "key R up", "tick 150" })
                Call(line);
            Assert.Equal(Team.TeamA, Zone("B").ControllingTeam);
            Assert.Contains("ui: MATCH_REWARD {\"name\":\"Capture\",\"elixir\":3.0,\"score\":200}", log);
            Assert.Contains("info: sound: VO_ZoneBCapturedTeamA on LevelComponents", log);

            // Back once more in the zone that TeamA now holds, its death is a defence.
            Assert.True(Zone("B").Contested);
            // Killing the returning soldier in the zone TeamA now holds counts as a defence and
            // raises the Defense match event.
            foreach (var line in new[] { "key Space down", "tick 40", "key Space up" })
                Call(line);
            Assert.Contains("ui: MATCH_EVENT {\"name\":\"Defense\"}", log);
            Assert.Equal(1, ((PlayerZoneControlMatchStatsComponent)player.PlayerMatchStats).nbDefense);
        }

        [Fact]
        public void ZoneRangeIsUprightCylinderAndLockedZoneDoesNotCapture()
        {
            Load(MatchModes.ZoneControlLevel);
            var zone = Zone("C");
            // 2.9 across and 1.5 up is inside the 3 m radius and the height band.
            Assert.True(zone.IsInsideZone(zone.GameObject.WorldPosition + new Vector3(2.9f, 1.5f, 0)));
            // Straight up 2.5 m is outside the height band, even above the zone's centre.
            Assert.False(zone.IsInsideZone(zone.GameObject.WorldPosition + new Vector3(0, 2.5f, 0)));

            // Locking the zone sets the terminal aura's locked tint at once, and 200 frames
            // standing inside give no team control.
            zone.IsZoneLocked = true;
            Assert.Contains("info: material: terminal01_baseaura MainTint=rgba(1, 1, 1, 1.5)", log);
            Character.GameObject.WorldPosition = zone.GameObject.WorldPosition;
            Tick(200);
            Assert.Equal(Team.TeamUnassigned, zone.ControllingTeam);
        }

        [Fact]
        public void CaptureZoneKillAndDefenseGiveElixirScoreAndAnnouncerLines()
        {
            Load(MatchModes.ZoneControlLevel);
            // Elixir gains are collected from the reward manager's event, so their subclass tells
            // which action paid.
            var stats = (PlayerZoneControlMatchStatsComponent)player.PlayerMatchStats;
            var elixir = new List<ElixirGainedEventArgs>();
            player.GetComponent<PlayerMatchEventRewardManager>().ElixirGainedEvent += (s, e) => elixir.Add(e);
            var cash = player.GetComponent<CashComponent>();
            Character.GameObject.WorldPosition = Zone("A").GameObject.WorldPosition;
            // 160 frames inside zone A complete the capture.
            Tick(160);
            // The match's starting 5 and the capture's 3.
            Assert.Equal(8, cash.CashAmount);
            Assert.Equal(1, stats.NbCaptures);
            Assert.IsType<ElixirGainedByCaptureEventArgs>(elixir.Single());
            Assert.Contains("ui: MATCH_REWARD {\"name\":\"Capture\",\"elixir\":3.0,\"score\":200}", log);
            Assert.Contains("info: sound: VO_ZoneACapturingTeamA on LevelComponents", log);
            Assert.Contains("info: sound: VO_ZoneACapturedTeamA on LevelComponents", log);

            // An enemy killed 1 m from the centre of the zone TeamA controls counts as both a zone
            // kill and a defence. It pays kill elixir and raises no plain Kill event.
            var enemy = SpawnCharacter("TeamB", Zone("A").GameObject.WorldPosition + new Vector3(1, 0, 0));
            Kill(enemy, player);
            Assert.Equal(1, stats.NbZoneKills);
            Assert.Equal(1, stats.nbDefense);
            Assert.IsType<ElixirGainedByKillEventArgs>(elixir.Last());
            Assert.Contains("ui: MATCH_REWARD {\"name\":\"ZoneKill\",\"elixir\":1.0,\"score\":150}", log);
            Assert.DoesNotContain("ui: MATCH_EVENT {\"name\":\"Kill\"}", log);
            // Takedown 100, zone kill 50, capture 200, the ZoneCapture medal 100 and 10 a second in the zone.
            Assert.Equal(450 + 10 * (int)stats.TotalTimeInZone, stats.Score);
        }

        [Fact]
        public void KillOutsideZonesIsPlainKillAndTeammateKillIsNone()
        {
            Load(MatchModes.ZoneControlLevel);
            // 3 m along X from the origin lies outside the zones, so this is a plain kill paying
            // 100 elixir and 100 score, with no zone kill.
            var enemy = SpawnCharacter("TeamB", new Vector3(3, 0, 0));
            Kill(enemy, player);
            Assert.Contains("ui: MATCH_EVENT {\"name\":\"Kill\"}", log);
            Assert.Contains("ui: MATCH_REWARD {\"name\":\"Kill\",\"elixir\":100.0,\"score\":100}", log);
            Assert.Equal(0, ((PlayerZoneControlMatchStatsComponent)player.PlayerMatchStats).NbZoneKills);

            // Clearing the log lets the next assert see only what the teammate kill writes: no
            // MATCH_ UI event. NbKills stays 1, so the teammate kill is not counted either.
            log.Clear();
            Kill(SpawnCharacter("TeamA", new Vector3(-3, 0, 0)), player);
            Assert.DoesNotContain(log, x => x.StartsWith("ui: MATCH_"));
            Assert.Equal(1, player.PlayerMatchStats.NbKills);
        }

        /// <summary>
        /// The README's keys: the local player turns to squad TeamB's first soldier, in cover behind
        /// the low wall, and shoots it with a body shot then head shots until it dies.
        /// </summary>
        private void KillTheFirstSoldierWithKeys()
        {
            // Walks forward and back for the same 4 frames, then turns Right for 30 frames toward
            // the soldier. Down and Up aim the burst while Space holds fire for 30 frames.
            foreach (var line in new[] { "key W down", "tick 4", "key W up", "key S down", "tick 4", "key S up", "key Right down", "tick 30", "key Right up", "key Down down", "tick", "key Down up", "key Space down", "tick 10", "key Up down", "tick", "key Up up", "tick 20", "key Space up" })
                Call(line);
        }

        [Fact]
        public void AHeadShotKillDropsATokenThatThePlayerWalksOverAndScores()
        {
            Start();
            // Uphold_1 is loaded through the menu. The token appears only after the kill below.
            Call("call StartMatch op_depot_pvp Uphold_1");
            Tick(5);
            var match = world.LevelComponents.GetComponent<UpholdMatchComponent>();
            KillTheFirstSoldierWithKeys();
            Assert.Contains("ui: MEDAL_EARNED {\"id\":\"Headshot\",\"score\":50}", log);
            // The kill drops exactly one token, and no point is scored until someone reaches it.
            var token = world.EnumerateActiveComponents<UpholdTokenComponent>().Single();
            Assert.Equal(0, match.TeamAScore);

            // The soldier fell 5 m ahead, behind the low wall.
            Call("key W down");
            Tick(40);
            Call("key W up");
            // Walking over the token destroys it and scores one point for TeamA, shown in the
            // score render and by the EnemyTokenCaptured medal.
            Assert.True(token.GameObject.IsDestroyed);
            Assert.Equal(1, match.TeamAScore);
            Assert.Contains("info: [UpholdMatchComponent] render: uphold score TeamA 1 TeamB 0", log);
            Assert.Contains("ui: MEDAL_EARNED {\"id\":\"EnemyTokenCaptured\",\"score\":50}", log);
        }

        [Fact]
        public void EnteringTokenScoresAndOvertimeSwitchesMusic()
        {
            Load(MatchModes.UpholdLevel);
            var match = world.LevelComponents.GetComponent<UpholdMatchComponent>();
            Assert.Contains("info: sound: Music_Uphold on LevelComponents", log);
            var enemy = SpawnCharacter("TeamB", new Vector3(3, 0, 0));
            Kill(enemy, player);
            var token = world.EnumerateActiveComponents<UpholdTokenComponent>().Single();
            EnteredUpholdTokenEventArgs entered = null;
            // The handler keeps the event arguments, so the capturer can be checked against the
            // local character.
            token.EnteredUpholdTokenEvent += (s, e) => entered = e;
            Character.GameObject.WorldPosition = token.GameObject.WorldPosition;
            Tick(1);
            Assert.Same(Character, entered.Capturer);
            // The token's Spawner is the killed enemy, not the killer.
            Assert.Same(enemy, token.Spawner);
            Assert.Equal(1, match.TeamAScore);
            Assert.True(token.GameObject.IsDestroyed);

            // A duration 50 seconds past the current total time brings the low overtime music on
            // the next frame. 1600 frames later the high music plays and the battle has ended.
            match.Duration = world.TotalTime + Time.FromSeconds(50);
            Tick(1);
            Assert.Contains("info: sound: Music_Overtime_Low on LevelComponents", log);
            Tick(1600);
            Assert.Contains("info: sound: Music_Overtime_High on LevelComponents", log);
            Assert.Equal(GameMatch.State.BattleEnded, match.MatchState);
        }

        [Fact]
        public void TieAtTimeUpIsSuddenDeathAndTeammateTokenScoresNothing()
        {
            Load(MatchModes.UpholdLevel);
            var match = world.LevelComponents.GetComponent<UpholdMatchComponent>();
            // A duration of 0.01 s runs out on the first frame. With both scores at 0, the match
            // does not end but enters sudden death with the high overtime music.
            match.Duration = Time.FromSeconds(0.01);
            Tick(1);
            Assert.True(match.SuddenDeathActive);
            Assert.Equal(GameMatch.State.BattleStarted, match.MatchState);
            Assert.Contains("info: sound: Music_Overtime_High on LevelComponents", log);

            var teammate = SpawnCharacter("TeamA", new Vector3(3, 0, 0));
            // The teammate is killed by a TeamB character 20 m away, so its token lies at 3 m,
            // where the local character then steps.
            Kill(teammate, SpawnCharacter("TeamB", new Vector3(20, 0, 0)).Player);
            Character.GameObject.WorldPosition = new Vector3(3, 0, 0);
            Tick(1);
            // Taking a teammate's token scores nothing but earns TeamTokenCaptured worth 25, and
            // sudden death goes on.
            Assert.Equal(0, match.TeamAScore);
            Assert.Contains("ui: MEDAL_EARNED {\"id\":\"TeamTokenCaptured\",\"score\":25}", log);
            Assert.Equal(GameMatch.State.BattleStarted, match.MatchState);
        }

        [Fact]
        public void MedalTrackersTurnRelayedEventsIntoMedals()
        {
            Load(MatchModes.ZoneControlLevel);
            var medals = player.GetComponent<PlayerMedalEventDispatcherComponent>();
            // A body-shot kill earns no medal, while the head-shot kill earns Headshot.
            Kill(SpawnCharacter("TeamB", new Vector3(3, 0, 0)), player);
            Assert.Empty(medals.EarnedMedals);
            Kill(SpawnCharacter("TeamB", new Vector3(-3, 0, 0)), player, BodyPart.Head);
            Assert.Equal(new[] { "Headshot" }, medals.EarnedMedals.Select(x => x.Id));

            Character.GameObject.WorldPosition = Zone("A").GameObject.WorldPosition;
            Tick(160);
            Assert.Equal(new[] { "Headshot", "ZoneCapture" }, medals.EarnedMedals.Select(x => x.Id));
            var stats = (PlayerZoneControlMatchStatsComponent)player.PlayerMatchStats;
            // Two kills at 100 each, the Headshot medal 50, the ZoneCapture medal 100, the capture
            // 200, and 10 for each second spent in the zone.
            Assert.Equal(2 * 100 + 50 + 100 + 200 + 10 * (int)stats.TotalTimeInZone, stats.Score);
        }

        [Fact]
        public void SurvivalWavesSpawnFromSheetsAndTwoGrenadesOnTheFirstStartTheNext()
        {
            Start();
            // After StartPVE at difficulty 2, the wave system reports 2 rounds, the match the same
            // maximum, and the grunt template is preloaded.
            Call("call StartPVE op_depot_pve 2");
            Tick(2);
            player = world.LevelComponents.GetComponent<MultiplayerComponent>().MyPlayer;
            var waves = world.GetGlobalComponent<WaveSystemComponent>();
            var match = world.GetGameplay().CurrentMatch as SurvivalGameMatch;
            var newWaves = new List<WaveSystemComponent.NewWaveEventArgs>();
            // New-wave arguments are kept to check which wave number starts after the first wave
            // dies.
            waves.NewWaveEvent += (s, e) => newWaves.Add(e);
            Assert.Equal(2, waves.RoundCount);
            Assert.Equal(2, match.MaxRoundCount);
            Assert.Contains(log, x => x.StartsWith("info: preload: " + MatchModes.GruntTemplate + " x"));

            Tick(60);
            var first = waves.AliveCharacters.ToList();
            Assert.NotEmpty(first);
            var north = world.Root.GetChildByName("SpawnNorth").WorldPosition;
            // Every first-wave soldier stands within 2.5 m of SpawnNorth on the ground plane,
            // beyond Z 4.
            Assert.All(first, x => Assert.True(x.GameObject.WorldPosition.Distance2D(north) < 2.5f && x.GameObject.WorldPosition.Z > 4));
            // On the ground, each running the soldiers' tree.
            Assert.All(first, x => Assert.Equal(0f, x.GameObject.WorldPosition.Y));
            Assert.All(first, x => Assert.NotNull(x.GetComponent<Ixtarex.Sequences.SequenceComponent>().LastResult));
            // First-wave weapons deal half damage, and each soldier holds a weapon other than its
            // inventory default.
            Assert.All(first, x => Assert.Equal(0.5f, x.CurrentWeapon.DamageMultiplier.BaseValue));
            Assert.All(first, x => Assert.NotEqual(x.GetComponent<CharacterWeaponInventoryComponent>().DefaultWeapon, x.CurrentWeapon));
            Assert.Equal("Alpha", first[0].SquadName);

            // Two grenades thrown straight ahead, over the wall, each land among them.
            foreach (var line in new[] { "call CardPress 0", "tick 3", "call CardRelease 0", "tick 153", "call CardPress 0", "tick 3", "call CardRelease 0", "tick 160" })
                Call(line);
            // One Kill event per first-wave soldier shows the two grenades killed them all. The
            // next wave's weapons then deal 0.75 damage.
            Assert.Equal(first.Count, log.Count(x => x == "ui: MATCH_EVENT {\"name\":\"Kill\"}"));
            Assert.Equal(1, newWaves[0].Wave);
            Assert.NotEmpty(waves.AliveCharacters);
            Assert.All(waves.AliveCharacters, x => Assert.Equal(0.75f, x.CurrentWeapon.DamageMultiplier.BaseValue));
        }

        [Fact]
        public void TheLastWaveOfARoundEndsItAndTheLastRoundEndsTheMatch()
        {
            Load(MatchModes.SurvivalLevel);
            var waves = world.GetGlobalComponent<WaveSystemComponent>();
            var match = world.GetGameplay().CurrentMatch as SurvivalGameMatch;
            Tick(60);
            var first = waves.AliveCharacters.ToList();
            // Killing the whole first wave lets the second wave spawn within 60 frames.
            first.ForEach(x => Kill(x, player));
            Tick(60);
            // All the preloaded grunts are in use: the second wave recycles the dead ones.
            Assert.Contains(first, x => x.GameObject.IsDestroyed);

            // Clearing the second wave ends round 1. One frame later the round is still 1, and
            // after 200 frames round 2 has started and spawned soldiers.
            waves.AliveCharacters.ToList().ForEach(x => Kill(x, player));
            Tick(1);
            Assert.Equal(1, match.CurrentRound);
            Tick(200);
            Assert.Equal(2, match.CurrentRound);
            Assert.NotEmpty(waves.AliveCharacters);
            Tick(60);
            // Clearing round 2, the last one, ends the battle within two frames.
            waves.AliveCharacters.ToList().ForEach(x => Kill(x, player));
            Tick(2);
            Assert.Equal(GameMatch.State.BattleEnded, match.MatchState);
        }

        [Fact]
        public void SurvivalWithoutItsSheetsSpawnsNothingAndSaysWhy()
        {
            // Starts the program directly and loads the survival level without the menu, so the
            // table name can be changed before any frame runs.
            world = Program.Start();
            world.LoadLevelFromFile(MatchModes.SurvivalLevel, CancellationToken.None);
            var waves = world.GetGlobalComponent<WaveSystemComponent>();
            // A missing sheet is logged as an error and leaves zero rounds and no characters,
            // rather than throwing.
            waves.Table = "NoSuchRounds";
            Tick(60);
            Assert.Contains("error: [WaveSystemComponent] Ecxel sheet NoSuchRounds.xlsx not found", log);
            Assert.Equal(0, waves.RoundCount);
            Assert.Empty(waves.AliveCharacters);

            // The same rounds sheet, read again, names a wave type that the wave types sheet lacks.
            Database.Current.Tables["NoSuchRounds"] = new Database.Table("NoSuchRounds", new[] { "Round", "WaveType", "Difficulty", "Budget", "MaxSimultaneousBots", "Area", "WeaponHandicap", "RemainingBotsBeforeNextWave_absolute" }, new List<object[]> { new object[] { 1, "Sniper", 1, 30, 4, null, 1, 0 } });
            // The table is registered in the shared Database.Current, so the finally block removes
            // it even when an assert fails.
            try
            {
                // LoadExcelAndPreload returns false when a round's wave type, here Sniper, has no
                // row in the wave types sheet.
                Assert.False(waves.LoadExcelAndPreload());
                Assert.Contains("error: [WaveSystemComponent] Undefined wave constraints : Sniper", log);
            }
            finally
            {
                Database.Current.Tables.Remove("NoSuchRounds");
            }
        }
    }
}
