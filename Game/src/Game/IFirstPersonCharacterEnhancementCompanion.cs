namespace Game
{
	/// <summary>
	/// The first-person side of a character enhancement (camera, HUD, effects seen by the player).
	/// The first-person enhancement manager sets it up with the enhancement, then starts and stops
	/// it.
	/// </summary>
	public interface IFirstPersonCharacterEnhancementCompanion
	{
		CharacterComponent EnhancedCharacter { get; }

		void Setup(CharacterEnhancement enhancement);

		void StartEnhancing(FirstPersonEnhancementManagerComponent firstPerson);

		void StopEnhancing();
	}

	/// <summary>
	/// An enhancement with a first-person side: the template of the objects that hold it.
	/// </summary>
	public interface IFirstPersonCharacterEnhancementCompanionProvider
	{
		string FirstPersonCompanionTemplate { get; }
	}
}
