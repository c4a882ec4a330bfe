using System.Collections.Generic;
using Ixtarex.Engine;
using Ixtarex.Engine.Input;

namespace Game
{
    /// <summary>
    /// The menu HUD's gamepad device. Each input source can be switched on or off; while
    /// <see cref="InputSource.Aiming"/> is on, the right stick aims (drags the shown model) instead
    /// of navigating the menu.
    /// </summary>
    public class HudGamepad : IInputDevice
    {
        public enum InputSource
        {
            Navigation,
            Aiming,
        }

        private readonly HashSet<InputSource> activeSources = new HashSet<InputSource> { InputSource.Navigation };

        public string Name { get { return "HudGamepad"; } }

        public void SetInputSource(InputSource source, bool active)
        {
            if (active ? activeSources.Add(source) : activeSources.Remove(source))
                Log.Info("input: " + Name + " " + source + (active ? " on" : " off"));
        }

        /// <summary>
        /// The drags reach the menu through the UI's native functions, so the device has nothing of
        /// its own to dispatch.
        /// </summary>
        public void Dispatch(Time dt)
        {
        }
    }
}
