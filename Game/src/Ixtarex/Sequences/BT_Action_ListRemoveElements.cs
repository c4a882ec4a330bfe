using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	/// <summary>
	/// Behaviour tree block that removes a range of elements from a blackboard list.
	/// </summary>
	[SequenceBlock("List remove elements", "Behaviour Tree/Actions/Lists")]
	class BT_Action_ListRemoveElements : BT_ActionBlock
	{
        /// <summary>
        /// Should remove elements in 
        /// </summary>
        /// Name to init : 
        /// Input List_A
        /// Input List_B
        /// InputIndexMin
        /// InputIndexMax
        /// 
        /// SHADOW variables

        private Game.BlackBoardComponent BB;

        /// <summary>
        /// This holds the name of a blackboard key, not the list itself.
        /// </summary>
        [BlockProperty]
        public string InputList { get; set; }

        // -1 = last index
        [BlockProperty]
        public string InputIndexBegin { get; set; }

        // -1 = last index
        [BlockProperty]
        public string InputIndexEnd { get; set; }

        public BT_Action_ListRemoveElements()
        {
            DefaultName = "List remove elements";
            shortDescription = "LSTRM";

            InputList = "InOutList"; 
            // The default range runs from index 0 to -1, the last index, which covers the whole
            // list.
            InputIndexBegin = "0";
            InputIndexEnd = "-1";
        }

        /// <summary>
        /// Caches the owner's blackboard. BB stays null if the game object has none.
        /// </summary>
        public override void Init(IScriptContext context)
        {
            base.Init(context);
            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            World world = secComp.World;
            GameObject gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }

        private Game.BlackBoardComponent.ListPositionsKnowledge InputList_kn = null;
        private Game.BlackBoardComponent.FloatKnowledge InputIndexBegin_kn = null;
        private Game.BlackBoardComponent.FloatKnowledge InputIndexEnd_kn = null;

        /// <summary>
        /// Removes the elements from InputIndexBegin to InputIndexEnd, both included (literals or
        /// keys; -1 is the last index). Fails when the list or an index cannot be read, or the
        /// range lies outside the list.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            float begin_f, end_f;
            if (BB == null || !BB.TryToExtractKnowledge(InputList, ref InputList_kn)
                || !BB.TryToExtractFloat(InputIndexBegin, ref InputIndexBegin_kn, out begin_f) || !BB.TryToExtractFloat(InputIndexEnd, ref InputIndexEnd_kn, out end_f))
                return;

            int count = InputList_kn.Positions.Count;
            int begin = (int)begin_f < 0 ? count - 1 : (int)begin_f;
            int end = (int)end_f < 0 ? count - 1 : (int)end_f;
            if (begin < 0 || end >= count || begin > end)
                return;

            InputList_kn.Positions.RemoveRange(begin, end - begin + 1);
            SetResult(result, BehaviorTreeFlowResult.Success);
        }
	}
}
