using System;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// On the local player's object: what each match event earns. A kill is worth the victim's
	/// kill cash and the score of a kill; each reward shows on the HUD, and its elixir raises
	/// ElixirGainedEvent.
	/// </summary>
	[Component("Game Specific/Player/Player Match Event Reward Manager")]
	public class PlayerMatchEventRewardManager : Component
	{
		internal event EventHandler<ElixirGainedEventArgs> ElixirGainedEvent;

		protected PlayerComponent player;
		protected PlayerMatchEventManager matchEventManager;
		protected GameplayComponent gameplay;
		protected CashComponent elixirManager;

		public override void OnStart()
		{
			base.OnStart();
			player = GetComponent<PlayerComponent>();
			matchEventManager = GetComponent<PlayerMatchEventManager>();
			gameplay = World.GetGameplay();
			elixirManager = GetComponent<CashComponent>();
			matchEventManager.KillEvent += OnKillEvent;
		}

		public override void OnStop()
		{
			if (matchEventManager != null)
				matchEventManager.KillEvent -= OnKillEvent;
			base.OnStop();
		}

		private void OnKillEvent(object sender, KillEventArgs e)
		{
			var cashReward = e.Victim.GetComponent<CashRewardComponent>();
			SendMatchRewardEvent(new MatchEventRewardEventArgs(e, cashReward != null ? cashReward.KillCashReward : 0, player.PlayerMatchStats?.ScoreByKill ?? 0));
		}

		/// <summary>
		/// Shows the reward on the player's HUD and tells what its elixir was gained by.
		/// </summary>
		protected void SendMatchRewardEvent(MatchEventRewardEventArgs reward)
		{
			if (reward.Elixir > 0)
				ElixirGainedEvent?.Invoke(this, ElixirGained(reward));
			World.GetUI()?.DispatchEvent("MATCH_REWARD", new { name = reward.MatchEvent.Name, elixir = reward.Elixir, score = reward.Score });
		}

		private static ElixirGainedEventArgs ElixirGained(MatchEventRewardEventArgs reward)
		{
			switch (reward.MatchEvent)
			{
				case CaptureEventArgs capture:
					return new ElixirGainedByCaptureEventArgs(reward.Elixir, capture.Zone);
				case DefenseEventArgs defense:
					return new ElixirGainedByDefenseEventArgs(reward.Elixir, defense.Victim, defense.Zone);
				case KillEventArgs kill:
					return new ElixirGainedByKillEventArgs(reward.Elixir, kill.Victim);
				default:
					return new ElixirGainedEventArgs(reward.Elixir);
			}
		}
	}
}
