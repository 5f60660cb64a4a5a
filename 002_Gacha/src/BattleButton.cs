/*
 * A MonoBehaviour that makes a touch button from a rectangle taken from a part of a sprite,
 * polling TouchScreen each frame. Update starts a press when touch 0 begins inside the rectangle.
 * While the press is held it reports moves to OnSwipe, and when no touches remain it calls
 * OnRelease, saying whether the position lies inside. Subclasses override these hooks. When
 * InvalidBattleTouch is set, the object tagged BattleTouch is paused with StopTouch during a press
 * and resumed afterwards.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections;
using System.Collections.Generic;

public class BattleButton : MonoBehaviour
{
    protected SsSprite sprite;
    protected Rect touchRect;

    protected Camera HudCam;

    protected bool Touched;


    private enum PHASE
    {
        NONE,
        TOUCHED,
    }
    private PHASE phase = PHASE.NONE;

    public bool isStatic = true;
    public string partsName = null;
    // 部品Indexから観測する矩形を割り出す場合（パーツ名が指定されていない場合）に使用するもの
    public int partsIndex = 1;
    public int OffsetHeight = 0;
    public int OffsetWidth = 0;

    private bool UnInitialized = true;          // 補填情報未生成
    public bool InvalidBattleTouch = false;

    protected virtual void Awake()
    {
        sprite = GetComponent<SsSprite>();

        if (sprite){
	        Bounds bounds = sprite.GetBounds();
	        sprite.Pause();
        }
        
    }

    protected virtual void Start()
    {
        GameObject cameraObject = GameObject.FindGameObjectWithTag("2dCamera");
        if (!cameraObject)
        {
            cameraObject = GameObject.FindGameObjectWithTag("MainCamera");
        }

        HudCam = cameraObject.GetComponent<Camera>();
    }

    protected virtual void OnEnable()
    {
        Touched = false;
    }  

    /// <summary>
    /// Looks the part up by partsName first and falls back to partsIndex. The rectangle is centred
    /// on (x, y) and widened by each offset on both sides: x=100, w=40, OffsetWidth=5 gives left 75
    /// and width 50. If both lookups fail, touchRect keeps its old value, yet the rectangle still
    /// counts as initialized.
    /// </summary>
    protected virtual void UpdateRect() {
        int x = 0;
        int y = 0;
        int w = 0;
        int h = 0;
        
        bool result = false; 
        if (partsName != null) {
            result = sprite.GetPartBounds(partsName, out x, out y, out w, out h);
        }
        if (!result) {
            result = sprite.GetPartBounds(partsIndex, out x, out y, out w, out h);
        }

        Vector2 screen = HudCam.ViewportToScreenPoint(new Vector2(1.0f,1.0f));
        float offsetH = OffsetHeight;
        float offsetW = OffsetWidth;
        if (result) {
	        // w and h are ints, so odd sizes lose half a unit here: w=41 halves to 20.
	        Vector3 p0 = new Vector3(x - (w /2), (y - (h/2)), 0);
	        Vector3 p1 = new Vector3(x + (w /2), (y + (h/2)), 0);
	
	        touchRect.Set(p0.x - offsetW, p0.y - offsetH, p1.x - p0.x + offsetW*2, p1.y - p0.y + offsetH*2);
        }

        UnInitialized = false;
    }

    protected virtual void Update()
    {
        // ボタンを押したとき
        if(phase != PHASE.TOUCHED && TouchScreen.Instance.GetTouchCount() > 0)
        {
            // The rectangle is built lazily on the first frame with touches; non-static buttons
            // rebuild it because the part can move.
            if(UnInitialized || !isStatic) {
                UpdateRect();
            }
            //タッチを検知
            if (TouchScreen.Instance.GetTouchState(0) == TouchScreen.TouchState.Began)
            {
                //ボタンの位置を押していたらタッチ開始
                if (touchRect.Contains(TouchScreen.Instance.GetTouchPos(0)))
                    OnTouch(TouchScreen.Instance.GetTouchPos(0));
            }
        }

        // ボタンから指を離したとき
        if (phase == PHASE.TOUCHED)
        {
            // A release is only seen once every touch has ended, not when touch 0 alone lifts.
            if (TouchScreen.Instance.GetTouchCount() <= 0)
            {
                phase = PHASE.NONE;
                if(!isStatic) {
                    UpdateRect();
                }
                bool value = touchRect.Contains(TouchScreen.Instance.GetTouchPos(0));
                OnRelease(value, TouchScreen.Instance.GetTouchPos(0));
            }
            else if (TouchScreen.Instance.GetTouchState(0) == TouchScreen.TouchState.Moved)
            {
                bool inButton = touchRect.Contains(TouchScreen.Instance.GetTouchPos(0));
                OnSwipe(inButton, TouchScreen.Instance.GetTouchPos(0));
            }

        }
    }

    //[叩かれた場合]
    protected virtual void OnTouch(Vector2 pos)
    {
        phase = PHASE.TOUCHED;

        if (InvalidBattleTouch)
        {
            // The pause lasts for the whole press and is undone by OnRelease, Reset or
            // DisableButton.
            GameObject.FindGameObjectWithTag("BattleTouch").SendMessage("OnPause", PauseType.StopTouch);
        }
    }

    protected virtual void OnRelease(bool isInButton, Vector2 pos)
    {
        if (InvalidBattleTouch)
        {
            StartCoroutine(DelayBattleTouchEnable());
        }

        // Stays true until OnEnable or Reset clears it.
        Touched = true;
    }

    IEnumerator DelayBattleTouchEnable()
    {
        // Waits one frame, so BattleTouch resumes on the frame after the release rather than on
        // the same one.
        yield return null;
        GameObject.FindGameObjectWithTag("BattleTouch").SendMessage("OnResume", PauseType.StopTouch);
    }

    protected virtual void OnSwipe(bool isInButton, Vector2 pos)
    {
    }

    public bool isTouching()
    {
        return phase == PHASE.TOUCHED;
    }
    public bool isTouched()
    {
        return Touched;
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the press; if a pause was active, it schedules the delayed resume so BattleTouch is
    /// not left paused.
    /// </summary>
    public virtual void Reset()
    {
        Touched = false;
        if (phase == PHASE.TOUCHED && InvalidBattleTouch)
        {
            StartCoroutine(DelayBattleTouchEnable());
        }
        phase = PHASE.NONE;
    }

    /// <summary>
    /// Resumes at once instead of through the coroutine, because Unity cannot start a coroutine on
    /// an inactive object, and this runs from OnDisable and OnDestroy.
    /// </summary>
    public void DisableButton()
    {
        if (phase == PHASE.TOUCHED)
        {
            phase = PHASE.NONE;
            if (InvalidBattleTouch)
            {
                GameObject.FindGameObjectWithTag("BattleTouch").SendMessage("OnResume", PauseType.StopTouch);
            }
        }
    }

    void OnDisable()
    {
        DisableButton();
    }

    void OnDestroy()
    {
        DisableButton();
    }
}
