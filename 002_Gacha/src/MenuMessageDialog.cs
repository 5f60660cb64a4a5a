/*
 * Shows one modal message window with up to two buttons. Awake builds the root, the dimming plate,
 * the window sprite, the title, the title line, the message and two MenuDialogBtn objects, with
 * collisions named after this GameObject. Each Disp variant checks priority, picks a window sprite
 * and layout, then calls _Disp. _Disp fills in the text, chooses buttons by Type, starts the open
 * tween and optionally fades in the background and plays a sound. A button release calls
 * HideWindow, which starts the close tween, re-enables CircleMenu and runs the callback.
 * CloseHandler then deactivates the object and clears the UseBG and PlaySE flags, so those must be
 * set again before each Disp.
 */
using System;
using UnityEngine;

public class MenuMessageDialog : MonoBehaviour
{
	// Priority passed to Disp (prio): a shown dialog is only replaced by an equal or higher one.
	public static class DialogPriority
	{
		public const int Default = 0;
	}


	/// <summary>
	/// Both durations are in seconds and are passed to iTween as "time".
	/// </summary>
	private const float OPEN_SEC = 0.2f;
	private const float CLOSE_SEC = 0.1f;
	
	public enum Size
	{
		Small,
		Medium,
		Large,
	}
	
	public delegate void BtnCallback(bool isYes);
	public delegate void WindowOpenCallback();
	
	/// <summary>
	/// _Disp shows buttons only for Ok, YesNo, Update, RetryPurchase and Retry; Purchase and
	/// MessageOnly leave both buttons hidden.
	/// </summary>
	public enum Type{
		Ok,
		YesNo,
		Update,
		Purchase,
		RetryPurchase,
		Retry,
		MessageOnly,
		
		Max
	}
	
	private Type m_Type;
	
	private GameObject m_Root;
	
	private MenuText m_TitleText;
	
	private GameObject m_TitleLineSprite;
	
	private MenuText m_MenuText;
	
	private MenuDialogBtn m_Btn1;
	
	private MenuDialogBtn m_Btn2;

	/// <summary>
	/// Each is prefixed with the GameObject name and "_", so several dialogs get distinct
	/// collisions. ProcBtnTouchEnded rebuilds the same composite name to spot button 2.
	/// </summary>
	private string COL_NAME1 = "Dialog_BtnCol_1";
	private string COL_NAME2 = "Dialog_BtnCol_2";

	protected BtnCallback m_CallbackProc;  //! コールバック関数
	protected WindowOpenCallback m_OpenCallbackProc;  //! 開くときのコールバック関数

	GameObject m_ObjBaseSprite;
	ColorPlate m_BG;
	bool m_UseBG;
	bool m_PlaySE;
	/// <summary>
	/// Priority of the dialog currently shown; Disp calls compare against it.
	/// </summary>
	int m_Priority;

	/// <summary>
	/// Stays true during the close tween, until CloseHandler deactivates the object.
	/// </summary>
	public bool IsDisp(){
		return gameObject.activeSelf;
	}

	public string GetText()
	{
		return m_MenuText.GetText();
	}

	public void UseBG()
	{
		m_UseBG = true;
	}

	public void PlaySE(){
		m_PlaySE = true;
	}

	/// <summary>
	/// Rejects a request only while shown and when the stored priority is strictly higher. With 2
	/// shown, a prio of 1 is refused and a prio of 2 replaces the dialog. A hidden dialog accepts
	/// any prio.
	/// </summary>
	private bool SetPriority(int prio)
	{
		if( IsDisp() && m_Priority > prio )
		{
			return false;
		}
		m_Priority = prio;
		return true;
	}

