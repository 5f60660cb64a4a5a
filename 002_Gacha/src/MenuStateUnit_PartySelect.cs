/*
 * Runs the party editing screen, where a pilot and a trail are seated in each of five slots of one
 * party, with a swipeable slot display above a pilot list and a trail list. Init reads the party
 * and item index from the parent scene, copies the party into a TempUnitDataManager, and builds
 * two SelectUnit displays under m_SelectUnitRoot. Touch callbacks and ExecCommand feed the same
 * Began and Ended handlers, which act only in Phase.Update and advance the Phase machine that
 * Update runs. Edits change only the working copy and the displays until OutDialog commits them
 * with PasteBaseData, which requires slot 0 to have both seats filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * @brief メインメニュー：ユニット選択
 */
internal class MenuStateUnit_PartySelect : MenuStateBase {

	/// <summary>
	/// Command names. CreateCommand turns a name string into one of these with Enum.Parse, so the
	/// string must match a member name exactly.
	/// </summary>
	public enum CMD_TYPE {
		SWITCH_PILOT,
		SWITCH_ROBO,
		SELECT_PILOT,
		SELECT_ROBO,
		ARROW,
		FINISH,
		MAX
	}

	/// <summary>
	/// Screen phases run by Update. Most phases do one-time setup on their first frame, checked
	/// with IsInitPhase, and then poll until a timer or a dialog result moves them on. Only Update
	/// accepts list, arrow and button input. UnitMoveDialog and Wait do nothing each frame.
	/// </summary>
	private enum Phase {
		In,
		Update,
		Detail,
		ListOut,
		ListIn,
		UnitChangeScroll,
		UnitChangeArrow,
		SortDialog,
		UnitClearDialog,
		UnitMoveDialog,
		OutDialog,
		Out,
		Exit,
		Wait
	}

	/// <summary>
	/// Base y of the two mode-change buttons and their shared background. Init adds 50 to it, so
	/// they sit at y 350.
	/// </summary>
	private const float OFFSET_STATUS_H = 300f;		///< ステータスの高さ調整

	/// <summary>
	/// Added to the pilot icon position, as x and y respectively, to place the trail icon layers in
	/// SelectUnit.UpdateUnitPos.
	/// </summary>
	private const int OFFSET_PILOT_TRAIL_GAP_W = -114;	///< パイロットと搭乗機の座標ずらし
	private const int OFFSET_PILOT_TRAIL_GAP_H = 34;	///< パイロットと搭乗機の座標ずらし

	/// <summary>
	/// Seconds used for the opening fade, the slot-slide tweens and the black-plate fades.
	/// </summary>
	private const float MOVE_SEC = 0.2f;

	/// <summary>
	/// Name of the touch rectangle over the slot display. Init creates it, and
	/// UpdateSelectUnitScroll polls its state every frame in Update and Detail.
	/// </summary>
	private const string SELECT_UNIT_COLLISION = "SelectUnitCollision";

	/// <summary>
	/// Parent of every object this state creates, so Destroy can remove them all with one call.
	/// </summary>
	private GameObject m_ObjRoot;			///< 管理用
	private GameObject m_ItemRoot;			///< 管理用
	private MenuListPilot m_MenuListPilot;			///< パイロットリスト
	private MenuListTrailKrieger m_MenuListTrailKrieger;	///< 搭乗機リスト
	private TempUnitDataManager m_TempUnitManager;			///< テンポラリー管理

	/// <summary>
	/// Selects which seat is being edited and which list is visible. Only ListIn flips it, after
	/// the lists have been swapped.
	/// </summary>
	private bool m_IsPilotSelect;	///< パイロット選択画面ならtrue

	/// <summary>
	/// m_UnitId is the slot being edited. Every step wraps it to the range 0 to 4. Slot 0 is the
	/// leader: its leader skill is shown, and it must be filled before the screen can be left.
	/// </summary>
	private int m_PartyId;	///< 配置する班ID
	private int m_UnitId;	///< 配置する班のID
	/// <summary>
	/// Slot shown by m_SelectUnitSub. It becomes the previous slot whenever m_UnitId changes. Init
	/// sets it to (m_UnitId + 1) % 5, so slot 4 gives 0.
	/// </summary>
	private int m_UnitIdOld;	///< 配置する班の変更前のID

	/// <summary>
	/// m_IsTouchUnitFrame is set when a touch begins on the slot rectangle. m_IsTouchUnitFrameMove
	/// becomes true once the drag has moved 10 or more pixels horizontally, and it stays set until
	/// release. While either is set, the lists are frozen, and arrow releases and the back button
	/// are refused.
	/// </summary>
	private bool m_IsTouchUnitFrame;	///< スクロールフレームのタッチ中か
	private bool m_IsTouchUnitFrameMove;	///< スクロールフレームのタッチ後動かしたか
	private float m_TouchUnitFrameStartTime;	///< スクロールフレームのタッチ時間
	private Vector2 m_TouchStartPos;	///< タッチ開始時の座標
	private Vector2 m_TouchTrans;	///< スクロールフレームのタッチ移動量

	/// <summary>
	/// Slide state for Phase.UnitChangeScroll. When m_UnitMoveTween is true, an iTween move runs
	/// and the phase only waits m_UnitMoveTweenTime seconds. Otherwise m_UnitMoveTrans is a
	/// velocity in units per second, and it is multiplied by m_UnitMoveScrollDec each frame once
	/// the root nears the target.
	/// </summary>
	private bool m_UnitMoveTween;
	private float m_UnitMoveTweenTime;
	private float m_UnitMoveTrans;
	private float m_UnitMoveTimer;
	private float m_UnitMoveScrollDec;

	/// <summary>
	/// Holds both SelectUnit displays. At rest its x is -m_UnitId * 639, so the current slot's
	/// display, placed at m_UnitId * 639, lands at 0.
	/// </summary>
	private GameObject m_SelectUnitRoot;

	/// <summary>
	/// m_SelectUnitMain always shows m_UnitId and carries the touch collisions for the pilot and
	/// trail icons. m_SelectUnitSub gets no collisions and is moved to whichever neighbouring slot
	/// must appear beside the main display.
	/// </summary>
	private SelectUnit m_SelectUnitMain;
	private SelectUnit m_SelectUnitSub;

	/// <summary>
	/// List buttons. Init wires the complete, switch and sort presses to this state's handlers.
	/// </summary>
	private MenuListButton m_MenuListBtn;	///< リスト操作ボタン

	/// <summary>
	/// Set when complete is released and cleared when the leader notice in OutDialog closes.
	/// </summary>
	private bool m_IsEnter;	///< 入室中

	/// <summary>
	/// One sort dialog shared by both lists. UpdateNowSort points it at the view of the list
	/// currently shown.
	/// </summary>
	private SortDialog m_SortDialog;	///< ソートダイアログ用の管理

	private GameObject m_PageLeftArrow;	///< 左タブ
	private GameObject m_PageRightArrow;	///< 右タブ

	/// <summary>
	/// Pilot and trail mode buttons plus the background behind them. Only the button for the mode
	/// not currently shown can be armed.
	/// </summary>
	private MenuSprite m_SelectChangePilot;	///< パイロット選択変更ボタン
	private MenuSprite m_SelectChangeTrail;	///< 搭乗機選択変更ボタン
	private MenuSprite m_SelectChangeBase;	///< 選択変更ボタン

	/// <summary>
	/// Armed by a press on the matching change button or seat icon. The Ended handler switches
	/// lists only if the flag is still set, and clears it on every other path.
	/// </summary>
	private bool m_ChangeButtonPilot;		///< パイロット選択変更ボタンのタッチ押し中か
	private bool m_ChangeButtonTrail;		///< 搭乗機選択変更ボタンのタッチ押し中か
	/// <summary>
	/// Current visual state of each change button. SetSelectChangeBtnAnim compares against it to
	/// pick the press, release or idle frames.
	/// </summary>
	private bool m_ChangeButtonPilotActive;	///< パイロット選択変更ボタンが有効状態か
	private bool m_ChangeButtonTrailActive;	///< 搭乗機選択変更ボタンが有効状態か

	private MenuSprite m_UnitClearBtn;	///< 編成クリアボタン
	private MenuSprite m_UnitClearBase;	///< 編成クリアベース

	/// <summary>
	/// State requested in Phase.Exit. Init leaves it at None, so leaving through StateOut without
	/// an earlier complete or back request asks for no state change.
	/// </summary>
	private MenuSceneMain.MenuState m_NextState;	///< 次の遷移先

	/// <summary>
	/// Start time of a press on a seat icon, used for the one-second long-press check. A value of
	/// -1 means no long press is pending.
	/// </summary>
	private float m_TouchStartTime;					///< ロングタッチ用タッチ開始時間

	private ShortHelp m_Help;		///< ショートヘルプ

	/// <summary>
	/// Dimming plate shown behind dialogs through SetBlackOut.
	/// </summary>
	private ColorPlate m_BlackPlate;

	/**
	 * ユニットのアイコンを操作する｡ソートで使う
	 */
	private class SelectUnit {

		/// <summary>
		/// SelectUnit draws one party slot: pilot and trail icons, levels, three parameters with
		/// animated differences, skill names and the best-pairing effect. LevelText and ParamText
		/// index its text arrays, and their Max sizes those arrays, giving two level texts and
		/// three parameter texts.
		/// </summary>
		private enum LevelText {
			Pilot,
			Trail,
			Max
		}
		private enum ParamText {
			Life,
			Attack,
			Speed,
			Max
		}

		/// <summary>
		/// Init creates one sprite object per value, in this order. UpdateUnitPos stacks them by z.
		/// SELECT_EFECT is the highlight laid over whichever seat is in edit mode.
		/// </summary>
		public enum SPRITES {
			PILOT_EFFECT,
			PILOT_BG,
			PILOT_FACE,
			PILOT_FRAME,
			TRAIL_EFFECT,
			TRAIL_BG,
			TRAIL_FACE,
			TRAIL_FRAME,
			RAID_ATTACKER,
			SELECT_EFECT
		}

		/// <summary>
		/// Everything the slot draws is parented here, so moving m_TopObj moves the whole slot and
		/// Destroy removes it in one call.
		/// </summary>
		public GameObject m_TopObj;
		public Dictionary<SPRITES,GameObject> m_IconObj;
		public Dictionary<SPRITES,MenuSprite> m_IconSprite;

		MenuText m_LeaderSkillText;	///< リーダースキル名文字
		MenuText m_TrailSkillText;	///< 搭乗機スキル名文字

		MenuText[] m_UnitParam;
		MenuText[] m_UnitLevel;

		/// <summary>
		/// One animated difference readout per parameter, attached 48 units to the right of the
		/// parameter text with the same index.
		/// </summary>
		ChangeEffecValue[] m_UnitEffectParam;

		MenuSprite m_SelectBGSprite;

		int m_PartyId;	///< 班ID

		MenuSprite m_UnitPartsSprite;	///< ユニットパーツの背景
		MenuSprite m_SelectEffect;		///< 選択中ハイライト
		/// <summary>
		/// Rising arrows for the best pairing. They are created on the first best match and
		/// afterwards only shown or hidden.
		/// </summary>
		MenuSprite[] m_BestEffect;	///< ベストユニットエフェクト
		
		/// <summary>
		/// The records currently shown. UpdateUnitParam, UpdateBestUnit and both skill updates read
		/// them, so they must be set first. m_PartyUnit is this display's own slot record; SetPilot
		/// and SetTrailKrieger change it but never the TempUnitDataManager, which callers update
		/// separately.
		/// </summary>
		public T_user_has_pilot m_UserHasPilot;
		public T_user_has_robot m_UserHasTrailKrieger;
		public PartyUnitData m_PartyUnit;

		/// <summary>
		/// Owner, read for m_IsPilotSelect when SetUnit, SetPilot and SetTrailKrieger redo the
		/// layout.
		/// </summary>
		MenuStateUnit_PartySelect m_Parent;

		public SelectUnit( MenuStateUnit_PartySelect parent ) {
			m_Parent = parent;
		}

		/**
		 * 初期化
		 */
		public void Init( string name, GameObject root, int party_id, int unit_id, int layer, bool is_pilot_select )
		{
			// Builds the slot from PartyUnitManager.tmp_data. The icon sprites must exist before
			// the icon setters run. The texts and readouts must exist before UpdateUnitParam, and
			// the parts and background sprites before UpdateBestUnit and UpdateUnitPos, which fill
			// and place them; that is why the steps run in this order.
			m_TopObj = new GameObject( name );
			m_TopObj.transform.parent = root.transform;

			m_PartyId = party_id;	// 班ID保存

			m_IconObj = new Dictionary<SPRITES, GameObject>();
			m_IconSprite = new Dictionary<SPRITES, MenuSprite>();

			// アイコン系
			foreach( SPRITES sp in Enum.GetValues( typeof( SPRITES ) ) ) {
				// One entry per SPRITES value, so a lookup by any value finds an object and its
				// MenuSprite.
				m_IconObj[sp] = MenuSceneBase.InstantiateMenuSsSprite();
				m_IconObj[sp].transform.parent = m_TopObj.transform;
				m_IconObj[sp].layer = layer;
				m_IconSprite[sp] = m_IconObj[sp].GetComponent<MenuSprite>();
			}

			Vector3 pilot_base = new Vector3( -76, -14, -50.0f );

			// ----------
			int pilot_id = PartyUnitManager.tmp_data.GetUserPilotId( party_id, unit_id );
			int trail_id = PartyUnitManager.tmp_data.GetUserTrailKriegerId( party_id, unit_id );
			m_PartyUnit = new PartyUnitData( party_id, unit_id, pilot_id, trail_id );

			// ----------
			m_UserHasPilot = UserHasPilotManager.Get( pilot_id );
			// An id of -1 or 0, or a lookup that finds no owned pilot, means an empty seat, and
			// the seat gets the blank icon.
			if( pilot_id != -1 && pilot_id != 0 && m_UserHasPilot != null ) {
				SetPilotIcon();
			} else {
				SetBlankIcon( true );
			}

			m_UserHasTrailKrieger = UserHasTrailKriegerManager.Get( trail_id );
			if( trail_id != -1 && trail_id != 0 && m_UserHasTrailKrieger != null ) {
				SetTrailIcon();
			}
			else {
				SetBlankIcon( false );
			}
			// リーダースキル名
			m_LeaderSkillText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_LeaderSkillText.transform.parent = m_TopObj.transform;
			m_LeaderSkillText.transform.name = "LeaderSkillText";
			m_LeaderSkillText.SetCharacterSize( 10 );
			m_LeaderSkillText.SetAnchor( TextAnchor.MiddleLeft );
			m_LeaderSkillText.SetAlignment( TextAlignment.Center );
			m_LeaderSkillText.SetShadow( false );
			// 搭乗機スキル名
			m_TrailSkillText = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_TrailSkillText.transform.parent = m_TopObj.transform;
			m_TrailSkillText.transform.name = "TrailSkillText";
			m_TrailSkillText.SetCharacterSize( 10 );
			m_TrailSkillText.SetAnchor( TextAnchor.MiddleLeft );
			m_TrailSkillText.SetAlignment( TextAlignment.Center );
			m_TrailSkillText.SetShadow( false );

			//------------
			// レベル
			int max = (int)LevelText.Max;
			// Level texts: index 0 is the pilot level and index 1 the trail level.
			m_UnitLevel = new MenuText[ max ];
			for( int i = 0; i < max; i++ ) {
				m_UnitLevel[ i ] = MenuSceneBase.InstantiateMenuText( m_TopObj ).GetComponent<MenuText>();
				m_UnitLevel[ i ].transform.parent = m_TopObj.transform;
				MenuSceneBase.SetLayer( m_UnitLevel[ i ].gameObject, LayerMask.NameToLayer( "UI" ) );

				m_UnitLevel[ i ].SetCharacterSize( 10 );
				m_UnitLevel[ i ].SetAnchor( TextAnchor.MiddleRight );
				m_UnitLevel[ i ].SetAlignment( TextAlignment.Right );
				m_UnitLevel[ i ].SetShadow( false );
			}
			// パラメータ
			max = (int)ParamText.Max;
			m_UnitParam = new MenuText[ max ];
			for( int i = 0; i < max; i++ ) {
				m_UnitParam[ i ] = MenuSceneBase.InstantiateMenuText( m_TopObj ).GetComponent<MenuText>();
				m_UnitParam[ i ].transform.parent = m_TopObj.transform;
				m_UnitParam[ i ].transform.localScale = new Vector3( 0.95f, 1, 1 );
				MenuSceneBase.SetLayer( m_UnitParam[ i ].gameObject, LayerMask.NameToLayer( "UI" ) );

				m_UnitParam[ i ].SetCharacterSize( 10 );
				m_UnitParam[ i ].SetAnchor( TextAnchor.MiddleRight );
				m_UnitParam[ i ].SetAlignment( TextAlignment.Right );
				m_UnitParam[ i ].SetShadow( false );
			}

			// Sized by ParamText.Max like m_UnitParam. Each readout is attached to the parameter
			// text with the same index.
			m_UnitEffectParam = new ChangeEffecValue[ max ];
			int layerUI = LayerMask.NameToLayer( "UI" );
			for( int i = 0; i < 3; i++ ) {
				GameObject p = new GameObject( "Param" + i.ToString() );
				p.transform.parent = m_TopObj.transform;
				p.AddComponent<ChangeEffecValue>();
				m_UnitEffectParam[i] = p.GetComponent<ChangeEffecValue>();
				m_UnitEffectParam[i].Init( m_UnitParam[i].gameObject, "Param" + i.ToString(), new Vector3( 48, 0, 0 ) );
				m_UnitEffectParam[i].gameObject.layer = layerUI;
			}

			// First fill, without animation. The readouts record these values so that a later
			// change can show its difference.
			UpdateUnitParam( false );



			// パーツ
			GameObject go;
			go = MenuSceneBase.InstantiateMenuSsSprite();
			go.transform.parent = m_TopObj.transform;
			m_UnitPartsSprite = go.GetComponent<MenuSprite>();
			// Holds the non-best parts frame. UpdateBestUnit may swap in the looping best
			// animation.
			m_UnitPartsSprite.ChangeAnime( "ssa/Menu/Unit/assets/unit_parts_anime_2_ssa", 1 );
			m_UnitPartsSprite.Stop( 0 );

			// 選択背景
			go = MenuSceneBase.InstantiateMenuSsSprite();
			go.transform.parent = m_TopObj.transform;
			m_SelectBGSprite = go.GetComponent<MenuSprite>();
			// The background art depends on the slot number, as SetBaseAnim shows.
			SetBaseAnim( unit_id );
			m_SelectBGSprite.Stop( 0 );
			MenuSceneBase.SetLayer( go, LayerMask.NameToLayer( "UI" ) );

			SetSelectEffectIcon();

			// ベストユニットチェック
			UpdateBestUnit();

			// Layout runs after every piece exists, with the highlight on the seat that is in edit
			// mode.
			UpdateUnitPos( is_pilot_select );

			UpdateLeaderSkill();
			UpdateTrailSkill();
		}

