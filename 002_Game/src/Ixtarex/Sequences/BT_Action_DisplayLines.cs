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
    /// Debug block for lines between positions; Run only reports RUNNING and draws nothing.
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
        /// Maps Color_ indices to a color and its display name; only 0 to 4 are filled.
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
                // An unknown index sets iColor to -1 and leaves myColor unchanged.
                if (indexColorDico.TryGetValue(iColor, out pair))
                {
                    myColor = pair.Key;
                    Color_DISP = pair.Value;
                }
                else { Color_DISP = "unknow color"; iColor = -1; }

                // Notifies after Color_DISP changes so the shown color name refreshes.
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
             
            // Must be filled before Color_ is set below, or index 0 would be reported as unknown.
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

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Running);            
        }        

        private void showDebug(List<Vector3> displayList)
        {
     
        }        
    }
}
