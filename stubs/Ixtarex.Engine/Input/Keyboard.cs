// Stand-in for the Ixtarex engine's input devices (not the engine's source): a keyboard whose keys
// the start presses and releases from typed lines; changes reach listeners on the next Dispatch.
using System;
using System.Collections.Generic;

namespace Ixtarex.Engine.Input
{
    /// <summary>
    /// A device that delivers its queued input changes when dispatched, once a frame.
    /// </summary>
    public interface IInputDevice
    {
        string Name { get; }
        void Dispatch(Time dt);
    }

    public class Keyboard : IInputDevice
    {
        public enum Key
        {
            A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
            D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
            Space, Enter, Escape, Tab, Backspace, Delete,
            Left, Right, Up, Down,
            LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
            F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        }

        private readonly bool[] down = new bool[Enum.GetValues(typeof(Key)).Length];
        private readonly Queue<KeyValuePair<Key, bool>> pending = new Queue<KeyValuePair<Key, bool>>();

        public string Name { get { return "Keyboard"; } }

        /// <summary>Raised on Dispatch for each key that went down (true) or up (false).</summary>
        public event Action<Key, bool> KeyChangedEvent;

        public bool IsKeyDown(Key key)
        {
            return down[(int)key];
        }

        /// <summary>Presses or releases a key; listeners hear it on the next Dispatch.</summary>
        public void SetKey(Key key, bool pressed)
        {
            lock (pending)
                pending.Enqueue(new KeyValuePair<Key, bool>(key, pressed));
        }

        public void Dispatch(Time dt)
        {
            while (true)
            {
                KeyValuePair<Key, bool> change;
                lock (pending)
                {
                    if (pending.Count == 0)
                        return;
                    change = pending.Dequeue();
                }
                if (down[(int)change.Key] == change.Value)
                    continue;
                down[(int)change.Key] = change.Value;
                Log.Info("input: key " + change.Key + (change.Value ? " down" : " up"));
                KeyChangedEvent?.Invoke(change.Key, change.Value);
            }
        }
    }
}