		/**
		 * ユニットを設定 お引越し時のみ
		 */
		public void SetUnit( PartyUnitData set_unit_data, float offset_x = 0) {

			// Reloads this display with another slot's data and places it at slot id * 639 +
			// offset_x inside the root, at z 100. If the data already matches, only the position
			// is refreshed, and only for a nonzero offset, so SetUnit(unit) on an unchanged slot
			// leaves it where it is. Example: slot 2 with offset 639 lands at x 1917.
			if( set_unit_data.IsSame( m_PartyUnit ) ) {
				if( offset_x != 0 ) {
					m_TopObj.transform.localPosition = new Vector3( set_unit_data.m_UnitId * 639 + offset_x, 0, 100 );
				}
				return;
			}

			m_PartyUnit = set_unit_data.Clone();

			m_TopObj.transform.localPosition = new Vector3( m_PartyUnit.m_UnitId * 639 + offset_x, 0, 100 );

			// パイロットとかの更新
			int pilot_id = m_PartyUnit.m_UserPilotId;
			m_UserHasPilot = UserHasPilotManager.Get( pilot_id );
			if( pilot_id != -1 && pilot_id != 0 ) {
				SetPilotIcon();
			}
			else {
				SetBlankIcon( true );
			}

			int trail_id = m_PartyUnit.m_UserTrailKriegerId;
			m_UserHasTrailKrieger = UserHasTrailKriegerManager.Get( trail_id );
			if( trail_id != -1 && trail_id != 0 ) {
				SetTrailIcon();
			}
			else {
				SetBlankIcon( false );
			}

			// For the new slot, the background, the best effect, the numbers (without animation)
			// and both skill names are refreshed before the layout.
			SetBaseAnim( m_PartyUnit.m_UnitId );

			UpdateBestUnit();
			UpdateUnitParam( false );// 初回
			
			UpdateLeaderSkill();
			UpdateTrailSkill();

			UpdateUnitPos( m_Parent.m_IsPilotSelect );
		}

		/**
		 * パイロット設定
		 */
		public void SetPilot( int unit_id, T_user_has_pilot user_has_pilot_data, bool val_effect = true ) {
			// Seats user_has_pilot_data and stores its pilot_id in m_PartyUnit. It returns at once
			// when that id, compared as a string against the stored int, is already seated.
			// Passing val_effect false refreshes the numbers without the difference animation, as
			// the clear dialog does.
			if( user_has_pilot_data.pilot_id == m_PartyUnit.m_UserPilotId.ToString() ) {
				return;
			}
			m_UserHasPilot = user_has_pilot_data;
			m_PartyUnit.m_UserPilotId = int.Parse( m_UserHasPilot.pilot_id );
			if( int.Parse( user_has_pilot_data.pilot_id ) != 0 && int.Parse( user_has_pilot_data.pilot_id ) != -1 ) {
				SetPilotIcon();
			}
			else {
				SetBlankIcon( true );
			}

			UpdateBestUnit();
			UpdateUnitParam( val_effect );
			UpdateLeaderSkill();
			// スライド
			UpdateUnitPos( m_Parent.m_IsPilotSelect );
		}

		/**
		 * 搭乗機設定
		 */
		public void SetTrailKrieger( int unit_id, T_user_has_robot user_has_trailkrieger_data, bool val_effect = true ) {
			// Same flow as SetPilot for the trail seat. The stored id is user_trail_id, the
			// owned-trail id, while icons, skills and best-pilot checks use the table id trail_id.
			if( int.Parse( user_has_trailkrieger_data.user_trail_id ) == m_PartyUnit.m_UserTrailKriegerId ) {
				return;
			}

			m_UserHasTrailKrieger = 	user_has_trailkrieger_data;
			m_PartyUnit.m_UserTrailKriegerId = int.Parse( m_UserHasTrailKrieger.user_trail_id );

			if( int.Parse( user_has_trailkrieger_data.user_trail_id ) != 0 && int.Parse( user_has_trailkrieger_data.user_trail_id ) != -1 ) {
				SetTrailIcon();
			}
			else {
				SetBlankIcon( false );
			}

			UpdateBestUnit();
			UpdateUnitParam( val_effect );
			UpdateTrailSkill();

			// スライド
			UpdateUnitPos( m_Parent.m_IsPilotSelect );
		}

		private void SetPilotIcon() {
			// Leaves the icon untouched when there is no record or its id marks an empty seat.
			if( m_UserHasPilot == null || m_UserHasPilot.pilot_id == "-1" || m_UserHasPilot.pilot_id == "0" ) {
				return;
			}
			// The rarity row supplies the frame's grade and attribute. The face uses the row's
			// pilot id and the rarity of the owned record for that id.
			M_pilot_rarity rarity = PilotTable.Get( m_UserHasPilot.pilot_id, m_UserHasPilot.rarity );
			DrawIcon.SetIconPilotBG( m_IconSprite[SPRITES.PILOT_BG], false );
			DrawIcon.SetIconPilot( m_IconSprite[SPRITES.PILOT_FACE], 
			                      int.Parse( rarity.pilot_id ), int.Parse( UserHasPilotManager.Get( rarity.pilot_id ).rarity ) );
			DrawIcon.SetIconFrameLargeGrade( m_IconSprite[SPRITES.PILOT_FRAME], 
			                                int.Parse( rarity.rarity ), int.Parse( rarity.attr_id ), false );

			m_IconSprite[SPRITES.PILOT_BG].SetRenderEnable( true );
			m_IconSprite[SPRITES.PILOT_FACE].SetRenderEnable( true );
			m_IconSprite[SPRITES.PILOT_FRAME].SetRenderEnable( true );
		}

		private void SetTrailIcon() {
			if( m_UserHasTrailKrieger == null || m_UserHasTrailKrieger.trail_id == "-1" || m_UserHasTrailKrieger.trail_id == "0" ) {
				return;
			}
			M_robot robot = RobotTable.Get( int.Parse( m_UserHasTrailKrieger.trail_id ) );
			DrawIcon.SetIconTrailBG( m_IconSprite[SPRITES.TRAIL_BG], false );
			DrawIcon.SetIconTrail( m_IconSprite[SPRITES.TRAIL_FACE], int.Parse( robot.id ) );
			DrawIcon.SetIconFrameSmallGrade( m_IconSprite[SPRITES.TRAIL_FRAME], 
			                                int.Parse( robot.rarity ), int.Parse( robot.attr_id ), false, false );

			m_IconSprite[SPRITES.TRAIL_BG].SetRenderEnable( true );
			m_IconSprite[SPRITES.TRAIL_FACE].SetRenderEnable( true );
			m_IconSprite[SPRITES.TRAIL_FRAME].SetRenderEnable( true );

			// The raid badge is shown only when RaidAttackerManager reports a main raid for this
			// trail id, using that raid's boss category. Otherwise it is hidden, so a previous
			// trail's badge does not stay on screen.
			T_raid_killer raid = RaidAttackerManager.GetMainRaid(int.Parse(m_UserHasTrailKrieger.trail_id), null);
			if(raid != null) {
				DrawIcon.SetIconRaidAttacker(m_IconSprite[SPRITES.RAID_ATTACKER], false, int.Parse(raid.boss_category_id));
				m_IconSprite[SPRITES.RAID_ATTACKER].SetRenderEnable(true);
			} else {
				m_IconSprite[SPRITES.RAID_ATTACKER].SetRenderEnable(false);
			}
		}

		/**
		 * 空欄アイコン設定
		 */
		private void SetBlankIcon( bool is_pilot_icon ) {
			// The background turns into a blank slot and the face and frame are hidden. The trail
			// variant also hides the raid badge.
			if( is_pilot_icon ) {
				DrawIcon.SetIconBlank( m_IconSprite[SPRITES.PILOT_BG] );
				m_IconSprite[SPRITES.PILOT_FACE].SetRenderEnable( false );
				m_IconSprite[SPRITES.PILOT_FRAME].SetRenderEnable( false );
			}
			else {
				DrawIcon.SetIconBlank( m_IconSprite[SPRITES.TRAIL_BG] );
				m_IconSprite[SPRITES.TRAIL_FACE].SetRenderEnable( false );
				m_IconSprite[SPRITES.TRAIL_FRAME].SetRenderEnable( false );
				m_IconSprite[SPRITES.RAID_ATTACKER].SetRenderEnable( false );
			}
		}

		/**
		 * 選択中エフェクト設定
		 */
		public void SetSelectEffectIcon() {
			DrawIcon.SetIconSelectEffect( m_IconSprite[SPRITES.SELECT_EFECT] );
			m_IconSprite[SPRITES.SELECT_EFECT].SetRenderEnable( true);
		}

		/**
		 * ユニットのパラメーターを更新
		 */
		public void UpdateUnitParam( bool effect ) {
			// The numbers depend on which seats are filled. Both seats give ParamCalc.GetUnitParam
			// for the pair. A pilot alone gives its own param, shown as percentage text. A trail
			// alone gives the trail's param. With neither seat filled, the freshly created Param
			// is used as it is.
			ParamCalc.Param param = new ParamCalc.Param();
			string str_pilot_level = string.Empty;
			string str_trail_level = string.Empty;
			bool pilot_max= false;
			bool trail_max = false;
			bool none = false;
			bool max_disp = false;
			
			// A level at or above the table max_level for the pilot, or GetMaxLevel for the trail,
			// sets the max flag, which colours that level text yellow further down.
			if( m_UserHasPilot != null && m_UserHasPilot.pilot_id != "-1" && m_UserHasPilot.pilot_id != "0" ) {
				str_pilot_level = GetLvStr( int.Parse( m_UserHasPilot.level ) );
				M_pilot_rarity pilot = PilotTable.Get( m_UserHasPilot.pilot_id, m_UserHasPilot.rarity );
				if( pilot != null && int.Parse( m_UserHasPilot.level ) >= int.Parse( pilot.max_level ) ) {
					pilot_max = true;
				}
			}
			if( m_UserHasTrailKrieger != null && m_UserHasTrailKrieger.trail_id != "-1" && m_UserHasTrailKrieger.trail_id != "0" ) {
				str_trail_level = GetLvStr( int.Parse( m_UserHasTrailKrieger.trail_level ) );
				if( int.Parse( m_UserHasTrailKrieger.trail_level ) >= UserHasTrailKriegerManager.GetMaxLevel(m_UserHasTrailKrieger)) {
					trail_max = true;
				}
			}
	
			if( m_UserHasPilot != null && m_UserHasPilot.pilot_id != "-1" && m_UserHasPilot.pilot_id != "0" && 
			   m_UserHasTrailKrieger != null && m_UserHasTrailKrieger.trail_id != "-1" && m_UserHasTrailKrieger.trail_id != "0" ) {
				param = ParamCalc.GetUnitParam( int.Parse( m_UserHasPilot.pilot_id ), int.Parse( m_UserHasTrailKrieger.user_trail_id ) );
			}
			else if( m_UserHasPilot != null && m_UserHasPilot.pilot_id != "-1" && m_UserHasPilot.pilot_id != "0" ) {
				// none marks the pilot-only case: percentage text, a centred anchor, and
				// difference readouts that are reset rather than animated.
				none = true;
				param = UserHasPilotManager.GetParam( int.Parse( m_UserHasPilot.pilot_id ) );
			}
			else if( m_UserHasTrailKrieger != null && m_UserHasTrailKrieger.trail_id != "-1" && m_UserHasTrailKrieger.trail_id != "0" ) {
				param = UserHasTrailKriegerManager.GetParam( int.Parse( m_UserHasTrailKrieger.user_trail_id ) );
			}

			// 搭乗機がいない場合は%表示する
			if( none ) {
				m_UnitParam[0].SetText( PilotTable.GetParcentTxt( param.life ) );
				m_UnitParam[1].SetText( PilotTable.GetParcentTxt( param.attack ) );
				m_UnitParam[2].SetText( PilotTable.GetParcentTxt( param.speed ) );
				
				m_UnitParam[0].SetAnchor( TextAnchor.MiddleCenter );
				m_UnitParam[1].SetAnchor( TextAnchor.MiddleCenter );
				m_UnitParam[2].SetAnchor( TextAnchor.MiddleCenter );
			}
			else {
				// When all three truncated values are 0, the texts are blanked and max_disp is
				// set, which also suppresses the difference animation.
				if( (int)param.life == 0 && (int)param.attack == 0 && (int)param.speed == 0 ) {
					max_disp = true;
					m_UnitParam[0].SetText( string.Empty );
					m_UnitParam[1].SetText( string.Empty );
					m_UnitParam[2].SetText( string.Empty );
				}
				else {
					m_UnitParam[0].SetText( ((int)param.life).ToString() );
					m_UnitParam[1].SetText( ((int)param.attack).ToString() );
					m_UnitParam[2].SetText( ((int)param.speed).ToString() );				
				}
				
				m_UnitParam[0].SetAnchor( TextAnchor.MiddleRight );
				m_UnitParam[1].SetAnchor( TextAnchor.MiddleRight );
				m_UnitParam[2].SetAnchor( TextAnchor.MiddleRight );
			}

			m_UnitLevel[0].SetText( str_pilot_level );
			m_UnitLevel[1].SetText( str_trail_level );

			if( pilot_max ) {
				m_UnitLevel[0].SetColor( new Color( 1, 1, 0 ) );
			}
			else {
				m_UnitLevel[0].SetColor( new Color( 1, 1, 1 ) );
			}

			if( trail_max ) {
				m_UnitLevel[1].SetColor( new Color( 1, 1, 0 ) );
			}
			else {
				m_UnitLevel[1].SetColor( new Color( 1, 1, 1 ) );
			}

			// 変動分表示
			if( none ) {
				m_UnitEffectParam[0].SetValue( 0 );
				m_UnitEffectParam[1].SetValue( 0 );
				m_UnitEffectParam[2].SetValue( 0 );
				m_UnitEffectParam[0].Finish();
				m_UnitEffectParam[1].Finish();
				m_UnitEffectParam[2].Finish();
			}
			else if( effect && !max_disp ) {
				m_UnitEffectParam[0].SetValue( (int)param.life );
				m_UnitEffectParam[1].SetValue( (int)param.attack );
				m_UnitEffectParam[2].SetValue( (int)param.speed );
			}
			else {
				m_UnitEffectParam[0].SetValue( (int)param.life );
				m_UnitEffectParam[1].SetValue( (int)param.attack );
				m_UnitEffectParam[2].SetValue( (int)param.speed );
				m_UnitEffectParam[0].Finish();
				m_UnitEffectParam[1].Finish();
				m_UnitEffectParam[2].Finish();
			}
		}
		/**
		 * リーダースキル表示を更新
		 */
		public void UpdateLeaderSkill() {
			// The leader skill name appears only for slot 0 with a seated pilot whose table row
			// and leader skill are both found. Every other case clears the text.
			if( m_PartyUnit.m_UnitId == 0 &&
			   m_UserHasPilot != null && m_UserHasPilot.pilot_id != "-1" && m_UserHasPilot.pilot_id != "0" ) {
				M_pilot_rarity pilot = PilotTable.Get( m_UserHasPilot.pilot_id, m_UserHasPilot.rarity );

				if( pilot != null ) {
					M_leader_skill skill = PilotSkillTable.Get( pilot.leader_skill_id );
					if( skill != null ) {
						m_LeaderSkillText.SetText( PilotSkillTable.GetSkillName( skill, pilot.leader_skill_id, pilot.rarity ) );
						return;
					}
				}
			}
			m_LeaderSkillText.SetText( string.Empty );
		}
		/**
		 * 搭乗機スキル表示を更新
		 */
		public void UpdateTrailSkill() {
			// Shows the trail skill name at the owned skill_level when both the robot row and its
			// skill are found; otherwise the text is cleared.
			if( m_UserHasTrailKrieger != null && m_UserHasTrailKrieger.trail_id != "-1" && m_UserHasTrailKrieger.trail_id != "0" ) {
				M_robot robot = RobotTable.Get( m_UserHasTrailKrieger.trail_id );

				if( robot != null ) {
					M_skill skill = TrailSkillTable.Get( robot.skill_id );
					if( skill != null ) {
						m_TrailSkillText.SetText(TrailSkillTable.GetSkillName(skill, int.Parse(m_UserHasTrailKrieger.skill_level)));
						return;
					}
				}
			}
			m_TrailSkillText.SetText( string.Empty );
		}

