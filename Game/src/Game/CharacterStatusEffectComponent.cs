/*
 * Drives the visual effects of one status effect on a character. On creation it loads every
 * VfxList entry as a disabled object, then shows, hides or destroys those objects on request.
 * Requests made before loading finishes are stored in commandQueue and replayed by
 * TryExecuteCommands once the loading task has completed and the component has started. Loaded
 * objects carrying a named CharacterStatusEffectEventProxyComponent are cached by that name so
 * outside events can restart their effect. EffectEndedEvent is raised on stop, when a destroy
 * finishes without waiting on an animation, and when a watched animation ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Collections;
using Ixtarex.Engine;
using Ixtarex.Aspects;
using Ixtarex.Sequences;
using Ixtarex.Templates;
using Ixtarex.Util;

namespace Game
{
    public class CharacterStatusEffectComponent : Ixtarex.Engine.Component
    {
        #region Properties -----------------------------------------------------------------------------------------------
        public enum StatusEffectVfxType
        {
            SkinVfx,
            HudCenterVfx,
            HudBorderVfx,
            Particles,
            SkinActivationVfx,
            HudBorderActivationVfx,
            Aura,
            None
        }

        [Choice("EffectIds")]
        public string EffectId { get; set; }

        [Browsable(false), TemplateIgnore(true)]
        public bool DisplayedOnFirstActivation = true;

        public List<StatusEffectVfx> VfxList { get; set; } = new List<StatusEffectVfx>();


        /// <summary>
        /// Only the first entry decides, and Particles is reported as SkinVfx; for example, a list
        /// starting with a Particles entry yields SkinVfx, and an empty list yields None.
        /// </summary>
        public StatusEffectVfxType VfxType
        {
            get
            {
                if (VfxList.Count > 0)
                {
                    var vfxType = VfxList.First().VfxType;
                    return vfxType == StatusEffectVfxType.Particles ? StatusEffectVfxType.SkinVfx : vfxType;
                }

                return StatusEffectVfxType.None;
            }
        }
        private CharacterComponent _character;

        /// <summary>
        /// Found lazily by searching this object and its parents for the first CharacterComponent,
        /// where First() throws if there is none; the result is cached until OnStop clears the
        /// field.
        /// </summary>
        private CharacterComponent character
        {
            get
            {
                return _character ?? (_character = GameObject.ParentsAndSelf
                    .SelectMany(x => x.Components)
                    .OfType<CharacterComponent>().First());
            }
            set
            {
                NotifySet(ref _character, value, nameof(character));
            }
        }

        /// <summary>
        /// Keyed by each proxy's EffectName; filled during loading and emptied in OnDestroy. Two
        /// loaded objects whose proxies share a name make Dictionary.Add throw, which faults that
        /// load.
        /// </summary>
        private Dictionary<string, CharacterStatusEffectEventProxyComponent> eventProxyCache = new Dictionary<string, CharacterStatusEffectEventProxyComponent>();

        public event EventHandler<EffectFullLoadedEventArgs> EffectFullyLoadedEvent;

        public class EffectFullLoadedEventArgs : EventArgs
        {
            public readonly CharacterStatusEffectComponent StatusEffect;

            public EffectFullLoadedEventArgs(CharacterStatusEffectComponent statusEffect)
            {
                StatusEffect = statusEffect;
            }
        }

        public event EventHandler<CharacterStatusEffectEndedEvent> EffectEndedEvent;

        /// <summary>
        /// Read from the global CharacterStatusEffects component; it feeds the editor choice list
        /// for EffectId and the default chosen in OnStart.
        /// </summary>
        public Dictionary<string, string> EffectIds => World.GetGlobalComponent<CharacterStatusEffects>().EffectIds;

        public class StatusEffectVfx
        {
            public enum ParticleAttachment
            {
                Root,
                Torso
            }

            [FileName("All", "*.*")]
            public string Vfx { get; set; }

            public StatusEffectVfxType VfxType { get; set; }

            [VisibleIf(nameof(IsAttachmentForParticlesAttributeVisible))]
            public ParticleAttachment AttachmentForParticles { get; set; }

            /// <summary>
            /// Stays null if the file loaded nothing, and every show, hide, destroy and cleanup
            /// path skips such entries.
            /// </summary>
            [TemplateIgnore(true)]
            public GameObject VfxGo;

            private bool IsAttachmentForParticlesAttributeVisible => VfxType == StatusEffectVfxType.Particles;
        }
        #endregion Properties --------------------------------------------------------------------------------------------

        #region Main ------------------------------------------------------------------------------------------------------
        protected override void OnCreate()
        {
            base.OnCreate();
            // Loading is started but not awaited, using the component's CancellationToken, so
            // cancellation aborts loading and empties the queued commands.
            MoreAsync.FireAndForgetTask(LoadAndExecuteCommandsAsync(CancellationToken));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var vfx in VfxList) // Delete Vfx gameObject
            {
                if (vfx.VfxGo == null)
                    continue;

                // Unsubscribing first means an animation ending after this point no longer calls
                // OnAnimationEnded on this component.
                VfxAnimatorComponent vfxAnim = GetVfxAnimator(vfx.VfxGo);
                if (vfxAnim != null)
                    vfxAnim.AnimationEndedEvent -= OnAnimationEnded;

                vfx.VfxGo.Parent = null;
                vfx.VfxGo.Destroy();
                vfx.VfxGo = null;
            }

            foreach (var eventProxy in eventProxyCache.Values)
            {
                eventProxy.EffectReceivedExternalEvent -= OnEffectEventReceived;
                eventProxy.VfxInfo = null;
            }

            eventProxyCache.Clear();
            // Reset so a later OnStart does not try to wire proxies from the cache that was just
            // emptied.
            allVfxLoaded = false;
        }

        public override void OnStart()
        {
            base.OnStart();

            if (EffectId == null)
            {
                // The value of the first global entry is used, not its key.
                EffectId = EffectIds.First().Value;
            }

            // If loading finished before the component started, LoadAllVfxAsync skipped proxy
            // wiring and TryExecuteCommands saw Started as false, so both are done here.
            if (allVfxLoaded)
            {
                InitializeAllVfxEventProxies();
                TryExecuteCommands();
            }
        }


        public override void OnStop()
        {
            base.OnStop();
            // While loading is still running, HideVfx only queues a Hide command, and the Clear
            // below removes it.
            HideVfx();
            
            commandQueue.Clear();
            ResetAllVfxEventProxies();

            EffectEndedEvent?.Invoke(this, new CharacterStatusEffectEndedEvent(this));
            
            // Cleared so the next use of character searches the hierarchy again.
            _character = null;
        }
        #endregion Main ---------------------------------------------------------------------------------------------------

        #region StatusEffectCommands -----------------------------------------------------------------------------------------

        /// <summary>
        /// Holds requests made while loading runs. Show and Destroy replace the whole queue, while
        /// Hide appends: Hide then Show leaves only Show, but Show then Hide leaves both, replayed
        /// in that order.
        /// </summary>
        List<StatusEffectCommand> commandQueue = new List<StatusEffectCommand>();

        /// <summary>
        /// Each command keeps the owning component and calls the matching public method when
        /// replayed; by then loading is complete, so the method acts instead of queuing again.
        /// </summary>
        abstract class StatusEffectCommand
        {
            protected readonly CharacterStatusEffectComponent statusEffectComponent;
            public abstract void Execute();

            public StatusEffectCommand(CharacterStatusEffectComponent comp)
            {
                statusEffectComponent = comp;
            }
        }

        class StatusEffectCommandShow : StatusEffectCommand
        {
            public StatusEffectCommandShow(CharacterStatusEffectComponent comp) : base(comp)
            {

            }

            public override void Execute()
            {
                statusEffectComponent.ShowVfx();
            }
        }

        class StatusEffectCommandHide : StatusEffectCommand
        {
            public StatusEffectCommandHide(CharacterStatusEffectComponent comp) : base(comp)
            {

            }

            public override void Execute()
            {
                statusEffectComponent.HideVfx();
            }
        }

        class StatusEffectCommandDestroy : StatusEffectCommand
        {
            /// <summary>
            /// A queued Destroy always carries false here, because DestroyVfx destroys at once
            /// instead of queuing when immediate destruction is requested during loading.
            /// </summary>
            readonly bool immediateDestruction;

            public StatusEffectCommandDestroy(CharacterStatusEffectComponent comp, bool immediateDestruction) : base(comp)
            {
                this.immediateDestruction = immediateDestruction;
            }

            public override void Execute()
            {
                statusEffectComponent.DestroyVfx(immediateDestruction);
            }
        }
        #endregion StatusEffectCommands --------------------------------------------------------------------------------------

        #region StatusEffectLoading & Distribution -------------------------------------------------------------------------------
        async Task LoadAndExecuteCommandsAsync(CancellationToken ct)
        {
            // The task is stored before awaiting so ShowVfx, HideVfx and DestroyVfx can check
            // IsCompleted while loading is under way.
            loadingTask = LoadAllVfxAsync(ct);
            await loadingTask;

            // On cancellation the queue is dropped and OperationCanceledException propagates to
            // the fire-and-forget wrapper, so listeners never get EffectFullyLoadedEvent.
            if (ct.IsCancellationRequested)
            {
                commandQueue.Clear();
                ct.ThrowIfCancellationRequested();
            }

            EffectFullyLoadedEvent?.Invoke(this, new EffectFullLoadedEventArgs(this));

            TryExecuteCommands();
        }

        void TryExecuteCommands()
        {
            // Runs the queue only when loading has finished and the component has started;
            // otherwise OnStart or the end of loading calls this again.
            if (loadingTask != null && loadingTask.IsCompleted && Started)
            {
                if (commandQueue.Count > 0)
                {
                    // A copy is iterated, so changes a command makes to commandQueue cannot break
                    // the enumeration.
                    commandQueue.ToList().ForEach(x => x.Execute());
                    commandQueue.Clear();
                }
            }
        }

        /// <summary>
        /// Stricter than the IsCompleted checks elsewhere: a faulted or cancelled loading task
        /// counts as completed for the queue but not as loaded.
        /// </summary>
        public bool IsLoaded => loadingTask != null && loadingTask.Status == TaskStatus.RanToCompletion;
        Task loadingTask = null;

        public bool allVfxLoaded { get; private set; }

        async Task LoadAllVfxAsync(CancellationToken ct)
        {
            // Entries load concurrently; if any load throws, WhenAll rethrows and allVfxLoaded
            // stays false.
            await Task.WhenAll(VfxList.Select(x => LoadVfxAsync(x, ct)).ToArray());
            ct.ThrowIfCancellationRequested();

            // if effect is loaded while inactive, proxies will be initialized when comp starts
            if (Started)
                InitializeAllVfxEventProxies();

            allVfxLoaded = true;
        }

        async Task LoadVfxAsync(StatusEffectVfx vfxInfo, CancellationToken ct)
        {
            string resolvedFilename = GameGameOptionsComponent.ResolveResFileName(vfxInfo.Vfx);

            // Particle objects are created under the shared abilities vfx object from GameUtil;
            // every other kind becomes a child of this component's GameObject.
            var vfxObj = vfxInfo.VfxType == StatusEffectVfxType.Particles
                ? await GameUtil.GetAbilitiesVfxObject(World).AddGameObjectFromFileAsync(resolvedFilename, null, null, null, default(CreateOptions), ct)
                : await GameObject.AddGameObjectFromFileAsync(resolvedFilename, null, null, null, default(CreateOptions), ct);
            ct.ThrowIfCancellationRequested();

            if (vfxObj == null)
                return;

            // Objects start disabled and excluded from saving; ShowSpecificVfx enables them.
            vfxObj.CanSave = false;
            vfxObj.Enabled = false;

            vfxInfo.VfxGo = vfxObj;
            var eventProxy = vfxObj.GetComponent<CharacterStatusEffectEventProxyComponent>();
            // Only proxies with a non-empty EffectName are cached and linked back to their entry.
            if (eventProxy == null || string.IsNullOrEmpty(eventProxy.EffectName))
                return;

            eventProxyCache.Add(eventProxy.EffectName, eventProxy);
            // The back-link lets a proxy event tell OnEffectEventReceived which entry to restart.
            eventProxy.VfxInfo = vfxInfo;
        }

        void InitializeAllVfxEventProxies()
        {
            foreach (var eventProxy in eventProxyCache.Values)
            {
                // Removing before adding keeps exactly one subscription even when both OnStart and
                // LoadAllVfxAsync wire the proxies.
                eventProxy.EffectReceivedExternalEvent -= OnEffectEventReceived;
                eventProxy.EffectReceivedExternalEvent += OnEffectEventReceived;
            }
        }

        void ResetAllVfxEventProxies()
        {
            foreach (var eventProxy in eventProxyCache.Values)
            {
                eventProxy.EffectReceivedExternalEvent -= OnEffectEventReceived;
            }
        }

        public void RegisterExternalEvent(string eventProxyId, ref EventHandler externalEvent)
        {
            // The delegate is passed by ref so the proxy can write the combined handler back;
            // unknown ids, including any name not yet cached during loading, are ignored.
            if (eventProxyCache.TryGetValue(eventProxyId, out var eventProxy))
            {
                eventProxy.RegisterExternalEvent(ref externalEvent);
            }
        }

        public void UnregisterExternalEvent(string eventProxyId, ref EventHandler externalEvent)
        {
            if (eventProxyCache.TryGetValue(eventProxyId, out var eventProxy))
            {
                eventProxy.UnregisterExternalEvent(ref externalEvent);
            }
        }

        void OnEffectEventReceived(object sender, CharacterStatusEffectEventProxyComponent.EffectReceivedExternalEventArgs e)
        {
            // VfxInfo is null once OnDestroy has unlinked the proxies, so late events do nothing.
            if (e.VfxInfo == null)
                return;

            switch (e.EventType)
            {
                case CharacterStatusEffectEventProxyComponent.CharacterStatusEffectEventType.RestartVfx:
                    {
                        // Rewinds the animator to time zero and shows the entry with forceRestart,
                        // so a non-particle activation entry appears and plays its start even when
                        // DisplayedOnFirstActivation is false.
                        if (loadingTask.IsCompleted)
                        {
                            var vfxAnimator = e.VfxInfo.VfxGo?.GetComponent<VfxAnimatorComponent>();
                            if (vfxAnimator != null)
                                vfxAnimator.Animator.Time = 0.0f;
                            
                            ShowSpecificVfx(e.VfxInfo, true);
                        }
                    }
                    break;
            }
        }

        public void ShowVfx(bool onlyDispatchEvents = false)
        {
            // Before loading ends, any queued commands are replaced by a single Show.
            if (!loadingTask.IsCompleted)
            {
                commandQueue.Clear();
                commandQueue.Add(new StatusEffectCommandShow(this));
                return;
            }

            VfxList.ForEach(x => ShowSpecificVfx(x, false));
        }

        void ShowSpecificVfx(StatusEffectVfx vfxInfo, bool forceRestart)
        {
            // Activation entries are skipped on ordinary shows when DisplayedOnFirstActivation is
            // false.
            if ((vfxInfo.VfxType == StatusEffectVfxType.SkinActivationVfx || vfxInfo.VfxType == StatusEffectVfxType.HudBorderActivationVfx) && !DisplayedOnFirstActivation && !forceRestart)
                return;

            if (vfxInfo.VfxGo == null)
                return;

            // Particle objects are reparented onto the character's rig, at the root or the torso
            // as AttachmentForParticles says, and their animator keeps the object when the
            // animation ends.
            if (vfxInfo.VfxType == StatusEffectVfxType.Particles)
            {
                var characterRig = character.GetComponent<CharacterRigComponent>();

                if (vfxInfo.AttachmentForParticles == StatusEffectVfx.ParticleAttachment.Root)
                    characterRig.AttachGameObjectToRoot(vfxInfo.VfxGo);
                else
                    vfxInfo.VfxGo.Parent = characterRig.Torso;

                var animator = GetVfxAnimator(vfxInfo.VfxGo);

                if (animator != null)
                {
                    animator.DestroyGOOnEnd = false;
                    animator.SkipStart = !DisplayedOnFirstActivation;
                }
            }
            else
            {
                var animator = GetVfxAnimator(vfxInfo.VfxGo);
                if (animator != null)
                {
                    // Activation entries keep their object when the animation ends. Every other
                    // kind destroys its parent at the end and reports to OnAnimationEnded, which
                    // raises EffectEndedEvent; the remove-then-add keeps a single subscription
                    // across repeated shows.
                    if (vfxInfo.VfxType == StatusEffectVfxType.HudBorderActivationVfx || vfxInfo.VfxType == StatusEffectVfxType.SkinActivationVfx)
                    {
                        animator.DestroyGOOnEnd = false;
                    }
                    else
                    {
                        animator.DestroyParentOnEnd = true;
                        animator.AnimationEndedEvent -= OnAnimationEnded;
                        animator.AnimationEndedEvent += OnAnimationEnded;
                    }

                    animator.SkipStart = !DisplayedOnFirstActivation && !forceRestart;
                }

                // Skin entries bind their CharacterEffect to the character found through the
                // hierarchy.
                if (vfxInfo.VfxType == StatusEffectVfxType.SkinVfx || vfxInfo.VfxType == StatusEffectVfxType.SkinActivationVfx)
                {
                    vfxInfo.VfxGo.Components.OfType<CharacterEffect>().FirstOrDefault()?.SetCharacter(character);
                }
            }


            vfxInfo.VfxGo.Enabled = true;
        }

        public void HideVfx()
        {
            // Unlike Show and Destroy, a Hide requested during loading is appended without
            // clearing what is already queued.
            if (!loadingTask.IsCompleted)
            {
                commandQueue.Add(new StatusEffectCommandHide(this));
                return;
            }

            foreach (var vfxInfo in VfxList)
            {
                if (vfxInfo.VfxGo == null)
                    continue;

                vfxInfo.VfxGo.Parent = GameObject;  // Prevent orphan vfx which keep being rendered
                var animator = GetVfxAnimator(vfxInfo.VfxGo);
                // Unsubscribing means a hidden animation that later ends does not raise
                // EffectEndedEvent.
                if (animator != null)
                    animator.AnimationEndedEvent -= OnAnimationEnded;

                vfxInfo.VfxGo.Enabled = false;
            }
        }

        public void DestroyVfx(bool forceImmediateDestruction)
        {
            // During loading, immediate destruction destroys the whole GameObject now; otherwise a
            // deferred Destroy replaces the queue.
            if (!loadingTask.IsCompleted)
            {
                commandQueue.Clear();

                if (forceImmediateDestruction)
                    GameObject.Destroy();
                else
                    commandQueue.Add(new StatusEffectCommandDestroy(this, forceImmediateDestruction));

                return;
            }

            // With no entries, nothing is destroyed and no event is raised.
            if (VfxList.Count == 0)
                return;

            // Stays true only if nothing has to wait on an animation. For example, with one
            // attached animated entry and one attached entry without an animator, the first is
            // told to end and the second is disabled; bWillFire becomes false, so the GameObject
            // survives and no event is raised here.
            bool bWillFire = true;

            if (forceImmediateDestruction)
            {
                foreach (var vfxInfo in VfxList)
                {
                    if (vfxInfo.VfxGo == null)
                        continue;

                    VfxAnimatorComponent vfxAnim = GetVfxAnimator(vfxInfo.VfxGo);
                    if (vfxAnim != null)
                        vfxAnim.AnimationEndedEvent -= OnAnimationEnded;
                }

                GameObject.Destroy();
            }
            else
            {
                foreach (var vfxInfo in VfxList)
                {
                    if (vfxInfo.VfxGo == null)
                        continue;

                    VfxAnimatorComponent vfxAnim = GetVfxAnimator(vfxInfo.VfxGo);
                    // Attached entries are ended through their animator or simply disabled;
                    // entries with no parent are only unsubscribed.
                    if (vfxInfo.VfxGo.Parent != null)
                    {
                        if (vfxAnim != null)
                        {
                            vfxAnim.TriggerEnd();
                            bWillFire = false;
                        }
                        else
                        {
                            vfxInfo.VfxGo.Enabled = false;
                        }
                    }
                    else
                    {
                        vfxAnim.AnimationEndedEvent -= OnAnimationEnded;
                    }
                }

                if (bWillFire)
                    GameObject.Destroy();
            }


            if (bWillFire)
                EffectEndedEvent?.Invoke(this, new CharacterStatusEffectEndedEvent(this));
        }
        #endregion StatusEffectLoading & Distribution ----------------------------------------------------------------------

        #region PriorityAndStacking ----------------------------------------------------------------------------------------

        public bool ShouldBePrioritizedTo(CharacterStatusEffectComponent other, CharacterStatusEffects effectsDatabase)
        {
            // If either effect id is missing from the database, the answer is false.
            if (!effectsDatabase.Effects.TryGetValue(other.EffectId, out CharacterStatusEffects.EffectInfo otherEffect) ||
                !effectsDatabase.Effects.TryGetValue(EffectId, out CharacterStatusEffects.EffectInfo myEffect))
                return false;

            // Compares the database priorities for the kind of each effect's first entry, and ties
            // favour this effect; both VfxLists must be non-empty, since First() throws otherwise.
            return myEffect.GetPriority(VfxList.First().VfxType) >= otherEffect.GetPriority(other.VfxList.First().VfxType);
        }

        void OnAnimationEnded(object sender, EventArgs e)
        {
            EffectEndedEvent?.Invoke(this, new CharacterStatusEffectEndedEvent(this));
        }

        #endregion PriorityAndStacking -------------------------------------------------------------------------------------

        VfxAnimatorComponent GetVfxAnimator(GameObject vfxGo)
        {
            // Checks the object's own VfxAnimatorComponent first, then falls back to one supplied
            // by a CharacterEffect; null if neither exists.
            var vfxAnim = vfxGo.GetComponent<VfxAnimatorComponent>();
            if (vfxAnim == null)
            {
                var characterEffect = vfxGo.GetComponent<CharacterEffect>();
                if (characterEffect == null)
                    return null;

                vfxAnim = characterEffect.GetVfxAnimator();
            }

            return vfxAnim;
        }
    }
}
