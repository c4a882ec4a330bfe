using System;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Base of the menu's VFX helpers: creates one effect at a time from a template, as a child of
    /// its object, tinted with a colour, and fades it out.
    /// </summary>
    [KeepInHeadlessMode(false)]
    public abstract class AssetsVfxHelperComponent : Component
    {
        [Field]
        public float FadeOutDuration { get; set; } = 0.5f;

        /// <summary>The effect the last <see cref="Initialize"/> created, until it has faded out.</summary>
        protected GameObject Effect { get; private set; }

        /// <summary>Replaces the current effect by a new one from template, tinted with color.</summary>
        public void Initialize(string template, Color32 color)
        {
            Effect?.Destroy();
            Effect = GameObject.AddGameObjectFromFile(template);
            foreach (var material in Effect.AllComponents.OfType<IMaterialProvider>().SelectMany(x => x.Materials))
                material.GetParameter("MainTint").SetValue(color);
        }

        /// <summary>Fades the current effect out, destroys it, then calls onFaded.</summary>
        public void FadeOutEffect(Action onFaded = null)
        {
            var effect = Effect;
            if (effect == null)
            {
                onFaded?.Invoke();
                return;
            }
            Effect = null;
            var fade = effect.GetComponent<FadeComponent>() ?? (FadeComponent)effect.AddComponent(new FadeComponent());
            fade.FadeEndedEvent += () =>
            {
                effect.Destroy();
                onFaded?.Invoke();
            };
            fade.FadeTo(0f, FadeOutDuration);
        }
    }
}
