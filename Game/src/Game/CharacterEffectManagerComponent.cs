using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The status effects on a character. Each is made from its template under the character; of
	/// the effects that show the same type of VFX only the one of highest priority
	/// (CharacterStatusEffects) is shown, the others stay hidden until it goes.
	/// </summary>
	[Component("Game Specific/Character/Character Effect Manager")]
	public class CharacterEffectManagerComponent : Component
	{
		private readonly Dictionary<int, CharacterStatusEffectComponent> effects = new Dictionary<int, CharacterStatusEffectComponent>();
		private readonly Dictionary<CharacterStatusEffectComponent.StatusEffectVfxType, CharacterStatusEffectComponent> shownEffects = new Dictionary<CharacterStatusEffectComponent.StatusEffectVfxType, CharacterStatusEffectComponent>();
		private int lastId;

		/// <summary>
		/// Adds the status effect of the template; an invalid handle when the template holds none.
		/// </summary>
		public CharacterEffectHandle AddCharacterStatusEffect(string template, bool onlyDispatchEvents)
		{
			var effect = GameObject.AddGameObjectFromFile(template, null, null, null, CreateOptions.AutostartComponents).GetComponent<CharacterStatusEffectComponent>();
			if (effect == null)
				return CharacterEffectHandle.InvalidHandle;
			var handle = new CharacterEffectHandle(++lastId);
			effects[handle.Id] = effect;
			effect.EffectEndedEvent += OnEffectEnded;
			ShowPrioritized(effect.VfxType, onlyDispatchEvents);
			return handle;
		}

		/// <summary>
		/// Ends the status effect: at once, or letting its VFX play their end.
		/// </summary>
		public void RemoveCharacterStatusEffect(CharacterEffectHandle handle, bool forceImmediateDestruction)
		{
			CharacterStatusEffectComponent effect;
			if (!effects.TryGetValue(handle.Id, out effect))
				return;
			Remove(handle.Id);
			effect.DestroyVfx(forceImmediateDestruction);
		}

		private void Remove(int id)
		{
			var effect = effects[id];
			effects.Remove(id);
			effect.EffectEndedEvent -= OnEffectEnded;
			if (shownEffects.TryGetValue(effect.VfxType, out var shown) && shown == effect)
			{
				shownEffects.Remove(effect.VfxType);
				ShowPrioritized(effect.VfxType, false);
			}
		}

		/// <summary>
		/// Shows the effect of that type with the highest priority, and hides the one it replaces;
		/// on equal priorities the effect shown first stays.
		/// </summary>
		private void ShowPrioritized(CharacterStatusEffectComponent.StatusEffectVfxType vfxType, bool onlyDispatchEvents)
		{
			var database = World.GetGlobalComponent<CharacterStatusEffects>();
			shownEffects.TryGetValue(vfxType, out var shown);
			var best = shown;
			foreach (var effect in effects.Values.Where(x => x.VfxType == vfxType && x != shown))
			{
				if (best == null || !best.ShouldBePrioritizedTo(effect, database))
					best = effect;
			}
			if (best == shown)
				return;
			shown?.HideVfx();
			shownEffects[vfxType] = best;
			best.ShowVfx(onlyDispatchEvents);
		}

		private void OnEffectEnded(object sender, CharacterStatusEffectEndedEvent e)
		{
			foreach (var id in effects.Where(x => x.Value == e.StatusEffect).Select(x => x.Key).ToList())
				Remove(id);
		}
	}
}
