/*
 * Behaviour-tree condition that succeeds when the knowledge under a blackboard key can be counted
 * and holds at least one element. Init caches the owner's blackboard, and Run does one lookup and
 * one test per call.
 */
using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	[SequenceBlock("Test not empty list", "Behaviour Tree/Actions/Lists")]
	class BT_Action_TestNotEmptyList : BT_ActionBlock
	{
        private Game.BlackBoardComponent BB;
        private SequenceComponent secComp;
        private GameObject gameObject;
        private World world;


        /// <summary>
        /// Name to init : 
        /// nameOfList
        /// </summary>

        [BlockProperty]
        public string Key { get; set; }

        public BT_Action_TestNotEmptyList()
        {
            DefaultName = "Test not empty list";
            shortDescription = "TEST LST";
            Key = "myKey";
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            secComp = context.GetScriptOwner() as SequenceComponent;
            world = secComp.World;
            gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }

        /// <summary>
        /// Held as the general knowledge type, so any countable knowledge can pass, not only
        /// position lists.
        /// </summary>
        private Game.BlackBoardComponent.DatedKnowledge Key_kn = null;

        /// <summary>
        /// Succeeds when the list under Key holds at least one element; a missing blackboard, key
        /// or list fails.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (BB == null)
                return;

            // Knowledge that cannot be counted fails, just as a missing key does.
            if (BB.TryToExtractKnowledge(Key, ref Key_kn, true) && Key_kn is Game.BlackBoardComponent.ICountable && ((Game.BlackBoardComponent.ICountable)Key_kn).getCount() > 0)
                SetResult(result, BehaviorTreeFlowResult.Success);
        }
	}
}
