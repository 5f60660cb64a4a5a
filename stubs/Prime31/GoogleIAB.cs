// Stand-in for Prime31's Google In-App Billing plug-in (GoogleIAB): a billing stand-in that answers unpaid.
// No purchase goes through: every purchase attempt ends in GoogleIABManager.purchaseFailedEvent.
using System.Collections.Generic;

public static class GoogleIAB
{
	public static void init(string publicKey)
	{
		GoogleIABManager.Raise(delegate
		{
			if (GoogleIABManager.billingSupportedEvent != null) GoogleIABManager.billingSupportedEvent();
		});
	}

	/// <summary>Answers with no purchases and no SKU details.</summary>
	public static void queryInventory(string[] skus)
	{
		GoogleIABManager.Raise(delegate
		{
			if (GoogleIABManager.queryInventorySucceededEvent != null)
				GoogleIABManager.queryInventorySucceededEvent(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
		});
	}

	/// <summary>Unpaid: the purchase always fails.</summary>
	public static void purchaseProduct(string sku, string developerPayload)
	{
		GoogleIABManager.Raise(delegate
		{
			if (GoogleIABManager.purchaseFailedEvent != null)
				GoogleIABManager.purchaseFailedEvent("billing unavailable: purchase not made", GoogleIABManager.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE);
		});
	}

	/// <summary>Nothing is owned: consuming always fails.</summary>
	public static void consumeProduct(string sku)
	{
		GoogleIABManager.Raise(delegate
		{
			if (GoogleIABManager.consumePurchaseFailedEvent != null) GoogleIABManager.consumePurchaseFailedEvent("item not owned: " + sku);
		});
	}

	public static void unbindService()
	{
	}
}
