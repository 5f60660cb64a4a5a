/*
 * Builds and drives one dialog button: a GameObject holding a sprite-animation MenuSprite and a
 * MenuText child. SetText maps a label to an animation, scale, collision part, sound effect and
 * press-frame range, then rebuilds the touch collision and sizes it. A touch start plays the press
 * frames and calls the began callback. A touch end plays the release frames, may play the sound
 * effect and calls the decide callback. Both touch events are ignored unless the button is both
 * active and enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuDialogBtn
{
	
	public GameObject Obj;
	
	public MenuSprite Ssa;
	
	public MenuText Text;
	
	private string m_BtnNane = string.Empty;
	
	private string m_ColName;
	
	private Vector3 m_Pos;
	
	private bool m_IsActive;
	
	/// <summary>
	/// Only gates touch handling; unlike m_IsActive it leaves the parked animation frame alone.
	/// </summary>
	private bool m_IsEnable = true;
	
	private MenuSpriteBase.TouchBeganProc funcBegan;
	
	private MenuSpriteBase.TouchEndedProc funcEnd;
	/// <summary>
	/// Touch start plays m_PressStartFrame..m_PressStopFrame and touch end plays
	/// m_PressStopFrame+1..m_PressFinishFrame. All three stay 0 until SetText assigns them, so the
	/// constructor's SetActive parks on frame 0.
	/// </summary>
	private int m_PressStopFrame;	///< 「ボタンを押した」エンドのフレーム
	private int m_PressStartFrame;	///< 「ボタンを押した」スタートのフレーム
	private int m_PressFinishFrame;	///< 「ボタンを離した」エンドのフレーム

	private bool m_UseSE;	///< SEを鳴らすかどうか
	private Sound.SE m_SE = Sound.SE.NONE;	///< 「ボタンを押した」時にどのSEを鳴らすか

	// ビジュアルシーンのシーン、ボタン番号のペア
	private static Dictionary<string, int> ku;
	
	/// <summary>
	/// The name is the collision's name; with nameToCol false the collision is made later, by
	/// SetText (under this name) or by CreateCollision (under the name it is given).
	/// </summary>
	public MenuDialogBtn(string name, GameObject parent, bool active = true, bool nameToCol = false)
	{
		m_UseSE = true;
		
		// The sprite and text are parented under Obj, so SetPosition and its variants move the
		// whole button.
		Obj = new GameObject("Btn_" + name);
		Obj.transform.parent = parent.transform;
		m_Pos = new Vector3(0, 0, -5.0f);
		Obj.transform.localPosition = m_Pos;
		
		Ssa = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		Ssa.transform.parent = Obj.transform;
		Ssa.transform.localPosition = new Vector3(0, 0, 0);
		Ssa.SetPlayAtStart(false);
		Ssa.ChangeAnime("ssa/Dialog/assets/button_bace_ssa", 1);
		
		Text = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		Text.transform.parent = Obj.transform;
		
		// Keeps the label one unit off the sprite along local z.
		Text.transform.localPosition = new Vector3(0, 0, -1.0f);
		Text.SetAlignment(TextAlignment.Center);
		Text.SetAnchor(TextAnchor.MiddleCenter);
		Text.SetColor(Color.black);
		Text.SetText(string.Empty);
		
		// The name is kept even without a collision, so a later SetText can create the collision
		// under it.
		m_ColName = name;
		if (nameToCol)
		{
			this.CreateCollision(name);
		}
		
		SetActive(active);
	}
	
	public void CreateCollision(string colName, string partsName = "")
	{
		m_ColName = colName;
		// An empty parts name collides with the whole sprite. "create_rect" is a sentinel that
		// builds a rectangle collision from Rect(0,0,1,1). Any other value names a sprite part.
		if (partsName == string.Empty)
		{
			Ssa.CreateCollision(colName);
		}else if(partsName == "create_rect")
		{
			Ssa.CreateCollisionRect(colName, new Rect(0.0f, 0.0f, 1.0f, 1.0f));
		}else{
			Ssa.CreateCollision(colName, partsName);
		}
		
		// The hooks are reassigned on every creation because the collision may have been rebuilt.
		this.Ssa.m_TouchBeganProc = this.TouchBeganProc;
		this.Ssa.m_TouchEndedProc = this.TouchEndedProc;
	}
	
	public void SetCollisionSize( Vector2 size )
	{
		// Needs a collision already registered under m_ColName.
		TouchCollisionManager.Instance.SetSize(m_ColName, size);
	}
	
	public void RemoveCollision()
	{
		Ssa.RemoveCollision();
	}
	
	public void SetBeganCallbackFunc(MenuSpriteBase.TouchBeganProc e)
	{
		funcBegan = e;
	}
	
	public void SetDecideCallbackFunc(MenuSpriteBase.TouchEndedProc e)
	{
		funcEnd = e;
	}
	
	/// <summary>
	/// Every call first restores the defaults: scale 0.8, part "cmn_button", the decide sound and
	/// frames 9/13/19. This keeps a previous label's settings from leaking into the new one. The
	/// old collision is removed because the new label may use a different part.
	/// </summary>
	public void SetText( string n){
		string partsName = "cmn_button";
		float scale = 0.8f;
		Ssa.RemoveCollision();
		m_SE = Sound.SE.SE002_SYS_DECIDE;
		m_PressStartFrame = 9;
		m_PressStopFrame = 13;
		m_PressFinishFrame = 19;
		m_BtnNane = n;
		Text.transform.parent = Obj.transform;
		// Only the default case draws the label as text; the named cases use artwork from the
		// chosen animation.
		Text.SetText(string.Empty);
		switch (n)
		{
		case "OK":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_ok_ssa", 1);
			break;
		case "OK_big":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_ok_ssa", 1);
			scale = 1.0f;
			break;
		case "はい":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_yes_ssa", 1);
			break;
		case "いいえ":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_no_ssa", 1);
			m_SE = Sound.SE.SE003_SYS_CANCEL;
			break;
		case "キャンセル":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_cancel_ssa", 1);
			m_SE = Sound.SE.SE003_SYS_CANCEL;
			break;
		case "決定":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_kettei_ssa", 1);
			break;
		case "リトライ":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_retry_ssa", 1);
			break;
		case "ナノキューブ":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_cube_ssa", 1);
			scale = 1.0f;
			break;
		case "チケット":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_ticket_ssa", 1);
			scale = 1.0f;
			break;
		case "戻る":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_back_ssa", 1);
			m_SE = Sound.SE.SE003_SYS_CANCEL;
			break;
		case "変更":
		case "変更する":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_change_ssa", 1);
			
			break;
		case "強化へ":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_yuugou_ssa", 1);
			break;
		case "売却へ":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_to_sell_ssa", 1);
			break;
		case "格納庫拡張へ":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_kakunouko_ssa", 1);
			break;
		case "編成画面へ":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_s_hensei_ssa", 1);
			scale = 1.0f;
			partsName = "cmn_button_bace1";
			break;
		case "昇格":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_shoukaku_ssa", 1);
			break;
		case "×":
			Ssa.ChangeAnime("ssa/Dialog/assets/button_close_ssa", 1);
			scale = 1.0f;
			partsName = "dialog_button_bace";
			m_SE = Sound.SE.SE003_SYS_CANCEL;
			break;
		case "データ引き継ぎ":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_hikitugi_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			break;
		case "通常攻撃":
			Ssa.ChangeAnime("ssa/Menu/Raid/assets/button_normal_atk1_anime_1_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			// Extends the press to frames 9..14, so release plays 15..19.
			m_PressStopFrame = 14;
			break;
		case "通常攻撃_不足":
			Ssa.ChangeAnime("ssa/Menu/Raid/assets/button_normal_atk1_husoku_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			m_PressStopFrame = 14;
			break;
		case "協力攻撃":
			Ssa.ChangeAnime("ssa/Menu/Raid/assets/button_coop_atk_anime_1_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			m_PressStopFrame = 14;
			break;
		case "一斉攻撃":
			Ssa.ChangeAnime("ssa/Menu/Raid/assets/button_x4_atk_anime_1_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			m_PressStopFrame = 14;
			break;
		case "一斉攻撃_不足":
			Ssa.ChangeAnime("ssa/Menu/Raid/assets/button_x4_atk_husoku_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			m_PressStopFrame = 14;
			break;
		case "８倍攻撃":
			Ssa.ChangeAnime("ssa/Menu/Raid/assets/button_normal_atk2_anime_1_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			m_PressStopFrame = 14;
			break;
		case "８倍攻撃_不足":
			Ssa.ChangeAnime("ssa/Menu/Raid/assets/button_normal_atk2_husoku_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			m_PressStopFrame = 14;
			break;
		case "協力を要請":
			Ssa.ChangeAnime("ssa/Menu/Raid/assets/button_help_anime_1_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			m_PressStopFrame = 14;
			break;
		case "戦闘を回避":
			Ssa.ChangeAnime("ssa/Menu/Raid/assets/button_kaihi_anime_1_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			m_PressStopFrame = 14;
			break;

		case "スキップ":
			Ssa.ChangeAnime("ssa/Menu/Common/assets/button_skip_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			break;

		case "出撃準備":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_marshaling_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			break;

		case "今は出撃しない":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_not_sally_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			break;

		case "見逃す":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_pass_over_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			break;

		case "PVP参加する":
			Ssa.ChangeAnime("ssa/Menu/PVP/assets/button_join_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			break;

		case "部隊編成":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_hensei2_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			break;
		case "ランキング":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_ranking_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			break;

		case "スコア報酬":
			Ssa.ChangeAnime("ssa/Dialog/assets/cmn_button_score_reward_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			break;

		case "リセット":
			Ssa.ChangeAnime("ssa/Menu/Gacha/assets/menu_gacha_button2_base_ssa", 1);
			scale = 1.0f;
			partsName = "create_rect";
			// Gacha buttons press over frames 0..3 and release over 4..10.
			m_PressStartFrame = 0;
			m_PressStopFrame = 3;
			m_PressFinishFrame = 10;
			break;
		case "ガチャを引く":
			Ssa.ChangeAnime("ssa/Menu/Gacha/assets/menu_gacha_button2_base_ssa", 1);
			scale = 0.9f;
			partsName = "create_rect";
			m_PressStartFrame = 0;
			m_PressStopFrame = 3;
			m_PressFinishFrame = 10;
			break;
		case "おまけ詳細":
			Ssa.ChangeAnime("ssa/Menu/Gacha/assets/menu_gacha_button_bonus_ssa", 1);
			scale = 1.0f;
			partsName = string.Empty;
			m_PressStartFrame = 0;
			m_PressStopFrame = 3;
			m_PressFinishFrame = 10;
			break;
		// Any unmatched label is drawn as 10-size text over the generic base sprite.
		default:
			Ssa.ChangeAnime("ssa/Dialog/assets/button_bace_ssa", 1);
			Text.SetText(n);
			Text.ChangeFont("font/mplus-1c-medium");
			Text.SetCharacterSize(10);
			scale = 1.0f;
			partsName = "dialog_button_bace";
			break;
		}
		Ssa.transform.localScale = new Vector3(scale, scale, 1.0f);
		CreateCollision(m_ColName, partsName);
		// Re-parks the newly loaded animation on the start frame or frame 25, matching the current
		// active state.
		SetActive(m_IsActive);
		
		// The collision's size is read after it is created and then scaled; at scale 0.8, 200×80
		// becomes 160×64. The "×" button skips this and gets a fixed 60×60.
		Vector2 size = TouchCollisionManager.Instance.GetCollisionInfo(m_ColName).size;
		size *= scale;
		if (n == "×")
		{
			TouchCollisionManager.Instance.SetSize(m_ColName, new Vector2(60.0f, 60.0f));
		}else{
			TouchCollisionManager.Instance.SetSize(m_ColName, size);
		}
	}
	
	public void SetPosition(Vector3 p)
	{
		m_Pos = p;
		Obj.transform.localPosition = m_Pos;
	}
	public void SetYPos(float y)
	{
		m_Pos.y = y;
		Obj.transform.localPosition = m_Pos;
	}

	public void SetXPos(float x)
	{
		m_Pos.x = x;
		Obj.transform.localPosition = m_Pos;
	}
	
	public void SetVisible(bool flg)
	{
		Ssa.SetRenderEnable(flg);
		Text.SetRenderEnable(flg, false);
		// Re-applies the active state, which resets the parked frame and the touch hooks.
		SetActive(m_IsActive);
	}
	
	public bool IsVisible()
	{
		return Ssa.IsRenderEnable();
	}
	
	/// <summary>
	/// Active parks on m_PressStartFrame and inactive parks on frame 25; either way the touch hooks
	/// are reattached.
	/// </summary>
	public void SetActive(bool flg)
	{
		m_IsActive = flg;
		if (flg)
		{
			Ssa.Stop( m_PressStartFrame );
		}else{
			Ssa.Stop(25);
		}
		this.Ssa.m_TouchBeganProc = this.TouchBeganProc;
		this.Ssa.m_TouchEndedProc = this.TouchEndedProc;
	}
	
	
	public bool IsActive()
	{
		return m_IsActive;
	}
	
	public void SetEnable(bool flg)
	{
		m_IsEnable = flg;
	}
	
	/// <summary>
	/// Plays the press half of the animation only while both active and enabled.
	/// </summary>
	private void TouchBeganProc(MenuSpriteBase sprite)
	{
		if (m_IsActive && m_IsEnable)
		{
			Ssa.Play(m_PressStartFrame, m_PressStopFrame, false);
			if (funcBegan != null)
			{
				funcBegan(sprite);
			}
		}
	}
	
	private void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if (m_IsActive && m_IsEnable)
		{
			// Starts one frame past m_PressStopFrame so that frame is not shown twice; with the
			// defaults, release plays 14..19.
			Ssa.Play(m_PressStopFrame + 1, m_PressFinishFrame, false);
			if (funcEnd != null)
			{
				// The sound needs a decide callback, m_UseSE, a sound other than NONE and an Ended
				// state. A touch ending in any other state still calls funcEnd, but silently.
				if( m_UseSE )
				if( m_SE != Sound.SE.NONE )
				if (state == TouchScreen.TouchState.Ended)
				{
					SoundPlayer.PlaySE(m_SE);
				}
				
				funcEnd(sprite, state);
			}
		}
	}

	/// <summary>
	/// Returns the last label passed to SetText, or an empty string before the first call.
	/// </summary>
	public string GetBtnName(){
		return this.m_BtnNane;
	}
	
}
