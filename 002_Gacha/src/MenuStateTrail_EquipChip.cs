/*
 * A menu state lets the player attach chips to a user trail record (T_user_has_robot), driven by a
 * phase machine in Update. Init skips base selection when the "selectID" parameter resolves to a
 * record. Each interactive phase builds a PhaseBase object, updates it until IsFinish, destroys it
 * and switches to m_NextPhase; Out waits m_OutSec, then End requests m_NextState. TrailSlot holds
 * the slot array being edited: chosen material chip ids in selectUserId are merged into unequipped
 * slots as TEMP and later promoted to EQUIPED. EquipChipDialogBase builds sprite dialogs whose
 * result is read from the select field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// トレイルクリーガーに対するチップ装着ステート
/// </summary>
internal partial class MenuStateTrail_EquipChip : MenuStateBase
{
	// チップ素材最大個数
	private const int m_SozaiChipMax = 10;

	//--------------------------------
	// ローカル変数
	//--------------------------------
	private GameObject						m_Root;
	/// <summary>
	/// State requested from the main scene at End; it stays None unless a leave path sets it, and
	/// then no change request is made.
	/// </summary>
	private MenuSceneMain.MenuState			m_NextState;
	/// <summary>
	/// Target of the next phase switch: cleared when a phase starts, set to the previous phase
	/// value on back, and applied when the current phase object reports finished.
	/// </summary>
	private Phase							m_NextPhase;
	/// <summary>
	/// The active phase object, null between its Destroy and the next phase's Init; dialogs call
	/// SetBlackOut on it, so they need it set while open.
	/// </summary>
	private PhaseBase						m_PhaseObj;
	private int								m_SozaiSelectId;	// 素材選択ID(チップ拡張用)
	
	private T_user_has_robot				m_BaseRoboData = new T_user_has_robot();	// システムが編集している装着スロットデータ

	private TrailSlot						m_TrailSlot = new TrailSlot();	// システムが編集しているチップデータクラス
	private int								m_UseMoney;
	/// <summary>
	/// Set false in Init and on entering base selection; when true on backing out of the main
	/// screen, the slot data is rebuilt from the base record.
	/// </summary>
	private bool							m_IsLimitChipChange;	// 制限枚数外のチップ付替え用
	
	private ShortHelp						m_Help;
	/// <summary>
	/// True only when Init resolved "selectID" to a record; then back from the main screen returns
	/// to the trail box list instead of stepping back to base selection.
	/// </summary>
	private bool							m_PrevIsStatus;

	/// <summary>
	/// Seconds the Out phase waits before End; StateOut writes StateChangeSec into it.
	/// </summary>
	private float							m_OutSec;

	//--------------------------------
	// publicメソッド
	//--------------------------------

	/// <summary>コンストラクタ</summary>
	public MenuStateTrail_EquipChip(MenuSceneMain parent) : base(parent){}

	/// <summary>初期化</summary>
	public override void Init()
	{
		// グローバル初期化
		m_OutSec = 0.0f;
		// ローカル初期化
		m_SozaiSelectId		= 0;
		m_IsLimitChipChange = false;

		m_ParentScene.SetReturnObjRenderEnable(true);

		// ルートゲームオブジェクトの作成
		m_Root = new GameObject("State_RoboChipSet");

		// Created under m_Root, so it is destroyed with the root; it stays hidden until a phase
		// shows it.
		m_Help = ShortHelp.Create(m_Root);
		m_Help.SetYPos(312.0f);
		m_Help.SetVisible(false);
		
		// ステータス確認のままの時は、前のデータを引き継いで、ベース選択画面をスキップする場合に利用
		m_PrevIsStatus = false;

		bool temp_select_trail = false;
		// A record id handed over by the previous state lets the screen open straight on the main
		// chip phase.
		if (m_ParentScene.ContainsTakeStateParam("selectID") == true)
		{
			string _str_select_id = m_ParentScene.GetTakeStateParam("selectID");

			// 引数で渡されたユーザトレイルデータ
			m_BaseRoboData = UserHasTrailKriegerManager.Get(_str_select_id);
			// When the lookup returns null the state falls back to the In phase, which moves on to
			// base selection.
			if(m_BaseRoboData != null)
			{
				m_PrevIsStatus = true;
				// The slot field starts with userTrailId -1, so this first Init builds the slot
				// array from the record.
				m_TrailSlot.Init(m_BaseRoboData);
				temp_select_trail = true;
			}
		}
		// ベースを選択している時は、メイン画面からスタート
		if (temp_select_trail == true){ SetPhase((int)Phase.ChipSetMain); }
		else { SetPhase((int)Phase.In); }

		m_NextState = MenuSceneMain.MenuState.None;
		TextBlinkTimer.Init();
		
		// Slides the root's list items in from the left.
		ListItemIn(m_Root,1,MenuStateBase.DIR.LEFT);
		m_ParentScene.MenuFadeIn();
	}

	/// <summary>戻るボタン押下時の制御</summary>
	public override void ProcReturnBtn()
	{
		int phase = GetPhase();
		switch( (Phase)phase )
		{
		// Backing out of base selection leaves the state for the Unit menu.
		case Phase.SelectBaseRobo:
			SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
			StateOut();
			m_NextState = MenuSceneMain.MenuState.Unit;
			break;

		case Phase.ChipSetMain:
		case Phase.SelectSozaiChip:
			// Uses GetPhase again, so only the main chip screen reached from status takes this
			// leave path; StateOut runs last, so Out waits StateChangeSec and the 0.15 only sets
			// the fade length.
			if (GetPhase() == (int)Phase.ChipSetMain && m_PrevIsStatus == true)
			{
				// フェードアウト(ベースがステータス確認から利用されてきた場合は、クリーガーリストに戻る)
				m_ParentScene.SetGiveStateParam("returnID", m_BaseRoboData.user_trail_id);
				m_NextState = MenuSceneMain.MenuState.Trail_Box;
				m_OutSec = 0.15f;
				m_ParentScene.MenuFadeOut(m_OutSec);
				SetPhase((int)Phase.Out);
				StateOut();
			}
			else
			{				
				SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
				
				// 制限枚数外のチップで菅理画面の時は初期化してから抜ける
	 			if(phase == (int)Phase.ChipSetMain && m_IsLimitChipChange == true)
	 			{
					// same_init true forces a rebuild even though the record id is unchanged,
					// undoing slots overwritten by the over-limit swap.
					m_TrailSlot.Init(m_BaseRoboData,true); // 制限付け替えで上書きした全てのチップを元に戻す
	 			}

				// Steps back by one Phase value, e.g. SelectSozaiChip to ChipSetMain, so the back
				// path relies on the enum declaring these phases in screen order.
				m_NextPhase = (Phase)(phase - 1);
				// The phase object animates out during ReturnPhase, and Update switches to
				// m_NextPhase once it finishes.
				m_PhaseObj.PhaseOut();
				SetPhase((int)Phase.ReturnPhase);
			}
			break;
		}		
	}

	/// <summary>毎フレームの更新処理</summary>
	public override void Update()
	{
		TextBlinkTimer.UpdateTimer();
		
		switch( (Phase)GetPhase() )
		{
		// In holds no work; it moves on to base selection on the first frame.
		case Phase.In:
			SetPhase((int)Phase.SelectBaseRobo);
			break;
		case Phase.SelectBaseRobo:
		case Phase.ChipSetMain:
		case Phase.SelectSozaiChip:
			// 初回フェーズ開始時の初期化
			if( IsInitPhase() == true)
			{
				// Each interactive phase sets the title, builds its phase object and sets the help
				// text before the object's Init.
				switch((Phase)GetPhase())
				{
				case Phase.SelectBaseRobo:
					SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.TRAIL_EQUIP_CHIP);
					m_PhaseObj = new Phase_SelectBaseRobo();
					m_Help.SetVisible(true);
					// Returning to base selection drops the over-limit flag so a later back does
					// not rebuild slot data.
					m_IsLimitChipChange = false;
					
					// チップ付け替え画面に戻ってきた時のヘルプの復帰
					m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_011"));
					break;

				case Phase.ChipSetMain:
					SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.TRAIL_EQUIP_CHIP);
					m_PhaseObj = new Phase_EquipChipMain();
					m_Help.SetVisible(false);
					break;
				case Phase.SelectSozaiChip:
					SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.TRAIL_EQUIP_CHIP_SELECT_SOZAI);
					m_PhaseObj = new Phase_SelectSozaiChip();
					m_Help.SetVisible(true);
					m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_012"));
					break;
				}
				
				// Init gets this state so the phase object can read and edit the shared slot data
				// and dialogs.
				m_PhaseObj.Init(this);
				m_NextPhase = Phase.None;

				TextBlinkTimer.Init();
			}
			// フェーズ中の更新処理
			else
			{
				m_PhaseObj.Update();

				// On finish the object is destroyed before SetPhase, so the next IsInitPhase frame
				// builds a fresh object.
				if(m_PhaseObj.IsFinish() == true)
				{
					// フェーズ終了で、次フェーズ準備
					m_PhaseObj.Destroy();
					m_PhaseObj = null;
					SetPhase((int)m_NextPhase);
					m_NextPhase = Phase.None;
				}
			}
			break;

		case Phase.ReturnPhase:
			// Only the outgoing phase object is updated here; no new object is built until it
			// finishes.
			m_PhaseObj.Update();
			
			if(m_PhaseObj.IsFinish() == true)
			{
				m_PhaseObj.Destroy();
				m_PhaseObj = null;
				SetPhase((int)m_NextPhase);
				m_NextPhase = Phase.None;
			}
			break;
		case Phase.Out:
			// GetPhaseSec counts from the SetPhase(Out) call, so End comes m_OutSec seconds after
			// leaving.
			if(GetPhaseSec() > m_OutSec) 
			{
				SetPhase((int)Phase.End);
			}
			break;
			
		case Phase.End:
			// メインシーンに状態変更が要求されているかチェック
			if (m_NextState != MenuSceneMain.MenuState.None ) { this.ReqChangeState(m_NextState); }
			// フェード終了状態で本ステートを終了
			this.SetFinishState(true);
			// Fin has no case in Update, so after finishing only the blink timer keeps running.
			SetPhase((int)Phase.Fin);
			break;
		}
	}

	/// <summary>ステート終了時の処理</summary>
	public override void StateOut()
	{
		// Shared by both leave paths in ProcReturnBtn; it hides help, slides items out and enters
		// Out.
		m_OutSec = StateChangeSec;
		m_Help.SetVisible(false);
		ListItemOut(m_Root,1,MenuStateBase.DIR.LEFT);
		
		SetPhase((int)Phase.Out);
	}
	
	/// <summary>破棄処理</summary>
	public override void Destroy()
	{		
		if (m_PhaseObj != null)
		{
			m_PhaseObj.Destroy();
			m_PhaseObj = null;
		}	
		UnityEngine.Object.Destroy(m_Root);
		m_Root = null;
	}

	// ボタン、サークルメニュー操作の有効化/無効化、スクロール停止/動作
	public void SetButtonEnable(bool flg)
	{
		// Disabling input also pauses the help text scroll, and enabling resumes it.
		CircleMenu.Instance.SetEnable( flg );
		m_ParentScene.SetButtonEnable(flg);
		m_Help.SetScrollPause(!flg);
	}

	/// <summary>
	/// 素材チップデータ初期化
	/// </summary>
	public void ClearSozaiChipData()
	{
		// The over-limit chip is restored first, before non-equipped slots are cleared and every
		// selection is zeroed.
		ResetLimitChangeChip();
		m_TrailSlot.ClearSelectData();
		int length = m_TrailSlot.selectUserId.Length;
		for (int i = 0; i < length; ++i)
		{
			m_TrailSlot.selectUserId[i] = 0;
		}
		m_UseMoney = 0;
	}

	/// <summary>
	/// 制限外チップの値を戻す
	/// </summary>
	public void ResetLimitChangeChip()
	{
		// A non-NONE limit_temp means a slot was overwritten by an over-limit swap; the saved copy
		// is written back at limit_idx.
		if (m_TrailSlot.limit_temp.slotState != SLOT_STATE.NONE)
		{
			m_TrailSlot.data[m_TrailSlot.limit_idx] = m_TrailSlot.limit_temp;
			ClearLimitChangeChip();
		}
	}

	/// <summary>
	/// 制限外チップの初期化
	/// </summary>
	public void ClearLimitChangeChip()
	{
		m_TrailSlot.limit_temp.slotState	= SLOT_STATE.NONE;
		m_TrailSlot.limit_temp.userChipId	= 0;
		m_TrailSlot.limit_temp.attachChipId	= 0;
	}

	/// <summary>チップ装着スロット</summary>
	public class TrailSlot
	{
		/// <summary>
		/// Holds six entries; only the first slotLimit are used by the counting, merging and equip
		/// loops.
		/// </summary>
		public SlotData[] data;			// スロットデータ
		public int userTrailId = -1;		// 対象トレイルの固有ID

		/// <summary>
		/// One entry per free slot picked in Init: entries of custom_tip_id equal to 0 or -1. E.g.
		/// ["12","0","-1"] gives length 2, since slots past Count are NONE but not counted. 0 marks
		/// an empty selection.
		/// </summary>
		public int[] selectUserId;	// ユーザーチップ固有ID

		public int selectLimitChangeUserId;		// セットアップ画面の制限枚数外にあるチップと付替えるユーザーチップ固有ID		

		/// <summary>
		/// Parsed from custom_tip_slot; the loops index data up to this value, so it must not
		/// exceed slotMax.
		/// </summary>
		public int slotLimit;		// スロットレベルが示す対象クリーガーの最大装着数
		public int slotMax;			// 内包配列数の最大値

		public int selectIdx;		// 各処理で利用するための選択インデックス

		public SlotData limit_temp; // 制限外の装着済み
		public int limit_idx; // 制限外チップの制限内の場所を記憶しておく

		public void Init(T_user_has_robot user_trail_data,bool same_init = false,bool limit_change = false)
		{
			// 性能のリフレッシュが必要な場合は、ベースとして利用するクリーガーが変更された場合のみ
			if( int.Parse(user_trail_data.user_trail_id) == userTrailId && same_init == false) { return;}
			
			// クリーガー情報のバックアップ
			userTrailId = int.Parse(user_trail_data.user_trail_id);

			// データ初期化
			int length = 0;
			slotLimit = int.Parse(user_trail_data.custom_tip_slot);
			slotMax = 6;
			// Building a new array discards every TEMP state and selection from before.
			data = new SlotData[slotMax];
			for (int i = 0; i < slotMax; ++i )
			{
				//対象クリーガーのスロット数限界確認
				if (i >= user_trail_data.custom_tip_id.Count)
				{
					// 未装着フラグで初期化
					data[i] = new SlotData(0,0,SLOT_STATE.NONE);
					continue;
				}

				// Any id other than -1 and 0 counts as an equipped chip; with no user chip id
				// known, userChipId is 0.
				if (int.Parse(user_trail_data.custom_tip_id[i]) != -1
					&& int.Parse(user_trail_data.custom_tip_id[i]) != 0)
				{
					// 装着済みの場合は、IDを入力
					data[i] = new SlotData(int.Parse(user_trail_data.custom_tip_id[i]), 0, SLOT_STATE.EQUIPED);
				}
				else
				{
					// 未装着フラグで初期化
					data[i] = new SlotData(0,0,SLOT_STATE.NONE);
					// Counts free slots only among entries present in custom_tip_id.
					++length;
				}
			}

			// The over-limit swap selects a single chip, so the selection array gets one entry
			// whatever the free count.
			if (limit_change == true) { length = 1; }
			selectUserId		= new int[length];
			Debug.Log("slot space" + length);
			for (int i = 0; i < length; ++i)
			{
				selectUserId[i] = 0;
			}

			// limit_idx -1 with state NONE marks that no over-limit swap is pending.
			limit_temp = new SlotData (0,0,SLOT_STATE.NONE);
			limit_idx = -1;
		}

		public int GetEquipNum()
		{
			int equipNum = 0;
			// Only slots inside slotLimit are counted.
			for (int i = 0; i < slotLimit; ++i)
			{
				if( data[i].slotState == SLOT_STATE.EQUIPED ) { ++equipNum; }
			}
			return equipNum;
		}

		public int GetTempEquipChipNum(int chip_id)
		{
			int tempEquipNum = 0;
			// Scans all six slots, not only slotLimit, and compares the chip type id, so two owned
			// copies of one chip count as 2.
			foreach(var item in data)
			{
				if(item.slotState == SLOT_STATE.TEMP || item.slotState == SLOT_STATE.TEMP_LIMIT)
				{
					if(item.attachChipId == chip_id) { ++tempEquipNum; }
				}
			}
			return tempEquipNum;
		}

		public int GetSelectNum()
		{
			int length = selectUserId.Length;
			int selectNum = 0;
			for (int i = 0; i < length; ++i)
			{
				// Counts non-zero entries, so gaps in the selection are skipped.
				if (selectUserId[i] != 0) { ++selectNum; }
			}
			return selectNum;
		}

		public int GetSelectIdx(int user_chip_id)
		{
			int length = selectUserId.Length;
			for (int i = 0; i < length; ++i)
			{
				// Passing 0 returns the first empty index; -1 means the id is not selected.
				if(selectUserId[i] == user_chip_id) { return i; }
			}
			return -1;
		}

		/// <summary>
		/// 選択されているデータが空の先頭番号を取得
		/// </summary>
		/// <returns>The select index minimum.</returns>
		public int GetSelectIdxMin()
		{
			int select_idx_min = -1;

			// 素材チップの登録順により、空のイメージが逆順になるので後方から
			int length = selectUserId.Length;
			// Walking backward and overwriting leaves the lowest empty index: [5,0,0] gives 1;
			// with no zero, -1.
			for (int i = length - 1; i >= 0; --i)
			{
				if(selectUserId[i] == 0) { select_idx_min = i; }
			}

			return select_idx_min;
		}
	
		/// <summary>
		/// スロットデータで未装着のデータの先頭番号を取得
		/// </summary>
		/// <returns>The select index minimum.</returns>
		public int GetUnequipDataIdxMin(int under = 0)
		{
			int equip_chip_idx_min = -1;

			int slot_num = slotLimit;
			int counter = 0;
			// Returns the index of the under-th slot that is not EQUIPED. E.g. [EQUIPED, NONE,
			// TEMP, NONE] with under 1 gives 2; -1 if there are not that many.
			for (int i = 0; i < slot_num; ++i)
			{
				if (data[i].slotState != SLOT_STATE.EQUIPED)
				{
					if (counter == under)
					{
						equip_chip_idx_min = i;
						break;
					}
					++counter;
				}
			}
			return equip_chip_idx_min;
		}

		/// <summary>
		/// 素材チップからスロットへ一時データ置き換えているチップがあったら装着処理を行う
		/// </summary>
		public void EquipChip()
		{
			// 残りの最大スロット数分ループ
			int slot_num = slotLimit;
			// Promotes both TEMP and TEMP_LIMIT slots inside slotLimit; slots past it stay
			// unchanged.
			for (int i = 0; i < slot_num; ++i)
			{
				// 新規装着対象が素材チップで一時登録されていたら、装着状態に変更
				if (data[i].slotState == SLOT_STATE.TEMP || data[i].slotState == SLOT_STATE.TEMP_LIMIT)
				{
					// data holds structs, so the write must go through the array element; a copy
					// in a local would leave the slot unchanged.
					data[i].slotState = SLOT_STATE.EQUIPED;
				}
			}
		}

		/// <summary>
		/// 素材チップ選択情報をデータスロットへ反映
		/// </summary>
		public void ReflectionSelectData()
		{
			//スロットの未装着スロットにマージする
			int length = selectUserId.Length;
			for (int i = 0; i < length; ++i)
			{
				// Selection i goes into the i-th non-equipped slot; TEMP slots count as
				// non-equipped, so repeating the merge overwrites the same slots instead of using
				// new ones.
				int idx = GetUnequipDataIdxMin(i);
				T_user_has_custom_tip temp_chip = UserHasChipManager.Get(selectUserId[i]);
				if (idx != -1 && temp_chip!= null)
				{
					// attachChipId takes the chip type id and userChipId the owned chip id, both
					// parsed from the record strings.
					data[idx].attachChipId	= int.Parse(temp_chip.custom_tip_id);
					data[idx].userChipId	= int.Parse(temp_chip.user_has_custom_tip_id);
					data[idx].slotState		= SLOT_STATE.TEMP;
				}
				else if (idx != -1)
				{
					// An empty selection (0) or an id the manager does not find resets its slot to
					// empty.
					data[idx].attachChipId	= 0;
					data[idx].userChipId	= 0;
					data[idx].slotState		= SLOT_STATE.NONE;
				}
			}
		}

		/// <summary>
		/// スロット内の未装着データのクリア
		/// </summary>
		public void ClearSelectData()
		{
			int slot_num = slotLimit;
			for (int i = 0; i < slot_num; ++i)
			{
				// Clears attachChipId and state of TEMP, TEMP_LIMIT and NONE slots; equipped ones
				// are kept.
				if (data[i].slotState != SLOT_STATE.EQUIPED)
				{
					data[i].attachChipId	= 0;
					data[i].slotState		= SLOT_STATE.NONE;
				}
			}
		}
	}

	/// <summary>スロット1つ分のデータ</summary>
	public struct SlotData
	{
		/// <summary>
		/// Chip type id, used for TEMP counts; 0 in empty slots.
		/// </summary>
		public int attachChipId;		// 装着チップID
		public int userChipId;			// ユーザーチップ固有ID
		public SLOT_STATE slotState;	// スロット状態

		public SlotData(int chip_id, int user_chip_id, SLOT_STATE state)
		{
			attachChipId	= chip_id;
			userChipId		= user_chip_id;
			slotState		= state;
		}
	}

	//--------------------------------
	// チップダイアログ基底クラス
	//--------------------------------
	public class EquipChipDialogBase
	{
		public MenuSprite dialog;                               // 背景
		public MenuSprite decide;                               // 右ボタン画像
		public MenuSprite cancel;								// 左ボタン画像
		/// <summary>
		/// Reset to NONE by Create and set by the button callbacks; callers poll it each frame.
		/// </summary>
		public EquipChipDialogBase.SELECT select;               // 選択メニュー結果
		/// <summary>
		/// True from construction until Close.
		/// </summary>
		public bool active;                                     // 状態
		
		protected MenuStateTrail_EquipChip	m_Parent;	// 親レファレンス
		
		// サイズの列挙型
		public enum SIZE
		{
			S,
			M,
			M2,
			L,
		}
		/// ボタンタイプの列挙型
		public enum TYPE
		{
			YES_NO,
			OK_ONLY,
			TOUCH_ONLY,
			NOT_TOUCH,
		}
		// 選択メニューの列挙型
		public enum SELECT
		{
			NONE,
			DECIDE,
			CANCEL,
			COMBINE,
			SELL,
			ETC,
			DEVELOP,
			EQUIPCHIP,
			NONSELECT = NONE,	// the equip phases' name for NONE
		}

		/// <summary>コンストラクタ</summary>
		public EquipChipDialogBase( MenuStateTrail_EquipChip parent )
		{
			m_Parent = parent;
			active = true;
		}
		
		// ダイアログ生成
		public GameObject Create(GameObject root, EquipChipDialogBase.SIZE size = EquipChipDialogBase.SIZE.S, EquipChipDialogBase.TYPE type = EquipChipDialogBase.TYPE.YES_NO,int layer = -1)
		{
			// 採用ボタンのオフセット設定
			float ofs_y = 0.0f;

			// ダイアログベース生成
			dialog = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			// ofs_y is the button row height below the center for each size; L keeps 0.
			switch (size)
			{
			case EquipChipDialogBase.SIZE.S:
				ofs_y = -65f;
				dialog.ChangeAnime("ssa/Dialog/assets/dialog_win_S_ssa");
				break;
			case EquipChipDialogBase.SIZE.M:
				ofs_y = -140f;
				dialog.ChangeAnime("ssa/Dialog/assets/dialog_win_M_ssa");
				break;
			case EquipChipDialogBase.SIZE.M2:
				ofs_y = -185f;
				dialog.ChangeAnime("ssa/Dialog/assets/dialog_win_M2_ssa");
				break;
			case EquipChipDialogBase.SIZE.L:
				dialog.ChangeAnime ("ssa/Dialog/assets/dialog_win_L_ssa");
				break;
			}
			dialog.gameObject.transform.parent = root.transform;
			// z -800 puts the dialog in front of the menu items.
			dialog.gameObject.transform.localPosition = new Vector3(0f, 0f, -800f);

			switch(type)
			{
			// OKボタン配置無し
			case TYPE.NOT_TOUCH:
				break;

			// タッチ当たり判定のみ
			case TYPE.TOUCH_ONLY:
				// The full-screen rect named "SelectTouch" is the one IsTouch reads and Destroy
				// removes.
				TouchCollisionManager.Instance.CreateCollisionRect(dialog.gameObject, "SelectTouch", new Vector2(0.0f,0.0f),new Vector2(639f,1136f));
				break;

			default:
				// 決定ボタン作成
				decide = null;
				decide = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				decide.gameObject.transform.parent = dialog.gameObject.transform;
				switch(type)
				{
				case TYPE.YES_NO:
					decide.ChangeAnime("ssa/Dialog/assets/cmn_button_yes_ssa");
					// The yes button sits left of center, -100 on the small window and -120 on
					// others; cancel mirrors it on the right.
					decide.gameObject.transform.localPosition = new Vector3( size	== SIZE.S ? -100 : -120, ofs_y, -1f);		// 決定
					break;
				case TYPE.OK_ONLY:
					decide.ChangeAnime("ssa/Dialog/assets/cmn_button_ok_ssa");
					decide.gameObject.transform.localPosition = new Vector3(0, ofs_y, -1f);	// 決定
					break;
				}
				decide.gameObject.transform.localScale = new Vector3(0.8f,0.8f,1f);
				decide.CreateCollision("SelectDecide", new Vector2(0.0f,0.0f));
				decide.m_TouchBeganProc		= ItemTouchBeganProc;
				decide.m_TouchEndedProc		= DecideTouchEndedProc;
				// Plays frames 0 to 9 once as the idle look; touches use 10 to 19.
				decide.Play(0, 9, false);	// 描画開始
				
				// キャンセルボタン作成
				cancel = null;
				// Only YES_NO gets a cancel button, so OK_ONLY dialogs can only produce DECIDE.
				if (type == TYPE.YES_NO)
				{
					cancel = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					cancel.ChangeAnime("ssa/Dialog/assets/cmn_button_no_ssa");
					cancel.gameObject.transform.parent = dialog.gameObject.transform;
					cancel.gameObject.transform.localPosition = new Vector3( size == SIZE.S ? 100 : 120, ofs_y, -1f);	// キャンセル
					cancel.gameObject.transform.localScale = new Vector3(0.8f,0.8f,1f);
					cancel.CreateCollision("SelectCancel", new Vector2(0.0f,0.0f));
					cancel.m_TouchBeganProc		= ItemTouchBeganProc;
					cancel.m_TouchEndedProc		= CancelTouchEndedProc;
					cancel.Play(0, 9, false);	// 描画開始
				}
				break;
			}
			
			// 自身へのレイヤー設定
			if( layer != -1 )
			{
				dialog.SetLayer( layer );
				if( decide != null )
					decide.SetLayer( layer );
				if( cancel != null )
					cancel.SetLayer( layer );
			}
			
			// 結果リセット
			select = EquipChipDialogBase.SELECT.NONE;
			
			return dialog.gameObject;
		}

		/// <summary>ダイアログの座標変更</summary>
		/// <param name="pos">Position.</param>
		public void SetPos(Vector2 pos)
		{
			dialog.gameObject.transform.localPosition = new UnityEngine.Vector3( pos.x , pos.y, dialog.gameObject.transform.localPosition.z);
		}

		// ダイアログ生成後の表示開始
		public void Open(bool use_top_layer = true)
		{
			// Moves the whole dialog tree to the "Top" layer unless the caller already set layers.
			if (use_top_layer == true) { MenuSceneBase.SetLayer(this.dialog.gameObject, LayerMask.NameToLayer("Top"), true); }
			m_Parent.m_Help.SetScrollPause(true);

			// Starts at zero scale and grows to full size over 0.2 seconds.
			this.dialog.gameObject.transform.localScale = new UnityEngine.Vector3(0,0,1);
			
			// Pauses the help scroll and dims the phase while the dialog is up; Close undoes both.
			m_Parent.m_PhaseObj.SetBlackOut(true);
			iTween.ScaleTo (this.dialog.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "easeType", "easeOutCubic", "time", 0.2f));
		}
		
		public void Close()
		{
			// Close only shrinks the dialog; Destroy must still be called to remove collisions and
			// the object.
			active = false;
			m_Parent.m_Help.SetScrollPause(false);
			m_Parent.m_PhaseObj.SetBlackOut(false);
			iTween.ScaleTo (dialog.gameObject, iTween.Hash("x", 0.0f, "y", 0.0f, "easeType", "easeInCubic", "time", 0.2f));
		}
		
		// ダイアログのタッチ判定取得
		public bool IsTouch()
		{
			// タッチで消す
			if( TouchCollisionManager.Instance.GetCollisionState("SelectTouch") == TouchScreen.TouchState.Ended )
			{
				// True only while the "SelectTouch" rect reports Ended, which needs a TOUCH_ONLY
				// dialog.
				return true;
			}
			return false;
		}

		public virtual void Destroy()
		{
			// Collisions are removed before the object is destroyed; the touch rect only if it
			// exists.
			if (decide != null) { decide.RemoveCollision(); }
			if (cancel != null) { cancel.RemoveCollision(); }
	
			TouchCollisionManager tcMan = TouchCollisionManager.Instance;			
			if( tcMan != null && tcMan.IsExistCollision("SelectTouch") == true ){
				tcMan.Remove("SelectTouch");
			}

			dialog.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(dialog.gameObject);
		}

		// アイテムメイン操作のタッチ座標ベース座標変更
		protected void ItemTouchBeganProc(MenuSpriteBase sprite)
		{
			// Frames 10 to 13 show the pressed button.
			MenuSprite ss = (MenuSprite)sprite;
			ss.Play(10,13);
		}
		
		protected void DecideTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			MenuSprite ss = (MenuSprite)sprite;
			// The release frames play for any end state, but only Ended sets a result, so a touch
			// ending in any other state just animates.
			ss.Play(13,19);
			
			// 決定
			if( state == TouchScreen.TouchState.Ended )
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				// The same result stays until the next Create, so callers should act on it once.
				select = SELECT.DECIDE;
			}
		}
		
		protected void CancelTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			MenuSprite ss = (MenuSprite)sprite;
			ss.Play(13,19);

			// キャンセル
			if( state == TouchScreen.TouchState.Ended )
			{
				SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
				select = SELECT.CANCEL;
			}
		}

		protected MenuSprite AddSprite(GameObject root, string ssa, Vector3 ofs,bool play_at_start=false)
		{
			// Builds a sprite under root at a local offset; ChangeAnime gets 1 as its second
			// argument.
			GameObject g							= MenuSceneBase.InstantiateMenuSsSprite();
			g.transform.parent                      = root.transform;
			g.transform.localPosition               = ofs;
			MenuSprite ss                           = g.GetComponent<MenuSprite>();
			ss.SetPlayAtStart(play_at_start);
			ss.ChangeAnime(ssa, 1);
			return ss;
		}
		// Assetbundle利用のスプライトを追加する場合
		protected MenuSprite AddSpriteAssetsBundle(GameObject root, string ssa, Vector3 ofs,bool play_at_start=false)
		{
			GameObject g							= MenuSceneBase.InstantiateMenuSsSprite();
			g.transform.parent                      = root.transform;
			g.transform.localPosition               = ofs;
			MenuSprite ss                           = g.GetComponent<MenuSprite>();
			ss.SetPlayAtStart(play_at_start);
			// Same as AddSprite, but loads the animation through ChangeAnimeAssetBundle.
			ss.ChangeAnimeAssetBundle(ssa, 1);
			return ss;
		}

		/// <summary>テキストを作成して渡す</summary>
		protected MenuText AddText(GameObject root, string str, Vector3 ofs, TextAnchor anchor = TextAnchor.MiddleCenter, TextAlignment alignment = TextAlignment.Center)
		{	
			// Centered text without shadow by default, placed at the given local offset.
			MenuText text = MenuSceneBase.InstantiateMenuText(root).GetComponent<MenuText>();
			
			text.SetAlignment(alignment);
			text.SetAnchor(anchor);
			text.SetShadow(false);			
			text.SetText(str);
			
			text.transform.localPosition = ofs;	
			
			return text;
		}

	}

	/// <summary>
	/// 素材チップ未選択ダイアログ
	/// </summary>
	private class ChipSelectNotTakeoffDialog : EquipChipDialogBase
	{
		
		//
		// メソッド
		//
		
		// 素材ダイアログ
		public ChipSelectNotTakeoffDialog( MenuStateTrail_EquipChip parent) : base(parent)
		{
			
			// A small yes/no window that opens itself in the constructor, so the caller only polls
			// select.
			GameObject root = Create(m_Parent.m_Root, EquipChipDialogBase.SIZE.S,EquipChipDialogBase.TYPE.YES_NO, -1);
			
			MenuText text_01 = MenuSceneBase.InstantiateMenuText(root).GetComponent<MenuText>();
			text_01.SetAlignment(TextAlignment.Center);
			text_01.SetAnchor(TextAnchor.MiddleCenter);
			text_01.SetShadow(false);
			text_01.SetText(StringTable.Instance.GetText("dialog_text_equipchip_not_takeoff"));
			text_01.transform.localPosition = new Vector3( 0.0f, 56.0f, -5.0f);
			
			MenuText text_02 = MenuSceneBase.InstantiateMenuText(root).GetComponent<MenuText>();
			text_02.SetAlignment(TextAlignment.Center);
			text_02.SetAnchor(TextAnchor.MiddleCenter);
			text_02.SetShadow(false);
			text_02.SetText(StringTable.Instance.GetText("dialog_text_equipchip_confirm"));
			text_02.transform.localPosition = new Vector3( 0.0f, -16.0f, -5.0f);
			
			// ダイアログのオープン
			Open(true);
		}
	};

	/// <summary>
	/// 素材チップ選択限界超過ダイアログ
	/// </summary>
	private class ChipSelectNotMaximumDialog : EquipChipDialogBase
	{
		
		//
		// メソッド
		//
		
		// 素材ダイアログ
		public ChipSelectNotMaximumDialog( MenuStateTrail_EquipChip parent) : base(parent)
		{
			
			// Same layout as the not-takeoff dialog with the waste warning text and a slightly
			// different text position.
			GameObject root = Create(m_Parent.m_Root, EquipChipDialogBase.SIZE.S,EquipChipDialogBase.TYPE.YES_NO, -1);
			
			MenuText text_01 = MenuSceneBase.InstantiateMenuText(root).GetComponent<MenuText>();
			text_01.SetAlignment(TextAlignment.Center);
			text_01.SetAnchor(TextAnchor.MiddleCenter);
			text_01.SetShadow(false);
			text_01.SetText(StringTable.Instance.GetText("dialog_text_equipchip_waste"));
			text_01.transform.localPosition = new Vector3( 0.0f, 55.0f, -5.0f);
			
			MenuText text_02 = MenuSceneBase.InstantiateMenuText(root).GetComponent<MenuText>();
			text_02.SetAlignment(TextAlignment.Center);
			text_02.SetAnchor(TextAnchor.MiddleCenter);
			text_02.SetShadow(false);
			text_02.SetText(StringTable.Instance.GetText("dialog_text_equipchip_confirm"));
			text_02.transform.localPosition = new Vector3( 0.0f, -5.0f, -5.0f);
			
			// ダイアログのオープン
			Open(true);
		}
	};

	/// <summary>
	/// 素材チップ未ダイアログ
	/// </summary>
	private class ChipSelectNotSelectDialog : EquipChipDialogBase
	{
		private MenuScroll	m_MenuScroll;	// スクロール

		/// <summary>コンストラクタ</summary>
		/// <param name="failed_conditions">Failed conditions.</param>
		public ChipSelectNotSelectDialog( MenuStateTrail_EquipChip parent,List<int> failed_conditions ) : base(parent)
		{
			// The condition list renders on the scroll layer, and the window, button and scroll
			// bar on "Top".
			int layer_scroll = MenuSceneBase.GetLayerScrollMenu();
			int layer_top = LayerMask.NameToLayer("Top");
			
			GameObject root = Create(m_Parent.m_Root,EquipChipDialogBase.SIZE.M, EquipChipDialogBase.TYPE.OK_ONLY,layer_top );
			root.layer			= layer_top;
			
			// 警告文言
			MenuText text_02             = MenuSceneBase.InstantiateMenuText(root).GetComponent<MenuText>();
			text_02.SetAnchor(TextAnchor.MiddleCenter);
			text_02.SetAlignment(TextAlignment.Center);
			text_02.SetShadow(false);
			text_02.SetLayer(layer_top);
			text_02.SetText(StringTable.Instance.GetText("dialog_text_equipchip_not_select"));
			text_02.transform.localPosition 		= new Vector3(0.0f,  130.0f, -5.0f);
			
			// スクロール作成
			m_MenuScroll					= MenuSceneBase.InstantiateMenuScroll().GetComponent<MenuScroll>();
			m_MenuScroll.transform.parent	= root.transform;
			// The scroll viewport is 580 by 180 and centered on the dialog.
			m_MenuScroll.Create(layer_scroll,0.0f,new Vector2(0f,0f),new Vector2(580.0f,180.0f),false,string.Empty,0.0f);
			m_MenuScroll.transform.localPosition	= Vector3.zero;			// 親の既定位置にする為全てゼロ
			m_MenuScroll.gameObject.layer	= layer_scroll;
			m_MenuScroll.SetCameraDepth(45);
			m_MenuScroll.SetLayerScrollBar(layer_top );
			
			// 失敗条件追加
			Vector3 failed_text_ofs = new Vector3( -238.0f, 75.0f, -10.0f);
			// Grows more negative by 50 per line of each added warning, so the next one sits below
			// it.
			float failed_ofs_y = 0.0f;
			foreach( int c in failed_conditions )
			{
				string __tmp = ChipConditionTable.GetWarningTextId(c);
				AddFailedText(root,__tmp,10.0f, failed_text_ofs,layer_scroll,ref failed_ofs_y);
			}
			// Negating the accumulated offset gives the total content height for scrolling.
			m_MenuScroll.SetScrollHeight( m_MenuScroll.gameObject, -failed_ofs_y );
			m_MenuScroll.SetScrollBarPos(new Vector3( 242.0f , 0f, -5.0f) );

			// Layers were set on creation, so Open leaves them as they are.
			Open(false);
		}
		
		/// <summary>
		/// 更新処理
		/// </summary>
		public void UpdateScroll()
		{
			// The owner must call this every frame for the list to scroll.
			m_MenuScroll.UpdateScroll(true );
		}
		
		// 失敗条件追加
		private void AddFailedText(GameObject root,string str, float size,Vector3 pos, int layer, ref float height)
		{
			MenuText menu_text         = MenuSceneBase.InstantiateMenuText(root).GetComponent<MenuText>();
			menu_text.gameObject.transform.localScale 	= new Vector3(0.95f, 1.0f);
			string text = StringTable.Instance.GetText(str);
			menu_text.SetAnchor(TextAnchor.MiddleLeft);
			menu_text.SetShadow(false);
			menu_text.SetText(text);
			menu_text.SetCharacterSize(size);
			menu_text.SetColor(new Color(1.0f ,0.0f ,0.0f));
			menu_text.transform.localPosition	= new Vector3(pos.x ,pos.y + height ,pos.z);
			menu_text.SetLayer( layer );
			// CountStr returns the characters removed, twice the match count for this
			// two-character backslash-n word; one match gives 2, so height drops by (2+1)*50 =
			// 150.
			int temp_num = CountStr(text,"\\n");
			height += (temp_num + 1 ) * -50.0f;
		}
		
		private int CountStr(string str, string word)
		{
			// Length difference after removing every occurrence of word.
			return str.Length - str.Replace(word, string.Empty).Length;
		}
	};

	/// <summary>
	/// 強化画面のレアダイアログ
	/// </summary>
	private class ExecHighRareDialog : EquipChipDialogBase
	{
		private MenuText m_Text;

		//
		// メソッド
		//
		
		// 素材ダイアログ
		public ExecHighRareDialog( MenuStateTrail_EquipChip parent) : base(parent)
		{
			// Small yes/no window with one centered line, opened by its constructor.
			GameObject root = Create(m_Parent.m_Root, EquipChipDialogBase.SIZE.S, EquipChipDialogBase.TYPE.YES_NO, -1);
			
			m_Text = MenuSceneBase.InstantiateMenuText(root).GetComponent<MenuText>();
			m_Text.SetAlignment(TextAlignment.Center);
			m_Text.SetAnchor(TextAnchor.MiddleCenter);
			m_Text.SetShadow(false);
			m_Text.SetText(StringTable.Instance.GetText("dialog_text_equipchip_exe_high_rare"));
			m_Text.transform.localPosition = new Vector3( 0.0f, 30.0f, -5.0f);
			// ダイアログのオープン
			Open(true);
		}
	};

}
