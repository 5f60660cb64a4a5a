/*
 * Keeps an offset between server and device clock, so server time can be read locally, and flags
 * device clock changes made while the app was paused. SetServerTime records the offset and the
 * last contact time. OnSuspend and OnResume stamp pause times and compare them to spot a clock
 * moved backwards. Each of these three saves TimerInfo to PlayerPrefs through Security.AesCrypt,
 * and LoadTimerInfo restores it. The two status flags are static fields outside TimerInfo, so they
 * are never saved or loaded.
 */
using UnityEngine;

public class GameTimer
{
    public const string PREFS_KEY_NAME = "timer_info";
    public const string PREFS_KEY_PASS = "GameTimer";

    [System.Serializable]
    public class TimerInfo
    {
        /// <summary>
        /// Every time except m_ServerTime comes from UtilityFunc.GetNowTimeUnix; m_ServerTime is
        /// the value the server sent, and m_LocalOffsetTime is the difference between the two.
        /// </summary>
        public long m_ServerTime = 0;
        public long m_LocalOffsetTime = 0;
        public long m_LastConnectTime = 0;
        public long m_LastSuspendTime = 0;
        public long m_LastResumeTime = 0;
    }

    public static TimerInfo s_gameTimerInfo = new TimerInfo();
    public static bool s_IsUseableServerTime = false;
    public static bool s_IsChangedLocalTime = false;

    // Timerシステム初期化
    public static void Init()
    {
        // Resets memory only; the saved copy in PlayerPrefs stays until DeleteTimerInfo.
        s_gameTimerInfo = new TimerInfo();
        s_IsUseableServerTime = false;
        s_IsChangedLocalTime= false;
    }

    // サーバ時刻情報の設定
    public static void SetServerTime( long server_time )
    {
        TimerInfo timer_info = s_gameTimerInfo;

        timer_info.m_ServerTime = server_time;
        timer_info.m_LastConnectTime = UtilityFunc.GetNowTimeUnix();
        // The offset is server minus device: server 1000 and device 990 give +10, and GetNowTime
        // then adds 10 to every later device reading.
        timer_info.m_LocalOffsetTime = timer_info.m_ServerTime - timer_info.m_LastConnectTime;

        // With the suspend time zeroed, OnResume can't flag a clock change until the next
        // OnSuspend.
        timer_info.m_LastSuspendTime = 0;
        timer_info.m_LastResumeTime = 0;

        s_IsUseableServerTime = true;
        s_IsChangedLocalTime = false;

        SaveTimerInfo();
    }

    // ポーズ処理
    public static void OnSuspend()
    {
        TimerInfo timer_info = s_gameTimerInfo;

        timer_info.m_LastSuspendTime = UtilityFunc.GetNowTimeUnix();
        
        // Only SetServerTime turns this back on; OnResume leaves it false.
        s_IsUseableServerTime = false;

        SaveTimerInfo();
    }

    // ポーズ解除時処理
    public static void OnResume()
    {
        TimerInfo timer_info = s_gameTimerInfo;

        // ポーズ解除時刻を取得しておく
        long resume_time = UtilityFunc.GetNowTimeUnix();
        timer_info.m_LastResumeTime = resume_time;

        bool is_time_change = false;

        // A resume time earlier than the last server contact or the last suspend means the device
        // clock went backwards.
        if(resume_time < timer_info.m_LastConnectTime)
        {
            // 最後にタイマーサーバーに接続した時刻より、現在時刻が前の時刻の場合

            // ローカル時刻が変更されている
            is_time_change = true;
        }
        else if( resume_time < timer_info.m_LastSuspendTime )
        {
            // 最後にポーズした時刻より、現在時刻が前の時刻の場合

            // ポーズ中に時刻が変わっている
            is_time_change = true;
        }

        // This method never clears the flag; only SetServerTime and Init do.
        if( is_time_change && timer_info.m_LastSuspendTime > 0 )
        {
            // ゲーム中に時刻の変化を検出

            s_IsChangedLocalTime = true;
        }

        SaveTimerInfo();
    }

    // サーバ現在時刻の取得
    public static long GetNowTime()
    {
        // Uses the stored offset even when IsUseableServerTime is false, so before any
        // SetServerTime or load it returns plain device time plus zero.
        return GetLocalOffsetTime() + UtilityFunc.GetNowTimeUnix();
    }

    // サーバ現在時刻の取得
    public static long GetNowTimeLocal()
    {
        // Same offset, added to UtilityFunc.GetNowTimeUnixLocal instead.
        return GetLocalOffsetTime() + UtilityFunc.GetNowTimeUnixLocal();
    }

    // サーバ現在時刻の文字列を取得
    public static string GetNowTimeString(string format = "yyyy/MM/dd HH:mm:ss")
    {
        return UtilityFunc.ConvertUnixTimeToString(GetNowTime(), format);
    }

    // ローカルタイムとサーバータイムの差
    public static long GetLocalOffsetTime()
    {
        return s_gameTimerInfo.m_LocalOffsetTime;
    }

    // サーバータイム使用可能か取得
    public static bool IsUseableServerTime()
    {
        return s_IsUseableServerTime;
    }

    // ローカル時間が不正に変更されていないか取得
    public static bool IsChangedLocalTime()
    {
        return s_IsChangedLocalTime;
    }

    // タイムコントローラー情報の保存
    public static bool SaveTimerInfo()
    {
        bool result = true;
        
        try
        {
            // 保存データの作成
            string work_str = UtilityFunc.SerializeObject<TimerInfo>(s_gameTimerInfo);

            // 保存データを暗号化(擬似的に処理して不正改造対策としてる)
            string encoded_str = Security.AesCrypt.Encode(work_str, PREFS_KEY_PASS);

            // データを保存する
            PlayerPrefs.SetString(PREFS_KEY_NAME, encoded_str);
            PlayerPrefs.Save();
        }
        catch( System.Exception e )
        {
            Debug.LogException(e);
            result = false;
        }

        return result;
    }

    // タイムコントローラー情報の取得
    public static bool LoadTimerInfo()
    {
        bool result = true;

        try
        {
            // With no saved key, the in-memory info is kept and true is still returned.
            if (PlayerPrefs.HasKey(PREFS_KEY_NAME))
            {
                // 保存データを取得して暗号を解読して復元する
                string encoded_str = PlayerPrefs.GetString(PREFS_KEY_NAME);
                // A failed decode or deserialize throws before the assignment, so the old info
                // stays and false is returned.
                string work_str = Security.AesCrypt.Decode(encoded_str, PREFS_KEY_PASS);
                s_gameTimerInfo = UtilityFunc.DeserializeObject<TimerInfo>(work_str);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            result = false;
        }

        return result;
    }

    // タイムコントローラー情報を削除
    public static bool DeleteTimerInfo()
    {
        bool result = true;

        try
        {
            PlayerPrefs.DeleteKey(PREFS_KEY_NAME);
            s_gameTimerInfo = new TimerInfo();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            result = false;
        }

        return result;
    }
}
