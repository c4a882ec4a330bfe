/*
 * Behaviour-tree action that searches a blackboard dictionary of game-object knowledge for the
 * object nearest a given position. It removes that object's entry and writes the object under an
 * output key. Init caches the world, the owner object and its blackboard. Run reads the position
 * and the dictionary, scans the entries once while keeping the nearest, then removes and writes.
 * Repeated runs therefore hand out the objects one at a time.
 */
using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
    [SequenceBlock("Pop nearest GO", "Behaviour Tree/Actions/Misc")]
	class BT_Action_PopNearestGO : BT_ActionBlock
	{
        private Game.BlackBoardComponent BB;
        private SequenceComponent secComp;
        private GameObject gameObject;
        private World world;


        [BlockProperty]
        public string InputPosition { get; set; }
        
        [BlockProperty]
        public string InputGameObjectsList { get; set; }
        
        /// <summary>
        /// Output key for the nearest object.
        /// </summary>
        [BlockProperty]
        public string OuputNearest { get; set; }

        public BT_Action_PopNearestGO()
        {
            DefaultName = "Pop nearest";
            shortDescription = "POP";

            InputPosition = "Position";
            InputGameObjectsList = "GameObjectsList";
            OuputNearest = "Nearest";
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            secComp = context.GetScriptOwner() as SequenceComponent;
            world = secComp.World;
            gameObject = secComp.GetGameObject() as GameObject;
            BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }

        /// <summary>
        /// Knowledge references, filled on the first lookup and reused on later runs.
        /// </summary>
        private Game.BlackBoardComponent.DatedKnowledge InputPosition_kn = null;
        private Game.BlackBoardComponent.DictionaryKnowledge InputGameObjectsList_kn = null;
        private Game.BlackBoardComponent.GameObjectKnowledge OuputNearest_kn = null;

        /// <summary>
        /// Takes the object nearest to InputPosition out of the list of objects and writes it
        /// under OuputNearest. Fails when an input is missing or the list holds no object.
        /// </summary>
        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Preset to Failure so that every early return fails.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            Vector3 position;
            if (BB == null || !BB.TryToExtractPosition(InputPosition, ref InputPosition_kn, out position, true)
                || !BB.TryToExtractKnowledge(InputGameObjectsList, ref InputGameObjectsList_kn))
                return;

            string nearestKey = null;
            GameObject nearest = null;
            // Starts at the largest float so the first usable entry always becomes the nearest.
            float minDist = float.MaxValue;
            foreach (var entry in InputGameObjectsList_kn.Entries)
            {
                var objectKnowledge = entry.Value as Game.BlackBoardComponent.GameObjectKnowledge;
                // Entries of another knowledge type, or whose object is null, are skipped and stay
                // in the dictionary.
                if (objectKnowledge == null || objectKnowledge.Value == null)
                    continue;
                // Squared distance gives the same order as distance; height counts too.
                float dist = position.DistanceSq(objectKnowledge.Value.WorldPosition);
                // The comparison is strict, so on a tie the entry met first in enumeration stays
                // the nearest.
                if (dist < minDist)
                {
                    minDist = dist;
                    nearest = objectKnowledge.Value;
                    nearestKey = entry.Key;
                }
            }
            if (nearest == null)
                return;

            // The entry is removed by its key only after the scan has finished.
            InputGameObjectsList_kn.Entries.Remove(nearestKey);
            BB.TryToExtractOrCreateKnowledge(OuputNearest, ref OuputNearest_kn);
            // The chosen object is written into the knowledge under OuputNearest, which is created
            // if missing.
            OuputNearest_kn.Set(nearest, -1f, world);
            SetResult(result, BehaviorTreeFlowResult.Success);
        }
	}
}
