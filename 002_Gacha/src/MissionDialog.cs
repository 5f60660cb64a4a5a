/*
 * Builds modal menu dialogs out of sprite and text pieces: a base class lays out the window frame
 * and its yes/no or OK buttons, and each subclass adds its message, icons and counters on top. A
 * caller attaches a subclass (for instance through InstantiateDialogObject) and calls its Init,
 * which runs Create to build the frame, fills the frame object Create returns, then calls Open to
 * scale it in. Button touch handlers record the player's choice in the shared select field, which
 * stays NONE until a touch ends on a button. Close scales the window out and then triggers
 * Destroy, which removes the registered touch collisions before destroying the objects.
 */
using UnityEngine;

public class MissionDialogBase : MonoBehaviour
{
	/// <summary>
	/// Picks the window art in Create and the local y of the buttons; L leaves that y at 0.
	/// </summary>
	public enum SIZE
	{
		S, M, M2, L
	}
	
	/// <summary>
	/// YES_NO builds decide and cancel buttons, OK_ONLY only decide, TOUCH_ONLY one large touch
	/// area named "SelectTouch" that IsTouch reads, and NOT_TOUCH builds no input, leaving it to
	/// subclass buttons or to the caller.
	/// </summary>
	public enum TYPE
	{
		YES_NO, OK_ONLY, TOUCH_ONLY, NOT_TOUCH
	}
	
	public enum SELECT
	{
		NONE, DECIDE, CANCEL, COMBINE, SELL, ETC, DEVELOP, EQUIPCHIP
	}
	
	/// <summary>
	/// Null until Create runs and again after Destroy; SetPos, Open and Close dereference it, so
	/// Create must come first.
	/// </summary>
	public MenuSprite dialog;
	public MenuSprite decide;
	public MenuSprite cancel;
	
	/// <summary>
	/// Set to NONE at the end of Create and overwritten by whichever button's touch ends last;
	/// nothing in this class clears it after a choice.
	/// </summary>
	public SELECT select;
	
	/// <summary>
	/// Only creates the "DialogRoot" object with a SubClass component; the caller still has to
	/// fetch that component and call its Init.
	/// </summary>
	public static GameObject InstantiateDialogObject<SubClass>()
	{
		GameObject parts = new GameObject ("DialogRoot");
		parts.AddComponent (typeof(SubClass));
		return parts;
	}
	
