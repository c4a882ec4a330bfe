using Ixtarex.Engine;

namespace Game.Host
{
    /// <summary>
    /// The match level and the templates a match makes, built in code as the engine would build
    /// them from their files: the level's components, each squad's starting spawn points, the
    /// local player, and the character and weapon templates.
    /// </summary>
    public static class Match
    {
        public const string Level = "Levels/Match/Match.level";
        public const string CharacterTemplate = "Templates/Characters/Character.tx";
        public const string SmgTemplate = "Templates/Weapons/SMG.tx";
        public const string RifleTemplate = "Templates/Weapons/Rifle.tx";
        public const string RedDotTemplate = "Templates/Weapons/Attachments/RedDot.tx";

        public static void Register()
        {
            World.LevelBuilders[Level] = Build;
            GameObject.TemplateBuilders[CharacterTemplate] = BuildCharacter;
            GameObject.TemplateBuilders[SmgTemplate] = BuildWeapon;
            GameObject.TemplateBuilders[RifleTemplate] = BuildWeapon;
            // An attachment is only drawn: a blank object.
            GameObject.TemplateBuilders[RedDotTemplate] = go => { };
        }

        private static void Build(World world)
        {
            var level = world.LevelComponents;
            var multiplayer = level.AddComponent<MultiplayerComponent>();
            var gameplay = level.AddComponent<GameplayComponent>();
            gameplay.CurrentMatchType = MatchType.TeamDeathMatch;
            gameplay.GameMode = GameMode.PVP;
            gameplay.CharacterTemplate = CharacterTemplate;
            gameplay.StartingCash = 5;
            level.AddComponent<CharacterCacheComponent>();
            level.AddComponent<CashManagerComponent>();
            level.AddComponent<AnnouncerComponent>();
            level.AddComponent<WeaponCollisionsProtectionCache>();
            level.AddComponent<GameInputManagerComponent>();

            AddSpawnPoint(world, "SpawnPoint1", "TeamA", Vector3.Zero);
            AddSpawnPoint(world, "SpawnPoint2", "TeamA", new Vector3(6, 0, 0));
            AddSpawnPoint(world, "SpawnPointB1", "TeamB", new Vector3(-5, 0, -12));
            AddSpawnPoint(world, "SpawnPointB2", "TeamB", new Vector3(8, 0, -12));

            var player = world.Root.AddGameObject("LocalPlayer");
            multiplayer.MyPlayer = player.AddComponent<PlayerComponent>();
            player.AddComponent<SquadMemberComponent>().SquadName = "TeamA";
            player.AddComponent<CashComponent>();
            // The team deathmatch level's own kill events and rewards; a mode's level, whose match
            // is already there, adds its own.
            if (world.LevelComponents.GetComponent<GameMatch>() == null)
            {
                player.AddComponent<PlayerMatchEventManager>();
                player.AddComponent<PlayerMatchEventRewardManager>();
                player.AddComponent<PlayerMatchStatsComponent>();
            }
        }

        /// <summary>
        /// A starting spawn point of the squad, facing the level's front (squad TeamA's back, squad
        /// TeamB's way to TeamA).
        /// </summary>
        private static void AddSpawnPoint(World world, string name, string squad, Vector3 position)
        {
            var spawnPoint = world.Root.AddGameObject(name);
            spawnPoint.WorldPosition = position;
            spawnPoint.AddComponent<StartingSpawnPointComponent>();
            spawnPoint.AddComponent<SquadMemberComponent>().SquadName = squad;
        }

        /// <summary>
        /// A character: the character with the components it looks up, its merc, the cash its
        /// killer earns, and its body's collider.
        /// </summary>
        private static void BuildCharacter(GameObject go)
        {
            go.AddComponent<HealthComponent>();
            go.AddComponent<HealthRegenComponent>();
            go.AddComponent<CharacterInputComponent>();
            go.AddComponent<CharacterControllerComponent>();
            go.AddComponent<CharacterAnimatorComponent>();
            go.AddComponent<CharacterRigComponent>();
            go.AddComponent<SquadMemberComponent>();
            go.AddComponent<MercIdentifierComponent>().Id = 12;
            var reward = go.AddComponent<CashRewardComponent>();
            reward.KillCashReward = 100;
            reward.AssistCashReward = 50;
            go.AddComponent<CharacterComponent>();
            var body = go.AddGameObject("Body");
            body.LocalPosition = new Vector3(0, 0.9f, 0);
            body.AddComponent<PhysicsObjectComponent>().Mask = CollisionMask.Character | CollisionMask.Component;
            body.GetComponent<PhysicsObjectComponent>().HalfExtents = new Vector3(0.4f, 0.9f, 0.4f);
        }

        private static void BuildWeapon(GameObject go)
        {
            go.AddComponent<WeaponComponent>();
            go.AddGameObject("Firepoint").LocalPosition = new Vector3(0, 1.5f, 0.6f);
        }
    }
}
