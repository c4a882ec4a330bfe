/*
 * Two behaviour-tree action blocks take and give back an attack token through the character's
 * commanding squad. The request block finds the squad member, blackboard and gameplay components
 * once in Init and builds one token context around the blackboard's character. On each Run it
 * refreshes that context's target from the blackboard and asks CommanderSquad.RequestAttackToken.
 * The release block asks the same commanding squad to release the token held for the blackboard's
 * character. Init must run before Run, because both Runs read fields set there.
 */
using Ixtarex.Engine;
using Ixtarex.Engine.ScriptInspect;
using Ixtarex.Sequences;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Request Attack Token", "Behaviour Tree/Actions/Misc")]
    class BT_Action_RequestAttackToken : BT_ActionBlock
    {
        Game.GameplayComponent gameplayComp = null;
        Game.SquadMemberComponent squadMemberComponent = null;

        /// <summary>
        /// Created once in Init and reused on every Run; only targetObs changes. If the Target key
        /// holds nothing, targetObs keeps the last observation found, or its initial value if none
        /// was ever found.
        /// </summary>
        private Game.SquadComponent.AttackTokenContext attackTokenContext = null; 

        /// <summary>
        /// Cache passed by ref to TryToExtractKnowledge, so later lookups can reuse it.
        /// </summary>
        private Game.BlackBoardComponent.ObservableCharacterInfosKnowledge Target_kn = null;

        public BT_Action_RequestAttackToken()
        {
            this.DefaultName = "Req Attack Token";

            shortDescription = "ATT TOKEN";

            // Default blackboard key for the target.
            this.Target = "Target";
        }
        
        [BlockProperty]
        public string Target { get; set; }

        private Game.BlackBoardComponent BB = null;

        public override void Init(Ixtarex.Sequences.IScriptContext context)
        {
            base.Init(context);

            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            GameObject gameObject = secComp.GetGameObject() as GameObject;

            World world = secComp.World;

            this.squadMemberComponent = gameObject.GetComponent<Game.SquadMemberComponent>();

            this.BB = gameObject.GetComponent<Game.BlackBoardComponent>();
            this.gameplayComp = Game.GameplaySceneExtentions.GetGameplay(world);

            // Built once per block. Run writes only its targetObs field afterwards.
            this.attackTokenContext = new Game.SquadComponent.AttackTokenContext(this.BB.Character, null);
        }


        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Failure is the default. Only the early-exit branch or a granted token turn it into
            // Success.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            // With no SquadMemberComponent on the object, the block stays at Failure.
            if (this.squadMemberComponent == null) return;

            // With no commanding squad, or in any match type other than Survivor, no token is
            // asked for and the block succeeds straight away.
            if (this.squadMemberComponent.CommanderSquad == null || this.gameplayComp.CurrentMatchType != Game.MatchType.Survivor)
            {
                SetResult(result, BehaviorTreeFlowResult.Success);
                return;
            }

            if(this.BB.TryToExtractKnowledge<Game.BlackBoardComponent.ObservableCharacterInfosKnowledge>(this.Target, ref this.Target_kn))
                this.attackTokenContext.targetObs = this.Target_kn.Observation;

            // If the squad refuses the request, Failure set above stays.
            if (this.squadMemberComponent.CommanderSquad.RequestAttackToken(this.attackTokenContext))
                SetResult(result, BehaviorTreeFlowResult.Success);
        }

    }

    [SequenceBlock("Release Attack Token", "Behaviour Tree/Actions/Misc")]
    class BT_Action_ReleaseAttackToken : BT_ActionBlock
    {
        Game.BlackBoardComponent BB = null;

        public BT_Action_ReleaseAttackToken()
        {
            this.DefaultName = "Rel Attack Token";

            shortDescription = "REL TOKEN";

        }
        

        public override void Init(Ixtarex.Sequences.IScriptContext context)
        {
            base.Init(context);

            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            GameObject gameObject = secComp.GetGameObject() as GameObject;

            World world = secComp.World;


            // Only the blackboard is kept; the squad member and its commander are read through it
            // on every Run.
            this.BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Success is the default. Having no commanding squad also ends in Success, with
            // nothing released.
            SetResult(result, BehaviorTreeFlowResult.Success);


            // The only Failure case is a blackboard with no squad member.
            if (this.BB.SquadMember == null)
            {
                SetResult(result, BehaviorTreeFlowResult.Failure);
                return;
            }

            if (this.BB.SquadMember.CommanderSquad != null)
                this.BB.SquadMember.CommanderSquad.ReleaseAttackToken(this.BB.Character);
        }

    }
}