	public void Disp( 
		string title, 
		string message, 
		Type type, 
		BtnCallback proc,
		int prio = 0)
	{
		if( !SetPriority(prio) ){
			return;
		}
		//小　2個
		m_ObjBaseSprite.transform.localPosition = new Vector3(0,0,0);
		MenuSprite baseSprite = m_ObjBaseSprite.GetComponent<MenuSprite>();
		// "a\nb\nc\nd" splits into 4 lines, which exceeds 3, so the taller S2 window is used and
		// the buttons drop to y -100.
		if( message.Split('\n').Length > 3 )
		{
			baseSprite.ChangeAnime("ssa/Dialog/assets/dialog_win_S2_ssa",1);
			m_Btn1.SetYPos(-100);
			m_Btn2.SetYPos(-100);
		}
		else
		{
			baseSprite.ChangeAnime("ssa/Dialog/assets/dialog_win_S_ssa",1);
			m_Btn1.SetYPos(-65);
			m_Btn2.SetYPos(-65);
		}
		m_TitleText.gameObject.transform.localPosition = new Vector3(-230,118,-10);
		m_MenuText.gameObject.transform.localPosition = new Vector3(0,20,-10);
		m_TitleLineSprite.SetActive(true);
		// Only an empty title moves the message up and hides the line; a null title still gets
		// "Infomation." from _Disp, with the line shown.
		if( title == string.Empty ){
			m_MenuText.gameObject.transform.localPosition = new Vector3(0,40,-10);
			m_TitleLineSprite.SetActive(false);
		}
		m_TitleLineSprite.gameObject.transform.localPosition = new Vector3(-255,84,-1);
		_Disp(title, message, type, proc);
	}

	public void DispMideum(
		string title, 
		string message, 
		Type type, 
		BtnCallback proc,
		int prio = 0)
	{
		if( !SetPriority(prio) ){
			return;
		}
		// Allows 7 message lines without a title and 6 with one. A longer message goes to
		// DispMideum2, whose SetPriority check passes because m_Priority already equals prio.
		int row = 7;
		if( title != string.Empty ){
			row = 6;
		}
		if( message.Split('\n').Length > row )
		{
			DispMideum2(title, message, type, proc, prio);
			return;
		}
		//中　2個
		m_ObjBaseSprite.transform.localPosition = new Vector3(0,0,0);
		MenuSprite baseSprite = m_ObjBaseSprite.GetComponent<MenuSprite>();
		baseSprite.ChangeAnime("ssa/Dialog/assets/dialog_win_M_ssa",1);
		m_TitleText.gameObject.transform.localPosition = new Vector3(-240,185,-10);
		m_MenuText.gameObject.transform.localPosition = new Vector3(0,15,-10);
		m_TitleLineSprite.SetActive(true);
		if( title == string.Empty ){
			m_MenuText.gameObject.transform.localPosition = new Vector3(0,45,-10);
			m_TitleLineSprite.SetActive(false);
		}
		m_TitleLineSprite.gameObject.transform.localPosition = new Vector3(-271,150,-1);
		m_Btn1.SetYPos(-140);
		m_Btn2.SetYPos(-140);
		_Disp(title, message, type, proc);
	}
	public void DispMideum2(
		string title, 
		string message, 
		Type type, 
		BtnCallback proc,
		int prio = 0)
	{
		if( !SetPriority(prio) ){
			return;
		}
		m_ObjBaseSprite.transform.localPosition = new Vector3(0,0,0);
		MenuSprite baseSprite = m_ObjBaseSprite.GetComponent<MenuSprite>();
		baseSprite.ChangeAnime("ssa/Dialog/assets/dialog_win_M2_ssa",1);
		m_TitleText.gameObject.transform.localPosition = new Vector3(-235,226,-10);
		m_MenuText.gameObject.transform.localPosition = new Vector3(0,40,-10);
		m_TitleLineSprite.SetActive(true);
		// Here an empty title only hides the line; the message keeps its position.
		if( title == string.Empty ){
			m_TitleLineSprite.SetActive(false);
		}
		m_TitleLineSprite.gameObject.transform.localPosition = new Vector3(-286,192,-1);
		m_Btn1.SetYPos(-170);
		m_Btn2.SetYPos(-170);
		_Disp(title, message, type, proc);
	}

	public void DispMideum3(
		string title, 
		string message, 
		Type type, 
		BtnCallback proc,
		int prio = 0)
	{
		if( !SetPriority(prio) ){
			return;
		}
		m_ObjBaseSprite.transform.localPosition = new Vector3(0,0,0);
		MenuSprite baseSprite = m_ObjBaseSprite.GetComponent<MenuSprite>();
		baseSprite.ChangeAnime("ssa/Dialog/assets/dialog_win_M3_ssa",1);
		m_TitleText.gameObject.transform.localPosition = new Vector3(-235,290,-10);
		m_MenuText.gameObject.transform.localPosition = new Vector3(0,30,-10);
		m_TitleLineSprite.SetActive(true);
		if( title == string.Empty ){
			m_TitleLineSprite.SetActive(false);
		}
		m_TitleLineSprite.gameObject.transform.localPosition = new Vector3(-273,262,-1);
		m_Btn1.SetYPos(-170);
		m_Btn2.SetYPos(-170);
		_Disp(title, message, type, proc);
	}


