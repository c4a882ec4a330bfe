/*
 * Computes the straight-line distance between the first locations of two blackboard knowledges and
 * stores it as float knowledge, as a behaviour-tree action. Init fetches the blackboard from the
 * owning object, and Run depends on it, so Init must run first. Run resolves A and B, checks that
 * both are localizable, then writes the distance under Result.
 */
using Ixtarex.Engine;
using Ixtarex.Engine.ScriptInspect;


namespace Ixtarex.Sequences
{
    /// <summary>
    /// Stores the distance between the first locations of A and B as a float under Result.
    /// </summary>
    [SequenceBlock("Compute distance", "Behaviour Tree/Actions/Positions")]
    class BT_Action_ComputeDistance : BT_ActionBlock
    {
        /// <summary>
        /// Set only in Init. Run dereferences it without a null check.
        /// </summary>
        Game.BlackBoardComponent BB = null;


        private Game.BlackBoardComponent.DatedKnowledge A_kn = null;
        private Game.BlackBoardComponent.DatedKnowledge B_kn = null;

        private Game.BlackBoardComponent.FloatKnowledge Result_kn = null;



        public BT_Action_ComputeDistance()
        {
            this.DefaultName = "Compute distance";

            shortDescription = "DST";
        }

        [BlockProperty]
        public string A { get; set; }

        [BlockProperty]
        public string B { get; set; }

        [BlockProperty]
        public string Result { get; set; }

        public override void Init(Ixtarex.Sequences.IScriptContext context)
        {
            base.Init(context);

            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            GameObject gameObject = secComp.GetGameObject() as GameObject;
            this.BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            // Both knowledges must exist and implement ILocalizable; otherwise the result
            // stays Failure.
            this.BB.TryToExtractKnowledge<Game.BlackBoardComponent.DatedKnowledge>(this.A, ref this.A_kn);
            // The return values are not checked. The ILocalizable casts below decide whether to
            // continue.
            this.BB.TryToExtractKnowledge<Game.BlackBoardComponent.DatedKnowledge>(this.B, ref this.B_kn);

            Game.BlackBoardComponent.ILocalizable locA = this.A_kn as Game.BlackBoardComponent.ILocalizable;
            Game.BlackBoardComponent.ILocalizable locB = this.B_kn as Game.BlackBoardComponent.ILocalizable;
            if (locA == null || locB == null)
                return;

            // Only the first location of each knowledge is used.
            Vector3 a = locA.FirstLocation;
            Vector3 b = locB.FirstLocation;

            // For example, first locations (0,0,0) and (3,4,0) store 5.
            this.BB.AddKnowledge(this.Result, ref this.Result_kn, a.Distance(b), -1f);

            // Reached only after the distance has been stored. Until then the result stays
            // Failure.
            SetResult(result, BehaviorTreeFlowResult.Success);
        }

    }
}
