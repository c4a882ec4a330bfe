using System.Linq;

using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	/// <summary>
	/// Behaviour tree block that gathers visibility graph spots within DistanceMax of an input
	/// position.
	/// </summary>
	[SequenceBlock("Spots around position", "Behaviour Tree/Actions/Positions")]
	class BT_Action_SpotsAround : BT_ActionBlock
	{
        Game.BlackBoardComponent BB = null;
        VisibilityGraphComponent visComp = null;

		[BlockProperty]
        public string InputPosition { get; set; }

		[BlockProperty]
        public string OutputPositions { get; set; }
        
        /// <summary>
        /// This is a blackboard key name, resolved as a FloatKnowledge, not a literal distance.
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

            // Uses the first VisibilityGraphComponent in the world, and stays null if there is
            // none.
            visComp = world.Root.AllComponents.OfType<VisibilityGraphComponent>().FirstOrDefault();
        }
	}
}
