// Stand-in for the Ixtarex engine's behaviour-tree composites (not the engine's source): the
// sequence and the selector, which run the children linked to their output in order.
using Ixtarex.Engine;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Runs its children in order while they succeed; its result is the first child's result that
    /// is not Success, or Success.
    /// </summary>
    [SequenceBlock("Sequence", "Behaviour Tree/Composite")]
    public class SequenceCompositeBlock : FlowBlock
    {
        public SequenceCompositeBlock()
        {
            InConnection = AddFlowInput("in");
            OutConnection = AddFlowOutput("out");
        }

        protected virtual BehaviorTreeFlowResult Continue { get { return BehaviorTreeFlowResult.Success; } }

        public override RunResult Run(Connection input, IScriptContext context)
        {
            object flowResult = Continue;
            foreach (var target in OutConnection.Links)
            {
                flowResult = SequenceRunner.Execute(target.Block, target, context);
                if (!Continue.Equals(flowResult))
                    break;
            }
            return new RunResult(OutConnection, activate: false, run: false, flowResult: flowResult);
        }

        public Connection InConnection { get; private set; }

        public Connection OutConnection { get; private set; }
    }

    /// <summary>
    /// Runs its children in order while they fail; its result is the first child's result that is
    /// not Failure, or Failure.
    /// </summary>
    [SequenceBlock("Selector", "Behaviour Tree/Composite")]
    public class SelectorBlock : SequenceCompositeBlock
    {
        protected override BehaviorTreeFlowResult Continue { get { return BehaviorTreeFlowResult.Failure; } }
    }
}
