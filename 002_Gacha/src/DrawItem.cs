/*
 * Defines DrawItem, which holds an int map keyed by the DATA enum so that pilots, robots, robot
 * plans, parts, chips and dog tags share one shape for sorting and display. Each
 * ConvertArgToDrawItem overload takes a master row or an owned record, looks up related tables and
 * managers, and writes its keys into an item that already exists. Each ConvertDrawItemToArg
 * overload copies some of those keys back into an owned record. The converters for owned robots,
 * parts and chips end by calling SetPrice, which reads the DATA_TYPE and id keys those converters
 * have just written. GetDataTypeEachIdKey tells callers which key holds an item's id for a given
 * DATA_TYPE.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Every value, whatever its meaning, is stored as an int in data. Flags are stored as 0 or 1,
/// enums by their numeric value, and ratios scaled by PERCENT_TO_INT. This lets one sort or filter
/// routine handle any kind of item by key alone.
/// </summary>
internal class DrawItem {
  /// <summary>
  /// Keys into data. Entries up to MAX take consecutive values from 0, so MAX equals the number of
  /// distinct keys. Set iterates 0 to MAX-1 and never sees MAX itself.
  /// </summary>
  public enum DATA{
    /// <summary>
    /// DATA_TYPE holds a DrawItem.DATA_TYPE value. SetPrice and GetDataTypeEachIdKey switch on it
    /// to choose which id key to read.
    /// </summary>
    DATA_TYPE       = 0                  /// データタイプ                @see enum DataType
    , PILOT_ID                           /// パイロットID
    , TRAILKRIEGER_ID                    /// トレイルクリーガーID
    , USER_TRAILKRIEGER_ID               /// トレイルクリーガーユーザーID
    , TRAILPLAN_ID                       /// トレイルプランID
    , USER_TRAILPLAN_ID                  /// トレイルプランユーザーID
    , PARTS_ID                           /// パーツID
    , USER_PARTS_ID                      /// パーツユーザーID
    , CHIP_ID                            /// チップID
    , USER_CHIP_ID                       /// チップユーザーID
    , DOGTAG_ID                          /// ドッグタグID
    , USER_DOGTAG_ID                     /// ドッグタグユーザーID

    , BATTLE_TYPE                        /// 出撃タイプ                 @see enum RobotType
    , LEVEL                              /// レベル
    , TOTAL_EXP                          /// 獲得経験値

    , LIFE                               /// 体力
    , ATTACK                             /// 攻撃
    , SPEED                              /// 機動
    , ACTIVE_SKILL_LEVEL                 /// アクティブスキルレベル

    , RARITY                             /// レアリティ

    , NAME_ID                            /// 名前IDリスト npcname
    , ZUKAN_ID                           /// ソートIDリスト dictionary_id
    , ZUKAN_STATE                        /// 図鑑状態             @see enum ZukanState

    , GET_EXP                            /// 獲得経験値

    , SLOT_NUM                           /// 装着可能なチップ数
    , EQUIP_NUM                          /// 装着しているチップ数

    , ROBO_TYPE                          /// トレイルのタイプ@              see enum ROBO_TYPE
    , PARTS_TYPE                         /// トレイルのパーツタイプ         see enum PARTS_TYPE

    , CHIP_TYPE                          /// チップタイプ   @see チップテーブル参照

    , ALL_UP                             /// 全ステータス上昇
    , SKILL_UP                           /// スキル上昇
    , WEAK_GARD                          /// 弱点ガード
    , LIMIT_BREAK                        /// リミットブレイク
    , OTHER_CHIP                         /// タイプ依存
    , TECHNIC                            /// 技量

    , NAME                               /// 名前
    , VALUE                              /// 値

    , INVITE_NUM                         /// 頭数

    , IS_BLANK                           /// 空白か
    , IS_FAVORITE                        /// お気に入りか
    , IS_NEW                             /// NEWアイコンを出すか
    , GET_ORDER                          /// 取得順
    , DRAW_INDEX                         /// 並び替え等でdata_list内のIndex変わる際に使われます

    , SELECTABLE                         /// 色制御用       @see enum SelectState

    , MONEY                              /// 制作費
    , SELL_PRICE                         /// 売却額
    , CALC_VALUE                         /// 計算結果用

    , SORT_PRIORITY                      /// サポートダイアログのソートの優先度  @see enum SortPriority
    , EXP_COMBINE                        // 合成時の獲得経験値 (combine sort and thumbnail)
    , IS_MISSING                         // 未入手か (robot library: 1 = no dictionary record)
    , IS_UNKNOWN                         // 不明か (dogtag library)
    , NUM                                // 所持数 (dogtag)
    , PARAM                              // 図鑑で表示するパラメータ (pilot library thumbnail)
    , DICTIONARY_NUMBER                  // 図鑑番号 (robot library thumbnail)

    , MAX                                /// データの最大数

    // Other names the list code uses for keys above; they sit after MAX so MAX stays the key count.
    , GENERAL                  = DATA_TYPE
    , IS_SELECTABLE            = SELECTABLE
    , KEY                      = USER_TRAILKRIEGER_ID
    , ROBOT_ID                 = TRAILKRIEGER_ID
    , USER_HAS_PILOT_ID        = PILOT_ID
    , USER_HAS_TRAILKRIEGER_ID = USER_TRAILKRIEGER_ID
  };

  /// <summary>
  /// The kind of item. DRAW_ values come from master rows and USER_HAS_ values from owned records,
  /// in pairs: DRAW_PILOT 0 and USER_HAS_PILOT 1, through DRAW_DOGTAG 10 and USER_HAS_DOGTAG 11.
  /// </summary>
  public enum DATA_TYPE{
    DRAW_PILOT = 0                       /// ドロー用       パイロット
    , USER_HAS_PILOT                     /// ドロー用       ユーザー所持パイロット
    , DRAW_TRAILKRIEGER                  /// ドロー用       トレイルクリーガー
    , USER_HAS_TRAILKRIEGER              /// ドロー用       ユーザー所持トレイルクリーガー
    , DRAW_TRAILPLAN                     /// ドロー用       トレイルプラン＝生産予定トレイルクリーガー
    , USER_HAS_TRAILPLAN                 /// ドロー用       ユーザー所持プロジェクト＝生産中トレイルクリーガー
    , DRAW_PARTS                         /// ドロー用       パーツ
    , USER_HAS_PARTS                     /// ドロー用       ユーザー所持トレイルクリーガー
    , DRAW_CHIP                          /// ドロー用       チップ
    , USER_HAS_CHIP                      /// ドロー用       ユーザー所持チップ
    , DRAW_DOGTAG                        /// ドロー用       ドッグタグ
    , USER_HAS_DOGTAG                    /// ドロー用       ユーザー所持ドッグタグ

    // 使っておらずおいてるだけの要素。
    , TAKEOFF                            /// ドロー用       出撃中
    , INVITE_BONUS                       /// ドロー用       部隊ボーナス
  };

  /// <summary>
  /// Colour and selection state stored under DATA.SELECTABLE. All converters set it to CAN (0).
  /// Plain states run 0 to 7. The numbered selection badges take value ranges, so a count can be
  /// added to the first value of a range.
  /// </summary>
  public enum SELECTABLE{
    /// <summary>
    /// Values for CAN through ALREADY_SELECT_BASE_GRAY_OUT run from 0 to 7 in declaration order.
    /// </summary>
    CAN = 0                              /// 選択可能
    , GRAY_OUT                           /// 選択不可・グレーアウト
    , ALREADY_SELECT                     /// 選択済み
    , ALREADY_SELECT_GRAY_OUT            /// 選択済み・グレーアウト
    , ALREADY_PARTY                      /// 出撃中
    , ALREADY_PARTY_GRAY_OUT             /// 出撃中・グレーアウト
    , ALREADY_SELECT_BASE                /// 選択済み カウントの左(起点)
    , ALREADY_SELECT_BASE_GRAY_OUT       /// 選択済み カウントの左(起点)・グレーアウト

    , ALREADY_SELECT_NUMBER = 11         /// 選択済み カウントの中1
    , ALREADY_SELECT_NUMBER_END = 20     /// 選択済み カウントの中 xx ← range

    , ALREADY_SELECT_NUMBER_GRAY_OUT     /// 選択済み・グレーアウト カウントの中1
    , ALREADY_SELECT_NUMBER_END_GRAY_OUT = 30  /// 選択済み・グレーアウト カウントの中 xx ← range

    , ALREADY_PARTY_LEADER = 40      /// 出撃中部隊リーダー ※未使用  
    , ALREADY_PARTY_MEMBER           /// 出撃中部隊メンバー ※未使用
    , ALREADY_PARTY_MEMBER_END = 44  /// 出撃中部隊メンバー --

    , ALREADY_PARTY_LEADER_GRAY_OUT  = 45  /// 出撃中部隊リーダー・グレーアウト ※未使用
    , ALREADY_PARTY_MEMBER_GRAY_OUT        /// 出撃中部隊メンバー・グレーアウト ※未使用
    , ALREADY_PARTY_MEMBER_END_GRAY_OUT = 9 /// 出撃中部隊メンバー・グレーアウト --
  };

  /// <summary>
  /// Stored under DATA.ZUKAN_STATE as CLOSE 0, HALF 1 or FULL 2. No converter in this class sets
  /// that key.
  /// </summary>
  public enum ZUKAN_STATE {
      CLOSE                /// 全閉
      , HALF               /// 半開
      , FULL               /// 全開
  };

  /// <summary>
  /// Keys of data under the names the sell list uses; each is the DATA key of that value.
  /// </summary>
  public enum DATA_INDEX {
    /// <summary>
    /// Because each member equals a DATA key, item.data[(int)DATA_INDEX._PRICE] reads the same
    /// entry as item.data[(int)DATA.SELL_PRICE].
    /// </summary>
    _TYPE       = (int)DATA.DATA_TYPE
    , _TRAIL_ID = (int)DATA.USER_TRAILKRIEGER_ID
    , _PARTS_ID = (int)DATA.USER_PARTS_ID
    , _CHIP_ID  = (int)DATA.USER_CHIP_ID
    , _PRICE    = (int)DATA.SELL_PRICE
    , _RARITY   = (int)DATA.RARITY
  };

  /// <summary>
  /// Pilot kinds stored under DATA.DATA_TYPE that the pilot list opens a detail view for.
  /// </summary>
  public enum TYPE {
    /// <summary>
    /// These values equal DRAW_PILOT (0) and USER_HAS_PILOT (1), so they compare directly with the
    /// int stored under DATA.DATA_TYPE.
    /// </summary>
    MATERIAL_PILOT_NORMAL      = (int)DATA_TYPE.DRAW_PILOT
    , MATERIAL_PILOT_CHALLENGE = (int)DATA_TYPE.USER_HAS_PILOT
  };

  /// <summary>
  /// Stored under DATA.SORT_PRIORITY. Values rise from MOST_UP 0 to MOST_DOWN 4, and the existing
  /// comments order them from first to last. Every converter writes DEFAULT (2), so the priority
  /// only changes when a caller overwrites it.
  /// </summary>
  public enum SORT_PRIORITY{              /// ソートの優先度
    MOST_UP = 0                           /// 最優先    データが存在しない要素等
    , MORE_UP                             /// 優先      確定した要素 DrawIndex等
    , DEFAULT                             /// 基準      
    , MORE_DOWN                           /// 後おき    サポートダイアログ対象パイロット
    , MOST_DOWN                           /// 優先度    サポートダイアログ対象パイロットで未所有等
  };

  /// <summary>
  /// Map from (int)DATA key to value. A key is present only if a converter or caller wrote it.
  /// Reading a missing key through the indexer throws KeyNotFoundException, so code that reads a
  /// key a converter did not set must check ContainsKey first.
  /// </summary>
  public Dictionary< int, int > data;

  /// <summary>
  /// Starts with an empty map. A converter or Set has to fill it before SetPrice or any
  /// ConvertDrawItemToArg reads it.
  /// </summary>
  public DrawItem(){
    data = new Dictionary< int, int >();
  }

  /// <summary>
  /// Copy constructor. The new item gets its own dictionary, and set_item's int values are copied
  /// into it. Later writes to either item do not show in the other.
  /// </summary>
  public DrawItem( DrawItem set_item, bool is_blank = false ){
    data = new Dictionary< int, int >();

    // The map is created first because Set writes into it through the indexer.
    Set( set_item, is_blank );
  }

  /// <summary>
  /// Scale for ratio stats, so that a ratio of 1.0 is stored as 10000 and 0.25 as 2500.
  /// </summary>
  public static readonly decimal PERCENT_TO_INT = 10000;         /// 10000 For 10000p

  /// 所持情報をセットします
  /// @param item        DrawItem
  /// @param is_blank    空白か
  public void Set( DrawItem item, bool is_blank = false ){
    // Only keys from 0 to MAX-1 are copied. The alias names after MAX share those values, so they
    // are covered as well.
    for ( int i = 0; i < (int)DATA.MAX; ++i ){
      // Keys missing from item are skipped, and this item keeps whatever value it already had for
      // them. Set therefore merges into this item rather than replacing its map.
      if ( item.data.ContainsKey( i ) ){
        // The indexer adds the key or overwrites it, so a duplicate key never throws here.
        data[ i ] = item.data[ i ];
      }
    }
    // When is_blank is false, nothing is written, and an IS_BLANK of 1 copied from item stays 1.
    if ( is_blank ){
      data[ (int)DATA.IS_BLANK ] = 1;
    }
  }

  /// 売却額を算出します
  /// @param item        DrawItem
  public static void SetPrice( ref DrawItem item ){
    // Stays 0 for any kind the switch does not price. Master (DRAW_) items and pilots therefore
    // end up with SELL_PRICE 0.
    int calc_money = 0;
    // The item must already have DATA_TYPE, or this read throws. For this reason the owned-item
    // converters call SetPrice last, after writing DATA_TYPE and the id keys.
    switch(
      (DATA_TYPE)item.data[ (int)DrawItem.DATA.DATA_TYPE ]
    ){
    case DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER:
      // The owned robot is fetched from UserHasTrailKriegerManager by its user id, and the
      // manager's GetSellMoney computes the price.
      calc_money += UserHasTrailKriegerManager.GetSellMoney(
                                                 UserHasTrailKriegerManager.Get(
                                                  item.data[ (int)DrawItem.DATA.USER_TRAILKRIEGER_ID ]
                                                              )
                                               );
      break;
    // Parts are priced from the master row found by PARTS_ID, which the table takes as a string.
    case DrawItem.DATA_TYPE.USER_HAS_PARTS:
      M_robot_parts parts = RobotPartsTable.Get(
        item.data[ (int)DrawItem.DATA.PARTS_ID ].ToString()
      );
      // When no master row exists for the id, the parts add nothing and the price stays 0.
      if ( parts != null ){
        // sell_money is stored as text and must parse as an int, or int.Parse throws.
        calc_money += int.Parse( parts.sell_money );
      }
      break;
    // Chips are priced in the same way from the chip master, looked up by the int CHIP_ID.
    case DrawItem.DATA_TYPE.USER_HAS_CHIP:
      M_custom_tip chip = ChipTable.Get(
                            item.data[ (int)DrawItem.DATA.CHIP_ID ]
                          );
      if ( chip != null ){
        calc_money += int.Parse( chip.sell_money );
      }
      break;
    default:break;
    }

    // Always written, so SELL_PRICE is present after any call, as 0 when nothing matched.
    item.data[ (int)DrawItem.DATA.SELL_PRICE ] = calc_money;
  }

  /// パイロット用（マスター）ドロー変換前データ->使用時データ
  /// @param data        DrawItemデータPointer
  /// @param pilot       パイロットデータ
  public static void ConvertArgToDrawItem( M_pilot_rarity pilot,
                                    ref DrawItem item, int level = 1 ){

    // Reads the pilot master row for list order and dictionary number, and the stat row for this
    // rarity and level. The level is passed as text, so level 1 looks up "1".
    M_pilot pilot_data = PilotTable.GetPilot( pilot.pilot_id );
    M_pilot_param param = PilotParamTable.Get(
                                   pilot.pilot_id, pilot.rarity, level.ToString()
                                 );
                                 
    // Master pilot. There is no owned instance yet, so TOTAL_EXP, IS_NEW and GET_ORDER are fixed
    // at 0 below.
    item.data[ (int)DrawItem.DATA.DATA_TYPE ]        = (int)DrawItem.DATA_TYPE.DRAW_PILOT;
    item.data[ (int)DrawItem.DATA.PILOT_ID ]         = int.Parse( pilot.pilot_id );
    item.data[ (int)DrawItem.DATA.RARITY ]           = int.Parse( pilot.rarity );
    item.data[ (int)DrawItem.DATA.PILOT_ID ]         = int.Parse( pilot.pilot_id );
    item.data[ (int)DrawItem.DATA.BATTLE_TYPE ]      = int.Parse( pilot.attr_id );
    item.data[ (int)DrawItem.DATA.LEVEL ]            = level;
    item.data[ (int)DrawItem.DATA.TOTAL_EXP ]        = 0;
    // Ratios are parsed with the invariant culture, so "1.15" reads with a dot on any device
    // locale. Going through decimal before scaling keeps 1.15 at exactly 11500 after the cast
    // truncates. The double product 1.15 * 10000 falls just below 11500.
    item.data[ (int)DrawItem.DATA.LIFE ]             = (int)( (decimal)double.Parse( param.vitality_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture ) * PERCENT_TO_INT );
    item.data[ (int)DrawItem.DATA.ATTACK ]           = (int)( (decimal)double.Parse( param.attack_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture ) * PERCENT_TO_INT );
    item.data[ (int)DrawItem.DATA.SPEED ]            = (int)( (decimal)double.Parse( param.mobility_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture ) * PERCENT_TO_INT );
    item.data[ (int)DrawItem.DATA.TECHNIC ]          = (int)( (decimal)double.Parse(param.technique, System.Globalization.CultureInfo.InvariantCulture) * PERCENT_TO_INT);
    // NAME_ID takes the reading-order number from the master, which gives sorting by name as an
    // int.
    item.data[ (int)DrawItem.DATA.NAME_ID ]          = int.Parse( pilot_data.list_order_yomi_kana );
    // ZUKAN_ID is the master's dictionary number, or the pilot id when no master row was found.
    if ( pilot_data != null ){
      item.data[ (int)DrawItem.DATA.ZUKAN_ID ]       = int.Parse( pilot_data.dictionary_number );
    }else{
      item.data[ (int)DrawItem.DATA.ZUKAN_ID ]       = int.Parse( pilot.pilot_id );
    }
    item.data[ (int)DrawItem.DATA.IS_BLANK ]         = 0;
    item.data[ (int)DrawItem.DATA.IS_FAVORITE ]      = 0;
    item.data[ (int)DrawItem.DATA.IS_NEW ]           = 0;
    item.data[ (int)DrawItem.DATA.GET_ORDER ]        = 0;
    // A list index is never negative, so -1 marks an item that has not been placed yet.
    item.data[ (int)DrawItem.DATA.DRAW_INDEX ]       = -1;
    item.data[ (int)DrawItem.DATA.SELECTABLE ]       = 0;
    // Every converter starts items at DEFAULT; callers raise or lower the priority afterwards.
    item.data[ (int)DrawItem.DATA.SORT_PRIORITY ]    = (int)DrawItem.SORT_PRIORITY.DEFAULT;
  }

  /// パイロット用所持データ変換前データ->使用時データ
  /// @param data        DrawItemデータPointer
  /// @param pilot       パイロットデータ
  public static void ConvertArgToDrawItem( T_user_has_pilot pilot,
                                           ref DrawItem item ){
    // Three lookups are needed: the pilot master for name order and dictionary number, the rarity
    // row for attr_id, and the stat row for the owned pilot's current level.
    M_pilot pilot_data = PilotTable.GetPilot( pilot.pilot_id );
    M_pilot_rarity pilot_master = PilotTable.Get(
                                               pilot.pilot_id, pilot.rarity
                                             );
    M_pilot_param param = PilotParamTable.Get(
                                   pilot.pilot_id, pilot.rarity, pilot.level
                                 );

    item.data[ (int)DrawItem.DATA.DATA_TYPE ]        = (int)DrawItem.DATA_TYPE.USER_HAS_PILOT;
    item.data[ (int)DrawItem.DATA.PILOT_ID ]         = int.Parse( pilot.pilot_id );
    item.data[ (int)DrawItem.DATA.RARITY ]           = int.Parse( pilot.rarity );
    // Unlike the master-pilot overload, attr_id comes from the rarity master row rather than from
    // the owned record.
    item.data[ (int)DrawItem.DATA.BATTLE_TYPE ]      = int.Parse( pilot_master.attr_id );
    item.data[ (int)DrawItem.DATA.LEVEL ]            = int.Parse( pilot.level );
    item.data[ (int)DrawItem.DATA.TOTAL_EXP ]        = int.Parse( pilot.total_exp );
    // Scaled in the same way as the master overload, so ratio stats from both overloads compare on
    // the same 10000-based scale.
    item.data[ (int)DrawItem.DATA.LIFE ]             = (int)( (decimal)double.Parse( param.vitality_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture ) * PERCENT_TO_INT );
    item.data[ (int)DrawItem.DATA.ATTACK ]           = (int)( (decimal)double.Parse( param.attack_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture ) * PERCENT_TO_INT );
    item.data[ (int)DrawItem.DATA.SPEED ]            = (int)( (decimal)double.Parse( param.mobility_multiple_ratio, System.Globalization.CultureInfo.InvariantCulture )  * PERCENT_TO_INT );
    item.data[ (int)DrawItem.DATA.TECHNIC ]          = (int)( (decimal)double.Parse(param.technique, System.Globalization.CultureInfo.InvariantCulture) * PERCENT_TO_INT);
    item.data[ (int)DrawItem.DATA.NAME_ID ]          = int.Parse( pilot_data.list_order_yomi_kana );
    if ( pilot_data != null ){
      item.data[ (int)DrawItem.DATA.ZUKAN_ID ]       = int.Parse( pilot_data.dictionary_number );
    }else{
      item.data[ (int)DrawItem.DATA.ZUKAN_ID ]       = int.Parse( pilot.pilot_id );
    }
    item.data[ (int)DrawItem.DATA.IS_BLANK ]         = 0;
    item.data[ (int)DrawItem.DATA.IS_FAVORITE ]      = 0;
    // is_new is a bool on the record, stored here as 1 or 0 for the NEW icon.
    item.data[ (int)DrawItem.DATA.IS_NEW ]           = ( pilot.is_new ) ? 1 : 0;
    // create_at must be an integer string, or int.Parse throws. As an int it sorts items by
    // acquisition order.
    item.data[ (int)DrawItem.DATA.GET_ORDER ]        = int.Parse( pilot.create_at );
    item.data[ (int)DrawItem.DATA.DRAW_INDEX ]       = -1;
    item.data[ (int)DrawItem.DATA.SELECTABLE ]       = 0;
    item.data[ (int)DrawItem.DATA.SORT_PRIORITY ]    = (int)DrawItem.SORT_PRIORITY.DEFAULT;
  }

  /// パイロット用データ変換 使用時データ->変換後データ
  /// @param item        DrawItemデータPointer
  /// @param pilot       パイロットデータ
  public static void ConvertDrawItemToArg( DrawItem item,
                                           ref T_user_has_pilot pilot ){

    // Only these five fields are written back. is_new and the stat keys are not written, so those
    // fields keep their old values on the record that was passed in.
    pilot.rarity      = item.data[ (int)DrawItem.DATA.RARITY ].ToString();
    pilot.pilot_id    = item.data[ (int)DrawItem.DATA.PILOT_ID ].ToString();
    pilot.level       = item.data[ (int)DrawItem.DATA.LEVEL ].ToString();
    pilot.total_exp   = item.data[ (int)DrawItem.DATA.TOTAL_EXP ].ToString();
    // GET_ORDER goes back into create_at as text, which is the reverse of the int.Parse in the
    // matching converter.
    pilot.create_at   = item.data[ (int)DrawItem.DATA.GET_ORDER ].ToString();
  }


  /// トレイルクリーガー用ドロー変換前データ->使用時データ
  /// @param item        DrawItemデータPointer
  /// @param trailkrieger M_robot
  public static void ConvertArgToDrawItem( M_robot trailkrieger,
                                    ref DrawItem item, int level = 1){
    // Robot stats are looked up by robot id and level text. They are stored as raw ints, not as
    // scaled ratios like pilot stats.
    M_robot_param param = RobotParamTable.Get(
                                   trailkrieger.id, level.ToString()
                                 );

    item.data[ (int)DrawItem.DATA.DATA_TYPE ]         = (int)DrawItem.DATA_TYPE.DRAW_TRAILKRIEGER;
    item.data[ (int)DrawItem.DATA.TRAILKRIEGER_ID ]   = int.Parse( trailkrieger.id );
    // A master robot has no owned instance, so its user id (also read through the KEY and
    // USER_HAS_TRAILKRIEGER_ID aliases) is 0.
    item.data[ (int)DrawItem.DATA.USER_TRAILKRIEGER_ID ]  = 0;
    item.data[ (int)DrawItem.DATA.RARITY ]            = int.Parse( trailkrieger.rarity );
    item.data[ (int)DrawItem.DATA.BATTLE_TYPE ]       = int.Parse( trailkrieger.attr_id );
    item.data[ (int)DrawItem.DATA.LEVEL ]             = level;
    item.data[ (int)DrawItem.DATA.TOTAL_EXP ]         = 0;
    item.data[ (int)DrawItem.DATA.LIFE ]              = int.Parse(param.vitality);
    item.data[ (int)DrawItem.DATA.ATTACK ]            = int.Parse(param.attack);
    item.data[ (int)DrawItem.DATA.SPEED ]             = int.Parse(param.mobility);
    // Chip slot and equip counts start at 0 and the skill level starts at 1, because nothing is
    // equipped or upgraded on a master row.
    item.data[ (int)DrawItem.DATA.ACTIVE_SKILL_LEVEL ]= 1;
    item.data[ (int)DrawItem.DATA.SLOT_NUM ]          = 0;
    item.data[ (int)DrawItem.DATA.EQUIP_NUM ]         = 0;
    item.data[ (int)DrawItem.DATA.IS_FAVORITE ]       = 0;
    item.data[ (int)DrawItem.DATA.NAME_ID ]           = int.Parse(trailkrieger.list_order_yomi_kana);
    item.data[ (int)DrawItem.DATA.ZUKAN_ID ]          = int.Parse(trailkrieger.dictionary_number);
    item.data[ (int)DrawItem.DATA.IS_BLANK ]          = 0;
    item.data[ (int)DrawItem.DATA.GET_ORDER ]         = 0;
    item.data[ (int)DrawItem.DATA.DRAW_INDEX ]        = -1;
    item.data[ (int)DrawItem.DATA.SELECTABLE ]        = 0;
    // Written directly as 0 instead of calling SetPrice, which would also give 0 for a
    // DRAW_TRAILKRIEGER item.
    item.data[ (int)DrawItem.DATA.SELL_PRICE ]        = 0;
    item.data[ (int)DrawItem.DATA.SORT_PRIORITY ]     = (int)DrawItem.SORT_PRIORITY.DEFAULT;
  }

  /// トレイルクリーガー用所持データ変換前データ->使用時データ
  /// @param item        DrawItemデータPointer
  /// @param trailkrieger T_user_has_robot
  public static void ConvertArgToDrawItem( T_user_has_robot trailkrieger,
                                           ref DrawItem item ) {
    // Rarity, attribute and sort numbers come from the master row. The stats come from the
    // manager's GetParamWithChip, computed for this owned robot.
    M_robot robot = RobotTable.Get( trailkrieger.trail_id );
    ParamCalc.Param param = UserHasTrailKriegerManager.GetParamWithChip(trailkrieger);

    item.data[ (int)DrawItem.DATA.DATA_TYPE ]         = (int)DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER;
    item.data[ (int)DrawItem.DATA.TRAILKRIEGER_ID ]   = int.Parse( trailkrieger.trail_id );
    item.data[ (int)DrawItem.DATA.USER_TRAILKRIEGER_ID ]  = int.Parse( trailkrieger.user_trail_id );
    item.data[ (int)DrawItem.DATA.RARITY ]            = int.Parse( robot.rarity );
    item.data[ (int)DrawItem.DATA.BATTLE_TYPE ]       = int.Parse( robot.attr_id );
    item.data[ (int)DrawItem.DATA.LEVEL ]             = int.Parse( trailkrieger.trail_level );
    item.data[ (int)DrawItem.DATA.TOTAL_EXP ]         = int.Parse (trailkrieger.total_exp ) ;
    // The computed stats are cast to int, which drops any fraction: 123.9 is stored as 123.
    item.data[ (int)DrawItem.DATA.LIFE ]              = (int)( param.life );
    item.data[ (int)DrawItem.DATA.ATTACK ]            = (int)( param.attack );
    item.data[ (int)DrawItem.DATA.SPEED ]             = (int)( param.speed );
    item.data[ (int)DrawItem.DATA.ACTIVE_SKILL_LEVEL ]= int.Parse( trailkrieger.skill_level );
    item.data[ (int)DrawItem.DATA.SLOT_NUM ]          = int.Parse(trailkrieger.custom_tip_slot);
    // The equipped count comes from the manager, while the slot count comes from the record's
    // custom_tip_slot.
    item.data[ (int)DrawItem.DATA.EQUIP_NUM ]         = UserHasTrailKriegerManager.GetEquipChipNum(trailkrieger);
    // is_protected is text. bool.Parse accepts "true" or "false" in any case and throws on
    // anything else. The value is stored as the favourite flag.
    item.data[ (int)DrawItem.DATA.IS_FAVORITE ]       = ( bool.Parse( trailkrieger.is_protected ) ) ? 1 : 0;
    item.data[ (int)DrawItem.DATA.NAME_ID ]           = int.Parse(robot.list_order_yomi_kana);
    item.data[ (int)DrawItem.DATA.ZUKAN_ID ]          = int.Parse(robot.dictionary_number);
    item.data[ (int)DrawItem.DATA.IS_BLANK ]          = 0;
    item.data[ (int)DrawItem.DATA.GET_ORDER ]         = int.Parse( trailkrieger.create_at );
    item.data[ (int)DrawItem.DATA.DRAW_INDEX ]        = -1;
    item.data[ (int)DrawItem.DATA.SELECTABLE ]        = 0;
    item.data[ (int)DrawItem.DATA.SORT_PRIORITY ]     = (int)DrawItem.SORT_PRIORITY.DEFAULT;

    // Runs last because SetPrice reads DATA_TYPE and USER_TRAILKRIEGER_ID, which are set above.
    SetPrice( ref item );
  }

  /// トレイルクリーガー用所持データ変換前データ->変換後データ
  /// @param item        DrawItemデータPointer
  /// @param trailkrieger T_user_has_robot
  public static void ConvertDrawItemToArg( DrawItem item,
                                           ref T_user_has_robot trailkrieger ){

    // The robot is looked up by the item's user id. The fields written below come only from the
    // item.
    T_user_has_robot work = UserHasTrailKriegerManager.Get(
                                   item.data[ (int)DrawItem.DATA.USER_TRAILKRIEGER_ID ]
                                 );
    trailkrieger.trail_id         = item.data[ (int)DrawItem.DATA.TRAILKRIEGER_ID ].ToString();
    trailkrieger.user_trail_id    = item.data[ (int)DrawItem.DATA.USER_TRAILKRIEGER_ID ].ToString();
    trailkrieger.trail_level      = item.data[ (int)DrawItem.DATA.LEVEL ].ToString();
    trailkrieger.total_exp        = item.data[ (int)DrawItem.DATA.TOTAL_EXP ].ToString();
    trailkrieger.skill_level      = item.data[ (int)DrawItem.DATA.ACTIVE_SKILL_LEVEL ].ToString();
    trailkrieger.custom_tip_slot  = item.data[ (int)DrawItem.DATA.SLOT_NUM ].ToString();
    // The favourite flag goes back as the lowercase "true" or "false" that bool.Parse reads in the
    // forward converter. Any non-zero value counts as true.
    trailkrieger.is_protected     = ( item.data[ (int)DrawItem.DATA.IS_FAVORITE ] == 0 ) ? "false" : "true";
    // Stats, rarity and EQUIP_NUM are not written back, since the record's own fields above are
    // enough to rebuild them.
    trailkrieger.create_at        = item.data[ (int)DrawItem.DATA.GET_ORDER ].ToString();
  }


  /// トレイルプラン用所持データ変換前データ->使用時データ
  /// @param item        DrawItemデータPointer
  /// @param plan        T_user_has_robot_plan
  public static void ConvertArgToDrawItem( T_user_has_robot_plan plan,
                                    ref DrawItem item ){

    // A plan has no level of its own, so stats are taken at level "1".
    M_robot robot = RobotTable.Get( plan.robot_id );
    M_robot_param param = RobotParamTable.Get( plan.robot_id, "1" );

    // This overload sets no LEVEL, TOTAL_EXP, DRAW_INDEX or IS_BLANK, so those keys exist only if
    // the item already had them.
    item.data[ (int)DrawItem.DATA.DATA_TYPE ]         = (int)DrawItem.DATA_TYPE.USER_HAS_TRAILPLAN;
    item.data[ (int)DrawItem.DATA.TRAILPLAN_ID ]      = int.Parse( plan.robot_id );
    // a plan's owned key is its robot id too (UserHasTrailPlanManager.Get looks plans up by it)
    item.data[ (int)DrawItem.DATA.USER_TRAILPLAN_ID ] = int.Parse( plan.robot_id );
    item.data[ (int)DrawItem.DATA.RARITY ]            = int.Parse( robot.rarity );
    item.data[ (int)DrawItem.DATA.BATTLE_TYPE ]       = int.Parse( robot.attr_id );
    item.data[ (int)DrawItem.DATA.LIFE ]              = int.Parse( param.vitality );
    item.data[ (int)DrawItem.DATA.ATTACK ]            = int.Parse( param.attack );
    item.data[ (int)DrawItem.DATA.SPEED ]             = int.Parse( param.mobility );
    item.data[ (int)DrawItem.DATA.ZUKAN_ID ]          = int.Parse( robot.dictionary_number );
    item.data[ (int)DrawItem.DATA.GET_ORDER ]         = int.Parse( plan.create_at );
    // MONEY holds the master's production cost as an int, for display and sorting of plans.
    item.data[ (int)DrawItem.DATA.MONEY ]             = int.Parse( robot.produce_money );
    item.data[ (int)DrawItem.DATA.SELECTABLE ]        = 0;
    item.data[ (int)DrawItem.DATA.SORT_PRIORITY ]     = (int)DrawItem.SORT_PRIORITY.DEFAULT;
  }

  /// トレイルプラン用データ変換 使用時データ->変換後データ
  /// @param item        DrawItemデータPointer
  /// @param trailplan     T_User_Has_Trailプラン
  public static void ConvertDrawItemToArg( DrawItem item,
                                           ref T_user_has_robot_plan trailplan ){

    // Only the robot id and creation order make up a plan record here. Both come from keys the
    // forward converter sets from the same fields.
    trailplan.robot_id    = item.data[ (int)DrawItem.DATA.TRAILPLAN_ID ].ToString();
    trailplan.create_at   = item.data[ (int)DrawItem.DATA.GET_ORDER ].ToString();
  }

  /// パーツ用ドロー変換前データ->使用時データ
  /// @param item        DrawItemデータPointer
  /// @param parts       M_robot_parts
  public static void ConvertArgToDrawItem( M_robot_parts parts,
                                    ref DrawItem item, int level = 1){

    // Master parts have no owned instance, so USER_PARTS_ID is 0.
    item.data[ (int)DrawItem.DATA.DATA_TYPE ]         = (int)DrawItem.DATA_TYPE.DRAW_PARTS;
    item.data[ (int)DrawItem.DATA.PARTS_ID ]          = int.Parse( parts.id );
    item.data[ (int)DrawItem.DATA.USER_PARTS_ID ]     = 0;
    item.data[ (int)DrawItem.DATA.RARITY ]            = int.Parse( parts.rarity );
    int tmp_attr_id = 0;
    // TryParse sets tmp_attr_id to 0 when attr_id is not a number, and the next line also maps -1
    // to 0. So "3" gives 3, while "-1" and "" both give 0.
    int.TryParse( parts.attr_id, out tmp_attr_id);
    if(tmp_attr_id == -1){tmp_attr_id = 0;}
    item.data[ (int)DrawItem.DATA.BATTLE_TYPE ]       = tmp_attr_id;
    item.data[ (int)DrawItem.DATA.IS_FAVORITE ]       = 0;
    // ROBO_TYPE holds the icon id chosen for this parts id, not a value read from the row.
    item.data[ (int)DrawItem.DATA.ROBO_TYPE ]         = DrawIcon.GetPartsIconId( int.Parse( parts.id ) );
    // PARTS_TYPE is taken from the parts table's classification of this row.
    item.data[ (int)DrawItem.DATA.PARTS_TYPE ]        = RobotPartsTable.GetPartsType( parts );
    item.data[ (int)DrawItem.DATA.GET_ORDER ]         = 0;
    item.data[ (int)DrawItem.DATA.DRAW_INDEX ]        = -1;
    item.data[ (int)DrawItem.DATA.SELECTABLE ]        = 0;
    item.data[ (int)DrawItem.DATA.SELL_PRICE ]        = 0;
    item.data[ (int)DrawItem.DATA.SORT_PRIORITY ]     = (int)DrawItem.SORT_PRIORITY.DEFAULT;
  }

  /// パーツ用所持データ変換前データ->使用時データ
  /// @param item        DrawItemデータPointer
  /// @param user_parts  T_user_has_robot_parts
  public static void ConvertArgToDrawItem( T_user_has_robot_parts user_parts,
                                           ref DrawItem item ){
    // Rarity, attribute and type come from the master row found by the owned record's parts id.
    M_robot_parts parts = RobotPartsTable.Get( user_parts.robot_parts_id );

    item.data[ (int)DrawItem.DATA.DATA_TYPE ]         = (int)DrawItem.DATA_TYPE.USER_HAS_PARTS;
    item.data[ (int)DrawItem.DATA.PARTS_ID ]          = int.Parse( user_parts.robot_parts_id );
    item.data[ (int)DrawItem.DATA.USER_PARTS_ID ]     = int.Parse( user_parts.user_has_robot_parts_id );
    item.data[ (int)DrawItem.DATA.RARITY ]            = int.Parse( parts.rarity );
    int tmp_attr_id = 0;
    // Same attribute handling as the master overload: an unparsable value or -1 is stored as 0.
    int.TryParse( parts.attr_id, out tmp_attr_id);
    if(tmp_attr_id == -1){tmp_attr_id = 0;}
    item.data[ (int)DrawItem.DATA.BATTLE_TYPE ]       = tmp_attr_id;
    item.data[ (int)DrawItem.DATA.ROBO_TYPE ]         = DrawIcon.GetPartsIconId( int.Parse( parts.id ) );
    item.data[ (int)DrawItem.DATA.PARTS_TYPE ]        = RobotPartsTable.GetPartsType( parts );
    item.data[ (int)DrawItem.DATA.GET_ORDER ]         = int.Parse( user_parts.create_at );
    item.data[ (int)DrawItem.DATA.DRAW_INDEX ]        = -1;
    item.data[ (int)DrawItem.DATA.SELECTABLE ]        = 0;
    item.data[ (int)DrawItem.DATA.SORT_PRIORITY ]     = (int)DrawItem.SORT_PRIORITY.DEFAULT;

    // Runs last because SetPrice reads DATA_TYPE and PARTS_ID, both written above.
    SetPrice( ref item );
  }

  /// パーツ用データ変換 使用時データ->変換後データ
  /// @param item        DrawItemデータPointer
  /// @param parts       T_user_has_robot_parts
  public static void ConvertDrawItemToArg( DrawItem item,
                                           ref T_user_has_robot_parts parts ){
    // Writes back the ids and the creation order. BATTLE_TYPE, ROBO_TYPE and PARTS_TYPE come from
    // the master, so they are not written.
    parts.robot_parts_id       = item.data[ (int)DrawItem.DATA.PARTS_ID ].ToString();
    parts.user_has_robot_parts_id  = item.data[ (int)DrawItem.DATA.USER_PARTS_ID ].ToString();
    parts.create_at       = item.data[ (int)DrawItem.DATA.GET_ORDER ].ToString();
  }

  /// チップ用データ変換 ドローサーチ用ドロー変換前データ->使用時にソートに使われるデータ
  /// @param item        DrawItemデータPointer
  /// @param chip        M_custom_tip
  public static void ConvertArgToDrawItem( M_custom_tip chip,
                                    ref DrawItem item, int level = 1){
    ParamCalc.Param param = new ParamCalc.Param();
    // Master chip with no owned instance, so USER_CHIP_ID is 0 and the favourite flag is 0.
    item.data[ (int)DrawItem.DATA.DATA_TYPE ]         = (int)DrawItem.DATA_TYPE.DRAW_CHIP;
    item.data[ (int)DrawItem.DATA.CHIP_ID ]           = int.Parse( chip.id );
    item.data[ (int)DrawItem.DATA.USER_CHIP_ID ]      = 0;
    item.data[ (int)DrawItem.DATA.RARITY ]            = int.Parse( chip.rarity );
    // Stat bonuses come from the chip manager and are cast to int, which drops fractions.
    item.data[ (int)DrawItem.DATA.LIFE ]              = (int)UserHasChipManager.GetChipValue( chip, UserHasChipManager.ChipUpValue.LIFE );
    item.data[ (int)DrawItem.DATA.ATTACK ]            = (int)UserHasChipManager.GetChipValue( chip, UserHasChipManager.ChipUpValue.ATTACK );
    item.data[ (int)DrawItem.DATA.SPEED ]             = (int)UserHasChipManager.GetChipValue( chip, UserHasChipManager.ChipUpValue.SPEED );
    item.data[ (int)DrawItem.DATA.IS_FAVORITE ]       = 0;
    item.data[ (int)DrawItem.DATA.CHIP_TYPE ]         = int.Parse( chip.type_id );
    // cost is reused for each effect key in turn and reset to 0 between them. Every effect key is
    // written, as 0 when the chip is not of that type, so a sort on any of them never finds a key
    // missing.
    int cost = 0;
    // For an all-up chip, the three bonuses are added into ALL_UP and the separate stat keys are
    // cleared. For example, bonuses of 10, 20 and 30 give ALL_UP 60 with LIFE, ATTACK and SPEED at
    // 0, so these chips sort under ALL_UP and not under each stat.
    if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.ALL_UP ) ){
      cost +=
        UserHasChipManager.GetChipValueInt( chip, UserHasChipManager.ChipUpValue.LIFE );
      cost +=
        UserHasChipManager.GetChipValueInt( chip, UserHasChipManager.ChipUpValue.ATTACK );
      cost +=
        UserHasChipManager.GetChipValueInt( chip, UserHasChipManager.ChipUpValue.SPEED );
      item.data[ (int)DrawItem.DATA.LIFE ]          = 0;
      item.data[ (int)DrawItem.DATA.ATTACK ]        = 0;
      item.data[ (int)DrawItem.DATA.SPEED ]         = 0;
    }
    item.data[ (int)DrawItem.DATA.ALL_UP ]            = cost;
    cost = 0;
    // SKILL_UP holds either the skill level gain or, for a timer-down chip, the skill timer value.
    // The SKILL_UP check is made first.
    if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.SKILL_UP ) ){
      cost =
        UserHasChipManager.GetChipValueInt( chip, UserHasChipManager.ChipUpValue.SKILL_LEVEL );
    }else if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.TIMER_DOWN ) ){
      cost =
        UserHasChipManager.GetChipValueInt( chip, UserHasChipManager.ChipUpValue.SKILL_TIMER );
    }
    item.data[ (int)DrawItem.DATA.SKILL_UP ]          = cost;
    cost = 0;
    // The damage reduction is scaled by 1000 and truncated to fit the int map, so 0.05 is stored
    // as 50.
    if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.WEAK_GUARD ) ){
      cost =
        (int)( UserHasChipManager.GetChipValue( chip, UserHasChipManager.ChipUpValue.DAMAGE_DOWN ) * 1000 );
    }
    item.data[ (int)DrawItem.DATA.WEAK_GARD ]         = cost;
    cost = 0;
    if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.LIMIT_BREAK ) ){
      cost =
        UserHasChipManager.GetChipValueInt( chip, UserHasChipManager.ChipUpValue.LIMIT_BREAK );
    }
    item.data[ (int)DrawItem.DATA.LIMIT_BREAK ]       = cost;
    cost = 0;
    // OTHER_CHIP holds the money bonus, or the exp bonus when the chip is not money-up, each
    // scaled by 1000 in the same way: 0.1 is stored as 100.
    if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.MONEY_UP ) ){
      cost =
        (int)( UserHasChipManager.GetChipValue( chip, UserHasChipManager.ChipUpValue.MONEY ) * 1000 );
    }else if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.EXP_UP ) ){
      cost =
        (int)( UserHasChipManager.GetChipValue( chip, UserHasChipManager.ChipUpValue.EXP ) * 1000 );
    }
    item.data[ (int)DrawItem.DATA.OTHER_CHIP ]        = cost;

    item.data[ (int)DrawItem.DATA.GET_ORDER ]         = 0;
    item.data[ (int)DrawItem.DATA.DRAW_INDEX ]        = -1;
    item.data[ (int)DrawItem.DATA.SELECTABLE ]        = 0;
    // Written directly as 0. The owned-chip overload computes the price through SetPrice instead.
    item.data[ (int)DrawItem.DATA.SELL_PRICE ]        = 0;
    item.data[ (int)DrawItem.DATA.SORT_PRIORITY ]     = (int)DrawItem.SORT_PRIORITY.DEFAULT;
  }

  /// チップ用所持データ変換前データ->使用時データ
  /// @param item        DrawItemデータPointer
  /// @param user_chip   T_user_has_custom_tip
  public static void ConvertArgToDrawItem( T_user_has_custom_tip user_chip,
                                           ref DrawItem item ){

    // The chip master row, found by the owned record's chip id, supplies rarity, type and effect
    // values. The owned record supplies the ids, the favourite flag and the creation order.
    M_custom_tip chip = ChipTable.Get( user_chip.custom_tip_id );
    item.data[ (int)DrawItem.DATA.DATA_TYPE ]        = (int)DrawItem.DATA_TYPE.USER_HAS_CHIP;
    item.data[ (int)DrawItem.DATA.CHIP_ID ]          = int.Parse( user_chip.custom_tip_id );
    item.data[ (int)DrawItem.DATA.USER_CHIP_ID ]     = int.Parse( user_chip.user_has_custom_tip_id );
    item.data[ (int)DrawItem.DATA.RARITY ]           = int.Parse( chip.rarity );
    item.data[ (int)DrawItem.DATA.LIFE ]             = (int)UserHasChipManager.GetChipValue( chip, UserHasChipManager.ChipUpValue.LIFE );
    item.data[ (int)DrawItem.DATA.ATTACK ]           = (int)UserHasChipManager.GetChipValue( chip, UserHasChipManager.ChipUpValue.ATTACK );
    item.data[ (int)DrawItem.DATA.SPEED ]            = (int)UserHasChipManager.GetChipValue( chip, UserHasChipManager.ChipUpValue.SPEED );
    // is_protected must be "true" or "false" in any case, or bool.Parse throws.
    item.data[ (int)DrawItem.DATA.IS_FAVORITE ]      = ( bool.Parse( user_chip.is_protected ) ) ? 1 : 0;
    item.data[ (int)DrawItem.DATA.CHIP_TYPE ]        = int.Parse( chip.type_id );
    // The effect keys are computed exactly as in the master-chip overload, so master and owned
    // chips sort on the same scale.
    int cost = 0;
    if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.ALL_UP ) ){
      cost =
        UserHasChipManager.GetChipValueInt( chip, UserHasChipManager.ChipUpValue.LIFE );
      cost +=
        UserHasChipManager.GetChipValueInt( chip, UserHasChipManager.ChipUpValue.ATTACK );
      cost +=
        UserHasChipManager.GetChipValueInt( chip, UserHasChipManager.ChipUpValue.SPEED );
      item.data[ (int)DrawItem.DATA.LIFE ]          = 0;
      item.data[ (int)DrawItem.DATA.ATTACK ]        = 0;
      item.data[ (int)DrawItem.DATA.SPEED ]         = 0;
    }
    item.data[ (int)DrawItem.DATA.ALL_UP ]           = cost;
    cost = 0;
    if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.SKILL_UP ) ){
      cost =
        UserHasChipManager.GetChipValueInt( chip, UserHasChipManager.ChipUpValue.SKILL_LEVEL );
    }else if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.TIMER_DOWN ) ){
      cost =
        UserHasChipManager.GetChipValueInt( chip, UserHasChipManager.ChipUpValue.SKILL_TIMER );
    }
    item.data[ (int)DrawItem.DATA.SKILL_UP ]         = cost;
    cost = 0;
    if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.WEAK_GUARD ) ){
      cost =
        (int)( UserHasChipManager.GetChipValue( chip, UserHasChipManager.ChipUpValue.DAMAGE_DOWN ) * 1000 );
    }
    item.data[ (int)DrawItem.DATA.WEAK_GARD ]        = cost;
    cost = 0;
    if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.LIMIT_BREAK ) ){
      cost =
        UserHasChipManager.GetChipValueInt( chip, UserHasChipManager.ChipUpValue.LIMIT_BREAK );
    }
    item.data[ (int)DrawItem.DATA.LIMIT_BREAK ]      = cost;
    cost = 0;
    if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.MONEY_UP ) ){
      cost =
        (int)( UserHasChipManager.GetChipValue( chip, UserHasChipManager.ChipUpValue.MONEY ) * 1000 );
    }else if( UserHasChipManager.CheckChipType( chip, UserHasChipManager.ChipType.EXP_UP ) ){
      cost =
        (int)( UserHasChipManager.GetChipValue( chip, UserHasChipManager.ChipUpValue.EXP ) * 1000 );
    }
    item.data[ (int)DrawItem.DATA.OTHER_CHIP ]       = cost;
    item.data[ (int)DrawItem.DATA.GET_ORDER ]        = int.Parse( user_chip.create_at );
    item.data[ (int)DrawItem.DATA.DRAW_INDEX ]       = -1;
    item.data[ (int)DrawItem.DATA.SELECTABLE ]       = 0;
    item.data[ (int)DrawItem.DATA.SORT_PRIORITY ]    = (int)DrawItem.SORT_PRIORITY.DEFAULT;

    // Runs last because SetPrice reads DATA_TYPE and CHIP_ID, both written above.
    SetPrice( ref item );
  }

  /// チップ用データ変換 使用時データ->変換後データ
  /// @param item        DrawItemデータPointer
  /// @param chip        T_user_has_custom_tip
  public static void ConvertDrawItemToArg( DrawItem item,
                                           ref T_user_has_custom_tip chip ){
    // The effect and stat keys are not written back, since they are derived again from the chip
    // master through custom_tip_id.
    chip.custom_tip_id         = item.data[ (int)DrawItem.DATA.CHIP_ID ].ToString();
    chip.user_has_custom_tip_id    = item.data[ (int)DrawItem.DATA.USER_CHIP_ID ].ToString();
    // The favourite flag goes back as lowercase "true" or "false", which bool.Parse in the forward
    // converter accepts.
    chip.is_protected     = ( item.data[ (int)DrawItem.DATA.IS_FAVORITE ] == 0 ) ? "false" : "true";
    chip.create_at        = item.data[ (int)DrawItem.DATA.GET_ORDER ].ToString();
  }

  /// タグ用ドロー変換前データ->使用時データ
  /// @param item        DrawItemデータPointer
  /// @param dogtag      M_dog_tag
  public static void ConvertArgToDrawItem( M_dog_tag dogtag,
                                    ref DrawItem item, int level = 1 ){
    // Looks up the user's holding of this tag so the master entry can show how much is held.
    UserHasDogtagData user_dogtag = UserHasDogtagManager.Get( dogtag.id );

    item.data[ (int)DrawItem.DATA.DATA_TYPE ]        = (int)DrawItem.DATA_TYPE.DRAW_DOGTAG;
    item.data[ (int)DrawItem.DATA.DOGTAG_ID ]        = int.Parse( dogtag.id );
    // Dog tags have no separate owned id, so the user id, NAME and DOGTAG_ID all hold the tag id.
    item.data[ (int)DrawItem.DATA.USER_DOGTAG_ID ]   = int.Parse( dogtag.id );
    item.data[ (int)DrawItem.DATA.RARITY ]           = int.Parse( dogtag.rarity );
    item.data[ (int)DrawItem.DATA.NAME ]             = int.Parse( dogtag.id );
    // VALUE is 0 when the user holds none of this tag.
    item.data[ (int)DrawItem.DATA.VALUE ]            = ( user_dogtag != null ) ? user_dogtag.m_Value : 0;
    item.data[ (int)DrawItem.DATA.DRAW_INDEX ]       = -1;
    item.data[ (int)DrawItem.DATA.SELECTABLE ]       = 0;
    item.data[ (int)DrawItem.DATA.SORT_PRIORITY ]    = (int)DrawItem.SORT_PRIORITY.DEFAULT;
  }

  /// タグ用所持データ変換前データ->使用時データ
  /// @param item        DrawItemデータPointer
  /// @param tag         UserHasDogtagData
  public static void ConvertArgToDrawItem( UserHasDogtagData user_dogtag,
                          ref DrawItem item ){
    // Rarity comes from the master row found by the owned tag's id.
    M_dog_tag dogtag = DogtagTable.Get( user_dogtag.m_ID );

    item.data[ (int)DrawItem.DATA.DATA_TYPE ]        = (int)DrawItem.DATA_TYPE.USER_HAS_DOGTAG;
    item.data[ (int)DrawItem.DATA.DOGTAG_ID ]        = int.Parse( user_dogtag.m_ID );
    item.data[ (int)DrawItem.DATA.USER_DOGTAG_ID ]   = int.Parse( user_dogtag.m_ID );
    item.data[ (int)DrawItem.DATA.RARITY ]           = int.Parse( dogtag.rarity );
    item.data[ (int)DrawItem.DATA.NAME ]             = int.Parse( user_dogtag.m_ID );
    // VALUE is the held amount stored on the owned record.
    item.data[ (int)DrawItem.DATA.VALUE ]            = user_dogtag.m_Value;
    item.data[ (int)DrawItem.DATA.DRAW_INDEX ]       = -1;
    item.data[ (int)DrawItem.DATA.SELECTABLE ]       = 0;
    item.data[ (int)DrawItem.DATA.SORT_PRIORITY ]    = (int)DrawItem.SORT_PRIORITY.DEFAULT;
  }

  /// ドッグタグ　変換 使用時データ->変換前データ
  /// @param item        DrawItemデータPointer
  /// @param dogtag      UserHasDogtagData
  public static void ConvertDrawItemToArg( DrawItem item,
                                           ref UserHasDogtagData dogtag ){
    // The tag id is restored from NAME, which both dog tag converters fill with the id.
    dogtag.m_ID       = item.data[ (int)DrawItem.DATA.NAME ].ToString();
    dogtag.m_Value    = item.data[ (int)DrawItem.DATA.VALUE ];
  }

  // data.DataIDにアクセスするためのキー情報
  public static int GetDataTypeEachIdKey(DrawItem.DATA_TYPE data_type, bool is_user_id){
    // Starts as the DATA_TYPE key (0), which is also what the default case returns.
    int key = (int)DrawItem.DATA.DATA_TYPE; 
    // Pairs each DRAW_ and USER_HAS_ kind with its id keys. is_user_id picks the owned-instance id
    // where there is one: USER_HAS_CHIP with true gives USER_CHIP_ID, and with false gives
    // CHIP_ID.
    switch(data_type){
    case (DrawItem.DATA_TYPE.DRAW_PILOT):
    case (DrawItem.DATA_TYPE.USER_HAS_PILOT):
      // Pilots have a single id key, PILOT_ID, for either value of is_user_id.
      key = (int)(is_user_id?DrawItem.DATA.PILOT_ID:DrawItem.DATA.PILOT_ID);
      break;
    case (DrawItem.DATA_TYPE.DRAW_TRAILKRIEGER):
    case (DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER):
      key = (int)(is_user_id?DrawItem.DATA.USER_TRAILKRIEGER_ID:DrawItem.DATA.TRAILKRIEGER_ID);
      break;
    case (DrawItem.DATA_TYPE.DRAW_PARTS):
    case (DrawItem.DATA_TYPE.USER_HAS_PARTS):
      key = (int)(is_user_id?DrawItem.DATA.USER_PARTS_ID:DrawItem.DATA.PARTS_ID);
      break;
    case (DrawItem.DATA_TYPE.DRAW_CHIP):
    case (DrawItem.DATA_TYPE.USER_HAS_CHIP):
      key = (int)(is_user_id?DrawItem.DATA.USER_CHIP_ID:DrawItem.DATA.CHIP_ID);
      break;
    case (DrawItem.DATA_TYPE.DRAW_DOGTAG):
    case (DrawItem.DATA_TYPE.USER_HAS_DOGTAG):
      key = (int)(is_user_id?DrawItem.DATA.USER_DOGTAG_ID:DrawItem.DATA.DOGTAG_ID);
      break;
    // For plans, both keys hold the robot id, as the plan converter shows.
    case (DrawItem.DATA_TYPE.DRAW_TRAILPLAN):
    case (DrawItem.DATA_TYPE.USER_HAS_TRAILPLAN):
      key = (int)(is_user_id?DrawItem.DATA.USER_TRAILPLAN_ID:DrawItem.DATA.TRAILPLAN_ID);
      break;
    // TAKEOFF, INVITE_BONUS and any unlisted value come here. They are logged and return key 0, so
    // the caller reads the DATA_TYPE value instead of an id.
    default:
      Debug.Log("DataTypeId is Default");
      key = (int)DrawItem.DATA.DATA_TYPE;
      break;
    }
    return key;
  }
}
