/*
 * Turns database reward entries into card reward items and gives cards to a player profile when an
 * item is claimed. CardReward rolls card tiers through the cards inventory and folds repeated
 * tiers into one item per tier. The tier travels in Subtype2, which CardRewardItem.Claim parses
 * together with Subtype to pick a random card. CardSpecificReward makes items whose Subtype the
 * inventory uses to build one particular card. Every Claim here runs the base claim before adding
 * cards.
 */
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Sequences;
using Ixtarex.Util;
using Game;

namespace Game
{
    class CardRewardItem : RewardItem
    {
        public CardRewardItem() { }

        public CardRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source) { }

        public CardRewardItem(int quantity, DatabaseReward reward, TrackingSource source, string forcedSubtype2) : this(quantity, reward, source)
        {
            Subtype2 = forcedSubtype2;
        }

        public override string GetImage(World world, PlayerProfileComponent profile)
        {
            var cardInventory = world.GetMetaGame().GetComponent<CardsInventoryComponent>();
            // Subtype holds a rarity number, parsed with the invariant culture so it reads the
            // same in any locale. The image comes from the first inventory spec with that rarity.
            var spec = cardInventory.Specs.FirstOrDefault(x => x.Rarity == int.Parse(Subtype, CultureInfo.InvariantCulture));
            return spec.Image;
        }

        public override string GetName(World world, PlayerProfileComponent profile)
        {
            return "";
        }

        public override void Claim(World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            var cardsInventory = world.GetMetaGame().GetComponent<CardsInventoryComponent>();
            // Subtype and Subtype2 are both parsed as integers. The inventory picks a card from
            // those two numbers and the profile, and Quantity copies of the card's short
            // definition are added.
            var card = cardsInventory.GetRandomCard(int.Parse(Subtype, CultureInfo.InvariantCulture), int.Parse(Subtype2, CultureInfo.InvariantCulture), profile);
            profile.AddCard(card.GetShortDef(), Quantity);
        }
    }

    class CardReward : DatabaseReward
    {
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, World world, PlayerProfileComponent profile = null)
        {
            return new CardRewardItem(GetRandomQuantity(), this, source);
        }

        public override List<RewardItem> CreateRandomRewards(RewardItem.TrackingSource source, World world, PlayerProfileComponent profile)
        {

            // Only entries with no fixed Subtype2 are expanded into per-tier items here. Every
            // other entry is left to the base class.
            if (Subtype2 == null)
            {
                // In this branch Subtype is read as a drop rate passed to the tier roll, not as a
                // rarity.
                var cardDropRate = int.Parse(Subtype, CultureInfo.InvariantCulture);
                var ret = new List<RewardItem>();
                var cardsInventory = world.GetMetaGame().GetComponent<CardsInventoryComponent>();
                var quantity = GetRandomQuantity();
                for (int i = 0; i < quantity; i++)
                {
                    // A tier of zero or below means the roll gave no card, so that draw adds
                    // nothing.
                    var cardLeague = cardsInventory.GetRandomTiers(cardDropRate);
                    if (cardLeague > 0)
                    {
                        var existingItemId = -1;
                        // This scans for an item that already holds the same tier. For example, a
                        // quantity of 3 that rolls tiers 2, 0 and 2 ends as one tier-2 item with
                        // Quantity 2.
                        for (var j = 0; j < ret.Count; ++j)
                        {
                            if (ret[j].Subtype == Subtype && ret[j].Subtype2 == cardLeague.ToString())
                            {
                                existingItemId = j;
                                break;
                            }
                        }
                        if (existingItemId >= 0)
                            ret[existingItemId].Quantity++;
                        else
                            ret.Add(new CardRewardItem(1, this, source, cardLeague.ToString()));
                    }
                }
                return ret;
            }

            return base.CreateRandomRewards(source, world, profile);
        }
    }

    class CardSpecificRewardItem : RewardItem
    {
        public CardSpecificRewardItem() { }

        public CardSpecificRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source) { }

        public override string GetImage(World world, PlayerProfileComponent profile = null)
        {
            return "";
        }

        public override string GetName(World world, PlayerProfileComponent profile = null)
        {
            return "";
        }

        public override void Claim(World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            var cardsInventory = world.GetMetaGame().GetComponent<CardsInventoryComponent>();
            // Subtype identifies the card to build. When the inventory returns null, nothing is
            // added to the profile.
            var card = cardsInventory.GetBuiltCard(Subtype, profile);
            if(card != null)                
                profile.AddCard(card.GetShortDef(), Quantity);
        }
    }

    class CardSpecificReward : DatabaseReward
    {
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, World world, PlayerProfileComponent profile = null)
        {
            return new CardSpecificRewardItem(GetRandomQuantity(), this, source);
        }
    }
}
