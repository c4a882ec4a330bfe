using System;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
	/// <summary>
	/// On the local player's object: turns what the player does in the match into match events.
	/// An enemy killed by the player is a kill (KillEvent); each event is also sent to the HUD.
	/// </summary>
	[Component("Game Specific/Player/Player Match Event Manager")]
	public class PlayerMatchEventManager : Component
	{
		public event EventHandler<KillEventArgs> KillEvent;

		protected PlayerComponent player;

		public override void OnStart()
		{
			base.OnStart();
			player = GetComponent<PlayerComponent>();
			World.AddHandler<CharacterDeathEventArgs>(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);
		}

		public override void OnStop()
		{
			base.OnStop();
			World.RemoveHandler<CharacterDeathEventArgs>(CharacterComponent.CharacterDeathEvent, OnCharacterDeath);
		}

		private void OnCharacterDeath(object sender, CharacterDeathEventArgs args)
		{
			if (args.Killer == player && args.Character.Player != player && (player.SquadMember == null || !player.SquadMember.SameSquad(args.Character.SquadMember)))
				OnEnemyKilledByLocalPlayer(args, new ExtendedKillInfo(World, args));
		}

		protected virtual void OnEnemyKilledByLocalPlayer(CharacterDeathEventArgs deathEventArgs, ExtendedKillInfo killInfo)
		{
			var killEventArgs = new KillEventArgs(deathEventArgs.Character);
			KillEvent?.Invoke(this, killEventArgs);
			SendGameMatchEvent(killEventArgs);
		}

		/// <summary>
		/// Shows the event on the player's HUD.
		/// </summary>
		protected void SendGameMatchEvent(GameMatchEventArgs matchEvent)
		{
			World.GetUI()?.DispatchEvent("MATCH_EVENT", new { name = matchEvent.Name });
		}
	}
}