	public void DispLarge(
		string title, 
		string message, 
		Type type, 
		BtnCallback proc,
		int prio = 0)
	{
		if( !SetPriority(prio) ){
			return;
		}
		//大　2個
		m_ObjBaseSprite.transform.localPosition = new Vector3(0,0,0);
		MenuSprite baseSprite = m_ObjBaseSprite.GetComponent<MenuSprite>();
		baseSprite.ChangeAnime("ssa/Dialog/assets/dialog_win_L_ssa",1);
		m_TitleText.gameObject.transform.localPosition = new Vector3(-200,210,-10);
		m_MenuText.gameObject.transform.localPosition = new Vector3(0,30,-10);
		m_TitleLineSprite.SetActive(true);
		if( title == string.Empty ){
			m_TitleLineSprite.SetActive(false);
		}
		m_TitleLineSprite.gameObject.transform.localPosition = new Vector3(-270,182,-1);
		m_Btn1.SetYPos(-320);
		m_Btn2.SetYPos(-320);
		_Disp(title, message, type, proc);
	}

	public void SetPosition(Vector3 pos)
	{
		m_Root.transform.localPosition = pos;
	}
	/// <summary>
	/// Disp sets each button's y and _Disp its x, so this only holds if called after Disp.
	/// </summary>
	public void SetBtnPosition(Vector3 pos, bool btn1 = true)
	{
		if( btn1){
			m_Btn1.SetPosition(pos);
		}else{
			m_Btn2.SetPosition(pos);
		}
	}
	/// <summary>
	/// Disp overwrites this, so call it after Disp; z is always -10.
	/// </summary>
	public void SetTextPosition(float x, float y)
	{
		m_MenuText.gameObject.transform.localPosition = new Vector3(x, y,-10);
	}


	private void _Disp( 
		string title, 
		string message, 
		Type type, 
		BtnCallback proc){

		// Blocks CircleMenu while the dialog is open; HideWindow re-enables it.
		CircleMenu.Instance.SetEnable(false);
		
		m_BG.transform.localPosition = new Vector3(0,0,1);
		m_BG.SetVisible(true);
		m_Type = type;
		gameObject.SetActive(true);
		string text = title;
		if( title == null )
		{
			text = "Infomation.";
		}
		m_TitleText.SetText(text);
		m_MenuText.SetText(message);
		// Replaces any callback left from an earlier Disp.
		SetProcBtnTouchEnded(proc);
		
		// Both buttons are hidden first so a button from the previous Type does not linger.
		m_Btn1.SetVisible(false);
		m_Btn2.SetVisible(false);
		if( type == Type.Ok ){
			m_Btn1.SetVisible(true);
			m_Btn1.SetText("OK");
			m_Btn1.SetXPos(0);
		}else
		if( type == Type.YesNo ){
			m_Btn1.SetVisible(true);
			m_Btn1.SetText("はい");
			m_Btn1.SetXPos(-100);
			
			m_Btn2.SetVisible(true);
			m_Btn2.SetText("いいえ");
			m_Btn2.SetXPos(100);
		}else
		if(type == Type.Update){
			m_Btn1.SetVisible(true);
			// "更新" and "サポートへ" match no SetText case, so they are drawn as text on the generic
			// base.
			m_Btn1.SetText("更新");
			m_Btn1.SetXPos(0);
		}else
		if(type == Type.RetryPurchase){
			m_Btn1.SetVisible(true);
			
			m_Btn1.SetText("リトライ");
			m_Btn1.SetXPos(-100);
			
			m_Btn2.SetVisible(true);
			
			m_Btn2.SetText("サポートへ");
			m_Btn2.SetXPos(100);
		}else
		if(type == Type.Retry){
			m_Btn1.SetVisible(true);
			m_Btn1.SetText("リトライ");
			m_Btn1.SetXPos(0);
		}

		// アニメーション
		iTween.StopByName(m_Root, "close_tween");
		m_Root.transform.localScale = new Vector3(0.0f,0.0f,1.0f);
		iTween.ScaleTo(m_Root, iTween.Hash("x", 1.0f,"y", 1.0f,"easeType", "easeOutCubic", "loopType", "none", "time", OPEN_SEC,"delay", 0, "oncomplete", "TweenCompleteHandler",
			                                   "oncompletetarget", gameObject));


		// Fades the plate's alpha from 0 to 0.5 only if UseBG was called since the last close;
		// otherwise the plate is hidden.
		if(m_UseBG)
		{
			m_BG.SetColor(new Color(0,0,0,0));
			iTween.ColorTo(
					m_BG.gameObject, 
					new Color(0, 0, 0, 0.5f), 
			               OPEN_SEC);
		}else{
			m_BG.SetVisible(false);
		}
		
		if(m_PlaySE){
			SoundPlayer.PlaySE(Sound.SE.SE004_SYS_WINDOW);
		}
	}
	
