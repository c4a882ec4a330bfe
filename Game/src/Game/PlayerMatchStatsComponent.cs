/*
 * Keeps a player's kill count and score for the match. OnStart finds the sibling player, event
 * manager and medal dispatcher. It counts kills from world death events and recomputes the score
 * when a medal arrives, and OnStop undoes both subscriptions. UpdateTotalScore rebuilds the score
 * whole from the counts and the medal list instead of adjusting it.
 */
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// On a player's object: the player's kills and score in the match. Each takedown is worth the
	/// match's PlayerScorePerTakedown, and each medal its own score.
	/// </summary>
	[Component("Game Specific/Player/Player Match Stats")]
	public class PlayerMatchStatsComponent : Component
	{
		private int nbKills;
		private int score;
		private PlayerMedalEventDispatcherComponent medals;

		protected PlayerMatchEventManager matchEventManager;

		public PlayerComponent Player { get; private set; }

		public int NbKills
		{
			get { return nbKills; }
			private set
			{
				// The score is rebuilt only when NotifySet returns true for the new count.
				if (NotifySet(ref nbKills, value))
					UpdateTotalScore();
			}
		}

		public int NbAssists { get; protected set; }

		public int Score
		{
			get { return score; }
			protected set { NotifySet(ref score, value); }
		}

		public int ScoreByKill => GameMatch?.PlayerScorePerTakedown ?? 0;

		protected virtual GameMatch GameMatch { get => World.GetGameplay()?.CurrentMatch; }

		public override void OnStart()
		{
			base.OnStart();
			Player = GetComponent<PlayerComponent>();
			matchEventManager = GetComponent<PlayerMatchEventManager>();
			medals = GetComponent<PlayerMedalEventDispatcherComponent>();
			if (medals != null)
				medals.MedalEarnedEvent += OnMedalEarned;
			World.AddHandler<CharacterDeathEventArgs>(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);
		}

		public override void OnStop()
		{
			base.OnStop();
			if (medals != null)
				medals.MedalEarnedEvent -= OnMedalEarned;
			World.RemoveHandler<CharacterDeathEventArgs>(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);
		}

		private void OnCharacterDeath(object sender, CharacterDeathEventArgs args)
		{
			// Counts a kill only when three things hold: this player is the killer, the victim is
			// another player's character, and the two are not in the same squad. A player with no
			// squad member counts any other player's character.
			if (args.Killer == Player && args.Character.Player != Player && (Player.SquadMember == null || !Player.SquadMember.SameSquad(args.Character.SquadMember)))
				NbKills++;
		}

		private void OnMedalEarned(Medal medal)
		{
			UpdateTotalScore();
		}

		protected virtual void UpdateTotalScore()
		{
			// Example: 3 kills and 1 assist at 100 per takedown, plus medals worth 50, give 4 ×
			// 100 + 50 = 450. With no current match, ScoreByKill is 0 and only medals count.
			Score = (NbKills + NbAssists) * ScoreByKill + GetMedalScore();
		}

		/// <summary>
		/// The score of the medals the player earned in the match.
		/// </summary>
		protected int GetMedalScore()
		{
			return medals != null ? medals.EarnedMedals.Sum(x => x.Score) : 0;
		}
	}
}
