/*
 * Keeps the target positions that the owner can see: Init caches the owner's blackboard, and each
 * Run reads the list under InputPositions, casts a line of sight from the character's head to
 * every target, and rewrites the OutputPositions list with the clear ones.
 */
using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	/// <summary>
	/// Behaviour tree block that selects spots to look at from the target spots list.
	/// </summary>
	[SequenceBlock("Find spots to look at", "Behaviour Tree/Actions/Visibility")]
	class BT_Action_FindSpotsToLookAt : BT_ActionBlock
	{

        [BlockProperty]
        public string OutputPositions { get; set; }

        [BlockProperty]
        public string InputPositions { get; set; }

        /// <summary>
        /// Both properties are blackboard key names.
        /// </summary>
        public BT_Action_FindSpotsToLookAt()
        {
            DefaultName = "Find spots to look at";
            shortDescription = "FSPOTS";
            
            OutputPositions = "SelectedSpots";
            InputPositions = "TargetsSpots";
        }

        /// <summary>
        /// Stays null when the game object has no BlackBoardComponent, and Run then fails at once.
        /// </summary>
        private Game.BlackBoardComponent BB;
        private Game.BlackBoardComponent.DatedKnowledge InputPositions_kn = null;
        private Game.BlackBoardComponent.ListPositionsKnowledge OutputPositions_kn = null;

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            GameObject gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }

        /// <summary>
        /// Writes under OutputPositions the target spots that this character's eyes reach. Succeeds
        /// when there is at least one.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Failure is set first, so every early return leaves the block failed.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            // The input knowledge must implement IListLocalizable, so a key that holds another
            // kind of knowledge fails the block.
            if (BB == null || !BB.TryToExtractKnowledge(InputPositions, ref InputPositions_kn, true) || !(InputPositions_kn is Game.BlackBoardComponent.IListLocalizable))
                return;

            var targets = (Game.BlackBoardComponent.IListLocalizable)InputPositions_kn;
            Vector3 eyes = Game.CharacterComponent.HeadPosition(BB.CharacterPosition);
            BB.TryToExtractOrCreateKnowledge(OutputPositions, ref OutputPositions_kn);
            // The list is cleared before it is filled, so no position from an earlier run is kept,
            // even when no target is visible now.
            OutputPositions_kn.Positions.Clear();
            for (int i = 0; i < targets.getCount(); ++i)
            {
                // A target is kept when nothing in the VisibilityLineOfSight mask crosses the
                // segment from the eyes to it. For example, three targets with one blocked give
                // two outputs and Success.
                if (!BB.World.CollideAnyWithLine(new Line3(eyes, targets.Location(i)), CollisionMask.VisibilityLineOfSight))
                    OutputPositions_kn.Positions.Add(targets.Location(i));
            }

            if (OutputPositions_kn.Positions.Count > 0)
                SetResult(result, BehaviorTreeFlowResult.Success);
        }

        
	}
}
