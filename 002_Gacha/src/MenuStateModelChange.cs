/*
 * Runs a menu screen with a top screen of two banner buttons. One banner leads to a password
 * issuance form, where the password is typed twice. The other leads to a model change form that
 * takes an ID and a password. The outer Update walks a PHASE machine: it builds the top or a form,
 * polls the top's select field or the form's bool Update, and uses the CLOSE phase to wait
 * StateChangeSec while the old view slides out before the next phase builds the new one. Each form
 * runs its own STEP machine of dialogs and one server request whose callback sets the next step.
 * Everything is parented under m_Root, and the forms share the outer m_InputPass and
 * SetReturnBtnEnable.
 */
using UnityEngine;
public class MenuStateModelChange : MenuStateBase
{
	/// <summary>
	/// Top screen: a background and two tappable banners whose touch handlers record the choice in
	/// select. The outer PHASE.TOP polls select; nothing here resets it, and a fresh instance is
	/// built each time the top is shown again.
	/// </summary>
	private class MenuAccountTop
	{
		public enum SELECT
		{
			NONE,
			ISSUANCE,
			MODELCHANGE
		}

		private enum SPRITE
		{
			BASE,
			ISSUANCE,
			MODELCHANGE,
			NUM
		}

		private enum TEXT
		{
			ISSUANCE,
			MODELCHANGE,
			NUM
		}

		/// <summary>
		/// Stays NONE until a touch ends on a banner; read by the outer PHASE.TOP to pick the next
		/// phase.
		/// </summary>
		public SELECT select;

		private MenuStateModelChange m_State;

		private GameObject m_Root;

		private MenuSprite[] m_MenuSprite;

		private MenuText[] m_MenuText;

		/// <summary>
		/// Indexed in SPRITE order: background, issuance banner, model change banner; both banners
		/// use the same asset.
		/// </summary>
		private readonly System.Collections.ObjectModel.ReadOnlyCollection<string> RES_PATH = System.Array.AsReadOnly(new string[]
		{
			"ssa/Menu/Other/assets/bg_account_ssa",
			"ssa/Menu/Other/assets/banner_normal_ssa",
			"ssa/Menu/Other/assets/banner_normal_ssa"
		});

		/// <summary>
		/// Builds the three sprites stopped at frame 0 under a new "AccountTop" object, then gives
		/// the two banners collisions, touch handlers and a frame 0 to 9 play. m_State is assigned
		/// last, so In, RetIn and Close may only be called after construction.
		/// </summary>
		public MenuAccountTop(MenuStateModelChange state, GameObject root)
		{
			this.m_Root = new GameObject("AccountTop");
			this.m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);
			this.m_Root.transform.parent = root.transform;
			int i = 0;
			this.m_MenuSprite = new MenuSprite[3];
			while (i < 3)
			{
				this.m_MenuSprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				this.m_MenuSprite[i].ChangeAnime(this.RES_PATH[i], 1);
				this.m_MenuSprite[i].gameObject.transform.parent = this.m_Root.transform;
				this.m_MenuSprite[i].Stop(0);
				i++;
			}
			this.m_MenuSprite[0].gameObject.transform.localPosition = new Vector3(0f, 195f, 5f);
			this.m_MenuSprite[1].gameObject.transform.localPosition = new Vector3(0f, 255f, 0f);
			this.m_MenuSprite[1].CreateCollision("IssuanceSelect", new Vector2(0f, 0f));
			this.m_MenuSprite[1].m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc(this.ItemTouchBeganProc);
			this.m_MenuSprite[1].m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc(this.IssuanceTouchEndedProc);
			this.m_MenuSprite[1].Play(0, 9, false);
			this.m_MenuSprite[2].gameObject.transform.localPosition = new Vector3(0f, 140f, 0f);
			this.m_MenuSprite[2].CreateCollision("ModelChangeSelect", new Vector2(0f, 0f));
			this.m_MenuSprite[2].m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc(this.ItemTouchBeganProc);
			this.m_MenuSprite[2].m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc(this.ModelChangeTouchEndedProc);
			this.m_MenuSprite[2].Play(0, 9, false);
			int j = 0;
			this.m_MenuText = new MenuText[2];
			while (j < 2)
			{
				this.m_MenuText[j] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				// Label j is parented to part 1 of banner j+1 (issuance, then model change), so
				// each text moves with its banner.
				if (j == 0)
				{
					this.m_MenuText[j].gameObject.transform.parent = this.m_MenuSprite[1].GetSsSprite().GetPart(1).CreateTransform();
				}
				else if (j == 1)
				{
					this.m_MenuText[j].gameObject.transform.parent = this.m_MenuSprite[2].GetSsSprite().GetPart(1).CreateTransform();
				}
				else
				{
					this.m_MenuText[j].gameObject.transform.parent = this.m_Root.transform;
				}
				this.m_MenuText[j].SetAnchor(TextAnchor.UpperCenter);
				this.m_MenuText[j].SetAlignment(TextAlignment.Center);
				this.m_MenuText[j].ChangeFont("font/Custom/font_typeD");
				j++;
			}
			this.m_MenuText[0].gameObject.transform.localPosition = new Vector3(0f, 0f, -1f);
			this.m_MenuText[1].gameObject.transform.localPosition = new Vector3(0f, 0f, -1f);
			this.m_MenuText[0].SetText(StringTable.Instance.GetText("menu_modelchange_issuance"));
			this.m_MenuText[1].SetText(StringTable.Instance.GetText("menu_modelchange_execute"));
			this.m_State = state;
		}

		/// <summary>
		/// In and RetIn differ only in DIR: RIGHT for the first show from Init, LEFT when TOP_OPEN
		/// rebuilds the top after a form has closed.
		/// </summary>
		public void In()
		{
			this.m_State.ListItemIn(this.m_Root.gameObject, 0, MenuStateBase.DIR.RIGHT, 0.014f, false, true, -1f);
		}

		public void RetIn()
		{
			this.m_State.ListItemIn(this.m_Root.gameObject, 0, MenuStateBase.DIR.LEFT, 0.014f, false, true, -1f);
		}

		/// <summary>
		/// Slides out to the left; the object stays alive until ISSUANCE_OPEN or MODELCHANGE_OPEN
		/// destroys it after the CLOSE wait.
		/// </summary>
		public void Close()
		{
			this.m_State.ListItemOut(this.m_Root.gameObject, 0, MenuStateBase.DIR.LEFT, 0.013f, false, true, false, -1f);
		}

		/// <summary>
		/// Destroying the root frees the sprites and labels parented to it; the outer state drops
		/// its reference right after.
		/// </summary>
		public void Destroy()
		{
			UnityEngine.Object.Destroy(this.m_Root);
			this.m_Root = null;
		}

		/// <summary>
		/// Shared by both banners; plays frames 10 to 13 when a touch starts.
		/// </summary>
		private void ItemTouchBeganProc(MenuSpriteBase sprite)
		{
			MenuSprite menuSprite = (MenuSprite)sprite;
			menuSprite.Play(10, 13, false);
		}

