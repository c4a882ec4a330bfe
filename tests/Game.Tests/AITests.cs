/*
 * Checks the match level's soldiers and the blocks of their behaviour trees through xunit facts,
 * each starting from its own started world. A test either ticks the world and watches the
 * soldiers' own trees, or puts one block as a soldier's sequence root and reads that root's result
 * after a single tick. The helpers that write knowledge always target soldier 1's blackboard,
 * while the readers take a soldier index. A root set by Run stays in place for every later tick,
 * so StandStill first replaces soldier 1's own tree when only the tested blocks should act on it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Game.Host;
using Ixtarex.Engine;
using Ixtarex.Sequences;
using Xunit;
using static Game.BlackBoardComponent;

namespace Game.Tests
{
    /// <summary>
    /// The AI: the soldiers of the start's match level and the blocks of their behaviour trees.
    /// </summary>
    public class AITests : StartedWorldTest
    {
        /// <summary>
        /// Run returns object, so Assert.Equal compares these boxed enum values with the result by
        /// Equals.
        /// </summary>
        private const BehaviorTreeFlowResult Success = BehaviorTreeFlowResult.Success;
        private const BehaviorTreeFlowResult Failure = BehaviorTreeFlowResult.Failure;

        /// <summary>
        /// xunit builds a new instance for each fact, so every test begins from its own start of
        /// the match level.
        /// </summary>
        public AITests()
        {
            Start(Match.Level);
        }

        private void LoadMatch()
        {
            // Reloads the level file into the same world and ticks twice before anything is read;
            // the cover test compares spots before and after this.
            world.LoadLevelFromFile(Match.Level, CancellationToken.None);
            Tick(2);
        }

        /// <summary>
        /// Finds "Soldier" plus the index among the root's children; index 1 is the default for
        /// every helper here.
        /// </summary>
        private GameObject Soldier(int i = 1) => world.Root.GetChildByName("Soldier" + i);

        private BlackBoardComponent BB(int i = 1) => Soldier(i).GetComponent<BlackBoardComponent>();

        /// <summary>
        /// Read anew on each access and never cached, so it gives the local player's current
        /// character at that moment.
        /// </summary>
        private CharacterComponent Player => world.LevelComponents.GetComponent<MultiplayerComponent>().MyPlayer.CurrentCharacter;

        /// <summary>
        /// Properties come as alternating name and value pairs, as in Block("Can See ?", "B",
        /// "Open").
        /// </summary>
        private static Block Block(string name, params object[] properties) => SequenceBlocks.Create(name, properties);

        /// <summary>Runs the tree on the soldier for one frame; the root's result.</summary>
        private object Run(Block tree, int soldier = 1)
        {
            var sequence = Soldier(soldier).GetComponent<SequenceComponent>();
            // The root stays set after Run returns, so later ticks keep running this block until
            // another root replaces it.
            sequence.Root = tree;
            Program.Execute(world, "tick", Console.Out);
            return sequence.LastResult;
        }

        /// <summary>
        /// Cover queries go through the component on the object named "Environment".
        /// </summary>
        private CoverEnvironmentComponent Covers => world.Root.GetChildByName("Environment").GetComponent<CoverEnvironmentComponent>();

        /// <summary>
        /// The tests expect "1" while a cover is picked, "2" once it is taken, and StandStill
        /// writes "0".
        /// </summary>
        private string CoverState(int soldier = 1) => Get<StringKnowledge>(CoverComponent.BB_Key_CoverState, soldier).Value;

        private void Set(string key, Vector3 position)
        {
            // Stores one position for blocks that read a single point; always on soldier 1.
            PositionKnowledge kn = null;
            BB().AddKnowledge(key, ref kn, position);
        }

        private void Set(string key, params Vector3[] positions)
        {
            ListPositionsKnowledge kn = null;
            BB().TryToExtractOrCreateKnowledge(key, ref kn);
            // Clearing before adding makes a second Set on the same key replace the list instead
            // of appending, and an empty array leaves an empty list.
            kn.Positions.Clear();
            kn.Positions.AddRange(positions);
        }

        private T Get<T>(string key, int soldier = 1) where T : DatedKnowledge
        {
            T kn = null;
            // Asserting here makes a test fail at the read when a block did not write its output
            // key, rather than on a null later.
            Assert.True(BB(soldier).TryToExtractKnowledge(key, ref kn));
            return kn;
        }

        private List<Vector3> List(string key) => Get<ListPositionsKnowledge>(key).Positions;

        /// <summary>
        /// V(x, z) is (x, 0, z), the ground-plane coordinates used in the test comments.
        /// </summary>
        private static Vector3 V(float x, float z) => new Vector3(x, 0, z);

        /// <summary>Puts soldier 1 out of its cover, still, at the position, running only the block tests' trees.</summary>
        private void StandStill(Vector3 position)
        {
            // An empty Sequence becomes soldier 1's root, so from here only the tests' blocks act
            // on it.
            Run(Block("Sequence"));
            StringKnowledge state = null;
            BB().AddKnowledge(CoverComponent.BB_Key_CoverState, ref state, "0");
            // One tick runs with cover state "0" before the position is set, so the move comes
            // last and holds until the next tick.
            Program.Execute(world, "tick", Console.Out);
            Soldier().WorldPosition = position;
        }

        [Fact]
        public void TheSoldierSeesThePlayerWalksToTheCoverItPicksAgainstItAndTakesIt()
        {
            // Soldier 1 starts at (0, 0, -7.5); the player at (0, 0, 0), past the low wall (z = -5).
            var cover = Soldier().GetComponent<CoverComponent>();
            // Right after the start, soldier 1's recent visible targets already hold the player's
            // character ID as a string.
            Assert.Contains(Player.CharacterID.ToString(), Get<DictionaryKnowledge>(BlackBoardComponent.Key_VisibleTargets_Recent).Entries.Keys);
            Assert.Equal("1", CoverState());
            Assert.Equal(V(0, -5.75f), cover.PresentCover.Location);
            Assert.True(cover.PresentCover.IsLowCover);

            // Thirty ticks take the soldier from z = -7.5 to the cover at z = -5.75; it ends about
            // 0.3 nearer the wall than the spot and 0.1 to its side, within 0.06.
            Program.Execute(world, "tick 30", Console.Out);
            Assert.Equal("2", CoverState());
            // MyPosition on the blackboard must equal the soldier's actual position exactly after
            // the last tick.
            Assert.Equal(Soldier().WorldPosition, Get<PositionKnowledge>("MyPosition").Value);
            Assert.True(Soldier().WorldPosition.Distance(new Vector3(0.1f, 0, -5.45f)) < 0.06f);
            Assert.True(Soldier().GetComponent<CharacterComponent>().CoverConfirmed && Soldier().GetComponent<CharacterComponent>().IsCrouching);
            Assert.Contains("info: [CharacterAnimatorComponent] animation: Soldier1 IsInCover=True", log);
            // Once in cover the aim ray comes from the cover component's provider.
            Assert.IsType<CoverComponent.CoverAimRayProvider>(Soldier().GetComponent<AimComponent>().AimRayProvider);
            Assert.Equal(BehaviorTreeFlowResult.Success, Soldier().GetComponent<SequenceComponent>().LastResult);
        }

        [Fact]
        public void TheSoldiersFireAtThePlayerWhileItKeepsHalfItsHealth()
        {
            // Counts every logged hit on a character so far, so the value is compared as a running
            // total.
            Func<int> hits = () => log.Count(x => x.StartsWith("info: [HealthComponent] render: hit Character "));
            Call("call StartMatch op_depot_pvp Depot_2");
            // Thirty ticks after the match starts, at least five hits must have left the player
            // between 1 and 49 health, with the soldier no longer wanting to fire.
            Tick(30);
            var fired = hits();
            Assert.True(fired >= 5);
            Assert.InRange(Player.HealthAmount, 1, 49);
            Assert.False(Soldier().GetComponent<CharacterComponent>().WantToFire);
            // 1 m to the side, the health comes back 5 s after the last hit; above half, both fire
            // again and hit it there, not the turret behind it.
            foreach (var line in new[] { "key D down", "tick 8", "key D up", "tick 142" })
                Call(line);
            // Eight ticks of D move the player between 0.9 and 1.1 along X, and the unchanged
            // count shows no shot hit during all 150 ticks.
            Assert.InRange(Player.GameObject.WorldPosition.X, 0.9f, 1.1f);
            Assert.Equal(fired, hits());
            Tick(60);
            // Sixty more ticks bring exactly two new hits, and the log must show none on the
            // turret.
            Assert.Equal(fired + 2, hits());
            Assert.DoesNotContain(log, x => x.Contains("render: hit Turret"));
        }

        [Fact]
        public void InASurvivalMatchTheWaveSharesItsSquadsTwoAttackTokens()
        {
            Call("call StartPVE op_depot_pve 2");
            Call("tick 60");
            // Past the wall that hides the wave from the player's side.
            Call("key W down");
            Call("tick 50");
            Call("key W up");
            // Grunts are collected once before sampling, so characters spawned later are not
            // counted.
            var grunts = world.EnumerateActiveComponents<CharacterComponent>().Where(x => x.GameObject.Name == "Grunt").ToList();
            var most = 0;
            // Sampling 200 single ticks records the most grunts wanting to fire at once; the test
            // expects exactly two.
            for (var i = 0; i < 200; i++)
            {
                Tick(1);
                most = Math.Max(most, grunts.Count(x => x.WantToFire));
            }
            Assert.Equal(2, most);
            // Their shots (half damage in wave 1) reach the player, not the grunts that fire them.
            Assert.Contains("info: [HealthComponent] render: hit Character Body 5", log);
            // Grunts that have fired are taken as token holders; Single fails the test unless
            // exactly one grunt has not fired yet.
            var holders = grunts.Where(x => x.CurrentWeapon.ShotCount > 0).ToList();
            var other = grunts.Single(x => !holders.Contains(x));

            // The player turns (6° a frame) to a token holder that the other grunt doesn't hide and
            // shoots it dead; the other takes its token and fires once the health is above half.
            var p = Player.GameObject.WorldPosition;
            // Bearing in degrees around the player, positive toward +X: a grunt 1 along X and 1
            // along Z from the player gives atan2(1, 1) = 45.
            Func<CharacterComponent, double> bearing = x => Math.Atan2(x.GameObject.WorldPosition.X - p.X, x.GameObject.WorldPosition.Z - p.Z) * 180 / Math.PI;
            // The target is a holder more than 10° off the other grunt's bearing or nearer the
            // player than it; First throws if no holder qualifies.
            var target = holders.First(x => Math.Abs(bearing(x) - bearing(other)) > 10 || x.GameObject.WorldPosition.Distance(p) < other.GameObject.WorldPosition.Distance(p));
            var turn = bearing(target) > 0 ? "Right" : "Left";
            // At 6° a tick a bearing of 45° turns for Math.Round(7.5) = 8 ticks, which takes the
            // player to start facing +Z; Space is then held 40 ticks.
            foreach (var line in new[] { "key " + turn + " down", "tick " + Math.Round(Math.Abs(bearing(target)) / 6), "key " + turn + " up", "key Space down", "tick 40", "key Space up" })
                Call(line);
            Assert.True(target.IsDead);
            // Three hundred ticks pass before the other grunt's shot count is checked.
            Tick(300);
            Assert.True(other.CurrentWeapon.ShotCount > 0);
        }

        [Fact]
        public void VisibilityConditionsAnswerFromTheLevel()
        {
            // Soldier 1 stands at (0, 0, -9); the high wall stands at x = -8, from z = -10 to -6.
            Set("Open", V(3, -5));
            Set("Walled", V(-9, -8));
            // "Open" at (3, 0, -5) is in sight of the soldier and "Walled" at (-9, 0, -8) lies
            // behind the high wall, for both seeing and firing.
            Assert.Equal(Success, Run(Block("Can See ?", "B", "Open")));
            Assert.Equal(Failure, Run(Block("Can See ?", "B", "Walled")));
            Assert.Equal(Success, Run(Block("Can Fire ?", "B", "Open")));
            Assert.Equal(Failure, Run(Block("Can Fire ?", "B", "Walled")));
            // Can Fire ? with a key not on the blackboard gives Success.
            Assert.Equal(Success, Run(Block("Can Fire ?", "B", "Unknown")));

            // At its start the soldier is seen by the player, so the block fails and SeenByList
            // holds the player's position.
            Assert.Equal(Failure, Run(Block("Is Hidden ?")));
            Assert.Contains(Player.GameObject.WorldPosition, List("SeenByList"));
            Soldier().WorldPosition = V(-9, -8);
            // Hidden from the player there, but squad TeamA's soldier behind the wall sees it.
            var ally = world.Root.GetChildByName("Ally1");
            Assert.Equal(Failure, Run(Block("Is Hidden ?")));
            Assert.Equal(new[] { ally.WorldPosition }, List("SeenByList"));
            ally.Enabled = false;
            // With the ally disabled nobody sees the soldier: the block succeeds and writes an
            // empty SeenByList.
            Assert.Equal(Success, Run(Block("Is Hidden ?")));
            Assert.Empty(List("SeenByList"));
        }

        [Fact]
        public void BlackboardConditionsCompareWhatTheyRead()
        {
            Set("Full", V(1, 1), V(2, 2));
            Set("Empty", new Vector3[0]);
            Assert.Equal(Success, Run(Block("Test empty list", "Key", "Empty")));
            Assert.Equal(Failure, Run(Block("Test empty list", "Key", "Full")));
            Assert.Equal(Failure, Run(Block("Test not empty list", "Key", "Empty")));
            Assert.Equal(Success, Run(Block("Test not empty list", "Key", "Full")));
            // A key that is not stored fails the not-empty test.
            Assert.Equal(Failure, Run(Block("Test not empty list", "Key", "Unknown")));

            FloatKnowledge limit = null;
            BB().AddKnowledge("Limit", ref limit, 2.5f);
            // Each operand is either a blackboard key or a number string: 3 against Limit 2.5
            // succeeds with the default operator, 2.5 against 2.5 fails with operator 1 and
            // succeeds with 4, and an unknown key fails.
            Assert.Equal(Success, Run(Block("Test float", "InputValue", "3", "TestValue", "Limit")));
            Assert.Equal(Failure, Run(Block("Test float", "InputValue", "Limit", "TestValue", "2.5", "Operator", 1)));
            Assert.Equal(Success, Run(Block("Test float", "InputValue", "Limit", "TestValue", "2.5", "Operator", 4)));
            Assert.Equal(Failure, Run(Block("Test float", "InputValue", "Unknown", "TestValue", "1")));

            Set("A", V(0, 0));
            Set("B", V(3, 4));
            // From (0, 0, 0) to (3, 0, 4) the distance is sqrt(9 + 16) = 5, written to AB; against
            // 4.9 the default comparator fails and Greater succeeds.
            Assert.Equal(Success, Run(Block("Compare Distance Between Points", "A_Location", "A", "B_Location", "B", "OutputDistance", "AB")));
            Assert.Equal(5f, Get<FloatKnowledge>("AB").Value);
            Assert.Equal(Failure, Run(Block("Compare Distance Between Points", "A_Location", "A", "B_Location", "B", "Value", "4.9")));
            Assert.Equal(Success, Run(Block("Compare Distance Between Points", "A_Location", "A", "B_Location", "B", "Value", "4.9", "Comparator", "Greater")));

            // Health 100 passes and 30 fails the check.
            Player.Health.Amount = 100;
            Assert.Equal(Success, Run(Block("Check player health")));
            Player.Health.Amount = 30;
            Assert.Equal(Failure, Run(Block("Check player health")));

            // The block fails while soldier 1 is in another squad but still writes the player's
            // object under OutPlayer; with squad TeamA it succeeds.
            Assert.Equal(Failure, Run(Block("Is Ally With Player", "OutPlayer", "ThePlayer")));
            Assert.Same(Player.Player.GameObject, Get<GameObjectKnowledge>("ThePlayer").Value);
            Soldier().GetComponent<SquadMemberComponent>().SquadName = "TeamA";
            Assert.Equal(Success, Run(Block("Is Ally With Player")));
        }

        [Fact]
        public void DataBlocksWriteWhatTheyCompute()
        {
            // Only the blocks below act on soldier 1, which stays at (0, 0, -9).
            StandStill(V(0, -9));
            Set("A", V(0, 0));
            Set("B", V(3, 4));
            Assert.Equal(Success, Run(Block("Compute distance", "A", "A", "B", "B", "Result", "AB")));
            Assert.Equal(5f, Get<FloatKnowledge>("AB").Value);
            // AB's 5 times 0.5 gives Half = 2.5; Multiplier is a number string while Input is a
            // key, and an unknown Input fails.
            Assert.Equal(Success, Run(Block("Multiply by float", "Input", "AB", "Multiplier", "0.5", "Output", "Half")));
            Assert.Equal(2.5f, Get<FloatKnowledge>("Half").Value);
            Assert.Equal(Failure, Run(Block("Multiply by float", "Input", "Unknown", "Output", "Half")));

            // Soldier 1 ("Me!") stands at (0, 0, -9).
            Set("Other", V(0, -5));
            // (0, 0, -5) is 4 from the soldier and passes the block's default range; (0, 0, -1) at
            // 8 fails.
            Assert.Equal(Success, Run(Block("Test Position In Min Max From Spot", "OtherPosition", "Other")));
            Set("Other", V(0, -1));
            Assert.Equal(Failure, Run(Block("Test Position In Min Max From Spot", "OtherPosition", "Other")));

            // Forward = 1 and one tick set the soldier moving before Predict Position runs;
            // position is read after that tick, as the starting point of the prediction.
            Soldier().GetComponent<CharacterInputComponent>().Writer.Forward = 1;
            Program.Execute(world, "tick", Console.Out);
            var position = Soldier().WorldPosition;
            Assert.Equal(Success, Run(Block("Predict Position")));
            // One second ahead at walk speed, from where the soldier stood when the block ran.
            Assert.InRange(Get<PositionKnowledge>("PredictedPosition").Value.Z - position.Z, 3.99f, 4.14f);
            // Reset so the blocks below see a soldier with no forward input.
            Soldier().GetComponent<CharacterInputComponent>().Writer.Forward = 0;

            var select = Block("Select nearest object", "NameBeginWith", "Sp", "OutputKey", "Nearest");
            Assert.Equal(Success, Run(select));
            // The nearest object whose name starts with "Sp" is SpawnPointB1; after one more tick
            // with the same root, Nearest must hold another position.
            Assert.Equal(world.Root.GetChildByName("SpawnPointB1").WorldPosition, Get<PositionKnowledge>("Nearest").Value);
            Program.Execute(world, "tick", Console.Out);
            Assert.NotEqual(world.Root.GetChildByName("SpawnPointB1").WorldPosition, Get<PositionKnowledge>("Nearest").Value);
        }

        [Fact]
        public void ListBlocksMakeTheirLists()
        {
            StandStill(V(0, -9));
            // A holds x = 1 to 4 and B holds x = 2, 4, 9: the intersection keeps A's order as 2, 4
            // and the subtraction leaves 1, 3.
            Set("A", V(1, 0), V(2, 0), V(3, 0), V(4, 0));
            Set("B", V(2, 0), V(4, 0), V(9, 0));
            Assert.Equal(Success, Run(Block("List intersect", "InputList_A", "A", "InputList_B", "B", "OutputList", "AiB")));
            Assert.Equal(new[] { V(2, 0), V(4, 0) }, List("AiB"));
            Assert.Equal(Success, Run(Block("List substract", "InputList_A", "A", "InputList_B", "B", "OutputList", "AmB")));
            Assert.Equal(new[] { V(1, 0), V(3, 0) }, List("AmB"));
            // AmB (1, 3) shares nothing with B, so with FailsIfNoIntersection the subtraction
            // fails.
            Assert.Equal(Failure, Run(Block("List substract", "InputList_A", "AmB", "InputList_B", "B", "FailsIfNoIntersection", true)));

            Set("Center", V(0, 0));
            // Descending by distance from the origin gives 9, 4, 2 under the default key
            // OutputList.
            Assert.Equal(Success, Run(Block("Positions sorting", "InputList", "B", "CenterPosition", "Center", "Ascending", false)));
            Assert.Equal(new[] { V(9, 0), V(4, 0), V(2, 0) }, List("OutputList"));
            // Comparator 0 keeps A's points within 2.5 of the centre: 1 and 2.
            Assert.Equal(Success, Run(Block("Filter positions", "InputPositions", "A", "Comparator", 0, "DistanceFromPoint_Center", "Center", "DistanceFromPoint_Radius", "2.5", "DistanceFromPoint_InsideRadius", true)));
            Assert.Equal(new[] { V(1, 0), V(2, 0) }, List("FilteredPositions"));
            Set("Start", V(0, 0));
            Set("End", V(-1, 0));
            Set("From", V(2.5f, 0));
            // Comparator 1 keeps points in front of From along Start to End, which points toward
            // -X: from x = 2.5 that keeps 1 and 2 and drops 3 and 4.
            Assert.Equal(Success, Run(Block("Filter positions", "InputPositions", "A", "Comparator", 1, "InFrontOf_Position", "From", "InFrontOf_V_Start", "Start", "InFrontOf_V_End", "End")));
            Assert.Equal(new[] { V(1, 0), V(2, 0) }, List("FilteredPositions"));

            // Removing indices 1 to -1 leaves only A's first element, stored back under A; a
            // second call starting at 1 then fails on the one-element list.
            Assert.Equal(Success, Run(Block("List remove elements", "InputList", "A", "InputIndexBegin", "1", "InputIndexEnd", "-1")));
            Assert.Equal(new[] { V(1, 0) }, List("A"));
            Assert.Equal(Failure, Run(Block("List remove elements", "InputList", "A", "InputIndexBegin", "1")));
            // ElementIndex counts from 0: index 2 of B is (9, 0, 0) and 3 fails.
            Assert.Equal(Success, Run(Block("Pick element in list", "InputList", "B", "ElementIndex", 2)));
            Assert.Equal(V(9, 0), Get<PositionKnowledge>("Element").Value);
            Assert.Equal(Failure, Run(Block("Pick element in list", "InputList", "B", "ElementIndex", 3)));
            // With NbFirstElements 1 the only candidate is B's first element, (2, 0, 0).
            Assert.Equal(Success, Run(Block("Take random in list", "List", "B", "Output", "Any", "NbFirstElements", 1)));
            Assert.Equal(V(2, 0), Get<PositionKnowledge>("Any").Value);
            // Shuffling the first two leaves B[2] in place and the first two as 2 and 4 in either
            // order.
            Assert.Equal(Success, Run(Block("Shuffle list", "ListToShuffle", "B", "NFirstElements", 2)));
            Assert.Equal(V(9, 0), List("B")[2]);
            Assert.Equal(new[] { V(2, 0), V(4, 0) }, List("B").Take(2).OrderBy(x => x.X));

            // Soldier 1 stands at (0, 0, -9): the destination at (0, 0, -8) is reached already.
            Set("Destinations", V(0, -8), V(0, -4), V(0, -1));
            var culture = CultureInfo.CurrentCulture;
            // The block is built under de-DE, where the decimal mark is a comma, and run after the
            // culture is restored, so the test expects the same scores whatever culture was
            // current at creation.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var weight = Block("Weight Position", "InputDestinations", "Destinations");
            CultureInfo.CurrentCulture = culture;
            Assert.Equal(Success, Run(weight));
            // From the soldier at z = -9 the destinations lie 1, 5 and 8 away; the reached one
            // scores 0, and 1/6 and 1/9 match 1/(5 + 1) and 1/(8 + 1).
            Assert.Equal(new[] { 0f, 1f / 6f, 1f / 9f }, Get<ListScoredPositionKnowledge>("WeightedDestinations").Scores);
            // Sorting by score (SortBy 1), descending, puts (0, 0, -4) with 1/6 first; the same
            // sort on a plain position list fails.
            Assert.Equal(Success, Run(Block("Positions sorting", "InputList", "WeightedDestinations", "CenterPosition", "Center", "SortBy", 1, "Ascending", false)));
            Assert.Equal(V(0, -4), Get<ListScoredPositionKnowledge>("OutputList").Location(0));
            Assert.Equal(Failure, Run(Block("Positions sorting", "InputList", "Destinations", "CenterPosition", "Center", "SortBy", 1)));
        }

        [Fact]
        public void SpotBlocksReadTheVisibilityGraph()
        {
            Set("Here", V(0, -9));
            FloatKnowledge radius = null;
            BB().AddKnowledge("Radius", ref radius, 2.5f);
            // Radius is a float key holding 2.5; six spots lie within 2.5 of (0, 0, -9) on the
            // ground plane.
            Assert.Equal(Success, Run(Block("Spots around position", "InputPosition", "Here", "DistanceMax", "Radius", "OutputPositions", "Around")));
            Assert.Equal(6, List("Around").Count);
            Assert.All(List("Around"), x => Assert.True(x.Distance2D(V(0, -9)) <= 2.5f));

            // Behind the high wall (x = -8), the spot (-9, -9) is hidden from soldier 1.
            Set("Spots", new Vector3(-9, 1.7f, -9), new Vector3(3, 1.7f, -5));
            // Spots sit at head height 1.7; only (3, 1.7, -5) is kept as visible, and Find spots
            // to look at keeps the same one.
            Assert.Equal(Success, Run(Block("Visible by spots", "InputPositions", "Spots", "InputStandUpHeadHeight", true)));
            Assert.Equal(new[] { new Vector3(3, 1.7f, -5) }, List("OutputPositions"));
            Assert.Equal(Success, Run(Block("Find spots to look at", "InputPositions", "Spots")));
            Assert.Equal(new[] { new Vector3(3, 1.7f, -5) }, List("SelectedSpots"));

            // With the player as the only watcher, every hidden and best spot must have its line
            // from the player's head blocked for line of sight.
            Set("SeenByList", new[] { Player.GameObject.WorldPosition });
            Assert.Equal(Success, Run(Block("Find hidden spots")));
            Assert.Equal(Success, Run(Block("Find best spots", "OutputDestinationName", "BestSpots")));
            foreach (var key in new[] { "HiddenSpots", "BestSpots" })
            {
                Assert.NotEmpty(List(key));
                Assert.All(List(key), x => Assert.True(world.CollideAnyWithLine(new Line3(CharacterComponent.HeadPosition(Player.GameObject.WorldPosition), x), CollisionMask.VisibilityLineOfSight)));
            }
            // A SeenByList key that is not stored gives Running rather than Failure.
            Assert.Equal(BehaviorTreeFlowResult.Running, Run(Block("Find hidden spots", "SeenByList", "Unknown")));

            DictionaryKnowledge objects = null;
            BB().TryToExtractOrCreateKnowledge("Objects", ref objects);
            // Objects maps names to object knowledge for the player and soldier 2; Pop nearest GO
            // writes soldier 2 under Nearest and removes its entry, leaving only the player, and
            // an unknown list fails.
            foreach (var go in new[] { Player.GameObject, Soldier(2) })
            {
                var kn = new GameObjectKnowledge();
                kn.Set(go, -1f, world);
                objects.Entries[go.Name] = kn;
            }
            Assert.Equal(Success, Run(Block("Pop nearest GO", "InputPosition", "Here", "InputGameObjectsList", "Objects")));
            Assert.Same(Soldier(2), Get<GameObjectKnowledge>("Nearest").Value);
            Assert.Equal(new[] { Player.GameObject.Name }, objects.Entries.Keys);
            Assert.Equal(Failure, Run(Block("Pop nearest GO", "InputPosition", "Here", "InputGameObjectsList", "Unknown")));
        }

        [Fact]
        public void SeenEnemiesAreForgottenAfterTheMemoryDuration()
        {
            var key = Player.CharacterID.ToString();
            var commander = world.Root.GetChildByName("Squad" + AI.Squad).GetComponent<BlackBoardComponent>();
            Player.GameObject.WorldPosition = V(-12, -8);
            // After 140 ticks the player is still remembered; 20 more empty both soldier 1's and
            // the squad commander's recent targets, so the memory runs out between tick 140 and
            // 160.
            Program.Execute(world, "tick 140", Console.Out);
            Assert.Contains(key, Get<DictionaryKnowledge>(BlackBoardComponent.Key_VisibleTargets_Recent).Entries.Keys);
            Program.Execute(world, "tick 20", Console.Out);
            Assert.Empty(Get<DictionaryKnowledge>(BlackBoardComponent.Key_VisibleTargets_Recent).Entries);
            DictionaryKnowledge squadTargets = null;
            Assert.True(commander.TryToExtractKnowledge(BlackBoardComponent.Key_VisibleTargets_Recent, ref squadTargets));
            Assert.Empty(squadTargets.Entries);
        }

        [Fact]
        public void SetSpeedFromDistanceSlowsTheSoldierNearItsTargetAndStopsItThere()
        {
            StandStill(V(0, -9));
            // StandStill puts soldier 1 at (0, 0, -9), then it is moved to (5, 0, -9), 5 short of
            // the target at (5, 0, -4).
            Soldier().WorldPosition = V(5, -9);
            Set("Target", V(5, -4));
            var input = Soldier().GetComponent<CharacterInputComponent>().Writer;
            input.Forward = 1;
            // Each run of this root stores MyPosition, then sets Forward from the distance to
            // Target with slope -0.5 and end 0.
            var tree = Block("Sequence").Add(
                Block("Store my position", "Key", "MyPosition"),
                Block("Set speed according distance", "DistanceEnd", "0", "A", "MyPosition", "B", "Target", "Slope", "-0.5"));
            Assert.Equal(Success, Run(tree));
            Program.Execute(world, "tick 10", Console.Out);
            // After 10 ticks the soldier still has full speed and has walked 1.2 to 1.8.
            Assert.Equal(1f, input.Forward, 3);
            Assert.InRange(Soldier().WorldPosition.Z, -7.8f, -7.2f);

            Program.Execute(world, "tick 30", Console.Out);
            var distance = V(5, -4).Distance(Soldier().WorldPosition);
            Assert.InRange(distance, 0.2f, 2f);
            // Closer in, Forward is half the distance, to one decimal: 1.2 from the target gives
            // 0.6.
            Assert.Equal(distance / 2f, input.Forward, 1);

            Program.Execute(world, "tick 60", Console.Out);
            // Sixty ticks later Forward is 0, the soldier is within 0.25 of the target and the
            // controller's velocity is exactly zero.
            Assert.Equal(0f, input.Forward);
            Assert.True(V(5, -4).Distance(Soldier().WorldPosition) < 0.25f);
            Assert.Equal(Vector3.Zero, Soldier().GetComponent<CharacterControllerComponent>().Velocity);
        }

        [Fact]
        public void AttackTokensAreSharedInASurvivorMatch()
        {
            // With one token, both soldiers still get one outside survivor matches.
            world.Root.GetChildByName("Squad" + AI.Squad).GetComponent<SquadComponent>().AttackTokenCount = 1;
            Assert.Equal(Success, Run(Block("Request Attack Token"), 1));
            Assert.Equal(Success, Run(Block("Request Attack Token"), 2));

            world.GetGameplay().CurrentMatchType = MatchType.Survivor;
            // In survivor mode the holder may ask again and succeed, soldier 2 fails until soldier
            // 1 releases the token, and a soldier moved to squad "Alone" still gets one.
            Assert.Equal(Success, Run(Block("Request Attack Token"), 1));
            Assert.Equal(Success, Run(Block("Request Attack Token"), 1));
            Assert.Equal(Failure, Run(Block("Request Attack Token"), 2));
            Assert.Equal(Success, Run(Block("Release Attack Token"), 1));
            Assert.Equal(Success, Run(Block("Request Attack Token"), 2));

            Soldier().GetComponent<SquadMemberComponent>().SquadName = "Alone";
            Assert.Equal(Success, Run(Block("Request Attack Token"), 1));
        }

        [Fact]
        public void ASquadmatesRaisedShieldIsACover()
        {
            var bearer = Soldier(2);
            var shield = bearer.AddComponent<EnergyShieldComponent>();
            // The added shield gives no covers until SpecialWeaponActive is set; then the bearer's
            // blackboard reports the shield and two covers are active.
            Program.Execute(world, "tick 2", Console.Out);
            Assert.Empty(bearer.GetComponent<AttachedCoversComponent>().ActiveCovers);
            shield.SpecialWeaponActive = true;
            Assert.True(BB(2).ShieldActive);
            Assert.Equal(2, bearer.GetComponent<AttachedCoversComponent>().ActiveCovers.Count);

            // The bearer stands at (3, 0, -9) facing the players: its covers lie 1.3 behind it.
            var tree = Soldier().GetComponent<SequenceComponent>().Root;
            StandStill(V(3, -10.4f));
            Soldier().GetComponent<SequenceComponent>().Root = tree;
            Program.Execute(world, "tick 30", Console.Out);
            var cover = Soldier().GetComponent<CoverComponent>();
            Assert.Equal("2", CoverState());
            var shieldCover = Assert.IsType<CoverEnvironmentComponent.CoverBehindShield>(cover.PresentCover);
            Assert.Same(bearer, shieldCover.Owner);
            // The side of the shield taken follows the soldier's LeftRightPreference.
            Assert.Equal(cover.LeftRightPreference == CoverEnvironmentComponent.LeftRightPreference_t.Left, shieldCover.IsLeftCover);
            Assert.True(Soldier().WorldPosition.Distance(V(3, -10)) < 0.2f);
        }

        [Fact]
        public void BakedCoversAreSavedLoadedAndQueried()
        {
            // Covers are baked from the level, then compared by location and order after LoadMatch
            // reloads the level.
            Covers.BakeCovers();
            var baked = Covers.allCoverSpots.ToList();
            // Behind the low wall on both sides, looking over it; beside the high wall's corners.
            Assert.Contains(baked, x => x.Location == V(0, -5.75f) && x.IsLowCover && !x.IsSideCover && x.LookAt.Z > x.Location.Z);
            Assert.Contains(baked, x => x.Location == V(0, -4.25f) && x.IsLowCover && !x.IsSideCover && x.LookAt.Z < x.Location.Z);
            Assert.Contains(baked, x => x.IsSideCover && x.IsLowCover && x.Location.X > -3);
            Assert.Contains(baked, x => x.IsSideCover && !x.IsLowCover && x.Location.X < -7);
            Assert.DoesNotContain(baked, x => x.IsSideCover && !x.IsLowCover && x.Location.X > -3);

            LoadMatch();
            Assert.Equal(baked.Select(x => x.Location), Covers.allCoverSpots.Select(x => x.Location));
            // A point 0.2 along X and 0.05 along Z off the cover at (0, 0, -5.75) touches only
            // that cover; (10, 0, 10) touches none.
            Assert.True(Covers.NearestCover(new Vector3(0.2f, 0, -5.8f), Covers.RadiusTouchCoverSpot, out List<CoverEnvironmentComponent.Cover> near));
            Assert.Equal(V(0, -5.75f), Assert.Single(near).Location);
            Assert.False(Covers.NearestCover(V(10, 10), Covers.RadiusTouchCoverSpot, out near));

            // Among the covers past x = -7, preferring Down picks a low cover and Up a high one.
            var corner = Covers.allCoverSpots.Where(x => x.Location.X < -7).ToList();
            Covers.BestCoverFromPreferences(corner, CoverEnvironmentComponent.UpDownPreference_t.Down, CoverEnvironmentComponent.LeftRightPreference_t.NoMatter, out var index);
            Assert.True(corner[index].IsLowCover);
            Covers.BestCoverFromPreferences(corner, CoverEnvironmentComponent.UpDownPreference_t.Up, CoverEnvironmentComponent.LeftRightPreference_t.NoMatter, out index);
            Assert.False(corner[index].IsLowCover);
        }

        [Fact]
        public void DisplayBlocksDrawWhenShowDebugIsOn()
        {
            Set("Positions", V(1, 1), V(2, 2));
            Set("Start", V(0, 0));
            ListScoredPositionKnowledge scored = null;
            BB().TryToExtractOrCreateKnowledge("Scored", ref scored);
            scored.Positions.AddRange(new[] { V(1, 1), V(2, 2), V(3, 3) });
            scored.Scores.AddRange(new[] { 0f, 1f, 2f });
            var lines = new List<string>();
            var writer = Ixtarex.Log.Writer;
            // Log lines go to a list so draw calls can be counted; finally restores the writer
            // even when an assertion throws.
            Ixtarex.Log.Writer = lines.Add;
            try
            {
                Func<string, int> drawn = x => lines.Count(l => l.Contains("draw " + x));
                // Without ShowDebug nothing is drawn; with it, "display circles 2" draws two
                // circles.
                Run(Block("display circles 2"));
                Assert.Equal(0, drawn("circle"));
                Run(Block("display circles 2", "ShowDebug", true));
                Assert.Equal(2, drawn("circle"));
                lines.Clear();
                Assert.Equal(Success, Run(Block("display positions 2", "ShowDebug", true)));
                Assert.Equal(2, drawn("box"));
                lines.Clear();
                // Three scored positions give three distinct box lines.
                Assert.Equal(Success, Run(Block("display scored positions", "Positions", "Scored", "ShowDebug", true)));
                Assert.Equal(3, drawn("box"));
                Assert.Equal(3, lines.Where(x => x.Contains("draw ")).Distinct().Count());

                // With this Sequence as root, a plain tick draws two boxes and no line; with
                // "display lines" alone as root, a tick draws two lines.
                Run(Block("Sequence").Add(Block("display positions", "ShowDebug", true), Block("display lines", "StartPosition", "Start", "EndPositions", "Positions", "ShowDebug", true)));
                lines.Clear();
                Program.Execute(world, "tick", Console.Out);
                Assert.Equal(2, drawn("box"));
                Assert.Equal(0, drawn("line"));
                Run(Block("display lines", "StartPosition", "Start", "EndPositions", "Positions", "ShowDebug", true));
                lines.Clear();
                Program.Execute(world, "tick", Console.Out);
                Assert.Equal(2, drawn("line"));
            }
            finally
            {
                Ixtarex.Log.Writer = writer;
            }
        }
    }
}
