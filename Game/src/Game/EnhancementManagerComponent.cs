using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Keeps the character's enhancements, those on its object and under it, and tells when one
	/// is added.
	/// </summary>
	[Component("Game Specific/Character/Enhancement Manager")]
	public class EnhancementManagerComponent : Component
	{
		private readonly List<CharacterEnhancement> enhancements = new List<CharacterEnhancement>();

		public event Action<CharacterEnhancement> EnhancementAddedEvent;

		public IEnumerable<CharacterEnhancement> ActiveEnhancements => enhancements.Where(x => x.IsActive).ToList();

		public override void OnUpdate()
		{
			base.OnUpdate();
			foreach (CharacterEnhancement enhancement in GameObject.AllComponents.OfType<CharacterEnhancement>().Where(x => x.IsActive && !enhancements.Contains(x)).ToList())
			{
				enhancements.Add(enhancement);
				EnhancementAddedEvent?.Invoke(enhancement);
			}
		}
	}
}
