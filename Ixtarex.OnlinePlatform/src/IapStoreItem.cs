using System.Collections.Generic;
using System.Linq;
using Ixtarex.Util;
using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
    /// <summary>
    /// An item of the in-app purchase store, parsed from its JSON: what it gives (type and quantity,
    /// or the bundle's items) and its price.
    /// </summary>
    public class IapStoreItem
    {
        public class ItemPricing
        {
            public string CurrencyCode { get; set; }
            public ItemPrice Current { get; set; }
        }

        public class ItemPrice
        {
            public double Price { get; set; }
            public string ContentId { get; set; }
        }

        public string Id { get; private set; }
        public string ItemType { get; private set; }
        public int Quantity { get; private set; }
        public List<OfflineStoreBundleitem> BundleItems { get; private set; }
        public ItemPricing Pricing { get; private set; }

        public IapStoreItem(JObject json)
        {
            Id = json.SafeGetString("id", "");
            ItemType = json.SafeGetString("type", "");
            Quantity = json.SafeGetInt("quantity", 0);
            BundleItems = (json["bundle_items"] as JArray)?.OfType<JObject>().Select(x => new OfflineStoreBundleitem(x)).ToList() ?? new List<OfflineStoreBundleitem>();
            var pricing = json["pricing"] as JObject;
            var current = pricing?["current"] as JObject;
            Pricing = new ItemPricing
            {
                CurrencyCode = pricing.SafeGetString("currency_code", ""),
                Current = new ItemPrice { Price = current.SafeGet("price", 0.0), ContentId = current.SafeGetString("content_id", "") },
            };
        }
    }

    /// <summary>
    /// The billing method of a store transaction, as its JSON gives it.
    /// </summary>
    public class IapBillingMethod
    {
        public IapBillingMethod(JObject json)
        {
            Json = json;
        }

        public JObject Json { get; private set; }
    }
}
