using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	/// <summary>
	/// Behaviour tree block that subtracts list B from list A and writes the result to OutputList.
	/// </summary>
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
        private GameObject gameObject;

        /// <summary>
        /// When true, the block is meant to fail if the two lists share no element. It defaults to
        /// false.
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

        /// <summary>
        /// Caches the owner's game object and blackboard. BB stays null without a
        /// BlackBoardComponent.
        /// </summary>
        public override void Init(IScriptContext context)
        {
            base.Init(context);
            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            World world = secComp.World;
            gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }
	}
}
