using System;
using Game.TeamGame;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// The uphold match: each death drops a token (TokenTemplate) where the character fell. A
	/// character who enters an enemy's token scores one point for its team; entering a teammate's
	/// token only takes it away. The first team to ScoreLimit wins. When the time runs out on a
	/// tie, sudden death starts and the next point wins.
	/// </summary>
	[Component("Game Specific/Multiplayer/Uphold/UpholdMatch")]
	public class UpholdMatchComponent : GameMatch
	{
		private int teamAScore;
		private int teamBScore;
		private bool suddenDeathActive;

		public event EventHandler<UpholdTokenCapturedEventArgs> TokenCapturedEvent;

		public string TokenTemplate { get; set; }
		public int ScoreLimit { get; set; } = 20;

		public int TeamAScore
		{
			get { return teamAScore; }
			set { NotifySet(ref teamAScore, value); }
		}

		public int TeamBScore
		{
			get { return teamBScore; }
			set { NotifySet(ref teamBScore, value); }
		}

		public bool SuddenDeathActive
		{
			get { return suddenDeathActive; }
			set { NotifySet(ref suddenDeathActive, value); }
		}

		public override void OnStart()
		{
			base.OnStart();
			World.AddHandler<CharacterDeathEventArgs>(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);
		}

		public override void OnStop()
		{
			base.OnStop();
			World.RemoveHandler<CharacterDeathEventArgs>(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);
		}

		protected override void OnTimeUp()
		{
			if (TeamAScore == TeamBScore)
				SuddenDeathActive = true;
			else
				base.OnTimeUp();
		}

		private void OnCharacterDeath(object sender, CharacterDeathEventArgs e)
		{
			if (MatchState != State.BattleStarted || !Authority.IsMaster(World) || string.IsNullOrEmpty(TokenTemplate))
				return;
			var token = World.Root.AddGameObjectFromFile(TokenTemplate, null, e.Character.GameObject.WorldPosition).GetComponent<UpholdTokenComponent>();
			if (token != null)
			{
				token.Spawner = e.Character;
				token.EnteredUpholdTokenEvent += OnEnteredUpholdToken;
			}
		}

		private void OnEnteredUpholdToken(object sender, EnteredUpholdTokenEventArgs e)
		{
			var capturer = e.Capturer.Player;
			var spawner = e.UpholdToken.Spawner;
			e.UpholdToken.EnteredUpholdTokenEvent -= OnEnteredUpholdToken;
			e.UpholdToken.GameObject.Destroy();
			if (MatchState != State.BattleStarted || capturer == null)
				return;

			var team = TeamHelper.GetPlayerTeam(capturer);
			if (spawner == null || !capturer.SquadMember.SameSquad(spawner.SquadMember))
			{
				if (team == Team.TeamA)
					TeamAScore++;
				else if (team == Team.TeamB)
					TeamBScore++;
				Log.Info("render: uphold score TeamA " + TeamAScore + " TeamB " + TeamBScore);
			}
			TokenCapturedEvent?.Invoke(this, new UpholdTokenCapturedEventArgs(capturer, spawner, e.UpholdToken));

			if (TeamAScore >= ScoreLimit || TeamBScore >= ScoreLimit || (SuddenDeathActive && TeamAScore != TeamBScore))
				MatchState = State.BattleEnded;
		}
	}

	/// <summary>
	/// A player took a token: who took it, and whose death dropped it.
	/// </summary>
	public class UpholdTokenCapturedEventArgs : EventArgs
	{
		public readonly PlayerComponent Capturer;
		public readonly CharacterComponent Spawner;
		public readonly UpholdTokenComponent Token;

		public UpholdTokenCapturedEventArgs(PlayerComponent capturer, CharacterComponent spawner, UpholdTokenComponent token)
		{
			Capturer = capturer;
			Spawner = spawner;
			Token = token;
		}
	}
}
