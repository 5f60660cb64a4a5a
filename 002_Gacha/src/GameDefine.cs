/*
 * Shared constants for the game: item, rarity, army, parts, skill, chip and status-effect codes,
 * tutorial progress steps, storage and party caps, timing and screen values, and the sort rules
 * used by list screens. GameData inherits this class, so its code uses these names unqualified.
 * Most groups are plain int constants rather than enums. Codes from different groups overlap in
 * value, so a number only has meaning together with the group it came from.
 */
using UnityEngine;

public class GameDefine
{
    /// <summary>
    /// Frame ranges of the shop link buttons: pressed 10-13, released 14-19, as the other shop
    /// buttons play them.
    /// </summary>
    public enum ShopButtonAnim
    {
        TOUCH_S = 10,
        TOUCH_E = 13,
        RELEASE_S = 14,
        RELEASE_E = 19,
    }

    /// <summary>
    /// Unit kinds as stored under DrawItem.DATA.DATA_TYPE (a machine is an owned robot).
    /// </summary>
    public enum UNIT_TYPE
    {
        MACHINE = (int)DrawItem.DATA_TYPE.USER_HAS_TRAILKRIEGER,
    }

    /// <summary>
    /// Color32 takes 0-255 byte channels, while COLOR_DARK_RED below uses Color's 0-1 floats; 0.7f
    /// is about 179 of 255.
    /// </summary>
    public static readonly Color32 TEXT_COLOR = new Color32(93, 60, 60, 255);
    public static readonly Color  COLOR_DARK_RED = new Color(0.7f, 0f, 0f, 1.0f);

    /// <summary>
    /// x is minus half of 640, and y is half of SCREEN_H (1136 / 2 = 568).
    /// </summary>
    public static readonly Vector3 SCREEN_ORIGIN_POS = new Vector3(-320f, 568f, 0f);

    public const string MAJOR_VERSION = "1.4.4";
    public const int ANDROID_BUNDLE_VERSION_CODE = 13;

    //  兵科
    public const int ARMY_NONE   = 0;
    /// <summary>
    /// Army codes 1-3 fix the COMBAT, SHOT, CANNON order that the per-army pilot skill codes below
    /// repeat.
    /// </summary>
    public const int ARMY_COMBAT = 1;
    public const int ARMY_SHOT   = 2;
    public const int ARMY_CANNON = 3;

    //  レアリティ
    public const int RARITY_NONE = 0;
    public const int RARITY_C    = 1;
    public const int RARITY_UC   = 2;
    public const int RARITY_R    = 3;
    public const int RARITY_HR   = 4;
    public const int RARITY_SR   = 5;
    public const int RARITY_SSR  = 6;
    /// <summary>
    /// RARITY_MIN and RARITY_MAX bound the real grades C through SSR; RARITY_NONE (0) lies outside
    /// that range.
    /// </summary>
    public const int RARITY_MIN  = 1;
    public const int RARITY_MAX  = 6;

    /// <summary>
    /// Both fall inside the grade range: 4 is RARITY_HR and 6 is RARITY_SSR.
    /// </summary>
    public const int RARITY_HIGH_SAMLL = 4;
    public const int RARITY_HIGH_LARGE = 6;

    //  パイロットレアリティ
    public const int PILOT_RARITY_LOW    = 4;
    public const int PILOT_RARITY_MIDDLE = 8;

    //  PARTS种类
    public const int PARTS_NONE = 0;
    /// <summary>
    /// Slot codes 1-4 run head, body, arm, leg, the same order that SORT_RULE.PARTS_TYPE describes.
    /// </summary>
    public const int PARTS_HEAD = 1;
    public const int PARTS_BODY = 2;
    public const int PARTS_ARM  = 3;
    public const int PARTS_LEG  = 4;


