// Stand-in for Prime31's GooglePurchase (one purchase in the billing inventory): not its code.
public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased
	}

	public string productId;
	public string originalJson;
	public string signature;
	public GooglePurchaseState purchaseState;
}