	/// <summary>
	/// The open callback is one-shot: it is cleared after use, so set it before each Disp that
	/// needs it.
	/// </summary>
	private void TweenCompleteHandler()
	{
		if( m_OpenCallbackProc != null ){
			m_OpenCallbackProc();
			m_OpenCallbackProc = null;
		}
	}
	
	/**
	 * OKだと返したときのコールバック関数
	 * @param proc コールバック関数
	 */
	protected void SetProcBtnTouchEnded(BtnCallback proc)
	{
		m_CallbackProc = proc;
	}
	
	/**
	 * ウィンドウ展開時のコールバック関数
	 * @param proc コールバック関数
	 */
	public void SetProcWinOepnCallBack(WindowOpenCallback proc)
	{
		m_OpenCallbackProc = proc;
	}


	/// <summary>
	/// Any collision other than button 2's counts as yes, and only an Ended touch closes the
	/// window.
	/// </summary>
	private void ProcBtnTouchEnded(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		bool isSeEnable= false;
		
		bool isYes = true;

		if (sprite.GetCollisionName() == transform.name+"_"+COL_NAME2) isYes = false;

		if (isSeEnable == false && state == TouchScreen.TouchState.Ended)
		{
			HideWindow(isYes);
		}
	}
	
	/// <summary>
	/// The callback runs after the close tween has started and the circle menu is enabled again,
	/// so a callback that reopens the dialog stops this close and keeps the circle menu disabled.
	/// </summary>
	public void HideWindow(bool isYes = true)
	{
		// Named "close_tween" so _Disp can stop it; it shrinks the root to a scale of 0.1 over
		// CLOSE_SEC.
		iTween.ScaleTo(m_Root, iTween.Hash("name","close_tween" , "x",CLOSE_SEC,"y",CLOSE_SEC ,"easeType", "easeInCubic", "loopType", "none", "time", CLOSE_SEC,"delay", 0, "oncomplete", "CloseHandler",
			                                   "oncompletetarget", gameObject));
		if(m_UseBG)
		{
			iTween.ColorTo(
			               m_BG.gameObject, 
							new Color(0, 0, 0, 0), 
							CLOSE_SEC);
		}

		
		CircleMenu.Instance.SetEnable(true);
		//コールバック実行
		if (m_CallbackProc != null)
		{
			m_CallbackProc(isYes);
		}
	}
	
