/*
 * Builds and runs the options screen: a scrolling column of rows that are either ON/OFF switches
 * or tappable banners, all parented under one background sprite. Init reads the saved option data,
 * lays out the rows and presets each switch from it. A tap on a switch changes its select state,
 * and StatusChange then calls back into SetOptionParam, which mutes or unmutes sound, updates the
 * stored option data and saves it when a value differs. Banner taps only mark a row DECIDE; Update
 * reads that flag in the WAIT phase, then changes state or clears the cache and shows a dialog.
 * StateOut writes all switches once more, slides the list out and lets the OUT phase finish the
 * state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//=============================================================================
/**
 *	MenuState scaffold.
 */
//=============================================================================
public class MenuStateOption : MenuStateBase
{
	/// <summary>
	/// Update switches on these values; touch handlers on every row act only while the phase is
	/// WAIT, and END is set once the OUT phase has run for StateChangeSec.
	/// </summary>
	private enum PHASE
	{
		IN,
		OUT,
		WAIT,
		DIALOG,
		END = 99,
	};

	private enum SUB_PHASE
	{
		TOUCH_START,
		TOUCH_MOVE,
		TOUCH_END,
	}

	/// <summary>
	/// These values are also indices into m_OptionMenuList, so InitSprite must add the rows in
	/// exactly this order; NONE tells SetOptionParam to process every switch.
	/// </summary>
	private enum TYPE
	{
		ACCOUNT				= 0,
		BGM					,
		SE					,
		VOICE				,
		STOPPER				,
		ENERGY_PUSH			,
		PARENTAL			,
		NAME_CHANGE			,
		CACHE_CLEAR			,
		NONE				,
	};

	/// <summary>
	/// Shared state for one row: select is written by the row's own touch handlers and read, and
	/// for banners reset, by the owning state's Update and SetOptionParam. SetParent must run
	/// before any touch arrives, because every handler calls m_Parent.GetPhase().
	/// </summary>
	private class OptionMenuBase
	{
		public enum SELECT
		{
			NONE,
			ON,
			OFF,
			DECIDE
		}
		public SELECT select;
		protected MenuText[] m_TextArray;
		protected MenuStateOption m_Parent;
		public OptionMenuBase() {}
		public virtual void Update( float scroll_y ) {}
		public void SetParent(MenuStateOption parent)
		{
			m_Parent = parent;
		}
		/// <summary>
		/// Does nothing here, so calling it on a banner row leaves select unchanged; only switch
		/// rows override it.
		/// </summary>
		public virtual void SetSwitch(bool flag) {}
		public SELECT GetSelect()
		{
			return select;
		}
	}

	/// <summary>
	/// Row with an ON button and an OFF button under a frame sprite; each subclass supplies
	/// StatusChange, which runs only after a completed tap has flipped select.
	/// </summary>
	private abstract class OptionMenuSwitch : OptionMenuBase
	{
		public enum SPRITE
		{
			BASE,
			ON,
			OFF,
			TEXT_BOX,
			NUM,
		};

		/// <summary>
		/// Entries are indexed by the SPRITE values, so their order must match that enum.
		/// </summary>
		readonly System.Collections.ObjectModel.ReadOnlyCollection<string> RES_PATH = Array.AsReadOnly(new string[] {
			"ssa/Menu/Option/assets/bace_waku_anime_1_ssa"	,	// BASE
			"ssa/Menu/Option/assets/button_on_ssa"			,	// ON
			"ssa/Menu/Option/assets/button_off_ssa"			,	// OFF
			"ssa/Menu/Other/assets/txt_box_S_ssa"			,	// TEXT_BOX
		});

		protected MenuSprite[] m_SpriteArray = new MenuSprite[(int)SPRITE.NUM];

		protected abstract void StatusChange();

		protected OptionMenuSwitch() {}

