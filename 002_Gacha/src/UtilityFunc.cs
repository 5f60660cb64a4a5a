using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Helpers used all over the game: unix time, JSON of the save classes, hierarchy walks, number
/// formatting, a shake coroutine and the share links.
/// Unix times are seconds since 1970-01-01 UTC; a "local" unix time has the device's UTC offset
/// added, and ConvertUnixTimeToDateTime shows any unix time as it stands (no zone conversion).
/// </summary>
public static class UtilityFunc
{
	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	//-------------------------------------------------------------------------
	// time

	/// <summary>
	/// Unix time of dateTime. A Local or Unspecified time is taken as device-local time.
	/// </summary>
	public static long ConvertDateTimeToUnix(DateTime dateTime)
	{
		return (long)(dateTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
	}

	/// <summary>
	/// The DateTime (Kind Utc) that is unixTime seconds after 1970-01-01 00:00.
	/// </summary>
	public static DateTime ConvertUnixTimeToDateTime(long unixTime)
	{
		return UNIX_EPOCH.AddSeconds(unixTime);
	}

	public static string ConvertUnixTimeToString(long unixTime, string format)
	{
		return ConvertUnixTimeToDateTime(unixTime).ToString(format, CultureInfo.InvariantCulture);
	}

	public static long GetNowTimeUnix()
	{
		return ConvertDateTimeToUnix(DateTime.UtcNow);
	}

	public static long GetNowTimeUnixLocal()
	{
		return GetNowTimeUnix() + GetUtcOffset();
	}

	/// <summary>
	/// The device's offset from UTC in seconds (Japan: 32400).
	/// </summary>
	public static long GetUtcOffset()
	{
		return (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
	}

	/// <summary>
	/// True when now lies within start..end (unix times, both ends included).
	/// </summary>
	public static bool InTime(DateTime now, long start, long end)
	{
		return InTime(ConvertDateTimeToUnix(now), start, end);
	}

	public static bool InTime(long now, long start, long end)
	{
		return start <= now && now <= end;
	}

	//-------------------------------------------------------------------------
	// system

	/// <summary>
	/// First number of SystemInfo.operatingSystem ("Android OS 4.4.2 / API-19" gives 4); 0 when
	/// it has none.
	/// </summary>
	public static int GetOSMajorVersion()
	{
		string os = SystemInfo.operatingSystem;
		if (os == null)
		{
			return 0;
		}
		int i = 0;
		while (i < os.Length && !char.IsDigit(os[i]))
		{
			i++;
		}
		int version = 0;
		while (i < os.Length && char.IsDigit(os[i]))
		{
			version = version * 10 + (os[i] - '0');
			i++;
		}
		return version;
	}

	//-------------------------------------------------------------------------
	// JSON of the save classes

	public static string SerializeObject<T>(T obj)
	{
		return LitJson.JsonMapper.ToJson(obj);
	}

	/// <summary>
	/// Throws on text that is not JSON of T.
	/// </summary>
	public static T DeserializeObject<T>(string json)
	{
		return LitJson.JsonMapper.ToObject<T>(json);
	}

	//-------------------------------------------------------------------------
	// hierarchy

	public static void SetLayerRecursively(GameObject obj, int layer)
	{
		if (obj == null)
		{
			return;
		}
		obj.layer = layer;
		foreach (Transform child in obj.transform)
		{
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	/// <summary>
	/// Turns every renderer of obj and its children on or off.
	/// </summary>
	public static void SetVisibleRecursively(GameObject obj, bool visible)
	{
		if (obj == null)
		{
			return;
		}
		foreach (Renderer r in obj.GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = visible;
		}
	}

	/// <summary>
	/// The first descendant of parent named name (depth first), or null.
	/// </summary>
	public static Transform FindChildRecursively(Transform parent, string name)
	{
		if (parent == null)
		{
			return null;
		}
		foreach (Transform child in parent)
		{
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindChildRecursively(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	//-------------------------------------------------------------------------
	// number text

	/// <summary>
	/// 1234567 gives "1,234,567".
	/// </summary>
	public static string ToStringSeparate(int value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	public static string ToStringSeparate(long value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A number in a string gets separators; other text is returned as it is.
	/// </summary>
	public static string ToStringSeparate(string value)
	{
		long number;
		if (value != null && long.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
		{
			return ToStringSeparate(number);
		}
		return value;
	}

	//-------------------------------------------------------------------------
	// effects

	/// <summary>
	/// Shakes target's local x and y at random by up to magnitude, fading out over time seconds,
	/// then puts it back and calls onEnd.
	/// </summary>
	public static IEnumerator Shaker2D(Transform target, float time, float magnitude, Action onEnd)
	{
		Vector3 basePos = target.localPosition;
		float elapsed = 0.0f;
		while (elapsed < time && target != null)
		{
			float power = magnitude * (1.0f - elapsed / time);
			target.localPosition = new Vector3(
				basePos.x + UnityEngine.Random.Range(-power, power),
				basePos.y + UnityEngine.Random.Range(-power, power),
				basePos.z);
			yield return null;
			elapsed += Time.deltaTime;
		}
		if (target != null)
		{
			target.localPosition = basePos;
		}
		if (onEnd != null)
		{
			onEnd();
		}
	}

	//-------------------------------------------------------------------------
	// share

	public static void OpenMailer(string to, string subject, string body)
	{
		Application.OpenURL("mailto:" + to + "?subject=" + Uri.EscapeDataString(subject ?? string.Empty)
			+ "&body=" + Uri.EscapeDataString(body ?? string.Empty));
	}

	public static void OpenLine(string message)
	{
		Application.OpenURL("line://msg/text/" + Uri.EscapeDataString(message ?? string.Empty));
	}

	public static void OpenTwitter(string message)
	{
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(message ?? string.Empty));
	}
}
