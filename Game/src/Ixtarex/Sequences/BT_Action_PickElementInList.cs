/*
 * Behaviour-tree action that reads one position from a blackboard list, by index or at random, and
 * writes it under another key. Init caches the owner's blackboard. Run picks the index, checks it
 * against the list's length and then writes the element.
 */
using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	[SequenceBlock("Pick element in list", "Behaviour Tree/Actions/Lists")]
	class BT_Action_PickElementInList : BT_ActionBlock
	{
        private Game.BlackBoardComponent BB;
        private SequenceComponent secComp;
        private GameObject gameObject;
        private World world;

        /// <summary>
        /// Names to init : 
        /// inputList
        /// outputElement (null = success)
        /// index (-1 = random)
        /// </summary>

        [BlockProperty]
        public string InputList { get; set; }

        [BlockProperty]
        public string OutputElement { get; set; }

        /// <summary>
        /// -1 picks an element at random; any other negative value fails.
        /// </summary>
        [BlockProperty]
        public int ElementIndex { get; set; }

        public BT_Action_PickElementInList()
        {
            DefaultName = "Pick in list";
            shortDescription = "NTH";
            
            InputList = "List";
            OutputElement = "Element";
            ElementIndex = -1;
            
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
        /// One random generator per block instance, created together with the block.
        /// </summary>
        private System.Random random = new System.Random();
        private Game.BlackBoardComponent.ListPositionsKnowledge InputList_kn = null;
        private Game.BlackBoardComponent.PositionKnowledge OutputElement_kn = null;

        /// <summary>
        /// Writes the element at ElementIndex (a random one for -1) under OutputElement; with no
        /// OutputElement it only checks the element exists. Fails on a missing list or an index
        /// outside it.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Preset to Failure so that every early return fails.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (BB == null || !BB.TryToExtractKnowledge(InputList, ref InputList_kn))
                return;

            int count = InputList_kn.Positions.Count;
            // Example: with four elements, -1 gives an index from 0 to 3, and an index of 4 fails.
            // With an empty list, -1 stays -1 and fails on the next check.
            int index = ElementIndex == -1 && count > 0 ? random.Next(count) : ElementIndex;
            // An out-of-range index fails before anything is written.
            if (index < 0 || index >= count)
                return;

            if (!string.IsNullOrEmpty(OutputElement))
                BB.AddKnowledge(OutputElement, ref OutputElement_kn, InputList_kn.Positions[index], -1f);
            SetResult(result, BehaviorTreeFlowResult.Success);
        }
	}
}