    /// <summary>
    /// ItemType numbers differ from the ITEM_* constants below (PILOT is 2 here but ITEM_PILOT is
    /// 1), so one can't be cast into the other. MAX is the count of entries 0-9, and NULL (-1) lies
    /// outside it.
    /// </summary>
    public enum ItemType
    {
        MONEY = 0   ,
        CUBE        , //1
        PILOT       , //2
        ROBO        , //3
        ROBOPLAN    , //4
        ROBOPARTS   , //5
        CUSTOMCHIP  , //6
        DOGTAG      , //7
        OTHER       , //8
        SCORE       , //9
        MAX         ,
        NULL = -1   ,
    };



    //	ITEM ID定義
    public const int ITEM_NONE              = 0;

    /// <summary>
    /// ITEM_* codes run 1-16, and ITEM_MAX is one past the last. ITEM_OTHERS (999) lies outside
    /// that range and is the type ResponseItemDataParse.ParseItem gives every item_id other than 1
    /// and 2.
    /// </summary>
    public const int ITEM_PILOT             = 1;
    public const int ITEM_PLAN              = 2;
    public const int ITEM_TRAIL             = 3;
    public const int ITEM_TRAIL_PARTS       = 4;
    public const int ITEM_CHIP              = 5;
    public const int ITEM_EVOL              = 6;
    public const int ITEM_GACHA_TICKET      = 7;
    public const int ITEM_RECOVERY          = 8;
    public const int ITEM_JEWAL             = 9;
    public const int ITEM_MONEY             = 10;
    public const int ITEM_CAMP_RECOVERY     = 11;
    public const int ITEM_CAMP_HEAL         = 12;
    public const int ITEM_CHIP_TOOL         = 13;
    public const int ITEM_STORAGE_TICKET    = 14;
    public const int ITEM_RAID_SCORE        = 15;
    public const int ITEM_USER              = 16;
    public const int ITEM_MAX               = 17;
    public const int ITEM_OTHERS            = 999;



    /// <summary>
    /// Six levels numbered 0-5 from FASTEST to FANTASTIC, the same names as Unity's default quality
    /// levels.
    /// </summary>
    public enum QUALITY_SETTING
    {
        FASTEST ,
        FAST    ,
        SIMPLE  ,
        GOOD    ,
        BEAUTIFUL,
        FANTASTIC,
    };

    //	アイテムフレームタイプ
    public const int ITEM_FRAME_MONEY       = 9;
    public const int ITEM_FRAME_CUBE        = 8;


    //	スキルタイプ定義
    public const int SKILL_TYPE_NONE            = 0;
    /// <summary>
    /// Attack and heal kinds each come in PARAM, FIXED and PERCENT forms, with attack also having
    /// VALUE at 2. Status effect is 8 and revive is 9.
    /// </summary>
    public const int SKILL_TYPE_ATTACK_PARAM    = 1;
    public const int SKILL_TYPE_ATTACK_VALUE    = 2;
    public const int SKILL_TYPE_ATTACK_FIXED    = 3;
    public const int SKILL_TYPE_ATTACK_PERCENT  = 4;
    public const int SKILL_TYPE_HEAL_PARAM      = 5;
    public const int SKILL_TYPE_HEAL_FIXED      = 6;
    public const int SKILL_TYPE_HEAL_PERCENT    = 7;
    public const int SKILL_TYPE_STATUS_EFFECT   = 8;
    public const int SKILL_TYPE_REVIVE          = 9;


