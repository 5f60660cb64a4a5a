/*
 * Runs a menu state in which the player picks up to ten owned items from three scrollable lists
 * (trail krieger, parts and chip) into one shared selection and sends their ids in a single
 * ConnectSell request. Init builds every GameObject under m_ObjRoot: tab buttons, the three lists,
 * the counter texts, the clear and confirm buttons, a dimming plate and a confirmation dialog.
 * After that, Update advances a Phase value once per frame. Touch and list callbacks edit
 * m_SellItemList, and every counter, tab badge, warning, icon row and list grey-out is recomputed
 * from it. Tabs swap lists through ListOut and ListIn, the confirm button runs SellDialog,
 * SellConnect and SellResult, and Out and Exit hand control back to the scene.
 */
using UnityEngine;
using System.Collections.Generic;

internal class MenuStateTrail_Sell : MenuStateBase
{
	//---------------------------------------------------------------------------
	/** 
	 * 【フィールド】
	 */
	//---------------------------------------------------------------------------
	#region INNER_CLASSE
	/// タブ描画管理クラス
	private class SellTab
	{
		/// <summary>
		/// Prefix of the tab's collision name. CreateCollision in the constructor and the lookup in
		/// GetTouchState both build "SellTab_" plus the mode name, so both must use this prefix or
		/// touches on the tab are no longer found.
		/// </summary>
		private const string COL_NAME_HEAD = "SellTab_";

		private MenuStateTrail_Sell m_Parent;
		private MenuStateTrail_Sell.SELL_MODE m_Sell;

		/// <summary>
		/// Parent of the tab sprite, the badge frame and the badge text, so that SetTabPos moves
		/// all three together.
		/// </summary>
		private GameObject m_TabRoot;
		/// <summary>
		/// Public so the owning state can attach touch handlers and play press animations on it
		/// directly.
		/// </summary>
		public MenuSprite m_TabSprite;
		/// <summary>
		/// True while the tab is highlighted. It starts from the constructor argument and changes
		/// only through SetSelectTabBtnAnim. TabTouchEndedProc accepts a switch only for a tab
		/// whose flag is still true when the touch ends.
		/// </summary>
		public bool m_IsActive;
        private MenuSprite m_NumFrame;

        private MenuText m_NumText;

		//---------------------------------------------------------------------------
		/** 
		* @brief   コンストラクタ
		*/
		//---------------------------------------------------------------------------
		public SellTab(MenuStateTrail_Sell parent, MenuStateTrail_Sell.SELL_MODE sell, bool active = false)
		{
			m_Parent = parent;
			m_Sell   = sell;

			// ルートの作成
			m_TabRoot = new GameObject(sell.ToString());
			// The owner's m_ObjRoot must already exist; Init creates it before building tabs.
			// Destroying that root later removes the tab with it.
			m_TabRoot.transform.parent = m_Parent.m_ObjRoot.transform;

			// タブスプライトの作成
			string resource = this.GetTabResource(sell);

			GameObject tab = MenuSceneBase.InstantiateMenuSsSprite();
			tab.transform.parent = m_TabRoot.transform;
			tab.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			m_TabSprite = tab.GetComponent<MenuSprite>();
			m_TabSprite.SetPlayAtStart(false);
			// The animation resource depends on the mode, chosen by GetTabResource; the collision
			// is created afterwards on the same sprite.
			m_TabSprite.ChangeAnime(resource, 1);
			m_TabSprite.CreateCollision(GetCollisionName());
			m_IsActive = active;
			if (active)
			{
				// A tab that starts active is stopped on frame 13, the last frame of the Play(10,
				// 13) sequence SetSelectTabBtnAnim uses on activation, so it starts where an
				// activated tab ends up.
				m_TabSprite.Stop(13);
			}

			// ナンバー枠スプライトの作成
			Vector3 NUM_POS = new Vector3(65.0f, 25.0f, -10.0f);

			GameObject numFrame = MenuSceneBase.InstantiateMenuSsSprite();
			numFrame.transform.parent = m_TabRoot.transform;
			m_NumFrame = numFrame.GetComponent<MenuSprite>();
			// The frame sits at the text's x and y but 5 units further along z, so the count text
			// and its frame overlap.
			m_NumFrame.transform.localPosition = NUM_POS + new Vector3(0.0f, 0.0f, 5.0f);
			m_NumFrame.SetPlayAtStart(false);
			m_NumFrame.ChangeAnime("ssa/Dialog/assets/icon_num_bace_anime_2_ssa", 1);

            // ナンバーテキストの作成
            numFrame = MenuSceneBase.InstantiateMenuText();
            numFrame.transform.parent = m_TabRoot.transform;
            m_NumText = numFrame.GetComponent<MenuText>();
            m_NumText.transform.localPosition = NUM_POS;
            m_NumText.SetAnchor(TextAnchor.MiddleCenter);

            // Starting at zero hides the badge until UpdateTabParam supplies a real count.
            this.SetSelectNumText(0);
        }

		// タッチ状態の取得
		public TouchScreen.TouchState GetTouchState()
		{
			// Queries the collision registered in the constructor; TabTouchBeganProc polls this
			// for each tab to find the one being pressed.
			return TouchCollisionManager.Instance.GetCollisionState(COL_NAME_HEAD + m_Sell.ToString());
		}

        // 選択数の設定
        public void SetSelectNumText(int num)
        {
            // Zero hides both the text and its frame, so a tab with no picked items shows no
            // badge. For example, 3 sets the text "3" and shows both.
            if (num == 0)
            {
                m_NumText.SetText("0");
                m_NumText.SetRenderEnable(false, false);
                m_NumFrame.SetRenderEnable(false);
            }
            else
            {
                m_NumText.SetText("" + num);
                m_NumText.SetRenderEnable(true, false);
                m_NumFrame.SetRenderEnable(true);
            }
        }

		// リソースパスの取得
		private string GetTabResource(MenuStateTrail_Sell.SELL_MODE sell)
		{
			// Each known mode has its own button resource; any other value falls back to the TRAIL
			// resource.
			switch (sell)
			{
				case MenuStateTrail_Sell.SELL_MODE.TRAIL:
					return "ssa/Dialog/assets/cmn_button_s_TK_ssa";

				case MenuStateTrail_Sell.SELL_MODE.PARTS:
					return "ssa/Dialog/assets/cmn_button_s_parts_ssa";

				case MenuStateTrail_Sell.SELL_MODE.CHIP:
					return "ssa/Dialog/assets/cmn_button_s_chip_ssa";

				default:
					return "ssa/Dialog/assets/cmn_button_s_TK_ssa";
			}
		}

		// タブ位置の設定
		public void SetTabPos(Vector3 set_pos)
		{
			m_TabRoot.transform.localPosition = set_pos;
		}

		// コリジョン名の取得
		public string GetCollisionName()
		{
			// Same string as the one passed to CreateCollision. TabTouchEndedProc compares it with
			// the released sprite's collision name to find which tab was let go.
			return COL_NAME_HEAD + m_Sell.ToString();
		}
	}

	/// 各ディフェの基底クラス
	private abstract class SellDialogBase
	{
		/// <summary>
		/// Owner state, whose m_ObjRoot must exist before a dialog is constructed.
		/// </summary>
		protected MenuStateTrail_Sell m_Parent;

		protected GameObject m_ObjRoot;
		protected GameObject m_DialogRoot;

		// 表示するテキスト
		protected Dictionary<int, MenuTextFade> m_Text;

		/// <summary>
		/// Called from the base constructor before the derived constructor body runs, so an
		/// override must return its name without reading fields the subclass sets.
		/// </summary>
		protected abstract string RootName();

		//---------------------------------------------------------------------------
		/** 
		* @brief   コンストラクタ
		*/
		//---------------------------------------------------------------------------
		public SellDialogBase(MenuStateTrail_Sell parent)
		{
			m_Parent = parent;

			m_ObjRoot = new GameObject(this.RootName() + "Root");
			m_ObjRoot.transform.parent = m_Parent.m_ObjRoot.transform;
			// The root sits at z -985, 5 units beyond the black plate, which Init places at z
			// -980.
			m_ObjRoot.transform.localPosition = new Vector3(0.0f, 0.0f, -985.0f);

			m_DialogRoot = new GameObject("DialogRoot");
			// The MenuMessageDialog component is added here; subclasses fetch it with GetComponent
			// to reach its dialog root and to show the Yes/No buttons.
			m_DialogRoot.AddComponent<MenuMessageDialog>();
			m_DialogRoot.transform.parent = m_ObjRoot.transform;
			m_DialogRoot.transform.localPosition = Vector3.zero;
		}

		//---------------------------------------------------------------------------
		/** 
		* @brief   出現
		*/
		//---------------------------------------------------------------------------
		public abstract void SetIn();

		//---------------------------------------------------------------------------
		/** 
		* @brief   消失
		*/
		//---------------------------------------------------------------------------
		public abstract void SetOut();
	}

	/// 売却ダイアログ
	private class SellItemDialog : SellDialogBase
	{
		public delegate void YesNoBtnProc(bool isYes);

		/// <summary>
		/// Receives the Yes/No result; the callback given to DispMideum3 skips it while it is null.
		/// </summary>
		public YesNoBtnProc m_Proc;
		/// <summary>
		/// Icon cell size before the 0.9 scale used in UpdateSellItemSprite, and the number of
		/// icons per row.
		/// </summary>
		const float SELL_ICON_WIDTH = 110.0f;
		const float SELL_ICON_HEIGHT = 125.0f;
		const int SELL_ICON_NUM = 5;
		/// <summary>
		/// Holds the icons of the current selection; it is destroyed and rebuilt on each SetIn.
		/// </summary>
		private GameObject m_SellItemRoot;
		/// <summary>
		/// Frame drawn behind the count and price line; it stays hidden until the first SetIn.
		/// </summary>
		private MenuSprite m_SelectFrame;

		private enum Sprites
		{
			Bg,
			Face,
			Frame,
		};

		/// <summary>
		/// Values double as keys into m_Text, and Max is the number of texts created.
		/// </summary>
		private enum Text
		{
			Warning,	// アイテム警告
			Confirm,	// 売却確認
			SelectNum,	// 選択数
			SellMoney,	// 売却金額
			Max,
		};

