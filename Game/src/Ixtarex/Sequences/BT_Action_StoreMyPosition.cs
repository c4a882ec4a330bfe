/*
 * Behaviour tree action that writes the owner's current world position to its blackboard under
 * Key. When debug display is on, it also draws a green box at that spot. Init caches the owner,
 * its blackboard and its optional debug component, which Run and showDebug then use.
 */
using Game;
using Ixtarex.Engine.Math;
using Ixtarex.Engine;
using static Game.BlackBoardComponent;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Store my position", "Behaviour Tree/Actions/Misc")]
    class BT_Action_StoreMyPosition : BT_ActionBlock
    {
        BT_Debug debugComp = null;

        private BlackBoardComponent BB;

        GameObject gameObject;

        [BlockProperty]
        public string Key { get; set; }

        private PositionKnowledge Key_kn = null;

        public BT_Action_StoreMyPosition()
        {
            DefaultName = "Store my position";
            shortDescription = "STORE POS";
            Key = "myKey";
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);

            SequenceComponent comp = context.GetScriptOwner() as SequenceComponent;
            gameObject = comp.GetGameObject() as GameObject;

            BB = gameObject.GetComponent<BlackBoardComponent>();
            debugComp = gameObject.GetComponent<BT_Debug>();
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            // Without a blackboard the block fails and draws nothing.
            if (BB == null) return;

            BB.AddKnowledge(Key, ref Key_kn, gameObject.WorldPosition, -1.0f);

            SetResult(result, BehaviorTreeFlowResult.Success);
            if (ShowDebug)
                this.showDebug();
        }

        void showDebug()
        {
            if (debugComp != null)
            {
                bool isnew;
                string key = gameObject.Name + "_StoreMyPosition";
                // The key is per object, so each character keeps one debug element, created on the
                // first call and reused after that.
                var advice = debugComp.getElement(key, true, out isnew);

                float height = CharacterComponent.CharacterHeight();
                Vector3 pos = gameObject.WorldPosition;

                // A new element gets its box added; later calls move the first box to the current
                // position instead of adding another.
                if (isnew)
                    advice.AABB.Add(new BT_Debug.DebugAABB(pos, height, Color.Green, false));
                else
                    advice.AABB[0].initButtom(pos, height, Color.Green);
            }
        }
    }
}
