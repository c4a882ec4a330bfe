/*
 * Wraps a stun id; zero, as in InvalidHandle, means no valid stun.
 */
namespace Game
{
	public struct CharacterStunHandle
	{
		public readonly int Id;

		public bool Valid => Id != 0;

		public CharacterStunHandle(int id)
		{
			Id = id;
		}

		public static readonly CharacterStunHandle InvalidHandle = new CharacterStunHandle(0);
	}
}
