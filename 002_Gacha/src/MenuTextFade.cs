/*
 * Fades a menu text's colour between indexed key colours, blending one pair per interval and then
 * stepping to the next pair by the chosen loop type. Colours come from SetFadeColor or
 * AddFadeColor, and nothing moves until SetFadeEnable(true) is called and the loop type is not
 * None. Awake starts with two white keys and fades from key 1 to key 0 every 1.5 s.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuTextFade : MenuText {
	public enum Loop {
		None,		// ループさせない
		Once,		// ループせず止める
		Loop,		// 単純ループ
		PingPong,	// 返ってきてループ
	};

	//////////ワーク///////////////
	private bool m_IsFadeEnable;
	private float m_Interval;
	private float m_Timer;

	/// <summary>
	/// The fade runs from m_Key to m_KeyNext, and both always name keys present in m_Color, because
	/// the steps below only pick indices that pass ContainsKey.
	/// </summary>
	private int m_Key;
	private int m_KeyNext;
	private int m_Max;

	private Dictionary<int, Color> m_Color;
	private Loop m_Loop;

	// ピンポンの時向きを反転する
	private bool m_Course;

	/////プロシージャ-/////

	//初期化
	protected override void Awake() {
		base.Awake();

		m_Interval = 1.5f;
		m_Timer = 0.0f;

		m_Key = 1;
		m_KeyNext = 0;
		m_Max = 1;
		m_Color = new Dictionary<int, Color>();
		m_Color[0] = new Color( 1.0f, 1.0f, 1.0f );
		m_Color[1] = new Color( 1.0f, 1.0f, 1.0f );

		m_Loop = Loop.None;
		m_Course = false;
	}

	//フェード開始
	public void SetFadeEnable( bool enable ) {
		m_IsFadeEnable = enable;
	}

	// インターバル変更
	public void SetInterval( float interval ) {
		m_Interval = interval;
	}

	public override void SetText( string str ) {
		base.SetText( str );
	}

	// カラー変更	( 0 = 最終 1 = 初期 )
	public void SetFadeColor( int idx, Color col ) {
		// Raising m_Max lets the Loop and PingPong steps reach idx; any indices skipped on the way
		// stay absent and are passed over.
		if (idx > m_Max) m_Max = idx;
		m_Color[idx] = col;
	}

	//カラー配列追加
	public void AddFadeColor( Color col ) {
		m_Max++;
		m_Color[m_Max] = col;
	}

	public void SetLoopType( Loop loop ) {
		m_Loop = loop;
	}

	//毎フレーム
	protected override void Update() {
		base.Update();

		if ((!m_IsFadeEnable) || m_Loop == Loop.None) return;

		m_Timer = m_Timer + Time.deltaTime;

		float p = m_Timer / m_Interval;

		// p runs from 0 to about 1 over one interval, so the colour starts at m_Key and ends
		// at m_KeyNext. With a 1.5 s interval, 0.75 s in gives an even mix of the two.
		Color col =
			new Color(
				m_Color[m_Key].r * (1 - p) + m_Color[m_KeyNext].r * p,
				m_Color[m_Key].g * (1 - p) + m_Color[m_KeyNext].g * p,
				m_Color[m_Key].b * (1 - p) + m_Color[m_KeyNext].b * p,
				m_Color[m_Key].a * (1 - p) + m_Color[m_KeyNext].a * p
				);
		base.SetColor(col);

		if (m_Timer >= m_Interval) {
			m_Timer = 0.0f;
			switch (m_Loop) {
				case Loop.None:
					break;
				case Loop.Once:
					m_IsFadeEnable = false;
					break;
				case Loop.Loop:
					// With keys 0, 1 and 2 the fades run 1→0, 0→1, 1→2, then wrap from 2 to the
					// lowest present key, 0, and repeat from there.
					if (m_KeyNext >= m_Max) {
						for(int i=0;i <= m_Max;i++) {
							if (m_Color.ContainsKey(i)) {
								m_Key = m_KeyNext;
								m_KeyNext = i;
								break;
							}
						}
					} else {
						for(int i=m_KeyNext + 1;i <= m_Max;i++) {
							if (m_Color.ContainsKey(i)) {
								m_Key = m_KeyNext;
								m_KeyNext = i;
								break;
							}
						}
					}
					break;
				case Loop.PingPong:

					bool reverse = false;

					// Reverse triggers at either end: with keys 0 to 2 the fades run 1→0, 0→1,
					// 1→2, 2→1, 1→0, then 0→1 again.
					if (( !m_Course && m_KeyNext >= m_Max ) || m_Course && m_KeyNext <= 0 ) {
						reverse = true;
					}

					if(( !m_Course && !reverse ) || (m_Course && reverse)){
						for(int i=m_KeyNext + 1;i <= m_Max;i++) {
							if (m_Color.ContainsKey(i)) {
								m_Key = m_KeyNext;
								m_KeyNext = i;
								break;
							}
						}

					} else if((m_Course && !reverse) || (!m_Course && reverse)) {
						for(int i=m_KeyNext - 1;i >= 0;i--) {
							if (m_Color.ContainsKey(i)) {
								m_Key = m_KeyNext;
								m_KeyNext = i;
								break;
							}
						}
					}

					if (reverse) {
						m_Course = !m_Course;
					}
					break;
			}

		}
	}
}
