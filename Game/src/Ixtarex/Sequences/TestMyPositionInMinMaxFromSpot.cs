/*
 * Behaviour tree test that compares the distance between two positions with a fixed range. Init
 * finds the owning object's blackboard. Run resolves both positions, taking the first from the
 * character itself or from a blackboard key, and reports Success or Failure.
 */
using Ixtarex.Engine;
using System.Globalization;
using Ixtarex.Util;
using Easing;
using Ixtarex.Engine.Math;

using Ixtarex.ThirdParty.Behaviac;
using Ixtarex.ThirdParty.Behaviac.Design;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Test Position In Min Max From Spot", "Behaviour Tree/Actions/Positions")]
    public class TestMyPositionInMinMaxFromSpot : BT_ActionBlock
    {
        [BlockProperty] public string MinDist { get; set; }
        [BlockProperty] public string MaxDist { get; set; }

        [BlockProperty] public string MyPosition { get; set; }
        [BlockProperty] public string OtherPosition { get; set; }
        
        private float minDist;
        private float maxDist;

        public TestMyPositionInMinMaxFromSpot()
        {

            DefaultName = "Pos in min max";
            shortDescription = "POS OK";

            MinDist = "3";
            MaxDist = "5";

            MyPosition = "Me!";
            OtherPosition = "OtherPosition";

            // The thresholds are parsed once, here, from the default strings with invariant
            // culture, so Run compares against 3 and 5.
            maxDist = float.Parse(MaxDist, CultureInfo.InvariantCulture);
            minDist = float.Parse(MinDist, CultureInfo.InvariantCulture);
        }

        private Game.BlackBoardComponent BB;
        private Game.BlackBoardComponent.DatedKnowledge MyPosition_kn = null;
        private Game.BlackBoardComponent.DatedKnowledge OtherPosition_kn = null;

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            GameObject gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }

        /// <summary>
        /// Succeeds when the distance from MyPosition ("Me!" is this character's own position) to
        /// OtherPosition lies between the min and max distances, both included.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Failure is set first, so every early return, whether from a missing blackboard or an
            // unresolved position, leaves the block failed.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (BB == null)
                return;

            Vector3 myPosition = BB.CharacterPosition;
            Vector3 otherPosition;
            // With the literal "Me!", short-circuit evaluation skips the extraction and the
            // character position stays in use.
            if (MyPosition != "Me!" && !BB.TryToExtractPosition(MyPosition, ref MyPosition_kn, out myPosition, true))
                return;
            if (!BB.TryToExtractPosition(OtherPosition, ref OtherPosition_kn, out otherPosition, true))
                return;

            float distance = myPosition.Distance(otherPosition);
            // With the range 3 to 5, a distance of 4 or exactly 5 succeeds, while 2.9 fails.
            if (distance >= minDist && distance <= maxDist)
                SetResult(result, BehaviorTreeFlowResult.Success);
        }
    }    
}
