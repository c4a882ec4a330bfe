using System;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// A VFX drawn over a character's meshes. Once it has its character (given, or the character
	/// it is attached under), and again when the character's point of view or weapon changes,
	/// Apply puts it on the meshes.
	/// </summary>
	public abstract class CharacterSkinVfxComponent : CharacterEffect
	{
		protected CharacterComponent character;
		protected VfxAnimatorComponent vfx;
		protected CharacterMeshHelperComponent meshHelper;

		protected abstract void Apply();

		public override void SetCharacter(CharacterComponent character)
		{
			Unsubscribe();
			this.character = character;
			meshHelper = character.MeshHelper;
			vfx = GetVfxAnimator();
			character.PointOfViewChangedEvent += OnCharacterViewChanged;
			character.WeaponSwitchedEvent += OnCharacterViewChanged;
			Apply();
		}

		public override void OnStart()
		{
			base.OnStart();
			if (character == null)
			{
				var parentCharacter = GameObject.ParentsAndSelf.Select(x => x.GetComponent<CharacterComponent>()).FirstOrDefault(x => x != null);
				if (parentCharacter != null)
					SetCharacter(parentCharacter);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Unsubscribe();
		}

		private void Unsubscribe()
		{
			if (character == null)
				return;
			character.PointOfViewChangedEvent -= OnCharacterViewChanged;
			character.WeaponSwitchedEvent -= OnCharacterViewChanged;
		}

		private void OnCharacterViewChanged(object sender, EventArgs e)
		{
			Apply();
		}
	}
}
