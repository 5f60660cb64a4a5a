/*
 * Shows a message window with a speaker name, an optional face sprite and text that appears a few
 * characters at a time, driven by a per-frame phase machine in Update. Callers set the text or a
 * string-table label, plus an optional name, face and voice. Update then opens the window, reveals
 * the text, waits for a touch or a timer, and either loads the next numbered label or closes. The
 * window's open and close states are read from its sprite's current animation frame against the
 * inspector frame numbers. A callback set through SetCallBack runs after an animated close
 * finishes.
 */
using UnityEngine;
using System.Collections;


public class FaceMessageWindow : MonoBehaviour
{
	public enum DrawPos
	{
		Low,
		Mid,
		Top,
		None,
	}

	public enum CharAnim
	{
		Normal,
		Reaction,
	}

	public int WndAnimStartFrame = 0;
	public int WndAnimEndFrame = 0;
	public int WndAnimBackFrame = 0;
	public int WndAnimOpenFrame= 0;
	public int WndAnimCloseFrame= 0;

	public bool NoTouchMode = false;

	public SsSprite ObjWindow;

	public TextMesh ObjText;

	public TextMesh ObjName;

	public SsSprite ObjFace;

	string	m_DrawText;
	float	m_DrawSecCount;
	int		m_DrawTextLength;
	string	m_TextLabel;
	float	m_TimeLimit;
	int	m_voicePilotID;
	string	m_voiceName;
	string	m_voicePlayPoint;

	enum Phase
	{
		None,
		Init,
		FadeIn,
		TextAppearing,
		WaitNext,
		WaitTouch,
		WaitTime,
		Next,
		FadeOut,
		FadeWait,
		End,
	}

	Phase	m_Proc = Phase.None;

	System.Action	EndCallBack = null;

	public void SetCallBack(System.Action callback)
	{
		this.EndCallBack = callback;
	}

	public void Open()
	{
		// Returns early only when the window is already open and active. SetText deactivates the
		// window, so it gets a fresh open animation, while a chained label from SetTextLabel
		// reuses the window that is already open.
		if(this.isOpenComp() && this.ObjWindow.gameObject.activeSelf)
		{ return; }

		this.StartCoroutine(this.OpenWindow());
	}

	public void Close(bool suddenly = false)
	{
		if(this.isCloseComp())
		{ return; }

		// An instant close clears the callback without calling it and jumps straight to End.
		if(suddenly)
		{
			this.ObjText.gameObject.SetActive(false);
			this.ObjName.gameObject.SetActive(false);
			if(this.ObjFace)
			{
				this.ObjFace.gameObject.SetActive(false);
			}
			this.ObjWindow.gameObject.SetActive(false);

			this.EndCallBack = null;
			m_Proc = Phase.End;
		}
		else
		{
			StartCoroutine(CloseWindow());
		}
	}

	/// <summary>
	/// Text, name and face stay hidden until the forward animation passes WndAnimOpenFrame.
	/// </summary>
	IEnumerator OpenWindow()
	{
		ObjWindow.gameObject.SetActive(true);

		ObjText.gameObject.SetActive(false);
		ObjName.gameObject.SetActive(false);
		if(this.ObjFace)
		{
			this.ObjFace.gameObject.SetActive(false);
		}
		
		ObjWindow.SetStartEndBackFrame(WndAnimStartFrame, WndAnimEndFrame, WndAnimBackFrame);
		ObjWindow.SetPlayDirection(SsAnimePlayDirection.Forward, false);
		ObjWindow.PlayCount = 0;
		ObjWindow.ResetAnimationStatus();
		ObjWindow.Play();
		yield return null;
		while(!isOpenComp())
		{ yield return null; }
		ObjText.gameObject.SetActive(true);
		ObjName.gameObject.SetActive(true);
		if(this.ObjFace)
		{
			this.ObjFace.gameObject.SetActive(true);
		}
	}
	public bool isOpenComp()
	{
		return ObjWindow.AnimFrame > WndAnimOpenFrame;
	}
	public bool isCloseComp()
	{
		return ObjWindow.AnimFrame <= WndAnimCloseFrame;
	}

