/*
 * Base class for menu screen states that a MenuSceneMain parent drives frame by frame. Subclasses
 * queue phase changes with SetPhase; PrevUpdate applies the queued phase, and UpdatePhaseSec then
 * advances the phase timer and any running slide fade. ListItemIn and ListItemOut slide a root's
 * children horizontally with iTween and start the fade countdown that IsFade reports. A state asks
 * for a change of state or scene by setting request flags that the caller reads through the
 * getters.
 */
using UnityEngine;

public abstract class MenuStateBase
{
	protected enum DIR
	{
		RIGHT,
		LEFT,
	}

	protected const float StateChangeSec = 0.35f;

	protected MenuSceneMain m_ParentScene = null;

	protected bool m_ReqReturnState = false;
	protected bool m_IsFinishState = false;

	// フェーズ
	private int m_Phase = 0;		// フェーズ
	/// <summary>
	/// Reset to zero whenever PrevUpdate applies a new phase.
	/// </summary>
	private float m_PhaseSec = 0f;	// フェーズ遷移からの経過時間（初期化以外）
	/// <summary>
	/// Set to the slide duration by ListItemIn or ListItemOut, then counted down to zero by
	/// UpdatePhaseSec.
	/// </summary>
	private float m_FadeSec = 0f;	// フェード時間

		/// <summary>
		/// -1 means no phase change is queued.
		/// </summary>
		private int m_NextPhase = -1;	// 次のフェーズ
	private bool m_PhaseInit = true;	// フェーズ遷移からの経過時間（初期化付き）

	protected MenuSceneMain.MenuState m_ChangeState = MenuSceneMain.MenuState.None;
	protected bool m_ReqChangeState = false;

	private MenuSceneMain.ChangeScene m_ChangeScene = MenuSceneMain.ChangeScene.None;
	private bool m_ReqChangeScene = false;

	public MenuStateBase(MenuSceneMain parent)
	{
		m_ParentScene = parent;
		m_IsFinishState = false;
	}

	~MenuStateBase()
	{
	}
	
	public abstract void Init();
	public virtual void OnGUI(){ }
	public abstract void Update();
	public abstract void Destroy();
	public abstract void StateOut();
	

	public bool IsFinishState()
	{
		return m_IsFinishState;
	}
	
	public void SetFinishState(bool finish)
	{
		Debug.Log("MenuStateBase: SetFinishState(" + finish + ")");
		m_IsFinishState = finish;
	}

	public virtual void ProcReturnBtn()
	{ }

	public bool IsReqReturnState()
	{
		return m_ReqReturnState;
	}

	// UI操作のコマンド
	public struct Command
	{
		public bool press;	// 押されたかどうか
		public int type;	// 種類
		public int val;		// 値（主にタッチされた位置）

		public Command(bool _press, int _type, int _val)
		{
			press = _press;
			type = _type;
			val = _val;
		}
	}

	/// <summary>
	/// The base version ignores its arguments and returns a default Command with press false, type
	/// 0 and val 0.
	/// </summary>
	public virtual MenuStateBase.Command CreateCommand(string type, bool press, int val = 0)
	{
		return new MenuStateBase.Command();	// 継承先で適切なものに作り替える
	}

	public virtual bool ExecCommand(Command command)
	{
		return false;
	}

	/// <summary>
	/// フェーズ遷移
	/// </summary>
	protected void SetPhase(int phase)
	{
		// The phase is only queued here, so GetPhase keeps its old value until the next PrevUpdate
		// call.
		m_NextPhase = phase;
	}

	protected bool IsInitPhase()
	{
		return m_PhaseInit;
	}

	protected int GetPhase()
	{
		return m_Phase;
	}

	public void PrevUpdate()
	{
		if (m_NextPhase != -1)
		{
			// Applying a phase zeroes the timer and sets the init flag, so IsInitPhase stays true
			// until the next UpdatePhaseSec call.
			m_PhaseSec = 0f;			// フェーズ遷移からの経過時間
			m_PhaseInit = true;			// フェーズ遷移からの経過時間

			m_Phase = m_NextPhase;
			m_NextPhase = -1;
		}
	}

	/// <summary>
	/// フェーズ経過時間
	/// </summary>
	public void UpdatePhaseSec()
	{
		// The first call after a phase change only clears the init flag and adds no time, and the
		// fade countdown also pauses on that frame.
		if (!m_PhaseInit)
		{
			m_PhaseSec += Time.deltaTime;

			if (m_FadeSec > 0f)
			{
				m_FadeSec -= Time.deltaTime;

				// Clamped so IsFade turns false exactly when the countdown passes zero.
				if (m_FadeSec < 0f)
				{
					m_FadeSec = 0f;
				}
			}
		}
		else
		{
			m_PhaseInit = false;
		}
	}

