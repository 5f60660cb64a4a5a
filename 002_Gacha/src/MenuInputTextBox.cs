/*
 * Builds and drives a touchable text box: Init creates a frame sprite with a collision, a hidden
 * MenuInputText child, and two MenuText labels for the typed text and the placeholder. Init must
 * run before any other method, since it creates every object they use. Touching the frame opens
 * the keyboard and marks this box active through the static m_ActiveCollName, so only the box
 * whose collision name matches reads keyboard text in its GUI callback. That callback cleans the
 * text into m_DispNow and switches the placeholder. Update then copies m_DispNow to the visible
 * label whenever m_InputString differs from m_NowText.
 */
using UnityEngine;

/**
 * @class MenuInputTextBox
 * @brief メニュー入力テキストボックスクラス
 */
public class MenuInputTextBox
{
	// 入力文字列数初期値
	private const int DEFAULT_INPUT_LENGTH = 10;

	public	GameObject		m_Waku = null;					// テロップ枠
	public MenuInputText	m_InputText;					// 入力クラスのポインタ
	public MenuText			m_PlaceHolderText = null;
	private MenuText		m_InputSpriteText;				// 入力テキスト（見えない入力テキスト上に出すテキスト）

	/// <summary>
	/// Raw keyboard text; m_NowText holds the raw value last pushed to the label, and m_DispNow
	/// holds the cleaned text shown and returned.
	/// </summary>
	public string		m_InputString = null;					// 入力文字列
	public string		m_NowText;								// 比較用文字列
	public string		m_DispNow;								// 表示用文字列
	public	string		m_CollName;
	public int			m_InputLengthMax;
	private string		m_PlaceHolderStr = string.Empty;

	/// <summary>
	/// Shared by every box: it holds the collision name of the box opened last, and any box with
	/// that same name also reads keyboard input.
	/// </summary>
	public static	string		m_ActiveCollName;
	private	bool		m_IsInputEnable = false;
	private string		m_ResultLogID = string.Empty;

	/**
	 * @breif 初期化
	 */
	public void	Init( GameObject root, string coll_name = "txt_frame", int length = DEFAULT_INPUT_LENGTH, bool typeShort = false, int size = 11 )
	{
		m_ResultLogID = string.Empty;
		m_PlaceHolderStr = string.Empty;

		m_InputLengthMax = length;

		m_IsInputEnable = true;
		m_CollName = coll_name;

		m_Waku = MenuSceneBase.InstantiateMenuSsSprite();
		m_Waku.name = "_InputTextFrame";

		m_Waku.transform.parent = root.transform;
		m_Waku.transform.localPosition = new Vector3( 0, 0, 0 );

		MenuSprite	ms = m_Waku.GetComponent<MenuSprite>();
		if( typeShort == true )
		{
			ms.ChangeAnime( "ssa/Dialog/assets/txt_box_anime_2_ssa", 1 );
		}
		else
		{
			ms.ChangeAnime( "ssa/Dialog/assets/txt_box_anime_1_ssa", 1 );
		}

		ms.CreateCollision( m_CollName );
		// タッチイベント通知
		ms.m_TouchBeganProc = this.ProcBtnTouchBegan;
		
		// The frame starts hidden until SetVisible(true).
		m_Waku.GetComponent<MenuSprite>().SetRenderEnable(false);
		
		m_InputText = MenuSceneBase.InstantiateMenuInputText( m_Waku ).GetComponent<MenuInputText>();
		m_InputText.transform.parent = m_Waku.transform;

		m_InputText.SetOnGUICallback( this.OnGUICallback );
		// While this object is inactive, Unity sends it no OnGUI calls, so this box reads no
		// keyboard text until SetVisible(true).
		m_InputText.gameObject.SetActive( false );

		m_InputSpriteText = MenuSceneBase.InstantiateMenuText( m_Waku ).GetComponent<MenuText>();
		m_InputSpriteText.transform.localPosition = new Vector3( 0.0f, 0.0f, -1.0f);
		m_InputSpriteText.SetColor(Color.white);
		m_InputSpriteText.SetCharacterSize(size);
		m_InputSpriteText.SetAnchor(TextAnchor.MiddleCenter);
		m_InputSpriteText.SetRenderEnable(false);

		GameObject	placeHolderText = MenuSceneBase.InstantiateMenuText();
		placeHolderText.transform.parent = m_Waku.transform;
		placeHolderText.transform.localPosition = new Vector3( 0.0f, 0.0f, -1.0f );
		m_PlaceHolderText = placeHolderText.GetComponent<MenuText>();
		m_PlaceHolderText.SetAnchor( TextAnchor.MiddleCenter );
		m_PlaceHolderText.SetAlignment( TextAlignment.Center );
		m_PlaceHolderText.SetColor( new Color( 0.8f, 0.8f, 0.8f ) );
		m_PlaceHolderText.SetCharacterSize(size);
		m_PlaceHolderText.SetText( string.Empty );
		m_PlaceHolderText.gameObject.SetActive( false );
		// Both start null, so Update pushes nothing to the label until text arrives.
		m_InputString = null;
		m_NowText = null;
		m_DispNow = string.Empty;
	}
	public void	SetVisible( bool visible )
	{
		m_Waku.SetActive(visible);
		m_Waku.GetComponent<MenuSprite>().SetRenderEnable(visible);
		m_InputText.gameObject.SetActive(visible);
		m_InputSpriteText.gameObject.SetActive(visible);
		m_InputSpriteText.SetRenderEnable(visible);
		m_PlaceHolderText.gameObject.SetActive( visible );
	}
	/**
	 * @brief	位置調整
	 */
	public void	SetPos( Vector3 pos )
	{
		m_Waku.transform.localPosition = pos;
	}
	/**
	 * @brief	枠のスケールを変える
	 */
	public void	SetWakuScale( Vector3 scale )
	{
		// Only the first SsSprite found under the frame is rescaled, not the frame object itself.
		m_Waku.GetComponentInChildren<SsSprite>().gameObject.transform.localScale = scale;
	}
	/**
	 * @brief 更新処理
	 */
	public void	Update()
	{
		// The label gets the cleaned m_DispNow. Storing the raw m_InputString in m_NowText stops
		// the label from being set again each frame for unchanged input.
		if( m_InputString != m_NowText )
		{
			SetInputString( m_DispNow, m_InputLengthMax );
			m_NowText =  m_InputString;
		}
	}

