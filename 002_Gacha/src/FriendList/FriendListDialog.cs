/*
 * Builds and runs one modal confirmation box. InstantiateDialog creates the host object with this
 * component. Init parents it under a flow's root and lays out the background, message and buttons
 * for the chosen size and button type, and Open scales it up from zero. The touch callbacks record
 * the first chosen button in m_Select, which the owning flow polls each frame. Close then shrinks
 * the dialog, and the tween's completion message calls Destroy to release the collisions and the
 * object.
 */
using UnityEngine;

//フレンド関連の確認ダイアログ
//RequestRejectFlow / RequestAgreeFlow / RequestCancelFlow / FriendRemoveFlow
//暗幕は各Flow側で生成している

namespace FriendList
{
	public class FriendListDialog : MonoBehaviour
	{
		public enum BTN_TYPE
		{
			YES_NO,             //はいor申請を取りやめる
			OK_ONLY             //OK
		}

		public enum SIZE
		{
			S,
			M,
			M2,
			L,
		}

		public enum SELECT
		{
			NONE,
			DECIDE, // はい・申請を取りやめる
			CANCEL, // やめておく
		}

		/// <summary>
		/// Stays NONE until a button is released inside its area; once set, all further touches are
		/// ignored.
		/// </summary>
		public SELECT m_Select;
		public MenuSprite m_Bg;
		public MenuText m_Text;
		public MenuSprite m_DecideBtn;
		public MenuSprite m_CancelBtn;

		public static GameObject InstantiateDialog()
		{
			GameObject gameObject = new GameObject("FriendRequestDialog_Root");
			gameObject.AddComponent<FriendListDialog>();
			return gameObject;
		}

		
		//ダイアログの初期化
		public GameObject Init(GameObject root, string text, SIZE size, BTN_TYPE type)
		{
			transform.parent = root.transform;
			transform.localPosition = Vector3.zero;

			// These defaults apply when a size case leaves a value unset: L keeps the buttons and
			// text at y 0, while M and M2 keep only the text at y 0.
			float confirm_pos_y = 0f;
			float text_pos_y = 0f;
			string dialog_path = string.Empty;


			//サイズごとのボタン位置・テキスト位置・ウィンドウ画像
			switch (size)
			{
				case SIZE.S:
					confirm_pos_y = -65f;
					text_pos_y = 30f;
					dialog_path = "ssa/Dialog/assets/dialog_win_S_ssa";
					break;

				case SIZE.M:
					confirm_pos_y = -140f;
					dialog_path = "ssa/Dialog/assets/dialog_win_M_ssa";
					break;

				case SIZE.M2:
					confirm_pos_y = -185f;
					dialog_path = "ssa/Dialog/assets/dialog_win_M2_ssa";
					break;

				case SIZE.L:
					dialog_path = "ssa/Dialog/assets/dialog_win_L_ssa";
					break;
			}

			m_Bg = MenuSceneBase.InstantiateMenuSsSprite(gameObject).GetComponent<MenuSprite>();
			m_Bg.transform.localPosition = new Vector3(0, 0);
			m_Bg.SetPlayAtStart(false);
			m_Bg.ChangeAnime(dialog_path, 1);

			m_Text = MenuSceneBase.InstantiateMenuText(gameObject).GetComponent<MenuText>();
			m_Text.transform.localPosition = new Vector3(0, text_pos_y, -5);
			m_Text.SetAnchor(TextAnchor.MiddleCenter);
			m_Text.SetAlignment(TextAlignment.Center);
			m_Text.SetText(text);

			m_DecideBtn = MenuSceneBase.InstantiateMenuSsSprite(gameObject).GetComponent<MenuSprite>();
			m_DecideBtn.SetPlayAtStart(false);

			switch(type)
			{
				case BTN_TYPE.YES_NO:
					m_DecideBtn.transform.localPosition = new Vector3(-100, confirm_pos_y, -5);
					m_DecideBtn.ChangeAnime("ssa/Dialog/assets/cmn_button_yes_ssa", 1);

					m_CancelBtn = MenuSceneBase.InstantiateMenuSsSprite(gameObject).GetComponent<MenuSprite>();
					m_CancelBtn.transform.localPosition = new Vector3(100, confirm_pos_y, -5);
					m_CancelBtn.transform.localScale = new Vector3(0.8f, 0.8f, 1);
					m_CancelBtn.SetPlayAtStart(false);
					m_CancelBtn.ChangeAnime("ssa/Dialog/assets/cmn_button_no_ssa", 1);
					m_CancelBtn.CreateCollision("Cancel");
					// The collision is created at the sprite's full size and then shrunk to 80% to
					// match the 0.8 visual scale, so 100x50 becomes 80x40.
					Vector2 cancel_size = TouchCollisionManager.Instance.GetCollisionInfo("Cancel").size;
					TouchCollisionManager.Instance.SetSize("Cancel", new Vector2(cancel_size.x * 0.8f, cancel_size.y * 0.8f));
					m_CancelBtn.m_TouchBeganProc = TouchBeganProc;
					m_CancelBtn.m_TouchEndedProc = TouchEndedProc;
					break;

				case BTN_TYPE.OK_ONLY:
					m_DecideBtn.transform.localPosition = new Vector3(0, confirm_pos_y, -5);
					m_DecideBtn.ChangeAnime("ssa/Dialog/assets/cmn_button_ok_ssa", 1);
					break;
			}
			// Scale, collision and handlers are applied to the decide button after the switch, so
			// both button types share them. The collision name "Decide" is what TouchEndedProc
			// uses to tell the buttons apart.
			m_DecideBtn.transform.localScale = new Vector3(0.8f, 0.8f, 1);
			m_DecideBtn.CreateCollision("Decide");
			Vector2 decide_size = TouchCollisionManager.Instance.GetCollisionInfo("Decide").size;
			TouchCollisionManager.Instance.SetSize("Decide", new Vector2(decide_size.x * 0.8f, decide_size.y * 0.8f));
			m_DecideBtn.m_TouchBeganProc = TouchBeganProc;
			m_DecideBtn.m_TouchEndedProc = TouchEndedProc;
			return gameObject;
		}


