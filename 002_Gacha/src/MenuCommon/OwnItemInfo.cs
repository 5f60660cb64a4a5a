/*
 * Builds a pop-up that lists every item the user holds, each with an icon, a name with its count,
 * and a description, inside a scroll view. Create parents a new object under the given root and
 * runs Init, which builds the whole window and leaves it hidden with state None. OpenDialogWindow
 * slides the window in and fades the background; the close button calls CloseDialogWindow, which
 * slides it back out. Update drives the Open and Close states with a timer that matches the tween
 * length, and IsClose reports when the window is fully shut.
 */
using UnityEngine;
using System.Collections.Generic;


namespace MenuCommon{
	public class OwnItemInfo : MonoBehaviour {

		/// <summary>
		/// Collider name given to the close button.
		/// </summary>
		private const string COL_CLOSE_BTN 		= "ownitem_info_clost_btn";

		private MenuSprite m_MessageWindow;
		private MenuSprite m_MessageLine;
		private MenuText m_MessageText;
		private MenuText m_MessageTitle;
		private GameObject m_MessageWindowObj;
		private MenuScroll m_MessageWindowScroll;

		private MenuDialogBtn m_CloseBtn;

		private ColorPlate m_BG;

		/// <summary>
		/// m_State is changed only through SetState; m_ChangeSec holds the length of the current
		/// open or close tween, and m_Timer counts up to it in Update.
		/// </summary>
		private State 			m_State;
		private float			m_ChangeSec;
		private float			m_Timer;



		/// <summary>
		/// The item list is built once, here in Init, from the holdings at that moment, so items
		/// gained later do not show until a new instance is created; the caller must call
		/// OpenDialogWindow to show it.
		/// </summary>
		public static OwnItemInfo Create(GameObject root)
		{
			GameObject obj = new GameObject("OwnItemInfo");
			OwnItemInfo item = obj.AddComponent<OwnItemInfo>();
			item.transform.parent = root.transform;
			item.transform.localPosition = new Vector3(0f,0f,0f);
			item.Init();
			return item;
		}

