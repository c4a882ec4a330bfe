/*
 * Tests characters, damage, cash, weapons and match results in the match level that the
 * constructor starts before every test, taking the local player from its multiplayer component.
 * Some tests drive the local character with key lines and tick counts against the level's placed
 * soldier. Others spawn a TeamB character nearby and apply Damage values directly through the
 * health component. Bullet builds body-hit damage with a chosen inflictor, amount and type. The
 * nested classes plug a death override and a weapon collision protection into the engine.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Game.Host;
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Util;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The character and match core, run in the start's match level.
    /// </summary>
    public class MatchTests : StartedWorldTest
    {
        /// <summary>
        /// Kept from the constructor. Character reads the player's current character on each use,
        /// so it follows a respawn.
        /// </summary>
        private readonly PlayerComponent player;

        public MatchTests()
        {
            Start(Match.Level);
            player = world.LevelComponents.GetComponent<MultiplayerComponent>().MyPlayer;
        }

        private CharacterComponent Character => player.CurrentCharacter;

        /// <summary>A second character, of another team, spawned from the same template.</summary>
        private CharacterComponent SpawnEnemy(Vector3 position)
        {
            // Spawns through the base class with squad TeamB, so it counts as an enemy unless both
            // of its squad names are changed, as FriendlyFireAndDeathOverrides does.
            return SpawnCharacter("TeamB", position);
        }

        private static Damage Bullet(PlayerComponent inflictor, float amount, Damage.Type type = Damage.Type.Bullet)
        {
            // A null inflictor gives damage from no player, which the cash test uses for a death
            // that pays nobody.
            return new Damage(inflictor, null, amount, type, Vector3.Zero, Vector3.Front, BodyPart.Body, -1);
        }

        [Fact]
        public void PlayerCharacterSpawnsAtStartingSpawnPointAndIsCached()
        {
            // The character sits exactly at SpawnPoint1, is the multiplayer component's
            // MyCharacter, and is in the character cache.
            var spawnPoint = world.Root.GetChildByName("SpawnPoint1").GetComponent<StartingSpawnPointComponent>();
            Assert.NotNull(Character);
            Assert.Equal(spawnPoint.GameObject.WorldPosition, Character.GameObject.WorldPosition);
            Assert.Same(Character.GameObject, world.LevelComponents.GetComponent<MultiplayerComponent>().MyCharacter);
            Assert.Contains(world.GetCharacterCache().Characters, x => x.Character == Character);
            Assert.True(Character.IsSpawned && Character.IsOwner && !Character.IsDead);
            Assert.Equal("TeamA", Character.SquadName);
        }

        [Fact]
        public void DamageKillsRaisesDeathAndRespawns()
        {
            var enemy = SpawnEnemy(new Vector3(3, 0, 0));
            CharacterDeathEventArgs death = null;
            world.AddHandler(CharacterComponent.CharacterDeathEvent, (object s, CharacterDeathEventArgs e) => death = e);
            // Squad TeamB's soldiers fire at the character too.
            var health = Character.HealthAmount;
            // 30 damage removes exactly 30 health.
            Character.Health.ApplyDamage(Bullet(enemy.Player, 30));
            Assert.Equal(health - 30, Character.HealthAmount);

            // With the dome override added, 30 fire damage leaves health unchanged.
            Character.Health.AddDamageOverride(new DefenseDomeDamageOverride());
            Character.Health.ApplyDamage(Bullet(enemy.Player, 30, Damage.Type.Fire));
            Assert.Equal(health - 30, Character.HealthAmount);

            // 100 more is past the remaining 70, so the character dies and the death event names
            // the enemy's player as killer.
            Character.Health.ApplyDamage(Bullet(enemy.Player, 100));
            Assert.True(Character.IsDead);
            Assert.Same(enemy.Player, death.Killer);

            // One respawn is allowed: after 100 ticks the character is alive at 100 health and the
            // count is used up. The second death, with no respawns left, stays dead.
            Character.RespawnCount = 1;
            float respawnHealth = 0;
            Character.Respawned += (s, e) => respawnHealth = Character.HealthAmount;
            Program.Execute(world, "tick 100", Console.Out);
            Assert.False(Character.IsDead);
            Assert.Equal(100, respawnHealth);
            Assert.Equal(0, Character.RespawnCount);

            Character.Health.ApplyDamage(Bullet(enemy.Player, 100));
            Program.Execute(world, "tick 100", Console.Out);
            Assert.True(Character.IsDead);
        }

        [Fact]
        public void FriendlyFireAndDeathOverrides()
        {
            var mate = SpawnEnemy(new Vector3(3, 0, 0));
            // Both the player's and the character's squad must become TeamA for the spawned
            // character to count as a teammate, after which its 50 damage changes nothing.
            mate.Player.SquadMember.SquadName = "TeamA";
            mate.SquadMember.SquadName = "TeamA";
            var health = Character.HealthAmount;
            Character.Health.ApplyDamage(Bullet(mate.Player, 50));
            Assert.Equal(health, Character.HealthAmount);

            var keepHalf = new KeepHalf();
            Character.Health.AddDeathOverride(keepHalf);
            // With KeepHalf in place, 500 damage ends at 50 health, half of a Max of 100.
            Character.Health.ApplyDamage(Bullet(null, 500));
            Assert.Equal(50, Character.HealthAmount);
            Character.Health.RemoveDeathOverride(keepHalf);
            // Without the override the same damage kills, and healing a dead character leaves it
            // at 0.
            Character.Health.ApplyDamage(Bullet(null, 500));
            Assert.False(Character.Health.Alive);
            Character.Health.Heal(new Healing(null, 10, Healing.Type.Pistol));
            Assert.Equal(0, Character.HealthAmount);
        }

        private class KeepHalf : IDeathOverride
        {
            public Healing OverrideDeath(HealthComponent health, Damage damage, Healing healing)
            {
                // Returns a LastStand heal of half the maximum, from the character's own object,
                // in place of death.
                return new Healing(health.GameObject, health.Max / 2, Healing.Type.LastStand);
            }
        }

        [Fact]
        public void KeysMoveTurnAndFireTheLocalCharacterUntilTheSoldierDies()
        {
            var soldier = world.Root.GetChildByName("Soldier1").GetComponent<CharacterComponent>();
            var cash = player.GetComponent<CashComponent>();
            var start = Character.GameObject.WorldPosition;
            // The gamepad's buttons stand beside the keys.
            Call("key DPadUp down");
            Tick(4);
            Call("key DPadUp up");
            // 4 frames of forward movement cover about 0.5 m along Z, checked to one decimal
            // place.
            Assert.Equal(0.5f, Character.GameObject.WorldPosition.Z - start.Z, 1);
            Call("key Right down");
            Tick(30);
            Call("key Right up");
            // 30 frames of Right turn the look direction to -1 on Z, checked to two decimal
            // places.
            Assert.Equal(-1f, Character.LookDirection.Z, 2);

            Call("key Down down");
            Tick(1);
            Call("key Down up");
            Call("key Space down");
            Tick(10);
            // The first shot, aimed low, hits the body for 10.
            Assert.Contains("info: [HealthComponent] render: hit Soldier1 Body 10", log);
            Call("key Up down");
            Tick(1);
            Call("key Up up");
            // 30 frames of held fire: the SMG's 10 shots a second.
            Tick(19);
            Assert.Equal(10, log.Count(x => x.StartsWith("info: [HealthComponent] render: hit Soldier1 ")));
            Tick(41);
            // 41 more frames bring head hits that kill the soldier. The kill raises cash from the
            // starting 5 to 105.
            Assert.Contains("info: [HealthComponent] render: hit Soldier1 Head 10", log);
            Assert.True(soldier.IsDead);
            Assert.Equal(105, cash.CashAmount);
            Assert.Contains("ui: MATCH_EVENT {\"name\":\"Kill\"}", log);

            Call("key Space up");
            var weapon = Character.CurrentWeapon;
            // After fire is released, R and 70 frames refill the magazine to its full size.
            Call("key R down");
            Tick(1);
            Call("key R up");
            Tick(70);
            Assert.Equal(weapon.MagazineSize, weapon.Ammo);
        }

        [Fact]
        public void TheDeadSoldierRespawnsAtASpawnPointOfItsSquadAwayFromTheHelicopter()
        {
            var soldier = world.Root.GetChildByName("Soldier1").GetComponent<CharacterComponent>();
            Func<string, Vector3> spawnPoint = name => world.Root.GetChildByName(name).WorldPosition;
            // Killing soldier 1 with 40 frames of fire, then waiting 90 frames, brings it back at
            // SpawnPointB1.
            foreach (var line in new[] { "key Right down", "tick 30", "key Right up", "key Space down", "tick 40", "key Space up", "tick 90" })
                Call(line);
            Assert.False(soldier.IsDead);
            Assert.Equal(spawnPoint("SpawnPointB1"), soldier.GameObject.WorldPosition);

            // The air support's helicopter hovers over B1, which weighs less for squad TeamB.
            Call("call CardClick 1");
            Call("call SetAirSupportCoordinate true 484 287");
            Tick(420);
            foreach (var line in new[] { "key Right down", "tick 4", "key Right up", "key Space down", "tick 40", "key Space up", "tick 90" })
                Call(line);
            // With the helicopter over B1, the soldier respawns at B2 at full health.
            Assert.Equal(spawnPoint("SpawnPointB2"), soldier.GameObject.WorldPosition);
            Assert.Equal(100, soldier.HealthAmount);
        }

        [Fact]
        public void TheStartGivesTheLocalCharacterItsMercsWeaponInFirstPerson()
        {
            // The start equips the SMG template with exactly one red dot child, and both the
            // weapon and the character are in first person.
            Assert.Equal(Match.SmgTemplate, Character.CurrentWeapon.GameObject.Template.SourceName);
            Assert.Single(Character.CurrentWeapon.GameObject.Children, x => x.Template?.SourceName == Match.RedDotTemplate);
            Assert.Equal(PointOfView.FirstPerson, Character.CurrentWeapon.PointOfView);
            Assert.Equal(PointOfView.FirstPerson, Character.PointOfView);
        }

        [Fact]
        public void PointOfViewAnswersFalseWithoutPlayerMercOrProfile()
        {
            var character = Character;
            // With merc id 99 setting the point of view answers false. With id 12 restored, a
            // character without a player also answers false.
            character.GetComponent<MercIdentifierComponent>().Id = 99;
            Assert.False(character.SetPointOfView(new PointOfViewConfig(PointOfView.FirstPerson), false, CancellationToken.None).Result);
            character.GetComponent<MercIdentifierComponent>().Id = 12;
            character.Player = null;
            Assert.False(character.SetPointOfView(new PointOfViewConfig(PointOfView.FirstPerson), false, CancellationToken.None).Result);
        }

        [Fact]
        public void CashTransactionsAndKillReward()
        {
            var cashManager = world.LevelComponents.GetComponent<CashManagerComponent>();
            var cash = player.GetComponent<CashComponent>();
            // The match's starting cash.
            Assert.Equal(5, cash.CashAmount);
            // Starting from 5: +40 gives 45, -50 would go below zero and is refused, -30 gives 15,
            // and a transaction with no player is refused. TotalCashObtained counts only gains, 5
            // + 40 = 45.
            Assert.True(cashManager.ProcessTransaction(this, new CashManagerEvent(player, 40, CashManagerEvent.CashChangeReason.Capture, null)));
            Assert.False(cashManager.ProcessTransaction(this, new CashManagerEvent(player, -50, CashManagerEvent.CashChangeReason.CardUsed, null)));
            Assert.True(cashManager.ProcessTransaction(this, new CashManagerEvent(player, -30, CashManagerEvent.CashChangeReason.CardUsed, null)));
            Assert.False(cashManager.ProcessTransaction(this, new CashManagerEvent(null, 10, CashManagerEvent.CashChangeReason.Kill, null)));
            Assert.Equal(new[] { 15, 45 }, new[] { cash.CashAmount, cash.TotalCashObtained });

            var enemy = SpawnEnemy(new Vector3(3, 0, 0));
            // Killing an enemy pays the killer 100, giving 115. The local character's death with
            // no inflictor pays nothing.
            enemy.Health.ApplyDamage(Bullet(player, 200));
            Assert.Equal(115, cash.CashAmount);
            Character.Health.ApplyDamage(Bullet(null, 200));
            Assert.Equal(115, cash.CashAmount);

            // Resetting empties the current cash but keeps the total obtained, now 145 after the
            // kill's 100.
            cashManager.ResetPlayerCash();
            Assert.Equal(new[] { 0, 145 }, new[] { cash.CashAmount, cash.TotalCashObtained });
        }

        [Fact]
        public void WeaponPropertyModifierAppliesToWeaponStats()
        {
            var damage = PropertyReference.FromName(typeof(WeaponComponent), "DamageMax");
            var magazine = PropertyReference.FromName(typeof(WeaponComponent), "MagazineSize");
            // Percentage takes its value as text, and only applies to its own property, not
            // FireBlanks. Two 10 percent steps compound on the running total: 100 to 110 to 121.
            var percent = new WeaponPropertyModifier("DamageMax", "0.1", WeaponPropertyModifier.ModifyAction.Percentage);
            Assert.True(percent.CanApplyTo(damage));
            Assert.False(percent.CanApplyTo(PropertyReference.FromName(typeof(WeaponComponent), "FireBlanks")));
            object total = 100f;
            percent.Apply(damage, 100f, ref total);
            percent.Apply(damage, 100f, ref total);
            Assert.Equal(121f, (float)total, 3);
            object size = 30;
            // Absolute adds 5 to 30 for 35, then 50 percent gives 52.5, stored as the int 53.
            new WeaponPropertyModifier("MagazineSize", 5, WeaponPropertyModifier.ModifyAction.Absolute).Apply(magazine, 30, ref size);
            new WeaponPropertyModifier("MagazineSize", "0.5", WeaponPropertyModifier.ModifyAction.Percentage).Apply(magazine, 30, ref size);
            Assert.Equal(53, size);
            // Replace with unparsable text leaves the value as it was, while "12" replaces it.
            new WeaponPropertyModifier("MagazineSize", "x", WeaponPropertyModifier.ModifyAction.Replace).Apply(magazine, 30, ref size);
            Assert.Equal(53, size);
            new WeaponPropertyModifier("MagazineSize", "12", WeaponPropertyModifier.ModifyAction.Replace).Apply(magazine, 30, ref size);
            Assert.Equal(12, size);
        }

        private class SmgPassesThrough : WeaponCollisionsProtectionComponent
        {
            /// <summary>
            /// Lets every weapon collide except those made from the SMG template, so SMG shots pass
            /// through the protected object.
            /// </summary>
            public override bool CanCollideWith(WeaponComponent weapon) => weapon.GameObject.Template?.SourceName != Match.SmgTemplate;
        }

        [Fact]
        public void ShotsPassThroughWhatAProtectionKeepsFromTheWeapon()
        {
            var soldier = world.Root.GetChildByName("Soldier1").GetComponent<CharacterComponent>();
            // A wall 3 m ahead on -Z, with a 4 by 3 by 0.5 m brick box, stops the first burst and
            // leaves the soldier at 100.
            var wall = world.Root.AddGameObject("Wall");
            wall.WorldPosition = new Vector3(0, 1.5f, -3);
            wall.AddGameObject("Brick").AddComponent<PhysicsObjectComponent>().HalfExtents = new Vector3(2, 1.5f, 0.25f);
            Func<float> shoot = () =>
            {
                foreach (var line in new[] { "key Space down", "tick 5", "key Space up", "tick 1" })
                    Call(line);
                return soldier.HealthAmount;
            };
            foreach (var line in new[] { "key Right down", "tick 30", "key Right up" })
                Call(line);

            Assert.Equal(100f, shoot());
            // With the protection added and one frame run, the burst passes through. Once the
            // protection is removed, the wall blocks again and health stays where it was.
            var protection = wall.AddComponent(new SmgPassesThrough());
            Tick(1);
            Assert.True(shoot() < 100f);
            wall.RemoveComponent(protection);
            var health = soldier.HealthAmount;
            Assert.Equal(health, shoot());
        }

        [Fact]
        public void MatchResultFindsPlayerByFedId()
        {
            // FindResult matches the profile's player by FedId. A null profile, or a profile with
            // no entry, gives null.
            var result = new TeamDeathMatchResult();
            var other = SpawnEnemy(Vector3.Zero).Player;
            result.PlayerMatchResults.Add(new PlayerMatchResult { Player = other });
            result.PlayerMatchResults.Add(new PlayerMatchResult { Player = player });
            Assert.Same(player, result.FindResult(world.GetProfileComponent()).Player);
            Assert.Null(result.FindResult(null));
            result.PlayerMatchResults.RemoveAt(1);
            Assert.Null(result.FindResult(world.GetProfileComponent()));
        }

        [Fact]
        public void SetPointOfViewEventRunsCallbacksInOrderOnce()
        {
            var calls = "";
            var evt = new SetPointOfViewEvent();
            // Callbacks run in the order they were added, and adding the same one twice throws.
            // The second callback removes the first during the first invocation, so the second
            // invocation runs only callback 2, giving "122".
            Func<PointOfViewConfig, CancellationToken, System.Threading.Tasks.Task> first = (c, ct) => { calls += "1"; return System.Threading.Tasks.Task.CompletedTask; };
            evt.Add(first);
            evt.Add((c, ct) => { calls += "2"; evt.Remove(first); return System.Threading.Tasks.Task.CompletedTask; });
            Assert.Throws<InvalidOperationException>(() => evt.Add(first));
            evt.InvokeAsync(new PointOfViewConfig(PointOfView.FirstPerson), CancellationToken.None).Wait();
            evt.InvokeAsync(new PointOfViewConfig(PointOfView.FirstPerson), CancellationToken.None).Wait();
            Assert.Equal("122", calls);
        }
    }
}
