// Stand-in for the Ixtarex engine's gamepad input (not the engine's source): button states that
// the start sets from typed lines; no typed line moves a stick, so the sticks stay at rest.
using System;

namespace Ixtarex.Engine.Input
{
    public static class Gamepad
    {
        public enum InputSource
        {
            ButtonA, ButtonB, ButtonX, ButtonY,
            LeftShoulder, RightShoulder, LeftTrigger, RightTrigger,
            Back, Start, LeftThumb, RightThumb,
            DPadUp, DPadDown, DPadLeft, DPadRight,
        }
    }

    public class GamepadSettings
    {
    }

    /// <summary>
    /// The gamepad's raw state, as the last UpdateGamepadState read it.
    /// </summary>
    public static class GamepadEvents
    {
        private static readonly bool[] buttons = new bool[Enum.GetValues(typeof(Gamepad.InputSource)).Length];
        private static readonly bool[] polled = new bool[buttons.Length];

        public static bool GamepadIsButtonDownRaw(int button)
        {
            return button >= 0 && button < polled.Length && polled[button];
        }

        /// <summary>The right stick, at rest.</summary>
        public static Vector2 GetRightStickValues()
        {
            return Vector2.Zero;
        }

        /// <summary>Presses or releases a button; read from the next poll on.</summary>
        public static void SetButton(Gamepad.InputSource button, bool pressed)
        {
            lock (buttons)
                buttons[(int)button] = pressed;
        }

        internal static void Poll()
        {
            lock (buttons)
                Array.Copy(buttons, polled, buttons.Length);
        }
    }
}
