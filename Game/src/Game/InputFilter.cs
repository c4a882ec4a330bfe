namespace Game
{
	/// <summary>
	/// The character's input groups that a filter may leave through.
	/// </summary>
	public enum InputGroup
	{
		LookAndWalk
	}

	/// <summary>
	/// While on a character's input, only the allowed group of input reaches the character; the
	/// category tells what put it there.
	/// </summary>
	public class InputFilter
	{
		public enum Category
		{
			UseEquipment
		}

		public readonly Category FilterCategory;
		public readonly InputGroup AllowedInput;

		public InputFilter(Category category, InputGroup allowedInput)
		{
			FilterCategory = category;
			AllowedInput = allowedInput;
		}
	}
}
