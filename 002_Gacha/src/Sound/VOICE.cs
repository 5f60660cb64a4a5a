namespace Sound
{
  //	パイロットのボイス定義
  //	パイロットのIDで再生する
  public enum VOICE
  {
    //	ボイスの再生順
    UP	    = 0 , // 出撃時
	UP2     ,
    ATK1    ,     // 通常攻撃1
    ATK2    ,     // 通常攻撃2
    ATK3    ,     // 通常攻撃3
    DMG1    ,     // 被ダメ1
    DMG2    ,     // 被ダメ2
    DMG3    ,     // 被ダメ3
    SKL1    ,     // スキル
    SKL2    , 
    SKL3    ,   
    OUT     ,     // 戦勝
	GO		,		// てめーを生かして帰さねー
	START	,		// バトルスタート
	WIN		,		// 勝利
	LOSE	,		// 敗北
	CONT	,		// コンティニュー

    /// <summary>
    /// VOICE_NUM is 17, with UP at 0 and CONT at 16; inserting a member renumbers every later one.
    /// </summary>
    VOICE_NUM       // ボイスの総数
  }
}