		//---------------------------------------------------------------------------
		/** 
		* @brief   コンストラクタ
		*/
		//---------------------------------------------------------------------------
		public SellItemDialog(MenuStateTrail_Sell parent)
			: base(parent)
		{
			// The texts and the frame are parented under the object returned by GetDialogRoot
			// rather than directly under m_DialogRoot.
			GameObject dialog = m_DialogRoot.GetComponent<MenuMessageDialog>().GetDialogRoot();

			m_Text = new Dictionary<int, MenuTextFade>();
			const int textCount = (int)Text.Max;
			// Creates one centered, shadowless fading text per Text value, keyed 0 to 3.
			for (int i = 0; i < textCount; i++)
			{
				GameObject text = MenuSceneBase.InstantiateMenuTextFade();
				text.transform.parent = dialog.transform;
				m_Text[i] = text.GetComponent<MenuTextFade>();
				m_Text[i].SetAnchor(TextAnchor.MiddleCenter);
				m_Text[i].SetAlignment(TextAlignment.Center);
				m_Text[i].SetShadow(false);
			}

			m_Text[(int)Text.Warning].transform.localPosition = new Vector3(0.0f, 200.0f, -5.0f);
			m_Text[(int)Text.Confirm].transform.localPosition = new Vector3(0.0f, -110.0f, -5.0f);
			m_Text[(int)Text.SelectNum].transform.localPosition = new Vector3(-130.0f, -175.0f, -5.0f);
			m_Text[(int)Text.SellMoney].transform.localPosition = new Vector3(130.0f, -175.0f, -5.0f);

			// The warning alternates between the two colors with a 0.5 interval. Fading is
			// switched on only in UpdateWarningText, and only when there is a warning to show.
			m_Text[(int)Text.Warning].SetFadeColor(0, Color.red);
			m_Text[(int)Text.Warning].SetFadeColor(1, GameDefine.COLOR_DARK_RED);
			m_Text[(int)Text.Warning].SetInterval(0.5f);

			// Confirm is the only text set once. The other three are refreshed on each SetIn.
			m_Text[(int)Text.Confirm].SetText(StringTable.Instance.GetText("dialog_text_sell_confirm"));

			GameObject frameObj = MenuSceneBase.InstantiateMenuSsSprite();
			frameObj.transform.parent = dialog.transform;
			frameObj.transform.localPosition = new Vector3(0.0f, -174.0f, -2.5f);
			m_SelectFrame = frameObj.GetComponent<MenuSprite>();
			m_SelectFrame.ChangeAnime("ssa/Dialog/assets/status2_anime_1_ssa", 1);
			// Hidden at construction; SetIn shows it.
			m_SelectFrame.SetRenderEnable(false);
		}

		//---------------------------------------------------------------------------
		/** 
		* @brief   ダイアログボタンのコールバック設定
		*/
		//---------------------------------------------------------------------------
		public void SetYesNoBtnProc(YesNoBtnProc proc)
		{
			// Replaces any earlier callback. Init wires this to SellItemDailogProc.
			m_Proc = proc;
		}

		//---------------------------------------------------------------------------
		/** 
		* @brief   ルートオブジェクト名の取得
		*/
		//---------------------------------------------------------------------------
		protected override string RootName()
		{
			return "SellItemDialog";
		}

		//---------------------------------------------------------------------------
		/** 
		* @brief   出現
		*/
		//---------------------------------------------------------------------------
		public override void SetIn()
		{
			// The texts and icons are rebuilt from the owner's selection on each open, so they
			// match the list at the moment the confirm button was released.
			this.UpdateWarningText();
			this.UpdateSelectNumText();
			this.UpdateSellMoneyText();

			// Scaling to zero first and then tweening to 1 over 0.2 s with easeOutCubic makes the
			// dialog grow open. When the tween completes, iTween calls TweenCompleteHandler on
			// m_DialogRoot.
			m_DialogRoot.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
			this.UpdateSellItemSprite();
			m_SelectFrame.SetRenderEnable(true);

			MenuSceneBase.SetLayer(m_DialogRoot, LayerMask.NameToLayer("Top"), true);

			iTween.ScaleTo(m_DialogRoot, iTween.Hash(
				"x", 1.0f
				, "y", 1.0f
				, "easeType", "easeOutCubic"
				, "loopType", "none"
				, "time", 0.2f
				, "delay", 0
				, "oncomplete", "TweenCompleteHandler"
				));

			MenuMessageDialog dialog = m_DialogRoot.GetComponent<MenuMessageDialog>();
            // Every Yes or No press is passed on to m_Proc, if one is set.
            dialog.DispMideum3("売却確認", string.Empty, MenuMessageDialog.Type.YesNo, (isYes) =>
            {
				if (m_Proc != null)
				{
					m_Proc(isYes);
				}
			}
            , 0);
			// Each button is placed at y -268, one at x -120 and one at x 120, after DispMideum3
			// has created them.
			dialog.SetBtnPosition(new Vector3(-120.0f, -268.0f), true);
			dialog.SetBtnPosition(new Vector3(120.0f, -268.0f), false);
		}

		//---------------------------------------------------------------------------
		/** 
		* @brief   消失
		*/
		//---------------------------------------------------------------------------
		public override void SetOut()
		{
			// Shrinks to 0.1 over 0.05 s, then iTween calls CloseHandler on m_DialogRoot.
			iTween.ScaleTo(m_DialogRoot, iTween.Hash(
				"x", 0.1f
				, "y", 0.1f
				, "easeType", "easeInCubic"
				, "loopType", "none"
				, "time", 0.05f
				, "delay", 0
				, "oncomplete", "CloseHandler"
				));
		}

		private void UpdateWarningText()
		{
			string warn = string.Empty;

			// Counts selected items whose master-table rarity is at least 4, the default threshold
			// of GetSellSelectedHighRare.
			int rarityNum = m_Parent.GetSellSelectedHighRare().Count;
			int chipNum   = m_Parent.GetSellSelectedChipEquiped().Count;

			if (rarityNum > 0)
			{
				// For example, two such items pass "2" into the format string.
				warn += StringTable.Instance.GetFormat("dialog_text_sell_rarity", rarityNum.ToString());
			}

			// An empty warning hides the text and stops its fade, so a warning from an earlier
			// open does not linger.
			if (warn != string.Empty)
			{
				m_Text[(int)Text.Warning].SetText(warn);
				m_Text[(int)Text.Warning].SetRenderEnable(true);
				m_Text[(int)Text.Warning].SetFadeEnable(true);
				// Ping-pong looping fades back and forth between the two colors set in the
				// constructor.
				m_Text[(int)Text.Warning].SetLoopType(MenuTextFade.Loop.PingPong);
			}
			else
			{
				m_Text[(int)Text.Warning].SetText(string.Empty);
				m_Text[(int)Text.Warning].SetRenderEnable(false);
				m_Text[(int)Text.Warning].SetFadeEnable(false);
			}
		}

		private void UpdateSelectNumText()
		{
			// Label plus the bare count, for example the label followed by "3", without the "/10"
			// used on the main screen.
			m_Text[(int)Text.SelectNum].SetText(StringTable.Instance.GetText("menu_sell_word_sentaku") + m_Parent.m_SellItemList.Count.ToString());
		}

		private void UpdateSellMoneyText()
		{
			// Uses m_AmountPrice as last computed by UpdateSellParam when the selection changed.
			m_Text[(int)Text.SellMoney].SetText(StringTable.Instance.GetText("menu_sell_word_goukei") + UtilityFunc.ToStringSeparate(m_Parent.m_AmountPrice));
		}

        // 売却予定アイテム描画
		private void UpdateSellItemSprite()
		{
            // Removes the previous icon set, so repeated opens do not stack icons.
            if (m_SellItemRoot != null)
            {
                GameObject.Destroy(m_SellItemRoot);
                m_SellItemRoot = null;
            }

            GameObject messageDialog = m_DialogRoot.GetComponent<MenuMessageDialog>().GetDialogRoot();

            float scale = 0.9f;
            m_SellItemRoot = new GameObject("SellItemIconRoot");
            m_SellItemRoot.transform.parent = messageDialog.transform;
            // Offset 60 up from the dialog root, above the confirm and total texts.
            m_SellItemRoot.transform.localPosition = new Vector3(0.0f, 60.0f, -5.0f);
            m_SellItemRoot.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            int sellNum = m_Parent.m_SellItemList.Count;

            Vector3 ofs = Vector3.zero;
            // Cells are 110 × 0.9 = 99 wide and 125 × 0.9 = 112.5 high. With up to 5 items, ofs.x
            // = -(sellNum-1)·99/2 centers one row; for 3 items x is -99, 0, 99. With more than 5
            // items, ofs = (-198, 56.25) gives two rows of five, at y 56.25 and -56.25. The list
            // is capped at 10, so there are never more than two rows.
            if (sellNum > SELL_ICON_NUM)
            {
                ofs.x = -(SELL_ICON_WIDTH * scale) * 2;
                ofs.y = (SELL_ICON_HEIGHT * scale) / 2;
            }
            else
            {
                ofs.x = -(sellNum - 1) * (SELL_ICON_WIDTH * scale) / 2;
            }

            for (int i = 0; i < sellNum; i++)
            {
                string objName = "SellItem" + i;
                string typeName = string.Empty;

                GameObject iconObj = new GameObject();
                iconObj.transform.parent = m_SellItemRoot.transform;

                DrawItem item = m_Parent.m_SellItemList[i];
                // The type slot decides which master table is read and which icon parts are drawn.
                // A type not listed here leaves an empty, but still positioned, object.
                switch (((DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA_INDEX._TYPE]))
                {
                    case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER:
                        {
                            typeName = "_Trail";

                            M_robot trail = RobotTable.Get(item.data[(int)DrawItem.DATA.TRAILKRIEGER_ID]);

                            // Trail krieger icons get the background with false and parts icons
                            // get it with true; chip icons draw no background.
                            DrawIcon.CreateIconTrailBG(iconObj, false);
                            DrawIcon.CreateIconTrail(iconObj, int.Parse(trail.id));
                            DrawIcon.CreateIconFrameSmallGrade(iconObj, int.Parse(trail.rarity), int.Parse(trail.attr_id), false, false);
                        }
                        break;
                    case DrawItem.DATA_TYPE.USER_HAS_PARTS:
                        {
                            typeName = "_Parts";

                            M_robot_parts parts = RobotPartsTable.Get(item.data[(int)DrawItem.DATA.PARTS_ID].ToString());
                            DrawIcon.CreateIconTrailBG(iconObj, true);
                            DrawIcon.CreateIconParts(iconObj, int.Parse(parts.id));
                            DrawIcon.CreateIconFrameSmallGrade(iconObj, int.Parse(parts.rarity), int.Parse(parts.attr_id), false, false);
                            // Parts icons also get a part-type marker built from the part's part
                            // type and army type.
                            DrawIcon.CreateIconPartsType(iconObj, RobotPartsTable.GetPartsType(parts), RobotPartsTable.GetArmyType(parts), false);
                        }
                        break;
                    case DrawItem.DATA_TYPE.USER_HAS_CHIP:
                        {
                            typeName = "_Chip";

                            M_custom_tip chip = ChipTable.Get(item.data[(int)DrawItem.DATA.CHIP_ID]);
                            DrawIcon.CreateIconChip(iconObj, int.Parse(chip.id));
                            DrawIcon.CreateIconFrameNonArmy(iconObj, int.Parse(chip.rarity), false);
                        }
                        break;
                }

                iconObj.transform.name = objName + typeName;

                Vector3 offset = Vector3.zero;
                // Column is i % 5 and row is i / 5. For example, with 7 items, i = 6 is column 1,
                // row 1, giving (99, -112.5), and adding ofs (-198, 56.25) gives (-99, -56.25).
                offset.x = (i % SELL_ICON_NUM) * (SELL_ICON_WIDTH * scale);
                offset.y = (i / SELL_ICON_NUM) * -(SELL_ICON_HEIGHT * scale);

                iconObj.transform.localPosition = offset + ofs;
                // Each icon is scaled by the same 0.9 used for the cell spacing, so neighboring
                // icons touch without overlapping.
                iconObj.transform.localScale = new Vector3(scale, scale, scale);
            }
        }

