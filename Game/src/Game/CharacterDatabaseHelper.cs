using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;

namespace Game
{
	/// <summary>
	/// One base (vanilla) weapon: its menu template and the templates of its attachments
	/// (separated by ';').
	/// </summary>
	public class WeaponSpecs : GenericElement<string>
	{
		public string Id { get; set; }
		public string MenuTemplate { get; set; }
		public string Attachments { get; set; }
	}

	public class WeaponSpecsCollection : CaseInsensitiveTable<WeaponSpecs>
	{
	}

	/// <summary>
	/// Looks up the weapons of the characters in the game's tables: the merc weapons
	/// ("MercWeapons") and the base weapons they are made from ("Weapons").
	/// </summary>
	public static class CharacterDatabaseHelper
	{
		private static MercWeaponSpecsCollection mercWeapons;
		private static WeaponSpecsCollection weapons;

		private static MercWeaponSpecsCollection MercWeapons => mercWeapons ?? (mercWeapons = Database.Current.GetTable<MercWeaponSpecsCollection>("MercWeapons"));
		private static WeaponSpecsCollection Weapons => weapons ?? (weapons = Database.Current.GetTable<WeaponSpecsCollection>("Weapons"));

		/// <summary>
		/// The base weapon a merc weapon is made from; null for an unknown id.
		/// </summary>
		public static string GetWeaponNameById(string weaponId)
		{
			return string.IsNullOrEmpty(weaponId) ? null : MercWeapons?[weaponId]?.VanillaWeapon;
		}

		/// <summary>
		/// The template of a base weapon as the menu and the first-person view show it.
		/// </summary>
		public static string GetMercVanillaWeaponTemplateMenu(string weaponName)
		{
			return string.IsNullOrEmpty(weaponName) ? null : Weapons?[weaponName]?.MenuTemplate;
		}

		public static List<string> GetWeaponAttachments(string vanillaWeapon)
		{
			var attachments = string.IsNullOrEmpty(vanillaWeapon) ? null : Weapons?[vanillaWeapon]?.Attachments;
			return attachments == null ? new List<string>() : attachments.Split(';').Where(x => x.Length > 0).ToList();
		}
	}
}
