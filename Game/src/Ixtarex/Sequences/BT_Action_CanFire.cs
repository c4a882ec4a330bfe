/*
 * Asks the character's awareness component whether it can fire at a position taken from the
 * blackboard. Init collects the character, animator, cover and awareness components from the
 * blackboard, and takes the first CoverEnvironmentComponent under the world root. Run looks up the
 * DatedKnowledge named by B and passes it, the height offset and those components to
 * RequestCanFire. If the key holds no such knowledge, the block reports Success rather than
 * Failure.
 */
using Ixtarex.Engine;
using Ixtarex.Engine.ScriptInspect;
using System.Linq;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Can Fire ?", "Behaviour Tree/Actions/Visibility")]
    class BT_Action_CanFire : BT_ActionBlock
    {
        Game.CoverEnvironmentComponent coverEnvComp = null;
        Game.CharacterAnimatorComponent charAnimComp = null;
        Game.CharacterComponent charComp = null;

        Game.BlackBoardComponent BB = null;
        Game.CoverComponent coverComp = null;
        Game.AwarenessComponent awareness = null;

        private Game.BlackBoardComponent.DatedKnowledge B_kn = null;


        public BT_Action_CanFire()
        {
            this.DefaultName = "Can Fire";

            shortDescription = "FIRE?";

            // Default key "Position". B_addHeight starts at 1.0 and is handed to RequestCanFire as
            // the height offset.
            this.B = "Position";

            this.B_addHeight = 1.0f;
        }

        [BlockProperty]
        public string B { get; set; }

        [BlockProperty]
        public float B_addHeight { get; set; }


        public override void Init(Ixtarex.Sequences.IScriptContext context)
        {
            base.Init(context);

            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            GameObject gameObject = secComp.GetGameObject() as GameObject;
            this.BB = gameObject.GetComponent<Game.BlackBoardComponent>();
            this.charComp = this.BB.Character;
            this.charAnimComp = this.BB.CharacterAnimator;

            World world = secComp.World;
            // FirstOrDefault gives null when the world root holds no CoverEnvironmentComponent;
            // that null is passed on unchanged.
            this.coverEnvComp = world.Root.AllComponents.OfType<Game.CoverEnvironmentComponent>().FirstOrDefault();
            this.coverComp = this.BB.CoverComponent;
            this.awareness = this.BB.Awareness;
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Failure by default. A negative answer from RequestCanFire leaves it.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (this.BB.TryToExtractKnowledge<Game.BlackBoardComponent.DatedKnowledge>(this.B, ref this.B_kn))
            {
                if (awareness.RequestCanFire(this.B_kn, this.B_addHeight, this.charComp, this.charAnimComp, coverComp, coverEnvComp, this.ShowDebug))
                    SetResult(result, BehaviorTreeFlowResult.Success);
            }
            else
            {
                // A missing or wrong-typed knowledge under B makes the block succeed without
                // asking awareness at all.
                SetResult(result, BehaviorTreeFlowResult.Success);
            }
        }
    }
}
