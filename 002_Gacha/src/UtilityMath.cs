using System;

public static class UtilityMath
{
	/// <summary>
	/// from..to by t, with t held to 0..1.
	/// </summary>
	public static float Lerp(float from, float to, float t)
	{
		if (t < 0.0f) t = 0.0f;
		if (t > 1.0f) t = 1.0f;
		return from + (to - from) * t;
	}

	/// <summary>
	/// value held to min..max.
	/// </summary>
	public static T ClipValue<T>(T value, T min, T max) where T : IComparable<T>
	{
		if (value.CompareTo(min) < 0) return min;
		if (value.CompareTo(max) > 0) return max;
		return value;
	}
}
