/*
 * Reviving state within last stand: it may start while IsActive is set and the character is alive.
 * It sets IsLastStandReviving on the animation while it runs and clears it in Stop. Update ends it
 * once IsActive is cleared or the character dies.
 */
using Ixtarex.Engine;

namespace Game.CharacterState
{
    internal class LastStandReviving : CharacterPrimaryState
    {
        public bool IsActive = false;

        private readonly HealthComponent health;
        private readonly CharacterAnimatorComponent animator;

        public LastStandReviving(CharacterComponent character)
        {
            health = character.GetComponent<HealthComponent>();
            animator = character.GetComponent<CharacterAnimatorComponent>();
        }

        public override bool ShouldStart()
        {
            return IsActive && health.Alive;
        }

        public override void Start()
        {
            base.Start();
            
            animator.Animation.IsLastStandReviving = true;
        }

        public override void Stop()
        {
            base.Stop();

            animator.Animation.IsLastStandReviving = false;
        }

        public override void Update(Time dt)
        {
            IsDone = !IsActive || !health.Alive;
        }
    }
}
