/*
 * A debug block draws a circle at each position stored under a blackboard key, in a colour chosen
 * by index. It draws only when debug display is on. Run looks up the key as DatedKnowledge and
 * turns it into a list of points: every location of a list knowledge, or the single location
 * otherwise. showDebug then resolves the radius, raises each point by AddHeight and draws it. The
 * Color_ property maps an index through a ten-entry table, filled in the constructor, to a drawing
 * colour and a display name. The block reports Failure only when debug display is on and the
 * blackboard component is missing; otherwise it reports Success.
 */
using System.Collections.Generic;


using Ixtarex.Engine;
using Ixtarex.Engine.ScriptInspect;
using Ixtarex.Sequences;

namespace Ixtarex.Sequences
{
    [SequenceBlock("display circles 2", "Behaviour Tree/Actions/Debug")]
    class BT_Action_DisplayCircles2 : BT_ActionBlock
    {
        private Game.BlackBoardComponent.DatedKnowledge Positions_kn = null;
        private Game.BlackBoardComponent.FloatKnowledge Radius_kn = null;

        public BT_Action_DisplayCircles2()
        {
            this.DefaultName = "display circles 2";

            shortDescription = "DISP POS 2";

            Positions = "Positions"; 

            // The table must be filled before Color_ is set, because the setter looks the index up
            // here. The field initializer creates the dictionary before this constructor body
            // runs.
            indexColorDico[0] = new KeyValuePair<Color, string>(Color.Green, "Green");
            indexColorDico[1] = new KeyValuePair<Color, string>(Color.Orange, "Orange");
            indexColorDico[2] = new KeyValuePair<Color, string>(Color.Red, "Red");
            indexColorDico[3] = new KeyValuePair<Color, string>(Color.Blue, "Blue");
            indexColorDico[4] = new KeyValuePair<Color, string>(Color.Magenta, "Magenta");
            indexColorDico[5] = new KeyValuePair<Color, string>(Color.Yellow, "Yellow");
            indexColorDico[6] = new KeyValuePair<Color, string>(Color.Purple, "Purple");
            indexColorDico[7] = new KeyValuePair<Color, string>(Color.Cyan, "Cyan");
            indexColorDico[8] = new KeyValuePair<Color, string>(Color.Navy, "Navy");
            indexColorDico[9] = new KeyValuePair<Color, string>(Color.Maroon, "Maroon");

            // Goes through the setter: index 0 gives myColor Green and Color_DISP "Green".
            Color_ = 0;

            // Radius is a literal or a blackboard key, resolved in showDebug. If it names no
            // FloatKnowledge, no circle is drawn.
            Radius = "0.5";

        }


        private Dictionary<int, KeyValuePair<Color, string>> indexColorDico = new Dictionary<int, KeyValuePair<Color, string>>();
        /// <summary>
        /// Keeps its default value until a valid index is set, and keeps the last valid colour
        /// after an invalid one.
        /// </summary>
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
                
                KeyValuePair<Color, string> kvp;
                // Example: Color_ = 12 is not in the table. Color_DISP becomes "unknow color", the
                // stored index becomes -1, and myColor is left as it was.
                if (indexColorDico.TryGetValue(iColor, out kvp))
                {
                    myColor = kvp.Key;
                    Color_DISP = kvp.Value;
                }
                else
                {
                    Color_DISP = "unknow color";
                    iColor = -1;
                }

                // Called for valid and invalid indices alike.
                this.OnChanged();
            }
        }

        [BlockProperty]
        public string Positions { get; set; }

        [BlockProperty]
        public float AddHeight { get; set; }

        [BlockProperty]
        public string Color_DISP { get; set; }

        [BlockProperty]
        public string Radius { get; set; }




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

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {

            SetResult(result, BehaviorTreeFlowResult.Success);

            // With debug display off, the block returns at once with Success.
            if (!this.ShowDebug) return;
            if (this.BB == null)
            {
                SetResult(result, BehaviorTreeFlowResult.Failure);
                return;
            }

            // A missing key ends the Run quietly with Success.
            if (!this.BB.TryToExtractKnowledge<Game.BlackBoardComponent.DatedKnowledge>(this.Positions, ref this.Positions_kn))
            {
                return;
            }

            List<Vector3> displayList;

            // List knowledge gives its count locations, in index order. Any other knowledge is
            // read as a single ILocalizable location.
            if (this.Positions_kn is Game.BlackBoardComponent.IListLocalizable)
            {
                Game.BlackBoardComponent.IListLocalizable ilist = this.Positions_kn as Game.BlackBoardComponent.IListLocalizable;
                int count = ilist.getCount();
                displayList = new List<Vector3>(count);
                for (int i = 0; i < count; i++)
                    displayList.Add(ilist.Location(i));
            }
            else
            {
                displayList = new List<Vector3>(1);
                displayList.Add((this.Positions_kn as Game.BlackBoardComponent.ILocalizable).Location);
            }

            this.showDebug(displayList);
        }

        private void showDebug(List<Vector3> displayList)
        {
            float rad;
            if (!this.BB.TryToExtractFloat(this.Radius, ref this.Radius_kn, out rad))
            {
                return;
            }

            Vector3 perp = Vector3.One * rad / 2.0f;

            for (int i = 0; i < displayList.Count; i++)
            {
                Vector3 center = displayList[i];
                // Only the drawn centre is raised. AddHeight is 0 unless it is set.
                center.Y += this.AddHeight;

                DrawDebug.DrawCircle(center, rad, this.myColor);
            }
        }

    }

}
