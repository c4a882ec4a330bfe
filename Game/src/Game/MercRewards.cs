using System.Linq;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Portraits of a merc (its xp): Subtype is the merc.
    /// </summary>
    class MercPortraitReward : DatabaseReward
    {
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, World world, PlayerProfileComponent profile = null)
        {
            return new MercPortraitRewardItem(GetRandomQuantity(), this, source);
        }
    }

    /// <summary>
    /// A merc's skin: Subtype is the merc, Subtype2 the skin.
    /// </summary>
    class MercSkinReward : DatabaseReward
    {
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, World world, PlayerProfileComponent profile = null)
        {
            return new MercSkinRewardItem(GetRandomQuantity(), this, source);
        }
    }

    /// <summary>
    /// A camo of a merc's weapon: Subtype is the merc, Subtype2 the camo.
    /// </summary>
    class WeaponCamoReward : DatabaseReward
    {
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, World world, PlayerProfileComponent profile = null)
        {
            return new WeaponCamoRewardItem(GetRandomQuantity(), this, source);
        }
    }

    /// <summary>
    /// Adds the quantity of portraits to the merc's xp; a merc the player does not have yet comes
    /// in as its base record: locked (portraits found, not recruited), with its default weapon.
    /// </summary>
    class MercPortraitRewardItem : RewardItem
    {
        public MercPortraitRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source) { }

        public string GetMercId(PlayerProfileComponent profile)
        {
            return Subtype;
        }

        public override void Claim(World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            var merc = profile.Mercs.FirstOrDefault(x => x.Id == GetMercId(profile));
            if (merc == null)
                profile.Mercs.Add(merc = world.GetMetaGame().GetComponent<MercsComponent>().GetBaseMerc(GetMercId(profile), profile));
            merc.Xp += Quantity;
        }

        public override string GetImage(World world, PlayerProfileComponent profile = null)
        {
            return world.GetMetaGame()?.GetComponent<MercsComponent>()?.GetBuiltMerc(GetMercId(profile), profile)?.Currency?.ImageVect ?? "";
        }
    }

    /// <summary>
    /// Gives the merc's skin (Subtype2) to the player's record of the merc.
    /// </summary>
    class MercSkinRewardItem : RewardItem
    {
        public MercSkinRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source) { }

        public override void Claim(World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            var merc = profile.Mercs.FirstOrDefault(x => x.Id == Subtype);
            if (merc == null)
                profile.Mercs.Add(merc = world.GetMetaGame().GetComponent<MercsComponent>().GetBaseMerc(Subtype, profile));
            if (!merc.Skins.Contains(Subtype2))
                merc.Skins.Add(Subtype2);
        }
    }

    /// <summary>
    /// Gives the camo (Subtype2) of the merc's weapon to the player's record of the merc.
    /// </summary>
    class WeaponCamoRewardItem : RewardItem
    {
        public WeaponCamoRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source) { }

        public override void Claim(World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            var merc = profile.Mercs.FirstOrDefault(x => x.Id == Subtype);
            if (merc == null)
                profile.Mercs.Add(merc = world.GetMetaGame().GetComponent<MercsComponent>().GetBaseMerc(Subtype, profile));
            if (!merc.Camos.Contains(Subtype2))
                merc.Camos.Add(Subtype2);
        }
    }
}
