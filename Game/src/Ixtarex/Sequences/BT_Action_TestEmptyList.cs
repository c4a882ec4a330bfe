/*
 * A behaviour-tree action that reads the blackboard entry named by Key and reports whether it
 * holds no items: Success when its count is zero, Failure otherwise.
 */
using Ixtarex.Engine;
using Game;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Test empty list", "Behaviour Tree/Actions/Lists")]
    class BT_Action_TestEmptyList : BT_ActionBlock
    {
        [BlockProperty]
        public string Key
        { get; set; }

        /// <summary>
        /// Passed by reference on every lookup, so whatever the blackboard stores in it persists
        /// across runs of this block.
        /// </summary>
        BlackBoardComponent.DatedKnowledge Key_kn = null;

        BlackBoardComponent BB;

        public BT_Action_TestEmptyList()
        {
            DefaultName = "Test empty list";
            shortDescription = "EMPTY?";

            Key = "myKey";
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            SequenceComponent sequenceComponent = context.GetScriptOwner() as SequenceComponent;
            World world = sequenceComponent.World;
            GameObject gameObject = sequenceComponent.GetGameObject() as GameObject;

            BB = gameObject.GetComponent<BlackBoardComponent>();
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Success is the default, so a missing blackboard or a key that cannot be extracted
            // both read as an empty list.
            SetResult(result, BehaviorTreeFlowResult.Success);

            if (BB == null)
                return;


            if (BB.TryToExtractKnowledge<BlackBoardComponent.DatedKnowledge>(Key, ref Key_kn, true))
            {
                    // The extracted knowledge must implement ICountable; the cast throws if it
                    // does not.
                    bool empty = ((BlackBoardComponent.ICountable)Key_kn).getCount() == 0;

                    if (empty)
                        SetResult(result, BehaviorTreeFlowResult.Success);
                    else
                        SetResult(result, BehaviorTreeFlowResult.Failure);
            }
        }
    }
}
