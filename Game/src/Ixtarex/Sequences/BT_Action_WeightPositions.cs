/*
 * Turns a blackboard list of destinations into a scored list for later blocks to choose from. Init
 * caches the owner's blackboard, and each Run rebuilds the output from the input list, one score
 * per position in the same order.
 */
using Ixtarex.Engine;
using Game;
using System.Xml.Serialization;
using System.Globalization;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Weight Position", "Behaviour Tree/Actions/Path")]
    class BT_Action_WeightPositions : BT_ActionBlock
    {
        /// <summary>
        /// Parsed in the constructor with the invariant culture, so the default "3.0" reads as 3
        /// whatever the machine's locale.
        /// </summary>
        float distanceThreshold_FL;

        #region Editable properties

        [BlockProperty]
        public string InputDestinations
        {
            get;
            set;
        }

        [BlockProperty]
        public string OutputDestinations
        {
            get;
            set;
        }


        [BlockProperty]
        public string DistanceThreshold
        {
            get;
            set;
        }

        public BT_Action_WeightPositions()
        {
            DefaultName = "Weight Positions";
            shortDescription = "WEIGHT POS";

            InputDestinations = "InputDestinations";
            OutputDestinations = "WeightedDestinations";
            DistanceThreshold = "3.0";
            distanceThreshold_FL = float.Parse(DistanceThreshold, CultureInfo.InvariantCulture);
        }
        
        #endregion

        #region IO
        BlackBoardComponent BB;
        BlackBoardComponent.DatedKnowledge InputDestinations_kn = null;
        BlackBoardComponent.ListScoredPositionKnowledge OutputDestinations_kn = null;

        public override void Init(IScriptContext context)
        {
            base.Init(context);

            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            GameObject gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<BlackBoardComponent>();
        }

        /// <summary>
        /// Scores each destination by its nearness to the character, 1 / (1 + distance), so the
        /// nearest scores highest; destinations nearer than the distance threshold, already
        /// reached, score 0. Fails when the destinations are missing.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            // A missing blackboard or input list makes the block fail before the output is
            // touched, so any earlier output stays as it was.
            if (BB == null || !BB.TryToExtractKnowledge(InputDestinations, ref InputDestinations_kn, true) || !(InputDestinations_kn is BlackBoardComponent.IListLocalizable))
                return;

            var destinations = (BlackBoardComponent.IListLocalizable)InputDestinations_kn;
            // Both output lists are cleared before refilling, so Positions and Scores stay the
            // same length and index i of one matches index i of the other.
            BB.TryToExtractOrCreateKnowledge(OutputDestinations, ref OutputDestinations_kn);
            OutputDestinations_kn.Positions.Clear();
            OutputDestinations_kn.Scores.Clear();
            for (int i = 0; i < destinations.getCount(); ++i)
            {
                // With the threshold at 3: a destination 4 away scores 1 / 5 = 0.2, one exactly 3
                // away scores 0.25, and one 2 away scores 0.
                float distance = destinations.Location(i).Distance(BB.CharacterPosition);
                OutputDestinations_kn.Positions.Add(destinations.Location(i));
                OutputDestinations_kn.Scores.Add(distance < distanceThreshold_FL ? 0f : 1f / (1f + distance));
            }
            SetResult(result, BehaviorTreeFlowResult.Success);
        }
        #endregion
    }
}
