/*
 * Wraps one in-app purchase transaction record held as a JSON object, parsed into typed properties
 * once, in the constructor. A record without "transaction_id" is marked invalid and parsing stops
 * there. Nested billing and item objects become their own types only when present.
 * GetBasicPurchaseInfo reduces the item to a single amount and item type.
 */
using Ixtarex.OnlinePlatform;
using Ixtarex.Util;
using Newtonsoft.Json.Linq;
using System.Linq;
using TransactionResult = Ixtarex.NicePlaySDK.NativeIAP.TransactionState;

namespace Ixtarex.Engine
{
    public class IapTransaction
    {
        /// <summary>
        /// The source object is kept so ToString can render it back as JSON text.
        /// </summary>
        public JObject Json { get; protected set; }

        public string TransactionId { get; protected set; }
        public TransactionResult TransactionState { get; protected set; }
        public string TransactionTime { get; protected set; }

        public int Error { get; protected set; }
        public string ErrorMessage { get; protected set; }
        public string ErrorString { get; protected set; }

        public int PaymentState { get; protected set; }

        public int ProcessCount { get; protected set; }

        public bool Restore { get; protected set; }

        public int SecondsBeforeTransaction { get; protected set; }

        public string Timestamp { get; protected set; }

        public string BillingName { get; protected set; }
        public string BillingType { get; protected set; }
        public IapBillingMethod Billing { get; protected set; }

        public IapStoreItem Item { get; protected set; }

        public bool Valid { get; protected set; }

        public IapTransaction(string jsonString) :
            this(Ixtarex.Util.Json.LoadObject(jsonString))
        {
        }

        public IapTransaction(JObject obj)
        {
            Json = obj;
            Parse();
        }

        private void Parse()
        {
            // Valid is cleared only when transaction_id is missing, and then every other property
            // keeps its default (null strings, zero, false).
            Valid = true;

            if (Json["transaction_id"] == null)
            {
                Valid = false;
                return;
            }

            TransactionId = (string)Json["transaction_id"] ?? "";
            // The number is cast to the enum without a range check, so an undefined number gives
            // an unnamed enum value.
            TransactionState = (TransactionResult)(int)Json["transaction_state"];
            TransactionTime = (string)Json["transaction_time"] ?? "";

            // Numeric and boolean fields use direct casts with no fallback, unlike the string
            // fields that default to "". A missing numeric or boolean key makes the cast throw.
            Error = (int)Json["error"];
            ErrorMessage = (string)Json["error_message"] ?? "";
            ErrorString = (string)Json["error_string"] ?? "";

            PaymentState = (int)Json["payment_state"];

            ProcessCount = (int)Json["process_count"];

            Restore = (bool)Json["restore"];

            SecondsBeforeTransaction = (int)Json["seconds_before_transaction"];

            Timestamp = (string)Json["timestamp"] ?? "";

            BillingName = (string)Json["billing_name"] ?? "";
            BillingType = (string)Json["billing_type"] ?? "";

            // Billing and Item stay null unless the key holds a JSON object.
            if (Json["billing"] is JObject billingDict)
            {
                Billing = new IapBillingMethod(billingDict);
            }

            if (Json["item"] is JObject itemDict)
            {
                Item = new IapStoreItem(itemDict);
            }
        }

        public bool IsCacheInfoMissing()
        {
            // True when the error code is -201 or the record is a restore.
            return Error == -201 || Restore;
        }

        public BasicPurchaseInfo GetBasicPurchaseInfo()
        {
            int amount = 0;
            string itemType = "Unknown";
            // With no Item, the result stays Amount 0 and ItemType "Unknown".
            if (Item != null)
            {
                // Bundles report only their first entry. A first bundle item with Quantity 5 and
                // Item "gems" gives Amount 5 and ItemType "gems". A null or empty list keeps 0 and
                // "Unknown".
                if (Item.ItemType == "bundleable" || Item.ItemType == "bundle")
                {
                    var firstBundleItem = Item.BundleItems?.FirstOrDefault();
                    if (firstBundleItem != null)
                    {
                        amount = firstBundleItem.Quantity;
                        itemType = firstBundleItem.Item;
                    }
                }
                else
                {
                    amount = Item.Quantity;
                    itemType = Item.ItemType;
                }
            }
            return new BasicPurchaseInfo { Amount = amount, ItemType = itemType };
        }

        public override string ToString()
        {
            return Json.ToString();
        }
    }
}
