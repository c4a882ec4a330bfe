using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// What an AI character perceives: each frame, the enemies it sees go to its blackboard (and to
	/// its squad commander's) as recently visible targets, by character id, forgotten
	/// MemoryDuration seconds after they were last seen. It also tells whether the character can shoot at a position.
	/// </summary>
	[Component("Game Specific/AI/Awareness", false)]
	public class AwarenessComponent : Component
	{
		/// <summary>
		/// Seconds a seen enemy stays among the recent targets.
		/// </summary>
		public float MemoryDuration { get; set; } = 5f;

		private CharacterComponent character;
		private BlackBoardComponent BB;
		private BlackBoardComponent.DictionaryKnowledge visibleTargets_kn = null;
		private BlackBoardComponent.DictionaryKnowledge commanderVisibleTargets_kn = null;

		public override void OnStart()
		{
			base.OnStart();
			character = GetComponent<CharacterComponent>();
			BB = GetComponent<BlackBoardComponent>();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (character == null || BB == null || character.IsDead)
				return;

			BB.TryToExtractOrCreateKnowledge(BlackBoardComponent.Key_VisibleTargets_Recent, ref visibleTargets_kn);
			BlackBoardComponent commanderBB = character.SquadMember?.CommanderSquad?.BB;
			if (commanderBB != null)
				commanderBB.TryToExtractOrCreateKnowledge(BlackBoardComponent.Key_VisibleTargets_Recent, ref commanderVisibleTargets_kn);

			foreach (CharacterComponent other in World.EnumerateActiveComponents<CharacterComponent>())
			{
				if (other == character || other.IsDead || SquadMemberComponent.SameSquad(character, other) || !character.CanSee(other))
					continue;
				see(visibleTargets_kn, other);
				if (commanderBB != null)
					see(commanderVisibleTargets_kn, other);
			}
			forget(visibleTargets_kn);
			if (commanderBB != null)
				forget(commanderVisibleTargets_kn);
		}

		private void see(BlackBoardComponent.DictionaryKnowledge targets, CharacterComponent other)
		{
			string key = other.CharacterID.ToString();
			BlackBoardComponent.DatedKnowledge known;
			if (!targets.Entries.TryGetValue(key, out known))
			{
				known = new BlackBoardComponent.ObservableCharacterInfosKnowledge { Observation = other };
				targets.Entries[key] = known;
			}
			known.Stamp(MemoryDuration, World);
			known.ComputeLocation();
		}

		private void forget(BlackBoardComponent.DictionaryKnowledge targets)
		{
			foreach (KeyValuePair<string, BlackBoardComponent.DatedKnowledge> entry in targets.Entries.ToList())
			{
				if (!entry.Value.IsValid(World.TotalTime))
					targets.Entries.Remove(entry.Key);
			}
		}

		/// <summary>
		/// Whether nothing blocks a shot from the character (from its cover's peek position while
		/// its animator has it in cover) to the target's location raised by addHeight.
		/// </summary>
		public bool RequestCanFire(BlackBoardComponent.DatedKnowledge target, float addHeight, CharacterComponent charComp, CharacterAnimatorComponent charAnimComp,
			CoverComponent coverComp, CoverEnvironmentComponent coverEnvComp, bool showDebug)
		{
			BlackBoardComponent.ILocalizable localizable = target as BlackBoardComponent.ILocalizable;
			if (localizable == null || charComp == null)
				return false;

			Vector3 from = CharacterComponent.HeadPosition(charComp.GameObject.WorldPosition);
			if (charAnimComp != null && charAnimComp.IsInCover && coverComp != null && coverComp.InCover && coverEnvComp != null)
				from = coverComp.PresentCover.OutHeadPosition(coverEnvComp);
			Vector3 to = localizable.Location + Vector3.Up * addHeight;

			bool canFire = !World.CollideAnyWithLine(new Line3(from, to), CollisionMask.VisibilityLineOfSight);
			if (showDebug)
				DrawDebug.DrawLine(from, to, canFire ? Color.Green : Color.Red);
			return canFire;
		}
	}
}
