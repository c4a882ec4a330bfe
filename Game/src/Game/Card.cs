/*
 * Models one player card. ShortDef carries only the id, level and xp for storage. Card adds found
 * and lock flags, table specs, the current and next upgrade rows, and display stats. The xp
 * properties work out level progress from Xp and the two upgrade rows, and they report zero when a
 * row they need is missing.
 */
using System.Collections.Generic;

namespace Game
{
	public class Card
	{

		public class ShortDef
		{
			public string Id { get; set; }
			public int Level { get; set; } = 1;
			public int Xp { get; set; } = 0;

			public ShortDef() {}
			public ShortDef(string id)
			{
				this.Id = id;
			}
		}
	
		public string Id { get; set; }
		public int Level { get; set; } = 1;
		public int Xp { get; set; } = 0;
		
		public bool Found { get; set; } = false;
		public bool Locked { get; set; } = false;

		public bool IsEquipped { get; set; } = false;

		public CardDataSpecs Specs { get; set; }
		public CardUpgrade Upgrade { get; set; }
		public CardUpgrade NextUpgrade { get; set; }
		public List<CardStat> Stats { get; set; }

		public Card() { }
		public Card(string id)
		{
			this.Id = id;
		}
		
		public Card(Card.ShortDef shortDef)
		{
			Level = shortDef.Level;
			Id = shortDef.Id;
			Xp = shortDef.Xp;
		}

		/// <summary>
		/// Xp still missing to reach NextUpgrade, clamped at 0.
		/// </summary>
		public int XpNeeded
		{
			get
			{
				if (NextUpgrade == null)
					return 0;

				var diff = NextUpgrade.XPRequired - Xp;
				return (diff > 0) ? diff : 0;
			}
		}

		public int XpRangeInLevel
		{
			get
			{
				if (Upgrade == null || NextUpgrade == null)
					return 0;
				return NextUpgrade.XPRequired - Upgrade.XPRequired;
			}
		}
		
		public int XpInLevel
		{
			get
			{
				if (Upgrade == null || NextUpgrade == null)
					return 0;

				return Xp - Upgrade.XPRequired;
			}
		}

		/// <summary>
		/// progression in xp in current level (0 - 1)
		/// </summary>
		public float XpProgression
		{
			get
			{
				if (NextUpgrade == null)
					return 0;

				// Example: the current row needs 100, the next row needs 250 and Xp is 175, so
				// this returns 75 / 150 = 0.5. Xp past the range caps the result at 1.
				return XpInLevel > XpRangeInLevel ? 1f : ((float) XpInLevel / XpRangeInLevel);
			}
		}

		/// <summary>
		/// card can be upgraded when it is 100% loaded in experience and its cost can be paid
		/// </summary>
		public bool CanLevelUp(PlayerProfileComponent profile)
		{
			// At max level XpProgression is 0, so the && stops before NextUpgrade.Cost is read.
			return Found && XpProgression >= 1 && !(NextUpgrade.Cost > profile.SoftCurrency);
		}
		
		/// <summary>
		/// Returns the first stat whose type matches exactly, otherwise null.
		/// </summary>
		public CardStat GetStat(string statName)
		{
			foreach (var stat in Stats)
			{
				if (stat.type == statName)
					return stat;
			}

			return null;
		}
		
		public ShortDef GetShortDef()
		{
			var sDef = new ShortDef(Id);
			sDef.Xp = Xp;
			sDef.Level = Level;

			return sDef;
		}
	}
}
