using UnityEngine;

/// <summary>
/// Text that alternates with a second text and/or colour on the shared TextBlinkTimer, e.g. a
/// stat showing its current value and the value after an upgrade. The component of
/// "prefab/menu/MenuTextBlink Prefab". GetText stays the base text.
/// </summary>
public class MenuTextBlink : MenuText {
	public enum BlinkType {
		SWITCH,		// 切り替え
		FADE,		// フェード
	}

	private bool		m_IsBlinkEnable = false;
	private BlinkType	m_BlinkType = BlinkType.SWITCH;

	private bool		m_IsTextBlink = false;
	private string		m_BlinkText = string.Empty;

	private bool		m_IsColorBlink = false;
	private Color		m_BlinkColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	public void SetBlinkEnable(bool enable) {
		m_IsBlinkEnable = enable;
		UpdateBlink();
	}

	public void SetBlinkType(BlinkType type) {
		m_BlinkType = type;
	}

	public void SetTextBlink(string str) {
		SetTextBlink(str, false);
	}

	/// <summary>
	/// update_now true shows the change at once instead of on the next Update.
	/// </summary>
	public void SetTextBlink(string str, bool update_now) {
		m_IsTextBlink = true;
		m_BlinkText = (str == null) ? string.Empty : str;
		if (update_now) {
			UpdateBlink();
		}
	}

	public void SetColorBlink(Color color) {
		SetColorBlink(color, false);
	}

	public void SetColorBlink(Color color, bool update_now) {
		m_IsColorBlink = true;
		m_BlinkColor = color;
		if (update_now) {
			UpdateBlink();
		}
	}

	public override void SetText(string str) {
		base.SetText(str);
		UpdateBlink();
	}

	protected override void Update() {
		base.Update();
		UpdateBlink();
	}

	private void UpdateBlink() {
		TextMesh mesh = GetTextMesh();
		if (!m_IsBlinkEnable) {
			mesh.text = m_Text;
			mesh.color = m_Color;
			return;
		}

		bool blink = TextBlinkTimer.IsBlink();
		if (m_BlinkType == BlinkType.FADE) {
			// 文字は半分で切り替え、色はなめらかに変える
			float rate = TextBlinkTimer.GetFadeRate();
			mesh.text = (m_IsTextBlink && rate >= 0.5f) ? m_BlinkText : m_Text;
			if (m_IsColorBlink) {
				mesh.color = Color.Lerp(m_Color, m_BlinkColor, rate);
			} else {
				mesh.color = new Color(m_Color.r, m_Color.g, m_Color.b, m_Color.a * (1.0f - rate));
			}
		} else {
			mesh.text = (m_IsTextBlink && blink) ? m_BlinkText : m_Text;
			mesh.color = (m_IsColorBlink && blink) ? m_BlinkColor : m_Color;
		}
	}
}
