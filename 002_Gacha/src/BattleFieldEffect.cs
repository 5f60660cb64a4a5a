/*
 * Drives a slow-motion effect from a counter that other code raises through AddSlow. Each frame
 * the counter decays, and a capped part of it lowers Time.timeScale while a proportional, capped
 * blur goes to the battle camera. Because Time.deltaTime follows timeScale, the decay itself slows
 * while time is slowed.
 */
using UnityEngine;
using System;

public class BattleFieldEffect : MonoBehaviour {

    public BattleCamera BattleCamera;

    public Boolean EnableSlow;
    public float SlowMaxCnt;
    public float SlowMaxValue;
    public float SlowDecSpeed;
    public float SlowBlurValue;
    public float SlowBlurMax;

    private float m_slowCnt;
    // Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
        Slow();
	}


    public void AddSlow(float slow)
    {
        m_slowCnt += slow;
        // Caps the accumulated slow at SlowMaxCnt.
        m_slowCnt = Mathf.Min(m_slowCnt, SlowMaxCnt);
    }

    private void Slow()
    {
        // When disabled, timeScale and blur are left as they are.
        if (!EnableSlow){ return; }

        // スローモーション制御
        m_slowCnt -= Time.deltaTime * SlowDecSpeed;
        m_slowCnt = Mathf.Max(m_slowCnt, 0.0f);

        float slow = Mathf.Min(m_slowCnt, SlowMaxValue);

        // For example, a counter of 0.5 with SlowMaxValue 0.7 gives a timeScale of 0.5.
        // SlowMaxValue above 1 could drive timeScale to zero or below.
        Time.timeScale = 1.0f - slow;


        // ブラー制御
        float blur = m_slowCnt * SlowBlurValue;
        blur = Mathf.Min(blur, SlowBlurMax);
        BattleCamera.SetBlur(blur);
    }
}
