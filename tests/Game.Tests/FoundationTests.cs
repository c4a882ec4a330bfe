/*
 * Tests engine and host parts apart from any game rules: the typed command loop, keyboard and
 * gamepad input, input binding, member access by token, routed events, property paths,
 * behaviour-tree blocks, the frame regulator, RIFF writing and environment-map helpers. Tests that
 * need a running world get it from Program.Start and dispose it in finally, so a failed assertion
 * still frees it; the others build their objects directly. Run feeds several typed lines to
 * Program.Execute in order and returns everything they wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Host;
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Engine.Input;
using Ixtarex.Sequences;
using Ixtarex.Util;
using Xunit;

namespace Game.Tests
{
    public class FoundationTests
    {
        private static string Run(World world, params string[] lines)
        {
            // One writer collects the output of all the lines, so the text of an error or usage
            // message can be checked afterwards.
            var output = new StringWriter();
            foreach (var line in lines)
                Program.Execute(world, line, output);
            return output.ToString();
        }

        [Fact]
        public void TheStartLoadsTheFirstLevelRunsFramesAndQuits()
        {
            var world = Program.Start();
            try
            {
                Assert.Equal(Levels.Menu, world.CurrentLevelPath);
                Assert.NotNull(world.LevelComponents.GetComponent<GameInputManagerComponent>());
                var before = world.TotalTime;
                // Three ticks advance TotalTime by exactly three DeltaTime steps, so ticking adds
                // no other time.
                Run(world, "tick 3");
                Assert.Equal(before + world.DeltaTime * 3, world.TotalTime);
                Assert.StartsWith("usage: tick [n]", Run(world, "tick x"));
                // Execute returns false for quit, so a caller loop can stop on it.
                Assert.False(Program.Execute(world, "quit", TextWriter.Null));
            }
            finally
            {
                world.Dispose();
            }
        }

        [Fact]
        public void TypedKeysReachTheInputManagerWithinTheFrameOfTheChange()
        {
            var world = Program.Start();
            try
            {
                var input = world.LevelComponents.GetComponent<GameInputManagerComponent>();
                var heard = new List<string>();
                input.AddKeyPressListener(() => heard.Add("A pressed"), Keyboard.Key.A);
                input.AddKeyReleaseListener(() => heard.Add("A released"), Keyboard.Key.A);
                input.AddKeyPressListener(() => heard.Add("Ctrl+S"), Keyboard.Key.LeftControl, Keyboard.Key.S);
                input.AddKeyReleaseListener(() => heard.Add("Ctrl+S up"), Keyboard.Key.LeftControl, Keyboard.Key.S);

                // A key is seen on the tick after its line: GetKeyDown is true only for that first
                // tick, then GetKey alone stays true until release gives GetKeyUp.
                Run(world, "key A down", "tick");
                Assert.True(input.GetKey(Keyboard.Key.A) && input.GetKeyDown(Keyboard.Key.A));
                Run(world, "tick");
                Assert.True(input.GetKey(Keyboard.Key.A) && !input.GetKeyDown(Keyboard.Key.A));
                Run(world, "key A up", "tick");
                Assert.True(!input.GetKey(Keyboard.Key.A) && input.GetKeyUp(Keyboard.Key.A));

                // A combo fires only when its keys go down in order, and is released only once pressed.
                Run(world, "key S down", "key LeftControl down", "tick", "key S up", "key LeftControl up", "tick");
                Assert.Equal(new[] { "A pressed", "A released" }, heard);
                Run(world, "key LeftControl down", "key S down", "tick", "key S up", "key LeftControl up", "tick");
                Assert.Equal(new[] { "A pressed", "A released", "Ctrl+S", "Ctrl+S up" }, heard);

                var buttons = new List<string>();
                input.AddGamepadKeyPressListener(() => buttons.Add("A"), Gamepad.InputSource.ButtonA);
                // Gamepad buttons go through the same "key" command as keyboard keys.
                Run(world, "key ButtonA down", "tick", "key ButtonA up", "tick");
                Assert.Equal(new[] { "A" }, buttons);
            }
            finally
            {
                world.Dispose();
            }
        }

        /// <summary>
        /// Counts Commit calls so the test can see how often the input manager commits a bound
        /// input.
        /// </summary>
        private class CountingInput : IBindableInput
        {
            public int Commits;
            public void Commit() { Commits++; }
        }

        [Fact]
        public void ABoundInputIsBoundToEachDeviceAndCommittedEachFrame()
        {
            var world = Program.Start();
            try
            {
                var input = world.LevelComponents.GetComponent<GameInputManagerComponent>();
                var preset = new GameInputPreset("default");
                var game = new CountingInput();
                // Binding adds a keyboard entry for the input to the preset; two ticks give two
                // commits, and unbinding empties the preset again.
                input.BindGameInput(game, preset);
                Assert.Contains(preset.Bindings, x => x.Key == InputManager.Keyboard && x.Value == game);
                Run(world, "tick 2");
                Assert.Equal(2, game.Commits);
                input.UnbindGameInput(game);
                Assert.Empty(preset.Bindings);
            }
            finally
            {
                world.Dispose();
            }
        }

        [Fact]
        public void FastAccessReadsAndWritesTheInputManagersMembers()
        {
            var input = new GameInputManagerComponent();
            var field = typeof(GameInputManagerComponent).GetField("loadedPresets");
            // The token is the index the tests expect for this public field; the inherited Enabled
            // property gets 0.
            var token = FastAccess.GetFastToken(typeof(GameInputManagerComponent), field);
            Assert.Equal(8, token);
            Assert.Same(input.loadedPresets, input.GetFastValue(token));
            var presets = new Dictionary<string, GameInputPreset>();
            input.SetFastValue(token, presets);
            Assert.Same(presets, input.loadedPresets);
            Assert.Equal(0, FastAccess.GetFastToken(typeof(GameInputManagerComponent), typeof(Component).GetProperty("Enabled")));
            // An index with no member behind it throws FastAccessException instead of returning a
            // value.
            Assert.Throws<FastAccessException>(() => input.GetFastValue(99));
        }

        private class Ping : RoutedEventArgs
        {
        }

        [Fact]
        public void RoutedEventsTravelTheWorldsObjectTree()
        {
            var world = new World();
            var parent = world.Root.AddGameObject("parent");
            var child = parent.AddGameObject("child");
            var order = new List<string>();
            // Each strategy gets its own event with handlers on the world, parent and child, all
            // raised from the child, so order holds each strategy's visiting order in turn.
            foreach (var strategy in new[] { RoutingStrategy.Direct, RoutingStrategy.Bubble, RoutingStrategy.Tunnel })
            {
                var ping = new RoutedEvent<Ping>(strategy);
                world.AddHandler(ping, (object s, Ping e) => order.Add(strategy + ":world"));
                parent.AddHandler(ping, (object s, Ping e) => order.Add(strategy + ":parent"));
                child.AddHandler(ping, (object s, Ping e) => order.Add(strategy + ":child"));
                child.RaiseEvent(ping, new Ping());
            }
            Assert.Equal(new[]
            {
                "Direct:child",
                "Bubble:child", "Bubble:parent", "Bubble:world",
                "Tunnel:world", "Tunnel:parent", "Tunnel:child",
            }, order);

            // The event made without a strategy visits the parent before the world; marking it
            // Handled at the parent keeps it from reaching the world.
            var stop = new RoutedEvent<Ping>();
            var reached = new List<string>();
            parent.AddHandler(stop, (object s, Ping e) => { reached.Add("parent"); e.Handled = true; });
            world.AddHandler(stop, (object s, Ping e) => reached.Add("world"));
            child.RaiseEvent(stop, new Ping());
            Assert.Equal(new[] { "parent" }, reached);
        }

        /// <summary>
        /// A struct, so writing Damage through the path must store the changed copy back into
        /// Weapon for the value to stay.
        /// </summary>
        private struct Stats
        {
            public float Damage;
        }

        private class Weapon
        {
            public Stats Stats;
            public List<string> Mods = new List<string> { "scope", "grip" };
        }

        private class Holder
        {
            public Weapon Weapon { get; set; } = new Weapon();
        }

        [Fact]
        public void PropertyPathsReadAndWriteThroughStructsAndIndexers()
        {
            var holder = new Holder();
            var damage = PropertyReference.FromNames(holder, new[] { "Weapon", "Stats", "Damage" });
            damage.SetValue(holder, 12f);
            Assert.Equal(12f, holder.Weapon.Stats.Damage);
            Assert.Equal(12f, damage.GetValue(holder));
            // FullName may carry a prefix before the member names, so only the part from "Weapon"
            // on is compared.
            Assert.Equal("Weapon.Stats.Damage", damage.FullName.Substring(damage.FullName.IndexOf("Weapon")));

            // An indexer step at position 1 of Mods, attached under the Weapon.Mods path so it can
            // be read and written from holder.
            var mod = new PropertyReference(holder.Weapon.Mods, "Item", 1)
                .AttachToRoot(PropertyReference.FromNames(holder, new[] { "Weapon", "Mods" }));
            Assert.Equal("grip", mod.GetValue(holder));
            mod.SetValue(holder, "stock");
            Assert.Equal("stock", holder.Weapon.Mods[1]);

            // A name the path cannot find gives null instead of an exception.
            Assert.Null(PropertyReference.FromNames(holder, new[] { "Weapon", "Nothing" }));
        }

        private static object RunTree(Block root, Block child)
        {
            // The root's single output connects to the child's single input; a null child runs the
            // root alone.
            if (child != null)
                root.Connections.Single(x => !x.IsInput).Connect(child.Connections.Single(x => x.IsInput));
            return SequenceRunner.Execute(root, null);
        }

        [Fact]
        public void BehaviourTreeLeavesAndDecoratorsGiveTheirResults()
        {
            Assert.Equal(BehaviorTreeFlowResult.Failure, RunTree(new FailureBlock(), null));
            Assert.Equal(BehaviorTreeFlowResult.Running, RunTree(new RunningBlock(), null));
            Assert.Equal(BehaviorTreeFlowResult.Success, RunTree(new InverterBlock(), new FailureBlock()));
            Assert.Equal(BehaviorTreeFlowResult.Running, RunTree(new InverterBlock(), new RunningBlock()));
            Assert.Equal(BehaviorTreeFlowResult.Failure, RunTree(new FailureDecoratorBlock(), new RunningBlock()));
            Assert.Equal(BehaviorTreeFlowResult.Failure, RunTree(new FailureIfRunningBlock(), new RunningBlock()));
            // inverted stays connected to its FailureBlock after the first run, so the second run
            // through FailureIfRunning sees its Success and passes it on.
            var inverted = new InverterBlock();
            Assert.Equal(BehaviorTreeFlowResult.Success, RunTree(inverted, new FailureBlock()));
            Assert.Equal(BehaviorTreeFlowResult.Success, RunTree(new FailureIfRunningBlock(), inverted));

            var renamed = new List<string>();
            var leaf = new FailureBlock();
            // The event arguments carry the old and new names; the block's Text follows the new
            // name.
            leaf.NameChanged += (s, e) => renamed.Add(((Ixtarex.Sequences.PropertyChangedEventArgs)e).OldValue + ">" + ((Ixtarex.Sequences.PropertyChangedEventArgs)e).NewValue);
            leaf.Name = "Give up";
            Assert.Equal(new[] { "Failure>Give up" }, renamed);
            Assert.Equal("Give up", leaf.Text);
        }

        [Fact]
        public void FrameRegulatorCountsFixedStepsAtMostFourAnUpdate()
        {
            // Time builds up across calls, so 0.04 alone gives no step but a further 0.02 gives
            // one; a one-second update is held to four, and Update leaves TotalFrames at 0.
            var regulator = new FrameRegulator();
            Assert.Equal(0, regulator.Update(0.04f));
            Assert.Equal(1, regulator.Update(0.02f));
            Assert.Equal(2, regulator.Update(0.1f));
            Assert.Equal(4, regulator.Update(1f));
            Assert.Equal(0, regulator.TotalFrames);
        }

        [Fact]
        public void RiffChunksReadBackAsWritten()
        {
            var path = Path.GetTempFileName();
            // The file starts with 64 zero bytes, yet the check below shows the writer leaves it
            // at the 34 bytes it wrote.
            File.WriteAllBytes(path, new byte[64]);
            using (var writer = RiffWriter.FromFile(path))
            {
                writer.BeginChunk("RIFF");
                writer.WriteRiffId("TEST");
                writer.BeginChunk("data");
                writer.Write((byte) 7);
                writer.EndChunk();
                writer.BeginChunk("next");
                writer.Write(9);
                writer.EndChunk();
            }
            var bytes = File.ReadAllBytes(path);
            File.Delete(path);
            var reader = new BinaryReader(new MemoryStream(bytes));
            // The 34 bytes are the 8-byte RIFF header, 4 for TEST, 8 + 1 for data plus one pad
            // byte to an even length, and 8 + 4 for next; the RIFF size is 34 - 8 = 26.
            Assert.Equal(34, bytes.Length);
            Assert.Equal("RIFF", new string(reader.ReadChars(4)));
            Assert.Equal(26, reader.ReadInt32());
            Assert.Equal("TEST", new string(reader.ReadChars(4)));
            Assert.Equal("data", new string(reader.ReadChars(4)));
            Assert.Equal(1, reader.ReadInt32());
            Assert.Equal(7, reader.ReadByte());
            reader.ReadByte();
            Assert.Equal("next", new string(reader.ReadChars(4)));
            Assert.Equal(4, reader.ReadInt32());
            Assert.Equal(9, reader.ReadInt32());
            // An id longer than four characters throws IOException.
            Assert.Throws<IOException>(() => RiffWriter.FromStream(new MemoryStream()).WriteRiffId("toolong"));
        }

        [Fact]
        public void EnvMapRoughnessAndIrradianceSampleTracking()
        {
            var config = new EnvMapConfig();
            // For a size of 256, mip 5 gives roughness 0.25 and GetMipmapLevel turns 0.25 back
            // into 5.
            Assert.Equal(1f, config.GetRoughness(256, 7));
            Assert.Equal(0.25f, config.GetRoughness(256, 5));
            Assert.Equal(5f, config.GetMipmapLevel(256, 0.25f));

            var go = new World().Root.AddGameObject("probe");
            var sample = new IrradianceSamplePosition(go);
            // Reading HasChanged clears it: it is true once at first, then stays false after a
            // 0.005 move, and becomes true again after a move of 1.
            Assert.True(sample.HasChanged);
            Assert.False(sample.HasChanged);
            go.WorldPosition = new Vector3(0.005f, 0, 0);
            Assert.False(sample.HasChanged);
            go.WorldPosition = new Vector3(1, 0, 0);
            Assert.True(sample.HasChanged);
        }
    }
}
