/*
 * Behaviour-tree action that lists the standing spots of the visibility graph near a position.
 * Init caches the owner's blackboard and the first visibility graph in the world. Run reads the
 * centre and the radius from the blackboard, scans every graph index and replaces the output list
 * with the spots within reach.
 */
using System.Linq;

using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	[SequenceBlock("Spots around position", "Behaviour Tree/Actions/Positions")]
	class BT_Action_SpotsAround : BT_ActionBlock
	{
        Game.BlackBoardComponent BB = null;
        /// <summary>
        /// The first visibility graph found at Init; without it, Run fails.
        /// </summary>
        VisibilityGraphComponent visComp = null;

		[BlockProperty]
        public string InputPosition { get; set; }

		[BlockProperty]
        public string OutputPositions { get; set; }
        
        /// <summary>
        /// The radius, read through TryToExtractFloat; the constructor gives it no default.
        /// </summary>
        [BlockProperty]
        public string DistanceMax { get; set; }

        private Game.BlackBoardComponent.DatedKnowledge InputPosition_kn = null;
        private Game.BlackBoardComponent.FloatKnowledge DistanceMax_kn = null;


        public BT_Action_SpotsAround()
		{
			DefaultName = "Spots around position";
            shortDescription = "AROUND";

            OutputPositions = "OutputPositions";
            InputPosition = "InputPosition";
        }

		public override void Init(IScriptContext context)
		{
            base.Init(context);
            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            World world = secComp.World;
            GameObject gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();

            visComp = world.Root.AllComponents.OfType<VisibilityGraphComponent>().FirstOrDefault();
        }

        private Game.BlackBoardComponent.ListPositionsKnowledge OutputPositions_kn = null;

        /// <summary>
        /// Writes under OutputPositions the standing spots of the visibility graph within
        /// DistanceMax of InputPosition (on the ground plane). Fails when an input or the graph is
        /// missing.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            Vector3 center;
            float distanceMax;
            if (BB == null || visComp == null || !BB.TryToExtractPosition(InputPosition, ref InputPosition_kn, out center, true)
                || !BB.TryToExtractFloat(DistanceMax, ref DistanceMax_kn, out distanceMax))
                return;

            // The output is cleared only after both inputs resolve, so a failed run leaves the
            // previous result in place.
            BB.TryToExtractOrCreateKnowledge(OutputPositions, ref OutputPositions_kn);
            OutputPositions_kn.Positions.Clear();
            for (int i = 0; i < visComp.Count; ++i)
            {
                Vector3 spot = visComp.PositionFromIndex(i);
                // Compares the squared horizontal distance with the squared radius. Example:
                // radius 5 gives 25, and a spot 3 and 4 units off on the two ground axes gives 9 +
                // 16 = 25, so it is kept. Crouching spots are skipped.
                if (!visComp.IsCrouchIndex(i) && spot.Distance2DSq(center) <= distanceMax * distanceMax)
                    OutputPositions_kn.Positions.Add(spot);
            }
            // Succeeds even when no spot lies in range, leaving an empty list.
            SetResult(result, BehaviorTreeFlowResult.Success);
        }
	}
}