	/// <summary>
	/// Runs only when the close tween finishes, so IsDisp stays true until then.
	/// </summary>
	private void CloseHandler()
	{
		m_UseBG = false;
		m_PlaySE= false;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The collisions are rebuilt under the new name prefix so the composite name in
	/// ProcBtnTouchEnded still matches. Button text is not changed.
	/// </summary>
	public void SetObjName( string nm )
	{
		m_Btn1.RemoveCollision();
		m_Btn2.RemoveCollision();

		gameObject.name = nm;
		
		m_Btn1.CreateCollision(nm+"_"+COL_NAME1);
		m_Btn2.CreateCollision(nm+"_"+COL_NAME2);

	}

	/// <summary>
	/// Collision names use the GameObject name as it is at Awake; rename later only through
	/// SetObjName.
	/// </summary>
	void Awake()
	{
		m_Root = new GameObject("_Dialog_Root");
		m_Root.transform.parent = gameObject.transform;
		m_Root.transform.localPosition = new Vector3(0,0,0);
		
		m_BG = ColorPlate.Create(gameObject, "messageDialog_BG");
		m_BG.SetColor(new Color(0,0,0,0.5f));
		m_BG.SetSize( 639,1236 );
		m_BG.SetVisible(false);
		m_UseBG = false;

		string objName = transform.name;

		//小　2個
		GameObject obj = MenuSceneBase.InstantiateMenuSsSprite();
		obj.transform.parent = m_Root.transform;
		obj.transform.localPosition = new Vector3(0,0,0);
		m_ObjBaseSprite = obj;
		MenuSprite baseSprite = obj.GetComponent<MenuSprite>();
		baseSprite.ChangeAnime("ssa/Dialog/assets/dialog_win_S_ssa",1);

		GameObject titleObj = MenuSceneBase.InstantiateMenuText();
		titleObj.transform.parent = m_Root.transform;
		titleObj.transform.localPosition = new Vector3(0,50,-1.0f);
		m_TitleText = titleObj.GetComponent<MenuText>();
		m_TitleText.SetAnchor(TextAnchor.UpperLeft);
		m_TitleText.SetAlignment(TextAlignment.Center);
		m_TitleText.SetCharacterSize(11);
		m_TitleText.SetText("Infomation.");

		m_TitleLineSprite = MenuSceneBase.InstantiateMenuSsSprite();
		m_TitleLineSprite.transform.parent = m_Root.transform;
		m_TitleLineSprite.transform.localPosition = new Vector3(-270,0,-1.0f);
		MenuSprite titleLineSprite = m_TitleLineSprite.GetComponent<MenuSprite>();
		titleLineSprite.ChangeAnime("ssa/Dialog/assets/title_line_anime_1_ssa",1);

		GameObject MessageObj = MenuSceneBase.InstantiateMenuText();
		MessageObj.transform.parent = m_Root.transform;
		MessageObj.transform.localPosition = new Vector3(0,50,-1.0f);
		m_MenuText = MessageObj.GetComponent<MenuText>();
		m_MenuText.SetAnchor(TextAnchor.MiddleCenter);
		m_MenuText.SetAlignment(TextAlignment.Center);
		m_MenuText.SetCharacterSize(11);
		m_MenuText.SetText("message");

		// The collision is created right after construction under the composite name; both buttons
		// share ProcBtnTouchEnded as their decide callback.
		m_Btn1 = new MenuDialogBtn("btn_1",m_Root);
		m_Btn1.CreateCollision(objName+"_"+COL_NAME1);
		m_Btn1.SetDecideCallbackFunc( ProcBtnTouchEnded );

		m_Btn2 = new MenuDialogBtn("btn_2",m_Root);
		m_Btn2.CreateCollision(objName+"_"+COL_NAME2);
		m_Btn2.SetDecideCallbackFunc( ProcBtnTouchEnded );
		

		m_Type = Type.Ok;
		// The dialog stays hidden until a Disp call.
		gameObject.SetActive(false);
	}

	void Start()
	{
	}
	
	/// <summary>
	/// Index 0 sets button 1 and any other index sets button 2. _Disp overwrites both labels by
	/// Type, so call this after Disp.
	/// </summary>
	public void SetBtnText( int idx , string btn )
	{
		if( idx == 0 ){
			m_Btn1.SetText(btn);
		}else{
			m_Btn2.SetText(btn);
		}
	}

/// <summary>
/// Escape closes with "no" only for YesNo dialogs, and only once the open tween has left the root
/// at a scale of exactly 1.
/// </summary>
void Update()
	{
		if(m_Type == Type.YesNo){
			if(m_Root.transform.localScale.x == 1.0f){
				if(m_Root.transform.localScale.y == 1.0f){
					if(Input.GetKeyDown(KeyCode.Escape)){
						HideWindow(false);
					}
				 }
			}
		}
	}

	public GameObject GetDialogRoot()
	{
		return m_Root;
	}
	

}