	/**
	 * @brief テキストを設定
	 */
	public void	SetInputText( string str, int size = 11 )
	{
		m_InputString = str;
		m_InputText.InitText( str );

		// Setting the same text that is already shown does not redraw the label.
		if( m_InputString != m_NowText )
		{
			SetInputString( str, m_InputLengthMax, size );
			m_NowText =  m_InputString;
			m_DispNow = m_InputString;
		}
	}
	/**
	 * @brief テキストを取得
	 */
	public string	GetInputText()
	{
		return m_DispNow;
	}

	/// <summary>
	/// size applies only when the label has to be recreated here; an existing label keeps its
	/// character size.
	/// </summary>
	private void	SetInputString( string str, int len, int size = 11 )
	{
		if( m_InputSpriteText == null )
		{
			m_InputSpriteText = MenuSceneBase.InstantiateMenuText( m_Waku ).GetComponent<MenuText>();
			m_InputSpriteText.transform.localPosition = new Vector3( 0.0f, 0.0f, -1.0f);
			m_InputSpriteText.SetColor(	Color.white );
			m_InputSpriteText.SetCharacterSize( size );
			m_InputSpriteText.SetAnchor( TextAnchor.MiddleCenter );
		}
		
		// Line breaks are removed, so "a\r\nb" shows as "ab".
		string	inputStr = str.Replace( "\r", string.Empty ).Replace( "\n", string.Empty );
		// MenuTextに直したのでここを１行\nで区切っている部分を変えないと文字化けが発生します。
		m_InputSpriteText.SetText( inputStr );
	}

	/**
	 * @brief OnGUI更新処理
	 */
	private void	OnGUICallback()
	{
		// Boxes that were not opened last ignore GUI events.
		if( m_ActiveCollName != m_CollName )
		{
			return;
		}

		// The alphanumeric filter is off here (flg is false).
		m_InputString = m_InputText.InputText( 0, m_InputLengthMax );

		// スペースだけだったら弾く
		if( m_InputString.Trim() == string.Empty )
		{
			m_DispNow = string.Empty;
			m_PlaceHolderText.gameObject.SetActive( true );
		}
		else
		{
			if( m_InputString != string.Empty )
			{
				// Removes line breaks, then keeps the first m_InputLengthMax characters. For
				// example, with a limit of 10, a 14-character input keeps 10. If the kept part is
				// only spaces, such as 10 spaces taken from "          x", the display becomes
				// empty.
				m_DispNow = m_InputString.Replace( "\r", string.Empty).Replace( "\n", string.Empty);
				if( m_DispNow.Length > m_InputLengthMax )
				{
					m_DispNow = m_DispNow.Substring( 0, m_InputLengthMax );
				}
				if( m_DispNow.Trim() == string.Empty )
				{
					m_DispNow = string.Empty;
				}
			}
			m_PlaceHolderText.gameObject.SetActive( false );
		}

		// 入力テキストが空 ＆ 入力が完了したらPlaceHolderを表示
		if( m_DispNow == string.Empty
		 && m_InputText.IsClose() )
		{
			m_PlaceHolderText.gameObject.SetActive( true );
		}
		else
		{
			m_PlaceHolderText.gameObject.SetActive( false );
		}
	}

	/**
	 * @brief 枠がタッチされた時の処理
	 */
	void	ProcBtnTouchBegan( MenuSpriteBase sprite )
	{
		// A disabled box ignores touches and adds no log entry.
		if( !m_IsInputEnable )	return;

		// 押されたスプライトによって処理を分岐
		string	name = sprite.GetCollisionName();
		if( name == m_CollName )
		{
			OpenKeyboard();
		}

		// ログの登録
		if( m_ResultLogID != string.Empty )
		{
			LogManager.AddLog( LogFormat.ResultsPointId( m_ResultLogID, string.Empty  ) );
		}
	}

	public void	SetInputEnable( bool flg )
	{
		m_IsInputEnable = flg;
	}

	public	void	SetKeyboardType( TouchScreenKeyboardType type )
	{
		m_InputText.SetKeyboardType( type );
	}

	public	void	OpenKeyboard()
	{
		if( m_IsInputEnable == false )	return;
		// The name must be set before the keyboard opens, or the GUI callback would skip this box.
		// InitText then resets the keyboard and stored text to the cleaned m_DispNow.
		MenuInputTextBox.m_ActiveCollName = m_CollName;
		m_InputText.KeyBoardOpen();
		m_InputText.InitText( m_DispNow );
	}

	public	void	SetPlaceHolderText( string str )
	{
		m_PlaceHolderStr = str;
		// Only the label text changes here; OnGUICallback decides whether the placeholder is
		// shown.
		m_PlaceHolderText.SetText( m_PlaceHolderStr );
	}

	public void		SetResultLogID( string str )
	{
		m_ResultLogID = str;
	}
}