	/// <summary>
	/// Reparents this object under root, so root must not be null; the returned frame object is
	/// what subclasses parent their content to, which makes it scale with the window in Open and
	/// Close.
	/// </summary>
	public GameObject Create(GameObject root, SIZE size, TYPE type = TYPE.YES_NO)
	{
		transform.parent = root.transform;
		// Local y of the buttons: S gives -65, M -140, M2 -185, and L keeps 0.
		float height = 0;
		dialog = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		switch (size)
		{
		case SIZE.S:
			height = - 65;
			dialog.ChangeAnime("ssa/Dialog/assets/dialog_win_S_ssa");
			break;
		case SIZE.M:
			height = - 140;
			dialog.ChangeAnime("ssa/Dialog/assets/dialog_win_M_ssa");
			break;
		case SIZE.M2:
			height = - 185;
			dialog.ChangeAnime("ssa/Dialog/assets/dialog_win_M2_ssa");
			break;
		case SIZE.L:
			dialog.ChangeAnime("ssa/Dialog/assets/dialog_win_L_ssa");
			break;
		}
		dialog.transform.parent = transform;
		// The frame sits at z -800 under this object; buttons and text below use small extra
		// negative z steps relative to their parents.
		dialog.transform.localPosition = new Vector3 (0, 0, -800);
		
		switch (type)
		{
			case TYPE.TOUCH_ONLY:
				// A 639 by 1136 rect at offset (0,0), so a touch anywhere inside it counts for
				// IsTouch, not only on a button.
				TouchCollisionManager.Instance.CreateCollisionRect (dialog.gameObject, "SelectTouch", new Vector2 (0f, 0f), new Vector2 (639f, 1136f));
				break;
			case TYPE.NOT_TOUCH:
				break;
			
			// Reached only for YES_NO and OK_ONLY.
			default:
				decide = null;
				decide = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				decide.transform.parent = dialog.transform;
				switch (type)
				{
					case TYPE.YES_NO:
						decide.ChangeAnime("ssa/Dialog/assets/cmn_button_yes_ssa");
						// Decide goes left of centre, -100 on an S window and -120 on the others,
						// mirroring cancel at +100 or +120.
						decide.transform.localPosition = new Vector3 ((size == SIZE.S ? - 100 : - 120), height, -1f);
						break;
					case TYPE.OK_ONLY:
						decide.ChangeAnime("ssa/Dialog/assets/cmn_button_ok_ssa");
						decide.transform.localPosition = new Vector3 (0, height, -1f);
						break;
				}
				decide.transform.localScale = new Vector3 (0.8f,0.8f,1f);
				decide.CreateCollision("SelectDecide", new Vector2(0,0));
				
				string cname_decide = decide.GetCollisionName();
				
				Vector2 decide_current_size = TouchCollisionManager.Instance.GetSize(cname_decide);
				// The sprite was scaled to 0.8, so the collision's size is read back and
				// multiplied by the same 0.8 to keep the hit area in step with the drawn button; a
				// 200 by 80 area becomes 160 by 64.
				TouchCollisionManager.Instance.SetSize(cname_decide, new Vector2(decide_current_size.x*0.8f, decide_current_size.y*0.8f));
				// The began handler plays frames 10 to 13; the ended handler plays 13 to 19 and
				// records a choice only when the state is Ended, so a touch ending in another
				// state animates but selects nothing.
				decide.m_TouchBeganProc = ItemTouchBeganProc;
				decide.m_TouchEndedProc = DecideTouchEndedProc;
				decide.Play(0, 9);
				cancel = null;
				if (type == TYPE.YES_NO)
				{
					cancel = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					cancel.ChangeAnime("ssa/Dialog/assets/cmn_button_no_ssa");
					cancel.transform.parent = dialog.transform;
					cancel.transform.localPosition = new Vector3 ((size == SIZE.S ? 100 : 120), height, -1f);
					cancel.transform.localScale = new Vector3 (0.8f,0.8f,1f);
					cancel.CreateCollision("SelectCancel", new Vector2(0,0));
					
					string cname_cancel = cancel.GetCollisionName();
					
					Vector2 cancel_current_size = TouchCollisionManager.Instance.GetSize(cname_cancel);
					TouchCollisionManager.Instance.SetSize(cname_cancel, new Vector2(cancel_current_size.x*0.8f, cancel_current_size.y*0.8f));
					cancel.m_TouchBeganProc = ItemTouchBeganProc;
					cancel.m_TouchEndedProc = CancelTouchEndedProc;
					cancel.Play(0, 9);
				}
				
				break;
		}
		
		// Every Create leaves select at NONE, so a caller can wait for it to change.
		select = SELECT.NONE;
		return dialog.gameObject;
	}
	
