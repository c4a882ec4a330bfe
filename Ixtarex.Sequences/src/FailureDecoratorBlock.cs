/*
 * A behaviour-tree decorator that hands flow to its out connection and then rewrites any
 * behaviour-tree result it processes to Failure.
 */
using Ixtarex.Engine.Math;
using Ixtarex.Util;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Behaviour Tree Decorator that returns failure.
    /// </summary>
    [SequenceBlock("Failure", "Behaviour Tree/Decorator")]
    public class FailureDecoratorBlock : FlowBlock
    {
        public FailureDecoratorBlock()
        {
            InConnection = AddFlowInput("in");
            OutConnection = AddFlowOutput("out");
        }

        public override RunResult Run(Connection input, IScriptContext context)
        {
            // Input and context are ignored. The result names OutConnection with activate set and
            // run cleared, and carries no flow result.
            return new RunResult(OutConnection, activate: true, run: false);
        }

        public override object ProcessResult(object flowResult, IScriptContext context)
        {
            // Success, Running and Failure all become Failure. A null or non-enum value fails the
            // is test and passes through unchanged.
            if (flowResult is BehaviorTreeFlowResult)
            {
                return BehaviorTreeFlowResult.Failure;
            }
            else
            {
                return flowResult;
            }
        }

        // Inputs
        ////////////////////////////////////////////////////////

        public Connection InConnection { get; private set; }

        // Outputs
        ////////////////////////////////////////////////////////

        public Connection OutConnection { get; private set; }
    }
}
