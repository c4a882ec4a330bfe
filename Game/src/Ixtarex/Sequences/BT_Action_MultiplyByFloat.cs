/*
 * Behaviour tree action that multiplies two float values and stores the product on the blackboard
 * of the game object running the sequence. Init must run before Run because it finds the
 * blackboard, and without one every run fails.
 */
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

            // With this default multiplier, the block copies Input to Output unchanged.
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

        /// <summary>
        /// These are passed by reference to the blackboard calls, so whatever the calls store here
        /// stays on this block from one run to the next.
        /// </summary>
        private BlackBoardComponent.FloatKnowledge Input_kn = null;
        private BlackBoardComponent.FloatKnowledge Multiplier_kn = null;
        private BlackBoardComponent.FloatKnowledge Output_kn = null;

        /// <summary>
        /// Writes Input × Multiplier under Output; each may be a literal or a blackboard key. Fails
        /// when either cannot be read.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Failure is set first so that every early return leaves it. Success replaces it only
            // after the write.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (BB == null)
                return;

            float input_f, multiplier_f;
            // The multiplier is not read when the input fails. Example: input 2.5 and multiplier 4
            // write 10 under Output.
            if (!BB.TryToExtractFloat(Input, ref Input_kn, out input_f) || !BB.TryToExtractFloat(Multiplier, ref Multiplier_kn, out multiplier_f))
                return;

            BB.AddKnowledge(Output, ref Output_kn, input_f * multiplier_f, -1f);
            SetResult(result, BehaviorTreeFlowResult.Success);
        }


        #endregion
    }	
}
