/*
 * Runs the in-battle options popup. Awake adds a dark backing plane. Start waits one frame, loads
 * the saved option data into four toggle buttons, and then attaches handlers that write each
 * change back into that data and apply it at once. Close shrinks the panel, hides the plane, logs
 * and saves the options, and destroys the object when the tween ends.
 */
using UnityEngine;
using System.Collections;

public class BattleOption : MonoBehaviour {
	
	public BattleButtonTwin BgmOnButton;
	public BattleButtonTwin SeOnButton;
	public BattleButtonTwin VoiceOnButton;
	public BattleButtonTwin IconOnButton;
	
	public float fadeColor = 0.75f;
	private bool isClosing;
	ColorPlate m_FadePlane;
	private float currentAlpha;

	// Use this for initialization
	void Awake () {
		m_FadePlane = ColorPlate.Create(gameObject , "_FadePlane");
		m_FadePlane.SetPosition( new Vector3( 0,0,1));
		// The plane sits one unit behind the panel in local z and is tinted black with alpha
		// fadeColor.
		m_FadePlane.SetSize( 1278 , 2272);
		m_FadePlane.SetColor( new Color( 0,0,0,fadeColor));
	}

	// Use this for initialization
	IEnumerator Start () {
		//最初のフレームでルート化などを行った後の情報を入手
		yield return null;
		
		//ログ情報からオプション調整の最終データを入手
		LogManager.OptionData op_data = LogManager.GetOptionData();
		
		//ON使用でリスナに通知
		BgmOnButton.On = op_data.Bgm;
		// The initial values are set before any handler is attached, so loading them triggers no
		// mute or HUD update.
		SeOnButton.On = op_data.Se;
		VoiceOnButton.On = op_data.Voice;
		IconOnButton.On = op_data.BattleIconDisp;
		
		//リスナにイベント通知先＆通知内容として、データを更新するメソッドを追加
		BgmOnButton.OnButtonChange += delegate(bool b ) { op_data.Bgm = b ; SoundPlayer.MuteBGM(!b); };
		SeOnButton.OnButtonChange += delegate(bool b ) { op_data.Se = b ; SoundPlayer.MuteSE(!b); };
		VoiceOnButton.OnButtonChange += delegate(bool b ) { op_data.Voice = b ; SoundPlayer.MuteVoice(!b); };
		IconOnButton.OnButtonChange += delegate(bool b ) { op_data.BattleIconDisp = b ; HudLayoutManager.Instance.UpdateWeponIconDisp(); };

		m_FadePlane.SetVisible(true);
	}
	

	void OnEnable()
	{
        //ポップアップウインドウ的な開き方
        gameObject.transform.localScale = new Vector3(1, 0.1f, 1);
        // The panel opens by growing y from 0.1 to 1 over 0.2 s.
        iTween.ScaleTo(gameObject, iTween.Hash("y", 1f, "easeType", "easeOutExpo", "loopType", "none", "time", 0.2f));
	}
	
	public void Close(){
		// isClosing stops a second Close from starting another tween and saving again.
		if(isClosing){ return; }
		// iTween calls TweenCompleteHandler by name on this object when the 0.15 s x-shrink
		// finishes, so renaming that method stops the object from being destroyed.
		iTween.ScaleTo(gameObject , iTween.Hash("x", 0.1f, "easeType", "easeInBack", "loopType", "none", "time" , 0.15f , "oncomplete", "TweenCompleteHandler"));
		isClosing = true;
		m_FadePlane.SetVisible(false);
		
		LogManager.AddLog(LogFormat.Option());
		LogManager.Save(true, true, true);
	}
	public void TweenCompleteHandler () {
		//スケールが戻ったら削除[永続的な情報の設定は上部のイベント参照]
		if(gameObject) {
			Destroy(gameObject);
		}
	}
}
