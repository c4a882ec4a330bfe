/*
 * Plays audio for last-stand events. While the state is Falling or LastStand, it keeps an audio
 * group snapshot pushed and a looping emitter alive, and removes both when the state leaves those
 * values. It also plays one-shot sounds on revive and death. The isActive flag pairs each snapshot
 * push with one pop across repeated state changes.
 */
using Ixtarex.Engine;
using Ixtarex.Util;
using Ixtarex.Templates;
using Ixtarex.Aspects;

namespace Game
{
    /// <summary>
    /// Plays sounds when the player starts last stand, is revived, or dies
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/Character/Enhancements/Last Stand Sound", false)]
    public class LastStandSoundComponent : Component
    {
        [TemplateIgnore(true)]
        public bool IsFirstPerson;

        [Sound]
        public string LastStandLoop { get; set; }
        [Sound]
        public string ReviveFirstPerson { get; set; }
        [Sound]
        public string ReviveThirdPerson { get; set; }
        [Sound]
        public string Death { get; set; }
        public string LastStandAudioGroupSnapshot { get; set; }

        private bool isActive;
        private LastStandEnhancementComponent lastStand;
        private SoundEmitter lastStandLoop;

        protected override void OnCreate()
        {
            base.OnCreate();

            lastStand = GetComponent<LastStandEnhancementComponent>();
            // Handlers are attached at creation, so this expects a LastStandEnhancementComponent
            // on the same object.
            lastStand.LastStandChangedEvent += OnLastStandChanged;
            lastStand.ReviveEvent += OnRevive;
            lastStand.DeathEvent += OnDeath;
        }

        private void OnLastStandChanged()
        {
            var state = lastStand.State;
            bool showEffect = state == LastStandEnhancementComponent.LastStandState.Falling
                || state == LastStandEnhancementComponent.LastStandState.LastStand;
            // The loop starts only on a transition into an effect state, so a change from Falling
            // to LastStand keeps the existing emitter.
            if (showEffect && !isActive)
            {
                VoxManager.PushGroupSnapshot(LastStandAudioGroupSnapshot);
                lastStandLoop = World.Audio.CreateEmitter(LastStandLoop, GameObject.WorldPosition);
                lastStandLoop.PlayVXN("introLoop");
            }
            else if (!showEffect && isActive && lastStandLoop != null)
            {
                VoxManager.PopGroupSnapshot(LastStandAudioGroupSnapshot);
                lastStandLoop.Stop();
                lastStandLoop.Dispose();
                lastStandLoop = null;
            }

            // This is stored after either branch so that the next change is compared with the
            // current state.
            isActive = showEffect;
        }

        private void OnRevive()
        {
            // IsFirstPerson is not set in this class, and it chooses which of the two revive
            // sounds plays.
            World.Audio.PlaySound(IsFirstPerson ? ReviveFirstPerson : ReviveThirdPerson, GameObject.WorldPosition);
        }

        private void OnDeath()
        {
            World.Audio.PlaySound(Death, GameObject.WorldPosition);
        }
    }
}
