namespace Sound
{
	//	SE定義
	public enum SE
	{
		/// <summary>
		/// Values run from zero with no gaps, so SE001 is 0 and SE088 is 87; inserting an entry
		/// shifts every later number.
		/// </summary>
		SE001_SYS_START		= 0 ,	// ゲーム開始
		SE002_SYS_DECIDE	,		// 決定
		SE003_SYS_CANCEL	,		// キャンセル
		SE004_SYS_WINDOW	,		// ウィンドウ
		SE005_SYS_RING_OPEN	,		// リング展開
		SE006_SYS_RING_SLIDE,		// リングスライド
		SE007_SYS_MISSION	,		// 依頼確認
		SE008_BTL_PAUSE		,		// ポーズ
		SE009_BTL_COUNTDOWN	,		// カウントダウン
		SE010_BTL_ITEM		,		// 機体獲得
		SE011_BTL_NEAR1		,		// 格闘命中1
		SE012_BTL_NEAR2		,		// 格闘命中2
		SE013_BTL_NEAR3		,		// 格闘命中3
		SE014_BTL_GUN1		,	    // MG
		SE015_BTL_GUN2		,		// サイレント
		SE016_BTL_GUN3		,		// バルカン
		SE017_BTL_CANNON1	,		// 大砲
		SE018_BTL_CANNON2	,		// バズーカ
		SE019_BTL_CANNON3	,		// BOSS
		SE020_BTL_SHIELD	,		// シールド
		SE021_BTL_HIT1		,		// 被弾
		SE022_BTL_HIT2		,
		SE023_BTL_BURST1	,		// 爆発1
		SE024_BTL_BURST2	,		// 爆発2
		SE025_BTL_BURST3	,		// 爆発3
		SE026_BTL_JINGLE_WIN,		// 勝利
		SE027_BTL_JINGLE_LOSE,		// 敗北
		SE028_BTL_JINGLE_CONTINUE,	// コンティニュー
		SE029_BTL_WALK1		,		// 歩行1
		SE030_BTL_WALK2		,		// 歩行２
		SE031_BTL_WALK3		,		// 歩行3
		SE032_BTL_REINFORCE1,		// 増援1
		SE033_BTL_REINFORCE2,		// 増援2
		SE034_BTL_HEAL		,		// 回復
		SE035_BTL_LOCKON	  ,		// ロックオン
		SE036_BTL_WAYPOINT  ,		// 経路選択音
		SE037_BTL_WAY_DECIDE  ,		// 経路決定音
		SE038_RSLT_ITEM		,		// 機体表示
		SE039_RSLT_OPEN		,		// 星表示
		SE040_RSLT_LEVELUP1	,		// 機体獲得
		SE041_RSLT_LEVELUP2	,		// スキル解放
		SE042_MN_UPGRADE1	,		// 強化1
		SE043_MN_UPGRADE2	,		// 強化2
		SE044_MN_DEV1		,		// 開発1
		SE045_MN_DEV2		,		// 開発2
		SE046_MN_CHIP1		,		// 強化チップ1
		SE047_MN_CHIP2		,		// 強化チップ2
		SE048_MN_SELL		,		// 販売
		SE049_MN_GARAGE		,		// 機体表示
		/// <summary>
		/// SE050 to SE060 are eleven sounds with consecutive values 49 to 59.
		/// </summary>
		SE050_MN_GACHA01	,		// ガチャ時の表示
		SE051_MN_GACHA02	,
		SE052_MN_GACHA03	,
		SE053_MN_GACHA04	,
		SE054_MN_GACHA05	,
		SE055_MN_GACHA06	,
		SE056_MN_GACHA07	,
		SE057_MN_GACHA08	,
		SE058_MN_GACHA09	,
		SE059_MN_GACHA10	,
		SE060_MN_GACHA11	,
		SE061_MN_BUY		,		// 購入
		SE062_MN_GIFT		,		// ギフト
		SE063_SKILL_CUTIN	,		// スキルカットイン
		/// <summary>
		/// SE064 to SE076 are thirteen sounds, values 63 to 75.
		/// </summary>
		SE064_SKILL_01	,
		SE065_SKILL_02	,
		SE066_SKILL_03	,
		SE067_SKILL_04	,
		SE068_SKILL_05	,
		SE069_SKILL_06	,
		SE070_SKILL_07	,
		SE071_SKILL_08	,
		SE072_SKILL_09	,
		SE073_SKILL_10	,
		SE074_SKILL_11	,
		SE075_SKILL_12	,
		SE076_SKILL_13	,
		SE077_CB_1	,
		SE078_CB_2	,
		SE079_BTL_START	,		// バトル開始
		SE080_STORY_QUAKE	,		//	大きな揺れ
		SE081_STORY_ALERT	,		//	警告
		SE082_RAID_ALERT	,		//	レイド警告
		SE083_RAID_ALERT_RARE	,		//	レイド警告
		SE084_RAID_BOOT	,		//	レイドボス起動
		SE085_RAID_STUN	,		//	レイドスタン
		SE086_RAID_SPARK	,		//	レイド波紋
		SE087_RAID_MOVE	,		//	レイドボス浮き上がり
		SE088_RAID_DOWN	,		//	レイドボス着地
		/// <summary>
		/// NUM is 88 and must stay right after the last sound.
		/// </summary>
		NUM,			//	数
		/// <summary>
		/// Aliases to values 1, 2 and 3; placed before NUM they would make it 4.
		/// </summary>
		SYS_000 = SE002_SYS_DECIDE ,
		SYS_001 = SE003_SYS_CANCEL ,
		SYS_002 = SE004_SYS_WINDOW ,
		/// <summary>
		/// Minus one lies outside every sound index.
		/// </summary>
		NONE = -1 ,
	}
}
