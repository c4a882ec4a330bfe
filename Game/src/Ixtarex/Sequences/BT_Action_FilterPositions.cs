/*
 * Keeps the blackboard positions that pass one of two tests and writes them as a list under
 * another key. The filter mode is stored in filterType through the Comparator property, whose
 * setter also updates the displayed operator name and decides which property groups the editor
 * shows. Init finds the blackboard and debug components on the owning game object. Run reads the
 * inputs for the current mode, tests each position, writes the ones that pass and, with debugging
 * on, draws one box per input position coloured by the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Util;
using Game;
namespace Ixtarex.Sequences
{
    [SequenceBlock("Filter positions", "Behaviour Tree/Actions/Misc")]
    class BT_Action_FilterPositions : BT_ActionBlock
    {
		
		public enum FilterType
		{
			DistanceFromPoint,
			InFrontOf
		}
		
		/// <summary>
		/// Starts as InFrontOf, but the constructor sets Comparator to 0, so a new block uses
		/// DistanceFromPoint.
		/// </summary>
		FilterType filterType = FilterType.InFrontOf;
		
        [BlockProperty]
        public string InputPositions { get; set; }
		[BlockProperty]
        public string FilteredPositions { get; set; }


		[BlockProperty] public string DISP_Operator { get; set; }
        [BlockProperty]
        public int Comparator
        {
            get { return (int)filterType; }
            // A value outside the enum is still stored in filterType and shown as "Unknown"; Run
            // then treats it like InFrontOf, since it only tests for DistanceFromPoint.
            set
            {
				filterType = (FilterType)value;
				if (filterType == FilterType.DistanceFromPoint) DISP_Operator = "DistanceFromPoint";
				else if(filterType == FilterType.InFrontOf) DISP_Operator = "InFrontOf";
				else DISP_Operator = "Unknown";
                OnChanged();
            }
        }
		
		[BlockProperty][VisibleIf("show_DistanceFromPoint_properties")] public string DistanceFromPoint_Center { get; set; }
		[BlockProperty][VisibleIf("show_DistanceFromPoint_properties")] public string DistanceFromPoint_Radius { get; set; }
		[BlockProperty][VisibleIf("show_DistanceFromPoint_properties")] public bool DistanceFromPoint_InsideRadius { get; set; }
		/// <summary>
		/// The VisibleIf attributes above refer to this property by its name as a string, so the
		/// two have to stay in step.
		/// </summary>
		bool show_DistanceFromPoint_properties { get { return filterType == FilterType.DistanceFromPoint; } }
		
		[BlockProperty][VisibleIf("show_InFrontOf_properties")] public string InFrontOf_Position { get; set; }
		[BlockProperty][VisibleIf("show_InFrontOf_properties")] public string InFrontOf_V_Start { get; set; }
		[BlockProperty][VisibleIf("show_InFrontOf_properties")] public string InFrontOf_V_End { get; set; }
		bool show_InFrontOf_properties { get { return filterType == FilterType.InFrontOf; } }
		
		/// <summary>
		/// doNotDebug turns drawing off for this block even when ShowDebug is set; doPause asks the
		/// debug component to pause after the boxes are drawn.
		/// </summary>
		public bool doNotDebug = false;
		public bool doPause = false;
		
        public BT_Action_FilterPositions()
        {
            DefaultName = "Filter positions";
            shortDescription = "FLT POS";
            // Goes through the setter, so DISP_Operator becomes "DistanceFromPoint" and OnChanged
            // runs for a fresh block.
            Comparator = 0;
			InputPositions = "InputPositions";
			FilteredPositions = "FilteredPositions";
        }
		
		
		
		
        SequenceComponent m_SeqComp;
		World world;
		BT_Debug debugComp;
		BlackBoardComponent BB;
		GameObject gameObject;
		CharacterComponent character;

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            // Init has to run before Run: until it does, BB is null and Run always fails.
            m_SeqComp = context.GetScriptOwner() as SequenceComponent;
            world = m_SeqComp.World;
			gameObject = m_SeqComp.GetGameObject() as GameObject;
			character = gameObject.GetComponent<CharacterComponent>();
			BB = gameObject.GetComponent<BlackBoardComponent>();
			debugComp = gameObject.GetComponent<BT_Debug>();
        }

		/// <summary>
		/// These are passed by ref to the blackboard lookups in Run and keep, between runs,
		/// whatever those lookups last set.
		/// </summary>
		BlackBoardComponent.DatedKnowledge InputPositions_kn = null;
		BlackBoardComponent.ListPositionsKnowledge FilteredPositions_kn = null;
		BlackBoardComponent.DatedKnowledge DistanceFromPoint_Center_kn = null;
		BlackBoardComponent.FloatKnowledge DistanceFromPoint_Radius_kn = null;
		BlackBoardComponent.DatedKnowledge InFrontOf_Position_kn = null;
		BlackBoardComponent.DatedKnowledge InFrontOf_V_Start_kn = null;
		BlackBoardComponent.DatedKnowledge InFrontOf_V_End_kn = null;

		/// <summary>
		/// Writes the input positions that pass the filter under FilteredPositions: those within
		/// the radius of the centre (or beyond it, unless InsideRadius), or those in front of
		/// InFrontOf_Position along the direction from V_Start to V_End. Fails when an input is
		/// missing.
		/// </summary>
		public override void Run(Connection input, IScriptContext context, RunResult result)
		{
			SetResult(result, BehaviorTreeFlowResult.Failure);

			// The input may be any knowledge type that exposes an indexed list of locations; any
			// other type fails here.
			if (BB == null || !BB.TryToExtractKnowledge(InputPositions, ref InputPositions_kn, true) || !(InputPositions_kn is BlackBoardComponent.IListLocalizable))
				return;
			var inputCast = (BlackBoardComponent.IListLocalizable)InputPositions_kn;

			Vector3 center = Vector3.Zero, direction = Vector3.Zero, start, end;
			float radius = 0f;
			// Only the inputs of the current mode are read, so the other mode's keys are not
			// needed.
			if (filterType == FilterType.DistanceFromPoint)
			{
				if (!BB.TryToExtractPosition(DistanceFromPoint_Center, ref DistanceFromPoint_Center_kn, out center, true)
					|| !BB.TryToExtractFloat(DistanceFromPoint_Radius, ref DistanceFromPoint_Radius_kn, out radius))
					return;
			}
			else
			{
				if (!BB.TryToExtractPosition(InFrontOf_Position, ref InFrontOf_Position_kn, out center, true)
					|| !BB.TryToExtractPosition(InFrontOf_V_Start, ref InFrontOf_V_Start_kn, out start, true)
					|| !BB.TryToExtractPosition(InFrontOf_V_End, ref InFrontOf_V_End_kn, out end, true))
					return;
				// Example: start (0,0,0) and end (1,0,0) give direction (1,0,0). With the position
				// at (5,0,0), a point at x = 6 has dot 1 and is kept, and one at x = 4 has dot -1
				// and is dropped. If start equals end, the direction is zero and no point passes.
				direction = end - start;
			}

			// Indices rather than positions are kept, so showDebug can colour each input by its
			// index.
			List<int> listPositionsOK = new List<int>();
			for (int i = 0; i < inputCast.getCount(); i++)
			{
				Vector3 position = inputCast.Location(i);
				// Distances are compared squared. With radius 2, a point exactly 2 away gives 4 <=
				// 4 and counts as inside, so it is kept only when InsideRadius is true. A negative
				// radius squares to the same value as its absolute value. A point whose dot is
				// exactly 0 lies on the dividing plane and is dropped.
				bool ok = filterType == FilterType.DistanceFromPoint
					? (position.DistanceSq(center) <= radius * radius) == DistanceFromPoint_InsideRadius
					: (position - center).Dot(direction) > 0f;
				if (ok)
					listPositionsOK.Add(i);
			}

			// The output entry is cleared and refilled, so the results of an earlier run are
			// replaced rather than added to.
			BB.TryToExtractOrCreateKnowledge(FilteredPositions, ref FilteredPositions_kn);
			FilteredPositions_kn.Positions.Clear();
			FilteredPositions_kn.Positions.AddRange(listPositionsOK.Select(i => inputCast.Location(i)));

			if (ShowDebug)
				showDebug(inputCast, listPositionsOK);
			SetResult(result, BehaviorTreeFlowResult.Success);
		}
		
		void showDebug(BlackBoardComponent.IListLocalizable inputCast, List<int> listPositionsOK)
		{
			if(debugComp == null || doNotDebug) return;
			
			Color red = Color.Red;
			Color green = Color.Green;
			Color c_C1 = red;
			float r = 0.4f;
			
			bool initNeeded;
			// One debug element named "FilterPositions" is reused across runs; initNeeded tells
			// whether it was just created and needs boxes added rather than updated.
			BT_Debug.DebugStruct ds = debugComp.getElement("FilterPositions", true, out initNeeded);
			int count = inputCast.getCount();
			// setAABB updates boxes by index, so when the input count has changed the element is
			// rebuilt to hold exactly one box per input.
			if(!initNeeded && ds.AABB.Count != count)
			{
				debugComp.Remove("FilterPositions");
				ds = debugComp.getElement("FilterPositions", true, out initNeeded);
			}
			
			Vector3 posInput = Vector3.Zero;
			for(int i = 0; i < count; i++)
			{
				bool draw = false;
				{
					posInput = inputCast.Location(i);
					draw = true;
				}
				
				if(draw)
				{
					// Green marks an accepted position and red a rejected one.
					c_C1 = (listPositionsOK.Contains(i))? green : red;
					
					if(initNeeded)debugComp.addAABB(ds, posInput, r, c_C1);
					else debugComp.setAABB(ds, i, posInput, r, c_C1);
				}
				
			}
			
			if(doPause) debugComp.shouldPauseAfterDraw = true;
		}
    }
}
