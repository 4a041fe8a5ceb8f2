/// Why a store receipt could not be tracked (PurchaseManager.HandlePurchaseEvent).
public enum PurchaseErrorCodes
{
	/// <summary>
	/// EMPTY_RECEIPT is member 0 and therefore the default value.
	/// </summary>
	EMPTY_RECEIPT,
	EMPTY_TRANSACTION_ID,
	EMPTY_PURCHASE_TOKEN
}
