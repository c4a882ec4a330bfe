using System;
using Ixtarex.Engine;
using Ixtarex.Util;
using Game;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Editor block holding settings for shuffling a blackboard list.
    /// </summary>
    [SequenceBlock("Shuffle list", "Behaviour Tree/Actions/Lists")]
    class BT_Action_ShuffleList : BT_ActionBlock
    {
        [BlockProperty]
		public string ListToShuffle { get; set; }
		
		[BlockProperty]
		public int NFirstElements { get; set; }
		
		public BT_Action_ShuffleList()
        {
            DefaultName = "Shuffle list";
            shortDescription = "SHFL";
            ListToShuffle = "myList";
			// -1 is the default count of leading elements.
			NFirstElements = -1;
			// One generator per block, created once, so repeated runs keep drawing from the same
			// random sequence.
			rnd = new System.Random();
        }
		
		

		System.Random rnd;
        GameObject gameObject;
        BlackBoardComponent BB;
        public override void Init(IScriptContext context)
        {
            base.Init(context);
            SequenceComponent m_SeqComp = context.GetScriptOwner() as SequenceComponent;
            World world = m_SeqComp.World;
			gameObject = m_SeqComp.GetGameObject() as GameObject;
			BB = gameObject.GetComponent<BlackBoardComponent>();
        }
    }
}
