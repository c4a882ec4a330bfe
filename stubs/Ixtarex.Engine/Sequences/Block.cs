// Stand-in for the Ixtarex engine's Sequences runtime (not the engine's source): blocks with
// connections, the result a block's Run hands back, and a runner that follows flow connections
// and passes each child's result back through its parent's ProcessResult.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtarex.Sequences
{
    /// <summary>Names a block class and its category in the sequence editor.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SequenceBlockAttribute : Attribute
    {
        public SequenceBlockAttribute(string name, string category)
        {
            Name = name;
            Category = category;
        }

        public string Name { get; private set; }
        public string Category { get; private set; }
    }

    /// <summary>Marks a block member that the editor shows and a sequence file sets.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class BlockPropertyAttribute : Attribute
    {
    }

    /// <summary>The result of a behaviour-tree node.</summary>
    public enum BehaviorTreeFlowResult
    {
        Success,
        Failure,
        Running,
    }

    /// <summary>A value that a block property change reports, with the old and new values.</summary>
    public class PropertyChangedEventArgs : System.ComponentModel.PropertyChangedEventArgs
    {
        public PropertyChangedEventArgs(object oldValue, object newValue)
            : base(null)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    /// <summary>The context a sequence runs in: the object that owns the script.</summary>
    public interface IScriptContext
    {
        object GetScriptOwner();
    }

    /// <summary>A named token of a sequence's expressions.</summary>
    public abstract class Token
    {
    }

    /// <summary>
    /// An input or output of a block. Flow connections carry the run from block to block; the
    /// others carry values.
    /// </summary>
    public class Connection
    {
        private readonly List<Connection> links = new List<Connection>();

        public Connection(Block block, string name, bool isInput, bool isFlow)
        {
            Block = block;
            Name = name;
            IsInput = isInput;
            IsFlow = isFlow;
        }

        public Block Block { get; private set; }
        public string Name { get; private set; }
        public bool IsInput { get; private set; }
        public bool IsFlow { get; private set; }

        public IEnumerable<Connection> Links { get { return links; } }

        /// <summary>Links this connection and other both ways.</summary>
        public void Connect(Connection other)
        {
            if (!links.Contains(other))
                links.Add(other);
            if (!other.links.Contains(this))
                other.links.Add(this);
        }
    }

    /// <summary>
    /// What a block's Run hands back: the connection to activate, whether to keep running, and the
    /// block's own flow result.
    /// </summary>
    public class RunResult
    {
        public RunResult(Connection connection, bool activate, bool run, object flowResult = null)
        {
            Connection = connection;
            Activate = activate;
            Run = run;
            FlowResult = flowResult;
        }

        public Connection Connection { get; set; }
        public bool Activate { get; set; }
        public bool Run { get; set; }
        public object FlowResult { get; set; }
    }

    public abstract partial class Block
    {
        private readonly List<Connection> connections = new List<Connection>();

        public IEnumerable<Connection> Connections { get { return connections; } }

        public virtual string Text { get { return GetType().Name; } }

        /// <summary>Raised when a property of the block changes.</summary>
        public event EventHandler Changed;

        protected void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected Connection AddFlowInput(string name) { return Add(name, true, true); }
        protected Connection AddFlowOutput(string name) { return Add(name, false, true); }
        protected Connection AddOutput(string name) { return Add(name, false, false); }

        private Connection Add(string name, bool isInput, bool isFlow)
        {
            var connection = new Connection(this, name, isInput, isFlow);
            connections.Add(connection);
            return connection;
        }

        /// <summary>Runs the block entered through input.</summary>
        public virtual RunResult Run(Connection input, IScriptContext context)
        {
            return null;
        }

        /// <summary>Turns the result of the child that this block ran into its own result.</summary>
        public virtual object ProcessResult(object flowResult, IScriptContext context)
        {
            return flowResult;
        }
    }

    /// <summary>A block that acts: a leaf of a behaviour tree.</summary>
    public abstract class ActionBlock : Block
    {
    }

    /// <summary>A block that steers the flow to its children.</summary>
    public abstract class FlowBlock : Block
    {
    }

    /// <summary>
    /// Runs blocks: a block's Run names the connection to activate; each block linked to it runs
    /// in turn, and the last child's result goes back through the block's ProcessResult.
    /// </summary>
    public static class SequenceRunner
    {
        public static object Execute(Block block, IScriptContext context)
        {
            return Execute(block, block.Connections.FirstOrDefault(x => x.IsInput && x.IsFlow), context);
        }

        public static object Execute(Block block, Connection input, IScriptContext context)
        {
            var result = block.Run(input, context);
            if (result == null)
                return null;
            var flowResult = result.FlowResult;
            if (result.Activate && result.Connection != null)
            {
                foreach (var target in result.Connection.Links.ToList())
                    flowResult = Execute(target.Block, target, context);
            }
            return block.ProcessResult(flowResult, context);
        }
    }
}
