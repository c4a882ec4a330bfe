/*
 * Runs a character's main last-stand state. It may start only while the public IsActive flag is
 * set and the character is alive, and Update marks it done once either stops holding. Start sets
 * the last-standing animation flag, overrides the look elevation range and activates the legs
 * controller. On the master authority it also adds a rotate-speed multiplier. Stop reverses each
 * step.
 */
using Ixtarex.Engine;
using Ixtarex.Engine.Animation;

namespace Game.CharacterState
{
    internal class LastStand : CharacterPrimaryState
    {
        public bool IsActive = false;

        private readonly HealthComponent health;
        private readonly CharacterComponent character;
        private readonly CharacterAnimatorComponent animator;
        private readonly LastStandEnhancementComponent lastStand;
        /// <summary>
        /// While this state runs, this range replaces the character's usual vertical look range
        /// until Stop removes the override.
        /// </summary>
        private readonly Range<float> VerticalLookLimits = new Range<float>(-12f, 70f);

        /// <summary>
        /// Holds the entry added in Start so that Stop removes that same multiplier; it is set and
        /// used only where Authority.IsMaster holds.
        /// </summary>
        private MathCombo.Handle multiplierHandle;
        
        public LastStand(CharacterComponent character, LastStandEnhancementComponent lastStand)
        {
            this.character = character;
            this.lastStand = lastStand;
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
            character.SetLookElevationRangeOverride(VerticalLookLimits);
            animator.LegsController.Activate(Angle.FromDegrees(20), Angle.FromDegrees(20), Time.FromSeconds(.8f));

            if (Authority.IsMaster(character.World))
            {
                multiplierHandle = character.RotateSpeedMultiplier.Add(lastStand.LastStandRotateSpeedMultiplier);
            }
        }

        public override void Stop()
        {
            base.Stop();
            
            animator.Animation.IsLastStanding = false;
            character.RemoveLookElevationRangeOverride();
            animator.LegsController.Deactivate();

            if (Authority.IsMaster(character.World))
            {
                character.RotateSpeedMultiplier.Remove(multiplierHandle);
            }
        }

        public override void Update(Time dt)
        {
            IsDone = !IsActive || !health.Alive;
        }
    }
}
