/*
 * Carries an order's result from OrderPurchaseAsync to ValidatePurchaseReceiptAsync within
 * PurchaseProductAsync; its three values are fixed by a constructor and only read afterwards.
 */
namespace QuaraVio.Store.StoreEntities
{
    /// <summary>
    /// A structure containing data from virtual store purchases.
    /// </summary>
    public struct VirtualStorePurchaseReceipt
    {
        private string receiptId;
        private string receiptData;
        private string receiptSignature;

        public VirtualStorePurchaseReceipt(string newReceiptId, string newReceiptData, string newReceiptSignature)
        {
            receiptId = newReceiptId;
            receiptData = newReceiptData;
            receiptSignature = newReceiptSignature;
        }

        /// <summary>
        /// For receipts without a signature: it sets the signature to an empty string rather than
        /// null, whereas a default-constructed receipt leaves all three fields null.
        /// </summary>
        public VirtualStorePurchaseReceipt(string newReceiptId, string newReceiptData)
        {
            receiptId = newReceiptId;
            receiptData = newReceiptData;
            receiptSignature = string.Empty;
        }

        public string ReceiptData
        {
            get { return receiptData; }
        }

        public string ReceiptId
        {
            get { return receiptId; }
        }

        public string ReceiptSignature
        {
            get { return receiptSignature; }
        }
    }
}