	public float GetPhaseSec()
	{
		return m_PhaseSec;
	}

	// フェーディング中かどうか
	public bool IsFade()
	{
		if (m_FadeSec > 0f)
		{
			return true;
		}
		return false;
	}

	public void ReqChangeState(MenuSceneMain.MenuState state)
	{
		m_ChangeState = state;
		// Nothing here clears this flag once it is set.
		m_ReqChangeState = true;
	}

	public bool IsReqChangeState()
	{
		return m_ReqChangeState;
	}

	public MenuSceneMain.MenuState GetChangeState()
	{
		return m_ChangeState;
	}

	public void ReqChangeScene(MenuSceneMain.ChangeScene scene)
	{
		m_ChangeScene = scene;
		m_ReqChangeScene = true;
	}

	public bool IsReqChangeScene()
	{
		return m_ReqChangeScene;
	}

	public MenuSceneMain.ChangeScene GetChangeScene()
	{
		return m_ChangeScene;
	}

	public virtual bool IsTouchReady()
	{
		return true;
	}

	protected void ListItemIn(GameObject root, int item_num, DIR dir = DIR.LEFT, float interval = 0.014f, bool alpha_in = false, bool active_check = false, float sec = -1f)
	{
		if (root == null){
			return;
		}

		if (sec < 0f)
		{
			// A negative sec falls back to StateChangeSec, which is 0.35 seconds.
			sec = StateChangeSec;
		}

		// The delay shrinks by interval for each child, so the first child waits longest. With
		// item_num 3 and interval 0.014 the delays are 0.042, 0.028, 0.014 and 0.
		float delay_time = interval * item_num;
		foreach (Transform item_transform in root.transform){
			GameObject item = item_transform.gameObject;

			if (active_check && ! item.activeSelf){
				// Skipped children do not use up a delay step.
				continue;
			}

			float move_x = 0f;
			switch (dir)
			{
			case DIR.RIGHT:
				move_x = 640f;
				break;
			case DIR.LEFT:
				move_x = -640f;
				break;
			}

			// Each item is first moved 640 off to one side and then tweened back by the same
			// amount, so it comes to rest where it started.
			item.transform.Translate(new Vector3(move_x, 0f, 0f));
			iTween.MoveBy(item, iTween.Hash("x", -move_x, "easeType", "easeOutExpo", "loopType", "none", "time", sec, "delay", delay_time));

			// アルファフェードインはMenuSpriteを持ったゲームオブジェクトのみやります
			if (alpha_in)
			{
				MenuSprite ms = item.GetComponent<MenuSprite>();
				if (ms != null && ms.gameObject.GetComponent<MeshFilter>() != null)
				{
					// Fades in over half the slide time, and only when the item has both a
					// MenuSprite and a MeshFilter.
					ms.SetAlphaFadeIn(sec/2f, delay_time);
				}
			}

			delay_time -= interval;
		}

		m_FadeSec = sec;
	}

	// シーン遷移時に、オブジェクトを左右にスライドアウト
	protected void ListItemOut(GameObject root, int item_num, DIR dir = DIR.LEFT, float interval = 0.013f, bool alpha_out = false, bool active_check = false, bool just_move = false, float sec = -1f)
	{
		if (root == null){
			return;
		}

		float delay_time = interval * item_num;
		
		if(sec < 0f)
		{
			sec = StateChangeSec;
		}

		foreach (Transform item_transform in root.transform){
			GameObject item = item_transform.gameObject;

			if (active_check && ! item.activeSelf){
				continue;
			}

			float move_x = 0;

			if(!just_move)
			{
				switch (dir)
				{
				case DIR.RIGHT:
					// A full slide-out moves 650 units, while just_move uses 640 units, the same
					// distance ListItemIn uses.
					move_x = 650f;
					break;
				case DIR.LEFT:
					move_x = -650f;
					break;
				}
			}
			else
			{
				switch (dir)
				{
				case DIR.RIGHT:
					move_x = 640f;
					break;
				case DIR.LEFT:
					move_x = -640f;
					break;
				}
			}
			iTween.MoveBy(item, iTween.Hash("x", move_x, "easeType", "easeOutExpo", "loopType", "none", "time", sec, "delay", delay_time));

			// アルファフェードアウトはMenuSpriteを持ったゲームオブジェクトのみやります
			if (alpha_out && item.GetComponent<MenuSprite>() != null)
			{
				// Unlike ListItemIn, this needs only a MenuSprite and does not check for a
				// MeshFilter.
				item.GetComponent<MenuSprite>().SetAlphaFadeOut(sec/2f, delay_time);
			}

			delay_time -= interval;
		}

		m_FadeSec = sec;
	}
}
