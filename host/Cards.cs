/*
 * Registers, in code, how the match level and every card-related template are built. Register must
 * run before the world builds the match level. It wraps the builder already registered for
 * Match.Level, so that builder runs first and BuildLevel then adds to what it made. It also fills
 * GameObject.TemplateBuilders, keyed by template path. BuildLevel relies on the base build having
 * made the announcer, the multiplayer component and the FirstPerson object. It ends by loading the
 * local player's equipped cards, whose template paths resolve through the builders registered
 * here.
 */
using Ixtarex.Engine;

namespace Game.Host
{
    /// <summary>
    /// The cards in the match, built in code as the engine would build them from their files: on
    /// the match level the card manager, the bomber and turret caches, the team deathmatch
    /// spawning, the walkable floor, the minimap's source and call canvas, squad TeamA's turret, the
    /// helicopter spawn points and the announcer's card lines; on the first-person view the card HUD, the minimap
    /// and the first-person card parts; under the local player the cards it has equipped (those
    /// of its profile, each made from its card's template); and the templates of the cards, of the
    /// helicopter, bomber, bombs and grenade they make, and of the advanced radar equipment.
    /// </summary>
    public static class Cards
    {
        /// <summary>
        /// These paths are the keys of the template builders below, and a card whose template is
        /// one of them is built by that builder.
        /// </summary>
        public const string Grenade = "Templates/Cards/Grenade.tx";
        public const string Radar = "Templates/Cards/Radar.tx";
        public const string AirSupport = "Templates/Cards/AirSupport.tx";
        public const string Bomber = "Templates/Cards/Bomber.tx";
        public const string MissileStrike = "Templates/Cards/MissileStrike.tx";
        public const string Turret = "Templates/Cards/Turret.tx";
        public const string SwitchMerc = "Templates/Cards/SwitchMerc.tx";
        public const string Dummy = "Templates/Cards/Dummy.tx";
        public const string Helicopter = "Templates/Cards/Card_Assets/AirSupportCardHelicopter.tx";
        public const string BomberPlane = "Templates/Cards/Card_Assets/Bomber.tx";
        public const string Bomb = "Templates/Cards/Card_Assets/Bomb.tx";
        public const string FragGrenade = "Templates/Weapons/FragGrenade.tx";
        public const string AdvancedRadar = "Templates/Enhancements/AdvancedRadar.tx";

        /// <summary>
        /// Reached only through the advanced radar's companion template, so it stays private.
        /// </summary>
        private const string AdvancedRadarFirstPerson = "Templates/FirstPerson/AdvancedRadar.tx";

