/*
 * Two behaviour-tree action blocks that work on positions held in the character's blackboard. One
 * extrapolates the character's position one second ahead from its controller velocity and stores
 * it under PredictedPosition. The other runs only when debug display is on; it reads a list of
 * positions from the blackboard and draws a small coloured box at each. Both fetch the blackboard
 * in Init, so Init must run before Run.
 */
using Ixtarex.Engine;
using System.Collections.Generic;
using Game;
using static Game.BlackBoardComponent;
using GameMath = Ixtarex.Engine.GameMath;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Predict Position", "Behaviour Tree/Actions/Positions")]
    class BT_Action_PredictPosition : BT_ActionBlock
    {

        [BlockProperty]
        public string PredictedPosition
        { get; set; }

        /// <summary>
        /// Passed by reference to AddKnowledge, so the written entry is kept between runs.
        /// </summary>
        BlackBoardComponent.PositionKnowledge PredictedPosition_kn = null;

        BlackBoardComponent BB;

        CharacterControllerComponent controlComp;

        public BT_Action_PredictPosition()
        {
            DefaultName = "Predict Position";
            shortDescription = "PREDPOS";

            PredictedPosition = "PredictedPosition";

        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);

            SequenceComponent sequenceComponent = context.GetScriptOwner() as SequenceComponent;
            GameObject gameObject = sequenceComponent.GetGameObject() as GameObject;

            BB = gameObject.GetComponent<BlackBoardComponent>();
            // The controller is taken from the blackboard; when it is null, Run fails without
            // writing anything.
            controlComp = BB.CharacterController;

        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (controlComp == null)
                return;

            // Fixed one-second horizon: the prediction is position plus velocity times 1. Example:
            // position (0,0,0) with velocity (2,0,1) predicts (2,0,1).
            float timeToReach = 1.0f;

            Vector3 myPos = BB.CharacterPosition;
            Vector3 predictedPos = myPos + timeToReach* controlComp.Velocity;

            BB.AddKnowledge(PredictedPosition, ref PredictedPosition_kn, predictedPos, -1f);

            SetResult(result, BehaviorTreeFlowResult.Success);

        }

    }

    /// <summary>
    /// Debug block that draws an axis-aligned box for each location in a blackboard list. It
    /// succeeds whenever debug display is off, and fails only if debug display is on and no
    /// blackboard was found.
    /// </summary>
    [SequenceBlock("display positions 2", "Behaviour Tree/Actions/Debug")]
    class BT_Action_DisplayPositions2 : BT_ActionBlock
    {
        Color myColor;

        [BlockProperty]
        public string Positions
        { get; set; }

        [BlockProperty]
        public float AddHeight
        { get; set; }

        BlackBoardComponent.DatedKnowledge Positions_kn = null;

        [BlockProperty]
        public string Color_DISP { get; set; }

        /// <summary>
        /// Maps the Color_ index to a colour and its display name. It must be filled before Color_
        /// is set, which the constructor does before assigning 0.
        /// </summary>
        Dictionary<int, KeyValuePair<Color, string>> indexColorDico = new Dictionary<int, KeyValuePair<Color, string>>();

        [BlockProperty]
        public float Size
        { get; set; }

        int iColor;
        /// <summary>
        /// An index missing from indexColorDico sets Color_DISP to an unknown label and iColor to
        /// -1, and leaves myColor at its previous colour.
        /// </summary>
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
                OnChanged();
            }
        }

        public BT_Action_DisplayPositions2()
        {
            DefaultName = "display positions 2";
            shortDescription = "DISP POS 2";

            Positions = "Positions";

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

            Color_ = 0;
            Size = 0.4f;
        }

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
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Success);

            if (!ShowDebug)
                return;


            if (BB == null)
            {
                SetResult(result, BehaviorTreeFlowResult.Failure);
                return;
            }

            // The knowledge must implement IListLocalizable; each entry from 0 to getCount() - 1
            // is copied into a list before drawing. If the key cannot be extracted, nothing is
            // drawn and the result stays Success.
            if (BB.TryToExtractKnowledge<DatedKnowledge>(Positions, ref Positions_kn, true))
            {
                List < Vector3 > displayList = new List<Vector3>();

                BlackBoardComponent.IListLocalizable list_kn = (BlackBoardComponent.IListLocalizable)Positions_kn;
                int count = list_kn.getCount();
                for (int index = 0; index < count; ++index)
                {
                    Vector3 loc = Vector3.Zero;
                    loc = list_kn.Location(index);
                    displayList.Add(loc);
                }
                
                showDebug(displayList);
            }
        }

        void showDebug(List< Vector3 > displayList)
        {
            // hsize is half of Size on every axis, so each box is a cube of edge Size centred on
            // the raised point. Example: Size 0.4, AddHeight 1 and point (1,0,1) give a box from
            // (0.8,0.8,0.8) to (1.2,1.2,1.2).
            Vector3 hsize = Vector3.One * Size / 2.0f;

            for(int i = 0; i < displayList.Count; ++i)
            {
                Vector3 point = displayList[i];
                point.Y += AddHeight;
                DrawDebug.DrawAABB(point - hsize, point + hsize, myColor);

            }
        }


    }
}
