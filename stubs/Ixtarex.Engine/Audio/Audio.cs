// Stand-in for the Ixtarex engine's audio (not the engine's source): nothing is heard; each
// request writes one log line ("sound: <name>"), so a run shows what the game asked for.
using System;

namespace Ixtarex.Engine
{
    public class Audio
    {
        public void PlaySound(GameObject source, string sound)
        {
            Log.Info("sound: " + sound + " on " + source?.Name);
        }

        public void PlaySound(GameObject source, string sound, Vector3 position)
        {
            Log.Info("sound: " + sound + " at " + position);
        }

        public void PlaySound(string sound, Vector3 position)
        {
            Log.Info("sound: " + sound + " at " + position);
        }

        public SoundEmitter CreateEmitter(GameObject source, string sound, Vector3 position)
        {
            return new SoundEmitter(sound);
        }

        public SoundEmitter CreateEmitter(string sound, Vector3 position)
        {
            return new SoundEmitter(sound);
        }
    }

    /// <summary>A sound that keeps playing until stopped; each request writes one log line.</summary>
    public class SoundEmitter : IDisposable
    {
        private readonly string sound;

        public SoundEmitter(string sound)
        {
            this.sound = sound;
        }

        public void PlayVXN(string cue)
        {
            Log.Info("sound: " + sound + " " + cue);
        }

        public void Stop()
        {
            Log.Info("sound stop: " + sound);
        }

        public void Dispose()
        {
        }
    }

    public partial class World
    {
        private Audio audio;

        public Audio Audio { get { return audio ?? (audio = new Audio()); } }
    }
}
