// Stand-in for the Ixtarex engine's embedded animator (not the engine's source): plays the clips
// baked into a model. No pose is computed; the clip's time advances each frame by the time scale
// (backwards for a negative scale), and each clip change writes one log line.
using System.Collections.Generic;

namespace Ixtarex.Engine
{
    public class EmbeddedAnimatorComponent : Component
    {
        private int currentClip;

        /// <summary>The model's clips: name and length in milliseconds.</summary>
        public List<KeyValuePair<string, float>> Clips { get; } = new List<KeyValuePair<string, float>>();

        public int CurrentClip
        {
            get { return currentClip; }
            set
            {
                currentClip = value;
                Time = 0f;
                Log.Info("animation: " + GameObject?.Name + " clip " + (value >= 0 && value < Clips.Count ? Clips[value].Key : value.ToString()));
            }
        }

        public float CurrentClipLength { get { return currentClip >= 0 && currentClip < Clips.Count ? Clips[currentClip].Value : 0f; } }

        /// <summary>The play position in the clip, from 0 (start) to 1 (end).</summary>
        public float Time { get; set; }
        public float TimeMS { get { return Time * CurrentClipLength; } }
        public float TimeScale { get; set; } = 1f;
        public bool Loop { get; set; }

        public int GetClipIndex(string name)
        {
            return Clips.FindIndex(x => x.Key == name);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (CurrentClipLength <= 0f)
                return;
            var time = Time + World.DeltaTime.Milliseconds * TimeScale / CurrentClipLength;
            Time = Loop ? time - (float)System.Math.Floor(time) : GameMath.Clamp01(time);
        }
    }
}
