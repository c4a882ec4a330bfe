using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;

namespace Game
{
    /// <summary>
    /// One player's saved progression in the meta-game: currencies, cards, mercs, VIP points, kill
    /// signatures and account settings. The VIP and league components sit beside it on the
    /// player's profile object.
    /// </summary>
    [Component("Game Specific/MetaGame/Player Profile")]
    [KeepInHeadlessMode]
    public partial class PlayerProfileComponent : ProfileComponent
    {
        public string PlayerName { get; set; }
        public int PlayerLevel { get; set; } = 1;
        public int PlayerXP { get; set; }
        public int Trophies { get; set; }

        public int SoftCurrency { get; set; }
        public int HardCurrency { get; set; }
        public int VipPoints { get; set; }

        /// <summary>
        /// Developer accounts may claim the one-time rewards of their VIP level.
        /// </summary>
        public bool IsValidDeveloper { get; set; }

        /// <summary>
        /// The age the player gave at the age gate; 0 while the gate has not been passed.
        /// </summary>
        public int AgeGate { get; set; }

        /// <summary>
        /// The data center the player plays on; null until one is chosen.
        /// </summary>
        public string Datacenter { get; set; }

        public List<Card.ShortDef> Cards { get; set; } = new List<Card.ShortDef>();
        public List<Merc.ShortDef> Mercs { get; set; } = new List<Merc.ShortDef>();

        public List<string> SignatureAvatars { get; set; } = new List<string>();
        public List<string> SignatureSounds { get; set; } = new List<string>();
        public List<string> SignatureBackgrounds { get; set; } = new List<string>();

        /// <summary>
        /// The VIP level the points reach, from the VIP table; 0 without one.
        /// </summary>
        public int VipLevel
        {
            get { return GetComponent<VipComponent>()?.GetVipLevelFromPoints(VipPoints) ?? 0; }
        }

        /// <summary>
        /// The amount of a currency by its id; 0 for a currency the profile does not hold.
        /// </summary>
        public int GetCurrency(string currencyId)
        {
            switch (currencyId)
            {
                case "SoftCurrency":
                    return SoftCurrency;
                case "HardCurrency":
                    return HardCurrency;
            }
            return 0;
        }

        /// <summary>
        /// The player's own card of that id, or null when the player has not found it.
        /// </summary>
        public Card.ShortDef GetCard(string cardId)
        {
            return Cards.FirstOrDefault(x => x.Id == cardId);
        }

        /// <summary>
        /// Adds xp (card copies) to a card. A card the player does not have yet is added first, at
        /// the level and xp of the given definition.
        /// </summary>
        public void AddCard(Card.ShortDef card, int xp)
        {
            var owned = GetCard(card.Id);
            if (owned == null)
            {
                owned = new Card.ShortDef(card.Id) { Level = card.Level, Xp = card.Xp };
                Cards.Add(owned);
            }
            owned.Xp += xp;
        }

        public void UnlockMercWeapon(string mercId, string weaponId)
        {
            var merc = Mercs.FirstOrDefault(x => x.Id == mercId);
            if (merc != null && !merc.Weapons.Contains(weaponId))
                merc.Weapons.Add(weaponId);
        }

        /// <summary>
        /// The server's clock. This world is the server, so it is this machine's UTC time.
        /// </summary>
        public DateTime GetServerTime()
        {
            return DateTime.UtcNow;
        }

        /// <summary>
        /// The time left until a deadline on the server's clock; negative once it has passed.
        /// </summary>
        public TimeSpan CheckDeadlineServerTime(DateTime deadline)
        {
            return deadline - GetServerTime();
        }

        #region Kill signatures
        public void AddSignatureAvatar(string id)
        {
            AddSignature(SignatureAvatars, id);
        }

        public void AddSignatureSound(string id)
        {
            AddSignature(SignatureSounds, id);
        }

        public void AddSignatureBackground(string id)
        {
            AddSignature(SignatureBackgrounds, id);
        }

        public List<KillSignatureData> GetSignatureAvatarsList()
        {
            return GetSignatures("Avatar");
        }

        public List<KillSignatureData> GetSignatureSoundsList()
        {
            return GetSignatures("Sound");
        }

        public List<KillSignatureData> GetSignatureBackgroundsList()
        {
            return GetSignatures("Background");
        }

        /// <summary>
        /// The image shown for a kind of signature that has no image per item (sound, background):
        /// the first signature of that kind gives it.
        /// </summary>
        public string GetSignatureImage(string kind)
        {
            return GetSignatures(kind).FirstOrDefault()?.img;
        }

        private void AddSignature(List<string> owned, string id)
        {
            if (!owned.Contains(id))
                owned.Add(id);
        }

        private List<KillSignatureData> GetSignatures(string kind)
        {
            var signatures = World.GetMetaGame()?.GetComponent<MetagameComponent>()?.KillSignatures;
            if (signatures == null)
                return new List<KillSignatureData>();
            return signatures.Where(x => x.type == kind).ToList();
        }
        #endregion

        /// <summary>
        /// Puts the whole progression back to a new player's; the player's identity stays.
        /// </summary>
        public void ResetProfile()
        {
            PlayerLevel = 1;
            PlayerXP = 0;
            Trophies = 0;
            SoftCurrency = 0;
            HardCurrency = 0;
            VipPoints = 0;
            AgeGate = 0;
            Datacenter = null;
            Cards = new List<Card.ShortDef>();
            Mercs = new List<Merc.ShortDef>();
            SignatureAvatars = new List<string>();
            SignatureSounds = new List<string>();
            SignatureBackgrounds = new List<string>();
        }
    }
}
