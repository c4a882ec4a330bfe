/*
 * Randomly reorders the leading part of a blackboard position list in place. Init finds the
 * blackboard component on the owning game object. Run looks the list up by name and shuffles its
 * first elements with the block's own random generator, which the constructor creates once.
 */
using System;
using Ixtarex.Engine;
using Ixtarex.Util;
using Game;

namespace Ixtarex.Sequences
{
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
			NFirstElements = -1;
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

        BlackBoardComponent.ListPositionsKnowledge ListToShuffle_kn = null;

        /// <summary>
        /// Shuffles the first NFirstElements of the list in place (all of it for -1); the rest
        /// keeps its order. Fails when the list is missing.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (BB == null || !BB.TryToExtractKnowledge(ListToShuffle, ref ListToShuffle_kn))
                return;

            var positions = ListToShuffle_kn.Positions;
            // A negative count means the whole list, and larger counts are clamped to its length.
            // For example, NFirstElements 3 on ten items gives n = 3, so only indices 0 to 2 are
            // mixed.
            int n = NFirstElements < 0 ? positions.Count : GameMath.Min(NFirstElements, positions.Count);
            // Fisher–Yates: each step swaps index i with a random index from 0 to i, so every
            // order of the prefix is equally likely. With n of 0 or 1 the loop does nothing, and
            // the block still succeeds.
            for (int i = n - 1; i > 0; --i)
            {
                int j = rnd.Next(i + 1);
                var swap = positions[i];
                positions[i] = positions[j];
                positions[j] = swap;
            }
            SetResult(result, BehaviorTreeFlowResult.Success);
        }
    }
}
