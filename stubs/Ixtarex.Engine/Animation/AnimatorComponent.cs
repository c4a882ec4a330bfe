// Stand-in for the Ixtarex engine's animator (not the engine's source): no pose is computed. The
// animator keeps the variables the game sets (one log line each); a bool variable that turns on
// plays its clip, whose events are raised at their time in the clip, as the animation asset would.
using System;
using System.Collections.Generic;
using System.Linq;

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
        private readonly List<Tuple<string, string, Time>> dueEvents = new List<Tuple<string, string, Time>>();

        /// <summary>
        /// The clips of the animation asset, by the bool variable that plays each: the events the
        /// clip carries and their time in it.
        /// </summary>
        public Dictionary<string, List<KeyValuePair<string, Time>>> Clips { get; } = new Dictionary<string, List<KeyValuePair<string, Time>>>();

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
            // The clip stops with its variable, before the events still to come.
            dueEvents.RemoveAll(x => x.Item1 == names[index]);
            List<KeyValuePair<string, Time>> clip;
            if (Equals(value, true) && Clips.TryGetValue(names[index], out clip))
                dueEvents.AddRange(clip.Select(x => Tuple.Create(names[index], x.Key, World.TotalTime + x.Value)));
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            foreach (var due in dueEvents.Where(x => x.Item3 <= World.TotalTime).ToList())
            {
                dueEvents.Remove(due);
                EventHandlers?.Invoke(this, new AnimatorEventArgs(due.Item2));
            }
        }
    }
}
