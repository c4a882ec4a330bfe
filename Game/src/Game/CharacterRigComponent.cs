using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The character's skeleton points; a bone object ("Torso", "Pelvis") gives its own place when
	/// the model has one.
	/// </summary>
	[Component("Game Specific/Character/Character Rig")]
	public class CharacterRigComponent : Component
	{
		private GameObject Bone(string name) => GameObject.GetChildByName(name, true);

		public Vector3 TorsoPosition => Bone("Torso")?.WorldPosition ?? GameObject.WorldPosition + Vector3.Up * 1.3f;
		public Vector3 TorsoFront => Bone("Torso")?.Front ?? GameObject.Front;
		public Vector3 PelvisUp => Bone("Pelvis")?.Up ?? GameObject.Up;
		public GameObject Torso => Bone("Torso") ?? GameObject;

		/// <summary>
		/// Puts the object under the rig's root, where it follows the character.
		/// </summary>
		public void AttachGameObjectToRoot(GameObject go)
		{
			go.Parent = GameObject;
		}
	}
}
