// Stand-in for Prime31's GooglePurchase: one purchase as Google Play reports it.
public class GooglePurchase
{
	public string productId;
	public string originalJson;
	public string signature;

	public override string ToString()
	{
		return "<GooglePurchase> productId: " + productId;
	}
}
