/*
 * Makes a material whose color cycles without end between two colors. It holds the first color for
 * 1.4 s, blends to the second over 0.3 s, holds the second for 1.4 s and blends back over 0.3 s.
 * Awake copies the material from a menu text prefab and sets up the step timings and default
 * colors. Init and the setters therefore only work after Awake.
 */
using UnityEngine;

using System.Collections.Generic;

internal class FadeMaterial : MonoBehaviour {

	
	public enum FadeStep{
		COLOR_FIRST_WAIT,
		FADE_OUT,
		COLOR_SECOND_WAIT,
		FADE_IN,
		END
	}

	FadeStep	m_Step;
	Material	m_Mat;

	// 各ステップの時間管理
	Dictionary<FadeStep, float> m_Time;
	float		m_Timer;

	// Time管理
	const float	TIME_VISIBLE= 1.4f;
	const float	TIME_OUT = 0.3f;

	const float	TIME_INVISIBLE = 1.4f;
	const float	TIME_IN = 0.3f;


	// 色情報
	Color[] m_Color;

	/**
	 * 色を指定して初期化
	 */
	public void Init(Color col1, Color col2){
		m_Color[0] = col1;
		m_Color[1] = col2;

		// Only the first color is applied here. The second shows up once a fade step blends toward
		// it.
		m_Mat.color = m_Color[0];
	}

	public Material	GetMaterial(){
		return m_Mat;
	}

	/**
	 * 各シーンごとの待機時間の指定
	 */
	public void SetTime(FadeStep step, float time){
		m_Time[step] = time;
	}
	public void SetStep(FadeStep step){
		m_Step = step;
		m_Timer = m_Time[m_Step];
		

		// Applying the step at ratio 0 sets the material to the step's starting color. That is the
		// second color for COLOR_SECOND_WAIT and FADE_IN, and the first color otherwise.
		int from = 0;
		int to = 1;
		if(m_Step == FadeStep.COLOR_SECOND_WAIT)
		{
			from = 1;
			to = 0;
		}else if(m_Step == FadeStep.FADE_IN){
			from = 1;
			to = 0;	
		}
		MaterialUpdate(from, to, 0.0f);
	}
	public FadeStep	GetStep(){
		return m_Step;
	}

	public void SetColor(Color set_col,bool second_color){
		int index = (second_color)?(1):(0);

		m_Color[index] = set_col;
	}

	//////////////////
	private void Awake () {
		GameObject menu_text = MenuSceneBase.InstantiateMenuText();
		// Copies the material of the prefab's "Text" child so changing its color leaves the shared
		// material alone, then destroys the temporary instance.
		this.m_Mat = new Material(menu_text.transform.FindChild("Text").GetComponent<MeshRenderer>().material);
		Destroy(menu_text);

		// 各ステップの時間初期化
		m_Step = FadeStep.COLOR_FIRST_WAIT;
		m_Time = new Dictionary<FadeStep, float>();
		m_Time[FadeStep.COLOR_FIRST_WAIT]= TIME_VISIBLE;
		m_Time[FadeStep.FADE_OUT]		= TIME_OUT;
		m_Time[FadeStep.COLOR_SECOND_WAIT]= TIME_INVISIBLE;
		m_Time[FadeStep.FADE_IN]		= TIME_IN;
		m_Timer = m_Time[m_Step];

		// カラー初期化
		m_Color = new Color[2];
		m_Color[0] = new Color(1f, 1f, 1f, 1f);
		m_Color[1] = new Color(1f, 1f, 1f, 0f);
	}

	//////////////////
	private void Update () {
		if(m_Step == FadeStep.FADE_OUT || m_Step == FadeStep.FADE_IN)
		{
			int from = 0;
			if(m_Step == FadeStep.FADE_IN)
			{
				from = 1;
			}
			int to =  1-from;

			MaterialUpdate(from, to);
		}


		// Step切り替え
		bool step_changed =  StepUpdate();
		if(step_changed)
		{
			// The new step's timer restarts at its full length, and any overshoot from the last
			// frame is dropped.
			m_Timer = m_Time[m_Step];
		}
	}

	// マテリアルに対するアップデート
	private void MaterialUpdate(int from, int to, float ratio=-1){
		// 時間で割合を取得
		float rat;
		if( ratio < 0f || 1f < ratio )
		{
			// The blend ratio is the elapsed share of the step. For example, FADE_OUT has 0.3 s,
			// so with 0.1 s left the ratio is (0.3 − 0.1) / 0.3 ≈ 0.67.
			rat = (m_Time[m_Step] - m_Timer) / m_Time[m_Step];
		}
		else
		{
			rat = ratio;
		}
		rat = Mathf.Min(1, Mathf.Max(0,rat));

		// マテリアルに設定
		m_Mat.color = new Color(
			m_Color[from].r * (1f-rat) + m_Color[to].r * (rat),
			m_Color[from].g * (1f-rat) + m_Color[to].g * (rat),
			m_Color[from].b * (1f-rat) + m_Color[to].b * (rat),
			m_Color[from].a * (1f-rat) + m_Color[to].a * (rat));
	}

	// ステップ数のアップデート
	// ステップのカウントが変化した場合true
	private bool StepUpdate(){
		m_Timer -= Time.deltaTime;
		if(m_Timer < 0f)
		{
			// The modulo by END (4) wraps FADE_IN (3) back to COLOR_FIRST_WAIT (0), so END is
			// never reached.
			m_Step = (FadeStep)((((int)m_Step)+1)%(int)(FadeStep.END));
			return true;
		}
		return false;
	}



}
