/*
 * Builds and runs the pre-battle PvP screen, where two party panels face each other, a 30-second
 * countdown runs, six chat buttons raise emoji bubbles over the player's party, and a start button
 * locks itself and shows a wait animation. Init creates all display objects under one root, lays
 * most of them out from named points in the background sprite, and sets the first phase. Update
 * then drives a phase machine that moves to UPDATE at once and counts the timer down there. The
 * disconnect and DECIDE phases each act once, on their first frame, before StateOut fades out and
 * EXIT ends the state. ViewUserParty draws one side's frame, texts and five character icons, and
 * ChatIconManager is a MonoBehaviour that shows timed, stacked emoji sprites.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

internal class MenuStatePvp_Chat : MenuStateBase
{
	private const string COL_NAME_CHAT_BTN = "ChatBtn";
	/// <summary>
	/// Minimum gap in seconds between two accepted chat taps, compared against Time.time in
	/// ChatIconTouchEndedProc.
	/// </summary>
	private const float WAIT_TIME_CHAT_BTN = 0.3f;	// 連打対策

	private GameObject m_RootObj = null;

	private MenuSprite m_BgSprite = null;
	private MenuText m_WinConditionText = null;
	private MenuSprite m_WinConditionBase = null;
	private MenuSprite m_WaitSprite = null;

	private ViewUserParty m_PlayerParty = null;
	private ViewUserParty m_EnemyParty = null;

	/// <summary>
	/// Time.time of the last accepted chat tap. It starts at 0, so taps in the first 0.3 s after
	/// startup are ignored.
	/// </summary>
	private float m_ChatBtnLastTime;
	private List<MenuSprite> m_ChatIconBtn;
	private MenuSprite m_StartButton;
	private bool m_StartPushed;
	private MenuText m_WaitTimeText;
	private float m_WaitTime;
	private bool m_WaitTimeZero;
	private bool m_Decide;

	/// <summary>
	/// Indexed by button number 0 to 5, matching the digit appended to COL_NAME_CHAT_BTN in each
	/// button's collision name.
	/// </summary>
	private readonly string[] CHAT_BTN_SSA =
	{
		"ssa/Menu/Versus/assets/btl_versus_button_chaticon_s0_ssa",
		"ssa/Menu/Versus/assets/btl_versus_button_chaticon_s1_ssa",
		"ssa/Menu/Versus/assets/btl_versus_button_chaticon_s2_ssa",
		"ssa/Menu/Versus/assets/btl_versus_button_chaticon_s3_ssa",
		"ssa/Menu/Versus/assets/btl_versus_button_chaticon_s4_ssa",
		"ssa/Menu/Versus/assets/btl_versus_button_chaticon_s5_ssa",
	};
	private readonly Vector3 CHAT_BTN_START_POS = new Vector3( -250f, -460f, -10f );
	private enum PHASE
	{
		CONNECT_GET_ENEMY_DATA,
		UPDATE,
		DISCONNECT_PLAYER,
		DISCONNECT_ENEMY,
		DECIDE,
		OUT,
		EXIT,
	}

	public MenuStatePvp_Chat( MenuSceneMain parent ) : base( parent )
	{
	}
	public override void Init()
	{
		// Holds everything built here except the two party roots, which get their own unparented
		// GameObjects and are destroyed separately in Destroy.
		m_RootObj = new GameObject( GetType().Name + "Root" );

		m_StartPushed = false;
		m_Decide = false;

		CircleMenu.Instance.SetVisible( false );
		CircleMenu.Instance.SetEnable( false );
		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible( StatusMenu.VIEW.INVISIBLE );
		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID( StatusMenu.TITLE_ID.PVP_CHAT );
		m_ParentScene.SetReturnObjRenderEnable( false );

		// 背景生成
		m_BgSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_BgSprite.name = "Bg";
		m_BgSprite.transform.parent = m_RootObj.transform;
		m_BgSprite.transform.localPosition = Vector3.zero;
		m_BgSprite.SetPlayAtStart( false );
		m_BgSprite.ChangeAnime( "ssa/Menu/Versus/assets/btl_versus_vs_center_ssa", 1 );

		// 勝率基礎
		m_WinConditionBase = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_WinConditionBase.name = "WinCondition_Base";
		m_WinConditionBase.transform.parent = m_RootObj.transform;
		m_WinConditionBase.transform.localPosition = new Vector3( 0f, 485f, 0f );
		m_WinConditionBase.SetPlayAtStart( false );
		m_WinConditionBase.ChangeAnime( "ssa/Dialog/assets/jouken_bace_anime_1_ssa", 1 );

		// 勝敗条件
		m_WinConditionText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		m_WinConditionText.name = "WinCondition_Text";
		m_WinConditionText.transform.parent = m_RootObj.transform;
		m_WinConditionText.transform.localPosition = new Vector3( 0f, 475f, -10f );
		// Joins two string-table entries, and the second is formatted with an empty argument.
		m_WinConditionText.SetText( StringTable.Instance.GetText( "clear_name_time" ) + string.Format( StringTable.Instance.GetText( "clear_name_000" ), string.Empty ) );
		m_WinConditionText.SetAnchor(TextAnchor.MiddleCenter);

		// チャット受付待ち
		m_WaitSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_WaitSprite.name = "WaitSprite";
		m_WaitSprite.transform.parent = m_RootObj.transform;
		m_WaitSprite.transform.localPosition = new Vector3( 0f, 0f, -100f );
		m_WaitSprite.SetPlayAtStart( false );
		m_WaitSprite.ChangeAnime( "ssa/Fade/assets/ANM_WAIT_loop_ssa" );
		m_WaitSprite.SetRenderEnable( false );

		// プレイヤーパーティ生成
		List<int> trail_id;
		trail_id = new List<int>{ 1, 11, 21, 31, 41 };
		// The z of -5 is kept for both parties, because GetNullPos only writes x and y into this
		// reused vector.
		Vector3 player_pos = new Vector3( 0f, 0f, -5f );
		m_BgSprite.GetNullPos( "unit_pos", ref player_pos.x, ref player_pos.y );
		m_PlayerParty = new ViewUserParty();
		m_PlayerParty.Init( false, PvpStatusManager.Player.m_MyTeam, player_pos );
		// SetData must run after Init, because it creates the base frame that the party's named
		// points are read from.
		m_PlayerParty.SetData( trail_id, "アイウエオカキクケコ", 123, 12345, 12345, 123456, 123456, 123456 );
		trail_id.Clear();

		// 相手パーティ生成
		trail_id = new List<int>{ 6, 16, 26, 36, 46 };
		// Reuses player_pos, overwriting only x and y with the background's "enemy_pos" point.
		m_BgSprite.GetNullPos( "enemy_pos", ref player_pos.x, ref player_pos.y );
		m_EnemyParty = new ViewUserParty();
		m_EnemyParty.Init( true, PvpStatusManager.TEAM.RED, player_pos );
		m_EnemyParty.SetData( trail_id, "サシスセソタチツテト", 987, 98765, 98765, 987654, 987654, 987654 );

		// チャット絵文字
		m_PlayerChatIcon = ChatIconManager.Create( m_PlayerParty.m_RootObj, false, m_PlayerParty.GetNullPos( "chaticon" ) );
		m_EnemyChatIcon = ChatIconManager.Create( m_EnemyParty.m_RootObj, true, m_EnemyParty.GetNullPos( "chaticon" ) );

		// チャットボタン
		m_ChatIconBtn = new List<MenuSprite>();
		// Button i sits at the background point "chaticon_s" plus i and gets collision name
		// "ChatBtn" plus i. The touch handler later parses that digit back into a chat icon type.
		for( int i = 0 ; i < 6 ; i++ ) {
			MenuSprite sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sprite.name = COL_NAME_CHAT_BTN + i.ToString();
			sprite.transform.parent = m_RootObj.transform;
			Vector3 pos = new Vector3( 0f, 0f, -10f );
			m_BgSprite.GetNullPos( "chaticon_s" + i.ToString(), ref pos.x, ref pos.y );
			sprite.transform.localPosition = pos;
			sprite.transform.localScale = Vector3.one;
			sprite.SetPlayAtStart( false );
			sprite.ChangeAnime( CHAT_BTN_SSA[ i ], 0 );
			// Rests the button on frame 19, the end of the release segment, so the first
			// touch-began check (frame >= 14) plays the press animation.
			sprite.Stop( 19 );
			sprite.CreateCollision( COL_NAME_CHAT_BTN + i.ToString() );
			TouchCollisionManager.Instance.SetSize( COL_NAME_CHAT_BTN + i.ToString(), new Vector2( 100, 90 ) );
			sprite.m_TouchBeganProc = ChatIconTouchBeganProc;
			sprite.m_TouchEndedProc = ChatIconTouchEndedProc;
		}

		// 開始ボタン
		m_StartButton = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_StartButton.transform.parent = m_RootObj.transform;
		m_StartButton.transform.localPosition = new Vector3( 136f, -375f, -10f );
		m_StartButton.SetPlayAtStart( false );
		m_StartButton.ChangeAnime( "ssa/Dialog/assets/cmn_button_sally_ssa" );
		m_StartButton.Stop( 19 );
		m_StartButton.CreateCollision( "StartBtn" );
		m_StartButton.m_TouchBeganProc = StartBtnTouchBeganProc;
		m_StartButton.m_TouchEndedProc = StartBtnTouchEndedProc;

		// 待機時間
		m_WaitTime = 30.0f;
		m_WaitTimeZero = false;
		m_WaitTimeText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		m_WaitTimeText.transform.parent = m_RootObj.transform;
		m_WaitTimeText.transform.localPosition = new Vector3( 224f, -24f, -10f );
		m_WaitTimeText.SetAnchor(TextAnchor.MiddleCenter);
		m_WaitTimeText.ChangeFont( "font/Custom/font_typeC" );
		// Formats the seconds as MM:SS, so 30 gives "00:30" and 75.4 would give "01:15".
		m_WaitTimeText.SetText( string.Format( "{0:00}", (int)m_WaitTime / 60 ) + ":" + string.Format( "{0:00}", (int)m_WaitTime % 60 ) );

		// コネクト処理完了確認
		SetPhase( (int)PHASE.CONNECT_GET_ENEMY_DATA );
	}
	public override void Update()
	{
		switch( (PHASE)GetPhase() )
		{
			// Moves on to UPDATE on the next frame without any work.
			case PHASE.CONNECT_GET_ENEMY_DATA:		// 処理なし
				SetPhase( (int)PHASE.UPDATE );
				break;
			case PHASE.UPDATE:
				// 待機時間確認
				if( m_WaitTime > 0.0f ) {
					// Clamped at 0 so the display never shows a negative time and the countdown
					// runs only once.
					m_WaitTime = Math.Max( 0.0f, m_WaitTime - Time.deltaTime );
					m_WaitTimeText.SetText( string.Format( "{0:00}", (int)m_WaitTime / 60 ) + ":" + string.Format( "{0:00}", (int)m_WaitTime % 60 ) );

					// 時間切れ
					if( m_WaitTime <= 0.0f ) {
						m_WaitTimeZero = true;
					}
				}
				break;
			case PHASE.DISCONNECT_PLAYER:
				// IsInitPhase keeps the dialog from being opened again on every frame of this
				// phase. The OK callback requests the Home state and starts the fade-out.
				if( IsInitPhase() ) {
					m_ParentScene.MessageDialogUseBG();
					m_ParentScene.DispMessageDialog( "通信が切断されました。\n対戦メニューに戻ります。", MenuMessageDialog.Type.Ok, ( bool isYes ) => {
						ReqChangeState( MenuSceneMain.MenuState.Home );
						StateOut();
					} );
				}
				break;
			case PHASE.DISCONNECT_ENEMY:
				if( IsInitPhase() ) {
					m_ParentScene.MessageDialogUseBG();
					m_ParentScene.DispMessageDialog( "対戦相手が離脱しました。\n対戦メニューに戻ります。", MenuMessageDialog.Type.Ok, ( bool isYes ) => {
						ReqChangeState( MenuSceneMain.MenuState.Home );
						StateOut();
					} );
				}
				break;
			case PHASE.DECIDE:
				// Sets the flag that EXIT checks, starts the battle fade, then goes to OUT.
				if( IsInitPhase() ) {
					m_Decide = true;
					FadeControl.Instance.ChagenToBattleFade( true );
					StateOut();
				}
				break;
			case PHASE.OUT:
				// Waits out StateChangeSec in OUT, which gives the 0.2 s menu fade time to run
				// before the state finishes.
				if( GetPhaseSec() > StateChangeSec ) {
					SetPhase( (int)PHASE.EXIT );
				}
				break;
			case PHASE.EXIT:
				if( IsInitPhase() ) {
					// Loads the BattleCommon scene only when DECIDE was reached. Otherwise the
					// state just finishes and the requested state takes over.
					if( m_Decide ) {
						Application.LoadLevel( "BattleCommon" );
					}
					SetFinishState( true );
				}
				break;
		}
	}
	public override void StateOut()
	{
		// Every exit path, including the dialog callbacks and the return button, ends here, so the
		// fade and the OUT phase always go together.
		m_ParentScene.MenuFadeOut( 0.2f );
		SetPhase( (int)PHASE.OUT );
	}
	public override void ProcReturnBtn()
	{
		ReqChangeState( MenuSceneMain.MenuState.Home );
		StateOut();
	}
	public override void Destroy()
	{
		// The party roots are not children of m_RootObj, so destroying m_RootObj alone would leave
		// both panels and their chat icon managers in the scene.
		if( m_RootObj != null ) {
			GameObject.Destroy( m_RootObj );
			m_RootObj = null;
		}

		if( m_PlayerParty != null ) {
			GameObject.Destroy( m_PlayerParty.m_RootObj );
			m_PlayerParty = null;
		}
		if( m_EnemyParty != null ) {
			GameObject.Destroy( m_EnemyParty.m_RootObj );
			m_EnemyParty = null;
		}
	}

	private void CheckDisconnect()
	{
		// On a lost connection it switches to DISCONNECT_PLAYER, whose first frame shows the
		// dialog.
		if( !PVPNetworkManager.Instance.isConnected() ) {
			SetPhase( (int)PHASE.DISCONNECT_PLAYER );
		}
	}

	private void ChatIconTouchBeganProc( MenuSpriteBase sprite )
	{
		MenuSprite msprite = (MenuSprite)sprite;
		// Frames 10 to 13 are the pressed segment. Playing them only from frame 14 or later stops
		// a press from restarting while it is already held.
		if( msprite.GetFrame() >= 14.0f ) {
			msprite.Play( 10, 13, false );
		}
	}
	private void ChatIconTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		MenuSprite msprite = (MenuSprite)sprite;
		// Plays the release segment, frames 14 to 19, whatever way the touch ended. Only a real
		// Ended state goes on to send a chat icon.
		if( msprite.GetFrame() <= 14.0f ) {
			msprite.Play( 14, 19, false );
		}

		if( state != TouchScreen.TouchState.Ended )
			return;

		// 連打対策
		if( m_ChatBtnLastTime + WAIT_TIME_CHAT_BTN >= Time.time )
			return;
		m_ChatBtnLastTime = Time.time;

		string ch_name = sprite.GetCollisionName();
		// With collision name "ChatBtn3", IndexOf returns 0, Replace leaves "3", and the player's
		// bubble shows TYPE.ICON_4.
		int icon_type = ch_name.IndexOf( COL_NAME_CHAT_BTN );
		if( icon_type != -1 ) {
			SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
			icon_type = int.Parse( ch_name.Replace( COL_NAME_CHAT_BTN, string.Empty ) );
			m_PlayerChatIcon.AddChatIcon( (ChatIconManager.TYPE)icon_type );
		}
	}

	private void StartBtnTouchBeganProc( MenuSpriteBase sprite )
	{
		// After the first full press, both start-button handlers return early, so the button stays
		// in its released pose and cannot be pressed again.
		if( m_StartPushed )
			return;

		m_StartButton.Play( 10, 13, false );
	}
	private void StartBtnTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
	{
		if( m_StartPushed )
			return;

		m_StartButton.Play( 14, 20, false );

		if( state == TouchScreen.TouchState.Ended ) {
			SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );
			m_StartPushed = true;
			// Shows the wait animation looping over its full range, since -1, -1 and true are
			// passed to Play.
			m_WaitSprite.SetRenderEnable( true );
			m_WaitSprite.Play( -1, -1, true );
		}
	}

	/// <summary>
	/// Draws one side's panel: a frame sprite, six texts and five character icons. Every position
	/// comes from named points in the frame's animation, read through GetNullPos.
	/// </summary>
	private class ViewUserParty
	{
		public GameObject m_RootObj = null;

		private Dictionary<SPRITE, MenuSprite> m_CmnSprite;
		private Dictionary<TEXT, MenuText> m_CmnText;
		/// <summary>
		/// Always holds five icons after Init: slot 0 is the leader and slots 1 to 4 are members.
		/// </summary>
		private List<MenuCharacter> m_TraiIcon;
		private enum SPRITE
		{
			BASE,
			NUM,
		}
		public enum TEXT
		{
			USER_NAME,
			VS_LEVEL,
			WIN_LOSE_NUM,
			PARTY_LIFE,
			PARTY_ATTACK,
			PARTY_SPEED,
			NUM,
		}
		/// <summary>
		/// One row per SPRITE value. The second path in a row is used for the upper (enemy) side.
		/// </summary>
		private readonly string[][] SSA_PATH =
		{
			new string[]
			{
				"ssa/Menu/Versus/assets/btl_versus_flame_unit_ssa",
				"ssa/Menu/Versus/assets/btl_versus_flame_enemy_ssa",
			},
		};
		/// <summary>
		/// One row per SPRITE value. A second entry would be added as an offset for the upper side,
		/// but each row has only a zero base here.
		/// </summary>
		private readonly Vector3[][] SPRITE_POS =
		{
			new Vector3[]
			{
				Vector3.zero,
			},
		};
		/// <summary>
		/// Ordered like the TEXT enum, so GetTextPos indexes it by the text's enum value.
		/// </summary>
		private readonly string[] NULL_NAME_TEXT_POS =
		{
			"name",
			"vslv_no",
			"vstotal_no",
			"hp_no",
			"atk_no",
			"spd_no",
		};
		private readonly Vector3 TRAILICON_POS_LEADER = new Vector3( -200f, 0f, -10f );
		private readonly Vector3 TRAILICON_POS_FIRST_OFS = new Vector3( 105f, 0f );
		private readonly Vector3 TRAILICON_POS_OFS = new Vector3( 100f, 0f );

		private bool m_IsUpSide;
		private PvpStatusManager.TEAM m_Team;

		public ViewUserParty()
		{
		}
		public void Init( bool up_side, PvpStatusManager.TEAM team, Vector3 pos )
		{
			m_IsUpSide = up_side;
			m_Team = team;

			// Destroys any earlier root and child objects first, so Init can be called again
			// without leaving the previous panel behind.
			if( m_RootObj != null ) {
				GameObject.Destroy( m_RootObj );
				m_RootObj = null;
			}

			m_RootObj = new GameObject( m_IsUpSide ? "EnemyPartyRoot" : "PlayerPartyRoot" );
			m_RootObj.transform.localPosition = pos;

			if( m_CmnSprite != null ) {
				foreach( KeyValuePair<SPRITE, MenuSprite> spr in m_CmnSprite ) {
					GameObject.Destroy( spr.Value.gameObject );
				}
				m_CmnSprite.Clear();
				m_CmnSprite = null;
			}
			m_CmnSprite = new Dictionary<SPRITE, MenuSprite>();
			if( m_CmnText != null ) {
				foreach( KeyValuePair<TEXT, MenuText> txt in m_CmnText ) {
					GameObject.Destroy( txt.Value.gameObject );
				}
				m_CmnText.Clear();
				m_CmnText = null;
			}
			m_CmnText = new Dictionary<TEXT, MenuText>();

			if( m_TraiIcon != null ) {
				foreach( MenuCharacter chara in m_TraiIcon ) {
					GameObject.Destroy( chara.gameObject );
				}
				m_TraiIcon.Clear();
				m_TraiIcon = null;
			}
			m_TraiIcon = new List<MenuCharacter>();

			// At this point no BASE sprite exists, so GetTrailIconPos gives (0, 0, -10).
			// SetTrailIcon moves the icons to their real points once SetData has built the frame.
			for( int i = 0 ; i < 5 ; i++ ) {
				MenuCharacter traiIcon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
				traiIcon.name = "TrailIcon" + i.ToString();
				traiIcon.transform.parent = m_RootObj.transform;
				traiIcon.transform.localPosition = GetTrailIconPos( i );

				m_TraiIcon.Add( traiIcon );
			}
		}
		public void SetData( List<int> trail_id, string name, int level, int win, int lose, int life, int attack, int speed )
		{
			MenuSprite baseField = SetSprite( SPRITE.BASE );
			baseField.SetPlayAtStart( false );
			baseField.ChangeAnime( GetSpriteSsa( SPRITE.BASE ), 0 );
			// The frame's frame number picks the team look: 1 for RED and 0 for any other team.
			baseField.Stop( m_Team == PvpStatusManager.TEAM.RED ? 1 : 0 );

			SetText( TEXT.USER_NAME, name );
			SetText( TEXT.VS_LEVEL, level.ToString() );
			// Win and loss counts share one text, with fixed spaces between the two counts.
			SetText( TEXT.WIN_LOSE_NUM, win.ToString() + "勝       " + lose.ToString() + "敗" );
			SetText( TEXT.PARTY_LIFE, life.ToString() );
			SetText( TEXT.PARTY_ATTACK, attack.ToString() );
			SetText( TEXT.PARTY_SPEED, speed.ToString() );

			SetTrailIcon( trail_id );
		}
		private MenuSprite SetSprite( SPRITE type )
		{
			// Reuses the sprite already stored for this type, or creates one, so repeated SetData
			// calls update objects instead of adding more.
			MenuSprite sprite = m_CmnSprite.ContainsKey( type ) ? m_CmnSprite[ type ] : MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			sprite.name = type.ToString();
			sprite.transform.parent = m_RootObj.transform;
			sprite.transform.localPosition = GetSpritePos( type );
			m_CmnSprite[ type ] = sprite;

			return sprite;
		}
		private string GetSpriteSsa( SPRITE type )
		{
			// The upper side takes the enemy frame path when the row has a second entry, so the
			// enemy panel shows the enemy frame.
			if( m_IsUpSide && SSA_PATH[ (int)type ].Length > 1 ) {
				return SSA_PATH[ (int)type ][ 1 ];
			}
			return SSA_PATH[ (int)type ][ 0 ];
		}
		private Vector3 GetSpritePos( SPRITE type )
		{
			if( m_IsUpSide && SPRITE_POS[ (int)type ].Length > 1 ) {
				return SPRITE_POS[ (int)type ][ 0 ] + SPRITE_POS[ (int)type ][ 1 ];
			}
			return SPRITE_POS[ (int)type ][ 0 ];
		}
		private MenuText SetText( TEXT type, string set_text )
		{
			MenuText text = m_CmnText.ContainsKey( type ) ? m_CmnText[ type ] : MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			text.name = type.ToString();
			text.transform.parent = m_RootObj.transform;
			text.transform.localPosition = GetTextPos( type );
			// The name is left-aligned and the three party stats are right-aligned. Level and
			// win/loss text are centered.
			if( type == TEXT.USER_NAME ) {
				text.SetAnchor( TextAnchor.MiddleLeft );
			} else if( type == TEXT.PARTY_LIFE ) {
				text.SetAnchor( TextAnchor.MiddleRight );
			} else if( type == TEXT.PARTY_ATTACK ) {
				text.SetAnchor( TextAnchor.MiddleRight );
			} else if( type == TEXT.PARTY_SPEED ) {
				text.SetAnchor( TextAnchor.MiddleRight );
			} else {
				text.SetAnchor(TextAnchor.MiddleCenter);
			}
			text.SetText( set_text );
			text.SetCharacterSize( 9f );
			m_CmnText[ type ] = text;

			return text;
		}
		private Vector3 GetTextPos( TEXT type )
		{
			// Text sits at z -20, in front of the icons at -10.
			return GetNullPos( NULL_NAME_TEXT_POS[ (int)type ], -20.0f );
		}
		private void SetTrailIcon( List<int> trail_id )
		{
			// Clears and hides all five slots first, so slots with no entry, or with an id of 0 or
			// less, stay hidden.
			for( int i = 0 ; i < 5 ; i++ ) {
				m_TraiIcon[ i ].Reset();
				m_TraiIcon[ i ].SetRenderEnable( false );
				m_TraiIcon[ i ].transform.localPosition = GetTrailIconPos( i );
			}

			// Ids map by position onto slots 0 to 4. Only positive ids are shown and loaded as
			// characters.
			for( int i = 0 ; i < trail_id.Count ; i++ ) {
				if( trail_id[ i ] <= 0 )
					continue;
				m_TraiIcon[ i ].SetRenderEnable( true );
				m_TraiIcon[ i ].InitTrailKrieger( trail_id[ i ], false );
			}
		}
		private Vector3 GetTrailIconPos( int idx )
		{
			Vector3 pos = new Vector3();
			if( idx == 0 ) {
				pos = GetNullPos( "icon_leader", -10f );
			} else {
				// Members use the points "icon_unit_1" to "icon_unit_4". The leader uses
				// "icon_leader" above.
				pos = GetNullPos( "icon_unit_" + idx.ToString(), -10f );
			}
			return pos;
		}
		public Vector3 GetNullPos( string null_name, float z = 0.0f )
		{
			Vector3 pos = new Vector3( 0f, 0f, z );
			// Without a BASE sprite, the point falls back to the root origin at the given z.
			if( m_CmnSprite != null && m_CmnSprite.ContainsKey( SPRITE.BASE ) ) {
				m_CmnSprite[ SPRITE.BASE ].GetNullPos( null_name, ref pos.x, ref pos.y );
			}
			return pos;
		}
	}

	private ChatIconManager m_PlayerChatIcon;
	private ChatIconManager m_EnemyChatIcon;
	/// <summary>
	/// Shows emoji bubbles for one side. Each bubble stays visible for ICON_VIEW_TIME seconds, and
	/// expired sprites are kept and reused.
	/// </summary>
	private class ChatIconManager : MonoBehaviour
	{
		private const float ICON_VIEW_TIME = 1.0f;

		public bool m_IsUpside = false;

		/// <summary>
		/// Parallel to m_ViewTimer: entry i is the time left for sprite i, and 0 means the slot is
		/// free.
		/// </summary>
		private List<MenuSprite> m_ChatIcon;	// 生成済みのもの
		private List<float> m_ViewTimer;

		public readonly string[] SSA_PATH =
		{
			"ssa/Menu/Versus/assets/btl_versus_chat_icon0_ssa",
			"ssa/Menu/Versus/assets/btl_versus_chat_icon1_ssa",
			"ssa/Menu/Versus/assets/btl_versus_chat_icon2_ssa",
			"ssa/Menu/Versus/assets/btl_versus_chat_icon3_ssa",
			"ssa/Menu/Versus/assets/btl_versus_chat_icon4_ssa",
			"ssa/Menu/Versus/assets/btl_versus_chat_icon5_ssa",
		};
		private readonly Vector3 CHAT_ICON_POS_PLAYER = new Vector3( -150f, 150f, 0f );
		private readonly Vector3 CHAT_ICON_POS_ENEMY = new Vector3( -150f, -150f, 0f );

		public enum TYPE
		{
			ICON_1,
			ICON_2,
			ICON_3,
			ICON_4,
			ICON_5,
			ICON_6,
			NUM,
		}
		public static ChatIconManager Create( GameObject root, bool up_side, Vector3 pos )
		{
			GameObject obj = new GameObject();
			obj.name = up_side ? "EnemyChatIcon" : "PlayerChatIcon";
			obj.transform.parent = root.transform;
			// AddComponent runs Awake at once, so both lists exist before Init and before any
			// AddChatIcon call.
			ChatIconManager mana = obj.AddComponent<ChatIconManager>();
			mana.Init( up_side, pos );
			return mana;
		}
		private void Init( bool up_side, Vector3 pos )
		{
			m_IsUpside = up_side;
			gameObject.transform.localPosition = pos;
		}
		private void Awake()
		{
			if( m_ChatIcon == null ) {
				m_ChatIcon = new List<MenuSprite>();
			}
			if( m_ViewTimer == null ) {
				m_ViewTimer = new List<float>();
			}
		}
		private void Update()
		{
			// Counts each running timer down and hides its sprite when it reaches 0. The clamp
			// leaves the slot exactly at 0, which marks it free.
			for( int i = 0 ; i < m_ViewTimer.Count ; i++ ) {
				if( m_ViewTimer[ i ] > 0.0f ) {
					m_ViewTimer[ i ] = Math.Max( 0.0f, m_ViewTimer[ i ] - Time.deltaTime );
					if( m_ViewTimer[ i ] <= 0.0f ) {
						m_ChatIcon[ i ].SetRenderEnable( false );
					}
				}
			}
		}
		public void AddChatIcon( TYPE type )
		{
			// 再生を空いているアイコンに指定する
			int index = -1;
			// Takes the first expired slot and restarts its timer. Only when every slot is busy is
			// a new sprite created below.
			for( int i = 0 ; i < m_ViewTimer.Count ; i++ ) {
				if( m_ViewTimer[ i ] <= 0.0f ) {
					index = i;
					m_ViewTimer[ i ] = ICON_VIEW_TIME;
					break;
				}
			}
			if( index == -1 ) {
				// 空いているものがなかったので追加する必要があります
				MenuSprite add_icon = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				// Named by its index, so "ChatIcon2" is the third sprite created.
				add_icon.name = "ChatIcon" + m_ChatIcon.Count.ToString();
				add_icon.transform.parent = transform;
				add_icon.SetPlayAtStart( false );
				add_icon.ChangeAnime( SSA_PATH[ (int)type ], 1 );
				index = m_ChatIcon.Count;
				m_ChatIcon.Add( add_icon );
				m_ViewTimer.Add( ICON_VIEW_TIME );
			} else {
				m_ChatIcon[ index ].SetPlayAtStart( false );
				m_ChatIcon[ index ].ChangeAnime( SSA_PATH[ (int)type ], 1 );
			}

			for( int i = 0 ; i < m_ChatIcon.Count ; i++ ) {
				if( i == index ) {
					m_ChatIcon[ i ].SetRenderEnable( true );
					m_ChatIcon[ i ].Play( 0, -1, false );
					// The newest bubble goes to z -50, in front of the others.
					m_ChatIcon[ i ].transform.localPosition = new Vector3( 0f, 0f, -50f );	// 描画順序の仮対応
				} else if( m_ViewTimer[ i ] > 0.0f ) {
					// Each bubble still showing moves 0.1 further back per new bubble, which keeps
					// the newest on top. Example: A at -50, then B is added, so A moves to -49.9
					// and B sits at -50.
					Vector3 local_pos = m_ChatIcon[ i ].transform.localPosition;
					local_pos.z += 0.1f;
					m_ChatIcon[ i ].transform.localPosition = local_pos;
				}
			}
		}
	}
}
