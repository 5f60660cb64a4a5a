/*
 * Builds and runs a robot status screen. The static Create makes the component, and Create(robo)
 * builds sprites, text objects and action buttons under a child object, plus a robot card when
 * robo is true. SetView fills the texts from owned data, or from a record built for a robot the
 * user does not own, and also sets the favourite button and clears NEW flags depending on the menu
 * state. Update polls the chip collisions and animates a chip detail window's scale, using
 * m_ChipWindowScale as a state value where -1 means idle. The touch handlers pick the next menu
 * state, and LoadCheck waits for the card to load. A nested class scales one sprite in and out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ロボ育成機能　ステータス表示.
/// </summary>
public class StatusViewRobo : StatusViewBase
{
	//=========================================================================
	// メンバ変数.

	// ロボ育成関連.
	private string m_Level = string.Empty;					// ロボレベル.

	//-------------------------------------------------------------------------.

	// 表示関連.
	private GameObject m_StatusObj = null;					// ステータス画面オブジェクト.

	/// <summary>
	/// Stays null when Create is called with robo false.
	/// </summary>
	private CardRobo						m_RoboCard;		// ロボカード.

	/// <summary>
	/// Filled from the sprite_data list in the same order; SetRenderEnable and SetAlpha loop over
	/// every entry.
	/// </summary>
	private MenuSprite[]					m_Status = null;// スプライト配列.
	private MenuSprite						m_FavoIcon = null;	// お気に入りアイコン.
	/// <summary>
	/// Indexed by a Txt value cast to int, and sized by Txt.Max. A new Txt entry placed before Max
	/// grows this array and the creation loop together.
	/// </summary>
	private MenuText[] 						m_Text = new MenuText[(int)Txt.Max];

	// チップ能力
	private MenuDetailDialog	m_ChipStatusWindow = null;	// チップ効果詳細ウィンドウ
	/// <summary>
	/// A value of -1 means no chip touch is tracked. Update uses it to choose between scanning for
	/// a new touch and waiting for the tracked touch to end.
	/// </summary>
	private int					m_ChipTouchIdx = 0;			// タッチ中のチップ
	/// <summary>
	/// Update only scans chip collisions with index 0 up to this value minus 1.
	/// </summary>
	private int					m_ChipSlotMax = 0;			// 入手済みのチップスロット最大

	//-------------------------------------------------------------------------.

	// 能力パネル
	private const int CHIPSLOT_MAX = 6;				// チップスロット最大
	/// <summary>
	/// Each collision name is one of these prefixes plus gameObject.name, and for chip status also
	/// a slot index, so each view instance gets its own names. TouchEndedProc_Personal finds the
	/// prefix with IndexOf.
	/// </summary>
	private const string COLNAME_KYOUKA = "col_status_kyouka_";	// タッチ名(強化)
	private const string COLNAME_KAIZOU = "col_status_kaizou_";	// タッチ名(改造)
	private const string COLNAME_CHIP = "col_status_chip_";		// タッチ名(チップ
	private const string COLNAME_CHIP_STATUS = "col_chip_status_";	// タッチ名(チップ効果)
	private MenuSprite	m_BtnKyouka = null;
	private MenuSprite	m_BtnKaizou = null;
	private MenuSprite	m_BtnChip = null;

	/// <summary>
	/// Runs from 0 to 1 while the window animates; -1 means no animation is running.
	/// </summary>
	private float	m_ChipWindowScale = -1f;			// チップウィンドウの拡大率. =-1は停止
	/// <summary>
	/// Direction of the animation: true grows the window, false shrinks it.
	/// </summary>
	private bool	m_ChipWindowOpen = false;			// チップウィンドウの開閉状態.
	//=========================================================================
	// メソッド
	//---------------------------------------
	// 作成
	//---------------------------------------
	/// <summary>
	/// ロボ・クリーガー表示画面の生成.
	/// </summary>
	/// <returns></returns>
	public static StatusViewRobo Create( MenuSceneMain main, GameObject parent, string name, bool robo = true )
	{
		Debug.Log( "RoboDataView Create" );
		StatusViewRobo ret = new GameObject( name ).AddComponent< StatusViewRobo > ();
		ret.m_SceneMain = main;
		ret.transform.parent = parent.transform;
		// Robo画面用にコモンよりも前に持ってくる.
		ret.transform.position = new Vector3( 0.0f, 0.0f, -700.0f );
		// Create(robo) builds the child objects first, then the base Init runs. The view then
		// starts hidden until a caller calls SetVisible(true).
		ret.Create( robo );
		ret.Init();
		ret.SetVisible( false );
		return ret;
	}
	
	// 作成.
	private void Create( bool robo = true )
	{
		// Reset both chip values so Update starts idle, with no window animating and no touch
		// tracked.
		m_ChipWindowScale = -1f;
		m_ChipTouchIdx = -1;

		// StatsuObjの生成.
		m_StatusObj = null;
		// ロボCARDの生成.
		m_ID = "-1";

		// Personal buttons start disabled; SetBtnPersonalEnable enables and shows them.
		m_BtnPersonalEnable = false;

		// スプライト配置用オブジェクトの生成.
		m_StatusObj = new GameObject( "_StatusObj" );
		m_StatusObj.transform.parent = gameObject.transform;
		// z of -10 puts all status parts in front of the view root.
		m_StatusObj.transform.localPosition = new Vector3( 0.0f, 0.0f, -10 );
		// Zオフセット調整用値
		float z_ofs = -1f;

		// スプライト作成.
		string[] sprite_data = new string[]{
			"icon_favo_anime_1_ssa",						// お気に入りアイコン.
			"trail_bace_anime_1_ssa",						// 選択中画面背景.
		};
		// スプライト分のメモリ確保.
		m_Status = new MenuSprite[sprite_data.Length];
		// 位置設定.
		Vector3 pos_ofs = GameDefine.SCREEN_ORIGIN_POS;
		// z_ofs starts at the origin z and drops by 1 for each sprite, then for each text. Example
		// with origin z = Z: sprite 0 sits at Z, sprite 1 at Z-1, and the first text at Z-2, so
		// later items are drawn nearer the camera.
		z_ofs = GameDefine.SCREEN_ORIGIN_POS.z;											// オフセット分下げる.
		for( int i=0; i<sprite_data.Length; i++ )
		{
			m_Status[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Status[i].name = sprite_data[i];
			m_Status[i].transform.parent = m_StatusObj.transform;
			// ボタンの横位置を変える.
			m_Status[i].transform.localPosition = pos_ofs;
			m_Status[i].SetPlayAtStart( false );
			// The anime path is built from the sprite name. Stop(0) then holds frame 0 without
			// playing.
			m_Status[i].ChangeAnime( "ssa/Menu/status/assets/" + sprite_data[i], 1 );
			m_Status[ i ].Stop( 0 );
			// 少し手前に持ってくる.
			z_ofs -= 1.0f;
			pos_ofs.z = z_ofs;
			// お気に入りアイコンを控えておく.
			if( sprite_data[i] == "icon_favo_anime_1_ssa" )
			{
				m_FavoIcon = m_Status[ i ];
			}
			// The background sprite at index 1 is held at frame 10 instead of frame 0.
			if( i == 1 )
			{
				m_Status[ i ].Stop( 10 );
			}
		}

		// テキスト作成.
		for( int i=0; i<(int)Txt.Max; i++ )
		{
			// The enum name becomes the object name, for example "Text_Def".
			Txt ttype = (Txt)i;
			m_Text[i] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_Text[i].name = "Text_" + ttype ;
			m_Text[i].transform.parent = m_StatusObj.transform;
			m_Text[i].SetCharacterSize( 10.0f );
			m_Text[i].SetAlignment( TextAlignment.Center );
			m_Text[i].SetAnchor( TextAnchor.MiddleCenter );
			// ボタンの横位置を変える.
			if( ttype == Txt.RoboID )
			{
				m_Text[i].transform.localPosition = new Vector3( -24f, -116.0f, z_ofs );
			}
			else if( ttype == Txt.Def )
			{
				// Def, Atk and Mov share y -218, spaced 190 apart at x -150, 40 and 230.
				m_Text[i].transform.localPosition = new Vector3( -150f, -218.0f, z_ofs );
			}
			else if( ttype == Txt.Atk )
			{
				m_Text[i].transform.localPosition = new Vector3( 40f, -218.0f, z_ofs );
			}
			else if( ttype == Txt.Mov )
			{
				m_Text[i].transform.localPosition = new Vector3( 230f, -218.0f, z_ofs );
			}
			else if( ttype == Txt.SkillName )
			{
				// Skill and pilot texts are left-anchored, so text of any length grows rightward
				// from a fixed x.
				m_Text[i].SetAlignment( TextAlignment.Left );
				m_Text[i].SetAnchor( TextAnchor.MiddleLeft );
				m_Text[i].transform.localPosition = new Vector3( -222f, -332.0f, z_ofs );
			}
			else if( ttype == Txt.SkillText )
			{
				m_Text[i].SetAlignment( TextAlignment.Left );
				m_Text[i].SetAnchor( TextAnchor.UpperLeft );
				// The UpperLeft anchor makes a multi-line skill description grow downward from its
				// top-left corner.
				m_Text[i].transform.localPosition = new Vector3( -285f, -350f, z_ofs );
			}
			else if( ttype == Txt.BestPilot )
			{
				m_Text[i].SetAlignment( TextAlignment.Left );
				m_Text[i].SetAnchor( TextAnchor.MiddleLeft );
				m_Text[i].transform.localPosition = new Vector3( -182f, -445.0f, z_ofs );
			}
			else if( ttype == Txt.SkillPoint )
			{
				m_Text[i].SetAlignment( TextAlignment.Left );
				m_Text[i].SetAnchor( TextAnchor.MiddleLeft );
				m_Text[i].transform.localPosition = new Vector3( 265f, -332.0f, z_ofs );
			}
			// 少し手前に持ってくる.
			z_ofs -= 1.0f;
		}

		// 能力関連ボタン追加
		string[] btn_sprite =
		{
			"button_kyouka_ssa",	// 強化
			"button_kaizou_ssa",	// 改造
			"button_chip_ssa",	// チップ
		};
		// Matched to btn_sprite by index.
		string[] btn_colname =
		{
			COLNAME_KYOUKA,
			COLNAME_KAIZOU,
			COLNAME_CHIP,
		};
		// x = -DIS_BTN/2 + DIS_BTN*i. The loop bound is Length-1, which is 2, so i takes 0 and 1,
		// giving x -84 and 84 at y -520.
		const int DIS_BTN = 168;
		const int LINE_POS_Y = -520;
		for( int i=0 ; i<btn_sprite.Length-1 ; ++i )
		{
			MenuSprite sp = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sp.transform.parent = m_StatusObj.transform;
			sp.transform.localPosition = new Vector3( -DIS_BTN/2f + ( DIS_BTN*i ), LINE_POS_Y, -10.0f );
			sp.SetPlayAtStart( false );
			sp.ChangeAnime( "ssa/Menu/Status/assets/" + btn_sprite[i], 1 );

			// Collision name is the prefix plus this view's name; the ended handler looks the
			// prefix up again.
			sp.CreateCollision( btn_colname[i] + gameObject.name );
			sp.m_TouchBeganProc = TouchBeganProc_Personal;
			sp.m_TouchEndedProc = TouchEndedProc_Personal;
			// 記録
			switch( i )
			{
				case 0:
					m_BtnKyouka = sp;
					break;
				case 1:
					m_BtnKaizou = sp;
					break;
				case 2:
					m_BtnChip = sp;
					break;
				default:
					break;
			}
			// Hidden until SetBtnPersonalEnable(true).
			sp.gameObject.SetActive(false);
		}

		// ステータスを消しておく.
		m_StatusObj.SetActive( false );

		// Roboの時だけRoboカードを生成する.
		if ( robo )
		{
			// Card at y 248 with size 640, the same position and size that SetNormalCardTouch
			// gives the frame-out touch area.
			m_RoboCard = CardRobo.Create( gameObject, "_CardRobo", 0f, 248f, 640f );
			m_RoboCard.SetVisible( false );

		}
		else
		{
			m_RoboCard = null;
		}
	}
	
	// 削除.
	void OnDestroy()
	{
		// Removes the chip collision names for all CHIPSLOT_MAX slots. The manager instance is
		// checked first because it may no longer exist.
		if ( TouchCollisionManager.Instance != null ) {
			for ( int i=0; i<CHIPSLOT_MAX; ++i ) {
				TouchCollisionManager.Instance.Remove( COLNAME_CHIP_STATUS + gameObject.name + i );
			}
		}
	}

	//---------------------------------------
	// 更新
	//---------------------------------------
	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update () 
	{
		base.Update();
		// チップアイコンタッチ
		if( m_ChipTouchIdx == -1 && m_State == State.WAIT )
		{
			// Only when idle and in WAIT: look for a chip slot whose collision touch has just
			// begun.
			for( int i = 0; i < m_ChipSlotMax; ++i )
			{
				if( TouchCollisionManager.Instance.GetCollisionState( COLNAME_CHIP_STATUS + gameObject.name + i )
				== TouchScreen.TouchState.Began )
				{
					// The slot is skipped when the owned data is missing, the index is outside
					// custom_tip_id, the chip id is 0 or less, or a scale animation is still
					// running.
					T_user_has_robot has_data = UserHasTrailKriegerManager.Get( m_OwnID );
					if( has_data == null || i >= has_data.custom_tip_id.Count || i < 0 )
					{
						continue;
					}
					if( int.Parse( has_data.custom_tip_id[i] ) <= 0 )
					{
						continue;
					}
					if( m_ChipWindowScale != -1f )
					{
						continue;
					}
					OpenChipStatus( has_data.custom_tip_id[i] );
					// Track this slot and start growing the window from scale 0.
					m_ChipTouchIdx = i;
					m_ChipWindowScale = 0;
					m_ChipWindowOpen = true;
				}
			}
		}
		else
		// タッチ終了したか
		{
			// The tracked chip is no longer touched.
			if( TouchCollisionManager.Instance.GetCollisionState( COLNAME_CHIP_STATUS + gameObject.name + m_ChipTouchIdx )
			== TouchScreen.TouchState.None )
			{
				// Closing waits until the open animation ends, so a short tap still opens the
				// window fully before it shrinks.
				if( m_ChipWindowScale == -1f )
				{
					CloseChipStatus();
				}
			}
		}
		if( m_ChipWindowScale != -1f )
		{
			bool is_finish = false;
			// フレーム数で同じスピードにする
			float move = 0.18f * ( Time.deltaTime / 0.016666668f );
			if( m_ChipWindowOpen )
			{
				m_ChipWindowScale += move; 
				// 拡大終了
				if( m_ChipWindowScale >= 1f )
				{
					m_ChipWindowScale = 1f; 
					is_finish = true;
				}
			}
			else
			{
				m_ChipWindowScale -= move; 
				// 縮小終了
				if( m_ChipWindowScale <= 0f )
				{
					m_ChipWindowScale = 0f; 
					is_finish = true;
				}
			}

			if( m_ChipStatusWindow != null )
			{
				// Scales x and y together; z stays 1.
				m_ChipStatusWindow.transform.localScale = new Vector3( m_ChipWindowScale, m_ChipWindowScale, 1f );
			}

			// 変化終わったか.
			if( is_finish )
			{
				// チップウィンドウが閉じたか
				if( !m_ChipWindowOpen )
				{
					// チップ効果のウィンドウ削除
					m_ChipTouchIdx = -1;
					// Once the window has closed, the tracked index is reset so new touches are
					// accepted. The window is only hidden and kept, so OpenChipStatus reuses it.
					if( m_ChipStatusWindow != null )
					{
						m_ChipStatusWindow.SetVisible( false );
					}
				}
				// Back to idle, whichever direction just finished.
				m_ChipWindowScale = -1f;
			}
		}
	}

	//---------------------------------------
	// 表示設定
	//---------------------------------------
	// ステータスをセット.
	public void SetView( string id, string level = "1", string ownId = "-1" )
	{
		// An ownId of "-1" means the robot is not owned. A record is then built from id and level
		// with 0 exp, skill level 1 and chip slot "1".
		T_user_has_robot has_data = null;
		if ( ownId != "-1" )
		{
			has_data = UserHasTrailKriegerManager.Get( ownId );
		}else{
			// 未所持の場合は未所持としてデータを作る.
			has_data = new T_user_has_robot();
			has_data.trail_id = id;
			has_data.trail_level = level;
			has_data.total_exp = "0";
			has_data.skill_level = "1";
			has_data.custom_tip_slot = "1";
		}
		// The owned flag drives both the exp gauge and the favourite controls.
		SetView( has_data, ownId, (ownId != "-1"), ownId != "-1" );
	}

	public void SetView( T_user_has_robot has_data, string ownId, bool exp_gauge, bool favo, bool view_raid_status = true )
	{
		// 0以下だったら何もしない.
		if( int.Parse( has_data.trail_id ) < 1 )
		{
			// A trail_id below 1, such as "0" or "-1", leaves the view unchanged. int.Parse throws
			// on text that is not a number.
			return;
		}
		
		// 現在のIDと違った時IDセット.
		if( m_ID != has_data.trail_id )
		{
			// SetID runs only when the robot changes, so calling SetView again for the same robot
			// leaves the card alone.
			m_ID = has_data.trail_id;
			if( m_RoboCard != null )
			{
				m_RoboCard.SetID( int.Parse(has_data.trail_id ) );
			}
			
		}
		// Roboカード準備
		if( m_RoboCard != null )
		{
			m_RoboCard.FrameOn();
		}


		// OwnIDと所持データを記録.
		m_OwnID = ownId;
		// レベルを記録しておく.
		m_Level = has_data.trail_level;
		// ステータスセット.

		SetParamText( has_data, ( m_OwnID != "-1" ) );
		SetSkillSlot( has_data );
		// 経験値ゲージ表示.
		SetEnableExpGauge( exp_gauge );

		if( favo )
		{
			// ロック.
			bool lock_flag = bool.Parse( has_data.is_protected );
			// Left button visibility follows the base class's m_EnableLeftBtn.
			m_BtnLeft.gameObject.SetActive( m_EnableLeftBtn );
			if( lock_flag )
			{
				// When locked, the button shows the remove-favourite anime; otherwise it shows the
				// add-favourite anime.
				m_BtnLeft.ChangeAnime( "ssa/Menu/Status/assets/button_favo_del_ssa", 1 );
			}else{
				m_BtnLeft.ChangeAnime( "ssa/Menu/Status/assets/button_favo_ssa", 1 );
			}
			m_FavoIcon.gameObject.SetActive( lock_flag );
		}else{
			m_BtnLeft.gameObject.SetActive( false );
			m_FavoIcon.gameObject.SetActive( false );
		}

		// VIEW更新時に必ずNEWチェック（ガチャ結果以外）.
		if( m_OwnID != "-1" )
		{
			// For an owned robot, clear its NEW flag unless the menu is in the present box, robo
			// zukan, result or gacha state.
			switch( m_SceneMain.GetState() )
			{
				// ガチャ時はNEW判定しない.
				case MenuSceneMain.MenuState.PresentBox: 
				case MenuSceneMain.MenuState.RoboZukan: 
				case MenuSceneMain.MenuState.Result: 
				case MenuSceneMain.MenuState.Gacha: 
					break;
				default:
					UserHasTrailKriegerManager.SetNewFlag( int.Parse( m_OwnID ), false );
					break;
			}
		}else{
			switch( m_SceneMain.GetState() )
			{
				// 育成時のみNEWを解除する.
				case MenuSceneMain.MenuState.Trail_Develop:
				case MenuSceneMain.MenuState.Trail_ChangeParts:
					// For an unowned view, clear the plan NEW flag by robot ID, but only in the
					// develop and change-parts states.
					UserHasTrailPlanManager.SetNewFlag( int.Parse( m_ID ), false );
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// ガチャ結果や図鑑一覧で使用する専用の表示設定
	/// </summary>
	/// <param name="has_robo">Has robo.</param>
	public void SetGachaView( T_user_has_robot has_robo )
	{
		// 0以下だったら何もしない.
		if( int.Parse( has_robo.trail_id ) < 1 )
		{
			return;
		}
		
		// Unowned path with the exp gauge on. favo false hides the left button, and the next line
		// shows it again.
		SetView( has_robo, "-1", true, false );
		m_FavoIcon.gameObject.SetActive( false ); // ガチャの時はお気に入りは見えなくしておく.
		m_BtnLeft.gameObject.SetActive( true );
	}

	/// <summary>
	/// ロボIDより能力の値を設定する.
	/// </summary>
	private void SetParamText( T_user_has_robot has_data, bool have )
	{
		// m_data supplies the dictionary number, skill, rarity and default max level; p_data
		// supplies base stats for this level.
		M_robot m_data =  RobotTable.Get( has_data.trail_id );
		M_robot_param p_data = RobotParamTable.Get( has_data.trail_id, has_data.trail_level );
		string pilotId = RobotTable.GetBestPilotId( has_data.trail_id );

		// 1 ID セット.
		m_Text[(int)Txt.RoboID].SetText( "No." + int.Parse( m_data.dictionary_number ).ToString( "0000" ) );

		// 2以降は能力値セット.
		if( have )
		{
			// 所有状態ならスキルやチップを加味
			ParamCalc.Param param = UserHasTrailKriegerManager.GetParamWithChip( has_data );
			
			// Owned values include skill and chip effects from GetParamWithChip.
			m_Text[(int)Txt.Def].SetText( param.life.ToString() );
			m_Text[(int)Txt.Atk].SetText( param.attack.ToString() );
			m_Text[(int)Txt.Mov].SetText( param.speed.ToString() );
		}
		else
		{
			// 未所持ならロボ本体のみのステータス
			m_Text[(int)Txt.Def].SetText( p_data.vitality );
			m_Text[(int)Txt.Atk].SetText( p_data.attack );
			m_Text[(int)Txt.Mov].SetText( p_data.mobility );
		}


		// パイロット名：ベストなパイロットを表示
		string pilot_name = PilotTable.GetPilotName(pilotId);
		// An empty pilot name is shown as "なし".
		if (pilot_name == string.Empty) 
		{
			// 存在しないパイロットの場合は「なし」を表示
			m_Text[(int)Txt.BestPilot].SetText( "なし" );
		}
		else 
		{
			m_Text[(int)Txt.BestPilot].SetText( PilotTable.GetPilotName(pilotId) );
		}

		//	スキル名
		//	スキル説明文
		//	スキルポイント
		if( m_data.skill_id == string.Empty || m_data.skill_id == "-1" )
		{
			m_Text[(int)Txt.SkillName].SetText( "スキルなし" );
			m_Text[(int)Txt.SkillText].SetText( "スキルなし" );
			m_Text[(int)Txt.SkillPoint].SetText( "なし" );
		}
		else
		{
			M_skill sdt = TrailSkillTable.Get( m_data.skill_id );
			m_Text[(int)Txt.SkillName].SetText( TrailSkillTable.GetSkillName( sdt, int.Parse(has_data.skill_level) ) );
			m_Text[(int)Txt.SkillText].SetText( TrailSkillTable.GetSkillText( sdt, has_data.skill_level ) );
			// The skill point text comes from the chip-adjusted skill timer.
			m_Text[(int)Txt.SkillPoint].SetText( TrailSkillTable.GetSkillTimerName( UserHasTrailKriegerManager.GetSkillTimerWithChip( has_data ).ToString() ) );
		}

		// 経験値関連.
		M_robot_level levelData = RobotLevelTable.Get( m_data.rarity, m_Level );
		int max_level = int.Parse( m_data.max_level_default );
		// 経験値を求める前提値
		float per = int.Parse( levelData.total_exp_end ) + 1 - int.Parse( levelData.total_exp_start );
		// NextExp.
		int next_exp = 0;
		// 経験値現在量
		float now_exp = int.Parse( has_data.total_exp ) - int.Parse( levelData.total_exp_start );
		// MAX Level出力
		max_level = UserHasTrailKriegerManager.GetMaxLevel( has_data );
		// MAXだったら100%塗りつけ.
		if( int.Parse( m_Level ) >= max_level )
		{
			m_ExpGauge.Stop( 100 ); // MAXなので100固定.
			next_exp = 0;
		}else{
			// The cast truncates: 99.9 percent shows as 99.
			m_ExpGauge.Stop( (int)( now_exp / per * 100.0f )  );
			// あとこのレベルになるのにいくつ経験値が必要かを計算したい.
			next_exp = (int)(per  - now_exp);
		}
		m_TextLv.SetText( "Lv." + m_Level + "/MAX:" + max_level );
		m_TextNextLv.SetText( "Next:" + next_exp );
	}

	/// <summary>
	/// スキルのスロット処理
	/// </summary>
	private void SetSkillSlot( T_user_has_robot has_data )
	{
	}

	/// <summary>
	/// 表示ON・OFF.
	/// 親クラスのメソッドから、ChipWindowの初期化も追加する
	/// </summary>
	public override void SetVisible( bool flg )
	{
		// LoadCheck reads m_Visible to show the card once it has loaded.
		m_Visible = flg;
		if( m_CommonObj ) { m_CommonObj.SetActive( flg ); }
		if( m_StatusObj ) { m_StatusObj.SetActive( flg ); }
		SetVisibleObj( flg );
		
		// Resets the chip state, which stops any running scale animation; the window object is not
		// hidden here.
		m_ChipTouchIdx = -1;
		m_ChipWindowScale = -1f;
	}

	/// <summary>
	/// ロボカードの表示設定
	/// </summary>
	public override void SetVisibleObj( bool flg )
	{
		// Unity's bool test on m_RoboCard is false when it is null or destroyed.
		if( m_RoboCard ) { m_RoboCard.SetVisible( flg ); }
	}

	//---------------------------------------
	// ボタンタッチ
	//---------------------------------------
	// 左ボタンタッチ.
	protected override void TouchLeftButton()
	{
		// ChangeProtect returns the new lock state, and the icon, sound and button anime all
		// follow it.
		bool lock_flag = UserHasTrailKriegerManager.ChangeProtect( m_OwnID );
		m_FavoIcon.gameObject.SetActive( lock_flag );
		if( lock_flag )
		{
			SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
			m_BtnLeft.ChangeAnime( "ssa/Menu/Status/assets/button_favo_del_ssa", 1 );
		}else{
			SoundPlayer.PlaySE( Sound.SE.SE003_SYS_CANCEL );
			m_BtnLeft.ChangeAnime( "ssa/Menu/Status/assets/button_favo_ssa", 1 );
		}
		// アニメ0コマ目を再生.
		m_BtnLeft.Stop( 0 );

		// ログ出力.
		string log = (lock_flag) ? LogFormat.RobotProtect( m_OwnID )
								 : LogFormat.RobotResetProtect( m_OwnID );
		LogManager.AddLog( log );
		// The log is saved right after the protect toggle.
		LogManager.Save( true, true, true );	// お気に入り更新
	}
	
	/// <summary>
	/// フレームアウトボタン接触.
	/// </summary>
	protected override void TouchFrameOut()
	{
		if( m_RoboCard != null )
		{
			// Toggles the card frame, and button enable follows whether the frame is now on.
			m_RoboCard.ChangeFrameView();
			SetButtonEnable( m_RoboCard.IsFrameOn() );
			
			// どっち側のタッチのフレームにしてもフレームを下げると、裏にあるタッチは機能しない.
			if( m_RoboCard.IsFrameOn() ){
				SoundPlayer.PlaySE( Sound.SE.SE003_SYS_CANCEL );
				m_ChangeState = State.WAIT;
				SetNormalCardTouch();
			}else{
				SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
				m_ChangeState = State.NO_CONTROL;
				SetLargeCardTouch();		// カード大のときはカードタッチを有効にする.
			}
		}
	}

	//---------------------------------------
	// 通常カードモードに設定.
	//---------------------------------------
	public override void SetNormalCardTouch()
	{
		// Touch area over the normal card: centre (0,248), size 640x640.
		TouchCollisionManager.Instance.SetPosition( m_ColFrameOutName, new Vector2( 0.0f, 248.0f ) );
		TouchCollisionManager.Instance.SetSize( m_ColFrameOutName, new Vector2( 640, 640 ) );
	}

	//---------------------------------------
	// フレームアウト状態のカードモードに設定.
	//---------------------------------------
	public override void SetLargeCardTouch()
	{
		// Full-screen touch area, 639x1136, centred at the origin.
		TouchCollisionManager.Instance.SetPosition( m_ColFrameOutName, new Vector2( 0.0f, 0.0f ) );
		TouchCollisionManager.Instance.SetSize( m_ColFrameOutName, new Vector2( 639 , 1136 ) );
	}

	/// <summary>
	/// 表示設定を行います.
	/// </summary>
	public override void SetRenderEnable( bool enable )
	{
		// スプライトセット.
		for( int i=0; i<m_Status.Length; i++ )
		{
			// Only the m_Status sprites and m_Text items change; the buttons and card are not
			// touched.
			m_Status[i].SetRenderEnable( enable );
		}
		// テキストセット.
		for( int i=0; i<m_Text.Length; i++ )
		{
			m_Text[i].SetRenderEnable( enable );
		}
	}
	
	/// <summary>
	/// アルファの可変
	/// </summary>
	public override void SetAlpha( float alpha )
	{
		// スプライトセット.
		for( int i=0; i<m_Status.Length; i++ )
		{
			m_Status[i].SetAlpha( alpha );
		}
		// テキストセット.
		for( int i=0; i<m_Text.Length; i++ )
		{
			m_Text[i].SetAlpha( alpha );
		}
	}
	
	//---------------------------------------
	// 能力ボタン
	//---------------------------------------
	private void TouchBeganProc_Personal( MenuSpriteBase sprite )
	{
		// Both the personal flag and the base button flag must be on.
		if( !m_BtnPersonalEnable || !m_ButtonEnable )
		{
			// このビューはボタン操作不可に設定されている.
			return;
		}
		if( m_State != State.WAIT )
		{
			// 待機中のボタン操作のみ受け付ける.
			return;
		}
		MenuSprite button = sprite.GetComponent<MenuSprite>();
		// Frames 10 to 13 are the press anime.
		button.Play( 10 , 13 , false );	// タッチアニメ.
	}
	
	/// <summary>
	/// Called when the touch ended proc personal.
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	private void TouchEndedProc_Personal( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		if( !m_BtnPersonalEnable || !m_ButtonEnable )
		{
			// このビューはボタン操作不可に設定されている.
			return;
		}
		if( m_State != State.WAIT )
		{
			// 待機中のボタン操作のみ受け付ける.
			return;
		}
		MenuSprite button = sprite.GetComponent< MenuSprite >();
		// The release anime plays for any end state, but navigation happens only on Ended.
		button.Play( 14, 19, false );	// アニメ再生.

		if( state != TouchScreen.TouchState.Ended )
		{
			// 終了していない.
			return;
		}

		// ボタンが押された後の処理.
		string coll_name = sprite.GetCollisionName();
		// The name is matched by prefix in the order strengthen, modify, chip. A name with none of
		// these prefixes returns without sound or state change.
		if( coll_name.IndexOf( COLNAME_KYOUKA ) != -1 )
		{
			m_NextState = MenuSceneMain.MenuState.Trail_Combine;	// -> 強化.
		}
		else if( coll_name.IndexOf( COLNAME_KAIZOU ) != -1 )
		{
			m_NextState = MenuSceneMain.MenuState.Trail_ChangeParts;	// -> 改造.
		}
		else if( coll_name.IndexOf( COLNAME_CHIP ) != -1 )
		{
			m_NextState = MenuSceneMain.MenuState.Trail_EquipChip;	// -> チップ.
		}
		else
		{
			return;
		}
		
		// 処理実行.
		SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );	// SE.
		// Called only after m_NextState has been set by one of the branches above.
		Out();
	}

	// 能力ボタンのOn/Off
	public override void SetBtnPersonalEnable( bool flg )
	{
		// Shows or hides each button that exists, following the flag.
		m_BtnPersonalEnable = flg;
		if( m_BtnKyouka != null )
		{
			m_BtnKyouka.gameObject.SetActive( m_BtnPersonalEnable );
		}
		if( m_BtnKaizou != null )
		{
			m_BtnKaizou.gameObject.SetActive( m_BtnPersonalEnable );
		}
		if( m_BtnChip != null )
		{
			m_BtnChip.gameObject.SetActive( m_BtnPersonalEnable );
		}
	}

	/// <summary>
	/// チップ詳細演出のオープン
	/// </summary>
	/// <param name="chipId">Chip identifier.</param>
	private void OpenChipStatus( string chipId )
	{
		if( m_ChipStatusWindow == null )
		{
			// Created once, on the first open, at y 70, and reused after that.
			m_ChipStatusWindow = MenuDetailDialog.CreateDetailDialog( this.gameObject );
			m_ChipStatusWindow.transform.localPosition = new Vector3( 0f, 70f, 0f );
		}
		// int.Parse throws on a chip id that is not a number.
		m_ChipStatusWindow.SetVisible( true, MenuDetailDialog.DetailItem.Chip, int.Parse( chipId ) );
	}

	/// <summary>
	/// チップ詳細演出のクローズ
	/// </summary>
	private void CloseChipStatus()
	{
		// Does not hide the window. It starts a shrink from 1 that Update animates, and Update
		// hides the window when the scale reaches 0.
		m_ChipWindowScale = 1f;
		m_ChipWindowOpen = false;
	}

	protected override bool LoadCheck()
	{
		// -1 marks that the wait has ended. After LOADING_WAIT_SEC has passed, the loading
		// indicator is shown once.
		if(m_LoadingTime != -1.0f)
		{
			m_LoadingTime += Time.deltaTime;
			if(m_LoadingTime > LOADING_WAIT_SEC)
			{
				m_LoadingTime = -1.0f;
				m_SceneMain.SetActiveLoading( true );
			}
		}
		// リソースが外部から提供時はカードのスプライトロードのみ待機する
		if( !m_RoboCard.IsLoaded() )
		{
			// Keeps returning false until the card sprite has loaded.
			return false;
		}
		
		// ロードローディング止める.
		m_SceneMain.SetActiveLoading( false );
		
		// ロードエラーチェック.
		if( m_RoboCard.IsResourceError() )
		{
			// On a load error, the state becomes ERROR and a dialog opens. Its OK callback sets
			// the state to OUT, and this call returns false.
			Debug.Log( "StatusViewRobot ResourceLoadError..." );
			// アイコンのリソース取得時にエラーが起きたのでエラー
			m_State = State.ERROR;
			// ダイアログ.
			m_SceneMain.DispMessageDialog( "イメージエラー\n前の画面に戻ります" , 
			                                     MenuMessageDialog.Type.Ok ,
			                                     ( bool isYes ) => {
				m_State = State.OUT;
				return;
			}
			, 0 );
		}else{
			Debug.Log( "StatusViewRobot LoadComplete!" );
			//ロード完了したらカード表示.
			m_RoboCard.SetVisible( m_Visible );
			
			// True only once loading has finished without error.
			return true;
		}
		
		return false;
	}
	
	//---------------------------------------------------------------
	// Enum
	//---------------------------------------------------------------
	private enum Txt
	{
		/// <summary>
		/// The order sets the m_Text indices, and Max is the count of text items.
		/// </summary>
		RoboID = 0,
		Def,
		Atk,
		Mov,
		SkillName,
		SkillPoint,
		SkillText,
		BestPilot,
		Max
	}
	//---------------------------------------------------------------
	/// <summary>
	/// レイドアサルト中にでるアタッカー表示
	/// アウトゲームシーン限定…！
	/// </summary>
	private class RaidAttackerStatus
	{
		private GameObject m_Root = null;
		private MenuSprite m_Sprite = null;

		/// <summary>
		/// Scale change per second: from 0 to full takes about 0.133 s.
		/// </summary>
		private const float SCALE_SPEED = 7.5f;

		private bool	m_Enable = false;
		private float	m_Scale = 0f;

		private int m_Id = 0;
		private List<T_raid_killer> m_RaidInfo = null;

		/// <summary>
		/// コンストラクタ
		/// シーンが作られた時にね
		/// </summary>
		public RaidAttackerStatus( GameObject root, int id, Vector3 ofs )
		{
			// Enabled from the start, but the root begins at scale 0, so nothing shows until
			// Update opens it.
			m_Enable = true;
			m_Id = id;
			m_Scale = 0f;
			// Fills m_RaidInfo through the out parameter; the returned bool is not used.
			RaidAttackerManager.IsRaidAttacker( m_Id, out m_RaidInfo );

			// オブジェクト生成
			if( m_Root == null )
			{
				m_Root = new GameObject( typeof( RaidAttackerStatus ).Name + "_Root" );
				m_Root.transform.parent = root.transform;
				m_Root.transform.localPosition = ofs;
				// Zero x and y scale makes it invisible at first.
				m_Root.transform.localScale = new Vector3( 0f, 0f, 1f );
			}

			// スプライト作成.
			if( m_Sprite == null )
			{
				// 背景生成
				m_Sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_Sprite.transform.parent = m_Root.transform;
				m_Sprite.transform.localPosition = Vector3.zero;
				m_Sprite.transform.localScale = Vector3.one;
				m_Sprite.name = "RaidStatus_Sprite";
				m_Sprite.SetPlayAtStart( false );
				m_Sprite.ChangeAnime( "ssa/Dialog/assets/button_bace_ssa", 0 );
			}

			// レイヤー変更
			MenuSceneBase.SetLayer( m_Root, LayerMask.NameToLayer( "Top" ), true );
		}

		public void Destroy()
		{
			if( m_Root != null )
			{
				// Destroys the root together with its sprite child, then clears both references.
				GameObject.Destroy( m_Root );
				m_Root = null;
				m_Sprite = null;
			}
		}

		public void SetEnable( bool enable )
		{
			m_Enable = enable;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public bool Update( TouchScreen.TouchState state )
		{
			// Returns true only while closing, once the scale has reached 0.
			bool ret = false;
			// 開く
			if( m_Enable && state != TouchScreen.TouchState.None )
			{
				if( m_Scale < 1f )
				{
					// Example: with deltaTime 0.05, the scale grows by 0.375 and is capped at 1.
					m_Scale = Math.Min( 1f, m_Scale + Time.deltaTime * SCALE_SPEED );
					m_Root.transform.localScale = new Vector3( m_Scale, m_Scale, 1f );
					// Alpha follows the scale, so the sprite fades as it grows or shrinks.
					SetAlpha( m_Scale );
				}
			}
			// 閉じる
			else
			{
				if( m_Scale > 0f )
				{
					m_Scale = Math.Max( 0f, m_Scale - Time.deltaTime * SCALE_SPEED );
					m_Root.transform.localScale = new Vector3( m_Scale, m_Scale, 1f );
					SetAlpha( m_Scale );
				}
				if( m_Scale <= 0f )
				{
					ret = true;
				}
			}
			return ret;
		}

		private void SetAlpha( float alpha )
		{
			// スプライトセット.
			if( m_Sprite != null )
			{
				m_Sprite.SetAlpha( alpha );
			}
		}
	}
	//---------------------------------------------------------------
}