        public static void Register()
        {
            // The current builder is captured before it is replaced, so calling Register twice
            // runs BuildLevel twice.
            var buildLevel = World.LevelBuilders[Match.Level];
            World.LevelBuilders[Match.Level] = world =>
            {
                buildLevel(world);
                BuildLevel(world);
            };

            // Assigning by key replaces any builder already set for that path.
            var templates = GameObject.TemplateBuilders;
            // Each card builder adds its component and sets the path or sound it needs. The
            // grenade card points at FragGrenade, which has its own builder below.
            templates[Grenade] = go => go.AddComponent<GrenadeCardComponent>().FragGrenadeTemplate = FragGrenade;
            templates[Radar] = go => go.AddComponent<RadarCardComponent>().ActivateSound = "RadarActivate";
            templates[AirSupport] = go => go.AddComponent<AirSupportCardComponent>().HelicopterTemplate = Helicopter;
            templates[Bomber] = go => go.AddComponent<BomberCardComponent>().BomberTemplate = BomberPlane;
            templates[MissileStrike] = go => go.AddComponent<MissileStrikeCardComponent>();
            templates[Turret] = go => go.AddComponent<TurretCardComponent>();
            templates[SwitchMerc] = go => go.AddComponent<SwitchMercCardComponent>();
            templates[Dummy] = go => go.AddComponent<DummyCardComponent>();

            // Health, a squad member and the damage handler let the helicopter be shot down. The
            // named children give the front gun's effect a point 2 units below the origin and give
            // the helicopter a body to collide with.
            templates[Helicopter] = go =>
            {
                go.AddComponent<HealthComponent>();
                go.AddComponent<SquadMemberComponent>();
                go.AddComponent<DamageSourceComponent>();
                go.AddComponent<WeaponComponent>();
                go.AddComponent<AirSupportHelicopterGunningComponent>();
                go.AddComponent<AirSupportHelicopterNavigationComponent>();
                go.AddComponent<AirSupportHelicopterDamageHandlerComponent>().ExplosionVFX = "Templates/Vfx/Cards/HelicopterExplosion.tx";
                go.AddComponent<SoundComponent>().Sound = "HelicopterRotor";
                var sound = go.AddComponent<AirSupportHelicopterSoundComponent>();
                sound.HelicopterWeaponSoundVXN = "HelicopterGun";
                sound.HelicopterExplosion = "HelicopterExplosion";
                go.AddComponent<SpawnPointWeightPenalty>();
                // No animation plays, so the front gun fires at its own rate.
                go.AddGameObject("FrontInverter");
                go.AddGameObject("att_Helicopter_FrontGun_fx").LocalPosition = new Vector3(0, -2, 0);
                var body = go.AddGameObject("Helicopter01_High");
                // The body box is 4 × 3 × 8 units, twice its half extents, and uses the Component
                // mask.
                body.AddComponent<PhysicsObjectComponent>().Mask = CollisionMask.Component;
                body.GetComponent<PhysicsObjectComponent>().HalfExtents = new Vector3(2, 1.5f, 4);
            };
            templates[BomberPlane] = go =>
            {
                // The plane drops the Bomb template, which is built just below.
                go.AddComponent<BomberComponent>().BombTemplate = Bomb;
                go.AddComponent<SquadMemberComponent>();
                go.AddComponent<BomberSoundComponent>().BomberOverHeadSound = "BomberOverHead";
            };
            templates[Bomb] = go =>
            {
                go.AddComponent<BombComponent>();
                go.AddComponent<BombExplosionComponent>();
            };
            // The frag grenade is both a weapon and a bomb: it carries the same bomb and explosion
            // components as Bomb, plus its own grenade behaviour.
            templates[FragGrenade] = go =>
            {
                go.AddComponent<WeaponComponent>();
                // Held in the hand.
                go.AddGameObject("Visual").LocalPosition = new Vector3(0.3f, 1.5f, 0.3f);
                go.AddComponent<FragGrenadeComponent>();
                go.AddComponent<BombComponent>();
                go.AddComponent<BombExplosionComponent>();
            };
            templates[AdvancedRadar] = go =>
            {
                // Its first-person part is built from the private template registered just below.
                var radar = go.AddComponent<AdvancedRadarEnhancementComponent>();
                radar.ActivationSound = "AdvancedRadarActivate";
                radar.FirstPersonCompanionTemplate = AdvancedRadarFirstPerson;
                // The equipment is enabled while it is used.
                radar.Enabled = false;
            };
            templates[AdvancedRadarFirstPerson] = go => go.AddComponent<FirstPersonAdvancedRadarComponent>();
        }