	public void SetPos(Vector2 pos)
	{
		// Only x and y change; the existing z is kept so the frame stays at its depth.
		dialog.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, dialog.gameObject.transform.localPosition.z);
	}

	public void Open()
	{
		MenuSceneBase.SetLayer(dialog.gameObject, LayerMask.NameToLayer("Top"), true);
		// Starts at zero width and height so the 0.2 second easeOutCubic tween grows it to full
		// size; z stays 1.
		dialog.gameObject.transform.localScale = new Vector3 (0f, 0f, 1f);
		iTween.ScaleTo (dialog.gameObject, iTween.Hash("x", 1f, "y", 1f, "easeType", "easeOutCubic", "time", 0.2f));
		
		SoundPlayer.PlaySE (Sound.SE.SE004_SYS_WINDOW);
	}
	
	public void Close()
	{
		// When the shrink finishes, iTween calls the method named Destroy on this GameObject, so a
		// subclass override runs too; calling Destroy directly skips the animation.
		iTween.ScaleTo (dialog.gameObject, iTween.Hash("x", 0f, "y", 0f, "easeType", "easeInCubic", "time", 0.2f, "oncomplete", "Destroy", "oncompletetarget", gameObject));
	}

	public bool IsTouch()
	{
		// Only a TOUCH_ONLY dialog registers "SelectTouch"; the result is true only while its
		// state reads Ended.
		if (TouchCollisionManager.Instance.GetCollisionState("SelectTouch") == TouchScreen.TouchState.Ended)
			return true;
		
		return false;
	}

	/// <summary>
	/// Collisions are registered by name in the shared TouchCollisionManager, so they are removed
	/// explicitly before the objects are destroyed.
	/// </summary>
	public virtual void Destroy()
	{
		if (decide != null)
			decide.RemoveCollision();
		if (cancel != null)
			cancel.RemoveCollision();
		
		TouchCollisionManager tc_manager = TouchCollisionManager.Instance;
		// Unity's bool conversion is false once the manager object has been destroyed, and the
		// rect is removed only if it was registered.
		if (tc_manager && tc_manager.IsExistCollision("SelectTouch"))
			tc_manager.Remove("SelectTouch");

		if (dialog != null)
		{
			// Object.Destroy takes effect at the end of the frame, so the frame is deactivated
			// first to vanish at once. The one-argument Destroy calls here resolve to
			// UnityEngine.Object.Destroy, not to this parameterless method.
			dialog.gameObject.SetActive (false);
			Destroy (dialog.gameObject);
			dialog = null;
		}
		Destroy (this.gameObject);
	}
	
	/// <summary>
	/// The cast assumes the handler is attached only to MenuSprite objects, as every assignment in
	/// this file does.
	/// </summary>
	protected void ItemTouchBeganProc(MenuSpriteBase sprite)
	{
		MenuSprite menu_sprite = (MenuSprite)sprite; 
		menu_sprite.Play (10, 13, false);
	}

	protected void DecideTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menu_sprite = (MenuSprite)sprite; 
		menu_sprite.Play (13, 19, false);
		
		if (state == TouchScreen.TouchState.Ended)
		{
			select = SELECT.DECIDE;
			
			SoundPlayer.PlaySE (Sound.SE.SE002_SYS_DECIDE);
		}
	}
	
	protected void CancelTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menu_sprite = (MenuSprite)sprite; 
		menu_sprite.Play (13, 19, false);
		
		if (state == TouchScreen.TouchState.Ended)
		{
			select = SELECT.CANCEL;
			
			SoundPlayer.PlaySE (Sound.SE.SE003_SYS_CANCEL);
		}
	}

	//現在のスタミナの残り回復時間を取得
	public static string GetUserStaminaRemainTime()
	{
		// Prefix placed before every result; units are appended after it.
		string time_str = "あと";
		
		long stamina_time_sec = UserStatusManager.GetUserStaminaRemainTime();
		
		// sec_all holds whole minutes: 3725 seconds gives 62, so hour 1, minute 2, sec 5, and the
		// result is "あと1時間2分5秒".
		int sec_all = (int)(stamina_time_sec / 60L);
		int hour = sec_all / 60;
		int minute = sec_all % 60;
		int sec = (int)(stamina_time_sec % 60L);
		
		if (hour > 0)
		{
			time_str += hour.ToString() + "時間";
		}
		// Minutes are shown whenever hours are, even at zero: 3605 seconds gives "あと1時間0分5秒".
		// Under a minute only seconds remain: 45 gives "あと45秒".
		if (hour > 0 || minute > 0)
		{
			time_str += minute.ToString() + "分";
		}
		// For a non-negative remaining time this always holds, so 0 yields "あと0秒".
		if (sec >= 0)
		{
			time_str += sec.ToString() + "秒";
		}
		
		return time_str;
	}
}

/// <summary>
/// An M window with one OK button and a single message from the string table; the only choice it
/// can record is DECIDE.
/// </summary>
public class MissionLimitEnergy : MissionDialogBase
{
	public MenuText message;
	
	public void Init(GameObject root)
	{
		// Create has to run before anything else here because it supplies the frame the text is
		// parented to.
		GameObject message_frame = Create (root, MissionDialogBase.SIZE.M, MissionDialogBase.TYPE.OK_ONLY);
		
		//Messageの作成
		message = MenuSceneBase.InstantiateMenuText(message_frame).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 125, -1);
		message.SetText(StringTable.Instance.GetText("menu_mission_limit_energy"));
		
		Open ();
	}
}

/// <summary>
/// An M2 yes/no window showing the cost, the user's current jewel amount and a recovery timer; the
/// timer text stays empty until TimeUpdate is called.
/// </summary>
public class MissionEnergyJweal : MissionDialogBase
{
	public MenuCharacter icon;
	public MenuText message;
	public MenuSprite jweal_frame;
	public MenuSprite cost_frame;
	public MenuSprite time_frame;
	public MenuText jweal;
	public MenuText cost_num;
	public MenuText time_mes;
	public MenuText time;
	
