using Ixtarex.Engine;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Base of the behaviour tree actions: a leaf entered through its flow input. Each action fills
    /// in the result the tree reads (Success, Failure or Running) through SetResult; the result
    /// starts as Running.
    /// </summary>
    public abstract class BT_ActionBlock : ActionBlock
    {
        /// <summary>
        /// The few letters the editor shows on the block.
        /// </summary>
        protected string shortDescription;

        protected BT_ActionBlock()
        {
            InConnection = AddFlowInput("in");
            OutConnection = AddOutput("out");
        }

        /// <summary>
        /// The name the block shows until it is renamed.
        /// </summary>
        public string DefaultName { get; set; }

        /// <summary>
        /// Draws what the action works on, for the actions that can.
        /// </summary>
        [BlockProperty]
        public bool ShowDebug { get; set; }

        public override string Text
        {
            get { return DefaultName ?? base.Text; }
        }

        public override RunResult Run(Connection input, IScriptContext context)
        {
            RunResult result = new RunResult(OutConnection, activate: true, run: false, flowResult: BehaviorTreeFlowResult.Running);
            Run(input, context, result);
            return result;
        }

        /// <summary>
        /// Runs the action entered through input and sets its result.
        /// </summary>
        public abstract void Run(Connection input, IScriptContext context, RunResult result);

        protected void SetResult(RunResult result, BehaviorTreeFlowResult flowResult)
        {
            result.FlowResult = flowResult;
        }

        // Inputs
        ////////////////////////////////////////////////////////

        public Connection InConnection { get; private set; }

        // Outputs
        ////////////////////////////////////////////////////////

        public Connection OutConnection { get; private set; }
    }
}
