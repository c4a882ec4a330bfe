using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;

namespace Game
{
	/// <summary>
	/// The status effects' database, read from the StatusEffectsTableName table: each effect's
	/// name and id, and the priority of its VFX of each type. Where two effects on a character
	/// show the same type of VFX, the one with the higher priority is shown.
	/// </summary>
	[Component("Game Specific/Character/Character Status Effects")]
	public class CharacterStatusEffects : TableComponent
	{
		public class EffectInfo : GenericElement<string>
		{
			public string Id { get; set; }
			public string Name { get; set; }
			public int SkinVfx { get; set; }
			public int HudCenterVfx { get; set; }
			public int HudBorderVfx { get; set; }
			public int Particles { get; set; }
			public int SkinActivationVfx { get; set; }
			public int HudBorderActivationVfx { get; set; }
			public int Aura { get; set; }

			public int GetPriority(CharacterStatusEffectComponent.StatusEffectVfxType vfxType)
			{
				switch (vfxType)
				{
					case CharacterStatusEffectComponent.StatusEffectVfxType.SkinVfx: return SkinVfx;
					case CharacterStatusEffectComponent.StatusEffectVfxType.HudCenterVfx: return HudCenterVfx;
					case CharacterStatusEffectComponent.StatusEffectVfxType.HudBorderVfx: return HudBorderVfx;
					case CharacterStatusEffectComponent.StatusEffectVfxType.Particles: return Particles;
					case CharacterStatusEffectComponent.StatusEffectVfxType.SkinActivationVfx: return SkinActivationVfx;
					case CharacterStatusEffectComponent.StatusEffectVfxType.HudBorderActivationVfx: return HudBorderActivationVfx;
					case CharacterStatusEffectComponent.StatusEffectVfxType.Aura: return Aura;
					default: return 0;
				}
			}
		}

		public class EffectInfoCollection : CaseInsensitiveTable<EffectInfo>
		{
		}

		public string StatusEffectsTableName { get; set; }

		public Dictionary<string, EffectInfo> Effects { get; private set; } = new Dictionary<string, EffectInfo>();

		/// <summary>
		/// Each effect's id under its name, for the editor's choice of effect.
		/// </summary>
		public Dictionary<string, string> EffectIds => Effects.Values.ToDictionary(x => x.Name ?? x.Id, x => x.Id);

		protected override void OnTableRefreshed()
		{
			base.OnTableRefreshed();
			Effects = GetTable<EffectInfoCollection>(StatusEffectsTableName)?.Table ?? new Dictionary<string, EffectInfo>();
		}
	}
}
