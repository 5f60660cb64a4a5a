

//=================================================================
class ChipTable
{
	/// <summary>
	/// M_custom_tip.type_id values (the numbers MenuDetailDialog, DrawIcon.GetChipIconId and the
	/// equip-chip summary switch on).
	/// </summary>
	public enum ChipType
	{
		HP = 1,					// 耐久 (value1)
		POWER,					// 攻撃 (value1)
		SPEED,					// 機動 (value1)
		ALL,					// 全ステータス (value1..3)
		LIFE_UP,				// スキルレベル
		LIFE_BACK,				// スキルタイマー
		DAMAGE_DOWN,			// 弱点ガード
		PROTECT_LIMIT_BREAK,	// リミットブレイク (レベル上限)
		GET_MONEY,				// 獲得資金
		GET_EXP,				// 獲得経験値
	}

	//	=================================================================
	// Data GET
	public static M_custom_tip[] Get()
	{
		return (ParameterM_custom_tip.Get());
	}

	public static M_custom_tip Get(int chip_id)
	{
		return Get(chip_id.ToString());
	}

	public static M_custom_tip Get(string chip_id)
	{
		M_custom_tip[] beans = Get();
		int i, j=beans.Length;
		chip_id = chip_id.ToString();

		for(i=0; i<j; i++)
		{
			if(beans[i].id == chip_id)
				{
				return beans[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first attached-master row whose count equals chip_cnt, or null. A count that is
	/// not numeric makes int.Parse throw.
	/// </summary>
	public static M_custom_tip_attached GetM_custom_chip_attached(int chip_cnt)
	{
		M_custom_tip_attached[] afMaster = ParameterM_custom_tip_attached.Get();
		foreach( M_custom_tip_attached m_chip_attached in afMaster )
		{
			if (int.Parse( m_chip_attached.count ) == chip_cnt)
			{
				return m_chip_attached;
			}
		}
		return null;
	}
}
