/*
 * Shows another user's status: a robot card, two status sprites and seven text labels for the
 * name, the versus stats and the summed stats. The static Create parents a new object, runs the
 * private Create to build the children, calls Init and leaves the view hidden; SetView then fills
 * it from a T_other_user_status. Each frame, Update can open a small raid popup that grows while
 * its touch area is held and is destroyed once it has shrunk back after release. TouchFrameOut
 * toggles the card between its framed and enlarged views and resizes the touch area to match.
 * LoadCheck polls the card's resources and shows a loading indicator or an error dialog.
 */
using System;
using UnityEngine;

public class StatusViewUser : StatusViewBase
{
	/// <summary>
	/// Prefix for the popup's collision name; the view's GameObject name is appended, so views with
	/// different names get separate collision areas.
	/// </summary>
	private const string COLNAME_RAID_STATUS = "col_raid_status_";

	/// <summary>
	/// One label per Txt value below Max, indexed by the enum's numeric value.
	/// </summary>
	private MenuText[] m_Text = new MenuText[(int)Txt.Max];

	private string m_Level;

	private GameObject m_StatusObj;

	private CardRobo m_RoboCard;

	private MenuSprite[] m_Status;

    private MenuSprite m_FavoIcon;

	private MenuSprite m_BtnKyouka;

	private MenuSprite m_BtnKaizou;

	private MenuSprite m_BtnChip;

	private bool m_VisibleRaidStatus;

	private bool m_IsRaidAttacker;

	private RaidAttackerStatus m_RaidAttackerStatus;

	private FriendList.FriendRemoveFlow m_FriendRemoveFlow;

	/// <summary>
	/// Order matters: Create positions the labels by these values, and SetParamText writes indices
	/// 0 to 6 in this same order.
	/// </summary>
	private enum Txt
	{
		UserName,
		VsLevel,
		VsPoint,
		VsScore,
		Def,
		Atk,
		Mov,
		Max
	}

	/// <summary>
	/// Popup sprite that grows from zero scale while its touch area is held and shrinks when it is
	/// released; the owner destroys it once Update reports it has fully shrunk.
	/// </summary>
	private class RaidAttackerStatus
	{
		/// <summary>
		/// Scale change per second; a full grow or shrink takes about 0.13 s, e.g. 8 frames at 60
		/// fps at +0.125 each.
		/// </summary>
		private const float SCALE_SPEED = 7.5f;

		private GameObject m_Root;

		private MenuSprite m_Sprite;

		private bool m_Enable = true;

		private int m_Id;

		private T_raid_killer m_RaidInfo;

		private float m_Scale;

		public RaidAttackerStatus(GameObject root, int id, Vector3 ofs)
		{
			m_Id = id;
			m_Scale = 0f;
			m_RaidInfo = RaidAttackerManager.GetMainRaid(m_Id);
			if (m_Root == null)
			{
				m_Root = new GameObject(GetType().Name + "_Root");
				m_Root.transform.parent = root.transform;
				m_Root.transform.localPosition = ofs;
				// Starts at zero X/Y scale, so nothing shows until Update grows it.
				m_Root.transform.localScale = new Vector3(0f, 0f, 1f);
			}
			if (m_Sprite == null)
			{
				m_Sprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_Sprite.transform.parent = m_Root.transform;
				m_Sprite.transform.localPosition = Vector3.zero;
				m_Sprite.transform.localScale = Vector3.one;
				m_Sprite.name = "RaidStatus_Sprite";
				m_Sprite.SetPlayAtStart(false);
				m_Sprite.ChangeAnime("ssa/Dialog/assets/button_bace_ssa", 0);
			}
			// Runs after the sprite is parented, so the recursive SetLayer moves the sprite to the
			// Top layer as well.
			MenuSceneBase.SetLayer(m_Root, LayerMask.NameToLayer("Top"));
		}

