// Stand-in for Prime31's GoogleIABManager: the billing events, delivered on the frame after the call as the plug-in's
// Android callbacks would be.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;

	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string> queryInventoryFailedEvent;
	public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string, int> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;

	static readonly Queue<Action> s_Pending = new Queue<Action>();
	static GoogleIABManager s_Instance;

	/// <summary>Queues an event for the next frame (made by the manager object created on first use).</summary>
	internal static void Raise(Action evt)
	{
		s_Pending.Enqueue(evt);
		if (s_Instance == null)
		{
			GameObject go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			s_Instance = go.AddComponent<GoogleIABManager>();
		}
	}

	void Update()
	{
		int n = s_Pending.Count;
		for (int i = 0; i < n; i++)
		{
			s_Pending.Dequeue()();
		}
	}
}
