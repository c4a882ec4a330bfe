/*
 * Leaves a trail of footprint objects behind the character it is attached to. After Initialize,
 * the first update drops a trace at once, and later updates drop another each time the object has
 * moved DistanceBetweenSteps from the last one. Each trace is built from the hunter's
 * TraceTemplate, is given the hunter's visibility time, and takes itself off the list when
 * destroyed.
 */
using System.Collections.Generic;

using Ixtarex.Engine;

namespace Game
{
    [Component("Game Specific/Character/Enhancements/Hunter/Hunter Traced Enemy"), KeepInHeadlessMode(false)]
    class HunterTracedEnemy : Component
    {
        public enum HunterTraceState
        {
            WaitingForFirstTrace,
            ShowingTraces
        }

        private SceneTimer timer;
        public HunterEnhancementComponent HunterEnhancement { get; private set; }
        private List<HunterTraceComponent> traces = new List<HunterTraceComponent>();
        private HunterTraceState State;
        /// <summary>
        /// Flips on each trace so successive footprints alternate between the two mirrorings.
        /// </summary>
        private bool leftFoot = true;
        private Vector3 lastFootstepPosition;

        /// <summary>
        /// Must run before the first update, which reads HunterEnhancement for distances and the
        /// template.
        /// </summary>
        public void Initialize(HunterEnhancementComponent enhancement)
        {
            HunterEnhancement = enhancement;
            State = HunterTraceState.WaitingForFirstTrace;
            timer = new SceneTimer(World);
            timer.StartTimer();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            switch (State)
            {
                case HunterTraceState.WaitingForFirstTrace:
                    AddNewTrace();
                    State = HunterTraceState.ShowingTraces;
                    break;
                case HunterTraceState.ShowingTraces:
                    // Straight-line distance from the last footprint; with DistanceBetweenSteps 1
                    // and 0.4 moved per update, a trace is dropped on the third update, at 1.2.
                    var distance = Vector3.Distance(GameObject.WorldPosition, lastFootstepPosition);
                    if(distance >= HunterEnhancement.DistanceBetweenSteps)
                    {
                        AddNewTrace();
                    }
                    break;
            }
        }

        private void AddNewTrace()
        {
            var traceObject = GameUtil.GetAbilitiesVfxObject(World).AddGameObject(Ixtarex.Templates.TObject.FromFile(HunterEnhancement.TraceTemplate), createOptions: CreateOptions.DontCachePath);
            traceObject.WorldPosition = GameObject.WorldPosition;
            traceObject.WorldRotation = GameObject.WorldRotation;

            var scale = traceObject.LocalScale;
            lastFootstepPosition = traceObject.WorldPosition;
            // Z is negated on every trace and X only on every second one: the first trace gets Z
            // flipped, the second Z and X, the third Z again.
            scale.Z *= -1;
            if (!leftFoot)
                scale.X *= -1;
            traceObject.LocalScale = scale;
            leftFoot = !leftFoot;

            HunterTraceComponent tempTrace = traceObject.GetComponent<HunterTraceComponent>();
            tempTrace.TracesVisibilityDuration = HunterEnhancement.TracesVisibilityDuration;
            tempTrace.HunterTraceDestroyedEvent += OnTraceDestroyed;
            traces.Add(tempTrace);
        }
        public void RemoveTraces()
        {
            // Over a copy: each destroyed trace removes itself from traces.
            foreach(var trace in traces.ToArray())
            {
                trace.GameObject.Destroy();
            }
        }
        private void OnTraceDestroyed(HunterTraceComponent trace)
        {
            traces.Remove(trace);
        }
    }
}
