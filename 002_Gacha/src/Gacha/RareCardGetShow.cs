/*
 * Plays the rare-card reveal as a per-frame state machine. Update returns true once END is
 * reached, and Destroy turns off what the constructor and Update turned on. The run goes from a
 * full-screen intro (BG_RUN, then STICKER) into three rarity animations; during these the card is
 * kept on a part of the NULL_ANIM sprite. It then opens the card's status screen, unless the draw
 * is continuous. A touch area made in the constructor is polled at the start of each Update, and
 * SkipScreenAnim uses it to cut the intro short through a white fade or to fast-forward the rarity
 * animations.
 */
namespace Gacha
{
	/// <summary>
	/// 超レア演出
	/// </summary>
	public class RareCardGetShow
	{
		/// <summary>スキップ</summary>
		protected const string SKIP_TOUCH_NAME = "SkipTouch";

		/// <summary>
		/// States run in declared order from FREEZE except on skips: a skipped intro goes
		/// CARD_SKIP, CARD_SKIP_WAIT, then CARD_GET, and a continuous draw goes from CARD_WAIT
		/// straight to END.
		/// </summary>
		private enum STATE
		{
			FREEZE = 0,
			FREEZE_WAIT,
			WINDOW_IN,
			CARD_SKIP,
			CARD_SKIP_WAIT,
			CARD_GET,
			CARD_WAIT,
			CARD_DETAIL_IN,
			CARD_DETAIL,
			END,
		};

		private UnityEngine.GameObject m_Root = null;
		private STATE m_State;

		private ShowResources m_ShowRes;

		private int m_Rarity;
		private bool m_IsContinuous = false;
		/// <summary>
		/// Counter shared by FREEZE_WAIT and CARD_WAIT, set back to 0 when the state using it moves
		/// on.
		/// </summary>
		private int m_Frame;
		private CardProduction m_Card;

		/// <summary>
		/// Guards the SE057 cue in WINDOW_IN so it plays once although the frame stays at or above
		/// 110 for several updates.
		/// </summary>
		private bool m_IsPlaySe;

		/// <summary>
		/// Taken from skip_flg; when true the intro is bypassed and the run starts in
		/// CARD_SKIP_WAIT.
		/// </summary>
		private bool m_IsSkip;
		/// <summary>
		/// Part 1 of this rarity's NULL_ANIM sprite; UpdateCardAnim copies its position and scale
		/// onto the card.
		/// </summary>
		private SsPart m_AnimPart;
		/// <summary>
		/// Set when OVER_ANIM stops or the user skips the card animation; once set, CARD_WAIT hides
		/// the rarity sprites and further skip taps are ignored.
		/// </summary>
		private bool m_GetAnimSkip;

		/// <summary>
		/// Sound object for SE060, made in CARD_GET or SkipScreenAnim; it stays null until then,
		/// which Destroy checks.
		/// </summary>
		private UnityEngine.GameObject m_SE;

		/// <summary>
		/// STICKER frames at which WINDOW_IN replays SE055. A cue fires on each Update whose frame
		/// falls in [f, f+1), e.g. frame 50.4 matches 50.0 while 51.0 does not.
		/// </summary>
		readonly float[] WinSeFrame = {
			35.0f, 50.0f, 60.0f, 65.0f, 72.0f, 77.0f, 80.0f, 81.0f, 82.0f, 84.0f, 87.0f, 91.0f
		};

		/// <summary>
		///  コンストラクタ
		/// </summary>
		public RareCardGetShow(ShowResources res, int rarity, CardProduction card, bool is_continuous, bool skip_btn, bool skip_flg)
		{
			m_Root = new UnityEngine.GameObject("RareCardShow_Root");

			m_ShowRes = res;

			m_Rarity = rarity;
			m_Card = card;
			m_Frame = 0;
			m_IsContinuous = is_continuous;

			m_IsSkip = skip_flg;

			// Cached so UpdateCardAnim can read the part each frame; every rarity sprite call in
			// this class uses the same rarity and index 0.
			m_AnimPart = m_ShowRes.GetRaritySprite(RARITY_SPRITE.NULL_ANIM, rarity, 0).GetSsSprite().GetPart(1);

			if (!m_IsSkip)
			{
				m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.BLACK, true);
				m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.BG_RUN, true);
				// BG_RUN plays frames 0 to 18 without looping; FREEZE waits for it to stop.
				m_ShowRes.GetSprite((int)ShowResources.SPRITE_ID.BG_RUN).Play(0, 18, false);

