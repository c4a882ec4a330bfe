/*
 * Behaviour-tree action block that either adds a configured amount to a blackboard float timer or
 * decides whether a soldier should take, approach or drop a cover spot. For cover, it collects
 * recent visible-target positions from the squad commander's blackboard, or the soldier's own, and
 * sorts them by distance to the path destination or current position. It then searches nearby
 * covers for one from which a close target is visible. Finally it writes the soldier's cover
 * state, suggested cover and look-at request. Init must run before Run, because every component
 * accessor reads through the soldier blackboard it resolves.
 */
using System.Collections.Generic;
using System.Linq;

using Game;
using Ixtarex.Engine;
using Ixtarex.Engine.Math;



namespace Ixtarex.Sequences
{
	[SequenceBlockAttribute("Cover State", "Behaviour Tree/Actions/Cover")]
	class BT_Action_CoverState : BT_ActionBlock
	{
		public BT_Action_CoverState() : base()
		{
			DefaultName = "Cover State";
			shortDescription = "COV";
		}

		[BlockPropertyAttribute]
		public string Path { get; set; } = "Path";

		[BlockPropertyAttribute]
		public ActionType Action { get; set; } = ActionType.Cover;
		/// <summary>
		/// Chooses which branch Run takes: Cover runs the cover search, AdapterBurstTimer adds
		/// AddTimer to the timer knowledge.
		/// </summary>
		public enum ActionType
		{
			Cover,
			AdapterBurstTimer
		}

		[BlockPropertyAttribute]
		public string Timer { get; set; } = "BurstTimer";

		[BlockPropertyAttribute]
		public float AddTimer { get; set; } = 1.0f;

		/// <summary>
		/// Cached knowledge handles, passed by ref to the blackboard calls so each lookup can fill
		/// them in.
		/// </summary>
		BlackBoardComponent.FloatKnowledge k_timer = null;

		BlackBoardComponent.StringKnowledge soldier_BB_Key_CoverState_kn = null;
		string CoverLookAtName = CoverComponent.BB_Key_RequestCoverLookAt;
		BlackBoardComponent.PositionKnowledge soldier_BB_Key_RequestCoverLookAt_kn = null;

		/// <summary>
		/// Re-read on every access; BB_Commander and tacticalPositioningComponent yield null when
		/// the soldier has no squad or commander.
		/// </summary>
		private CoverEnvironmentComponent coverEnvComp => BB_soldier.CoverEnvironment;
		private CoverComponent coverComp => BB_soldier.CoverComponent;
		private CharacterInputComponent charInput => BB_soldier.CharacterInput;
		private NavMeshComponent navmeshComp => BB_soldier.NavMesh;
		private BlackBoardComponent BB_Commander => squadMemberComponent?.CommanderSquad?.BB;
		private VisibilityGraphComponent visGraph => BB_soldier.VisibilityGraph;
		private TacticalPositioningComponent tacticalPositioningComponent => BB_Commander?.Tactics;
		private SquadMemberComponent squadMemberComponent => BB_soldier.SquadMember;

		BlackBoardComponent BB_soldier;

		/// <summary>
		/// Filled from the blackboard entry named by Path; a successful lookup means the soldier is
		/// following a path.
		/// </summary>
		BlackBoardComponent.ListPositionsKnowledge k_path;

		/// <summary>
		/// Target position paired with its squared distance to a reference point; distanceSq starts
		/// at 0 and is set by computeDistancesAndOrderTargets.
		/// </summary>
		class PositionDistance
		{
			public Vector3 position;
			public float distanceSq;

			public PositionDistance(Vector3 position, float distance)
			{
				this.position = position;
				this.distanceSq = distance;
			}
		}

		/// <summary>
		/// Resolves the soldier blackboard from the GameObject that owns the sequence.
		/// </summary>
		public override void Init(IScriptContext context)
		{
			base.Init(context);
			var sequenceParent = (SequenceComponent)context.GetScriptOwner();

			var go = sequenceParent.GetGameObject() as GameObject;

			var world = sequenceParent.World;

			BB_soldier = go.GetComponent<BlackBoardComponent>();
		}

		/// <summary>
		/// True when the straight segment between the two points hits no static-environment
		/// collision.
		/// </summary>
		bool canSeeStatic(World world, Vector3 from, Vector3 to)
		{
			Line3 ray = new Line3(from, to);

			return !world.CollideAnyWithLine(ray, CollisionMask.STATIC_ENV);
		}

