using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game.Host
{
    /// <summary>
    /// The match level of each mode, built in code as the engine would build them from their
    /// files: the match level (Match.Level) with the mode's match, its zones, tokens or waves, the
    /// local player's match events, rewards, stats and medals, and the templates the mode makes.
    /// </summary>
    public static class MatchModes
    {
        public const string ZoneControlLevel = "Levels/Match/ZoneControl.level";
        public const string UpholdLevel = "Levels/Match/Uphold.level";
        public const string SurvivalLevel = "Levels/Match/Survival.level";
        public const string UpholdTokenTemplate = "Templates/Gameplay/UpholdToken.tx";
        public const string ZonePulseVfxTemplate = "Templates/Vfx/ZonePulse.tx";
        public const string ZoneCapturedVfxTemplate = "Templates/Vfx/ZoneCaptured.tx";
        public const string CommanderTemplate = "Templates/AI/Commander.tx";
        public const string GruntTemplate = "Templates/AI/Grunt.tx";
        public const string HeavyTemplate = "Templates/AI/Heavy.tx";

        public static void Register()
        {
            World.LevelBuilders[ZoneControlLevel] = BuildZoneControl;
            World.LevelBuilders[UpholdLevel] = BuildUphold;
            World.LevelBuilders[SurvivalLevel] = BuildSurvival;
            GameObject.TemplateBuilders[UpholdTokenTemplate] = go => go.AddComponent<UpholdTokenComponent>();
            GameObject.TemplateBuilders[ZonePulseVfxTemplate] = go => go.AddComponent<VfxAnimatorComponent>();
            GameObject.TemplateBuilders[ZoneCapturedVfxTemplate] = go => go.AddComponent<VfxAnimatorComponent>();
            GameObject.TemplateBuilders[CommanderTemplate] = go => go.AddComponent<SquadComponent>();
            GameObject.TemplateBuilders[GruntTemplate] = go => BuildEnemy(go, 100f);
            GameObject.TemplateBuilders[HeavyTemplate] = go => BuildEnemy(go, 200f);
        }

        /// <summary>
        /// The match level of the mode: its match first, so that the match's other components
        /// find it, and the medals and medal events of the local player.
        /// </summary>
        private static GameObject BuildMatch(World world, MatchType matchType, GameMatch match)
        {
            world.LevelComponents.AddComponent(match);
            World.LevelBuilders[Match.Level](world);
            world.GetGameplay().CurrentMatchType = matchType;
            world.LevelComponents.AddComponent<MedalInfoComponent>();
            var player = world.LevelComponents.GetComponent<MultiplayerComponent>().MyPlayer.GameObject;
            player.AddComponent<PlayerMedalEventDispatcherComponent>();
            return player;
        }

        /// <summary>
        /// Zone control: the zones A, B and C, each a terminal with its animators, a short walk
        /// from the spawn points, the match's HUD messages and announcer lines.
        /// </summary>
        private static void BuildZoneControl(World world)
        {
            var match = new ControlPointMatchComponent { Duration = Time.FromSeconds(600) };
            var player = BuildMatch(world, MatchType.ControlPoint, match);
            player.AddComponent<PlayerZoneControlMatchEventManager>();
            player.AddComponent<PlayerZoneControlMatchEventRewardManager>();
            player.AddComponent<PlayerZoneControlMatchStatsComponent>();
            world.LevelComponents.AddComponent<ControlPointMatchMessageComponent>();
            world.LevelComponents.AddComponent<ZoneControlMatchSoundComponent>();
            var announcer = world.LevelComponents.GetComponent<AnnouncerComponent>();
            foreach (var line in typeof(AnnouncerComponent).GetProperties().Where(x => x.Name.StartsWith("Zone") || x.Name.StartsWith("Dominat")))
                line.SetValue(announcer, "VO_" + line.Name);

            // Zone A lies 6 m ahead of the first spawn point, B 6 m behind it around squad TeamB's
            // low wall, C 10 m to its side.
            // Squad TeamB's first spawn point lies in zone B behind the low wall: a soldier killed
            // there comes back to its cover and holds the zone again.
            world.Root.GetChildByName("SpawnPointB1").WorldPosition = new Vector3(0, 0, -7.5f);
            var letters = new[] { ZoneControlCaptureZoneComponent.ZoneControlLetter.A, ZoneControlCaptureZoneComponent.ZoneControlLetter.B, ZoneControlCaptureZoneComponent.ZoneControlLetter.C };
            var positions = new[] { new Vector3(0, 0, 6), new Vector3(0, 0, -6), new Vector3(10, 0, 0) };
            for (var i = 0; i < letters.Length; i++)
            {
                var zone = world.Root.AddGameObject("Zone" + letters[i]);
                zone.WorldPosition = positions[i];
                zone.AddComponent<ControlPointCaptureZoneComponent>().Letter = letters[i];
                zone.GetComponent<ControlPointCaptureZoneComponent>().Radius = 3;
                var terminal = zone.AddGameObject("terminal_activation").AddComponent<EmbeddedAnimatorComponent>();
                terminal.Clips.AddRange(new[] { new KeyValuePair<string, float>("terminal_idle_inactive", 1000), new KeyValuePair<string, float>("terminal_idle_inactive_to_idle_active", 1000), new KeyValuePair<string, float>("terminal_idle_active", 1000) });
                zone.AddGameObject("terminal01_baseaura").AddComponent<MeshComponent>();
                zone.AddGameObject("zone_floor").AddComponent<MeshComponent>();
                zone.AddComponent<CaptureZoneAnimator>();
                var animator = zone.AddComponent<ControlPointCaptureZoneAnimatorComponent>();
                animator.PulseVfxTemplate = ZonePulseVfxTemplate;
                animator.ZoneCapturedVfxTemplate = ZoneCapturedVfxTemplate;
            }
        }

        /// <summary>
        /// Uphold: the match drops a token at each death; its music turns to overtime at the end.
        /// </summary>
        private static void BuildUphold(World world)
        {
            var match = new UpholdMatchComponent { Duration = Time.FromSeconds(300), ScoreLimit = 10, TokenTemplate = UpholdTokenTemplate };
            var player = BuildMatch(world, MatchType.Uphold, match);
            var music = world.LevelComponents.AddComponent<UpholdMusicManagerComponent>();
            music.MatchMusic = "Music_Uphold";
            music.OvertimeLowMusic = "Music_Overtime_Low";
            music.OvertimeHighMusic = "Music_Overtime_High";
            player.AddComponent<PlayerMatchEventManager>();
            player.AddComponent<PlayerMatchEventRewardManager>();
            player.AddComponent<PlayerMatchStatsComponent>();
        }

        /// <summary>
        /// Survival: the wave system with its rounds table, and two spawn areas hidden from the
        /// player's spawn point behind a wall, on the match level's ground and visibility spots.
        /// </summary>
        private static void BuildSurvival(World world)
        {
            var player = BuildMatch(world, MatchType.Survivor, new SurvivalGameMatch());
            world.GetGameplay().GameMode = GameMode.PVE;
            player.AddComponent<PlayerMatchEventManager>();
            player.AddComponent<PlayerMatchEventRewardManager>();
            player.AddComponent<PlayerMatchStatsComponent>();
            var wall = world.Root.AddGameObject("Wall");
            wall.WorldPosition = new Vector3(0, 1.5f, 4);
            wall.AddComponent<PhysicsObjectComponent>().HalfExtents = new Vector3(10, 1.5f, 0.25f);
            // The north area lies where a grenade thrown straight ahead from the spawn point lands.
            var north = world.Root.AddGameObject("SpawnNorth");
            north.WorldPosition = new Vector3(0, 0, 9);
            north.AddComponent<WaveSpawnComponent>().Radius = 2.5f;
            var east = world.Root.AddGameObject("SpawnEast");
            east.WorldPosition = new Vector3(5, 0, 8);
            east.AddComponent<WaveSpawnComponent>().Radius = 4;
            world.Root.AddGameObject("WaveSystem").AddComponent<WaveSystemComponent>().Table = "SurvivalRounds";
        }

        /// <summary>
        /// An enemy of the waves: a character (Match.CharacterTemplate) run by the soldiers' AI,
        /// with the default weapon it is spawned with; the wave system recycles it instead of
        /// respawning it.
        /// </summary>
        private static void BuildEnemy(GameObject go, float health)
        {
            GameObject.TemplateBuilders[Match.CharacterTemplate](go);
            go.GetComponent<HealthComponent>().Max = health;
            AI.BuildSoldier(go);
            go.GetComponent<CharacterComponent>().CanRespawn = false;
            go.AddComponent<CharacterWeaponInventoryComponent>().DefaultWeaponTemplate = Match.SmgTemplate;
        }
    }
}