				// Fades in only when the screen is faded out or fading out.
				if (FadeControl.Instance.IsFadeOut() || FadeControl.Instance.IsFadeOutNow())
				{
					FadeControl.Instance.FadeIn(0.2f);
				}
			}

			m_IsPlaySe = false;

			if (!m_IsSkip)
			{
				SoundPlayer.PlaySE(Sound.SE.SE059_MN_GACHA10);

				m_State = STATE.FREEZE;
			}
			else
			{
				// Skipped runs start here: the state waits until no fade is active, then builds
				// the card scene directly.
				m_State = STATE.CARD_SKIP_WAIT;
			}

			// Skip area polled by Update; removed in CARD_DETAIL_IN and again in Destroy.
			TouchCollisionManager.Instance.CreateCollisionRect(SKIP_TOUCH_NAME, new UnityEngine.Vector2(0.0f, 0.0f), new UnityEngine.Vector2(639.0f, 960.0f));

			m_GetAnimSkip = false;
		}

		/// <summary>
		/// 超レア演出更新
		/// </summary>
		public bool Update()
		{
			// Checked before the switch, so a skip changes m_State and the new state's case runs
			// within this same Update.
			if (TouchCollisionManager.Instance.GetCollisionState(SKIP_TOUCH_NAME) == TouchScreen.TouchState.Ended)
			{
				SkipScreenAnim();
			}

			//状態で分岐
			switch (m_State)
			{
				///////////////////////////////////////////////////////////////////////////////////////////////////////
				// 全画面アニメ
				///////////////////////////////////////////////////////////////////////////////////////////////////////
				case STATE.FREEZE:
					if (!m_ShowRes.GetSprite((int)ShowResources.SPRITE_ID.BG_RUN).IsAnimPlaying())
					{
						m_Frame = 0;
						m_State = STATE.FREEZE_WAIT;
					}
					break;

				case STATE.FREEZE_WAIT:
					++m_Frame;
					// Counts updates after BG_RUN ends: m_Frame goes 1, 2, ... and the sticker
					// starts on the 21st update.
					if (m_Frame > 20)
					{
						m_Frame = 0;
						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.BG_RUN, false);
						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.STICKER, true);
						m_ShowRes.GetSprite((int)ShowResources.SPRITE_ID.STICKER).Play(0, 115, false);

						SoundPlayer.PlaySE(Sound.SE.SE055_MN_GACHA06);

						m_State = STATE.WINDOW_IN;
					}
					break;

				case STATE.WINDOW_IN:
					float frame = m_ShowRes.GetSprite((int)ShowResources.SPRITE_ID.STICKER).GetFrame();

					for (int i = 0; i < WinSeFrame.Length; ++i)
					{
						if (frame >= WinSeFrame[i] && frame < (WinSeFrame[i] + 1.0f))
						{
							SoundPlayer.PlaySE(Sound.SE.SE055_MN_GACHA06);
						}
					}

					if (frame >= 110.0f && m_IsPlaySe == false)
					{
						m_IsPlaySe = true;
						SoundPlayer.PlaySE(Sound.SE.SE057_MN_GACHA08);
					}

					// When the sticker finishes, the same sprite set that CARD_SKIP_WAIT builds is
					// enabled: SKIP, a looping LIGHT over frames 0 to 92, and the three rarity
					// animations, with OVER_ANIM put on the layer named Top.
					if (!m_ShowRes.GetSprite((int)ShowResources.SPRITE_ID.STICKER).IsAnimPlaying())
					{
						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.STICKER, false);
						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.SKIP, true);
						m_ShowRes.GetSprite((int)ShowResources.SPRITE_ID.SKIP).Play(0, -1, false);
						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.LIGHT, true);
						m_ShowRes.GetSprite((int)ShowResources.SPRITE_ID.LIGHT).Play(0, 92, true);
						m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.NULL_ANIM, m_Rarity, 0, true);
						m_ShowRes.GetRaritySprite(RARITY_SPRITE.NULL_ANIM, m_Rarity, 0).Play(0, -1, false);
						m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0, true);
						m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).Play(0, -1, false);
						m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).SetLayer(UnityEngine.LayerMask.NameToLayer("Top"));
						m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.UNDER_ANIM, m_Rarity, 0, true);
						m_ShowRes.GetRaritySprite(RARITY_SPRITE.UNDER_ANIM, m_Rarity, 0).Play(0, -1, false);

						m_State = STATE.CARD_GET;
					}
					break;

				///////////////////////////////////////////////////////////////////////////////////////////////////////
				// スキップ
				///////////////////////////////////////////////////////////////////////////////////////////////////////
				case STATE.CARD_SKIP:
					// White fade-out over 0.15 seconds covers the intro; CARD_GET sets the fade
					// colour back to black.
					FadeControl.Instance.SetFadeColor(UnityEngine.Color.white, false);
					FadeControl.Instance.FadeOut(0.15f);
					m_State = STATE.CARD_SKIP_WAIT;
					break;

				case STATE.CARD_SKIP_WAIT:
					// Waits for the white fade (or, when skipped from the constructor, any fade
					// still running) to end before swapping sprites under the fade-in.
					if (!FadeControl.Instance.IsFade())
					{
						FadeControl.Instance.FadeIn(0.15f);

						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.BG_RUN, false);
						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.STICKER, false);
						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.SKIP, true);
						m_ShowRes.GetSprite((int)ShowResources.SPRITE_ID.SKIP).Play(0, -1, false);
						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.LIGHT, true);
						m_ShowRes.GetSprite((int)ShowResources.SPRITE_ID.LIGHT).Play(0, 92, true);
						m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.NULL_ANIM, m_Rarity, 0, true);
						m_ShowRes.GetRaritySprite(RARITY_SPRITE.NULL_ANIM, m_Rarity, 0).Play(0, -1, false);
						m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0, true);
						m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).Play(0, -1, false);
						m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).SetLayer(UnityEngine.LayerMask.NameToLayer("Top"));
						m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.UNDER_ANIM, m_Rarity, 0, true);
						m_ShowRes.GetRaritySprite(RARITY_SPRITE.UNDER_ANIM, m_Rarity, 0).Play(0, -1, false);
		
						// The skip path plays here the SE057 cue that WINDOW_IN plays from sticker
						// frame 110.
						SoundPlayer.PlaySE(Sound.SE.SE057_MN_GACHA08);

						m_State = STATE.CARD_GET;
					}
					break;

				///////////////////////////////////////////////////////////////////////////////////////////////////////
				// カード演出
				///////////////////////////////////////////////////////////////////////////////////////////////////////
				case STATE.CARD_GET:
				
					// The card is revealed once OVER_ANIM reaches frame 5, not at its start.
					if (m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).GetFrame() >= 5.0f)
					{
						FadeControl.Instance.SetFadeColor(UnityEngine.Color.black, false);
						m_Card.SetCardVisible(true);
						// The SE object is made with m_Root and kept in m_SE so Destroy can stop
						// it.
						m_SE = MenuStateGacha.CreateSE(Sound.SE.SE060_MN_GACHA11, m_Root);
						m_SE.GetComponent<SoundSource>().Play();
						m_State = STATE.CARD_WAIT;
					}

					break;

				case STATE.CARD_WAIT:
					// Keeps the card on the animated part on every frame of this state.
					UpdateCardAnim();

					if (!m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).IsAnimPlaying())
					{
						m_GetAnimSkip = true;
					}

					if (m_GetAnimSkip)
					{
						// m_Frame is never negative, so after the increment it is at least 1 and
						// the teardown runs on the same Update that finds m_GetAnimSkip set.
						++m_Frame;
						if (m_Frame >= 1)
						{
							m_Frame = 0;

							m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.NULL_ANIM, m_Rarity, 0, false);
							m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0, false);
							m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.UNDER_ANIM, m_Rarity, 0,false);

							// Continuous draws end without the status screen; otherwise StatusIn
							// starts it.
							if (m_IsContinuous)
							{
								m_State = STATE.END;
							}
							else
							{
								m_Card.StatusIn();
								m_State = STATE.CARD_DETAIL_IN;
							}
						}
					}
					break;

				///////////////////////////////////////////////////////////////////////////////////////////////////////
				// カード詳細演出
				///////////////////////////////////////////////////////////////////////////////////////////////////////
				case STATE.CARD_DETAIL_IN:

					// Waits until m_Card.IsCardScale reports true before removing the skip area
					// and the overlays.
					if (m_Card.IsCardScale())
					{
						if (TouchCollisionManager.Instance != null)
						{
							TouchCollisionManager.Instance.Remove(SKIP_TOUCH_NAME);
						}

						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.SKIP, false);
						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.LIGHT, false);
						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.BLACK, false);
						m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.BRIGHT, false);
						SingletonMonoBehaviour<SoundPlayer>.Instance.SetBGMFade(1.0f, 1.0f);
						m_State = STATE.CARD_DETAIL;
					}

					break;

				case STATE.CARD_DETAIL:
					// UpdateStatus returning true ends the run.
					if (m_Card.UpdateStatus())
					{
						m_State = STATE.END;
					}
					break;

				///////////////////////////////////////////////////////////////////////////////////////////////////////
				// 終了
				///////////////////////////////////////////////////////////////////////////////////////////////////////
				case STATE.END:
					// Only END returns true; every other state falls through to false.
					return (true);
			}

			return (false);
		}

		public void Destroy()
		{
			// Removal is repeated here because CARD_DETAIL_IN never runs for continuous draws.
			TouchCollisionManager.Instance.Remove(SKIP_TOUCH_NAME);
	
			m_Card.SetCardVisible(false);
			m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.SKIP, false);
			m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.BLACK, false);
			m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.BRIGHT, false);
			m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.WHITE, false);
			m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.STICKER, false);
			m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.BG_RUN, false);
			m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.LIGHT, false);
			UnityEngine.Object.Destroy(m_Root);
			if (m_SE != null)
			{
				m_SE.GetComponent<SoundSource>().Stop();
				UnityEngine.Object.Destroy(m_SE);
			}
		}


		private void UpdateCardAnim()
		{
			// Position is offset by SCREEN_ORIGIN_POS and size is 640 times the part's x scale,
			// e.g. a scale of 0.5 gives 320.
			UnityEngine.Vector3 pos = m_AnimPart.GetPos();
			UnityEngine.Vector3 scale = m_AnimPart.GetScale();
			pos += GameDefine.SCREEN_ORIGIN_POS;
			m_Card.GetCardRobo().SetPosition(pos.x, pos.y);
			m_Card.GetCardRobo().SetSize(640.0f * scale.x, false);
   		 }

		
		private void SkipScreenAnim()
		{
			// Taps in the intro states start the white-fade shortcut; taps in CARD_GET or
			// CARD_WAIT fast-forward the rarity animations; taps in any other state do nothing.
			switch (m_State)
			{
			case STATE.FREEZE:
			case STATE.FREEZE_WAIT:
			case STATE.WINDOW_IN:
				m_State = STATE.CARD_SKIP;
				break;

			case STATE.CARD_GET:
			case STATE.CARD_WAIT:
				// Only the first tap counts here, and none after OVER_ANIM has ended by itself.
				if (m_GetAnimSkip)
				{
					return;
				}
				float frame = m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).GetFrame();

				int skipFrame = 80;

				// Only animations still before frame 80 are moved: frame 30 jumps to 80, while at
				// frame 95 nothing is replayed and only the flag is set.
				if (frame < skipFrame)
				{
					// In CARD_GET this class has not shown the card yet, so CARD_GET's reveal
					// steps are done here first.
					if (m_State == STATE.CARD_GET)
					{
						FadeControl.Instance.SetFadeColor(UnityEngine.Color.black, false);
						m_Card.SetCardVisible(true);
						m_SE = MenuStateGacha.CreateSE(Sound.SE.SE060_MN_GACHA11, m_Root);
						m_SE.GetComponent<SoundSource>().Play();
						m_State = STATE.CARD_WAIT;
					}

					m_ShowRes.GetRaritySprite(RARITY_SPRITE.NULL_ANIM, m_Rarity, 0).Play(skipFrame, -1, false);

					m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).Play(skipFrame, -1, false);
					m_ShowRes.GetRaritySprite(RARITY_SPRITE.UNDER_ANIM, m_Rarity, 0).Play(skipFrame, -1, false);

					// UpdateAlways runs on the NULL_ANIM sprite after the jump and before
					// UpdateCardAnim reads m_AnimPart, which belongs to that sprite.
					m_ShowRes.GetRaritySprite(RARITY_SPRITE.NULL_ANIM, m_Rarity, 0).GetSsSprite().UpdateAlways();

					UpdateCardAnim();
				}

				// Set whether or not frames were jumped, so the next CARD_WAIT update hides the
				// rarity sprites.
				m_GetAnimSkip = true;

				break;
			}
		}

		/// <summary>
		/// Enters the status screen from outside Update, doing what CARD_WAIT does for a
		/// non-continuous draw plus showing the card; CARD_DETAIL_IN later removes the skip area.
		/// </summary>
		public void SetStateDetail()
		{
			m_Frame = 0;
			m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.NULL_ANIM, m_Rarity, 0, false);
			m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0, false);
			m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.UNDER_ANIM, m_Rarity, 0, false);
			m_Card.SetCardVisible(true);
			m_Card.StatusIn();
			m_State = STATE.CARD_DETAIL_IN;
		}
	}
}