		private void Init()
		{

			m_BG = ColorPlate.Create(this.gameObject, "_BG");
			m_BG.SetPosition(new Vector3(0,0,0));
			m_BG.SetColor(new Color(0,0,0,0.5f));
			// The backdrop starts hidden and is made visible only when the window opens.
			m_BG.SetSize(639,1236);
			m_BG.SetVisible(false);

			m_MessageWindow = MenuSceneBase.InstantiateMenuSsSprite(this.gameObject).GetComponent<MenuSprite>();
			(m_MessageWindow).name = "info_window";
			m_MessageWindow.ChangeAnime("ssa/Dialog/assets/dialog_win_L_ssa",1);

			// 装飾ライン
			m_MessageLine =  MenuSceneBase.InstantiateMenuSsSprite(m_MessageWindow.gameObject).GetComponent<MenuSprite>();
			m_MessageLine.ChangeAnime("ssa/Dialog/assets/title_line_anime_1_ssa",1);
			m_MessageLine.transform.localPosition = new Vector3(-290f,380f,-5);

			// Touches on the close button go to TouchEndedProc.
			m_CloseBtn = new MenuDialogBtn(COL_CLOSE_BTN, m_MessageWindow.gameObject, true, true);
			m_CloseBtn.SetText("×");
			m_CloseBtn.SetDecideCallbackFunc(TouchEndedProc);
			m_CloseBtn.SetPosition(new Vector3(255f, 400f, -5f));

			m_MessageTitle = MenuSceneBase.InstantiateMenuText(m_MessageWindow.gameObject).GetComponent<MenuText>();
			m_MessageTitle.SetAlignment(TextAlignment.Left);
			m_MessageTitle.SetAnchor(TextAnchor.MiddleLeft);
			m_MessageTitle.transform.localPosition = new Vector3(-280,400,-5);
			
			m_MessageText = MenuSceneBase.InstantiateMenuText(m_MessageWindow.gameObject).GetComponent<MenuText>();
			m_MessageText.transform.localPosition = new Vector3(-260,-20,-5);
			m_MessageText.SetAlignment(TextAlignment.Left);
			m_MessageText.SetAnchor(TextAnchor.UpperLeft);

			// アイテムstart
			m_MessageWindowObj = new GameObject("_windowItem");
			m_MessageWindowObj.transform.parent = m_MessageWindow.transform;
			m_MessageWindowObj.transform.localPosition = new Vector3(20,280,-10);


			bool isFirst = true;
			// h is the vertical offset of the current row: it starts at 0 and drops by 160 per
			// item.
			float h = 0;

			// 生成
			List<T_user_has_item> list = UserHasItemManager.Get();
			int num = list.Count;
			int img;

			if(num > 0){
				for(int i = 0; i < num; i++){
					string id = list[i].item_id;
					img = ItemTable.GetItemImgFrame(id);
					M_item item = ItemTable.Get(id);
					int p_num = UserHasItemManager.GetItemNum(id);


					// A separator is drawn above every row except the first, at the same h as that
					// row's icon.
					if(!isFirst){
						MenuSprite part_line = MenuSceneBase.InstantiateMenuSsSprite(m_MessageWindowObj).GetComponent<MenuSprite>();
						part_line.transform.localPosition = new Vector3(-10f,h,-10);
						part_line.ChangeAnime("ssa/Dialog/assets/BTL_result_1st_line_ssa",1);
						part_line.transform.localScale = new Vector3(1.2f, 1f, 1f);
					}

					isFirst = false;
					// A frame of -1 means the item has no icon, so the icon is skipped but the
					// text is still placed.
					if(img != -1){
						MenuSprite pot_new = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
						pot_new.transform.parent = m_MessageWindowObj.transform;
						pot_new.transform.localPosition = new Vector3(-230f,h,0f);
						// Playback is turned off and Stop(img) holds the icon sheet on that item's
						// frame, so it shows a still image.
						pot_new.SetPlayAtStart(false);
						pot_new.ChangeAnimeAssetBundle("ssa/Menu/List/assets/icon_item_anime_1_ssa", 1);
						pot_new.Stop(img);
					}

					MenuText n = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
					n.transform.parent = m_MessageWindowObj.transform;
					// The name line sits 30 units above the row's baseline and the description
					// starts at the baseline, which leaves room within the 160-unit row step.
					n.transform.localPosition = new Vector3(-170f, h + 30f, 0f);
					n.SetAnchor(TextAnchor.MiddleLeft);
					n.SetCharacterSize(12);
					n.SetText(ItemTable.GetItemName(item)+ "  × " + p_num + "個");
					
					MenuText t = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
					t.transform.parent = m_MessageWindowObj.transform;
					t.transform.localPosition = new Vector3(-160f, h + 0f, 0f);
					t.SetAnchor(TextAnchor.UpperLeft);
					t.SetCharacterSize(10);
					t.SetLineSpacing(0.8f);
					t.SetText(ItemTable.GetItemText(item));
					
					h -= 160;				
				}
			}else{
				// With no items a single fixed message replaces the list, and h stays 0.
				MenuText n = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				n.transform.parent = m_MessageWindowObj.transform;
				n.transform.localPosition = new Vector3(-170f, h + 30f, 0f);
				n.SetAnchor(TextAnchor.MiddleLeft);
				n.SetCharacterSize(12);
				n.SetText("アイテムを所持していません");
			}



			m_MessageText.SetText(string.Empty);
			m_MessageTitle.SetText(StringTable.Instance.GetText("menu_own_item_list"));
			
			int layer = MenuSceneBase.GetLayerScrollMenu2();
			
			// スクロール
			m_MessageWindowScroll = MenuSceneBase.InstantiateMenuScroll().GetComponent<MenuScroll>();
			m_MessageWindowScroll.transform.parent = this.gameObject.transform;
			m_MessageWindowScroll.Create(layer, 0f, new Vector2(-20f,-10f), new Vector2(540f, 720f), true, "HelpWindowScroll");
			// Scroll height is the list height plus 100; with 3 items h ends at -480, giving 580.
			m_MessageWindowScroll.SetScrollHeight(m_MessageWindowObj, Mathf.Abs(h)+100f);
			
			m_MessageWindowScroll.SetCameraDepth(25);
			
			m_MessageWindowScroll.SetScrollBarParent(m_MessageWindow.gameObject);
			m_MessageWindowScroll.SetScrollBarPos(new Vector3(270,0,-20));
			m_MessageWindowScroll.SetScrollBarOfsSize(new Vector2(0f,0f), new Vector2(1.3f,1f));
			
			// Item rows are moved onto the scroll layer so the scroll view's camera renders them.
			UtilityFunc.SetLayerRecursively(m_MessageWindowObj, layer);
			
			// The window is hidden right after it is built; OpenDialogWindow activates it again.
			m_MessageWindow.gameObject.SetActive(false);

			SetState(State.None);
	}
		
