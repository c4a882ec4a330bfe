// Stand-in for the Ixtarex engine's behaviour-tree composites (not the engine's source): the
// sequence, which runs the children linked to its output in order, and the selector, which runs
// them until one does not fail.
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

        /// <summary>The result on which the next child runs.</summary>
        protected virtual object ContinueWhile => BehaviorTreeFlowResult.Success;

        public override RunResult Run(Connection input, IScriptContext context)
        {
            object flowResult = ContinueWhile;
            foreach (var target in OutConnection.Links)
            {
                flowResult = SequenceRunner.Execute(target.Block, target, context);
                if (!ContinueWhile.Equals(flowResult))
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
    public class SelectorCompositeBlock : SequenceCompositeBlock
    {
        protected override object ContinueWhile => BehaviorTreeFlowResult.Failure;
    }
}
