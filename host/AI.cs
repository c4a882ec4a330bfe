using System;
using Ixtarex.Engine;
using Ixtarex.Sequences;

namespace Game.Host
{
    /// <summary>
    /// The match level's AI, built in code as the engine would build it from the level's file: the
    /// walkable ground, its visibility graph, a low wall and a high wall with the parkour baker and
    /// the cover environment that bake their covers, squad TeamB (its commander and two AI
    /// soldiers made from the character template, each running its behaviour tree) and an AI
    /// soldier of the local player's squad TeamA.
    /// </summary>
    public static class AI
    {
        public const string Squad = "TeamB";

        public static void Register()
        {
            Action<World> buildMatch = World.LevelBuilders[Match.Level];
            World.LevelBuilders[Match.Level] = world => { buildMatch(world); Build(world); };
        }

        private static void Build(World world)
        {
            var environment = world.Root.AddGameObject("Environment");
            var navMesh = environment.AddComponent<NavMeshComponent>();
            navMesh.Min = new Vector3(-15, 0, -15);
            navMesh.Max = new Vector3(15, 0, 15);
            environment.AddComponent<VisibilityGraphComponent>();
            environment.AddComponent<ParkourBakerComponent>();
            var covers = environment.AddComponent<CoverEnvironmentComponent>();
            covers.UseStaticCovers = true;
            covers.UseDynamicCovers = true;
            AddWall(world, "LowWall", new Vector3(0, 0.5f, -5), new Vector3(2, 0.5f, 0.25f));
            AddWall(world, "HighWall", new Vector3(-8, 1, -8), new Vector3(0.25f, 1, 2));

            var commander = world.Root.AddGameObject("Squad" + Squad);
            commander.AddComponent<SquadComponent>().SquadName = Squad;
            commander.AddComponent<BlackBoardComponent>();
            commander.AddComponent<TacticalPositioningComponent>();

            AddSoldier(world, "Soldier1", new Vector3(0, 0, -7.5f));
            AddSoldier(world, "Soldier2", new Vector3(3, 0, -9));
            // Squad TeamA's soldier, out of the way behind the high wall, which hides TeamB's soldiers from it.
            AddSoldier(world, "Ally1", new Vector3(-10, 0, -8), "TeamA", "Soldier");
        }

        private static void AddWall(World world, string name, Vector3 center, Vector3 halfExtents)
        {
            var wall = world.Root.AddGameObject(name);
            wall.WorldPosition = center;
            wall.AddComponent<PhysicsObjectComponent>().HalfExtents = halfExtents;
        }

        /// <summary>
        /// An AI soldier of the squad (squad TeamB's by default) facing the level's front, with the
        /// SMG in hand, fighting the enemies its tree names.
        /// </summary>
        private static void AddSoldier(World world, string name, Vector3 position, string squad = Squad, string enemies = "Character")
        {
            var soldier = world.Root.AddGameObjectFromFile(Match.CharacterTemplate, name, position);
            BuildSoldier(soldier, enemies);
            soldier.AddComponent<CharacterWeaponInventoryComponent>().DefaultWeaponTemplate = Match.SmgTemplate;
            soldier.GetComponent<SquadMemberComponent>().SquadName = squad;
        }

        /// <summary>
        /// Makes a character an AI soldier. Its tree notes where it stands; fires at the nearest
        /// enemy (objects named from enemies: the players' characters) while it sees it, may fire
        /// at it, the player keeps half its health and it holds an attack token, else stops and
        /// hands the token back; then keeps the cover it is in, or, seeing that enemy, picks the
        /// spot within 2 m nearest to it as its path, and takes the cover there that holds against
        /// the enemies it knows of: the cover component walks it there.
        /// </summary>
        public static void BuildSoldier(GameObject soldier, string enemies = "Character")
        {
            soldier.GetComponent<CharacterComponent>().HasAI = true;
            soldier.AddComponent<BlackBoardComponent>();
            soldier.AddComponent<AwarenessComponent>();
            soldier.AddComponent<AimComponent>();
            soldier.AddComponent<CoverComponent>();
            soldier.AddComponent<AttachedCoversComponent>();
            soldier.AddComponent<EnhancementManagerComponent>();
            soldier.AddComponent<BT_Debug>();
            soldier.AddComponent<BT_Root>();
            soldier.AddComponent<SequenceComponent>().Root = SequenceBlocks.Create("Sequence").Add(
                SequenceBlocks.Create("Store my position", "Key", "MyPosition"),
                SequenceBlocks.Create("Selector").Add(
                    SequenceBlocks.Create("Sequence").Add(
                        SequenceBlocks.Create("Select nearest object", "NameBeginWith", enemies, "OutputKey", "ClosestTarget", "VisitedObjListName", "VisitedTargets"),
                        SequenceBlocks.Create("Can See ?", "B", "ClosestTarget"),
                        SequenceBlocks.Create("Can Fire ?", "B", "ClosestTarget"),
                        SequenceBlocks.Create("Check player health", "HealthAboveRatio", "0.5"),
                        SequenceBlocks.Create("Request Attack Token"),
                        SequenceBlocks.Create("Set property", "Component", "CharacterComponent", "Property", "WantToFire", "Value", "true")),
                    SequenceBlocks.Create("Sequence").Add(
                        SequenceBlocks.Create("Set property", "Component", "CharacterComponent", "Property", "WantToFire", "Value", "false"),
                        SequenceBlocks.Create("Release Attack Token"))),
                SequenceBlocks.Create("Selector").Add(
                    SequenceBlocks.Create("Cover State", "Path", "NoPath"),
                    SequenceBlocks.Create("Sequence").Add(
                        SequenceBlocks.Create("Select nearest object", "NameBeginWith", enemies, "OutputKey", "Enemy"),
                        SequenceBlocks.Create("Can See ?", "B", "Enemy"),
                        SequenceBlocks.Create("Spots around position", "InputPosition", "MyPosition", "DistanceMax", "2", "OutputPositions", "Path"),
                        SequenceBlocks.Create("Positions sorting", "InputList", "Path", "CenterPosition", "Enemy", "OutputList", "Path"),
                        SequenceBlocks.Create("List remove elements", "InputList", "Path", "InputIndexBegin", "1", "InputIndexEnd", "-1"),
                        SequenceBlocks.Create("Cover State", "Path", "Path"))));
        }
    }
}
