/*
 * Draws debug lines for a behaviour tree from one blackboard position to several others. Init
 * resolves the owning object's blackboard and its debug component. Run reads the start position
 * and the end knowledge from the blackboard by key and builds a point list. When debug display is
 * on, it replaces the lines stored under DisplayKey. Color_ picks the line color by index from a
 * fixed table.
 */
using Ixtarex.Engine;
using System.Collections.Generic;
using Ixtarex.Util;
using Easing;
using Ixtarex.Engine.Math;
using Game;
using static Game.BlackBoardComponent;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Debug block that draws, under a named debug display, a line from the start position to
    /// each of the end positions. Like its sibling display positions, it reports Running.
    /// </summary>
    [SequenceBlock("display lines", "Behaviour Tree/Actions/Debug")]
    class BT_Action_DisplayLines : BT_ActionBlock
    {
        [BlockProperty] public string StartPosition { get; set; }
        [BlockProperty] public string EndPositions { get; set; }
        [BlockProperty] public string DisplayKey { get; set; }
        [BlockProperty] public float AddHeight { get; set; }
        [BlockProperty] public string Color_DISP { get; set; }

        /// <summary>
        /// Index-to-color table behind Color_; each entry pairs the drawn color with the name shown
        /// in Color_DISP.
        /// </summary>
        Dictionary<int, KeyValuePair<Color, string>> indexColorDico = new Dictionary<int, KeyValuePair<Color, string>>();

        private Color myColor;
        private int iColor;

        [BlockProperty]
        public int Color_
        {
            get
            {
                return iColor;
            }

            set
            {
                iColor = value;
                KeyValuePair<Color, string> pair;
                // An unknown index sets the name to the unknown marker and the index to -1, while
                // myColor keeps its previous color.
                if (indexColorDico.TryGetValue(iColor, out pair))
                {
                    myColor = pair.Key;
                    Color_DISP = pair.Value;
                }
                else { Color_DISP = "unknow color"; iColor = -1; }

                this.OnChanged();
            }
        }

        public BT_Action_DisplayLines()
        {
            StartPosition = "StartPosition";
            DefaultName = "display lines";
            shortDescription = "DISP LINES";
            EndPositions = "EndPositions";
            DisplayKey = "Lines_01";            
             
            // The table must be filled before Color_ = 0 below; otherwise index 0 would be unknown
            // and myColor would stay at its default.
            indexColorDico[0] = new KeyValuePair<Color, string>(Color.Green, "Green");
            indexColorDico[1] = new KeyValuePair<Color, string>(Color.Orange, "Orange" );
            indexColorDico[2] = new KeyValuePair<Color, string>(Color.Red, "Red");
            indexColorDico[3] = new KeyValuePair<Color, string>(Color.Blue, "Blue");
            indexColorDico[4] = new KeyValuePair<Color, string>(Color.Magenta, "Magenta");

            Color_ = 0;
        }

        BT_Debug debugComp;
        BlackBoardComponent BB;
        GameObject gameObject;
        SequenceComponent secComp;
        World world;

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            secComp = context.GetScriptOwner() as SequenceComponent;
            world = secComp.World;
            gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<BlackBoardComponent>();
            debugComp = BB.bt_debug;
        }

        /// <summary>
        /// These are kept across runs and passed by reference to the blackboard extraction calls;
        /// Run inspects EndPositions_kn once that lookup succeeds.
        /// </summary>
        DatedKnowledge StartPosition_kn = null;
        DatedKnowledge EndPositions_kn = null;

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Running);

            if (!ShowDebug || debugComp == null)
                return;

            Vector3 start;
            // If either lookup fails, the previous lines stay on screen, because showDebug is then
            // not called.
            if (!BB.TryToExtractPosition(StartPosition, ref StartPosition_kn, out start, true) || !BB.TryToExtractKnowledge(EndPositions, ref EndPositions_kn, true))
                return;

            // The start comes first, then every end position (one for a single position).
            var displayList = new List<Vector3> { start };
            // A list is checked first, so knowledge that is both a list and a single location is
            // drawn as a list. Knowledge that is neither yields only the start point, which clears
            // the lines.
            if (EndPositions_kn is IListLocalizable)
            {
                var ends = EndPositions_kn as IListLocalizable;
                for (var i = 0; i < ends.getCount(); ++i)
                    displayList.Add(ends.Location(i));
            }
            else if (EndPositions_kn is ILocalizable)
                displayList.Add((EndPositions_kn as ILocalizable).Location);

            showDebug(displayList);
        }

        private void showDebug(List<Vector3> displayList)
        {
            // Removing the key first makes each run rebuild the element, so lines never accumulate
            // across runs. Both ends are raised by AddHeight along Up: start (0,0,0), end (1,0,0)
            // and AddHeight 1 give a line from (0,1,0) to (1,1,0).
            debugComp.Remove(DisplayKey);
            bool created;
            var debug = debugComp.getElement(DisplayKey, true, out created);

            var height = Vector3.Up * AddHeight;
            for (var i = 1; i < displayList.Count; ++i)
                debug.Lines.Add(new BT_Debug.DebugLine(displayList[0] + height, displayList[i] + height, myColor));
        }
    }
}
