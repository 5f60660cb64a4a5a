/*
 * Shows a dialog where the player types a serial code into three text boxes and sends it to the
 * server. Update runs a phase machine: after the entry animation, Main updates the boxes and
 * enables the OK button only while the joined code is long enough. The button handler moves to
 * ConnectStart, which sends the code once and then idles until the reply callback. On success a
 * confirmation dialog is shown, and closing it clears the boxes and returns to Main. On failure
 * the server error is shown before returning to Main. StateOut and the return button slide the
 * window out and finish through Wait and Exit.
 */
using UnityEngine;

public class MenuStateSerialCodeInput : MenuStateBase
{
	private const int TEXTBOX_NUM = 3;
	private const int CODE_LENGTH = 12;
	private GameObject m_Root;
	private MenuInputTextBox[] m_InputTextBox;
	private MenuSprite m_SsaWindow;
	private MenuDialogBtn m_BtnKettei;
	private MenuText[] m_CodeLine;
	private MenuSceneMain.MenuState m_NextState;

	/// <summary>
	/// These wrappers convert the base class's int phase to ePhase. The values follow the enum
	/// order, so Main is 1.
	/// </summary>
	private MenuStateSerialCodeInput.ePhase GetPhase()
	{
		return (MenuStateSerialCodeInput.ePhase)base.GetPhase();
	}

	private void SetPhase(MenuStateSerialCodeInput.ePhase phase)
	{
		base.SetPhase((int)phase);
	}

	public MenuStateSerialCodeInput(MenuSceneMain parent) : base(parent)
	{
		// Sized to match the three boxes and the two separator labels that Load creates between
		// them.
		this.m_InputTextBox = new MenuInputTextBox[3];
		this.m_CodeLine = new MenuText[2];
	}

	public override void Init()
	{
		this.m_NextState = MenuSceneMain.MenuState.None;
		this.m_ParentScene.SetReturnObjRenderEnable(true);
		this.m_ParentScene.SetReturnState(MenuSceneMain.MenuState.Etc);
		this.m_Root = new GameObject("State_SerialCodeInput");
		this.m_Root.transform.localPosition = new Vector3(0f, 0f, 0f);
		this.Load();
	}

	private void Load()
	{
		this.m_SsaWindow = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		this.m_SsaWindow.transform.parent = this.m_Root.transform;
		this.m_SsaWindow.transform.localPosition = new Vector3(0f, 0f, 0f);
		this.m_SsaWindow.ChangeAnime("ssa/Dialog/assets/dialog_win_S2_ssa", 1);
		GameObject obj2 = MenuSceneBase.InstantiateMenuText();
		obj2.transform.parent = this.m_SsaWindow.transform;
		obj2.transform.localPosition = new Vector3(0f, 100f, -10f);
		obj2.GetComponent<MenuText>().SetText("シリアルコードを入力してください");
		obj2.GetComponent<MenuText>().SetAnchor(TextAnchor.UpperCenter);
		this.m_BtnKettei = new MenuDialogBtn("btn_1", this.m_SsaWindow.gameObject, false, false);
		this.m_BtnKettei.SetPosition(new Vector3(0f, -100f, -1.0f));
		this.m_BtnKettei.CreateCollision("kettei", string.Empty);
		this.m_BtnKettei.SetDecideCallbackFunc(new MenuSpriteBase.TouchEndedProc(this.KetteiStartTouchEndedProc));
		this.m_BtnKettei.SetText("OK");
		// The boxes sit at x = -150, 0 and 150, from (i - 1) * 150, and each starts empty.
		for (int i = 0; i < 3; i++)
		{
			this.m_InputTextBox[i] = new MenuInputTextBox();
			this.m_InputTextBox[i].Init(this.m_Root, "codeinput_frame_" + i, 4, true, 11);
			this.m_InputTextBox[i].SetVisible(true);
			this.m_InputTextBox[i].SetInputText(string.Empty, 11);
			this.m_InputTextBox[i].SetPos(new Vector3((i - 1) * 150, 20f, -10f));
		}
		this.m_InputTextBox[0].SetResultLogID("128");
		for (int j = 0; j < 2; j++)
		{
			this.m_CodeLine[j] = MenuSceneMain.InstantiateMenuText().GetComponent<MenuText>();
			this.m_CodeLine[j].transform.parent = this.m_SsaWindow.transform;
			// The separator labels sit at x = -75 and 75, midway between neighbouring boxes, and
			// each shows a dash.
			this.m_CodeLine[j].transform.localPosition = new Vector3(-75 + (j * 150), 20f, -10f);
			this.m_CodeLine[j].SetAnchor(TextAnchor.MiddleCenter);
			this.m_CodeLine[j].SetCharacterSize(15.0f);
			this.m_CodeLine[j].SetText("-");
		}
		base.ListItemIn(this.m_Root, 0, MenuStateBase.DIR.RIGHT, 0.014f, false, false, -1f);
	}

	public override void ProcReturnBtn()
	{
		this.m_NextState = MenuSceneMain.MenuState.Etc;
		this.StateOut();
	}

