/*
 * Behaviour-tree action that copies a randomly chosen position from the head of a blackboard list
 * under an output key. Init creates the random generator and caches the owner's blackboard. Run
 * limits the choice to the first NbFirstElements entries and writes the pick.
 */
using System;

using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	[SequenceBlock("Take random in list", "Behaviour Tree/Actions/Lists")]
	class BT_Action_TakeRandomInList : BT_ActionBlock
	{
        private Game.BlackBoardComponent BB;
        private SequenceComponent secComp;
        private GameObject gameObject;
        private World world;

        /// <summary>
        /// Created anew on every Init.
        /// </summary>
        private System.Random random;

        /// <summary>
        /// Name to init : 
        // List name
        // Output Element name
        /// </summary>

        [BlockProperty]
        public string List { get; set; }

        [BlockProperty]
        public string Output { get; set; }

        /// <summary>
        /// How many leading entries may be picked; any negative value means the whole list.
        /// </summary>
        [BlockProperty]
        public int NbFirstElements { get; set; }
        
        public BT_Action_TakeRandomInList()
        {
            DefaultName = "Take random in list";
            shortDescription = "RND LST";
            
            List = "myList";
            NbFirstElements = -1;
            
        }

        public override void Init(IScriptContext context)
        {
            random = new System.Random();
            base.Init(context);
            secComp = context.GetScriptOwner() as SequenceComponent;
            world = secComp.World;
            gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }

        private Game.BlackBoardComponent.ListPositionsKnowledge List_kn = null;
        private Game.BlackBoardComponent.PositionKnowledge Output_kn = null;

        /// <summary>
        /// Writes a random element among the first NbFirstElements (all of them for -1) under
        /// Output. Fails when the list is missing or empty.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Preset to Failure so that every early return fails.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (BB == null || !BB.TryToExtractKnowledge(List, ref List_kn))
                return;

            int count = List_kn.Positions.Count;
            // Example: with ten elements, NbFirstElements 3 gives an index from 0 to 2, and -1
            // gives 0 to 9. A value of 0, or an empty list, gives n = 0 and fails.
            int n = NbFirstElements < 0 ? count : GameMath.Min(NbFirstElements, count);
            if (n <= 0)
                return;

            // The picked position is written but stays in the list.
            BB.AddKnowledge(Output, ref Output_kn, List_kn.Positions[random.Next(n)], -1f);
            SetResult(result, BehaviorTreeFlowResult.Success);
        }
	}
}
