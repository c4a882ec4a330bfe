/*
 * Turns the uphold match's token captures into medal-facing events for one player, subscribing in
 * the constructor and unsubscribing in Destroy.
 */
namespace Game.Medals
{
    internal class PlayerUpholdMedalEventDispatcher : PlayerMatchMedalEventDispatcher
    {
        private UpholdMatchComponent upholdMatch;

        public event System.Action<UpholdTokenCapturedEventArgs> TokenCaptured;
        public event System.Action<UpholdTokenCapturedEventArgs> EnemyTokenCapturedByPlayer;
        public event System.Action<UpholdTokenCapturedEventArgs> TeamTokenCapturedByPlayer;

        /// <summary>
        /// True only while the battle is running and at least one team has reached the score limit;
        /// with a limit of 10, scores of 10 and 4 during BattleStarted give true.
        /// </summary>
        public bool IsMatchGoingToEnd => upholdMatch.MatchState == GameMatch.State.BattleStarted && (upholdMatch.TeamAScore >= upholdMatch.ScoreLimit || upholdMatch.TeamBScore >= upholdMatch.ScoreLimit);

        public PlayerUpholdMedalEventDispatcher(PlayerMedalEventDispatcherComponent playerMedalTracker, UpholdMatchComponent currentMatch)
            : base(playerMedalTracker, currentMatch)
        {
            upholdMatch = currentMatch;
            upholdMatch.TokenCapturedEvent += OnTokenCaptured;
        }
        public override void Destroy()
        {
            base.Destroy();

            upholdMatch.TokenCapturedEvent -= OnTokenCaptured;
        }

        private void OnTokenCaptured(object sender, UpholdTokenCapturedEventArgs tokenCaptureArgs)
        {
            // When this player is the capturer, the capture is sorted by squad: a spawner from
            // another squad raises EnemyTokenCapturedByPlayer, and one from the same squad raises
            // TeamTokenCapturedByPlayer. TokenCaptured fires afterwards for every capture, whoever
            // made it.
            if (tokenCaptureArgs.Capturer == player)
            {
                var killIsFriendlyFire = !player.SquadMember.SameSquad(tokenCaptureArgs.Spawner.SquadMember);
                if (killIsFriendlyFire)
                {
                    EnemyTokenCapturedByPlayer?.Invoke(tokenCaptureArgs);
                }
                else
                {
                    TeamTokenCapturedByPlayer?.Invoke(tokenCaptureArgs);
                }
            }
            TokenCaptured?.Invoke(tokenCaptureArgs);

        }
    }
}
