/*
 * Runs first-person companions for character enhancements and supplies the hunter's companion. The
 * manager polls on every update: it builds the list of enhancements that should have a companion,
 * compares it with its dictionary of running companions, and stops the stale ones before starting
 * the new ones. A companion is built from a template file, and each
 * IFirstPersonCharacterEnhancementCompanion component in it gets Setup and then StartEnhancing.
 * The hunter component relies on that order, because StartEnhancing subscribes to the enhancement
 * that Setup stored. EnterPointOfViewArgs only carries a PointOfView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Util;
using Ixtarex.Templates;
using Ixtarex.OnlinePlatform.Network;
using Newtonsoft.Json.Linq;
using Ixtarex.OnlinePlatform;
using Ixtarex.OnlinePlatform.Analytics;
using Ixtarex.OnlinePlatform.Client;
using Ixtarex.Aspects;

namespace Game
{
    internal class EnterPointOfViewArgs : EventArgs
    {
        public readonly PointOfView PointOfView;
        
        public EnterPointOfViewArgs(PointOfView perspective)
        {
            PointOfView = perspective;
        }
    }

    /// <summary>
    /// Gives the first-person character's enhancements their first-person side. While the
    /// character that the first-person manager follows is seen in first person, each of its
    /// active enhancements with a FirstPersonCompanionTemplate gets that template's objects under
    /// this object: their companions are set up with the enhancement and started, then stopped and
    /// removed when the enhancement stops, the view leaves first person or another character is
    /// followed.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/Character/First Person/First Person Enhancement Manager", false)]
    public class FirstPersonEnhancementManagerComponent : Component
    {
        /// <summary>
        /// Maps each enhancement to the object spawned for it. A key is present exactly while its
        /// companion runs, and OnUpdate compares against these keys.
        /// </summary>
        private readonly Dictionary<CharacterEnhancement, GameObject> companions = new Dictionary<CharacterEnhancement, GameObject>();
        private FirstPersonManagerComponent firstPersonManager;
        /// <summary>
        /// Holds the character whose view and enhancements are checked. It is taken from the
        /// first-person manager at start, replaced on FirstPersonCharacterChangedEvent, and may be
        /// null.
        /// </summary>
        private CharacterComponent character;

        public override void OnStart()
        {
            base.OnStart();
            firstPersonManager = GetComponent<FirstPersonManagerComponent>();
            firstPersonManager.FirstPersonCharacterChangedEvent += OnFirstPersonCharacterChanged;
            character = firstPersonManager.CharacterFollowed;
        }

        /// <summary>
        /// The keys are copied with ToList because StopCompanion removes entries, and a dictionary
        /// cannot change while its key collection is being enumerated.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();
            firstPersonManager.FirstPersonCharacterChangedEvent -= OnFirstPersonCharacterChanged;
            foreach (var enhancement in companions.Keys.ToList())
                StopCompanion(enhancement);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // An enhancement qualifies only when it is started and exposes a non-empty
            // FirstPersonCompanionTemplate. With no character, a view other than first person, or
            // no EnhancementManagerComponent, the list is empty, so every running companion is
            // stopped.
            var enhancements = character != null && character.PointOfView == PointOfView.FirstPerson
                ? (character.GetComponent<EnhancementManagerComponent>()?.ActiveEnhancements ?? Enumerable.Empty<CharacterEnhancement>())
                    .Where(x => x.Started && !string.IsNullOrEmpty((x as IFirstPersonCharacterEnhancementCompanionProvider)?.FirstPersonCompanionTemplate)).ToList()
                : new List<CharacterEnhancement>();
            // Example: running companions {A, B} and qualifying [B, C] stop A, then start C, and
            // leave B untouched. Both differences are copied with ToList first, since stopping and
            // starting change companions, which the lazy Except would still be reading.
            foreach (var enhancement in companions.Keys.Except(enhancements).ToList())
                StopCompanion(enhancement);
            foreach (var enhancement in enhancements.Except(companions.Keys).ToList())
                StartCompanion(enhancement);
        }

        /// <summary>
        /// Only the reference is swapped here. The old character's companions are removed on the
        /// next OnUpdate, when the new character's list no longer contains them.
        /// </summary>
        private void OnFirstPersonCharacterChanged(object sender, CameraFollowChangedEventArgs e)
        {
            character = e.CharacterFollowed;
        }

        /// <summary>
        /// The cast holds for every caller here, since OnUpdate passes only enhancements that
        /// passed the provider filter. The dictionary entry is stored before the components start,
        /// and each component gets Setup before StartEnhancing.
        /// </summary>
        private void StartCompanion(CharacterEnhancement enhancement)
        {
            var companionObject = GameObject.AddGameObjectFromFile(((IFirstPersonCharacterEnhancementCompanionProvider)enhancement).FirstPersonCompanionTemplate);
            companions[enhancement] = companionObject;
            foreach (var companion in companionObject.AllComponents.OfType<IFirstPersonCharacterEnhancementCompanion>())
            {
                companion.Setup(enhancement);
                companion.StartEnhancing(this);
            }
        }

        /// <summary>
        /// Callers pass only keys already in companions, so the indexer finds them. Components are
        /// told to stop enhancing before their object is destroyed.
        /// </summary>
        private void StopCompanion(CharacterEnhancement enhancement)
        {
            var companionObject = companions[enhancement];
            companions.Remove(enhancement);
            foreach (var companion in companionObject.AllComponents.OfType<IFirstPersonCharacterEnhancementCompanion>())
                companion.StopEnhancing();
            companionObject.Destroy();
        }
    }

    [KeepInHeadlessMode(false)]
    [Component("Game Specific/Character/First Person/First Person Hunter", false)]
    public class FirstPersonHunterEnhancementComponent : FirstPersonEquipmentComponent, IFastAccess
    {
        /// <summary>
        /// Assigned in Setup through an as-cast, so it is null unless the enhancement is a
        /// HunterEnhancementComponent.
        /// </summary>
        public HunterEnhancementComponent HunterEnhancement { get; private set; }

        [FileName("All", "*.*")]
        public string FirstPersonVFx { get; set; }

        /// <summary>
        /// The skin effect that highlights each hunted enemy.
        /// </summary>
        [FileName("All", "*.*")]
        public string HighlightVfx { get; set; }

        /// <summary>
        /// Holds the persistent effect spawned on entering Hunting. On HuntingUsed it is ended, not
        /// destroyed.
        /// </summary>
        private GameObject firstPersonVfxGO;

        public override void Setup(CharacterEnhancement enhancement)
        {
            base.Setup(enhancement);
            HunterEnhancement = enhancement as HunterEnhancementComponent;
        }

        public override void StartEnhancing(FirstPersonEnhancementManagerComponent firstPerson)
        {
            base.StartEnhancing(firstPerson);
            
            HunterEnhancement.EnemyTraceShownEvent += OnShowEnemyTrace;
            HunterEnhancement.EnemyTraceHiddenEvent += OnHideEnemyTrace;
            HunterEnhancement.StateChangedEvent += OnHunterStateChanged;
            // Cleared on each start, so a HuntingUsed that arrives before this run's Hunting finds
            // nothing to end.
            firstPersonVfxGO = null;
        }

        /// <summary>
        /// Removes the same three handlers that StartEnhancing added, before the base stop.
        /// </summary>
        public override void StopEnhancing()
        {
            HunterEnhancement.EnemyTraceShownEvent -= OnShowEnemyTrace;
            HunterEnhancement.EnemyTraceHiddenEvent -= OnHideEnemyTrace;
            HunterEnhancement.StateChangedEvent -= OnHunterStateChanged;

            base.StopEnhancing();
        }

        /// <summary>
        /// WaitingForHunter does nothing. Hunting spawns FirstPersonVFx under the abilities effect
        /// object when a path is set. HuntingUsed asks the spawned effect's animator to play its
        /// end, and is skipped when nothing was spawned.
        /// </summary>
        private void OnHunterStateChanged(object sender, HunterEnhancementComponent.HunterState newState)
        {
            switch (newState)
            {
                case HunterEnhancementComponent.HunterState.WaitingForHunter:
                    break;

                case HunterEnhancementComponent.HunterState.Hunting:
                    if (!string.IsNullOrEmpty(FirstPersonVFx))
                    {
                        firstPersonVfxGO = GameUtil.GetAbilitiesVfxObject(World).AddGameObject(
                            TObject.FromFile(FirstPersonVFx), null, null, null, CreateOptions.VfxPersistent);
                    }
                    break;

                case HunterEnhancementComponent.HunterState.HuntingUsed:
                    firstPersonVfxGO?.GetComponent<VfxAnimatorComponent>().TriggerEnd();
                    break;
            }
        }

        /// <summary>
        /// The HunterTracedEnemy component also works as a marker, so a repeated show event for an
        /// enemy that is already traced adds no second tracer, radar entry or highlight. The radar
        /// follower uses the MinimapComponent found on FirstPerson.
        /// </summary>
        private void OnShowEnemyTrace(CharacterComponent enemy)
        {
            if (enemy.GameObject.GetComponent<HunterTracedEnemy>() == null)
            {
                enemy.GameObject.AddComponent<HunterTracedEnemy>().Initialize(HunterEnhancement);
                enemy.GameObject.AddComponent<HunterFollowedOnRadarEnemy>().Initialize(HunterEnhancement, FirstPerson.GetComponent<MinimapComponent>());
                enemy.GameObject.AddGameObjectFromFile(HighlightVfx);
            }
        }

        /// <summary>
        /// Reverses OnShowEnemyTrace and ignores enemies that were never traced. Traces stay when
        /// keepVisibleTraces is true; otherwise RemoveTraces clears them before the tracer
        /// component is removed. The highlight goes by destroying the object of the first
        /// HunterHighlightComponent found, if there is one.
        /// </summary>
        private void OnHideEnemyTrace(CharacterComponent enemy, bool keepVisibleTraces)
        {
            var hunterEnemy = enemy.GameObject.GetComponent<HunterTracedEnemy>();
            if (hunterEnemy != null)
            {
                if (!keepVisibleTraces)
                    hunterEnemy.RemoveTraces();

                enemy.GameObject.RemoveComponent<HunterTracedEnemy>();
                enemy.GameObject.RemoveComponent<HunterFollowedOnRadarEnemy>();
                enemy.GameObject.AllComponents.OfType<HunterHighlightComponent>().FirstOrDefault()?.GameObject.Destroy();
            }
        }

        #region FastAccess
        /// <summary>
        /// Tokens at level 0 are 1 for firstPersonVfxGO, 2 for HunterEnhancement and 3 for
        /// FirstPersonVFx. Deeper levels go to the base class one level lower.
        /// </summary>
        void IFastAccess.SetFastValue(int token, int level, object value)
        {
            if (level == 0)
                switch (token)
                {
                    case 1: firstPersonVfxGO = (Ixtarex.Engine.GameObject)value; break;
                    case 2: HunterEnhancement = (HunterEnhancementComponent)value; break;
                    case 3: FirstPersonVFx = (System.String)value; break;
                    default: throw new FastAccessException(token);
                }
            else
                base.SetFastValue(token, level - 1, value);
        }

        object IFastAccess.GetFastValue(int token, int level)
        {
            if (level == 0)
                switch (token)
                {
                    case 1: return firstPersonVfxGO;
                    case 2: return HunterEnhancement;
                    case 3: return FirstPersonVFx;
                    default: throw new FastAccessException(token);
                }
            else
                return base.GetFastValue(token, level - 1);
        }
        #endregion
    }
}
