using System;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// One step of a menu animation queue: the delegate that runs it, the parameters it reads, and
    /// the handler to call when the step has run (or, for fades, when the fade ends).
    /// </summary>
    public class MenuCameraAnimation
    {
        public MenuCameraAnimation(string name, Action<object, Time, Action> animationDelegate, object parameterDelegate, Action endOfAnimationHandler = null)
        {
            Name = name;
            AnimationDelegate = animationDelegate;
            ParameterDelegate = parameterDelegate;
            EndOfAnimationHandler = endOfAnimationHandler;
        }

        public string Name { get; private set; }

        /// <summary>Runs the step with its parameters, the delay it waited and its end handler.</summary>
        public Action<object, Time, Action> AnimationDelegate { get; private set; }

        public object ParameterDelegate { get; private set; }

        public Action EndOfAnimationHandler { get; private set; }
    }
}
