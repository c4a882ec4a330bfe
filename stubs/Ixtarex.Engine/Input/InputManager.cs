// Stand-in for the Ixtarex engine's input manager (not the engine's source): the connected
// devices (a keyboard from the start), hot-plug events and the gamepad poll.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtarex.Engine.Input
{
    /// <summary>
    /// A game input that the bound devices fill; Commit closes one frame of input.
    /// </summary>
    public interface IBindableInput
    {
        void Commit();
    }

    /// <summary>
    /// A set of bindings from devices to a game input.
    /// </summary>
    public class GameInputPreset
    {
        private readonly List<KeyValuePair<IInputDevice, IBindableInput>> bindings = new List<KeyValuePair<IInputDevice, IBindableInput>>();

        public GameInputPreset(string name = null)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public IEnumerable<KeyValuePair<IInputDevice, IBindableInput>> Bindings { get { return bindings.ToList(); } }

        public void BindDevice(IInputDevice device, IBindableInput input)
        {
            bindings.Add(new KeyValuePair<IInputDevice, IBindableInput>(device, input));
        }

        public void UnbindAll()
        {
            bindings.Clear();
        }
    }

    public static class InputManager
    {
        private static readonly List<IInputDevice> connectedDevices = new List<IInputDevice>();

        public static GamepadSettings GamepadSettings { get; set; } = new GamepadSettings();

        public static event Action<IInputDevice> OnDeviceConnect;
        public static event Action<IInputDevice> OnDeviceDisconnect;

        public static IEnumerable<IInputDevice> ConnectedDevices
        {
            get { lock (connectedDevices) return connectedDevices.ToList(); }
        }

        /// <summary>The machine's keyboard, connected from the first check on.</summary>
        public static Keyboard Keyboard { get; } = new Keyboard();

        /// <summary>Makes sure the devices present are listed: the keyboard is always there.</summary>
        public static void CheckConnectedDevices()
        {
            lock (connectedDevices)
            {
                if (connectedDevices.Contains(Keyboard))
                    return;
            }
            Connect(Keyboard);
        }

        public static void Connect(IInputDevice device)
        {
            lock (connectedDevices)
                connectedDevices.Add(device);
            OnDeviceConnect?.Invoke(device);
        }

        public static void UpdateGamepadState()
        {
            GamepadEvents.Poll();
        }

        public static void MouseWheelEvent(int x, int y)
        {
            Log.Info("input: mouse wheel " + x + " " + y);
        }
    }
}