		/// <summary>
		/// TEXT_BOX is the last entry before NUM, so the break only skips the text box when
		/// text_box is false, leaving that array slot null.
		/// </summary>
		protected void Create( GameObject root, float scroll_y, float col_ofs, bool text_box = false )
		{
			for( int i = 0; i < (int)SPRITE.NUM; ++ i )
			{
				if( !text_box && i == (int)SPRITE.TEXT_BOX )
				{
					break;
				}
				m_SpriteArray[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_SpriteArray[ i ].SetPlayAtStart( false );
				m_SpriteArray[ i ].ChangeAnime(RES_PATH[i], 0);

				// BASE is index 0 and is created first, so every later sprite can be parented to
				// it; moving BASE then moves the whole row.
				m_SpriteArray[ i ].transform.parent = i == (int)SPRITE.BASE ? root.transform : m_SpriteArray[ (int)SPRITE.BASE ].transform;
			}
			m_SpriteArray[(int)SPRITE.BASE].transform.localPosition = new Vector3( 0, 0, 0 );
			// ON sits 76 units left and OFF 76 right of the frame centre, both 40 down, each with
			// a 130 by 60 touch rectangle.
			m_SpriteArray[(int)SPRITE.ON].transform.localPosition = new Vector3( -76, -40, -1 );
			// The collision name includes the row's full type name, so every row's two buttons get
			// names distinct from other rows.
			m_SpriteArray[(int)SPRITE.ON].CreateCollisionRect( "SelectDecide" + this.GetType().FullName, new Rect( 0, 0, 130, 60 ) );
			m_SpriteArray[(int)SPRITE.ON].m_TouchBeganProc		= new MenuSpriteBase.TouchBeganProc( DecideTouchBeganProc );
			m_SpriteArray[(int)SPRITE.ON].m_TouchEndedProc		= new MenuSpriteBase.TouchEndedProc( DecideTouchEndedProc );
			m_SpriteArray[(int)SPRITE.OFF].transform.localPosition = new Vector3( 76, -40, -1 );
			m_SpriteArray[(int)SPRITE.OFF].CreateCollisionRect( "SelectCancel" + this.GetType().FullName, new Rect( 0, 0, 130, 60 ) );
			m_SpriteArray[(int)SPRITE.OFF].m_TouchBeganProc		= new MenuSpriteBase.TouchBeganProc( CancelTouchBeganProc );
			m_SpriteArray[(int)SPRITE.OFF].m_TouchEndedProc		= new MenuSpriteBase.TouchEndedProc( CancelTouchEndedProc );

			if( text_box )
			{
				// The text box is placed 155 below the frame centre, under the buttons.
				m_SpriteArray[(int)SPRITE.TEXT_BOX].transform.localPosition = new Vector3( 0, -155, 0 );
			}
		}

		/// <summary>
		/// Called last in each constructor, after the texts exist, so the layer change on BASE runs
		/// once the row's children are in place.
		/// </summary>
		protected void SetBasePos(Vector3 pos)
		{
			m_SpriteArray[(int)SPRITE.BASE].transform.localPosition = pos;
			MenuSceneBase.SetLayer(m_SpriteArray[(int)SPRITE.BASE].gameObject, MenuSceneBase.GetLayerScrollMenu(), true);
		}

		/// <summary>
		/// Used to show the saved state at startup: it plays frames 0 to 9 on the chosen button and
		/// 20 to 29 on the other and sets select, but does not call StatusChange, so nothing is
		/// saved or played.
		/// </summary>
		public override void SetSwitch(bool flag)
		{
			if( flag )
			{
				if( m_SpriteArray[(int)SPRITE.ON] != null )
				{
					m_SpriteArray[(int)SPRITE.ON].Play( 0, 9, false );
				}
				if( m_SpriteArray[(int)SPRITE.OFF] != null )
				{
					m_SpriteArray[(int)SPRITE.OFF].Play( 20, 29, false );
				}
				this.select = SELECT.ON;
			}
			else
			{
				if( m_SpriteArray[(int)SPRITE.ON] != null )
				{
					m_SpriteArray[(int)SPRITE.ON].Play( 20, 29, false );
				}
				if( m_SpriteArray[(int)SPRITE.OFF] != null )
				{
					m_SpriteArray[(int)SPRITE.OFF].Play( 0, 9, false );
				}
				this.select = SELECT.OFF;
			}
		}

		/// <summary>
		/// Pressing ON does anything only when ON is not already selected; it plays frames 10 to 13
		/// and moves ON to the front depth.
		/// </summary>
		private void DecideTouchBeganProc( MenuSpriteBase sprite )
		{
			if( m_Parent.GetPhase() == (int)PHASE.WAIT )
			{
				if( this.select == SELECT.NONE || this.select == SELECT.OFF  ) 
				{
					m_SpriteArray[(int)SPRITE.ON].Play( 10, 13, false );
					SetPriorityOnOff( true );
				}
			}
		}
		/// <summary>
		/// A release with state Ended commits ON; any other end state plays frames 20 to 29 on ON,
		/// returning it to the look the unselected button has in SetSwitch.
		/// </summary>
		private void DecideTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			if( m_Parent.GetPhase() == (int)PHASE.WAIT )
			{
				if( this.select == SELECT.NONE || this.select == SELECT.OFF )
				{
					if( state == TouchScreen.TouchState.Ended )
					{
						m_SpriteArray[(int)SPRITE.ON].Play( -1, 19, false );
						m_SpriteArray[(int)SPRITE.OFF].Play( 20, 29, false );
						this.select = SELECT.ON;
						// Compares the nested type's runtime name, which uses a plus sign between
						// outer and inner class, so renaming either class breaks this check.
						// Unmuting first lets the decide sound below be heard when sound effects
						// are being turned back on.
						if(this.GetType().FullName == "MenuStateOption+OptionMenuSE")
						{
							SoundPlayer.MuteSE(false);
						}
						SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
						// Runs after select is set to ON, so SetOptionParam reads the new state.
						StatusChange();
					}
					else
					{
						m_SpriteArray[(int)SPRITE.ON].Play( 20, 29, false );
					}
				}
			}
		}

		/// <summary>
		/// Mirror of the ON press: pressing OFF does anything only when OFF is not already
		/// selected.
		/// </summary>
		private void CancelTouchBeganProc( MenuSpriteBase sprite )
		{
			if( m_Parent.GetPhase() == (int)PHASE.WAIT )
			{
				if( this.select == SELECT.NONE || this.select == SELECT.ON  ) 
				{
					m_SpriteArray[(int)SPRITE.OFF].Play( 10, 13, false );
					SetPriorityOnOff( false );
				}
			}
		}
		private void CancelTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			if( m_Parent.GetPhase() == (int)PHASE.WAIT )
			{
				if( this.select == SELECT.NONE || this.select == SELECT.ON )
				{
					if( state == TouchScreen.TouchState.Ended )
					{
						m_SpriteArray[(int)SPRITE.ON].Play( 20, 29, false );
						m_SpriteArray[(int)SPRITE.OFF].Play( -1, 19, false );
						this.select = SELECT.OFF;
						// For the sound-effect row the decide sound is skipped, since StatusChange
						// is about to mute sound effects.
						if(this.GetType().FullName != "MenuStateOption+OptionMenuSE")
						{
							Debug.Log(this.GetType().FullName);
							SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
						}
						StatusChange();
					}
					else
					{
						m_SpriteArray[(int)SPRITE.OFF].Play( 20, 29, false );
					}
				}
			}
		}

