/*
 * Builds and animates a popup that shows one entry (robot parts, chip, dogtag, item, plan, jewel
 * or money), looked up either by a table id or by a per-user id, as a child of a given root
 * object. A caller creates it with CreateDetailDialog, optionally sets callbacks, custom title or
 * body text and visibility flags, and then opens it with SetIn, SetHasIn or SetInitIn. Opening
 * creates a dimmed backdrop if there is none, calls Init to lay out the icon, texts, frame and
 * buttons under a new m_DialogRoot, and tweens the dialog's scale from zero to one. Closing goes
 * through SetOut, whose shrink tween ends in CloseHandler; that fires the finish callback,
 * destroys the contents and the backdrop, and sets the flag that GetClose reports. SetVisible
 * shows or hides the dialog directly, without tweens or backdrop, and rebuilds the contents
 * without buttons when needed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuDetailDialog : MonoBehaviour
{
	/// <summary>
	/// Collider names passed to CreateCollision for the favorite and close buttons built at the end
	/// of Init.
	/// </summary>
	private const string COL_NAME_FAVO = "FavoriteBtn";
	private const string COL_NAME_CLOSE = "CloseBtn";

	/// <summary>
	/// Chooses which branch of Init builds the content and which title GetTitleName returns;
	/// SetVisible treats None as "keep the current kind".
	/// </summary>
	public enum DetailItem
	{
		None,
		Parts,
		Chip,
		Dogtag,
		Item,
		Plan,
		Jewel,
		Money
	};

	/// <summary>
	/// Chooses the frame animation, the ornament and title position, the custom body position and
	/// the button row height. Init only ever picks Medium, Medium2 or Medium3, and Small shares
	/// Medium's values.
	/// </summary>
	private enum DialogSize
	{
		Small,
		Medium,
		Medium2,
		Medium3,
		Large,
	}

	public delegate void DialogFinishProc();
	public delegate void FavEndedProc();

	private DialogFinishProc	m_DialogFinishProc = null;
	private FavEndedProc		m_FavEndedProc = null;

	/// <summary>
	/// Parent passed to CreateDetailDialog. The backdrop plate is created under it rather than
	/// under the dialog, so the dialog's scale tweens do not resize the backdrop.
	/// </summary>
	private GameObject			m_Root = null;
	/// <summary>
	/// Container that Init creates anew each time; every sprite and text is parented to it, so
	/// destroying it clears the whole content. CloseHandler and SetVisible are the places that
	/// destroy it.
	/// </summary>
	private GameObject			m_DialogRoot = null;
	private MenuListItemManager.DrawObj	m_Icon;

	private MenuSprite			m_IconSprite = null;
	private MenuSprite			m_FrameSprite = null;

	private DetailItem			m_Detail = new DetailItem();
	/// <summary>
	/// -1 when the dialog was opened by table id; SwitchFavorite uses it as the key of the chip
	/// record.
	/// </summary>
	private int					m_EachUserId = new int();

	/// <summary>
	/// Gates creation of the favorite button and both of its touch handlers; SetVisible forces it
	/// to false.
	/// </summary>
	private bool				m_EnableFavorite = new bool();
	/// <summary>
	/// Set from the chip record's is_protected value in Init, flipped by SwitchFavorite, and used
	/// to choose the favorite button art.
	/// </summary>
	private bool				m_IsFavorite = new bool();

	private MenuSprite			m_FavoriteBtnSprite = null;
	private MenuSprite			m_CloseBtnSprite = null;

	private ColorPlate			m_Back = null;

	/// <summary>
	/// False while the dialog is open and true once CloseHandler has run; SetInitIn resets it.
	/// </summary>
	bool						m_PushClose = new bool();
	/// <summary>
	/// Resolved numeric id of the shown entry. GetTitleName uses it for Item titles and the Plan
	/// branch uses it for the character, and SetVisible compares it to decide whether to rebuild.
	/// It starts at 0.
	/// </summary>
	private int					m_Id = 0;
	/// <summary>
	/// Defaults to true; it gates the item name and the jewel count frame and text in Init.
	/// </summary>
	private bool				m_VisibleText = true;

	/// <summary>
	/// Set only by the Plan branch; while it reports a detail view, the close handlers ignore
	/// touches.
	/// </summary>
	private MenuCharacter		m_PlanIcon;
	private MenuSceneMain		m_ParentScene;

	/// <summary>
	/// Both custom texts persist across openings until they are set again; a non-empty title
	/// replaces GetTitleName's choice, and a non-empty body adds an extra text line in Init.
	/// </summary>
	private string m_CustomTitleText;
	private string m_CustomBodyText;
	/// <summary>
	/// Defaults to false; it gates the jewel and money label text.
	/// </summary>
	private bool m_VisibleName;

	public void SetDialogFinishProc(DialogFinishProc proc)
	{
		m_DialogFinishProc = proc;
	}
	public void SetFavEndedProc(FavEndedProc proc)
	{
		m_FavEndedProc = proc;
	}
	public void SetCustomTitleText(string str)
	{
		m_CustomTitleText = str;
	}
	public void SetCustomBodyText(string str)
	{
		m_CustomBodyText = str;
	}
	public void SetVisibleName(bool enable)
	{
		m_VisibleName = enable;
	}
	public void SetVisibleText(bool enable)
	{
		m_VisibleText = enable;
	}
	/// <summary>
	/// Places the new object at world z -950. SetInitIn later puts the backdrop at z -940, 10 units
	/// away, and Plan, Jewel and Money move both of them again.
	/// </summary>
	public static MenuDetailDialog CreateDetailDialog(GameObject root)
	{
		MenuDetailDialog prefab = new GameObject("DetailDialogRoot").AddComponent<MenuDetailDialog>();
		prefab.transform.parent = root.transform;
		prefab.transform.position = new Vector3(0.0f, 0.0f, -950.0f);
		prefab.m_Root = root;
		return prefab;
	}

	/// <summary>
	/// Opens by table id. Passing -1 as the per-user id makes every branch use id directly and skip
	/// clearing the new flag.
	/// </summary>
	public void SetIn(DetailItem item, int id, bool enable_favorite_btn = false)
	{
		SetInitIn(item, id, -1, enable_favorite_btn);
	}
	
	/// <summary>
	/// Opens by per-user id. The Parts and Chip branches look up the owned record to get the table
	/// id, while Dogtag and Item use the per-user id as the id itself; each of these four clears
	/// the entry's new flag.
	/// </summary>
	public void SetHasIn(DetailItem item, int each_user_id, bool enable_favorite_btn)
	{
		SetInitIn(item, -1, each_user_id, enable_favorite_btn);
	}

	public void SetMenuScene(MenuSceneMain scene)
	{
		m_ParentScene = scene;
	}

	/// <summary>
	/// Init must run after the backdrop exists, because the Plan, Jewel and Money branches move
	/// m_Back. The Top layer can only be applied after Init, because Init creates m_DialogRoot.
	/// </summary>
	public void SetInitIn(DetailItem item, int id, int each_user_id, bool enable_favorite_btn)
	{
		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		m_Detail = item;
		m_EnableFavorite = enable_favorite_btn;
		m_EachUserId = each_user_id;

		// The backdrop is reused across openings until CloseHandler destroys it. Its 639 by 1136
		// size is multiplied by the plate's own scale, and it stays hidden until the fade is set
		// up.
		if(m_Back == null)
		{
			Rect rectSize = new Rect(0, 0, 639.0f, 1136.0f);
			m_Back = ColorPlate.Create(m_Root, "ColorPlate");
			m_Back.gameObject.transform.position = new Vector3(rectSize.x, rectSize.y, -940.0f);
			Vector3 scale = m_Back.gameObject.transform.localScale;
			m_Back.SetSize(rectSize.width * scale.x, rectSize.height * scale.y);
			m_Back.SetVisible(false);
		}

		Init(id, each_user_id);
		m_PushClose = false;
		gameObject.SetActive(true);

		// Starts fully transparent and fades to alpha 0.7 over 0.2 seconds.
		m_Back.SetColor(new Color(0, 0, 0, 0));
		m_Back.SetVisible(true);
		iTween.FadeTo(m_Back.gameObject, iTween.Hash("alpha", 0.7f, "time", 0.2f));

		// Plan content stays on its current layer; every other kind moves both the contents and
		// the backdrop to the layer named "Top".
		if(item != DetailItem.Plan)
		{
			var layer = LayerMask.NameToLayer("Top");
			MenuSceneBase.SetLayer(m_DialogRoot, layer);
			m_Back.gameObject.layer = layer;
		}

		// Update accepts Escape only when the scale is exactly 1 on x and y, so the back key does
		// nothing until this 0.2 second grow tween has finished.
		transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
		iTween.ScaleTo(this.gameObject, iTween.Hash(
			"x", 1.0f, "y", 1.0f,
			"easeType", "easeOutCubic", "loopType", "none",
			"time", 0.2f, "delay", 0,
			"oncomplete", "TweenCompleteHandler"
			));
	}

	/// <summary>
	/// Dropping the scale to 0.99 before shrinking makes Update's exact-1 check fail at once, so
	/// further Escape presses during the 0.05 second shrink do not call SetOut again.
	/// </summary>
	public void SetOut()
	{
		gameObject.transform.localScale = new Vector3(0.99f, 0.99f, 1.0f);
		if(m_Back != null) iTween.FadeTo(m_Back.gameObject, iTween.Hash("alpha", 0.0f, "time", 0.2f));
		iTween.ScaleTo(this.gameObject, iTween.Hash(
			"x", 0.1f, "y", 0.1f,
			"easeType", "easeInCubic", "loopType", "none",
			"time", 0.05f, "delay", 0,
			"oncomplete", "CloseHandler"
			));
	}
		
	/// <summary>
	/// Called by iTween when the shrink ends. The finish callback runs before the contents and
	/// backdrop are destroyed. The object is only deactivated, so SetInitIn or SetVisible can
	/// reopen it, and each of them rebuilds because m_DialogRoot is now null.
	/// </summary>
	void CloseHandler()
	{
		if(m_DialogFinishProc != null) m_DialogFinishProc();
		if(m_DialogRoot != null)
		{
			Destroy(m_DialogRoot);
			m_DialogRoot = null;
		}
		if(m_Back != null)
		{
			Destroy(m_Back.gameObject);
			m_Back = null;
		}
		gameObject.SetActive(false);
		m_PushClose = true;
	}

	public bool GetClose()
	{
		return m_PushClose;
	}

	/// <summary>
	/// When use_btn is false (from SetVisible), offset moves most content 30 units down and no
	/// buttons are built; for example, the Parts icon y goes from 30 to 0.
	/// </summary>
	private void Init(int id, int user_each_id, bool use_btn = true)
	{
		// Only the Chip branch changes the size; every other kind uses the Medium frame.
		DialogSize dialog_size = DialogSize.Medium;
		Vector3 icon_ofs = Vector3.zero, title_ofs = Vector3.zero, body_ofs = Vector3.zero;

		// Detail texts, the ornament and the buttons sit at z -10, while the title and the custom
		// body sit at z -20.
		float detail_text_depth_base = -10.0f;
		float title_depth_base = -20.0f;

		float offset = 0.0f;

		if(!use_btn) offset = -30.0f;

		// Counts the newline characters in a dogtag or item name. The name is moved up 16 units
		// and the custom body down 8 units for each one; for example, "A\nB" gives 3 - 2 = 1.
		int body_offset = 0;

		// A new container is created for every build, at the dialog's own origin.
		m_DialogRoot = MenuSceneBase.InstantiateMenuSsSprite();
		m_DialogRoot.transform.parent = transform;
		m_DialogRoot.transform.localPosition = Vector3.zero;

		switch(m_Detail)
		{
			// The icon is placed by world position relative to the container, and the texts by
			// local offset. If the table row is missing, only an error is logged, so the frame,
			// title and buttons show without an icon.
			case DetailItem.Parts:
			{
				icon_ofs = new Vector3(0.0f, 30.0f + offset, -5.0f);
				title_ofs = new Vector3(0.0f, -58.0f + offset, -3.0f);
				Vector3 body_ofs2 = title_ofs + new Vector3(0.0f, -28.0f, -1.0f);

				string parts_id = id.ToString();
				if(user_each_id != -1)
				{
					var parts = UserHasPartsManager.Get(user_each_id);
					parts_id = parts.robot_parts_id;
				}
				m_Id = int.Parse(parts_id);
				
				M_robot_parts parts_data = RobotPartsTable.Get(parts_id);
				if(parts_id == null || parts_id == string.Empty || parts_data == null)
				{
					Debug.LogError("null parts detail !!!!!!!");
				}
				else
				{
					m_Icon = new MenuListItemManager.DrawObj();
					m_Icon.m_Obj = MenuSceneBase.InstantiateMenuSsSprite();
					m_Icon.m_IconSprites = new Dictionary<DrawIcon.TYPE, MenuSprite>();
					m_Icon.SetIconParts(int.Parse(parts_data.id));
					m_Icon.m_IconRoot.transform.parent = m_DialogRoot.transform;
					m_Icon.m_IconRoot.transform.position = m_DialogRoot.transform.position + icon_ofs;

					AddText(RobotPartsTable.GetPartsCategoryName(parts_data), title_ofs, TextAnchor.MiddleCenter);
					AddText(RobotPartsTable.GetPartsName(parts_data), body_ofs2, TextAnchor.MiddleCenter);

					// The new flag is cleared only for entries opened by per-user id.
					if(user_each_id != -1) UserHasPartsManager.SetNewFlag(user_each_id, false);
				}
			}
			break;
			// bool.Parse accepts only "True" or "False" in any letter case, so the record's
			// is_protected string must hold one of those.
			case DetailItem.Chip:
			{
				string chip_id = id.ToString();
				bool is_protected = false;

				if(user_each_id != -1)
				{
					T_user_has_custom_tip chip = UserHasChipManager.Get(user_each_id);
					chip_id = chip.custom_tip_id;
					is_protected = bool.Parse(chip.is_protected);
				}
				m_Id = int.Parse(chip_id);
				M_custom_tip chip_data = ChipTable.Get(chip_id);
				
				m_IsFavorite = is_protected;

				// value_ofs_1 is the single stat row used by types 1 to 3; value_ofs holds the
				// three rows of type 4, 55 units apart.
				Vector3 value_ofs_1 = new Vector3(0.0f, -120.0f + offset, detail_text_depth_base);
				Vector3[] value_ofs = new Vector3[]{
					new Vector3(0.0f, -65.0f + offset, detail_text_depth_base),
					new Vector3(0.0f, -120.0f + offset, detail_text_depth_base),
					new Vector3(0.0f, -175.0f + offset, detail_text_depth_base)
				};
				// Each value text sits 95 units right of its stat sprite, 1 unit lower and 1 unit
				// nearer in z, and is right-anchored, so the numbers line up on their right edge.
				float text_left_ofs = 95.0f;
				{
					string filename = "";

					Debug.Log("chip.id:" + chip_data.id);
					Debug.Log("chip.type_id:" + chip_data.type_id);

					// Every chip uses Medium2 except type "4", which switches to Medium3; a type
					// that matches no case keeps Medium2 but gets no stat rows.
					dialog_size = DialogSize.Medium2;
					switch(chip_data.type_id)
					{
						case "1":
							filename = "ssa/Dialog/assets/status_taikyu_ssa";
							AddSprite(filename, value_ofs_1);
							AddText("+" + chip_data.value1, new Vector3(value_ofs_1.x + text_left_ofs, value_ofs_1.y -1.0f, value_ofs_1.z -1.0f), TextAnchor.MiddleRight);
							break;
						case "2":
							filename = "ssa/Dialog/assets/status_kougeki_ssa";
							AddSprite(filename, value_ofs_1);	
							AddText("+" + chip_data.value1, new Vector3(value_ofs_1.x + text_left_ofs, value_ofs_1.y -1.0f, value_ofs_1.z -1.0f), TextAnchor.MiddleRight);
							break;
						case "3":
							filename = "ssa/Dialog/assets/status_kidou_ssa";
							AddSprite(filename, value_ofs_1);
							AddText("+" + chip_data.value1, new Vector3(value_ofs_1.x + text_left_ofs, value_ofs_1.y -1.0f, value_ofs_1.z -1.0f), TextAnchor.MiddleRight);
							break;
						case "4":
							dialog_size = DialogSize.Medium3;

							//HP
							AddSprite("ssa/Dialog/assets/status_taikyu_ssa", value_ofs[0]);
							//攻撃力
							AddSprite("ssa/Dialog/assets/status_kougeki_ssa", value_ofs[1]);
							//機動力
							AddSprite("ssa/Dialog/assets/status_kidou_ssa", value_ofs[2]);

							AddText("+" + chip_data.value1, new Vector3(value_ofs[0].x + text_left_ofs, value_ofs[0].y -1.0f, value_ofs[0].z -1.0f), TextAnchor.MiddleRight);
							AddText("+" + chip_data.value2, new Vector3(value_ofs[1].x + text_left_ofs, value_ofs[1].y -1.0f, value_ofs[1].z -1.0f), TextAnchor.MiddleRight);
							AddText("+" + chip_data.value3, new Vector3(value_ofs[2].x + text_left_ofs, value_ofs[2].y -1.0f, value_ofs[2].z -1.0f), TextAnchor.MiddleRight);
							break;
					}
				}

				// Moves the icon, name and description higher when more stat rows sit below them.
				// For type "2" with offset 0: icon at y 95, name at -15, description at -60, stat
				// row at -120.
				switch(chip_data.type_id)
				{
					case "1":
					case "2":
					case "3":
						icon_ofs = new Vector3(0.0f, 95.0f + offset, title_depth_base +10.0f);
						title_ofs = new Vector3(0.0f, -15.0f + offset, title_depth_base +10.0f);
						body_ofs = new Vector3(0.0f, -60.0f + offset, title_depth_base +10.0f);
					break;
					case "4":
						icon_ofs = new Vector3(0.0f, 175.0f + offset, title_depth_base +10.0f);
						title_ofs = new Vector3(0.0f, 80.0f + offset, title_depth_base +10.0f);
						body_ofs = new Vector3(0.0f, 15.0f + offset, title_depth_base +10.0f);
					break;
					default:
						icon_ofs = new Vector3(0.0f, 80.0f + offset, title_depth_base +10.0f);
						title_ofs = new Vector3(0.0f, -25.0f + offset, title_depth_base +10.0f);
						body_ofs = new Vector3(0.0f, -90.0f + offset, title_depth_base +10.0f);
					break;
				}

				m_Icon = new MenuListItemManager.DrawObj();
				m_Icon.m_Obj = MenuSceneBase.InstantiateMenuSsSprite();
				m_Icon.m_IconSprites = new Dictionary<DrawIcon.TYPE, MenuSprite>();
				m_Icon.SetIconChip(int.Parse(chip_data.id));
				m_Icon.m_IconRoot.transform.parent = m_DialogRoot.transform;
				m_Icon.m_IconRoot.transform.position = m_DialogRoot.transform.position + icon_ofs;

				AddText(StringTable.Instance.GetText(chip_data.name_text_id), title_ofs, TextAnchor.MiddleCenter);
				AddText(StringTable.Instance.GetText(chip_data.detail_text_id), body_ofs, TextAnchor.MiddleCenter);

				if(user_each_id != -1) UserHasChipManager.SetNewFlag(user_each_id, false);
			}
			break;
			// An owned dogtag's per-user id is used directly as the dogtag id, with no record
			// lookup.
			case DetailItem.Dogtag:
				int dog_tag_id = id;
				if(user_each_id != -1) dog_tag_id = user_each_id;
				m_Id = dog_tag_id;

				m_Icon = new MenuListItemManager.DrawObj();
				m_Icon.m_Obj = MenuSceneBase.InstantiateMenuSsSprite();
				m_Icon.m_IconSprites = new Dictionary<DrawIcon.TYPE, MenuSprite>();
				m_Icon.SetIconDogtag(dog_tag_id);
				m_Icon.m_IconRoot.transform.parent = m_DialogRoot.transform;
				m_Icon.m_IconRoot.transform.position = m_DialogRoot.transform.position + new Vector3(0.0f, 30.0f + offset, 0.0f);

				{
					string name = GameData.GetItemName(6, dog_tag_id);
					body_offset = name.Length - name.Replace("\n", string.Empty).Length;
					AddText(name, new Vector3(0.0f, -60.0f + offset + body_offset * 16, -1.0f), TextAnchor.MiddleCenter);					
				}

				if(user_each_id != -1) UserHasDogtagManager.SetNewFlag(user_each_id, false);
			break;
			// Item uses the shared item icon animation, stopped at the frame from GetItemImgFrame;
			// -1, or a missing table row, leaves the animation unstopped.
			case DetailItem.Item:
				int item_id = id;
				if(user_each_id != -1) item_id = user_each_id;
				m_Id = item_id;

				m_IconSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_IconSprite.transform.parent = m_DialogRoot.transform;
				m_IconSprite.transform.position = m_DialogRoot.transform.position + new Vector3(0.0f, 50.0f + offset, -1.0f);
				m_IconSprite.SetPlayAtStart(false);
				m_IconSprite.ChangeAnimeAssetBundle("ssa/Menu/List/assets/icon_item_anime_1_ssa", 1);

				M_item item_data = ItemTable.Get(item_id);

				if(item_data != null)
				{
					int stop_frame = ItemTable.GetItemImgFrame(item_data);
					if(stop_frame != -1) m_IconSprite.Stop(stop_frame);
					
					if(m_VisibleText)
					{
						string name = ItemTable.GetItemName(item_data);
						body_offset = name.Length - name.Replace("\n", string.Empty).Length;
						AddText(name, new Vector3(0.0f, -60.0f + offset + body_offset * 16, -1.0f), TextAnchor.MiddleCenter);
					}
				}
			break;
			// Moves the container to world (0, offset, -640) and the backdrop to z -630. The
			// character gets m_ParentScene as set by SetMenuScene, which is null if that was never
			// called.
			case DetailItem.Plan:
			{
				string plan_id = id.ToString();
				m_Id = int.Parse(plan_id);

				m_DialogRoot.transform.position = new Vector3(0.0f, 0.0f + offset, -640.0f);

				m_Back.gameObject.transform.position = new Vector3(0.0f, 0.0f, -630.0f);

				m_PlanIcon = MenuSceneBase.InstantiateMenuCharacter().GetComponent<MenuCharacter>();
				m_PlanIcon.InitTrailPlan_DetailTrail(m_Id, 999, true);
				m_PlanIcon.transform.parent = m_DialogRoot.transform;
				m_PlanIcon.transform.localPosition = new Vector3(0.0f, 30.0f + offset, -5.0f);
				m_PlanIcon.SetDetail(m_ParentScene, m_DialogRoot);
				m_PlanIcon.Detail = true;

				AddText(StringTable.Instance.GetText("menu_detail_plan"), new Vector3(0.0f, -58.0f + offset, -3.0f), TextAnchor.MiddleCenter);
				AddText(GameData.GetItemName(2, m_Id), new Vector3(0.0f, -95.0f + offset, -3.0f), TextAnchor.MiddleCenter);
			}
			break;
			// Uses the same icon animation as Item, stopped at frame 8. The label needs
			// m_VisibleName, and the count frame plus the right-anchored count text, which is id
			// itself, need m_VisibleText.
			case DetailItem.Jewel:
			{
				m_DialogRoot.transform.position = new Vector3(0.0f, 0.0f + offset, -640.0f);
				m_Back.gameObject.transform.position = new Vector3(0.0f, 0.0f, -630.0f);

				m_IconSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_IconSprite.transform.parent = m_DialogRoot.transform;
				m_IconSprite.transform.position = m_DialogRoot.transform.position + new Vector3(0.0f, 50.0f + offset, -1.0f);
				m_IconSprite.SetPlayAtStart(false);
				m_IconSprite.ChangeAnimeAssetBundle("ssa/Menu/List/assets/icon_item_anime_1_ssa", 1);
				m_IconSprite.Stop(8);

				if(m_VisibleName)
				{
					AddText(StringTable.Instance.GetText("billing_item"), new Vector3(0.0f, -40.0f + offset, -1.0f), TextAnchor.MiddleCenter);
				}

				if(m_VisibleText)
				{
					m_FrameSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
					m_FrameSprite.transform.parent = m_DialogRoot.transform;
					m_FrameSprite.transform.position = m_DialogRoot.transform.position + new Vector3(0.0f, -60.0f + offset, -1.0f);
					m_FrameSprite.SetPlayAtStart(false);
					m_FrameSprite.ChangeAnime("ssa/Dialog/assets/status_kakutoku_ssa", 1);

					AddText(id.ToString(), new Vector3(95.0f, -62.0f + offset, -2.0f), TextAnchor.MiddleRight);					
				}
			}
			break;
			// Same layout as Jewel but stopped at frame 9, with no count text.
			case DetailItem.Money:
			{
				m_DialogRoot.transform.position = new Vector3(0.0f, 0.0f + offset, -640.0f);
				m_Back.gameObject.transform.position = new Vector3(0.0f, 0.0f, -630.0f);

				m_IconSprite = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_IconSprite.transform.parent = m_DialogRoot.transform;
				m_IconSprite.transform.position = m_DialogRoot.transform.position + new Vector3(0.0f, 50.0f + offset, -1.0f);
				m_IconSprite.SetPlayAtStart(false);
				m_IconSprite.ChangeAnimeAssetBundle("ssa/Menu/List/assets/icon_item_anime_1_ssa", 1);
				m_IconSprite.Stop(9);

				if(m_VisibleName)
				{
					AddText(StringTable.Instance.GetText("money"), new Vector3(0.0f, -40.0f + offset, -1.0f), TextAnchor.MiddleCenter);
				}
			}
			break;
		}

		// The container's own sprite draws the window frame for the chosen size.
		MenuSprite main_sprite = m_DialogRoot.GetComponent<MenuSprite>();
		main_sprite.SetPlayAtStart(false);
		switch(dialog_size)
		{
			case DialogSize.Small:
			case DialogSize.Medium:
				main_sprite.ChangeAnime("ssa/Dialog/assets/dialog_win_M_ssa", 1);
			break;
			case DialogSize.Medium2:
				main_sprite.ChangeAnime("ssa/Dialog/assets/dialog_win_M2_ssa", 1);
			break;
			case DialogSize.Medium3:
				main_sprite.ChangeAnime("ssa/Dialog/assets/dialog_win_M3_ssa", 1);
			break;
		}

		// The ornament and the left-anchored title rise with the frame: Medium puts the title at
		// (-255, 170), Medium2 at (-255, 210) and Medium3 at (-255, 300).
		Vector3 ornament_ofs = Vector3.zero;
		Vector3 title_text_ofs = Vector3.zero;
		switch(dialog_size)
		{
			case DialogSize.Small:
			case DialogSize.Medium:
				ornament_ofs = new Vector3(-273.0f, 150.0f, detail_text_depth_base);
				title_text_ofs = new Vector3(-255.0f, 170.0f, title_depth_base);
				break;
			case DialogSize.Medium2:
				ornament_ofs = new Vector3(-283.0f, 190.0f, detail_text_depth_base);
				title_text_ofs = new Vector3(-255.0f, 210.0f, title_depth_base);
				break;
			case DialogSize.Medium3:
				ornament_ofs = new Vector3(-272.0f, 280.0f, detail_text_depth_base);
				title_text_ofs = new Vector3(-255.0f, 300.0f, title_depth_base);
				break;
		}

		GameObject ornament = MenuSceneBase.InstantiateMenuSsSprite();
		ornament.transform.parent = m_DialogRoot.transform;
		ornament.transform.localPosition = ornament_ofs;
		MenuSprite ornament_sprite = ornament.GetComponent<MenuSprite>();
		ornament_sprite.SetPlayAtStart(false);
		ornament_sprite.ChangeAnime("ssa/Dialog/assets/title_line_anime_1_ssa", 1);

		AddText(GetTitleName(), title_text_ofs, TextAnchor.MiddleLeft);

		// Discards any body position from the branches and uses a fixed one for each size, then
		// lowers it by 8 units per newline counted in body_offset.
		if(m_CustomBodyText != null && m_CustomBodyText != string.Empty)
		{
			body_ofs = Vector3.zero;
			switch(dialog_size)
			{
				case DialogSize.Small:
				case DialogSize.Medium:
					body_ofs = new Vector3(0.0f, -92.0f, title_depth_base);
					break;
				case DialogSize.Medium2:
					body_ofs = new Vector3(0.0f, -124.0f, title_depth_base);
					break;
				case DialogSize.Medium3:
					body_ofs = new Vector3(0.0f, -130.0f, title_depth_base);
					break;
			}
			body_ofs.y -= body_offset * 8.0f;
			AddText(m_CustomBodyText, body_ofs, TextAnchor.MiddleCenter);
		}

		// The initial art shows the current state; both buttons are drawn at 0.8 scale and get
		// named colliders so their touch handlers receive input.
		if(m_EnableFavorite && use_btn)
		{
			Vector3 favorite_btn_ofs = Vector3.zero;
			switch(dialog_size)
			{
				case DialogSize.Small:
				case DialogSize.Medium:
					favorite_btn_ofs = new Vector3(-100.0f, -155.0f, detail_text_depth_base);
					break;
				case DialogSize.Medium2:
					favorite_btn_ofs = new Vector3(-100.0f, -190.0f, detail_text_depth_base);
					break;
				case DialogSize.Medium3:
					favorite_btn_ofs = new Vector3(-100.0f, -260.0f, detail_text_depth_base);
					break;
			}

			string ssa_path = string.Empty;
			if(m_IsFavorite)
				ssa_path = "ssa/Dialog/assets/cmn_button_fav_del_ssa";
			else
				ssa_path = "ssa/Dialog/assets/cmn_button_fav_ssa";
			
			m_FavoriteBtnSprite = AddSprite(ssa_path, favorite_btn_ofs);
			m_FavoriteBtnSprite.transform.localScale = new Vector3(0.8f, 0.8f);
			
			m_FavoriteBtnSprite.CreateCollision(COL_NAME_FAVO);
			m_FavoriteBtnSprite.SetTouchBeganProc(new MenuSpriteBase.TouchBeganProc(FavoriteBtnTouchBeganProc));
			m_FavoriteBtnSprite.SetTouchEndedProc(new MenuSpriteBase.TouchEndedProc(FavoriteBtnTouchEndedProc));
		}

		if(use_btn)
		{
			Vector3 close_btn_ofs = Vector3.zero;
			switch(dialog_size)
			{
				case DialogSize.Small:
				case DialogSize.Medium:
					close_btn_ofs = new Vector3(100.0f, -155.0f, detail_text_depth_base);
					break;
				case DialogSize.Medium2:
					close_btn_ofs = new Vector3(100.0f, -190.0f, detail_text_depth_base);
					break;
				case DialogSize.Medium3:
					close_btn_ofs = new Vector3(100.0f, -260.0f, detail_text_depth_base);
					break;
			}

			if(!m_EnableFavorite) close_btn_ofs.x = 0;	//閉じるボタンのみのとき、中央に配置する

			const string ssa = "ssa/Dialog/assets/cmn_button_close_ssa"; 		
			m_CloseBtnSprite = AddSprite(ssa, close_btn_ofs);
			m_CloseBtnSprite.transform.localScale = new Vector3(0.8f, 0.8f);
			m_CloseBtnSprite.CreateCollision(COL_NAME_CLOSE);
			m_CloseBtnSprite.SetTouchBeganProc(new MenuSpriteBase.TouchBeganProc(CloseBtnTouchBeganProc));
			m_CloseBtnSprite.SetTouchEndedProc(new MenuSpriteBase.TouchEndedProc(CloseBtnTouchEndedProc));
		}
	}

	//Androidの戻るボタン対策
	void Update()
	{
		// SetVisible(true) also sets the scale to 1, so Escape closes a dialog shown that way too,
		// through SetOut and CloseHandler.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(gameObject.transform.localScale.x == 1)
			{
				if(gameObject.transform.localScale.y == 1)
				{
					SetOut();
				}
			}
		}
	}

	//Spriteを追加して参照を返す
	private MenuSprite AddSprite(string ssa_path, Vector3 ofs)
	{
		var obj = MenuSceneBase.InstantiateMenuSsSprite();
		obj.transform.parent = m_DialogRoot.transform;
		obj.transform.localPosition = ofs;
		var menu_sprite = obj.GetComponent<MenuSprite>();
		menu_sprite.SetPlayAtStart(false);
		menu_sprite.ChangeAnime(ssa_path, 1);
		return menu_sprite;
	}

	/// <summary>
	/// The anchor varies per call, but alignment is always centered; like AddSprite, it needs
	/// m_DialogRoot to exist.
	/// </summary>
	private void AddText(string str, Vector3 ofs, TextAnchor anchor = TextAnchor.MiddleCenter)
	{
		GameObject rank_body_obj = MenuSceneBase.InstantiateMenuText();
		rank_body_obj.transform.parent = m_DialogRoot.transform;
		rank_body_obj.transform.localPosition = ofs;
		MenuText rank_body = rank_body_obj.GetComponent<MenuText>();
		rank_body.transform.localPosition = ofs;

		rank_body.SetAnchor(anchor);
		rank_body.SetAlignment(TextAlignment.Center);
		rank_body.SetText(str);
	}

	/// <summary>
	/// Init calls this after its branch has set m_Id, which the Item title depends on. Kinds with
	/// no case here, such as Money, keep the initial string.
	/// </summary>
	private string GetTitleName()
	{
		string ret = "タイトル名未設定 !!!!";

		if(m_CustomTitleText != null && m_CustomTitleText != string.Empty) return m_CustomTitleText;

		switch (m_Detail)
		{
			case DetailItem.Parts:	ret = StringTable.Instance.GetText("menu_detail_title_parts");	break;
			case DetailItem.Chip:	ret = StringTable.Instance.GetText("menu_detail_title_chip");	break;
			case DetailItem.Dogtag:	ret = StringTable.Instance.GetText("menu_detail_title_dogtag");	break;
			case DetailItem.Item:	ret = GameData.GetItemName(999, m_Id );	break;
			case DetailItem.Plan:	ret = StringTable.Instance.GetText("menu_detail_title_plan");	break;
			case DetailItem.Jewel:	ret = GameData.GetItemName(9, 0 );	break;
		}

		return ret;
	}

	/// <summary>
	/// Plays the press frames 10 to 13.
	/// </summary>
	void FavoriteBtnTouchBeganProc(MenuSpriteBase sprite)
	{
		if(!m_EnableFavorite) return;
		m_FavoriteBtnSprite.Play(10, 13, false);
	}

	/// <summary>
	/// The new art is picked from the old flag before SwitchFavorite flips it: a favorite chip gets
	/// the plain button art. The callback runs after the flip. The release frames 13 to 19 play for
	/// every end state, not only Ended.
	/// </summary>
	void FavoriteBtnTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if(!m_EnableFavorite) return;
		if(state == TouchScreen.TouchState.Ended)
		{
			string ssa_path = string.Empty;
			if(m_IsFavorite)
				ssa_path = "ssa/Dialog/assets/cmn_button_fav_ssa";
			else
				ssa_path = "ssa/Dialog/assets/cmn_button_fav_del_ssa";

			m_FavoriteBtnSprite.ChangeAnime(ssa_path, 1);
			SwitchFavorite();
			if(m_FavEndedProc != null) m_FavEndedProc();
		}
		m_FavoriteBtnSprite.Play(13, 19, false);
	}

	/// <summary>
	/// While the plan character shows its own detail view, a press on close is not animated.
	/// </summary>
	void CloseBtnTouchBeganProc(MenuSpriteBase sprite)
	{
		if(m_PlanIcon != null && m_PlanIcon.IsDetailView(false)) return;
		m_CloseBtnSprite.Play(10, 13, false);
	}

	/// <summary>
	/// When a plan detail view blocks an Ended touch, the early return also skips the release
	/// animation; for other end states the animation still plays.
	/// </summary>
	void CloseBtnTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
	{
		if(state == TouchScreen.TouchState.Ended)
		{
			if(m_PlanIcon != null && m_PlanIcon.IsDetailView(false)) return;

			SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
			SetOut();
		}
		m_CloseBtnSprite.Play(13, 19, false);
	}


	/// <summary>
	/// Only Chip persists the change, through ProtectLog or ProtectResetLog keyed by m_EachUserId
	/// as text; other kinds flip only the local flag.
	/// </summary>
	void SwitchFavorite()
	{
		switch(m_Detail)
		{
			case DetailItem.Chip:
				if(m_IsFavorite)
				{
					UserHasChipManager.ProtectResetLog(m_EachUserId.ToString());
				}
				else
				{
					UserHasChipManager.ProtectLog(m_EachUserId.ToString());
				}
				break;
		}

		m_IsFavorite = !m_IsFavorite;
	}
	/// <summary>
	/// Shows or hides the dialog at once, with no tween and no backdrop. When showing, the favorite
	/// button is disabled, the per-user id is reset to -1, and any rebuild is done without buttons.
	/// </summary>
	public void SetVisible(bool flg, DetailItem item = DetailItem.None, int id = -1)
	{
		gameObject.SetActive(flg);

		if(flg)
		{
			transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			if(item != DetailItem.None) m_Detail = item;
			m_EnableFavorite = false;
			m_EachUserId = -1;

			// Rebuild only when the id or kind changed, or when a close (SetOut) destroyed the
			// contents. Because m_Detail was already overwritten with item above, a non-None item
			// never differs here, so only an id change rebuilds; passing None with a different id
			// still rebuilds with the old kind.
			if(m_Id != id || m_Detail != item || m_DialogRoot == null)
			{
				// Init always creates a new container, so the old one is destroyed first to avoid
				// stacking two sets of content.
				if(m_DialogRoot != null)
				{
					Destroy(m_DialogRoot);
					m_DialogRoot = null;
				}
				Init(id, -1, false);
			}
			// The Top layer is applied whether or not a rebuild happened.
			if(item != DetailItem.Plan && flg)
			{
				var layer = LayerMask.NameToLayer("Top");
				MenuSceneBase.SetLayer(m_DialogRoot, layer);
			}
		}
	}
}
