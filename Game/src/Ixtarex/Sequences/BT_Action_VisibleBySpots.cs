/*
 * Behaviour-tree action that keeps, from a blackboard list of positions, those whose graph spots
 * can see this character. Init caches the owner, its blackboard and the first visibility graph in
 * the world. Run asks the graph once which spots see the head point, filters the input list in
 * order and replaces the output list.
 */
using System.Linq;

using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	[SequenceBlock("Visible by spots", "Behaviour Tree/Actions/Visibility")]
	class BT_Action_VisibleBySpots : BT_ActionBlock
	{

        private Game.BlackBoardComponent BB;
        private Game.CharacterComponent character;
        private GameObject gameObject;
        private SequenceComponent secComp;
        private World world;
        /// <summary>
        /// The first visibility graph found at Init; without it, Run fails.
        /// </summary>
        VisibilityGraphComponent visComp;

        /// <summary>
        /// Chooses the head point: HeightStandUp above the character's position when true,
        /// HeightCrouch when false.
        /// </summary>
        [BlockProperty]
        public bool InputStandUpHeadHeight { get; set; }

        [BlockProperty]
        public string InputPositions { get; set; }

        [BlockProperty]
        public string OutputPositions { get; set; }

        public BT_Action_VisibleBySpots()
        {
            DefaultName = "Visible by spots";
            shortDescription = "VISBY";
            
            OutputPositions = "OutputPositions";
            InputPositions = "InputPositions";
            InputStandUpHeadHeight = false;
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            secComp = context.GetScriptOwner() as SequenceComponent;
            world = secComp.World;
            gameObject = secComp.GetGameObject() as GameObject;
            character = gameObject.GetComponent<Game.CharacterComponent>();
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();

            visComp = world.Root.AllComponents.OfType<VisibilityGraphComponent>().FirstOrDefault();
        }

        private Game.BlackBoardComponent.DatedKnowledge InputPositions_kn = null;
        private Game.BlackBoardComponent.ListPositionsKnowledge OutputPositions_kn = null;

        /// <summary>
        /// Writes under OutputPositions the input positions whose graph spots (standing or
        /// crouching) see this character's head, at standing or crouching height as
        /// InputStandUpHeadHeight says. Fails when an input or the graph is missing.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (BB == null || visComp == null || !BB.TryToExtractKnowledge(InputPositions, ref InputPositions_kn, true) || !(InputPositions_kn is Game.BlackBoardComponent.IListLocalizable))
                return;

            var positions = (Game.BlackBoardComponent.IListLocalizable)InputPositions_kn;
            float headHeight = InputStandUpHeadHeight ? VisibilityGraphComponent.HeightStandUp : VisibilityGraphComponent.HeightCrouch;
            // One graph query per run; its resulting indices are tested against every input
            // position.
            visComp.VisibleBy(gameObject.WorldPosition + Vector3.Up * headHeight, out var visibleIndices, out var lastTileQueried);

            BB.TryToExtractOrCreateKnowledge(OutputPositions, ref OutputPositions_kn);
            OutputPositions_kn.Positions.Clear();
            // Input order is kept in the output.
            for (int i = 0; i < positions.getCount(); ++i)
            {
                // Positions that do not map to a graph index are dropped. A mapped index passes
                // when either it or index + 1 is among the visible indices.
                if (visComp.IndexFromPosition(positions.Location(i), out int index) && (visibleIndices.Contains(index) || visibleIndices.Contains(index + 1)))
                    OutputPositions_kn.Positions.Add(positions.Location(i));
            }
            // Succeeds even when no position qualifies, leaving an empty list.
            SetResult(result, BehaviorTreeFlowResult.Success);
        }
	}
}
