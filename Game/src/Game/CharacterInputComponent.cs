using System;
using System.Collections.Generic;
using Ixtarex.Engine;
using Ixtarex.Engine.Input;

namespace Game
{
	/// <summary>
	/// What the character is asked to do this frame, written by the player's devices or by its AI.
	/// The local player's character reads the level's input manager each frame: each control is
	/// a keyboard key or the gamepad button beside it.
	/// </summary>
	[Component("Game Specific/Character/Character Input")]
	public class CharacterInputComponent : Component
	{
		public class InputValues
		{
			/// <summary>
			/// -1 (back) to 1 (front).
			/// </summary>
			public float Forward;

			/// <summary>
			/// -1 (left) to 1 (right).
			/// </summary>
			public float Strafe;
			public bool LeanBack;
		}

		public readonly InputValues Writer = new InputValues();

		/// <summary>
		/// The local player's controls: a keyboard key and a gamepad button each.
		/// </summary>
		private static readonly (Keyboard.Key Key, Gamepad.InputSource Button) Forward = (Keyboard.Key.W, Gamepad.InputSource.DPadUp),
			Back = (Keyboard.Key.S, Gamepad.InputSource.DPadDown),
			StrafeLeft = (Keyboard.Key.A, Gamepad.InputSource.DPadLeft),
			StrafeRight = (Keyboard.Key.D, Gamepad.InputSource.DPadRight),
			TurnLeft = (Keyboard.Key.Left, Gamepad.InputSource.LeftShoulder),
			TurnRight = (Keyboard.Key.Right, Gamepad.InputSource.RightShoulder),
			LookUp = (Keyboard.Key.Up, Gamepad.InputSource.ButtonY),
			LookDown = (Keyboard.Key.Down, Gamepad.InputSource.ButtonA),
			Fire = (Keyboard.Key.Space, Gamepad.InputSource.RightTrigger),
			Reload = (Keyboard.Key.R, Gamepad.InputSource.ButtonX),
			Sprint = (Keyboard.Key.LeftShift, Gamepad.InputSource.LeftThumb),
			UseEquipment = (Keyboard.Key.E, Gamepad.InputSource.LeftTrigger);

		private CharacterComponent character;

		private readonly List<InputFilter> filters = new List<InputFilter>();

		protected override void OnCreate()
		{
			base.OnCreate();
			character = GetComponent<CharacterComponent>();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			var devices = World.GetGameInputManager();
			if (character == null || character.HasAI || !character.IsOwner || devices == null)
				return;
			Func<(Keyboard.Key Key, Gamepad.InputSource Button), bool> held = control => devices.GetKey(control.Key) || GamepadEvents.GamepadIsButtonDownRaw((int)control.Button);
			Func<(Keyboard.Key, Gamepad.InputSource), (Keyboard.Key, Gamepad.InputSource), float> axis = (plus, minus) => (held(plus) ? 1f : 0f) - (held(minus) ? 1f : 0f);
			Writer.Forward = axis(Forward, Back);
			Writer.Strafe = axis(StrafeRight, StrafeLeft);
			character.HorizontalRotationVelocity = axis(TurnRight, TurnLeft) * character.CurrentRotationSpeed;
			character.LookElevationVelocity = axis(LookUp, LookDown) * character.CurrentRotationSpeed;
			// A filter lets only its group through (look and walk).
			var unfiltered = filters.Count == 0;
			character.WantToFire = unfiltered && held(Fire);
			character.WantToReload = unfiltered && held(Reload);
			character.WantToSprint = unfiltered && held(Sprint);
			character.WantToUseEquipment = unfiltered && held(UseEquipment);
		}

		public void AddFilter(InputFilter filter)
		{
			filters.Add(filter);
		}

		public void RemoveFilter(InputFilter filter)
		{
			filters.Remove(filter);
		}
	}
}