	public override void Update()
	{
		switch (this.GetPhase())
		{
			case MenuStateSerialCodeInput.ePhase.InAnm:
				{
					if (base.GetPhaseSec() <= StateChangeSec)
					{
						break;
					}
					this.SetPhase(MenuStateSerialCodeInput.ePhase.Main);
					break;
				}
			case MenuStateSerialCodeInput.ePhase.Main:
				{
					// Input is re-enabled each time Main is entered, including after returning
					// from a dialog.
					if (base.IsInitPhase())
					{
						for (int i = 0; i < 3; i++)
						{
							this.m_InputTextBox[i].SetInputEnable(true);
						}
					}
					for (int j = 0; j < 3; j++)
					{
						this.m_InputTextBox[j].Update();
					}
					// The joined code holds two dashes, so a length of at least 14 means at least
					// 12 typed characters in total. The button is toggled only when its state
					// differs from this test.
					if ((this.GetInputSerialCode().Length >= 14) != this.m_BtnKettei.IsActive())
					{
						this.m_BtnKettei.SetActive(!this.m_BtnKettei.IsActive());
					}
					break;
				}
			case MenuStateSerialCodeInput.ePhase.Wait:
				if (base.GetPhaseSec() > StateChangeSec)
				{
					this.SetPhase(MenuStateSerialCodeInput.ePhase.Exit);
				}
				break;
			case MenuStateSerialCodeInput.ePhase.ConnectStart:
				{
					// The request is sent only on the first frame of ConnectStart.
					if (!base.IsInitPhase())
					{
						break;
					}
					string inputSerialCode = this.GetInputSerialCode();
					this.m_ParentScene.SetActiveConnecting(true);
					// The phase moves to ConnectWait before the request is created, so this step
					// does not overwrite the phase that the reply callback sets. ConnectWait and
					// ConnectError have no case and idle until a callback changes the phase.
					this.SetPhase(MenuStateSerialCodeInput.ePhase.ConnectWait);
					this.m_BtnKettei.SetActive(false);
					new ConnectInputSerialCode(this.m_ParentScene, inputSerialCode, delegate(ConnectBase connect, ResponseData response)
					{
						this.m_ParentScene.SetActiveConnecting(false);
						if (response.result)
						{
							Debug.Log("delegate(string response)");
							this.SetPhase(MenuStateSerialCodeInput.ePhase.DialogDisp);
						}
						else
						{
							this.SetPhase(MenuStateSerialCodeInput.ePhase.ConnectError);
							this.m_ParentScene.GetMenuMessageDialog().PlaySE();
							this.m_ParentScene.MessageDialogUseBG();
							this.m_ParentScene.DispMessageDialog(response.error, MenuMessageDialog.Type.Ok, delegate(bool isYes)
							{
								// Closing the error dialog re-enables the OK button that was
								// disabled when the request started.
								this.m_BtnKettei.SetActive(true);
								this.SetPhase(MenuStateSerialCodeInput.ePhase.Main);
							}, 0);
						}
					});
					break;
				}
			case MenuStateSerialCodeInput.ePhase.DialogDisp:
				this.m_ParentScene.MessageDialogUseBG();
				// The dialog is requested once and the phase moves straight to DialogWait, which
				// idles until closing the dialog returns to Main with all three boxes emptied.
				this.m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("menu_serialcode_input_ok"), MenuMessageDialog.Type.Ok, delegate(bool isYes)
				{
					this.SetPhase(MenuStateSerialCodeInput.ePhase.Main);
					for (int i = 0; i < 3; i++)
					{
						this.m_InputTextBox[i].SetInputText(string.Empty, 11);
					}
				}, 0);
				this.SetPhase(MenuStateSerialCodeInput.ePhase.DialogWait);
				break;
			case MenuStateSerialCodeInput.ePhase.DialogWait:
				break;
			case MenuStateSerialCodeInput.ePhase.Exit:
				{
					// A value of None, as after StateOut alone, finishes the state without
					// requesting another.
					if (this.m_NextState != MenuSceneMain.MenuState.None)
					{
						base.ReqChangeState(this.m_NextState);
					}
					base.SetFinishState(true);
					break;
				}
			default:
				break;
		}
	}

	public override void StateOut()
	{
		// Slides the window out, then Wait lasts StateChangeSec before Exit.
		base.ListItemOut(this.m_Root, 1, MenuStateBase.DIR.RIGHT, 0.013f, false, false, false, -1f);
		this.SetPhase(MenuStateSerialCodeInput.ePhase.Wait);
	}

	public override void Destroy()
	{
		Object.Destroy(this.m_Root);
		this.m_Root = null;
	}

	private void KetteiStartTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		// Phase 1 is Main, so a code is sent only from Main and only for a completed touch.
		if (base.GetPhase() == 1 && state == TouchScreen.TouchState.Ended)
		{
			this.SetPhase(MenuStateSerialCodeInput.ePhase.ConnectStart);
			LogManager.AddLog(LogFormat.ResultsPointId("129", string.Empty));
		}
	}

	private string GetInputSerialCode()
	{
		// Joins the boxes with dashes, for example "AAAA", "BBBB" and "CCCC" give
		// "AAAA-BBBB-CCCC", which is 14 characters.
		string text = string.Empty;
		for (int i = 0; i < 3; i++)
		{
			if (i > 0)
			{
				text += "-";
			}
			text += this.m_InputTextBox[i].GetInputText();
		}
		return text;
	}

	private enum ePhase
	{
		InAnm,
		Main,
		Wait,
		ConnectWait,
		ConnectError,
		ConnectStart,
		DialogDisp,
		DialogWait,
		Exit,
		Max
	}
}