		/**
		 * ベストユニットエフェクトの設定と更新
		 */
		public void UpdateBestUnit() {
			// A pairing is best when RobotTable's best pilot id for the trail equals the seated
			// pilot_id. Both seats must be filled.
			bool is_best = false;

			// ベストユニットを設定
			if( m_UserHasPilot != null && m_UserHasPilot.pilot_id != "-1" && m_UserHasPilot.pilot_id != "0" && m_UserHasTrailKrieger != null && m_UserHasTrailKrieger.trail_id != "-1" && m_UserHasTrailKrieger.trail_id != "0" ) {
				is_best = m_UserHasPilot.pilot_id == RobotTable.GetBestPilotId( m_UserHasTrailKrieger.trail_id );
			}

			// ベストユニット用の演出
			if( is_best ) {
				m_UnitPartsSprite.ChangeAnime( "ssa/Menu/Unit/assets/unit_parts2_anime_2_ssa", 0 );
				m_UnitPartsSprite.Play( 0, -1, true );
				// アニメエフェクト
				m_IconSprite[SPRITES.PILOT_EFFECT].ChangeAnime( "ssa/Menu/Unit/assets/card_eff_anime_1_ssa" );
				m_IconSprite[SPRITES.PILOT_EFFECT].Play( 0, -1, true );
				m_IconSprite[SPRITES.PILOT_EFFECT].SetRenderEnable( true );
				m_IconSprite[SPRITES.TRAIL_EFFECT].ChangeAnime( "ssa/Menu/Unit/assets/card_eff_anime_1_ssa" );
				m_IconSprite[SPRITES.TRAIL_EFFECT].Play( 0, -1, true );
				m_IconSprite[SPRITES.TRAIL_EFFECT].SetRenderEnable( true );

				// パラメータ上昇矢印
				int max = 3;

				// Created once per display and reused; later best matches only replay and show
				// them.
				if( m_BestEffect == null ) {
					m_BestEffect = new MenuSprite[ max ];
					for( int i = 0; i < max; i++ ) {
						GameObject go = MenuSceneBase.InstantiateMenuSsSprite();
						go.name = "BestArrow" + i;
						go.transform.parent = m_TopObj.transform;
						MenuSprite sp = go.GetComponent<MenuSprite>();
						sp.ChangeAnime( "ssa/Menu/Unit/assets/arrow_up_anime_1_ssa" );

						m_BestEffect[i] = sp;
					}
				}
				for( int i = 0; i < max; i++ ) {
					m_BestEffect[i].Play( 0, -1, true );
					m_BestEffect[i].SetRenderEnable( true );
				}
			}
			else {
				// In the non-best case the parts return to the idle animation and every best
				// effect is hidden.
				m_UnitPartsSprite.ChangeAnime( "ssa/Menu/Unit/assets/unit_parts_anime_2_ssa", 1 );
				m_IconSprite[SPRITES.PILOT_EFFECT].SetRenderEnable( false );
				m_IconSprite[SPRITES.TRAIL_EFFECT].SetRenderEnable( false );
				if( m_BestEffect != null ) {
					int max = 3;
					for( int i = 0; i < max; i++ ) {
						m_BestEffect[i].SetRenderEnable( false );
					}
				}
			}
		}

		/**
		 * レベル文字列取得
		 */
		private string GetLvStr( int level ) {
			// Negative levels give an empty string. Levels of 100 or more give err and a log line.
			// Levels below 10 get two padding spaces, so 7 gives Lv. followed by two spaces and 7,
			// while 42 gives Lv.42.
			string str = string.Empty;
			if( level >= 0 ) {
				if( level >= 100 ) {
					Debug.Log( "OverLevel !!!! level:" + level );
					str = "err";
				}
				else {
					str = "Lv.";
					if( level < 10 ) {
						str += "  ";
					}
					str += level.ToString();
				}
			}
			return str;
		}

		/**
		 * 背景アニメ
		 */
		public void SetBaseAnim(int unit_id) {
			// Slot 0 has its own background. Slots 1 to 4 build the animation path from the slot
			// number.
			if( unit_id == 0 ) {
				m_SelectBGSprite.ChangeAnime( "ssa/Menu/Unit/assets/hensei_bace_anime_1_ssa", 1 );
			}
			else {
				m_SelectBGSprite.ChangeAnime( "ssa/Menu/Unit/assets/hensei_bace2_anime_" + unit_id + "_ssa", 1 );
			}
		}

		/**
		 * 破棄
		 */
		public void Destroy() {
			UnityEngine.Object.Destroy( m_TopObj );
		}

		/**
		 * アイコンのタッチ開始演出
		 */
		public void IconTouchBeganCall( bool is_pilot, bool is_effect ) {
			// Press feedback scales the seat's layers to 1.2. is_effect also scales the highlight;
			// the owner passes true only when the touched seat is the one in edit mode.
			if( is_pilot ) {
				IconTouchBegan( m_IconSprite[SPRITES.PILOT_BG] );
				IconTouchBegan( m_IconSprite[SPRITES.PILOT_FACE] );
				IconTouchBegan( m_IconSprite[SPRITES.PILOT_FRAME] );
			}
			else {
				IconTouchBegan( m_IconSprite[SPRITES.TRAIL_BG] );
				IconTouchBegan( m_IconSprite[SPRITES.TRAIL_FACE] );
				IconTouchBegan( m_IconSprite[SPRITES.TRAIL_FRAME] );
				IconTouchBegan( m_IconSprite[SPRITES.RAID_ATTACKER] );
			}
			if( is_effect ) {
				IconTouchBegan( m_IconSprite[SPRITES.SELECT_EFECT] );
			}
		}

		private void IconTouchBegan( MenuSpriteBase sprite ) {
			sprite.transform.localScale = new Vector3( 1.2f, 1.2f );
		}

		/**
		 * アイコンのタッチ終了演出
		 */
		public void IconTouchEndedCall( bool is_pilot ) {
			// Release returns the seat's layers, and always the highlight, to scale 1.
			if( is_pilot ) {
				IconTouchEnded( m_IconSprite[SPRITES.PILOT_BG] );
				IconTouchEnded( m_IconSprite[SPRITES.PILOT_FACE] );
				IconTouchEnded( m_IconSprite[SPRITES.PILOT_FRAME] );
			}
			else {
				IconTouchEnded( m_IconSprite[SPRITES.TRAIL_BG] );
				IconTouchEnded( m_IconSprite[SPRITES.TRAIL_FACE] );
				IconTouchEnded( m_IconSprite[SPRITES.TRAIL_FRAME] );
				IconTouchEnded( m_IconSprite[SPRITES.RAID_ATTACKER] );
			}
			IconTouchEnded( m_IconSprite[SPRITES.SELECT_EFECT] );
		}

		private void IconTouchEnded( MenuSpriteBase sprite ) {
			sprite.transform.localScale = new Vector3( 1.0f, 1.0f );
		}

		/**
		 * 座標更新
		 */
		public void UpdateUnitPos(bool is_pilot_select) {
			// Lays out the slot from a base point. Lower z draws in front, so each stacked layer
			// steps z by -10. is_pilot_select decides whether the highlight sits over the pilot
			// background or the trail background.
			Vector3 pos = new Vector3( 0, 200, -0 );
			Vector3 pilot_base = new Vector3( -68, -18, -50.0f );

			m_SelectBGSprite.transform.localPosition = pos + new Vector3( 0, -18, 50.0f );

			// ラベルが表示されていると触られると困るので
			if( m_PartyUnit.m_UnitId == 0 ) {
				pos += new Vector3( 0, 20, 0 );
				m_LeaderSkillText.SetRenderEnable( true );
				m_LeaderSkillText.transform.localPosition = new Vector3( -150, 84, -50 );
				m_TrailSkillText.transform.localPosition = new Vector3( -150, 118, -50 );
			}
			else {
				m_LeaderSkillText.SetRenderEnable( false );
				m_TrailSkillText.transform.localPosition = new Vector3( -150, 100, -50 );
			}

			// XYで表示 ZでOrder制御
			Vector3 pilot_pos = pos + pilot_base;
			if( m_IconObj.ContainsKey( SPRITES.PILOT_EFFECT ) ) {
				m_IconObj[SPRITES.PILOT_EFFECT].transform.localPosition = pilot_pos;
				pilot_pos.z -= 10;
			}
			m_IconObj[SPRITES.PILOT_BG].transform.localPosition = pilot_pos;
			pilot_pos.z -= 10;
			m_IconObj[SPRITES.PILOT_FACE].transform.localPosition = pilot_pos;
			pilot_pos.z -= 10;
			m_IconObj[SPRITES.PILOT_FRAME].transform.localPosition = pilot_pos;

			// The trail layers start from the pilot position shifted by the gap constants, -114 in
			// x and +34 in y.
			Vector3 trail_pos = pos + pilot_base + new Vector3( OFFSET_PILOT_TRAIL_GAP_W, OFFSET_PILOT_TRAIL_GAP_H );
			if( m_IconObj.ContainsKey( SPRITES.TRAIL_EFFECT ) ) {
				m_IconObj[SPRITES.TRAIL_EFFECT].transform.localPosition = trail_pos;
				trail_pos.z -= 10;
			}
			m_IconObj[SPRITES.TRAIL_BG].transform.localPosition = trail_pos;
			trail_pos.z -= 10;
			m_IconObj[SPRITES.TRAIL_FACE].transform.localPosition = trail_pos;
			trail_pos.z -= 10;
			m_IconObj[SPRITES.TRAIL_FRAME].transform.localPosition = trail_pos;
			trail_pos.z -= 10;
			m_IconObj[SPRITES.RAID_ATTACKER].transform.localPosition = trail_pos;

			// 選択中ハイライト
			SPRITES sprite = SPRITES.TRAIL_BG;
			if( is_pilot_select ) {
				sprite = SPRITES.PILOT_BG;
			}
			// The highlight sits 40 in front of the chosen background.
			m_IconObj[SPRITES.SELECT_EFECT].transform.localPosition = m_IconObj[sprite].transform.localPosition + new Vector3( 0, 0, -40 );

			// パラメータ
			m_UnitParam[0].transform.localPosition = pos + new Vector3( 154, 38, -100 );
			m_UnitParam[1].transform.localPosition = pos + new Vector3( 154, 4, -100 );
			m_UnitParam[2].transform.localPosition = pos + new Vector3( 154, -30, -100 );

			// レベル
			m_UnitLevel[0].gameObject.transform.localPosition = pos + new Vector3( -118, -60, -100 );
			m_UnitLevel[1].gameObject.transform.localPosition = pos + new Vector3( -70, 58, -100 );

			// 桁数調整
			int digit = 0;
			int digit_max = 0;
			float width = 0;
			if( int.TryParse( m_UnitParam[0].GetText(), out digit ) ) {
				digit = (int)Math.Log10( digit );
				if( digit > digit_max ) {
					digit_max = digit;
				}
			}
			if( int.TryParse( m_UnitParam[1].GetText(), out digit ) ) {
				digit = (int)Math.Log10( digit );
				if( digit > digit_max ) {
					digit_max = digit;
				}
			}
			if( int.TryParse( m_UnitParam[2].GetText(), out digit ) ) {
				digit = (int)Math.Log10( digit );
				if( digit > digit_max ) {
					digit_max = digit;
				}
			}

			if( digit_max != 0 ) {
				width = 82.0f + ( 4.0f - digit_max ) * 9.0f;
			}
			else {
				width = 82.0f;
			}

			// 数値が大きくなるほど右にズレるので一時的に調整
			if( m_BestEffect != null ) {
				m_BestEffect[0].transform.localPosition = pos + new Vector3( width, 38, -100 );
				m_BestEffect[1].transform.localPosition = pos + new Vector3( width, 4, -100 );
				m_BestEffect[2].transform.localPosition = pos + new Vector3( width, -30, -100 );
			}

			m_UnitPartsSprite.transform.localPosition = pos + new Vector3( 0, 0, -30 );
		}
	}

	/**
	 * ユニットのパラメータ更新時の演出用
	 */
	private class ChangeEffecValue : MonoBehaviour {
		/// <summary>
		/// The difference readout lasts VIEW_TIME seconds. Its arrow sweeps ARROW_MOVE_HEIGHT units
		/// ARROW_ANIM_NUM times, and the last fifth of the time fades out.
		/// </summary>
		private const float VIEW_TIME = 2.0f;
		private const float ARROW_ANIM_NUM = 5.0f;
		private const float ARROW_MOVE_HEIGHT = 10.0f;

		private GameObject m_ObjRoot;

		private bool m_Enable;
		private float m_Timer;

		private MenuText m_Text;
		private MenuText m_Arrow;
		private int m_Dire;

		private Color m_Color;

		/// <summary>
		/// The last value given to SetValue and the base for the next difference. A value of 0
		/// means nothing has been recorded yet.
		/// </summary>
		private int m_OldValue;

