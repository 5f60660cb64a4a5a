/*
 * Builds the gacha confirmation and notice dialogs, with one GachaDialogBase subclass per
 * situation: jewel-cost confirmation with optional bonus items, jewel or ticket shortage,
 * ticket-cost confirmation, gift-box notice, holding-limit notice, connection error and
 * outside-hours notice. Every Init follows the same order: Create returns a dialog object built
 * from a SIZE and a TYPE, text and sprites are then instantiated as its children at fixed local
 * offsets, and Open is called last, once the content is attached. Message text comes from
 * StringTable keys with costs and counts formatted in, and the two confirmation dialogs also read
 * the player's current jewel or ticket count.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ガチャダイアログ管理クラス
/// </summary>
public class GachaJewalConfirm : GachaDialogBase
{
	public		MenuCharacter	icon;					//アイコン
	public		MenuText		message;				//確認メッセージ
	public		MenuSprite		num_frame;				//所持数背景
	public		MenuText		jweal_num;				//所持数
	public		MenuSprite		cost_frame;				//消費数背景
	public		MenuText		jweal_cost;				//消費数
	
	/// <summary>
	/// 初期化処理 ジュエル表示Ver
	/// </summary>
	public void Init(GameObject root, int cost, bool enable_cancel, List<GachaInfoManager.BonusItem> bonusItem = null)
	{
		// Bonus mode is on only when the list is non-null and non-empty, so an empty list gets the
		// same layout as null.
		bool isExistOmakeObj = false;					//おまけ商品表示モードかどうかのフラグ
		if(bonusItem != null && bonusItem.Count > 0)	//おまけ商品があればONにする
			isExistOmakeObj = true;
		
		//YES/NOダイアログ表示
		GameObject dialog;
		if(isExistOmakeObj){//おまけ商品があればLサイズ（説明文とアイコンが違う）　
			// In bonus mode the content goes under a new "Main" child raised 160 units, so every
			// later local position in this method (icon, message, frames) is measured from that
			// raised origin rather than from the dialog root.
			GameObject _root = Create(root, SIZE.L, TYPE.YES_NO, enable_cancel);
			dialog = new GameObject("Main");
			dialog.transform.parent = _root.transform;
			dialog.transform.localPosition = new Vector3(0, 160, -5);
			//効果文を表示
			string str = "";
			str += StringTable.Instance.GetText("menu_gacha_bonus_item_text");
			MenuText note = MenuSceneBase.InstantiateMenuText(dialog).GetComponent<MenuText>();
			note.SetAnchor(TextAnchor.MiddleCenter);
			note.SetAlignment(TextAlignment.Center);
			// Relative to Main this sits at y -220, which is 60 below the dialog root.
			note.gameObject.transform.localPosition = new Vector3(0,-220,-1);
			note.SetText(str);
			//おまけ商品一覧表示１行
			float width = 0;
			str = "";
			//セット全体をつくる
			GameObject omakeObj = new GameObject("OmakeSet");
			omakeObj.transform.parent = dialog.transform;
			omakeObj.transform.localPosition = new Vector3(0, 0, 0);

			//アイテム数によってmodeを変更
			if(bonusItem.Count <= 1){//１つのとき
				width = 100;
			}else{//２つ以上あるとき
				width = 150;
			}
			//アイコン表示
			GameObject icon_set = MenuStateGachaSubPage.CreateBonusIconSet(omakeObj, bonusItem);
			// The icon set is centred inside that reserved width, so it sits at x 50 for one item
			// or x 75 for two.
			icon_set.transform.localPosition = new Vector3(width/2, 0, 0);
			//アイコンの幅
			width += 15;
			//名前表示
			for(int i = 0; i < bonusItem.Count; i ++){
				// Items go one per line, and the separator is added before every item except the
				// first, so the text has no trailing newline.
				if(i != 0)//改行
					str += "\n";
				
				// An item whose name equals the localized "money" text is shown as its number
				// followed by its name; any other item shows its name, " ×", then the count.
				if(bonusItem[i].name == StringTable.Instance.GetText("money")){//ジュエルの場合は数値－名前
					str += bonusItem[i].num + bonusItem[i].name;
				}else{
					str += bonusItem[i].name + " ×" + bonusItem[i].num;
				}
			}
			
			MenuText name = MenuSceneBase.InstantiateMenuText(omakeObj).GetComponent<MenuText>();
			name.SetAnchor(TextAnchor.MiddleLeft);
			name.SetAlignment(TextAlignment.Left);
			// After the 15-unit gap is added, the label starts just past the icon area, at x 115
			// for one item or x 165 for several.
			name.gameObject.transform.localPosition = new Vector3(width, 0, 0);//アイコンの幅分だけ開ける
			name.SetLineSpacing(0.8f);
			name.SetCharacterSize(10);
			name.SetText(str);
			// Adding the rendered text width gives the full set width; with one item and an
			// 80-wide label it becomes 195, and the set is then shifted left by half of that
			// (-97.5) to centre it and moved 340 below Main.
			width += name.GetWidth();
			//セットの中心を背景の中心に合わせる
			omakeObj.transform.localPosition = new Vector3(-width/2, -340, -5);
			
		}else{
			// Without bonus items the plain M2 dialog is used, and the elements below are attached
			// straight to its root.
			dialog = Create(root, SIZE.M2, TYPE.YES_NO, enable_cancel);
		}
		
		//アイコン
		icon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
		icon.InitItem(9, 1, 1);
		// The character icon is created without a parent, so it is reparented here before its
		// local position is set; both frame sprites below follow the same pattern.
		icon.transform.parent = dialog.transform;
		icon.transform.localPosition = new Vector3(0, 160, -1);

		//確認メッセージ
		message = MenuSceneBase.InstantiateMenuText(dialog).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 90, -1);
		// The confirmation text is formatted with the localized billing-item name and the cost as
		// a string.
		message.SetText(StringTable.Instance.GetFormat("menu_jweal_gacha_confirm", StringTable.Instance.GetText("billing_item"), cost.ToString()));
		
		//所持数背景
		num_frame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		num_frame.ChangeAnime("ssa/Dialog/assets/status_shoji_item2_ssa");
		num_frame.transform.parent = dialog.transform;
		num_frame.transform.localPosition = new Vector3(-30, -55, -1);
		// Autoplay is turned off and the animation is stopped immediately, so the sprite serves as
		// a static background; cost_frame is handled the same way.
		num_frame.SetPlayAtStart(false);
		num_frame.Stop();

		//所持数
		jweal_num = MenuSceneBase.InstantiateMenuText(num_frame.gameObject).GetComponent<MenuText>();
		jweal_num.SetAnchor(TextAnchor.MiddleRight);
		jweal_num.gameObject.transform.localPosition = new Vector3(163, -2, -2);
		// The number shown is the jewel count from UserStatusManager at the moment the dialog is
		// built.
		jweal_num.SetNumber(UserStatusManager.GetJewal(), true);
		
		//消費ジュエル数背景
		cost_frame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		cost_frame.ChangeAnime("ssa/Dialog/assets/status_shouhi_item_ssa");
		cost_frame.transform.parent = dialog.transform;
		cost_frame.transform.localPosition = new Vector3(0, -110, -1);
		cost_frame.SetPlayAtStart(false);
		cost_frame.Stop();
		
		//消費ジュエル数
		jweal_cost = MenuSceneBase.InstantiateMenuText(dialog).GetComponent<MenuText>();
		jweal_cost.SetAnchor(TextAnchor.MiddleRight);
		jweal_cost.gameObject.transform.localPosition = new Vector3(100, -110, -2);
		jweal_cost.SetNumber(cost, true);
		
		// Open runs only after every element, including the optional bonus set, has been attached.
		Open();
	}
}

/// <summary>
/// ガチャダイアログ管理クラス　ジュエル不足
/// </summary>
public class GachaJewalLack : GachaDialogBase
{
	public		MenuText		message;				//確認メッセージ
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Init(GameObject root, int lack_num = 10)
	{
		//ダイアログ表示
		GameObject dialog = Create(root, SIZE.M, TYPE.YES_NO, true);
		
		//確認メッセージ
		message = MenuSceneBase.InstantiateMenuText(dialog).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 170, -1);
		// When the caller omits lack_num it is 10, and it is inserted as text into the
		// menu_jewel_lack message.
		message.SetText(StringTable.Instance.GetFormat("menu_jewel_lack",lack_num.ToString()));
		
		Open();
	}
}

/// <summary>
/// ガチャダイアログ管理クラス ガチャ券ガチャ用
/// </summary>
public class GachaTicketConfirm : GachaDialogBase
{
	public		MenuCharacter	icon;					//アイコン
	public		MenuText		message;				//確認メッセージ
	public		MenuSprite		cost_frame;				//所持数背景
	public		MenuText		ticket_num;				//所持数
	
	/// <summary>
	/// 初期化処理 ガチャ券表示Ver
	/// </summary>
	public void Init(GameObject root, int cost)
	{
		//YES/NOダイアログ表示
		GameObject dialog = Create(root, SIZE.M, TYPE.YES_NO, true);
		
		//ガチャ券アイコン
		icon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
		icon.InitItem(7, 6, 1);
		icon.transform.parent = dialog.transform;
		icon.transform.localPosition = new Vector3(0, 110, -1);

		//確認メッセージ
		message = MenuSceneBase.InstantiateMenuText(dialog).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 40, -1);
		message.SetText(StringTable.Instance.GetFormat("menu_ticket_gacha_confirm", cost.ToString()));
		
		//所持数背景
		cost_frame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		cost_frame.ChangeAnime("ssa/Dialog/assets/status_shoji_item_ssa");
		cost_frame.transform.parent = dialog.transform;
		cost_frame.transform.localPosition = new Vector3(0, -71, -1);
		cost_frame.SetPlayAtStart(false);
		cost_frame.Stop();

		//所持数
		ticket_num = MenuSceneBase.InstantiateMenuText(dialog).GetComponent<MenuText>();
		ticket_num.SetAnchor(TextAnchor.UpperRight);
		ticket_num.gameObject.transform.localPosition = new Vector3(95, -55, -2);
		
		// The count shown is read from UserHasItemManager for the GACHA_TICKET item when the
		// dialog is built.
		int hasTicketNum = UserHasItemManager.GetItemNum(ItemTable.ItemID.GACHA_TICKET);
		ticket_num.SetText(hasTicketNum.ToString());
		
		// Only a count of exactly zero turns the number red; any positive count keeps the default
		// colour.
		if(hasTicketNum == 0){//券の数が０のとき赤くする
			ticket_num.SetColor(new Color(1.0f, 0.0f, 0.0f, 1.0f));
		}
		
		Open();
	}
}

/// <summary>
/// ガチャダイアログ管理クラス　ガチャ券不足
/// </summary>
public class GachaTicketLack : GachaDialogBase
{
	public		MenuText		message;				//確認メッセージ
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Init(GameObject root, int lack_num)
	{
		//ダイアログ表示
		GameObject dialog = Create(root, SIZE.M, TYPE.OK_ONLY, true);
		
		//確認メッセージ
		message = MenuSceneBase.InstantiateMenuText(dialog).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 120, -1);
		// This shortage notice has only an OK button, and lack_num has no default, so callers must
		// pass the missing amount.
		message.SetText(StringTable.Instance.GetFormat("menu_ticket_lack", lack_num.ToString()));
		
		Open();
	}
}

/// <summary>
/// ガチャダイアログ管理クラス　プレゼントに入れる
/// </summary>
public class GachaSendGift : GachaDialogBase
{
	public		MenuText		message;				//確認メッセージ
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Init(GameObject root, string name, int jewel_cost, int ticket_cost = 1)
	{
		//ダイアログ表示
		GameObject dialog = Create(root, SIZE.M2, TYPE.OK_ONLY, true);
		
		//確認メッセージ
		message = MenuSceneBase.InstantiateMenuText(dialog).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 185, -1);
		// The item name and both costs are formatted into the gift message, and ticket_cost
		// defaults to 1 when omitted.
		message.SetText(StringTable.Instance.GetFormat("menu_gacha_to_gift2", name, jewel_cost, ticket_cost));
		
		Open();
	}
}

/// <summary>
/// ガチャダイアログ管理クラス　所持数上限
/// </summary>
public class GachaHaveMax : GachaDialogBase
{
	public		MenuText		message;				//確認メッセージ
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Init(GameObject root,  int jewel_cost, int ticket_cost = 1)
	{
		//ダイアログ表示
		GameObject dialog = Create(root, SIZE.M, TYPE.OK_ONLY, true);
		
		//確認メッセージ
		message = MenuSceneBase.InstantiateMenuText(dialog).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 160, -1);
		// Both costs are formatted into the holding-limit message, and ticket_cost again defaults
		// to 1.
		message.SetText(StringTable.Instance.GetFormat("menu_gacha_have_max", jewel_cost, ticket_cost));
		
		Open();
	}
}

/// <summary>
/// ガチャダイアログ管理クラス　接続エラー
/// </summary>
public class GachaConnectError : GachaDialogBase
{
	public		MenuText		message;				//通信エラーメッセージ
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Init(GameObject root, string text)
	{
		//ダイアログ表示
		GameObject dialog = Create(root, SIZE.M, TYPE.OK_ONLY, true);
		
		//確認メッセージ
		message = MenuSceneBase.InstantiateMenuText(dialog).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 80, -1);
		// The text is shown as given, with no StringTable lookup, so the caller supplies the
		// finished error message.
		message.SetText(text);
		
		Open();
	}
}

/// <summary>
/// ガチャダイアログ管理クラス　開始時刻
/// </summary>
public class GachaOffTime : GachaDialogBase
{
	public		MenuText		message;				//確認メッセージ
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Init(GameObject root)
	{
		//ダイアログ表示
		GameObject dialog = Create(root, SIZE.S, TYPE.OK_ONLY, true);
		
		//確認メッセージ
		message = MenuSceneBase.InstantiateMenuText(dialog).GetComponent<MenuText>();
		message.SetAnchor(TextAnchor.UpperCenter);
		message.SetAlignment(TextAlignment.Center);
		message.gameObject.transform.localPosition = new Vector3(0, 70, -1);
		// No arguments are taken, so this smallest (S) dialog always shows the same localized
		// message.
		message.SetText(StringTable.Instance.GetText("menu_gacha_off_time"));
		
		Open();
	}
}
