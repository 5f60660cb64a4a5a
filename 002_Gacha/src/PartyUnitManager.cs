/*
 * Keeps the player's party formations, five parties of up to five units each, where each unit
 * pairs an owned pilot with an owned robot by their surface IDs. PartyUnitManager holds two Data
 * sets. The base set `data` is filled by ParseJson and read by StringifyJsonArray. The working set
 * `tmp_data` is copied from the base, edited, compared against it and pasted back. PartyUnitData
 * holds one slot and resolves its owned records, and ParamCalc turns a pilot–robot pair into life,
 * attack and speed from base parameters, an assist ratio and chip boosts. Data lists stay null
 * until Init runs, so Init (or SetDummy) must come before other calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;


// 各プレイヤーが操作するユニットデータ
public class PartyUnitData : ICloneable {

    // 現在のパーティ
    public int m_PartyId = 0; // 0 - 4

    // 現在のパーティのフォーメーション（ユニットid （ 0 - 5 ）
    public int m_UnitId = 0; // 0 - 5 : ( 5 = CAMP )

    // 使用しているパイロットを（表面ID）
    public int m_UserPilotId = 0;

    // 使用しているトレイルクリーガー（表面ID）
    public int m_UserTrailKriegerId = 0;



    // コンストラクタ
    public PartyUnitData () {}

    /// <summary>
    /// Stores the ids exactly as given with no range checks; Data.SetUnit is where party and unit
    /// ids are validated.
    /// </summary>
    public PartyUnitData(int PartyId, int UnitId, int UserPilotId, int UserTrailKriegerId) {
        m_PartyId = PartyId;
        m_UnitId = UnitId;
        m_UserPilotId = UserPilotId;
        m_UserTrailKriegerId = UserTrailKriegerId;
    }


    //------------------------------------------------------------------------------
    // ICloneable
    //------------------------------------------------------------------------------
    object ICloneable.Clone() {
        // Explicit interface implementation that forwards to the typed Clone below, so a caller
        // holding an ICloneable gets the same field-by-field copy.
        return Clone();
    }

    /// <summary>
    /// Copies all four fields, party and unit id included, so the target takes over the source's
    /// slot as well as its pilot and robot.
    /// </summary>
    public void SetUnit(PartyUnitData data)
    {
        m_PartyId = data.m_PartyId;
        m_UnitId = data.m_UnitId;
        m_UserPilotId = data.m_UserPilotId;
        m_UserTrailKriegerId = data.m_UserTrailKriegerId;
    }

    /// <summary>
    /// True only when all four ids match; TempIsChangeParty calls this pairwise on entries at the
    /// same list position.
    /// </summary>
    public bool IsSame(PartyUnitData data)
    {
        if ( m_PartyId == data.m_PartyId &&
            m_UnitId == data.m_UnitId &&
            m_UserPilotId == data.m_UserPilotId &&
            m_UserTrailKriegerId == data.m_UserTrailKriegerId )
        {
            return true;
        }
        return false;
    }

    public bool IsBlank()
    {
        // -1 marks an empty pilot or robot, as in GetUnfinished and ParseJson; blank needs both to
        // be -1, while a unit with exactly one -1 counts as unfinished instead.
        return (m_UserPilotId == -1 && m_UserTrailKriegerId == -1);
    }

    public PartyUnitData Clone() {
        // All four fields are ints, so MemberwiseClone gives a fully independent copy; Data.Get
        // relies on this to hand out entries that callers can change without touching stored
        // formations.
        return (PartyUnitData)MemberwiseClone();
    }


    // 情報取得 ------------------------------
    public int GetPilotId()
    {
        // These getters look up the owned pilot or robot record by the stored surface id and
        // int.Parse one of its string fields, so a non-numeric field throws FormatException.
        return int.Parse( UserHasPilotManager.Get(m_UserPilotId).pilot_id );
    }

    public int GetPilotRarity()
    {
        return int.Parse( UserHasPilotManager.Get(m_UserPilotId).rarity );
    }

    public int GetTrailKriegerId()
    {
        return int.Parse( UserHasTrailKriegerManager.Get(m_UserTrailKriegerId).trail_id );
    }

    public int GetTrailKriegerLevel()
    {
        return int.Parse( UserHasTrailKriegerManager.Get(m_UserTrailKriegerId).trail_level );
    }

    public int GetPilotLevel()
    {
        return int.Parse( UserHasPilotManager.Get(m_UserPilotId).level );
    }

    public int GetPilotExp()
    {
        return int.Parse( UserHasPilotManager.Get(m_UserPilotId).total_exp );
    }

    public int GetUnitLife()
    {
        // Gathers the owned pilot, its master row by pilot id and rarity, the owned robot and its
        // master row by trail id, then hands all four to ParamCalc; attack and speed below follow
        // the same path.
        T_user_has_pilot  user_pilot = UserHasPilotManager.Get(m_UserPilotId);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        T_user_has_robot  user_trail = UserHasTrailKriegerManager.Get(m_UserTrailKriegerId);
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return ParamCalc.GetUnitLife( user_pilot,pilot_data,user_trail,trail_data );
    }

    public int GetUnitAttack()
    {
        T_user_has_pilot  user_pilot = UserHasPilotManager.Get(m_UserPilotId);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        T_user_has_robot  user_trail = UserHasTrailKriegerManager.Get(m_UserTrailKriegerId);
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return ParamCalc.GetUnitAttack( user_pilot,pilot_data,user_trail,trail_data );
    }

    public int GetUnitSpeed()
    {
        T_user_has_pilot  user_pilot = UserHasPilotManager.Get(m_UserPilotId);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        T_user_has_robot  user_trail = UserHasTrailKriegerManager.Get(m_UserTrailKriegerId);
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return ParamCalc.GetUnitSpeed( user_pilot,pilot_data,user_trail,trail_data );
    }
};



/**
 * プレイヤーが編成したパーティユニットを保持して、テンポラリではやりとりする
 **/
