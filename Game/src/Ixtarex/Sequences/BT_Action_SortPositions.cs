/*
 * Behaviour-tree action that reorders a blackboard list of positions and writes the result under
 * another key. SortBy chooses one of three modes: distance to a centre, weight, or weight
 * descending with distance as tie-break. Its setter keeps a readable label in SortBy_DISP. Run
 * sorts the indices of the input list rather than the positions, so a scored list keeps each score
 * with its position. It writes a scored list when the input was scored and a plain list otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	[SequenceBlock("Positions sorting", "Behaviour Tree/Actions/Positions")]
	class BT_Action_SortPositions : BT_ActionBlock
	{

        /// <summary>
        /// Names to init : 
        /// -- Input center position
        /// -- Input list of vectors3
        /// -- Output list of vectors3 sorted
        /// 
        /// SHADOW variables
        /// -- BOOL is Ascending ?
        /// -- ENUM 0 : Distance asc, 1 : Weight desc, 2 : Weight desc then closest second
        private const int iENUM_SortBy_Distance   = 0;
        private const int iENUM_SortBy_Weight     = 1;
        private const int iENUM_SortBy_DescThenProb   = 2;
        /// <summary>
        /// Backing field of SortBy; the setter only lets 0, 1 or 2 in.
        /// </summary>
        private int iSortBy;

        private GameObject gameObject;
        private Game.BlackBoardComponent BB;

        [BlockProperty]
        public string CenterPosition { get; set; }

        [BlockProperty]
        public string InputList { get; set; }

        [BlockProperty]
        public string OutputList { get; set; }

        [BlockProperty]
        public bool Ascending { get; set; }

        /// <summary>
        /// Display label, rewritten by the SortBy setter on every change.
        /// </summary>
        [BlockProperty]
        public string SortBy_DISP { get;set; }

        [BlockProperty]
        public int SortBy {
            get { return iSortBy; }
            // An out-of-range value is replaced through a recursive call with Distance, which sets
            // the field and the label. Example: SortBy = 7 leaves iSortBy at 0 with the label
            // Distance. OnChanged then runs twice, once inside the recursive call and once here.
            set { if (value == iENUM_SortBy_Distance) { iSortBy = value; SortBy_DISP = "Distance"; }
                  else if (value == iENUM_SortBy_Weight)
                  { iSortBy = value; SortBy_DISP = "Weights"; }
                  else if (value == iENUM_SortBy_DescThenProb)
                  { iSortBy = value; SortBy_DISP = "Weights desc then Distance asc"; }
                  else 
                  { SortBy =  iENUM_SortBy_Distance; }

                OnChanged();
            }
        }

        public BT_Action_SortPositions()
        {
            DefaultName = "Sort Positions";
            shortDescription = "SORTPOS";
            
            OutputList = "OutputList";
            InputList = "InputPositions";
            Ascending = true; 
            CenterPosition = "CenterPosition";
            // Set through the property so the label is filled from the start.
            SortBy = iENUM_SortBy_Distance;
            
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            World world = secComp.World;
            gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }

        /// <summary>
        /// Knowledge references, filled on the first lookup and reused. The output has one
        /// reference per list kind because a scored input is written back as scored.
        /// </summary>
        private Game.BlackBoardComponent.DatedKnowledge CenterPosition_kn = null;
        private Game.BlackBoardComponent.DatedKnowledge InputList_kn = null;
        private Game.BlackBoardComponent.ListPositionsKnowledge OutputPositions_kn = null;
        private Game.BlackBoardComponent.ListScoredPositionKnowledge OutputScored_kn = null;

        /// <summary>
        /// Writes the input list sorted under OutputList: by distance to CenterPosition, by weight
        /// (a scored list), or by weight descending then distance ascending. Ascending false
        /// reverses the first two. A scored list stays scored. Fails when an input is missing, or
        /// weights are asked of a list without them.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            Vector3 center;
            // The input must be a list of positions, and the centre must resolve to a position
            // even for weight-only sorting.
            if (BB == null || !BB.TryToExtractKnowledge(InputList, ref InputList_kn) || !(InputList_kn is Game.BlackBoardComponent.IListLocalizable)
                || !BB.TryToExtractPosition(CenterPosition, ref CenterPosition_kn, out center, true))
                return;

            var list = (Game.BlackBoardComponent.IListLocalizable)InputList_kn;
            var scored = InputList_kn as Game.BlackBoardComponent.ListScoredPositionKnowledge;
            // Plain lists have no weights, so distance is the only sort possible for them.
            if (scored == null && iSortBy != iENUM_SortBy_Distance)
                return;

            // Sorting indices keeps each position paired with its score.
            var order = new List<int>();
            for (int i = 0; i < list.getCount(); ++i)
                order.Add(i);

            Func<int, float> distance = i => list.Location(i).DistanceSq(center);
            // Only called when scored is not null, which the check above ensures.
            Func<int, float> weight = i => scored.Score(i);
            IOrderedEnumerable<int> sorted;
            // LINQ ordering is stable, so ties keep their input order.
            if (iSortBy == iENUM_SortBy_Distance)
                sorted = Ascending ? order.OrderBy(distance) : order.OrderByDescending(distance);
            else if (iSortBy == iENUM_SortBy_Weight)
                sorted = Ascending ? order.OrderBy(weight) : order.OrderByDescending(weight);
            else
                sorted = order.OrderByDescending(weight).ThenBy(distance);

            // sorted is evaluated twice, here and for the scores. Both passes give the same order,
            // so positions and scores stay aligned.
            var positions = sorted.Select(i => list.Location(i)).ToList();
            if (scored != null)
            {
                var scores = sorted.Select(weight).ToList();
                // Here the output key holds a scored list; in the other branch it holds a plain
                // list, following the input's kind.
                BB.TryToExtractOrCreateKnowledge(OutputList, ref OutputScored_kn);
                OutputScored_kn.Positions.Clear();
                OutputScored_kn.Positions.AddRange(positions);
                OutputScored_kn.Scores.Clear();
                OutputScored_kn.Scores.AddRange(scores);
            }
            else
            {
                BB.TryToExtractOrCreateKnowledge(OutputList, ref OutputPositions_kn);
                OutputPositions_kn.Positions.Clear();
                OutputPositions_kn.Positions.AddRange(positions);
            }
            SetResult(result, BehaviorTreeFlowResult.Success);
        }
	}
}
