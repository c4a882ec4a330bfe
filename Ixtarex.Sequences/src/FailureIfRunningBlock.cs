/*
 * A behaviour-tree decorator that hands flow to its out connection. It turns a Running result into
 * Failure and passes every other result through.
 */
using Ixtarex.Engine.Math;
using Ixtarex.Util;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Behaviour Tree Decorator that returns failure if the node processed is running. Used to
    /// "invert" running blocks inside compound blocks.
    /// </summary>
    [SequenceBlock("FailureIfRunning", "Behaviour Tree/Decorator")]
    public class FailureIfRunningBlock : FlowBlock
    {
        public FailureIfRunningBlock()
        {
            InConnection = AddFlowInput("in");
            OutConnection = AddFlowOutput("out");
        }

        public override RunResult Run(Connection input, IScriptContext context)
        {
            // Input and context are ignored. The result names OutConnection with activate set and
            // run cleared, and carries no flow result of its own.
            return new RunResult(OutConnection, activate: true, run: false);
        }

        public override object ProcessResult(object flowResult, IScriptContext context)
        {
            if (flowResult is BehaviorTreeFlowResult)
            {
                // Only Running is rewritten, and Success and Failure come back as given, so the
                // value returned is never Running.
                if ((BehaviorTreeFlowResult)flowResult == BehaviorTreeFlowResult.Running)
                {
                    return BehaviorTreeFlowResult.Failure;
                }
                else
                {
                    return flowResult;
                }
            }
            else
            {
                // Null or non-enum values are returned untouched.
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
