using System;

using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
    [Component("Game Specific/Character/Enhancements/Hunter/Trace VFX"), KeepInHeadlessMode(false)]
    public class HunterTraceComponent : Component
    {
        /// <summary>
        /// Overwritten with the enhancement's value by HunterTracedEnemy when the trace is created.
        /// </summary>
        public Time TracesVisibilityDuration { get; set; } = Time.FromSeconds(4);
        public event Action<HunterTraceComponent> HunterTraceDestroyedEvent;
        private SceneTimer timer;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Lets the owning HunterTracedEnemy drop this trace from its list.
            HunterTraceDestroyedEvent?.Invoke(this);
        }

        public override void OnStart()
        {
            base.OnStart();
            // Visibility time counts from OnStart.
            timer = new SceneTimer(World);
            timer.StartTimer();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // The timer is used to start the fade-out effect of the trace
            if (timer.CurrentTime >= TracesVisibilityDuration)
            {
                FadeOutEffect();
            }
        }

        // This function is used to start the fade-out effect of the trace visibility
        public void FadeOutEffect()
        {
            // Requires a VfxAnimatorComponent on the trace object.
            GetComponent<VfxAnimatorComponent>().TriggerEnd();
        }
    }
}