class PartyUnitManager {

    // アクティブなパーティ番号 パイロットページで「--」が付くパーティ
    public static string active_team_index = "0";

    /// <summary>
    /// One array slot per party index 0-4, each a list of that party's units; SetUnit caps a list
    /// at five entries.
    /// </summary>
    public class Data
    {
        // プレイヤー毎のユニットデータ
        private List<PartyUnitData>[] data = new List<PartyUnitData>[5];

        // コンストラクタ
        public Data()
        {
            // Lists stay null here; Clear skips null lists, but the other methods index data[p]
            // directly and need Init to have run.
            for( int p=0; p<5; p++ )
            {
                data[p] = null;
            }
        }


        public void Init()
        {
            for( int p=0; p<5; p++ )
            {
                // Only missing lists are created, so calling Init again keeps existing units.
                if( data[p] == null )
                {
                    data[p] = new List<PartyUnitData>();
                    // Capacity only preallocates; the five-unit limit comes from the Count check
                    // in SetUnit.
                    data[p].Capacity = 5;
                }
            }
        }

        public void Clear()
        {
            for( int p=0; p<5; p++ )
            {
                if( data[p] != null ) {
                    // Empties each list but keeps it allocated, unlike the null state the
                    // constructor leaves.
                    data[p].Clear();
                }
            }
        }

        public void SetDummy()
        {
            if( data[0] == null ) {
                Init();
            }

            // Only party 0 is checked, so any unit in party 0 stops the sample fill even when the
            // other parties are empty.
            if( data[0].Count > 0 ) {
                return;
            }

            // プレイヤー１
            data[0].Add( new PartyUnitData(0, 0, 9, 1) );
            data[0].Add( new PartyUnitData(0, 1, 5, 2) );
            data[0].Add( new PartyUnitData(0, 2, 7, 3) );
            data[0].Add( new PartyUnitData(0, 3, 6, 4) );
            data[0].Add( new PartyUnitData(0, 4, 10, 5) );

            // プレイヤー２
            data[1].Add( new PartyUnitData(1, 0, 4, 6) );
            data[1].Add( new PartyUnitData(1, 1, 7, 7) );
            data[1].Add( new PartyUnitData(1, 2, 6, 8) );
            data[1].Add( new PartyUnitData(1, 3, 5, 9) );
            data[1].Add( new PartyUnitData(1, 4, 10, 10) );

            // プレイヤーn
            data[2].Add( new PartyUnitData(2, 0, 4, 11) );
            // Parties 2, 3 and 4 each get only a unit 0 entry.
            data[3].Add( new PartyUnitData(3, 0, 4, 12) );
            data[4].Add( new PartyUnitData(4, 0, 4, 13) );
        }


        // 全パーティのユニット取得
        public List<PartyUnitData> Get()
        {
            // Flattens all parties in party order, then list order, cloning each entry so edits to
            // the result do not reach stored data.
            List<PartyUnitData> ret = new List<PartyUnitData>();
            for( int p=0; p<5; p++ )
            {
                for (int i = 0; i < data[p].Count; i++)
                {
                    ret.Add(data[p][i].Clone());
                }
            }
            return ret;
        }


        public List<PartyUnitData> Get(int party_id)
        {
            List<PartyUnitData> ret = new List<PartyUnitData>();
            // An out-of-range party id yields an empty list with no log, unlike SetUnit and
            // DeleteParty.
            if( party_id < 0 || 5 <= party_id ) {
                return ret;
            }
            // Sized to the party's count so the copy loop does not grow the list.
            ret.Capacity = data[party_id].Count;
            for (int i = 0; i < data[party_id].Count; i++)
            {
                ret.Add(data[party_id][i].Clone());
            }
            return ret;
        }



