using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The first-person side of an equipment: it keeps the enhancement it was set up with and the
	/// manager that started it.
	/// </summary>
	public abstract class FirstPersonEquipmentComponent : Component, IFirstPersonCharacterEnhancementCompanion
	{
		public CharacterEnhancement Enhancement { get; private set; }

		public CharacterComponent EnhancedCharacter => Enhancement?.Character;

		protected FirstPersonEnhancementManagerComponent FirstPerson { get; private set; }

		/// <summary>
		/// The icons the HUD shows for the equipment, and which of them is shown now.
		/// </summary>
		protected virtual List<string> HudIcons => new List<string>();

		protected virtual int CurrentIconIndex => 0;

		public virtual void Setup(CharacterEnhancement enhancement)
		{
			Enhancement = enhancement;
		}

		public virtual void StartEnhancing(FirstPersonEnhancementManagerComponent firstPerson)
		{
			FirstPerson = firstPerson;
		}

		public virtual void StopEnhancing()
		{
			FirstPerson = null;
		}
	}
}