	public void Init(GameObject root, int cost)
	{
		GameObject message_frame = Create (root, MissionDialogBase.SIZE.M2, MissionDialogBase.TYPE.YES_NO);
		
		//アイコンの作成
		icon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
		icon.InitItem(9, 1, 1);
		icon.transform.parent = message_frame.transform;
		icon.transform.localPosition = new Vector3(0, 170, -1);
		
		//Messageの作成
		message = MenuSceneBase.InstantiateMenuText(message_frame).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 105, -1);
		// The message is formatted from the "billing_item" name and the cost passed in.
		message.SetText(StringTable.Instance.GetFormat("menu_mission_en_lack", StringTable.Instance.GetText("billing_item"), cost.ToString()));
		message.SetCharacterSize(11.0f);
		
		//jweal_frameの作成
		jweal_frame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		jweal_frame.ChangeAnime("ssa/Dialog/assets/status_shoji_item2_ssa");
		jweal_frame.transform.parent = message_frame.transform;
		jweal_frame.transform.localPosition = new Vector3(-135, -45, -1);
		
		//jwealの作成
		jweal = MenuSceneBase.InstantiateMenuText(jweal_frame.gameObject).GetComponent<MenuText>();
		jweal.SetAnchor(TextAnchor.MiddleRight);
		// Anchored MiddleRight at x 163, so the number's right edge sits at that point inside
		// jweal_frame.
		jweal.gameObject.transform.localPosition = new Vector3(163, 0, -2);
		jweal.SetNumber(UserStatusManager.GetJewal(), true);
		
		//cost_frameの作成
		cost_frame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		cost_frame.ChangeAnime("ssa/Dialog/assets/status_shouhi_item_ssa");
		cost_frame.transform.parent = message_frame.transform;
		cost_frame.transform.localPosition = new Vector3(150, -45, -1);
		
		//cost_numの作成
		cost_num = MenuSceneBase.InstantiateMenuText(cost_frame.gameObject).GetComponent<MenuText>();
		cost_num.SetAnchor(TextAnchor.MiddleRight);
		cost_num.gameObject.transform.localPosition = new Vector3(100, 0, -2);
		cost_num.SetText(cost.ToString());
		
		//time_frameの作成
		time_frame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		time_frame.ChangeAnime("ssa/Dialog/assets/status2_anime_1_ssa");
		time_frame.transform.parent = message_frame.transform;
		time_frame.transform.localPosition = new Vector3(0, -100, -1);
		
		//time_mesの作成
		time_mes = MenuSceneBase.InstantiateMenuText(time_frame.gameObject).GetComponent<MenuText>();
		time_mes.SetAnchor(TextAnchor.MiddleLeft);
		time_mes.gameObject.transform.localPosition = new Vector3(-240, 0, -2);
		time_mes.SetText(StringTable.Instance.GetText("menu_mission_en_full"));
		
		//timeの作成
		time = MenuSceneBase.InstantiateMenuText(time_frame.gameObject).GetComponent<MenuText>();
		time.SetAnchor(TextAnchor.MiddleRight);
		// Left blank here; TimeUpdate fills it.
		time.gameObject.transform.localPosition = new Vector3(240, 0, -2);
		
		Open ();
	}
	
	/// <summary>
	/// Must follow Init, since time is null before it; each call shows a single snapshot, so a live
	/// countdown needs repeated calls.
	/// </summary>
	public void TimeUpdate()
	{
		time.SetText(GetUserStaminaRemainTime());
	}
}

/// <summary>
/// Same layout as MissionEnergyJweal, but instead of jewel and cost frames it shows how many ENERGY
/// items the user holds.
/// </summary>
public class MissionEnergyItem : MissionDialogBase
{
	public MenuCharacter icon;
	public MenuText message;
	public MenuSprite item_frame;
	public MenuSprite time_frame;
	public MenuText item_name;
	public MenuText item;
	public MenuText time_mes;
	public MenuText time;

