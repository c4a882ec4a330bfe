/*
 * Debug block that draws a box at each position stored under a blackboard key, whether it holds
 * one position or a list. Init finds the owning object's blackboard and debug component. Each Run
 * reports Running and fails only when the blackboard is missing. It collects the positions into a
 * reused list and hands them to showDebug, which either creates the boxes under DisplayKey or
 * moves the existing ones.
 */
using Ixtarex.Engine;
using System;
using System.Collections.Generic;
using Ixtarex.Util;
using Easing;
using Ixtarex.Engine.Math;
using Game;
using static Game.BlackBoardComponent;

namespace Ixtarex.Sequences
{
    [SequenceBlock("display positions", "Behaviour Tree/Actions/Debug")]
    class BT_Action_DisplayPositions : BT_ActionBlock
    {
        [BlockProperty] public string Positions { get; set; }
        [BlockProperty] public string DisplayKey { get; set; }
        [BlockProperty] public float AddHeight { get; set; }
        [BlockProperty] public float Size { get; set; }
        /// <summary>
        /// Entries follow the order of ColorType, because Color_ indexes this array by the enum's
        /// integer value; adding a ColorType member without a matching color here makes the setter
        /// throw.
        /// </summary>
        private Color[] myColors = new Color[]
        {
            Color.Green, Color.Orange, Color.Red,Color.Blue,
            Color.Magenta, Color.Yellow, Color.Purple,Color.Cyan,
            Color.Navy, Color.Maroon 
        };
        public enum ColorType
        {
            Green, Orange, Red, Blue,
            Magenta,Yellow, Purple, Cyan,
            Navy, Maroon
        }

        private Color myColor;
        private ColorType iColor;

        [BlockProperty]
        public ColorType Color_
        {
            get
            {
                return iColor;
            }

            set
            {
                iColor = value;
                myColor = myColors[(int) iColor];
            }
        }
        
        private DatedKnowledge Positions_kn = null;

        public BT_Action_DisplayPositions()
        {
            DefaultName = "display positions";
            shortDescription = "DISP POS";

            Positions = "Positions";
            DisplayKey = "Positions_01";
            // Setting through Color_ rather than iColor also fills myColor.
            Color_ = ColorType.Green;
            Size = 0.4f;
        }

        List<Vector3> displayList;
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

            if (!ShowDebug) return;

            if (BB == null)
            {
                SetResult(result, BehaviorTreeFlowResult.Failure);
                return;
            }

            // The list is allocated once and cleared on later runs; if the lookup below fails,
            // nothing is drawn and the previous boxes stay.
            if (displayList == null) displayList = new List<Vector3>();
            else displayList.Clear();


            if (BB.TryToExtractKnowledge(Positions, ref Positions_kn, true))
            {
                // provided key is a list
                if (Positions_kn is IListLocalizable)
                {
                    var count = (Positions_kn as ICountable).getCount();
                    var positionsList = (Positions_kn as IListLocalizable);

                    for (var i = 0; i < count; ++i)
                        displayList.Add(positionsList.Location(i));
                }
                else
                {
                    // Knowledge that is not a list is read as a single location through
                    // FirstLocation.
                    var position = (Positions_kn as ILocalizable).FirstLocation;
                    displayList.Add(position);
                }

                showDebug(displayList);
            }
        }

        private void showDebug(List<Vector3> displayList)
        {
            debugComp.Remove(DisplayKey);            

            bool created;
            var debug = debugComp.getElement(DisplayKey, true, out created);
            
            // An existing element is kept only if it holds exactly one box per position, so that
            // setAABB below updates indexes that exist; otherwise it is dropped and fetched again
            // with create.
            if (!created && (debug.AABB.Count != displayList.Count))
            {
                debugComp.Remove(DisplayKey);
                debug = debugComp.getElement(DisplayKey, true, out created);
            }           


            for (var i = 0; i < displayList.Count; ++i)
            {
                var position = displayList[i];
                // Each box is lifted by AddHeight on Y and drawn with Size and the selected color;
                // a new element gets its boxes added, while a reused one has box i moved in place.
                position.Y += AddHeight;

                if (created)
                    debugComp.addAABB(debug, position, Size, myColor);
                else
                    debugComp.setAABB(debug, i, position, Size, myColor);
            }
        }
    }
}