		public void Destroy()
		{ 
			// Sets the field to null after destroying, so a second call does nothing.
			if (m_ObjRoot != null)
			{
				GameObject.Destroy(m_ObjRoot);
				m_ObjRoot = null;
			}
		}
	}//class
	#endregion//INNER_CLASS


	/// <summary>
	/// Values index m_SellTab and the per-type counts in UpdateTabParam. MAX has the same value as
	/// CHIP, 2, so arrays and loops sized by MAX hold and visit the TRAIL and PARTS tabs only.
	/// </summary>
	public enum SELL_MODE
	{
		TRAIL	 = 0,
		PARTS    = 1,
		CHIP     = 2,
		MAX		 = 2
	}

	private enum SellPahse
	{
		None   = 0,
		Rarity = 1,
		Chip   = 2,
		Sell   = 3,
	}

	//キーパラメータ
	private enum SellParam
	{
		//売却キー
		SelectNumText   = 0,   //選択数テキスト
		SelectNum        ,     //選択数
		AmountPriceText  ,     //総額テキスト
		AmountPrice      ,     //総額
		Max              ,     
	}


	//フェーズ定義
	private enum Phase
	{
		/// <summary>
		/// Update is the only phase in which GetButtonEnable lets touches through. The other phases
		/// run list animations, detail views, dialogs or the network request.
		/// </summary>
		In = 0,
		Update,
		Detail,
		SellDialog,
		SellConnect,
		SellResult,
		SortDialog,
		ListOut,
		ListIn,
		Out,
		Exit,
		Wait,
	}

	//--------------
	// Const
	public const string TAKE_PARAM_SELL_MODE = "SellMode";
	private const float OFFSET_SELECT_PARTS_H = 350.0f;

	//--------------
	// Field
	private GameObject m_ObjRoot       = null;
	private GameObject m_ItemRoot      = null;  //アイテムデータ格納GameObject

	private MenuListTrailKrieger m_MenuListTrailKrieger = null;
	private MenuListParts m_MenuListParts = null;
	private MenuListChip m_MenuListChip = null;
	private MenuListButton            m_MenuListBtn     = null;	// メニューリストのボタン
	private SortDialog                m_SortDialog      = null;

	/// <summary>
	/// Mode of the list currently shown. m_SellModeNext holds the target while ListOut and ListIn
	/// run; the two differ only between a tab release and the start of ListIn.
	/// </summary>
	private SELL_MODE m_SellMode;

	private SELL_MODE               m_SellModeNext    = SELL_MODE.TRAIL;

	private GameObject                m_SelectUnitRoot  = null;
	private GameObject                m_SelectBGObj     = null;
	private MenuText                  m_SellTopic       = null;
	private SellTab[]                 m_SellTab         = null;
	private MenuSprite                m_SellTabBG       = null;
	/// <summary>
	/// Copies of the picked items, at most 10, shared across all three modes, so one sale can mix
	/// types. Its order gives the selection numbers shown by IsSelectableProc.
	/// </summary>
	private List<DrawItem>            m_SellItemList    = null;

	private MenuText[] m_SellParam                      = null;
	private int        m_AmountPrice                    = 0;     //売却金額

	private MenuSprite                m_ClearSprite     = null;
    private bool m_ClearActive                          = false;
	private MenuSprite                m_FinishSprite    = null;
	
    private MenuSprite m_LowerBGSprite                         = null;

	/// <summary>
	/// Shown while the confirmation dialog, the sell request or the result dialog is up.
	/// </summary>
	private ColorPlate m_BlackPlate = null;

	private SellItemDialog            m_SellItemDialog  = null;

	/// <summary>
	/// Stays None unless ProcReturnBtn sets it. Exit requests a state change only when it is set.
	/// </summary>
	private MenuSceneMain.MenuState m_NextState = MenuSceneMain.MenuState.None;

	private ShortHelp m_Help;

	/// <summary>
	/// Static, so it outlives instances. It is true only until the first Init of the process, which
	/// uses it to force price sorting on all three lists.
	/// </summary>
	public static bool m_FastSort = true;


	//---------------------------------------------------------------------------
	/**
	 * @brief コンストラクタ
	 */
	//---------------------------------------------------------------------------
	public MenuStateTrail_Sell(MenuSceneMain parent)
		: base(parent)
	{
		;
	}