		public void Init( GameObject root, string name, Vector3 ofs ) {
			// Creates a holder at ofs under root with a number text and an arrow text. Both start
			// hidden and the readout starts disabled with nothing recorded.
			m_ObjRoot = new GameObject( name + "_Value" );
			m_ObjRoot.transform.parent = root.transform;
			m_ObjRoot.transform.localPosition = ofs;

			GameObject go = MenuSceneBase.InstantiateMenuText();
			go.transform.parent = m_ObjRoot.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = new Vector3( 0.95f, 1.0f, 1.0f );
			m_Text = go.GetComponent<MenuText>();
			m_Text.SetAnchor( TextAnchor.MiddleCenter );
			m_Text.SetCharacterSize( 10 );
			m_Text.SetShadow( false );
			m_Text.SetRenderEnable( false );


			go = MenuSceneBase.InstantiateMenuText();
			go.transform.parent = m_ObjRoot.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = new Vector3( 0.95f, 1.0f, 1.0f );
			m_Arrow = go.GetComponent<MenuText>();
			m_Arrow.SetAnchor( TextAnchor.MiddleCenter );
			m_Arrow.SetCharacterSize( 10 );
			m_Arrow.SetShadow( false );
			m_Arrow.SetRenderEnable( false );

			m_Enable = false;
			m_Dire = 0;
			m_Timer = 0.0f;
			m_OldValue = 0;
		}

		public void SetValue( int value ) {
			// Shows the change from the last value: a drop gives a red down arrow and a rise a
			// blue up arrow. No change hides the readout and keeps the stored value. When nothing
			// is stored yet, the value is only recorded, so the first fill does not animate.
			Color col = new Color();
			int val = value - m_OldValue;

			if( val < 0 ) {
				m_Dire = -1;
				col = new Color( 1, 0, 0 );
				m_Arrow.SetText( "↓" );
			}
			else if( val > 0 ) {
				m_Dire = 1;
				col = new Color( 0.1f, 0.4f, 1 );
				m_Arrow.SetText( "↑" );
			}
			else {
				Finish();
				return;
			}

			if( m_OldValue == 0 ) {
				Finish();
				m_OldValue = value;
				return;
			}

			// 位置調整
			val = Mathf.Abs( val );
			int digit = val.ToString().Length; // 桁取得
			Vector3 pos = m_Arrow.transform.localPosition;
			pos = new Vector3( -digit * 5 - 11, 0, 0 );
			m_Arrow.transform.localPosition = pos;

			// ---------
			m_Text.SetText( Mathf.Abs( val ).ToString() );
			m_Color.r = col.r;
			m_Color.g = col.g;
			m_Color.b = col.b;
			m_Color.a = 1;
			m_Text.SetColor( m_Color );
			m_Arrow.SetColor( m_Color );
			m_OldValue = value;

			Play();
		}

		public void Play() {
			m_Enable = true;
			m_Text.SetRenderEnable( true );
			m_Arrow.SetRenderEnable( true );
			m_Timer = 0;
		}

		/// <summary>
		/// While enabled, time runs from 0 to 1 over VIEW_TIME. The arrow y repeats five sweeps
		/// from -5 to +5 for a rise, or the reverse for a drop. From time 0.8, alpha falls as (1 -
		/// time) * 5; at 1.8 seconds, time is 0.9 and alpha 0.5. At time 1 the readout hides.
		/// </summary>
		void Update() {
			if( !m_Enable ) {
				return;
			}

			m_Timer += Time.deltaTime;

			float time = m_Timer / VIEW_TIME;

			float interval = (time * ARROW_ANIM_NUM) % 1.0f;

			Vector3 pos = m_Arrow.transform.localPosition;
			pos.y = interval * ARROW_MOVE_HEIGHT * m_Dire;
			pos.y = pos.y + (-m_Dire * ARROW_MOVE_HEIGHT / 2);

			m_Arrow.transform.localPosition = pos;

			if( time >= 0.8f ) {
				m_Color.a = (1.0f - time) * 5.0f;
				m_Text.SetColor( m_Color );
				m_Arrow.SetColor( m_Color );
			}

			if( time >= 1.0f ) {
				Finish();
			}
		}

		public void Finish()
		{
			m_Enable = false;
			m_Text.SetRenderEnable( false );
			m_Arrow.SetRenderEnable( false );
		}
	}

	/// <summary>
	/// The state's objects are built in Init, not in the constructor.
	/// </summary>
	public MenuStateUnit_PartySelect( MenuSceneMain parent ) : base( parent ) {
	}

/**
 * コマンドを生成する
 */
public override MenuStateBase.Command CreateCommand( string type, bool press, int val = 0 ) {
		// Enum.Parse throws for a name that is not a CMD_TYPE member.
		CMD_TYPE cmdType = (CMD_TYPE)Enum.Parse( typeof( CMD_TYPE ), type );

		return new MenuStateBase.Command( press, (int)cmdType, val );
	}

	/**
	 * コマンドを実行する
	 * ※なにか操作中はfalseが返るように
	 */
	public override bool ExecCommand( MenuStateBase.Command command ) {
		// Each press goes to the same Began handler that touch uses, and each release to the Ended
		// handler with an Ended touch state, so every phase and drag check applies to commands as
		// well.
		switch(command.type) {
		case (int)CMD_TYPE.SWITCH_PILOT:
			if(command.press == true) {
				return SelectChangePilotBegan();
			}
			else {
				return SelectChangePilotEnded(TouchScreen.TouchState.Ended);
			}
		case (int)CMD_TYPE.SWITCH_ROBO:
			if(command.press == true) {
				return SelectChangeTrailBegan();
			}
			else {
				return SelectChangeTrailEnded(TouchScreen.TouchState.Ended);
			}
		case (int)CMD_TYPE.SELECT_PILOT:
			if(command.press == true) {
				// A list press only enlarges the item, and only in Update. The release restores
				// the scale and selects the item, with command.val as the draw index.
				if(GetPhase() == (int)Phase.Update) {
					MenuListItemManager.DrawObj drawObj = m_MenuListPilot.GetListItemManager().GetDrawObj(command.val);
					if(drawObj != null) {
						drawObj.m_Root.transform.localScale = new Vector3( 1.2f, 1.2f, 1.0f );
						
						return true;
					}
				}
				return false;
			}
			{
				// 押されたアイテムのデータを取得
				DrawItem item = m_MenuListPilot.GetDrawItem( command.val );
				if( item == null ) {
					return false;
				}
				// GRAY_OUT in the selectable field blocks the release from selecting.
				if(item.data[(int)DrawItem.DATA.SELECTABLE] == (int)DrawItem.SELECTABLE.GRAY_OUT) {
					return false;
				}

				if(GetPhase() == (int)Phase.Update) {
					MenuListItemManager.DrawObj drawObj = m_MenuListPilot.GetListItemManager().GetDrawObj(command.val);
					if(drawObj != null) {
						drawObj.m_Root.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
					}
				}
				
				// ここから各リスト固有処理
				return SelectItem( item );
			}
		case (int)CMD_TYPE.SELECT_ROBO:
			if(command.press == true) {
				if(GetPhase() == (int)Phase.Update) {
					MenuListItemManager.DrawObj drawObj = m_MenuListTrailKrieger.GetListItemManager().GetDrawObj(command.val);
					if(drawObj != null) {
						drawObj.m_Root.transform.localScale = new Vector3( 1.2f, 1.2f, 1.0f );
						
						return true;
					}
				}
				return false;
			}
			{
				// 押されたアイテムのデータを取得
				DrawItem item = m_MenuListTrailKrieger.GetDrawItem( command.val );
				if( item == null ) {
					return false;
				}
				if(item.data[(int)DrawItem.DATA.SELECTABLE] == (int)DrawItem.SELECTABLE.GRAY_OUT) {
					return false;
				}
				if(GetPhase() == (int)Phase.Update) {
					MenuListItemManager.DrawObj drawObj = m_MenuListTrailKrieger.GetListItemManager().GetDrawObj(command.val);
					if(drawObj != null) {
						drawObj.m_Root.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
					}
				}
				// ここから各リスト固有処理
				return SelectItem( item );
			}
		case (int)CMD_TYPE.ARROW:
			if(command.press == true) {
				// val 1 means the left arrow; any other value means the right arrow.
				return (command.val != 1) ? ArrowRightBegan() : ArrowLeftBegan();
			}
			else {
				return (command.val != 1) ? ArrowRightEnded(TouchScreen.TouchState.Ended) : ArrowLeftEnded(TouchScreen.TouchState.Ended);
			}
		case (int)CMD_TYPE.FINISH:
			if(command.press == true) {
				return CompleteBegan();
			}
			else {
				bool result = CompleteEnded(TouchScreen.TouchState.Ended);
				// Only a release that actually starts the exit plays the decide sound here; touch
				// releases reach CompleteEnded without it.
				if(result == true) {
					SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				}
				return result;
			}
		default:
			break;
		}

		return false;
	}