	public void Init(GameObject root, int cost)
	{
		GameObject message_frame = Create (root, MissionDialogBase.SIZE.M2, MissionDialogBase.TYPE.YES_NO);
		
		//アイコンの作成
		icon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
		icon.InitItem(8, 3, 1);
		icon.transform.parent = message_frame.transform;
		icon.transform.localPosition = new Vector3(0, 170, -1);
		
		//Messageの作成
		message = MenuSceneBase.InstantiateMenuText(message_frame).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 100, -1);
		// The message is formatted from the "item_name_003" name and the cost passed in.
		message.SetText(StringTable.Instance.GetFormat("menu_mission_en_lack_item", StringTable.Instance.GetText("item_name_003"), cost.ToString()));
		message.SetCharacterSize(11.0f);
		
		//item_frameの作成
		item_frame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		item_frame.ChangeAnime("ssa/Dialog/assets/status_shoji_item_ssa");
		item_frame.transform.parent = message_frame.transform;
		item_frame.transform.localPosition = new Vector3(0, -45, -1);
		
		//itemの作成
		item = MenuSceneBase.InstantiateMenuText(item_frame.gameObject).GetComponent<MenuText>();
		item.SetAnchor(TextAnchor.MiddleRight);
		item.gameObject.transform.localPosition = new Vector3(95, 0, -2);
		// The held count is shown through ToString, not SetNumber as in the jewel dialog.
		item.SetText(UserHasItemManager.GetItemNum(ItemTable.ItemID.ENERGY).ToString());
		
		//time_frameの作成
		time_frame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		time_frame.ChangeAnime("ssa/Dialog/assets/status2_anime_1_ssa");
		time_frame.transform.parent = message_frame.transform;
		time_frame.transform.localPosition = new Vector3(0, -105, -1);
		
		//time_mesの作成
		time_mes = MenuSceneBase.InstantiateMenuText(time_frame.gameObject).GetComponent<MenuText>();
		time_mes.SetAnchor(TextAnchor.MiddleLeft);
		time_mes.gameObject.transform.localPosition = new Vector3(-240, 0, -2);
		time_mes.SetText(StringTable.Instance.GetText("menu_mission_en_full"));
		
		//timeの作成
		time = MenuSceneBase.InstantiateMenuText(time_frame.gameObject).GetComponent<MenuText>();
		time.SetAnchor(TextAnchor.MiddleRight);
		time.gameObject.transform.localPosition = new Vector3(240, 0, -2);
		
		Open ();
	}

	public void TimeUpdate()
	{
		time.SetText(GetUserStaminaRemainTime());
	}
}

/// <summary>
/// An S yes/no window with one message; its buttons sit at y -65.
/// </summary>
public class MissionJewelLack : MissionDialogBase
{
	public MenuText message;
	
	public void Init(GameObject root)
	{
		GameObject message_frame = Create (root, MissionDialogBase.SIZE.S, MissionDialogBase.TYPE.YES_NO);
		
		//Messageの作成
		message = MenuSceneBase.InstantiateMenuText(message_frame).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 90, -1);
		message.SetText(StringTable.Instance.GetText("menu_mission_jewel_lack"));
		
		Open ();
	}
}

/// <summary>
/// An S yes/no window with one message; the result is read from select as DECIDE or CANCEL.
/// </summary>
public class MissionEnergyConfirm : MissionDialogBase
{
	public MenuText message;
	
	public void Init(GameObject root)
	{
		GameObject message_frame = Create (root, MissionDialogBase.SIZE.S, MissionDialogBase.TYPE.YES_NO);
		
		//Messageの作成
		message = MenuSceneBase.InstantiateMenuText(message_frame).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 55, -1);
		message.SetText(StringTable.Instance.GetText("menu_mission_en_confirm"));
		
		Open ();
	}
}

/// <summary>
/// An S OK window confirming a recovery; use_item picks which item name fills the message with the
/// cost.
/// </summary>
public class MissionEnergyRecovery : MissionDialogBase
{
	public MenuText message;
	
	public void Init(GameObject root, bool use_item, int cost)
	{
		GameObject message_frame = Create (root, MissionDialogBase.SIZE.S, MissionDialogBase.TYPE.OK_ONLY);
		
		//Messageの作成
		message = MenuSceneBase.InstantiateMenuText(message_frame).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 80, -1);
		string item_name = (use_item ? StringTable.Instance.GetText("item_name_003") : StringTable.Instance.GetText("billing_item"));
		message.SetText(StringTable.Instance.GetFormat("menu_mission_en_recovery", item_name, cost.ToString()));
		
