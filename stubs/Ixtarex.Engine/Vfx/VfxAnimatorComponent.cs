// Stand-in for the Ixtarex engine's VFX animator (not the engine's source): nothing is drawn. The
// effect plays from OnStart; TriggerEnd (or, for an effect with a Duration, the end of that
// Duration) plays its ending for EndDuration, then the effect ends:
// AnimationEndedEvent, and its object (or its parent) is destroyed, or disabled when it is kept.
// Each request writes one log line ("vfx: <object> ...").
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtarex.Engine
{
    public class VfxAnimatorComponent : Component
    {
        /// <summary>The playing time of the effect, in seconds.</summary>
        public class Playback
        {
            public float Time { get; set; }
        }

        /// <summary>
        /// Sets one parameter of the effect's materials whose name passes the filter.
        /// </summary>
        public class MaterialParameterSetter
        {
            public MaterialParameterSetter(string parameterName, Func<string, bool> materialFilter, Action<IMaterialParameter> setter)
            {
                ParameterName = parameterName;
                MaterialFilter = materialFilter;
                Setter = setter;
            }

            public string ParameterName { get; private set; }
            public Func<string, bool> MaterialFilter { get; private set; }
            public Action<IMaterialParameter> Setter { get; private set; }
        }

        private bool ending;
        private float endStart;
        private List<MeshComponent> meshes = new List<MeshComponent>();

        public Playback Animator { get; } = new Playback();
        public bool DestroyGOOnEnd { get; set; } = true;
        public bool DestroyParentOnEnd { get; set; }
        public bool SkipStart { get; set; }
        public Time EndDuration { get; set; }

        /// <summary>How long the effect plays before it ends by itself; zero: until TriggerEnd.</summary>
        public Time Duration { get; set; }

        public event Action<VfxAnimatorComponent> StoppedEvent;
        public event EventHandler AnimationEndedEvent;

        /// <summary>Rewinds the effect so that it plays again from its start.</summary>
        public void Initialize()
        {
            Animator.Time = 0f;
            ending = false;
        }

        public void TriggerEnd()
        {
            if (ending)
                return;
            ending = true;
            endStart = Animator.Time;
            Ixtarex.Log.Info("vfx: " + GameObject?.Name + " end");
        }

        public void ApplyToMeshes(IEnumerable<MeshComponent> meshes)
        {
            this.meshes = meshes.ToList();
            Ixtarex.Log.Info("vfx: " + GameObject?.Name + " on " + string.Join(", ", this.meshes.Select(x => x.GameObject.Name)));
        }

        public void ApplyParameters(IEnumerable<MaterialParameterSetter> setters)
        {
            var materials = GameObject.AllComponents.OfType<IMaterialProvider>().SelectMany(x => x.Materials).ToList();
            foreach (var setter in setters)
            {
                foreach (var material in materials.Where(x => setter.MaterialFilter(x.Name)))
                    setter.Setter(material.GetParameter(setter.ParameterName));
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            Ixtarex.Log.Info("vfx: " + GameObject.Name + (SkipStart ? " (no start)" : ""));
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            Animator.Time += World.DeltaTime.Seconds;
            if (!ending && Duration > Time.Zero && Animator.Time >= Duration.Seconds)
                TriggerEnd();
            if (!ending || Animator.Time - endStart < EndDuration.Seconds)
                return;
            ending = false;
            AnimationEndedEvent?.Invoke(this, EventArgs.Empty);
            if (DestroyParentOnEnd && GameObject.Parent != null)
                GameObject.Parent.Destroy();
            else if (DestroyGOOnEnd)
                GameObject.Destroy();
            else
                GameObject.Enabled = false;
        }

        public override void OnStop()
        {
            base.OnStop();
            if (meshes.Count > 0)
            {
                Ixtarex.Log.Info("vfx: " + GameObject.Name + " off " + string.Join(", ", meshes.Select(x => x.GameObject.Name)));
                meshes.Clear();
            }
            StoppedEvent?.Invoke(this);
        }
    }
}
