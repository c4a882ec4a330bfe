/*
 * Behaviour tree action that checks whether the blackboard holds soldiers to send orders to. It
 * fetches the owner's blackboard in Init and reads the AvailableSoldiers key on each Run.
 */
using Game;
using Ixtarex.Engine;
using static Game.BlackBoardComponent;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Orders send", "Behaviour Tree/Actions/Orders")]
    class BT_Action_OrdersSend : BT_ActionBlock
    {
        private BlackBoardComponent BB;

        [BlockProperty]
        public string AvailableSoldiers { get; set; }

        [BlockProperty]
        public bool ForceClearSoldiersOrders { get; set; } = false;

        public BT_Action_OrdersSend()
        {
            DefaultName = "Send orders";
            shortDescription = "SEND";
            AvailableSoldiers = "AvailableSoldiers";
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);

            SequenceComponent comp = context.GetScriptOwner() as SequenceComponent;
            GameObject gameObj = comp.GetGameObject() as GameObject;
            BB = gameObj.GetComponent<BlackBoardComponent>();
        }

        /// <summary>
        /// Cached knowledge reference, passed by ref so that TryToExtractKnowledge can fill it on
        /// each run.
        /// </summary>
        private DatedKnowledge AvailableSoldiers_kn = null;

        /// <summary>
        /// Succeeds when the blackboard names soldiers to send orders to under AvailableSoldiers.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            // Knowledge that is not countable succeeds just by being present. Countable knowledge
            // also needs a count above zero, so an empty soldier list fails.
            if (BB != null && BB.TryToExtractKnowledge(AvailableSoldiers, ref AvailableSoldiers_kn) && (!(AvailableSoldiers_kn is ICountable) || ((ICountable)AvailableSoldiers_kn).getCount() > 0))
                SetResult(result, BehaviorTreeFlowResult.Success);
        }
    }
}
