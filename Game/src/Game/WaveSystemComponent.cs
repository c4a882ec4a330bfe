/*
 * Runs survival-mode enemy spawning as a schedule of rounds and waves built from spreadsheet
 * tables. LoadExcelAndPreload reads the enemy, weapon, spawn-cost, wave-type and round sheets in
 * that order. Each Wave turns its per-ID min/max constraints and budget into a shuffled list of
 * spawn IDs, and doPreload then sizes per-template instance pools. On the server, OnUpdate
 * throttles and launches manageSpawning, which spawns one bot at a spot hidden from the player,
 * equips it and moves the round/wave/soldier cursor forward through incrementWaveElement. OnDeath
 * lowers wave counts and re-enables spawning once few enough bots of the current wave remain, and
 * an empty AliveCharacters marks the end of a round and starts a short pause.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Engine;
using Ixtarex.Templates;
using Ixtarex.Sequences;
using Ixtarex.Util;

namespace Game
{
	[ScriptableAttribute]
	[Component("AI/Spawning/WaveSystem", false)]
	public class WaveSystemComponent : PropertyTableComponent, Ixtarex.Aspects.IFastAccess
	{
		#region private attributes
		/// <summary>
		/// Starts far in the past so the TimeBetweenBotSpawning throttle in OnUpdate never blocks
		/// the first spawn.
		/// </summary>
		private float lastSpawnTime_sec = -100000f;
		/// <summary>
		/// Round and wave of the most recently spawned bot. incrementWaveElement copies them from
		/// the _toSpawn cursor before moving it, so OnDeath and OnUpdate look at the wave that is
		/// on the field.
		/// </summary>
		private int iRound_present = 0;
		private int iWave_present = 0;
		/// <summary>
		/// Cursor of the next bot to spawn: the round index, the wave index within it, and the
		/// position in that wave's constraintsResult list. Once iRound_toSpawn moves past
		/// iRound_present, OnUpdate treats the present round as fully spawned.
		/// </summary>
		private int iRound_toSpawn = 0;
		private int iWave_toSpawn = 0;
		private int iSoldierInWave_toSpawn = 0;
		
		/// <summary>
		/// Rebuilt by fillRounds. Rounds are kept in table order and are not keyed by the sheet's
		/// round number.
		/// </summary>
		private List<Round> rounds = new List<Round>();
		/// <summary>
		/// Every bot this component spawned that has not died or been stopped. When it is empty the
		/// round has ended, and its positions keep new spawns apart.
		/// </summary>
		public List<CharacterComponent> AliveCharacters = new List<CharacterComponent>();
		private GameplayComponent gameplayComp;
		private VisibilityGraphComponent visGraph;
		/// <summary>
		/// The single manageSpawning call in flight. OnUpdate starts another only after this one
		/// has finished, so spawns never overlap.
		/// </summary>
		private Task spawningTask;
		private CharacterComponent playerCharComp;
		
		/// <summary>
		/// Name given to the commander's squad in OnPostStart and copied onto the squad member of
		/// each spawned bot.
		/// </summary>
		private string squadName = "";
		
		private GameObject commanderGameObject = null;
		/// <summary>
		/// Name of the rounds sheet, captured before the loaders switch Table to other sheets.
		/// fillRounds switches back to it.
		/// </summary>
		private String initialTableName = "";
		private string commanderTemplatePath = "Templates/AI/Commander.tx";
		
		/// <summary>
		/// Set by every spawn and cleared once RoundEndedEvent fires, so the event and the pause
		/// happen once per round.
		/// </summary>
		private bool canInitWaitTime = false;
		/// <summary>
		/// While this is positive, OnUpdate spawns nothing. OnUpdate sets it to 3 at the end of a
		/// round, and StartNextRound resets it to 0.
		/// </summary>
		private float timeBeforeNextRound = 0f;

		/// <summary>
		/// ID to template path maps from the EnemyTypes and WeaponsList sheets, and ID to SpawnInfo
		/// from SpawningCost. Weapon and cost values ending in '*' are matched against these keys
		/// by prefix.
		/// </summary>
		private Dictionary<String, String> dico_IdWeapon_Template = null;
		private Dictionary<String, String> dico_IdNudeSoldier_Template = null;
		private Dictionary<String, SpawnInfo> dico_IdEquipedSoldier_SpawnInfo = null;
		/// <summary>
		/// Maps each wave type name to its ordered constraint list from the WavesTypes sheet. The
		/// same list instance is handed to every Wave of that type.
		/// </summary>
		private Dictionary<String, List<WaveConstraint>> dicoWavetypeConstraints = null;
		private Random rnd = new Random();
		private bool preloadDone = false;
		/// <summary>
		/// Per template path, the instance count that doPreload asked the world to preload.
		/// SpawnOrRecycleCadaver creates new instances until the matching entry in
		/// instanciedTpl_current reaches it.
		/// </summary>
		private Dictionary<String, int> instanciedTpl_max;
		private Dictionary<String, int> instanciedTpl_current = new Dictionary<String, int>();

		/// <summary>
		/// Built lazily by czp. It maps a type and member name to this class's integer token.
		/// </summary>
		private static Dictionary<Ixtarex.Aspects.FastTokenKey, int> __FastAccessMap;
		
		#endregion



        /// <summary>
        /// One rule over a wave's composition. It offers the candidate (ID, count) pairs that the
        /// solver may pick from.
        /// </summary>
        private abstract class WaveConstraint
        {
            public abstract List<KeyValuePair<String, int>> getChoicesList();
        }
        private class WaveSoldierMinMaxConstraint : WaveConstraint
        {
            public int min, max;
            private List<String> ID_possibilities;

            public WaveSoldierMinMaxConstraint(String ID, int min, int max, List<String> listIDs) : base()
            {
                this.min = min;
                this.max = max;
                this.ID_possibilities = new List<String>();
                ID_possibilities.Add(ID);
            }

            /// <summary>
            /// Lists one pair per allowed count; for example, min 1 and max 3 give (ID,1), (ID,2),
            /// (ID,3). A max below min yields null.
            /// </summary>
            public override List<KeyValuePair<String, int>> getChoicesList()
            {
                if (max - min >= 0)
                {
                    // The capacity equals the number of pairs the loops add.
                    var res = new List<KeyValuePair<String, int>>((max - min+1)*this.ID_possibilities.Count);
                    foreach (var id in this.ID_possibilities)
                        for (int i = min; i <= max; i++)
                            res.Add(new KeyValuePair<String, int>(id, i));
                    return res;
                }
                else return null;
            }

        }


        /// <summary>
        /// A single wave: its budget and constraints, the solved list of spawn IDs, its live bots,
        /// and the settings copied to the component while it spawns.
        /// </summary>
        private class Wave
        {
            /// <summary>
            /// Starts as the length of the solved list and drops by one in OnDeath for each bot of
            /// this wave that dies. RemainingEnemiesInRound sums it.
            /// </summary>
            public int remainingBots;
            public int budget;
            public String area;
            /// <summary>
            /// The component's shared ID to SpawnInfo table, used to get each ID's cost.
            /// </summary>
            private Dictionary<String, SpawnInfo> dicoTemplaceCost;
            public List<CharacterComponent> myAliveBots = new List<CharacterComponent>();
            public WaveSpawnComponent spawnPoint = null;
            /// <summary>
            /// These defaults are overwritten by fillRounds from the round sheet.
            /// </summary>
            public int maxSimultaneousBots = 20;
            public int remainingBotsBeforeNextWave_absolute = 2;
            public float weaponHandicap = 1f;
            /// <summary>
            /// Total cost of the solution, or -1 when the search found none. fillRounds keeps only
            /// waves where it is above 0.
            /// </summary>
            public int constraintsResultCost = -1;
            public List<WaveConstraint> constraintsList = new List<WaveConstraint>();
            public List<String> constraintsResult = null;
            Random rnd = new Random();
            /// <summary>
            /// Caches for IDs ending in '*': every matching cost key, the lowest and highest cost
            /// together with the matching keys, and the average cost used by the search.
            /// </summary>
            private Dictionary<String, List<String>> starToTpl = new Dictionary<string, List<string>>();
            private Dictionary<String, KeyValuePair<int, List<String>>> minCostStar = new Dictionary<String, KeyValuePair<int, List<string>>>();
            private Dictionary<String, KeyValuePair<int, List<String>>> maxCostStar = new Dictionary<String, KeyValuePair<int, List<string>>>();
            private Dictionary<String, int> meanCostStar = new Dictionary<string, int>();

            public Wave(Dictionary<String, SpawnInfo> dicoTemplaceCost)
            {
                this.dicoTemplaceCost = dicoTemplaceCost;
            }

            /// <summary>
            /// Expands (ID, n) pairs into n copies of ID; for example, (A,2), (B,1) becomes A, A,
            /// B. A pair with count 0 or -1 adds nothing.
            /// </summary>
            private void pairsListToList(List<KeyValuePair<String, int>> resTemp, out List<String> constraintsResult)
            {
                constraintsResult = new List<string>();
                foreach(var p in resTemp)
                    for (int i = 0; i < p.Value; i++)
                        constraintsResult.Add(p.Key);
            }

            /// <summary>
            /// Runs the depth-first search, then the star refinement, then the expansion. The order
            /// of the resulting list is the spawn order.
            /// </summary>
            public void resolveConstraints()
            {
                constraintsResultCost = -1;                
                List<KeyValuePair<String, int>> res = new List<KeyValuePair<String, int>>();
                // Average costs are recomputed on each call, and secondPass returns early when the
                // search evaluated no star key.
                meanCostStar = new Dictionary<string, int>();
                resolveConstraints(0, 0, ref res, ref constraintsResultCost, budget);
                secondPass(ref res, ref constraintsResultCost, budget);
                pairsListToList(res, out constraintsResult);
                remainingBots = constraintsResult.Count;
                
            }

            //priority to "lot, une sandwiches" vs "a lot of diverse items"
            private void secondPass(ref List<KeyValuePair<String, int>> listResult, ref int totalCost, int costMax)
            {                   
                // Works in three steps. First, each star pair is broken into single entries marked
                // with count -1, and each is charged at the star's lowest cost. Second, while the
                // total is under costMax, marked entries are redrawn from all matching templates.
                // Third, if the total is still under, they are redrawn again from the list stored
                // with the highest cost.
                if (this.meanCostStar == null || this.meanCostStar.Count == 0)
                    return;
                // Remembers, for each drawn template key, which star it came from.
                Dictionary<String, String> replacements = new Dictionary<string, string>();
                int idx = 0;
                while(idx < listResult.Count)
                {
                    // When a star pair is removed, idx stays put because the next entry shifts
                    // down. The marked entries are appended at the end, and the loop checks them
                    // as well.
                    if (WaveSystemComponent.stringFinishesWithStar(listResult[idx].Key))
                    {
                        String k = listResult[idx].Key;
                        int val = listResult[idx].Value;
                        var minCost = this.minCostStar[k];
                        int cMin = minCost.Key;
                        var vals = minCost.Value;
                        listResult.RemoveAt(idx);
                        int c = this.meanCostStar[k];
                       
                        // Example: a star with average 20 and lowest cost 10, taken 3 times,
                        // lowers the total by 60 and adds back 30.
                        totalCost -= c*val;
                        totalCost += cMin*val;
                        for (int i = 0; i < val; i++)
                        {
                            int idxCost = rnd.Next(0, vals.Count);
                            var kTpl = vals[idxCost];                            
                            // Count -1 marks an entry that came from a star, so the later loops
                            // know which entries they may redraw.
                            listResult.Add(new KeyValuePair<string, int>(kTpl, -1));
                            replacements[kTpl] = k;
                        }
                    }
                    else idx++;
                }
                // Index to star. The second step fills it, and the third step reads it to find
                // each entry's star again.
                Dictionary<int, String> seeList = new Dictionary<int, string>();
                // Stops as soon as the total reaches costMax, so only a leading part of the marked
                // entries may be redrawn.
                for (idx = 0; idx<listResult.Count && totalCost < costMax; idx++)//each star replaced
                {
                    int val = listResult[idx].Value;
                    if (val == -1)
                    {
                        String equiv = listResult[idx].Key;
                        String star = replacements[equiv];                        
                        var valsTpls = this.starToTpl[star];
                        int idxCost = rnd.Next(0, valsTpls.Count);
                        String newTpl = valsTpls[idxCost];
                        // Swaps the old template's cost for the new one's, so totalCost stays
                        // equal to the sum of the entries.
                        totalCost -= this.dicoTemplaceCost[equiv].cost;
                        totalCost += this.dicoTemplaceCost[newTpl].cost;
                        seeList[idx] = star;
                        listResult[idx] = new KeyValuePair<String, int>(newTpl, -1);
                    }
                }
                
                //2 -> max++
                if (totalCost < costMax)
                {
                    for (idx = 0; idx < listResult.Count && totalCost < costMax; idx++)//each star replaced
                    {
                        int val = listResult[idx].Value;
                        if (val == -1)
                        {
                            String currTemplate = listResult[idx].Key;
                            int currCost = this.dicoTemplaceCost[currTemplate].cost;
                            String currStar = seeList[idx];                            
                            var valsCost_valsTpls = this.maxCostStar[currStar];
                            int maxCost = valsCost_valsTpls.Key;
                            var valsTpls = valsCost_valsTpls.Value;
                            int idxCost = rnd.Next(0, valsTpls.Count);
                            String newTpl = valsTpls[idxCost];
                            totalCost -= this.dicoTemplaceCost[currTemplate].cost;
                            totalCost += this.dicoTemplaceCost[newTpl].cost;
                            // The entry is stored with count 1, so no later pass treats it as
                            // marked.
                            listResult[idx] = new KeyValuePair<String, int>(newTpl, (1));
                        }
                    }
                }
                
                // Any entry still marked gets count 1, because pairsListToList would drop a -1
                // count.
                for (idx = 0; idx < listResult.Count; idx++)
                {
                    if (listResult[idx].Value == -1)
                        listResult[idx] = new KeyValuePair<String, int>(listResult[idx].Key, (1));
                }
                // Randomizes the order in which the IDs will be spawned.
                listResult.Shuffle(rnd);
                
            }

            /// <summary>
            /// Depth-first search with one tree level per constraint. At each level it tries that
            /// constraint's choices in random order, appends each to res and recurses. A path
            /// succeeds only at the last level, when its cost reaches costMax and overshoots it by
            /// less than the last item's unit cost; it then sets finalCost and returns with res
            /// holding one pair per constraint. Failed choices are popped, so if nothing succeeds
            /// res ends empty and finalCost stays -1.
            /// </summary>
            private void resolveConstraints(int treeLevel, int cost, ref List<KeyValuePair<String, int>> res, ref int finalCost, int costMax)
            {
                WaveConstraint c = constraintsList[treeLevel];
                List<KeyValuePair<String, int>> choicesList = c.getChoicesList();
                choicesList.Shuffle(rnd);
                foreach(KeyValuePair<String, int> s_i in choicesList)
                {
                    res.Add(s_i);
                    int val = s_i.Value;
                    int itemCost = 0;
                    // Plain IDs cost their SpawnInfo cost. An unknown ID logs a warning and counts
                    // as free.
                    if (!WaveSystemComponent.stringFinishesWithStar(s_i.Key))
                    {
                        SpawnInfo costTpl;
                        if (!this.dicoTemplaceCost.TryGetValue(s_i.Key, out costTpl))
                            Ixtarex.Engine.Log.Warning("TEMPLATE NOT DEFINED IN SPAWNING COST : " + s_i.Key);
                        else itemCost = costTpl.cost;
                    }
                    else
                    {
                        // A star ID uses the average cost of every cost key that shares its prefix
                        // before the '*'. This is computed once per call and cached.
                        if (!this.meanCostStar.TryGetValue(s_i.Key, out itemCost))
                        {
                            int lCostMin = int.MaxValue;
                            int lCostMax = -int.MaxValue;
                            itemCost = 0;
                            int count = 0;
                            foreach(KeyValuePair<String, SpawnInfo> kv in this.dicoTemplaceCost)
                            {
                                // Example: for "B*", any key beginning with "B" counts, including
                                // "B*" itself if present.
                                if (WaveSystemComponent.stringBeginsWith(kv.Key, s_i.Key, 1))
                                {
                                    SpawnInfo spawnInfo = kv.Value;
                                    int templateCost = spawnInfo.cost;
                                    itemCost += templateCost;
                                    count++;
                                    List<String> starList;
                                    if (!this.starToTpl.TryGetValue(s_i.Key, out starList))
                                    {
                                        starList = new List<String>();
                                        this.starToTpl[s_i.Key] = starList;
                                    }
                                    if (!starList.Contains(kv.Key))
                                        starList.Add(kv.Key);
                                    if (templateCost < lCostMin)
                                        lCostMin = templateCost;
                                    if (templateCost > lCostMax)
                                        lCostMax = templateCost;
                                }
                            }
                            // If no key matches, the star costs 0 and no cache entry is made.
                            if (count > 0)
                            {
                                itemCost /= count;
                                this.meanCostStar[s_i.Key] = itemCost;
                                this.updateMinMaxTplDico(this.minCostStar, s_i.Key, lCostMin);
                                this.updateMinMaxTplDico(this.maxCostStar, s_i.Key, lCostMax);
                            }
                        }
                    }
                    // Example: budget 100, and the first level took A twice at 30 each, for a cost
                    // of 60. Choosing B* twice at average 25 gives 110, which reaches 100 and
                    // overshoots by 10, less than 25, so if B* is the last level the search ends
                    // with 110. Choosing B* once gives 85, which is still below budget at the last
                    // level and is rejected.
                    int curr = cost + itemCost * val;
                    if (curr >= costMax)
                    {
                        // A choice that reaches the budget before the last level, or overshoots by
                        // a full unit or more, is dropped without recursing.
                        if (curr - costMax < itemCost && treeLevel+1 == constraintsList.Count)
                        {
                            finalCost = curr;
                            return;
                        }
                    }
                    else
                    {
                        int nextLevel = treeLevel + 1;
                        if (nextLevel < constraintsList.Count)
                        {
                            resolveConstraints(nextLevel, curr, ref res, ref finalCost, costMax);
                            // finalCost becomes non-negative only on success, which then unwinds
                            // every level with res unchanged.
                            if (finalCost >= 0) //success
                                return;
                        }
                    }
                    // Undoes this choice before trying the next one.
                    res.RemoveAt(res.Count - 1);
                }
            }

            /// <summary>
            /// Stores, for a star key, the given cost together with every cost key that matches its
            /// prefix. The first call for a key wins, and later calls leave it unchanged. The
            /// template list is the same in the min and max tables; only the cost differs.
            /// </summary>
            private void updateMinMaxTplDico(Dictionary<String, KeyValuePair<int, List<String>>> minMaxDico, String itemKey, int minCost)
            {
                KeyValuePair<int, List<String>> costTplsMin;
                if (!minMaxDico.TryGetValue(itemKey, out costTplsMin))
                {
                    List<String> starVals = new List<String>();
                    foreach (KeyValuePair<String, SpawnInfo> kv in this.dicoTemplaceCost)
                        if (WaveSystemComponent.stringBeginsWith(kv.Key, itemKey, 1) && !starVals.Contains(kv.Key))
                        {
                            starVals.Add(kv.Key);
                        }
                    minMaxDico[itemKey] = new KeyValuePair<int, List<String>>(minCost, starVals);
                }
            }
        }
        /// <summary>
        /// Groups the waves of one round, in sheet order.
        /// </summary>
        private class Round
        {
            public List<Wave> waves;

            public Round()
            {
                waves = new List<Wave>();
            }

            public void setSpawnPoints()
            {

            }
        }

        /// <summary>
        /// Fired when a wave has fully spawned. Wave is the 1-based number of that wave in its
        /// round and WaveMax is the round's wave count; Round is 1-based and RoundMax is the number
        /// of rounds.
        /// </summary>
        public class NewWaveEventArgs : EventArgs
		{
			public int Wave;
			public int WaveMax;
			public int Round;
			public int RoundMax;

			public NewWaveEventArgs(int Wave, int WaveMax, int Round, int RoundMax) : base()
			{
				this.Wave = Wave;
				this.WaveMax = WaveMax;
				this.Round = Round;
				this.RoundMax = RoundMax;
			}
		}
		public class RoundEndedEventArgs : EventArgs
		{
			public RoundEndedEventArgs()
			{

			}
		}
		
		/// <summary>
		/// Diff is +1 when a bot is spawned and -1 when one dies.
		/// </summary>
		public class AliveEnemyCountChangedEventArgs : EventArgs
		{
			public readonly int Diff;
			public AliveEnemyCountChangedEventArgs(int Diff)
			{
				this.Diff = Diff;
			}
		}

		/// <summary>
		/// One SpawningCost row: the enemy type ID, an optional weapon ID, and the budget cost of
		/// spawning it.
		/// </summary>
		public class SpawnInfo
		{
			public String EnemyID;
			public String WeaponID;
			public int cost;

			public SpawnInfo(String EnemyID, String WeaponID, int cost)
			{
				this.EnemyID = EnemyID;
				this.WeaponID = WeaponID;
				this.cost = cost;
			}
		}
		
		public event EventHandler<NewWaveEventArgs> NewWaveEvent;
		public event EventHandler<RoundEndedEventArgs> RoundEndedEvent;
		public event EventHandler<AliveEnemyCountChangedEventArgs> AliveEnemyCountChangedEvent;
		
		
		/// <summary>
		/// True on a server, and also whenever the synchronization is not a server slave, so a
		/// local game runs the spawner too.
		/// </summary>
		protected bool IsServer => World.Synchronization.IsServer || !World.Synchronization.IsServerSlave;
		

		[TemplateIgnore(true)]
		public bool ShowDebug { get; set; }

		//Upper limit of remaining bots, for the _next_ wave, before triggering the launch of the _current_ wave
        //if <0 : ignored
        public float RemainingBotsBeforeNextWave_percentage { get; set; } = -1f;

        //<=> How many bots can you kill before bots of the next wave spawn
        public int RemainingBotsBeforeNextWave_absolute { get; set; } = 2;


        /// <summary>
        /// Copied from the current wave in manageSpawning before each spawn.
        /// </summary>
        public float WeaponHandicap { get; set; } = 1f;


		[Radius]
		public float MinDistanceBetweenBots { get; set; } = 2f;

		/// <summary>
		/// Band of allowed distances between a spawn spot and the player, compared as squares in
		/// computeSpawnCandidates.
		/// </summary>
		[Radius]
		public float SpawnDistanceToPlayer_Min { get; set; } = 0f;
		[Radius]
		public float SpawnDistanceToPlayer_Max { get; set; }= 50f;

		/// <summary>
		/// Seconds between two spawns, measured from lastSpawnTime_sec.
		/// </summary>
		public float TimeBetweenBotSpawning { get; set; } = 0.5f;
		
		public int RoundCount => rounds.Count;
		public int CurrentRound => iRound_present;

		/// <summary>
		/// Sum of remainingBots over the waves of the present round. It needs at least one round to
		/// exist.
		/// </summary>
		public int RemainingEnemiesInRound
		{
			get
			{
				int total = 0;
				foreach (Wave wave in rounds[iRound_present].waves)
					total += wave.remainingBots;
				return total;
			}
		}

		#region lifecycle

		private void setFixedSpawnPoints()
		{
			List<WaveSpawnComponent> spawnPoints = World.Root.AllComponents.OfType<WaveSpawnComponent>().ToList();
			if (spawnPoints.Count > 0)
			{
				int idx = 0;
				foreach (Round round in rounds)
				{
					foreach (Wave wave in round.waves)
					{
						wave.spawnPoint = spawnPoints[idx];
						idx++;
						if (idx >= spawnPoints.Count)
							idx = 0;
					}
				}
			}
		}

		/// <summary>
		/// Starts disabled, and spawning begins with StartNextRound. Enabled is the switch this
		/// class flips to pause and resume spawning.
		/// </summary>
		public override void OnStart()
		{
			base.OnStart();
			bindSceneEvents();
			Enabled = false;
		}

		/// <summary>
		/// Clears the pause set at the end of a round so OnUpdate can spawn again.
		/// </summary>
		public void StartNextRound()
		{
			timeBeforeNextRound = 0f;
			Enabled = true;
		}

		public override void OnStop()
		{
			base.OnStop();
			unbindSceneEvents();
		}

		/// <summary>
		/// Called from OnDeath once enough bots of the current wave are gone.
		/// </summary>
		private void startNextWave()
		{
			Enabled = true;
		}

		/// <summary>
		/// Moves the cursor one bot forward after a spawn, and returns false once every round has
		/// spawned. Example: in a round with waves of 3 and 2 bots, after the third bot of wave 0,
		/// iWave_toSpawn becomes 1, NewWaveEvent reports wave 1 of 2, and spawning pauses until
		/// OnDeath re-enables it.
		/// </summary>
		private bool incrementWaveElement()
		{
			// Copies the cursor first, so _present names the wave that the bot just spawned
			// belongs to.
			iRound_present = iRound_toSpawn;
			iWave_present = iWave_toSpawn;
			iSoldierInWave_toSpawn++;
			if (iSoldierInWave_toSpawn >= rounds[iRound_toSpawn].waves[iWave_toSpawn].constraintsResult.Count)
			{
				iSoldierInWave_toSpawn = 0;
				iWave_toSpawn++;
				NewWaveEvent?.Invoke(this, new NewWaveEventArgs(iWave_toSpawn, rounds[iRound_present].waves.Count, iRound_present + 1, rounds.Count));
				// Each finished wave pauses spawning. The next wave waits for the death threshold
				// or for StartNextRound.
				Enabled = false;
				if (iWave_toSpawn >= rounds[iRound_toSpawn].waves.Count)
				{
					iWave_toSpawn = 0;
					// Moving to the next round makes iRound_toSpawn differ from iRound_present,
					// which OnUpdate reads as a finished round.
					iRound_toSpawn++;
					if (iRound_toSpawn >= rounds.Count)
					{
						Enabled = false;
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Handles a spawned bot's death. It unsubscribes, finds the wave of the present round that
		/// owns the bot and lowers its counts. If that wave is the one being spawned, it re-enables
		/// spawning once few enough of its bots are alive. Bots of other rounds are ignored.
		/// </summary>
		public void OnDeath(object sender, DamageReceivedEventArgs args)
		{
			if (sender is HealthComponent)
			{
				HealthComponent healthComp = (HealthComponent)sender;
				healthComp.DeathEvent -= OnDeath;
				for (int i = 0; i < rounds[iRound_present].waves.Count; i++)
				{
					if (rounds[iRound_present].waves[i].myAliveBots.Remove(healthComp.Character))
					{
						rounds[iRound_present].waves[i].remainingBots--;
						AliveEnemyCountChangedEvent?.Invoke(this, new AliveEnemyCountChangedEventArgs(-1));
						if (i == iWave_present)
						{
							int totalBots = rounds[iRound_present].waves[iWave_present].constraintsResult.Count;
							int aliveBots = rounds[iRound_present].waves[iWave_present].myAliveBots.Count;
							// A non-negative percentage takes precedence over the absolute count.
							// Example: with 10 bots in the wave and 2 alive, the share is 20
							// percent, which meets a threshold of 25.
							if (RemainingBotsBeforeNextWave_percentage >= 0f)
							{
								float percentage = 100f * aliveBots / totalBots;
								if (percentage <= RemainingBotsBeforeNextWave_percentage)
									startNextWave();
							}
							else if (aliveBots <= RemainingBotsBeforeNextWave_absolute)
								startNextWave();
						}
						// A bot belongs to one wave, so the search stops at the first match.
						break;
					}
				}
			}
		}

		/// <summary>
		/// Listens to world-wide character events to keep AliveCharacters current. OnStop removes
		/// the same handlers.
		/// </summary>
		private void bindSceneEvents()
		{
			World.AddHandler<CharacterDeathEventArgs>(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);
			World.AddHandler<CharacterUnspawnedEventArgs>(CharacterComponent.CharacterStoppedEvent, OnCharacterStopped);
		}

		private void unbindSceneEvents()
		{
			World.RemoveHandler<CharacterDeathEventArgs>(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);
			World.RemoveHandler<CharacterUnspawnedEventArgs>(CharacterComponent.CharacterStoppedEvent, OnCharacterStopped);
		}

		/// <summary>
		/// Removes any dying or stopped character. A character not in the list leaves it unchanged.
		/// </summary>
		private void OnCharacterDeath(object sender, CharacterDeathEventArgs args)
		{
			AliveCharacters.Remove(args.Character);
		}

		private void OnCharacterStopped(object sender, CharacterUnspawnedEventArgs args)
		{
			AliveCharacters.Remove(args.Character);
		}

		/// <summary>
		/// Returns the first name in the list not used by any SquadComponent in the world, or the
		/// first name if all are taken.
		/// </summary>
		private string findNewSquadName()
		{
			string[] names = new string[] { "Alpha", "Beta", "Gamma", "Delta", "Epsilon", "Zeta", "Eta", "Theta", "Iota", "Kappa", "Lambda", "Mu", "Nu", "Xi", "Omicron", "Pi", "Rho", "Sigma", "Tau", "Upsilon", "Phi", "Khi", "Psi", "Omega" };
			string result = names[0];
			IEnumerable<SquadComponent> squads = World.Root.AllComponents.OfType<SquadComponent>();
			foreach (string name in names)
			{
				bool used = false;
				foreach (SquadComponent squad in squads)
				{
					if (squad.SquadName == name)
					{
						used = true;
						break;
					}
				}
				if (!used)
				{
					result = name;
					break;
				}
			}
			return result;
		}

		public override void OnPostStart()
		{
			base.OnPostStart();
			// Must run before LoadExcelAndPreload, because its loaders replace Table with other
			// sheet names.
			initialTableName = Table;
			// The commander object is created from a template file, and its squad gets a fresh
			// name that every spawned bot shares.
			commanderGameObject = GameObject.AddGameObjectFromFile(commanderTemplatePath, null, null, null, CreateOptions.None);
			SquadComponent squad = commanderGameObject.GetComponent<SquadComponent>();
			if (squad != null)
			{
				squadName = findNewSquadName();
				squad.SquadName = squadName;
			}
			visGraph = World.Root.AllComponents.OfType<VisibilityGraphComponent>().FirstOrDefault();
			gameplayComp = World.GetGameplay();
			// Tables are read and templates preloaded only for survivor matches.
			if (gameplayComp != null && gameplayComp.CurrentMatchType == MatchType.Survivor)
				LoadExcelAndPreload();
		}

		private void onMatchTypeChanged(object sender, MatchType e)
		{
			if (gameplayComp.CurrentMatchType == MatchType.Survivor)
				LoadExcelAndPreload();
		}

		#endregion
		
		#region manage spawning

		/// <summary>
		/// Server-side loop. It detects the end of a round, waits out the pause, throttles spawns,
		/// and starts manageSpawning when none is running.
		/// </summary>
		public override void OnUpdate()
		{
			base.OnUpdate();
			if (!IsServer)
				return;

			// The round whose last bot was just spawned ends when every spawned character has died
			// or stopped.
			if (iRound_present != iRound_toSpawn)
			{
				if (AliveCharacters.Count > 0)
				{
					return;
				}
				else
				{
					// Runs once per round, since each spawn re-arms canInitWaitTime.
					if (canInitWaitTime)
					{
						RoundEndedEvent?.Invoke(this, new RoundEndedEventArgs());
						timeBeforeNextRound = 3f;
						canInitWaitTime = false;
					}
				}
			}
			if (timeBeforeNextRound > 0) // Give time to self destruct zombie
				return;
			if (World.TotalTime.Seconds - lastSpawnTime_sec < TimeBetweenBotSpawning)
				return;
			// At most one spawning task exists at a time, and it runs on the level's cancellation
			// token.
			if ((spawningTask == null || spawningTask.IsCanceled || spawningTask.IsCompleted) || spawningTask.IsFaulted)
				spawningTask = manageSpawning(World.LevelCancellationToken);
		}

		/// <summary>Spawns a new instance of the template. Once the preloaded count for it is reached,
        /// the farthest dead or inactive instance is destroyed and replaced by the new one.
        /// </summary>
        public async Task<CharacterComponent> SpawnOrRecycleCadaver(Vector3 position, String templatePath, CancellationToken ct)
        {
            GameObject tplInst = null;
            Vector3 playerPos = getPlayerPos();

            // A template without a preload entry has a cap of 0, so every request for it takes the
            // recycling path.
            int maxCount;
            if(!this.instanciedTpl_max.TryGetValue(templatePath, out maxCount))
                    maxCount = 0;
            int currCount;
            if (!this.instanciedTpl_current.TryGetValue(templatePath, out currCount))
            {
                this.instanciedTpl_current[templatePath] = 0;
                currCount = 0;
            }
            // Below the cap, a new instance is made and counted. At the cap, replacing a dead or
            // inactive instance leaves the count unchanged. If no such instance exists, a new one
            // is created anyway and the count grows past the cap.
            bool allInstancesAreAlive = currCount >= maxCount; //this is supposed to be for the preloaded zombies only
            if (!allInstancesAreAlive)
            {
                tplInst = await GameObject.AddGameObjectFromFileAsync(
                    templatePath,
                    null,
                    position,
                    null,
                    CreateOptions.UsePreload,
                    ct);
                // A cancellation during the load throws here, before the counter is raised.
                ct.ThrowIfCancellationRequested();
                instanciedTpl_current[templatePath]++;
            }
            else
            {
                // Compares squared distance to the player among health components of this template
                // that are dead or whose object is inactive.
                HealthComponent healthCompTemplateMat = World.Root.AllComponents.OfType<HealthComponent>().Where(
                c => (!c.Alive || !c.GameObject.Active) &&
                c.GameObject.Template.SourceName == templatePath
                ).MaxByOrDefault(c => c.GameObject.WorldPosition.DistanceSq(playerPos));
                if (healthCompTemplateMat != null)
                {
                    tplInst = healthCompTemplateMat.GameObject;
                    tplInst.Destroy();
                    GameObject go = await GameObject.AddGameObjectFromFileAsync(
                        templatePath,
                        null,
                        position,
                        null,
                        CreateOptions.UsePreload,
                        ct);

                    tplInst = go;
                }
                else
                {
                    GameObject go = await GameObject.AddGameObjectFromFileAsync(
                        templatePath,
                        null,
                        position,
                        null,
                        CreateOptions.UsePreload,
                        ct);

                    tplInst = go;
                    this.instanciedTpl_current[templatePath]++;
                }
                CharacterComponent charComp = tplInst.GetComponent<CharacterComponent>();
                // Instances made on the recycling path are respawned at the chosen position and
                // keep their facing.
                charComp.Respawn(position, charComp.HorizontalRotation);
            }

            HealthComponent healthComp = tplInst.GetComponent<HealthComponent>();
            // Health is refilled on every path before the character is returned.
            healthComp.Amount = healthComp.Max;

            return healthComp.Character;
        }

        /// <summary>
        /// Turns a weapon string into a WeaponConfig. A plain value is used as the weapon template
        /// path. A value ending in '*' picks a random WeaponsList ID that shares its prefix and
        /// uses that ID's template. A star with no match returns null.
        /// </summary>
        private WeaponConfig resolveWeaponFromID(String str)
        {
            WeaponConfig res = null;
            if (WaveSystemComponent.stringFinishesWithStar(str))
            {
                List<String> keyList = new List<String>();
                foreach (KeyValuePair<String, String> idTpl in this.dico_IdWeapon_Template)
                {
                    String key = idTpl.Key;
                    String value = idTpl.Value;
                    if (WaveSystemComponent.stringBeginsWith(key, str, 1))
                    {
                        if(!keyList.Contains(key))
                            keyList.Add(key);
                    }
                }
                if (keyList.Count > 0)
                {
                    keyList.Shuffle(rnd, -1);
                    String templateWeap = keyList.First();
                    res = new WeaponConfig();
                    res.WeaponTemplate = this.dico_IdWeapon_Template[templateWeap];
                }
            }
            else
            {
                res = new WeaponConfig();
                res.WeaponTemplate = str;
            }
            return res;
                
        }

        /// <summary>
        /// Returns the position of the first active player character, or the origin with a warning
        /// when there is none.
        /// </summary>
        private Vector3 getPlayerPos()
        {
            CharacterComponent player = World.Root.AllActiveComponents.OfType<CharacterComponent>().Where(c => c.IsPlayer).FirstOrDefault();
            if (player != null)
                return player.GameObject.WorldPosition;
            Log.Warning("INVALID PLAYER POS");
            return Vector3.Zero;
        }

		/// <summary>
		/// Spawns at most one bot per call. It does nothing while the current wave already has
		/// maxSimultaneousBots alive or no hidden spot qualifies, and a later update retries. An empty
		/// round is skipped, and a finished schedule disables the component.
		/// </summary>
		private async Task manageSpawning(CancellationToken ct)
		{
			// Once the cursor is past the last round there is nothing to do, and spawning is
			// disabled.
			if (rounds.Count > 0 && this.iRound_toSpawn < this.rounds.Count)
            {
				if(rounds[iRound_toSpawn].waves.Count > 0)
                { 
					// Each wave caps its own living bots. At the cap this call does nothing, and a
					// later update retries.
					int maxAliveBotsCount = rounds[iRound_toSpawn].waves[iWave_toSpawn].maxSimultaneousBots;
					int aliveBotsCount = rounds[iRound_toSpawn].waves[iWave_toSpawn].myAliveBots.Count;
					if (aliveBotsCount < maxAliveBotsCount)
                    { 
						List<Vector3> spawnCandidats = computeSpawnCandidates();
						if (spawnCandidats.Count > 0)
						{
							spawnCandidats.Shuffle(rnd);
							Vector3 posCandidate = spawnCandidats.First();

							if (rounds[iRound_toSpawn].waves[iWave_toSpawn].constraintsResult.Count > 0)
							{
								// The wave's next-wave threshold and weapon handicap are copied
								// into the component properties, where OnDeath reads the
								// threshold.
								this.RemainingBotsBeforeNextWave_absolute = this.rounds[iRound_toSpawn].waves[iWave_toSpawn].remainingBotsBeforeNextWave_absolute;
								this.WeaponHandicap = rounds[iRound_toSpawn].waves[iWave_toSpawn].weaponHandicap;
								// The solved list holds SpawningCost IDs. Each maps to an enemy
								// ID, whose EnemyTypes entry gives the template path.
								String id = rounds[iRound_toSpawn].waves[iWave_toSpawn].constraintsResult[iSoldierInWave_toSpawn];
								SpawnInfo spawnInfo = this.dico_IdEquipedSoldier_SpawnInfo[id];

								String templatePath = this.dico_IdNudeSoldier_Template[spawnInfo.EnemyID];

								CharacterComponent tpl = await SpawnOrRecycleCadaver(posCandidate, templatePath, ct);
								CharacterComponent tplChar = tpl.GetComponent<CharacterComponent>();
								CharacterWeaponInventoryComponent inventory = tpl.GetComponent<CharacterWeaponInventoryComponent>();
								WeaponComponent defaultWeapon = inventory.DefaultWeapon;
								// Without a weapon ID, the enemy keeps its default weapon.
								// Otherwise the WeaponsList value is resolved, possibly by prefix,
								// then added, and the default weapon is removed.
								if (!String.IsNullOrEmpty(spawnInfo.WeaponID))
								{
									String weapon = this.dico_IdWeapon_Template[spawnInfo.WeaponID];
									WeaponConfig wConfig = resolveWeaponFromID(weapon);
									tplChar.AddWeapon(wConfig, true, true);
									tplChar.RemoveWeapon(defaultWeapon);
								}

								tpl.GetComponent<CharacterComponent>().CurrentWeapon.UpdateDamageMultiplier();
								if (tpl != null)
								{
									lastSpawnTime_sec = World.TotalTime.Seconds;
									HealthComponent healthComp = tpl.GetComponent<HealthComponent>();
									if (healthComp != null)
									{
										// Only bots with a HealthComponent are tracked by their
										// wave, so only they count toward the remaining counts.
										healthComp.DeathEvent += OnDeath;
										rounds[iRound_toSpawn].waves[iWave_toSpawn].myAliveBots.Add(tpl);
										AliveEnemyCountChangedEvent?.Invoke(this, new AliveEnemyCountChangedEventArgs(1));
									}
									SquadMemberComponent squadMember = tpl.SquadMember;
									if (squadMember != null)
										squadMember.SquadName = squadName;
									if (!AliveCharacters.Contains(tpl))
										AliveCharacters.Add(tpl);
									// Arms the round-end handling in OnUpdate.
									canInitWaitTime = true;
									// The cursor moves only after a successful spawn, so a call
									// that found no spot retries the same bot later.
									if (!incrementWaveElement())
										return;
								}
							}
						}
					}
				}
                else
				{
					// A round left without waves is skipped.
					iWave_toSpawn = 0;
					// Moving to the next round here also makes OnUpdate see a round change.
					iRound_toSpawn++;
				}
            }
			else
				Enabled = false;
		}
		
		/// <summary>
		/// Collects visibility-graph spots where the current wave may spawn a bot. A spot qualifies
		/// if it is hidden from the player, inside a spawn point's cylinder, within the distance
		/// band from the player, and not too close to any alive character.
		/// </summary>
		private List<Vector3> computeSpawnCandidates()
		{
			List<Vector3> candidates = new List<Vector3>();
			String spawnArea = rounds[iRound_toSpawn].waves[iWave_toSpawn].area;
			// The wave's area names a spawn object, and that object's radius bounds the spawn
			// points and spots considered.
			WaveSpawnComponent area = World.Root.AllActiveComponents.OfType<WaveSpawnComponent>().Where(sp => sp.GameObject.Name == spawnArea).FirstOrDefault();
			List<WaveSpawnComponent> allSpawnPoints;
			List<Vector3> all4dpSpotsInSpawnArea;
			if (area != null)
			{
                float radius2_area = area.Radius * area.Radius;
				allSpawnPoints = World.Root.AllActiveComponents.OfType<WaveSpawnComponent>().Where(
					sp => sp.GameObject.WorldPosition.Distance2DSq(area.GameObject.WorldPosition) < radius2_area).ToList();
				visGraph.AllSpotsInCylinder(area.GameObject.WorldPosition, area.Radius, -1f, true, out all4dpSpotsInSpawnArea);
			}
			else // Select whole map
			{
				allSpawnPoints = World.Root.AllActiveComponents.OfType<WaveSpawnComponent>().ToList();
				int count = visGraph.Count;
				// With no named area, every second graph position is taken, which halves the
				// number of spots to test.
				all4dpSpotsInSpawnArea = new List<Vector3>(count / 2);
				for (int i = 0; i < count; i += 2)
					all4dpSpotsInSpawnArea.Add(visGraph.PositionFromIndex(i));
			}
            
			Vector3 playerPos = getPlayerPos();
			float spawnDistanceToPlayer_Min2 = SpawnDistanceToPlayer_Min * SpawnDistanceToPlayer_Min;
			float spawnDistanceToPlayer_Max2 = SpawnDistanceToPlayer_Max * SpawnDistanceToPlayer_Max;
			float minDistanceBetweenBots2 = MinDistanceBetweenBots * MinDistanceBetweenBots;

			List<Vector3> pointsVisByPlayer;
			// Spots visible from the player's head are removed, so bots appear out of sight.
			visGraph.VisibleBy(CharacterComponent.HeadPosition(playerPos), out pointsVisByPlayer);
            // Remove player visibility area
            foreach(Vector3 p in pointsVisByPlayer)
                all4dpSpotsInSpawnArea.Remove(p);

			foreach (Vector3 pos in all4dpSpotsInSpawnArea)
			{
				foreach (WaveSpawnComponent spawnPoint in allSpawnPoints)
				{
					Vector3 cylinderXYZ = spawnPoint.GameObject.WorldPosition;
					float cylinderRadius2 = spawnPoint.Radius * spawnPoint.Radius;
					// Inside the cylinder means between the spawn point's height and that height
					// plus Height, and within its radius on the horizontal plane.
					if (pos.Y >= spawnPoint.GameObject.WorldPosition.Y && pos.Y <= spawnPoint.GameObject.WorldPosition.Y + spawnPoint.Height && pos.Distance2DSq(cylinderXYZ) < cylinderRadius2)
					{
						float posToPlayerDist2 = pos.DistanceSq(playerPos);
						// Example: with Min 0 and Max 50, the squared distance must lie between 0
						// and 2500.
						if (posToPlayerDist2 >= spawnDistanceToPlayer_Min2 && posToPlayerDist2 <= spawnDistanceToPlayer_Max2)
						{
							bool tooCloseToBot = false;
							foreach (CharacterComponent aliveChar in AliveCharacters)
								if (pos.DistanceSq(aliveChar.GameObject.WorldPosition) < minDistanceBetweenBots2)
								{
									tooCloseToBot = true;
									break;
								}

							if (!tooCloseToBot)
								candidates.Add(pos);
							// A spot is judged against the first spawn point that contains it and
							// is within range, so it is added at most once.
							break;
						}
					}
				}
			}
            
			return candidates;
		}
		#endregion

		#region csv chargement
		
		private WaveSpawnComponent getRandomSpawnPoint()
		{
			if (playerCharComp == null)
			{
				playerCharComp = World.Root.AllActiveComponents.OfType<CharacterComponent>().Where(c => c.IsPlayer).FirstOrDefault();
				if (playerCharComp == null)
					return null;
			}
			Vector3 playerPos = playerCharComp.GameObject.WorldPosition;
			List<WaveSpawnComponent> goodCandidates = new List<WaveSpawnComponent>();
			var sps = World.Root.AllActiveComponents.OfType<WaveSpawnComponent>().ToList();
			float spawnDistanceToPlayer_Min2 = SpawnDistanceToPlayer_Min * SpawnDistanceToPlayer_Min;
			float spawnDistanceToPlayer_Max2 = SpawnDistanceToPlayer_Max * SpawnDistanceToPlayer_Max;
			foreach (WaveSpawnComponent sp in sps)
			{
				float d2 = sp.GameObject.WorldPosition.DistanceSq(playerPos);
				if (d2 >= spawnDistanceToPlayer_Min2 && d2 <= spawnDistanceToPlayer_Max2)
					goodCandidates.Add(sp);
			}
			int idx = rnd.Next(0, goodCandidates.Count);
			return goodCandidates[idx];
		}
		
		/// <summary>
		/// Switches Table to the given sheet and fills dico from its ID and Template columns. A row
		/// with a non-string cell logs an error and returns false, keeping the rows read so far. A
		/// repeated ID keeps the last template.
		/// </summary>
		private bool fillDico_Id_Template(String newTableName, ref Dictionary<String, String> dico)
		{			
			this.Table = newTableName;
			dico = new Dictionary<string, string>();
			if (this.table != null)
            { 
				int fieldIndexId = table.GetFieldIndex("ID");
				int fieldIndexTpl = table.GetFieldIndex("Template");
				foreach (object[] row in table.Rows)
                {
					if(row[fieldIndexId] is String && row[fieldIndexTpl] is String)
                    {
						String key = row[fieldIndexId] as String;
						String value = row[fieldIndexTpl] as String;
						dico[key] = value;
					}
					else
                    {
						Log.Error("Undefined row : (" + row[fieldIndexId] + ", " + row[fieldIndexTpl] + ")");
						return false;
                    }
                }
            }
            else
            {
				Log.Error("Ecxel sheet " + newTableName + ".xlsx not found");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads the SpawningCost sheet into ID to SpawnInfo. ID and EnemyID must be strings and
		/// Cost a boxed int, or loading stops with false. A missing or non-string WeaponID becomes
		/// null, meaning no weapon swap. Returns false without a log when the sheet is missing.
		/// </summary>
		private bool fillDicosSpawningCost(String newTableName)
		{
			this.Table = newTableName;
			dico_IdEquipedSoldier_SpawnInfo = new Dictionary<string, SpawnInfo>();
			
			if (this.table != null)
			{
				int fieldIndexId = table.GetFieldIndex("ID");
				int fieldIndexTplId = table.GetFieldIndex("EnemyID");
				int fieldIndexTplWeap = table.GetFieldIndex("WeaponID");
				int fieldIndexCost = table.GetFieldIndex("Cost");

				int count = table.Fields.Length;
				
				foreach (object[] row in table.Rows)
				{
					if (row[fieldIndexId] is String && row[fieldIndexTplId] is String && ((row[fieldIndexCost] is int)))
					{
						String key = row[fieldIndexId] as String;
						String valueTpl = row[fieldIndexTplId] as String;
						String valueWeap = row[fieldIndexTplWeap] as String;
						int valueCost = (int)row[fieldIndexCost];
						SpawnInfo spinfo = new SpawnInfo(valueTpl, valueWeap, valueCost);
						dico_IdEquipedSoldier_SpawnInfo[key] = spinfo;
					}
					else
					{
						if (!((row[fieldIndexId] is String) && (row[fieldIndexTplId] is String)))
							Log.Error("Undefined row : (" + row[fieldIndexId] + ", " + row[fieldIndexTplId] + ")");
						if (!(((row[fieldIndexCost] is int))))
							Log.Error("Undefined cost : (" + row[fieldIndexCost] + ")");
						return false;
					}
				}

				return true;
			}
			return false;
		}
        
		/// <summary>
		/// Reads WavesTypes by position: column 0 is the wave type name, followed by triples of ID,
		/// min and max until an empty ID or the last column. Example: a row "Mixed", "A", 1, 3,
		/// "B*", 0, 2 gives two constraints. Rows without any constraint are not stored. It needs
		/// the SpawningCost keys, so it runs after fillDicosSpawningCost.
		/// </summary>
		private bool fillWavesTypes(String newTableName)
		{
            List<String> allItems = dico_IdEquipedSoldier_SpawnInfo.Keys.ToList();
			dicoWavetypeConstraints = new Dictionary<string, List<WaveConstraint>>();
			this.Table = newTableName;
			if (this.table != null)
			{				
				int count = table.Fields.Length;
				foreach (object[] row in table.Rows)
                {
					int idx = 0;
					String waveType = row[idx++] as String;
					var constrs = new List<WaveConstraint>();
					while (idx < count)
                    {
						String idName_str = row[idx++] as String;
						if (idName_str == null || idName_str == "")//unused value
							break;
						// The min and max cells must hold ints, or the cast throws.
						int min = (int)row[idx++];
						int max = (int)row[idx++];
						constrs.Add(new WaveSoldierMinMaxConstraint(idName_str, min, max, allItems));
					}
					if (constrs.Count > 0)
						dicoWavetypeConstraints[waveType] = constrs;
				}
			}
			else
			{
				Log.Error("Ecxel sheet WavesTypes.xlsx not found");
				return false;
			}
			return true;
		}

        /// <summary>
        /// True when the last character is '*'. An empty string gives false.
        /// </summary>
        static public bool stringFinishesWithStar(String str)
        {
			if(str.Length > 0)
				return str[str.Length - 1] == '*';
			return false;
        }

		/// <summary>
		/// A name ending in '*' is replaced by a random wave type whose name shares the prefix. Any
		/// other name is returned as is.
		/// </summary>
		private String chooseWaveType(String waveType_str)
        {
			if (WaveSystemComponent.stringFinishesWithStar(waveType_str))
			{
				var listPossibilities = this.dicoWavetypeConstraints.Keys.Where(c => WaveSystemComponent.stringBeginsWith(c, waveType_str,1)).ToList();
				listPossibilities.Shuffle(rnd);
				return listPossibilities[0];
			}
			return waveType_str;
		}

		/// <summary>
		/// Compares the first b.Length minus minus characters of a with b, culture-sensitive. With
		/// minus 1, the trailing '*' of b is ignored, so "B7" matches "B*".
		/// </summary>
		static public bool stringBeginsWith(String a, String b, int minus)
        {
			return String.Compare(a,0,b, 0, b.Length-minus) == 0;
        }
        /// <summary>
        /// Reads a numeric cell that may be boxed as double, int or float. Anything else gives 0.
        /// </summary>
        private float convertToFloat(object[] row, int index)
        {
            if (row[index] is double)
                return (float) ((double)(row[index]));
            if (row[index] is int)
                return (float)((int)(row[index]));
            if (row[index] is float)
                return (float)(row[index]);
            return 0f;
        }


        /// <summary>
        /// Builds the round list from the rounds sheet. Consecutive rows with the same Round value
        /// share a round, because the value is only compared with the previous row; values 1, 1, 2,
        /// 1 give three rounds. Each row becomes a wave whose constraints are solved at once. A
        /// wave with no solution or a zero cost is dropped, which can leave a round empty, while an
        /// unknown wave type aborts with false.
        /// </summary>
        private bool fillRounds()
		{
			this.Table = initialTableName;
			int currRound = -1;
			rounds = new List<Round>();
			if (this.table != null)
			{
				int count = table.Fields.Length;
				int fieldIndexRound = table.GetFieldIndex("Round");
				int fieldIndexWaveType = table.GetFieldIndex("WaveType");
				int fieldIndexDifficulty = table.GetFieldIndex("Difficulty");
				int fieldIndexBudget = table.GetFieldIndex("Budget");
				int fieldIndexMax = table.GetFieldIndex("MaxSimultaneousBots");
				int fieldIndexArea = table.GetFieldIndex("Area");
				int fieldIndexWeapHandicap = table.GetFieldIndex("WeaponHandicap");
				int fieldIndexToNextWave = table.GetFieldIndex("RemainingBotsBeforeNextWave_absolute");
				foreach (object[] row in table.Rows)
				{
					// Numeric columns other than WeaponHandicap must hold boxed ints, or the cast
					// throws.
					int roundIdx = (int)row[fieldIndexRound];
					int showDifficulty = (int)row[fieldIndexDifficulty];
					int budget  = (int)row[fieldIndexBudget];
					int maxSimultaneousBots  = (int)row[fieldIndexMax];
					String area = (String)row[fieldIndexArea];
					float weapHandicap = convertToFloat(row, fieldIndexWeapHandicap);
					int remainingBotsBeforeNextWave_absolute = (int)row[fieldIndexToNextWave];
					String waveType_str = row[fieldIndexWaveType] as String;
					// Star wave types are resolved per row, so rows with the same star may get
					// different types.
					String waveType = chooseWaveType(waveType_str);
					
					if (roundIdx != currRound)
					{
						currRound = roundIdx;
						rounds.Add(new Round());
					}
					
					Wave wave = new Wave(dico_IdEquipedSoldier_SpawnInfo);
					wave.budget = budget;
					wave.maxSimultaneousBots = maxSimultaneousBots;
					wave.remainingBotsBeforeNextWave_absolute = remainingBotsBeforeNextWave_absolute;
					wave.weaponHandicap = weapHandicap;
					wave.area = area;
					//trouver les idnudes correspondant aux constraints
					List<WaveConstraint> constraints;
					if (this.dicoWavetypeConstraints.TryGetValue(waveType, out constraints))
                    {
						wave.constraintsList = constraints;
						wave.resolveConstraints();
						if (wave.constraintsResultCost > 0)
							rounds.Last().waves.Add(wave);
					}
                    else
                    {
						Log.Error("Undefined wave constraints : " + waveType);
						return false;
                    }


				}

				// Tells the match how many rounds exist.
				SurvivalGameMatch gameMatch = World.Root.AllActiveComponents.OfType<SurvivalGameMatch>().FirstOrDefault();
				if (gameMatch != null)
					gameMatch.MaxRoundCount = rounds.Count;
			}
			else
			{
				Log.Error("Ecxel sheet " + initialTableName + ".xlsx not found");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Loads the sheets in dependency order: enemy and weapon templates, then spawn costs, then
		/// wave types (which read the cost IDs), then rounds. It stops at the first failure.
		/// Templates are preloaded only on the first successful load.
		/// </summary>
		public bool LoadExcelAndPreload()
        {
			//EnemyTypes
			if (!this.fillDico_Id_Template("EnemyTypes", ref this.dico_IdNudeSoldier_Template))
				return false;
			//WeaponLists
			if (!this.fillDico_Id_Template("WeaponsList", ref this.dico_IdWeapon_Template))
				return false;
			//SpawnCost
			if (!this.fillDicosSpawningCost("SpawningCost"))
				return false;
			//WavesTypes
			if (!this.fillWavesTypes("WavesTypes"))
				return false;
			//Rounds
			if (!this.fillRounds())
				return false;

			if(!preloadDone)
				doPreload();
			return true;
		}
		
        /// <summary>
        /// Sizes an instance pool for each template path. The size is the template's largest count
        /// in any one wave, plus a margin for bots of the next wave spawning while part of the
        /// previous wave is still alive. Each size is recorded in instanciedTpl_max and preloaded
        /// into the world.
        /// </summary>
        private void doPreload()
        {
			instanciedTpl_max = new Dictionary<string, int>();
			// The largest next-wave threshold over all waves, used as the absolute margin.
			int maxAfterMaxInOneWave = -1;
            foreach (Round round in rounds)
            {
                foreach (Wave wave in round.waves)
                {
					if (wave.remainingBotsBeforeNextWave_absolute > maxAfterMaxInOneWave)
						maxAfterMaxInOneWave = wave.remainingBotsBeforeNextWave_absolute;
					
					Dictionary<String, int> tplsAsyncCount = new Dictionary<string, int>();
					foreach(String constraint in wave.constraintsResult)
                    {
						// Each solved ID maps to an enemy type and then to a template, and counts
						// are kept per template path, so different IDs that share an enemy add up.
						String idMonster = this.dico_IdEquipedSoldier_SpawnInfo[constraint].EnemyID;
						String tplPath = this.dico_IdNudeSoldier_Template[idMonster];
						int count;
                        if (tplsAsyncCount.TryGetValue(tplPath, out count))
                        {
							tplsAsyncCount[tplPath] = count + 1;
						}
						else
							tplsAsyncCount[tplPath] = 1;
					}
					//set up instanciedTpl_max
					foreach(var kv in tplsAsyncCount)
                    {
						int countInTable;
						if (instanciedTpl_max.TryGetValue(kv.Key, out countInTable))
						{
							// The largest need in any single wave wins, since each wave is counted
							// on its own.
							instanciedTpl_max[kv.Key] = GameMath.Max(countInTable, kv.Value);
						}
						else
							instanciedTpl_max[kv.Key] = kv.Value;
					}


				}
			}
			List<String> keys = instanciedTpl_max.Keys.ToList();
			foreach(String key in keys)
            {
				int val = instanciedTpl_max[key];
				int val2 = val + maxAfterMaxInOneWave;
				// Example: for a template appearing at most 6 times in a wave, with a largest
				// threshold of 2 and a percentage of -1, val2 is 8 and val3 is 6 plus (int)(6 *
				// -0.01 + 0.5), which is 6, so 8 is kept. With a percentage of 50, val3 is 6 plus
				// 3, which is 9.
				int val3 = val + (int)(val * RemainingBotsBeforeNextWave_percentage / 100f + 0.5f);
				instanciedTpl_max[key] = GameMath.Max(val, GameMath.Max(val2, val3));
			}

			Stopwatch sw = new Stopwatch();
			sw.Start();
			int Total = 0;
			foreach (KeyValuePair<String, int> kv in instanciedTpl_max)
			{
				World.Preload(TObject.FromFile(kv.Key), kv.Value);
				Total += kv.Value;
			}
			sw.Stop();
			preloadDone = true;
		}
		#endregion

		
		/// <summary>
		/// Writes a member by token. Level 0 addresses this class; a higher level passes the call
		/// to the base class with the level lowered by one. Tokens 38 to 41 are computed properties
		/// with no setter and are ignored, and unknown tokens throw.
		/// </summary>
		void Ixtarex.Aspects.IFastAccess.SetFastValue(int token, int level, object value)
		{
			if (level != 0)
				base.__n93c51a8a61f0a7dde6eca4fe(token, level - 1, value);
			else
				switch (token)
				{
					case 38:
					case 39:
					case 40:
					case 41:
						break;
					
					case 1:
						lastSpawnTime_sec = (float)value;
						break;
					case 2:
						iRound_present = (int)value;
						break;
					case 3:
						iWave_present = (int)value;
						break;
					case 4:
						iRound_toSpawn = (int)value;
						break;
					case 5:
						iWave_toSpawn = (int)value;
						break;
					case 6:
						iSoldierInWave_toSpawn = (int)value;
						break;
					case 7:
						rounds = (List<Round>)value;
						break;
					case 8:
						AliveCharacters = (List<CharacterComponent>)value;
						break;
					case 9:
						gameplayComp = (GameplayComponent)value;
						break;
					case 10:
						visGraph = (VisibilityGraphComponent)value;
						break;
					case 11:
						squadName = (string)value;
						break;
					case 12:
						commanderGameObject = (GameObject)value;
						break;
					case 13:
						initialTableName = (String)value;
						break;
					case 14:
						commanderTemplatePath = (string)value;
						break;
					case 15:
						canInitWaitTime = (bool)value;
						break;
					case 16:
						timeBeforeNextRound = (float)value;
						break;
					case 17:
						NewWaveEvent = (EventHandler<NewWaveEventArgs>)value;
						break;
					case 18:
						RoundEndedEvent = (EventHandler<RoundEndedEventArgs>)value;
						break;
					case 19:
						AliveEnemyCountChangedEvent = (EventHandler<AliveEnemyCountChangedEventArgs>)value;
						break;
					case 20:
						spawningTask = (Task)value;
						break;
					case 21:
						playerCharComp = (CharacterComponent)value;
						break;
					case 22:
						dico_IdWeapon_Template = (Dictionary<String, String>)value;
						break;
					case 23:
						dico_IdNudeSoldier_Template = (Dictionary<String, String>)value;
						break;
					case 24:
						dico_IdEquipedSoldier_SpawnInfo = (Dictionary<String, SpawnInfo>)value;
						break;
					case 25:
						dicoWavetypeConstraints = (Dictionary<String, List<WaveConstraint>>)value;
						break;
					case 26:
						rnd = (Random)value;
						break;
					case 27:
						preloadDone = (bool)value;
						break;
					case 28:
						instanciedTpl_max = (Dictionary<String, int>)value;
						break;
					case 29:
						instanciedTpl_current = (Dictionary<String, int>)value;
						break;
					case 30:
						RemainingBotsBeforeNextWave_percentage = (float)value;
						break;
					case 31:
						RemainingBotsBeforeNextWave_absolute = (int)value;
						break;
					case 32:
						WeaponHandicap = (float)value;
						break;
					case 33:
						ShowDebug = (bool)value;
						break;
					case 34:
						MinDistanceBetweenBots = (float)value;
						break;
					case 35:
						SpawnDistanceToPlayer_Min = (float)value;
						break;
					case 36:
						SpawnDistanceToPlayer_Max = (float)value;
						break;
					case 37:
						TimeBetweenBotSpawning = (float)value;
						break;


					default:
						throw new Ixtarex.Aspects.FastAccessException(token);
				}
		}
		/// <summary>
		/// Reads a member by the same tokens, including the computed properties 38 to 41. Other
		/// levels go to the base class, and an unknown token throws.
		/// </summary>
		object Ixtarex.Aspects.IFastAccess.GetFastValue(int token, int level)
		{
			if (level != 0)
				return base.__n7e112281d370f3d69a0cd4d1(token, level - 1);
			else
				switch (token)
				{
					case 1:
						return lastSpawnTime_sec;
					case 2:
						return iRound_present;
					case 3:
						return iWave_present;
					case 4:
						return iRound_toSpawn;
					case 5:
						return iWave_toSpawn;
					case 6:
						return iSoldierInWave_toSpawn;
					case 7:
						return rounds;
					case 8:
						return AliveCharacters;
					case 9:
						return gameplayComp;
					case 10:
						return visGraph;
					case 11:
						return squadName;
					case 12:
						return commanderGameObject;
					case 13:
						return initialTableName;
					case 14:
						return commanderTemplatePath;
					case 15:
						return canInitWaitTime;
					case 16:
						return timeBeforeNextRound;
					case 17:
						return NewWaveEvent;
					case 18:
						return RoundEndedEvent;
					case 19:
						return AliveEnemyCountChangedEvent;
					case 20:
						return spawningTask;
					case 21:
						return playerCharComp;
					case 22:
						return dico_IdWeapon_Template;
					case 23:
						return dico_IdNudeSoldier_Template;
					case 24:
						return dico_IdEquipedSoldier_SpawnInfo;
					case 25:
						return dicoWavetypeConstraints;
					case 26:
						return rnd;
					case 27:
						return preloadDone;
					case 28:
						return instanciedTpl_max;
					case 29:
						return instanciedTpl_current;
					case 30:
						return RemainingBotsBeforeNextWave_percentage;
					case 31:
						return RemainingBotsBeforeNextWave_absolute;
					case 32:
						return WeaponHandicap;
					case 33:
						return ShowDebug;
					case 34:
						return MinDistanceBetweenBots;
					case 35:
						return SpawnDistanceToPlayer_Min;
					case 36:
						return SpawnDistanceToPlayer_Max;
					case 37:
						return TimeBetweenBotSpawning;
					case 38:
						return RoundCount;
					case 39:
						return CurrentRound;
					case 40:
						return IsServer;
					case 41:
						return RemainingEnemiesInRound;
				}
			throw new Ixtarex.Aspects.FastAccessException(token);
		}
		/// <summary>
		/// Synchronized, so only one thread at a time builds the shared map lazily and looks up
		/// tokens.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected static int czp(Ixtarex.Aspects.FastTokenKey fastTokenKey, int level)
		{
			if (__FastAccessMap == null)
				__FastAccessMap = new System.Collections.Generic.Dictionary<Ixtarex.Aspects.FastTokenKey, int> { { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "lastSpawnTime_sec"), 1 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "iRound_present"), 2 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "iWave_present"), 3 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "iRound_toSpawn"), 4 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "iWave_toSpawn"), 5 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "iSoldierInWave_toSpawn"), 6 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "rounds"), 7 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "AliveCharacters"), 8 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "gameplayComp"), 9 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "visGraph"), 10 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "squadName"), 11 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "commanderGameObject"), 12 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "initialTableName"), 13 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "commanderTemplatePath"), 14 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "canInitWaitTime"), 15 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "timeBeforeNextRound"), 16 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "NewWaveEvent"), 17 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "RoundEndedEvent"), 18 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "AliveEnemyCountChangedEvent"), 19 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "spawningTask"), 20 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "playerCharComp"), 21 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "dico_IdWeapon_Template"), 22 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "dico_IdNudeSoldier_Template"), 23 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "dico_IdEquipedSoldier_SpawnInfo"), 24 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "dicoWavetypeConstraints"), 25 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "rnd"), 26 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "preloadDone"), 27 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "instanciedTpl_max"), 28 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "instanciedTpl_current"), 29 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "RemainingBotsBeforeNextWave_percentage"), 30 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "RemainingBotsBeforeNextWave_absolute"), 31 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "WeaponHandicap"), 32 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "ShowDebug"), 33 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "MinDistanceBetweenBots"), 34 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "SpawnDistanceToPlayer_Min"), 35 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "SpawnDistanceToPlayer_Max"), 36 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "TimeBetweenBotSpawning"), 37 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "RoundCount"), 38 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "CurrentRound"), 39 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "IsServer"), 40 }, { new Ixtarex.Aspects.FastTokenKey("[Game.dll]Game.WaveSystemComponent", "RemainingEnemiesInRound"), 41 } };
			int token;
			// A name missing from this class's map is looked up in the base class at the next
			// level. A found token carries the level in its upper bits; for example, token 5 at
			// level 1 gives 5 | 1 << 24 = 16777221.
			if (!__FastAccessMap.TryGetValue(fastTokenKey, out token))
				token = Ixtarex.Engine.PropertyTableComponent.__ne3d4c169e652bd281002979e(fastTokenKey, level + 1);
			else
				token |= level << 24;
			return token;
		}
	}
}
