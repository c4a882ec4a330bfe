/*
 * Extends the match that Match registers with character enhancements, in three steps. It wraps
 * Match's level builder so that BuildLevel runs after it, extends Match's character and weapon
 * templates, and registers a builder for each enhancement template and for the companion, skin and
 * VFX templates it names. After Match's own build, BuildLevel adds the status-effects database,
 * the first-person object and a healing station. It then loads the equipment onto the local
 * player's character and a last stand onto each AI soldier. Each step captures the delegate
 * registered before it, so Register must run after Match has registered, and only once: a second
 * call would add every level and character part twice.
 */
using System;
using System.Linq;
using Ixtarex.Engine;

namespace Game.Host
{
    /// <summary>
    /// The character enhancements and their effects in the match, built in code as the engine
    /// would build them from their files: on the match level the first-person view (its
    /// enhancement manager, camera animator and HUD), the status effects' database and an active
    /// healing station; on each character its effect manager, enhancement manager and meshes; on
    /// the local player's character its equipment (hunter, tesla tether, buffer swap, augmented
    /// reality) and on each AI soldier its last stand; and the templates of each enhancement, of
    /// its first-person side and of the effects they show.
    /// </summary>
    public static class Enhancements
    {
        /// <summary>
        /// These are keys of GameObject.TemplateBuilders, and each one gets its builder in
        /// Register. The public ones are the paths that BuildLevel, the level objects or the
        /// templates themselves name.
        /// </summary>
        public const string LastStand = "Templates/Enhancements/LastStand.tx";
        public const string Hunter = "Templates/Enhancements/Hunter.tx";
        public const string TeslaTether = "Templates/Enhancements/TeslaTether.tx";
        public const string BufferSwap = "Templates/Enhancements/BufferSwap.tx";
        public const string AugmentedReality = "Templates/Enhancements/AugmentedReality.tx";
        public const string Buff = "Templates/Abilities/Buff.tx";
        public const string BufferPistol = "Templates/Weapons/BufferPistol.tx";
        public const string ReviveEffect = "Templates/StatusEffects/Revive.tx";
        public const string PulseDaggerTagEffect = "Templates/StatusEffects/PulseDaggerTag.tx";
        public const string HunterTrace = "Templates/Vfx/Abilities/HunterTrace.tx";
        public const string SmokeVfx = "Templates/Vfx/Abilities/HealingStationSmoke.tx";
        public const string DestructionVfx = "Templates/Vfx/Abilities/HealingStationDestruction.tx";

        /// <summary>
        /// These paths are named only by templates built in this class, as a first-person companion
        /// or a skin VFX.
        /// </summary>
        private const string LastStandFirstPerson = "Templates/FirstPerson/LastStand.tx";
        private const string HunterFirstPerson = "Templates/FirstPerson/Hunter.tx";
        private const string BufferSwapFirstPerson = "Templates/FirstPerson/BufferSwap.tx";
        private const string AugmentedRealityFirstPerson = "Templates/FirstPerson/AugmentedReality.tx";
        private const string ReviveSkin = "Templates/Vfx/Skins/Revive.tx";
        private const string OverlaySkin = "Templates/Vfx/Skins/Overlay.tx";
        private const string HunterHighlightSkin = "Templates/Vfx/Skins/HunterHighlight.tx";