		public void Destroy()
		{
			if (m_Root != null)
			{
				// Destroying the root also removes the child sprite, so both references are
				// cleared.
				UnityEngine.Object.Destroy(m_Root);
				m_Root = null;
				m_Sprite = null;
			}
		}

		public void SetEnable(bool enable)
		{
			m_Enable = enable;
		}

		/// <summary>
		/// Returns true only on a frame with no enabled touch once the scale has reached 0, which
		/// includes the first call if the touch has already ended; scale and alpha always change
		/// together and stay clamped to 0..1.
		/// </summary>
		public bool Update(TouchScreen.TouchState state)
		{
			bool result = false;
			if (m_Enable && state != TouchScreen.TouchState.None)
			{
				if (m_Scale < 1f)
				{
					m_Scale = Math.Min(1f, m_Scale + Time.deltaTime * 7.5f);
					m_Root.transform.localScale = new Vector3(m_Scale, m_Scale, 1f);
					SetAlpha(m_Scale);
				}
			}
			else
			{
				if (m_Scale > 0f)
				{
					m_Scale = Math.Max(0f, m_Scale - Time.deltaTime * 7.5f);
					m_Root.transform.localScale = new Vector3(m_Scale, m_Scale, 1f);
					SetAlpha(m_Scale);
				}
				if (m_Scale <= 0f)
				{
					result = true;
				}
			}
			return result;
		}

		private void SetAlpha(float alpha)
		{
			if (m_Sprite != null)
			{
				m_Sprite.SetAlpha(alpha);
			}
		}
	}

	/// <summary>
	/// Order matters: m_SceneMain and the parent are set before Create, Create builds the children
	/// before Init runs, and the view ends hidden.
	/// </summary>
	public static StatusViewUser Create(MenuSceneMain main, GameObject parent, string name)
	{
		Debug.Log("UserDataView Create");
		StatusViewUser statusViewUser = new GameObject(name).AddComponent<StatusViewUser>();
		statusViewUser.m_SceneMain = main;
		statusViewUser.transform.parent = parent.transform;
		statusViewUser.transform.position = new Vector3(0f, 0f, -700f);
		statusViewUser.Create();
		statusViewUser.Init();
		statusViewUser.SetVisible(false);
		return statusViewUser;
	}

