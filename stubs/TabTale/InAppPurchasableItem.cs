// Stand-in for the publisher's SDK: the item a purchase or restore reports.
namespace TabTale
{
    public class InAppPurchasableItem
    {
        public string id;
        public string currency;
        public string transactionId;
        public string receipt;
    }
}
