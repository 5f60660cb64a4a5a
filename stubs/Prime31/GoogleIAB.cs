// Stand-in for Prime31's Google In-App Billing plug-in (GoogleIAB): a billing stand-in that answers unpaid.
// No purchase goes through: every purchase attempt ends in GoogleIABManager.purchaseFailedEvent.
using System.Collections.Generic;

public static class GoogleIAB
{
	/// <summary>The licence key passed to init, kept as given and never used.</summary>
	public static string LicenceKey { get; private set; }

	/// <summary>Every call made, in order, e.g. "purchaseProduct:sku" (for tests and logs).</summary>
	public static readonly List<string> Calls = new List<string>();

	public static void init(string publicKey)
	{
		LicenceKey = publicKey;
		Calls.Add("init");
		GoogleIABManager.Raise(delegate
		{
			if (GoogleIABManager.billingSupportedEvent != null) GoogleIABManager.billingSupportedEvent();
		});
	}

	/// <summary>Answers with the purchases a test has set (none otherwise) and no SKU details.</summary>
	public static void queryInventory(string[] skus)
	{
		Calls.Add("queryInventory:" + string.Join(",", skus ?? new string[0]));
		List<GooglePurchase> owned = new List<GooglePurchase>(GoogleIABManager.OwnedPurchases);
		GoogleIABManager.Raise(delegate
		{
			if (GoogleIABManager.queryInventorySucceededEvent != null)
				GoogleIABManager.queryInventorySucceededEvent(owned, new List<GoogleSkuInfo>());
		});
	}

	/// <summary>Unpaid: the purchase always fails.</summary>
	public static void purchaseProduct(string sku, string developerPayload)
	{
		Calls.Add("purchaseProduct:" + sku);
		GoogleIABManager.Raise(delegate
		{
			if (GoogleIABManager.purchaseFailedEvent != null)
				GoogleIABManager.purchaseFailedEvent("billing unavailable: purchase not made", GoogleIABManager.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE);
		});
	}

	/// <summary>Consumes a purchase a test has set; anything else fails.</summary>
	public static void consumeProduct(string sku)
	{
		Calls.Add("consumeProduct:" + sku);
		GooglePurchase owned = GoogleIABManager.OwnedPurchases.Find(p => p.productId == sku);
		if (owned != null)
		{
			GoogleIABManager.OwnedPurchases.Remove(owned);
			GoogleIABManager.Raise(delegate
			{
				if (GoogleIABManager.consumePurchaseSucceededEvent != null) GoogleIABManager.consumePurchaseSucceededEvent(owned);
			});
		}
		else
		{
			GoogleIABManager.Raise(delegate
			{
				if (GoogleIABManager.consumePurchaseFailedEvent != null) GoogleIABManager.consumePurchaseFailedEvent("item not owned: " + sku);
			});
		}
	}

	public static void unbindService()
	{
		Calls.Add("unbindService");
	}
}