		/// <summary>
		/// Squared distances avoid a square root; e.g. targets at distances 3 and 2 get 9 and 4 and
		/// are reordered with the nearer first.
		/// </summary>
		void computeDistancesAndOrderTargets(Vector3 refPos, ref List<PositionDistance> targetPositions)
		{
			foreach (var pair in targetPositions)
				pair.distanceSq = refPos.DistanceSq(pair.position);

			// OrderBy builds a new list, so the caller's variable is replaced through ref rather
			// than sorted in place.
			targetPositions = targetPositions.OrderBy(c => c.distanceSq).ToList();
		}

		public override void Run(Connection input, IScriptContext context, RunResult result)
		{
			// Failure is set first so every early return reports failure unless a success path
			// overwrites it.
			SetResult(result, BehaviorTreeFlowResult.Failure);

			if (coverEnvComp == null)
				return;

			if (Action == ActionType.Cover)
				actionCover(result);
			else
				adaptTimer(result);
		}

		void adaptTimer(RunResult result)
		{
			// If the timer knowledge is missing the result stays Failure and nothing is added.
			bool ok = BB_soldier.TryToExtractKnowledge<BlackBoardComponent.FloatKnowledge>(Timer, ref k_timer);
			if (!ok) return;

			k_timer.Add(AddTimer);

			SetResult(result, BehaviorTreeFlowResult.Success);

		}

		void actionCover(RunResult result)
		{
			// With both cover kinds disabled, the cover state is reset to "0".
			if ((!coverEnvComp.UseStaticCovers) && (!coverEnvComp.UseDynamicCovers))
			{
				unsetCoverState(result);
				return;
			}

			var currentPos = BB_soldier.CharacterPosition;

			List<PositionDistance> targetPositions = new List<PositionDistance>();

			// With a commander, the squad's shared target list is used instead of the soldier's
			// own.
			if (BB_Commander != null)
			{
				// Look in squad
				fillPositions(BB_Commander, BlackBoardComponent.Key_VisibleTargets_Recent, targetPositions);
			}
			else
			{
				fillPositions(BB_soldier, BlackBoardComponent.Key_VisibleTargets_Recent, targetPositions);
			}

			// No known targets: returns with Failure but leaves the previous cover state as it
			// was.
			if (targetPositions == null || targetPositions.Count <= 0)
				return;

			var radiusTouch = coverEnvComp.RadiusTouchCoverSpot * coverEnvComp.RadiusTouchCoverSpot;

			var pathset = BB_soldier.TryToExtractKnowledge<BlackBoardComponent.ListPositionsKnowledge>(Path, ref k_path);

			bool targetInCover = false;
			List<CoverEnvironmentComponent.Cover> listClosestCovers;
			List<int> closestCoversIndices;

			// When following a path, covers are searched around the path's last location instead
			// of the soldier.
			if (pathset)
			{
				var pathDest = k_path.LastLocation;
				targetInCover = coverEnvComp.NearestCover(pathDest, coverEnvComp.RadiusTouchCoverSpot, out listClosestCovers, out closestCoversIndices);

				if (!targetInCover)
				{
					unsetCoverState(result);
					return;
				}

				// Cover is only set once the soldier is within RadiusSlowDownToCoverSpot of the
				// path's end; otherwise the state is reset.
				float remDist = k_path.PathRemainingDistance(currentPos);
				if (remDist < coverEnvComp.RadiusSlowDownToCoverSpot)
				{
					CoverEnvironmentComponent.Cover bestcover;
					bool shouldStickToWall;
					computeDistancesAndOrderTargets(pathDest, ref targetPositions);
					findBestCoverFromSortedTargetPositions(targetPositions, listClosestCovers, closestCoversIndices,
						out bestcover, out shouldStickToWall, out var iTargetPosition);

					if (bestcover != null)
						setCoverStateFromBestCover(targetPositions[iTargetPosition].position, remDist, bestcover, shouldStickToWall, result);
					else
						unsetCoverState(result);
				}
				else
				{
					unsetCoverState(result);
				}

			}
			else
			{
				// Without a path, no cover within touch radius of the soldier returns without
				// changing the cover state.
				targetInCover = coverEnvComp.NearestCover(currentPos, coverEnvComp.RadiusTouchCoverSpot, out listClosestCovers, out closestCoversIndices);
				if (!targetInCover) return;

				computeDistancesAndOrderTargets(currentPos, ref targetPositions);
				findBestCoverFromSortedTargetPositions(targetPositions, listClosestCovers, closestCoversIndices,
					out CoverEnvironmentComponent.Cover bestcover, out bool shouldStickToWall, out var iTargetPosition);

				if (bestcover != null)
				{
					// Straight-line distance to the cover stands in for the remaining path
					// distance when choosing touch or slowdown.
					float remDist = bestcover.Location.Distance(currentPos);
					setCoverStateFromBestCover(targetPositions[iTargetPosition].position, remDist, bestcover, shouldStickToWall, result);
				}
			}
		}

