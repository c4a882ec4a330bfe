using Ixtarex.Engine;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Behaviour tree block that succeeds if no other active character can see this character.
    /// Those that can are listed as positions under "SeenByList".
    /// </summary>
    [SequenceBlock("Is Hidden ?", "Behaviour Tree/Actions/Visibility")]
        class BT_Action_IsHidden : BT_ActionBlock
        {
        private Game.BlackBoardComponent BB;
        private SequenceComponent secComp;
        private GameObject gameObject;
        private World world;
        private Game.CharacterComponent character;

        public BT_Action_IsHidden()
        {
            DefaultName = "Is Hidden";
            shortDescription = "HID?";
        }
        private Game.BlackBoardComponent.ListPositionsKnowledge SeenByList_kn = null;

        private void addHunterToSeenByList(string name, Vector3 hunterPosition)
        {
            SeenByList_kn.Positions.Add(hunterPosition);
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            secComp = context.GetScriptOwner() as SequenceComponent;
            gameObject = secComp.GetGameObject() as GameObject;
            character = gameObject.GetComponent<Game.CharacterComponent>();
            world = secComp.World;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // A missing blackboard ends in Failure; otherwise the character is hidden until
            // someone is found who sees it.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (BB == null)
            {
                return;
            }

            SetResult(result, BehaviorTreeFlowResult.Success);
            BB.TryToExtractOrCreateKnowledge("SeenByList", ref SeenByList_kn);
            SeenByList_kn.Positions.Clear();

            // - estimer la position des players
            Vector3 myPosition = gameObject.WorldPosition + (Vector3.Up * Game.CharacterComponent.CharacterHeight());
            // Every character that sees this one is listed, not just the first.
            foreach (Game.CharacterComponent charComp in world.EnumerateActiveComponents<Game.CharacterComponent>())
            {
                // Excludes itself, then relies on the other character's CanSee test.
                if (charComp.GameObject != gameObject && charComp.CanSee(character))
                {
                    SetResult(result, BehaviorTreeFlowResult.Failure);
                    addHunterToSeenByList(charComp.GameObject.Name, charComp.GameObject.WorldPosition);
                }
            }
        }
	}
}