    //	PILOT SKILL TYPE定義
    public const int PILOT_SKILL_TYPE_NONE                  = 0;
    /// <summary>
    /// Codes 1-12 are group * 3 + army code, with the groups attack, life, speed and own attack in
    /// that order: SPEED_UP_CANNON is 2 * 3 + 3 = 9. The damage-down codes are 15 + army code
    /// (16-18), and 15 covers all armies.
    /// </summary>
    public const int PILOT_SKILL_TYPE_ATTACK_UP_COMBAT      = 1;
    public const int PILOT_SKILL_TYPE_ATTACK_UP_SHOT        = 2;
    public const int PILOT_SKILL_TYPE_ATTACK_UP_CANNON      = 3;
    public const int PILOT_SKILL_TYPE_LIFE_UP_COMBAT        = 4;
    public const int PILOT_SKILL_TYPE_LIFE_UP_SHOT          = 5;
    public const int PILOT_SKILL_TYPE_LIFE_UP_CANNON        = 6;
    public const int PILOT_SKILL_TYPE_SPEED_UP_COMBAT       = 7;
    public const int PILOT_SKILL_TYPE_SPEED_UP_SHOT         = 8;
    public const int PILOT_SKILL_TYPE_SPEED_UP_CANNON       = 9;
    public const int PILOT_SKILL_TYPE_MY_ATTACK_UP_COMBAT   = 10;
    public const int PILOT_SKILL_TYPE_MY_ATTACK_UP_SHOT     = 11;
    public const int PILOT_SKILL_TYPE_MY_ATTACK_UP_CANNON   = 12;
    public const int PILOT_SKILL_TYPE_CAMP_LEFE_UP          = 13;
    public const int PILOT_SKILL_TYPE_CAMP_RECOVER_UP       = 14;
    public const int PILOT_SKILL_TYPE_DAMAGE_DOWN_ALL       = 15;
    public const int PILOT_SKILL_TYPE_DAMAGE_DOWN_COMBAT    = 16;
    public const int PILOT_SKILL_TYPE_DANAGE_DOWN_SHOT      = 17;
    public const int PILOT_SKILL_TYPE_DAMAGE_DOWN_CANNON    = 18;


    //	TRAIL SKILL LEVEL定義
    public const int TRAIL_SKILL_VIEW_SKILL_LEVEL_MAX       = 10;   // スキルのレベル表示での最大値
    public const int TRAIL_SKILL_SKILL_LEVEL_MAX            = 13;   // スキルの開放レベルの最大値
    public const int TRAIL_SKILL_TIMER_LEVEL_MAX            = 10;   // スキルタイマーの開放レベルの最大値




    //	カスタム チップタイプ定義
    public const int CUSTOM_CHIP_TYPE_NONE           =  0;
    /// <summary>
    /// Values 1-10 follow the same order as ChipTable.ChipType: 1 life, 4 all stats, 5 skill level,
    /// 6 skill timer, 7 weakness guard, 8 limit break, 9 money, 10 experience.
    /// </summary>
    public const int CUSTOM_CHIP_TYPE_LIFE_UP        =  1;
    public const int CUSTOM_CHIP_TYPE_ATTACK_UP      =  2;
    public const int CUSTOM_CHIP_TYPE_SPEED_UP       =  3;
    public const int CUSTOM_CHIP_TYPE_ALL_UP         =  4;
    public const int CUSTOM_CHIP_TYPE_SKILL_LEVEL_UP =  5;
    public const int CUSTOM_CHIP_TYPE_SKILL_TIMER_UP =  6;
    public const int CUSTOM_CHIP_TYPE_WEAK_GARD      =  7;
    public const int CUSTOM_CHIP_TYPE_LIMIT_BREAK    =  8;
    public const int CUSTOM_CHIP_TYPE_GET_MONEY_RAISE=  9;
    public const int CUSTOM_CHIP_TYPE_GET_EXP_RAISE  = 10;


    //	カスタム チップ状態異常 設定
    public const int CUSTOM_CHIP_CONDITION_EQUIP_SAME_TYPE      =  1;
    public const int CUSTOM_CHIP_CONDITION_MAXIMUM_SKILL_TIMER  =  2;
    public const int CUSTOM_CHIP_CONDITION_NOT_LIMIT_TRAIL_LEVEL=  3;
    public const int CUSTOM_CHIP_CONDITION_MAXIMUM_TRAIL_LEVEL  =  4;
    public const int CUSTOM_CHIP_CONDITION_SELECT_SAME_TYPE     =  5;
    public const int CUSTOM_CHIP_CONDITION_SELECT_LIMIT         =  6;