		/// <summary>
		/// Frames 13 to 19 play for any end state, but only a touch whose state is Ended records
		/// ISSUANCE, plays the decide sound and logs result point "150".
		/// </summary>
		private void IssuanceTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			MenuSprite menuSprite = (MenuSprite)sprite;
			menuSprite.Play(13, 19, false);
			if (state == TouchScreen.TouchState.Ended)
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				this.select = SELECT.ISSUANCE;
				LogManager.AddLog(LogFormat.ResultsPointId("150", string.Empty));
			}
		}

		/// <summary>
		/// Same as IssuanceTouchEndedProc, but records MODELCHANGE and logs "151".
		/// </summary>
		private void ModelChangeTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			MenuSprite menuSprite = (MenuSprite)sprite;
			menuSprite.Play(13, 19, false);
			if (state == TouchScreen.TouchState.Ended)
			{
				SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
				this.select = SELECT.MODELCHANGE;
				LogManager.AddLog(LogFormat.ResultsPointId("151", string.Empty));
			}
		}
	}

	/// <summary>
	/// Common base of the two forms: a select flag set by the OK button, a STEP each subclass
	/// drives from Update, the current ModelChangeDialogBase and a dimming plate. Update returns
	/// true only when the form's flow has ended and the outer state should leave it.
	/// </summary>
	private abstract class MenuWindowBase
	{
		public enum SELECT
		{
			NONE,
			DECIDE
		}

		/// <summary>
		/// A step with no case in a subclass's Update, such as CONNECT_WAIT, makes Update do
		/// nothing until a server callback assigns a new step.
		/// </summary>
		protected enum STEP
		{
			TOP,
			DIALOG,
			COMP_DIALOG,
			SUCCESS_DIALOG,
			WAIT_DIALOG_OPEN,
			WAIT_DIALOG,
			CANCEL_DIALOG_OPEN,
			CANCEL_DIALOG,
			CONNECT_CONFIRM_OPEN,
			CONNECT_CONFIRM,
			CONNECT_DIALOG_OPEN,
			CONNECT_DIALOG_OPEN_WAIT,
			CONNECT,
			CONNECT_WAIT,
			COMP_DIALOG_OPEN,
			AUTH_FAILURE_OPEN,
			CONNECT_FAILED_OPEN,
			EMPTY_PASS,
			EMPTY_ID,
			CLOSE
		}

		protected GameObject m_Root;

		public SELECT select;

		protected MenuStateModelChange m_State;

		protected ModelChangeDialogBase m_ModelChangeDialog;

		protected STEP m_Step;

		protected ColorPlate m_Back;

		/// <summary>
		/// Polled once per outer Update while the phase is ISSUANCE or MODELCHANGE.
		/// </summary>
		public abstract bool Update();

		/// <summary>
		/// Called from the outer ProcReturnBtn; the form slides out right and is destroyed later,
		/// at the start of the outer PHASE.TOP.
		/// </summary>
		public void Close()
		{
			this.m_State.ListItemOut(this.m_Root.gameObject, 0, MenuStateBase.DIR.RIGHT, 0.013f, false, true, false, -1f);
		}

		/// <summary>
		/// Destroys the dimming plate and the form root; subclasses override this to remove the OK
		/// button collision first.
		/// </summary>
		public virtual void Destroy()
		{
			UnityEngine.Object.Destroy(this.m_Back.gameObject);
			UnityEngine.Object.Destroy(this.m_Root);
			this.m_Root = null;
		}

		/// <summary>
		/// Builds a 639 by 1136 plate at z -799 on the "Top" layer, hidden until OpenBlack; each
		/// subclass constructor calls it after m_Root exists.
		/// </summary>
		protected void CreateBlack()
		{
			Rect rect = new Rect(0f, 0f, 639f, 1136f);
			this.m_Back = ColorPlate.Create(this.m_Root, "ColorPlate");
			this.m_Back.SetPosition(new Vector3(rect.x, rect.y, -799f));
			this.m_Back.SetSize(rect.width, rect.height);
			this.m_Back.SetVisible(false);
			MenuSceneBase.SetLayer(this.m_Back.gameObject, LayerMask.NameToLayer("Top"), true);
		}

		/// <summary>
		/// Shows the plate, resets it to black at alpha 0 and tweens alpha to 0.7 over 0.2 seconds
		/// behind a dialog.
		/// </summary>
		protected void OpenBlack()
		{
			this.m_Back.SetVisible(true);
			this.m_Back.SetColor(new Color(0f, 0f, 0f, 0f));
			iTween.FadeTo(this.m_Back.gameObject, iTween.Hash(new object[]
			{
				"alpha",
				0.7f,
				"time",
				0.2f
			}));
		}

		/// <summary>
		/// Only tweens alpha back to 0 over 0.2 seconds; the plate stays visible, which is why
		/// OpenBlack resets the color before each fade in.
		/// </summary>
		protected void CloseBlack()
		{
			iTween.FadeTo(this.m_Back.gameObject, iTween.Hash(new object[]
			{
				"alpha",
				0f,
				"time",
				0.2f
			}));
		}

		/// <summary>
		/// The OK button reacts only in STEP.TOP, so taps while a dialog or request is active
		/// neither animate it nor set select.
		/// </summary>
		protected void ItemTouchBeganProc(MenuSpriteBase sprite)
		{
			if (this.m_Step == STEP.TOP)
			{
				MenuSprite menuSprite = (MenuSprite)sprite;
				menuSprite.Play(10, 13, false);
			}
		}

		/// <summary>
		/// The subclass's Update clears select as soon as it reads it, so one Ended touch gives one
		/// submission.
		/// </summary>
		protected void DecideTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
		{
			if (this.m_Step == STEP.TOP)
			{
				MenuSprite menuSprite = (MenuSprite)sprite;
				menuSprite.Play(13, 19, false);
				if (state == TouchScreen.TouchState.Ended)
				{
					SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
					this.select = SELECT.DECIDE;
				}
			}
		}

		/// <summary>
		/// Does nothing when no dialog is held; otherwise destroys it and clears the field before a
		/// new dialog is instantiated.
		/// </summary>
		protected void DialogDestroy()
		{
			if (this.m_ModelChangeDialog != null)
			{
				this.m_ModelChangeDialog.Destroy();
				this.m_ModelChangeDialog = null;
			}
		}
	}

	/// <summary>
	/// Issuance form: shows the stored user id and takes a password twice. A matching pair of at
	/// least 6 characters is sent with ConnectContinueRegister. On success, Update returns true
	/// once the completion dialog is dismissed.
	/// </summary>
	private class MenuIssuance : MenuStateModelChange.MenuWindowBase
	{
		private enum SPRITE
		{
			WINDOW,
			ID,
			DECIDE,
			NUM
		}

		private enum TEXT
		{
			TITLE,
			ID,
			ID_NUMBER,
			PASS,
			PASS_MES,
			REPASS,
			REPASS_MES,
			NUM
		}

		private enum INPUT
		{
			PASS,
			REPASS,
			NUM
		}

		private MenuSprite[] m_MenuSprite;

		private MenuText[] m_MenuText;

		private MenuInputTextBox[] m_InputTextBox;

		/// <summary>
		/// SPRITE order: window frame, id text box, OK button.
		/// </summary>
		private readonly System.Collections.ObjectModel.ReadOnlyCollection<string> RES_PATH = System.Array.AsReadOnly(new string[]
		{
			"ssa/Dialog/assets/dialog_win_M3_ssa",
			"ssa/Dialog/assets/txt_box_anime_1_ssa",
			"ssa/Dialog/assets/cmn_button_ok_ssa"
		});

		/// <summary>
		/// The constructor already slides the form in from the right, so the outer state only
		/// constructs it. m_State is set just before ListItemIn because that call goes through it.
		/// </summary>
		public MenuIssuance(MenuStateModelChange state, GameObject root)
		{
			this.m_Root = new GameObject("Issuance");
			this.m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);
			this.m_Root.transform.parent = root.transform;
			int i = 0;
			this.m_MenuSprite = new MenuSprite[3];
			while (i < 3)
			{
				this.m_MenuSprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				this.m_MenuSprite[i].ChangeAnime(this.RES_PATH[i], 1);
				this.m_MenuSprite[i].gameObject.transform.parent = this.m_Root.transform;
				this.m_MenuSprite[i].Stop(0);
				i++;
			}
			this.m_MenuSprite[0].gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			this.m_MenuSprite[1].gameObject.transform.localPosition = new Vector3(0f, 160f, -1f);
			this.m_MenuSprite[2].gameObject.transform.localPosition = new Vector3(0f, -265f, -10f);
			this.m_MenuSprite[2].gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			this.m_MenuSprite[2].CreateCollision("DecideSelect", new Vector2(0f, 0f));
			this.m_MenuSprite[2].m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc(base.ItemTouchBeganProc);
			this.m_MenuSprite[2].m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc(base.DecideTouchEndedProc);
			this.m_MenuSprite[2].Play(0, 9, false);
			int j = 0;
			this.m_MenuText = new MenuText[7];
			while (j < 7)
			{
				this.m_MenuText[j] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				this.m_MenuText[j].gameObject.transform.parent = this.m_Root.transform;
				this.m_MenuText[j].SetAnchor(TextAnchor.UpperCenter);
				this.m_MenuText[j].SetAlignment(TextAlignment.Center);
				j++;
			}
			this.m_MenuText[0].gameObject.transform.localPosition = new Vector3(0f, 300f, -1f);
			this.m_MenuText[0].SetCharacterSize(14f);
			this.m_MenuText[1].gameObject.transform.localPosition = new Vector3(0f, 215f, -1f);
			this.m_MenuText[2].gameObject.transform.localPosition = new Vector3(0f, 175f, -2f);
			this.m_MenuText[3].gameObject.transform.localPosition = new Vector3(0f, 115f, -1f);
			this.m_MenuText[4].gameObject.transform.localPosition = new Vector3(0f, 35f, -1f);
			this.m_MenuText[4].SetCharacterSize(9f);
			this.m_MenuText[4].SetColor(new Color(1f, 0f, 0f, 1f));
			this.m_MenuText[5].gameObject.transform.localPosition = new Vector3(0f, -45f, -1f);
			this.m_MenuText[6].gameObject.transform.localPosition = new Vector3(0f, -125f, -1f);
			this.m_MenuText[6].SetCharacterSize(9f);
			this.m_MenuText[0].SetText(StringTable.Instance.GetText("menu_modelchange_issuance"));
			this.m_MenuText[1].SetText(StringTable.Instance.GetText("menu_issuance_id"));
			// Shows the raw PlayerPrefs string under "private_user_id"; Unity returns an empty
			// string when the key is absent.
			this.m_MenuText[2].SetText(PlayerPrefs.GetString("private_user_id"));
			this.m_MenuText[3].SetText(StringTable.Instance.GetText("menu_issuance_pass"));
			this.m_MenuText[4].SetText(StringTable.Instance.GetText("menu_issuance_pass_message"));
			this.m_MenuText[5].SetText(StringTable.Instance.GetText("menu_issuance_pass") + StringTable.Instance.GetText("menu_issuance_repass"));
			this.m_MenuText[6].SetText(StringTable.Instance.GetText("menu_issuance_repass_message"));
			this.m_InputTextBox = new MenuInputTextBox[2];
			for (int k = 0; k < 2; k++)
			{
				this.m_InputTextBox[k] = new MenuInputTextBox();
				this.m_InputTextBox[k].Init(this.m_Root, "IssuanceInput" + k, INPUT_LENGTH, false, 10);
				this.m_InputTextBox[k].SetVisible(true);
				this.m_InputTextBox[k].SetInputEnable(true);
			}
			this.m_InputTextBox[0].SetPos(new Vector3(0f, 60f, -10f));
			this.m_InputTextBox[1].SetPos(new Vector3(0f, -100f, -10f));
			this.m_InputTextBox[0].SetInputText(string.Empty, 11);
			this.m_InputTextBox[0].SetPlaceHolderText(StringTable.Instance.GetText("menu_modelchange_pass"));
			this.m_InputTextBox[1].SetInputText(string.Empty, 11);
			this.m_InputTextBox[1].SetPlaceHolderText(StringTable.Instance.GetText("menu_issuance_repass_input"));
			this.m_State = state;
			this.m_State.ListItemIn(this.m_Root.gameObject, 0, MenuStateBase.DIR.RIGHT, 0.014f, false, true, -1f);
			this.m_ModelChangeDialog = null;
			base.CreateBlack();
			this.m_Step = STEP.TOP;
		}

		public override bool Update()
		{
			switch (this.m_Step)
			{
			case STEP.TOP:
			{
				// Boxes are updated only in TOP, so input is frozen while a dialog or the request
				// is open.
				int i = 0;
				while (i < 2)
				{
					this.m_InputTextBox[i].Update();
					i++;
				}
				if (this.select != SELECT.NONE)
				{
					this.select = SELECT.NONE;
					for (int j = 0; j < 2; j++)
					{
						this.m_InputTextBox[j].SetInputEnable(false);
					}
					// An error dialog from an earlier attempt was only Closed in STEP.DIALOG, so
					// it is destroyed here before a new one may be created.
					if (this.m_ModelChangeDialog != null)
					{
						this.m_ModelChangeDialog.Destroy();
						this.m_ModelChangeDialog = null;
					}
					string pass = this.m_InputTextBox[0].GetInputText();
					string rePass = this.m_InputTextBox[1].GetInputText();
					// Input equal to the placeholder text cut to INPUT_LENGTH (12) characters is
					// treated as empty, the same as typing nothing.
					if (StringTable.Instance.GetText("menu_modelchange_pass").Substring(0, INPUT_LENGTH) == pass)
					{
						pass = string.Empty;
					}
					if (StringTable.Instance.GetText("menu_issuance_repass_input").Substring(0, INPUT_LENGTH) == rePass)
					{
						rePass = string.Empty;
					}
					// Checks run in order, so the dialog names the first problem only: password
					// under 6 characters, then confirmation under 6, then a mismatch. Example:
					// "abcdef" and "abcdeg" both pass the length checks and open
					// ModelChangePassDiff.
					if (pass.Length < 6)
					{
						this.m_ModelChangeDialog = MissionDialogBase.InstantiateDialogObject<ModelChangePassEmpty>().GetComponent<ModelChangePassEmpty>();
						this.m_ModelChangeDialog.Init(this.m_Root);
						this.m_Step = STEP.DIALOG;
					}
					else if (rePass.Length < 6)
					{
						this.m_ModelChangeDialog = MissionDialogBase.InstantiateDialogObject<ModelChangeRePassEmpty>().GetComponent<ModelChangeRePassEmpty>();
						this.m_ModelChangeDialog.Init(this.m_Root);
						this.m_Step = STEP.DIALOG;
					}
					else if (pass != rePass)
					{
						this.m_ModelChangeDialog = MissionDialogBase.InstantiateDialogObject<ModelChangePassDiff>().GetComponent<ModelChangePassDiff>();
						this.m_ModelChangeDialog.Init(this.m_Root);
						this.m_Step = STEP.DIALOG;
					}
					else
					{
						// Only a validated pair reaches CONNECT, which reads the password back
						// from the outer state.
						this.m_State.m_InputPass = pass;
						this.m_Step = STEP.CONNECT;
					}
					// Runs for every branch, including CONNECT: dims the screen and disables the
					// circle menu and return button until a dialog or the request finishes.
					base.OpenBlack();
					CircleMenu.Instance.SetEnable(false);
					this.m_State.SetReturnBtnEnable(false);
				}
				break;
			}
			// Dismissing either dialog restores the overlay, the menu and the return button.
			// COMP_DIALOG then reports completion, while an error dialog re-enables the inputs and
			// returns to TOP.
			case STEP.DIALOG:
			case STEP.COMP_DIALOG:
				if (this.m_ModelChangeDialog.select != ModelChangeDialogBase.SELECT.NONE)
				{
					this.m_ModelChangeDialog.Close();
					base.CloseBlack();
					CircleMenu.Instance.SetEnable(true);
					this.m_State.SetReturnBtnEnable(true);
					if (this.m_Step == STEP.COMP_DIALOG)
					{
						return true;
					}
					for (int k = 0; k < 2; k++)
					{
						this.m_InputTextBox[k].SetInputEnable(true);
					}
					this.m_Step = STEP.TOP;
				}
				break;
			case STEP.CONNECT:
			{
				// The step moves to CONNECT_WAIT before the request is created, so it is sent
				// once; Update then idles until the callback sets the next step.
				this.m_Step = STEP.CONNECT_WAIT;
				this.m_State.m_ParentScene.SetActiveConnecting(true);
				new ConnectContinueRegister(this.m_State.m_ParentScene, this.m_State.m_InputPass, delegate(ConnectBase connect, ResponseData response)
				{
					this.m_State.m_ParentScene.SetActiveConnecting(false);
					// On success the scene's top UI is refreshed and the completion dialog opens;
					// its dismissal makes Update return true.
					if (response.result)
					{
						this.m_State.m_ParentScene.UpdateUITop(true);
						this.m_ModelChangeDialog = MissionDialogBase.InstantiateDialogObject<ModelChangePassComplete>().GetComponent<ModelChangePassComplete>();
						this.m_ModelChangeDialog.Init(this.m_Root);
						this.m_Step = STEP.COMP_DIALOG;
					}
					else
					{
						// On failure the server's error text is shown. The overlay, menu, return
						// button and inputs are restored only when that message is closed.
						this.m_State.m_ParentScene.GetMenuMessageDialog().PlaySE();
						this.m_State.m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, delegate(bool isYes)
						{
							this.CloseBlack();
							CircleMenu.Instance.SetEnable(true);
							this.m_State.SetReturnBtnEnable(true);
							for (int i = 0; i < 2; i++)
							{
								this.m_InputTextBox[i].SetInputEnable(true);
							}
							this.m_Step = STEP.TOP;
						}, MenuMessageDialog.DialogPriority.Default);
					}
				});
				break;
			}
			}
			return false;
		}

		/// <summary>
		/// Removes the OK button collision before the base destroys the plate and root.
		/// </summary>
		public override void Destroy()
		{
			this.m_MenuSprite[2].RemoveCollision();
			base.Destroy();
		}
	}

	/// <summary>
	/// Model change form: takes an ID and a password, asks for confirmation, shows a waiting dialog
	/// and sends ConnectContinue. Success ends the form, and the outer state then returns to the
	/// title. Empty input or a failed request shows a dialog and goes back to TOP.
	/// </summary>
	private class MenuModelChange : MenuWindowBase
	{
		private enum SPRITE
		{
			WINDOW,
			DECIDE,
			NUM
		}

		private enum TEXT
		{
			TITLE,
			MESSAGE,
			NOTE,
			ID,
			PASS,
			NUM
		}

		private enum INPUT
		{
			ID,
			PASS,
			NUM
		}

		private const int DIALOG_CLOSE = 20;

		/// <summary>
		/// Step entered when the STEP.CLOSE frame wait ends; every branch that moves to CLOSE sets
		/// it first, except CANCEL_DIALOG on a non-DECIDE answer.
		/// </summary>
		protected MenuStateModelChange.MenuWindowBase.STEP m_NextStep;

		private MenuSprite[] m_MenuSprite;

		private MenuText[] m_MenuText;

		private MenuInputTextBox[] m_InputTextBox;

		/// <summary>
		/// Frame counter shared by CONNECT_DIALOG_OPEN_WAIT and CLOSE; each resets it to 0 when it
		/// finishes, and the two never run at once.
		/// </summary>
		protected int m_Frame;

		/// <summary>
		/// SPRITE order: window frame, OK button.
		/// </summary>
		private readonly System.Collections.ObjectModel.ReadOnlyCollection<string> RES_PATH = System.Array.AsReadOnly(new string[]
		{
			"ssa/Dialog/assets/dialog_win_M3_ssa",
			"ssa/Dialog/assets/cmn_button_ok_ssa"
		});

		public MenuModelChange(MenuStateModelChange state, GameObject root)
		{
			this.m_Root = new GameObject("ModelChange");
			this.m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);
			this.m_Root.transform.parent = root.transform;
			int i = 0;
			this.m_MenuSprite = new MenuSprite[2];
			while (i < 2)
			{
				this.m_MenuSprite[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				this.m_MenuSprite[i].ChangeAnime(this.RES_PATH[i], 1);
				this.m_MenuSprite[i].gameObject.transform.parent = this.m_Root.transform;
				this.m_MenuSprite[i].Stop(0);
				i++;
			}
			this.m_MenuSprite[0].gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			this.m_MenuSprite[1].gameObject.transform.localPosition = new Vector3(0f, -265f, -10f);
			this.m_MenuSprite[1].gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			this.m_MenuSprite[1].CreateCollision("DecideSelect", new Vector2(0f, 0f));
			this.m_MenuSprite[1].m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc(base.ItemTouchBeganProc);
			this.m_MenuSprite[1].m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc(base.DecideTouchEndedProc);
			this.m_MenuSprite[1].Play(0, 9, false);
			int j = 0;
			this.m_MenuText = new MenuText[5];
			while (j < 5)
			{
				this.m_MenuText[j] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
				this.m_MenuText[j].gameObject.transform.parent = this.m_Root.transform;
				this.m_MenuText[j].SetAnchor(TextAnchor.UpperCenter);
				this.m_MenuText[j].SetAlignment(TextAlignment.Center);
				j++;
			}
			this.m_MenuText[0].gameObject.transform.localPosition = new Vector3(0f, 310f, -1f);
			this.m_MenuText[0].SetCharacterSize(14f);
			this.m_MenuText[1].gameObject.transform.localPosition = new Vector3(0f, 240f, -1f);
			this.m_MenuText[1].SetCharacterSize(9f);
			this.m_MenuText[2].gameObject.transform.localPosition = new Vector3(0f, 160f, -2f);
			this.m_MenuText[2].SetCharacterSize(9f);
			this.m_MenuText[2].SetColor(new Color(1f, 0f, 0f, 1f));
			this.m_MenuText[3].gameObject.transform.localPosition = new Vector3(0f, 25f, -1f);
			this.m_MenuText[4].gameObject.transform.localPosition = new Vector3(0f, -85f, -1f);
			this.m_MenuText[0].SetText(StringTable.Instance.GetText("menu_modelchange_execute"));
			this.m_MenuText[1].SetText(StringTable.Instance.GetText("menu_modelchange_message"));
			this.m_MenuText[2].SetText(StringTable.Instance.GetText("menu_modelchange_note"));
			this.m_MenuText[3].SetText(StringTable.Instance.GetText("menu_issuance_id"));
			this.m_MenuText[4].SetText(StringTable.Instance.GetText("menu_issuance_pass"));
			this.m_InputTextBox = new MenuInputTextBox[2];
			for (int k = 0; k < 2; k++)
			{
				this.m_InputTextBox[k] = new MenuInputTextBox();
				// The ID box gets 10 and the password box 12 as the third Init argument.
				this.m_InputTextBox[k].Init(this.m_Root, "ModelChangeInput" + k, (k != 0) ? 12 : 10, false, 10);
				this.m_InputTextBox[k].SetVisible(true);
				this.m_InputTextBox[k].SetInputEnable(true);
			}
			this.m_InputTextBox[0].SetPos(new Vector3(0f, -30f, -10f));
			this.m_InputTextBox[1].SetPos(new Vector3(0f, -140f, -10f));
			this.m_InputTextBox[0].SetInputText(string.Empty, 11);
			this.m_InputTextBox[0].SetPlaceHolderText(StringTable.Instance.GetText("menu_modelchange_id"));
			this.m_InputTextBox[1].SetInputText(string.Empty, 11);
			this.m_InputTextBox[1].SetPlaceHolderText(StringTable.Instance.GetText("menu_modelchange_pass2"));
			this.m_State = state;
			this.m_State.ListItemIn(this.m_Root.gameObject, 0, MenuStateBase.DIR.RIGHT, 0.014f, false, true, -1f);
			this.m_ModelChangeDialog = null;
			base.CreateBlack();
			this.m_Frame = 0;
			this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.TOP;
		}

		public override bool Update()
		{
			switch (this.m_Step)
			{
			case MenuStateModelChange.MenuWindowBase.STEP.TOP:
			{
				int i = 0;
				while (i < 2)
				{
					this.m_InputTextBox[i].Update();
					i++;
				}
				// On OK the inputs, menu and return button are locked first. An empty ID is
				// reported before an empty password, and the confirmation opens only when both are
				// non-empty.
				if (this.select != MenuStateModelChange.MenuWindowBase.SELECT.NONE)
				{
					this.select = MenuStateModelChange.MenuWindowBase.SELECT.NONE;
					for (int j = 0; j < 2; j++)
					{
						this.m_InputTextBox[j].SetInputEnable(false);
					}
					CircleMenu.Instance.SetEnable(false);
					this.m_State.SetReturnBtnEnable(false);
					if (this.m_InputTextBox[0].GetInputText().Length <= 0)
					{
						this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.EMPTY_ID;
					}
					else if (this.m_InputTextBox[1].GetInputText().Length <= 0)
					{
						this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.EMPTY_PASS;
					}
					else
					{
						this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.CONNECT_CONFIRM_OPEN;
					}
				}
				break;
			}
			// Shared by the empty ID, empty password, auth failure and connect failure dialogs.
			// Any answer restores the inputs, menu, return button and overlay, then returns to TOP
			// after the CLOSE wait.
			case MenuStateModelChange.MenuWindowBase.STEP.DIALOG:
				if (this.m_ModelChangeDialog.select != ModelChangeDialogBase.SELECT.NONE)
				{
					for (int m = 0; m < 2; m++)
					{
						this.m_InputTextBox[m].SetInputEnable(true);
					}
					this.m_ModelChangeDialog.Close();
					CircleMenu.Instance.SetEnable(true);
					this.m_State.SetReturnBtnEnable(true);
					base.CloseBlack();
					this.m_NextStep = MenuStateModelChange.MenuWindowBase.STEP.TOP;
					this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.CLOSE;
				}
				break;
			// The menu and return button stay disabled here; the outer RETURN_TITLE re-enables the
			// circle menu when it leaves.
			case MenuStateModelChange.MenuWindowBase.STEP.COMP_DIALOG:
				if (this.m_ModelChangeDialog.select != ModelChangeDialogBase.SELECT.NONE)
				{
					this.m_ModelChangeDialog.Close();
					base.CloseBlack();
					return true;
				}
				break;
			// The waiting dialog was only Closed in the callback, so DialogDestroy frees it first.
			// The overlay opened with the confirmation is still shown.
			case MenuStateModelChange.MenuWindowBase.STEP.CONNECT_FAILED_OPEN:
				base.DialogDestroy();
				this.m_ModelChangeDialog = MissionDialogBase.InstantiateDialogObject<ModelChangeConnectFailed>().GetComponent<ModelChangeConnectFailed>();
				this.m_ModelChangeDialog.Init(this.m_Root);
				this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.DIALOG;
				break;
			case MenuStateModelChange.MenuWindowBase.STEP.CONNECT_DIALOG_OPEN:
				this.m_ModelChangeDialog = MissionDialogBase.InstantiateDialogObject<ModelChangeWaiting>().GetComponent<ModelChangeWaiting>();
				this.m_ModelChangeDialog.Init(this.m_Root);
				this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.CONNECT_DIALOG_OPEN_WAIT;
				break;
			// m_Frame counts 1, 2 and so on up to 21, the first value over 20, so the request is
			// sent on the 21st update after the waiting dialog opens.
			case MenuStateModelChange.MenuWindowBase.STEP.CONNECT_DIALOG_OPEN_WAIT:
				this.m_Frame++;
				if (this.m_Frame > 20)
				{
					this.m_Frame = 0;
					this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.CONNECT;
				}
				break;
			case MenuStateModelChange.MenuWindowBase.STEP.CONNECT:
			{
				// Inputs have been disabled since TOP, so these are the values that passed the
				// empty checks.
				string inputId = this.m_InputTextBox[0].GetInputText();
				string inputPass = this.m_InputTextBox[1].GetInputText();
				this.m_State.m_ParentScene.SetActiveConnecting(true);
				new ConnectContinue(this.m_State.m_ParentScene, inputId, inputPass, delegate(ConnectBase connect, ResponseData response)
				{
					this.m_State.m_ParentScene.SetActiveConnecting(false);
					this.m_ModelChangeDialog.Close();
					this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.CLOSE;
					SoundPlayer.PlaySE(Sound.SE.SE004_SYS_WINDOW);
					if (response.result)
					{
						this.m_NextStep = MenuStateModelChange.MenuWindowBase.STEP.COMP_DIALOG_OPEN;
					}
					else if (response.error_code == "102_PASSWORD_IS_INVALID")
					{
						this.m_NextStep = MenuStateModelChange.MenuWindowBase.STEP.AUTH_FAILURE_OPEN;
					}
					else
					{
						this.m_NextStep = MenuStateModelChange.MenuWindowBase.STEP.CONNECT_FAILED_OPEN;
					}
				});
				// CONNECT_WAIT has no case, so nothing runs until the callback sets CLOSE and
				// m_NextStep.
				this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.CONNECT_WAIT;
				break;
			}
			// TOP moves here without dimming, so the empty-input steps open the overlay
			// themselves.
			case MenuStateModelChange.MenuWindowBase.STEP.EMPTY_PASS:
				base.DialogDestroy();
				this.m_ModelChangeDialog = MissionDialogBase.InstantiateDialogObject<ModelChangeInputPassEmpty>().GetComponent<ModelChangeInputPassEmpty>();
				this.m_ModelChangeDialog.Init(this.m_Root);
				base.OpenBlack();
				this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.DIALOG;
				break;
			case MenuStateModelChange.MenuWindowBase.STEP.EMPTY_ID:
				base.DialogDestroy();
				this.m_ModelChangeDialog = MissionDialogBase.InstantiateDialogObject<ModelChangeInputIDEmpty>().GetComponent<ModelChangeInputIDEmpty>();
				this.m_ModelChangeDialog.Init(this.m_Root);
				base.OpenBlack();
				this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.DIALOG;
				break;
			// Generic delay between closing one dialog and entering m_NextStep: 21 updates, until
			// m_Frame exceeds 20.
			case MenuStateModelChange.MenuWindowBase.STEP.CLOSE:
				this.m_Frame++;
				if (this.m_Frame > 20)
				{
					this.m_Frame = 0;
					this.m_Step = this.m_NextStep;
				}
				break;
			case MenuStateModelChange.MenuWindowBase.STEP.AUTH_FAILURE_OPEN:
				base.DialogDestroy();
				this.m_ModelChangeDialog = MissionDialogBase.InstantiateDialogObject<ModelChangeAuthFailure>().GetComponent<ModelChangeAuthFailure>();
				this.m_ModelChangeDialog.Init(this.m_Root);
				this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.DIALOG;
				break;
			case MenuStateModelChange.MenuWindowBase.STEP.COMP_DIALOG_OPEN:
				base.DialogDestroy();
				this.m_ModelChangeDialog = MissionDialogBase.InstantiateDialogObject<ModelChangeComplete>().GetComponent<ModelChangeComplete>();
				this.m_ModelChangeDialog.Init(this.m_Root);
				this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.COMP_DIALOG;
				break;
			// The confirmation is the first dialog on the send path, so it opens the overlay. The
			// overlay stays until a later dialog is dismissed or the user cancels here.
			case MenuStateModelChange.MenuWindowBase.STEP.CONNECT_CONFIRM_OPEN:
				this.m_ModelChangeDialog = MissionDialogBase.InstantiateDialogObject<ModelChangeConfirm>().GetComponent<ModelChangeConfirm>();
				this.m_ModelChangeDialog.Init(this.m_Root);
				base.OpenBlack();
				this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.CONNECT_CONFIRM;
				break;
			case MenuStateModelChange.MenuWindowBase.STEP.CONNECT_CONFIRM:
				if (this.m_ModelChangeDialog.select != ModelChangeDialogBase.SELECT.NONE)
				{
					this.m_ModelChangeDialog.Close();
					// DECIDE continues to the waiting dialog; CANCEL unlocks the form and goes
					// back to TOP. Both pass through the CLOSE wait.
					if (this.m_ModelChangeDialog.select == ModelChangeDialogBase.SELECT.DECIDE)
					{
						this.m_NextStep = MenuStateModelChange.MenuWindowBase.STEP.CONNECT_DIALOG_OPEN;
					}
					else if (this.m_ModelChangeDialog.select == ModelChangeDialogBase.SELECT.CANCEL)
					{
						for (int k = 0; k < 2; k++)
						{
							this.m_InputTextBox[k].SetInputEnable(true);
						}
						CircleMenu.Instance.SetEnable(true);
						this.m_State.SetReturnBtnEnable(true);
						base.CloseBlack();
						this.m_NextStep = MenuStateModelChange.MenuWindowBase.STEP.TOP;
					}
					this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.CLOSE;
				}
				break;
			case MenuStateModelChange.MenuWindowBase.STEP.CANCEL_DIALOG_OPEN:
				base.DialogDestroy();
				this.m_ModelChangeDialog = MissionDialogBase.InstantiateDialogObject<ModelChangeCancel>().GetComponent<ModelChangeCancel>();
				this.m_ModelChangeDialog.Init(this.m_Root);
				this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.CANCEL_DIALOG;
				break;
			// DECIDE re-enables the inputs and sets TOP as the next step; any other answer keeps
			// the previous m_NextStep. In every case the dialog closes and the overlay fades
			// before the CLOSE wait.
			case MenuStateModelChange.MenuWindowBase.STEP.CANCEL_DIALOG:
				if (this.m_ModelChangeDialog.select != ModelChangeDialogBase.SELECT.NONE)
				{
					this.m_ModelChangeDialog.Close();
					if (this.m_ModelChangeDialog.select == ModelChangeDialogBase.SELECT.DECIDE)
					{
						for (int l = 0; l < 2; l++)
						{
							this.m_InputTextBox[l].SetInputEnable(true);
						}
						this.m_NextStep = MenuStateModelChange.MenuWindowBase.STEP.TOP;
					}
					base.CloseBlack();
					this.m_Step = MenuStateModelChange.MenuWindowBase.STEP.CLOSE;
				}
				break;
			}
			return false;
		}

		/// <summary>
		/// Removes the OK button collision before the base destroys the plate and root.
		/// </summary>
		public override void Destroy()
		{
			this.m_MenuSprite[1].RemoveCollision();
			base.Destroy();
		}
	}

	/// <summary>
	/// Outer phases; END is 99 and has no case, so Update does nothing once OUT has finished.
	/// </summary>
	private enum PHASE
	{
		IN,
		OUT,
		TOP_OPEN,
		TOP,
		ISSUANCE_OPEN,
		ISSUANCE,
		MODELCHANGE_OPEN,
		MODELCHANGE,
		CLOSE,
		WAIT,
		RETURN_TITLE,
		ERROR,
		SUCCESS,
		END = 99
	}

	/// <summary>
	/// Input length for the issuance boxes, and the length the placeholder texts are cut to before
	/// being compared with input.
	/// </summary>
	private const int INPUT_LENGTH = 12;

	/// <summary>
	/// State requested when OUT finishes; None means OUT requests nothing, as on the RETURN_TITLE
	/// path, which requests Title itself.
	/// </summary>
	private MenuSceneMain.MenuState m_NextState;

	private GameObject m_Root;

	/// <summary>
	/// Phase entered when the CLOSE wait of StateChangeSec ends.
	/// </summary>
	private MenuStateModelChange.PHASE m_NextPhase;

	private MenuStateModelChange.MenuAccountTop m_MenuAccountTop;

	/// <summary>
	/// Current form; it is kept while it slides out during CLOSE and destroyed at the start of
	/// PHASE.TOP.
	/// </summary>
	private MenuStateModelChange.MenuWindowBase m_MenuWindow;

	/// <summary>
	/// Local back button, created only when the previous state was Title; null otherwise.
	/// </summary>
	private MenuSprite m_BackBtn;

	/// <summary>
	/// Gate for the local back button's handlers; SetReturnBtnEnable keeps it in step with the
	/// scene's return object.
	/// </summary>
	private bool m_BackBtnEnable;

	/// <summary>
	/// Password validated by MenuIssuance and sent by its CONNECT step.
	/// </summary>
	private string m_InputPass;

	private string m_InputId;

	public MenuStateModelChange(MenuSceneMain parent) : base(parent)
	{
	}

	~MenuStateModelChange()
	{
	}

	public override void Init()
	{
		this.m_Root = new GameObject("State_ModelChange");
		this.m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);
		// Entering from Title hides the status menu and builds a local back button wired to this
		// state's return handlers. Any other previous state shows the status menu and has no local
		// button.
		if (this.m_ParentScene.GetPrevState() == MenuSceneMain.MenuState.Title)
		{
			StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.INVISIBLE);
			this.m_BackBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			this.m_BackBtn.transform.parent = this.m_Root.transform;
			this.m_BackBtn.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
			this.m_BackBtn.SetPlayAtStart(false);
			this.m_BackBtn.ChangeAnime("ssa/Menu/Common/assets/button_back_ssa", 1);
			this.m_BackBtn.CreateCollision("modelchange_return_btn");
			this.m_BackBtn.m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc(this.MenuReturnTouchBeganProc);
			this.m_BackBtn.m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc(this.MenuReturnTouchEndedProc);
		}
		else
		{
			StatusMenu.Instance.SetUpdateVisible(StatusMenu.VIEW.OPEN);
			this.m_BackBtn = null;
		}
		StatusMenu.Instance.SetTitleID(StatusMenu.TITLE_ID.MODEL_CHANGE);
		this.m_NextState = MenuSceneMain.MenuState.None;
		this.m_ParentScene.SetReturnObjRenderEnable(true);
		this.m_BackBtnEnable = true;
		// If the scene is faded out, it fades in, and after StateChangeSec IN goes straight to
		// MODELCHANGE_OPEN, skipping the top. Otherwise the top slides in at once.
		if (this.m_ParentScene.IsMenuFadeOut())
		{
			this.m_ParentScene.FullFadeIn(StateChangeSec, 0f);
			base.SetPhase((int)MenuStateModelChange.PHASE.IN);
		}
		else
		{
			this.m_MenuAccountTop = new MenuStateModelChange.MenuAccountTop(this, this.m_Root);
			this.m_MenuAccountTop.In();
			base.SetPhase((int)MenuStateModelChange.PHASE.TOP);
		}
	}

	/// <summary>
	/// Behaviour depends on the previous state. From Option, the top leaves to Option, while an
	/// open form slides out and the top is rebuilt by TOP_OPEN; other phases ignore the press. From
	/// any other state the whole screen leaves for Title. No enable flag is checked here; the local
	/// back button's handlers check m_BackBtnEnable before calling.
	/// </summary>
	public override void ProcReturnBtn()
	{
		if (this.m_ParentScene.GetPrevState() == MenuSceneMain.MenuState.Option)
		{
			switch ((MenuStateModelChange.PHASE)base.GetPhase())
			{
			case MenuStateModelChange.PHASE.TOP:
				this.m_NextState = MenuSceneMain.MenuState.Option;
				this.StateOut();
				break;
			case MenuStateModelChange.PHASE.ISSUANCE_OPEN:
			case MenuStateModelChange.PHASE.ISSUANCE:
			case MenuStateModelChange.PHASE.MODELCHANGE_OPEN:
			case MenuStateModelChange.PHASE.MODELCHANGE:
				this.m_MenuWindow.Close();
				base.SetPhase((int)MenuStateModelChange.PHASE.CLOSE);
				this.m_NextPhase = MenuStateModelChange.PHASE.TOP_OPEN;
				break;
			}
		}
		else
		{
			this.m_NextState = MenuSceneMain.MenuState.Title;
			this.StateOut();
		}
	}

	/// <summary>
	/// Switches the scene's return object rendering and the local back button gate together; forms
	/// turn both off while a dialog or request is open.
	/// </summary>
	private void SetReturnBtnEnable(bool enable)
	{
		this.m_ParentScene.SetReturnObjRenderEnable(enable);
		this.m_BackBtnEnable = enable;
	}

	public override void Update()
	{
		switch ((MenuStateModelChange.PHASE)base.GetPhase())
		{
		// Only reached through Init's fade-in branch.
		case MenuStateModelChange.PHASE.IN:
			if (base.GetPhaseSec() > StateChangeSec)
			{
				base.SetPhase((int)MenuStateModelChange.PHASE.MODELCHANGE_OPEN);
			}
			break;
		case MenuStateModelChange.PHASE.OUT:
			// On OUT's first update, a state entered from Title also fades the whole screen out.
			if (base.IsInitPhase() && this.m_ParentScene.GetPrevState() == MenuSceneMain.MenuState.Title)
			{
				this.m_ParentScene.FullFadeOut(StateChangeSec, 0f);
			}
			if (base.GetPhaseSec() > StateChangeSec)
			{
				// After StateChangeSec the next state is requested if one was set, and the state
				// marks itself finished.
				if (this.m_NextState != MenuSceneMain.MenuState.None)
				{
					base.ReqChangeState(this.m_NextState);
				}
				base.SetFinishState(true);
				base.SetPhase((int)MenuStateModelChange.PHASE.END);
			}
			break;
		// Rebuilds the top after a form was closed with the return button, sliding it in from the
		// left.
		case MenuStateModelChange.PHASE.TOP_OPEN:
			this.m_MenuAccountTop = new MenuStateModelChange.MenuAccountTop(this, this.m_Root);
			this.m_MenuAccountTop.RetIn();
			base.SetPhase((int)MenuStateModelChange.PHASE.TOP);
			break;
		case MenuStateModelChange.PHASE.TOP:
			// The form that slid out during CLOSE is freed on the first TOP update.
			if (this.m_MenuWindow != null)
			{
				this.m_MenuWindow.Destroy();
				this.m_MenuWindow = null;
			}
			// Any choice slides the top out to the left. The top object is destroyed when the
			// chosen form phase opens after the CLOSE wait.
			if (this.m_MenuAccountTop.select != MenuStateModelChange.MenuAccountTop.SELECT.NONE)
			{
				this.m_MenuAccountTop.Close();
				if (this.m_MenuAccountTop.select == MenuStateModelChange.MenuAccountTop.SELECT.ISSUANCE)
				{
					this.m_NextPhase = MenuStateModelChange.PHASE.ISSUANCE_OPEN;
				}
				else if (this.m_MenuAccountTop.select == MenuStateModelChange.MenuAccountTop.SELECT.MODELCHANGE)
				{
					this.m_NextPhase = MenuStateModelChange.PHASE.MODELCHANGE_OPEN;
				}
				base.SetPhase((int)MenuStateModelChange.PHASE.CLOSE);
			}
			break;
		// Only reached from TOP through CLOSE, so the top still exists. MODELCHANGE_OPEN checks
		// for null because the IN path arrives with no top.
		case MenuStateModelChange.PHASE.ISSUANCE_OPEN:
			this.m_MenuAccountTop.Destroy();
			this.m_MenuAccountTop = null;
			this.m_MenuWindow = new MenuStateModelChange.MenuIssuance(this, this.m_Root);
			base.SetPhase((int)MenuStateModelChange.PHASE.ISSUANCE);
			break;
		case MenuStateModelChange.PHASE.ISSUANCE:
			// A completed issuance goes through CLOSE to SUCCESS; OUT then requests Option.
			if (this.m_MenuWindow.Update())
			{
				base.SetPhase((int)MenuStateModelChange.PHASE.CLOSE);
				this.m_NextState = MenuSceneMain.MenuState.Option;
				this.m_NextPhase = MenuStateModelChange.PHASE.SUCCESS;
			}
			break;
		case MenuStateModelChange.PHASE.MODELCHANGE_OPEN:
			if (this.m_MenuAccountTop != null)
			{
				this.m_MenuAccountTop.Destroy();
				this.m_MenuAccountTop = null;
			}
			this.m_MenuWindow = new MenuStateModelChange.MenuModelChange(this, this.m_Root);
			base.SetPhase((int)MenuStateModelChange.PHASE.MODELCHANGE);
			break;
		case MenuStateModelChange.PHASE.MODELCHANGE:
			// A completed model change goes through CLOSE to RETURN_TITLE.
			if (this.m_MenuWindow.Update())
			{
				base.SetPhase((int)MenuStateModelChange.PHASE.CLOSE);
				this.m_NextPhase = MenuStateModelChange.PHASE.RETURN_TITLE;
			}
			break;
		// Lets the outgoing view slide out for StateChangeSec before m_NextPhase builds the next
		// one.
		case MenuStateModelChange.PHASE.CLOSE:
			if (base.GetPhaseSec() > StateChangeSec)
			{
				base.SetPhase((int)this.m_NextPhase);
			}
			break;
		case MenuStateModelChange.PHASE.RETURN_TITLE:
			// On its first update this clears BattleSetting, deletes BattleSave entry 0 and
			// ResultSave, and requests Title. It also re-enables the circle menu but hides it.
			// m_NextState is left at None on this path, so OUT requests nothing further.
			if (base.IsInitPhase())
			{
				BattleSetting.instance.Clear();
				BattleSave.Delete(0);
				ResultSave.Delete();
				base.ReqChangeState(MenuSceneMain.MenuState.Title);
				CircleMenu.Instance.SetEnable(true);
				CircleMenu.Instance.SetVisible(false);
				base.SetPhase((int)MenuStateModelChange.PHASE.SUCCESS);
			}
			break;
		// Clears the connecting indicator and starts the slide-out; StateOut switches to OUT, so
		// this runs once.
		case MenuStateModelChange.PHASE.SUCCESS:
			this.m_ParentScene.SetActiveConnecting(false);
			this.StateOut();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Hides the return object, slides the whole root out to the right and lets OUT wait
	/// StateChangeSec before finishing.
	/// </summary>
	public override void StateOut()
	{
		this.m_ParentScene.SetReturnObjRenderEnable(false);
		base.ListItemOut(this.m_Root.gameObject, 0, MenuStateBase.DIR.RIGHT, 0.013f, false, true, false, -1f);
		base.SetPhase((int)MenuStateModelChange.PHASE.OUT);
	}

	/// <summary>
	/// Frees the root and with it the top, any form and the back button, all parented under it.
	/// </summary>
	public override void Destroy()
	{
		UnityEngine.Object.Destroy(this.m_Root);
		this.m_Root = null;
	}

	/// <summary>
	/// Ignored while a dialog or request has disabled the back button; otherwise plays frames 10 to
	/// 13.
	/// </summary>
	private void MenuReturnTouchBeganProc(MenuSpriteBase sprite)
	{
		if (!this.m_BackBtnEnable)
		{
			return;
		}
		sprite.gameObject.GetComponent<MenuSprite>().Play(10, 13, false);
	}

	/// <summary>
	/// Frames 13 to 19 play for any end state, but only an Ended touch plays the cancel sound and
	/// runs ProcReturnBtn.
	/// </summary>
	private void MenuReturnTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if (!this.m_BackBtnEnable)
		{
			return;
		}
		MenuSprite menuSprite = (MenuSprite)sprite;
		menuSprite.Play(13, 19, false);
		if (state == TouchScreen.TouchState.Ended)
		{
			SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
			this.ProcReturnBtn();
		}
	}
}
