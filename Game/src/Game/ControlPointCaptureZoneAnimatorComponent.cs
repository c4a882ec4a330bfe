/*
 * Tints a control-point capture zone and plays floor effects for it on the client, from the zone's
 * lock state, its controlling team and the local player's team. OnStart finds the capture zone,
 * the multiplayer component and a pulse timer, and hooks their events. Those events, and edits to
 * any of the four color properties, all end in UpdateColor, which picks a color with ResolveColor
 * and writes it to the materials. OnUpdate spawns a pulse effect on the floor object once per
 * FloorPulseInterval. OnStop unhooks the events and destroys any pulse still playing.
 */
using System;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Util;
using Ixtarex.Aspects;

namespace Game
{
    [Component("Game Specific/Multiplayer/ZoneControl/ControlPointCaptureZoneAnimator", false)]
    [KeepInHeadlessMode(false)]
    public class ControlPointCaptureZoneAnimatorComponent : Component, IFastAccess
    {
        /// <summary>
        /// Substring that OnCreate looks for in child names to find the floor when FloorGameObject
        /// has not been assigned.
        /// </summary>
        public string FloorAutoResolvePattern { get; set; } = "_floor";

        /// <summary>
        /// Each color setter goes through NotifySet, which reaches OnPropertyChanged, so editing a
        /// color repaints the zone at once.
        /// </summary>
        public Ixtarex.Engine.Color ControllingZoneColor
        {
            get { return controllingZoneColor; }
            set { NotifySet(ref controllingZoneColor, value); }
        }

        public Ixtarex.Engine.Color EnemyCapturedColor
        {
            get { return enemyCapturedColor; }
            set { NotifySet(ref enemyCapturedColor, value); }
        }

        public Ixtarex.Engine.Color LockedColor
        {
            get { return lockedColor; }
            set { NotifySet(ref lockedColor, value); }
        }

        public Ixtarex.Engine.Color UnlockedColor
        {
            get { return unlockedColor; }
            set { NotifySet(ref unlockedColor, value); }
        }

        [PoolableGameObjectTemplate(1, true, false, false)]
        [FileName("All", "*.*")]
        public string PulseVfxTemplate { get; set; }

        [PoolableGameObjectTemplate(1, true, true, false)]
        [FileName("All", "*.*")]
        public string ZoneCapturedVfxTemplate { get; set; }

        /// <summary>
        /// OnUpdate compares the pulse timer's elapsed time against this interval, which defaults
        /// to 10 seconds.
        /// </summary>
        public Time FloorPulseInterval { get; set; } = Time.FromSeconds(10);

        public GameObject FloorGameObject { get; set; }

        SceneTimer pulseTimer;

        ControlPointCaptureZoneComponent captureZone;
        VfxAnimatorComponent pulseVfxAnimator;

        Ixtarex.Engine.Color controllingZoneColor = new Ixtarex.Engine.Color(0.1f, 0.55f, 0.85f, 0.5f);
        Ixtarex.Engine.Color enemyCapturedColor = new Ixtarex.Engine.Color(1.0f, 0.38f, 0.086f, 0.5f);
        Ixtarex.Engine.Color lockedColor = new Ixtarex.Engine.Color(1.0f, 1.0f, 1.0f, 1.5f);
        Ixtarex.Engine.Color unlockedColor = new Ixtarex.Engine.Color(0.95f, 0.8f, 0.0f, 0.25f);

        MultiplayerComponent multiplayer = null;

