/*
 * Shows the unit menu as a scrollable list of seven banners and moves to the screen the player
 * picks. Init builds the banners under one root, wires their touch callbacks and the scroll view,
 * and then Update steps through the phases In, Update, Out, Exit and Wait. A pick comes either
 * from the scroll view's touch index or from a command's value. It is stored in m_TouchItemIndex,
 * and Exit reads it to request the next state and write a log entry. The scroll offset is kept in
 * a static field, so the next instance reuses it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class MenuStateUnit : MenuStateBase
{
	private const float ITEM_OFFSET_H = -130f;

	private class Item
	{
		public GameObject m_SpriteBase;
		public MenuSprite m_Sprite;
		public MenuText m_SpriteName;

		/// <summary>
		/// Builds one banner: an animated sprite placed at pos under root, with a collision named
		/// UnitItem plus its index. Its label is parented to sprite part 1, so the text moves with
		/// that part.
		/// </summary>
		public	Item (GameObject root, int layer, UnitMenuItem item, int idx, Vector3 pos)
		{
			m_SpriteBase = MenuSceneBase.InstantiateMenuSsSprite();
			m_SpriteBase.transform.parent	 	= root.transform;
			m_Sprite = m_SpriteBase.GetComponent<MenuSprite>();
			m_Sprite.SetPlayAtStart (false);
			m_Sprite.ChangeAnime("ssa/Menu/Common/assets/list_menu_banner_anime_1_ssa", 1);
			m_Sprite.transform.localPosition	= pos;
			Transform baseParts	= m_Sprite.GetSsSprite().GetPart(1).CreateTransform();
			m_Sprite.CreateCollision("UnitItem" + idx);
			// Offsets the collision by the negated stored scroll offset, which is the same value
			// passed to MenuScroll.Create.
			m_Sprite.SetCollisionPosOffset(new Vector2(0,-s_ScrollPosY));

			m_SpriteName = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_SpriteName.transform.parent	 	= baseParts.transform;
			m_SpriteName.ChangeFont("font/Custom/font_typeD");
			m_SpriteName.SetAnchor(TextAnchor.MiddleCenter);
			m_SpriteName.SetAlignment(TextAlignment.Center);
			m_SpriteName.SetCharacterSize(10f);
			Vector3 namePos	= new Vector3(-10,5,-50);
			// The key number is the item index plus one, plus one more from Trail_Box on.
			// Unit_Party (0) gives menu_unit_001, Trail_ChangeParts (4) gives 005 and Trail_Box
			// (5) gives 007, so 006 is never requested.
			m_SpriteName.SetText(StringTable.Instance.GetText(
						"menu_unit_" + ((int)item + 1 + ((int)item>=(int)UnitMenuItem.Trail_Box?1:0)).ToString("000")));
			m_SpriteName.transform.localPosition 	= namePos;

			MenuSceneBase.SetLayer(m_SpriteBase, layer, true);
		}
	};

	public enum CMD_TYPE
	{
		SELECT_PARTYSELECT,

		MAX,
	};

	private enum Phase
	{
		In = 0,
		Update,
		Out,
		Exit,
		Wait,
	}

	private enum UnitMenuItem
	{
		Unit_Party = 0,
		Pilot_Box,
		Trail_Combine,
		Trail_Develop,
		Trail_ChangeParts,
		Trail_Box,
		Trail_Sell,
		Max
	}

	private GameObject			m_ObjRoot;
	private GameObject			m_ItemRoot;
	private MenuScroll			m_MenuScroll;
	/// <summary>
	/// Static, so the last scroll offset outlives this state and is used by the next instance's
	/// banners and scroll view.
	/// </summary>
	private static float s_ScrollPosY = 0;
	/// <summary>
	/// Index of the picked UnitMenuItem, or -1 for none. Exit matches no case on -1.
	/// </summary>
	private int					m_TouchItemIndex;
	private List<Item>			m_ItemList;
	/// <summary>
	/// Collision name of the banner whose press began. The release animation plays only on a banner
	/// with the same name.
	/// </summary>
	private string				m_TouchColliName;

	public		MenuStateUnit(MenuSceneMain parent) : base(parent) {}
	public override Command	CreateCommand(string type, bool press, int val = 0)
	{
		// Enum.Parse throws ArgumentException for a string that is not a CMD_TYPE name or number.
		CMD_TYPE typeEnum = (CMD_TYPE) Enum.Parse(typeof(CMD_TYPE), type);
		return (new Command(press, (int)typeEnum, val));
	}
	public override bool ExecCommand(Command command)
	{
		bool		result	= false;

		switch( (CMD_TYPE) command.type )
		{
		case CMD_TYPE.SELECT_PARTYSELECT:
			// A press animates the first banner. The release animates it too, but takes the
			// destination from command.val rather than from that banner.
			if( command.press == true )
			{
				if( m_ItemList == null || GetPhase() != (int)Phase.Update )
				{
					break;
				}
				
				result = ItemTouchBegan( m_ItemList[0].m_Sprite );
			}
			else
			{
				if( GetPhase() != (int)Phase.Update )
				{
					break;
				}

				SoundPlayer.PlaySE( Sound.SE.SE002_SYS_DECIDE );

				m_TouchItemIndex = command.val;
				// ItemTouchEndedProc animates only if the press above recorded the same collision
				// name.
				ItemTouchEndedProc( m_ItemList[0].m_Sprite, TouchScreen.TouchState.Ended );
				StateOut();
				result = true;
			}
			break;
		}

		return result;
	}

	public override void		Init()
	{
		m_ParentScene.SetReturnObjRenderEnable(true);

		CircleMenu.Instance.SetCategory( CircleMenu.Category.UNIT );

		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID( StatusMenu.TITLE_ID.UNIT_TOP );
		// ステータスメニューを出していなければ出現させる
		if( SingletonMonoBehaviour<StatusMenu>.Instance.GetView() == StatusMenu.VIEW.CLOSE )
		{
			// A closed status menu is set straight to OPEN_DONE. A menu in any other view except
			// OPEN_DONE is set to OPEN.
			SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN_DONE );
		}
		else if( SingletonMonoBehaviour<StatusMenu>.Instance.GetView() != StatusMenu.VIEW.OPEN_DONE )
		{
			SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible( StatusMenu.VIEW.OPEN );
		}

		// メニューオブジェクトのベース
		m_ObjRoot = new GameObject("UnitObjRoot");

		m_ItemRoot = new GameObject("UnitItemRoot");
		m_ItemRoot.transform.parent = m_ObjRoot.transform;
		m_ItemRoot.transform.localPosition = new Vector3( -24f, 0 );
		
		// メニューのステート調整
		SetPhase((int)Phase.In);
		m_TouchItemIndex = -1;
		// The list must exist before CreateUnitMenuItemList adds to it.
		m_ItemList		 = new List<Item>();
		
		// レイヤー作成
		int		scrollLayer	= MenuSceneBase.GetLayerScrollMenu();
		
		// CreateScrollObj must run before SetScrollHeight, which uses m_MenuScroll.
		float	scrollH		= 0;
		
		// コンテンツ生成
		scrollH = CreateUnitMenuItemList( scrollLayer );
		
		// スクロール制御生成
		CreateScrollObj(scrollLayer);
		
		// スクロールの高さを制限
		m_MenuScroll.SetScrollHeight ( m_ItemRoot, - scrollH); // 下制限は-値
		
		// フェードイン
		m_ParentScene.MenuFadeIn(0.2f, 0.0f);
		// メニューアイテムをイン
		ListItemIn(	m_ItemRoot,
		           	(int)UnitMenuItem.Max,
		           	DIR.LEFT,
		           	0.014f,
		           	false,
		           	false,
		           	-1f);
		
		CircleMenu.Instance.SetVisible(true);
		m_TouchColliName = string.Empty;
	}

	public	override	void ProcReturnBtn()
	{
		m_TouchItemIndex = -1;
		// The return button sets no item index, so Exit runs no case and this Home request stands.
		ReqChangeState(MenuSceneMain.MenuState.Home);
		SetPhase((int)Phase.Out);
		StateOut();
	}


	// スクロールビューオブジェクトの生成
	private void	CreateScrollObj(int layer)
	{
		GameObject		go = MenuSceneBase.InstantiateMenuScroll();	
		go.transform.parent	= m_ObjRoot.transform;
		m_MenuScroll		= go.GetComponent<MenuScroll>();
		m_MenuScroll.Create(layer,				// タッチ判定をとるレイヤー
							s_ScrollPosY,
		                    new Vector2(0, -80),
		                    new Vector2(640, 890),	// ビューエリアのサイズ
		                    true,
		                    string.Empty,
							0);
		
		// スクロールカメラのデプスを決める
		m_MenuScroll.SetCameraDepth(10);
	}

	// メニューアイテム作成
	private int		CreateUnitMenuItemList(int layer)
	{
		int	offsetH	= 0;
		// Banner i is placed at y = 300 - 130i, so Unit_Party sits at 300 and Trail_Sell at -480.
		// All three touch callbacks route back to this state.
		int HEIGHT	= (int)ITEM_OFFSET_H;
		for (int i = 0; i < (int)(UnitMenuItem.Max); i++)
		{
			offsetH += HEIGHT;

			Item item = new Item(m_ItemRoot, layer, (UnitMenuItem)i, i, new Vector3(0, i*ITEM_OFFSET_H+300, 0));
			item.m_Sprite.m_TouchBeganProc	= ItemTouchBeganProc;
			item.m_Sprite.m_TouchMovedProc	= ItemTouchMovedProc;
			item.m_Sprite.m_TouchEndedProc	= ItemTouchEndedProc;
			m_ItemList.Add(item);
		}

		// Returns the summed spacing minus 100: 7 × -130 - 100 = -1010.
		return offsetH-100;
	}

	public override void Destroy()
	{
		// Destroying the root also removes the item root, banners, labels and scroll object
		// parented under it.
		GameObject.Destroy(m_ObjRoot);
		m_ObjRoot = null;
	}

	
	public override void	Update()
	{
		switch( (Phase) GetPhase() )
		{
		case Phase.In:
			// Touches and commands are refused until this timer moves the state into Update.
			if( GetPhaseSec() > StateChangeSec )
			{
				SetPhase((int)Phase.Update);
			}
			break;

		case Phase.Update:
			// A true result means a touch inside the view. The offset is saved, and any touched
			// index other than -1 starts the exit.
			if( m_MenuScroll.UpdateScroll(true) )
			{
				// エリア内のタッチ
				s_ScrollPosY = m_MenuScroll.GetScrollOffset();
				m_TouchItemIndex = m_MenuScroll.GetTouchItemIdx();
				if (m_TouchItemIndex != -1)
				{
					StateOut();
				}
			}
			break;

		case Phase.Out:
			if( GetPhaseSec() > StateChangeSec )
			{
				SetPhase((int)Phase.Exit);
			}
			break;

		case Phase.Exit:
			// Maps the pick to the next menu state and logs a fixed id for each item. Unit_Party
			// also passes the active team index as SelectParty and sets Unit as the back state.
			switch( (UnitMenuItem) m_TouchItemIndex )
			{
			case UnitMenuItem.Unit_Party:
				m_ParentScene.SetGiveStateParam<int>("SelectParty", int.Parse(PartyUnitManager.active_team_index));
				m_ParentScene.SetBackState(MenuSceneMain.MenuState.Unit);
				ReqChangeState(MenuSceneMain.MenuState.Unit_Party);
				
				LogManager.AddLog (LogFormat.ResultsPointId ("54", string.Empty));
				break;

			case UnitMenuItem.Pilot_Box:
				ReqChangeState(MenuSceneMain.MenuState.Pilot_Evolution);
				LogManager.AddLog (LogFormat.ResultsPointId ("55", string.Empty));
				break;

			case UnitMenuItem.Trail_Combine:
				ReqChangeState(MenuSceneMain.MenuState.Trail_Combine);
				LogManager.AddLog (LogFormat.ResultsPointId ("56", string.Empty));
				break;

			case UnitMenuItem.Trail_Develop:
				ReqChangeState(MenuSceneMain.MenuState.Trail_Develop);
				LogManager.AddLog (LogFormat.ResultsPointId ("57", string.Empty));
				break;

			case UnitMenuItem.Trail_ChangeParts:
				ReqChangeState(MenuSceneMain.MenuState.Trail_ChangeParts);
				LogManager.AddLog (LogFormat.ResultsPointId ("58", string.Empty));
				break;

			case UnitMenuItem.Trail_Box:
				ReqChangeState(MenuSceneMain.MenuState.Trail_Box);
				LogManager.AddLog (LogFormat.ResultsPointId ("59", string.Empty));
				break;

			case UnitMenuItem.Trail_Sell:
				ReqChangeState(MenuSceneMain.MenuState.Trail_Sell);
				LogManager.AddLog (LogFormat.ResultsPointId ("61", string.Empty));
				break;
			}
			// After one pass through Exit the state idles in Wait with its finish flag set.
			SetPhase((int)Phase.Wait);
			SetFinishState(true);
			break;

		case Phase.Wait:
			break;
		}

	}
	
	// 幕が降りきるまで呼ばれます
	public	override	void	StateOut()
	{
		// Slides the list out and enters Out, whose timer leads to Exit. It is called for a scroll
		// pick, a command release and the return button.
		ListItemOut(m_ItemRoot,
		            (int)UnitMenuItem.Max,
		            DIR.LEFT,
		            0.013f,
					false,
					false,
					false,
					-1f);
		
		SetPhase((int)Phase.Out);
	}

	public	override	void OnGUI(){}


	// タッチ判定 ---------------------------------
	public void	ItemTouchBeganProc(MenuSpriteBase sprite)
	{
		// Ignores the callback unless the scroll view reports that the touch has just begun.
		if (m_MenuScroll.GetTouchState() != TouchScreen.TouchState.Began) 
		{
			return;
		}
		ItemTouchBegan(sprite);
	}

	// 右下ボタンからも呼ばれる
	public bool ItemTouchBegan(MenuSpriteBase sprite)
	{
		// Outside Update a press is refused and returns false. Otherwise the banner's collision
		// name is recorded and frames 10 to 13 play.
		if (GetPhase() != (int) Phase.Update) 
		{
			return false;
		}
		MenuSprite menuSprite = sprite.GetComponent<MenuSprite>();
		m_TouchColliName = menuSprite.GetCollisionName();
		
		menuSprite.Play(10, 13);
		return true;
	}

	// タッチされている間の処理
	private void	ItemTouchMovedProc(MenuSpriteBase sprite)
	{
		TouchScreen.TouchInfo	info	= TouchScreen.Instance.GetTouchInfo(0);
		// Once the finger moves more than 15 units from its start, the banner's scale is reset to
		// 1.
		if (Vector3.Distance(info.pos, info.start) > 15f) 
		{
			sprite.transform.localScale		= new Vector3(1f,1f,1f);
		}
	}

	// タッチされて離した時の処理
	public void	ItemTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menuSprite = sprite.GetComponent<MenuSprite>();
		// Only the recorded banner plays frames 14 to 19. The record is then cleared, so a second
		// release does nothing.
		if (m_TouchColliName != menuSprite.GetCollisionName())
		{
			return;
		}
		menuSprite.Play (14, 19);
		m_TouchColliName = string.Empty;
	}
}
