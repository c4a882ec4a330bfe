/*
 * Behaviour tree action that succeeds when the owning object has line of sight to a position
 * stored on its blackboard under the key B. The blackboard is looked up once in Init and reused by
 * each Run.
 */
using Game;
using Ixtarex.Engine.Math;
using Ixtarex.Engine;
using static Game.BlackBoardComponent;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Can See ?", "Behaviour Tree/Actions/Visibility")]
    class BT_Action_CanSee : BT_ActionBlock
    {
        private BlackBoardComponent BB;

        [BlockProperty]
        public string A
        {
            get;
            set;
        }

        [BlockProperty]
        public string B
        {
            get;
            set;
        }

        private DatedKnowledge B_kn = null;

        public BT_Action_CanSee()
        {
            DefaultName = "Can See";
            shortDescription = "SEES?";
            A = "Me";
            B = "Position";
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);

            SequenceComponent comp = context.GetScriptOwner() as SequenceComponent;
            GameObject gameObj = comp.GetGameObject() as GameObject;


            BB = gameObj.GetComponent<BlackBoardComponent>();
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // The result defaults to Failure, so any unmet condition below leaves the block
            // failed.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            // Only the owner itself is supported as the viewer; any other value of A fails.
            if (A == "Me" || A == "me")
            {
                if (BB.TryToExtractKnowledge(B, ref B_kn, true))
                {
                    // The knowledge found under B is read as a location, using its first stored
                    // position.
                    Vector3 pos = (B_kn as BlackBoardComponent.ILocalizable).FirstLocation;

                    if (CharacterComponent.CanSee(BB.GameObject.WorldPosition, pos, BB.World, true))
                        SetResult(result, BehaviorTreeFlowResult.Success);
                }
            }
        }
    }
}