        /// <summary>
        /// Registers the templates, and adds the enhancements' parts to the match level and to
        /// the character template that Match registered.
        /// </summary>
        public static void Register()
        {
            // Match must already have registered its level builder, because it is read here and
            // called from the new one.
            var buildLevel = World.LevelBuilders[Match.Level];
            World.LevelBuilders[Match.Level] = world =>
            {
                // Match's build runs first. This way the MultiplayerComponent and the AI soldiers
                // that BuildLevel looks up already exist.
                buildLevel(world);
                BuildLevel(world);
            };
            // Extend chains onto Match's builders. A character gets Match's parts first and then
            // BuildCharacter's.
            Extend(Match.CharacterTemplate, BuildCharacter);
            Extend(Match.SmgTemplate, go => go.AddComponent<MeshComponent>());
            Extend(Match.RifleTemplate, go => go.AddComponent<MeshComponent>());

            var templates = GameObject.TemplateBuilders;
            // This is the last stand that BuildLevel gives each AI soldier. It holds its sound
            // names, its first-person companion and, as its revive VFX, the Revive status effect
            // registered below.
            templates[LastStand] = go =>
            {
                var lastStand = go.AddComponent<LastStandEnhancementComponent>();
                lastStand.FirstPersonCompanionTemplate = LastStandFirstPerson;
                lastStand.CameraOffset = new Vector3(0, -0.8f, 0);
                var sound = go.AddComponent<LastStandSoundComponent>();
                sound.LastStandLoop = "LastStandLoop";
                sound.ReviveFirstPerson = "LastStandRevive1P";
                sound.ReviveThirdPerson = "LastStandRevive3P";
                sound.Death = "LastStandDeath";
                sound.LastStandAudioGroupSnapshot = "LastStand";
                go.AddComponent<LastStandVfxComponent>().ReviveVfx = ReviveEffect;
            };
            templates[LastStandFirstPerson] = go =>
            {
                go.AddComponent<LastStandFirstPersonComponent>();
                go.AddComponent<LastStandFirstPersonSoundComponent>();
                go.AddComponent<LastStandFirstPersonVfxComponent>();
            };
            templates["Templates/Vfx/Hud/LastStandVfx.tx"] = go => go.AddComponent<VfxAnimatorComponent>();
            // Revive is a status effect whose only VFX is ReviveSkin, shown as a skin VFX. The two
            // templates are linked only by this path.
            templates[ReviveEffect] = go => StatusEffect(go, "Revive", ReviveSkin);
            templates[ReviveSkin] = go =>
            {
                // ReviveSkin sets the animator's Duration to one second, whereas HunterTrace below
                // sets EndDuration. It also holds two named child meshes.
                go.AddComponent<VfxAnimatorComponent>().Duration = Time.FromSeconds(1);
                go.AddComponent<LastStandReviveVfxComponent>();
                go.AddGameObject("_torso_sparks").AddComponent<MeshComponent>();
                go.AddGameObject("_root_glow").AddComponent<MeshComponent>();
            };

            templates[Hunter] = go =>
            {
                // Hunter is one of the four pieces of equipment loaded onto the local player's
                // character. It names its companion and its trace template, and its cooldown is 20
                // seconds.
                var hunter = go.AddComponent<HunterEnhancementComponent>();
                hunter.FirstPersonCompanionTemplate = HunterFirstPerson;
                hunter.TraceTemplate = HunterTrace;
                hunter.ActivationSound = "HunterActivation";
                hunter.Cooldown = Time.FromSeconds(20);
            };
            templates[HunterFirstPerson] = go =>
            {
                var firstPerson = go.AddComponent<FirstPersonHunterEnhancementComponent>();
                // This literal must equal the key that the Hunting HUD VFX is registered under
                // below, because no constant ties the two together.
                firstPerson.FirstPersonVFx = "Templates/Vfx/Hud/Hunting.tx";
                firstPerson.HighlightVfx = HunterHighlightSkin;
            };
            templates[HunterHighlightSkin] = go =>
            {
                go.AddComponent<VfxAnimatorComponent>();
                go.AddComponent<HunterHighlightComponent>();
            };
            templates["Templates/Vfx/Hud/Hunting.tx"] = go => go.AddComponent<VfxAnimatorComponent>();
            templates[HunterTrace] = go =>
            {
                go.AddComponent<VfxAnimatorComponent>().EndDuration = Time.FromSeconds(1);
                go.AddComponent<HunterTraceComponent>();
            };

            templates[TeslaTether] = go =>
            {
                // Tesla tether gets no first-person companion here, only its shot sounds for first
                // and third person.
                go.AddComponent<TeslaTetherEnhancementComponent>();
                var sound = go.AddComponent<TeslaTetherSoundComponent>();
                sound.TetherShotFirstPerson = "TeslaTetherShot1P";
                sound.TetherShotThirdPerson = "TeslaTetherShot3P";
            };

            templates[BufferSwap] = go =>
            {
                // Buffer swap names BufferPistol as its special weapon. That template, registered
                // next, is a weapon with a mesh.
                var bufferSwap = go.AddComponent<BufferSwapEnhancementComponent>();
                bufferSwap.SpecialWeaponTemplate = BufferPistol;
                bufferSwap.FirstPersonCompanionTemplate = BufferSwapFirstPerson;
            };
            templates[BufferPistol] = go =>
            {
                go.AddComponent<WeaponComponent>();
                go.AddComponent<MeshComponent>();
            };
            templates[BufferSwapFirstPerson] = go =>
            {
                var vfx = go.AddComponent<FirstPersonBufferSwapVfxComponent>();
                vfx.GunVfx = "Templates/Vfx/Abilities/BufferSwapGun.tx";
                vfx.HealthBonusHudVfxTemplate = "Templates/Vfx/Hud/HealthBonus.tx";
            };

            templates[AugmentedReality] = go =>
            {
                go.AddComponent<AugmentedRealityComponent>().FirstPersonCompanionTemplate = AugmentedRealityFirstPerson;
            };
            templates[AugmentedRealityFirstPerson] = go => go.AddComponent<AugmentedRealityEmissiveIntensityAdjustmentComponent>();
            // PulseDaggerTag is built like Revive but shows OverlaySkin. The FirstPerson object of
            // BuildLevel names it as its third-person tag VFX.
            templates[PulseDaggerTagEffect] = go => StatusEffect(go, "PulseDaggerTag", OverlaySkin);
            templates[OverlaySkin] = go =>
            {
                go.AddComponent<VfxAnimatorComponent>();
                go.AddComponent<CharacterOverlayComponent>();
                var proxy = go.AddComponent<CharacterStatusEffectEventProxyComponent>();
                proxy.EffectName = "Tagged";
                proxy.EventType = CharacterStatusEffectEventProxyComponent.CharacterStatusEffectEventType.RestartVfx;
            };

            templates[Buff] = go =>
            {
                // The buff itself, its animator and its effect share one object.
                go.AddComponent<BuffCharacterComponent>();
                go.AddComponent<VfxAnimatorComponent>();
                go.AddComponent<BuffCharacterEffectComponent>();
            };

            templates[SmokeVfx] = go =>
            {
                // The smoke object stays after its animation ends because DestroyGOOnEnd is off,
                // and its end phase lasts one second. The destruction VFX below also keeps its
                // object. The healing station's VFX component names both templates.
                var animator = go.AddComponent<VfxAnimatorComponent>();
                animator.DestroyGOOnEnd = false;
                animator.EndDuration = Time.FromSeconds(1);
                go.AddComponent<OwnedByAbilityComponent>();
            };
            templates[DestructionVfx] = go => go.AddComponent<VfxAnimatorComponent>().DestroyGOOnEnd = false;
        }