        protected override void OnCreate()
        {
            base.OnCreate();

            // Takes only the first direct child whose name contains the pattern; if none matches,
            // the floor stays null and both effect spawns are skipped.
            if (FloorGameObject==null)
            {
                FloorGameObject = GameObject.Children
                    .Where(x => x.Name.Contains(FloorAutoResolvePattern))
                    .FirstOrDefault();
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            // Only the first capture zone on this object is used; with none, no events are hooked
            // and ResolveColor always returns LockedColor.
            captureZone = GameObject.AllComponents.OfType<ControlPointCaptureZoneComponent>().FirstOrDefault();
            if (captureZone != null)
            {
                captureZone.ZoneCapturedEvent += OnZoneCaptured;
                captureZone.ZoneLockedChangeEvent += OnZoneCaptured;
            }

            pulseTimer = new SceneTimer(World);
            pulseTimer.StartTimer();

            // Subscribing here means a change to the local player's team repaints the zone.
            multiplayer = World.LevelComponents.GetComponent<MultiplayerComponent>();
            multiplayer.BlueTeamChangedEvent += OnLocalTeamChanged;
            UpdateColor();
        }

        void OnLocalTeamChanged()
        {
            UpdateColor();
        }

        public override void OnStop()
        {
            base.OnStop();

            if (captureZone != null)
            {
                captureZone.ZoneCapturedEvent -= OnZoneCaptured;
                captureZone.ZoneLockedChangeEvent -= OnZoneCaptured;
            }
            multiplayer.BlueTeamChangedEvent -= OnLocalTeamChanged;
            multiplayer = null;

            // Destroys a pulse that is still playing so it does not outlive the component.
            if (pulseVfxAnimator != null)
            {
                pulseVfxAnimator.AnimationEndedEvent -= PulseVfxAnimator_AnimationEndedEvent;
                pulseVfxAnimator.GameObject.Destroy();
                pulseVfxAnimator = null;
            }
        }

        void UpdateColor()
        {
            // Painting waits until the local team is known, because ResolveColor compares the
            // controlling team against it.
            if (multiplayer != null && multiplayer.BlueTeamIsKnown)
            {
                SetMaterialToColor(ResolveColor());
            }
        }

        Ixtarex.Engine.Color ResolveColor()
        {
            if (captureZone != null)
            {
                // Precedence is locked, then unassigned, then local team, then enemy; for example
                // an unlocked zone held by the local player's team gets ControllingZoneColor, and
                // the same zone held by the other team gets EnemyCapturedColor.
                return captureZone.IsZoneLocked ? LockedColor : (captureZone.ControllingTeam == Game.TeamGame.Team.TeamUnassigned) ? UnlockedColor : (captureZone.ControllingTeam == multiplayer.BlueTeam) ? ControllingZoneColor : EnemyCapturedColor;
            }
            else
                return LockedColor;

        }

        void SetMaterialToColor(Ixtarex.Engine.Color color)
        {
            // Every material of every IMaterialProvider on this object gets its MainTint parameter
            // set to the same color.
            var materials = GameObject.AllComponents.OfType<IMaterialProvider>().SelectMany(x => x.Materials);
            foreach (var material in materials)
            {
                var parameter = material.GetParameter("MainTint");
                parameter.SetValue(color);
            }
        }

        /// <summary>
        /// Hooked to both the captured and the lock-change events of the zone, so either one spawns
        /// the configured effect on the floor and repaints.
        /// </summary>
        public void OnZoneCaptured(object sender, CaptureZoneComponent e)
        {
            if (!string.IsNullOrEmpty(ZoneCapturedVfxTemplate) && FloorGameObject != null)
            {
                var pulseGo = FloorGameObject.AddGameObjectFromFile(ZoneCapturedVfxTemplate);
                pulseGo.GetComponent<VfxAnimatorComponent>();
            }

            UpdateColor();
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Only the four color properties trigger a repaint; other property changes are ignored
            // here.
            if (propertyName == nameof(ControllingZoneColor) || propertyName == nameof(EnemyCapturedColor) || propertyName == nameof(LockedColor) || propertyName == nameof(UnlockedColor))
            {
                UpdateColor();
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // For example, with the default 10 seconds the first pulse fires on the first update
            // after the timer passes 10 seconds.
            if (pulseTimer.CurrentTime > FloorPulseInterval)
            {
                // The pulse is skipped while low-resolution assets are disabled, or when no
                // template or floor is set.
                if (!string.IsNullOrEmpty(PulseVfxTemplate) && FloorGameObject != null && !DisableOnLowResAssetComponent.DisableLowResAssets)
                {
                    // A previous pulse still playing is unhooked and destroyed first, so at most
                    // one pulse exists at a time.
                    if (pulseVfxAnimator != null)
                    {
                        pulseVfxAnimator.AnimationEndedEvent -= PulseVfxAnimator_AnimationEndedEvent;
                        pulseVfxAnimator.GameObject.Destroy();
                        pulseVfxAnimator = null;
                    }

                    var pulseGo = FloorGameObject.AddGameObjectFromFile(PulseVfxTemplate);
                    pulseVfxAnimator = pulseGo.GetComponent<VfxAnimatorComponent>();
                    pulseVfxAnimator.AnimationEndedEvent += PulseVfxAnimator_AnimationEndedEvent;

                    UpdateColor();
                }

                // The timer restarts even when no pulse was spawned, so the check runs once per
                // interval in every case.
                pulseTimer.StartTimer();
            }
        }

        /// <summary>
        /// When the pulse ends on its own, only the reference is dropped, so OnUpdate and OnStop
        /// will not try to destroy it again.
        /// </summary>
        private void PulseVfxAnimator_AnimationEndedEvent(object sender, EventArgs e)
        {
            pulseVfxAnimator.AnimationEndedEvent -= PulseVfxAnimator_AnimationEndedEvent;
            pulseVfxAnimator = null;
        }
    }
}