        public int IsInPartyPilot( int user_pilot_id , int party_id=-1 )
        {
            // A valid party id restricts the search to that party; -1 or any other out-of-range
            // value scans parties 0-4 in order and returns the first match, e.g. a pilot in
            // parties 1 and 3 gives 1. Not found gives -1.
            if( party_id >= 0 && party_id < 5 )
            {
                for( int i=0; i<data[party_id].Count; i++ ) {
                    if( data[party_id][i].m_UserPilotId == user_pilot_id ) {
                        return party_id;
                    }
                }
            }
            else
            {
                for( int p=0; p<5; p++ )
                {
                    for( int i=0; i<data[p].Count; i++ ) {
                        if( data[p][i].m_UserPilotId == user_pilot_id ) {
                            return p;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Same lookup as IsInPartyPilot, matching the robot surface id instead.
        /// </summary>
        public int IsInPartyTrailKrieger( int user_trailkrieger_id , int party_id=-1 )
        {
            if( party_id >= 0 && party_id < 5 )
            {
                for( int i=0; i<data[party_id].Count; i++ )
                {
                    if( data[party_id][i].m_UserTrailKriegerId == user_trailkrieger_id ) {
                        return party_id;
                    }
                }
            }
            else
            {
                for( int p=0; p<5; p++ )
                {
                    for( int i=0; i<data[p].Count; i++ )
                    {
                        if( data[p][i].m_UserTrailKriegerId == user_trailkrieger_id ) {
                            return p;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Matches on m_UnitId, not list position: after units 2 then 0 are added, list index 0
        /// holds unit 2. Returns -1 for a bad party id or an absent unit.
        /// </summary>
        public int GetUserPilotId(int party_id, int unit_id)
        {
            if (party_id >= 0 && party_id < 5)
            {
                for (int i = 0; i < data[party_id].Count; i++)
                {
                    if (data[party_id][i].m_UnitId == unit_id)
                    {
                        return data[party_id][i].m_UserPilotId;
                    }
                }
            }
            return -1;
        }

        public int GetUserTrailKriegerId(int party_id, int unit_id)
        {
            if (party_id >= 0 && party_id < 5)
            {
                for (int i = 0; i < data[party_id].Count; i++)
                {
                    if (data[party_id][i].m_UnitId == unit_id)
                    {
                        return data[party_id][i].m_UserTrailKriegerId;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// The entry with unit id 0 is taken as the leader; -1 if the party has none or the id is
        /// out of range.
        /// </summary>
        public int GetLeaderUserPilotId(int party_id)
        {
            if( party_id >= 0 && party_id < 5 )
            {
                for( int i=0; i<data[party_id].Count; i++ ) {
                    if( data[party_id][i].m_UnitId == 0 ) {
                        return data[party_id][i].m_UserPilotId;
                    }
                }
            }
            return -1;
        }

        public int GetLeaderUserTrailId(int party_id)
        {
            if( party_id >= 0 && party_id < 5 )
            {
                for( int i=0; i<data[party_id].Count; i++ ) {
                    if( data[party_id][i].m_UnitId == 0 ) {
                        return data[party_id][i].m_UserTrailKriegerId;
                    }
                }
            }
            return -1;
        }



        // １ユニットを追加 / 編集
        public void SetUnit( PartyUnitData unit )
        {
            // Only the fields are passed on; the given object is never stored, so later changes to
            // it do not affect the party.
            SetUnit( unit.m_PartyId, unit.m_UnitId, unit.m_UserPilotId, unit.m_UserTrailKriegerId );
        }

        // １ユニットを追加 / 編集
        public void SetUnit( int party_id, int unit_id, int user_pilot_id, int user_trailkrieger_id )
        {
            if (party_id < 0 || 5 <= party_id)
            {
                Debug.LogError("invalid party id = " + party_id.ToString() );
                return;
            }
            // Only a lower bound is checked, so unit id 5 is accepted here and the entry count is
            // the only upper limit.
            if (unit_id < 0)
            {
                Debug.LogError("invalid unit_id = " + unit_id.ToString() );
                return;
            }
            // An existing entry with the same unit id is updated in place, keeping its list
            // position; only pilot and robot ids change.
            bool isFind = false;
            foreach( var p in data[party_id] ) {
                if( p.m_UnitId == unit_id ) {
                    p.m_UserPilotId = user_pilot_id;
                    p.m_UserTrailKriegerId = user_trailkrieger_id;
                    isFind = true;
                    break;
                }
            }
            if( false == isFind )
            {
                // New unit ids are appended while the party has fewer than five entries, e.g.
                // units 0,1,2 plus SetUnit(0,4,...) gives four entries; a sixth distinct unit id
                // is logged and dropped.
                if ( data[party_id].Count < 5)
                {
                    data[party_id].Add( new PartyUnitData(party_id,unit_id,user_pilot_id,user_trailkrieger_id) );
                }
                else
                {
                    Debug.LogError("invalid unit_id = " + unit_id.ToString() );
                }
            }
        }


        public void DeleteParty(int party_id)
        {
            if (party_id < 0 || 5 <= party_id)
            {
                Debug.LogError("invalid party id = " + party_id.ToString() );
                return;
            }
            // Empties the party's list but keeps it allocated, so later SetUnit calls work without
            // Init.
            data[party_id].Clear();
        }


        // １ユニットを消去
        public void DeleteUnit( PartyUnitData unit )
        {
            DeleteUnit( unit.m_PartyId, unit.m_UnitId );
        }

        // １ユニットを消去
        public void DeleteUnit(int party_id, int unit_id)
        {
            if( party_id < 0 || 5 <= party_id )
            {
                Debug.LogError("invalid party id = " + party_id.ToString() );
                return ;
            }
            // Only unit ids 0-4 pass, so an entry with unit id 5 is removed only by DeleteParty or
            // Clear.
            if( unit_id < 0 || 5 <= unit_id )
            {
                Debug.LogError("not found unit id = " + unit_id.ToString() );
                return;
            }
            // Removes every entry with that unit id; entries made by SetUnit always carry the
            // party id of their list, so the party test matches them.
            data[party_id].RemoveAll( p => p.m_UnitId == unit_id && p.m_PartyId == party_id );
        }


        // パーティから features の城を取得
        public int GetPartyCampHP( int party_id )
        {
            // The value comes from UserStatusManager and does not depend on the party's units.
            int camp_hp = UserStatusManager.GetCampHp();

            return camp_hp;
        }

        public int GetPartyCampHeal( int party_id )
        {
            int camp_heal = UserStatusManager.GetCampHeal();

            return camp_heal;
        }

        /**
         * パイロットまたはロボットが未入力のもの
         * party_id を指定した場合はそのパーティのみ対象
         * party_id を無指定の場合は全パーティ対象
         */
        public List<PartyUnitData> GetUnfinished( int party_id=-1 )
        {
            List<PartyUnitData> result = new List<PartyUnitData>();

            if( party_id >= 0 && party_id < 5 ) {
                int max = data[party_id].Count;
                for( int i=0; i<max; i++ ) {
                    // Selects units where exactly one of pilot and robot is -1: pilot 7 with robot
                    // -1 is picked, while both set or both -1 (IsBlank) are not.
                    if( (data[party_id][i].m_UserPilotId!=-1 && data[party_id][i].m_UserTrailKriegerId==-1) ||
                        (data[party_id][i].m_UserTrailKriegerId!=-1 && data[party_id][i].m_UserPilotId==-1) ) {
                        // Adds the stored entries themselves, not clones; ClearUnfinished uses
                        // their party and unit ids to delete them.
                        result.Add( data[party_id][i] );
                    }
                }
            } else {
                for( int p=0; p<5; p++ ) {
                    int max = data[p].Count;
                    for( int i=0; i<max; i++ ) {
                        if( (data[p][i].m_UserPilotId!=-1 && data[p][i].m_UserTrailKriegerId==-1) ||
                            (data[p][i].m_UserTrailKriegerId!=-1 && data[p][i].m_UserPilotId==-1) ) {
                            result.Add( data[p][i] );
                        }
                    }
                }
            }
            return result;
        }


        /**
         * パイロットまたはロボットが未入力のものを削除
         * party_id を指定した場合はそのパーティのみ対象
         * party_id を無指定の場合は全パーティ対象
         */
        public void ClearUnfinished( int party_id=-1 )
        {
            // The list is collected before any deletion, so data[p] is not changed while
            // GetUnfinished walks it.
            List<PartyUnitData> list = GetUnfinished( party_id );
            foreach( PartyUnitData item in list ) {
                DeleteUnit( item );
            }
        }


        /**
         * チュートリアル用のパーティ設定
         * unit_max はチュートリアルでの最大ユニット数
         * ゲットしたパイロットとロボの内、古い順を上記の数までパーティに設定
         */
        public void SetTutorialParty( int party_id,int unit_max )
        {
            List<T_user_has_pilot> pilot_list = UserHasPilotManager.Get();
            List<T_user_has_robot> robo_list = UserHasTrailKriegerManager.Get();

            // Each missing list is logged on its own before the shared early return below.
            if( pilot_list == null ) {
                Debug.LogWarning( "Failed SetTutorialParty !!!!! pilot_list is null" );
            }
            if( robo_list == null ) {
                Debug.LogWarning( "Failed SetTutorialParty !!!!! robo_list is null" );
            }
            if( pilot_list==null || robo_list==null ) {
                return ;
            }

            // Clamps unit_max to 1-5, then takes the smallest of it and both list sizes: 3 pilots,
            // 7 robots and unit_max 4 give 3 units; 0 pilots gives 0 and returns before the party
            // is touched.
            unit_max = Mathf.Clamp( unit_max, 1, 5 );
            int unit_num = Mathf.Min( pilot_list.Count, robo_list.Count, unit_max );
            if( unit_num <= 0 ) {
                Debug.LogWarning( "Failed SetTutorialParty !!!!! pilot:"+pilot_list.Count+" robo:"+robo_list.Count );
                return ;
            }

            // 時系を取りたいので create_at で OrderBy
            pilot_list = pilot_list
                .OrderBy( p => int.Parse(p.create_at) )
                .ToList();
            // create_at is parsed as an integer and sorted ascending; OrderBy is stable, so equal
            // values keep their list order.
            robo_list = robo_list
                .OrderBy( p => int.Parse(p.create_at) )
                .ToList();

            // パーティ初期化
            DeleteParty(party_id);

            // 古い順にパイロットとロボをパーティに突っ込む
            for( int i=0; i<unit_num; i++ ) {
                // The unit stores pilot_id, the key UserHasPilotManager.Get takes and the party
                // select screen stores. The robot side uses user_trail_id. The i-th oldest
                // pilot goes with the i-th oldest robot.
                SetUnit( party_id,i, int.Parse(pilot_list[i].pilot_id), int.Parse(robo_list[i].user_trail_id) );
            }
        }
    };

    /// <summary>
    /// `data` is the base formation that ParseJson fills and StringifyJsonArray reads; `tmp_data`
    /// is the working copy that the Temp methods copy, compare and paste back.
    /// </summary>
    static public Data data = new Data();
    static public Data tmp_data = new Data();



    // テンポラリデータを上書き
    static public void TempCopyBaseData()
    {
        // Init before Clear makes sure every list exists; Clear then drops any earlier working
        // copy before the base is copied in.
        tmp_data.Init();
        tmp_data.Clear();
        for( int p=0; p<5; p++ )
        {
            List<PartyUnitData> base_list = data.Get(p);
            for (int i = 0; i < base_list.Count; i++)
            {
                // Every unit id is new in the freshly cleared party, so each SetUnit appends and
                // the base list order is preserved, which TempIsChangeParty's positional compare
                // depends on.
                tmp_data.SetUnit( p, base_list[i].m_UnitId, base_list[i].m_UserPilotId, base_list[i].m_UserTrailKriegerId );
            }
        }
    }

    // ベースデータを上書き（主に出撃）
    static public void TempPasteBaseData()
    {
        for( int p=0; p<5; p++ )
        {
            List<PartyUnitData> base_list = tmp_data.Get( p );
            // The base party is emptied first so units removed in the working copy do not survive
            // the paste.
            data.DeleteParty( p );
            for ( int i=0; i < base_list.Count; i++ )
            {
                data.SetUnit( p, base_list[i].m_UnitId, base_list[i].m_UserPilotId, base_list[i].m_UserTrailKriegerId );
            }
        }
    }

    // の編成状態に変更点があるか参照（主に戦略画面遷移のチェック）
    static public bool TempIsChangeParty()
    {
        for( int p=0; p<5; p++ )
        {
            List<PartyUnitData> base_list = data.Get( p );
            List<PartyUnitData> temp_list = tmp_data.Get( p );

            // A different unit count in any party means a change, with no need to compare entries.
            if( base_list.Count != temp_list.Count ) {
                return true;
            }

            for( int i=0; i<base_list.Count; i++ )
            {
                // Entries are compared by position, so the same units in a different order count
                // as a change.
                if( false == base_list[i].IsSame( temp_list[i] ) )
                {
                    return true;
                }
            }
        }
        return false;
    }

    // ログ作成
    static public void CreateLog()
    {
        // This local string hides the static `data` field inside this method.
        string data = LogFormat.Party();
        LogManager.AddLog(data);
        LogManager.Save();
    }

    // 受信したJsonデータを解析
    public static void ParseJson(JsonData json)
    {
        // Reads the server's formation response into `data` and the deployment positions in
        // BattleSetting.instance; the server uses 1-based team and unit indexes, converted here to
        // 0-based.
        JsonData field;

        // active_team_index
        field = json.GetField("active_team_index");
        // For example, a server value "2" is stored as "1".
        if (field != null)
        {
            // サーバから取れば文字列で番号が入っているが
            // ゲーム本編では-1からの番号で使われているので注意
            active_team_index = (int.Parse(field.ToString()) - 1).ToString();
        }



        // team_unit_data
        for( int p=0; p<5; p++ ) {
            data.DeleteParty(p);// とりあえず５つのパーティを初期化しておく
        }
        // All five parties were emptied above, so a response without team_unit_data leaves every
        // party empty.
        field = json.GetField("team_unit_data");
        if (field != null)
        {
            int data_num = field.Count;
            for (int i = 0; i < data_num; i++)
            {
                JsonData field_c = field[i];
                PartyUnitData temp = new PartyUnitData();
                // Team and unit indexes drop by one, e.g. team_index "1" and unit_index "3" give
                // party 0, unit 2; pilot and robot ids are stored as given.
                temp.m_PartyId = int.Parse(field_c.GetField("team_index").ToString()) - 1;
                temp.m_UnitId = int.Parse(field_c.GetField("unit_index").ToString()) - 1;
                temp.m_UserPilotId = int.Parse(field_c.GetField("pilot_id").ToString());
                temp.m_UserTrailKriegerId = int.Parse(field_c.GetField("user_has_robot_id").ToString());


                // Unit indexes 1-5 (unit ids 0-4) set the unit deployment position for that party
                // and slot.
                if( temp.m_PartyId < 5 && temp.m_UnitId < 5 ) {
                    BattleSetting.instance.m_UnitBattleDeployment[ temp.m_PartyId,temp.m_UnitId ] =
                        new Vector2(
                            float.Parse(field_c.GetField("pos_x").ToString()),
                            float.Parse(field_c.GetField("pos_y").ToString())
                        );
                } else if( temp.m_PartyId < 5 && temp.m_UnitId == 5 ) {
                    // Unit index 6 (unit id 5) sets the party's camp position instead.
                    BattleSetting.instance.m_CampDeployment[ temp.m_PartyId ] = 
                        new Vector2(
                            float.Parse(field_c.GetField("pos_x").ToString()),
                            float.Parse(field_c.GetField("pos_y").ToString())
                        );
                }

                // Unit index 6 and above only carries a position, so it never becomes a party
                // entry.
                if( int.Parse(field_c.GetField("unit_index").ToString()) >= 6 ) {
                    continue;
                }

                // Only units with both a pilot and a robot are stored; rows with either id -1
                // update the deployment position but add no unit.
                if( temp.m_UserPilotId!=-1 && temp.m_UserTrailKriegerId!=-1 )
                {
                    Debug.Log( "PartyUnitManager paste json PratyId:" + temp.m_PartyId + " UnitId:" + temp.m_UnitId );
                    data.SetUnit( temp );
                }
            }
        }
    }

    // サーバに投げる為のjson形式
    public static string StringifyJsonArray()
    {
        // Builds a key/array fragment, not a complete JSON object, so the caller must place it
        // inside an enclosing object.
        string ret = string.Empty;

        ret += "\"team_unit_data\":[";
        // Writes every slot of every party, 5 × 6 = 30 entries, using 1-based p and u to match the
        // indexes ParseJson reads.
        for( int p=1; p<6; p++ )
        {
            for( int u=1; u<7; u++ ) // team_unit_data
            {
                int party_id         = p-1;
                int unit_id          = u-1;
                // Slots with no stored unit write -1 for both pilot and robot ids, which ParseJson
                // skips when it reads them back.
                int user_pilot_id    = data.GetUserPilotId( party_id,unit_id );
                int user_trailkrieger_id = data.GetUserTrailKriegerId( party_id,unit_id );
                Vector2 deploy;
                // party_id is always 0-4 here, so unit ids 0-4 send the unit deployment and unit
                // id 5 sends the camp deployment.
                if( party_id<5 && unit_id <5 ) {
                    deploy = BattleSetting.instance.m_UnitBattleDeployment[party_id,unit_id];
                } else if( unit_id == 5 ) {
                    deploy = BattleSetting.instance.m_CampDeployment[party_id];
                } else {
                    switch( p ) {
                        case 1: deploy  = new Vector3(    0, -240, -10 ); break;
                        case 2: deploy  = new Vector3(  150, -200, -10 ); break;
                        case 3: deploy  = new Vector3( -150, -200, -10 ); break;
                        case 4: deploy  = new Vector3(  150,  -50, -10 ); break;
                        case 5: deploy  = new Vector3( -150,  -50, -10 ); break;
                        default: deploy = new Vector3(    0,    0, -10 ); break;
                    }
                }

                // team_unit_data
                ret += "{";
                    // Every value is sent as a quoted string, matching ParseJson, which parses
                    // each field from its string form.
                    ret += "\"team_index\":\""+p.ToString()+"\",";
                    ret += "\"unit_index\":\""+u.ToString()+"\",";
                    ret += "\"pilot_id\":\""+user_pilot_id.ToString()+"\",";
                    ret += "\"user_has_robot_id\":\""+user_trailkrieger_id.ToString()+"\",";
                    ret += "\"pos_x\":\""+deploy.x.ToString()+"\",";
                    ret += "\"pos_y\":\""+deploy.y.ToString()+"\"";
                ret += "}";
                // A comma follows every entry except the last one, party 5 unit 6.
                if( p!=5 || u!=6 ) {
                    ret += ",";
                }
            }
        }
        ret += "]";
        return ret;
    }
};

/// <summary>
/// Computes a unit's life, attack and speed from a pilot and a robot; each overload fills in the
/// records it was not given, and all of them end in GetUnitParam.
/// </summary>
public static class ParamCalc
{
    /// <summary>
    /// Values stay float through the calculation; the int getters truncate them at the end.
    /// </summary>
    public class Param
    {
        public float life = 0;
        public float attack = 0;
        public float speed = 0;
    }

    /// <summary>
    /// Overloads taking surface ids or records fetch the owned pilot and robot, then the master
    /// pilot row by pilot id and rarity and the master robot row by trail id.
    /// </summary>
    static public int GetUnitLife( int user_pilot_id,int user_trail_id )
    {
        T_user_has_pilot  user_pilot = UserHasPilotManager.Get(user_pilot_id);
        T_user_has_robot  user_trail = UserHasTrailKriegerManager.Get(user_trail_id);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return GetUnitLife( user_pilot,pilot_data,user_trail,trail_data );
    }
    static public int GetUnitLife( T_user_has_pilot user_pilot,int user_trail_id )
    {
        T_user_has_robot  user_trail = UserHasTrailKriegerManager.Get(user_trail_id);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return GetUnitLife( user_pilot,pilot_data,user_trail,trail_data );
    }
    static public int GetUnitLife( int user_pilot_id,T_user_has_robot user_trail )
    {
        T_user_has_pilot  user_pilot = UserHasPilotManager.Get(user_pilot_id);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return GetUnitLife( user_pilot,pilot_data,user_trail,trail_data );
    }
    static public int GetUnitLife( T_user_has_pilot user_pilot,M_pilot_rarity pilot_data,T_user_has_robot user_trail,M_robot trail_data )
    {
        // The cast to int truncates toward zero, e.g. 123.9 becomes 123.
        return (int)( GetUnitParam( user_pilot,pilot_data,user_trail,trail_data ).life );
    }

    static public int GetUnitAttack( int user_pilot_id,int user_trail_id )
    {
        T_user_has_pilot  user_pilot = UserHasPilotManager.Get(user_pilot_id);
        T_user_has_robot  user_trail = UserHasTrailKriegerManager.Get(user_trail_id);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return GetUnitAttack( user_pilot,pilot_data,user_trail,trail_data );
    }
    static public int GetUnitAttack( T_user_has_pilot user_pilot,int user_trail_id )
    {
        T_user_has_robot  user_trail = UserHasTrailKriegerManager.Get(user_trail_id);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return GetUnitAttack( user_pilot,pilot_data,user_trail,trail_data );
    }
    static public int GetUnitAttack( int user_pilot_id,T_user_has_robot user_trail )
    {
        T_user_has_pilot  user_pilot = UserHasPilotManager.Get(user_pilot_id);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return GetUnitAttack( user_pilot,pilot_data,user_trail,trail_data );
    }
    static public int GetUnitAttack( T_user_has_pilot user_pilot,M_pilot_rarity pilot_data,T_user_has_robot user_trail,M_robot trail_data )
    {
        return (int)( GetUnitParam( user_pilot,pilot_data,user_trail,trail_data ).attack );
    }

    static public int GetUnitSpeed( int user_pilot_id,int user_trail_id )
    {
        T_user_has_pilot  user_pilot = UserHasPilotManager.Get(user_pilot_id);
        T_user_has_robot  user_trail = UserHasTrailKriegerManager.Get(user_trail_id);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return GetUnitSpeed( user_pilot,pilot_data,user_trail,trail_data );
    }
    static public int GetUnitSpeed( T_user_has_pilot user_pilot,int user_trail_id )
    {
        T_user_has_robot  user_trail = UserHasTrailKriegerManager.Get(user_trail_id);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return GetUnitSpeed( user_pilot,pilot_data,user_trail,trail_data );
    }
    static public int GetUnitSpeed( int user_pilot_id,T_user_has_robot user_trail )
    {
        T_user_has_pilot  user_pilot = UserHasPilotManager.Get(user_pilot_id);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return GetUnitSpeed( user_pilot,pilot_data,user_trail,trail_data );
    }
    static public int GetUnitSpeed( T_user_has_pilot user_pilot,M_pilot_rarity pilot_data,T_user_has_robot user_trail,M_robot trail_data )
    {
        return (int)( GetUnitParam( user_pilot,pilot_data,user_trail,trail_data ).speed );
    }


    static public Param GetUnitParam( int user_pilot_id,int user_trail_id )
    {
        T_user_has_pilot  user_pilot = UserHasPilotManager.Get(user_pilot_id);
        T_user_has_robot  user_trail = UserHasTrailKriegerManager.Get(user_trail_id);
        M_pilot_rarity    pilot_data = PilotTable.Get( user_pilot.pilot_id,user_pilot.rarity );
        M_robot           trail_data = RobotTable.Get( user_trail.trail_id );
        return GetUnitParam( user_pilot,pilot_data,user_trail,trail_data );
    }

    /// <summary>
    /// Combines pilot and robot base parameters with an assist ratio and robot chip boosts; which
    /// formula applies depends on whether the pilot and robot parameter rows are found.
    /// </summary>
    static public Param GetUnitParam( T_user_has_pilot user_pilot,M_pilot_rarity pilot_data,T_user_has_robot user_trail,M_robot trail_data )
    {
        Param param = new Param();
        param.life = 0;
        param.attack = 0;
        param.speed = 0;

        // With matching attributes and a best-pilot ratio of "0.5", the ratio becomes 1.0 + 0.25 +
        // 0.5 = 1.75.
        float assist_ratio = 1.0f; // 属性一致で +0.25、ベストパイロットならさらに補正

        M_pilot_param      pilot_param = PilotParamTable.Get( user_pilot.pilot_id,user_pilot.rarity,user_pilot.level );
        M_robot_param      robo_param = RobotParamTable.Get( user_trail.trail_id,user_trail.trail_level );

        // The attribute bonus needs both master rows; if either is null the ratio stays at its
        // starting value.
        if( pilot_data != null && trail_data != null && pilot_data.attr_id == trail_data.attr_id ) {
            assist_ratio += 0.25f;
        }

        if( pilot_data != null && trail_data != null )
        {
            // The robot's best-pilot row is found by the robot master id, and its ratio string is
            // added only when its pilot id equals this pilot's.
            M_robot_best_pilot best_pilot = RobotTable.GetRobotBestPilot( trail_data.id );
            if( best_pilot != null ) {
                if( best_pilot.pilot_id == pilot_data.pilot_id ) {
                    assist_ratio += Single.Parse(best_pilot.ratio);
                }
            }
        }

        // The base values come from the managers' GetParam, keyed by the pilot id and the robot's
        // user_trail_id; pilot_param and robo_param are used below only to choose the formula.
        ParamCalc.Param pilot_base = UserHasPilotManager.GetParam( int.Parse( user_pilot.pilot_id ) );
        ParamCalc.Param trail_base = UserHasTrailKriegerManager.GetParam( int.Parse( user_trail.user_trail_id ) );

        ParamCalc.Param trail_chip = new ParamCalc.Param();
        trail_chip.life = UserHasTrailKriegerManager.GetChipUpValue( user_trail,UserHasChipManager.ChipUpValue.LIFE );
        trail_chip.attack = UserHasTrailKriegerManager.GetChipUpValue( user_trail,UserHasChipManager.ChipUpValue.ATTACK );
        trail_chip.speed = UserHasTrailKriegerManager.GetChipUpValue( user_trail,UserHasChipManager.ChipUpValue.SPEED );

        // With both rows, each stat is pilot base × robot base × ratio + chip, e.g. life 10 × 20 ×
        // 1.25 + 5 = 255.
        if( pilot_param!=null && robo_param!=null ) {
            param.life   += (float)( pilot_base.life   * trail_base.life   * assist_ratio ) + trail_chip.life;
            param.attack += (float)( pilot_base.attack * trail_base.attack * assist_ratio ) + trail_chip.attack;
            param.speed  += (float)( pilot_base.speed  * trail_base.speed  * assist_ratio ) + trail_chip.speed;
        } else if( pilot_param!=null ) {
            param.life   += pilot_base.life;
            param.attack += pilot_base.attack;
            param.speed  += pilot_base.speed;
        } else if( robo_param!=null ) {
            param.life   += trail_base.life + trail_chip.life;
            param.attack += trail_base.attack + trail_chip.attack;
            param.speed  += trail_base.speed + trail_chip.speed;
        }

        return param;
    }
}