	IEnumerator CloseWindow()
	{
		ObjText.gameObject.SetActive(false);
		ObjName.gameObject.SetActive(false);

		if(this.ObjFace)
		{
			this.ObjFace.gameObject.SetActive(false);
		}

		// Plays the window animation in reverse once, down to WndAnimCloseFrame. The callback
		// fires only after that frame is reached and the window is deactivated.
		ObjWindow.SetStartEndFrame(WndAnimCloseFrame, WndAnimOpenFrame);
		ObjWindow.SetPlayDirection(SsAnimePlayDirection.Reverse, false);
		ObjWindow.PlayCount = 1;
		ObjWindow.ResetAnimationStatus();
		ObjWindow.Play();

		while(!isCloseComp())
		{ yield return null; }
		ObjWindow.gameObject.SetActive(false);

		if(EndCallBack != null)
		{
			EndCallBack();
			EndCallBack = null;
		}
	}

	public void SetName(string name)
	{
		ObjName.text = name;
	}

	public void SetText(string str)
	{
		ObjText.text = string.Empty;
		m_DrawText = str;
		m_TextLabel = string.Empty;
		m_Proc = Phase.Init;
		m_voiceName = string.Empty;
		this.ObjWindow.gameObject.SetActive(false);
	}

	public void SetTextLabel(string label)
	{
		ObjText.text = string.Empty;
		m_TextLabel = label;
		m_voiceName = string.Empty;
		m_Proc = Phase.Init;
	}

	public void SetVoice(int pilotID, string voice, string point)
	{
		m_voiceName = voice;
		m_voicePilotID = pilotID;
		m_voicePlayPoint = point;
	}

	// 顔indexで指定
	public void SetFaceIndex(int index) {
		// Setting the start, end and current frame to the same index holds the face sprite on one
		// frame.
		ObjFace.EndFrame = ObjFace.StartFrame = ObjFace.AnimFrame = index;
	}

	public bool IsDrawText()
	{
		return m_Proc == Phase.TextAppearing;
	}

	public bool IsEnd()
	{
		return m_Proc == Phase.End;
	}

	public bool IsIdle()
	{
		return m_Proc == Phase.End || m_Proc == Phase.None;
	}

	/// <summary>
	/// DrawPos.None leaves the current position unchanged.
	/// </summary>
	public void SetPos(DrawPos pos, float _z = 0f)
	{
		switch(pos)
		{
			case DrawPos.Low:
				transform.localPosition = new Vector3(0, -250, _z);
				break;
			case DrawPos.Mid:
				transform.localPosition = new Vector3(0, 0, _z);
				break;
			case DrawPos.Top:
				transform.localPosition = new Vector3(0, 250, _z);
				break;

		}
	}

	public bool IsTouch()
	{
		if( Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended )
		{	// スマホ
			// Screen.height * 8/9 is integer arithmetic. For example, 1080 * 8 / 9 = 960, so
			// releases at y 960 or above do not count.
			if(Input.GetTouch(0).position.y < Screen.height * 8/9)
			{	// 画面の最下部付近を押したとき以外は、文字送りを許可
				return true;
			}
		}
		if( Input.GetMouseButtonUp(0))
		{	// マウス(テスト用)
			if( Input.mousePosition.y < Screen.height * 8/9)
			{
				return true;
			}
		}
		return false;
	}

	void Awake()
	{
		ObjText.text = string.Empty;
		ObjName.gameObject.SetActive(false);
		ObjText.gameObject.SetActive(false);
	}

	void Init ()
	{

	}

	void OnDestroy(){
	}

	Transform faceNullTrans;
	public Transform CreateNull(string nullName) {
		// Only the first call builds the transform, and later calls return it whatever name they
		// pass.
		if(!faceNullTrans) {
			faceNullTrans = ObjWindow.GetPart(nullName).CreateTransform();
		}
		return faceNullTrans;
	}