	//---------------------------------------------------------------------------
	/**
	 * @brief	前処理
	 */
	//---------------------------------------------------------------------------
	public override void Init()
	{
		// Turns the scene's return button on and sets the status menu title for this screen.
		m_ParentScene.SetReturnObjRenderEnable(true);
		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID(StatusMenu.TITLE_ID.TRAIL_SELL);

		//フェーズ初期化
		SetPhase( (int) Phase.In );

		//フェード初期化
		m_ParentScene.MenuFadeIn(0.2f, 0.0f);

		//ステート変更フラグのクリア
		m_NextState = MenuSceneMain.MenuState.None;

		//売却モードを初期化
		m_SellMode     = SELL_MODE.TRAIL;
		m_SellModeNext = SELL_MODE.TRAIL;

		//遷移パラメータで上書き
		if (m_ParentScene.ContainsTakeStateParam(TAKE_PARAM_SELL_MODE))
		{
			// A take parameter overrides the starting mode; its int is cast straight to SELL_MODE.
			m_SellMode     = (SELL_MODE)m_ParentScene.GetTakeIntStateParam(TAKE_PARAM_SELL_MODE);
			m_SellModeNext = m_SellMode;
		}

		//--共通処理--
		//　・共通UIの作成
		//　・背景の作成
		//　・トピックの作成
		//　・戻るボタンの作成

		//オブジェクトルートの作成
		m_ObjRoot = new GameObject("Trail_SellObjRoot");
		//アイテムデータ格納GameObjectの作成
		m_ItemRoot = new GameObject("Trail_SellItemRoot");
		// Being under m_ObjRoot, the item root is removed when Destroy destroys m_ObjRoot.
		m_ItemRoot.transform.parent = m_ObjRoot.transform;
		
		//リスト共通UIの作成
		m_MenuListBtn = new MenuListButton();
		// The saved list form is passed to the list buttons and to all three lists, so they all
		// start in the same form.
		bool thumbnail = GameData.GetLastIsIconList();
		m_MenuListBtn.Init(m_ObjRoot, m_ParentScene, false, true, thumbnail, true);
		m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SWITCH , this.ListSwitchBeganProc);
		m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SWITCH , this.ListSwitchEndedProc);
		m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SORT   , this.ListSortBeganProc);
		m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SORT   , this.ListSortEndedProc);

		// One saved rule is read for all three lists; each is then checked separately against its
		// own view.
		GameDefine.SORT_RULE rule_Trail= GameData.GetLastSort();
		GameDefine.SORT_RULE rule_Parts = GameData.GetLastSort();
		GameDefine.SORT_RULE rule_Chip= GameData.GetLastSort();

		// The first Init after launch forces PRICE. Later Inits reuse the saved rule, but each
		// view falls back to its own default when CheckEnableSort rejects the rule for that view.
		if(m_FastSort)
		{
			m_FastSort = false;
			rule_Trail= GameDefine.SORT_RULE.PRICE;
			rule_Parts = GameDefine.SORT_RULE.PRICE;
			rule_Chip= GameDefine.SORT_RULE.PRICE;
		}
		else
		{
			if (false == SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.TRAIL_SELL ,rule_Trail))
			{
				rule_Trail = SortDialog.GetSortRuleDefault(SortDialog.SORT_VIEW.TRAIL_SELL);
			}
			if (false == SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.PARTS_SELL ,rule_Parts))
			{
				rule_Parts = SortDialog.GetSortRuleDefault(SortDialog.SORT_VIEW.PARTS_SELL);
			}
			if (false == SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.CHIP_SELL ,rule_Chip))
			{
				rule_Chip = SortDialog.GetSortRuleDefault(SortDialog.SORT_VIEW.CHIP_SELL);
			}
		}


		m_SortDialog = new SortDialog();

		// The sort dialog is set up only for the starting mode's view. ListIn later re-targets it
		// through UpdateNowSort.
		switch(m_SellMode)
		{
			case SELL_MODE.TRAIL:
				m_SortDialog.Init(SortDialog.SORT_VIEW.TRAIL_SELL ,rule_Trail);
				m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(rule_Trail));
				break;
			case SELL_MODE.PARTS:
				m_SortDialog.Init(SortDialog.SORT_VIEW.PARTS_SELL ,rule_Parts);
				m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(rule_Parts));
				break;
			case SELL_MODE.CHIP:
				m_SortDialog.Init(SortDialog.SORT_VIEW.CHIP_SELL ,rule_Chip);
				m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(rule_Chip));
				break;
		}

		//売却リストの作成
		m_SellItemList = new List<DrawItem>();

		// ==========================================
		// タブフォント/画像の作成

		Vector3 TAB_UI_POS = new Vector3(0.0f, 240.0f, -100.0f);

		//項目リストの作成
		int sellwindow_number = (int)SELL_MODE.MAX;
		// With SELL_MODE.MAX equal to 2, the array holds two tabs, TRAIL and PARTS.
		m_SellTab = new SellTab[sellwindow_number];
		//タブ個数分作る
		for (int i = 0; i < sellwindow_number; i++)
		{
			// The tab matching the starting mode is created active.
			m_SellTab[i] = new SellTab(this, (SELL_MODE)i, (i == (int)m_SellMode));
			// x = i * 200 - 100 places the two tabs at -100 and 100.
			m_SellTab[i].SetTabPos(TAB_UI_POS + new Vector3(i * 200.0f - 100.0f, 0.0f, 0.0f));
			// Both tabs share the same handlers. The handlers tell the tabs apart by touch state
			// and collision name, not by the sprite argument alone.
			m_SellTab[i].m_TabSprite.m_TouchBeganProc = this.TabTouchBeganProc;
			m_SellTab[i].m_TabSprite.m_TouchEndedProc = this.TabTouchEndedProc;
		}

		//各リストの枠
		GameObject bgObj = MenuSceneBase.InstantiateMenuSsSprite();
		bgObj.transform.parent = m_ObjRoot.transform;
		m_SellTabBG                                          = bgObj.GetComponent<MenuSprite>();
		m_SellTabBG.transform.localPosition                 = TAB_UI_POS + new Vector3(GameDefine.SCREEN_ORIGIN_POS.x, 0.0f, 10.0f);
		m_SellTabBG.SetPlayAtStart(false);
		m_SellTabBG.ChangeAnime("ssa/Menu/List/assets/button_bg_anime_1_ssa", 1);

		// ==========================================
		// 売却前項目フォント/画像系の作成

		m_AmountPrice = 0;

		// One text per SellParam value, four in all.
		m_SellParam = new MenuText[(int)SellParam.Max];
		const int SELL_PARAM_NUM = (int)SellParam.Max;
		for (int i = 0; i < SELL_PARAM_NUM; i++)
		{
			m_SellParam[i] = MenuSceneBase.InstantiateMenuText(m_ObjRoot).GetComponent<MenuText>();
			m_SellParam[i].transform.parent = m_ObjRoot.transform;
			MenuSceneBase.SetLayer(m_SellParam[i].gameObject, LayerMask.NameToLayer("UI"), true);

			// Even indices, the labels SelectNumText and AmountPriceText, anchor middle-left. Odd
			// indices, the values SelectNum and AmountPrice, anchor middle-center.
			m_SellParam[i].SetAnchor((i % 2 == 0) ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter);
			m_SellParam[i].SetAlignment(TextAlignment.Center);
			m_SellParam[i].SetShadow(false);
		}

		Vector3 PARAM_POS = new Vector3(-280.0f, -410.0f, -40.0f);

		m_SellParam[(int)SellParam.SelectNumText].transform.localPosition   = PARAM_POS + new Vector3(0.0f, 0.0f, 0.0f);
		// Each value sits 192 to the right of its label; the price row is 40 below the count row.
		m_SellParam[(int)SellParam.SelectNum].transform.localPosition       = PARAM_POS + new Vector3(192.0f, 0.0f, 0.0f);
		m_SellParam[(int)SellParam.AmountPriceText].transform.localPosition = PARAM_POS + new Vector3(0.0f, -40.0f, 0.0f);
		m_SellParam[(int)SellParam.AmountPrice].transform.localPosition     = PARAM_POS + new Vector3(192.0f, -40.0f, 0.0f);

		// 表示値の更新
		this.UpdateSellParam();

		// Run while the selection is still empty, so both tab badges start hidden.
		this.UpdateTabParam();

		const float LIST_OFFSET_Y = -85.0f;
		Vector2 DrawOffset = new Vector2(0.0f, LIST_OFFSET_Y);
		// The width 639 is also used to park inactive lists off to the side of the screen origin.
		Vector2 buttonSize = new Vector2(639.0f, 572.0f);//ui dialog size


		//アイテムリスト初期化
		m_MenuListTrailKrieger = new MenuListTrailKrieger(m_ParentScene);
		// 信頼度ソートの指定
		m_MenuListTrailKrieger.m_IsSelectableProc = this.IsSelectableProc;
		// All three lists share IsSelectableProc, SortPriorityProc and SelectItemCallback, so
		// grey-outs and selection numbers come from the one shared selection.
		m_MenuListTrailKrieger.SetSortPriorityProc(SortPriorityProc);
		m_MenuListTrailKrieger.Init( 
			 0.0f
			,new Vector2(60.0f,0.0f)
			,DrawOffset
			, buttonSize
			, this.SelectItemCallback
			, rule_Trail
			, false          // Direct
			, false          // EnableHelp
			, thumbnail
			,0
			);
		// Only the starting mode's list gets list phase 1, its count text and a slide-in. The
		// other lists get phase 0 and are parked.
		if(m_SellMode == SELL_MODE.TRAIL)
		{//TK用リストを作成
			m_MenuListTrailKrieger.SetItemNumTextEnable(true);
			m_MenuListTrailKrieger.SetListPhase(1);
			const float conDelay = 0.014f;
			// A total delay of 0.014 s is split across items. For example, 14 items give each item
			// a delay of 0.001 s.
			this.ListItemIn(
					m_MenuListTrailKrieger.GetItemRoot(),
					m_MenuListTrailKrieger.GetItemNum(),
					MenuStateBase.DIR.LEFT,
					conDelay / m_MenuListTrailKrieger.GetItemNum()
					);
		}
		else
		{//TK用リストを廃棄
			m_MenuListTrailKrieger.SetItemNumTextEnable(false);
			m_MenuListTrailKrieger.SetListPhase(0);
			Vector3 pos = m_MenuListTrailKrieger.GetItemRoot().transform.localPosition;
			// An inactive list's root is parked at SCREEN_ORIGIN_POS.x - 639 with its scroll
			// deactivated. ListOut reactivates it and moves it back when its tab is chosen.
			pos.x = GameDefine.SCREEN_ORIGIN_POS.x - buttonSize.x;
			m_MenuListTrailKrieger.GetItemRoot().transform.localPosition = pos;
			m_MenuListTrailKrieger.GetMenuScroll().gameObject.SetActive(false);
		}
		m_MenuListTrailKrieger.SetStatusProtectBtnEnable(false);
		m_MenuListTrailKrieger.SetTouchEndedSE( false );

		//アイテムリスト初期化
		m_MenuListParts = new MenuListParts(m_ParentScene);
		m_MenuListParts.m_IsSelectableProc = this.IsSelectableProc;
		m_MenuListParts.SetSortPriorityProc(SortPriorityProc);
		m_MenuListParts.Init( 
			 m_ParentScene
			,0.0f
			,new Vector2(60.0f,0.0f)
			,DrawOffset
			, buttonSize
			, this.SelectItemCallback
			, rule_Parts
			,false
			,thumbnail
			);
		if(m_SellMode == SELL_MODE.PARTS)
		{//Parts用リストを作成
			m_MenuListParts.SetItemNumTextEnable(true);
			m_MenuListParts.SetListPhase(1);
			const float conDelay = 0.014f;
			this.ListItemIn(
					m_MenuListParts.GetItemRoot(),
					m_MenuListParts.GetItemNum(),
					MenuStateBase.DIR.LEFT,
					conDelay/m_MenuListParts.GetItemNum()
					);
		}
		else
		{
			m_MenuListParts.SetItemNumTextEnable(false);
			m_MenuListParts.SetListPhase(0);
			Vector3 pos = m_MenuListParts.GetItemRoot().transform.localPosition;
			pos.x = GameDefine.SCREEN_ORIGIN_POS.x - buttonSize.x;
			m_MenuListParts.GetItemRoot().transform.localPosition = pos;
			m_MenuListParts.GetMenuScroll().gameObject.SetActive(false);
		}
		m_MenuListParts.SetTouchEndedSE( false );


		//アイテムリスト初期化
		m_MenuListChip = new MenuListChip(m_ParentScene);
		m_MenuListChip.m_IsSelectableProc = this.IsSelectableProc;
		m_MenuListChip.SetSortPriorityProc(SortPriorityProc);
		m_MenuListChip.Init( 
			 0.0f
			,new Vector2(60.0f,0.0f)
			,DrawOffset
			,buttonSize
			, this.SelectItemCallback
			, rule_Chip
			,false
			,thumbnail
			);
		if(m_SellMode == SELL_MODE.CHIP)
		{//Chip用リストを作成
			m_MenuListChip.SetItemNumTextEnable(true);
			m_MenuListChip.SetListPhase(1);
			const float conDelay = 0.014f;
			this.ListItemIn(
					m_MenuListChip.GetItemRoot(),
					m_MenuListChip.GetItemNum(),
					MenuStateBase.DIR.LEFT,
					conDelay/m_MenuListChip.GetItemNum()
					);
		}
		else
		{
			m_MenuListChip.SetItemNumTextEnable(false);
			m_MenuListChip.SetListPhase(0);
			Vector3 pos = m_MenuListChip.GetItemRoot().transform.localPosition;
			pos.x = GameDefine.SCREEN_ORIGIN_POS.x - buttonSize.x;
			m_MenuListChip.GetItemRoot().transform.localPosition =pos;
			m_MenuListChip.GetMenuScroll().gameObject.SetActive(false);
		}
		m_MenuListChip.SetStatusProtectBtnEnable(false);
		m_MenuListChip.SetTouchEndedSE( false );
		//========================
		// リセット/確定ボタンの作成

		//クリアボタン
		GameObject clearObj = MenuSceneBase.InstantiateMenuSsSprite();
		clearObj.transform.parent = m_ObjRoot.transform;
		m_ClearSprite = clearObj.GetComponent<MenuSprite>();
		m_ClearSprite.transform.localPosition = new Vector3(85.0f, -420.0f, -20.0f);
		m_ClearSprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		m_ClearSprite.SetPlayAtStart(false);
		m_ClearSprite.ChangeAnime("ssa/Dialog/assets/cmn_button_s_claer_ssa", 0);
		// The clear button and confirm button each register their own collision name and touch
		// handlers.
		m_ClearSprite.CreateCollision("SellItemClear");
		m_ClearSprite.m_TouchBeganProc = this.SelectItemClearBeganProc;
		m_ClearSprite.m_TouchEndedProc = this.SelectItemClearEndedProc;


		// Sets the clear button's idle frame for the current, empty selection.
		this.UpdateClearBtn();

		//決定ボタン
		GameObject finshObj = MenuSceneBase.InstantiateMenuSsSprite();
		finshObj.transform.parent = m_ObjRoot.transform;
		m_FinishSprite = finshObj.GetComponent<MenuSprite>();
		m_FinishSprite.transform.localPosition = new Vector3(220.0f, -420.0f, -20.0f);
		m_FinishSprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		m_FinishSprite.SetPlayAtStart(false);
		m_FinishSprite.ChangeAnime("ssa/Dialog/assets/cmn_button_s_kettei_ssa", 0);
		m_FinishSprite.CreateCollision("SellItemFinish");
		m_FinishSprite.m_TouchBeganProc = this.SelectItemFinishBeganProc;
		m_FinishSprite.m_TouchEndedProc = this.SelectItemFinishEndedProc;

        // 土台下画像の作成
        GameObject downObj = MenuSceneBase.InstantiateMenuSsSprite();
        downObj.transform.parent = m_ObjRoot.transform;
        m_LowerBGSprite = downObj.GetComponent<MenuSprite>();
        m_LowerBGSprite.transform.localPosition = new Vector3(GameDefine.SCREEN_ORIGIN_POS.x, GameDefine.SCREEN_ORIGIN_POS.y, -5.0f);
        m_LowerBGSprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        m_LowerBGSprite.SetPlayAtStart(false);
        m_LowerBGSprite.ChangeAnime("ssa/Menu/List/assets/bottom_waku_anime_1_ssa", 0);

		//--黒プレートの初期化--

		m_BlackPlate = ColorPlate.Create(m_ObjRoot, "ColorPlate");
		// A full-screen 649 by 1146 plate, 80% black, on the Top layer, hidden until SellDialog
		// shows it.
		m_BlackPlate.SetPosition(new Vector3(0.0f, 0.0f, -980.0f));
		m_BlackPlate.SetSize(649.0f, 1146.0f);
		m_BlackPlate.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.8f));
		m_BlackPlate.SetVisible(false);
		m_BlackPlate.gameObject.layer = LayerMask.NameToLayer("Top");

		//確認ダイアログの初期化
		m_SellItemDialog = new SellItemDialog(this);
		// The dialog is built only after m_ObjRoot exists, because its base constructor parents to
		// it. Its Yes/No result drives SellConnect or a return to Update.
		m_SellItemDialog.SetYesNoBtnProc(this.SellItemDailogProc);

		m_Help = ShortHelp.Create(m_ObjRoot);
		m_Help.SetYPos(312.0f);
		m_Help.SetText(StringTable.Instance.GetText("menu_shorthelp_016"));
		m_Help.SetVisible(false);

		// Update ticks this timer once per frame in every phase.
		TextBlinkTimer.Init(true);

		//フェード初期化
		m_ParentScene.MenuFadeIn(0.2f, 0.0f);
	}
	#region 見た目の描画テスト用

	private void SetButtonEnable(bool enable)
	{
		// Disabling also pauses the help text's scrolling, and enabling resumes it, alongside the
		// scene buttons and the circle menu.
		m_ParentScene.SetButtonEnable(enable);
		CircleMenu.Instance.SetEnable(enable);
		m_Help.SetScrollPause(enable == false);
	}

	private void InitSellTopic()
	{
		string text = string.Empty;

		switch (m_SellMode)
		{
			case SELL_MODE.TRAIL: text = "トレイルクリーガーばいきゃく"; break;
			case SELL_MODE.PARTS: text = "パーツばいきゃく"; break;
			case SELL_MODE.CHIP: text = "カスタムチップばいきゃく"; break;
		}

		m_SellTopic.SetText(text);
	}

	/// <summary>
	/// Sums the _PRICE entry of each selected item; entries without that key add nothing. For
	/// example, prices of 300 and 1200 give 1500.
	/// </summary>
	private void UpdateSellParam()
	{
		// 額面価格を計算する
		int price = 0;
		foreach (DrawItem item in m_SellItemList)
		{
			if (item.data.ContainsKey((int)DrawItem.DATA_INDEX._PRICE))
			{
				price += item.data[(int)DrawItem.DATA_INDEX._PRICE];
			}
		}

		// 表示データの更新
		m_AmountPrice = price;
		m_SellParam[(int)SellParam.SelectNumText].SetText(StringTable.Instance.GetText("menu_sell_word_sentaku"));
		// The "/10" matches the cap enforced in SelectItemCallback and IsSelectableProc.
		m_SellParam[(int)SellParam.SelectNum].SetText(m_SellItemList.Count + "/10");
		m_SellParam[(int)SellParam.AmountPriceText].SetText(StringTable.Instance.GetText("menu_sell_word_goukei"));
		m_SellParam[(int)SellParam.AmountPrice].SetText(UtilityFunc.ToStringSeparate(price));
	}

	private void UpdateTabParam()
	{
		// Counts picks per type into slots indexed by SELL_MODE. Only the first MAX slots, TRAIL
		// and PARTS, are pushed to tab badges.
		int[] selectIndex = new int[3] {0,0,0};
		int sellNum = m_SellItemList.Count;
		for(int i=0;i<sellNum;i+=1)
		{
			switch ((DrawItem.DATA_TYPE)m_SellItemList[i].data[(int)DrawItem.DATA_INDEX._TYPE])
			{
				case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER:
					selectIndex[(int)SELL_MODE.TRAIL]+=1;
					break;
				case DrawItem.DATA_TYPE.USER_HAS_PARTS:
					selectIndex[(int)SELL_MODE.PARTS]+=1;
					break;
				case DrawItem.DATA_TYPE.USER_HAS_CHIP:
					selectIndex[(int)SELL_MODE.CHIP]+=1;
					break;
			}
		}
		int tabnum = (int)SELL_MODE.MAX;
		for(int i=0;i<tabnum;i+=1)
		{
			m_SellTab[i].SetSelectNumText(selectIndex[i]);
		}
	}

	private void UpdateClearBtn()
	{
		// Picks the idle frame by whether anything is selected. SelectItemClearBeganProc likewise
		// plays the press animation only when the list is non-empty.
		if (m_SellItemList.Count != 0) m_ClearSprite.Stop(9);
		else m_ClearSprite.Stop(20);
	}

    #endregion //見た目の描画テスト用

    //---------------------------------------------------------------------------
    /**
     * @brief アイテムの選択状態を返す
     */
    //---------------------------------------------------------------------------
    private DrawItem.SELECTABLE IsSelectableProc(DrawItem item)
	{
		// 売却選択番号があれば返す
		int res = this.IsItemSellSelected(item);
		// The already-selected check must come first. A picked item then keeps showing its pick
		// number even after the 10-item cap is reached, so it can still be tapped to deselect.
		// Index 0 maps to ALREADY_SELECT_NUMBER, index 1 to the next value, and so on.
		if (res != -1)
		{
			return DrawItem.SELECTABLE.ALREADY_SELECT_NUMBER + this.IsItemSellSelected(item);
		}

		// 保護状態を確認
		int dataIndex = DrawItem.GetDataTypeEachIdKey((DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA_INDEX._TYPE], true);
		// The key comes from GetDataTypeEachIdKey for the item's type, and its value is the id
		// used for the owner-table lookups below. Checks run in this order: already selected,
		// protected, in party, then the cap.
		int dataID = item.data[dataIndex];
		switch ((DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA_INDEX._TYPE])
		{
			case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER:
				{//TK
					T_user_has_robot userHasRobot = UserHasTrailKriegerManager.Get(dataID);
					if (bool.Parse(userHasRobot.is_protected))
					{
						// Protected entries are greyed out even while there is room left.
						return DrawItem.SELECTABLE.GRAY_OUT;
					}
				}
				break;
			case DrawItem.DATA_TYPE.USER_HAS_PARTS:
				{//パーツ
					// Parts have no protection lookup here.
					;
				}
				break;
			case DrawItem.DATA_TYPE.USER_HAS_CHIP:
				{//チップ
					T_user_has_custom_tip userHasChip = UserHasChipManager.Get(dataID);
					if (bool.Parse(userHasChip.is_protected))
					{
						return DrawItem.SELECTABLE.GRAY_OUT;
					}
				}
				break;
		}

		// Runs after the protection check, so a protected party member reports GRAY_OUT rather
		// than ALREADY_PARTY_GRAY_OUT.
		if (IsItemPartySelected(item))
		{
			return DrawItem.SELECTABLE.ALREADY_PARTY_GRAY_OUT;
		}

		// 十件以上除外
		if(m_SellItemList.Count >= 10)
		{
			// Once 10 items are picked, every unpicked item is greyed out.
			return DrawItem.SELECTABLE.GRAY_OUT;
		}

		return DrawItem.SELECTABLE.CAN;
	}
	
	/// <summary>
	/// Rarity 1 or 5 gives priority 3 and any other rarity gives 2; for example, rarity 4 returns
	/// 2.
	/// </summary>
	private int SortPriorityProc(DrawItem item)
	{
		if( (item.data[(int)DrawItem.DATA_INDEX._RARITY] == 1) || (item.data[(int)DrawItem.DATA_INDEX._RARITY] == 5) )
		{
			return 3;
		}
		return 2;
	}

	private bool IsItemPartySelected(DrawItem item)
	{
		// Only type-slot value 3 is checked. It matches when any party unit's m_UserTrailKriegerId
		// equals the item's _TRAIL_ID.
		if (item.data[(int)DrawItem.DATA_INDEX._TYPE] == 3) // Trail
		{
			// 編成済みか？
			List<PartyUnitData> partydata = PartyUnitManager.data.Get();
			foreach (PartyUnitData unitData in partydata)
			{
				if (unitData.m_UserTrailKriegerId == item.data[(int)DrawItem.DATA_INDEX._TRAIL_ID])
				{
					return true;
				}
			}
		}

		return false;
	}

	private bool IsItemProtected(DrawItem item)
	{
		// Type-slot values 3 and 9 read is_protected from their owner tables; any other type
		// counts as unprotected.
		if(item.data[(int)DrawItem.DATA_INDEX._TYPE] == 3) // Trail
		{
			T_user_has_robot userHasRobot = UserHasTrailKriegerManager.Get(item.data[(int)DrawItem.DATA_INDEX._TRAIL_ID]);
			return bool.Parse(userHasRobot.is_protected);
		}
		else if (item.data[(int)DrawItem.DATA_INDEX._TYPE] == 9) // Chip
		{
			T_user_has_custom_tip userHasChip = UserHasChipManager.Get(item.data[(int)DrawItem.DATA_INDEX._CHIP_ID]);
			return bool.Parse(userHasChip.is_protected);
		}

		return false;
	}

	// 選択した売却リストに男DataItemと同じIDが無いか検索する
	private int IsItemSellSelected(DrawItem item)
	{
		// Chooses the id key by type and returns the item's index in m_SellItemList, or -1 when it
		// is absent or its type is not handled.
		switch ((DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA_INDEX._TYPE])
		{
			case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER: return this.IsDataSellSelected(item.data[(int)DrawItem.DATA_INDEX._TRAIL_ID], (int)DrawItem.DATA_INDEX._TRAIL_ID);
			case DrawItem.DATA_TYPE.USER_HAS_PARTS       : return this.IsDataSellSelected(item.data[(int)DrawItem.DATA_INDEX._PARTS_ID], (int)DrawItem.DATA_INDEX._PARTS_ID);
			case DrawItem.DATA_TYPE.USER_HAS_CHIP        : return this.IsDataSellSelected(item.data[(int)DrawItem.DATA_INDEX._CHIP_ID ], (int)DrawItem.DATA_INDEX._CHIP_ID);
		}
		return -1;
	}
	private int IsDataSellSelected(int data, int data_idx)
	{
		// Returns the first entry that has the key and an equal value; entries lacking the key are
		// skipped by ContainsKey.
		int count = m_SellItemList.Count;
		for (int i = 0; i < count; i++)
		{
			if (m_SellItemList[i].data.ContainsKey(data_idx) &&
				m_SellItemList[i].data[data_idx] == data)
			{
				return i;
			}
		}
		return -1;
	}
	//---------------------------------------------------------------------------
	/** 
	 * @brief   選択リストのレア度が高いアイテム（★4以上）のリストを取得する
	 */
	//---------------------------------------------------------------------------
	private List<DrawItem> GetSellSelectedHighRare(int high_rare_min = 4)
	{
		// Returns copies; callers here use only the count.
		List<DrawItem> output = new List<DrawItem>();
		int count = m_SellItemList.Count;
		for(int i=0;i<count;i+=1)
		{
			switch ((DrawItem.DATA_TYPE)m_SellItemList[i].data[(int)DrawItem.DATA_INDEX._TYPE])
			{
			case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER:
				{//レアチェック
					// Rarity is read from the master table and parsed from its string form for
					// each type.
					M_robot robot = RobotTable.Get(m_SellItemList[i].data[(int)DrawItem.DATA.TRAILKRIEGER_ID]);
					if(int.Parse(robot.rarity) >= high_rare_min)
					{//itemclone
						output.Add(new DrawItem(m_SellItemList[i],false));
					}
				}
				break;
			case DrawItem.DATA_TYPE.USER_HAS_PARTS:
				{//レアチェック
					M_robot_parts robot_parts = RobotPartsTable.Get(m_SellItemList[i].data[(int)DrawItem.DATA.PARTS_ID].ToString());
					if(int.Parse(robot_parts.rarity) >= high_rare_min)
					{//itemclone
						output.Add(new DrawItem(m_SellItemList[i],false));
					}
				}
				break;
			case DrawItem.DATA_TYPE.USER_HAS_CHIP:
				{//高レアを検索
					M_custom_tip chip = ChipTable.Get(m_SellItemList[i].data[(int)DrawItem.DATA.CHIP_ID]);
					if(int.Parse(chip.rarity) >= high_rare_min)
					{//itemclone
						output.Add(new DrawItem(m_SellItemList[i],false));
					}
				}
				break;
			}
			
		}
		return output;
	}
	private List<DrawItem> GetSellSelectedChipEquiped()
	{
		// Only trail krieger entries are inspected; parts and chips are never added.
		List<DrawItem> output = new List<DrawItem>();
		int count = m_SellItemList.Count;
		for(int i=0;i<count;i+=1)
		{
			if ((DrawItem.DATA_TYPE)m_SellItemList[i].data[(int)DrawItem.DATA_INDEX._TYPE] == DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER)
			{
				T_user_has_robot userHasRobot = UserHasTrailKriegerManager.Get(m_SellItemList[i].data[(int)DrawItem.DATA_INDEX._TRAIL_ID]);
				// A robot with zero slots is skipped before any slot is read.
				if(int.Parse(userHasRobot.custom_tip_slot) == 0){
					//スロットが無ければ調べない
					continue;
				}
				int loop = int.Parse(userHasRobot.custom_tip_slot);
				for(int c_slot=0;c_slot<loop;c_slot+=1)
				{//何か受けていたら除外
					// Any slot whose id is not -1 marks the robot.
					if( int.Parse(userHasRobot.custom_tip_id[c_slot]) != -1){
						output.Add(new DrawItem(m_SellItemList[i],false));
						// Stops at the first such slot, so each robot is added at most once.
						break;// for c_slot
					}
				}

			}
		}
		return output;
	}
	//---------------------------------------------------------------------------
	/**
	 * @brief	各種ボタン/イベント系
	 */
	//---------------------------------------------------------------------------

	private void TabTouchBeganProc(MenuSpriteBase sprite)
	{
		// Ignored outside Update or while a detail view is open.
		if (this.GetButtonEnable() == false)
		{
			return;
		}

		// 現在のタブ以外で押下状態のセット
		int tab_num = (int)SELL_MODE.MAX;
		int sel = -1;
		// Stops at the first match, and the current tab is skipped, so pressing the tab already
		// shown plays no press animation.
		for (int i = 0; i < tab_num && sel == -1; i++)
		{
			if ((int)m_SellMode != i &&
				m_SellTab[i].GetTouchState() == TouchScreen.TouchState.Began)
			{
				sel = i;
			}
		} // for

        if (sel != -1)
        {
            // Marking the tab active here is what TabTouchEndedProc later requires before it
            // commits the switch.
            this.SetSelectTabBtnAnim((SELL_MODE)sel, true);
        }
    }

	private void TabTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if (this.GetButtonEnable() == false)
		{
			return;
		}

		int tab_num = (int)SELL_MODE.MAX;
		int sel = -1;
		// The released sprite's collision name identifies the tab, since both tabs share this
		// handler.
		string colName = sprite.GetCollisionName();
		// 開始時と同じコリジョンか調べる
		for (int i = 0; i < tab_num && sel == -1; i++)
		{
			if (colName == m_SellTab[i].GetCollisionName())
			{
				sel = i;
			}
		} // for

		// Releasing the tab already shown does nothing.
		if (sel != -1 && sel != (int)m_SellMode)
		{
			// 指定のボタンがタッチされ、かつ選択中のタブではない
			if (state == TouchScreen.TouchState.Ended &&
				m_SellTab[sel].m_IsActive)
			{
				// タッチ終点で入力あり
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);

				// m_SellMode stays unchanged until ListIn, so ListOut still knows which list to
				// slide out.
				m_SellModeNext = (SELL_MODE)sel;
				this.SetPhase((int)Phase.ListOut);

				// Highlights only the chosen tab and un-highlights the other.
				for (int i = 0; i < tab_num; i++)
				{
					this.SetSelectTabBtnAnim((SELL_MODE)i, (sel == i));
				}
				// Adds a log entry for a switch to TRAIL or PARTS; a switch to CHIP adds none.
				switch(m_SellModeNext)
				{
					case SELL_MODE.TRAIL:
						LogManager.AddLog(LogFormat.ResultsPointId("98"));				
						break;
					case SELL_MODE.PARTS:
						LogManager.AddLog(LogFormat.ResultsPointId("99"));				
						break;
				}
			}
			else
			{
				// いずれのタブもタップ情報なし--現在のタブの値にもどす
				for (int i = 0; i < tab_num; i++)
				{
					// A release that is not a valid Ended touch puts the highlight back on the
					// current tab.
					this.SetSelectTabBtnAnim((SELL_MODE)i, (int)m_SellMode == i);
				}
			}
		}
	}

	// 指定のタブを指定の状態に変更する
	private void SetSelectTabBtnAnim(SELL_MODE tab, bool active)
	{
		// There are four cases. Turning on from off plays frames 10 to 13; staying on plays
		// nothing; turning off from on plays 13 to 19; staying off plays 0 to 9.
		int sel = (int)tab;
		MenuSprite tabSp = m_SellTab[sel].m_TabSprite;

		bool bak_active = m_SellTab[sel].m_IsActive;
		m_SellTab[sel].m_IsActive = active;

		if (active == true)
		{
			if (bak_active == false)
			{
				tabSp.Play(10, 13, false);
			}
		}
		else
		{
			if (bak_active == true)
			{
				tabSp.Play(13, 19, false);
			}
			else
			{
				tabSp.Play(0, 9, false);
			}
		}
	}

	//---------------------------------------------------------------
    //リスト系
    
	//リスト形式切り替え
	private void ListSwitchBeganProc(MenuSpriteBase sprite)
	{
		if (this.GetButtonEnable() == false)
		{
			return;
		}

		// Press animation only; the switch itself happens on release.
		m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play(10, 15, false);
	}
	private void ListSwitchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if (this.GetButtonEnable() == false)
		{
			return;
		}

		m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play(0, 5, false);

		// All three lists switch together, so hidden lists match the shown one when their tab is
		// opened later.
		if (GetPhase() == (int)Phase.Update && state == TouchScreen.TouchState.Ended)
		{
			m_MenuListBtn.SetSwitchAnim();
			m_MenuListTrailKrieger.ListSwitch();
			m_MenuListParts.ListSwitch();
			m_MenuListChip.ListSwitch();
		}
	}

	// ソートタイプ切り替え
	private void ListSortBeganProc(MenuSpriteBase sprite)
	{
		// The sort handlers do not check GetButtonEnable, so the press animation plays in any
		// phase. The dialog itself opens only in Update on an Ended touch.
		m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play(10, 15, false);
	}

	private void ListSortEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play(0, 5, false);

		if (GetPhase() == (int)Phase.Update && state == TouchScreen.TouchState.Ended)
		{
			this.SetPhase((int)Phase.SortDialog);
		}
	}

	// アイテムを選択したときの動作
	private void SelectItemCallback(DrawItem item)
	{
		// Guards run in order: input allowed, not in a party, not protected. Only then is the pick
		// toggled.
		if (this.GetButtonEnable() == false)
		{
			return;
		}

		if (this.IsItemPartySelected(item))
		{
			return;
		}

		if (this.IsItemProtected(item))
		{
			return;
		}

		LogManager.AddLog(LogFormat.ResultsPointId("97"));

		// 予備選択状態一覧に既にあれば削除
		int res = this.IsItemSellSelected(item);
		// Toggling removes an item that is already picked, which shifts the selection numbers of
		// later picks down by one.
		if (res != -1)
		{
			SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
			m_SellItemList.RemoveAt(res);
		}
		else
		{
			// 予備選択状態一覧に存在しない場合
			if (m_SellItemList.Count < 10)
			{
				// An eleventh pick falls through without sound or change.
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				// The price is written into the list's item before it is copied, so the copy
				// carries the _PRICE that UpdateSellParam sums.
				DrawItem.SetPrice(ref item); //売却額を決めておく
				m_SellItemList.Add(new DrawItem(item,false));
			}
		}
		// シートの更新
		m_MenuListTrailKrieger.UpdateDrawItemList();
		m_MenuListParts.UpdateDrawItemList();
		m_MenuListChip.UpdateDrawItemList();

		//--- シートの更新
		this.UpdateSellParam();
		this.UpdateTabParam();
		this.UpdateClearBtn();
	}

	private bool ListSwitchProc()
	{
		if (GetPhase() == (int)Phase.Update)
		{
			m_MenuListTrailKrieger.ListSwitch();
			m_MenuListParts.ListSwitch();
			m_MenuListChip.ListSwitch();
			return true;
		}
		return false;
	}

	// クリアボタン
	private void SelectItemClearBeganProc(MenuSpriteBase sprite)
	{
		if (this.GetButtonEnable() == false)
		{
			return;
		}

        // No press animation when there is nothing to clear.
        if (m_SellItemList.Count != 0) m_ClearSprite.Play(10, 13, false);
    }

	private void SelectItemClearEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if (this.GetButtonEnable() == false)
		{
			return;
		}

		// An Ended touch clears the selection. Any other release only plays the release animation,
		// and only when the list is non-empty.
		if (state == TouchScreen.TouchState.Ended)
		{
			LogManager.AddLog(LogFormat.ResultsPointId("101"));

			if (m_SellItemList.Count != 0)
			{
				SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
			}

			// Runs even on an empty list; the refresh calls that follow then leave the display
			// unchanged.
			m_SellItemList.Clear();
			m_MenuListTrailKrieger.UpdateDrawItemList();
			m_MenuListParts.UpdateDrawItemList();
			m_MenuListChip.UpdateDrawItemList();
		
			//--- シートの更新
			this.UpdateSellParam();
			this.UpdateTabParam();
			this.UpdateClearBtn();
		}
		else
		{
			if (m_SellItemList.Count != 0) m_ClearSprite.Play(13, 19, false);
        }
    }

	// 売却ボタン
	private void SelectItemFinishBeganProc(MenuSpriteBase sprite)
	{
		if (this.GetButtonEnable() == false)
		{
			return;
		}

        // 押下アニメーション
        m_FinishSprite.Play(10, 13, false);
	}

	private void SelectItemFinishEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if (this.GetButtonEnable() == false)
		{
			return;
		}

        // 押下を離した際のアニメーション
        m_FinishSprite.Play(13, 19, false);

		// Needs at least one pick and an Ended touch. The press and release animations still play
		// when nothing is picked.
		if (GetPhase() == (int)Phase.Update)
		{
			if ( 0 < m_SellItemList.Count && 
				 state == TouchScreen.TouchState.Ended )
			{
				// 売却候補が１つ以上で、売却したい対象を選択完了した風
				LogManager.AddLog(LogFormat.ResultsPointId("100"));
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				this.SetPhase((int)Phase.SellDialog);
			}
		}
	}

	private void SellItemDailogProc(bool isYes)
	{
		// Yes keeps input disabled and the plate visible through SellConnect; No restores both and
		// returns to Update.
		if (isYes)
		{
			// 確認ダイアログ表示中、取消以外のＯＫならこっち
			this.SetPhase((int)Phase.SellConnect);
		}
		else
		{
			// 取消の場合
			this.SetButtonEnable(true);	
			m_BlackPlate.SetVisible(false);
			this.SetPhase((int)Phase.Update);
		}
	}

	
	//---------------------------------------------------------------------------
	/**
	 * @brief	毎フレーム処理
	 */
	//---------------------------------------------------------------------------
	public override void Update() 
	{
		// Ticked before the phase switch, so blinking continues in every phase.
		TextBlinkTimer.UpdateTimer();

		switch ((Phase)GetPhase())
		{
			// インフェーズ
			case Phase.In:
				{
					// Input stays blocked until the in-transition time has passed; the help text
					// appears at the same moment.
					if (this.GetPhaseSec() > StateChangeSec)
					{
						m_Help.SetVisible(true);
						this.SetPhase((int)Phase.Update);
					}
				}
				break;

			// アップデートフェーズ
			case Phase.Update:
				//アイテムリスト
				m_MenuListTrailKrieger.ListUpdate();
				m_MenuListParts.ListUpdate();
				m_MenuListChip.ListUpdate();
				// A detail view opened in any list moves to Detail and pauses the help scroll.
				if(m_MenuListTrailKrieger.IsViewDetail() || 
				   m_MenuListParts.IsViewDetail() ||
				   m_MenuListChip.IsViewDetail())
				{//詳細表示
					m_Help.SetScrollPause(true);
					this.SetPhase((int)Phase.Detail);
				}
				break;
				// 詳細表示時
			case Phase.Detail:
				// アイテムリスト
				m_MenuListTrailKrieger.ListUpdate();
				m_MenuListParts.ListUpdate();
				m_MenuListChip.ListUpdate();

				// ヘルプの自動スクロールを再開する
				if (m_MenuListTrailKrieger.IsViewDetail() == false &&
					m_MenuListParts.IsViewDetail() == false &&
					m_MenuListChip.IsViewDetail() == false)
				{
					m_Help.SetScrollPause(false);
					this.SetPhase((int)Phase.Update);
				}
				break;

			case Phase.SellDialog:
				// IsInitPhase makes this setup run once per entry. The phase then idles until the
				// dialog callback changes it.
				if (this.IsInitPhase())
				{
					m_BlackPlate.SetVisible(true);
					// 確認ダイアログの表示状態にする
					this.SetButtonEnable(false);
					m_SellItemDialog.SetIn();
				}
				break;

			// 選択中アイテムの売却を確定したとき
			case Phase.SellConnect:
				if (this.IsInitPhase())
				{
					// Builds one comma-separated id string per type. For example, trail ids 12 and
					// 34 and chip id 7 give "12,34", "" and "7".
					string trailKriegerIds = string.Empty;
					string partsIds = string.Empty;
					string chipIds = string.Empty;

					foreach (DrawItem item in m_SellItemList)
					{
						switch ((DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA_INDEX._TYPE])
						{
							case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER:
								if (trailKriegerIds != string.Empty)
								{
									trailKriegerIds += ",";
								}
								trailKriegerIds += item.data[(int)DrawItem.DATA_INDEX._TRAIL_ID].ToString();
								break;
							case DrawItem.DATA_TYPE.USER_HAS_PARTS:
								if (partsIds != string.Empty)
								{
									partsIds += ",";
								}
								partsIds += item.data[(int)DrawItem.DATA_INDEX._PARTS_ID].ToString();
								break;
							case DrawItem.DATA_TYPE.USER_HAS_CHIP:
								if (chipIds != string.Empty)
								{
									chipIds += ",";
								}
								chipIds += item.data[(int)DrawItem.DATA_INDEX._CHIP_ID].ToString();
								break;
						}
					}

					// The connecting indicator is turned off at the start of the response
					// callback, before either branch runs.
					m_ParentScene.SetActiveConnecting(true);
					ConnectSell connect = new ConnectSell(
						m_ParentScene,
						trailKriegerIds,
						partsIds,
						chipIds,
						(connect2, response) =>
						{
							m_ParentScene.SetActiveConnecting(false);
							if (response.result)
							{
								// 売却成功
								Debug.Log("ConnectSell success !!");
								this.SetPhase((int)Phase.SellResult);
							}
							else
							{
								// エラー表示
								m_ParentScene.GetMenuMessageDialog().PlaySE();
								m_ParentScene.DispMessageDialog(
									response.error,
									MenuMessageDialog.Type.Ok,
									(isYes) =>
									{//ダイアログが閉じる処理
										// The error path keeps the selection, so the same items
										// can be confirmed again.
										this.SetPhase((int)Phase.Update);
										this.SetButtonEnable(true);
										m_BlackPlate.SetVisible(false);
									}
								);
							}
						}
					);
				}
				break;

			// 売却結果表示
			case Phase.SellResult:
				if (this.IsInitPhase())
				{

					SoundPlayer.PlaySE(Sound.SE.SE048_MN_SELL);
					m_ParentScene.DispMessageDialog(
							StringTable.Instance.GetText("dialog_label_sell_result"),
							StringTable.Instance.GetFormat("dialog_text_sell_result", m_AmountPrice.ToString()),
							MenuMessageDialog.Type.Ok
							, (isYes) =>
							{
								// Zeroed here as well, although the UpdateSellParam call below
								// recomputes it from the cleared list anyway.
								m_AmountPrice = 0;
								//-- 売却リストにあるIDのアイテムを削除
								foreach (DrawItem item in m_SellItemList)
								{
									switch ((DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA_INDEX._TYPE])
									{
										case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER:
											// Each sold entry is removed from its own list by id
											// and key before the selection is cleared.
											m_MenuListTrailKrieger.Remove(item.data[(int)DrawItem.DATA_INDEX._TRAIL_ID], (int)DrawItem.DATA_INDEX._TRAIL_ID);
											break;
										case DrawItem.DATA_TYPE.USER_HAS_PARTS:
											m_MenuListParts.Remove(item.data[(int)DrawItem.DATA_INDEX._PARTS_ID], (int)DrawItem.DATA_INDEX._PARTS_ID);
											break;
										case DrawItem.DATA_TYPE.USER_HAS_CHIP:
											m_MenuListChip.Remove(item.data[(int)DrawItem.DATA_INDEX._CHIP_ID], (int)DrawItem.DATA_INDEX._CHIP_ID);
											break;
									}


								}

								//-- 売却リストは削除する
								m_SellItemList.Clear();

								// Lists are redrawn with the sold items gone and every remaining
								// item unselected.
								m_MenuListTrailKrieger.UpdateDrawItemList(true,false);
								m_MenuListParts.UpdateDrawItemList(true,false);
								m_MenuListChip.UpdateDrawItemList(true, false);

								//--- シートの更新
								this.UpdateSellParam();
								this.UpdateTabParam();
								this.UpdateClearBtn();

								// Restores input and hides the plate that SellDialog showed.
								this.SetButtonEnable(true);
								m_BlackPlate.SetVisible(false);//Blackplate for UI
								this.SetPhase((int)Phase.Update);
							}
							, 0
						);
				}
				break;

			case Phase.SortDialog:
				{
					if (this.IsInitPhase())
					{
						// Input is disabled for as long as the sort dialog is open.
						this.SetButtonEnable(false);
						m_SortDialog.SetIn(true);
					}

					//ソートダイアログ更新-->呼ばれる
					GameDefine.SORT_RULE res = m_SortDialog.GetSelectSort();
					// Polled each frame; NONE means no new choice has been made since the last one
					// was applied.
					if (res != GameDefine.SORT_RULE.NONE)
					{
						// A rule is applied only to lists whose view accepts it, so one choice can
						// leave another list on its previous sort.
						if(SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.TRAIL_SELL ,res))
						{
						// リストのソートをする
							m_MenuListTrailKrieger.DataListSort(res);
						}
						if(SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.PARTS_SELL ,res))
						{
							m_MenuListParts.DataListSort(res);
						}
						if(SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.CHIP_SELL ,res))
						{
							m_MenuListChip.DataListSort(res);
						}

						// The button label follows the current mode's list; PRICE is used if the
						// mode matches no case.
						GameDefine.SORT_RULE saveres = GameDefine.SORT_RULE.PRICE;

						switch(m_SellMode)
						{
							case SELL_MODE.TRAIL:
								saveres= m_MenuListTrailKrieger.GetLastSort();
								break;
							case SELL_MODE.PARTS:
								saveres= m_MenuListParts.GetLastSort();
								break;
							case SELL_MODE.CHIP:
								saveres= m_MenuListChip.GetLastSort();
								break;
						}
						m_MenuListTrailKrieger.UpdateDrawItemList(true,false);
						m_MenuListParts.UpdateDrawItemList(true,false);
						m_MenuListChip.UpdateDrawItemList(true, false);

						m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(saveres));
						// Resetting to NONE stops the same choice from being applied again next
						// frame.
						m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);

					}
					else if (m_SortDialog.GetOK())
					{
						// OK closes the dialog and restores input.
						this.SetButtonEnable(true);
						m_SortDialog.SetOut();
						this.SetPhase((int)Phase.Update);
					}
				}
				break;

			// 一覧モードに移行
			case Phase.ListOut:
				// リストモード切替え
				if (this.IsInitPhase())
				{
					// Slides out the current list and sets every list to phase 0, so none takes
					// input during the swap.
					switch (m_SellMode)
					{
						case SELL_MODE.TRAIL:
							this.ListItemOut(m_MenuListTrailKrieger.GetItemRoot(),
								m_MenuListTrailKrieger.GetItemNum(),
								MenuStateBase.DIR.LEFT,
								0.003f, //キーアニメ
								false,true,false);
								break;
						case SELL_MODE.PARTS:
							this.ListItemOut(m_MenuListParts.GetItemRoot(),
								m_MenuListParts.GetItemNum(),
								MenuStateBase.DIR.LEFT,
								0.003f,//キーアニメ
								false,true,false);
								break;
						case SELL_MODE.CHIP:
							this.ListItemOut(m_MenuListChip.GetItemRoot(),
								m_MenuListChip.GetItemNum(),
								MenuStateBase.DIR.LEFT,
								0.003f,//キーアニメ
								false,true,false);
								break;
					}
					m_MenuListTrailKrieger.SetListPhase(0);
					m_MenuListParts.SetListPhase(0);
					m_MenuListChip.SetListPhase(0);
				}
				// After the out-transition time, the next list is refreshed, slid in and its root
				// reset to the origin.
				if (this.GetPhaseSec() > StateChangeSec)
				{
					Vector3 pos = Vector3.zero;
					MenuScroll menuScroll = null;
					switch (m_SellModeNext)
					{
						case SELL_MODE.TRAIL:
							m_MenuListTrailKrieger.UpdateDrawItemList(true, false);
							this.ListItemIn(
								m_MenuListTrailKrieger.GetItemRoot(),
								m_MenuListTrailKrieger.GetItemNum(),
								MenuStateBase.DIR.LEFT,
								0.003f
								);

							m_MenuListTrailKrieger.GetItemRoot().transform.localPosition = pos;
							menuScroll = m_MenuListTrailKrieger.GetMenuScroll();
							break;
						case SELL_MODE.PARTS:
							m_MenuListParts.UpdateDrawItemList(true, false);
							this.ListItemIn(
								m_MenuListParts.GetItemRoot(),
								m_MenuListParts.GetItemNum(),
								MenuStateBase.DIR.LEFT,
								0.003f
								);

							m_MenuListParts.GetItemRoot().transform.localPosition = pos;
							menuScroll = m_MenuListParts.GetMenuScroll();
							break;
						case SELL_MODE.CHIP:
							m_MenuListChip.UpdateDrawItemList(true, false);
							this.ListItemIn(
								m_MenuListChip.GetItemRoot(),
								m_MenuListChip.GetItemNum(),
								MenuStateBase.DIR.LEFT,
								0.003f
								);

							m_MenuListChip.GetItemRoot().transform.localPosition = pos;
							menuScroll = m_MenuListChip.GetMenuScroll();
							break;
					}
					// The incoming list's scroll is enabled, its speed cleared and its position
					// recomputed.
					menuScroll.gameObject.SetActive(true);
					menuScroll.ClearScrollSpeed();
					menuScroll.UpdateScroll();
					// The outgoing list is moved to x -640 and deactivated. This assumes the two
					// modes differ, as TabTouchEndedProc ensures; with equal modes the list just
					// brought in would be hidden again.
					pos.x -= 640.0f;

					switch (m_SellMode)
					{
						case SELL_MODE.TRAIL:
							m_MenuListTrailKrieger.GetItemRoot().transform.localPosition = pos;
							m_MenuListTrailKrieger.GetItemRoot().gameObject.SetActive(false);
							m_MenuListTrailKrieger.GetMenuScroll().gameObject.SetActive(false);
							m_MenuListTrailKrieger.SetItemNumTextEnable(false);
							break;
						case SELL_MODE.PARTS:
							m_MenuListParts.GetItemRoot().transform.localPosition = pos;
							m_MenuListParts.GetItemRoot().gameObject.SetActive(false);
							m_MenuListParts.GetMenuScroll().gameObject.SetActive(false);
							m_MenuListParts.SetItemNumTextEnable(false);
							break;
						case SELL_MODE.CHIP:
							m_MenuListChip.GetItemRoot().transform.localPosition = pos;
							m_MenuListChip.GetItemRoot().gameObject.SetActive(false);
							m_MenuListChip.GetMenuScroll().gameObject.SetActive(false);
							m_MenuListChip.SetItemNumTextEnable(false);
							break;
					}

					// Clears the sort dialog before ListIn re-targets it at the new view.
					m_SortDialog.Clear();
					this.SetPhase((int)Phase.ListIn);
				}
				break;

			// アページリストモードに移行
			case Phase.ListIn:
				if (this.IsInitPhase())
				{
					//ソートを切り替えるだけ
					this.UpdateNowSort(m_SellModeNext);

					// 表示と売却セットのモード切り替え
					m_SellMode = m_SellModeNext;
					// The mode is committed here, then the new list gets phase 1 and its count
					// text.
					switch (m_SellMode)
					{
						case SELL_MODE.TRAIL:
							m_MenuListTrailKrieger.SetListPhase(1);
							m_MenuListTrailKrieger.GetItemRoot().gameObject.SetActive(true);
							m_MenuListTrailKrieger.SetItemNumTextEnable(true);
							break;
						case SELL_MODE.PARTS:
							m_MenuListParts.SetListPhase(1);
							m_MenuListParts.GetItemRoot().gameObject.SetActive(true);
							m_MenuListParts.SetItemNumTextEnable(true);
							break;
						case SELL_MODE.CHIP:
							m_MenuListChip.SetListPhase(1);
							m_MenuListChip.GetItemRoot().gameObject.SetActive(true);
							m_MenuListChip.SetItemNumTextEnable(true);
							break;
					}
				}
				if (this.GetPhaseSec() > StateChangeSec)
				{
					// Input resumes once the in-transition time has passed.
					this.SetPhase((int)Phase.Update);
				}
				break;

			case Phase.Out:
				// Slides out the shown list and saves its sort rule and list form for the next
				// visit.
				if (this.IsInitPhase())
				{
					switch (m_SellMode)
					{
						case SELL_MODE.TRAIL:
							this.ListItemOut(m_MenuListTrailKrieger.GetItemRoot(),
								m_MenuListTrailKrieger.GetItemNum(),
								MenuStateBase.DIR.LEFT,
								0.013f / m_MenuListTrailKrieger.GetItemNum());
							GameData.SetLastSort(m_MenuListTrailKrieger.GetLastSort());
							GameData.SetLastIsIconList(m_MenuListTrailKrieger.GetIsIconList());
							break;
						case SELL_MODE.PARTS:
							this.ListItemOut(m_MenuListParts.GetItemRoot(),
								m_MenuListParts.GetItemNum(),
								MenuStateBase.DIR.LEFT,
								0.013f / m_MenuListParts.GetItemNum());
							GameData.SetLastSort(m_MenuListParts.GetLastSort());
							GameData.SetLastIsIconList(m_MenuListParts.GetIsIconList());
							break;
						case SELL_MODE.CHIP:
							this.ListItemOut(m_MenuListChip.GetItemRoot(),
								m_MenuListChip.GetItemNum(),
								MenuStateBase.DIR.LEFT,
								0.013f / m_MenuListChip.GetItemNum());
							GameData.SetLastSort(m_MenuListChip.GetLastSort());
							GameData.SetLastIsIconList(m_MenuListChip.GetIsIconList());
							break;
					}
				}
				if (this.GetPhaseSec() > StateChangeSec)
				{
					this.SetPhase((int)Phase.Exit);
				}
				break;

			//--エグジット・ウェイト--

			case Phase.Exit:
				// Only ProcReturnBtn sets a target. A StateOut call reaches here with None and
				// only finishes the state.
				if (m_NextState != MenuSceneMain.MenuState.None)
				{
					ReqChangeState(m_NextState);
				}

				this.SetPhase((int)Phase.Wait);
				// Wait does nothing, leaving the scene to act on the finished flag.
				this.SetFinishState(true);
				break;

			case Phase.Wait:
				break;
		}
	}

	//---------------------------------------------------------------------------
	/**
	 * @brief   ステートを切り替える場合はRequestChangeState(MenuSceneMain.MenuState)を呼ぶ
	 */
	//---------------------------------------------------------------------------
	public override void StateOut()
	{
		// Hides the help text and starts the Out slide without choosing a next state.
		m_Help.SetVisible(false);
		this.SetPhase((int)Phase.Out);
	}

	//---------------------------------------------------------------------------
	/**
	 * @brief   終了処理
	 */
	//---------------------------------------------------------------------------
	public override void Destroy()
	{
		// Saves the shown list's sort rule and list form again, because Destroy can also be
		// reached without passing through Out.
		switch (m_SellMode)
		{
			case SELL_MODE.TRAIL:
				GameData.SetLastSort(m_MenuListTrailKrieger.GetLastSort());
				GameData.SetLastIsIconList(m_MenuListTrailKrieger.GetIsIconList());
				break;

			case SELL_MODE.PARTS:
				GameData.SetLastSort(m_MenuListParts.GetLastSort());
				GameData.SetLastIsIconList(m_MenuListParts.GetIsIconList());
				break;

			case SELL_MODE.CHIP:
				GameData.SetLastSort(m_MenuListChip.GetLastSort());
				GameData.SetLastIsIconList(m_MenuListChip.GetIsIconList());
				break;
		}

		//オブジェクトルートの破棄
		GameObject.Destroy(m_ObjRoot);
		// Destroying the root removes the tabs, texts, buttons, plate and dialog roots built under
		// it. The helper objects are then destroyed one by one.
		m_ObjRoot = null;
		
		if(m_MenuListTrailKrieger != null)
		{
			m_MenuListTrailKrieger.Destroy();
		}
		if(m_MenuListParts != null)
		{
			m_MenuListParts.Destroy();
		}
		if(m_MenuListChip != null)
		{
			m_MenuListChip.Destroy();
		}
		if(m_SortDialog != null)
		{
			m_SortDialog.Destroy();
		}
		if(m_MenuListBtn != null)
		{
			m_MenuListBtn.Destroy();
		}
		if(m_SellItemDialog != null)
		{
		m_SellItemDialog.Destroy();
		}

	}

	//---------------------------------------------------------------------------
	/**
	 * @brief   OnGUI
	 */
	//---------------------------------------------------------------------------
	public override void OnGUI()
	{
	}

	//---------------------------------------------------------------------------
	/**
	 * @brief	戻るボタン
	 */
	//---------------------------------------------------------------------------
	public override void ProcReturnBtn()
	{
		// Exit reads this target later and requests the change to Unit.
		SetPhase((int)Phase.Out);
		m_NextState = MenuSceneMain.MenuState.Unit;
	}

	// 選択系のボタンが動作可能か確認する
	private bool GetButtonEnable()
	{
		// Selection buttons work only in Update and while no list shows a detail view.
		if (GetPhase() != (int)Phase.Update ||
			m_MenuListChip.IsViewDetail() ||
			m_MenuListParts.IsViewDetail() ||
			m_MenuListTrailKrieger.IsViewDetail() )
		{
			return false;
		}

		return true;
	}

	private void UpdateNowSort(SELL_MODE view)
	{
		// The sort window is rebuilt for the given view using that list's own last rule, and the
		// button label is updated to match.
		GameDefine.SORT_RULE sortRule = GameDefine.SORT_RULE.PRICE;
		SortDialog.SORT_VIEW sortView = SortDialog.SORT_VIEW.TRAIL_SELL;
		switch (view)
		{
			case SELL_MODE.TRAIL:
				sortView = SortDialog.SORT_VIEW.TRAIL_SELL;
				sortRule = m_MenuListTrailKrieger.GetLastSort();
				break;
			case SELL_MODE.PARTS:
				sortView = SortDialog.SORT_VIEW.PARTS_SELL;
				sortRule = m_MenuListParts.GetLastSort();
				break;
			case SELL_MODE.CHIP:
				sortView = SortDialog.SORT_VIEW.CHIP_SELL;
				sortRule = m_MenuListChip.GetLastSort();
				break;
		}
		m_SortDialog.ResetSortWindow(sortView, sortRule);
		m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sortRule));
	}
}
