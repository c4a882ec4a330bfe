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
	}
}
