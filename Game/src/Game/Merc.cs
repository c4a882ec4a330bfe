using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// A merc as the menus show it: the player's own record of it, with its specs, its upgrades
    /// by xp (portraits) and its portrait currency.
    /// </summary>
    public class Merc
    {
        /// <summary>
        /// The player's own record of a merc, as the profile keeps it.
        /// </summary>
        public class ShortDef
        {
            public string Id { get; set; }
            public int Xp { get; set; } = 0;

            /// <summary>
            /// A merc the player has portraits of but has not recruited yet.
            /// </summary>
            public bool Locked { get; set; } = false;
            public bool IsInTrial { get; set; } = false;

            /// <summary>
            /// Empty while no weapon is equipped.
            /// </summary>
            public string EquippedWeapon { get; set; } = "";
            public string EquippedCamo { get; set; }
            public List<string> Weapons { get; set; } = new List<string>();
            /// <summary>
            /// The camos won for the merc's weapon, and the merc's skins won.
            /// </summary>
            public List<string> Camos { get; set; } = new List<string>();
            public List<string> Skins { get; set; } = new List<string>();

            /// <summary>
            /// The slot of each equipped mod, by mod id.
            /// </summary>
            public Dictionary<string, int> Mods { get; set; } = new Dictionary<string, int>();

            public ShortDef() {}
            public ShortDef(string id)
            {
                this.Id = id;
            }

            /// <summary>
            /// The slot the mod is equipped on, or -1 when the merc does not wear it.
            /// </summary>
            public int GetModSlot(string modId)
            {
                int slot;
                return Mods.TryGetValue(modId, out slot) ? slot : -1;
            }
        }

        public string Id { get; set; }
        public int Level { get; set; }
        public int Xp { get; set; }
        public bool Locked { get; set; }
        public bool IsInTrial { get; set; }
        public string WeaponId { get; set; }

        public MercSpecs Specs { get; set; }
        public MercUpgrade Upgrade { get; set; }
        public MercUpgrade NextUpgrade { get; set; }

        /// <summary>
        /// The merc's portraits, the currency its xp is counted in.
        /// </summary>
        public Currency Currency { get; set; }

        public Merc(ShortDef shortDef)
        {
            Id = shortDef.Id;
            Xp = shortDef.Xp;
            Locked = shortDef.Locked;
            IsInTrial = shortDef.IsInTrial;
            WeaponId = shortDef.EquippedWeapon;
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

        /// <summary>
        /// progression in xp in current level (0 - 1), 0 at max level
        /// </summary>
        public float XpProgression
        {
            get
            {
                if (NextUpgrade == null)
                    return 0;
                var xpInLevel = Xp - (Upgrade != null ? Upgrade.XPRequired : 0);
                var range = NextUpgrade.XPRequired - (Upgrade != null ? Upgrade.XPRequired : 0);
                return xpInLevel >= range ? 1f : ((float)xpInLevel / range);
            }
        }
    }
}
