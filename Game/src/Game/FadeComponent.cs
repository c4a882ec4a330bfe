using System;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Fades the opacity of every material of its object and children: a timed fade to a value,
    /// a reset to full opacity, a pulse (smooth in and out) and a blink (on and off). The end of a
    /// fade raises <see cref="FadeEndedEvent"/> on the next frame; the end or stop of a pulse or
    /// blink raises <see cref="PulseBlinkEndedEvent"/>.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/UI/Fade", false)]
    public class FadeComponent : Component
    {
        private enum Mode { None, Fade, Pulse, Blink }

        [Field]
        public float DefaultResetDuration { get; set; } = 0.5f;

        public float Opacity { get; private set; } = 1f;

        public event Action FadeEndedEvent;
        public event Action PulseBlinkEndedEvent;

        private Mode mode = Mode.None;
        private float from, to, duration, elapsed;
        private float speed, offDuration;

        /// <summary>Fades from the current opacity to opacity over duration seconds (at once for 0).</summary>
        public void FadeTo(float opacity, float duration)
        {
            mode = Mode.Fade;
            from = Opacity;
            to = opacity;
            this.duration = duration;
            elapsed = 0f;
            Advance(0f);
        }

        /// <summary>Fades back to full opacity over duration seconds.</summary>
        public void ResetFade(float duration)
        {
            FadeTo(1f, duration);
        }

        public void ResetFade()
        {
            ResetFade(DefaultResetDuration);
        }

        /// <summary>Pulses speed times a second for duration seconds (-1: until stopped).</summary>
        public void Pulse(float speed, float duration)
        {
            StartPulseBlink(Mode.Pulse, speed, duration, 0f);
        }

        public void StopPulse()
        {
            StopPulseBlink(Mode.Pulse);
        }

        /// <summary>Shows for 1/speed seconds, hides for offDuration, for duration seconds (-1: until stopped).</summary>
        public void Blink(float speed, float duration, float offDuration)
        {
            StartPulseBlink(Mode.Blink, speed, duration, offDuration);
        }

        public void StopBlink()
        {
            StopPulseBlink(Mode.Blink);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (mode != Mode.None)
                Advance(World.DeltaTime.Seconds);
        }

        private void StartPulseBlink(Mode mode, float speed, float duration, float offDuration)
        {
            this.mode = mode;
            this.speed = speed;
            this.duration = duration;
            this.offDuration = offDuration;
            elapsed = 0f;
            Advance(0f);
        }

        private void StopPulseBlink(Mode mode)
        {
            if (this.mode != mode)
                return;
            this.mode = Mode.None;
            SetOpacity(1f);
            PulseBlinkEndedEvent?.Invoke();
        }

        private void Advance(float dt)
        {
            elapsed += dt;
            switch (mode)
            {
                case Mode.Fade:
                    var progress = duration > 0f ? GameMath.Clamp01(elapsed / duration) : 1f;
                    SetOpacity(GameMath.Lerp(from, to, progress));
                    // The end is raised from a frame, so a handler added just after FadeTo hears it.
                    if (progress >= 1f && dt > 0f)
                    {
                        mode = Mode.None;
                        FadeEndedEvent?.Invoke();
                    }
                    break;
                case Mode.Pulse:
                case Mode.Blink:
                    if (duration >= 0f && elapsed >= duration)
                    {
                        StopPulseBlink(mode);
                        break;
                    }
                    var on = speed > 0f ? 1f / speed : 0f;
                    if (mode == Mode.Pulse)
                        SetOpacity(0.5f + 0.5f * GameMath.Cos(elapsed * speed * GameMath.Tau));
                    else
                        SetOpacity(elapsed % (on + offDuration) < on ? 1f : 0f);
                    break;
            }
        }

        private void SetOpacity(float opacity)
        {
            Opacity = opacity;
            foreach (var material in GameObject.AllComponents.OfType<IMaterialProvider>().SelectMany(x => x.Materials))
                material.GetParameter("Opacity").SetValue(opacity);
        }
    }
}
