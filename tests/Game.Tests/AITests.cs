using System;
using System.Linq;
using System.Threading;
using Game.Host;
using Ixtarex.Engine;
using Ixtarex.Sequences;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The AI: the soldiers of the start's match level and the blocks of their behaviour trees.
    /// </summary>
    public class AITests : IDisposable
    {
        private readonly World world;

        public AITests()
        {
            world = Program.Start();
            world.LoadLevelFromFile(Match.Level, CancellationToken.None);
            Program.Execute(world, "tick 2", Console.Out);
        }

        public void Dispose()
        {
            world.Dispose();
        }

        private GameObject Soldier(int i = 1) => world.Root.GetChildByName("Soldier" + i);

        private BlackBoardComponent BB(int i = 1) => Soldier(i).GetComponent<BlackBoardComponent>();

        [Fact]
        public void TheSoldiersTreeRunsEachFrameOnItsBlackboard()
        {
            var sequence = Soldier().GetComponent<SequenceComponent>();
            Soldier().WorldPosition = new Vector3(1, 0, -10);
            Program.Execute(world, "tick", Console.Out);
            BlackBoardComponent.DatedKnowledge position = null;
            Assert.True(BB().TryToExtractPosition("MyPosition", ref position, out var stored, false));
            Assert.Equal(new Vector3(1, 0, -10), stored);
            Assert.NotNull(sequence.LastResult);
        }
    }
}
