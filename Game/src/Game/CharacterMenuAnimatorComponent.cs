using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Animates a merc model shown in the menu through the animator of its model.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/MetaGame/Character Menu Animator", false)]
    public class CharacterMenuAnimatorComponent : Component
    {
        /// <summary>The merc cheers (e.g. after a lottery beauty shot).</summary>
        public void AnimateCharacterCheer()
        {
            var animator = GameObject.GetComponent<AnimatorComponent>();
            animator?.SetBoolValue(animator.GetVariableIndex("isCheering"), true);
        }
    }
}
