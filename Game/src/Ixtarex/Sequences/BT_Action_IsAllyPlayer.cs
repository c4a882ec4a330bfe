/*
 * A behaviour-tree check succeeds when the player's squad member is in the same squad as this
 * character. It can also write the player's game object to the blackboard. Init finds the player
 * through the world's character cache and subscribes to BT root activation events on the world;
 * OnStop unsubscribes. The handlers change the cached player squad member: it is cleared when a BT
 * root on that member activates, and set to any member of our squad whose BT root deactivates. Run
 * reads only this cached value, so its answer depends on the first lookup and on those events.
 */
using System.Linq;

using Ixtarex.Engine;
using Ixtarex.Engine.ScriptInspect;
using Ixtarex.Util;
using Ixtarex.Sequences;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Is Ally With Player", "Behaviour Tree/Actions/Squad")]
    class BT_Action_IsAllyPlayer : BT_ActionBlock 
    {
        /// <summary>
        /// Set by findPlayer and changed by the two event handlers. Null makes Run fail.
        /// </summary>
        private Game.SquadMemberComponent squadMemberPlayer = null;
        private Game.SquadMemberComponent mySquadMember = null;

        private Game.BlackBoardComponent.GameObjectKnowledge playerGameObject_kn = null;

        public BT_Action_IsAllyPlayer()
        {
            this.DefaultName = "Ally with player ?";

            shortDescription = "ALLY PL ?";         
        }


        [BlockProperty]
        public string OutPlayer { get; set; }

        private Game.BlackBoardComponent BB = null;

        public override void Init(Ixtarex.Sequences.IScriptContext context)
        {
            base.Init(context);

            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            GameObject gameObject = secComp.GetGameObject() as GameObject;
            this.BB = gameObject.GetComponent<Game.BlackBoardComponent>();

            this.mySquadMember = this.BB.SquadMember;

            // Runs once, at Init. Later changes come only through the events bound below.
            this.findPlayer();

            this.bindSceneEvents(this.BB.World);
        }

        public override void OnStop(IScriptContext context)
        {
            base.OnStop(context);

            this.unbindSceneEvents(this.BB.World);
        }

        private void bindSceneEvents(World world)
        {
            world.AddHandler<Game.BT_Root.BtRootActivationEventArgs>(Game.BT_Root.BtRootActivateEvent, OnBtRootActivated);
            world.AddHandler<Game.BT_Root.BtRootActivationEventArgs>(Game.BT_Root.BtRootDeactivateEvent, OnBtRootDeactivated);
        }

        private void unbindSceneEvents(World world)
        {
            world.RemoveHandler<Game.BT_Root.BtRootActivationEventArgs>(Game.BT_Root.BtRootActivateEvent, OnBtRootActivated);
            world.RemoveHandler<Game.BT_Root.BtRootActivationEventArgs>(Game.BT_Root.BtRootDeactivateEvent, OnBtRootDeactivated);
        }

        private void OnBtRootActivated(object sender, Game.BT_Root.BtRootActivationEventArgs args)
        {
            // When the player's own BT root activates, the cache is dropped and Run fails from
            // then on.
            if (this.squadMemberPlayer == null) return;
            Game.SquadMemberComponent squadMember = args.Root.GameObject.GetComponent<Game.SquadMemberComponent>();
            if (squadMember == null) return;
            if(squadMember == this.squadMemberPlayer) this.squadMemberPlayer = null;
        }

        private void OnBtRootDeactivated(object sender, Game.BT_Root.BtRootActivationEventArgs args)
        {
            Game.SquadMemberComponent squadMember = args.Root.GameObject.GetComponent<Game.SquadMemberComponent>();
            if (squadMember == null) return;
            // Any member of our squad whose BT root deactivates becomes the cached player member,
            // replacing an earlier one.
            if (squadMember.SameSquad(this.mySquadMember)) this.squadMemberPlayer = squadMember;
        }

        private bool findPlayer()
        {
            this.squadMemberPlayer = null;

            // Takes the first character in the cache flagged IsPlayer. Its squad member is read
            // from player.Player.GameObject.
            Game.CharacterComponent player = Game.CharacterCacheSceneExtentions.GetCharacterCache(this.BB.World).Characters.Where(c => c.Character.IsPlayer).Select(c => c.Character).FirstOrDefault();
            if (player != null) this.squadMemberPlayer = player.Player.GameObject.GetComponent<Game.SquadMemberComponent>();

            return this.squadMemberPlayer != null;
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {            
            // Failure by default. With no own squad member or no cached player, nothing is
            // written.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (this.mySquadMember == null || this.squadMemberPlayer == null)
                return;

            // The player object is written before the squad test, so OutPlayer is filled even when
            // the block then fails.
            if (this.OutPlayer != null && this.OutPlayer != "")
            {
                this.BB.TryToExtractOrCreateKnowledge<Game.BlackBoardComponent.GameObjectKnowledge>(this.OutPlayer, ref this.playerGameObject_kn);
                this.playerGameObject_kn.Set(this.squadMemberPlayer.GameObject, -1.0f, this.BB.World);
            }

            // Same squad gives Success. A different squad leaves Failure.
            if (this.squadMemberPlayer.SameSquad(this.mySquadMember))
                SetResult(result, BehaviorTreeFlowResult.Success);

        }
    }
}
