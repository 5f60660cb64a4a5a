/*
 * Scrolls one line of text sideways by moving a dedicated camera, not the text. The camera slides
 * in fast until it reaches its default position, holds there, creeps right slowly until the text
 * has passed, then jumps one view width left of the default, waits, and slides in again. Awake
 * creates the text and finds the child camera, so it must run before any setter. The view
 * rectangle is sent to CCameraControl from the area object's position and the stored width and
 * height.
 */
using UnityEngine;

public class ScrollText : MonoBehaviour {
    private const float VIEW_WAIT_TIME = 2.0f;
    private const float RESTART_WAIT_TIME = 2.0f;

    public float LowSpeed = 1.0f;
    public float HighSpeed = 30.0f;

    private enum Phase{
        NONE = 0,
        
        IN,
        VIEW_WAIT,
        SCROLL,
        RESTART_WAIT,
		STOP,
    };
    
    private GameObject m_AreaObj;
    
    /// <summary>
    /// Starting size; Awake replaces the width through SetViewWidth.
    /// </summary>
    private float m_Camera_Width = 640f-1f;
    private float m_Camera_Height = 1136f-0f;
	
	private Camera m_Camera;
    private Transform m_CameraTransform;
    private Vector3 m_CameraDefaultPos;
    private Vector2 m_CameraSetPos;
	
    private MenuText m_ObjText;
    private int m_ScrollPhase = 0;
    
    private float m_Timer;
    private Phase m_Phase;
	
	private float m_TempGapTime;
	private Phase m_TempPhase;
	
	/// <summary>
	/// While true, Update skips the phase machine and only refreshes the camera rect until the area
	/// object reaches m_CameraSetPos.
	/// </summary>
	private bool m_IsMovingTextArea = false;

    public void SetRenderEnable(bool flag)
    {
        m_ObjText.SetRenderEnable(flag, false);
    }

    public void SetText(string str)
    {
        m_ObjText.SetText(str);
    }

    /// <summary>
    /// The camera starts exactly at the default, so IN (x &gt;= default) ends on the next frame and
    /// VIEW_WAIT begins.
    /// </summary>
    public void InitPosition()
    {
        m_CameraTransform.transform.localPosition = m_CameraDefaultPos;
        m_Phase = Phase.IN;
        m_Timer = Time.time;
		
		m_TempPhase = Phase.NONE;
		m_TempGapTime = 0.0f;
    }
    
    public float GetWidth()
    {
        // The 10 units of padding let the text fully clear the view before SCROLL ends.
        return m_ObjText.GetWidth() + 10.0f;
    }
    
    void Awake()
    {
        MenuText objGUI = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
        objGUI.name = "MenuText Prefab";
        objGUI.transform.parent = this.transform;
        
        m_IsMovingTextArea = false;
        m_ObjText = objGUI;
        m_ObjText.SetAlignment(TextAlignment.Left);
        m_ObjText.SetAnchor(TextAnchor.MiddleLeft);
        m_ObjText.SetText(string.Empty);
        
        int scrollTextLayer = LayerMask.NameToLayer("ScrollText1");
        m_ObjText.SetLayer(scrollTextLayer);
    
        m_ObjText.transform.localPosition = new Vector3(0, 0, 0.0f);
        
        // Awake depends on a child with this exact name to drive the scrolling.
        m_CameraTransform = gameObject.transform.FindChild("Scroll Text Camera");
		m_Camera = m_CameraTransform.GetComponent<Camera>();
		m_Camera.depth = 25;
		
		m_AreaObj = new GameObject("_Area");
		m_AreaObj.transform.parent = gameObject.transform;
		m_AreaObj.transform.position = m_Camera.transform.position;
		
		m_CameraSetPos = new Vector2(0, 0);
		
		SetViewWidth(640 - 1.0f);
    }

	public void SetViewWidth( float w )
	{
		m_Camera_Width = w;

		CCameraControl.SetCameraRect( m_Camera
									, new Vector2(m_AreaObj.transform.position.x, m_AreaObj.transform.position.y)
									, new Vector2(m_Camera_Width, m_Camera_Height) );
	}
	public void SetViewHeight( float h )
	{
		m_Camera_Height = h;
		
		CCameraControl.SetCameraRect( m_Camera
									, new Vector2(m_AreaObj.transform.position.x, m_AreaObj.transform.position.y)
									, new Vector2(m_Camera_Width, m_Camera_Height) );
	}
	
