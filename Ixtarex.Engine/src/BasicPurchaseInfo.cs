/*
 * Holds one purchase's amount and item type, defaulting to 0 and "Unknown".
 */
namespace Ixtarex.Engine
{
    public class BasicPurchaseInfo
    {
        public int Amount { get; set; }
        public string ItemType { get; set; } = "Unknown";
    }
}