	void Update()
	{
		// Each transition waits until the timer passes m_ChangeSec. Open then becomes Wait. Close
		// then hides the window and returns to None. Other states do nothing here.
		switch(m_State){
		case State.Open:
			m_Timer += Time.deltaTime;
			if(m_Timer > m_ChangeSec){
				SetState(State.Wait);
			}
			break;
		case State.Close:
			m_Timer += Time.deltaTime;
			if(m_Timer > m_ChangeSec){
				m_MessageWindow.gameObject.SetActive(false);
				SetState(State.None);
			}
			break;
		}
	}
		
		public void OpenDialogWindow(float time = 0.2f)
		{
			if(m_MessageWindow == null){
				return;
			}		
			m_MessageWindow.gameObject.SetActive(true);
			// The window starts 640 units to the right and tweens to x 0.
			m_MessageWindow.transform.localPosition = new Vector3(640,0,0);
			
			m_BG.transform.localPosition = new Vector3(0,0,2);
			m_BG.SetVisible(true);
			// Alpha is reset to 0 before the tween, so each opening fades in from fully clear.
			m_BG.SetColor(new Color(0,0,0,0));
			iTween.ColorTo(m_BG.gameObject, new Color(0,0,0,0.5f), time);
			iTween.MoveTo(m_MessageWindow.gameObject, iTween.Hash("x",0,"islocal",true, "easeType", "easeOutExpo", "loopType", "none", "time", time));
			// The whole pop-up is moved to the "Top" layer, and the scroll content is then put
			// back on the scroll layer.
			UtilityFunc.SetLayerRecursively(this.gameObject, LayerMask.NameToLayer("Top"));
			UtilityFunc.SetLayerRecursively(m_MessageWindowObj, MenuSceneBase.GetLayerScrollMenu2());

			// 表示、非表示タイマー
			m_ChangeSec = time;
			m_Timer = 0f;
			SetState(State.Open);
		}
		
		/// <summary>
		/// Plays the cancel sound, fades the backdrop to clear and slides the window back to x 640;
		/// the window is only hidden later, in Update, once 0.15 seconds have passed.
		/// </summary>
		private void CloseDialogWindow(float time = 0.15f)
		{
			if(m_MessageWindow == null){
				return;
			}		

			SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);

			iTween.ColorTo(m_BG.gameObject, new Color(0,0,0,0), time);
			iTween.MoveTo(m_MessageWindow.gameObject, iTween.Hash("x",640,"islocal",true, "easeType", "easeOutExpo", "loopType", "none", "time", time));

			// 表示、非表示タイマー
			m_ChangeSec = time;
			m_Timer = 0f;
			SetState(State.Close);

		}

		/// <summary>
		/// True before the first open and after a close has finished; false while opening, open or
		/// closing.
		/// </summary>
		public bool IsClose()
		{
			return (m_State == State.None);
		}


		private void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state){
			// Only the end of a touch closes the window; touch start and move are ignored.
			if(state != TouchScreen.TouchState.Ended){
				return;
			}
			this.CloseDialogWindow();
		}

		private enum State
		{
			None,
			Open,
			Wait,
			SubDialog,
			Close,

		}
		private void SetState(State st)
		{
			this.m_State = st;
		}

	}

}
