/*
 * Rows of five string fields for merc tiers, collected by a table type that adds nothing to its
 * case-insensitive base.
 */
using Ixtarex.Engine.TableLoader;

namespace Game
{
    public class MercTiers : GenericElement<string>
    {
        public string Id { get; set; }

        public string LocId { get; set; }

        public string Image { get; set; }

        public string Skin { get; set; }

        public string Color { get; set; }
    }

    public class MercTiersCollection : CaseInsensitiveTable<MercTiers>
    {   
    }
}
