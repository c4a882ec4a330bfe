using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Game.Host;
using Ixtarex.Engine;
using Xunit;

// The engine's input manager and application are process-wide, as in the engine: tests run one
// at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// A test on the World that the start makes: the log is captured, typed lines run on it, and
    /// the World ends with the test.
    /// </summary>
    public abstract class StartedWorldTest : IDisposable
    {
        protected readonly List<string> log = new List<string>();
        protected World world;

        protected StartedWorldTest()
        {
            Log.Writer = log.Add;
        }

        /// <summary>Starts the program on its menu; with a level path, then loads that level and runs two frames.</summary>
        protected void Start(string level = null)
        {
            world = Program.Start();
            if (level == null)
                return;
            world.LoadLevelFromFile(level, CancellationToken.None);
            Tick(2);
        }

        public void Dispose()
        {
            world?.Dispose();
            Log.Writer = Console.WriteLine;
        }

        /// <summary>Runs a typed line; what the start prints.</summary>
        protected string Call(string line)
        {
            var output = new StringWriter();
            Program.Execute(world, line, output);
            return output.ToString();
        }

        protected void Tick(int frames)
        {
            Call("tick " + frames);
        }

        /// <summary>The character of a new player of that squad, standing at the position.</summary>
        protected CharacterComponent SpawnCharacter(string squad, Vector3 position)
        {
            var other = world.Root.AddGameObject("Player" + squad + world.TotalTime);
            other.AddComponent<PlayerComponent>();
            other.AddComponent<SquadMemberComponent>().SquadName = squad;
            other.AddComponent<CashComponent>();
            Tick(2);
            var character = other.GetComponent<PlayerComponent>().CurrentCharacter;
            character.Respawn(position, Angle.Zero);
            return character;
        }
    }
}
