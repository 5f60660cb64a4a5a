/*
 * Tracks named hit shapes, circles or rectangles, against the first touch reported by TouchScreen
 * and fires per-shape callbacks. Callers register shapes with the Create methods and keep the
 * returned CCollisionInfo or look it up by name. Once per frame, Update tests every shape against
 * the touch position, updates its hit, hold and timing fields, and calls the began, moved or ended
 * callback. The Is methods on CCollisionInfo read those fields, so they describe the frame of the
 * latest Update. A single instance is found lazily through Instance.
 */
using UnityEngine;
using System.Collections.Generic;

#region Collision ( CCollisionInfo )
	
	//	衝突判定
	public class CTouchManager : MonoBehaviour {
		//	衝突判定：図形タイプ
		public enum CollisionType
		{
			Circle    = 0,
			Rectangle = 1,
		};
	
		//	衝突情報
		public class CCollisionInfo
		{
			public string	name;
			public CollisionType type;
			/// <summary>
			/// trans is the centre, in the same coordinates as TouchScreen positions; size is full
			/// width and height, and for circles holds the diameter.
			/// </summary>
			public Vector2 trans;
			public Vector2 size;

			public bool enabled;
			public TouchScreen.TouchState state;
			/// <summary>
			/// touchHit is whether the touch is inside the shape this frame, touchLast is its value
			/// on the previous frame, and touchHold is whether a press that began inside is still
			/// down.
			/// </summary>
			public bool touchHit;
			public bool touchHold;
			public bool touchLast;
			public Vector2 touchPos;
			public Vector2 touchStart;
			/// <summary>
			/// Touch delta since the touch's last position; it is set only on frames the shape is
			/// hit or held, and zeroed otherwise.
			/// </summary>
			public Vector2 touchMove;
			/// <summary>
			/// Seconds the touch has stayed inside the shape, and seconds the hold has lasted; each
			/// resets to 0 when its flag is off.
			/// </summary>
			public float touchTime;
			public float touchHoldTime;

			public TouchCallback onBeganCallback;
			public TouchCallback onMovedCallback;
			public TouchCallback onEndedCallback;

			public CCollisionInfo( string name, CollisionType type, Vector2 trans, Vector2 size )
			{
				this.enabled = true;
				this.name = name;
				this.type = type;
				this.trans = trans;
				this.size = size;

				this.state = TouchScreen.TouchState.None;
				this.touchHit = false;
				this.touchHold = false;
				this.touchLast = false;
				this.touchPos = new Vector2(0.0f, 0.0f);
				this.touchStart = new Vector2(0.0f, 0.0f);
				this.touchMove = new Vector2(0.0f, 0.0f);
				this.touchTime = 0.0f;
				this.touchHoldTime = 0.0f;

				this.onBeganCallback = null;
				this.onMovedCallback = null;
				this.onEndedCallback = null;
			}

            // ヒットボックス設定
            public void CreateHitBox()
            {

            }

            // ヒットボックス更新
            public void UpdateHitBox()
            {

            }
            
			public bool IsTouch()
            {
                return touchHit;
            }

			public bool IsHold()
			{
				return touchHold;
			}

			public bool IsPush()
			{
				return touchHit && state == TouchScreen.TouchState.Began;
			}

			public bool IsPull()
			{
				return touchHit && state == TouchScreen.TouchState.Ended;
			}

			public bool IsTap()
			{
				// Hold is set only by a Began inside this shape, so this is true when a press that
				// started here is released here.
				return touchHit && touchHold && state == TouchScreen.TouchState.Ended;
			}

			public bool IsIn()
			{
				// Entered this frame: inside now but not on the previous Update. IsOut is the
				// reverse.
				return touchHit && !touchLast;
			}

			public bool IsOut()
			{
				return !touchHit && touchLast;
			}
		};

		public delegate void TouchCallback(CCollisionInfo info);
	
		protected static CTouchManager instance;

        List<CCollisionInfo>	m_CCollisionInfoList = new List<CCollisionInfo>();

		//	Managerインスタンス
		public static CTouchManager Instance
		{
			get
			{
				// Found once with FindObjectOfType and cached; stays null if the scene has no
				// CTouchManager.
				if (instance == null) {
					instance = (CTouchManager) FindObjectOfType(typeof(CTouchManager));
				}
				return instance;
			}
		}

		void OnDestroy()
		{
			RemoveAll();
		}

		void Awake()
		{
		}

		void Start()
		{

		}
	
		//	更新
		void Update ()
		{
			float delta_time = Time.deltaTime;

			TouchScreen tc = TouchScreen.Instance;
			// Only touch 0 is tracked; a null result means there is no touch this frame.
			TouchScreen.TouchInfo touch_info = tc.GetTouchInfo(0);

			for (int i = 0; i < m_CCollisionInfoList.Count; ++i)
			{
				CCollisionInfo info = m_CCollisionInfoList[i];
				// Per-frame fields are reset before testing. The previous hit is saved first for
				// IsIn and IsOut, and a hold whose state was Ended last frame is released now, one
				// frame after the ended callback.
				info.touchLast = info.touchHit;
				if (info.state == TouchScreen.TouchState.Ended)
				{
					info.touchHold = false;
				}
				info.touchHit = false;
				info.touchMove = new Vector2(0.0f, 0.0f);
				info.state = TouchScreen.TouchState.None;

                if (touch_info != null && info.enabled)
                {
                    info.touchHit = CheckCollision(info, touch_info.pos);
                    // A held shape keeps receiving the touch state and position even after the
                    // finger leaves it, so drags that started inside are followed.
                    if (info.touchHit || info.touchHold)
                    {
                        info.state = touch_info.state;
                        info.touchPos = touch_info.pos;
                        info.touchMove = touch_info.pos - touch_info.last;

                        if (touch_info.state == TouchScreen.TouchState.Began)
                        {
                            info.touchStart = touch_info.start;
                        }
                    }
                }
                else
                {
                    // With no touch, or with a disabled shape, a shape still held gets a synthetic
                    // Ended so its ended callback fires and the hold clears on the next frame.
                    if (info.touchHold)
                    {
                        info.state = TouchScreen.TouchState.Ended;
                    }
                }

                // Callbacks run from inside this loop, after the shape's fields for this frame are
                // set.
                if (info.state == TouchScreen.TouchState.Began)
                {
                    info.touchHold = true;
                    UpdateOnBeganProc(info);
                }
                else if (info.state == TouchScreen.TouchState.Moved && (info.touchHit || info.touchHold))
                {
                    UpdateOnMovedProc(info);
                }
                else if (info.state == TouchScreen.TouchState.Ended)
                {
                    UpdateOnEndedProc(info);
                }
                else if (info.state == TouchScreen.TouchState.None)
                {
                    // A None state, such as no touch over an unheld shape, clears both flags.
                    info.touchHold = false;
                    info.touchHit = false;
                }

                if (info.touchHit)
                {
                    info.touchTime += delta_time;
                }
                else
                {
                    info.touchTime = 0;
                }

                if (info.touchHold)
                {
                    info.touchHoldTime += delta_time;
                }
                else
                {
                    info.touchHoldTime = 0;
                }
			}
		}

		// 触れた時の処理
		protected void UpdateOnBeganProc(CCollisionInfo info)
		{
			if (info.onBeganCallback != null) {
				info.onBeganCallback(info);
			}
		}
	
		// 触れてる時の処理
		protected void UpdateOnMovedProc(CCollisionInfo info)
		{
			if (info.onMovedCallback != null) {
				info.onMovedCallback(info);
			}
		}
	
		// 離した時の処理
		protected void UpdateOnEndedProc(CCollisionInfo info)
		{
			if (info.onEndedCallback != null) {
				info.onEndedCallback(info);
			}
		}

		//	矩形の判定図形生成
		public CCollisionInfo CreateCollisionRect(string name, Vector2 trans, Vector2 size)
		{
			return CreateCollision( name, CollisionType.Rectangle, trans, size);
		}
		//	円の判定図形生成
		public CCollisionInfo CreateCollisionCircle(string name, Vector2 trans, float radius)
		{
			// Stored as a square of the diameter; CheckCollision halves size.x back to the radius,
			// e.g. radius 10 gives size (20, 20) and then radius 10 again.
			float diameter = radius * 2.0f;
			return CreateCollision( name, CollisionType.Circle, trans, new Vector2(diameter, diameter) );
		}
		//	図形生成
		public CCollisionInfo CreateCollision(string name, CollisionType type, Vector2 trans, Vector2 size)
		{
			// Names act as unique keys: any shape with the same name is removed before the new one
			// is added.
			Remove (name);

			CCollisionInfo info = new CCollisionInfo(name, type, trans, size);
			m_CCollisionInfoList.Add(info);

			return info;
		}

		//	衝突情報から破棄する
		public bool Remove( string name )
		{
			bool ret = false;

			// Walks backwards so removals do not shift the indices still to be visited; every
			// match is removed.
			for( int i = m_CCollisionInfoList.Count - 1 ; i >= 0 ; i-- ) 
			{
				CCollisionInfo info = m_CCollisionInfoList[i];
				if( info.name == name )
				{
					m_CCollisionInfoList.Remove(info);
					ret = true;
				}
			}

			return ret;
		}

		//	衝突情報から破棄する
		public bool Remove( CCollisionInfo info )
		{
			bool ret = false;

			for( int i = m_CCollisionInfoList.Count - 1 ; i >= 0 ; i-- ) 
			{
				CCollisionInfo temp = m_CCollisionInfoList[i];
				if( temp == info)
				{
					// List.Remove deletes the first entry equal to info, which for this class
					// means the same instance.
					m_CCollisionInfoList.Remove(info);
					ret = true;
				}
			}

			return ret;
		}
	
		//	衝突情報を破棄
		protected void RemoveAll()
		{
			m_CCollisionInfoList.Clear();
		}

		//	位置補正
		public void UpdateTranslate(string name, Vector2 trans)
	    {
	        foreach (CCollisionInfo info in m_CCollisionInfoList)
	        {
	            if (info.name != name)
	                continue;

		        // Adds trans as an offset to every shape with this name; SetPosition below
		        // replaces the centre instead.
		        info.trans = new Vector2(info.trans.x + trans.x, info.trans.y + trans.y);
			}
		}
		public void SetPosition(string name, Vector2 pos)
	    {
	        foreach (CCollisionInfo info in m_CCollisionInfoList)
	        {
	            if (info.name != name)
	                continue;

	        	info.trans = new Vector2(pos.x, pos.y );
			}
		}
		
		//	衝突判定
		public TouchScreen.TouchState GetCollisionState(string name)
	    {
	        foreach (CCollisionInfo info in m_CCollisionInfoList)
	        {
	            if (info.name != name)
	                continue;

				return info.state;
			}

			return TouchScreen.TouchState.None;
		}
		
		//	衝突情報取得
		public CCollisionInfo GetCollisionInfo(string name)
	    {
	        foreach (CCollisionInfo info in m_CCollisionInfoList)
	        {
	            if (info.name != name)
	                continue;

				return info;
			}
			return null;
		}

		//	衝突情報数取得
		public int GetCollisionCount( )
		{
			return m_CCollisionInfoList.Count;
		}

	    public Vector2 GetCollisionTouchStart( string name )
	    {
	        foreach (CCollisionInfo info in m_CCollisionInfoList)
	        {
	            if (info.name != name)
	                continue;

				return info.touchStart;
			}

			// (-1, -1) means no shape has that name.
			return new Vector2(-1.0f, -1.0f);
		}
		//	衝突判定
		protected bool CheckCollision(CCollisionInfo info, Vector2 pos)
		{
			bool ret = false;

			if( info.type == CollisionType.Rectangle ) 
			{
				// Edges count as inside; e.g. centre (100, 50) with size (40, 20) accepts x from
				// 80 to 120 and y from 40 to 60.
				float sx = info.size.x / 2.0f;
				float sy = info.size.y / 2.0f;

				if( (info.trans.x - sx) <= pos.x && pos.x <= (info.trans.x + sx) )
				{
					if( (info.trans.y - sy) <= pos.y && pos.y <= (info.trans.y + sy) )
					{
						ret = true;
					}
				}
		
			}
			else if( info.type == CollisionType.Circle )
			{
				float radius = info.size.x / 2.0f;

				// Compares squared distance with squared radius, so no square root is needed; a
				// point exactly on the circle counts as inside.
				double dist = System.Math.Pow( (info.trans.x - pos.x), 2.0 )+ System.Math.Pow( (info.trans.y - pos.y), 2.0 );
				if( dist <= System.Math.Pow( radius, 2) )
				{
					ret = true;
				}

			}

			return ret;
		}
	}
	
#endregion // Collision ( CCollisionInfo )
