using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The meshes a character is drawn with now: its own (on its object and the objects right
	/// under it, weapons left out) and those of the weapon in its hands.
	/// </summary>
	[Component("Game Specific/Character/Character Mesh Helper")]
	public class CharacterMeshHelperComponent : Component
	{
		public IEnumerable<MeshComponent> ActiveCharacterMeshes => new[] { GameObject }.Concat(GameObject.Children)
			.Where(x => x.Active && x.GetComponent<WeaponComponent>() == null)
			.SelectMany(x => x.GetComponents<MeshComponent>())
			.ToList();

		public IEnumerable<MeshComponent> ActiveCharacterAndWeaponMeshes => ActiveCharacterMeshes
			.Concat(GetComponent<CharacterComponent>()?.CurrentWeapon?.GameObject.AllActiveComponents.OfType<MeshComponent>() ?? Enumerable.Empty<MeshComponent>())
			.ToList();
	}
}
