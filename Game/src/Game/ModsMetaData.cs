/*
 * Static mod definitions loaded from tables. ModMetaData maps one mod row's columns, and its
 * collection can find a mod by rarity. ModsMetaDataSpecs describes one attachment subcategory,
 * keyed by its name, and holds per-rarity images filled through SetImage.
 * ModsMetaDataSpecsCollection lists the subcategories belonging to a category.
 */
using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;
using Ixtarex.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class ModMetaData : WeaponMetaStatsDataHolder, GenericElement<string>
    {
        public enum Category
        {
            Attachment,
            Merc,
            Ability,
            Passive
        }
        public enum Subcategory
        {
            Scope,
            Muzzle,
            Magazine,
            Grip,
            Other   // Should ideally be null or empty.
        }

        /// <summary>
        /// ColumnName attributes bind table headers to properties, so Index fills Id and
        /// AttachmentRarity fills Rarity.
        /// </summary>
        [ColumnName("Index")]
        public string Id { get; set; }
        [ColumnName("Category")]
        public Category MainCategory { get; set; }
        public string SubCategory { get; set; }
        [ColumnName("AttachmentRarity")]
        public string Rarity { get; set; }
        [ColumnName("ModTemplate")]
        public string Template { get; set; }

        [ColumnName("3DModel.HighPoly")]
        public string ModelHighPoly { get; set; }
        [ColumnName("3DModel.LowPoly")]
        public string ModelLowPoly { get; set; }

        [ColumnName("Picture")]
        public string Image { get; set; }
        [ColumnName("TagName")]
        public string LocId { get; set; }
        [ColumnName("TagDescription")]
        public string DescLocId { get; set; }

    }

    public class ModsMetaDataCollection : CaseInsensitiveTable<ModMetaData>
    {
        /// <summary>
        /// Returns the first mod, in the table's key enumeration order, whose Rarity equals the
        /// argument by exact, case-sensitive comparison, or null when none does.
        /// </summary>
        public ModMetaData Find(string rarity)
        {
            foreach (var key in Table.Keys)
            {
                var data = Table[key];
                if (data.Rarity == rarity)
                {
                    return data;
                }
            }

            return null;
        }
    }

    public class ModsMetaDataSpecs : GenericElement<string>
    {
        /// <summary>
        /// The row key is the AttachmentName column, so each subcategory appears once per table.
        /// </summary>
        public string Id => SubCategory;

        [ColumnName("AttachmentName")]
        public string SubCategory { get; set; }
        [ColumnName("Family")]
        public ModMetaData.Category Category { get; set; }
        public string Table { get; set; }

        /// <summary>
        /// Not loaded from the table; it starts empty and only SetImage fills it.
        /// </summary>
        private Dictionary<int, string> imagesByRarity;

        public void SetImage(int rarity, string image)
        {
            // Adding then assigning acts as an insert-or-overwrite, so calling it twice for one
            // rarity keeps the last image.
            if (!imagesByRarity.Keys.Contains(rarity)) imagesByRarity.Add(rarity, "");
            imagesByRarity[rarity] = image;
        }

        public string GetImage(int rarity)
        {
            // Unknown rarities yield an empty string rather than null.
            if (imagesByRarity.Keys.Contains(rarity)) return imagesByRarity[rarity];
            return "";
        }

        public ModsMetaDataSpecs()
        {
            imagesByRarity = new Dictionary<int, string>();
        }
    }

    public class ModsMetaDataSpecsCollection : CaseInsensitiveTable<ModsMetaDataSpecs>
    {
        /// <summary>
        /// Collects every subcategory whose Category matches, in the table's enumeration order; the
        /// result is empty when none match.
        /// </summary>
        public List<string> FindAllSubCategories(ModMetaData.Category category)
        {
            var subcategories = new List<string>();

            Table.ForEach(specs =>
            {
                if (specs.Value.Category == category)
                {
                    subcategories.Add(specs.Value.SubCategory);
                }
            });

            return subcategories;
        }
    }
}
