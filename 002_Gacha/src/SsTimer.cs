/*
 * Measures milliseconds from one shared static start mark, using Time.realtimeSinceStartup so time
 * scaling does not affect it.
 */
using UnityEngine;

public class SsTimer
{
	static float _startTime;

	/// <summary>
	/// Call before EndTimer or ElapsedTime; each call resets the mark for all callers.
	/// </summary>
	public static void StartTimer()
	{
		_startTime = Time.realtimeSinceStartup;
	}

	public static void EndTimer(string label)
	{
		// Example: 0.0125 s elapsed logs as 12.5000msec.
		float milli = (Time.realtimeSinceStartup - _startTime) * 1000.0f;
		Debug.Log(label + ": " + milli.ToString("F4") + "msec");
	}

	public static float ElapsedTime()
	{
		float milli = (Time.realtimeSinceStartup - _startTime) * 1000.0f;
		return milli;
	}
}
