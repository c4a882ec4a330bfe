using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The rules of the match being played: its state, and how long its battle lasts. The battle
	/// starts with the match; when Duration runs out the match ends (OnTimeUp).
	/// </summary>
	public abstract class GameMatch : Component
	{
		public enum State
		{
			WaitingForPlayers,
			BattleStarted,
			BattleEnded
		}

		private State matchState;
		private Time battleStartTime;

		public State MatchState
		{
			get { return matchState; }
			set { NotifySet(ref matchState, value); }
		}

		/// <summary>
		/// How long the battle lasts; zero for no time limit.
		/// </summary>
		public Time Duration { get; set; }

		/// <summary>
		/// The score a player earns per takedown (a kill or an assist).
		/// </summary>
		public int PlayerScorePerTakedown { get; set; } = 100;

		/// <summary>
		/// The battle time left; the whole Duration before the battle starts, none after it ends.
		/// </summary>
		public Time RemainingTime
		{
			get
			{
				if (MatchState == State.WaitingForPlayers)
					return Duration;
				var remaining = Duration - (World.TotalTime - battleStartTime);
				return MatchState == State.BattleStarted && remaining > Time.Zero ? remaining : Time.Zero;
			}
		}

		public override void OnStart()
		{
			base.OnStart();
			battleStartTime = World.TotalTime;
			MatchState = State.BattleStarted;
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (MatchState == State.BattleStarted && Duration > Time.Zero && RemainingTime <= Time.Zero)
				OnTimeUp();
		}

		/// <summary>
		/// The battle time ran out: the match ends.
		/// </summary>
		protected virtual void OnTimeUp()
		{
			MatchState = State.BattleEnded;
		}
	}
}
