/*
 * Runs a horizontal banner carousel: three planes side by side under one moving strip show the
 * previous, current and next image, and the strip is moved by drags, by a decaying fling, or by a
 * timed tween. Init builds the objects and a touch rectangle, and ScrollUpdate must then be called
 * every frame. Each frame it either counts down a running tween or handles touch and fling, then
 * re-centres the strip once it has moved a full banner width. SetBannerIdx is the common end
 * point: it snaps the strip back to zero and leaves only the middle plane showing the current
 * banner.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One loaded banner image; imageName is the key that image lists and button ids are matched
/// against.
/// </summary>
internal class BannerTex
{
	public int info_id;
	public string imageName;
	public Texture tex;
	public Texture mask_tex;
}

internal class GachaBannerScroll
{
	private const string GACHA_SCROLL_COL = "GachaScroll";

    public const string ARROW_L_COL = "ArwL";
    public const string ARROW_R_COL = "ArwR";

    public const float BANNER_SLIDE_TIME = 0.3f;
	/// <summary>
	/// Seconds of idle time before ScrollUpdate starts an automatic slide to the next banner.
	/// </summary>
	private const float BANNER_CHANGE_SEC = 10;
	/// <summary>
	/// Per-frame x step of a committed fling, and also the speed below which a moving strip checks
	/// whether it has reached its end line.
	/// </summary>
	private const float BANNER_CHANGE_SPEED = 50;
	/// <summary>
	/// Distance the strip must move to show a neighbouring banner; a release past one third of it
	/// (about 213) commits to a switch.
	/// </summary>
	private const float BANNER_OFFSET_W = 640;
	private const float BANNER_SIZE_W = 640;
	private const float BANNER_SIZE_H = 640;

	/// <summary>
	/// Number of recent touch positions kept while dragging.
	/// </summary>
	private const int TOUCH_OLD_NUM = 3;
	
	private const float LOADING_WAIT_SEC = 0.2f;

	public delegate void ResetTimerProc();
	private ResetTimerProc m_ResetTimerProc;
	
	/// <summary>
	/// Slots of m_BannerPlane; each plane sits at (index - 1) * 640 on x, so MIDDLE is at the
	/// origin.
	/// </summary>
	enum BANNER_IDX
	{
		LEFT = 0,
		MIDDLE,
		RIGHT,
		NUM,
	};
	
	/// <summary>
	/// Idle time counted up each frame; zeroed by any touch, slide or snap.
	/// </summary>
	private float m_ViewTimer;
	/// <summary>
	/// Remaining seconds of a timed tween started by SetBannerMove.
	/// </summary>
	private float m_SlideTimer;
	
	private MenuScroll m_MenuScroll;
	private string m_ColName;

	private MenuPlane[] m_BannerPlane;
	private List<BannerTex> m_BannerTex;

	public int m_InfoId;
	private GachaInfoManager.Info m_Info;
		
	private GameObject m_BannerArea;
	private GameObject m_BannerObj;
	
	private float m_DefaultScroll;
	
	/// <summary>
	/// Number of image names; every banner index is wrapped modulo this value.
	/// </summary>
	private int m_BannerIdMax = 0;
	private int m_BannerId = 0;
	
	private Vector2[] m_TouchOldPos = new Vector2[TOUCH_OLD_NUM];
	/// <summary>
	/// True while a released strip is springing back to zero instead of moving on to a neighbour.
	/// </summary>
	private bool m_MoveTransReturn = false;
	
	private Vector2 m_TouchStartPos;
	private Vector2 m_TouchLastPos;
	private bool m_BannerTouchFlg = false;
	private bool m_BannerClickFlg = false;
	/// <summary>
	/// Per-frame x movement applied after release; zero means no fling is running.
	/// </summary>
	private float m_MoveTrans = 0.0f;
	/// <summary>
	/// True while the iTween slide from SetBannerMove runs; touch handling is skipped until it
	/// ends.
	/// </summary>
	private bool m_IsConstantSlide = false;
	
	private List<string> m_ImageList;
	private float m_ImageHeight = 0;

	public void SetResetTimerProc(ResetTimerProc proc)
	{
		m_ResetTimerProc = proc;
	}
	
	public int GetBannerLength()
	{
		return m_BannerIdMax;
	}
	
	public GameObject GetObj()
	{
		return m_BannerArea;
	}

	/// <summary>
	/// An explicit imageList overrides the image names and height taken from the info entry for
	/// info_id. With an empty list no objects are created and SetBannerIdx returns at once.
	/// </summary>
	public void Init(MenuScroll menu_scroll, GameObject scroll_root, List<BannerTex> tex, float scroll, 
		int info_id, 
		MenuSpriteBase.TouchBeganProc touch_arrow_began, MenuSpriteBase.TouchEndedProc touch_arrow_ended,
		List<string> imageList = null, float imageHeight = 0)
	{
		int layerScrollMenu = MenuSceneBase.GetLayerScrollMenu();
		m_MenuScroll = menu_scroll;

		m_InfoId = info_id;
		m_DefaultScroll = scroll;
		m_BannerTex = tex;
		if(imageList != null)
		{
			m_ImageList = imageList;
			m_ImageHeight = imageHeight;
		}
		else
		{
			m_Info = GachaInfoManager.instance.GetInfo(info_id);
			m_ImageList = m_Info.banner_id;
			m_ImageHeight = m_Info.image_height;
		}

		m_BannerIdMax = m_ImageList.Count;
		if (m_BannerIdMax > 0)
		{
			m_BannerArea = new GameObject();
			m_BannerArea.name = "ScrollArea" + m_InfoId.ToString();
			m_BannerArea.transform.parent = scroll_root.transform;
			m_BannerArea.transform.localPosition = new Vector3(0.0f, scroll, 0.0f);

			m_BannerObj = new GameObject();
			m_BannerObj.name = "ScrollBanner";
			m_BannerObj.transform.parent = m_BannerArea.transform;

			m_BannerPlane = new MenuPlane[(int)BANNER_IDX.NUM];

			m_BannerTex = new List<BannerTex>();
			CreateScrollObj(m_ImageList, tex);

			// あたり判定
			TouchCollisionManager.Instance.CreateCollisionRect(
				m_BannerArea, 
				GetColName(),
				new Vector2(0.0f, 0.0f),
				new Vector2(BANNER_SIZE_W, m_ImageHeight)
			);
		}
		SetBannerIdx(m_BannerId);

		MenuSceneBase.SetLayer(m_BannerArea, layerScrollMenu);
	}

	/// <summary>
	/// Registers the two arrow names and the scroll rectangle with the menu scroll, each suffixed
	/// with the info id so several carousels can coexist.
	/// </summary>
	public void AddCollisionList()
	{
        m_MenuScroll.AddCollisionList(GachaBannerScroll.ARROW_R_COL + m_InfoId.ToString());
        m_MenuScroll.AddCollisionList(GachaBannerScroll.ARROW_L_COL + m_InfoId.ToString());

		m_MenuScroll.AddCollisionList(GetColName());
	}

	/// <summary>
	/// Keeps, in list order, the first texture whose imageName equals each image name; names
	/// without a texture are dropped, so m_BannerTex can be shorter than the image list. Then
	/// creates the three square planes at x = -640, 0 and 640.
	/// </summary>
	private void CreateScrollObj(List<string> imageList, List<BannerTex> tex)
	{
		m_BannerTex = new List<BannerTex>();
		foreach (var imageName in imageList)
		{
			foreach (var t in tex)
			{
				if (t.imageName == imageName)
				{
					m_BannerTex.Add(t);
					break;
				}
			}
		}

		for(int i = 0; i < (int)BANNER_IDX.NUM; i++)
		{
			GameObject anim_obj = MenuSceneBase.InstantiateMenuPlane();
			MenuPlane plane = anim_obj.GetComponent<MenuPlane>();
			anim_obj.transform.parent = m_BannerObj.transform;
			anim_obj.transform.localPosition = new Vector3((i - 1) * BANNER_SIZE_W, 0.0f, 0.0f);
			plane.SetSize(BANNER_SIZE_W, BANNER_SIZE_W);
			m_BannerPlane[i] = plane;
		}
	}
	
	/// <summary>
	/// While scrollEnable is false an active touch is dropped without the release handling below.
	/// </summary>
	public void ScrollUpdate(bool scrollEnable = true)
	{
		TouchCollisionManager tcm = TouchCollisionManager.Instance;
		// During a timed slide only the countdown runs; when it ends SetBannerIdx snaps the
		// tweened strip back to zero with the new id, which SetBannerMove has already stored.
		if (m_IsConstantSlide)
		{
			m_ViewTimer = 0f;
			m_SlideTimer -= Time.deltaTime;
			if (m_SlideTimer <= 0.0f)
			{
				m_SlideTimer = 0.0f;
				m_IsConstantSlide = false;
				SetBannerIdx();
			}
		}
		else
		{ 
			// Ten idle seconds trigger an automatic slide to the next banner.
			if (m_ViewTimer > BANNER_CHANGE_SEC)
			{
				m_ViewTimer = 0.0f;
				SetBannerMove(true);
			}
			m_ViewTimer += Time.deltaTime;

			if (!scrollEnable)
			{
				if (m_BannerTouchFlg)
				{
					m_BannerTouchFlg = false;
				}
			}

			if (!m_BannerTouchFlg)
			{
				if (tcm.GetCollisionState(GetColName()) == TouchScreen.TouchState.Began)
				{
					Vector2 touch_pos = TouchScreen.Instance.GetTouchPos(0);

					// A touch outside the visible scroll area is ignored, and this frame also
					// skips UpdateBasePosition.
					if(!m_MenuScroll.IsPosInScrollArea(touch_pos))
						return;

					// Shows both neighbours before the drag starts so they are visible as the
					// strip moves.
					UpdateBannerView();
					
					m_TouchStartPos = touch_pos;
					m_TouchLastPos = m_TouchStartPos;
					
					for (int i = 0; i < TOUCH_OLD_NUM; i++)
					{
						m_TouchOldPos[i] = m_TouchStartPos;
					}
					
					m_BannerTouchFlg = true;
					m_BannerClickFlg = true;
					m_MoveTrans = 0.0f;
				}
				
				// Fling phase after release: the velocity decays by 10% a frame but stops decaying
				// at about 5 units, so the strip keeps moving until it reaches its line (640 for a
				// switch, 0 for a spring back). Example: a fling of -50 becomes -45 on the first
				// frame, which is under 50, so the end check runs from then on.
				if (m_MoveTrans != 0.0f && m_BannerIdMax > 1)
				{
					m_ViewTimer = 0.0f;
					bool bMoveEnd = false;
					
					Vector3 pos = m_BannerObj.transform.localPosition;
					
					float lineTrans = BANNER_SIZE_W;
					if (m_MoveTransReturn)
					{
						lineTrans = 0;
					}
					
					if( Mathf.Abs( m_MoveTrans ) > 5.0f )
			        {
						m_MoveTrans *= 0.9f;
					}
					
					pos.x += m_MoveTrans;
					m_BannerObj.transform.localPosition = pos;
					
					if (Mathf.Abs(m_MoveTrans) < BANNER_CHANGE_SPEED)
			        {
						if (m_MoveTrans < 0.0f)
						{
							if (pos.x <= -lineTrans)
							{
								bMoveEnd = true;
								
								if (!m_MoveTransReturn)
								{
									// Moving left past -640 means the next banner is now centred.
									m_BannerId = (++m_BannerId) % m_BannerIdMax;
								}
							}
						}
						else
						{
							if (pos.x >= lineTrans)
							{
								bMoveEnd = true;
								
								if (!m_MoveTransReturn)
								{
									// Moving right past 640 centres the previous banner, wrapping
									// from 0 to the last index.
									if (--m_BannerId < 0)
									{
										m_BannerId = m_BannerIdMax - 1;
									}
								}
							}
						}
						
						if (bMoveEnd)
						{
							SetBannerIdx(m_BannerId);
							ResetViewTimer(false);
							m_MoveTrans = 0.0f;
						}
					}
				}
			}
			else
			{
				ResetViewTimer(false);
				
				// Any state other than Moved ends the drag and decides how the strip finishes.
				if (tcm.GetCollisionState(GetColName()) != TouchScreen.TouchState.Moved)
				{
					float diff = m_TouchLastPos.x - m_TouchOldPos[(TOUCH_OLD_NUM - 1)].x;
					Vector3 pos = m_BannerObj.transform.localPosition;
					
					m_MoveTransReturn = false;
					m_BannerTouchFlg = false;
					
					// Tap or swipe is told apart by the drag distance.
					// A drag under 10 units along x counts as a tap and snaps straight back.
					if (Mathf.Abs(m_TouchLastPos.x - m_TouchStartPos.x) < 10)
					{
						SetBannerIdx(m_BannerId);
					}
					else
					{
						// Release position, not speed, picks the result: past +213 the strip
						// flings right to the previous banner, past -213 left to the next,
						// otherwise it springs back at a fifth of its offset, e.g. pos.x 100 gives
						// -20 per frame.
						if (pos.x >= BANNER_OFFSET_W / 3.0f)
						{
							m_MoveTrans = BANNER_CHANGE_SPEED;
						}
						else if (pos.x <= -BANNER_OFFSET_W / 3.0f)
						{
							m_MoveTrans =  -BANNER_CHANGE_SPEED;
						}
						else
						{
							m_MoveTransReturn = true;
							m_MoveTrans = pos.x * -0.2f;
						}
					}
					
					if (!m_MoveTransReturn)
					{
						if (m_MoveTrans < 0.0f && m_MoveTrans > -BANNER_CHANGE_SPEED)
						{
							m_MoveTrans = -BANNER_CHANGE_SPEED;
						}
						
						if (m_MoveTrans > 0.0f && m_MoveTrans < BANNER_CHANGE_SPEED)
						{
							m_MoveTrans = BANNER_CHANGE_SPEED;
						}
					}
					
				}
				else
				{
					// Shifts the history so index 0 holds the previous frame's position and the
					// oldest entry is dropped.
					for (int i = (TOUCH_OLD_NUM - 1);  i > 0; i--)
			        {
			            m_TouchOldPos[i] = m_TouchOldPos[i - 1];
			        }
					m_TouchOldPos[0] = m_TouchLastPos;
					
					Vector2 touch_pos = TouchScreen.Instance.GetTouchPos(0);
					float moveX = touch_pos.x - m_TouchLastPos.x;
					m_TouchLastPos = touch_pos;
					
					// A single banner does not follow the finger.
					if (m_BannerIdMax > 1)
					{
						m_BannerObj.transform.Translate(moveX, 0.0f, 0.0f);
					}
					
					// The click flag clears once the finger is more than 10 units from where it
					// started.
					if (m_BannerClickFlg)
					{
						moveX = m_TouchLastPos.x - m_TouchStartPos.x;
						if (moveX > 10 || moveX < -10)
						{
							m_BannerClickFlg = false;
						}
					}
				}
			}
			UpdateBasePosition();
		}
	}
	
	/// <summary>
	/// Once the strip has moved a full width (640) either way, steps the id, refreshes the three
	/// textures and moves the strip back by 640, so a long drag can pass several banners. Example:
	/// pos.x -650 with id 2 of 3 gives id 0 and pos.x -10.
	/// </summary>
	private void UpdateBasePosition()
	{
		Vector3 pos = m_BannerObj.transform.localPosition;
		
		bool isChange = false;
		bool isRight = false;
		if (Mathf.Abs(pos.x) >= BANNER_OFFSET_W)
		{
			isChange = true;
			if( pos.x > 0.0f )
			{
				isRight = true;
			}
		}
		
		if (isChange)
		{
			float offsetX = BANNER_OFFSET_W;
			if (isRight)
			{
				offsetX = -offsetX;
				if (--m_BannerId < 0)
				{
					m_BannerId = m_BannerIdMax - 1;
				}
			}
			else
			{
				m_BannerId = (++m_BannerId) % m_BannerIdMax;
			}
			UpdateBannerView();
			pos.x += offsetX;
		}
		m_BannerObj.transform.localPosition = pos;
	}
	
	public void SetBannerIdx()
	{
		SetBannerIdx(m_BannerId);
	}
	
	/// <summary>
	/// Wraps idx by (idx + max) % max, so -1 with 4 banners becomes 3. Then resets the strip to the
	/// origin, removes any leftover iTween so it cannot move the strip again, and shows only the
	/// middle plane. An id past the end of m_BannerTex is logged and the middle plane keeps its old
	/// texture.
	/// </summary>
	private void SetBannerIdx(int idx)
	{
		if( m_BannerIdMax <= 0 )
		{
			return;
		}
		
		m_BannerId = (idx + m_BannerIdMax) % m_BannerIdMax;
		
		m_BannerObj.transform.localPosition = Vector3.zero;

		iTween viewTimer = m_BannerObj.GetComponent<iTween>();
		if( viewTimer != null) {
			MonoBehaviour.Destroy(viewTimer);
		}

		m_BannerPlane[(int)BANNER_IDX.LEFT].gameObject.SetActive(false);
		m_BannerPlane[(int)BANNER_IDX.RIGHT].gameObject.SetActive(false);

		if(m_BannerId < m_BannerTex.Count)
		{
			m_BannerPlane[(int)BANNER_IDX.MIDDLE].SetTexture(m_BannerTex[m_BannerId].tex, m_BannerTex[m_BannerId].mask_tex, false);
			m_BannerPlane[(int)BANNER_IDX.MIDDLE].SetSize(BANNER_SIZE_W, BANNER_SIZE_W);
		}
		else
		{
			Debug.Log("SetBannerIdx bannerId:" + m_BannerId + " m_BannerTex.Count:" + m_BannerTex.Count);
		}
		ResetViewTimer(false);
	}

	/// <summary>
	/// Loads the previous, current and next textures into the three planes, wrapping at both ends:
	/// id 0 of 3 gives 2, 0 and 1. Does nothing for a single banner, which has no neighbours.
	/// </summary>
	private void UpdateBannerView()
	{
		if (m_BannerIdMax <= 1)
		{
			return;
		}

		for (int i = 0; i < (int)BANNER_IDX.NUM; i++)
		{
			int index = (m_BannerId + (i - 1) + m_BannerIdMax) % m_BannerIdMax;
			m_BannerPlane[i].gameObject.SetActive(true);
			m_BannerPlane[i].transform.localPosition = new Vector3((i - 1) * BANNER_SIZE_W, 0.0f, 0.0f);
			if (index < m_BannerTex.Count)
			{
				m_BannerPlane[i].SetTexture(m_BannerTex[index].tex, m_BannerTex[index].mask_tex, false);
			}
			m_BannerPlane[i].SetSize(BANNER_SIZE_W, BANNER_SIZE_W);
		}
	}

	/// <summary>
	/// Zeroes the idle timer, optionally arms the slide timer, and reports the reset through the
	/// callback; the public overload below only zeroes the timer and does not call back.
	/// </summary>
	private void ResetViewTimer(bool is_slide)
	{
		m_ViewTimer = 0.0f;

		if(is_slide == true)
			m_SlideTimer = BANNER_SLIDE_TIME;

		if(m_ResetTimerProc != null)
			m_ResetTimerProc();
	}

	public void ResetViewTimer()
	{
		m_ViewTimer = 0.0f;
	}

	/// <summary>
	/// Starts a timed slide of one width, left to the next banner when isRight is true, right to
	/// the previous otherwise. Ignored with one banner, while another slide runs or while a fling
	/// is in progress. The new id is stored at once, and ScrollUpdate finishes the slide after
	/// BANNER_SLIDE_TIME seconds.
	/// </summary>
	public void SetBannerMove(bool isRight)
	{
		if(m_BannerIdMax <= 1)
		{
			return;
		}
		if (m_IsConstantSlide)
		{
			return;
		}
		if (m_MoveTrans != 0f)
		{
			return;
		}

		int moveBnrId = m_BannerId;
		float offsetX = BANNER_OFFSET_W;
		UpdateBannerView();
		m_BannerPlane[(int)BANNER_IDX.LEFT].gameObject.SetActive(true);
		m_BannerPlane[(int)BANNER_IDX.RIGHT].gameObject.SetActive(true);
		
		if (isRight)
		{
			moveBnrId = (m_BannerId + 1) % m_BannerIdMax;
			offsetX = -offsetX;
		}
		else
		{
			moveBnrId = m_BannerId - 1;
			if (moveBnrId < 0)
			{
				moveBnrId = m_BannerIdMax - 1;
			}

			offsetX = BANNER_OFFSET_W;
		}

		iTween.MoveAdd(m_BannerObj, 
			iTween.Hash("x", offsetX,
			"islocal", true, 
			"easeType", "easeOutSine", 
			"loopType", "none", 
			"time", BANNER_SLIDE_TIME));
		
		m_IsConstantSlide = true;
		m_ViewTimer = 0.0f;
		m_SlideTimer = BANNER_SLIDE_TIME;
		m_BannerId = moveBnrId;
	}

	/// <summary>
	/// Destroys the moving strip and the planes under it.
	/// </summary>
	public void Destroy()
	{
		if (m_BannerObj != null)
		{
			MonoBehaviour.Destroy(m_BannerObj);
			m_BannerObj = null;
		}
	}

	/// <summary>
	/// Collision name of this carousel's touch rectangle, unique per info id.
	/// </summary>
	private string GetColName()
	{
		return GACHA_SCROLL_COL + m_InfoId.ToString();
	}
}
