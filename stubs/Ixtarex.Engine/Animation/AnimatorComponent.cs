// Stand-in for the Ixtarex engine's animator (not the engine's source): no animation plays. The
// animator keeps the variables the game sets (one log line each) and raises the animation events
// that RaiseAnimationEvent is given.
using System;
using System.Collections.Generic;

namespace Ixtarex.Engine
{
    public class AnimatorEventArgs : EventArgs
    {
        public AnimatorEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class AnimatorComponent : Component
    {
        private readonly List<string> names = new List<string>();
        private readonly List<object> values = new List<object>();

        public event EventHandler<AnimatorEventArgs> EventHandlers;

        public int GetVariableIndex(string name)
        {
            var index = names.IndexOf(name);
            if (index >= 0)
                return index;
            names.Add(name);
            values.Add(null);
            return names.Count - 1;
        }

        public object GetValue(int index)
        {
            return values[index];
        }

        public void SetBoolValue(int index, bool value)
        {
            SetValue(index, value);
        }

        public void SetFloatValue(int index, float value)
        {
            SetValue(index, value);
        }

        private void SetValue(int index, object value)
        {
            if (Equals(values[index], value))
                return;
            values[index] = value;
            Log.Info("animation: " + GameObject?.Name + " " + names[index] + "=" + value);
        }

        /// <summary>An event of the playing clip (e.g. "fire"), as the animation would raise it.</summary>
        public void RaiseAnimationEvent(string name)
        {
            EventHandlers?.Invoke(this, new AnimatorEventArgs(name));
        }
    }
}
