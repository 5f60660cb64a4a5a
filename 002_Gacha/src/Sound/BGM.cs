/*
 * Numbers background tracks consecutively from zero; NUM is 26, counting the 24 numbered tracks
 * and two jingles, NONE is -1 outside that range, and BATTLE and MENU alias existing tracks.
 */
namespace Sound
{
	//	BGM定義
	public enum BGM
	{
		//	ノーマル
		BGM_001	= 0 ,
		BGM_002 ,
		BGM_003 ,
		BGM_004 ,
		BGM_005 ,
		BGM_006 ,
		BGM_007 ,
		BGM_008 ,
		BGM_009 ,
		BGM_010 ,
		BGM_011 ,
		BGM_012 ,
		BGM_013 ,
		BGM_014 ,
		BGM_015 ,
		BGM_016 ,
		BGM_017 ,
		BGM_018 ,
		BGM_019 ,
		BGM_020 ,
		BGM_021 ,
		BGM_022 ,
		BGM_023 ,
		BGM_024 ,
		//	その他
		BGM_BTL_JINGLE_WIN,		//	勝利
		BGM_BTL_JINGLE_LOSE,	//	敗北
		NUM,
		NONE			= -1 ,

		//	用途
		BATTLE	= BGM.BGM_003,	//	バトル
		MENU	= BGM.BGM_013,	//	メニュー
	}
}
