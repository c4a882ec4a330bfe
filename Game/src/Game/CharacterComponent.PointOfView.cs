/*
 * Equips and shows the character's first-person weapon using merc data from the meta-game.
 * SetPointOfView resolves the player profile, the merc id, the merc specs and the merc profile,
 * and returns false if any of them is missing. It then removes the current weapon if asked, picks
 * the merc's default weapon when none is equipped, and builds the weapon with its attachments.
 * Last, it awaits the weapon's view change and then applies the camo. VisOptim is a small record
 * holding two positions, a visibility flag and a float date.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Engine;
using Ixtarex.Sequences;
using Ixtarex.Util;

namespace Game
{
    public partial class CharacterComponent :
        Component,
        WeaponComponent.ICurrentWeapon,
        Ixtarex.Aspects.IFastAccess
    {
        public class VisOptim
        {
            public float date;
            public Vector3 pos1;
            public Vector3 pos2;
            public bool visible;

            public VisOptim(float date, Vector3 pos1, Vector3 pos2, bool visible)
            {
                this.date = date;
                this.pos1 = pos1;
                this.pos2 = pos2;
                this.visible = visible;
            }
        }
        
        
        
        
        
        public async Task<bool> SetPointOfView(PointOfViewConfig pointOfView, bool replaceCurrent, CancellationToken ct)
        {
            // as soon as we switch to fp, give first gun by default

                if (Player is null)
                    return false;

                // Falls back to the world's profile component when the player has no profile.
                var player = Player?.Profile ?? World.GetProfileComponent();

                var mercId = MercComponent?.Id.ToString();

                if(player is null || mercId == null)
                    return false;
                
                var mercSpecs = World.GetMetaGame()?.GetComponent<MercsComponent>()
                    ?.GetMercSpecs(player.FedId, mercId);
                
                var mercWpnComponent = World.GetMetaGame()?.GetComponent<MercWeaponComponent>();
                
                // Uses the merc entry stored on the profile first, and falls back to the base merc
                // definition only when the profile has no entry with that id.
                var mercProfile = player.Mercs?.FirstOrDefault(m => m.Id == mercId) ?? World.GetMetaGame()?.GetComponent<MercsComponent>()?.GetBaseMerc(mercId, player);
                
                
                if (mercProfile == null || mercSpecs == null)
                    return false;
                
                
                // The old weapon is removed before the new one is added, so with replaceCurrent it
                // is gone even if the call is cancelled later.
                if (replaceCurrent)
                    RemoveCurrentWeapon(false);
                
                //first check if we have a weapon to equip
                if (mercProfile.EquippedWeapon == "")
                {
                    var mercWpnCompo = World.GetMetaGame().GetComponent<MercWeaponComponent>();
                    
                    //attempt to equip a weapon
                    mercWpnCompo.GetMercWeaponSpecs(mercProfile.EquippedWeapon, player.FedId);
                    
                    
                    var wpnSpecs = mercWpnCompo.GetMercWeaponsSpecs(mercProfile.Id, player);

                    foreach (var wp in wpnSpecs)
                    {
                        // Only the exact string YES counts. The first match is unlocked and
                        // equipped, and if nothing matches, EquippedWeapon stays empty.
                        if (wp.IsDefault == "YES")
                        {
                            player.UnlockMercWeapon(mercProfile.Id, wp.Id);
                            mercProfile.EquippedWeapon = wp.Id;
                            break;
                        }
                    }
                    
                }
                
                

                // Attachments come from the equipped weapon's vanilla weapon, while the template
                // is looked up by the weapon's name.
                var attachments = CharacterDatabaseHelper.GetWeaponAttachments(mercWpnComponent.GetMercWeaponSpecs(mercProfile.Id, mercProfile.EquippedWeapon, player).VanillaWeapon);
                var curWeapon = AddWeapon(new WeaponConfig {
                    WeaponTemplate = CharacterDatabaseHelper.GetMercVanillaWeaponTemplateMenu(CharacterDatabaseHelper.GetWeaponNameById(mercProfile.EquippedWeapon)),
                    AttachmentTemplates = attachments
                }, true, true);

                // A camo that is not an integer falls back to index 1: "3" gives 3, while "" or
                // "x" gives 1.
                if (!int.TryParse(mercProfile.EquippedCamo, out var camoIndex))
                    camoIndex = 1;

                await curWeapon.SetPointOfView(new PointOfViewConfig(PointOfView.FirstPerson, null, null, camoIndex), ct);
                // On cancellation the method returns false without applying camo, and the weapon
                // just added stays in place.
                if (ct.IsCancellationRequested) return false;
                curWeapon.ApplyCamo(camoIndex, true);

            return true;
        }
    }
}