        /// <summary>Adds to what a template registered before holds.</summary>
        private static void Extend(string template, Action<GameObject> extension)
        {
            // The builder read here is the one that was registered before. The template must
            // already have one, and each call adds one more link, so extending a template twice
            // runs the extension twice.
            var build = GameObject.TemplateBuilders[template];
            GameObject.TemplateBuilders[template] = go =>
            {
                build(go);
                extension(go);
            };
        }

        private static void BuildLevel(World world)
        {
            // BuildLevel runs as the second half of the level builder. Its status-effects database
            // reads its entries from the table named StatusEffects.
            var statusEffects = world.LevelComponents.AddComponent<CharacterStatusEffects>();
            statusEffects.StatusEffectsTableName = "StatusEffects";

            // FirstPerson is a top object under Root. It gathers the first-person managers, the
            // camera animator and the HUD interface.
            var firstPerson = world.Root.AddGameObject("FirstPerson");
            firstPerson.AddComponent<FirstPersonManagerComponent>();
            firstPerson.AddComponent<FirstPersonEnhancementManagerComponent>();
            firstPerson.AddComponent<CameraAnimatorComponent>();
            firstPerson.AddComponent<FirstPersonHudInterfaceComponent>();
            firstPerson.AddComponent<FirstPersonPulseDaggerTaggedComponent>().ThirdPersonTagVfx = PulseDaggerTagEffect;

            var station = world.Root.AddGameObject("HealingStation");
            // The position is set once the station is under Root, so it is taken as a world
            // position and turned into LocalPosition through Root's transform.
            station.WorldPosition = new Vector3(4.5f, 0, -9);
            station.AddComponent<HealthComponent>().Max = 200;
            // Body sits 1 above the station's origin. Its half extents of 0.5, 1 and 0.5 give a
            // collision box 1 wide, 2 high and 1 deep.
            var body = station.AddGameObject("Body");
            body.LocalPosition = new Vector3(0, 1, 0);
            body.AddComponent<PhysicsObjectComponent>().Mask = CollisionMask.Component;
            // This reads back the component added on the line above, which is the body's only
            // PhysicsObjectComponent.
            body.GetComponent<PhysicsObjectComponent>().HalfExtents = new Vector3(0.5f, 1, 0.5f);
            station.AddComponent<OwnedByAbilityComponent>();
            // The station has a Duration of 300 seconds, or five minutes, and a maximum health of
            // 200.
            station.AddComponent<HealingStationComponent>().Duration = Time.FromSeconds(300);
            var vfx = station.AddComponent<HealingStationVfxComponent>();
            vfx.ExplosionVfx = "Templates/Vfx/Abilities/HealingStationExplosion.tx";
            vfx.SmokeVfx = SmokeVfx;
            vfx.DestructionVfx = DestructionVfx;
            vfx.SmokeActivationVfx = "Templates/Vfx/Abilities/HealingStationSmokeActivation.tx";
            vfx.EvolutionAdditionalSmokeTemplate = "Templates/Vfx/Abilities/HealingStationEvolutionSmoke.tx";

            // The local player's character carries the equipment, each AI soldier its last stand.
            world.LevelComponents.GetComponent<MultiplayerComponent>().MyPlayer.CharacterRegisteredEvent += (sender, character) =>
            {
                // The MultiplayerComponent is looked up on the level components, so Match's build
                // must have added it. Each time the local player's character is registered, the
                // four equipment templates are loaded as its children. Nothing here checks whether
                // they are already present, so a second registration of the same character adds a
                // second set.
                foreach (var equipment in new[] { Hunter, TeslaTether, BufferSwap, AugmentedReality })
                    character.GameObject.AddGameObjectFromFile(equipment);
            };
            // Only direct children of Root are checked. An object without a CharacterComponent
            // counts as having no AI, and soldiers nested deeper or added after this build get no
            // last stand from here.
            foreach (var soldier in world.Root.Children.Where(x => x.GetComponent<CharacterComponent>()?.HasAI ?? false).ToList())
                soldier.AddGameObjectFromFile(LastStand);
        }

        private static void BuildCharacter(GameObject go)
        {
            // This runs after Match's character builder. Match's character template must contain
            // an object named Body to take the mesh.
            go.AddComponent<CharacterEffectManagerComponent>();
            go.AddComponent<EnhancementManagerComponent>();
            go.AddComponent<CharacterMeshHelperComponent>();
            go.GetChildByName("Body").AddComponent<MeshComponent>();
        }

        private static void StatusEffect(GameObject go, string effectId, string skin)
        {
            // Revive and PulseDaggerTag both use this. It adds one status-effect component with
            // the given id and a single VFX entry, the skin template, of type SkinVfx.
            var effect = go.AddComponent<CharacterStatusEffectComponent>();
            effect.EffectId = effectId;
            effect.VfxList.Add(new CharacterStatusEffectComponent.StatusEffectVfx { Vfx = skin, VfxType = CharacterStatusEffectComponent.StatusEffectVfxType.SkinVfx });
        }
    }
}
