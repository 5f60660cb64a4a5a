namespace Gacha
{
	/// <summary>
	/// カード獲得演出（通常）.
	/// Reveals one prize card with the rarity effect (dummy/over/under animations of
	/// ShowResources). The card follows part 1 of the dummy animation until the overlay ends; then a
	/// single draw opens the card detail (status view, its buttons end the show) while a continuous
	/// draw ends right away and ShowWork fades to the next card. A touch skips the reveal to its
	/// end. Cards after the first (skip_get_anim) start straight at the reveal behind a fade-in.
	/// </summary>
	public class NormalCardGetShow
	{
		/// <summary>スキップ</summary>
		protected const string SKIP_TOUCH_NAME = "NormalSkipTouch";

		private enum STATE
		{
			CARD_IN = 0,
			CARD_WAIT,
			CARD_DETAIL_IN,
			CARD_DETAIL,
			END,
		};

		private UnityEngine.GameObject m_Root = null;
		private STATE m_State;

		private ShowResources m_ShowRes;
		private CardProduction m_Card;

		private int m_Rarity;
		private bool m_IsContinuous;
		private bool m_IsSkipTouch;
		private bool m_GetAnimSkip;

		private SsPart m_AnimPart;
		private UnityEngine.GameObject m_SE;

		/// <summary>
		///  コンストラクタ
		/// </summary>
		/// <param name="is_detail">タッチでのスキップを受け付ける（チュートリアル以外）</param>
		/// <param name="skip_get_anim">2枚目以降（フェードインから始める）</param>
		public NormalCardGetShow(ShowResources res, int rarity, CardProduction card, bool is_continuous, int rand, bool is_detail, bool skip_get_anim)
		{
			m_Root = new UnityEngine.GameObject("NormalCardShow_Root");

			m_ShowRes = res;
			m_Rarity = rarity;
			m_Card = card;
			m_IsContinuous = is_continuous;
			m_IsSkipTouch = is_detail;
			m_GetAnimSkip = false;

			m_AnimPart = null;
			MenuSprite nullAnim = m_ShowRes.GetRaritySprite(RARITY_SPRITE.NULL_ANIM, m_Rarity, 0);
			if (nullAnim != null && nullAnim.GetSsSprite() != null)
			{
				m_AnimPart = nullAnim.GetSsSprite().GetPart(1);
			}

			if (skip_get_anim)
			{
				if (FadeControl.Instance.IsFadeOut() || FadeControl.Instance.IsFadeOutNow())
				{
					FadeControl.Instance.FadeIn(0.15f);
				}
			}

			m_ShowRes.SetEnableSprite((int)COMMON_SPRITE.CARD, true);
			m_ShowRes.GetSprite((int)COMMON_SPRITE.CARD).Play(0, -1, false);
			m_ShowRes.SetEnableSprite((int)COMMON_SPRITE.FLAME, true);
			m_ShowRes.GetSprite((int)COMMON_SPRITE.FLAME).Play(0, -1, true);

			m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.NULL_ANIM, m_Rarity, 0, true);
			m_ShowRes.GetRaritySprite(RARITY_SPRITE.NULL_ANIM, m_Rarity, 0).Play(0, -1, false);
			m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0, true);
			m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).Play(0, -1, false);
			m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).SetLayer(UnityEngine.LayerMask.NameToLayer("Top"));
			m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.UNDER_ANIM, m_Rarity, 0, true);
			m_ShowRes.GetRaritySprite(RARITY_SPRITE.UNDER_ANIM, m_Rarity, 0).Play(0, -1, false);

			SoundPlayer.PlaySE(Sound.SE.SE056_MN_GACHA07);

			if (m_IsSkipTouch)
			{
				TouchCollisionManager.Instance.CreateCollisionRect(SKIP_TOUCH_NAME, new UnityEngine.Vector2(0.0f, 0.0f), new UnityEngine.Vector2(639.0f, 960.0f));
			}

			m_State = STATE.CARD_IN;
		}

		/// <summary>
		/// 通常演出更新
		/// </summary>
		public bool Update()
		{
			if (m_IsSkipTouch && TouchCollisionManager.Instance.GetCollisionState(SKIP_TOUCH_NAME) == TouchScreen.TouchState.Ended)
			{
				SkipScreenAnim();
			}

			switch (m_State)
			{
				case STATE.CARD_IN:
					// The card appears from frame 5 of the overlay, behind the effect.
					if (m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).GetFrame() >= 5.0f ||
						!m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).IsAnimPlaying())
					{
						CardAppear();
					}
					break;

				case STATE.CARD_WAIT:
					UpdateCardAnim();

					if (!m_ShowRes.GetRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0).IsAnimPlaying())
					{
						m_GetAnimSkip = true;
					}

					if (m_GetAnimSkip)
					{
						HideRarityEffect();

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
					break;

				case STATE.CARD_DETAIL_IN:
					if (m_Card.IsCardScale())
					{
						RemoveSkipTouch();
						m_ShowRes.SetEnableSprite((int)COMMON_SPRITE.FLAME, false);
						SingletonMonoBehaviour<SoundPlayer>.Instance.SetBGMFade(1.0f, 1.0f);
						m_State = STATE.CARD_DETAIL;
					}
					break;

				case STATE.CARD_DETAIL:
					if (m_Card.UpdateStatus())
					{
						m_State = STATE.END;
					}
					break;

				case STATE.END:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Jumps straight to the card detail, bypassing the reveal.
		/// </summary>
		public void SetStateDetail()
		{
			if (m_State == STATE.CARD_DETAIL_IN || m_State == STATE.CARD_DETAIL || m_State == STATE.END)
			{
				return;
			}
			HideRarityEffect();
			m_Card.SetCardVisible(true);
			m_Card.StatusIn();
			m_State = STATE.CARD_DETAIL_IN;
		}

		public void Destroy()
		{
			RemoveSkipTouch();

			m_Card.SetCardVisible(false);
			HideRarityEffect();
			m_ShowRes.SetEnableSprite((int)COMMON_SPRITE.CARD, false);
			m_ShowRes.SetEnableSprite((int)COMMON_SPRITE.FLAME, false);
			UnityEngine.Object.Destroy(m_Root);
			if (m_SE != null)
			{
				m_SE.GetComponent<SoundSource>().Stop();
				UnityEngine.Object.Destroy(m_SE);
			}
		}

		private void CardAppear()
		{
			FadeControl.Instance.SetFadeColor(UnityEngine.Color.black, false);
			m_Card.SetCardVisible(true);
			if (m_SE == null)
			{
				m_SE = MenuStateGacha.CreateSE(Sound.SE.SE060_MN_GACHA11, m_Root);
				m_SE.GetComponent<SoundSource>().Play();
			}
			UpdateCardAnim();
			m_State = STATE.CARD_WAIT;
		}

		private void HideRarityEffect()
		{
			m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.NULL_ANIM, m_Rarity, 0, false);
			m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.OVER_ANIM, m_Rarity, 0, false);
			m_ShowRes.SetEnableRaritySprite(RARITY_SPRITE.UNDER_ANIM, m_Rarity, 0, false);
		}

		private void RemoveSkipTouch()
		{
			if (m_IsSkipTouch && TouchCollisionManager.Instance != null)
			{
				TouchCollisionManager.Instance.Remove(SKIP_TOUCH_NAME);
			}
			m_IsSkipTouch = false;
		}

		/// <summary>
		/// Lays the card over the animated part, as the rare show does: position offset by the screen
		/// origin, width 640 times the part's x scale.
		/// </summary>
		private void UpdateCardAnim()
		{
			if (m_AnimPart == null)
			{
				return;
			}
			UnityEngine.Vector3 pos = m_AnimPart.GetPos();
			UnityEngine.Vector3 scale = m_AnimPart.GetScale();
			pos += GameDefine.SCREEN_ORIGIN_POS;
			m_Card.GetCardRobo().SetPosition(pos.x, pos.y);
			m_Card.GetCardRobo().SetSize(640.0f * scale.x, false);
		}

		/// <summary>
		/// A touch during the reveal shows the card at once and lets the overlay end.
		/// </summary>
		private void SkipScreenAnim()
		{
			switch (m_State)
			{
				case STATE.CARD_IN:
					CardAppear();
					m_GetAnimSkip = true;
					break;

				case STATE.CARD_WAIT:
					m_GetAnimSkip = true;
					break;
			}
		}
	}
}