		/// <summary>
		/// The pressed button gets z of -2 and the other -1, so the two swap their depth order each
		/// time one is pressed.
		/// </summary>
		private void SetPriorityOnOff(bool view_on)
		{
			if( view_on)
			{
				Vector3 pos = m_SpriteArray[(int)SPRITE.ON].transform.localPosition;
				pos.z = -2;
				m_SpriteArray[(int)SPRITE.ON].transform.localPosition = pos;
				pos = m_SpriteArray[(int)SPRITE.OFF].transform.localPosition;
				pos.z = -1;
				m_SpriteArray[(int)SPRITE.OFF].transform.localPosition = pos;
			}
			else
			{
				Vector3 pos = m_SpriteArray[(int)SPRITE.ON].transform.localPosition;
				pos.z = -1;
				m_SpriteArray[(int)SPRITE.ON].transform.localPosition = pos;
				pos = m_SpriteArray[(int)SPRITE.OFF].transform.localPosition;
				pos.z = -2;
				m_SpriteArray[(int)SPRITE.OFF].transform.localPosition = pos;
			}
		}
	}

	/// <summary>
	/// Single tappable banner row; a completed tap sets select to DECIDE, which the owning state's
	/// Update acts on and resets.
	/// </summary>
	private class OptionMenuBanner : OptionMenuBase
	{
		public enum SPRITE
		{
			BANNER,
			TEXT_BOX,
			NUM,
		};

		readonly System.Collections.ObjectModel.ReadOnlyCollection<string> RES_PATH = Array.AsReadOnly(new string[] {
			"ssa/Menu/Other/assets/banner_normal_ssa"		,	// BANNER
			"ssa/Menu/Other/assets/txt_box_S_ssa"			,	// TEXT_BOX
		});

		protected MenuSprite[] m_SpriteArray = new MenuSprite[(int)SPRITE.NUM];

		private float m_ColOffset;

		public OptionMenuBanner() {}

		/// <summary>
		/// Same build pattern as the switch row, with the banner as the parent of the optional text
		/// box; text_box defaults to true here.
		/// </summary>
		protected void Create( GameObject root, float scroll_y, float col_ofs, bool text_box = true )
		{
			for( int i = 0; i < (int)SPRITE.NUM; ++ i )
			{
				if( !text_box && i == (int)SPRITE.TEXT_BOX )
				{
					break;
				}
				m_SpriteArray[i] = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
				m_SpriteArray[ i ].SetPlayAtStart( false );
				m_SpriteArray[ i ].ChangeAnime(RES_PATH[i], 0);

				m_SpriteArray[ i ].transform.parent = i == (int)SPRITE.BANNER ? root.transform : m_SpriteArray[ (int)SPRITE.BANNER ].transform;
			}
			m_SpriteArray[(int)SPRITE.BANNER].transform.localPosition = new Vector3( 0, 0, 0 );

			// Collision covers the banner sprite as a whole rather than a fixed rectangle.
			m_SpriteArray[(int)SPRITE.BANNER].CreateCollision( "SelectCancel" + this.GetType().FullName );
			m_SpriteArray[(int)SPRITE.BANNER].m_TouchBeganProc		= new MenuSpriteBase.TouchBeganProc( ItemTouchBeganProc );
			m_SpriteArray[(int)SPRITE.BANNER].m_TouchEndedProc		= new MenuSpriteBase.TouchEndedProc( BannerTouchEndedProc );
			
			m_ColOffset = col_ofs;

			if( text_box )
			{
				// The text box sits 125 below the banner centre.
				m_SpriteArray[(int)SPRITE.TEXT_BOX].transform.localPosition = new Vector3( 0, -125, 0 );
			}
		}

		protected void SetBasePos(Vector3 pos)
		{
			m_SpriteArray[(int)SPRITE.BANNER].transform.localPosition = pos;
			MenuSceneBase.SetLayer(m_SpriteArray[(int)SPRITE.BANNER].gameObject, MenuSceneBase.GetLayerScrollMenu(), true);
		}

		/// <summary>
		/// Plays frames 10 to 13 on the touched banner, only during WAIT.
		/// </summary>
		private void ItemTouchBeganProc( MenuSpriteBase sprite )
		{
			if( m_Parent.GetPhase() == (int)PHASE.WAIT )
			{
				MenuSprite menu_sprite = (MenuSprite)sprite;
				menu_sprite.Play(10, 13, false);
			}
		}

		/// <summary>
		/// Frames 13 to 19 play on any release in WAIT, but only an Ended release marks the row
		/// DECIDE; a cancelled touch leaves select unchanged.
		/// </summary>
		private void BannerTouchEndedProc( MenuSpriteBase sprite, TouchScreen.TouchState state )
		{
			if( m_Parent.GetPhase() == (int)PHASE.WAIT )
			{
				MenuSprite menu_sprite = (MenuSprite)sprite;
				menu_sprite.Play(13, 19, false);
				if( state == TouchScreen.TouchState.Ended )
				{
					this.select = SELECT.DECIDE;
				}
			}
		}
	}

	/// <summary>
	/// Banner row that leads to another screen; its title and message come from the string table.
	/// </summary>
	private class OptionMenuAccount : OptionMenuBanner
	{
		private enum TEXT
		{
			TITLE,
			MESSAGE,
			NUM,
		};

		public OptionMenuAccount(GameObject root,Vector3 pos, float scroll_y)
		{
			Create( root, scroll_y, 0, true );
			// テキスト生成
			m_TextArray = new MenuText[(int)TEXT.NUM];
			for( int i = 0; i < (int)TEXT.NUM; ++ i )
			{
				if( i == (int)TEXT.TITLE )
				{
					// The title is parented to a transform made from the banner animation's part
					// with index TEXT_BOX (1), so it follows that part; the message is parented to
					// the banner itself.
					m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].GetSsSprite().GetPart((int)SPRITE.TEXT_BOX).CreateTransform().gameObject).GetComponent<MenuText>();
				}
				else
				{
					m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].gameObject).GetComponent<MenuText>();
				}
				m_TextArray[i].SetAnchor(TextAnchor.UpperCenter);
				m_TextArray[i].SetAlignment(TextAlignment.Center);
			}

			m_TextArray[(int)TEXT.TITLE].ChangeFont("font/Custom/font_typeD");
			m_TextArray[(int)TEXT.TITLE].transform.localPosition = new Vector3(
				0, 2, -1 );
			m_TextArray[(int)TEXT.TITLE].SetText( StringTable.Instance.GetText( "menu_option_account_title" ) );
			// The message sits 70 below the banner centre, left-aligned, at character size 10.
			m_TextArray[(int)TEXT.MESSAGE].transform.localPosition = new Vector3(
				5, -70, -1 );
			m_TextArray[(int)TEXT.MESSAGE].SetAlignment(TextAlignment.Left);
			m_TextArray[(int)TEXT.MESSAGE].SetText( StringTable.Instance.GetText( "menu_option_account_message" ) );
			m_TextArray[(int)TEXT.MESSAGE].SetCharacterSize( 10 );
			SetBasePos(pos);

		}
	}

	/// <summary>
	/// Background music switch; its StatusChange adds a log entry and then writes only the BGM
	/// option.
	/// </summary>
	private class OptionMenuBGM : OptionMenuSwitch
	{
		private enum TEXT
		{
			TITLE,
			NUM,
		};

		public OptionMenuBGM(GameObject root,Vector3 pos, float scroll_y)
		{
			Create( root, scroll_y, 0 );
			// テキスト生成
			m_TextArray = new MenuText[(int)TEXT.NUM];
			for( int i = 0; i < (int)TEXT.NUM; ++ i )
			{
				m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].gameObject).GetComponent<MenuText>();
				m_TextArray[i].SetAnchor(TextAnchor.UpperCenter);
				m_TextArray[i].SetAlignment(TextAlignment.Center);
			}
			m_TextArray[(int)TEXT.TITLE].ChangeFont("font/Custom/font_typeD");
			m_TextArray[(int)TEXT.TITLE].transform.localPosition = new Vector3(
				0, 28, -1 );
			m_TextArray[(int)TEXT.TITLE].SetText( StringTable.Instance.GetText( "menu_option_bgm_title" ) );
			SetBasePos(pos);
		}

		protected override void StatusChange()
		{
			LogManager.AddLog( LogFormat.ResultsPointId("141","") );
			m_Parent.SetOptionParam(TYPE.BGM);
		}
	}

	/// <summary>
	/// Sound-effect switch; the base class compares against this class's full name to handle muting
	/// around the decide sound.
	/// </summary>
	private class OptionMenuSE : OptionMenuSwitch
	{
		private enum TEXT
		{
			TITLE,
			NUM,
		};

		public OptionMenuSE(GameObject root,Vector3 pos, float scroll_y)
		{
			Create( root, scroll_y, 15 );
			// テキスト生成
			m_TextArray = new MenuText[(int)TEXT.NUM];
			for( int i = 0; i < (int)TEXT.NUM; ++ i )
			{
				m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].gameObject).GetComponent<MenuText>();
				m_TextArray[i].SetAnchor(TextAnchor.UpperCenter);
				m_TextArray[i].SetAlignment(TextAlignment.Center);
			}

			m_TextArray[(int)TEXT.TITLE].ChangeFont("font/Custom/font_typeD");
			m_TextArray[(int)TEXT.TITLE].transform.localPosition = new Vector3(
				0, 28, -1 );
			m_TextArray[(int)TEXT.TITLE].SetText( StringTable.Instance.GetText( "menu_option_se_title" ) );
			SetBasePos(pos);
		}

		protected override void StatusChange()
		{
			LogManager.AddLog( LogFormat.ResultsPointId("142","") );
			m_Parent.SetOptionParam(TYPE.SE);
		}
	}

	/// <summary>
	/// Voice switch; StatusChange writes only the voice option.
	/// </summary>
	private class OptionMenuVoice : OptionMenuSwitch
	{
		private enum TEXT
		{
			TITLE,
			NUM,
		};

		public OptionMenuVoice(GameObject root,Vector3 pos, float scroll_y)
		{
			Create( root, scroll_y, 32 );
			// テキスト生成
			m_TextArray = new MenuText[(int)TEXT.NUM];
			for( int i = 0; i < (int)TEXT.NUM; ++ i )
			{
				m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].gameObject).GetComponent<MenuText>();
				m_TextArray[i].SetAnchor(TextAnchor.UpperCenter);
				m_TextArray[i].SetAlignment(TextAlignment.Center);
			}

			m_TextArray[(int)TEXT.TITLE].ChangeFont("font/Custom/font_typeD");
			m_TextArray[(int)TEXT.TITLE].transform.localPosition = new Vector3(
				0, 28, -1 );
			m_TextArray[(int)TEXT.TITLE].SetText( StringTable.Instance.GetText( "menu_option_voice_title" ) );
			SetBasePos(pos);
		}

		protected override void StatusChange()
		{
			LogManager.AddLog( LogFormat.ResultsPointId("143","") );
			m_Parent.SetOptionParam(TYPE.VOICE);
		}
	}

	/// <summary>
	/// Switch with a text box and an explanatory message placed 100 below the row centre, with a
	/// smaller title of size 9.
	/// </summary>
	private class OptionMenuStopper : OptionMenuSwitch
	{
		private enum TEXT
		{
			TITLE,
			MESSAGE,
			NUM,
		};

		public OptionMenuStopper(GameObject root,Vector3 pos, float scroll_y)
		{
			Create( root, scroll_y, 47, true );
			// テキスト生成
			m_TextArray = new MenuText[(int)TEXT.NUM];
			for( int i = 0; i < (int)TEXT.NUM; ++ i )
			{
				m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].gameObject).GetComponent<MenuText>();
				m_TextArray[i].SetAnchor(TextAnchor.UpperCenter);
				m_TextArray[i].SetAlignment(TextAlignment.Center);
			}

			m_TextArray[(int)TEXT.TITLE].ChangeFont("font/Custom/font_typeD");
			m_TextArray[(int)TEXT.TITLE].transform.localPosition = new Vector3(
				0, 28, -1 );
			m_TextArray[(int)TEXT.TITLE].SetText( StringTable.Instance.GetText( "menu_option_stopper_title" ) );
			m_TextArray[(int)TEXT.TITLE].SetCharacterSize(9);
			m_TextArray[(int)TEXT.MESSAGE].SetText( StringTable.Instance.GetText( "menu_option_stopper_message" ) );
			m_TextArray[(int)TEXT.MESSAGE].transform.localPosition = new Vector3(
				5, -100, -1 );
			m_TextArray[(int)TEXT.MESSAGE].SetAlignment(TextAlignment.Left);
			m_TextArray[(int)TEXT.MESSAGE].SetCharacterSize( 10 );
			SetBasePos(pos);
		}

		protected override void StatusChange()
		{
			LogManager.AddLog( LogFormat.ResultsPointId("144","") );
			m_Parent.SetOptionParam(TYPE.STOPPER);
		}
	}

	/// <summary>
	/// Switch whose title size depends on the localized text length.
	/// </summary>
	private class OptionMenuEnergyPush : OptionMenuSwitch
	{
		private enum TEXT
		{
			TITLE,
			MESSAGE,
			NUM,
		};

		public OptionMenuEnergyPush(GameObject root,Vector3 pos, float scroll_y)
		{
			Create( root, scroll_y, 47, true );
			// テキスト生成
			m_TextArray = new MenuText[(int)TEXT.NUM];
			for( int i = 0; i < (int)TEXT.NUM; ++ i )
			{
				m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].gameObject).GetComponent<MenuText>();
				m_TextArray[i].SetAnchor(TextAnchor.UpperCenter);
				m_TextArray[i].SetAlignment(TextAlignment.Center);
			}

			string text = StringTable.Instance.GetText("menu_option_pushenergy_title");
			m_TextArray[(int)TEXT.TITLE].ChangeFont("font/Custom/font_typeD");
			m_TextArray[(int)TEXT.TITLE].transform.localPosition = new Vector3(
				0, 28, -1 );
			m_TextArray[(int)TEXT.TITLE].SetText(text);
			// A title longer than 9 characters drops to size 8; for example a 12-character title
			// gets 8 and a 9-character one keeps 9.
			if (text.Length > 9)
			{
				m_TextArray[(int)TEXT.TITLE].SetCharacterSize(8);
			}
			else
			{
				m_TextArray[(int)TEXT.TITLE].SetCharacterSize(9);
			}
			m_TextArray[(int)TEXT.MESSAGE].SetText(StringTable.Instance.GetText("menu_option_pushenergy_message"));
			m_TextArray[(int)TEXT.MESSAGE].transform.localPosition = new Vector3(
				5, -100, -1 );
			m_TextArray[(int)TEXT.MESSAGE].SetAlignment(TextAlignment.Left);
			m_TextArray[(int)TEXT.MESSAGE].SetCharacterSize( 10 );
			SetBasePos(pos);
		}

		/// <summary>
		/// Unlike the other switches, this one adds no log entry before writing its option.
		/// </summary>
		protected override void StatusChange()
		{
			m_Parent.SetOptionParam(TYPE.ENERGY_PUSH);
		}
	}

	/// <summary>
	/// Banner row that leads to the parental setting screen; its message uses character size 9.
	/// </summary>
	private class OptionMenuParental : OptionMenuBanner
	{
		private enum TEXT
		{
			TITLE,
			MESSAGE,
			NUM,
		};

		public OptionMenuParental(GameObject root,Vector3 pos, float scroll_y)
		{
			Create( root, scroll_y, 141, true );
			// テキスト生成
			m_TextArray = new MenuText[(int)TEXT.NUM];
			for( int i = 0; i < (int)TEXT.NUM; ++ i )
			{
				if( i == (int)TEXT.TITLE )
				{
					m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].GetSsSprite().GetPart((int)SPRITE.TEXT_BOX).CreateTransform().gameObject).GetComponent<MenuText>();
				}
				else
				{
					m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].gameObject).GetComponent<MenuText>();
				}
				m_TextArray[i].SetAnchor(TextAnchor.UpperCenter);
				m_TextArray[i].SetAlignment(TextAlignment.Center);
			}

			m_TextArray[(int)TEXT.TITLE].ChangeFont("font/Custom/font_typeD");
			m_TextArray[(int)TEXT.TITLE].transform.localPosition = new Vector3(
				0, 2, -1 );
			m_TextArray[(int)TEXT.TITLE].SetText( StringTable.Instance.GetText( "menu_option_parental_title" ) );
			m_TextArray[(int)TEXT.MESSAGE].SetText( StringTable.Instance.GetText( "menu_option_parental_message" ) );
			m_TextArray[(int)TEXT.MESSAGE].transform.localPosition = new Vector3(
				5, -70, -1 );
			m_TextArray[(int)TEXT.MESSAGE].SetAlignment(TextAlignment.Left);
			m_TextArray[(int)TEXT.MESSAGE].SetCharacterSize( 9 );
			SetBasePos(pos);
		}
	}

	/// <summary>
	/// Banner without a text box sprite; the title is still parented to the banner animation's
	/// TEXT_BOX part, not to a created text box sprite.
	/// </summary>
	private class OptionMenuNameChange : OptionMenuBanner
	{
		private enum TEXT
		{
			TITLE,
			NUM,
		};

		public OptionMenuNameChange(GameObject root,Vector3 pos, float scroll_y)
		{
			Create( root, scroll_y, 170, false );
			// テキスト生成
			m_TextArray = new MenuText[(int)TEXT.NUM];
			for( int i = 0; i < (int)TEXT.NUM; ++ i )
			{
				if( i == (int)TEXT.TITLE )
				{
					m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].GetSsSprite().GetPart((int)SPRITE.TEXT_BOX).CreateTransform().gameObject).GetComponent<MenuText>();
				}
				else
				{
					m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].gameObject).GetComponent<MenuText>();
				}
				m_TextArray[i].SetAnchor(TextAnchor.UpperCenter);
				m_TextArray[i].SetAlignment(TextAlignment.Center);
			}
			m_TextArray[(int)TEXT.TITLE].ChangeFont("font/Custom/font_typeD");
			m_TextArray[(int)TEXT.TITLE].transform.localPosition = new Vector3(
				0, 2, -1 );
			m_TextArray[(int)TEXT.TITLE].SetText( StringTable.Instance.GetText( "menu_option_name_change_title" ) );
			SetBasePos(pos);
		}
	}

	/// <summary>
	/// Banner whose DECIDE triggers cache clearing in Update.
	/// </summary>
	private class OptionMenuCacheClear : OptionMenuBanner
	{
		private enum TEXT
		{
			TITLE,
			MESSAGE,
			NUM,
		};

		public OptionMenuCacheClear(GameObject root,Vector3 pos, float scroll_y)
		{
			Create( root, scroll_y, 183, true );
			// テキスト生成
			m_TextArray = new MenuText[(int)TEXT.NUM];
			for( int i = 0; i < (int)TEXT.NUM; ++ i )
			{
				if( i == (int)TEXT.TITLE )
				{
					m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].GetSsSprite().GetPart((int)SPRITE.TEXT_BOX).CreateTransform().gameObject).GetComponent<MenuText>();
				}
				else
				{
					m_TextArray[i] = MenuSceneBase.InstantiateMenuText(m_SpriteArray[0].gameObject).GetComponent<MenuText>();
				}
				m_TextArray[i].SetAnchor(TextAnchor.UpperCenter);
				m_TextArray[i].SetAlignment(TextAlignment.Center);
			}

			m_TextArray[(int)TEXT.TITLE].ChangeFont("font/Custom/font_typeD");
			m_TextArray[(int)TEXT.TITLE].transform.localPosition = new Vector3(
				0, 2, -1 );
			m_TextArray[(int)TEXT.TITLE].SetText( StringTable.Instance.GetText( "menu_option_cache_celar_title" ) );
			m_TextArray[(int)TEXT.MESSAGE].SetText( StringTable.Instance.GetText( "menu_option_cache_celar_message" ) );
			m_TextArray[(int)TEXT.MESSAGE].transform.localPosition = new Vector3(
				5, -70, -1 );
			m_TextArray[(int)TEXT.MESSAGE].SetAlignment(TextAlignment.Left);
			m_TextArray[(int)TEXT.MESSAGE].SetCharacterSize( 10 );
			SetBasePos(pos);
		}
	}

	//-----------
	private MenuScroll m_MenuScroll;

	/// <summary>
	/// Static, so the offset survives this state being destroyed; the next instance passes it to
	/// SetCameraSetting in InitSprite, and each WAIT frame updates it.
	/// </summary>
	private static float m_ScrollY = 0f;

	private GameObject m_Root;
	private MenuSprite m_SpriteBase;
	/// <summary>
	/// Filled by InitSprite in TYPE order and indexed by TYPE everywhere else.
	/// </summary>
	private List<OptionMenuBase> m_OptionMenuList = new List<OptionMenuBase>();

	private SUB_PHASE m_SubPhase = SUB_PHASE.TOUCH_START;
	/// <summary>
	/// Full-screen plate, hidden until OpenBlack fades it in behind the cache-clear dialog.
	/// </summary>
	protected ColorPlate m_Back;

	//-----------
	public MenuStateOption(MenuSceneMain parent) : base(parent)
	{
		CircleMenu.Instance.SetVisible(true);
	}
	~MenuStateOption()
	{
	}
	/// <summary>
	/// m_Root must exist before InitSprite, which parents the plate, scroll and background under
	/// it.
	/// </summary>
	public override void Init ()
	{
		m_Root = new GameObject("State_Option");
		m_Root.transform.localPosition = new Vector3(0, 0, 0);

		SingletonMonoBehaviour<StatusMenu>.Instance.SetUpdateVisible( StatusMenu.VIEW.CLOSE );
		SingletonMonoBehaviour<StatusMenu>.Instance.SetTitleID( StatusMenu.TITLE_ID.OPTION );
		// 戻るボタンを有効化
		m_ParentScene.SetReturnObjRenderEnable( true );
		m_ParentScene.SetReturnObjPos( true );
		// 各種データの取得
		LogManager.OptionData optionData = LogManager.GetOptionData();
		InitSprite( optionData );
		m_ParentScene.MenuFadeIn( 0.2f, 0 );
	}
	/// <summary>
	/// Returns to the shop if the option screen was entered from it, otherwise to the Etc state; in
	/// both cases StateOut saves and starts the exit.
	/// </summary>
	public override void ProcReturnBtn()
	{
		//状態を置換
		if(m_ParentScene.GetPrevState() == MenuSceneMain.MenuState.Shop)
		{
			this.ReqChangeState(MenuSceneMain.MenuState.Shop);
		}
		else
		{
			this.ReqChangeState(MenuSceneMain.MenuState.Etc);
		}
		StateOut();
	}
	/// <summary>
	/// Per-frame driver: IN waits StateChangeSec then enables input, WAIT handles scrolling and
	/// banner decisions, DIALOG shows the completion dialog once, and OUT finishes the state.
	/// </summary>
	public override void Update()
	{
		switch(GetPhase())
		{
		case (int)PHASE.IN:
		{
			if(GetPhaseSec() > StateChangeSec)
			{
				SetPhase((int)PHASE.WAIT);
			}
		}
		break;
		case (int)PHASE.WAIT:
		{
			// Read before UpdateScroll, so the value passed to the rows below is this frame's
			// offset before scrolling is applied.
			m_ScrollY = m_MenuScroll.GetScrollOffset();
			if( m_MenuScroll.UpdateScroll( true ) )
			{
				// Banner DECIDE flags are acted on only when the scroll reports a touch and a
				// valid item index, so a flag set while scrolling waits until such a frame.
				int idx = m_MenuScroll.GetTouchItemIdx();
				if( idx != -1 )
				{
					// Checked in a fixed order and at most one branch runs per frame; each flag is
					// reset to NONE before the state change so it cannot fire twice.
					if( m_OptionMenuList[(int)TYPE.ACCOUNT].select == OptionMenuBase.SELECT.DECIDE )
					{
						m_OptionMenuList[(int)TYPE.ACCOUNT].select = OptionMenuBase.SELECT.NONE;
						ReqChangeState(MenuSceneMain.MenuState.ModelChange);
						StateOut();
						LogManager.AddLog( LogFormat.ResultsPointId("140","") );
					}
					else if( m_OptionMenuList[(int)TYPE.PARENTAL].select == OptionMenuBase.SELECT.DECIDE )
					{
						m_OptionMenuList[(int)TYPE.PARENTAL].select = OptionMenuBase.SELECT.NONE;
						ReqChangeState(MenuSceneMain.MenuState.Parental);
						StateOut();
						LogManager.AddLog( LogFormat.ResultsPointId("146","") );
					}
					else if( m_OptionMenuList[(int)TYPE.NAME_CHANGE].select == OptionMenuBase.SELECT.DECIDE )
					{
						m_OptionMenuList[(int)TYPE.NAME_CHANGE].select = OptionMenuBase.SELECT.NONE;
						ReqChangeState(MenuSceneMain.MenuState.NameEdit);
						StateOut();
						LogManager.AddLog( LogFormat.ResultsPointId("147","") );
					}
					else if( m_OptionMenuList[(int)TYPE.CACHE_CLEAR].select == OptionMenuBase.SELECT.DECIDE )
					{
						m_OptionMenuList[(int)TYPE.CACHE_CLEAR].select = OptionMenuBase.SELECT.NONE;
						// Clearing the cache and resetting the update version come before the
						// dialog; the return button is hidden so the only way out is the dialog.
						Caching.CleanCache();
						SessionDataManager.InitUpdateVersion();
						OpenBlack();
						// 戻るボタンを無効化
						m_ParentScene.SetReturnObjRenderEnable( false );
						SetPhase( (int)PHASE.DIALOG );
						LogManager.AddLog( LogFormat.ResultsPointId("148","") );
					}
				}
			}
			for( int i = 0; i < m_OptionMenuList.Count; ++ i )
			{
				m_OptionMenuList[ i ].Update( m_ScrollY );
			}
			break;
		}
		case (int)PHASE.DIALOG:
			// IsInitPhase limits the dialog to the first frame of DIALOG, so it is opened once.
			if(IsInitPhase())
			{
				// The callback ignores the answer and always fades the plate out and sends the app
				// to the Title state.
				m_ParentScene.DispMessageDialog( StringTable.Instance.GetText( "menu_option_cache_clear_complete" ), MenuMessageDialog.Type.Ok, delegate(bool isYes)
				{
					CloseBlack();
					ReqChangeState(MenuSceneMain.MenuState.Title);
					StateOut();
				}, 0 );
			}
			break;
		case (int)PHASE.OUT:
		{
			// After StateChangeSec in OUT, the state is marked finished and parked in END, which
			// no case handles.
			if(GetPhaseSec() > StateChangeSec)
			{
				SetFinishState(true);
				SetPhase((int)PHASE.END);
			}
		}
		break;
		}
	}

	/// <summary>
	/// Called by every exit path; writing all switches with NONE finds a difference only where a
	/// row's select no longer matches the stored data, then the list slides left and the OUT phase
	/// starts.
	/// </summary>
	public override void StateOut()
	{
		SetOptionParam( TYPE.NONE );
		m_ParentScene.SetReturnObjRenderEnable( false );
		m_ParentScene.SetReturnObjPos( false );
		ListItemOut(m_SpriteBase.gameObject, 0, DIR.LEFT, 0.013f, false, true, false, -1);
		SetPhase((int)PHASE.OUT);
	}

	/// <summary>
	/// Destroying the root also removes everything parented beneath it, including the background,
	/// rows and scroll object.
	/// </summary>
	public override void Destroy()
	{
		GameObject.Destroy( m_Root );
		m_Root = null;
	}

	/// <summary>
	/// Builds the screen in dependency order: the dim plate, the scroll object, the background
	/// sprite, then the rows, and only after that sets parents and the saved switch states.
	/// </summary>
	private void InitSprite(LogManager.OptionData optionData)
	{
		Rect layoutSize = new Rect( 0, 0, 639, 1136 );

		m_Back = ColorPlate.Create( m_Root, "ColorPlate" );
		// Placed at z -799 on the Top layer across a 639 by 1136 area, so it covers the whole
		// layout when shown.
		m_Back.SetPosition( new Vector3( layoutSize.x, layoutSize.y, -799 ) );
		m_Back.SetSize( layoutSize.width, layoutSize.height );
		m_Back.SetVisible( false );
		MenuSceneBase.SetLayer( m_Back.gameObject, LayerMask.NameToLayer( "Top" ), true );
		
		// スクロールオブジェクト
		GameObject scrollObject = MenuSceneBase.InstantiateMenuScroll();
		scrollObject.transform.parent = m_Root.transform;
		MenuScroll scroll = scrollObject.GetComponent<MenuScroll>();
		scroll.Create(MenuSceneBase.GetLayerScrollMenu(), 0, new Vector2(0,0), new Vector2(0,0), false);
		
		// Finds the scroll just created under m_Root; the camera range starts at the last static
		// offset.
		m_MenuScroll = m_Root.GetComponentInChildren<MenuScroll>();
		m_MenuScroll.ResetScroll(false);
		m_MenuScroll.SetCameraSetting(m_ScrollY, new Vector2(0, -20), new Vector2(639, 986));
		m_MenuScroll.SetScrollEnable(true);
		
		m_SpriteBase = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_SpriteBase.SetPlayAtStart(false);
		m_SpriteBase.ChangeAnime("ssa/Menu/Other/assets/bg_option_ssa", 1);
		m_SpriteBase.Stop(0);
		m_SpriteBase.transform.parent = m_Root.transform;
		m_SpriteBase.transform.localPosition = new Vector3(0,-570,5);
		m_SpriteBase.transform.localScale = new Vector3(1,1,1);

		// Rows are stacked downward from 960: Account at 960, BGM 680, SE 530, Voice 380, Stopper
		// 230, EnergyPush -85, Parental -400, NameChange -675, CacheClear -795; the larger steps
		// leave room for the text boxes.
		float block_size = 960;
		float height = block_size;

		// アカウント
		m_OptionMenuList.Add( new OptionMenuAccount( m_SpriteBase.gameObject ,new Vector3( 0, height, -1 ), m_ScrollY ) );
		// BGM
		height -= 280;
		m_OptionMenuList.Add( new OptionMenuBGM( m_SpriteBase.gameObject ,new Vector3( 0, height, -1 ), m_ScrollY ) );
		// 効果音
		height -= 150;
		m_OptionMenuList.Add( new OptionMenuSE( m_SpriteBase.gameObject ,new Vector3( 0, height, -1 ), m_ScrollY ) );
		// ボイス
		height -= 150;
		m_OptionMenuList.Add( new OptionMenuVoice( m_SpriteBase.gameObject ,new Vector3( 0, height, -1 ), m_ScrollY ) );
		// ストッパー設定
		height -= 150;
		m_OptionMenuList.Add( new OptionMenuStopper( m_SpriteBase.gameObject ,new Vector3( 0, height, -1 ), m_ScrollY ) );
		//甘えんぼタイマー設定
		height -= 315;
		m_OptionMenuList.Add( new OptionMenuEnergyPush( m_SpriteBase.gameObject ,new Vector3( 0, height, -1 ), m_ScrollY ) );
		// ペアレンタルロック変更
		height -= 315;
		m_OptionMenuList.Add( new OptionMenuParental( m_SpriteBase.gameObject ,new Vector3( 0, height, -1 ), m_ScrollY ) );
		// 名前変更
		height -= 275;
		m_OptionMenuList.Add( new OptionMenuNameChange( m_SpriteBase.gameObject ,new Vector3( 0, height, -1 ), m_ScrollY ) );
		// キャッシュクリア
		height -= 120;
		m_OptionMenuList.Add( new OptionMenuCacheClear( m_SpriteBase.gameObject ,new Vector3( 0, height, -1 ), m_ScrollY ) );

		// The scroll height of 2200 is fixed and must grow if rows are added below.
		m_MenuScroll.SetScrollHeight(m_Root, 2200);

		// Must run before any touch, since the row handlers read the parent's phase.
		for( int i = 0; i < m_OptionMenuList.Count; ++ i )
		{
			m_OptionMenuList[ i ].SetParent( this );
		}
		// 保存されているパラメータから初期状態を取得
		m_OptionMenuList[(int)TYPE.BGM].SetSwitch(optionData.Bgm);
		m_OptionMenuList[(int)TYPE.SE].SetSwitch(optionData.Se);
		m_OptionMenuList[(int)TYPE.VOICE].SetSwitch(optionData.Voice);
		m_OptionMenuList[(int)TYPE.STOPPER].SetSwitch(optionData.Stopper);
		m_OptionMenuList[(int)TYPE.ENERGY_PUSH].SetSwitch(optionData.EnergyPush);

		// Gray label drawn low on the background, its text built from two literal numbers.
		MenuText revison = MenuSceneBase.InstantiateMenuText(m_SpriteBase.gameObject).GetComponent<MenuText>();
		revison.name = "text_revision";
		revison.transform.localPosition = new Vector3(-250, -1000, -5);
		revison.SetCharacterSize(10);
		revison.SetColor(Color.gray);
		revison.SetText("Rev." + 18751.ToString() + " Res." + 17000.ToString());

		MenuSceneBase.SetLayer(m_SpriteBase.gameObject, MenuSceneBase.GetLayerScrollMenu(), true);

		// Slides the background, with all rows under it, in from the left; StateOut uses the
		// matching ListItemOut.
		ListItemIn( m_SpriteBase.gameObject, 0, DIR.LEFT, 0.014f, false, true, -1 );
	}
	// スイッチ系のオプション情報をセーブデータに持たせる
	private void SetOptionParam(TYPE setType = TYPE.NONE)
	{
		// sendLog becomes true if any processed value differs from the stored option data; each
		// switch is turned into a 0 or 1 value and compared with its stored boolean.
		bool sendLog = false;
		bool isImportant = false;
		if(setType == TYPE.NONE || setType == TYPE.BGM)
		{
			float set_val = 0f;
			if( m_OptionMenuList[(int)TYPE.BGM].select == OptionMenuBase.SELECT.ON )
			{
				set_val = 1f;
			}
			// Example: BGM stored true and the row now OFF gives set_val 0, so false differs from
			// true and a save is scheduled.
			if(((set_val > 0f) != LogManager.GetOptionData().Bgm))
			{
				sendLog = true;
			}
			// The mute call and the stored value are updated even when nothing changed.
			SoundPlayer.MuteBGM( set_val == 0f );
			LogManager.GetOptionData().Bgm = set_val > 0;
		}
		if(setType == TYPE.NONE || setType == TYPE.SE)
		{
			float set_val = 0f;
			if( m_OptionMenuList[(int)TYPE.SE].select == OptionMenuBase.SELECT.ON )
			{
				set_val = 1f;
			}
			if(((set_val > 0f) != LogManager.GetOptionData().Se))
			{
				sendLog = true;
			}
			SoundPlayer.MuteSE( set_val == 0f );
			LogManager.GetOptionData().Se = set_val > 0;
		}
		if(setType == TYPE.NONE || setType == TYPE.VOICE)
		{
			float set_val = 0f;
			if( m_OptionMenuList[(int)TYPE.VOICE].select == OptionMenuBase.SELECT.ON )
			{
				set_val = 1f;
			}
			if(((set_val > 0f) != LogManager.GetOptionData().Voice))
			{
				sendLog = true;
			}
			SoundPlayer.MuteVoice( set_val == 0f );
			LogManager.GetOptionData().Voice = set_val > 0;
		}
		if(setType == TYPE.NONE || setType == TYPE.STOPPER)
		{
			// Stopper and energy push only update stored data and do not touch sound.
			bool tmp = m_OptionMenuList[(int)TYPE.STOPPER].select == OptionMenuBase.SELECT.ON;
			if(tmp != LogManager.GetOptionData().Stopper)
			{
				sendLog = true;
			}
			LogManager.GetOptionData().Stopper = tmp;
		}
		if(setType == TYPE.NONE || setType == TYPE.ENERGY_PUSH)
		{
			bool tmp = m_OptionMenuList[(int)TYPE.ENERGY_PUSH].select == OptionMenuBase.SELECT.ON;
			if(tmp != LogManager.GetOptionData().EnergyPush)
			{
				sendLog = true;
			}
			LogManager.GetOptionData().EnergyPush = tmp;
			// Runs every time this switch is processed, whether or not its value changed.
			UserStatusManager.SetupEnergyRecoveryNotification();
		}
		// A single-switch change saves with the second flag false; the full pass from StateOut
		// saves with all flags true and also starts a ConnectGetTime request.
		if(sendLog)
		{
			LogManager.AddLog(LogFormat.Option());
			if(setType == TYPE.NONE)
			{
				LogManager.Save(true, true, true);
				new ConnectGetTime(m_ParentScene);
			}
			else
			{
				LogManager.Save(true, false, true);
			}

		}
	}

	/// <summary>
	/// Starts the plate fully transparent and fades it to 0.7 alpha over 0.2 seconds.
	/// </summary>
	private void OpenBlack()
	{
		m_Back.SetVisible( true );
		m_Back.SetColor( new Color( 0.0f, 0.0f, 0.0f, 0.0f ) );
		iTween.FadeTo( m_Back.gameObject,
			iTween.Hash(
				"alpha", 0.7f,
				"time", 0.2f
			)
		);
	}

	/// <summary>
	/// Fades the plate back to zero alpha over 0.2 seconds; it stays visible and is destroyed with
	/// the root when the state ends.
	/// </summary>
	private void CloseBlack()
	{
		iTween.FadeTo( m_Back.gameObject,
			iTween.Hash(
				"alpha", 0.0f,
				"time", 0.2f
			)
		);
	}
}