    public const int CUSTOM_CHIP_SLOT_MAX    = 6;



    //	STATUS EFFECT TYPE 設定
    public const int STATUS_EFF_TYPE_NONE       = 0;
    /// <summary>
    /// Odd codes raise a stat and even codes lower it: 1 and 2 are defence, 3 and 4 are attack.
    /// </summary>
    public const int STATUS_EFF_TYPE_DEF_UP     = 1;
    public const int STATUS_EFF_TYPE_DEF_DOWN   = 2;
    public const int STATUS_EFF_TYPE_ATK_UP     = 3;
    public const int STATUS_EFF_TYPE_ATK_DOWN   = 4;


    //	CHIP TYPE 設定
    public const int CHIP_TYPE_NONE = 0;
    /// <summary>
    /// A separate grouping from CUSTOM_CHIP_TYPE: here 1 is defence, where CUSTOM_CHIP_TYPE 1 is
    /// life up.
    /// </summary>
    public const int CHIP_TYPE_DEF  = 1;
    public const int CHIP_TYPE_ATK  = 2;
    public const int CHIP_TYPE_SPD  = 3;
    public const int CHIP_TYPE_SKILL= 4;

    /// <summary>
    /// Tutorial steps are numbered by progress, not by declaration order. Registration is 1, the
    /// missions take 2-8 with party creation at 4, the gacha reward is 9, and the closing steps
    /// jump to 178 and 179.
    /// </summary>
    public const int PROGRESS_TUTORIAL_REGIST       = 1;
    public const int PROGRESS_TUTORIAL_GACHA_GET    = 9;

    public const int PROGRESS_TUTORIAL_MISSION1_START = 2;
    public const int PROGRESS_TUTORIAL_MISSION1_END = 3;

    public const int PROGRESS_TUTORIAL_PARTY_CREATE = 4;
    public const int PROGRESS_TUTORIAL_MISSION2_START = 5;
    public const int PROGRESS_TUTORIAL_MISSION2_END = 6;

    public const int PROGRESS_TUTORIAL_MISSION3_START = 7;
    public const int PROGRESS_TUTORIAL_MISSION3_END = 8;

    public const int PROGRESS_TUTORIAL_TUTEND_GACHA = 178;
    public const int PROGRESS_TUTORIAL_END = 179;






    public const int  ROBO_STORAGE_MAX  = 500;  // ロボ倉庫の最大保有数
    public const int  PARTS_STORAGE_MAX = 999;  // パーツ倉庫の最大保有数
    public const int  CHIP_STORAGE_MAX  = 500;  // チップ倉庫の最大保有数
    public const int  DOGTAG_VIEW_MAX   = 999;  // 称号保有数



    public const int PARTY_MAX                          = 5;    // ロボ小隊最大保有数
    public const int PARTY_MEMBER_MAX                   = 5;    // ロボ小隊内の最大メンバー内


    public const int ENEMY_MEMBER_MAX                   = 5;    // イベントでの敵パーティーの最大メンバー数

    public const int SELL_ITEM_MAX                      = 10;   // 売却アイテムの最大数

    /// <summary>
    /// 480 minutes is eight hours.
    /// </summary>
    public const int STAMINA_RECOVER_TIME               = 480;  // 体力が回復するまでの時間(分単位)



    public const int FPS                                = 60;   //Frame Per Second. フレームレートの上限値.





    //  長押し判定（画面タッチ）
    public const float LONG_PRESS   = 1.0f;

    //  タッチ拡大縮小
    public const float TOUCH_SCALE  = 1.2f;



    public const int    RECOVER_ENERGY_JEWEL_NUM = 100;
    public const int    RECOVER_ENERGY_ITEM_NUM  = 1;

    /// <summary>
    /// Same value as RARITY_HR and RARITY_HIGH_SAMLL.
    /// </summary>
    public const int    HIGH_RARITY = 4;

