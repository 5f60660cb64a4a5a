// Stand-in for the FelloPush push/local-notification plug-in: records the scheduled and cancelled notifications.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FelloPush : MonoBehaviour
{
	static FelloPush s_Instance;

	/// <summary>Notifications scheduled and not cancelled, by tag: text and time.</summary>
	public readonly Dictionary<string, KeyValuePair<string, DateTime>> Scheduled = new Dictionary<string, KeyValuePair<string, DateTime>>();

	/// <summary>Every call made, e.g. "Schedule:tag" or "Cancel:tag".</summary>
	public readonly List<string> Calls = new List<string>();

	public static FelloPush Instance
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject go = new GameObject("FelloPush");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<FelloPush>();
			}
			return s_Instance;
		}
	}

	public void ScheduleLocalNotification(string message, DateTime time, string tag)
	{
		Calls.Add("Schedule:" + tag);
		Scheduled[tag] = new KeyValuePair<string, DateTime>(message, time);
	}

	public void CancelLocalNotification(string tag)
	{
		Calls.Add("Cancel:" + tag);
		Scheduled.Remove(tag);
	}
}
