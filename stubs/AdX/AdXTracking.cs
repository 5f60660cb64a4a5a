// Stand-in for the AD-X tracking plug-in (AdXTracking): records each call and sends nothing.
using System.Collections.Generic;

public static class AdXTracking
{
	/// <summary>Every call made, e.g. "SendAdXEvent:Launch" with its arguments.</summary>
	public static readonly List<string[]> Calls = new List<string[]>();

	public static void reportAppOpen(string clientId, string appStoreId)
	{
		Calls.Add(new string[] { "reportAppOpen", clientId, appStoreId });
	}

	public static void SendAdXEvent(string clientId, string eventName)
	{
		Calls.Add(new string[] { "SendAdXEvent", clientId, eventName });
	}

	public static void SendAdXEvent(string clientId, string eventName, string data, string currency)
	{
		Calls.Add(new string[] { "SendAdXEvent", clientId, eventName, data, currency });
	}
}
