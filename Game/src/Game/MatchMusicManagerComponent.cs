using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The match's music, on the match's object: MatchMusic through the battle, then the overtime
	/// music when little time is left (OvertimeLowMusic under OvertimeLowTime, OvertimeHighMusic
	/// under OvertimeHighTime). Each change of state plays its music once.
	/// </summary>
	[Component("Game Specific/Gameplay/Match Music Manager")]
	public class MatchMusicManagerComponent : Component
	{
		public enum OvertimeMusicState
		{
			None,
			OvertimeLow,
			OvertimeHigh
		}

		private GameMatch match;
		private OvertimeMusicState overtimeState;

		[Sound]
		public string MatchMusic { get; set; }
		[Sound]
		public string OvertimeLowMusic { get; set; }
		[Sound]
		public string OvertimeHighMusic { get; set; }

		public Time OvertimeLowTime { get; set; } = Time.FromSeconds(60);
		public Time OvertimeHighTime { get; set; } = Time.FromSeconds(20);

		protected override void OnCreate()
		{
			base.OnCreate();
			match = GetComponent<GameMatch>();
		}

		public override void OnStart()
		{
			base.OnStart();
			overtimeState = OvertimeMusicState.None;
			PlayMusic(MatchMusic);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			var state = GetOvertimeState();
			if (state == overtimeState)
				return;
			overtimeState = state;
			PlayMusic(state == OvertimeMusicState.OvertimeHigh ? OvertimeHighMusic : state == OvertimeMusicState.OvertimeLow ? OvertimeLowMusic : MatchMusic);
		}

		/// <summary>
		/// The overtime music that the battle's remaining time calls for; none without a time limit.
		/// </summary>
		protected virtual OvertimeMusicState GetOvertimeState()
		{
			if (match == null || match.MatchState != GameMatch.State.BattleStarted || match.Duration == Time.Zero)
				return OvertimeMusicState.None;
			var remaining = match.RemainingTime;
			return remaining <= OvertimeHighTime ? OvertimeMusicState.OvertimeHigh : remaining <= OvertimeLowTime ? OvertimeMusicState.OvertimeLow : OvertimeMusicState.None;
		}

		private void PlayMusic(string music)
		{
			if (!string.IsNullOrEmpty(music))
				World.Audio.PlaySound(GameObject, music);
		}
	}
}
