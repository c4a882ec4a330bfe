/*
 * A behaviour-tree decorator that hands flow to its out connection and swaps Success and Failure
 * in the result it processes.
 */
using Ixtarex.Engine.Math;
using Ixtarex.Util;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Behaviour Tree Decorator that returns the inverse of the processed node.
    /// </summary>
    [SequenceBlock("Inverter", "Behaviour Tree/Decorator")]
    public class InverterBlock : FlowBlock
    {
        public InverterBlock()
        {
            InConnection = AddFlowInput("in");
            OutConnection = AddFlowOutput("out");
        }

        public override RunResult Run(Connection input, IScriptContext context)
        {
            // Input and context are ignored. The result names OutConnection with activate set and
            // run cleared.
            return new RunResult(OutConnection, activate: true, run: false);
        }

        public override object ProcessResult(object flowResult, IScriptContext context)
        {
            if (flowResult is BehaviorTreeFlowResult)
            {
                // The cast follows the is check, so it cannot throw. Failure becomes Success and
                // Success becomes Failure.
                BehaviorTreeFlowResult result = (BehaviorTreeFlowResult)flowResult;
                if (result == BehaviorTreeFlowResult.Failure)
                {
                    return BehaviorTreeFlowResult.Success;
                }
                else if (result == BehaviorTreeFlowResult.Success)
                {
                    return BehaviorTreeFlowResult.Failure;
                }
            }

            // Reached for Running, for any other enum value, and for null or non-enum results,
            // which are all returned as given.
            return flowResult;
        }

        // Inputs
        ////////////////////////////////////////////////////////

        public Connection InConnection { get; private set; }

        // Outputs
        ////////////////////////////////////////////////////////

        public Connection OutConnection { get; private set; }
    }
}