		Open ();
	}
}

/// <summary>
/// An S window with NOT_TOUCH, so it has no buttons or touch area and select stays NONE; closing it
/// is up to the caller.
/// </summary>
public class MissionUpcoming : MissionDialogBase
{
	public MenuText message;
	
	public void Init(GameObject root, bool eventFailedFlg)
	{
		GameObject message_frame = Create (root, MissionDialogBase.SIZE.S, MissionDialogBase.TYPE.NOT_TOUCH);
		
		//Messageの作成
		message = MenuSceneBase.InstantiateMenuText(message_frame).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 20, -1);
		// When the flag is set, a fixed string is shown instead of the string-table text.
		if (eventFailedFlg) {
			message.SetText("イベント情報を取得できませんでした");
		} else {
			message.SetText(StringTable.Instance.GetText("menu_mission_upcoming"));
		}

		
		Open ();
	}
}

/// <summary>
/// An M window with no base buttons; it adds its own three buttons that set select to COMBINE, SELL
/// or ETC.
/// </summary>
public class MissionTrailHaveMax : MissionDialogBase
{
	public MenuText message;
	public MenuSprite combine;
	public MenuSprite sell;
	public MenuSprite etc;
	
	public void Init(GameObject root)
	{
		GameObject message_frame = Create (root, MissionDialogBase.SIZE.M, MissionDialogBase.TYPE.NOT_TOUCH);
		
		//Messageの作成
		message = MenuSceneBase.InstantiateMenuText(message_frame).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 105, -1);
		message.SetText(StringTable.Instance.GetText("menu_mission_trail_have_max"));
		
		combine = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		combine.ChangeAnime("ssa/Dialog/assets/cmn_button_yuugou_ssa");
		combine.transform.parent = message_frame.transform;
		combine.transform.localPosition = new Vector3(-175, -75, -1);
		// Squeezed to 0.7 in x and 0.8 in y so three buttons fit side by side at -175, 0 and 175.
		combine.transform.localScale = new Vector3 (0.7f,0.8f,1f);
		combine.CreateCollision("SelectTrailCombine", new Vector2(0,0));
		combine.m_TouchBeganProc = ItemTouchBeganProc;
		combine.m_TouchEndedProc = CombineTouchEndedProc;
		combine.Play(0, 9);
		
		sell = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		sell.ChangeAnime("ssa/Dialog/assets/cmn_button_to_sell_ssa");
		sell.transform.parent = message_frame.transform;
		sell.transform.localPosition = new Vector3(0, -75, -1);
		sell.transform.localScale = new Vector3 (0.7f,0.8f,1f);
		sell.CreateCollision("SelectTrailSell", new Vector2(0,0));
		sell.m_TouchBeganProc = ItemTouchBeganProc;
		sell.m_TouchEndedProc = SellTouchEndedProc;
		sell.Play(0, 9);
		
		etc = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		etc.ChangeAnime("ssa/Dialog/assets/cmn_button_kakuchou_ssa");
		etc.transform.parent = message_frame.transform;
		etc.transform.localPosition = new Vector3(175, -75, -1);
		etc.transform.localScale = new Vector3 (0.7f,0.8f,1f);
		etc.CreateCollision("SelectTrailEtc", new Vector2(0,0));
		etc.m_TouchBeganProc = ItemTouchBeganProc;
		etc.m_TouchEndedProc = EtcTouchEndedProc;
		etc.Play(0, 9);
		
