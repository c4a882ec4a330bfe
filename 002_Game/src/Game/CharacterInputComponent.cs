using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// What the character is asked to do this frame, written by the player's devices or by its AI.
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

		private readonly List<InputFilter> filters = new List<InputFilter>();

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
