using System.Linq;

namespace Game.Medals
{
	/// <summary>
	/// Headshot: the player killed an enemy with a shot to the head.
	/// </summary>
	internal class HeadshotMedalTracker : MedalTracker
	{
		public HeadshotMedalTracker(PlayerMedalEventDispatcherComponent playerEventDispatcher) : base(playerEventDispatcher)
		{
		}

		protected override void OnEnemyKilledByPlayer(CharacterDeathEventArgs deathEventArgs)
		{
			if (deathEventArgs.DeathDamage.BodyPart == BodyPart.Head)
				MedalEarned(medalInfo?.GetMedal("Headshot"));
		}
	}

	/// <summary>
	/// ZoneCapture: the player was one of the capturers of a zone.
	/// </summary>
	internal class ZoneCaptureMedalTracker : MedalTracker
	{
		private readonly PlayerControlPointMedalEventDispatcher controlPointEvents;

		public ZoneCaptureMedalTracker(PlayerMedalEventDispatcherComponent playerEventDispatcher, PlayerControlPointMedalEventDispatcher controlPointEvents) : base(playerEventDispatcher)
		{
			this.controlPointEvents = controlPointEvents;
			controlPointEvents.ZoneCapturedEvent += OnZoneCaptured;
		}

		public override void Destroy()
		{
			base.Destroy();
			controlPointEvents.ZoneCapturedEvent -= OnZoneCaptured;
		}

		private void OnZoneCaptured(ZoneCapturedEventArgs args)
		{
			if (args.Capturers.Contains(player))
				MedalEarned(medalInfo?.GetMedal("ZoneCapture"));
		}
	}

	/// <summary>
	/// EnemyTokenCaptured and TeamTokenCaptured: the player took an enemy's token (a point), or a
	/// teammate's (a point denied).
	/// </summary>
	internal class UpholdTokenMedalTracker : MedalTracker
	{
		private readonly PlayerUpholdMedalEventDispatcher upholdEvents;

		public UpholdTokenMedalTracker(PlayerMedalEventDispatcherComponent playerEventDispatcher, PlayerUpholdMedalEventDispatcher upholdEvents) : base(playerEventDispatcher)
		{
			this.upholdEvents = upholdEvents;
			upholdEvents.EnemyTokenCapturedByPlayer += OnEnemyTokenCaptured;
			upholdEvents.TeamTokenCapturedByPlayer += OnTeamTokenCaptured;
		}

		public override void Destroy()
		{
			base.Destroy();
			upholdEvents.EnemyTokenCapturedByPlayer -= OnEnemyTokenCaptured;
			upholdEvents.TeamTokenCapturedByPlayer -= OnTeamTokenCaptured;
		}

		private void OnEnemyTokenCaptured(UpholdTokenCapturedEventArgs args)
		{
			MedalEarned(medalInfo?.GetMedal("EnemyTokenCaptured"));
		}

		private void OnTeamTokenCaptured(UpholdTokenCapturedEventArgs args)
		{
			MedalEarned(medalInfo?.GetMedal("TeamTokenCaptured"));
		}
	}
}