	private void Create()
	{
		m_StatusObj = null;
		m_ID = "-1";
		m_BtnPersonalEnable = false;
		m_StatusObj = new GameObject("_StatusObj");
		m_StatusObj.transform.parent = base.gameObject.transform;
		m_StatusObj.transform.localPosition = new Vector3(0f, 0f, -10f);
		float z = GameDefine.SCREEN_ORIGIN_POS.z;
		// Index 1 is stopped at frame 10 rather than 0 in the loop below.
		string[] animeNames = new string[2] { "icon_favo_anime_1_ssa", "trail_bace_anime_1_ssa" };
		m_Status = new MenuSprite[animeNames.Length];
		Vector3 spritePos = GameDefine.SCREEN_ORIGIN_POS;
		z = spritePos.z;
		for (int i = 0; i < animeNames.Length; i++)
		{
			m_Status[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Status[i].name = animeNames[i];
			m_Status[i].transform.parent = m_StatusObj.transform;
			m_Status[i].transform.localPosition = spritePos;
			m_Status[i].SetPlayAtStart(false);
			m_Status[i].ChangeAnime("ssa/Menu/status/assets/" + animeNames[i], 1);
			m_Status[i].Stop(0);
			// Each child sits one unit lower in z than the previous one, and the text loop
			// continues from the z reached here, so no two children share a depth.
			z -= 1f;
			spritePos.z = z;
			switch (animeNames[i])
			{
			// Only the favourite icon is kept in its own field, so that SetView can show or hide
			// it.
			case "icon_favo_anime_1_ssa":
				m_FavoIcon = m_Status[i];
				break;
			}
			if (i == 1)
			{
				m_Status[i].Stop(10);
			}
		}
		// 7 equals Txt.Max, so every label slot is filled.
		for (int j = 0; j < 7; j++)
		{
			Txt txt = (Txt)j;
			m_Text[j] = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
			m_Text[j].name = "Text_" + txt;
			m_Text[j].transform.parent = m_StatusObj.transform;
			m_Text[j].SetCharacterSize(10f);
			m_Text[j].SetAlignment(TextAlignment.Center);
			m_Text[j].SetAnchor(TextAnchor.MiddleCenter);
			switch (txt)
			{
			case Txt.UserName:
				m_Text[j].transform.localPosition = new Vector3(-24f, -116f, z);
				break;
			case Txt.VsLevel:
				m_Text[j].transform.localPosition = new Vector3(-150f, -178f, z);
				break;
			case Txt.VsPoint:
				m_Text[j].transform.localPosition = new Vector3(-150f, -208f, z);
				break;
			case Txt.VsScore:
				m_Text[j].transform.localPosition = new Vector3(-150f, -238f, z);
				break;
			case Txt.Def:
				m_Text[j].transform.localPosition = new Vector3(-150f, -278f, z);
				break;
			case Txt.Atk:
				m_Text[j].transform.localPosition = new Vector3(40f, -278f, z);
				break;
			case Txt.Mov:
				m_Text[j].transform.localPosition = new Vector3(230f, -278f, z);
				break;
			}
			z -= 1f;
		}
		// Kept inactive until SetVisible(true).
		m_StatusObj.SetActive(false);
		// The card sits at y 248 with size 640, matching the touch area set by SetNormalCardTouch.
		m_RoboCard = CardRobo.Create(base.gameObject, "_CardRobo", 0f, 248f, 640f);
		m_RoboCard.SetVisible(false);
	}

	private void OnDestroy()
	{
	}

	protected override void Update()
	{
		base.Update();
		if (m_IsRaidAttacker && m_VisibleRaidStatus)
		{
			// A popup opens only when none exists, the card is in its framed view and a touch on
			// the popup area has just begun.
			if (m_RaidAttackerStatus == null && m_RoboCard != null && m_RoboCard.IsFrameOn())
			{
				if (TouchCollisionManager.Instance.GetCollisionState("col_raid_status_" + base.gameObject.name) == TouchScreen.TouchState.Began)
				{
					m_RaidAttackerStatus = new RaidAttackerStatus(m_StatusObj, int.Parse(m_ID), new Vector3(100f, 160f, -100f));
				}
			}
			else if (m_RaidAttackerStatus != null && m_RaidAttackerStatus.Update(TouchCollisionManager.Instance.GetCollisionState("col_raid_status_" + base.gameObject.name)))
			{
				// Once the popup reports it has fully shrunk, it is destroyed and cleared, so a
				// later touch can open a new one.
				m_RaidAttackerStatus.Destroy();
				m_RaidAttackerStatus = null;
			}
		}
	}

	public void SetView(T_other_user_status other, bool favo = true)
	{
		// The card's ID is set only when the robot ID changes, so showing the same user again
		// keeps the card as it is.
		if (m_ID != other.m_RoboId)
		{
			m_ID = other.m_RoboId;
			if (m_RoboCard != null)
			{
				// int.Parse throws if m_RoboId is not integer text.
				m_RoboCard.SetID(int.Parse(other.m_RoboId));
			}
		}
		if (m_RoboCard != null)
		{
			// The card always returns to its framed view, whatever view was left from before.
			m_RoboCard.FrameOn();
		}
		m_OwnID = "-1";
		m_Level = other.m_Level;
		SetParamText(other);
		SetEnableExpGauge(false);
		if (favo)
		{
			// bool.Parse accepts only "True" or "False" in any letter case and throws otherwise;
			// the favourite icon is shown only when this is true.
			bool isProtected = bool.Parse(other.m_IsProtected);
			m_BtnLeft.gameObject.SetActive(m_EnableLeftBtn);
			if (isProtected)
			{
				m_BtnLeft.ChangeAnime("ssa/Menu/Status/assets/button_favo_del_ssa", 1);
			}
			else
			{
				m_BtnLeft.ChangeAnime("ssa/Menu/Status/assets/button_favo_ssa", 1);
			}
			m_FavoIcon.gameObject.SetActive(isProtected);
		}
		else
		{
			// With favo false, both the left button and the favourite icon are hidden.
			m_BtnLeft.gameObject.SetActive(false);
			m_FavoIcon.gameObject.SetActive(false);
		}
	}

	private void SetParamText(T_other_user_status data)
	{
		// Example: m_Win "12" and m_Lose "3" produce "戦績  12勝 3敗"; m_Level must already be set, as
		// SetView does before calling this.
		m_Text[0].SetText(data.m_Name);
		m_Text[1].SetText("VSレベル" + data.m_VsLevel);
		m_Text[2].SetText("VSポイント" + data.m_VsPoint);
		m_Text[3].SetText("戦績  " + data.m_Win + "勝 " + data.m_Lose + "敗");
		m_Text[4].SetText("総合耐久力 " + data.m_SumLife);
		m_Text[5].SetText("総合攻撃力 " + data.m_SumAttack);
		m_Text[6].SetText("総合機動力 " + data.m_SumSpeed);
		m_TextLv.SetText("Lv." + m_Level);
	}

	private void SetRaidAttacker()
	{
		m_IsRaidAttacker = RaidAttackerManager.IsRaidAttacker(int.Parse(m_ID));
		if (m_IsRaidAttacker && m_VisibleRaidStatus)
		{
			// The collision name includes this object's name, matching the string Update polls.
			TouchCollisionManager.Instance.CreateCollision(m_StatusObj, "col_raid_status_" + base.gameObject.name, TouchCollisionManager.CollisionType.Rectangle, new Vector2(200f, 100f), new Vector2(200f, 200f));
		}
	}

	public override void SetVisible(bool flg)
	{
		m_Visible = flg;
		// The bool cast is Unity's existence check, so missing or destroyed objects are skipped.
		if ((bool)m_CommonObj)
		{
			m_CommonObj.SetActive(flg);
		}
		if ((bool)m_StatusObj)
		{
			m_StatusObj.SetActive(flg);
		}
		SetVisibleObj(flg);
	}

	public override void SetVisibleObj(bool flg)
	{
		if ((bool)m_RoboCard)
		{
			m_RoboCard.SetVisible(flg);
		}
	}

	protected override void TouchLeftButton()
	{
	}

	protected override void TouchFrameOut()
	{
		if (!(m_RoboCard != null))
		{
			return;
		}
		// While the popup is open over the framed card, frame taps are ignored, so the popup is
		// not interrupted.
		if (m_RoboCard.IsFrameOn() && m_RaidAttackerStatus != null)
		{
			return;
		}
		// The view is toggled first, so the IsFrameOn checks below read the new view.
		m_RoboCard.ChangeFrameView();
		SetButtonEnable(m_RoboCard.IsFrameOn());
		// Back in the frame: cancel sound, WAIT state and the card-sized touch area. Enlarged:
		// decide sound, NO_CONTROL state and a full-screen touch area, so any tap returns to the
		// frame.
		if (m_RoboCard.IsFrameOn())
		{
			SoundPlayer.PlaySE(Sound.SE.SE003_SYS_CANCEL);
			m_ChangeState = State.WAIT;
			SetNormalCardTouch();
		}
		else
		{
			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			m_ChangeState = State.NO_CONTROL;
			SetLargeCardTouch();
		}
	}

	public override void SetNormalCardTouch()
	{
		TouchCollisionManager.Instance.SetPosition(m_ColFrameOutName, new Vector2(0f, 248f));
		TouchCollisionManager.Instance.SetSize(m_ColFrameOutName, new Vector2(640f, 640f));
	}

	public override void SetLargeCardTouch()
	{
		TouchCollisionManager.Instance.SetPosition(m_ColFrameOutName, new Vector2(0f, 0f));
		TouchCollisionManager.Instance.SetSize(m_ColFrameOutName, new Vector2(639f, 1136f));
	}

	public override void SetRenderEnable(bool enable)
	{
		// Only the status sprites and text labels are affected; the robot card is not.
		for (int i = 0; i < m_Status.Length; i++)
		{
			m_Status[i].SetRenderEnable(enable);
		}
		for (int j = 0; j < m_Text.Length; j++)
		{
			m_Text[j].SetRenderEnable(enable);
		}
	}

	public override void SetAlpha(float alpha)
	{
		for (int i = 0; i < m_Status.Length; i++)
		{
			m_Status[i].SetAlpha(alpha);
		}
		for (int j = 0; j < m_Text.Length; j++)
		{
			m_Text[j].SetAlpha(alpha);
		}
	}

	private void TouchBeganProc_Personal(MenuSpriteBase sprite)
	{
		// A press plays frames 10–13 and a release plays 14–19, only while the personal buttons
		// and buttons are enabled and the state is WAIT.
		if (m_BtnPersonalEnable && m_ButtonEnable && m_State == State.WAIT)
		{
			MenuSprite button = sprite.GetComponent<MenuSprite>();
			button.Play(10, 13, false);
		}
	}

	private void TouchEndedProc_Personal(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if (m_BtnPersonalEnable && m_ButtonEnable && m_State == State.WAIT)
		{
			MenuSprite button = sprite.GetComponent<MenuSprite>();
			button.Play(14, 19, false);
			if (state == TouchScreen.TouchState.Ended)
			{
				string collisionName = sprite.GetCollisionName();
			}
		}
	}

	public override void SetBtnPersonalEnable(bool flg)
	{
		m_BtnPersonalEnable = flg;
		// Each button is toggled only if it exists.
		if (m_BtnKyouka != null)
		{
			m_BtnKyouka.gameObject.SetActive(m_BtnPersonalEnable);
		}
		if (m_BtnKaizou != null)
		{
			m_BtnKaizou.gameObject.SetActive(m_BtnPersonalEnable);
		}
		if (m_BtnChip != null)
		{
			m_BtnChip.gameObject.SetActive(m_BtnPersonalEnable);
		}
	}

	protected override bool LoadCheck()
	{
		// A value of -1 means the indicator has already been shown; otherwise the time accumulates
		// per call until it passes LOADING_WAIT_SEC, and the indicator is then shown once.
		if (m_LoadingTime != -1f)
		{
			m_LoadingTime += Time.deltaTime;
			if (m_LoadingTime > LOADING_WAIT_SEC)
			{
				m_LoadingTime = -1f;
				m_SceneMain.SetActiveLoading(true);
			}
		}
		// Returns false on every call until the card finishes loading; m_RoboCard is read without
		// a null check here.
		if (!m_RoboCard.IsLoaded())
		{
			return false;
		}
		// The indicator is hidden as soon as loading ends, whether or not it succeeded.
		m_SceneMain.SetActiveLoading(false);
		if (m_RoboCard.IsResourceError())
		{
			Debug.Log("StatusViewUsert ResourceLoadError...");
			// On error the method returns false, and the dialog's OK callback later moves the
			// state from ERROR to OUT.
			m_State = State.ERROR;
			m_SceneMain.DispMessageDialog("イメージエラー\n前の画面に戻ります", MenuMessageDialog.Type.Ok, delegate
			{
				m_State = State.OUT;
			});
		}
		else
		{
			Debug.Log("StatusViewUsert LoadComplete!");
			// Card visibility is set to the view's current visibility before completion is
			// reported.
			m_RoboCard.SetVisible(m_Visible);
			return true;
		}
		return false;
	}
}
