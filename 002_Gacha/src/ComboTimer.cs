/*
 * Counts a timer up from zero to the length given to SetTimer while showing the remaining whole
 * seconds as one or two digit sprites. Awake loads the digit cels and Start finds the tens and
 * ones parts. StartTimer resets the display, and Update then advances the time each frame through
 * SetTime. SetTime stops the time at the limit, scales the sprite's frame by elapsed time, and
 * redraws the digits only when the displayed second changes.
 */
using UnityEngine;

public class ComboTimer : MonoBehaviour
{

	public SsSprite sprite;
	public SsSprite timer;
	
	public Transform TimerBase;
	
	private float curTime = 0;
	private float maxTime = 0;
	
	private bool isRunning=false;
	
	private SsPart NumPart10 = null;
	private SsPart NumPart1 = null;
	
	const int digitSlide = 12;
	
	readonly string[] NumCelName = new string[] {
		"BTL_MAIN_cb_chain0",
		"BTL_MAIN_cb_chain1",
		"BTL_MAIN_cb_chain2",
		"BTL_MAIN_cb_chain3",
		"BTL_MAIN_cb_chain4",
		"BTL_MAIN_cb_chain5",
		"BTL_MAIN_cb_chain6",
		"BTL_MAIN_cb_chain7",
		"BTL_MAIN_cb_chain8",
		"BTL_MAIN_cb_chain9"
	};
	
	/// <summary>
	/// Filled in Awake with each digit cel's texture rectangle, indexed by digit value 0 to 9.
	/// </summary>
	Ssce.TexData[] NumCelTex = new Ssce.TexData[10];
	
	/// <summary>
	/// -1 never matches a real display value, so the next SetTime always redraws the digits.
	/// </summary>
	private int curDispTime = -1;

	void Awake()
	{
		Ssce ssce = new Ssce("font/BTL_MAIN.ssce");
		
		Ssce.TexData WaveLine0 = ssce.GetTexData("BTL_MAIN_unitline0");
		Ssce.TexData WaveLine1 = ssce.GetTexData("BTL_MAIN_unitline1");
		
		for (int i = 0; i < 10; ++i)
		{
			NumCelTex[i] = ssce.GetTexData(NumCelName[i]);
		}
	}
	
	void Start()
	{
		NumPart10 = timer.GetPart("BTL_MAIN_cb_chain1");
		NumPart1 = timer.GetPart("BTL_MAIN_cb_chain2");
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
	}
	
	public void SetTimerYOffset(float yOffset)
	{
		if (TimerBase)
		{
			TimerBase.localPosition = new Vector3(0, yOffset, 0);
		}
	}
	
	public void SetTimer(float sec)
	{
		maxTime = sec;
	}
	
	public void StartTimer()
	{
		gameObject.SetActive(true);
		
		//タイマーのX座標を初期化
		Vector3 pos = timer.transform.localPosition;
		pos.x = 0;
		timer.transform.localPosition = pos;

		curTime = 0;
		// StartTimer moved the timer back to x 0, so the digits must be redrawn and the tens digit
		// hidden again if needed.
		curDispTime = -1;//タイマーの値を初期化する度、リセット
		SetTime(0);
		isRunning=true;

		//アニメ再生
		timer.ResetAnimationStatus();
		timer.PlayCount = 0;
		timer.Play();
	}
	
	public void StopTimer()
	{
		isRunning=false;
	}
	
	public bool isTimeOut()
	{
		// Exact equality works because SetTime sets curTime to maxTime once it overshoots.
		return (curTime == maxTime);
	}
	
	void Update()
	{
		if (!isRunning || (curTime == maxTime))
			return;
		
		SetTime(curTime+=Time.deltaTime);
	}
	
	public void SetTime(float _curTime)
	{
		curTime = _curTime;
		if (curTime > maxTime)
			curTime = maxTime;
		
		//砂時計的なやつを更新
		sprite.AnimFrame = curTime * sprite.EndFrame / maxTime;
		
		
		//残り時間を更新 小数点切り上げ
		float remainTime = maxTime - curTime;
		// Rounds up: 12.3 seconds left shows 13, and 0 appears only when the time is used up.
		int disp = Mathf.CeilToInt(remainTime);
		
		if (NumPart10 == null || NumPart1 == null) return;
		
		if (disp != curDispTime)
		{
			curDispTime = disp;
			
			if (disp == 0)
			{
				//タイマーが0になった時だけ一瞬光らせる
				timer.PlayCount = 1;
			}
			
			// For 13, tens is 1 and ones is 3; for 8, tens is 0, so the tens part is hidden and
			// the timer moves left by digitSlide.
			int disp10 = disp/10;
			
			if (NumPart10)
			{
				if (disp10 > 0)
				{
					NumPart10.ResetForceShow();
					NumPart10.SetUVs((int)NumCelTex[disp10].pos.x, (int)NumCelTex[disp10].pos.y, (int)NumCelTex[disp10].size.x, (int)NumCelTex[disp10].size.y, 1024, 1024);
				}
				else
				{
					Vector3 pos = timer.transform.localPosition;
					pos.x = -digitSlide;
					timer.transform.localPosition = pos;
					//スリップしない方法は現状見つからなかったので、１桁表記の時は非表示にしてx座標をずらすWA方法
					NumPart10.ForceShow(false);
				}
			}
			
			int disp1 = disp - (disp10*10);
			
			SsPart part = timer.GetPart ("BTL_MAIN_cb_chain2");
			if (NumPart1)
			{
				NumPart1.SetUVs((int)NumCelTex[disp1].pos.x, (int)NumCelTex[disp1].pos.y, (int)NumCelTex[disp1].size.x, (int)NumCelTex[disp1].size.y, 1024, 1024);
			}
		}
	}
}
