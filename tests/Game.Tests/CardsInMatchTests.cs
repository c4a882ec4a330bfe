using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Game.Host;
using Ixtarex.Engine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Cards in the start's match level, used through the card HUD's typed call lines.
    /// </summary>
    public class CardsInMatchTests : IDisposable
    {
        private readonly List<string> log = new List<string>();
        private World world;
        private PlayerComponent player;

        public void Dispose()
        {
            world?.Dispose();
            Log.Writer = Console.WriteLine;
        }

        /// <summary>
        /// The match with the local player's profile holding the cards (the HUD sorts them by
        /// cost) and the player holding cash.
        /// </summary>
        private void StartMatch(int cash, params string[] cardIds)
        {
            Log.Writer = log.Add;
            world = Program.Start();
            foreach (var id in cardIds)
                world.GetProfileComponent().AddCard(new Card.ShortDef(id), 0);
            world.LoadLevelFromFile(Match.Level, CancellationToken.None);
            Run("tick 2");
            player = world.LevelComponents.GetComponent<MultiplayerComponent>().MyPlayer;
            player.GetComponent<CashComponent>().CashAmount = cash;
            log.Clear();
        }

        private string Run(string line)
        {
            var output = new StringWriter();
            Program.Execute(world, line, output);
            return output.ToString();
        }

        private T Card<T>() where T : CardComponent
        {
            return player.CardContainer.AllComponents.OfType<T>().Single();
        }

        private int Cash => player.GetComponent<CashComponent>().CashAmount;

        private CharacterComponent SpawnEnemy(Vector3 position, string squad = "TeamB")
        {
            var enemyPlayer = world.Root.AddGameObject("Enemy");
            enemyPlayer.AddComponent<PlayerComponent>();
            enemyPlayer.AddComponent<SquadMemberComponent>().SquadName = squad;
            enemyPlayer.AddComponent<CashComponent>();
            world.Update();
            var enemy = enemyPlayer.GetComponent<PlayerComponent>().CurrentCharacter;
            enemy.Respawn(position, Angle.Zero);
            return enemy;
        }

        [Fact]
        public void ACardIsPaidRunsForItsDurationThenCoolsDown()
        {
            StartMatch(12, "5");
            var card = Card<MissileStrikeCardComponent>();

            Run("call CardClick 0");
            Assert.Equal(CardComponent.ExecutionState.Executing, card.State);
            Assert.Equal(7, Cash);
            Assert.Contains("ui: UPDATE_CARD {\"index\":0,\"state\":\"Executing\",\"cooldown\":null}", log);

            Run("tick 301");
            Assert.Equal(CardComponent.ExecutionState.CoolingDown, card.State);
            Assert.Contains("ui: UPDATE_CARD {\"index\":0,\"state\":\"CoolingDown\",\"cooldown\":15.0}", log);
            Run("call CardClick 0");
            Assert.Equal(7, Cash);

            Run("tick 450");
            Assert.Equal(CardComponent.ExecutionState.Available, card.State);
        }

        [Fact]
        public void ACardShortOfCashWaitsUntilTheCashComes()
        {
            StartMatch(3, "5");
            var card = Card<MissileStrikeCardComponent>();
            Assert.Equal(CardComponent.ExecutionState.NotReady, card.State);

            Run("call CardPress 0");
            Run("call CardRelease 0");
            Assert.Contains("ui: UPDATE_CARD_ERROR {\"message\":\"Not enough money to use card.\"}", log);
            Assert.Equal(3, Cash);

            world.LevelComponents.GetComponent<CashManagerComponent>().ProcessTransaction(this, new CashManagerEvent(player, 2, CashManagerEvent.CashChangeReason.Kill, null));
            Assert.Equal(CardComponent.ExecutionState.Available, card.State);
        }

        [Fact]
        public void ACardAtItsInstanceLimitOrBlockedByAnExclusiveCardIsRefused()
        {
            StartMatch(20, "5", "6");
            var missile = Card<MissileStrikeCardComponent>();
            var turret = Card<TurretCardComponent>();

            missile.UsingExclusiveCard = true;
            turret.MaxExecutingInstancePerTeamCount = 0;
            Run("call CardClick 0");
            Run("call CardClick 1");

            Assert.Contains("ui: UPDATE_CARD_ERROR {\"message\":\"Cannot start, maximum per team instance reached.\"}", log);
            Assert.Contains("ui: UPDATE_CARD_ERROR {\"message\":\"\"}", log);
            Assert.Equal(CardComponent.ExecutionState.Available, missile.State);
            Assert.Equal(CardComponent.ExecutionState.Available, turret.State);
            Assert.Equal(20, Cash);
        }

        [Fact]
        public void AirSupportHelicopterOrbitsTheChosenPointShootsEnemiesAndLeaves()
        {
            StartMatch(10, "3");
            var hit = false;
            SpawnEnemy(new Vector3(3, 0, 0)).GetComponent<HealthComponent>().DamageReceivedEvent += (s, e) => hit |= e.Damage.Inflictor == player;
            var card = Card<AirSupportCardComponent>();

            Run("call CardClick 0");
            Assert.Contains("ui: REQUEST_AIR_SUPPORT_COORDINATE {\"Param1\":256.0}", log);
            Assert.Equal("result: true\n", Run("call IsAirSupportCoordinateValid 256 256").Replace("\r", ""));
            Run("call SetAirSupportCoordinate true 256 256");
            Assert.Equal(CardComponent.ExecutionState.Executing, card.State);
            Assert.Equal(5, Cash);
            var helicopter = world.Root.GetChildByName("AirSupportCardHelicopter", false);
            Assert.Equal(new Vector3(-45, 20, 45), helicopter.WorldPosition);
            // The card's burst time reaches the gun.
            Assert.Equal(Time.FromSeconds(2), helicopter.GetComponent<AirSupportHelicopterGunningComponent>().BurstTime);

            Run("tick 300");
            // On the 50 m circle around the chosen point, at the patrol height.
            Assert.InRange(helicopter.WorldPosition.Distance2D(Vector3.Zero), 49f, 51f);
            Assert.Equal(45f, helicopter.WorldPosition.Y, 2);
            Assert.True(hit);

            Run("tick 900");
            Assert.True(helicopter.IsDestroyed);
            Assert.Equal(CardComponent.ExecutionState.CoolingDown, card.State);
        }

        [Fact]
        public void DecliningTheAirSupportPointCancelsTheCardUnpaid()
        {
            StartMatch(10, "3");
            var card = Card<AirSupportCardComponent>();

            Run("call CardClick 0");
            Run("call SetAirSupportCoordinate false 0 0");

            Assert.Contains("ui: REQUEST_CLOSE_AIR_SUPPORT_COORDINATE", log);
            Assert.Equal(CardComponent.ExecutionState.Available, card.State);
            Assert.Equal(10, Cash);
            Assert.Contains("No native function 'SetAirSupportCoordinate'", Run("call SetAirSupportCoordinate true 0 0"));
        }

        [Fact]
        public void TheHelicopterComesFromTheNearestClearSpawnPointAndItsLossCoolsTheCardDown()
        {
            StartMatch(10, "3");
            var card = Card<AirSupportCardComponent>();
            // A wall between the nearest spawn point and the point asked for.
            var wall = world.Root.AddGameObject("Wall");
            wall.WorldPosition = new Vector3(-20, 40, 20);
            wall.AddComponent<PhysicsObjectComponent>().HalfExtents = new Vector3(5, 10, 5);
            Run("tick 1");

            Run("call CardClick 0");
            Run("call SetAirSupportCoordinate true 256 256");
            var helicopter = world.Root.GetChildByName("AirSupportCardHelicopter", false);
            Assert.Equal(new Vector3(50, 20, -50), helicopter.WorldPosition);

            var enemy = SpawnEnemy(new Vector3(3, 0, 0));
            helicopter.GetComponent<HealthComponent>().ApplyDamage(new Damage(enemy.Player, null, 1000, Damage.Type.Bullet, helicopter.WorldPosition, Vector3.Up, BodyPart.Body, -1));
            Assert.Equal(CardComponent.ExecutionState.CoolingDown, card.State);
            Assert.Contains("info: sound: HelicopterExplosion on AirSupportCardHelicopter", log);
            Run("tick 100");
            Assert.True(helicopter.IsDestroyed);
        }
    }
}
