using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The survival match: the rounds of the level's wave system. The first round starts with the
	/// battle; each time a round ends the next one starts TimeBetweenRounds later, and the match
	/// ends with its last round (MaxRoundCount, set by the wave system from its rounds table).
	/// </summary>
	[Component("Game Specific/Gameplay/Survival Match")]
	public class SurvivalGameMatch : GameMatch
	{
		private WaveSystemComponent waveSystem;
		private bool waitingForNextRound;
		private Time nextRoundTime;

		public int MaxRoundCount { get; set; }
		public int CurrentRound { get; private set; }
		public Time TimeBetweenRounds { get; set; } = Time.FromSeconds(5);

		public override void OnPostStart()
		{
			base.OnPostStart();
			waveSystem = World.GetGlobalComponent<WaveSystemComponent>();
			if (waveSystem == null)
				return;
			waveSystem.RoundEndedEvent += OnRoundEnded;
			StartNextRound();
		}

		public override void OnStop()
		{
			base.OnStop();
			if (waveSystem != null)
				waveSystem.RoundEndedEvent -= OnRoundEnded;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (waitingForNextRound && World.TotalTime >= nextRoundTime)
				StartNextRound();
		}

		private void StartNextRound()
		{
			waitingForNextRound = false;
			CurrentRound++;
			waveSystem.StartNextRound();
		}

		private void OnRoundEnded(object sender, WaveSystemComponent.RoundEndedEventArgs e)
		{
			if (CurrentRound >= MaxRoundCount)
			{
				MatchState = State.BattleEnded;
				return;
			}
			waitingForNextRound = true;
			nextRoundTime = World.TotalTime + TimeBetweenRounds;
		}
	}
}