    /// <summary>
    /// Values are implicit and count up from NONE (0): LIBRARY is 1, LEVEL is 3, LAST_PLAY is 29,
    /// and MAX is 30, the number of entries. Inserting a rule in the middle renumbers every rule
    /// after it.
    /// </summary>
    public enum SORT_RULE
    {
        NONE               = 0         ,

        LIBRARY                    , // ライブラリ順 (通称と正式名が同じ物も) ※フィルターとの組み合わせ専用
        GET                        , // Get順       (最後にGetしたものが一番上)
        LEVEL                      , // Lv順        (Lvが一緒ならGET順)
        RARITY                     , // レア度順    (レア度が一緒ならLv順)
        LIFE                       , // 体力順      (体力が一緒にならLv順)
        ATACK                      , // 攻撃順      (攻撃が一緒にならLv順)
        SPEED                      , // 速度順      (速度が一緒にならLv順)
        TYPE_COMBAT                , // 戦型(格闘)   (パイロット向け.格闘が一緒ならトレーニング値順)
        TYPE_SHOT                  , // 戦型(射撃)   (パイロット向け.射撃が一緒ならトレーニング値順)
        TYPE_CANNON                , // 戦型(キャノン)(パイロット向け.キャノンが一緒ならトレーニング値順)
        FAVORITE                   , // お気に入り   (ソートが一緒ならGET順,Lv順,RARITY順,LIFE順,ATACK順,SPEED順,TYPE_COMBAT順,TYPE_SHOT順,TYPE_CANNON順)
        TECHNIC                    , // テクニック   (パイロット向け.テクニックが一緒ならトレーニング値順)
        SLOT_NUM                   , // スロット数順 (ロボット向け.スロット数が一緒ならLv順)
        GET_EXP                    , // 獲得経験値順 (ロボット向け.獲得経験値が一緒ならLv順)
        PRICE                      , // 売却額順    (ロボット向け.売却額が一緒ならLv順)
        UNIT_LIFE                  , // 体力順      (ロボットパーツ向け.体力順が一緒ならLv順)
        UNIT_ATTACK                , // 攻撃順      (ロボットパーツ向け.攻撃順が一緒ならLv順)
        UNIT_SPEED                 , // 速度順      (ロボットパーツ向け.速度順が一緒ならLv順)
        ROBO_TYPE                  , // ロボット種別順    (ロボットパーツ向け.順序：戦型(格闘)/戦型(射撃)/戦型(キャノン)、額・頭/肩・腕・腰/足)
        PARTS_TYPE                 , // パーツの種類     (ロボットパーツ向け.順序：頭/胴体/腕/足)
        CHIP_TYPE                  , // チップ種類順 (チップ向け.カスタムチップ種類順(パラメータアップ,スキルレベルUP、スキルタイマーUP)、カスタムチップ効果順(種類順に。1MAX時にスキルタイマーUP、被ダメージ77%Low、現在Lv-2以上枠配置可、ボーナス枠Limit_MAXMAX_Lv_UP)、各ステータス順、体力/攻撃/速度順)
        ALL_UP                     , // オールUP
        SKILL_UP                   , // スキルUP
        WEAK_GARD                  , // ダメージカット
        LIMIT_BREAK                , // FREE
        OTHER_CHIP                 , // FREE
        AIUEO                      , // あいうえお順
        FRIEND_ORDER               , // 友達のおまかせ(フレンド持ち込み時は保有リストに表示されている順番)
        LAST_PLAY                   , // 最終プレイ時間順
        MAX                        ,
    }// SORT_RULE

    public const string UUID_PASSWORD_KEY = "uuid_password"; // PlayerPrefsのUUIDのパスワードキー.
    public const string ADX_CLIENTID  = "YOUR_ADX_CLIENT_ID";

    public const int    PRESENT_BOX_MAX     = 100;

    public const int    STATE_TUTORIAL_COMPLETE = 1; //チュートリアル終了.

    public const int SCREEN_W = 639;
    public const int SCREEN_H = 1136;

}// GameDefine
