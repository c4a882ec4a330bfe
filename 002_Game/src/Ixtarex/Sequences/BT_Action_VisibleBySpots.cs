using System.Linq;

using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	/// <summary>
	/// Behaviour tree block that keeps the input positions from which this character can be seen.
	/// </summary>
	[SequenceBlock("Visible by spots", "Behaviour Tree/Actions/Visibility")]
	class BT_Action_VisibleBySpots : BT_ActionBlock
	{

        private Game.BlackBoardComponent BB;
        private Game.CharacterComponent character;
        private GameObject gameObject;
        private SequenceComponent secComp;
        private World world;
        VisibilityGraphComponent visComp;

        /// <summary>
        /// When true, visibility is meant to be tested at standing head height.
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

            // Takes the first VisibilityGraphComponent in the scene. It is null when the scene has
            // none.
            visComp = world.Root.AllComponents.OfType<VisibilityGraphComponent>().FirstOrDefault();
        }
	}
}