        private static void BuildLevel(World world)
        {
            var level = world.LevelComponents;
            // These level components are added after the base level build, on top of whatever it
            // already holds.
            level.AddComponent<CardManagerComponent>();
            level.AddComponent<BomberCacheComponent>();
            level.AddComponent<TurretCacheComponent>();
            level.AddComponent<TeamDeathMatchSpawningComponent>();
            level.AddComponent<NavMeshComponent>();
            var minimapSource = level.AddGameObject("MinimapSource").AddComponent<MinimapSourceComponent>();
            // The minimap picture is read from this file of the match level.
            minimapSource.MiniMapImageFile = "Levels/Match/Minimap.png";
            level.AddGameObject("MinimapCallCanvas").AddComponent<MinimapCallCanvasComponent>();

            // Squad TeamA's turret, placed as the level would place it: the turret cache and the
            // minimap follow it until it is shot down.
            var turret = world.Root.AddGameObject("Turret");
            // The turret stands 25 units along Z from the origin. Its 1 × 2 × 1 body box is raised
            // 1 unit, so it spans from the turret's base up to 2.
            turret.WorldPosition = new Vector3(0, 0, 25);
            turret.AddComponent<SquadMemberComponent>().SquadName = "TeamA";
            turret.AddComponent<HealthComponent>();
            turret.AddComponent<WeaponComponent>();
            turret.AddComponent<TurretComponent>();
            var turretBody = turret.AddGameObject("Body");
            turretBody.LocalPosition = new Vector3(0, 1, 0);
            turretBody.AddComponent<PhysicsObjectComponent>().HalfExtents = new Vector3(0.5f, 1, 0.5f);

            // AddComponent returns the new component, whose GameObject is the spawn point just
            // made, so the position lands on that object. This gives two points 20 units up, at
            // opposite corners.
            world.Root.AddGameObject("HelicopterSpawnPoint1").AddComponent<AirSupportHelicopterSpawnPointComponent>().GameObject.WorldPosition = new Vector3(-45, 20, 45);
            world.Root.AddGameObject("HelicopterSpawnPoint2").AddComponent<AirSupportHelicopterSpawnPointComponent>().GameObject.WorldPosition = new Vector3(50, 20, -50);

            // The announcer must already exist from the base build. Only its clip names are filled
            // in here, one per team for each event.
            var announcer = level.GetComponent<AnnouncerComponent>();
            announcer.OpeningBomberMap_TeamA = "Announcer/OpeningBomberMap_A";
            announcer.OpeningBomberMap_TeamB = "Announcer/OpeningBomberMap_B";
            announcer.ActivatingRadarOwnTeam_TeamA = "Announcer/RadarOwnTeam_A";
            announcer.ActivatingRadarOwnTeam_TeamB = "Announcer/RadarOwnTeam_B";
            announcer.RadarActivatedByOpposingTeam_TeamA = "Announcer/RadarOpposingTeam_A";
            announcer.RadarActivatedByOpposingTeam_TeamB = "Announcer/RadarOpposingTeam_B";
            announcer.ActivatingAdvancedRadarOwnTeam_TeamA = "Announcer/AdvancedRadarOwnTeam_A";
            announcer.ActivatingAdvancedRadarOwnTeam_TeamB = "Announcer/AdvancedRadarOwnTeam_B";
            announcer.AdvancedRadarActivatedByOpposingTeam_TeamA = "Announcer/AdvancedRadarOpposingTeam_A";
            announcer.AdvancedRadarActivatedByOpposingTeam_TeamB = "Announcer/AdvancedRadarOpposingTeam_B";

            // The first-person object is taken as the base build made it.
            var firstPerson = world.Root.GetChildByName("FirstPerson", false);
            firstPerson.AddComponent<CardDisplayManagerComponent>();
            firstPerson.AddComponent<MinimapComponent>();
            firstPerson.AddComponent<FirstPersonGrenadeCardComponent>();
            firstPerson.AddComponent<FirstPersonRadarRelatedCardComponent>();
            firstPerson.AddComponent<FirstPersonTurretCardComponent>();

            // Each card equipped in the local player's profile is loaded from its card's template
            // into the player's card container, keyed by the card's id.
            var player = level.GetComponent<MultiplayerComponent>().MyPlayer;
            foreach (var card in player.GetEquipedCardsFromProfile())
                player.CardContainer.AddGameObjectFromFile(card.Specs.Template, card.Id);
        }
    }
}
