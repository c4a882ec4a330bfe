/*
 * Finds which positions of one blackboard list also appear in another and stores them under a
 * third key. Init finds the blackboard component on the owning game object. Run reads both lists,
 * builds the result and overwrites the output list with it.
 */
using System.Collections.Generic;
using Ixtarex.Engine;
using Ixtarex.Util;
using Game;

namespace Ixtarex.Sequences
{
    [SequenceBlock("List intersect", "Behaviour Tree/Actions/Lists")]
    class BT_Action_ListsIntersect : BT_ActionBlock
    {
        [BlockProperty]
		public string InputList_A { get; set; }
		
		[BlockProperty]
		public string InputList_B { get; set; }
		
		[BlockProperty]
		public string OutputList { get; set; }
		
		public BT_Action_ListsIntersect()
        {
            DefaultName = "Intersect Lists";
            shortDescription = "A.I.B";
			OutputList = "OutputList";
            InputList_A = "List_A";
            InputList_B = "List_B";
        }

        BlackBoardComponent BB;
        GameObject gameObject;
        public override void Init(IScriptContext context)
        {
            base.Init(context);
            SequenceComponent m_SeqComp = context.GetScriptOwner() as SequenceComponent;
            World world = m_SeqComp.World;
			gameObject = m_SeqComp.GetGameObject() as GameObject;
			BB = gameObject.GetComponent<BlackBoardComponent>();
		}

        BlackBoardComponent.ListPositionsKnowledge InputList_A_kn = null;
        BlackBoardComponent.ListPositionsKnowledge InputList_B_kn = null;
        BlackBoardComponent.ListPositionsKnowledge OutputList_kn = null;

        /// <summary>
        /// Writes the positions of A that B also holds, in A's order. Fails when a list is
        /// missing.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (BB == null || !BB.TryToExtractKnowledge(InputList_A, ref InputList_A_kn) || !BB.TryToExtractKnowledge(InputList_B, ref InputList_B_kn))
                return;

            // Matching uses the list's Contains, so it relies on Vector3 equality and allows no
            // distance tolerance. Duplicates in A are kept as often as they occur there: for
            // example, A = [p, q, p] and B = [p] give [p, p].
            List<Vector3> intersection = InputList_A_kn.Positions.FindAll(x => InputList_B_kn.Positions.Contains(x));
            BB.TryToExtractOrCreateKnowledge(OutputList, ref OutputList_kn);
            // FindAll has already built the result as a separate list, so clearing the output here
            // cannot change the computed intersection.
            OutputList_kn.Positions.Clear();
            OutputList_kn.Positions.AddRange(intersection);
            SetResult(result, BehaviorTreeFlowResult.Success);
        }
		
    }
}