	public override void Init() {
		m_ParentScene.SetReturnObjRenderEnable(true);
		m_ParentScene.SetReturnObjPos(true);

		//----------------
		SetPhase( (int)Phase.In );

		// The opening fade uses MOVE_SEC. Input waits for Phase.In to pass StateChangeSec.
		m_ParentScene.MenuFadeIn( MOVE_SEC, 0 );
		m_IsPilotSelect = true;

		m_NextState = MenuSceneMain.MenuState.None;

		//----------------

		// 前の画面で選んだものを設定
		m_PartyId = m_ParentScene.GetTakeIntStateParam( "SelectParty" );
		// SelectItemIdx packs slot and seat: an even value selects the pilot seat, an odd value
		// the trail seat, and idx / 2 gives the slot. For example, 7 means the trail seat of slot
		// 3.
		int select_item_id = m_ParentScene.GetTakeIntStateParam( "SelectItemIdx" );
		m_IsPilotSelect = (select_item_id % 2 == 0);
		m_UnitId = select_item_id / 2;
		m_UnitIdOld = (m_UnitId + 1) % 5;
		// No long press is pending.
		m_TouchStartTime = -1;

		TextBlinkTimer.Init( true );
		//---------------------------

		// 管理用(差し替えたいとき用
		m_ObjRoot = new GameObject( "Unit_PartySelectObjRoot" );
		m_ItemRoot = new GameObject( "Unit_PartySelectItemRoot" );
		m_ItemRoot.transform.parent = m_ObjRoot.transform;

		// リスト操作ボタン
		bool is_icon = GameData.GetLastIsIconList();
		m_MenuListBtn = new MenuListButton();
		m_MenuListBtn.Init( m_ObjRoot, m_ParentScene, true, true, is_icon, true );
		m_MenuListBtn.SetTouchBeganProc( MenuListButton.BTN.COMPLETE, CompleteBeganProc );
		m_MenuListBtn.SetTouchEndedProc( MenuListButton.BTN.COMPLETE, CompleteEndedProc );
		m_MenuListBtn.SetTouchBeganProc( MenuListButton.BTN.SWITCH, ListSwitchBeganProc );
		m_MenuListBtn.SetTouchEndedProc( MenuListButton.BTN.SWITCH, ListSwitchEndedProc );
		m_MenuListBtn.SetTouchBeganProc( MenuListButton.BTN.SORT, ListSortBeganProc );
		m_MenuListBtn.SetTouchEndedProc( MenuListButton.BTN.SORT, ListSortEndedProc );


		m_IsEnter = false;

		// ----------------------------------

		// オブジェクトの背後に暗幕を挟んであげる
		m_BlackPlate = ColorPlate.Create( m_ObjRoot, "ColorPlate" );
		m_BlackPlate.SetPosition( new Vector3( 0.0f, 0.0f, -780.0f ) );
		m_BlackPlate.SetSize( 649f, 1146f );
		m_BlackPlate.SetColor( new Color( 0f, 0f, 0f, 0.8f ) );
		m_BlackPlate.gameObject.layer = LayerMask.NameToLayer( "Top" );
		m_BlackPlate.SetVisible( false );

		// ---------
		// ----
		m_SelectUnitRoot = new GameObject( "Unit_SelectUnitRoot" );
		m_SelectUnitRoot.transform.parent = m_ObjRoot.transform;
		// The root starts at -m_UnitId * 639 so that the main display, placed at m_UnitId * 639,
		// is centred.
		m_SelectUnitRoot.transform.localPosition = new Vector3( -m_UnitId * 639, 0.0f, 0f );

		// ユニット領域のコリジョン
		TouchCollisionManager tcm = TouchCollisionManager.Instance;
		// Touch rectangle over the slot area, polled by UpdateSelectUnitScroll for swipes.
		tcm.CreateCollisionRect( m_ObjRoot, SELECT_UNIT_COLLISION, new Vector2( 0, 165 ), new Vector2( 540, 220 ) );

		// スクロール用
		m_IsTouchUnitFrame = false;
		m_IsTouchUnitFrameMove = false;
		m_TouchUnitFrameStartTime = 0;
		m_TouchStartPos = Vector2.zero;
		m_TouchTrans = Vector2.zero;

		// スクロール補正用
		m_UnitMoveTween = false;
		m_UnitMoveTweenTime = 0.0f;
		m_UnitMoveTrans = 0.0f;
		m_UnitMoveTimer = 0.0f;
		m_UnitMoveScrollDec = 0.0f;

		// ---------
		int layer = LayerMask.NameToLayer( "UI" );

		// 中心
		m_SelectUnitMain = new SelectUnit( this );
		m_SelectUnitMain.Init( "SelectUnitMain", m_SelectUnitRoot, m_PartyId, m_UnitId, layer, m_IsPilotSelect );
		// Only the main display gets collisions here. The release on each seat icon goes to the
		// change-button handler for that seat, so tapping the other seat's icon switches lists.
		m_SelectUnitMain.m_IconSprite[SelectUnit.SPRITES.PILOT_BG].CreateCollision( "unit_pilot" );
		m_SelectUnitMain.m_IconSprite[SelectUnit.SPRITES.PILOT_BG].m_TouchBeganProc = TouchPilotBeganProc;
		m_SelectUnitMain.m_IconSprite[SelectUnit.SPRITES.PILOT_BG].m_TouchMovedProc = TouchPilotMoveProc;
		m_SelectUnitMain.m_IconSprite[SelectUnit.SPRITES.PILOT_BG].m_TouchEndedProc = SelectChangePilotEndedProc;
		m_SelectUnitMain.m_IconSprite[SelectUnit.SPRITES.TRAIL_BG].CreateCollision( "unit_trailkrieger" );
		m_SelectUnitMain.m_IconSprite[SelectUnit.SPRITES.TRAIL_BG].m_TouchBeganProc = TouchTrailKriegerBeganProc;
		m_SelectUnitMain.m_IconSprite[SelectUnit.SPRITES.TRAIL_BG].m_TouchMovedProc = TouchTrailKriegerMoveProc;
		m_SelectUnitMain.m_IconSprite[SelectUnit.SPRITES.TRAIL_BG].m_TouchEndedProc = SelectChangeTrailEndedProc;

		// 外、サブ
		m_SelectUnitSub = new SelectUnit( this );
		m_SelectUnitSub.Init( "SelectUnitSub", m_SelectUnitRoot, m_PartyId, m_UnitIdOld, layer, m_IsPilotSelect );
		// Shifts the sub display one width to the right of its own slot position.
		m_SelectUnitSub.m_TopObj.transform.localPosition += new Vector3( 639, 0 );

		// ---------


		// ---------
		GameDefine.SORT_RULE rule = GameData.GetLastSort();
		// The saved sort is kept for each view only if that view accepts it; otherwise the view's
		// default is used, so the pilot and trail lists can start with different rules.
		if( !SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.UNIT_PILOT, rule ) ) {
			rule = SortDialog.GetSortRuleDefault( SortDialog.SORT_VIEW.UNIT_PILOT );
		}
		GameDefine.SORT_RULE rule_trail = rule;
		if( !SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.UNIT_TRAIL, rule_trail ) ) {
			rule_trail = SortDialog.GetSortRuleDefault( SortDialog.SORT_VIEW.UNIT_TRAIL );
		}
		
		// ソートダイアログ用の管理
		m_SortDialog = new SortDialog(  );
		// The dialog opens on the view for the starting mode, with that view's rule.
		m_SortDialog.Init( (SortDialog.SORT_VIEW)( ( m_IsPilotSelect ? 6 : 7 ) ), m_IsPilotSelect ? rule : rule_trail, false );
		m_MenuListBtn.SetSortText( m_SortDialog.GetSortText( m_IsPilotSelect ? rule : rule_trail ) );

		InitUnitIdTopic();
		
		//----------

		// 仮データの作成
		m_TempUnitManager = new TempUnitDataManager( m_PartyId );
		// The working copy every edit writes to. OutDialog commits it with PasteBaseData.
		m_TempUnitManager.CopyBaseData();
	
		// ----------

		m_MenuListPilot = new MenuListPilot( m_ParentScene );
		m_MenuListTrailKrieger = new MenuListTrailKrieger( m_ParentScene );
		// Each list sorts against the partner seated in the main slot. This base must be refreshed
		// whenever the slot or its seats change, as UpdateUnitSortBase and the ListOut and
		// SortDialog phases do.
		m_MenuListPilot.SetSortBase( m_SelectUnitMain.m_UserHasTrailKrieger );
		m_MenuListTrailKrieger.SetSortBase( m_SelectUnitMain.m_UserHasPilot );

		m_MenuListPilot.m_IsSelectableProc = IsSelectablePilotProc;
		m_MenuListPilot.Init( m_ParentScene, 0, new Vector2( 60, -0 ), new Vector2( 0, -208 ), new Vector2( 639, 538 ), SelectItemCallback, rule, true, false, is_icon );
		m_MenuListPilot.SetItemNumSpriteEnable( true );
		m_MenuListPilot.SetTouchEndedSE( false );

		// Only the list for the starting mode slides in. The other list is parked one width left
		// of the screen origin, with its scroll object inactive, until ListIn swaps them.
		if( m_IsPilotSelect ) {
			m_MenuListPilot.SetItemNumTextEnable(true);
			m_MenuListPilot.SetListPhase( 1 );
			// The last argument is 0.014 divided by the item count, for example 0.001 for 14
			// items.
			ListItemIn( m_MenuListPilot.GetItemRoot(), m_MenuListPilot.GetItemNum(), DIR.LEFT, 0.014f / m_MenuListPilot.GetItemNum() );
		}
		else {
			m_MenuListPilot.SetItemNumTextEnable(false);
			m_MenuListPilot.SetListPhase( 0 );
			Vector3 pos = m_MenuListPilot.GetItemRoot().transform.localPosition;
			pos.x = GameDefine.SCREEN_ORIGIN_POS.x - 639;
			m_MenuListPilot.GetItemRoot().transform.localPosition = pos;
			m_MenuListPilot.GetMenuScroll().gameObject.SetActive( false );
		}

		m_MenuListTrailKrieger.m_IsSelectableProc = IsSelectableTrailKriegerProc;
		// The trail list gets rule_trail, which can differ from the pilot rule.
		m_MenuListTrailKrieger.Init( 0, new Vector2( 60, -0 ), new Vector2( 0, -208 ), new Vector2( 639, 538 ), SelectItemCallback, rule_trail, true, false, is_icon );
		m_MenuListTrailKrieger.SetTouchEndedSE( false );

		if( !m_IsPilotSelect ) {
			m_MenuListTrailKrieger.SetItemNumTextEnable(true);
			m_MenuListTrailKrieger.SetListPhase( 1 );
			ListItemIn( m_MenuListTrailKrieger.GetItemRoot(), m_MenuListTrailKrieger.GetItemNum(), DIR.LEFT, 0.014f / m_MenuListTrailKrieger.GetItemNum() );
		}
		else {
			m_MenuListTrailKrieger.SetItemNumTextEnable(false);
			m_MenuListTrailKrieger.SetListPhase( 0 );
			Vector3 pos = m_MenuListTrailKrieger.GetItemRoot().transform.localPosition;
			pos.x = GameDefine.SCREEN_ORIGIN_POS.x - 639;
			m_MenuListTrailKrieger.GetItemRoot().transform.localPosition = pos;
			m_MenuListTrailKrieger.GetMenuScroll().gameObject.SetActive( false );
		}


		// ---------------------------
		// 外部ボタンとかを生成
		// タブ戻りボタン
		{
			m_PageLeftArrow = MenuSceneBase.InstantiateMenuSsSprite();
			m_PageLeftArrow.transform.parent = m_ObjRoot.transform;
			MenuSprite sprite = m_PageLeftArrow.GetComponent<MenuSprite>();
			sprite.SetPlayAtStart( false );
			sprite.ChangeAnime( "ssa/Menu/Unit/assets/arrow_L_ssa" );
			sprite.transform.localPosition = new Vector3( -305, 181, -150 );
			sprite.CreateCollision("arrow_L");
			sprite.m_TouchBeganProc = ArrowLeftBeganProc;
			sprite.m_TouchEndedProc = ArrowLeftEndedProc;
		}
		// タブ進むボタン
		{
			m_PageRightArrow = MenuSceneBase.InstantiateMenuSsSprite();
			m_PageRightArrow.transform.parent = m_ObjRoot.transform;
			MenuSprite sprite = m_PageRightArrow.GetComponent<MenuSprite>();
			sprite.SetPlayAtStart( false );
			sprite.ChangeAnime( "ssa/Menu/Unit/assets/arrow_R_ssa" );
			sprite.transform.localPosition = new Vector3( 305, 181, -150 );
			sprite.CreateCollision("arrow_R");
			sprite.m_TouchBeganProc = ArrowRightBeganProc;
			sprite.m_TouchEndedProc = ArrowRightEndedProc;
		}

		// ---------
		float dist = 50;

		// ---------
		{
			m_ChangeButtonPilot = false;
			m_ChangeButtonTrail = false;
			// Exactly one change button starts active: the one for the current mode.
			m_ChangeButtonPilotActive = m_IsPilotSelect;
			m_ChangeButtonTrailActive = !m_ChangeButtonPilotActive;

			// dist raises the buttons 50 above OFFSET_STATUS_H. The pilot button sits at x 100 and
			// the trail button at x -100.
			Vector3 pos = new Vector3( 100, OFFSET_STATUS_H + dist );

			GameObject go = MenuSceneBase.InstantiateMenuSsSprite();
			go.transform.parent = m_ObjRoot.transform;
			m_SelectChangePilot = go.GetComponent<MenuSprite>();
			m_SelectChangePilot.transform.localPosition = pos;
			m_SelectChangePilot.ChangeAnime( "ssa/Dialog/assets/cmn_button_s_pilot_ssa", 1 ); // 1帧目始まり
			m_SelectChangePilot.CreateCollision( "change_pilot" );
			m_SelectChangePilot.m_TouchBeganProc = SelectChangePilotBeganProc;
			m_SelectChangePilot.m_TouchEndedProc = SelectChangePilotEndedProc;

			pos = new Vector3( -100, OFFSET_STATUS_H + dist );
			
			go = MenuSceneBase.InstantiateMenuSsSprite();
			go.transform.parent = m_ObjRoot.transform;
			m_SelectChangeTrail = go.GetComponent<MenuSprite>();
			m_SelectChangeTrail.transform.localPosition = pos;
			m_SelectChangeTrail.ChangeAnime( "ssa/Dialog/assets/cmn_button_s_TK_ssa", 1 );// 1帧目始まり
			m_SelectChangeTrail.CreateCollision( "change_trail" );
			m_SelectChangeTrail.m_TouchBeganProc = SelectChangeTrailBeganProc;
			m_SelectChangeTrail.m_TouchEndedProc = SelectChangeTrailEndedProc;

			go = MenuSceneBase.InstantiateMenuSsSprite();
			go.transform.parent = m_ObjRoot.transform;
			m_SelectChangeBase = go.GetComponent<MenuSprite>();
			m_SelectChangeBase.transform.localPosition = new Vector3( GameDefine.SCREEN_ORIGIN_POS.x, OFFSET_STATUS_H + dist, 50 );
			m_SelectChangeBase.ChangeAnime( "ssa/Menu/List/assets/button_bg_anime_1_ssa", 1 );		

			if( m_IsPilotSelect ) {
				// Frames 10 to 13 give the active look and 0 to 9 the idle look, the same frames
				// SetSelectChangeBtnAnim uses.
				m_SelectChangePilot.Play( 10, 13, false );
				m_SelectChangeTrail.Play( 00, 9, false );
			}
			else {
				m_SelectChangePilot.Play( 00, 9, false );
				m_SelectChangeTrail.Play( 10, 13, false );
			}
		}

		// クリアボタン
		{
			GameObject go;
			go = MenuSceneBase.InstantiateMenuSsSprite();
			go.transform.parent = m_ObjRoot.transform;
			m_UnitClearBtn = go.GetComponent<MenuSprite>();
 			m_UnitClearBtn.ChangeAnime( "ssa/Dialog/assets/cmn_button_s_claer_ssa", 1 );
			m_UnitClearBtn.transform.localPosition = new Vector3( -248, -514, -30 );
			m_UnitClearBtn.CreateCollision( "unit_clear_btn" );
			m_UnitClearBtn.m_TouchBeganProc = UnitClearBeganProc;
			m_UnitClearBtn.m_TouchEndedProc = UnitClearEndedProc;

			go = MenuSceneBase.InstantiateMenuSsSprite();
			go.transform.parent = m_ObjRoot.transform;
			m_UnitClearBase = go.GetComponent<MenuSprite>();
			m_UnitClearBase.ChangeAnime( "ssa/Menu/List/assets/clear_button_bg_anime_1_ssa", 1 );
			m_UnitClearBase.transform.localPosition = new Vector3( GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y, -20 );

			// The clear button starts in its idle frames, 0 to 9.
			m_UnitClearBtn.Play( 0, 9, false );
		}

		// ----------------------------------
		m_Help = ShortHelp.Create( m_ObjRoot );
		// The help text follows the mode, and ListIn swaps it. The help stays hidden until
		// Phase.In ends.
		m_Help.SetYPos( 440 - 18  );
		if( m_IsPilotSelect ) {
			m_Help.SetText( StringTable.Instance.GetText( "menu_shorthelp_002" ) );
		}
		else {
			m_Help.SetText( StringTable.Instance.GetText( "menu_shorthelp_003" ) );
		}
		m_Help.SetVisible( false );
	}

	/**
	 * 更新処理
	 */
	public override void Update() {
		TextBlinkTimer.UpdateTimer();

		switch( (Phase)GetPhase() ) {
		case Phase.In:
			// The help appears and input opens once StateChangeSec has passed.
			if( GetPhaseSec() > StateChangeSec ) {
				m_Help.SetVisible( true );
				SetPhase( (int)Phase.Update );
			}
			break;

		case Phase.Update:
			// While a finger is on the slot rectangle the lists are held still and their scroll is
			// reset, so one swipe cannot also scroll a list.
			UpdateSelectUnitScroll( false );
			// ユニット領域をタッチ中はリストを動かさない
			if( !m_IsTouchUnitFrame && !m_IsTouchUnitFrameMove ) {
				m_MenuListPilot.ListUpdate();
				m_MenuListTrailKrieger.ListUpdate();
			}
			else {
				m_MenuListPilot.GetMenuScroll().ResetScroll( false );
				m_MenuListTrailKrieger.GetMenuScroll().ResetScroll( false );
			}
			// A detail view opened from either list switches to Detail. SelectItem refuses there
			// until the view closes.
			if( m_MenuListPilot.IsViewDetail() || m_MenuListTrailKrieger.IsViewDetail() ) {
				SetPhase( (int)Phase.Detail );
			}
			break;

		case Phase.Detail:
			// Passing true forces the touch state to None, which ends any slot drag in progress.
			UpdateSelectUnitScroll( true );
			m_MenuListPilot.ListUpdate();
			m_MenuListTrailKrieger.ListUpdate();
			if( !m_MenuListPilot.IsViewDetail() && !m_MenuListTrailKrieger.IsViewDetail() ) {
				SetPhase( (int)Phase.Update );
			}
			break;

		case Phase.ListOut:
			// First frame: the visible list slides out, both lists go to phase 0, and the
			// highlight moves to the other seat. m_IsPilotSelect is flipped only later, in ListIn,
			// hence the negation.
			if( IsInitPhase() ) {
				m_IsTouchUnitFrame = false;
				if( m_IsPilotSelect ) {
					ListItemOut( m_MenuListPilot.GetItemRoot(), m_MenuListPilot.GetItemNum(), DIR.LEFT, 0.001f, false, true, false, -1f );
				}
				else {
					ListItemOut( m_MenuListTrailKrieger.GetItemRoot(), m_MenuListTrailKrieger.GetItemNum(), DIR.LEFT, 0.001f, false, true, false, -1f );
				}
				m_MenuListPilot.SetListPhase( 0 );
				m_MenuListTrailKrieger.SetListPhase( 0 );

				// 選択中ハイライトを切り替え先へ
				m_SelectUnitMain.SetSelectEffectIcon();
				m_SelectUnitSub.SetSelectEffectIcon();
				m_SelectUnitMain.UpdateUnitPos( !m_IsPilotSelect );
				m_SelectUnitSub.UpdateUnitPos( !m_IsPilotSelect );
			}
			// After 0.11666667 seconds the sort bases are refreshed and the sort dialog is cleared
			// before the new list comes in.
			if( GetPhaseSec() > 0.11666667f ) {
				m_MenuListPilot.SetSortBase( m_SelectUnitMain.m_UserHasTrailKrieger );
				m_MenuListTrailKrieger.SetSortBase( m_SelectUnitMain.m_UserHasPilot );
				m_SortDialog.Clear();
				SetPhase( (int)Phase.ListIn );
			}
			break;

		case Phase.ListIn:
			// First frame: the incoming list is re-sorted if its rule is a unit-parameter sort,
			// slides in at x 0 and gets an active scroll. The outgoing list is parked at -639 with
			// its scroll off, and the help text is swapped.
			if( IsInitPhase() ) {
				Vector3 list_pos = Vector3.zero;
				MenuScroll scroll;
				if( m_IsPilotSelect ) {
					// パイロット → 搭乗機
					GameDefine.SORT_RULE rule_trail = m_MenuListTrailKrieger.GetLastSort();
					if( IsUnitParamSort( rule_trail ) ) {
						m_MenuListTrailKrieger.DataListSort( rule_trail );
					}
					m_MenuListPilot.SetItemNumTextEnable( false );
					m_MenuListTrailKrieger.SetItemNumTextEnable( true );
					m_MenuListTrailKrieger.UpdateDrawItemList( true, false );
					ListItemIn( m_MenuListTrailKrieger.GetItemRoot(), m_MenuListTrailKrieger.GetItemNum(), DIR.LEFT, 0.001f, false, true, -1f );
					m_MenuListTrailKrieger.GetItemRoot().transform.localPosition = list_pos;
					scroll = m_MenuListTrailKrieger.GetMenuScroll();
					scroll.gameObject.SetActive( true );
					scroll.ClearScrollSpeed();
					scroll.UpdateScroll( false );

					list_pos.x -= 639;
					m_MenuListPilot.GetItemRoot().transform.localPosition = list_pos;
					scroll = m_MenuListPilot.GetMenuScroll();
					scroll.gameObject.SetActive( false );

					m_Help.SetText( StringTable.Instance.GetText( "menu_shorthelp_003" ) );
				}
				else {
					// 搭乗機 → パイロット
					GameDefine.SORT_RULE rule_pilot = m_MenuListPilot.GetLastSort();
					if( IsUnitParamSort( rule_pilot ) ) {
						m_MenuListPilot.DataListSort( rule_pilot );
					}
					m_MenuListTrailKrieger.SetItemNumTextEnable( false );
					m_MenuListPilot.SetItemNumTextEnable( true );
					m_MenuListPilot.UpdateDrawItemList( true, false );
					ListItemIn( m_MenuListPilot.GetItemRoot(), m_MenuListPilot.GetItemNum(), DIR.LEFT, 0.001f, false, true, -1f );
					m_MenuListPilot.GetItemRoot().transform.localPosition = list_pos;
					scroll = m_MenuListPilot.GetMenuScroll();
					scroll.gameObject.SetActive( true );
					scroll.ClearScrollSpeed();
					scroll.UpdateScroll( false );

					list_pos.x -= 639;
					m_MenuListTrailKrieger.GetItemRoot().transform.localPosition = list_pos;
					scroll = m_MenuListTrailKrieger.GetMenuScroll();
					scroll.gameObject.SetActive( false );

					m_Help.SetText( StringTable.Instance.GetText( "menu_shorthelp_002" ) );
				}

				// Flipped after the swap so that UpdateNowSort and SetListPhase act on the list
				// now visible.
				m_IsPilotSelect = !m_IsPilotSelect;
				UpdateNowSort( m_IsPilotSelect );
				if( m_IsPilotSelect ) {
					m_MenuListPilot.SetListPhase( 1 );
				}
				else {
					m_MenuListTrailKrieger.SetListPhase( 1 );
				}
			}
			if( GetPhaseSec() > StateChangeSec ) {
				SetPhase( (int)Phase.Update );
			}
			break;

		case Phase.UnitChangeScroll:
			bool is_end = false;
			// In tween mode the phase only waits for the iTween move. In inertia mode it moves the
			// root itself.
			if( m_UnitMoveTween ) {
				if( GetPhaseSec() > m_UnitMoveTweenTime ) {
					is_end = true;
				}
			}
			else {
				// 慣性スクロール
				float target_x = -m_UnitId * 639;
				Vector3 root_pos = m_SelectUnitRoot.transform.localPosition;
				float move_x = Time.deltaTime * m_UnitMoveTrans;
				if( m_UnitMoveTrans < 0 ) {
					if( target_x >= root_pos.x + move_x ) {
						is_end = true;
					}
				}
				else if( target_x <= root_pos.x + move_x ) {
					is_end = true;
				}
				root_pos.x += move_x;
				m_SelectUnitRoot.transform.localPosition = root_pos;

				// 目標に近づいたら減速
				if( m_SelectUnitRoot.transform.localPosition.x - target_x < 127 ) {
					m_UnitMoveTrans *= m_UnitMoveScrollDec;
				}
			}
			if( is_end ) {
				// Snaps to the exact rest position, clears the drag, and reloads the main display
				// from the working copy before the lists are re-sorted for the new slot.
				m_SelectUnitRoot.transform.localPosition = new Vector3( -m_UnitId * 639, 0, 0 );
				m_IsTouchUnitFrame = false;
				m_TouchTrans = Vector2.zero;
				m_SelectUnitMain.SetUnit( m_TempUnitManager.GetPartyUnit( m_UnitId ) );
				UpdateUnitSortBase();
				SetPhase( (int)Phase.Update );
			}
			break;

		case Phase.UnitChangeArrow:
			if( IsInitPhase() ) {
				// Direction follows the change of id, and sign picks the side the new slot enters
				// from. Going from 1 to 2, the root is at -1278, main at 1917 and sub at 1278, so
				// main shows at screen 639 and sub at 0.
				DIR dir = ( m_UnitId > m_UnitIdOld ) ? DIR.LEFT : DIR.RIGHT;
				bool is_loop = false;
				int sign = ( m_UnitId > m_UnitIdOld ) ? 1 : -1;
				// 端から端へのループ時は向きが逆
				if( ( m_UnitIdOld == 0 && m_UnitId == 4 ) || ( m_UnitId == 0 && m_UnitIdOld == 4 ) ) {
					is_loop = true;
					dir = ( dir == DIR.LEFT ) ? DIR.RIGHT : DIR.LEFT;
				}
				ListItemOut( m_SelectUnitRoot, 10, dir, 0.001f, false, false, true, -1f );

				PartyUnitData unit_new = m_TempUnitManager.GetPartyUnit( m_UnitId );
				PartyUnitData unit_old = m_TempUnitManager.GetPartyUnit( m_UnitIdOld );
				float loop_w = 639 * 5;
				if( is_loop ) {
					loop_w = sign * loop_w;
					m_SelectUnitMain.SetUnit( unit_new, -sign * 639 );
					m_SelectUnitSub.SetUnit( unit_old, -sign * 639 + loop_w );
				}
				else {
					m_SelectUnitMain.SetUnit( unit_new, sign * 639 );
					m_SelectUnitSub.SetUnit( unit_old, sign * 639 );
				}
				InitUnitIdTopic();
			}
			// The root stays pinned at the new rest position through the phase. The sort base
			// update waits until StateChangeSec.
			m_SelectUnitRoot.transform.localPosition = new Vector3( -m_UnitId * 639, 0, 0 );
			if( GetPhaseSec() > StateChangeSec ) {
				UpdateUnitSortBase();
				SetPhase( (int)Phase.Update );
			}
			break;

		case Phase.SortDialog:
			if( IsInitPhase() ) {
				SetButtonEnable( false );
				m_MenuListPilot.SetSortBase( m_SelectUnitMain.m_UserHasTrailKrieger );
				m_MenuListTrailKrieger.SetSortBase( m_SelectUnitMain.m_UserHasPilot );
				m_SortDialog.SetIn( true );
			}
			// Each pick is applied to whichever lists accept the rule, then reset to NONE so it is
			// applied only once. OK closes the dialog, re-enables the buttons and returns to
			// Update.
			GameDefine.SORT_RULE select_sort = m_SortDialog.GetSelectSort();
			if( select_sort != GameDefine.SORT_RULE.NONE ) {
				if( SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.UNIT_PILOT, select_sort ) ) {
					m_MenuListPilot.DataListSort( select_sort );
				}
				if( SortDialog.CheckEnableSort( SortDialog.SORT_VIEW.UNIT_TRAIL, select_sort ) ) {
					m_MenuListTrailKrieger.DataListSort( select_sort );
				}
				m_MenuListPilot.UpdateDrawItemList( true, false );
				m_MenuListTrailKrieger.UpdateDrawItemList( true, false );
				m_MenuListBtn.SetSortText( m_SortDialog.GetSortText( m_IsPilotSelect ? m_MenuListPilot.GetLastSort() : m_MenuListTrailKrieger.GetLastSort() ) );
				m_SortDialog.SetSelectSort( GameDefine.SORT_RULE.NONE );
			}
			else if( m_SortDialog.GetOK() ) {
				SetButtonEnable( true );
				m_SortDialog.SetOut();
				SetPhase( (int)Phase.Update );
			}
			break;

		case Phase.UnitClearDialog:
			// Asks for confirmation. Yes empties both displays without animation and sets pilot
			// and trail to -1 in all five slots of the working copy. Either answer returns to
			// Update.
			if( IsInitPhase() ) {
				SetButtonEnable( false );
				SetBlackOut( true );
				m_ParentScene.DispMessageDialog( string.Empty, StringTable.Instance.GetText( "dialog_text_unit_004" ), MenuMessageDialog.Type.YesNo,
				                                (bool isYes) => {
					SetButtonEnable( true );
					SetBlackOut( false );
					if( isYes ) {
						// 全ユニットを外す
						m_SelectUnitMain.SetPilot( m_UnitId, new T_user_has_pilot(), false );
						m_SelectUnitMain.SetTrailKrieger( m_UnitId, new T_user_has_robot(), false );
						m_SelectUnitSub.SetPilot( m_UnitIdOld, new T_user_has_pilot(), false );
						m_SelectUnitSub.SetTrailKrieger( m_UnitIdOld, new T_user_has_robot(), false );
						for( int i = 0; i < 5; i++ ) {
							m_TempUnitManager.SetPilot( i, -1 );
							m_TempUnitManager.SetTrailKrieger( i, -1 );
						}
						m_MenuListPilot.UpdateDrawItemList();
						m_MenuListTrailKrieger.UpdateDrawItemList();
					}
					SetPhase( (int)Phase.Update );
				} );
			}
			break;

		case Phase.UnitMoveDialog:
			// Idle while the move dialog from SelectItem is open; its callback sets Update.
			break;

		case Phase.OutDialog:
			if( IsInitPhase() ) {
				// リーダーが揃っていなければ戻れない
				PartyUnitData leader = m_TempUnitManager.GetPartyUnit( 0 );
				// Leaving requires slot 0 to have both seats filled. If it does not,
				// m_ReqChangeState is cleared, a notice is shown, and closing it returns to
				// Update. If it does, the working copy is committed before the exit animation.
				if( leader.m_UserPilotId == -1 || leader.m_UserTrailKriegerId == -1 ) {
					m_ReqChangeState = false;
					SetButtonEnable( false );
					SetBlackOut( true );
					m_ParentScene.DispMessageDialog( string.Empty, StringTable.Instance.GetText( "dialog_text_unit_006" ), MenuMessageDialog.Type.Ok,
					                                (bool isYes) => {
						m_IsEnter = false;
						SetButtonEnable( true );
						SetBlackOut( false );
						SetPhase( (int)Phase.Update );
					} );
				}
				else {
					m_TempUnitManager.PasteBaseData();
					SetPhase( (int)Phase.Out );
				}
			}
			break;

		case Phase.Out:
			if( IsInitPhase() ) {
				m_Help.SetVisible( false );
				if( m_IsPilotSelect ) {
					// 0.013 divided by the item count, in the same way as Init.
					ListItemOut( m_MenuListPilot.GetItemRoot(), m_MenuListPilot.GetItemNum(), DIR.LEFT, 0.013f / m_MenuListPilot.GetItemNum(), false, false, false, -1f );
				}
				else {
					ListItemOut( m_MenuListTrailKrieger.GetItemRoot(), m_MenuListTrailKrieger.GetItemNum(), DIR.LEFT, 0.013f / m_MenuListTrailKrieger.GetItemNum(), false, false, false, -1f );
				}
			}
			if( GetPhaseSec() > StateChangeSec ) {
				// Passes the party and slot on to the next state.
				m_ParentScene.SetGiveStateParam<int>( "SelectParty", m_PartyId );
				m_ParentScene.SetGiveStateParam<int>( "SelectUnit", m_UnitId );
				SetPhase( (int)Phase.Exit );
			}
			break;

		case Phase.Exit:
			// Requests the next state only if one was set, saves the visible list's sort and view
			// mode, and marks the state finished. Wait idles afterwards.
			if( m_NextState != MenuSceneMain.MenuState.None ) {
				ReqChangeState( m_NextState );
			}
			SetPhase( (int)Phase.Wait );
			GameData.SetLastSort( m_IsPilotSelect ? m_MenuListPilot.GetLastSort() : m_MenuListTrailKrieger.GetLastSort() );
			GameData.SetLastIsIconList( m_IsPilotSelect ? m_MenuListPilot.GetIsIconList() : m_MenuListTrailKrieger.GetIsIconList() );
			SetFinishState( true );
			break;

		case Phase.Wait:
			break;
		}
	}

	/**
	 * ユニット変更後にソート基準とリストを更新
	 */
	private void UpdateUnitSortBase() {
		// After a slot change, points each list's sort base at the main slot's partner. The
		// visible list is re-sorted and redrawn only when its rule is one that IsUnitParamSort
		// names.
		m_MenuListPilot.SetSortBase( m_SelectUnitMain.m_UserHasTrailKrieger );
		m_MenuListTrailKrieger.SetSortBase( m_SelectUnitMain.m_UserHasPilot );
		if( m_IsPilotSelect ) {
			GameDefine.SORT_RULE rule = m_MenuListPilot.GetLastSort();
			if( IsUnitParamSort( rule ) ) {
				m_MenuListPilot.DataListSort( rule );
				m_MenuListPilot.UpdateDrawItemList( true, false );
			}
		}
		else {
			GameDefine.SORT_RULE rule = m_MenuListTrailKrieger.GetLastSort();
			if( IsUnitParamSort( rule ) ) {
				m_MenuListTrailKrieger.DataListSort( rule );
				m_MenuListTrailKrieger.UpdateDrawItemList( true, false );
			}
		}
	}

	/**
	 * ユニットのパラメータに依存するソートか
	 */
	private static bool IsUnitParamSort( GameDefine.SORT_RULE rule ) {
		return rule == GameDefine.SORT_RULE.UNIT_LIFE || rule == GameDefine.SORT_RULE.UNIT_ATTACK || rule == GameDefine.SORT_RULE.UNIT_SPEED;
	}

	/**
	 * ユニットを変更したときの班一覧Titleを変更（二行リボンは現状仕様外)
	 */
	private void InitUnitIdTopic() {
		// The title shows the party as m_PartyId + 1. Slot 0 gets the leader title; other slots
		// get the member title with the slot number.
		if(m_UnitId == 0) {
			SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleSp(StatusMenu.TITLE_ID.UNIT_PARTY, m_PartyId + 1, StatusMenu.TITLE_ID.UNIT_PARTY_SELECT_LEADER);
		} else {
			SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleSp(StatusMenu.TITLE_ID.UNIT_PARTY, m_PartyId + 1, StatusMenu.TITLE_ID.UNIT_PARTY_SELECT_MEMBER, m_UnitId);
		}
	}

	/**
	 * 右左スクロール操作
	 */
	private void UpdateSelectUnitScroll( bool touch_release ) {
		TouchCollisionManager tcm = TouchCollisionManager.Instance;
		// Tracks a swipe on the slot rectangle. A Began touch starts it, Moved updates the offset,
		// and any other state ends it through CheckSelectUnitChange.
		TouchScreen.TouchState touch_state = tcm.GetCollisionState( SELECT_UNIT_COLLISION );

		if( touch_release ) {
			touch_state = TouchScreen.TouchState.None;
		}

		if( !m_IsTouchUnitFrame ) {
			if( touch_state == TouchScreen.TouchState.Began ) {
				m_IsTouchUnitFrame = true;
				m_IsTouchUnitFrameMove = false;
				m_TouchUnitFrameStartTime = Time.time;
				m_TouchStartPos = new Vector2( TouchScreen.Instance.GetTouchPos( 0 ).x, 
				                              TouchScreen.Instance.GetTouchPos( 0 ).y );
			}
		}
		else {
			if( touch_state == TouchScreen.TouchState.Began ) {
				Debug.Log( "MenuStateUnit_PartySelect: Unexpected flow" );
			}
			else if( touch_state == TouchScreen.TouchState.Moved ) {	// 現在タッチ中
				m_TouchTrans = new Vector2( TouchScreen.Instance.GetTouchPos( 0 ).x - m_TouchStartPos.x, 
				                           TouchScreen.Instance.GetTouchPos( 0 ).y - m_TouchStartPos.y );
				// The drag engages at 10 pixels and then stays engaged. From then on the root
				// follows the finger, and the sub display holds the neighbour on the side being
				// revealed.
				if( Mathf.Abs( m_TouchTrans.x ) >= 10 || m_IsTouchUnitFrameMove ) {
					m_IsTouchUnitFrameMove = true;
					int id = 0;
					float pos_x = 0;
					// A leftward drag reveals the next slot. From 4 it wraps to 0 and adds 3195,
					// five widths, so slot 0 sits at 3195, just right of slot 4 at 2556.
					if( m_TouchTrans.x < 0 ) {	// 右
						id = m_UnitId + 1;
						if( id >= 5 ) {
							id = 0;
							pos_x = 3195;
						}
						PartyUnitData unit2 = m_TempUnitManager.GetPartyUnit( id );
						m_SelectUnitSub.SetUnit( unit2, pos_x );
					}
					else {	// 左
						// A rightward drag reveals the previous slot. From 0 it wraps to 4 with
						// -3195, so slot 4 sits at -639, just left of slot 0.
						id = m_UnitId - 1;
						if( id < 0 ) {
							id = 4;
							pos_x = -3195;
						}
						PartyUnitData unit2 = m_TempUnitManager.GetPartyUnit( id );
						m_SelectUnitSub.SetUnit( unit2, pos_x );
					}

					m_SelectUnitRoot.transform.localPosition = new Vector3( -m_UnitId * 639 + m_TouchTrans.x, 0, 0 );
				}
			}
			else {	// タッチしてない
				if( m_IsTouchUnitFrame ) {
					CheckSelectUnitChange();
				}
				m_IsTouchUnitFrame = false;
				m_IsTouchUnitFrameMove = false;
			}
		}
	}

	/**
	 * ユニット移動チェック
	 */
	private void CheckSelectUnitChange() {
		float trans_pos_x = 0;
		// Decides where the root goes after release. A drag beyond 191.4 pixels in Update snaps to
		// the neighbour: the ids change, both displays reload, and the remaining distance is
		// computed, so a -250 drag moves -389 more and a +250 drag moves 389. A shorter drag of at
		// least 10 moves back by -trans.x; a drag under 10 moves 0.
		float touch_time = Time.time - m_TouchUnitFrameStartTime;

		bool is_snap = false;

		m_UnitMoveTween = true;

		if( CheckHorizontalScroll() && GetPhase() == (int)Phase.Update ) {
			is_snap = true;
			m_UnitMoveTween = false;
			// 画面外に移動
			if( m_TouchTrans.x < 0 ) { // 右移動
				m_UnitIdOld = m_UnitId;
				m_UnitId++;
				if( m_UnitId >= 5 ) {
					m_UnitId = 0;
					PartyUnitData unit1 = m_TempUnitManager.GetPartyUnit( m_UnitId );
					PartyUnitData unit2 = m_TempUnitManager.GetPartyUnit( m_UnitIdOld );
					m_SelectUnitMain.SetUnit( unit1 );
					// On a wrap the old slot's display is shifted by a full loop so it stays next
					// to the new one.
					m_SelectUnitSub.SetUnit( unit2, -639 * 5 );
				}
				else {
					PartyUnitData unit1 = m_TempUnitManager.GetPartyUnit( m_UnitId );
					PartyUnitData unit2 = m_TempUnitManager.GetPartyUnit( m_UnitIdOld );
					m_SelectUnitMain.SetUnit( unit1 );
					m_SelectUnitSub.SetUnit( unit2 );
				}

				trans_pos_x = -( 639 + m_TouchTrans.x );
			}
			else {	// 左移動
				m_UnitIdOld = m_UnitId;
				m_UnitId--;
				if( m_UnitId < 0 ) {
					m_UnitId = 4;
					PartyUnitData unit1 = m_TempUnitManager.GetPartyUnit( m_UnitId );
					PartyUnitData unit2 = m_TempUnitManager.GetPartyUnit( m_UnitIdOld );
					m_SelectUnitMain.SetUnit( unit1 );
					m_SelectUnitSub.SetUnit( unit2, 639 * 5 );
				}
				else {
					PartyUnitData unit1 = m_TempUnitManager.GetPartyUnit( m_UnitId );
					PartyUnitData unit2 = m_TempUnitManager.GetPartyUnit( m_UnitIdOld );
					m_SelectUnitMain.SetUnit( unit1 );
					m_SelectUnitSub.SetUnit( unit2 );
				}

				trans_pos_x = 639 - m_TouchTrans.x;
			}
		}
		else if( Mathf.Abs( m_TouchTrans.x ) >= 10 ) {
			// 指定位置まで
			trans_pos_x = -m_TouchTrans.x;
		}
		else {
			// そのまま
			trans_pos_x = 0;
		}

		// 端っこからはみ出さないように見えない位置に移動
		if( is_snap ) {
			// When the id wrapped, the root jumps a full loop so the new rest position is reached
			// by the same short move. Going from 4 to 0, the root goes from -2556 plus the drag to
			// 639 plus the drag, then moves to 0.
			if( m_UnitId == 0 && m_UnitIdOld == 4 ) {
				m_SelectUnitRoot.transform.localPosition += new Vector3( 639*5, 0.0f, 0 );
			}
			if( m_UnitIdOld == 0 && m_UnitId == 4 ) {
				m_SelectUnitRoot.transform.localPosition += new Vector3( -639*5, 0.0f, 0 );
			}
		}

		// Releases that do not snap return with an eased tween, as do slow snaps. Fast snaps
		// switch to inertia.
		if( m_UnitMoveTween ) {
			InitUnitIdTopic();
			m_UnitMoveTweenTime = MOVE_SEC;
			iTween.MoveBy( m_SelectUnitRoot, iTween.Hash(
				"x", trans_pos_x,
				"easeType", "easeInOutCubic",
				"loopType", "none",
				"time", MOVE_SEC,
				"delay", 0
			) );
		}
		else {
			InitUnitIdTopic();
			// Release speed is drag distance over touch time, scaled by 1.3. Below 2000, a tween
			// finishes the move; below 3500, inertia uses 0.99 decay; faster releases keep 0.97.
			// For a -300 drag: 0.5 s gives -780 and a tween, 0.15 s gives -2600 and 0.99, and 0.1
			// s gives -3900 and 0.97.
			float trans_speed = m_TouchTrans.x / touch_time;
			// trans_timeが大きいと値が小さい
			m_UnitMoveTrans = trans_speed * 1.3f;
			m_UnitMoveScrollDec = 0.97f;
			
			if( Mathf.Abs( m_UnitMoveTrans ) < 2000 ) { // 2000くらいあれば普通にはみ出す
				m_UnitMoveTween = true;
				m_UnitMoveTweenTime = MOVE_SEC;
				iTween.MoveBy( m_SelectUnitRoot, iTween.Hash(
					"x", trans_pos_x,
					"easeType", "easeOutCubic",
					"loopType", "none",
					"time", MOVE_SEC,
					"delay", 0
				) );
			}
			else if( Mathf.Abs( m_UnitMoveTrans ) < 3500 ) {
				m_UnitMoveScrollDec = 0.99f;
			}
		}

		// Every release ends in UnitChangeScroll, which waits for the tween or runs the inertia.
		SetPhase( (int)Phase.UnitChangeScroll );
	}

	/**
	 * 横スクロール判定
	 */
	private bool CheckHorizontalScroll() {
		// More than 191.4 pixels of horizontal drag counts as a slot change. The change-button
		// handlers also test it to ignore a release that ends a swipe.
		if( m_TouchTrans.x < -191.4f || m_TouchTrans.x > 191.4f ) {
			return true;
		}
		return false;
	}

	/**
	 * ボタンを押せるかどうか
	 */
	private void SetButtonEnable( bool enable ) {
		// Enables or disables the scene buttons and CircleMenu together, and pauses the help
		// scroll while they are disabled.
		m_ParentScene.SetButtonEnable( enable );
		CircleMenu.Instance.SetEnable( enable );

		m_Help.SetScrollPause( !enable );
	}

	public void SetBlackOut(bool black) {

		// Showing makes the plate visible and fades it to alpha 0.8. Hiding fades it to 0; both
		// fades take MOVE_SEC.
		if( black ) {
			m_BlackPlate.SetVisible( true );
			iTween.FadeTo( m_BlackPlate.gameObject, iTween.Hash(
				"alpha", 0.8f,
				"time", MOVE_SEC
			) );
		}
		else {
			iTween.FadeTo( m_BlackPlate.gameObject, iTween.Hash(
				"alpha", 0.0f,
				"time", MOVE_SEC
			) );
		}
	}

	/**
	 * ListItem更新時に選択対象かどうか
	 */
	private DrawItem.SELECTABLE IsSelectablePilotProc(DrawItem pilot) {
		if(pilot.data.ContainsKey((int)DrawItem.DATA.PILOT_ID) == true) {
			// A slot id of 0 marks the leader, -1 means not in the party, and 1 to 4 map onto
			// ALREADY_PARTY_LEADER plus the slot id, so that enum's order must match the slot
			// numbers.
			int unit_id = m_TempUnitManager.IsInPartyUnitIdPilot(pilot.data[(int)DrawItem.DATA.PILOT_ID]);
			if(unit_id == 0) {
				return DrawItem.SELECTABLE.ALREADY_PARTY_LEADER;
			} else if(unit_id != -1) {
				return DrawItem.SELECTABLE.ALREADY_PARTY_LEADER + unit_id;
			}
		}
		return DrawItem.SELECTABLE.CAN;
	}

	/**
	 * ListItem更新時に選択対象かどうか
	 */
	private DrawItem.SELECTABLE IsSelectableTrailKriegerProc(DrawItem trailkrieger) {
		// Same slot mapping as the pilot version, looked up by owned-trail id.
		if(trailkrieger.data.ContainsKey((int)DrawItem.DATA.USER_TRAILKRIEGER_ID) == true) {
			int unit_id = m_TempUnitManager.IsInPartyUnitIdTrail(trailkrieger.data[(int)DrawItem.DATA.USER_TRAILKRIEGER_ID]);
			if(unit_id == 0) {
				return DrawItem.SELECTABLE.ALREADY_PARTY_LEADER;
			} else if(unit_id != -1) {
				return DrawItem.SELECTABLE.ALREADY_PARTY_LEADER + unit_id;
			}
		}
		return DrawItem.SELECTABLE.CAN;
	}


	// ---------------------------------------

	private void ArrowLeftBeganProc( MenuSpriteBase sprite ) {
		ArrowLeftBegan();
	}

	private bool ArrowLeftBegan() {
		// Press feedback is given only in Update.
		if(GetPhase() != (int)Phase.Update) {
			return false;
		}
		// 色変更
		m_PageLeftArrow.GetComponent<MenuSprite>().Play( 10, 14, false );
		return true;
	}
	
	private void ArrowLeftEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
		ArrowLeftEnded( state );
	}


	private bool ArrowLeftEnded( TouchScreen.TouchState state ) {
		// The release frames always play. The step happens only for an Ended touch in Update with
		// no slot drag. UnitChangeArrow reads the new ids on its first frame, so setting the phase
		// first still works. Slot 0 wraps to 4.
		m_PageLeftArrow.GetComponent<MenuSprite>().Play( 15, 19, false );
		if( GetPhase() != (int)Phase.Update || state != TouchScreen.TouchState.Ended || m_IsTouchUnitFrame || m_IsTouchUnitFrameMove ) {
			return false;
		}
		SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);

		SetPhase( (int)Phase.UnitChangeArrow );
		m_UnitIdOld = m_UnitId;
		m_UnitId--;
		if( m_UnitId < 0 ) {
			m_UnitId+=5;
		}
		return true;
	}

	private void ArrowRightBeganProc( MenuSpriteBase sprite ) {
		ArrowRightBegan();
	}
	private bool ArrowRightBegan() {
		if(GetPhase() != (int)Phase.Update) {
			return false;
		}
		// 色変更
		m_PageRightArrow.GetComponent<MenuSprite>().Play( 10, 14, false );
		return true;
	}
	
	private void ArrowRightEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
		ArrowRightEnded( state );
	}

	private bool ArrowRightEnded( TouchScreen.TouchState state ) {
		m_PageRightArrow.GetComponent<MenuSprite>().Play( 15, 19, false );
		if( GetPhase() != (int)Phase.Update || state != TouchScreen.TouchState.Ended || m_IsTouchUnitFrame || m_IsTouchUnitFrameMove ) {
			return false;
		}
		SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);

		SetPhase( (int)Phase.UnitChangeArrow );
		m_UnitIdOld = m_UnitId;
		// Slot 4 wraps to 0.
		m_UnitId++;
		if( m_UnitId >= 5 ) {
			m_UnitId-=5;
		}

		return true;
	}

	/**
	 * アイテム選択時コールバック
	 */
	private void SelectItemCallback(DrawItem item) {
		SelectItem(item);
	}
	/**
	 * アイテム選択
	 */
	private bool SelectItem(DrawItem item) {
		// Applies a list tap to the main slot, and only in Update. Returns true only for a direct
		// assignment; removals and the move dialog return false.
		if(GetPhase() != (int)Phase.Update) {
			return false;
		}
		// ---------------
		// 外して終わり
		if( item.data[(int)DrawItem.DATA.DATA_TYPE] == (int)DrawItem.DATA_TYPE.TAKEOFF ) {
			if( m_IsPilotSelect ) {
				if( m_TempUnitManager.GetPartyUnit( m_UnitId ).m_UserPilotId != -1 ) {
					SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);

					// An empty record is passed to clear the seat.
					m_SelectUnitMain.SetPilot( m_UnitId, new T_user_has_pilot() );
					m_TempUnitManager.SetPilot( m_UnitId, -1 );
					m_MenuListPilot.UpdateDrawItemList();
				}
			}
			else {
				if( m_TempUnitManager.GetPartyUnit( m_UnitId ).m_UserTrailKriegerId != -1 ) {
					SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);

					m_SelectUnitMain.SetTrailKrieger( m_UnitId, new T_user_has_robot() );
					m_TempUnitManager.SetTrailKrieger( m_UnitId, -1 );
					m_MenuListTrailKrieger.UpdateDrawItemList();
				}
			}
		}
		// ------------
		// セット
		else if( item.data[(int)DrawItem.DATA.DATA_TYPE] == (int)DrawItem.DATA_TYPE.DRAW_PILOT || item.data[(int)DrawItem.DATA.DATA_TYPE] == (int)DrawItem.DATA_TYPE.USER_HAS_PILOT ) { // パイロット,部隊更改
			T_user_has_pilot user_has_pilot = UserHasPilotManager.Get( item.data[(int)DrawItem.DATA.PILOT_ID] );
			// A pilot marked selectable goes straight into the slot.
			if( item.data[(int)DrawItem.DATA.SELECTABLE] == (int)DrawItem.SELECTABLE.CAN ) {//SELECTABLE.CAN
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);

				m_SelectUnitMain.SetPilot( m_UnitId, user_has_pilot );
				m_TempUnitManager.SetPilot( m_UnitId, int.Parse( user_has_pilot.pilot_id ) );
				m_MenuListPilot.UpdateDrawItemList();
				return true;
			}
			// -----
			else {
				// 選ばれているユニット内に含まれていないか探す
				PartyUnitData touch_unit = null;
				// A pilot marked as already used is looked up in the working copy. Tapping the
				// slot's own pilot removes it; tapping one from another slot asks to move it.
				touch_unit = m_TempUnitManager.FindPartyPilot( item.data[(int)DrawItem.DATA.PILOT_ID] );
				
				// 含まれてた or 元のイニシャルユニット
				if( touch_unit != null ) {
					// ものが同一だったら外す
					if( m_SelectUnitMain.m_UserHasPilot != null && item.data[(int)DrawItem.DATA.PILOT_ID].ToString() == m_SelectUnitMain.m_UserHasPilot.pilot_id ) {
						SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);

						m_SelectUnitMain.SetPilot( m_UnitId, new T_user_has_pilot() );
						m_TempUnitManager.SetPilot( m_UnitId, -1 );
						m_MenuListPilot.UpdateDrawItemList();
					}
					else {
						SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
						SetPhase( (int)Phase.UnitMoveDialog );
						m_ParentScene.DispMessageDialog( string.Empty, StringTable.Instance.GetText( "dialog_text_unit_003" ), MenuMessageDialog.Type.YesNo,
						                                (bool isYes) => {
							// Yes seats the pilot here and empties the source slot; the pilot this
							// slot held is not given back to the source. The sub display is
							// cleared only when the source is the slot it shows.
							if( isYes ) { // yes
								m_SelectUnitMain.SetPilot( m_UnitId, user_has_pilot );
								// 移動元がサブ表示中のユニットのとき
								if( touch_unit.m_UnitId == m_UnitIdOld ) {
									m_SelectUnitSub.SetPilot( m_UnitIdOld, new T_user_has_pilot( "-1", "0", "0", "0", "0", false ) );
								}
								// touch_unit was found by the tapped pilot's id, so its
								// m_UserPilotId is that pilot.
								m_TempUnitManager.SetPilot( m_UnitId, touch_unit.m_UserPilotId );
								m_TempUnitManager.SetPilot( touch_unit.m_UnitId, -1 );
								m_MenuListPilot.UpdateDrawItemList();
							}
							SetPhase( (int)Phase.Update );
						} );
					}
				}
			}

			
		}
		else if( item.data[(int)DrawItem.DATA.DATA_TYPE] == (int)DrawItem.DATA_TYPE.DRAW_TRAILKRIEGER || item.data[(int)DrawItem.DATA.DATA_TYPE] == (int)DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER ) { // 搭乗機、部隊搭乗機更改
			// Trail items follow the pilot flow, keyed by owned-trail id.
			T_user_has_robot user_has_trailkrieger = UserHasTrailKriegerManager.Get( item.data[(int)DrawItem.DATA.USER_TRAILKRIEGER_ID] );
			if( item.data[(int)DrawItem.DATA.SELECTABLE] == (int)DrawItem.SELECTABLE.CAN ) {//SELECTABLE.CAN
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);

				m_SelectUnitMain.SetTrailKrieger( m_UnitId, user_has_trailkrieger );
				m_TempUnitManager.SetTrailKrieger( m_UnitId, int.Parse( user_has_trailkrieger.user_trail_id ) );
				m_MenuListTrailKrieger.UpdateDrawItemList();
				return true;
			}
			else {
				// 選ばれているユニット内に含まれていないか探す
				PartyUnitData touch_unit = null;
				touch_unit = m_TempUnitManager.FindPartyTrail( item.data[(int)DrawItem.DATA.USER_TRAILKRIEGER_ID] );
				
				// 含まれてた or 元のイニシャルユニット
				if( touch_unit != null ) {
					// ものが同一だったら外す
					if( m_SelectUnitMain.m_UserHasTrailKrieger != null && item.data[(int)DrawItem.DATA.USER_TRAILKRIEGER_ID] == int.Parse( m_SelectUnitMain.m_UserHasTrailKrieger.user_trail_id ) ) {
						SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);

						m_SelectUnitMain.SetTrailKrieger( m_UnitId, new T_user_has_robot() );
						m_TempUnitManager.SetTrailKrieger( m_UnitId, -1 );
						m_MenuListTrailKrieger.UpdateDrawItemList();
					}
					else {
						SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
						SetPhase( (int)Phase.UnitMoveDialog );
						m_ParentScene.DispMessageDialog( string.Empty, StringTable.Instance.GetText( "dialog_text_unit_003" ), MenuMessageDialog.Type.YesNo,
						                                (bool isYes) => {
							if( isYes ) { // yes
								m_SelectUnitMain.SetTrailKrieger( m_UnitId, user_has_trailkrieger );
								// 移動元がサブ表示中のユニットのとき
								if( touch_unit.m_UnitId == m_UnitIdOld ) {
									m_SelectUnitSub.SetTrailKrieger( m_UnitIdOld, new T_user_has_robot() );
								}
								m_TempUnitManager.SetTrailKrieger( m_UnitId, touch_unit.m_UserTrailKriegerId );
								m_TempUnitManager.SetTrailKrieger( touch_unit.m_UnitId, -1 );
								m_MenuListTrailKrieger.UpdateDrawItemList();
							}
							SetPhase( (int)Phase.Update );
						} );
					}
				}

			}
		}

		return false;
	}


	// パイロットアイコン触ったときだけパイロット変更
	// パイロットアイコン以外のコリジョンで触ったときは変更しない
	/**
	 * 3Dタッチ
	 */
	private void TouchPilotBeganProc(MenuSpriteBase sprite) {
		// In trail mode, a press on the pilot icon arms the pilot change flag so that its release
		// switches lists. The press also starts the long-press timer.
		if( GetPhase() != (int)Phase.Update ) {
			return;
		}
		if( !m_IsPilotSelect ) {
			m_ChangeButtonPilot = true;
		}
		m_SelectUnitMain.IconTouchBeganCall( true, m_IsPilotSelect );

		m_TouchStartTime = Time.time;
	}
	/**
	 * 3Dタッチ スライド中
	 */
	private void TouchPilotMoveProc(MenuSpriteBase sprite) {
		if( GetPhase() != (int)Phase.Update ) {
			m_TouchStartTime = -1;
			return;
		}

		TouchScreen.TouchInfo info = TouchScreen.Instance.GetTouchInfo( 0 );
		bool is_move = false;
		// Moving more than 15 from the start cancels the long press. Holding still for over a
		// second opens the seated pilot's detail view once, because the timer resets to -1.
		if( Vector3.Distance( info.pos, info.start ) > 15.0f ) {
			is_move = true;
			m_TouchStartTime = -1;
		}

		if( m_TouchStartTime != -1 && Time.time - m_TouchStartTime > 1.0f ) {
			m_TouchStartTime = -1;
			if( m_SelectUnitMain.m_UserHasPilot != null && !is_move ) {
				m_MenuListPilot.SetDetailIn( int.Parse( m_SelectUnitMain.m_UserHasPilot.pilot_id ), 0.1f, true );
			}
		}
	}

	/**
	 * 3Dタッチ
	 */
	private void TouchTrailKriegerBeganProc(MenuSpriteBase sprite) {
		if( GetPhase() != (int)Phase.Update ) {
			return;
		}
		// Mirror of the pilot icon press: in pilot mode it arms the trail change flag.
		if( m_IsPilotSelect ) {
			m_ChangeButtonTrail = true;
		}
		m_SelectUnitMain.IconTouchBeganCall( false, !m_IsPilotSelect );

		m_TouchStartTime = Time.time;
	}

	/**
	 * 3Dタッチ スライド中
	 */
	private void TouchTrailKriegerMoveProc(MenuSpriteBase sprite) {
		if( GetPhase() != (int)Phase.Update ) {
			m_TouchStartTime = -1;
			return;
		}
		TouchScreen.TouchInfo info = TouchScreen.Instance.GetTouchInfo( 0 );
		bool is_move = false;
		// Same long-press rule as for the pilot icon, opening the seated trail's detail view.
		if( Vector3.Distance( info.pos, info.start ) > 15.0f ) {
			is_move = true;
			m_TouchStartTime = -1;
		}
		
		if( m_TouchStartTime != -1 && Time.time - m_TouchStartTime > 1.0f ) {
			m_TouchStartTime = -1;
			if( m_SelectUnitMain.m_UserHasTrailKrieger != null && !is_move ) {
				m_MenuListTrailKrieger.SetDetailIn( int.Parse( m_SelectUnitMain.m_UserHasTrailKrieger.user_trail_id ), 0.1f, true );
			}
		}
	}

	
	/**
	 * 編成完了ボタン
	 */
	private void CompleteBeganProc( MenuSpriteBase sprite ) {
		CompleteBegan();
	}
	private bool CompleteBegan() {
		if( GetPhase() != (int)Phase.Update ) {
			return false;
		}
		// In these handlers m_Btn index 0 is complete, 1 is sort and 2 is switch.
		m_MenuListBtn.m_Btn[0].Play( 10, 15, false );
		return true;
	}
	private void CompleteEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
		CompleteEnded( state );
	}
	private bool CompleteEnded( TouchScreen.TouchState state ) {
		if( GetPhase() != (int)Phase.Update ) {
			return false;
		}
		// The release frames play even for a cancelled touch.
		m_MenuListBtn.m_Btn[0].Play( 0, 5, false );
		// Complete records Unit_Party as the next state; OutDialog then checks the leader.
		if( state == TouchScreen.TouchState.Ended && GetPhase() == (int)Phase.Update ) {
			m_IsEnter = true;
			m_NextState = MenuSceneMain.MenuState.Unit_Party;
			SetPhase( (int)Phase.OutDialog );
			return true;
		}
		return false;
	}

	/**
	 * リスト表示切替ボタン
	 */
	private void ListSwitchBeganProc( MenuSpriteBase sprite ) {
		if( GetPhase() != (int)Phase.Update ) {
			return;
		}
		m_MenuListBtn.m_Btn[2].Play( 10, 15, false );
	}
	private void ListSwitchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
		if( GetPhase() != (int)Phase.Update ) {
			return;
		}
		m_MenuListBtn.m_Btn[2].Play( 0, 5, false );
		if( GetPhase() == (int)Phase.Update && state == TouchScreen.TouchState.Ended ) {
			// Both lists switch together, keeping their view mode in step.
			m_MenuListBtn.SetSwitchAnim();

			m_MenuListPilot.ListSwitch( false );
			m_MenuListTrailKrieger.ListSwitch( false );
		}
	}
	
	/**
	 * ソートボタン
	 */
	private void ListSortBeganProc( MenuSpriteBase sprite ) {
		if( GetPhase() != (int)Phase.Update ) {
			return;
		}
		m_MenuListBtn.m_Btn[1].Play( 10, 15, false );
	}
	private void ListSortEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state ) {
		if( GetPhase() != (int)Phase.Update ) {
			return;
		}
		m_MenuListBtn.m_Btn[1].Play( 0, 5, false );
		if( GetPhase() == (int)Phase.Update && state == TouchScreen.TouchState.Ended ) {
			// An Ended release opens the sort dialog.
			SetPhase( (int)Phase.SortDialog );
		}
	}

	// ------------------------

	/**
	 * 選択変更 ボタン
	 */
	private void SelectChangePilotBeganProc(MenuSpriteBase sprite) {
		SelectChangePilotBegan();
	}
	private bool SelectChangePilotBegan() {
		if( GetPhase() != (int)Phase.Update ) {
			return false;
		}
		// The pilot button arms only in trail mode, where it is the inactive one.
		if( !m_IsPilotSelect ) {
			m_ChangeButtonPilot = true;
			SetSelectChangePilot( true );
			return true;
		}
		return false;
	}
	private void SelectChangePilotEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state) {

		// The pilot icon shares this release handler; only its collision restores the icon scale.
		string name = sprite.GetCollisionName();
		if( name == "unit_pilot" ) {
			m_SelectUnitMain.IconTouchEndedCall( true );
		}

		SelectChangePilotEnded( state );
	}

	private bool SelectChangePilotEnded(TouchScreen.TouchState state) {

		// A release outside Update, or at the end of a long swipe, does nothing except un-press
		// the button in trail mode.
		if( GetPhase() != (int)Phase.Update || CheckHorizontalScroll() ) {
			if( !m_IsPilotSelect && CheckHorizontalScroll() ) {
				SetSelectChangePilot( false );
			}
			return false;
		}

		// An armed Ended release in trail mode starts ListOut and swaps both button looks. Any
		// other release un-presses the button.
		if( state == TouchScreen.TouchState.Ended && m_ChangeButtonPilot ) {
			if( !m_IsPilotSelect ) {
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);

				SetPhase( (int)Phase.ListOut );
				SetSelectChangePilot( true );
				SetSelectChangeTrail( false );
				m_ChangeButtonPilot = false;

				return true;
			}
		}
		else {
			if( !m_IsPilotSelect ) {
				SetSelectChangePilot( false );
			}
		}
		// The arm flag is cleared on every path that reaches here.
		m_ChangeButtonPilot = false;
		return false;
	}

	/**
	 * 選択変更 ボタン
	 */
	private void SelectChangeTrailBeganProc(MenuSpriteBase sprite) {
		SelectChangeTrailBegan();
	}
	private bool SelectChangeTrailBegan() {
		if( GetPhase() != (int)Phase.Update ) {
			return false;
		}
		// Mirror of the pilot button: arms only in pilot mode.
		if( m_IsPilotSelect ) {
			m_ChangeButtonTrail = true;
			SetSelectChangeTrail( true );
			return true;
		}
		return false;
	}
	private void SelectChangeTrailEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state) {

		string name = sprite.GetCollisionName();
		if( name == "unit_trailkrieger" ) {
			m_SelectUnitMain.IconTouchEndedCall(false);
		}

		SelectChangeTrailEnded( state );
	}
	private bool SelectChangeTrailEnded(TouchScreen.TouchState state) {
		if( GetPhase() != (int)Phase.Update || CheckHorizontalScroll() ) {
			if( m_IsPilotSelect && CheckHorizontalScroll() ) {
				SetSelectChangeTrail( false );
			}
			return false;
		}
		
		// An armed Ended release in pilot mode starts ListOut. Any other release un-presses the
		// trail button.
		if( state == TouchScreen.TouchState.Ended && m_ChangeButtonTrail) {
			if( m_IsPilotSelect ) {
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				
				SetPhase( (int)Phase.ListOut );
				SetSelectChangeTrail( true );
				SetSelectChangePilot( false );
				m_ChangeButtonTrail = false;
				
				return true;
			}
		}
		else {
			if( m_IsPilotSelect ) {
				SetSelectChangeTrail( false );
			}
		}
		m_ChangeButtonTrail = false;
		return false;
	}

	/**
	 * クリアボタン
	 */
	private void UnitClearBeganProc(MenuSpriteBase sprite) {
		if( GetPhase() != (int)Phase.Update ) {
			return;
		}
		// Press frames 10 to 13; the release plays 13 to 19.
		m_UnitClearBtn.Play( 10, 13, false );
	}
	
	private void UnitClearEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state) {
		if( GetPhase() != (int)Phase.Update ) {
			return;
		}
		m_UnitClearBtn.Play( 13, 19, false );
		// Only an Ended release opens the clear dialog.
		if( state == TouchScreen.TouchState.Ended ) {
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);

			SetPhase( (int)Phase.UnitClearDialog );
		}
	}
	/**
	 * 選択変更ボタンのアニメ設定
	 */
	private void SetSelectChangePilot( bool active ) {
		SetSelectChangeBtnAnim( true, active );
	}
	/**
	 * 選択変更ボタンのアニメ設定
	 */
	private void SetSelectChangeTrail( bool active ) {
		SetSelectChangeBtnAnim( false, active );
	}

	/**
	 * 選択変更ボタンのアニメ設定
	 */
	private void SetSelectChangeBtnAnim( bool is_pilot, bool active ) {
		// Picks frames from the old and new state. Becoming active plays 10 to 13, losing active
		// plays 13 to 19, staying inactive plays 0 to 9, and staying active plays nothing.
		MenuSprite btn;
		bool old;
		if( is_pilot ) {
			btn = m_SelectChangePilot;
			old = m_ChangeButtonPilotActive;
			m_ChangeButtonPilotActive = active;
		}
		else {
			btn = m_SelectChangeTrail;
			old = m_ChangeButtonTrailActive;
			m_ChangeButtonTrailActive = active;
		}
		if( active ) {
			if( !old ) {
				btn.Play( 10, 13, false );
			}
		}
		else {
			if( old ) {
				btn.Play( 13, 19, false );
			}
			else {
				btn.Play( 0, 9, false );
			}
		}
	}
	
	/**
	 * ステートアウト
	 */
	public override void StateOut() {
		// An outside request to leave goes through the same leader check. m_NextState is not set
		// here.
		SetPhase( (int)Phase.OutDialog );
	}

	/**
	 * 破棄処理
	 */
	public override void Destroy() {
		// Saves the visible list's sort and view mode, destroys the roots and owned helpers, and
		// hides the parent's return object.
		GameData.SetLastSort( m_IsPilotSelect ? m_MenuListPilot.GetLastSort() : m_MenuListTrailKrieger.GetLastSort() );
		GameData.SetLastIsIconList( m_IsPilotSelect ? m_MenuListPilot.GetIsIconList() : m_MenuListTrailKrieger.GetIsIconList() );

		UnityEngine.Object.Destroy( m_ObjRoot );
		m_ObjRoot = null;
		UnityEngine.Object.Destroy( m_SelectUnitRoot );
		m_SelectUnitRoot = null;
		if( m_MenuListPilot != null ) {
			m_MenuListPilot.Destroy();
		}
		if( m_MenuListTrailKrieger != null ) {
			m_MenuListTrailKrieger.Destroy();
		}
		if( m_SortDialog != null ) {
			m_SortDialog.Destroy();
		}
		if( m_MenuListBtn != null ) {
			m_MenuListBtn.Destroy();
		}
		m_ParentScene.SetReturnObjRenderEnable( false );
		m_ParentScene.SetReturnObjPos( false );
	}

	/**
	 * 現在のソート条件取得
	 */
	private void UpdateNowSort( bool is_pilot ) {
		// Both branches overwrite the GET default. Points the sort dialog and the sort label at
		// the list just made visible.
		GameDefine.SORT_RULE edit_sort_rule = GameDefine.SORT_RULE.GET;
		SortDialog.SORT_VIEW edit_sort_view = SortDialog.SORT_VIEW.UNIT_TRAIL;
		if( is_pilot ) {
			edit_sort_rule = m_MenuListPilot.GetLastSort();
			edit_sort_view = SortDialog.SORT_VIEW.UNIT_PILOT;
		}
		else {
			edit_sort_rule = m_MenuListTrailKrieger.GetLastSort();
			edit_sort_view = SortDialog.SORT_VIEW.UNIT_TRAIL;
		}
		m_SortDialog.ResetSortWindow( edit_sort_view, edit_sort_rule );
		m_MenuListBtn.SetSortText( m_SortDialog.GetSortText( edit_sort_rule ) );
	}

	/**
	 * OnGUI（デバッグ用）
	 */
	public override void OnGUI() {
	}

	/**
	 * 戻るボタン
	 */
	public override void ProcReturnBtn() {	// 前のステートへ戻る
		// Back is ignored during a slot drag or outside Update. Otherwise it leads to OutDialog
		// with Unit_Party as the next state.
		if( m_IsTouchUnitFrameMove || GetPhase() != (int)Phase.Update ) {
			return;
		}
		SetPhase( (int)Phase.OutDialog );
		m_NextState = MenuSceneMain.MenuState.Unit_Party;
	}

}
