/*
 * Behaviour-tree action that writes to the blackboard the positions of one list that do not appear
 * in another. Init caches the owner object and its blackboard. Run reads lists A and B by key,
 * filters A against B and replaces the output list with the result. With FailsIfNoIntersection
 * set, the block fails without writing when A and B share no position.
 */
using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	[SequenceBlock("List substract", "Behaviour Tree/Actions/Lists")]
	class BT_Action_ListsSubstract : BT_ActionBlock
	{
        /// <summary>
        /// Input list_A, List_B, if idx_removed_A = idx_removed_B then idx_removed_A++ 
        /// </summary>
        /// Name to init : 
        /// Input List_A
        /// Input List_B
        /// 
        /// Shadow vars

        private Game.BlackBoardComponent BB;
        /// <summary>
        /// Used only in Init to reach the blackboard.
        /// </summary>
        private GameObject gameObject;

        /// <summary>
        /// When true, a subtraction that removes nothing counts as failure, and the output is left
        /// as it was.
        /// </summary>
        [BlockProperty]
        public bool FailsIfNoIntersection { get; set; }

        [BlockProperty]
        public string InputList_A { get; set; }

        [BlockProperty]
        public string InputList_B { get; set; }
        
        [BlockProperty]
        public string OutputList { get; set; }

        public BT_Action_ListsSubstract()
        {
            DefaultName = "Substract Lists";
            shortDescription = "A-B";

            OutputList = "OutputList";
            InputList_A = "List_A";
            InputList_B = "List_B"; 
            
            FailsIfNoIntersection = false;
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            World world = secComp.World;
            gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }

        /// <summary>
        /// Knowledge references, filled on the first lookup and reused on later runs.
        /// </summary>
        private Game.BlackBoardComponent.ListPositionsKnowledge InputList_A_kn = null;
        private Game.BlackBoardComponent.ListPositionsKnowledge InputList_B_kn = null;
        private Game.BlackBoardComponent.ListPositionsKnowledge OutputList_kn = null;

        /// <summary>
        /// Writes the positions of A that B does not hold, in A's order. Fails when a list is
        /// missing, or, with FailsIfNoIntersection, when nothing was taken away.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Failure is set first so that every early return fails.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (BB == null || !BB.TryToExtractKnowledge(InputList_A, ref InputList_A_kn) || !BB.TryToExtractKnowledge(InputList_B, ref InputList_B_kn))
                return;

            // Each element of A is searched for in B with Contains, so a match needs Vector3
            // equality. Example: A = [p1, p2, p3, p2] and B = [p2] gives [p1, p3]; every copy of a
            // matched position goes.
            var difference = InputList_A_kn.Positions.FindAll(x => !InputList_B_kn.Positions.Contains(x));
            // Equal counts mean nothing was removed. An empty A also gives equal counts, so with
            // the flag set it fails.
            if (FailsIfNoIntersection && difference.Count == InputList_A_kn.Positions.Count)
                return;

            // The result is built before the output is cleared and filled.
            BB.TryToExtractOrCreateKnowledge(OutputList, ref OutputList_kn);
            OutputList_kn.Positions.Clear();
            OutputList_kn.Positions.AddRange(difference);
            SetResult(result, BehaviorTreeFlowResult.Success);
        }
	}
}