	public void SetViewPos( Vector2 pos )
	{
		// A Vector2 converts to a Vector3 with z = 0, so both the default and the camera position
		// get z = 0.
		m_CameraDefaultPos = pos;
		m_Camera.transform.localPosition = pos;
		// The area object and m_CameraSetPos follow the camera's world position; reaching this
		// point ends moving-area mode in Update.
		m_AreaObj.transform.position = m_Camera.transform.position;
		
		m_CameraSetPos.x = m_AreaObj.transform.position.x;
		m_CameraSetPos.y = m_AreaObj.transform.position.y;
		
		CCameraControl.SetCameraRect( m_Camera
									, new Vector2( m_AreaObj.transform.position.x, m_AreaObj.transform.position.y ) 
									, new Vector2( m_Camera_Width, m_Camera_Height ));
	}
	
	public void UpdateView()
	{
		CCameraControl.SetCameraRect( m_Camera
									, new Vector2( m_AreaObj.transform.position.x, m_AreaObj.transform.position.y ) 
									, new Vector2( m_Camera_Width, m_Camera_Height ));
	}
    
    public void SetPosition(Vector3 pos)
    {
        m_ObjText.transform.localPosition = pos;
    }

    public void SetScrollPause(bool pause)
    {
        if (!pause && m_Phase == Phase.STOP)
        {
            m_Phase = m_TempPhase;
            // Rebuilds the timer from the elapsed time stored at pause. For example, paused 0.5 s
            // into VIEW_WAIT and resumed later: m_Timer = now - 0.5, so 1.5 s of waiting remain.
            m_Timer = Time.time - m_TempGapTime;
            m_TempPhase = Phase.NONE;
            m_TempGapTime = 0.0f;
        }
        else if (pause && m_Phase != Phase.STOP)
        {
            // Update's switch has no STOP case, so the camera holds still until resumed.
            m_TempPhase = m_Phase;
            m_Phase = Phase.STOP;

            float time = 0f;

            switch (m_Phase)
            {
                case Phase.VIEW_WAIT:
                    time = VIEW_WAIT_TIME;
                    break;
                case Phase.RESTART_WAIT:
                    time = RESTART_WAIT_TIME;
                    break;
            }

            m_TempGapTime = Time.time - (m_Timer + time);
        }
    }
	
	public void SetTextAreaMoving(bool flg)
	{
		m_IsMovingTextArea = flg;
	}

	void Update () {
		if(m_IsMovingTextArea)
		{
			// This uses exact float equality, so the area must land exactly on the recorded point.
			if(m_AreaObj.transform.position.x == m_CameraSetPos.x
				&& m_AreaObj.transform.position.y == m_CameraSetPos.y)
			{
				m_IsMovingTextArea = false;
			}
			
			UpdateView();
			
			return;
		}
		
        switch ( m_Phase )
        {
            case Phase.IN:
                // Speeds are units per frame at 60 fps; scaling by deltaTime*60 makes them
                // frame-rate independent, so HighSpeed 30 moves 1800 units per second.
                m_CameraTransform.Translate(new Vector3(HighSpeed * Time.deltaTime * 60.0f, 0, 0));
                if ( m_CameraTransform.transform.localPosition.x >= m_CameraDefaultPos.x )
                {
                    m_Phase = Phase.VIEW_WAIT;
                    // Snapping to the default removes the overshoot from the last step.
                    m_CameraTransform.transform.localPosition = m_CameraDefaultPos;
                    m_Timer = Time.time;
                }
                break;
            case Phase.VIEW_WAIT:
                if( Time.time > m_Timer+VIEW_WAIT_TIME)   m_Phase = Phase.SCROLL;
                else    m_CameraTransform.transform.localPosition = m_CameraDefaultPos;
                break;
            case Phase.SCROLL:
                m_CameraTransform.Translate(new Vector3(LowSpeed* Time.deltaTime * 60.0f, 0, 0));
                // Ends once the camera has moved past the text width plus padding from the
                // default.
                if ( m_CameraTransform.transform.localPosition.x > GetWidth() + m_CameraDefaultPos.x )
                {
                    m_Phase = Phase.RESTART_WAIT;
                    Vector3 tempPos = m_CameraDefaultPos;
                    // One view width left of the default is where IN begins its next slide.
                    tempPos.x += -m_Camera_Width;
                    m_CameraTransform.transform.localPosition = tempPos;
                    m_Timer = Time.time;
                }
                break;
            case Phase.RESTART_WAIT:
                // The camera stays where SCROLL left it during this wait.
                if( Time.time > m_Timer + RESTART_WAIT_TIME)    m_Phase = Phase.IN;
                break;
        }
	}
}
