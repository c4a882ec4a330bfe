// Stand-in for the Ixtarex engine's sequence component (not the engine's source): runs a tree of
// blocks on its object each frame. No sequence file is read: the start builds the tree in code from
// the blocks' [SequenceBlock] names and [BlockProperty] values, as the engine builds it from the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Ixtarex.Engine;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Runs its tree once per frame. The blocks get Init before the first run and OnStop when the
    /// component stops; each block reaches the component through the script context.
    /// </summary>
    [Component("Sequences/Sequence")]
    public class SequenceComponent : Component, IScriptContext
    {
        private bool started;
        private Block root;

        /// <summary>The tree's root block. A new tree starts over: the old blocks stop.</summary>
        public Block Root
        {
            get { return root; }
            set
            {
                stopBlocks();
                root = value;
            }
        }

        /// <summary>The root's result in the last frame.</summary>
        public object LastResult { get; private set; }

        /// <summary>Every block of the tree, the root first, each once.</summary>
        public IEnumerable<Block> Blocks
        {
            get
            {
                var blocks = new List<Block>();
                if (Root != null)
                    blocks.Add(Root);
                for (var i = 0; i < blocks.Count; i++)
                {
                    foreach (var output in blocks[i].Connections.Where(x => !x.IsInput))
                        blocks.AddRange(output.Links.Select(x => x.Block).Where(x => !blocks.Contains(x)).Distinct());
                }
                return blocks;
            }
        }

        public object GetScriptOwner()
        {
            return this;
        }

        public object GetGameObject()
        {
            return GameObject;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (Root == null)
                return;
            if (!started)
            {
                started = true;
                foreach (var block in Blocks)
                    block.Init(this);
            }
            LastResult = SequenceRunner.Execute(Root, this);
        }

        public override void OnStop()
        {
            base.OnStop();
            stopBlocks();
        }

        private void stopBlocks()
        {
            if (!started)
                return;
            started = false;
            foreach (var block in Blocks)
                block.OnStop(this);
        }
    }

    /// <summary>
    /// Makes blocks as a sequence file names them: by their [SequenceBlock] name (or
    /// "category/name" where two share a name), with their [BlockProperty] values.
    /// </summary>
    public static class SequenceBlocks
    {
        /// <summary>A new block; properties are name, value pairs.</summary>
        public static Block Create(string name, params object[] properties)
        {
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(LoadableTypes)
                .Where(x => !x.IsAbstract && typeof(Block).IsAssignableFrom(x))
                .Where(x =>
                {
                    var attribute = x.GetCustomAttribute<SequenceBlockAttribute>();
                    return attribute != null && (attribute.Name == name || attribute.Category + "/" + attribute.Name == name);
                })
                .ToList();
            if (types.Count != 1)
                throw new SequenceException((types.Count == 0 ? "no block named " : "several blocks named ") + name);

            var block = (Block)Activator.CreateInstance(types[0], true);
            for (var i = 0; i + 1 < properties.Length; i += 2)
            {
                var property = types[0].GetProperty((string)properties[i]);
                if (property == null || property.GetCustomAttribute<BlockPropertyAttribute>() == null)
                    throw new SequenceException(name + " has no block property " + properties[i]);
                property.SetValue(block, ConvertValue(properties[i + 1], property.PropertyType));
            }
            return block;
        }

        /// <summary>Links the block's output to each child's flow input, in order; returns the block.</summary>
        public static Block Add(this Block block, params Block[] children)
        {
            var output = block.Connections.First(x => !x.IsInput);
            foreach (var child in children)
                output.Connect(child.Connections.First(x => x.IsInput && x.IsFlow));
            return block;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(x => x != null);
            }
        }

        private static object ConvertValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value.ToString());
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
