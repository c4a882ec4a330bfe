using System;
using System.Collections.Generic;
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
    public class AITests : IDisposable
    {
        private const BehaviorTreeFlowResult Success = BehaviorTreeFlowResult.Success;
        private const BehaviorTreeFlowResult Failure = BehaviorTreeFlowResult.Failure;

        private World world;

        public AITests()
        {
            world = Program.Start();
            LoadMatch();
        }

        public void Dispose()
        {
            world.Dispose();
        }

        private void LoadMatch()
        {
            world.LoadLevelFromFile(Match.Level, CancellationToken.None);
            Program.Execute(world, "tick 2", Console.Out);
        }

        private GameObject Soldier(int i = 1) => world.Root.GetChildByName("Soldier" + i);

        private BlackBoardComponent BB(int i = 1) => Soldier(i).GetComponent<BlackBoardComponent>();

        private CharacterComponent Player => world.LevelComponents.GetComponent<MultiplayerComponent>().MyPlayer.CurrentCharacter;

        private static Block Block(string name, params object[] properties) => SequenceBlocks.Create(name, properties);

        /// <summary>Runs the tree on soldier 1 for one frame; the root's result.</summary>
        private object Run(Block tree)
        {
            var sequence = Soldier().GetComponent<SequenceComponent>();
            sequence.Root = tree;
            Program.Execute(world, "tick", Console.Out);
            return sequence.LastResult;
        }

        private void Set(string key, Vector3 position)
        {
            PositionKnowledge kn = null;
            BB().AddKnowledge(key, ref kn, position);
        }

        private void Set(string key, params Vector3[] positions)
        {
            ListPositionsKnowledge kn = null;
            BB().TryToExtractOrCreateKnowledge(key, ref kn);
            kn.Positions.Clear();
            kn.Positions.AddRange(positions);
        }

        private T Get<T>(string key, int soldier = 1) where T : DatedKnowledge
        {
            T kn = null;
            Assert.True(BB(soldier).TryToExtractKnowledge(key, ref kn));
            return kn;
        }

        private List<Vector3> List(string key) => Get<ListPositionsKnowledge>(key).Positions;

        private static Vector3 V(float x, float z) => new Vector3(x, 0, z);

        [Fact]
        public void TheSoldiersTreeRunsEachFrameOnItsBlackboard()
        {
            var sequence = Soldier().GetComponent<SequenceComponent>();
            Soldier().WorldPosition = V(1, -10);
            Program.Execute(world, "tick", Console.Out);
            Assert.Equal(V(1, -10), Get<PositionKnowledge>("MyPosition").Value);
            Soldier().WorldPosition = V(2, -10);
            Program.Execute(world, "tick", Console.Out);
            Assert.Equal(V(2, -10), Get<PositionKnowledge>("MyPosition").Value);
            Assert.Equal(Failure, sequence.LastResult);
            Assert.Contains(Player.CharacterID.ToString(), Get<DictionaryKnowledge>(BlackBoardComponent.Key_VisibleTargets_Recent).Entries.Keys);
        }

        [Fact]
        public void VisibilityConditionsAnswerFromTheLevel()
        {
            // Soldier 1 stands at (0, 0, -9); the high wall stands at x = -8, from z = -10 to -6.
            Set("Open", V(3, -5));
            Set("Walled", V(-9, -8));
            Assert.Equal(Success, Run(Block("Can See ?", "B", "Open")));
            Assert.Equal(Failure, Run(Block("Can See ?", "B", "Walled")));
            Assert.Equal(Success, Run(Block("Can Fire ?", "B", "Open")));
            Assert.Equal(Failure, Run(Block("Can Fire ?", "B", "Walled")));
            Assert.Equal(Success, Run(Block("Can Fire ?", "B", "Unknown")));

            Assert.Equal(Failure, Run(Block("Is Hidden ?")));
            Assert.Contains(Player.GameObject.WorldPosition, List("SeenByList"));
            Soldier().WorldPosition = V(-9, -8);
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
            Assert.Equal(Failure, Run(Block("Test not empty list", "Key", "Unknown")));

            FloatKnowledge limit = null;
            BB().AddKnowledge("Limit", ref limit, 2.5f);
            Assert.Equal(Success, Run(Block("Test float", "InputValue", "3", "TestValue", "Limit")));
            Assert.Equal(Failure, Run(Block("Test float", "InputValue", "Limit", "TestValue", "2.5", "Operator", 1)));
            Assert.Equal(Success, Run(Block("Test float", "InputValue", "Limit", "TestValue", "2.5", "Operator", 4)));
            Assert.Equal(Failure, Run(Block("Test float", "InputValue", "Unknown", "TestValue", "1")));

            Set("A", V(0, 0));
            Set("B", V(3, 4));
            Assert.Equal(Success, Run(Block("Compare Distance Between Points", "A_Location", "A", "B_Location", "B", "OutputDistance", "AB")));
            Assert.Equal(5f, Get<FloatKnowledge>("AB").Value);
            Assert.Equal(Failure, Run(Block("Compare Distance Between Points", "A_Location", "A", "B_Location", "B", "Value", "4.9")));
            Assert.Equal(Success, Run(Block("Compare Distance Between Points", "A_Location", "A", "B_Location", "B", "Value", "4.9", "Comparator", "Greater")));

            Assert.Equal(Success, Run(Block("Check player health")));
            Player.Health.Amount = 30;
            Assert.Equal(Failure, Run(Block("Check player health")));

            Assert.Equal(Failure, Run(Block("Is Ally With Player", "OutPlayer", "ThePlayer")));
            Assert.Same(Player.Player.GameObject, Get<GameObjectKnowledge>("ThePlayer").Value);
            Soldier().GetComponent<SquadMemberComponent>().SquadName = "TeamA";
            Assert.Equal(Success, Run(Block("Is Ally With Player")));
        }

        [Fact]
        public void DataBlocksWriteWhatTheyCompute()
        {
            Set("A", V(0, 0));
            Set("B", V(3, 4));
            Assert.Equal(Success, Run(Block("Compute distance", "A", "A", "B", "B", "Result", "AB")));
            Assert.Equal(5f, Get<FloatKnowledge>("AB").Value);
            Assert.Equal(Success, Run(Block("Multiply by float", "Input", "AB", "Multiplier", "0.5", "Output", "Half")));
            Assert.Equal(2.5f, Get<FloatKnowledge>("Half").Value);
            Assert.Equal(Failure, Run(Block("Multiply by float", "Input", "Unknown", "Output", "Half")));

            // Soldier 1 ("Me!") stands at (0, 0, -9).
            Set("Other", V(0, -5));
            Assert.Equal(Success, Run(Block("Test Position In Min Max From Spot", "OtherPosition", "Other")));
            Set("Other", V(0, -1));
            Assert.Equal(Failure, Run(Block("Test Position In Min Max From Spot", "OtherPosition", "Other")));

            Soldier().GetComponent<CharacterInputComponent>().Writer.Forward = 1;
            Program.Execute(world, "tick", Console.Out);
            var position = Soldier().WorldPosition;
            Assert.Equal(Success, Run(Block("Predict Position")));
            // One second ahead at walk speed, from where the soldier stood when the block ran.
            Assert.InRange(Get<PositionKnowledge>("PredictedPosition").Value.Z - position.Z, 3.99f, 4.14f);
            Soldier().GetComponent<CharacterInputComponent>().Writer.Forward = 0;

            var select = Block("Select nearest object", "NameBeginWith", "S", "OutputKey", "Nearest");
            Assert.Equal(Success, Run(select));
            Assert.Equal(Soldier(2).WorldPosition, Get<PositionKnowledge>("Nearest").Value);
            Program.Execute(world, "tick", Console.Out);
            Assert.NotEqual(Soldier(2).WorldPosition, Get<PositionKnowledge>("Nearest").Value);
        }

        [Fact]
        public void ListBlocksMakeTheirLists()
        {
            Set("A", V(1, 0), V(2, 0), V(3, 0), V(4, 0));
            Set("B", V(2, 0), V(4, 0), V(9, 0));
            Assert.Equal(Success, Run(Block("List intersect", "InputList_A", "A", "InputList_B", "B", "OutputList", "AiB")));
            Assert.Equal(new[] { V(2, 0), V(4, 0) }, List("AiB"));
            Assert.Equal(Success, Run(Block("List substract", "InputList_A", "A", "InputList_B", "B", "OutputList", "AmB")));
            Assert.Equal(new[] { V(1, 0), V(3, 0) }, List("AmB"));
            Assert.Equal(Failure, Run(Block("List substract", "InputList_A", "AmB", "InputList_B", "B", "FailsIfNoIntersection", true)));

            Set("Center", V(0, 0));
            Assert.Equal(Success, Run(Block("Positions sorting", "InputList", "B", "CenterPosition", "Center", "Ascending", false)));
            Assert.Equal(new[] { V(9, 0), V(4, 0), V(2, 0) }, List("OutputList"));
            Assert.Equal(Success, Run(Block("Filter positions", "InputPositions", "A", "Comparator", 0, "DistanceFromPoint_Center", "Center", "DistanceFromPoint_Radius", "2.5", "DistanceFromPoint_InsideRadius", true)));
            Assert.Equal(new[] { V(1, 0), V(2, 0) }, List("FilteredPositions"));
            Set("Start", V(0, 0));
            Set("End", V(-1, 0));
            Set("From", V(2.5f, 0));
            Assert.Equal(Success, Run(Block("Filter positions", "InputPositions", "A", "Comparator", 1, "InFrontOf_Position", "From", "InFrontOf_V_Start", "Start", "InFrontOf_V_End", "End")));
            Assert.Equal(new[] { V(1, 0), V(2, 0) }, List("FilteredPositions"));

            Assert.Equal(Success, Run(Block("List remove elements", "InputList", "A", "InputIndexBegin", "1", "InputIndexEnd", "-1")));
            Assert.Equal(new[] { V(1, 0) }, List("A"));
            Assert.Equal(Failure, Run(Block("List remove elements", "InputList", "A", "InputIndexBegin", "1")));
            Assert.Equal(Success, Run(Block("Pick element in list", "InputList", "B", "ElementIndex", 2)));
            Assert.Equal(V(9, 0), Get<PositionKnowledge>("Element").Value);
            Assert.Equal(Failure, Run(Block("Pick element in list", "InputList", "B", "ElementIndex", 3)));
            Assert.Equal(Success, Run(Block("Take random in list", "List", "B", "Output", "Any", "NbFirstElements", 1)));
            Assert.Equal(V(2, 0), Get<PositionKnowledge>("Any").Value);
            Assert.Equal(Success, Run(Block("Shuffle list", "ListToShuffle", "B", "NFirstElements", 2)));
            Assert.Equal(V(9, 0), List("B")[2]);
            Assert.Equal(new[] { V(2, 0), V(4, 0) }, List("B").Take(2).OrderBy(x => x.X));

            // Soldier 1 stands at (0, 0, -9): the destination at (0, 0, -8) is reached already.
            Set("Destinations", V(0, -8), V(0, -4), V(0, -1));
            Assert.Equal(Success, Run(Block("Weight Position", "InputDestinations", "Destinations")));
            Assert.Equal(new[] { 0f, 1f / 6f, 1f / 9f }, Get<ListScoredPositionKnowledge>("WeightedDestinations").Scores);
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
            Assert.Equal(Success, Run(Block("Spots around position", "InputPosition", "Here", "DistanceMax", "Radius", "OutputPositions", "Around")));
            Assert.Equal(6, List("Around").Count);
            Assert.All(List("Around"), x => Assert.True(x.Distance2D(V(0, -9)) <= 2.5f));

            // Behind the high wall (x = -8), the spot (-9, -9) is hidden from soldier 1.
            Set("Spots", new Vector3(-9, 1.7f, -9), new Vector3(3, 1.7f, -5));
            Assert.Equal(Success, Run(Block("Visible by spots", "InputPositions", "Spots", "InputStandUpHeadHeight", true)));
            Assert.Equal(new[] { new Vector3(3, 1.7f, -5) }, List("OutputPositions"));
            Assert.Equal(Success, Run(Block("Find spots to look at", "InputPositions", "Spots")));
            Assert.Equal(new[] { new Vector3(3, 1.7f, -5) }, List("SelectedSpots"));

            Set("SeenByList", new[] { Player.GameObject.WorldPosition });
            Assert.Equal(Success, Run(Block("Find hidden spots")));
            Assert.Equal(Success, Run(Block("Find best spots", "OutputDestinationName", "BestSpots")));
            foreach (var key in new[] { "HiddenSpots", "BestSpots" })
            {
                Assert.NotEmpty(List(key));
                Assert.All(List(key), x => Assert.True(world.CollideAnyWithLine(new Line3(CharacterComponent.HeadPosition(Player.GameObject.WorldPosition), x), CollisionMask.VisibilityLineOfSight)));
            }
            Assert.Equal(BehaviorTreeFlowResult.Running, Run(Block("Find hidden spots", "SeenByList", "Unknown")));

            DictionaryKnowledge objects = null;
            BB().TryToExtractOrCreateKnowledge("Objects", ref objects);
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
    }
}
