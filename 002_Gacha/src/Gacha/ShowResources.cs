/*
 * Loads and holds the 66 sprite animations for the gacha presentation in one flat array, indexed
 * in four blocks: COMMON at 0–5, NORMAL at 6–40, RARE at 41–56 and ANIM at 57–65. The constructor
 * starts Load as a coroutine on the scene, which spreads creation over several frames and sets the
 * loaded flag last. Callers therefore poll IsLoaded before touching any sprite. GetRarityIndex
 * turns a sprite role, a rarity and a pattern value (its bands run up to 100) into an index into
 * that array. The rarity helpers look up that sprite and read or set its shown state, keeping the
 * renderer and GameObject active flags in step.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.ObjectModel;

namespace Gacha
{
public class ShowResources {
	/// <summary>
	/// Names for the single sprites the card shows switch on and off, as indices into the flat
	/// array (the same numbering as COMMON_SPRITE, RARE_SPRITE and so on).
	/// </summary>
	public enum SPRITE_ID
	{
		WHITE	= COMMON_SPRITE.LINE,			// line_anime_1
		BLACK	= COMMON_SPRITE.BLACK_BACK,		// black_anime_1
		BRIGHT	= RARE_SPRITE.BG,				// bg_rare_anime_1
		SKIP	= RARE_SPRITE.BACK,				// back_rare_anime_1
		BG_RUN	= RARE_SPRITE.FREEZE,			// freeze_anime_1
		STICKER	= RARE_SPRITE.WINDOW,			// window_rare_anime_1
		LIGHT	= RARE_SPRITE.PARTICLE,			// particle_anime_1
	}

	// リソース数
	private const int SPRITE_NUM = 66;

	/// <summary>
	/// Local z for each sprite index, applied in Load. It must keep the same order and length as
	/// the four path lists laid end to end: 6 + 35 + 16 + 9 = 66. The three over entries at -900
	/// sit far beyond every other depth, which otherwise run from 5 to -14.
	/// </summary>
	protected float[] SPRITE_Z = new float[]
	{
		// COMMON
		5.0f,   // ssa/Menu/Gacha/assets/bg_black_anime_1_ssa
		-6.0f,  // ssa/Menu/Gacha/assets/flame_anime_1_ssa
		-6.0f,  // ssa/Menu/Gacha/assets/line_anime_1_ssa
		-12.0f, // ssa/Menu/Gacha/assets/card_get_anime_1_ssa
	    -14.0f, // ssa/Menu/Gacha/assets/black_anime_1_ssa
		-2.0f,  // ssa/Menu/Gacha/assets/get_card_obi_anime_1_ssa
		
		// NORMAL
		0.0f,   // ssa/Menu/Gacha/assets/bg_anime_1_ssa
		-1.0f,  // ssa/Menu/Gacha/assets/back_anime_1_ssa
		-1.0f,  // ssa/Menu/Gacha/assets/back_anime_2_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_1_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_2_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_3_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_4_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_5_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_6_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_7_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_8_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_9_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan2_1_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan2_2_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan2_3_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan2_4_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan2_5_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan2_6_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan2_7_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan2_8_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan2_9_ssa
		-4.0f,  // ssa/Menu/Gacha/assets/Enter_anime_1_ssa
		-4.0f,  // ssa/Menu/Gacha/assets/Enter2_anime_1_ssa
		-4.0f,  // ssa/Menu/Gacha/assets/Enter3_anime_1_ssa
		-5.0f,  // ssa/Menu/Gacha/assets/gage_anime_1_ssa
		-7.0f,  // ssa/Menu/Gacha/assets/window_anime_1_ssa
		-9.0f,  // ssa/Menu/Gacha/assets/load_anime_1_ssa
		-9.0f,  // ssa/Menu/Gacha/assets/load2_anime_1_ssa
		-9.0f,  // ssa/Menu/Gacha/assets/load3_anime_1_ssa
		-8.0f,  // ssa/Menu/Gacha/assets/load_eff_blue_ssa
		-8.0f,  // ssa/Menu/Gacha/assets/load_eff_red_ssa
		-10.0f, // ssa/Menu/Gacha/assets/attention_anime_1_ssa
		-11.0f, // ssa/Menu/Gacha/assets/load_window1_anime_1_ssa
		-11.0f, // ssa/Menu/Gacha/assets/load_window2_anime_1_ssa
		-11.0f, // ssa/Menu/Gacha/assets/load_window3_anime_1_ssa

		// RARE
		0.0f,   // ssa/Menu/Gacha/assets/bg_rare_anime_1_ssa
		-1.0f,  // ssa/Menu/Gacha/assets/back_rare_anime_1_ssa
		-2.0f,  // ssa/Menu/Gacha/assets/freeze_anime_1_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_rare_1_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_rare_2_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_rare_3_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_rare_4_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_rare_5_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_rare_6_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_rare_7_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_rare_8_ssa
		-3.0f,  // ssa/Menu/Gacha/assets/bottan_rare_9_ssa
		-4.0f,  // ssa/Menu/Gacha/assets/Enter_rare_anime_1_ssa
		-5.0f,  // ssa/Menu/Gacha/assets/gage_rare_anime_1_ssa
		-7.0f,  // ssa/Menu/Gacha/assets/window_rare_anime_1_ssa
		-13.0f, // ssa/Menu/Gacha/assets/particle_anime_1_ssa

		// ANIM
		-12.0f, // ssa/Menu/Gacha/assets/card_get1_dummy_anime_1_ssa
		-900.0f,// ssa/Menu/Gacha/assets/card_get1_over_anime_1_ssa
		-11.0f, // ssa/Menu/Gacha/assets/card_get1_under_anime_1_ssa
		-12.0f, // ssa/Menu/Gacha/assets/card_get2_dummy_anime_1_ssa
		-900.0f,// ssa/Menu/Gacha/assets/card_get2_over_anime_1_ssa
		-11.0f, // ssa/Menu/Gacha/assets/card_get2_under_anime_1_ssa
		-12.0f, // ssa/Menu/Gacha/assets/card_get3_dummy_anime_1_ssa
		-900.0f,// ssa/Menu/Gacha/assets/card_get3_over_anime_1_ssa
		-11.0f, // ssa/Menu/Gacha/assets/card_get3_under_anime_1_ssa
	};

	// COMMONリソースのパス
	protected readonly ReadOnlyCollection<string> COMMON_RES_PATH = 
	Array.AsReadOnly(new string[] 
	{
		"ssa/Menu/Gacha/assets/bg_black_anime_1_ssa",
		"ssa/Menu/Gacha/assets/flame_anime_1_ssa",
		"ssa/Menu/Gacha/assets/line_anime_1_ssa",
		"ssa/Menu/Gacha/assets/card_get_anime_1_ssa",
	    "ssa/Menu/Gacha/assets/black_anime_1_ssa",
		"ssa/Menu/Gacha/assets/get_card_obi_anime_1_ssa", 
	} );

	// NORMALリソースのパス
	protected readonly ReadOnlyCollection<string> NORMAL_RES_PATH =
	Array.AsReadOnly(new string[] 
	{
		"ssa/Menu/Gacha/assets/bg_anime_1_ssa",
		"ssa/Menu/Gacha/assets/back_anime_1_ssa",
		"ssa/Menu/Gacha/assets/back_anime_2_ssa",
		"ssa/Menu/Gacha/assets/bottan_1_ssa",
		"ssa/Menu/Gacha/assets/bottan_2_ssa",
		"ssa/Menu/Gacha/assets/bottan_3_ssa",
		"ssa/Menu/Gacha/assets/bottan_4_ssa",
		"ssa/Menu/Gacha/assets/bottan_5_ssa",
		"ssa/Menu/Gacha/assets/bottan_6_ssa",
		"ssa/Menu/Gacha/assets/bottan_7_ssa",
		"ssa/Menu/Gacha/assets/bottan_8_ssa",
		"ssa/Menu/Gacha/assets/bottan_9_ssa",
		"ssa/Menu/Gacha/assets/bottan2_1_ssa",
		"ssa/Menu/Gacha/assets/bottan2_2_ssa",
		"ssa/Menu/Gacha/assets/bottan2_3_ssa",
		"ssa/Menu/Gacha/assets/bottan2_4_ssa",
		"ssa/Menu/Gacha/assets/bottan2_5_ssa",
		"ssa/Menu/Gacha/assets/bottan2_6_ssa",
		"ssa/Menu/Gacha/assets/bottan2_7_ssa",
		"ssa/Menu/Gacha/assets/bottan2_8_ssa",
		"ssa/Menu/Gacha/assets/bottan2_9_ssa",
		"ssa/Menu/Gacha/assets/Enter_anime_1_ssa",
		"ssa/Menu/Gacha/assets/Enter2_anime_1_ssa",
		"ssa/Menu/Gacha/assets/Enter3_anime_1_ssa",
		"ssa/Menu/Gacha/assets/gage_anime_1_ssa",
		"ssa/Menu/Gacha/assets/window_anime_1_ssa",
		"ssa/Menu/Gacha/assets/load_anime_1_ssa",
		"ssa/Menu/Gacha/assets/load2_anime_1_ssa",
		"ssa/Menu/Gacha/assets/load3_anime_1_ssa",
		"ssa/Menu/Gacha/assets/load_eff_blue_ssa",
		"ssa/Menu/Gacha/assets/load_eff_red_ssa",
		"ssa/Menu/Gacha/assets/attention_anime_1_ssa",
		"ssa/Menu/Gacha/assets/load_window1_anime_1_ssa",
		"ssa/Menu/Gacha/assets/load_window2_anime_1_ssa",
		"ssa/Menu/Gacha/assets/load_window3_anime_1_ssa",
	} );

	// RAREリソースのパス
	protected readonly ReadOnlyCollection<string> RARE_RES_PATH =
	Array.AsReadOnly(new string[] 
	{
		"ssa/Menu/Gacha/assets/bg_rare_anime_1_ssa",
		"ssa/Menu/Gacha/assets/back_rare_anime_1_ssa",
		"ssa/Menu/Gacha/assets/freeze_anime_1_ssa",
		"ssa/Menu/Gacha/assets/bottan_rare_1_ssa",
		"ssa/Menu/Gacha/assets/bottan_rare_2_ssa",
		"ssa/Menu/Gacha/assets/bottan_rare_3_ssa",
		"ssa/Menu/Gacha/assets/bottan_rare_4_ssa",
		"ssa/Menu/Gacha/assets/bottan_rare_5_ssa",
		"ssa/Menu/Gacha/assets/bottan_rare_6_ssa",
		"ssa/Menu/Gacha/assets/bottan_rare_7_ssa",
		"ssa/Menu/Gacha/assets/bottan_rare_8_ssa",
		"ssa/Menu/Gacha/assets/bottan_rare_9_ssa",
		"ssa/Menu/Gacha/assets/Enter_rare_anime_1_ssa",
		"ssa/Menu/Gacha/assets/gage_rare_anime_1_ssa",
		"ssa/Menu/Gacha/assets/window_rare_anime_1_ssa",
		"ssa/Menu/Gacha/assets/particle_anime_1_ssa", 
	} );

	// ANIMリソースのパス
	protected readonly ReadOnlyCollection<string> ANIM_RES_PATH =
	Array.AsReadOnly(new string[] 
	{
		"ssa/Menu/Gacha/assets/card_get1_dummy_anime_1_ssa",
		"ssa/Menu/Gacha/assets/card_get1_over_anime_1_ssa",
		"ssa/Menu/Gacha/assets/card_get1_under_anime_1_ssa",
		"ssa/Menu/Gacha/assets/card_get2_dummy_anime_1_ssa",
		"ssa/Menu/Gacha/assets/card_get2_over_anime_1_ssa",
		"ssa/Menu/Gacha/assets/card_get2_under_anime_1_ssa",
		"ssa/Menu/Gacha/assets/card_get3_dummy_anime_1_ssa",
		"ssa/Menu/Gacha/assets/card_get3_over_anime_1_ssa",
		"ssa/Menu/Gacha/assets/card_get3_under_anime_1_ssa", 
	} );

	/// <summary>
	/// Set only at the very end of Load, after every sprite exists and has been placed and hidden.
	/// </summary>
	private bool m_IsLoaded;
	
	// リソース
	private MenuSprite[] m_Sprite = new MenuSprite[SPRITE_NUM];

	/* コンストラクタ */
	public ShowResources(MenuSceneMain scene, GameObject root, int rarity, bool continuous)
	{
		m_IsLoaded = false;

		// The coroutine runs on the scene's MonoBehaviour, so the constructor returns before any
		// sprite exists, and array entries stay null until they are created.
		scene.StartCoroutine( Load(root, rarity, continuous) );
	}
	
	public IEnumerator Load(GameObject root, int rarity, bool continuous)
	{
		// COMMONリソース
		for( int i = 0 ; i < COMMON_RES_PATH.Count ; i++ )
		{
			m_Sprite[ i ] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Sprite[ i ].ChangeAnime( COMMON_RES_PATH[i], 0 );
			m_Sprite[ i ].transform.name = COMMON_RES_PATH[ i ];
		}

		// Index 3 is card_get_anime_1, the only COMMON sprite moved to the Top layer.
		MenuSceneBase.SetLayer(m_Sprite[3].gameObject, LayerMask.NameToLayer("Top"), true);        
	
		// NORMALリソース
		for( int i = 0; i < NORMAL_RES_PATH.Count; i++ )
		{
			// The offset 6 equals the COMMON count. If any list length changes, this offset, the
			// later 41 and 57, and SPRITE_Z must all change with it.
			m_Sprite[ i + 6 ] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Sprite[ i + 6 ].ChangeAnime( NORMAL_RES_PATH[i], 0 );
			m_Sprite[ i + 6 ].transform.name = NORMAL_RES_PATH[ i ];
		}
		
		// Each yield hands control back for a frame, so creation is split: COMMON and NORMAL in
		// the first frame, RARE in the next, ANIM in the one after, and setup last.
		yield return null;
		
		// RAREリソース
		for( int i = 0; i < RARE_RES_PATH.Count; i++ )
		{
			// 41 is 6 plus the 35 NORMAL paths.
			m_Sprite[ i + 41 ] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Sprite[ i + 41 ].ChangeAnime( RARE_RES_PATH[i], 0 );
			m_Sprite[ i + 41 ].transform.name = RARE_RES_PATH[ i ];
		}
		
		yield return null;

		// ANIMリソース
		for( int i = 0 ; i < ANIM_RES_PATH.Count ; i++ )
		{
			// 57 is 41 plus the 16 RARE paths.
			m_Sprite[ i + 57 ] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
			m_Sprite[ i + 57 ].ChangeAnime( ANIM_RES_PATH[i], 0 );
			m_Sprite[ i + 57 ].transform.name = ANIM_RES_PATH[ i ];
		}
		
		yield return null;
		
		// 一時対応 カードが常に画面前面に表示だめ。
		var topLayer = LayerMask.NameToLayer("Top");
		// 58, 61 and 64 are card_get1, card_get2 and card_get3 over animations, put on the Top
		// layer.
		m_Sprite[58].SetLayer(topLayer);
		m_Sprite[61].SetLayer(topLayer);
		m_Sprite[64].SetLayer(topLayer);
		
		// いろいろ通しで設定
		for(int i = 0; i < SPRITE_NUM; i++ )
		{
			// 配置
			if( m_Sprite[ i ]!=null )
			{
				// Every sprite is parented under root with x and y at zero, so only its SPRITE_Z
				// depth differs after loading.
				m_Sprite[ i ].transform.parent = root.transform;
				m_Sprite[ i ].transform.localPosition = new Vector3(0.0f, 0.0f, SPRITE_Z[i]);

				// Each sprite is then stopped at frame 0 and fully hidden, renderer and GameObject
				// alike, so nothing plays or shows until enabled.
				m_Sprite[ i ].SetPlayAtStart(false);
				m_Sprite[ i ].Stop(0);

				m_Sprite[ i ].gameObject.SetActive(false);
				m_Sprite[ i ].SetRenderEnable(false);
			}
		}
		
		// Index 0 is bg_black_anime_1 and index 4 is black_anime_1; these are the only sprites
		// visible when loading ends.
		SetEnableSprite(0, true); // BG
		SetEnableSprite(4, true); // BLACK
		
		// Raised last, so a true IsLoaded means every index from 0 to 65 is filled.
		m_IsLoaded = true;
		yield break;
	}

	// ロードが終わったか
	public bool IsLoaded()
	{
		return m_IsLoaded;
	}

	// 指定したMenuSpriteを取得
	public MenuSprite GetSprite(int index)
	{
		// An index outside 0–65, including the -1 from GetRarityIndex, returns null without
		// logging. An in-range entry that is still null is logged and returned.
		if (index >= 0 && index < SPRITE_NUM)
		{
			if (m_Sprite[index] == null)
			{
				Debug.Log("m_Sprite[" + index + "] is null");
			}
			return m_Sprite[index];
		}
		else
		{
			return null;
		}
	}

	// 指定したMenuSpriteのアクティブ状態を設定
	public void SetEnableSprite(int index, bool enable)
	{
		// The index is range-checked but the entry is used directly, so this needs IsLoaded to be
		// true.
		if (index >= 0 && index < SPRITE_NUM)
		{
			// SpriteとGameObjectのActive状態を連動させる
			m_Sprite[index].SetRenderEnable(enable);
			m_Sprite[index].gameObject.SetActive(enable);
		}
	}

	// 指定したMenuSpriteのアクティブ状態を取得
	public bool IsEnableSprite( int index )
	{
		if (index >= 0 && index < SPRITE_NUM)
		{
			// activeInHierarchy is false while root or any parent is inactive, even if the
			// sprite's own flag is set.
			return m_Sprite[index].gameObject.activeInHierarchy;
		}
		return false;
	}


	//////////////////////////////////
	// MenuSpriteのインデックス取得 //
	//////////////////////////////////

	// tyope 	 ： 何のMenuSpriteのインデックスを取得したいか
	// rarity	 ： レアリティ
	// rand 	 ： 演出のパターン
	public int GetRarityIndex(RARITY_SPRITE type, int rarity, int rand)
	{
		switch(type)
		{
		// BACK picks 7 (back_anime_1) or 8 (back_anime_2) by rarity-specific bands. For example,
		// rarity 3 with rand 45 is below 60 and gives 7, while rand 60 gives 8. A negative rand
		// fails the first test and gets the last branch. Rarities without a case get 7.
		case RARITY_SPRITE.BACK:
		{
			switch(rarity)
			{
			case 3:	// PX
			{
				if(rand >= 0 && rand < 60)
					return 7;
				else
					return 8;
			}
			case 4:	// DX
			{
				if(rand >= 0 && rand < 20)
					return 7;
				else
					return 8;
			}
			case 5:	// Illust
			{
				if(rand >= 0 && rand < 3)
					return 7;
				else
					return 8;
			}
			// Only rarity 6 has a third band, where rand 95 and up selects 42 (back_rare_anime_1).
			// The same 95–99 band picks RARE sprites for the number, enter and gauge roles, so
			// passing one rand to every call keeps these parts in one set.
			case 6:	// Illust
			{
				if(rand >= 0 && rand < 1)
					return 7;
				else if(rand >= 1 && rand < 95)
					return 8;
				else
					return 42;
			}
			}

			return 7;
		}
		break;
		
		// Returns the first or last index of a nine-button run: 9–17 (bottan_1..9), 18–26
		// (bottan2_1..9) or 44–52 (bottan_rare_1..9). For example, rarity 4 with rand 70 is not
		// below 62, so it gives 18 for NUMBER_START and 26 for NUMBER_END. Rarity 3 and unlisted
		// rarities get 9 and 17.
		case RARITY_SPRITE.NUMBER_START:
		case RARITY_SPRITE.NUMBER_END:
		{
			switch(rarity)
			{
			case 4:	// DX
			{
				if(rand >= 0 && rand < 62)
					return (type == RARITY_SPRITE.NUMBER_START ? 9 : 17);
				else
					return (type == RARITY_SPRITE.NUMBER_START ? 18 : 26);
			}
			case 5:	// Illust
			{
				if(rand >= 0 && rand < 13)
					return (type == RARITY_SPRITE.NUMBER_START ? 9 : 17);
				else
					return (type == RARITY_SPRITE.NUMBER_START ? 18 : 26);
			}
			case 6:	// Illust
			{
				if(rand >= 0 && rand < 7)
					return (type == RARITY_SPRITE.NUMBER_START ? 9 : 17);
				else if(rand >= 95 && rand < 100)
					return (type == RARITY_SPRITE.NUMBER_START ? 44 : 52);
				else
					return (type == RARITY_SPRITE.NUMBER_START ? 18 : 26);
			}
			}
			
			return (type == RARITY_SPRITE.NUMBER_START ? 9 : 17);
		}
		break;
		
		// 27, 28 and 29 are the three Enter animations and 53 is the rare one. For example, rarity
		// 5 with rand 10 is not below 5 but is below 13, so it returns 28.
		case RARITY_SPRITE.ENTER:
		{
			switch(rarity)
			{
			case 3:	// PX
			{
				if(rand >= 0 && rand < 75)
					return 27;
				else
					return 28;
			}
			case 4:	// DX
			{
				if(rand >= 0 && rand < 30)
					return 27;
				else if(rand >= 30 && rand < 62)
					return 28;
				else
					return 29;
			}
			case 5:	// Illust
			{
				if(rand >= 0 && rand < 5)
					return 27;
				else if(rand >= 5 && rand < 13)
					return 28;
				else
					return 29;
			}
			case 6:	// Illust
			{
				if(rand >= 0 && rand < 2)
					return 27;
				else if(rand >= 2 && rand < 7)
					return 28;
				else if(rand >= 7 && rand < 95)
					return 29;
				else
					return 53;
			}
			}

			return 27;
		}
		break;
		
		// Always 30 (gage_anime_1), except rarity 6 with rand 95–99, which gives 54
		// (gage_rare_anime_1). Rarity 6 outside that band breaks out to 30.
		case RARITY_SPRITE.GAUGE:
		{
			switch(rarity)
			{
				case 6:	// Illust
				{
					if (rand >= 95 && rand < 100)
						return 54;
				}
				break;
			}
			return 30;
		}
		break;

		// 32, 33 and 34 are load_anime_1 to load3. Rarity 6 switches to 34 from 85 rather than 95,
		// so rarity 6 with rand 90 gives 34 here while BACK gives 8.
		case RARITY_SPRITE.LOAD:
		{
			switch(rarity)
			{
			case 3:	// PX
			{
				return 32;
			}
			case 4:	// DX
			{
				if(rand >= 0 && rand < 62)
					return 32;
				else
					return 33;
			}
			case 5:	// Illust
			{
				if(rand >= 0 && rand < 13)
					return 32;
				else if(rand >= 13 && rand < 95)
					return 33;
				else
					return 34;
			}
			case 6:	// Illust
			{
				if(rand >= 0 && rand < 7)
					return 32;
				else if(rand >= 7 && rand < 85)
					return 33;
				else
					return 34;
			}
			}
			
			return 32;
		}
		break;
		
		// Rarities 2–4 and any unlisted rarity use ANIM set 1 (57–59), rarity 5 uses set 2 (60–62)
		// and rarity 6 uses set 3 (63–65); the OVER and UNDER cases below follow the same split.
		case RARITY_SPRITE.NULL_ANIM:
		{
			switch(rarity)
			{
			case 2: // CX
			case 3:	// PX
			case 4:	// DX
				return 57;
				
			case 5:	// Illust
				return 60;
				
			case 6:	// Illust
				return 63;
			}
			
			return 57;
		}
		break;

		case RARITY_SPRITE.OVER_ANIM:
		{
			switch(rarity)
			{
			case 2: // CX
			case 3:	// PX
			case 4:	// DX
				return 58;
				
			case 5:	// Illust
				return 61;
				
			case 6:	// Illust
				return 64;
			}
			
			return 58;
		}
		break;

		case RARITY_SPRITE.UNDER_ANIM:
		{
			switch(rarity)
			{
			case 2: // CX
			case 3:	// PX
			case 4:	// DX
				return 59;
				
			case 5:	// Illust
				return 62;
			
			case 6:	// Illust
				return 65;
			}
			
			return 59;
		}
		break;
		}
		
		// Reached only for a type no case handles; GetSprite turns this -1 into null.
		return -1;
	}

	// 指定したMenuSpriteを取得
	//   type	: 何のMenuSpriteのインデックスを取得したいか
	//   rarity	: レアリティ
	//   rand	: 演出のパターン
	public MenuSprite GetRaritySprite(RARITY_SPRITE type, int rarity, int rand)
	{
		var index = GetRarityIndex(type, rarity, rand);
		return GetSprite(index);
	}

	// 指定したMenuSpriteのアクティブ状態を取得
	//   type	: 何のMenuSpriteのインデックスを取得したいか
	//   rarity	: レアリティ
	//   rand	: 演出のパターン
	public bool IsEnableRaritySprite(RARITY_SPRITE type, int rarity, int rand)
	{
		var sprite = GetRaritySprite(type, rarity, rand);
		// A null sprite, from a rejected index or an entry not yet loaded, reads as not shown.
		if (sprite != null)
		{
			return sprite.gameObject.activeInHierarchy;
		}
		return false;
	}

	// 指定したMenuSpriteのアクティブ状態を設定
	//   type	: 何のMenuSpriteのインデックスを取得したいか
	//   rarity	: レアリティ
	//   rand	: 演出のパターン
	//   enable	: 表示状態
	public void SetEnableRaritySprite(RARITY_SPRITE type, int rarity, int rand, bool enable)
	{
		var sprite = GetRaritySprite(type, rarity, rand);
		// A rejected index or a not-yet-loaded entry leaves everything unchanged here, since
		// GetSprite returns null for both.
		if (sprite != null)
		{
			// SpriteとGameObjectのActive状態を連動させる
			sprite.SetRenderEnable(enable);
			sprite.gameObject.SetActive(enable);
		}
	}
}
}
