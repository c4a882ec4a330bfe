using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
    /// <summary>
    /// Behaviour tree block that takes the game object nearest to a position out of a blackboard
    /// list.
    /// </summary>
    [SequenceBlock("Pop nearest GO", "Behaviour Tree/Actions/Misc")]
	class BT_Action_PopNearestGO : BT_ActionBlock
	{
        private Game.BlackBoardComponent BB;
        private SequenceComponent secComp;
        private GameObject gameObject;
        private World world;


        [BlockProperty]
        public string InputPosition { get; set; }
        
        [BlockProperty]
        public string InputGameObjectsList { get; set; }
        
        /// <summary>
        /// This holds the blackboard key that receives the nearest object. The property name is
        /// used as it stands.
        /// </summary>
        [BlockProperty]
        public string OuputNearest { get; set; }

        public BT_Action_PopNearestGO()
        {
            DefaultName = "Pop nearest";
            shortDescription = "POP";

            InputPosition = "Position";
            InputGameObjectsList = "GameObjectsList";
            OuputNearest = "Nearest";
        }

        /// <summary>
        /// Caches world, game object and blackboard from the sequence owner.
        /// </summary>
        public override void Init(IScriptContext context)
        {
            base.Init(context);
            secComp = context.GetScriptOwner() as SequenceComponent;
            world = secComp.World;
            gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }
	}
}
