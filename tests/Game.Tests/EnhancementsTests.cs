/*
 * Runs enhancements and character effects inside the start's match level, driving them with typed
 * keys and ticks, or with direct damage, healing and template loading. Each test starts from the
 * constructor's state, the local player's character three frames in, and finds its parts through
 * small helpers: Equip adds an enhancement and lets it start, Carried finds one the character
 * already has, and Soldier finds a level character by name. Results are read from component state
 * and from the "info:", "ui:" and "vfx:" lines collected in log, so most checks depend on the
 * exact text of those lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Host;
using Ixtarex.Engine;
using Ixtarex.Util;
using Xunit;
using LastStandState = Game.LastStandEnhancementComponent.LastStandState;

namespace Game.Tests
{
    /// <summary>
    /// Enhancements and character effects, run in the start's match level.
    /// </summary>
    public class EnhancementsTests : StartedWorldTest
    {
        private readonly PlayerComponent player;

        public EnhancementsTests()
        {
            // Three frames pass before the player is read, so the character's equipment and its
            // first-person companions exist for every test.
            Start(Match.Level);
            // The character's equipment and its first-person companions start.
            Tick(3);
            player = world.LevelComponents.GetComponent<MultiplayerComponent>().MyPlayer;
        }

        private CharacterComponent Character => player.CurrentCharacter;

        /// <summary>
        /// Looked up on each use, because the first-person object can be removed and created again
        /// while a test runs.
        /// </summary>
        private GameObject FirstPerson => world.Root.GetChildByName("FirstPerson", false);

        /// <summary>Gives the character the enhancement of the template.</summary>
        private T Equip<T>(string template) where T : Component
        {
            // The one tick lets the new enhancement start before the caller uses it.
            var enhancement = Character.GameObject.AddGameObjectFromFile(template).GetComponent<T>();
            Tick(1);
            return enhancement;
        }

        /// <summary>The enhancement that the local player's character carries.</summary>
        private T Carried<T>() where T : Component
        {
            // Single throws unless exactly one such component exists, so a missing or doubled
            // enhancement fails the test here.
            return Character.GameObject.AllComponents.OfType<T>().Single();
        }

        private CharacterComponent Soldier(string name)
        {
            return world.Root.GetChildByName(name, false).GetComponent<CharacterComponent>();
        }

        /// <summary>Holds the key down for the frames.</summary>
        private void Press(string key, int frames = 1)
        {
            // Down and up are sent as separate typed lines with the ticks between them, so the key
            // reads as held for exactly those frames.
            Call("key " + key + " down");
            Tick(frames);
            Call("key " + key + " up");
        }

        /// <summary>Turns left for the frames, then looks down at the bodies.</summary>
        private void Aim(int frames)
        {
            // The number of frames turning left picks which target ends up in the sights, so
            // callers pass a count matched to the level's layout.
            Press("Left", frames);
            Press("Down");
        }

        private static Damage Bullet(PlayerComponent inflictor, float amount, BodyPart bodyPart = BodyPart.Body)
        {
            // Builds plain bullet damage with no second source, a zero position and a front
            // direction; only the inflictor, amount and body part vary between tests.
            return new Damage(inflictor, null, amount, Damage.Type.Bullet, Vector3.Zero, Vector3.Front, bodyPart, -1);
        }

        private int Count(string line)
        {
            // Counts exact matches only, so "vfx: X on" and "vfx: X end" lines are counted apart.
            return log.Count(x => x == "info: " + line);
        }

        [Fact]
        public void ABodyShotDownsASoldierThatStaysInLastStandUntilItDies()
        {
            // Fires until the soldier leaves WaitingForLastStand, with 90 frames as the limit, so
            // the test does not depend on how many shots downing takes.
            var soldier = Soldier("Soldier1");
            var lastStand = soldier.GameObject.AllComponents.OfType<LastStandEnhancementComponent>().Single();
            Aim(30);
            Call("key Space down");
            for (var frame = 0; frame < 90 && lastStand.State == LastStandState.WaitingForLastStand; frame++)
                Tick(1);
            Call("key Space up");
            Assert.Equal(LastStandState.Falling, lastStand.State);
            // Downing leaves the soldier at 50 health, and ten seconds of 30 frames later it still
            // has 50, so the last stand does not drain health before it ends.
            Assert.Equal(50, soldier.HealthAmount);
            Assert.Contains("info: sound snapshot: push LastStand", log);
            Tick(32);
            Assert.Equal(LastStandState.LastStand, lastStand.State);
            Assert.True(soldier.GetComponent<CharacterAnimatorComponent>().Animation.IsLastStanding);
            Assert.Equal(new[] { -12f, 70f }, new[] { soldier.LookElevationRange.Min, soldier.LookElevationRange.Max });
            Assert.Equal(0.25f, soldier.RotateSpeedMultiplier.Value);
            Tick(10 * 30);
            Assert.Equal(50, soldier.HealthAmount);

            // Death comes between 10 and 15 seconds of frames after the last stand starts, and the
            // state then becomes LastStandUsed rather than going back to waiting.
            Tick(5 * 30);
            Assert.True(soldier.IsDead);
            Assert.Equal(LastStandState.LastStandUsed, lastStand.State);
            Assert.Contains("info: sound: LastStandDeath at " + soldier.GameObject.WorldPosition, log);
            Assert.Contains("info: sound snapshot: pop LastStand", log);
            Assert.Contains("ui: MATCH_EVENT {\"name\":\"Kill\"}", log);
        }

        [Fact]
        public void TheOwnKillOfADownedCharacterRevivesIt()
        {
            // A 150-point bullet from the spawned enemy downs the player's character instead of
            // killing it.
            var lastStand = Equip<LastStandEnhancementComponent>(Enhancements.LastStand);
            var enemy = SpawnCharacter("TeamB", new Vector3(3, 0, 0));

            Character.Health.ApplyDamage(Bullet(enemy.Player, 150));
            Tick(31);
            // The countdown in the "UpdateLastStand" lines drops from 15 to 9 over 180 frames, and
            // by then the first-person camera has sunk below -0.7.
            Assert.Contains("ui: UpdateLastStand 15", log);
            Assert.Contains("info: vfx: LastStandVfx", log);
            Tick(180);
            Assert.True(FirstPerson.GetComponent<CameraAnimatorComponent>().Offset.Y < -0.7f);
            Assert.Contains("ui: UpdateLastStand 9", log);

            // Killing the enemy that downed the character revives it at once at 100 health; the
            // Revive state lasts more than 15 and at most 31 frames before waiting resumes.
            enemy.Health.ApplyDamage(Bullet(player, 200));
            Assert.Equal(LastStandState.Revive, lastStand.State);
            Assert.Equal(100, Character.HealthAmount);
            Assert.Contains("info: sound: LastStandRevive1P at " + Character.GameObject.WorldPosition, log);
            Tick(15);
            Assert.Equal(LastStandState.Revive, lastStand.State);
            Tick(16);
            Assert.Equal(LastStandState.WaitingForLastStand, lastStand.State);
            Assert.False(Character.GetComponent<CharacterAnimatorComponent>().Animation.IsLastStanding);
            Assert.Equal(1f, Character.RotateSpeedMultiplier.Value);
            Assert.Contains("info: vfx: Revive on Body, SMG", log);
            Assert.Contains("info: material: _torso_sparks UV0_PShape_Pos=(0, 1.3, 0.25)", log);
            // The revive camera animation and revive glow are removed later than the state change,
            // within 60 more frames.
            Tick(60);
            Assert.Contains("info: camera animation: FirstPerson remove LastStandCameraAnimaton", log);
            Assert.Contains("info: vfx: Revive off Body, SMG", log);
        }

        [Fact]
        public void LastStandEndsInDeathOnForfeitAndNotForHeadshots()
        {
            var lastStand = Equip<LastStandEnhancementComponent>(Enhancements.LastStand);
            var enemy = SpawnCharacter("TeamB", new Vector3(3, 0, 0));

            Character.Health.ApplyDamage(Bullet(enemy.Player, 150));
            // The second hit lands while the character is already downed and leaves health at 50.
            Character.Health.ApplyDamage(Bullet(enemy.Player, 30));
            Assert.Equal(50, Character.HealthAmount);
            Tick(31);
            lastStand.Forfeit();
            Assert.True(Character.IsDead);

            // Respawning puts last stand back to waiting, and a 150-point head shot then kills
            // without entering it.
            Character.Respawn(Vector3.Zero, Angle.Zero);
            Assert.Equal(LastStandState.WaitingForLastStand, lastStand.State);
            Character.Health.ApplyDamage(Bullet(enemy.Player, 150, BodyPart.Head));
            Assert.True(Character.IsDead);
            Assert.Equal(LastStandState.WaitingForLastStand, lastStand.State);
        }

        [Fact]
        public void TheEquipmentKeyStartsTheHuntThatTracesHighlightsAndFollowsTheEnemies()
        {
            var hunter = Carried<HunterEnhancementComponent>();
            var soldier = Soldier("Soldier1");
            Func<List<HunterTraceComponent>> traces = () => world.GetAbilitiesVfxObject().AllComponents.OfType<HunterTraceComponent>().ToList();

            // One press starts the hunt; two more frames let it trace and highlight the level's
            // soldiers.
            Press("E");
            Tick(2);
            Assert.True(hunter.IsInUse());
            Assert.Equal(1.25f, Character.LocoSpeedMultiplier.Value);
            Assert.Contains("info: sound: HunterActivation on Hunter", log);
            Assert.Contains("info: vfx: Hunting", log);
            Assert.NotNull(soldier.GetComponent<HunterTracedEnemy>());
            // Two highlight lines for Body and SMG are expected, one for each traced soldier here.
            Assert.Equal(2, Count("vfx: HunterHighlight on Body, SMG"));
            Assert.Contains(log, x => x.StartsWith("ui: UPDATE_MINIMAP_ENEMY {\"id\":" + soldier.CharacterID + ",") && x.EndsWith("\"kill\":false}"));
            var firstTraces = traces();
            Assert.Equal(2, firstTraces.Count);
            // The first traces are destroyed after 155 frames while the hunt itself runs on; by
            // 750 frames the hunt is over and every trace, tag and speed change is undone.
            Tick(5 * 30 + 5);
            Assert.All(firstTraces, x => Assert.True(x.GameObject.IsDestroyed));

            Tick(20 * 30 - 5);
            Assert.False(hunter.IsInUse());
            Assert.Equal(1f, Character.LocoSpeedMultiplier.Value);
            Assert.Null(soldier.GetComponent<HunterTracedEnemy>());
            Assert.Null(soldier.GetComponent<HunterFollowedOnRadarEnemy>());
            Assert.Empty(traces());
            Assert.Equal(2, Count("vfx: HunterHighlight off Body, SMG"));
            Assert.Contains("info: vfx: Hunting end", log);
        }

        [Fact]
        public void TheHuntTracesOnlyEnemiesAndOneMoreStepForEachStepTheyTake()
        {
            // The teammate is spawned as near as the enemy, so only the team decides who is
            // traced.
            var enemy = SpawnCharacter("TeamB", new Vector3(5, 0, 0));
            var mate = SpawnCharacter("TeamA", new Vector3(-5, 0, 0));
            Press("E");
            Tick(2);
            Assert.NotNull(enemy.GetComponent<HunterTracedEnemy>());
            Assert.Null(mate.GetComponent<HunterTracedEnemy>());
            Func<int> traces = () => world.GetAbilitiesVfxObject().AllComponents.OfType<HunterTraceComponent>().Count();
            var before = traces();
            // Moving the enemy 1.5 units in one frame adds exactly one trace.
            enemy.GameObject.WorldPosition = new Vector3(6.5f, 0, 0);
            Tick(1);
            Assert.Equal(before + 1, traces());
        }

        [Fact]
        public void HackingEndsTheHuntAndTheHunterWaitsForItsCooldown()
        {
            var hunter = Carried<HunterEnhancementComponent>();
            Press("E", 2);
            Assert.True(hunter.IsInUse());

            // Setting IsHacked ends the hunt within two frames and resets the speed multiplier.
            hunter.IsHacked = true;
            Tick(2);
            Assert.False(hunter.IsInUse());
            Assert.Equal(1f, Character.LocoSpeedMultiplier.Value);
            hunter.IsHacked = false;
            // E is held through the cooldown: after 570 frames the hunter still cannot start, and
            // after 32 more it has started by the time E is released.
            Call("key E down");
            Tick(19 * 30);
            Assert.False(hunter.IsInUse());
            Tick(32);
            Call("key E up");
            Assert.True(hunter.IsInUse());
        }

        [Fact]
        public void TheFirstPersonViewStartsEachEquipmentsCompanionThatFollowsItsEnhancement()
        {
            var bufferSwap = Carried<BufferSwapEnhancementComponent>();
            Func<FirstPersonBufferSwapVfxComponent> companion = () => FirstPerson.AllComponents.OfType<FirstPersonBufferSwapVfxComponent>().SingleOrDefault();
            // The buffer-swap and hunter companions are bound to this character's enhancements,
            // and there is exactly one emissive-adjustment companion.
            Assert.Same(Character, companion().EnhancedCharacter);
            Assert.Same(Carried<HunterEnhancementComponent>(), FirstPerson.AllComponents.OfType<FirstPersonHunterEnhancementComponent>().Single().HunterEnhancement);
            Assert.Single(FirstPerson.AllComponents.OfType<AugmentedRealityEmissiveIntensityAdjustmentComponent>());
            var weapon = Character.CurrentWeapon;

            // During the swap the special weapon, with its BufferSwapGun child, becomes current;
            // after 240 frames the old weapon is back and SpecialWeapon is null.
            Press("E", 2);
            Assert.Same(bufferSwap.SpecialWeapon, Character.CurrentWeapon);
            Assert.Single(bufferSwap.SpecialWeapon.GameObject.Children, x => x.Name == "BufferSwapGun");
            Tick(8 * 30);
            Assert.Same(weapon, Character.CurrentWeapon);
            Assert.Null(bufferSwap.SpecialWeapon);
        }

        [Fact]
        public void ACompanionStopsWithTheFirstPersonViewOrItsEnhancementAndShowsThePistolsHealing()
        {
            var bufferSwap = Carried<BufferSwapEnhancementComponent>();
            Func<FirstPersonBufferSwapVfxComponent> companion = () => FirstPerson.AllComponents.OfType<FirstPersonBufferSwapVfxComponent>().SingleOrDefault();
            // Only pistol healing adds the HealthBonus effect; the station heal adds no second
            // one.
            Character.Health.ApplyDamage(Bullet(null, 20));
            Character.Health.Heal(new Healing(null, 10, Healing.Type.Pistol));
            Character.Health.Heal(new Healing(null, 10, Healing.Type.Station));
            Assert.Single(world.GetAbilitiesVfxObject().Children, x => x.Name == "HealthBonus");

            // Leaving first person removes the companion within a frame, and coming back creates
            // it again.
            Character.PointOfView = PointOfView.ThirdPerson;
            Tick(1);
            Assert.Null(companion());
            Character.PointOfView = PointOfView.FirstPerson;
            Tick(1);
            Assert.NotNull(companion());
            // Disabling the enhancement's object also removes its companion within two frames.
            bufferSwap.GameObject.Enabled = false;
            Tick(2);
            Assert.Null(companion());
        }

        [Fact]
        public void ThePulseTagsTheSoldiersWithTheirOverlayAndMakesTheFirstPersonMeshesGlow()
        {
            var soldier = Soldier("Soldier1");
            // The handlers record the order in which the first-person part hears soldiers being
            // tagged and untagged.
            var tagged = FirstPerson.GetComponent<FirstPersonPulseDaggerTaggedComponent>();
            var events = new List<string>();
            tagged.CharacterTaggedEvent += x => events.Add("tagged " + x.GameObject.Name);
            tagged.CharacterUntaggedEvent += x => events.Add("untagged " + x.GameObject.Name);

            // One pulse tags both soldiers at once, in order Soldier1 then Soldier2, adds one tag
            // to each and turns on their overlay effect.
            Press("E");
            Assert.Equal(1, soldier.PulseDaggerTagCount);
            Assert.Equal(new[] { "tagged Soldier1", "tagged Soldier2" }, events);
            Assert.True(soldier.GameObject.AllComponents.OfType<CharacterStatusEffectComponent>().Single().VfxList[0].VfxGo.Enabled);
            Assert.Contains("info: vfx: Overlay on Body, SMG", log);
            // The first-person glow follows a frame after tagging, and goes back to 0 two frames
            // after the tags expire at 210 frames.
            Tick(1);
            Assert.Contains("info: material: Body EmissiveIntensity=1", log);
            Assert.Contains("info: material: SMG EmissiveIntensity=1", log);

            Tick(7 * 30);
            Assert.Equal(0, soldier.PulseDaggerTagCount);
            Assert.Equal(new[] { "tagged Soldier1", "tagged Soldier2", "untagged Soldier1", "untagged Soldier2" }, events);
            Tick(2);
            Assert.Contains("info: material: Body EmissiveIntensity=0", log);
            // The SMG, swapped out for the buffer pistol meanwhile, loses its glow too.
            Assert.Contains("info: material: SMG EmissiveIntensity=0", log);
            Assert.Empty(soldier.GameObject.AllComponents.OfType<CharacterStatusEffectComponent>());
            Assert.Contains("info: vfx: Overlay off Body, SMG", log);
        }

        [Fact]
        public void StatusEffectsShowByPriorityAndRestartOnTheirEvent()
        {
            var effects = Character.GetComponent<CharacterEffectManagerComponent>();
            Func<string, CharacterStatusEffectComponent> effect = id => Character.GameObject.AllComponents.OfType<CharacterStatusEffectComponent>().SingleOrDefault(x => x.EffectId == id);
            Func<string, GameObject> vfx = id => effect(id).VfxList[0].VfxGo;

            // Adding Revive while PulseDaggerTag is shown hides the tag's effect, so one effect
            // outranks the other; removing Revive shows the tag again within two frames.
            var tag = effects.AddCharacterStatusEffect(Enhancements.PulseDaggerTagEffect, false);
            Tick(1);
            Assert.True(vfx("PulseDaggerTag").Enabled);
            var revive = effects.AddCharacterStatusEffect(Enhancements.ReviveEffect, false);
            Tick(1);
            Assert.True(vfx("Revive").Enabled);
            Assert.False(vfx("PulseDaggerTag").Enabled);

            effects.RemoveCharacterStatusEffect(revive, false);
            Tick(2);
            Assert.Null(effect("Revive"));
            Assert.True(vfx("PulseDaggerTag").Enabled);

            // RegisterExternalEvent sets hit to a handler, and calling it restarts the tag
            // effect's animator at time 0.
            EventHandler hit = null;
            effect("PulseDaggerTag").RegisterExternalEvent("Tagged", ref hit);
            var animator = vfx("PulseDaggerTag").GetComponent<VfxAnimatorComponent>();
            Assert.True(animator.Animator.Time > 0);
            hit(this, EventArgs.Empty);
            Assert.Equal(0f, animator.Animator.Time);

            // With true the tag is removed within a frame; an unknown template gives an invalid
            // result instead of an effect.
            effects.RemoveCharacterStatusEffect(tag, true);
            Tick(1);
            Assert.Null(effect("PulseDaggerTag"));
            Assert.False(effects.AddCharacterStatusEffect("Templates/Unknown.tx", false).Valid);
        }

        [Fact]
        public void BuffGivesASquadmateItsMultipliersAndSkinUntilItEnds()
        {
            // The teammate and enemy get the same SMG and the same two-second buff from the
            // player, so only the team makes the difference.
            var mate = SpawnCharacter("TeamA", new Vector3(2, 0, 0));
            var enemy = SpawnCharacter("TeamB", new Vector3(4, 0, 0));
            foreach (var target in new[] { mate, enemy })
            {
                target.AddWeapon(new WeaponConfig { WeaponTemplate = Match.SmgTemplate }, true, true);
                var buff = target.GameObject.AddGameObjectFromFile(Enhancements.Buff).GetComponent<BuffCharacterComponent>();
                buff.Initialize(new DamageOverTimeComponent.InitializationParameters { Inflictor = player, Duration = Time.FromSeconds(2) }, target.Health);
            }
            Tick(2);
            Assert.Equal(new[] { 5f, 5f, 100f }, new float[] { mate.LocoSpeedMultiplier, mate.RotateSpeedMultiplier, mate.CurrentWeapon.DamageMultiplier });
            Assert.Equal(new[] { 1f, 1f, 1f }, new float[] { enemy.LocoSpeedMultiplier, enemy.RotateSpeedMultiplier, enemy.CurrentWeapon.DamageMultiplier });
            Assert.Contains("info: vfx: Buff on Body", log);

            // After 60 frames the two seconds are up and the teammate's multipliers return to 1;
            // "Buff off Body" is logged twice, once per buff object.
            Tick(60);
            Assert.Equal(new[] { 1f, 1f, 1f }, new float[] { mate.LocoSpeedMultiplier, mate.RotateSpeedMultiplier, mate.CurrentWeapon.DamageMultiplier });
            Assert.Equal(2, Count("vfx: Buff off Body"));
        }

        [Fact]
        public void TheLevelsHealingStationHealsTheSoldierNearItAndIsDestroyedByShots()
        {
            // Loading the level already started the station: its explosion and smoke templates and
            // the smoke effect each appear once.
            var station = world.Root.GetChildByName("HealingStation", false);
            var soldier = Soldier("Soldier2");
            Assert.Equal(1, Count("template: Templates/Vfx/Abilities/HealingStationExplosion.tx"));
            Assert.Equal(1, Count("template: Templates/Vfx/Abilities/HealingStationSmokeActivation.tx"));
            Assert.Equal(1, Count("vfx: HealingStationSmoke"));

            // A 33-frame turn aims at Soldier2; three frames of fire hurt it, and standing near
            // the station heals it within 30 frames.
            Aim(33);
            Press("Space", 3);
            var hurt = soldier.HealthAmount;
            Assert.True(hurt < 100);
            Tick(30);
            Assert.True(soldier.HealthAmount > hurt);
            Assert.Contains(log, x => x.Contains("render: heal Soldier2 Station"));

            // Fire continues until the station is disabled or 150 frames pass; destruction effects
            // follow within 40 frames, and no error line is logged at any point.
            Press("Left");
            Call("key Space down");
            for (var frame = 0; frame < 150 && station.Enabled; frame++)
                Tick(1);
            Call("key Space up");
            Assert.False(station.Enabled);
            Assert.Contains("info: vfx: HealingStationSmoke end", log);
            Tick(40);
            Assert.Equal(1, Count("vfx: HealingStationDestruction"));
            Assert.DoesNotContain(log, x => x.StartsWith("error"));
        }

        [Fact]
        public void TheTetherShotPlaysTheFirstPersonSoundForThePlayerAndTheThirdPersonOneForAnAI()
        {
            var tether = Carried<TeslaTetherEnhancementComponent>();
            // The player's own shot plays the first-person sound.
            Press("E");
            Assert.Contains("info: sound: TeslaTetherShot1P on TeslaTether", log);
            Assert.True(tether.IsInUse());
            // With HasAI set, holding E for 91 frames fires again and plays the third-person
            // sound.
            Character.HasAI = true;
            Call("key E down");
            Tick(3 * 30 + 1);
            Call("key E up");
            Assert.Contains("info: sound: TeslaTetherShot3P on TeslaTether", log);
        }
    }
}
