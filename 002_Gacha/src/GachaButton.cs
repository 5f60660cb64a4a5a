/*
 * Builds one gacha button: an animated menu sprite with a touch rectangle, plus a plane carrying
 * the button image that is attached to part 1 of the sprite. Create makes the host object under
 * the scroll root, and Init must follow before AddCollisionList or the touch calls are used. The
 * touch calls play the press and release parts of the sprite animation.
 */
using UnityEngine;
using System.Collections.Generic;

internal class GachaButton : MonoBehaviour
{
	public const string GACHA_BTN_COL = "GachaBtn";
	
	/// <summary>
	/// Fixed layout height, independent of info.button_size.
	/// </summary>
	private const float GACHA_BTN_HEIGHT = 120f;
	
	private const float BTN_SIZE_W = 512f;
	private const float BTN_SIZE_H = 512f;

	public int m_InfoIdx;
	
	private bool m_BtnEnable = false;
	
	private MenuSprite m_BtnSprite;
	private BannerTex m_BtnTex;
	private MenuPlane m_BtnPlane;
	
	private MenuScroll m_MenuScroll;

	public float GetHeight()
	{
		return GACHA_BTN_HEIGHT;
	}

	public static GachaButton Create(GameObject scroll_root)
	{
		GachaButton root_obj = new GameObject("GachaButton").AddComponent<GachaButton>();
		root_obj.transform.parent = scroll_root.transform;
		root_obj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		return root_obj;
	}
	
	/// <summary>
	/// The enable flag picks where the animation is stopped and whether a release plays the release
	/// animation; each touch callback is installed only when it is non-null.
	/// </summary>
	public void Init(MenuScroll scrollObj, GachaInfoManager.Info info, List<BannerTex> tex, int info_idx, bool enable, 
		MenuSpriteBase.TouchBeganProc touch_btn_began, MenuSpriteBase.TouchEndedProc touch_btn_ended)
	{
		m_InfoIdx = info_idx;
		m_BtnEnable = enable;
		m_MenuScroll = scrollObj;

		name = "GahcaBtnRoot" + info_idx.ToString();

		GameObject baseObj = MenuSceneBase.InstantiateMenuSsSprite();
		baseObj.transform.parent = transform;
		baseObj.name = "baseAnim";
		baseObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		
		string ssa_name = string.Empty;
        ssa_name = "ssa/Menu/Gacha/assets/menu_gacha_button2_base_ssa";
		
		m_BtnSprite = baseObj.GetComponent<MenuSprite>();
		m_BtnSprite.SetPlayAtStart(false);
		m_BtnSprite.ChangeAnime(ssa_name, 1);
		
		if (m_BtnEnable)
		{
			m_BtnSprite.Stop(10);
		}
		else
		{
			m_BtnSprite.Stop(20);
		}
		
		// Touch rectangle named GachaBtn plus the index, sized from the info entry rather than
		// from the 512 plane.
		m_BtnSprite.CreateCollisionRect(GACHA_BTN_COL + m_InfoIdx, new Rect(0.0f, 0.0f, info.button_size.x, info.button_size.y));
		
		if (touch_btn_began != null)
		{
			m_BtnSprite.m_TouchBeganProc = new MenuSpriteBase.TouchBeganProc(touch_btn_began);
		}
		if (touch_btn_ended != null)
		{
			m_BtnSprite.m_TouchEndedProc = new MenuSpriteBase.TouchEndedProc(touch_btn_ended);
		}

		// The image plane is parented to this transform so it follows part 1 of the animation.
		Transform attachTransform = m_BtnSprite.GetSsSprite().GetPart(1).CreateTransform();
		
		// If no texture matches button_id, m_BtnTex stays null and the plane is left without a
		// texture.
		foreach (var t in tex)
		{
			if (info.button_id == t.imageName)
			{
				m_BtnTex = t;
				break;
			}
		}
		GameObject plane_obj = MenuSceneBase.InstantiateMenuPlane();
		MenuPlane plane = plane_obj.GetComponent<MenuPlane>();
		plane_obj.transform.parent = attachTransform;
		plane_obj.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		if (m_BtnTex != null)
		{
			plane.SetTexture(m_BtnTex.tex, m_BtnTex.mask_tex, false);
		}
		plane.SetSize(BTN_SIZE_W, BTN_SIZE_H);
		m_BtnPlane = plane;
		
		MenuSceneBase.SetLayer(baseObj, MenuSceneBase.GetLayerScrollMenu());
	}

	public void AddCollisionList()
	{
		m_MenuScroll.AddCollisionList(GACHA_BTN_COL + m_InfoIdx);
	}
	
	public void TouchBeganCall()
	{
        if (m_BtnSprite != null)
        {
            m_BtnSprite.Play(0, 3);
        }
	}
	/// <summary>
	/// Runs the release animation only if the sprite frame is still below 4 and the button is
	/// enabled; otherwise the sprite is left as it is.
	/// </summary>
	public void TouchEndedCall()
	{
		if (m_BtnSprite != null)
		{
			if (m_BtnSprite.GetFrame() < 4 && m_BtnEnable)
			{
				m_BtnSprite.Play(4, 10);
			}
		}
	}
}
