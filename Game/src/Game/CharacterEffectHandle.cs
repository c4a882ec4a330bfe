namespace Game
{
	/// <summary>
	/// Handle of a status effect added to a character; id 0 marks an invalid handle.
	/// </summary>
	public struct CharacterEffectHandle
	{
		public readonly int Id;

		public bool Valid => Id != 0;

		public CharacterEffectHandle(int id)
		{
			Id = id;
		}

		public static readonly CharacterEffectHandle InvalidHandle = new CharacterEffectHandle(0);
	}
}
