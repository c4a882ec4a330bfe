/*
 * A debug block draws a box at each position of a scored-position list on the blackboard, coloured
 * by score. The constructor builds a jet colormap of nbColors entries once. When debug display is
 * on, Run looks up the list, and showDebug makes two passes: the first finds the lowest and
 * highest score, the second draws a box of edge Size around each location, raised by AddHeight.
 * Colours are relative to the current list, not to fixed score bounds. The block reports Failure
 * only when debug display is on and the blackboard component is missing.
 */
using System;


using Ixtarex.Engine;
using Ixtarex.Engine.ScriptInspect;
using Ixtarex.Sequences;



namespace Ixtarex.Sequences
{
    [SequenceBlock("display scored positions", "Behaviour Tree/Actions/Debug")]
    class BT_Action_DisplayScoredPositions : BT_ActionBlock
    {

        /// <summary>
        /// Number of colormap entries. It is used both to build the map and to index it, so the two
        /// stay in step.
        /// </summary>
        private int nbColors = 255;
        private float[,] myColormap;

        private Game.BlackBoardComponent.ListScoredPositionKnowledge Positions_kn = null;

        public BT_Action_DisplayScoredPositions()
        {
            this.DefaultName = "display scored positions";

            shortDescription = "DISP SC POS";

            Positions = "Positions";
            Size = 0.4f;

            // Built once per block instance, with nbColors entries.
            Game.BT_Debug.ColormapJet(nbColors, out this.myColormap);
        }


        [BlockProperty]
        public string Positions { get; set; }

        [BlockProperty]
        public float AddHeight { get; set; }

        [BlockProperty]
        public float Size { get; set; }




        Game.BlackBoardComponent BB = null;

        GameObject gameObject = null;
        SequenceComponent secComp = null;
        World world = null;

        public override void Init(Ixtarex.Sequences.IScriptContext context)
        {
            base.Init(context);

            secComp = context.GetScriptOwner() as SequenceComponent;
            world = secComp.World;

            gameObject = secComp.GetGameObject() as GameObject;
            this.BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }

        private Color valueToColor(float value, float min, float max)
        {
            // Scales the score against this list's min and max, so colours span the current range.
            return Game.BT_Debug.ValueToColor(value, min, max, this.myColormap, this.nbColors, false);
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {

            SetResult(result, BehaviorTreeFlowResult.Success);

            // With debug display off, nothing is looked up and the result stays Success.
            if (!this.ShowDebug) return;

            if (this.BB == null)
            {
                SetResult(result, BehaviorTreeFlowResult.Failure);
                return;
            }

            if (this.BB.TryToExtractKnowledge<Game.BlackBoardComponent.ListScoredPositionKnowledge>(this.Positions, ref this.Positions_kn))
                this.showDebug(this.Positions_kn);
        }

        private void showDebug(Game.BlackBoardComponent.ListScoredPositionKnowledge scoredPositions_kn)
        {
            // Half of Size on each axis. With Size 0.4 the box runs from centre - 0.2 to centre +
            // 0.2, an edge of 0.4.
            Vector3 perp = Vector3.One * this.Size / 2.0f;

            // Inverted start values, so the first score sets both bounds. For an empty list
            // neither loop runs and nothing is drawn.
            float _min = Single.MaxValue;
            float _max = Single.MinValue;
            int count = scoredPositions_kn.getCount();
            for (int i = 0; i < count; i++)
            {
                float _f = scoredPositions_kn.Score(i);
                // Example: scores 3, 7, 5 give min 3 and max 7. The boxes at 3 and 7 take the two
                // ends of the colormap range.
                if (_f > _max) _max = _f;
                if (_f < _min) _min = _f;
            }


            for (int i = 0; i < count; i++)
            {
                Vector3 center = scoredPositions_kn.Location(i);
                float score_f = scoredPositions_kn.Score(i);
                center.Y += this.AddHeight;
                Color color_i = this.valueToColor(score_f, _min, _max);

                DrawDebug.DrawAABB(center - perp, center + perp, color_i);
            }
        }

    }
}
