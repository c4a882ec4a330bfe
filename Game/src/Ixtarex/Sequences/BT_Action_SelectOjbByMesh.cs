/*
 * Behaviour tree action that picks the nearest scene object whose name starts with a given prefix
 * and that has not been picked yet. It writes that object's position to the blackboard under
 * OutputKey and records its name in a visited list. When every candidate has been visited, the
 * list is cleared and the search runs again, so repeated runs cycle through all matching objects.
 * The blackboard is resolved on the first Run rather than in Init.
 */
using System;


using Game;
using Ixtarex.Engine;
using Ixtarex.Engine.Math;
using static Game.BlackBoardComponent;



namespace Ixtarex.Sequences
{
    [SequenceBlock("Select nearest object", "Behaviour Tree/Actions/Misc")]
    class BT_Action_SelectOjbByMesh : BT_ActionBlock
    {
        private BlackBoardComponent BB;

        [BlockProperty]
        public string OutputKey
        {
            get;
            set;
        }

        [BlockProperty]
        public float MinDistance
        {
            get;
            set;
        }

        [BlockProperty]
        public string NameBeginWith
        {
            get;
            set;
        }

        [BlockProperty]
        public string VisitedObjListName
        {
            get;
            set;
        }

        private PositionKnowledge OutputKey_kn = null;

        public BT_Action_SelectOjbByMesh()
        {
            DefaultName = "Select object";
            shortDescription = "PICK";
            OutputKey = "Destination";
            VisitedObjListName = "VisitedObjects";
        }

        /// <summary>
        /// The names of the objects already picked, kept on the blackboard under
        /// VisitedObjListName.
        /// </summary>
        private DictionaryKnowledge VisitedObjListName_kn = null;

        /// <summary>
        /// Removing the key entirely makes the lookup in objectAlreadyVisited fail, so every object
        /// counts as unvisited again.
        /// </summary>
        void clearObjects(World world, GameObject character, BlackBoardComponent BB)
        {
            BB.RemoveKnowledge(VisitedObjListName);
        }

        void storeThisObjectAsVisited(string name)
        {
            // Creates the dictionary on first use, so the first pick after a clear starts a fresh
            // list.
            BB.TryToExtractOrCreateKnowledge(VisitedObjListName, ref VisitedObjListName_kn);
            VisitedObjListName_kn.Entries[name] = new StringKnowledge { Value = name };
        }

        bool objectAlreadyVisited(string name)
        {
            return BB.TryToExtractKnowledge(VisitedObjListName, ref VisitedObjListName_kn) && VisitedObjListName_kn.Entries.ContainsKey(name);
        }

        GameObject findNearestObject(World world, GameObject character, BlackBoardComponent BB)
        {
            GameObject nearest = null;
            float minDist = float.MaxValue;

            foreach (GameObject go in world.Root.AllChildren)
            {
                // IndexOf returning 0 means the name starts with the prefix; a null or empty
                // prefix matches every object.
                if (go.Name.IndexOf(NameBeginWith ?? string.Empty) == 0)
                {
                    // This is a squared distance, so MinDistance is compared against a squared
                    // value: a MinDistance of 4 excludes objects within 2 units.
                    float dist = character.WorldPosition.DistanceSq(go.WorldPosition);

                    // The strict greater-than test also keeps an object at the character's own
                    // position, at distance 0, from being picked while MinDistance is not
                    // negative.
                    if (dist < minDist && dist > MinDistance && !objectAlreadyVisited(go.Name))
                    {
                        minDist = dist;
                        nearest = go;
                    }
                }
            }

            return nearest;
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            SequenceComponent comp = context.GetScriptOwner() as SequenceComponent;
            if (comp == null) return;

            GameObject gameObj = comp.GetGameObject() as GameObject;
            if (gameObj == null) return;

            World world = comp.World;

            if (BB == null)
            {
                BB = gameObj.GetComponent<BlackBoardComponent>();

                if (BB == null) { return; }
            }

            GameObject nearest = null;

            nearest = findNearestObject(world, gameObj, BB);
            // A miss may only mean that everything has been visited, so the list is reset before a
            // second and final search.
            if (nearest == null)
            {
                clearObjects(world, gameObj, BB);
                nearest = findNearestObject(world, gameObj, BB);

                if (nearest == null) return;
            }

            BB.AddKnowledge(OutputKey, ref OutputKey_kn, nearest.WorldPosition, 5.0f);
            storeThisObjectAsVisited(nearest.Name);

            SetResult(result, BehaviorTreeFlowResult.Success);
        }
    }
}
