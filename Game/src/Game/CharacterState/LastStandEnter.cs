/*
 * Lead-in to last stand: it may start while IsActive is set and the character is alive. Start sets
 * the last-standing animation flag and unzooms the character. Update reports it done once the flag
 * is cleared or the character dies. Stop clears the animation flag.
 */
using Ixtarex.Engine;
using Ixtarex.Engine.Animation;

namespace Game.CharacterState
{
    internal class LastStandEnter : CharacterPrimaryState
    {
        private readonly HealthComponent health;
        private readonly CharacterComponent character;
        private readonly CharacterAnimatorComponent animator;

        public bool IsActive = false;
        
        public LastStandEnter(CharacterComponent character)
        {
            this.character = character;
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

            animator.Animation.IsLastStanding = true;
            // Nothing in Stop re-zooms, so the character stays unzoomed after this state ends.
            character.Unzoom();
        }

        public override void Stop()
        {
            base.Stop();

            animator.Animation.IsLastStanding = false;
        }

        public override void Update(Time dt)
        {
            IsDone = !IsActive || !health.Alive;
        }
    }
}