		//ダイアログの破棄（Closeのアニメーション完了時に呼ばれる）
		public void Destroy()
		{
			if (m_DecideBtn != null && m_DecideBtn.IsCreatedCollision())
			{
				m_DecideBtn.RemoveCollision();
			}
			if (m_CancelBtn != null && m_CancelBtn.IsCreatedCollision())
			{
				m_CancelBtn.RemoveCollision();
			}
			if (gameObject != null)
			{
				GameObject.Destroy(gameObject);
			}
		}

		//ダイアログポップアップ処理
		public void Open()
		{
			gameObject.transform.localScale = new Vector3(0, 0, 1);
			iTween.ScaleTo(gameObject, iTween.Hash("x", 1f, "y", 1f, "easeType", "easeOutCubic", "time", 0.2f));
		}

		//ダイアログを閉じる処理
		public void Close()
		{
			iTween.ScaleTo(gameObject, iTween.Hash("x", 0f, "y", 0f, "easeType", "easeOutCubic", "time", 0.2f, "oncomplete", "Destroy"));
		}

		//ボタンが押され始めたときの処理
		private void TouchBeganProc(MenuSpriteBase sprite)
		{
			// Plays frames 10 to 13 as the pressed look, but only while nothing has been chosen
			// yet.
			if (m_Select != SELECT.NONE)
			{
				return;
			}
			MenuSprite menuSprite = (MenuSprite)sprite;
			menuSprite.Play(10, 13, false);
		}

		//ボタンが押されたときの判定
		private void TouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			if (m_Select != SELECT.NONE)
			{
				return;
			}
			MenuSprite menuSprite = (MenuSprite)sprite;
			// The release animation plays for any end state, but only Ended counts as a choice, so
			// other end states leave the dialog waiting.
			menuSprite.Play(13, 19, false);
			if (state != TouchScreen.TouchState.Ended)
			{
				return;
			}
			// Any collision not named Decide is treated as cancel.
			bool is_decide = sprite.GetCollisionName() == "Decide";
			if (is_decide)
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				m_Select = SELECT.DECIDE;
			}
			else
			{
				SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
				m_Select = SELECT.CANCEL;
			}
			// Removing the collision stops this button from receiving more touches. Destroy checks
			// IsCreatedCollision, so the collision is not removed twice.
			sprite.RemoveCollision();
		}
	}
}
