using Ixtarex.Engine;
using Game;
using System.Xml.Serialization;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Multiply by float", "Behaviour Tree/Actions/Misc")]
    class BT_Action_MultiplyByFloat: BT_ActionBlock
    {

        #region Editable properties

        [BlockProperty]
        public string Input
        {
            get;
            set;
        }

        [BlockProperty]
        public string Multiplier
        {
            get;
            set;
        }

        [BlockProperty]
        public string Output
        {
            get;
            set;
        }

        public BT_Action_MultiplyByFloat()
        {
            DefaultName = "Multiply by float";
            shortDescription = "MULT";

            Multiplier = "1.0";
        }

        #endregion

        #region IO
        BlackBoardComponent BB;

        public override void Init(IScriptContext context)
        {
            base.Init(context);

            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;

            GameObject gameObject = secComp.GetGameObject() as GameObject;
            // The blackboard comes from the game object that owns the sequence.
            BB = gameObject.GetComponent<BlackBoardComponent>();
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // This block only ever reports Running, never Success.
            SetResult(result, BehaviorTreeFlowResult.Running);
        }


        #endregion
    }	
}
