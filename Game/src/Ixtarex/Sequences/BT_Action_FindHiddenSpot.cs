/*
 * Behaviour-tree action that looks for up to five visibility-graph spots out of sight of a list of
 * hunters and writes them to the blackboard. Init caches the world, the owner object, its
 * blackboard and the first visibility graph found. Run needs both the blackboard and the graph and
 * otherwise stays Running. findHiddenSpots reads the hunter positions, drops every graph spot any
 * hunter's head can see and sorts the rest by distance. confirmHiddenSpots then casts two
 * sideways-offset rays per hunter to rule out spots seen past an edge. The kept positions and
 * their graph indices are held for showDebug.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
    [SequenceBlock("Find hidden spots", "Behaviour Tree/Actions/Visibility")]
        class BT_Action_FindHiddenSpot : BT_ActionBlock
        {

        /// <summary>
        /// Holds the kept positions of the last search, nearest first, with their graph indices at
        /// the same places in hiddenSpots_indices. showDebug colours boxes by index only when both
        /// lists have the same length.
        /// </summary>
        private List<Vector3> hiddenSpots_vector3 = new List<Vector3>();
        private List<int> hiddenSpots_indices = new List<int>();
        /// <summary>
        /// The first visibility graph found at Init; without one, Run never leaves Running.
        /// </summary>
        private VisibilityGraphComponent visComp;
        private Game.BlackBoardComponent BB;
        private GameObject gameObject;
        private World world;

        // Input : 
        [BlockProperty]
        public string OutputDestinationName { get; set; }
        /// <summary>
        /// Blackboard key of the hunter list. The default matches the key the Is Hidden block fills
        /// with the positions of the characters that see its owner.
        /// </summary>
        [BlockProperty]
        public string SeenByList { get; set; }

        /// <summary>
        /// True looks only at crouching graph spots and false only at standing ones. It also sets
        /// the box height in showDebug's fallback branch.
        /// </summary>
        [BlockProperty]
        public bool OnlyLowCover { get; set; }

        public BT_Action_FindHiddenSpot()
        {
            DefaultName = "Find hidden spots";
            shortDescription = "FHID";
            OutputDestinationName = "HiddenSpots";
            SeenByList = "SeenByList";
            OnlyLowCover = false;
        }
        private void showDebug(List<Vector3> huntersPositions)
        {
            // Draws each hunter as a circle and each kept spot as a box.
            float fCharHeight = Game.CharacterComponent.CharacterHeight();
            //-- debug 1 = show the seen by positions
            for (int seenByIdx = 0; seenByIdx < huntersPositions.Count; seenByIdx++)
                DrawDebug.DrawCircle(huntersPositions[seenByIdx], 0.3f, Color.Orange);

            // findHiddenSpots adds exactly one index per kept position, so after a search this is
            // the branch taken.
            if (hiddenSpots_vector3.Count == hiddenSpots_indices.Count)
            {
                float fHeightHalf4 = (fCharHeight / 4f);
                float fHeightHalf2 = (fCharHeight / 2f);
                Vector3 vExtentCrouch = new Vector3(0.3f, fHeightHalf4, 0.3f); 
                Vector3 vExtenStand = new Vector3(0.31f, fHeightHalf2, 0.31f); 

                for (int spotIdx = 0; spotIdx < hiddenSpots_indices.Count; spotIdx++)
                {
                    Vector3 showPos = hiddenSpots_vector3[spotIdx];
                    int showCover = hiddenSpots_indices[spotIdx];

                    Vector3 showExtent;
                    Color showColor;

                    if (visComp.IsCrouchIndex(showCover))
                    {
                        // The spot is lowered by the graph's crouch height and raised by a quarter
                        // of the character height h. With a half-height of h/4, the box spans from
                        // that lowered point up to h/2.
                        showPos.Y = showPos.Y - VisibilityGraphComponent.HeightCrouch + fHeightHalf4;
                        showExtent = vExtentCrouch;
                        showColor = Color.Blue;
                    }
                    else
                    {
                        // Same idea for standing spots: lowered by HeightStandUp and raised by
                        // h/2, so the box spans from that point up to the full height h.
                        showPos.Y = showPos.Y - VisibilityGraphComponent.HeightStandUp + fHeightHalf2;
                        showExtent = vExtenStand;
                        showColor = Color.Cyan;
                    }
                    DrawDebug.DrawAABB(showPos - showExtent, showPos + showExtent, showColor);

                }
            }
            else
            {
                Vector3 vExtent;
                if (OnlyLowCover)
                    vExtent = new Vector3(0.3f, fCharHeight / 4f, 0.3f); 
                else
                    vExtent = new Vector3(0.3f, fCharHeight / 2f, 0.3f); 

                // Here the box centre is raised by its own half-height, so the bottom of the box
                // sits at the spot's Y.
                for (int spotIdx = 0; spotIdx < hiddenSpots_vector3.Count; spotIdx++)
                {
                    Vector3 showPos = hiddenSpots_vector3[spotIdx];
                    if (OnlyLowCover)
                        showPos.Y = showPos.Y + ((fCharHeight) / 4f);
                    else
                        showPos.Y = showPos.Y + ((fCharHeight) / 2f);
                    DrawDebug.DrawAABB(showPos - vExtent, showPos + vExtent, Color.Blue);

                }
            }
        }

        // Find hidden spots from hunter's position(s)
        private bool confirmHiddenSpots(List<Vector3> huntersPositions, ref List<Vector3> hiddenSpots, int maxNbConfirmedSpots)
        {
            // Counts the spots kept so far, so the loop can stop once maxNbConfirmedSpots are
            // kept.
            int validSpotsFound = 0;
            // Each ray starts 1.75 units above a hunter's position.
            Vector3 charTopOffset = Vector3.Up * 1.75f;


            // There is no increment here. A removed spot lets the next one slide into index i, and
            // i only moves on when a spot is kept.
            for (int i = 0; i < hiddenSpots.Count; )
            {
                Vector3 spot = hiddenSpots[i];
                // Stays true while no hunter sees the spot past either side; true means the spot
                // is kept.
                bool invalid = true;
                for (int hunterIdx = 0; hunterIdx < huntersPositions.Count; hunterIdx++)
                {
                    Vector3 hunterPos = huntersPositions[hunterIdx] + charTopOffset;

                    // Confirm hiddenness or skip
                    // 1 - hide from left and from right
                    //  - right
                    Vector3 vRef = spot - hunterPos;
                    // Flattening the direction keeps the sideways offset horizontal.
                    vRef.Y = 0.0f;
                    // The cross product with Up is horizontal and perpendicular to the
                    // hunter-to-spot direction. Scaled to 0.3, it gives one side of the
                    // character's width, and its negation gives the other side.
                    Vector3 vLR = vRef.Cross(Vector3.Up);
                    vLR.Normalize();
                    vLR *= 0.3f;
                    Vector3 vGoRight = -vLR;
                    bool leftOk = false;
                    bool rightOk = false;
                    Line3 lineCheck;

                    // Left and Right check with character size = 0.3
                    lineCheck.Start = hunterPos;
                    lineCheck.End = spot + vLR;
                    // A clear line from the hunter's eyes to the spot shifted 0.3 to one side
                    // means the hunter would see a character standing there.
                    leftOk = !world.CollideAnyWithLine(lineCheck, CollisionMask.VisibilityLineOfSight);

                    // With ShowDebug the right ray is cast anyway. The outcome does not change,
                    // since either side being seen removes the spot.
                    if (!leftOk || ShowDebug) // if ok is true, then it is already confirmed
                    {
                        lineCheck.Start = hunterPos;
                        lineCheck.End = spot + vGoRight;
                        rightOk = !world.CollideAnyWithLine(lineCheck, CollisionMask.VisibilityLineOfSight);
                    }
                    // One hunter seeing either side is enough: the spot is removed, the remaining
                    // hunters are not checked, and i stays put for the next spot.
                    if (leftOk || rightOk)
                    {
                        invalid = false;
                        hiddenSpots.RemoveAt(i);
                        break;
                    }
                }
                if (invalid)
                {
                    // keep this spot

                    i++; 
                    
                    validSpotsFound++;
                    // The loop stops as soon as enough spots are kept, and spots further down stay
                    // in the list unchecked. Example: with eight candidates where the first two
                    // are seen and the next five kept, the loop ends with six spots left, which
                    // findHiddenSpots cuts to five.
                    if (validSpotsFound >= maxNbConfirmedSpots)
                    {
                        break;
                    }
                }
            }
            return hiddenSpots.Count > 0;
        }

        /// <summary>
        /// How many hidden spots are confirmed and written, nearest first.
        /// </summary>
        private const int maxNbConfirmedSpots = 5;

        /// <summary>
        /// Blackboard knowledge references, filled by reference on the first lookup and reused on
        /// later runs.
        /// </summary>
        private Game.BlackBoardComponent.DatedKnowledge SeenByList_kn = null;
        private Game.BlackBoardComponent.ListPositionsKnowledge OutputDestinationName_kn = null;
        /// <summary>
        /// Hunter positions from the last run, kept so showDebug can draw them after the search.
        /// </summary>
        private List<Vector3> huntersPositions = new List<Vector3>();

        /// <summary>
        /// The graph's spots (crouching ones with OnlyLowCover, else standing ones) that no
        /// hunter's eyes reach, nearest to myPosition first, confirmed from both sides and written
        /// under OutputDestinationName. False when there is no hunter list or no such spot.
        /// </summary>
        private bool findHiddenSpots(Vector3 myPosition)
        {
            // Each run starts from empty lists, so nothing from an earlier search survives.
            hiddenSpots_vector3.Clear();
            hiddenSpots_indices.Clear();
            huntersPositions.Clear();
            // Fails when there is no hunter list or when its knowledge is not a list of positions.
            // Run then stays Running and the output key is not touched.
            if (!BB.TryToExtractKnowledge(SeenByList, ref SeenByList_kn, true) || !(SeenByList_kn is Game.BlackBoardComponent.IListLocalizable))
                return false;

            var hunters = (Game.BlackBoardComponent.IListLocalizable)SeenByList_kn;
            var seen = new HashSet<int>();
            // The raw hunter position is stored because confirmHiddenSpots adds its own eye
            // offset. The graph is queried from the head position, and every index seen by any
            // hunter joins one set.
            for (int i = 0; i < hunters.getCount(); i++)
            {
                huntersPositions.Add(hunters.Location(i));
                visComp.VisibleBy(Game.CharacterComponent.HeadPosition(hunters.Location(i)), out var visibleIndices, out var lastTileQueried);
                seen.UnionWith(visibleIndices);
            }

            // Candidates of the wrong posture, or seen by a hunter, are left out before sorting.
            // Squared distance gives the same order as distance.
            var candidates = Enumerable.Range(0, visComp.Count)
                .Where(i => visComp.IsCrouchIndex(i) == OnlyLowCover && !seen.Contains(i))
                .OrderBy(i => visComp.PositionFromIndex(i).DistanceSq(myPosition))
                .ToList();
            // Positions are kept in the same order as candidates, so a position's place here gives
            // its graph index.
            var candidatePositions = candidates.Select(i => visComp.PositionFromIndex(i)).ToList();
            hiddenSpots_vector3.AddRange(candidatePositions);
            // Thins the list in place, keeping the nearest spots first.
            confirmHiddenSpots(huntersPositions, ref hiddenSpots_vector3, maxNbConfirmedSpots);
            // Only the first five kept spots are written, even when confirmHiddenSpots stopped
            // with unchecked spots after them.
            if (hiddenSpots_vector3.Count > maxNbConfirmedSpots)
                hiddenSpots_vector3.RemoveRange(maxNbConfirmedSpots, hiddenSpots_vector3.Count - maxNbConfirmedSpots);
            // Maps each kept position back to its graph index through its place in
            // candidatePositions, which keeps the two lists the same length.
            hiddenSpots_indices.AddRange(hiddenSpots_vector3.Select(p => candidates[candidatePositions.IndexOf(p)]));

            // The output list is created if missing and replaced entirely, so it ends up empty
            // when no spot is found.
            BB.TryToExtractOrCreateKnowledge(OutputDestinationName, ref OutputDestinationName_kn);
            OutputDestinationName_kn.Positions.Clear();
            OutputDestinationName_kn.Positions.AddRange(hiddenSpots_vector3);
            return hiddenSpots_vector3.Count > 0;
        }

        /// <summary>
        /// Running until hidden spots are found, then Success.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Running is the default result. It stands when the blackboard or graph is missing and
            // when no hidden spot is found.
            SetResult(result, BehaviorTreeFlowResult.Running);
            if (BB == null || visComp == null)
                return;

            // The search is made from the owner object's world position.
            if (findHiddenSpots(gameObject.WorldPosition))
                SetResult(result, BehaviorTreeFlowResult.Success);

            // The debug drawing shows this run's hunters and spots.
            if (ShowDebug)
                showDebug(huntersPositions);
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            // Expects the script owner to be a SequenceComponent; a missing blackboard on its
            // object is caught in Run.
            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            world = secComp.World;
            gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();

            // Takes the first visibility graph among the world root's components.
            visComp = world.Root.AllComponents.OfType<VisibilityGraphComponent>().FirstOrDefault();

        }
	}
}
