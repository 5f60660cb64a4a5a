/*
 * Runs one-shot callbacks after a delay in real seconds. Each started timer is a separate
 * component added to one shared GameObject, which is kept in a static field and created on demand.
 * Its Update compares Time.realtimeSinceStartup with the start time, fires the callback on the
 * first frame the wait has passed, then removes itself. clearTimer removes every timer with a
 * matching id, and clearTimerAll removes them all.
 */
using UnityEngine;


// タイマー制御用のスクリプト
public class CEventTimer
    : MonoBehaviour
{
    //=========================================================
    // 定数定義

    // タイマーオブジェクトの名前
    public const string TIMEROBJ_NAME = "__TimerObject";




    //=========================================================
    // メンバー定義

    // 開始時間
    private float startTime;

    // 停止時間
    private float waitTime;

    // 識別子
    private string timerId;

    // データ
    private object onFinishedArgData;

    // デリゲート定義
    public delegate void eventCallbackArg( object data );
    public delegate void eventCallback();

    // タイマー用のゲームオブジェクト（global）
    static public GameObject timerObject = null;

    // イベント定義
    private event eventCallbackArg onFinishedArg = null;
    private event eventCallback onFinished = null;




    //=========================================================
    // 公開メンバ関数

    //---------------------------------------------------------
    // 停止時間が経過したときの処理
    void Update()
    {
        // 経過時間算出
        var elapsedTime = Time.realtimeSinceStartup - this.startTime;

        // 停止時間を越えていたら終了している
        if( waitTime <= elapsedTime )
        {
	        // イベントを発火する
	        if( onFinishedArg == null )
	        {
	            // A timer started with the data overload fires onFinishedArg, even with a null
	            // param; any other timer fires onFinished.
	            if( onFinished != null )
	            {
	                // Timing uses realtimeSinceStartup, so Time.timeScale = 0 does not delay it. A
	                // wait of 0 or less fires on the component's first Update.
	                onFinished();
	            }
	        }
	        else
	        {
	            onFinishedArg( onFinishedArgData );
	        }

	        // タイマー削除
	        deleteTimer();
        }
    }

    //---------------------------------------------------------
    // 破棄処理
    void OnDestroy()
    {
        if( timerObject == null )
        {
            timerObject = null;
        }
    }

    //---------------------------------------------------------
    // タイマー用のゲームオブジェクト作成
    static public void createTimerObject()
    {
        if( timerObject == null )
        {
            // The object is created in the current scene. After a scene load destroys it, Unity's
            // null comparison reports the field as null, and the next start creates a fresh
            // object.
            timerObject = new GameObject( TIMEROBJ_NAME );
        }
    }

    //---------------------------------------------------------
    // データ付きタイマー開始
    static public void startTimer( float time, eventCallbackArg func, object param, string id )
    {
        if( timerObject == null )
        {
            createTimerObject();
        }

        // One component per timer, so several timers run side by side; ids are not required to be
        // unique.
        CEventTimer _this = timerObject.AddComponent<CEventTimer>();
        // The start time is taken now, so the wait counts from this call, not from the first
        // Update.
        _this.startTime = Time.realtimeSinceStartup;
        _this.waitTime = time;
        // Only one of the two callbacks is set, and that is how Update decides which one to fire.
        _this.onFinished = null;
        _this.onFinishedArg = func;
        _this.onFinishedArgData = param;
        _this.timerId = id;
    }

    //---------------------------------------------------------
    // タイマー開始（デリゲート付き）
    static public void startTimer( float time, eventCallback func, string id )
    {
        if( timerObject == null )
        {
            createTimerObject();
        }

        CEventTimer _this = timerObject.AddComponent<CEventTimer>();
        _this.startTime = Time.realtimeSinceStartup;
        _this.waitTime = time;
        _this.onFinished = func;
        _this.onFinishedArg = null;
        _this.onFinishedArgData = null;
        _this.timerId = id;
    }

    //---------------------------------------------------------
    // タイマーストップ
    static public void clearTimer( string id )
    {
        if( timerObject == null )
        {
            return;
        }

        // Every timer whose id equals the given string by value is removed; an id that matches
        // none does nothing.
        var timers = timerObject.GetComponents<CEventTimer>();
        for( var i = 0; i < timers.Length; i ++ )
        {
            if( timers[ i ].timerId == id )
            {
                timers[ i ].deleteTimer();
            }
        }
    }

    //---------------------------------------------------------
    // 全てのタイマーストップ
    static public void clearTimerAll()
    {
        if( timerObject == null )
        {
            // Creates the shared object when it is absent, in which case there are no timers to
            // remove.
            createTimerObject();
        }

        var timers = timerObject.GetComponents<CEventTimer>();
        for( var i = 0; i < timers.Length; i ++ )
        {
            timers[ i ].deleteTimer();
        }
    }

    //---------------------------------------------------------
    // タイマーオブジェクト削除
    void deleteTimer()
    {
        // 初期化
        reset();

        // Removes only this component; the shared GameObject stays for later timers.
        Destroy( this );
    }

    //---------------------------------------------------------
    // 初期化
    void reset()
    {
        // With both callbacks nulled, Update has nothing to fire. A cleared timer therefore
        // stays silent until it is destroyed.
        onFinished = null;
        onFinishedArg = null;
        onFinishedArgData = null;
    }
}
