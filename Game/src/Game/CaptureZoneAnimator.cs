/*
 * Tints a capture terminal's aura and plays its activation animation when its zone is captured.
 * OnStart must run first: it sets the inactive phase, looks up the animator child, the capture
 * zone on the same object and the level's multiplayer component, and subscribes to the capture
 * event, which OnStop removes. Each capture recolours the aura, and the first capture also starts
 * the activation clip. After that, OnUpdate moves to the active idle clip near the clip's end. No
 * code moves the phase back to inactive.
 */
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Aspects;
using Game.TeamGame;

namespace Game
{ 
    [Component("Game Specific/Multiplayer/ZoneControl/CaptureZoneAnimator", false)]
    internal partial class CaptureZoneAnimator : Component
    {
        /// <summary>
        /// Phase member names are also animation clip names, because ToString() of a phase is
        /// passed to GetClipIndex. Renaming a member changes which clip is looked up.
        /// </summary>
        enum Phase
        {
            terminal_idle_inactive = 0,
            terminal_idle_inactive_to_idle_active = 1,
            terminal_idle_active = 2,
       
        }
        /// <summary>
        /// Used when the local player's team controls the zone. RedColor is used for any other
        /// assigned team, and NeutralColor when no team is assigned.
        /// </summary>
        public Ixtarex.Engine.Color BlueColor
        {
            get;
            set;
        } = new Color(0, 3f, 7f, 2.0f);
        public Ixtarex.Engine.Color RedColor
        {
            get;
            set;
        } = new Color(7f, 1.667f, 0, 2.0f);
        public Ixtarex.Engine.Color NeutralColor
        {
            get;
            set;
        } = new Color(3, 3f, 3, 1.5f);

        public override void OnStart()
        {
            currentPhase = Phase.terminal_idle_inactive;
            // Get the embedded animator component of the given model.
            this.embeddedAnimatorComponent = this.GameObject.GetChildByName("terminal_activation", false)
                .GetComponent<EmbeddedAnimatorComponent>();

            // Get all the components this component interacts with.
            this.captureZone = GetComponent<ZoneControlCaptureZoneComponent>();
            this.captureZone.ZoneCapturedEvent += OnZoneCaptured;
            this.multiplayer = World.LevelComponents.GetComponent<MultiplayerComponent>();
        }

        public override void OnStop()
        {
            this.captureZone.ZoneCapturedEvent -= OnZoneCaptured;
        }

        public void OnZoneCaptured(object sender, CaptureZoneComponent e)
        {
            
            UpdateAuraColor();
            // Only the first capture starts the activation clip. Later captures only recolour the
            // aura, because the phase has already moved on.
            if(currentPhase == Phase.terminal_idle_inactive)
            {
                currentPhase = Phase.terminal_idle_inactive_to_idle_active;
                // Start the activation animation.
                if (this.embeddedAnimatorComponent != null)
                {
                    embeddedAnimatorComponent.CurrentClip = embeddedAnimatorComponent
                        .GetClipIndex(Phase.terminal_idle_inactive_to_idle_active.ToString());
                }
            }
        }
        public override void OnUpdate()
        {
            
            if (currentPhase == Phase.terminal_idle_inactive_to_idle_active)
            {
                
                if (this.embeddedAnimatorComponent != null)
                {
 
                    // Switches once the remaining clip time is no more than this frame's delta.
                    // For example, a 1000 ms clip at 990 ms with a 16 ms frame leaves 10 ms, so
                    // the idle clip starts on this frame.
                    if (embeddedAnimatorComponent.CurrentClipLength - embeddedAnimatorComponent.TimeMS <= World.DeltaTime.Milliseconds)
                    {
                        currentPhase = Phase.terminal_idle_active;
                        // Start the active idle animation.
                        embeddedAnimatorComponent.CurrentClip = embeddedAnimatorComponent
                            .GetClipIndex(Phase.terminal_idle_active.ToString());
                    }
                }
            }
            
        }

        public void UpdateAuraColor()
        {
            // Without a local player there is no team to compare against, so the aura keeps its
            // current tint.
            if(multiplayer.MyPlayer!=null)
            {
                Team team = TeamHelper.GetPlayerTeam(multiplayer.MyPlayer);
                 
                // Collects the materials of every material provider on the aura child. Each
                // material's MainTint parameter is set to the same colour.
                IEnumerable<Material> mats = this.GameObject.GetChildByName("terminal01_baseaura", false).AllComponents.OfType<IMaterialProvider>().SelectMany(x => x.Materials);
                foreach(Material mat in mats)
                {
                    IMaterialParameter param = mat.GetParameter("MainTint");
                    if (captureZone.ControllingTeam == Team.TeamUnassigned)
                    {
                        param.SetValue(NeutralColor);
                    }
                    else if (captureZone.ControllingTeam == team)
                    {
                        param.SetValue(BlueColor);
                        
                    }
                    else
                    {
                        param.SetValue(RedColor);
                    }
                }
            }
        }
    }
}
