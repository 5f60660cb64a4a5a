/*
 * Turns the first touch into shared static input state that each instance's Update refreshes every
 * frame. The trigger flags last only one frame, and a touch counts as a drag once it is held for
 * 0.3 s or moves one tap distance. The pause hooks switch touch input off for the stop-touch and
 * tutorial pause types.
 */
using UnityEngine;

public class BattleTouch : MonoBehaviour
{
	////////
	// バトル用タッチ操作モジュール
	// トリガーボタン等、状態のバッファをもっている操作形態は今の所存在しないので、
	// クラス外からHaveState()、OnTrigger()で関数や引数等も渡すことは出来ない。
	// あくまでタッチして何らかの行為を行うか
	////////
	
	//インスタンスして使います
	private static bool				m_isTouchScreen			= false;
	/// <summary>
	/// These are static, so every instance reads and writes the same state, including the enable
	/// flag.
	/// </summary>
	private static bool				m_isTouchTrg			= false;
	private static float			m_touchCnt				= 0;
	private static Vector2			m_touchCurPos;
	private static Vector2			m_touchStartPos;
	private static bool				m_isTapTrg				= false;
	private static bool				m_isDrag				= false;
	private static bool				m_isDragTrg				= false;
	private static bool				m_isDragEndTrg			= false;
	private static int				m_touchCount			= 0;
	private static bool				m_isTouchEnable			= true;
	private static PauseType		m_pauseType;
	private PauseType				m_curPauseType;

	public static bool GetTouchEnable() { return m_isTouchEnable; }

	//* 下記はどのインスタンスからでも使える
	public static bool IsTouchScreen() { return m_isTouchScreen; }
	public static bool IsTouchTrg() { return m_isTouchTrg; }
	public static Vector2 GetTouchPos() { return m_touchCurPos; }
	public static Vector2 GetTouchStartPos() { return m_touchStartPos; }
	public static bool IsTapTrg() { return m_isTapTrg; }
	public static bool IsDrag() { return m_isDrag; }
	public static bool IsDragTrg() { return m_isDragTrg; }
	public static bool IsDragEndTrg() { return m_isDragEndTrg; }
	public static int GetTouchCount() { return m_touchCount;}
	/// <summary>
	/// One percent of screen height; on a 1080-pixel screen that is 10.8 px.
	/// </summary>
	public static float tapDist { get{ return Screen.height * 0.01f;} }
	//-------

	void Awake()
	{
		m_isTouchScreen			= false;
		m_isTouchTrg			= false;
		m_touchCnt				= 0;
		m_touchCurPos			= new Vector2(0.0f, 0.0f);
		m_touchStartPos			= new Vector2(0.0f, 0.0f);
		m_isTapTrg				= false;
		m_isDrag				= false;
		m_isDragTrg				= false;
		m_isDragEndTrg			= false;
		m_touchCount			= 0;
		m_isTouchEnable			= true;
		m_pauseType				= PauseType.None;
	}
	private void Update () {
		// The previous frame's drag state, used to detect the frames where a drag starts and ends.
		bool cacheIsDrag =  m_isDrag;

		m_isTouchTrg = false;
		m_isTapTrg = false;
		m_isDrag = false;
		m_isDragTrg = false;
		m_isDragEndTrg = false;
		m_touchCount = 0;

		if( Input.touchCount > 0 )
		{
			// A start position is recorded only on Began while touch is enabled.
			if( Input.GetTouch(0).phase == TouchPhase.Began && m_isTouchEnable == true )
			{
				m_touchStartPos = Input.GetTouch(0).position;
				m_isTouchTrg = true;
			}
		}
		//マルチタッチを含め画面に指が置かれていたらtrue
		if( Input.touchCount > 0 && m_isTouchEnable == true )
		{
			m_touchCount += Input.touchCount;
			m_touchCurPos = Input.GetTouch(0).position;
			Vector2 dist = m_touchCurPos - m_touchStartPos;
			// The hold time is checked before this frame's delta is added.
			if( m_touchCnt >= 0.3f || dist.sqrMagnitude >= tapDist * tapDist )
			{
				m_isDrag = true;
				if(cacheIsDrag == false)
				{
					m_isDragTrg = true;
				}
			}
			m_touchCnt += Time.deltaTime;
			m_isTouchScreen = true;
		}
		//離されていたら
		else
		{
			if( m_isTouchScreen == true )
			{
				Vector2 dist = m_touchCurPos - m_touchStartPos;
				// Released after 0.2 s having moved 5 px on a 1080-pixel screen, this counts as a
				// tap.
				if( m_touchCnt < 0.3f && dist.sqrMagnitude < tapDist * tapDist )
				{
					m_isTapTrg = true;
				}
				m_touchCnt = 0;
				m_isTouchScreen = false;
			}
			if( cacheIsDrag == true)
			{
				// Fires once, on the first frame with no enabled touch after a drag, and this
				// includes the case where touch was disabled mid-drag.
				m_isDragEndTrg = true;
			}
		}
	}
	public void OnPause(PauseType _type)
	{
		if(_type == PauseType.StopTouch || _type == PauseType.Tutorial)
		{
			// Pause types combine as bit flags, and only these two types are handled.
			m_curPauseType |= _type;
			m_isTouchEnable = false;
		}
	}
	public void OnResume(PauseType _type)
	{
		if(_type != PauseType.StopTouch && _type != PauseType.Tutorial)
		{
			return ;
		}
		m_curPauseType = m_curPauseType & (~_type);
		// Touch is enabled again only when no pause flags remain on this instance.
		if(m_curPauseType != PauseType.None)
		{
			return;
		}
		m_isTouchEnable = true;
	}
	public void OnResumeAndForceTrg(PauseType _type)
	{
		if(_type == PauseType.StopTouch)
		{
			m_isTouchEnable = true;
		}
		if(_type == PauseType.Tutorial)
		{
			m_isTouchEnable = true;
		}
		// This clears the flag in m_curPauseType and the static m_pauseType, and turns touch on no matter
		// what other flags are set.
		m_curPauseType = m_curPauseType & (~_type);
		m_pauseType = m_pauseType & (~_type);
		if(m_pauseType == PauseType.None)
		{
			// The forced trigger starts a new touch from the current first touch.
			m_touchStartPos = Input.GetTouch(0).position;
			m_isTouchTrg = true;
		}
	}
}
