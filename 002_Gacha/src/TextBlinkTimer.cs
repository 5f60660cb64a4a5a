using UnityEngine;

/// <summary>
/// Shared clock of the blinking texts (MenuTextBlink), so all blinking values on a screen switch
/// together. A screen calls Init when it opens or resets its values and UpdateTimer once per frame.
/// </summary>
public static class TextBlinkTimer {
	// 表示切り替えの間隔 (秒)
	public const float INTERVAL = 1.0f;

	private static float	s_Timer = 0.0f;
	private static bool		s_IsBlink = false;

	public static void Init() {
		Init(false);
	}

	/// <summary>
	/// is_blink true starts on the blink side (the new value) instead of the base text.
	/// </summary>
	public static void Init(bool is_blink) {
		s_Timer = 0.0f;
		s_IsBlink = is_blink;
	}

	public static void UpdateTimer() {
		s_Timer += Time.deltaTime;
		while (s_Timer >= INTERVAL) {
			s_Timer -= INTERVAL;
			s_IsBlink = !s_IsBlink;
		}
	}

	// 点滅側を表示する時間か
	public static bool IsBlink() {
		return s_IsBlink;
	}

	/// <summary>
	/// 0 on the base side to 1 on the blink side, rising and falling over each interval, for the
	/// fading blink.
	/// </summary>
	public static float GetFadeRate() {
		float rate = s_Timer / INTERVAL;
		return s_IsBlink ? (1.0f - rate) : rate;
	}
}
