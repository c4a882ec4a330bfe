/*
 * Tracks keyboard and gamepad key state and routes connected input devices to registered bindable
 * inputs. Keyboard changes arrive through OnKeyChanged, which updates the held state, sets the
 * pressed and released flags, and raises KeyPressedEvent and KeyReleasedEvent. Those two events
 * also drive every KeyCombo, and the changed key is queued so the flags can be cleared at the
 * start of the next OnUpdate. Each update clears those flags, refreshes the gamepad state,
 * dispatches every device, commits every input and then polls the gamepad buttons. Connecting or
 * disconnecting a device unbinds all registered inputs, changes the device list and binds them all
 * again. Numeric tokens give read and write access to fields through IFastAccess.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Ixtarex.Aspects;
using Ixtarex.Collections;
using Ixtarex.Engine;
using Ixtarex.Engine.Input;
using Ixtarex.Logs;
using Ixtarex.Math;
using Ixtarex.OnlinePlatform;
using Ixtarex.Sequences;
using Ixtarex.Templates;
using Ixtarex.Util;
using Newtonsoft.Json;

namespace Ixtarex.Engine
{
    [Component("Input/Game Input Manager", true)]
    public class GameInputManagerComponent : Component, IFastAccess
    {
        /// <summary>
        /// Holds one KeyState for each Keyboard.Key, indexed by the key cast to int. The keyboard
        /// setter also casts indices back to keys, so this relies on key values running without
        /// gaps from zero.
        /// </summary>
        private readonly KeyState[] keyboardKeyStates =
            new KeyState[Enum.GetValues(typeof (Keyboard.Key)).Length];

        /// <summary>
        /// Holds only the keys whose pressed or released flag was set since the last clear, so
        /// clearing never has to scan the whole array.
        /// </summary>
        private Queue<Keyboard.Key> keysWithTransitionalState = new Queue<Keyboard.Key>();
        /// <summary>
        /// Holds combos that have at least one listener. GetComboOrCreate adds them and
        /// ReleaseComboIfUnused removes them.
        /// </summary>
        private List<KeyCombo> keyCombos = new List<KeyCombo>();
        private Keyboard _keyboard;

        /// <summary>
        /// Maps field keys to tokens; ResolveFastToken fills it on its first call.
        /// </summary>
        private static Dictionary<FastTokenKey, int> __FastAccessMap;

        /// <summary>
        /// Swapping keyboards unsubscribes the old one, subscribes the new one and resyncs every
        /// held state from the new device.
        /// </summary>
        private Keyboard keyboard
        {
            get { return _keyboard; }
            set
            {
                if (_keyboard != null)
                {
                    // Clearing the keyboard sets every key to not held, which raises ReleaseEvent
                    // for each key that was held.
                    if (value == null)
                    {
                        for (var i = 0; i < keyboardKeyStates.Length; i++)
                        {
                            keyboardKeyStates[i].IsPressed = false;
                        }
                    }
                    // release the current keyboard
                    _keyboard.KeyChangedEvent -= OnKeyChanged;
                }

                _keyboard = value;
                if (_keyboard != null)
                {
                    // capture the theoretically new keyboard
                    _keyboard.KeyChangedEvent += OnKeyChanged;
                    {
                        // evaluate the initial state
                        for (var i = 0; i < keyboardKeyStates.Length; i++)
                        {
                            // Assigning through the IsPressed setter raises PressEvent for every
                            // key the new device reports down, even one already held. It raises
                            // ReleaseEvent for a held key that is now up. The pressed and released
                            // flags are left alone, so GetKeyDown and GetKeyUp do not report this
                            // resync.
                            keyboardKeyStates[i].IsPressed = _keyboard.IsKeyDown((Keyboard.Key) i);
                        }
                    }
                }
            }
        }

        public event Action<Keyboard.Key> KeyPressedEvent;
        public event Action<Keyboard.Key> KeyReleasedEvent;

        /// <summary>
        /// A report that matches the stored state is ignored, so each real transition fires
        /// listeners exactly once. The per-key listeners fire first, through the IsPressed setter,
        /// and the global events, which feed the combos, fire after the flag is set.
        /// </summary>
        private void OnKeyChanged(Keyboard.Key key, bool pressed)
        {
            if (keyboardKeyStates[(int) key].IsPressed != pressed)
            {
                keyboardKeyStates[(int) key].IsPressed = pressed;

                if (pressed)
                {
                    keyboardKeyStates[(int) key].WasPressed = true;
                    KeyPressedEvent?.Invoke(key);
                }
                else
                {
                    keyboardKeyStates[(int) key].WasReleased = true;
                    KeyReleasedEvent?.Invoke(key);
                }

                // A key pressed and released between two clears is queued twice, with both flags
                // true. Clearing is repeatable, so the duplicate entry does no harm.
                keysWithTransitionalState.Enqueue(key);
            }
        }

        /// <summary>
        /// A flag set by any event stays readable until the next call to this method, which
        /// OnUpdate makes first.
        /// </summary>
        private void ClearKeyTransitionalStates()
        {
            while (keysWithTransitionalState.Count > 0)
            {
                var key = keysWithTransitionalState.Dequeue();
                keyboardKeyStates[(int) key].WasPressed = false;
                keyboardKeyStates[(int) key].WasReleased = false;
            }
        }

        public bool GetKey(Keyboard.Key key)
        {
            return keyboardKeyStates[(int) key].IsPressed;
        }

        /// <summary>
        /// GetKeyDown and GetKeyUp report a transition since the last clear, while GetKey reports
        /// whether the key is held now.
        /// </summary>
        public bool GetKeyDown(Keyboard.Key key)
        {
            return keyboardKeyStates[(int) key].WasPressed;
        }

        public bool GetKeyUp(Keyboard.Key key)
        {
            return keyboardKeyStates[(int) key].WasReleased;
        }

        /// <summary>
        /// With one key, the listener goes on that key's own event. With more keys, it goes on a
        /// combo matched by the exact key order, so Ctrl+S and S+Ctrl are different combos.
        /// Removing the listener before adding it stops it from being registered twice.
        /// </summary>
        public void AddKeyPressListener(Action listener, Keyboard.Key key, params Keyboard.Key[] keys)
        {
            if (keys.Length == 0)
            {
                keyboardKeyStates[(int) key].PressEvent -= listener;
                keyboardKeyStates[(int) key].PressEvent += listener;
            }
            else
            {
                var combo = GetComboOrCreate(new[] { key }.Concat(keys).ToArray());
                combo.PressEvent -= listener;
                combo.PressEvent += listener;
            }
        }

        public void RemoveKeyPressListener(Action listener, Keyboard.Key key, params Keyboard.Key[] keys)
        {
            if (keys.Length == 0)
            {
                keyboardKeyStates[(int) key].PressEvent -= listener;
            }
            else
            {
                var keysMerged = new[] {key}.Concat(keys).ToArray();
                // The lookup never creates a combo. A combo left with no listeners is dropped so
                // it stops receiving key events.
                var keyWithHandler = keyCombos.FirstOrDefault(x => x.Keys.SequenceEqual(keysMerged));
                if (keyWithHandler != null)
                {
                    keyWithHandler.PressEvent -= listener;
                    ReleaseComboIfUnused(keyWithHandler);
                }
            }
        }

        /// <summary>
        /// This mirrors AddKeyPressListener for release events, including the remove-then-add guard
        /// against double registration.
        /// </summary>
        public void AddKeyReleaseListener(Action listener, Keyboard.Key key, params Keyboard.Key[] keys)
        {
            if (keys.Length == 0)
            {
                keyboardKeyStates[(int) key].ReleaseEvent -= listener;
                keyboardKeyStates[(int) key].ReleaseEvent += listener;
            }
            else
            {
                var combo = GetComboOrCreate(new[] { key }.Concat(keys).ToArray());
                combo.ReleaseEvent -= listener;
                combo.ReleaseEvent += listener;
            }
        }

        public void RemoveKeyReleaseListener(Action listener, Keyboard.Key key, params Keyboard.Key[] keys)
        {
            if (keys.Length == 0)
            {
                keyboardKeyStates[(int) key].ReleaseEvent -= listener;
            }
            else
            {
                var keysMerged = new[] {key}.Concat(keys).ToArray();
                var keyWithHandler = keyCombos.FirstOrDefault(x => x.Keys.SequenceEqual(keysMerged));
                if (keyWithHandler != null)
                {
                    keyWithHandler.ReleaseEvent -= listener;
                    ReleaseComboIfUnused(keyWithHandler);
                }
            }
        }

        /// <summary>
        /// A new combo subscribes to both global key events, so it sees every keyboard transition
        /// until it is released.
        /// </summary>
        private KeyCombo GetComboOrCreate(Keyboard.Key[] keys)
        {
            var keyPressHandler = keyCombos.FirstOrDefault(x => x.Keys.SequenceEqual(keys));
            if (keyPressHandler == null)
            {
                keyPressHandler = new KeyCombo(keys);
                KeyPressedEvent += keyPressHandler.OnKeyPress;
                KeyReleasedEvent += keyPressHandler.OnKeyRelease;
                keyCombos.Add(keyPressHandler);
            }
            return keyPressHandler;
        }

        private void ReleaseComboIfUnused(KeyCombo combo)
        {
            // The combo is unsubscribed and removed only when neither of its events has a listener
            // left.
            if (!combo.HasEvent)
            {
                KeyPressedEvent -= combo.OnKeyPress;
                KeyReleasedEvent -= combo.OnKeyRelease;
                keyCombos.Remove(combo);
            }
        }

        /// <summary>
        /// Tracks the held state of each member key in the order given.
        /// </summary>
        private class KeyCombo
        {
            public readonly Keyboard.Key[] Keys;
            public bool IsPressed;

            private readonly bool[] keyState;

            public KeyCombo(Keyboard.Key[] keys)
            {
                this.Keys = keys;
                keyState = new bool[keys.Length];
            }

            public event Action PressEvent;

            public event Action ReleaseEvent;

            public bool HasEvent
            {
                get { return PressEvent != null || ReleaseEvent != null; }
            }

            public void OnKeyPress(Keyboard.Key key)
            {
                // The check takes place before this press is recorded. If every key was already
                // down, the press cannot fire again.
                var alreadyDown = keyState.All(x => x);

                var index = Array.FindIndex(Keys, x => x == key);
                if (index >= 0)
                {
                    keyState[index] = true;
                }

                // Only pressing the last listed key while the others are held fires the combo.
                // With Keys [Ctrl, S], pressing Ctrl then S fires, but pressing S then Ctrl does
                // not. Key state starts all false, so keys held before the combo existed do not
                // count.
                if (index == Keys.Length - 1 && !alreadyDown)
                {
                    if (keyState.All(x => x))
                    {
                        IsPressed = true;
                        PressEvent?.Invoke();
                    }
                }
            }

            /// <summary>
            /// Releasing any one member of a combo whose press fired fires ReleaseEvent once; later
            /// releases see wasDown false.
            /// </summary>
            public void OnKeyRelease(Keyboard.Key key)
            {
                var wasDown = IsPressed;

                // A key outside the combo gives index -1 and changes nothing. A member's state is
                // cleared even when the combo never fired, so it must be pressed again.
                var index = Array.FindIndex(Keys, x => x == key);
                if (index >= 0)
                {
                    keyState[index] = false;
                }

                if (wasDown && index >= 0)
                {
                    IsPressed = false;
                    ReleaseEvent?.Invoke();
                }
            }
        }

        /// <summary>
        /// This is a struct stored in arrays and always changed through the array element, which
        /// changes it in place. Copying it to a local first would change only the copy and leave
        /// the stored state as it was.
        /// </summary>
        private struct KeyState
        {
            private bool _pressed;
            public bool WasPressed;
            public bool WasReleased;

            public event Action PressEvent;
            public event Action ReleaseEvent;

            public bool IsPressed
            {
                get { return _pressed; }
                // Setting true raises PressEvent even if the key is already held, while
                // ReleaseEvent fires only on a change from held to not held. OnKeyChanged and
                // UpdateGamepadEvent compare before assigning for this reason.
                set
                {
                    if (value)
                    {
                        PressEvent?.Invoke();
                    }
                    else if (_pressed)
                    {
                        ReleaseEvent?.Invoke();
                    }
                    _pressed = value;
                }
            }
        }

        public GamepadSettings GamepadSettings
        {
            // Reads and writes InputManager's setting directly; this component keeps no copy.
            get { return InputManager.GamepadSettings; }
            set { InputManager.GamepadSettings = value; }
        }

        private void UpdateGamepadEvent()
        {
            // The raw button state is polled by index, and a value is assigned only when it
            // differs, so each press or release fires once.
            for (var i = 0; i < gamepadKeyStates.Length; i++)
            {
                if (gamepadKeyStates[i].IsPressed != GamepadEvents.GamepadIsButtonDownRaw(i))
                    gamepadKeyStates[i].IsPressed = GamepadEvents.GamepadIsButtonDownRaw(i);
            }

            //Workaround for having the mouse wheel scroll not mapping to the Mouse Delta.
            var d = -1*(GamepadEvents.GetRightStickValues().X + GamepadEvents.GetRightStickValues().Y);
            // The right stick is mapped to the mouse wheel. With X 0.5 and Y 0.4, d is -0.9, which
            // sends a wheel value of -90. With X 0.3 and Y 0.3, d is -0.6, which sends nothing.
            // Opposite diagonals such as X 0.8 and Y -0.8 cancel to 0. A wheel value is sent on
            // every update while the stick stays past the threshold.
            if (d < -.7f || d > .7f)
            {
                InputManager.MouseWheelEvent(0, (int)(d * 100f));
            }
        }

        /// <summary>
        /// Holds one state for each Gamepad.InputSource, indexed by the value cast to int.
        /// </summary>
        private readonly KeyState[] gamepadKeyStates =
            new KeyState[Enum.GetValues(typeof(Gamepad.InputSource)).Length];

        public void AddGamepadKeyPressListener(Action listener, Gamepad.InputSource key)
        {
            // Unlike the keyboard methods, this does not remove the listener first, so adding the
            // same listener twice makes it fire twice.
            gamepadKeyStates[(int)key].PressEvent += listener;
        }

        public void RemoveGamepadKeyPressListener(Action listener, Gamepad.InputSource key)
        {
            gamepadKeyStates[(int)key].PressEvent -= listener;
        }

        public void AddGamepadKeyReleaseListener(Action listener, Gamepad.InputSource key)
        {
            gamepadKeyStates[(int)key].ReleaseEvent += listener;
        }

        public void RemoveGamepadKeyReleaseListener(Action listener, Gamepad.InputSource key)
        {
            gamepadKeyStates[(int)key].ReleaseEvent -= listener;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Handlers are subscribed before existing devices are added. Each device goes through
            // OnDeviceConnected, so a keyboard among them is captured.
            InputManager.CheckConnectedDevices();

            InputManager.OnDeviceConnect += OnDeviceConnected;
            InputManager.OnDeviceDisconnect += OnDeviceDisconnected;

            //Initializes the gamepad not pressed
            for (var i = 0; i < gamepadKeyStates.Length; i++)
                gamepadKeyStates[i].IsPressed = false;

            foreach (var device in InputManager.ConnectedDevices)
            {
                AddDevice(device);
            }
        }

        public void Init(string path)
        {
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Flags are cleared first, so transitions raised later in this update stay visible
            // until the next update begins.
            ClearKeyTransitionalStates();

            // The gamepad state is refreshed before dispatching and polling run.
            InputManager.UpdateGamepadState();

            DispatchInputs(this.World.DeltaTime);

            UpdateGamepadEvent();
        }

        public override void OnStop()
        {
            base.OnStop();

            InputManager.OnDeviceConnect -= OnDeviceConnected;
            InputManager.OnDeviceDisconnect -= OnDeviceDisconnected;
            // Each RemoveDevice call drops its device from connectedDevices, so the loop ends.
            // Each removal also rebinds the remaining devices and releases the captured keyboard
            // when it leaves.
            while (connectedDevices.Count > 0)
                RemoveDevice(connectedDevices[connectedDevices.Count - 1]);
        }

        private class RegisteredInput
        {
            public readonly IBindableInput BindableInput;
            public readonly GameInputPreset Preset;

            public RegisteredInput(IBindableInput bindableInput, GameInputPreset preset)
            {
                this.BindableInput = bindableInput;
                this.Preset = preset;
            }

            public void Bind(IInputDevice device)
            {
                Preset.BindDevice(device, BindableInput);
            }

            /// <summary>
            /// Unbind takes no device, so it cannot detach a single one. Device changes therefore
            /// unbind everything and bind every device again.
            /// </summary>
            public void Unbind()
            {
                Preset.UnbindAll();
            }
        }

        /// <summary>
        /// New registrations are inserted at the front, so binding and commit run newest first.
        /// </summary>
        private List<RegisteredInput> registeredInputs = new List<RegisteredInput>();

        public void BindGameInput(IBindableInput gameInput, GameInputPreset preset)
        {
            // Any earlier registration of the same input is removed first, so binding again
            // replaces its preset. A null input registers nothing.
            UnbindGameInput(gameInput);
            if (gameInput != null)
            {
                var registeredInput = new RegisteredInput(gameInput, preset);
                registeredInputs.Insert(0, registeredInput);

                foreach (var device in connectedDevices)
                {
                    // Current devices are bound at once, and devices connected later reach this
                    // input through BindAll.
                    registeredInput.Bind(device);
                }
            }
        }

        public void UnbindGameInput(IBindableInput gameInput)
        {
            if (gameInput != null)
            {
                foreach (var input in registeredInputs)
                {
                    if (input.BindableInput == gameInput)
                    {
                        input.Unbind();
                    }
                }
                // Entries are removed after the loop because removing from a List while
                // enumerating it with foreach throws.
                registeredInputs.RemoveAll(x => x.BindableInput == gameInput);
            }
        }

        private void BindAll()
        {
            foreach (var input in registeredInputs)
            {
                foreach (var device in connectedDevices)
                {
                    input.Bind(device);
                }
            }
        }

        private void UnbindAll()
        {
            foreach (var input in registeredInputs)
            {
                input.Unbind();
            }
        }

        public void DispatchInputs(Time dt)
        {
            // Every device dispatches before any input commits, so each Commit runs after all
            // devices have contributed for this dt.
            foreach (var device in connectedDevices)
            {
                device.Dispatch(dt);
            }

            foreach (var input in registeredInputs)
            {
                input.BindableInput.Commit();
            }
        }

        private List<IInputDevice> connectedDevices = new List<IInputDevice>();
        public Dictionary<string, GameInputPreset> loadedPresets = new Dictionary<string, GameInputPreset>();

        private void OnDeviceConnected(IInputDevice device)
        {
            // Unbinding everything, changing the list and binding again leaves every input bound
            // to exactly the current devices.
            UnbindAll();
            connectedDevices.Add(device);
            BindAll();

            if (device is Keyboard)
            {
                // A newly connected keyboard replaces any keyboard captured before it.
                keyboard = device as Keyboard;
            }
        }

        private void OnDeviceDisconnected(IInputDevice device)
        {
            UnbindAll();
            connectedDevices.Remove(device);
            BindAll();

            // The captured keyboard is released only when it is the device leaving. Releasing it
            // marks all its keys as not held and fires their release listeners.
            if (device == keyboard)
            {
                keyboard = null;
            }
        }

        public void AddDevice(IInputDevice device)
        {
            OnDeviceConnected(device);
        }

        public void RemoveDevice(IInputDevice device)
        {
            OnDeviceDisconnected(device);
        }

        void IFastAccess.SetFastValue(int token, int level, object value)
        {
            // Level 0 addresses this class's fields, and each higher level is passed to the base
            // class with one level removed.
            if (level != 0)
            { 
                base.SetFastValue(token, level - 1, value); 
            }
            else 
            {
                switch (token)
                {
                    case 1:
                        keysWithTransitionalState = (Queue<Keyboard.Key>)(value);
                    break;
                    case 2:
                        keyCombos = (List<KeyCombo>)(value);
                    break;
                    case 3:
                        // Token 3 writes the backing field without subscribing, unsubscribing or
                        // resyncing, while token 9 goes through the setter and does all three.
                        // Token 10 writes through to InputManager. A value of the wrong type fails
                        // the cast, and an unknown token throws FastAccessException.
                        _keyboard = (Keyboard)(value);
                    break;
                    case 4:
                        KeyPressedEvent = (Action<Keyboard.Key>)(value);
                    break;
                    case 5:
                        KeyReleasedEvent = (Action<Keyboard.Key>)(value);
                    break;
                    case 6:
                        registeredInputs = (List<RegisteredInput>)(value);
                    break;
                    case 7:
                        connectedDevices = (List<IInputDevice>)(value);
                    break;
                    case 8:
                        loadedPresets = (Dictionary<string, GameInputPreset>)(value);
                    break;
                    case 9:
                        keyboard = (Keyboard)(value);
                    break;
                    case 10:
                        GamepadSettings = (GamepadSettings)(value);
                    break;
                    default: throw new FastAccessException(token);
                }
            }
        }

        object IFastAccess.GetFastValue(int token, int level)
        {
            // Uses the same token numbering and level handling as SetFastValue.
            if (level != 0)
            {
                return base.GetFastValue(token, level - 1);
            }
            else 
            {
                switch (token)
                {
                    case 1:
                        return keysWithTransitionalState;
                    case 2:
                        return keyCombos;
                    case 3:
                        return _keyboard;
                    case 4:
                        return KeyPressedEvent;
                    case 5:
                        return KeyReleasedEvent;
                    case 6:
                        return registeredInputs;
                    case 7:
                        return connectedDevices;
                    case 8:
                        return loadedPresets;
                    case 9:
                        return keyboard;
                    case 10:
                        return GamepadSettings;
                    default: throw new FastAccessException(token);
                }
            }
        }

        /// <summary>
        /// Synchronized on a static method locks on the type, so two callers cannot race to build
        /// the map.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected static int ResolveFastToken(FastTokenKey fastTokenKey, int level)
        {
            if (__FastAccessMap == null) __FastAccessMap = new Dictionary<FastTokenKey, int>(10)
            {
                [new FastTokenKey("[Ixtarex.Engine.dll]Ixtarex.Engine.GameInputManagerComponent", "keysWithTransitionalState")] = 1,
                [new FastTokenKey("[Ixtarex.Engine.dll]Ixtarex.Engine.GameInputManagerComponent", "keyCombos")] = 2,
                [new FastTokenKey("[Ixtarex.Engine.dll]Ixtarex.Engine.GameInputManagerComponent", "_keyboard")] = 3,
                [new FastTokenKey("[Ixtarex.Engine.dll]Ixtarex.Engine.GameInputManagerComponent", "KeyPressedEvent")] = 4,
                [new FastTokenKey("[Ixtarex.Engine.dll]Ixtarex.Engine.GameInputManagerComponent", "KeyReleasedEvent")] = 5,
                [new FastTokenKey("[Ixtarex.Engine.dll]Ixtarex.Engine.GameInputManagerComponent", "registeredInputs")] = 6,
                [new FastTokenKey("[Ixtarex.Engine.dll]Ixtarex.Engine.GameInputManagerComponent", "connectedDevices")] = 7,
                [new FastTokenKey("[Ixtarex.Engine.dll]Ixtarex.Engine.GameInputManagerComponent", "loadedPresets")] = 8,
                [new FastTokenKey("[Ixtarex.Engine.dll]Ixtarex.Engine.GameInputManagerComponent", "keyboard")] = 9,
                [new FastTokenKey("[Ixtarex.Engine.dll]Ixtarex.Engine.GameInputManagerComponent", "GamepadSettings")] = 10,
            };
            int result;
            // A known field returns its token with the level shifted above bit 24; keyboard at
            // level 2 gives 9 plus 33554432. An unknown field goes to Component.ckg with the level
            // raised by one.
            if (!__FastAccessMap.TryGetValue(fastTokenKey, out result))
            result = Component.ckg(fastTokenKey, level + 1);
            else result |= level << 24;
            return result;
        }
    }

}
#pragma warning restore
