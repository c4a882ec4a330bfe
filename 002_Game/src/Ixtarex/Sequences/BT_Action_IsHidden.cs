using Ixtarex.Engine;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Behaviour tree block that succeeds if this character can see any other active character.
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
        private void addHunterToSeenByList(string name, Vector3 hunterPosition)
        {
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
            // Failure is the default, so a missing blackboard or nobody in sight both end in
            // FAILURE.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (BB == null)
            {
                return;
            }

            // - estimer la position des players
            Vector3 myPosition = gameObject.WorldPosition + (Vector3.Up * Game.CharacterComponent.CharacterHeight());
            // Every visible character is processed, not just the first. SUCCESS is set again for
            // each one.
            foreach (Game.CharacterComponent charComp in world.EnumerateActiveComponents<Game.CharacterComponent>())
            {
                // Excludes itself, then relies on the character's own CanSee test.
                if (charComp.GameObject != gameObject && character.CanSee(charComp))
                {
                    SetResult(result, BehaviorTreeFlowResult.Success);
                    addHunterToSeenByList(charComp.GameObject.Name, charComp.GameObject.WorldPosition);
                }
            }
        }
	}
}
