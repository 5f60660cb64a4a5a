namespace Gacha
{
	/// <summary>
	/// ガチャ起動演出.
	/// The machine sequence that opens a draw: the background and window come in, the nine number
	/// buttons light one after another, the enter key is pressed, the gauge fills and the loading
	/// window runs. Which variant of each piece plays depends on the rarity of the first prize and
	/// the roll rand (ShowResources.GetRarityIndex), so a high rarity can be hinted at. Update
	/// returns true once the sequence has ended; the card shows take over from there.
	/// </summary>
	public class StartUpShow
	{
		private enum STATE
		{
			WINDOW_IN = 0,
			NUMBER,
			ENTER,
			GAUGE,
			LOAD,
			ATTENTION,
			END,
		};

		private ShowResources m_ShowRes;
		private STATE m_State;
		private int m_Rarity;
		private int m_Rand;

		private int m_NumberIndex;
		private int m_NumberEnd;

		/// <summary>
		///  コンストラクタ
		/// </summary>
		public StartUpShow(ShowResources res, int rarity, int rand)
		{
			m_ShowRes = res;
			m_Rarity = rarity;
			m_Rand = rand;

			// The black cover from loading gives way to the machine.
			m_ShowRes.SetEnableSprite((int)ShowResources.SPRITE_ID.BLACK, false);

			Play((int)NORMAL_SPRITE.BG, true);
			Play(m_ShowRes.GetRarityIndex(RARITY_SPRITE.BACK, m_Rarity, m_Rand), true);
			Play((int)NORMAL_SPRITE.WINDOW, false);

			m_NumberIndex = m_ShowRes.GetRarityIndex(RARITY_SPRITE.NUMBER_START, m_Rarity, m_Rand);
			m_NumberEnd = m_ShowRes.GetRarityIndex(RARITY_SPRITE.NUMBER_END, m_Rarity, m_Rand);

			SoundPlayer.PlaySE(Sound.SE.SE050_MN_GACHA01);

			m_State = STATE.WINDOW_IN;
		}

		/// <summary>
		/// 起動演出更新
		/// </summary>
		public bool Update()
		{
			switch (m_State)
			{
				case STATE.WINDOW_IN:
					if (IsStepEnd((int)NORMAL_SPRITE.WINDOW))
					{
						NextStep(STATE.NUMBER);
						Play(m_NumberIndex, false);
						SoundPlayer.PlaySE(Sound.SE.SE051_MN_GACHA02);
					}
					break;

				case STATE.NUMBER:
					// The buttons light in order; each stays lit once its animation is done.
					if (IsStepEnd(m_NumberIndex))
					{
						if (m_NumberIndex < m_NumberEnd)
						{
							m_NumberIndex++;
							Play(m_NumberIndex, false);
							SoundPlayer.PlaySE(Sound.SE.SE051_MN_GACHA02);
						}
						else
						{
							NextStep(STATE.ENTER);
							Play(m_ShowRes.GetRarityIndex(RARITY_SPRITE.ENTER, m_Rarity, m_Rand), false);
							SoundPlayer.PlaySE(Sound.SE.SE052_MN_GACHA03);
						}
					}
					break;

				case STATE.ENTER:
					if (IsStepEnd(m_ShowRes.GetRarityIndex(RARITY_SPRITE.ENTER, m_Rarity, m_Rand)))
					{
						NextStep(STATE.GAUGE);
						Play(m_ShowRes.GetRarityIndex(RARITY_SPRITE.GAUGE, m_Rarity, m_Rand), false);
						SoundPlayer.PlaySE(Sound.SE.SE053_MN_GACHA04);
					}
					break;

				case STATE.GAUGE:
					if (IsStepEnd(m_ShowRes.GetRarityIndex(RARITY_SPRITE.GAUGE, m_Rarity, m_Rand)))
					{
						NextStep(STATE.LOAD);
						int load = m_ShowRes.GetRarityIndex(RARITY_SPRITE.LOAD, m_Rarity, m_Rand);
						Play(load, false);
						// The loading window matches the loading bar (load 1..3 -> window 1..3).
						Play(load - (int)NORMAL_SPRITE.LOAD + (int)NORMAL_SPRITE.LOAD_WIN, false);
						Play(m_Rarity >= 5 ? (int)NORMAL_SPRITE.LOAD_RED : (int)NORMAL_SPRITE.LOAD_BLUE, true);
						SoundPlayer.PlaySE(Sound.SE.SE054_MN_GACHA05);
					}
					break;

				case STATE.LOAD:
					if (IsStepEnd(m_ShowRes.GetRarityIndex(RARITY_SPRITE.LOAD, m_Rarity, m_Rand)))
					{
						// High rarities get the attention flash before the card.
						if (m_Rarity >= 5)
						{
							NextStep(STATE.ATTENTION);
							Play((int)NORMAL_SPRITE.ATTENTION, false);
							SoundPlayer.PlaySE(Sound.SE.SE058_MN_GACHA09);
						}
						else
						{
							Finish();
						}
					}
					break;

				case STATE.ATTENTION:
					if (IsStepEnd((int)NORMAL_SPRITE.ATTENTION))
					{
						Finish();
					}
					break;

				case STATE.END:
					return true;
			}

			return false;
		}

		private void NextStep(STATE state)
		{
			m_State = state;
		}

		/// <summary>
		/// Switches a piece on and plays it from its first frame.
		/// </summary>
		private void Play(int index, bool loop)
		{
			MenuSprite sprite = m_ShowRes.GetSprite(index);
			if (sprite == null)
			{
				return;
			}
			m_ShowRes.SetEnableSprite(index, true);
			sprite.Play(0, -1, loop);
		}

		private bool IsStepEnd(int index)
		{
			MenuSprite sprite = m_ShowRes.GetSprite(index);
			if (sprite == null)
			{
				return true;
			}
			return !sprite.IsAnimPlaying();
		}

		/// <summary>
		/// Puts the machine away; only the background stays for the card shows.
		/// </summary>
		private void Finish()
		{
			for (int i = (int)NORMAL_SPRITE.BACK; i < (int)NORMAL_SPRITE.NEXT_NUM; i++)
			{
				m_ShowRes.SetEnableSprite(i, false);
			}
			for (int i = (int)RARE_SPRITE.BACK; i < (int)RARE_SPRITE.NEXT_NUM; i++)
			{
				m_ShowRes.SetEnableSprite(i, false);
			}
			NextStep(STATE.END);
		}
	}
}