		Open ();
	}
	
	/// <summary>
	/// Removes this dialog's own button collisions first, then base.Destroy clears the rest and
	/// destroys the objects.
	/// </summary>
	public override void Destroy()
	{
		combine.RemoveCollision();
		sell.RemoveCollision();
		etc.RemoveCollision();
		
		base.Destroy();
	}
	
	/// <summary>
	/// Same pattern as the base handlers: the release animation always plays, and select changes to
	/// COMBINE only on Ended, with the decide sound.
	/// </summary>
	private void CombineTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menu_sprite = (MenuSprite)sprite; 
		menu_sprite.Play (13, 19, false);
		
		if (state == TouchScreen.TouchState.Ended)
		{
			select = SELECT.COMBINE;
			
			SoundPlayer.PlaySE (Sound.SE.SE002_SYS_DECIDE);
		}
	}
	
	/// <summary>
	/// Records SELL on Ended with the decide sound.
	/// </summary>
	private void SellTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menu_sprite = (MenuSprite)sprite; 
		menu_sprite.Play (13, 19, false);
		
		if (state == TouchScreen.TouchState.Ended)
		{
			select = SELECT.SELL;
			
			SoundPlayer.PlaySE (Sound.SE.SE002_SYS_DECIDE);
		}
	}
	
	/// <summary>
	/// Records ETC on Ended with the decide sound.
	/// </summary>
	private void EtcTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menu_sprite = (MenuSprite)sprite; 
		menu_sprite.Play (13, 19, false);
		
		if (state == TouchScreen.TouchState.Ended)
		{
			select = SELECT.ETC;
			
			SoundPlayer.PlaySE (Sound.SE.SE002_SYS_DECIDE);
		}
	}
}

/// <summary>
/// An M window with two of its own buttons that set select to DEVELOP or SELL; their collision
/// names differ from the other dialog's, such as "SelectPartsSell" against "SelectTrailSell".
/// </summary>
public class MissionPartsHaveMax : MissionDialogBase
{
	public MenuText message;
	public MenuSprite develop;
	public MenuSprite sell;
	
	public void Init(GameObject root)
	{
		GameObject message_frame = Create (root, MissionDialogBase.SIZE.M, MissionDialogBase.TYPE.NOT_TOUCH);
		
		//Messageの作成
		message = MenuSceneBase.InstantiateMenuText(message_frame).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 105, -1);
		message.SetText(StringTable.Instance.GetText("menu_mission_parts_have_max"));
		message.SetCharacterSize(10.0f);
		
		develop = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		develop.ChangeAnime("ssa/Dialog/assets/cmn_button_sekkei_ssa");
		develop.transform.parent = message_frame.transform;
		// The two buttons sit at -110 and +110, leaving more space between them than the
		// three-button layout.
		develop.transform.localPosition = new Vector3(-110, -75, -1);
		develop.transform.localScale = new Vector3 (0.7f,0.8f,1f);
		develop.CreateCollision("SelectPartsDevelop", new Vector2(0,0));
		develop.m_TouchBeganProc = ItemTouchBeganProc;
		develop.m_TouchEndedProc = DevelopTouchEndedProc;
		develop.Play(0, 9);
		
		sell = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		sell.ChangeAnime("ssa/Dialog/assets/cmn_button_to_sell_ssa");
		sell.transform.parent = message_frame.transform;
		sell.transform.localPosition = new Vector3(110, -75, -1);
		sell.transform.localScale = new Vector3 (0.7f,0.8f,1f);
		sell.CreateCollision("SelectPartsSell", new Vector2(0,0));
		sell.m_TouchBeganProc = ItemTouchBeganProc;
		sell.m_TouchEndedProc = SellTouchEndedProc;
		sell.Play(0, 9);
		
		Open ();
	}
	
	/// <summary>
	/// Removes both button collisions before base.Destroy tears down the frame.
	/// </summary>
	public override void Destroy()
	{
		develop.RemoveCollision();
		sell.RemoveCollision();
		
		base.Destroy();
	}
	
	/// <summary>
	/// Records DEVELOP only when the touch ends in the Ended state.
	/// </summary>
	private void DevelopTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menu_sprite = (MenuSprite)sprite; 
		menu_sprite.Play (13, 19, false);
		
		if (state == TouchScreen.TouchState.Ended)
		{
			select = SELECT.DEVELOP;
			
			SoundPlayer.PlaySE (Sound.SE.SE002_SYS_DECIDE);
		}
	}
	
	/// <summary>
	/// A private handler of this class, separate from the one in MissionTrailHaveMax, that records
	/// SELL on Ended.
	/// </summary>
	private void SellTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		MenuSprite menu_sprite = (MenuSprite)sprite; 
		menu_sprite.Play (13, 19, false);
		
		if (state == TouchScreen.TouchState.Ended)
		{
			select = SELECT.SELL;
			
			SoundPlayer.PlaySE (Sound.SE.SE002_SYS_DECIDE);
		}
	}
}
