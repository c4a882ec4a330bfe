/*
 * Picks standing points of the level's visibility graph that none of the hunters listed on the
 * blackboard can see, and writes the nearest few as a position list for the behaviour tree. Init
 * caches the owner's blackboard, debug component, world and the world's first visibility graph.
 * Run then calls findHiddenSpots, which gathers the graph nodes each hunter's head sees, keeps the
 * unseen standing nodes sorted by distance, and hands them to confirmHiddenSpots. That method
 * checks the candidates with line traces through the world, dropping any a hunter could see, until
 * five pass. The block reports Success only when a spot is left, otherwise Running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Game;
using System.Xml.Serialization;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Find best spots", "Behaviour Tree/Actions/Visibility")]
    class BT_Action_FindBestSpots : BT_ActionBlock
    {
        /// <summary>
        /// First VisibilityGraphComponent found under the world root in Init; when the world has
        /// none it stays null and Run does nothing but report Running.
        /// </summary>
        private VisibilityGraphComponent visComp;
        private SequenceComponent secComp;

        private BlackBoardComponent BB;
        private GameObject gameObject;

        private BT_Debug debugComp;

        /// <summary>
        /// Replaced each time findHiddenSpots runs; afterwards it holds at most maxNbConfirmedSpots
        /// positions, the same ones copied into the output knowledge.
        /// </summary>
        private List<Vector3> bestSpots = new List<Vector3>();

        private World world;


        #region Editable properties

        [BlockProperty]
        public string OutputDestinationName
        {
            get;
            set;
        }

        public BT_Action_FindBestSpots()
        {
            DefaultName = "Find hidden spots";
            shortDescription = "FHID";

            OutputDestinationName = "HiddenSpots";
            SeenByList = "SeenByList";
        }

        [BlockProperty]
        public string SeenByList
        {
            get;
            set;
        }

        
        #endregion


        #region Algorithm

        /// <summary>
        /// Draws an orange box of the character's height at each hunter, all under one key per game
        /// object. A new entry gets one box per hunter. An existing entry with the same number of
        /// boxes is updated in place through initButtom with the unraised position. When the hunter
        /// count has changed, the entry is removed and rebuilt so the box list matches the hunters
        /// again.
        /// </summary>
        private void showDebug(List<Vector3> huntersPositions)
        {
            if (debugComp != null)
            {
                bool creation;
                string key = gameObject.Name + "_findHiddenSpots_huntersPositions";
                BT_Debug.DebugStruct debugStruct = debugComp.getElement(key, true, out creation);
                float eyeHeight = CharacterComponent.CharacterHeight();
                if (creation)
                {
                    for (int i = 0; i < huntersPositions.Count; ++i)
                    {
                        Vector3 position = huntersPositions[i];
                        position.Y += eyeHeight / 2;
                        debugStruct.AABB.Add(new BT_Debug.DebugAABB(position, eyeHeight, Color.Orange));
                    }
                }
                else
                {
                    if (huntersPositions.Count == debugStruct.AABB.Count)
                    {
                        for (int i = 0; i < huntersPositions.Count; ++i)
                        {
                            Vector3 position = huntersPositions[i];
                            debugStruct.AABB[i].initButtom(position, eyeHeight, Color.Orange);
                        }
                    }
                    else
                    {
                        debugComp.Remove(key);
                        debugStruct = debugComp.getElement(key, true, out creation);
                        for (int i = 0; i < huntersPositions.Count; ++i)
                        {
                            Vector3 position = huntersPositions[i];
                            debugStruct.AABB.Add(new BT_Debug.DebugAABB(position, eyeHeight, Color.Orange, false));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks hiddenSpots in order and, for each spot, traces from every hunter's eye point to
        /// two points 0.3 to either side of the spot, across the horizontal line of sight. If
        /// either trace reaches its end without hitting anything on the visibility mask, the spot
        /// is removed in place, and since i is not advanced the next spot slides into the same
        /// index. Stops once maxNbConfirmedSpots spots pass, leaving later entries unchecked. With
        /// no hunters every spot passes.
        /// </summary>
        private bool confirmHiddenSpots(List<Vector3> huntersPositions, ref List<Vector3> hiddenSpots, int maxNbConfirmedSpots)
        {
            int checkedSpots = 0;
            // The eye point sits 1.75 above each hunter position.
            Vector3 offsetEye = Vector3.Up * 1.75f;
            int i = 0;
            int guillotine = 0;
            int maxNbDebug = 5;
            while (i < hiddenSpots.Count)
            {
                Vector3 hiddenSpot = hiddenSpots[i];
                bool confirmed = true;
                for (int j = 0; j < huntersPositions.Count; ++j)//have to write it in negative way, if is visible by any then mark unvalid
                {
                    Vector3 m_pos = huntersPositions[j] + offsetEye;

                    Vector3 diff = hiddenSpot - m_pos;
                    diff.Y = 0;
                    // Crossing the flattened direction with Up gives a horizontal sideways vector;
                    // for example a hunter looking along +X gets an offset along the Z axis, then
                    // scaled to 0.3.
                    Vector3 dirR = diff.Cross(Vector3.Up);
                    dirR.Normalize();
                    dirR *= .3f;
                    Vector3 dirL = -dirR;
                    bool firstTrace = false;
                    bool secondTrace = false;

                    Line3 line;
                    line.Start = m_pos;
                    line.End = hiddenSpot + dirR;
                    firstTrace = !world.CollideAnyWithLine(line, CollisionMask.Visibility);

                    // The second trace is only needed when the first was blocked, because one
                    // clear trace already rejects the spot; in debug mode both are traced so both
                    // lines can be drawn.
                    if (!firstTrace || ShowDebug)
                    {
                        line.Start = m_pos;
                        line.End = hiddenSpot + dirL;
                        secondTrace = !world.CollideAnyWithLine(line, CollisionMask.Visibility);
                    }
                    if (ShowDebug && debugComp != null && guillotine < maxNbDebug)
                    {
                        bool creation;
                        // Keys use the current list index, so after a removal the same key can
                        // describe a different spot.
                        string key = gameObject.Name + "_" + i + "_" + j;
                        BT_Debug.DebugStruct debugStruct = debugComp.getElement(key, true, out creation);
                        if (creation)
                        {
                            Color c0 = firstTrace ? Color.Green : Color.Red;
                            Color c1 = secondTrace ? Color.Green : Color.Red;
                            debugStruct.Lines.Add(new BT_Debug.DebugLine(m_pos, hiddenSpot + dirR, c0));
                            debugStruct.Lines.Add(new BT_Debug.DebugLine(m_pos, hiddenSpot + dirL, c1));
                        }
                        else
                        {
                            Color c0 = firstTrace ? Color.Green : Color.Maroon;
                            Color c1 = secondTrace ? Color.Green : Color.Maroon;
                            debugStruct.Lines[0].init(m_pos, hiddenSpot + dirR, c0);
                            debugStruct.Lines[1].init(m_pos, hiddenSpot + dirL, c1);
                        }
                    }
                    if (firstTrace || secondTrace)
                    {
                        confirmed = false;
                        hiddenSpots.RemoveAt(i);
                        break;
                    }
                }
                if (confirmed)
                {
                    ++i;
                    ++checkedSpots;
                    if (checkedSpots >= maxNbConfirmedSpots)
                    {
                        break;
                    }
                }
            }
            // When the loop stops early, the first maxNbConfirmedSpots entries are the confirmed
            // ones and the caller trims the rest, so after trimming a true result means at least
            // one confirmed spot.
            return hiddenSpots.Count > 0;
        }

        /// <summary>
        /// How many hidden spots are confirmed and written, nearest first.
        /// </summary>
        private const int maxNbConfirmedSpots = 5;

        /// <summary>
        /// Knowledge references filled by the blackboard lookups and reused on later runs.
        /// </summary>
        private BlackBoardComponent.DatedKnowledge SeenByList_kn = null;
        private BlackBoardComponent.ListPositionsKnowledge OutputDestinationName_kn = null;

        /// <summary>
        /// The graph's standing spots that no hunter's eyes reach, nearest to myPosition first,
        /// confirmed from both sides and written under OutputDestinationName. False when there is
        /// no hunter list or no such spot.
        /// </summary>
        private bool findHiddenSpots(Vector3 myPosition)
        {
            bool ret = false;

            // Without a hunter list that exposes positions, the method returns before writing,
            // leaving the previous output knowledge as it was.
            if (!BB.TryToExtractKnowledge(SeenByList, ref SeenByList_kn, true) || !(SeenByList_kn is BlackBoardComponent.IListLocalizable))
                return ret;

            var hunters = (BlackBoardComponent.IListLocalizable)SeenByList_kn;
            var huntersPositions = new List<Vector3>();
            var seen = new HashSet<int>();
            for (int i = 0; i < hunters.getCount(); ++i)
            {
                huntersPositions.Add(hunters.Location(i));
                // VisibleBy is queried from each hunter's head position; the union of the returned
                // node indices is every node at least one hunter sees.
                visComp.VisibleBy(CharacterComponent.HeadPosition(hunters.Location(i)), out var visibleIndices, out var lastTileQueried);
                seen.UnionWith(visibleIndices);
            }
            if (ShowDebug)
                showDebug(huntersPositions);

            // Candidates are the non-crouch nodes no hunter sees, nearest first; squared distance
            // gives the same order as distance. For example, with six nodes, seen indices {2, 5}
            // and node 3 a crouch node, the candidates are nodes 0, 1 and 4.
            bestSpots = Enumerable.Range(0, visComp.Count)
                .Where(i => !visComp.IsCrouchIndex(i) && !seen.Contains(i))
                .Select(i => visComp.PositionFromIndex(i))
                .OrderBy(p => p.DistanceSq(myPosition))
                .ToList();
            ret = confirmHiddenSpots(huntersPositions, ref bestSpots, maxNbConfirmedSpots);
            if (bestSpots.Count > maxNbConfirmedSpots)
                bestSpots.RemoveRange(maxNbConfirmedSpots, bestSpots.Count - maxNbConfirmedSpots);

            // The output is cleared and rewritten even when no spot survived, so a search that
            // finds nothing leaves an empty list.
            BB.TryToExtractOrCreateKnowledge(OutputDestinationName, ref OutputDestinationName_kn);
            OutputDestinationName_kn.Positions.Clear();
            OutputDestinationName_kn.Positions.AddRange(bestSpots);
            return ret;
        }


        #endregion


        #region I/O

        /// <summary>
        /// Init has to run before Run: it sets the owner object, world, blackboard and components
        /// that Run and the search depend on.
        /// </summary>
        public override void Init(IScriptContext context)
        {
            base.Init(context);

            secComp = context.GetScriptOwner() as SequenceComponent;

            world = secComp.World;

            gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<BlackBoardComponent>();
            visComp = world.Root.AllComponents.OfType<VisibilityGraphComponent>().FirstOrDefault();
            debugComp = gameObject.GetComponent<BT_Debug>();

        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Missing blackboard, missing visibility graph and no confirmed spot all leave the
            // result at Running; this block never reports Failure.
            SetResult(result, BehaviorTreeFlowResult.Running);
            if (BB == null)
            {
                return;
            }
            if (visComp == null)
            {
                return;
            }
            Vector3 myPosition = gameObject.WorldPosition;
            if (findHiddenSpots(myPosition))
            {
                SetResult(result, BehaviorTreeFlowResult.Success);
            }
            else
            {
                SetResult(result, BehaviorTreeFlowResult.Running);
            }
        }


        #endregion
    }
}
