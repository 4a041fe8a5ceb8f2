/// A purchase queued by a popup and run once the player can afford it (PurchaseManager.ExecutePurchaseActionStack).
public interface IPurchaseAction
{
	void Execute();
}
