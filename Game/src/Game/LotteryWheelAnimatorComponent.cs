using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Drives the lottery printing wheel's animator: the intro (zoom to the wheel), a print with
    /// its beauty shot and outro, a cancelled print, and the outro. Each clip is scaled so that it
    /// lasts the duration asked for.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/MetaGame/Lottery Wheel Animator", false)]
    public class LotteryWheelAnimatorComponent : Component
    {
        private AnimatorComponent Animator { get { return GameObject.GetComponent<AnimatorComponent>(); } }

        public void AnimateIntro(float duration)
        {
            Play("isIntro", "introDuration", duration);
        }

        /// <summary>
        /// Prints a modelType reward (Weapon, MercSkin, MercUnlock…): the beauty shot lasts
        /// duration, its outro outroDuration; modelDictionary names the merc's own clips, if any.
        /// </summary>
        public void AnimatePrint(float duration, float outroDuration, string modelType, string modelDictionary)
        {
            var animator = Animator;
            if (animator == null)
                return;
            animator.SetBoolValue(animator.GetVariableIndex("print" + modelType), true);
            if (!string.IsNullOrEmpty(modelDictionary))
                animator.SetBoolValue(animator.GetVariableIndex(modelDictionary), true);
            animator.SetFloatValue(animator.GetVariableIndex("printOutroDuration"), outroDuration);
            Play("isPrinting", "printDuration", duration);
        }

        public void AnimateCancelPrint()
        {
            var animator = Animator;
            animator?.SetBoolValue(animator.GetVariableIndex("isPrinting"), false);
        }

        public void AnimateOutro(float duration)
        {
            Play("isOutro", "outroDuration", duration);
        }

        private void Play(string flag, string durationVariable, float duration)
        {
            var animator = Animator;
            if (animator == null)
                return;
            animator.SetFloatValue(animator.GetVariableIndex(durationVariable), duration);
            animator.SetBoolValue(animator.GetVariableIndex(flag), true);
        }
    }
}
