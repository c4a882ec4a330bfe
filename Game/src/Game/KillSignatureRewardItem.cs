/*
 * Grants and describes a kill-signature customization reward: Subtype picks the kind (Avatar,
 * Sound or Background) and Subtype2 names the specific entry. Claim runs the base claim, then
 * hands Subtype2 to the matching profile method. GetImage, GetName and GetObject build display
 * data, and on a client they fall back to the local profile when none is passed. TrackingId maps
 * the Subtype and Subtype2 pair onto a tracking enum member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
    class KillSignatureRewardItem : RewardItem, TrackableItem
    {
        public GameTrackingComponent.ItemName TrackingId
        {
            get
            {
                // Builds a name such as "PLAYER_AVATAR_x" from Subtype "Avatar" and Subtype2 "x".
                // When no enum member has that name, TryParse leaves the default value.
                var result = default(GameTrackingComponent.ItemName);
                Enum.TryParse<GameTrackingComponent.ItemName>($"PLAYER_{Subtype?.ToUpper()}_{Subtype2}", out result);
                return result;
            }
        }

        public KillSignatureRewardItem() { }

        public KillSignatureRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source) { }

        #region RewardItem implementation
        public override void Claim(Ixtarex.Engine.World world, PlayerProfileComponent profile)
        {
            // The base claim runs even when Subtype2 is null, so only the customization grant is
            // skipped.
            base.Claim(world, profile);

            if (Subtype2 == null) return;

            // Any other Subtype grants nothing beyond the base claim.
            switch (Subtype)
            {
                case "Avatar":
                    profile.AddSignatureAvatar(Subtype2);
                    break;
                case "Sound":
                    profile.AddSignatureSound(Subtype2);
                    break;
                case "Background":
                    profile.AddSignatureBackground(Subtype2);
                    break;
            }

        }

        public override string GetImage(Ixtarex.Engine.World world, PlayerProfileComponent profile = null)
        {
            // On the server no local profile is looked up, so without a passed profile the image
            // is null.
            if (profile == null && !world.IsServer())
                profile = world.GetProfileComponent();

            switch (Subtype)
            {
                case "Avatar":
                    if (profile == null) return null;
                    // An Avatar id missing from the list yields null. Sound and Background instead
                    // take an image keyed by Subtype alone, whatever Subtype2 is.
                    return profile.GetSignatureAvatarsList().FirstOrDefault(x => x.id == Subtype2)?.img;
                case "Sound":
                case "Background":
                    if (profile == null) return null;
                    return profile.GetSignatureImage(Subtype);
            }

            return null;
        }

        public override string GetName(Ixtarex.Engine.World world, PlayerProfileComponent profile = null)
        {
            switch (Subtype)
            {
                case "Background":
                    return "menu.BackgroundButton";
                case "Sound":
                    return "menu.SoundButton";
                case "Avatar":
                    return "menu.EmblemButton";
            }
            // Known subtypes get fixed keys; any other gives, for example, "KillSignature_Foo" for
            // Subtype "Foo".
            return "KillSignature_" + Subtype;
        }

        public override Dictionary<string, object> GetObject(Ixtarex.Engine.World world, PlayerProfileComponent profile = null)
        {
            if (profile == null && !world.IsServer())
                profile = world.GetProfileComponent();
            Dictionary<string, object> baseobj = base.GetObject(world, profile);

            if (Subtype == "Background")
            {
                // A null profile or an unknown id still sets "color", just to null.
                var data = profile?.GetSignatureBackgroundsList().FirstOrDefault(x => x.id == Subtype2);
                baseobj["color"] = data?.value;
            }
            else if (Subtype == "Sound")
            {
                var data = profile?.GetSignatureSoundsList().FirstOrDefault(x => x.id == Subtype2);
                baseobj["locId"] = data?.locId;
                baseobj["isSound"] = true;
            }

            // This is set for every subtype, including unknown ones.
            baseobj["isCustomization"] = true;

            return baseobj;
        }
        #endregion RewardItem implementation
    }
}
