/*
 * Builds one bundle entry from a JSON object into read-only properties, giving the SafeGet helpers
 * an empty string, zero and null as defaults.
 */
using Ixtarex.Util;
using Ixtarex.Collections;
using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
    public class OfflineStoreBundleitem
    {
        public string Item { get; private set; }
        public int Quantity { get; private set; }
        public int? ReplacedQuantity { get; private set; }
        /// <summary>
        /// Promo status comes only from ReplacedQuantity, so any non-null replaced_quantity value
        /// marks a promo.
        /// </summary>
        public bool HasPromo { get { return ReplacedQuantity.HasValue; } }

        public OfflineStoreBundleitem(JObject jsonBundleItem)
        {
            Item = jsonBundleItem.SafeGetString("item", "");
            Quantity = jsonBundleItem.SafeGetInt("quantity", 0);
            ReplacedQuantity = jsonBundleItem.SafeGet<int?>("replaced_quantity", default(int?));
        }
    }
}