		/// <summary>
		/// Adds each observed character's location with a placeholder distance of 0; the knowledge
		/// entry is created if absent.
		/// </summary>
		void fillPositions(BlackBoardComponent BB_local, string key, List<PositionDistance> targetPositions)
		{
			BlackBoardComponent.DictionaryKnowledge dicObservables = null;

			BB_local.TryToExtractOrCreateKnowledge(key, ref dicObservables);

			foreach (var enemy in dicObservables.Values<BlackBoardComponent.ObservableCharacterInfosKnowledge>())
				targetPositions.Add(new PositionDistance(enemy.Location, 0));
		}

		/// <summary>
		/// Only shield covers can move; any other cover kind counts as static.
		/// </summary>
		bool coverMoving(CoverEnvironmentComponent.Cover cover)
		{
			if (!(cover is CoverEnvironmentComponent.CoverBehindShield))
				return false;

			var coverBehindShield = (CoverEnvironmentComponent.CoverBehindShield)cover;

			var charController = coverBehindShield.Owner.GetComponent<CharacterControllerComponent>();

			// Only horizontal velocity counts, so vertical movement alone does not make the shield
			// move.
			return charController.Velocity.X != 0 || charController.Velocity.Z != 0;
		}


		/// <summary>
		/// Writes the lean-back flag and up/down and left/right preferences from the cover toward
		/// the target. It then picks touch state when closer than RadiusTouchCoverSpot, else
		/// slowdown; a moving shield cover resets the state instead.
		/// </summary>
		private void setCoverStateFromBestCover(Vector3 targetPos, float remainingDistToCover, CoverEnvironmentComponent.Cover bestcover, bool shouldStickToWall, RunResult result)
		{
			if (bestcover != null && !coverMoving(bestcover))
			{
				charInput.Writer.LeanBack = shouldStickToWall;
				coverEnvComp.GetUpDownLeftRightCoverPreferenceFromTarget(bestcover.Location, bestcover.LookAt, targetPos, out var bestUpDown, out var bestLeftRight);
				coverComp.UpDownPreference = bestUpDown;
				coverComp.LeftRightPreference = bestLeftRight;

				if (remainingDistToCover < coverEnvComp.RadiusTouchCoverSpot)
					setCoverTouchState(bestcover, result);
				else
					setCoverSlowdownState(bestcover, result);
			}
			else
			{
				unsetCoverState(result);
			}
		}
		/// <summary>
		/// Tries targets in ascending distance and, per target, each candidate cover until one
		/// validates and sees that target. On return iTargetPosition indexes the matching target;
		/// shouldStickToWall holds the value from the last ValidateCover call.
		/// </summary>
		private void findBestCoverFromSortedTargetPositions(List<PositionDistance> targetPositions, List<CoverEnvironmentComponent.Cover> coverList, List<int> coverIndices,
			out CoverEnvironmentComponent.Cover bestcover, out bool shouldStickToWall, out int iTargetPosition
		)
		{
			bestcover = null;
			shouldStickToWall = false;

			// Squared search radius, 400 by default; a target 25 away has distanceSq 625 and ends
			// the loop, and every later target is farther.
			var nearCoverDistSq = tacticalPositioningComponent == null ? 20f * 20f : tacticalPositioningComponent.NearEnemyCoverSearchRadius * tacticalPositioningComponent.NearEnemyCoverSearchRadius;
			iTargetPosition = -1;
			for (iTargetPosition = 0; iTargetPosition < targetPositions.Count() && ((targetPositions[iTargetPosition].distanceSq < nearCoverDistSq) && bestcover == null); ++iTargetPosition)
			{
				foreach (var coverIndex in coverIndices)
				{
					var cover = coverList[coverIndex];
					if (coverEnvComp.ValidateCover(cover, targetPositions[iTargetPosition].position, out shouldStickToWall))
					{
						// We found our target that can see us
						if (cover is CoverEnvironmentComponent.CoverBehindShield)
						{
							// Shield covers are checked by a ray from the cover's out-head
							// position to the target's head, and then chooseBestCover may pick a
							// different cover from the candidates.
							var targetHeadAbovePlayerHead = CharacterComponent.HeadPosition(targetPositions[iTargetPosition].position);
							if (canSeeStatic(coverEnvComp.World, cover.OutHeadPosition(coverEnvComp), targetHeadAbovePlayerHead))
							{
								bestcover = chooseBestCover(targetPositions[iTargetPosition].position, coverList, coverIndices);
								return;
							}
						}
						else
						{
							// Other covers use the visibility graph: the target's tile must be
							// among those visible from the cover's out-head position.
							if (visGraph.IndexFromPosition(targetPositions[iTargetPosition].position, out var targetIndex))
							{
								visGraph.VisibleBy(cover.OutHeadPosition(coverEnvComp), out var visibleIndices, out var lastTileQueried);

								if (visibleIndices.Contains(targetIndex))
								{
									bestcover = cover;
									return;
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Success with state "2"; slowdown writes "1" and unset writes "0" to the same key.
		/// </summary>
		private void setCoverTouchState(CoverEnvironmentComponent.Cover coverNearDestination, RunResult result)
		{
			SetResult(result, BehaviorTreeFlowResult.Success);
			coverComp.SuggestedCover = coverNearDestination;
			BB_soldier.AddKnowledge(CoverComponent.BB_Key_CoverState, ref soldier_BB_Key_CoverState_kn, "2");
			// The look-at request is written only by the touch and slowdown paths; unsetting
			// leaves the previous value.
			BB_soldier.AddKnowledge(CoverComponent.BB_Key_RequestCoverLookAt, ref soldier_BB_Key_RequestCoverLookAt_kn, coverNearDestination.LookAt);
		}
		private void setCoverSlowdownState(CoverEnvironmentComponent.Cover coverNearDestination, RunResult result)
		{
			SetResult(result, BehaviorTreeFlowResult.Success);
			coverComp.SuggestedCover = coverNearDestination;
			BB_soldier.AddKnowledge(CoverComponent.BB_Key_CoverState, ref soldier_BB_Key_CoverState_kn, "1");
			BB_soldier.AddKnowledge(CoverComponent.BB_Key_RequestCoverLookAt, ref soldier_BB_Key_RequestCoverLookAt_kn, coverNearDestination.LookAt);
		}
		private void unsetCoverState(RunResult result)
		{
			SetResult(result, BehaviorTreeFlowResult.Failure);
			coverComp.SuggestedCover = null;
			BB_soldier.AddKnowledge(CoverComponent.BB_Key_CoverState, ref soldier_BB_Key_CoverState_kn, "0");
		}

		/// <summary>
		/// One candidate is returned directly; otherwise preferences are taken from the first
		/// candidate's position and facing toward the target.
		/// </summary>
		CoverEnvironmentComponent.Cover chooseBestCover(Vector3 targetPos, List<CoverEnvironmentComponent.Cover> coverList, List<int> coverIndices)
		{
			CoverEnvironmentComponent.Cover bestcover;

			if (coverIndices.Count == 1)
			{
				int idx = coverIndices.First();
				bestcover = coverList[idx];
			}
			else
			{
				var firstCover = coverList[coverIndices.First()];
				var firstLocation = firstCover.Location;
				var firstLookAt = firstCover.LookAt;

				coverEnvComp.GetUpDownLeftRightCoverPreferenceFromTarget(firstLocation, firstLookAt, targetPos, out var bestUpDown, out var bestLeftRight);
				// BestCoverFromPreferences returns an index into the projected list, which
				// coverIndices maps back to coverList.
				coverEnvComp.BestCoverFromPreferences(coverIndices.Select(i => coverList[i]).ToList(), bestUpDown, bestLeftRight, out var index);
				coverComp.UpDownPreference = bestUpDown;
				coverComp.LeftRightPreference = bestLeftRight;

				var indexInListCovers = coverIndices[index];
				bestcover = coverList[indexInListCovers];
			}

			return bestcover;
		}
	}
}
