/*
 * Drives a healing station's visual effects: smoke, destruction, explosion, activation smoke and
 * an extra evolution smoke are created, placed, shown and removed as the station activates or is
 * destroyed and as the component activates or deactivates. OnCreate starts an async preload that
 * creates the smoke and destruction effects disabled, and subscribes to the station and
 * ability-owner events. OnDestroy unsubscribes and either lets running effects finish or destroys
 * them. The async display path, the stop handler and the animation-end handler all share smokeVfx:
 * it is cleared when the smoke stops and spawned again on the next activation. Ability changes are
 * passed on as enhancement-set events.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
    [KeepInHeadlessMode(false)]
    public class HealingStationVfxComponent : AbilityEvolutionVfxComponent
    {
        /// <summary>
        /// Created on activation only when the owning ability has its evolution activated; removed
        /// on the next activation, on OnActivate and by DestroySmokeVfx.
        /// </summary>
        private GameObject evolutionAdditionalSmokeVfx;
        private GameObject explosionGo;
        /// <summary>
        /// Null until the preload finishes, after the smoke stops, and after it is destroyed
        /// immediately.
        /// </summary>
        private VfxAnimatorComponent smokeVfx;
        /// <summary>
        /// True once TriggerEnd has been called on the current smoke, so a repeated deactivation
        /// does not start the fade-out again; reset whenever the smoke is shown or released.
        /// </summary>
        private bool smokeVfxTriggerEnded;
        private VfxAnimatorComponent destructionVfx;
        private GameObject smokeActivationVfxGo;
        private OwnedByAbilityComponent abilityOwner;
        /// <summary>
        /// Kept so DisplaySmokeVfxAsync can await it and never race the first assignment of
        /// smokeVfx.
        /// </summary>
        private Task vfxSpawningTask;
        /// <summary>
        /// Null until the first OnActivate, which stops OnDeactivate from showing destruction
        /// before any activation.
        /// </summary>
        private Time? lastActivationTime;

        [PoolableGameObjectTemplate(1, true), FileName("All", "*.*")]
        public string ExplosionVfx { get; set; }

        [FileName("All", "*.*")]
        public string SmokeVfx { get; set; }

        [FileName("All", "*.*")]
        public string DestructionVfx { get; set; }

        [PoolableGameObjectTemplate(1, true), FileName("All", "*.*")]
        public string SmokeActivationVfx { get; set; }

        [FileName("All", "*.*")]
        [AbilityEvolutionPooledVfx(1, true, false)]
        public string EvolutionAdditionalSmokeTemplate { get; set; }

        /// <summary>
        /// Null before OnCreate and after OnDestroy, since abilityOwner is only set between them.
        /// </summary>
        protected override CharacterEnhancement Enhancement => this.abilityOwner?.Ability;

        protected override event EventHandler<EnhancementSetEventArgs> EnhancementSetEvent;

        /// <summary>
        /// Passed to each smoke display and handed to MoreAsync.CancelAndRenew when the station is
        /// destroyed, so smoke still waiting to load is not shown.
        /// </summary>
        private CancellationTokenSource cancelOnHealingStationDestructionSource = new CancellationTokenSource();

        protected override void OnCreate()
        {
            base.OnCreate();

            // Loading runs without blocking creation.
            this.vfxSpawningTask = this.SpawnVfxAsync(this.CancellationToken);
            this.vfxSpawningTask.FireAndForgetTask();

            var healingStation = this.GetComponent<HealingStationComponent>();
            healingStation.HealingStationActivatedEvent += this.OnHealingStationActivated;
            healingStation.HealingStationDestroyedEvent += this.OnHealingStationDestroyed;

            // Must be set here: OnDestroy, the activation handler and smoke display all
            // dereference abilityOwner.
            this.abilityOwner = this.GetComponent<OwnedByAbilityComponent>();
            this.abilityOwner.AbilityChangedEvent += this.OnAbilityChanged;
        }

        private async Task SpawnVfxAsync(CancellationToken ct)
        {
            // Cancellation is checked after each load, so a component destroyed mid-load stops
            // before subscribing or loading more.
            this.smokeVfx = await this.SpawnSpecificVfxAsync(this.SmokeVfx, ct);
            ct.ThrowIfCancellationRequested();

            // When the smoke stops, its reference is released so the next activation spawns a
            // fresh one.
            this.smokeVfx.StoppedEvent += this.OnStoppingSmokeVfx;

            this.destructionVfx = await this.SpawnSpecificVfxAsync(this.DestructionVfx, ct);

            ct.ThrowIfCancellationRequested();
        }

        private async Task<VfxAnimatorComponent> SpawnSpecificVfxAsync(string template, CancellationToken ct)
        {
            // Effects are created disabled under the world's abilities vfx object and enabled only
            // when displayed.
            var vfxGo = await this.World.GetAbilitiesVfxObject().AddGameObjectFromFileAsync(template, null, null, null, CreateOptions.Disabled, ct);
            vfxGo.ThrowOnFail(ct);

            return vfxGo.GetComponent<VfxAnimatorComponent>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            var healingStation = this.GetComponent<HealingStationComponent>();
            healingStation.HealingStationActivatedEvent -= this.OnHealingStationActivated;
            healingStation.HealingStationDestroyedEvent -= this.OnHealingStationDestroyed;

            if (this.smokeVfx != null)
            {
                this.smokeVfx.AnimationEndedEvent -= this.OnSmokeVfxAnimationEnded;
                this.smokeVfx.StoppedEvent -= this.OnStoppingSmokeVfx;

                // Detaches the ability from smoke that may outlive this component.
                var ownedByAbilityComponent = this.smokeVfx.GetComponent<OwnedByAbilityComponent>();
                if (ownedByAbilityComponent != null)
                {
                    ownedByAbilityComponent.Ability = null;
                }

                // A running, visible effect is left to remove itself when it ends; any other is
                // destroyed at once.
                if (!this.smokeVfx.Destroyed && this.smokeVfx.Started && this.smokeVfx.Active)
                {
                    this.smokeVfx.DestroyGOOnEnd = true;
                }
                else
                {
                    this.smokeVfx.GameObject.Destroy();
                }

                this.smokeVfx = null;
            }

            this.abilityOwner.AbilityChangedEvent -= this.OnAbilityChanged;
            this.abilityOwner = null;

            if (this.destructionVfx != null)
            {
                // Same rule as for the smoke above.
                if (!this.destructionVfx.Destroyed && this.destructionVfx.Started && this.destructionVfx.Active)
                {
                    this.destructionVfx.DestroyGOOnEnd = true;
                }
                else
                {
                    this.destructionVfx.GameObject.Destroy();
                }

                this.destructionVfx = null;
            }
        }

        public override void OnActivate()
        {
            base.OnActivate();

            this.DestroyEvolutionSmokeVfx();
            this.DestroySmokeActivationVfx();

            // Read by OnDeactivate to decide whether destruction may show.
            this.lastActivationTime = this.World.TotalTime;
        }

        public override void OnDeactivate()
        {
            base.OnDeactivate();

            this.DestroyExplosionVfx();

            // false makes the smoke fade out through TriggerEnd rather than vanish.
            this.DestroySmokeVfx(false);

            // Shows destruction only if it is loaded, not already showing, and an activation
            // happened at an earlier world time: activated at 10 and deactivated at 12 shows it,
            // while deactivating at the same time 10 does not.
            if (this.destructionVfx != null && !this.destructionVfx.Destroyed && !this.destructionVfx.Active && this.lastActivationTime.HasValue && this.World.TotalTime > this.lastActivationTime.Value)
            {
                this.DisplayDestructionVfx();
            }
        }

        private void OnAbilityChanged(object sender, OwnedByAbilityComponent.AbilityChangedEventArgs e)
        {
            this.EnhancementSetEvent?.Invoke(this, new EnhancementSetEventArgs(e.OldAbility, e.NewAbility));
        }

        private void OnHealingStationActivated()
        {
            // Hides any destruction effect left from an earlier display before the activation
            // effects appear.
            this.destructionVfx?.GameObject.SetEnabled(false);

            this.DestroyExplosionVfx();

            // The explosion is created under the station's own object, while the activation smoke
            // below goes under the world's abilities vfx object.
            this.explosionGo = this.GameObject.AddGameObjectFromFile(this.ExplosionVfx, null, this.GameObject.WorldPosition, this.GameObject.WorldRotation);

            this.DestroyEvolutionSmokeVfx();

            // Not awaited; cancelled if the station is destroyed before the smoke is ready.
            this.DisplaySmokeVfxAsync(this.cancelOnHealingStationDestructionSource.Token).FireAndForgetTask();

            this.DestroySmokeActivationVfx();

            this.smokeActivationVfxGo = this.World.GetAbilitiesVfxObject().AddGameObjectFromFile(this.SmokeActivationVfx, null, this.GameObject.WorldPosition, this.GameObject.WorldRotation);
            // With no ability, the condition is false and no evolution smoke is created.
            if (this.abilityOwner.Ability?.EvolutionActivated ?? false)
            {
                this.evolutionAdditionalSmokeVfx = this.World.GetAbilitiesVfxObject().AddGameObjectFromFile(this.EvolutionAdditionalSmokeTemplate, null, this.GameObject.WorldPosition, this.GameObject.WorldRotation);
            }
        }

        private async Task DisplaySmokeVfxAsync(CancellationToken ct)
        {
            // Cancelled by either station destruction or the component's own token.
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(ct, this.CancellationToken))
            {
                // Smoke and destruction effects may still be loading; awaiting lets the initial
                // spawn assign smokeVfx.
                await this.vfxSpawningTask;
                cts.Token.ThrowIfCancellationRequested();

                // The smoke instance is released when it stops, so a new one is spawned for reuse.
                if (this.smokeVfx == null)
                {
                    var newSmokeVfx = await this.SpawnSpecificVfxAsync(this.SmokeVfx, cts.Token);
                    // Another display call may have set smokeVfx during the await; the extra
                    // instance is then destroyed so only one smoke exists, and without
                    // cancellation the existing smoke is used.
                    if (cts.Token.IsCancellationRequested || this.smokeVfx != null)
                    {
                        newSmokeVfx.GameObject.Destroy();
                        cts.Token.ThrowIfCancellationRequested();
                    }
                    else
                    {
                        this.smokeVfx = newSmokeVfx;
                        this.smokeVfx.StoppedEvent += this.OnStoppingSmokeVfx;
                    }
                }

                this.smokeVfx.GameObject.WorldPosition = this.GameObject.WorldPosition;
                this.smokeVfx.GameObject.WorldRotation = this.GameObject.WorldRotation;

                // Re-initialized and then enabled each time it is shown.
                this.smokeVfx.Initialize();
                this.smokeVfx.GameObject.Enabled = true;

                // Cleared again when the smoke stops or is destroyed.
                this.smokeVfx.GetComponent<OwnedByAbilityComponent>().Ability = this.abilityOwner.Ability;

                // Lets the next deactivation trigger the fade-out of this display.
                this.smokeVfxTriggerEnded = false;
            }
        }

        private void OnHealingStationDestroyed(object sender, HealingStationDestroyedEventArgs e)
        {
            // Cancels any pending smoke display before destruction is shown.
            MoreAsync.CancelAndRenew(ref this.cancelOnHealingStationDestructionSource);

            this.DisplayDestructionVfx();
        }

        /// <summary>
        /// Displays the healing station destruction vfx.
        /// </summary>
        private void DisplayDestructionVfx()
        {
            // Null before the preload finishes and after OnDestroy.
            if (this.destructionVfx == null)
            {
                return;
            }

            this.destructionVfx.GameObject.WorldPosition = this.GameObject.WorldPosition;
            this.destructionVfx.GameObject.WorldRotation = this.GameObject.WorldRotation;

            this.destructionVfx.Initialize();
            this.destructionVfx.GameObject.Enabled = true;
        }

        private void DestroySmokeActivationVfx()
        {
            if (this.smokeActivationVfxGo != null)
            {
                this.smokeActivationVfxGo.Destroy();
                this.smokeActivationVfxGo = null;
            }
        }

        private void DestroyExplosionVfx()
        {
            if (this.explosionGo != null)
            {
                this.explosionGo.Destroy();
                this.explosionGo = null;
            }
        }

        /// <summary>
        /// immediately unsubscribes, detaches the ability and destroys the smoke at once; otherwise
        /// the fade-out starts only once, and OnSmokeVfxAnimationEnded destroys the smoke later if
        /// DestroyGOOnEnd is set. The evolution smoke is removed in both cases.
        /// </summary>
        private void DestroySmokeVfx(bool immediately)
        {
            if (this.smokeVfx != null)
            {
                if (immediately)
                {
                    this.smokeVfx.AnimationEndedEvent -= this.OnSmokeVfxAnimationEnded;
                    this.smokeVfx.StoppedEvent -= this.OnStoppingSmokeVfx;

                    this.smokeVfx.GetComponent<OwnedByAbilityComponent>().Ability = null;
                    this.smokeVfx.GameObject.Destroy();
                    this.smokeVfx = null;

                    this.smokeVfxTriggerEnded = false;
                }
                else if (!this.smokeVfxTriggerEnded)
                {
                    this.smokeVfx.TriggerEnd();

                    // Removing before adding keeps the handler subscribed at most once.
                    this.smokeVfx.AnimationEndedEvent -= this.OnSmokeVfxAnimationEnded;
                    this.smokeVfx.AnimationEndedEvent += this.OnSmokeVfxAnimationEnded;

                    this.smokeVfxTriggerEnded = true;
                }
            }

            this.DestroyEvolutionSmokeVfx();
        }

        private void DestroyEvolutionSmokeVfx()
        {
            if (this.evolutionAdditionalSmokeVfx != null)
            {
                this.evolutionAdditionalSmokeVfx.Destroy();
                this.evolutionAdditionalSmokeVfx = null;
            }
        }

        /// <summary>
        /// Runs once per fade-out; the smoke is destroyed here only when marked DestroyGOOnEnd,
        /// otherwise the stop handler releases it.
        /// </summary>
        private void OnSmokeVfxAnimationEnded(object sender, EventArgs e)
        {
            this.smokeVfx.AnimationEndedEvent -= this.OnSmokeVfxAnimationEnded;

            if (this.smokeVfx.DestroyGOOnEnd)
            {
                this.smokeVfx.StoppedEvent -= this.OnStoppingSmokeVfx;
                this.DestroySmokeVfx(true);
            }
        }

        /// <summary>
        /// While the healing station is deactivating, only the smoke vfx will be notified when ending its specific fade out animation.
        /// This means that if the healing station gets activated again while the smoke vfx is fading out, a new [healing station] smoke vfx won't be instantiated.
        /// This event is used to reset that state when the new animation gets triggered and is subscribed only then.
        /// </summary>
        private void OnStoppingSmokeVfx(VfxAnimatorComponent smokeVfxAnimatorComponent)
        {
            // The sender's handler is removed first, then both handlers on the current smoke,
            // before the reference is dropped.
            smokeVfxAnimatorComponent.StoppedEvent -= this.OnStoppingSmokeVfx;

            this.smokeVfx.AnimationEndedEvent -= this.OnSmokeVfxAnimationEnded;
            this.smokeVfx.StoppedEvent -= this.OnStoppingSmokeVfx;

            var ownedByAbilityComponent = this.smokeVfx.GetComponent<OwnedByAbilityComponent>();
            if (ownedByAbilityComponent != null)
            {
                ownedByAbilityComponent.Ability = null;
            }

            this.smokeVfx = null;
            this.smokeVfxTriggerEnded = false;
        }

        /// <summary>
        /// The smoke follows the station's position each post-update, but not its rotation.
        /// </summary>
        public override void OnPostUpdate()
        {
            base.OnPostUpdate();

            if (this.smokeVfx != null)
            {
                this.smokeVfx.GameObject.WorldPosition = this.GameObject.WorldPosition;
            }
        }
    }
}