	// Update is called once per frame
	void Update ()
	{
		switch(m_Proc)
		{
		case Phase.None:
			break;

		case Phase.Init:
			// When a label is set and the string table has no entry for it, the label is cleared
			// and the window goes straight to closing. Otherwise GetText fills m_DrawText.
			if(!string.IsNullOrEmpty(m_TextLabel) && !StringTable.Instance.GetText(m_TextLabel, ref m_DrawText))
			{
				m_TextLabel = string.Empty;
				m_Proc = Phase.FadeOut;
			}
			else
			{
				if(m_DrawText.IndexOf("{0}") != -1)
				{
					// Text containing "{0}" gets the user name put in its place.
					m_DrawText = string.Format(m_DrawText, UserStatusManager.GetUserName());
				}
				m_DrawSecCount = 0.0f;
				m_DrawTextLength = 0;
				
				Open();
				m_Proc = Phase.FadeIn;
			}
			break;

		case Phase.FadeIn:
			// Text starts appearing once the open animation reaches WndAnimBackFrame. The voice
			// plays only if one was set and the current label ends with its play point.
			if(ObjWindow.AnimFrame >= WndAnimBackFrame)
			{
				m_Proc = Phase.TextAppearing;

				if(!string.IsNullOrEmpty(m_voiceName) && m_TextLabel.EndsWith(m_voicePlayPoint))
					SoundPlayer.PlayVoice(m_voicePilotID, m_voiceName);
			}
			break;

		case Phase.TextAppearing:
			// About 50 characters per second. At 60 fps, each frame adds about 0.83, so the
			// visible length grows by about one character per frame, and the text is rewritten
			// only when that whole number changes.
			float SecLatterCount = 50.0f;
			m_DrawSecCount += Time.deltaTime * SecLatterCount;
			if(!NoTouchMode && IsTouch())
			{
				// A touch shows the whole text at once and skips to waiting.
				m_DrawSecCount = m_DrawText.Length;
				m_DrawTextLength = 0;
				ObjText.text = m_DrawText;
				m_Proc = Phase.WaitNext;
			}
			else
			{
				int DrawLength = (int)m_DrawSecCount;
				if(m_DrawTextLength != DrawLength)
				{
					m_DrawTextLength = DrawLength;
					if(DrawLength >= m_DrawText.Length)
					{
						ObjText.text = m_DrawText;
						m_Proc = Phase.WaitNext;
					}
					else
					{
						ObjText.text = m_DrawText.Substring(0, DrawLength);
					}
				}
			}
			break;

		case Phase.WaitNext:
			if(NoTouchMode)
			{
				m_Proc = Phase.WaitTime;
				// Without touch input, each message stays up for 3 seconds.
				m_TimeLimit = 3f;
			}
			else
			{
				m_Proc = Phase.WaitTouch;
			}
			break;
		
		case Phase.WaitTime:
			m_TimeLimit -= Time.deltaTime;
			if( m_TimeLimit <= 0f )
				m_Proc = Phase.Next;
			break;

		case Phase.WaitTouch:
			if(IsTouch())
			{
				m_Proc = Phase.Next;
			}
			break;

		case Phase.Next:
			if(m_TextLabel == string.Empty)
			{	// 次ラベルなし、フェードアウト
				m_Proc = Phase.FadeOut;
			}
			else
			{
				// The next label is found by stepping its last two characters. For example,
				// "msg_05" becomes "msg_06" and "msg_a" becomes "msg_b". Any other ending closes
				// the window, and Init then looks up the new label.
				string lastStr = m_TextLabel.Substring(m_TextLabel.Length - 2, 2);
				int LabelNumber = 0;
				if(int.TryParse(lastStr, out LabelNumber))
				{	// 2ケタ文字数値なら次ラベルに切り替え
					m_TextLabel = m_TextLabel.Substring(0, m_TextLabel.Length - 2) + (LabelNumber+1).ToString("00");
				}
				else if(lastStr[0] == '_')
				{
					lastStr = "_" + ((char)(lastStr[1]+1)).ToString();
					m_TextLabel = m_TextLabel.Substring(0, m_TextLabel.Length - 2) + lastStr;
				}
				else
				{
					m_Proc = Phase.FadeOut;
					break;
				}
				m_Proc = Phase.Init;
			}
			break;

		case Phase.FadeOut:
			Close();
			m_Proc = Phase.FadeWait;
			break;

		case Phase.FadeWait:
			if(isCloseComp())
			{	// 終了
				m_Proc = Phase.End;
			}
			break;

		case Phase.End:
			break;
		
		}
	}
}
