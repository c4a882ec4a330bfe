// Stand-in for the Ixtarex engine's gamepad input (not the engine's source): button and stick
// states that the start sets from typed lines.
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
        /// <summary>Stick values under this magnitude read as zero.</summary>
        public float DeadZone { get; set; } = 0.2f;
    }

    /// <summary>
    /// The gamepad's raw state, as the last UpdateGamepadState read it.
    /// </summary>
    public static class GamepadEvents
    {
        private static readonly bool[] buttons = new bool[Enum.GetValues(typeof(Gamepad.InputSource)).Length];
        private static readonly bool[] polled = new bool[buttons.Length];
        private static Vector2 rightStick;
        private static Vector2 polledRightStick;

        public static bool GamepadIsButtonDownRaw(int button)
        {
            return button >= 0 && button < polled.Length && polled[button];
        }

        public static Vector2 GetRightStickValues()
        {
            return polledRightStick;
        }

        /// <summary>Presses or releases a button; read from the next poll on.</summary>
        public static void SetButton(Gamepad.InputSource button, bool pressed)
        {
            lock (buttons)
                buttons[(int)button] = pressed;
        }

        public static void SetRightStick(Vector2 value)
        {
            lock (buttons)
                rightStick = value;
        }

        internal static void Poll(GamepadSettings settings)
        {
            lock (buttons)
            {
                Array.Copy(buttons, polled, buttons.Length);
                polledRightStick = settings != null && rightStick.Length < settings.DeadZone ? Vector2.Zero : rightStick;
            }
        }
    }
}
