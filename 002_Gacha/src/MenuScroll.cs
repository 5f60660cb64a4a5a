/*
 * Implements a vertical scrolling list in Unity. A child orthographic camera renders one layer
 * into a screen viewport, and scrolling moves that camera's local Y between a start (top) position
 * and an end position derived from the content height. Create builds the camera and scroll bar and
 * registers a named touch rectangle. SetScrollHeight must then supply the item root and content
 * height, which fixes the end position, turns scrolling on or off and calls InitScroll.
 * UpdateScroll runs once per frame, either from the caller or from Update in auto mode; it handles
 * content or bar dragging, inertia, clamping or edge bounce, and shifts item collisions by the
 * scroll offset. Item hits come either from a named collision list or from MenuSpriteBase
 * components under the item root.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuScroll : MonoBehaviour
{
    /// <summary>
    /// Threshold in seconds for IsLongPress. Press time only grows while Moved events arrive and
    /// the finger has not yet passed the slide threshold.
    /// </summary>
    public static readonly float PRESS_SEC = 1.0f;
    /// <summary>
    /// Set only by InitScroll with a non-null root; UpdateScroll, UpdateCollision and RenderEnable
    /// all read it.
    /// </summary>
    private GameObject m_ItemRoot = null;
    private MenuScrollBar m_ScrollBar;
    private GameObject m_ListCamera = null;
    /// <summary>
    /// Start is ofs.y from SetCamera. End is start - (listH - cameraH), so scrolling toward later
    /// content lowers the camera Y. Example: start 100, list 1000, camera 400 gives end -500.
    /// </summary>
    private float m_ListCameraStartPosY;
    private float m_ListCameraEndPosY;
    private float m_ListCameraSizeH;               // 見えている分の高さ
    /// <summary>
    /// Last camera Y after clamping; SetScrollBarPos turns it into the bar ratio.
    /// </summary>
    private float m_ListViewPosY;
    private float m_ListSizeH;                     // パーツの合計の長さ =  cameraSizeH 以上になる
    /// <summary>
    /// -1 means no item. Otherwise it is the position in collision-list order, or the count of
    /// collision-bearing children passed before the hit.
    /// </summary>
    private int m_TouchItemIdx = -1;
    private Vector2 m_Old;
    private Vector2 m_Start;
    private bool m_isTouchStart = false;
    /// <summary>
    /// Per-update camera translation. It is set from the drag delta or the release average, then
    /// multiplied by 0.9 on every update.
    /// </summary>
    private float m_ScrollSpeed = 0;
    /// <summary>
    /// Ring buffer of the last 10 per-frame drag deltas; m_ScrollYArrayIdx is the next slot to
    /// write.
    /// </summary>
    private float[] m_ScrollYArray = new float[10];
    private int m_ScrollYArrayIdx = 0;
    private MenuSpriteBase m_TouchSprite = null;
    private string m_CollisionName;
    /// <summary>
    /// Reset to 0 when a touch begins and grows while the finger stays within the slide threshold.
    /// It becomes -1 once a slide is seen, and stays there for the rest of that touch because only
    /// values &gt;= 0 accumulate.
    /// </summary>
    private float m_PressSec = 0;
    private int m_Layer;
    private float m_CameraScrollStartPosY;
    private float m_CameraScrollNowPosY;
    /// <summary>
    /// Added to the start position by InitScroll when scrolling is enabled; SetScrollHeight raises
    /// it so start plus offset is not below end.
    /// </summary>
    private float m_CameraScrollStartOfsY;
    private bool m_IsAutoUpdate = false;
    private float m_ScrollBarSize = 0.0f;

    private float m_ScrollSpeedRate = 1.0f;
    private float m_ScrollSpeedMin = 0.01f;

    private bool m_IsScrollEnable = true;
    
    /// <summary>
    /// When true, the camera may overshoot the limits and then eases back. When false, it is
    /// hard-clamped on every update.
    /// </summary>
    private bool m_IsEdgeMove = false;

    // バーのタッチ移動で使用するメンバ
    private bool m_isBarTouchStart = false;
    private Vector2 m_BarTouchLastPos;
    /// <summary>
    /// Vertical distance between the finger and the bar at grab time, used to keep the grab point
    /// under the finger.
    /// </summary>
    private float m_BarTouchOffset;

    /// <summary>
    /// Bottom-left corner is the centre ofs minus half the size; only IsPosInScrollArea reads it.
    /// </summary>
    private Rect m_ViewRect = new Rect();

    /// <summary>
    /// When true, hit search and collision offsets use the names in m_UseCollisionList instead of
    /// walking sprites. Each value is the collision's position at zero scroll, and dictionary
    /// enumeration order defines the item index.
    /// </summary>
    private bool m_UseCollisionName = false;
    private Dictionary<string, Vector2> m_UseCollisionList = new Dictionary<string, Vector2>();

    public void SetAutoUpdate(bool flag)
    {
        m_IsAutoUpdate = flag;
    }

    public void SetScrollEnable(bool flag)
    {
        m_IsScrollEnable = flag;
    }

    /// <summary>
    /// Must run before any other method because it creates the camera and the scroll bar. The
    /// collision name folds in name, ofs and size so areas with different settings get different
    /// keys. The bar stays hidden until SetScrollHeight finds that the content overflows.
    /// </summary>
    public void Create(int layer, float scroll_ofs, Vector2 ofs, Vector2 size, bool edgeMove = false, string name = "", float bar_bg_height = 0.0f)
    {
        m_IsEdgeMove = edgeMove;

        // カメラ作成
        GameObject cameraObj = new GameObject("ScrollMenu1Camera");
        cameraObj.transform.parent = gameObject.transform;
        cameraObj.AddComponent<Camera>();
        m_ListCamera = cameraObj;

        m_CollisionName = "scroll_area" + name + ofs.x.ToString() + ofs.y.ToString() + size.x.ToString() + size.y.ToString();

        m_ScrollBar = MenuSceneBase.InstantiateScrollBar().GetComponent<MenuScrollBar>();
        m_ScrollBar.transform.parent = gameObject.transform;
        m_ScrollBar.SetCollisionName("ScrollBar_Col_" + name);
        // Kept so that later SetCamera calls reapply the same bar height.
        m_ScrollBarSize = bar_bg_height;
        if (bar_bg_height != 0)
        {
            m_ScrollBar.SetDefaultHeight(bar_bg_height);
        }
        else
        {
            m_ScrollBar.SetDefaultHeight(size.y);
        }
        m_ScrollBar.SetRenderEnable(false);
        m_Layer = layer;
        // m_Layer has to be set first because SetCamera builds the culling mask from it.
        SetCameraSetting(scroll_ofs, ofs, size);
    }

    /// <summary>
    /// Positions the camera, recomputes the end from the current list height, puts the view back at
    /// start, and rebuilds the bar and touch rectangle.
    /// </summary>
    public void SetCameraSetting(float scroll_ofs, Vector2 ofs, Vector2 size)
    {
        SetCamera(ofs, size);

        //カメラのオフセットの高さより下と見ているパーツの高さはほぼ同じはず

        m_CameraScrollStartOfsY = scroll_ofs;

        // 終了位置も見ているパーツを考慮しないといけない
        m_ListCameraEndPosY = m_ListCameraStartPosY + -(m_ListSizeH - m_ListCameraSizeH);
        m_ListViewPosY = m_ListCameraStartPosY;

        //バーのオフセットを今指定しているオフセットに併せる
        SetScrollBarOfsSize(ofs, new Vector2(1.7f, 1.0f));

        CreateCollisionRect(ofs, size);
    }

    /// <summary>カメラの表示領域の縦位置も指定してカメラを設定する</summary>
    public void SetCameraSetting(float scroll_ofs, Vector2 ofs, Vector2 size, Vector2 cam_ofs)
    {
        SetCamera(ofs, size);

        // 表示領域の縦位置を差し替える
        Camera listCameraComp = m_ListCamera.GetComponent<Camera>();
        Rect cameraRect = listCameraComp.rect;
        cameraRect.y = cam_ofs.y;
        listCameraComp.rect = cameraRect;

        m_CameraScrollStartOfsY = scroll_ofs;

        m_ListCameraEndPosY = m_ListCameraStartPosY + -(m_ListSizeH - m_ListCameraSizeH);
        m_ListViewPosY = m_ListCameraStartPosY;

        SetScrollBarOfsSize(ofs, new Vector2(1.7f, 1.0f));

        CreateCollisionRect(ofs, size);
    }

    /// <summary>ビューのカメラのサイズを指定する</summary>
    /// <param name='ofs'>オフセットピクセル</param>
    /// <param name='size'>サイズピクセル</param>
    public void SetCamera(Vector2 ofs, Vector2 size)
    {
        m_ViewRect.x = ofs.x - size.x / 2.0f;
        m_ViewRect.y = ofs.y - size.y / 2.0f;
        m_ViewRect.size = size;

        Camera listCameraComp = m_ListCamera.GetComponent<Camera>();
        listCameraComp.clearFlags = CameraClearFlags.Nothing;
        // Only objects on m_Layer are drawn, so the items must sit on that layer.
        listCameraComp.cullingMask = 1 << m_Layer;
        listCameraComp.isOrthoGraphic = true;
        listCameraComp.orthographicSize = 568;
        listCameraComp.nearClipPlane = -1000;
        listCameraComp.useOcclusionCulling = false;

        float ofsx = ofs.x;
        float ofsy = ofs.y;
        float sizex = size.x;
        float sizey = size.y;

        const float DefHeight = 1136.0f;
        const float DefWidth = 639.0f;
        const float DefSizeW = DefHeight / DefWidth;
        const float DefSizeH = DefHeight / DefHeight;
        const float DefScreenAspect = DefSizeW / DefSizeH;
        float screenAspect = (float)Screen.height / Screen.width;
        Rect cameraRect = listCameraComp.rect;

        float rectX = ofsx / DefWidth;
        float rectY = ofsy / DefHeight;
        float rectW = sizex / DefWidth;
        float rectH = sizey / DefHeight;
        // Height/width below the reference ratio means a relatively wider screen, so X and width
        // shrink by the ratio. Example: a 768x1024 portrait screen gives 1.333 against about
        // 1.778, so a full 639 width becomes 0.75.
        if (screenAspect < DefScreenAspect)
        {
            // 横幅が足りない場合は補正する
            rectX *= screenAspect / DefScreenAspect;
            rectW *= screenAspect / DefScreenAspect;
        }
        // The viewport origin is bottom-left, so (1 - size) / 2 centres the rect before the offset
        // shifts it.
        cameraRect.x = rectX + ((1.0f - rectW) / 2.0f);
        cameraRect.y = rectY + ((1.0f - rectH) / 2.0f);
        cameraRect.width = rectW;
        cameraRect.height = rectH;
        listCameraComp.rect = cameraRect;

        // Orthographic size is half the visible height, so the camera shows size.y world units;
        // m_ListCameraSizeH therefore equals size.y.
        listCameraComp.orthographicSize = sizey / 2.0f;

        m_ListCameraStartPosY = ofs.y;
        m_ListCameraSizeH = listCameraComp.orthographicSize * 2.0f;

        //上の原点の高さにセットする
        m_ListCamera.transform.localPosition = new Vector3(0, ofs.y, 0);

        if (m_ScrollBarSize != 0)
        {
            m_ScrollBar.SetDefaultHeight(m_ScrollBarSize);
        }
        else
        {
            m_ScrollBar.SetDefaultHeight(size.y);
        }
    }

    /// <summary>スクロールする起点に見えているUIの上端の位置を0にしてオフセットを指定する</summary>
    public void CreateCollisionRect(Vector2 ofs, Vector2 size)
    {
        TouchCollisionManager touchMgr = TouchCollisionManager.Instance;
        touchMgr.Remove(m_CollisionName);
        touchMgr.CreateCollisionRect(m_CollisionName, ofs, size);
    }

    public void SetScrollBarOfsSize(Vector2 ofs, Vector2 size)
    {
        m_ScrollBar.SetOfsSize(ofs, size);
    }

    /// <summary>カメラ（つまりスクロールメニューの）デプスを指定する</summary>
    public void SetCameraDepth(int depth)
    {
        Camera listCameraComp = m_ListCamera.GetComponent<Camera>();
        listCameraComp.depth = depth;
    }

    /// <summary>ScrollBarのｚを指定する</summary>
    public void SetScrollBarPosZ(float z)
    {
        m_ScrollBar.transform.localPosition = new Vector3(m_ScrollBar.transform.localPosition.x, m_ScrollBar.transform.localPosition.y, z);
    }

    public void SetScrollBarPos(Vector3 pos)
    {
        m_ScrollBar.transform.localPosition = pos;
    }
    
    public void SetScrollBarParent(GameObject parent)
    {
        m_ScrollBar.transform.parent = parent.transform;
    }

    public Vector3 GetScrollBarPos()
    {
        return m_ScrollBar.transform.localPosition;
    }

    public MenuScrollBar GetScollBar()
    {
        return m_ScrollBar;
    }

    /// <summary>表示しているアイテム群の高さを指定する</summary>
    public void SetScrollHeight(GameObject item_root, float h)
    {
        //バーも開始時点と終点時点を同じ高さに設定する必要がある
        m_ListSizeH = h;

        m_ListCameraEndPosY = m_ListCameraStartPosY + -(m_ListSizeH - m_ListCameraSizeH);

        m_ScrollBar.SetBarScale(m_ListCameraSizeH, m_ListSizeH);

        if (m_ListSizeH <= m_ListCameraSizeH)
        {
            //見ているパーサ以下かどうかをチェック
            m_ListSizeH = m_ListCameraSizeH;
            m_ScrollBar.SetRenderEnable(false);

            //見ているパーツ以下なら必ずスクロールさせない（ドラッグ・スクロールしない）
            SetScrollEnable(false);
        }
        else
        {
            //見ているパーサ以上でスクロール指定が有効のときは議長させる
            m_ScrollBar.SetRenderEnable(true);
            SetScrollEnable(true);
        }

        // Keeps the initial position start + offset from lying below end. Example: start 0, end
        // -600, offset -800 becomes -600.
        if (m_CameraScrollStartOfsY + m_ListCameraStartPosY < m_ListCameraEndPosY)
        {
            //スクロールしないのにカメラの開始地点と終端の差した分が上にはみ出ている場合は
            // 位置を補正する
            m_CameraScrollStartOfsY = m_ListCameraEndPosY - m_ListCameraStartPosY;
        }

        InitScroll(item_root);
    }

    public void SetScrollSpeedParam(float rate, float min)
    {
        m_ScrollSpeedRate = rate;
        m_ScrollSpeedMin = min;
    }

    /// <summary>表示しているパーツ群のスクロール位置をバーに反映する</summary>
    private void SetScrollBarPos()
    {
        if( m_ListSizeH > m_ListCameraSizeH )
        {
            //アイテムの高さがカメラ表示幅を超える場合はバーをスクロールする
            float l_ofs = m_ListSizeH - m_ListCameraSizeH;
            m_ScrollBar.UpdateTranslate(new Vector3(0, (m_ListViewPosY - m_ListCameraStartPosY) / (-l_ofs)));
        }
    }

    /// <summary>バーの位置からカメラ（コンテンツ）の位置を移動して合わせる</summary>
    private void BarPosToCameraPos()
    {
        float barPos = m_ScrollBar.GetBarPos();
        // 移動は開始から終了まで
        float cameraY = (m_ListCameraStartPosY - m_ListCameraEndPosY) * barPos + m_ListCameraEndPosY;
        m_ListCamera.transform.localPosition = new Vector3(0, cameraY, 0);
    }

    /// <summary>長押しした時間がPRESS_SECを越えているか</summary>
	public bool IsLongPress()
	{
		if(m_PressSec >= PRESS_SEC)
		{
			m_isTouchStart = false;
			m_PressSec = 0.0f;

			return true;
		}

		return false;
	}
    
    /// <summary>スライド量がスライドしたかどうかの判定しきい値を越えているか</summary>
	private bool IsSlide()
	{
        if (m_IsScrollEnable == false)
        {
            return false;
        }
		float dpi_rate = 1.0f;// 解像度依存を解消したい場合はこちら
		float old_to_start = Mathf.Pow(m_Old.y - m_Start.y, 2);
		if( old_to_start < Mathf.Pow(30.0f * dpi_rate, 2))
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>アイテムに子がタッチ開始フラグを立てているか</summary>
	private bool IsItemTouch()
	{
		if( m_TouchItemIdx != -1 )
        {
            if (m_UseCollisionName)
            {
                TouchScreen.TouchState ts = TouchCollisionManager.Instance.GetCollisionState(GetCollisionIndexName(m_TouchItemIdx));
                if (ts != TouchScreen.TouchState.None)
                {
                    return true;
                }
            }
            else if (m_TouchSprite != null)
            {
                if (m_TouchSprite.GetCollisionState() != TouchScreen.TouchState.None)
                {
                    return true;
                }
            }
        }

		return false;
	}

    /// <summary>
    /// State of the whole scroll-area rectangle, not of any single item.
    /// </summary>
    public TouchScreen.TouchState GetTouchState()
    {
        return TouchCollisionManager.Instance.GetCollisionState(m_CollisionName);
    }

    /// <summary>スクロール機能とスクロールバーの更新と表示位置更新、当たり判定の更新を行う</summary>
	/// <returns>スクロールさせいていないときにタッチ開始状態でタッチ終了になったらtrue</returns>
	public bool UpdateScroll(bool se_flg = true)
    {
        GameObject item_root = m_ItemRoot;

		// 当たり判定の実行時間確保するためリプレースしていい場合があるかもなので返しは保存しておく必要がある
		
		bool ret = false;		// スクロールさせないときにタッチ開始状態でタッチ終了になったらtrue
        bool camera_move = false;

		// 入力が許可されていないときは終了
		if (m_IsScrollEnable && m_ScrollBar.gameObject.activeSelf)
		{
			// バータッチ処理
			if (!m_isBarTouchStart && m_ScrollBar.IsTouchStart())
			{
				// The speed is cleared so inertia from an earlier fling does not fight the bar
				// drag.
				m_BarTouchLastPos = TouchScreen.Instance.GetTouchPos(0);
				m_ScrollSpeed = 0;
				m_isBarTouchStart = true;

				// タッチしたときのオフセットを算出しておく
				float barY = m_ScrollBar.GetBarPositionY();
				m_BarTouchOffset = m_BarTouchLastPos.y - barY;

				m_ScrollBar.SetScaleX(1.25f);
			}

			if (m_isBarTouchStart)
			{
				if(TouchScreen.Instance.GetTouchState(0) != TouchScreen.TouchState.None)
				{
					// バーの当たり判定
					Vector2 nowTouchPos = TouchScreen.Instance.GetTouchPos(0);
					Vector2 diffPos = nowTouchPos - m_BarTouchLastPos;
					float barY = m_ScrollBar.GetBarPositionY();

					// The bar follows a move only when the finger is on the far side of the grab
					// point in that direction, keeping the grab point under the finger.
					if (diffPos.y < 0)
					{
						if(barY + m_BarTouchOffset > nowTouchPos.y)
						{
							m_ScrollBar.SetTranslateY(diffPos.y);
						}
					}
					else if (diffPos.y > 0)
					{
						if (barY + m_BarTouchOffset < nowTouchPos.y)
						{
							m_ScrollBar.SetTranslateY(diffPos.y);
						}
					}
					
					// The content is repositioned from the bar every frame while it is held.
					BarPosToCameraPos();

					m_BarTouchLastPos = nowTouchPos;
				}
				else
				{
					// Releasing restores the bar width widened at grab time.
					m_ScrollBar.SetScaleX(1.0f);
					m_isBarTouchStart = false;
				}

				UpdateChildCollision(item_root);
				
				return ret;
			}
		}

		TouchScreen.TouchState state = GetTouchState();
        
        int index = 0;
        
        // タッチ開始
		if( m_isTouchStart == false)
		{
			// A touch starts only on Began inside the area rectangle; the start point is recorded
			// and the item and press timer are reset.
			if( state == TouchScreen.TouchState.Began)
			{
				m_Start = new Vector2(TouchScreen.Instance.GetTouchPos(0).x, TouchScreen.Instance.GetTouchPos(0).y);
				m_Old = m_Start;
				m_isTouchStart = true;
				m_CameraScrollStartPosY = m_ListCamera.transform.localPosition.y;
				m_TouchItemIdx = -1;
				m_PressSec = 0.0f;

                if (item_root != null)
                {
                    if (m_UseCollisionName)
                    {
                        TouchCollisionManager touchCollisionManager = TouchCollisionManager.Instance;
                        // Takes the first name, in enumeration order, whose state equals Began.
                        foreach (KeyValuePair<string, Vector2> pair in m_UseCollisionList)
                        {
                            if (touchCollisionManager.GetCollisionState(pair.Key) == state)
                            {
                                m_TouchItemIdx = index;
                                break;
                            }
                            ++index;
                        }
                    }
                    else
                    {
                        // Searches each child and its direct children. The index advances only for
                        // children that have, or whose direct children have, a created collision.
                        // Example: A without, B with, C hit gives index 1.
                        foreach (Transform child in item_root.transform)
                        {
                            GameObject work = child.gameObject;
                            MenuSpriteBase sprite = work.GetComponent<MenuSpriteBase>();
                            if (work != null)
                            {
                                bool col_flg = false;
                                if (sprite != null)
                                {
                                    if (sprite.IsCreatedCollision())
                                    {
                                        col_flg = true;
                                    }
                                    if (sprite.GetCollisionState() == state)
                                    {
                                        m_TouchItemIdx = index;
                                        m_TouchSprite = sprite;
                                        break;
                                    }
                                }

                                bool isBreak = false;
                                foreach (Transform childSub in child.transform)
                                {
                                    GameObject workSub = childSub.gameObject;
                                    MenuSpriteBase spriteSub = workSub.GetComponent<MenuSpriteBase>();
                                    if (spriteSub != null)
                                    {
                                        if (spriteSub.IsCreatedCollision())
                                        {
                                            col_flg = true;
                                        }
                                        if (spriteSub.GetCollisionState() == state)
                                        {
                                            m_TouchItemIdx = index;
                                            m_TouchSprite = spriteSub;
                                            isBreak = true;
                                            break;
                                        }
                                    }
                                }

                                if (isBreak)
                                {
                                    break;
                                }

                                if (col_flg)
                                {
                                    ++index;
                                }
                            }
                        }
                    }
                }
            }
		}
		// タッチ中
		else if( TouchScreen.Instance.GetTouchCount() > 0  )
		{
			TouchScreen.TouchState ts = TouchScreen.Instance.GetTouchState(0);
			if( ts == TouchScreen.TouchState.Moved)
			{
                // ドラッグでスクロールさせているのでタッチされた状態でも要素のタッチリセットを
				// して上書きとかしないようにする
                if (IsItemTouch() == false)
                {
                    ResetTouchItem();
                }

                camera_move = true;

				float x = TouchScreen.Instance.GetTouchPos(0).x;
				float y = TouchScreen.Instance.GetTouchPos(0).y;
				// Sign is flipped: when touch Y rises by 10, diffY is -10, and the camera moves
				// toward end.
				float diffY = -(y - m_Old.y);
				
				// Speed is replaced, not accumulated, so the camera tracks the finger at the given
				// rate.
				m_ScrollSpeed = diffY * m_ScrollSpeedRate;
				
				m_Old = new Vector2(x, y);
				
				if( IsSlide() == false)
				{
					if( m_PressSec >= 0.0f)
					{
						m_PressSec += Time.deltaTime;
					}
				}
				else
				{
					m_PressSec = -1.0f;
				}

				m_ScrollYArray[m_ScrollYArrayIdx] = diffY;
				m_ScrollYArrayIdx++;
				if(m_ScrollYArrayIdx >= 10)
				{
					m_ScrollYArrayIdx = 0;
				}
			}
			else if( ts == TouchScreen.TouchState.Ended)
			{
				// タッチ終了時にスクロールバーに慣性を付ける
				m_PressSec = 0.0f;

				// Inertia averages up to the 3 newest deltas, stopping at the first sign change
				// between neighbours. Example: 12, 10, 8 gives 10; newest 5 after -3 gives 0. Zero
				// entries do not stop the loop.
				float valueCnt = 0;
				float valueAll = 0;
				for( int i = 0; i < 3; ++i)
				{
					int indexA = m_ScrollYArrayIdx - (1 + i);
					int indexB = m_ScrollYArrayIdx - (2 + i);
					if( indexA < 0 ) indexA += 10;
					if( indexB < 0 ) indexB += 10;

					// 指を離す前のY方向への移動が反転しているときは
					// 慣性をつかない
					if(m_ScrollYArray[indexA] > 0 && m_ScrollYArray[indexB] < 0)
					{
						break;
					}
					else if(m_ScrollYArray[indexA] < 0 && m_ScrollYArray[indexB] > 0)
					{
						break;
					}

					valueAll += m_ScrollYArray[indexA];
					valueCnt++;
				}

				if(valueCnt != 0)
				{
					valueAll /= valueCnt;
				}

				m_ScrollSpeed = valueAll * m_ScrollSpeedRate;
			}
		}
		// タッチされていない時	
		else
		{
			// The touch has ended. ret becomes true for a recorded item unless the gesture was a
			// slide, and the decide sound plays when se_flg is set.
			m_isTouchStart = false;
			m_PressSec = 0.0f;

			// スクロールしているときはスクロール優先にしたいので押した扱いにしない
			if (m_TouchItemIdx != -1 && IsSlide() == false )
			{
                if (se_flg)
                {
                    SoundPlayer.PlaySE(Sound.SE.SE002_SYS_DECIDE);
                }
                ret = true;
			}
		}

        // タッチ終了開始時でスクロールしているときはタッチ情報をリセットしない（上書きしないように）
		if ((ret == false && m_isTouchStart == false) || IsSlide())
        {
            ResetTouchItem();
		}

		if( m_IsScrollEnable )
		{
			if (m_ScrollSpeed != 0.0f)
			{
				// Beyond either limit, speed is cut to a fifth for resistance. Example: 10 becomes
				// 2.
				if (m_ListCamera.transform.localPosition.y > m_ListCameraStartPosY)
				{
					// 本来の描画位置からスクロールしている時近くだけ
					// 移動量を減らす
					m_ScrollSpeed *= 0.2f;
				}

				if (m_ListCamera.transform.localPosition.y < m_ListCameraEndPosY)
				{
					// 本来の描画位置からスクロールしている時近くだけ
					// 移動量を減らす
					m_ScrollSpeed *= 0.2f;
				}

				// Below the minimum the speed is zeroed, which ends inertia.
				if (Mathf.Abs(m_ScrollSpeed) < m_ScrollSpeedMin)
				{
					m_ScrollSpeed = 0.0f;
				}

				m_ListCamera.transform.Translate(new Vector3(0, m_ScrollSpeed, 0));

				UpdateChildCollision(item_root);
			}

			m_ListViewPosY = m_ListCamera.transform.localPosition.y;

			// When not dragging, each update moves the camera back by a third of the overshoot, at
			// least 7 units, and snaps at the limit. Example: 30 moves 10; 5 moves 7, then snaps.
			if (m_IsEdgeMove)
			{
				//ズンって戻ってからバインドって戻る感じ

				//本来の位置より上だったら
				bool ub = false;
				//上は制限してもマイナスの数値が出やすいので直す
				if (m_ListViewPosY > m_ListCameraStartPosY)
				{
					if (camera_move == false)
					{
						ub = true;
						float mod = (m_ListViewPosY - m_ListCameraStartPosY) / 3;
						if (mod < 7.0f)
						{
							mod = 7.0f;
						}
						m_ListCamera.transform.Translate(new Vector3(0, -mod, 0));

						//　行き過ぎた時用
						if (m_ListCamera.transform.localPosition.y <= m_ListCameraStartPosY)
						{
							m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraStartPosY, 0);
						}
					}

					// The bar sees the limit value even while the camera overshoots, so it does
					// not pass its ends.
					m_ListViewPosY = m_ListCameraStartPosY;
				}
				//下が基準値より上に来ていたら戻す
				if (m_ListViewPosY < m_ListCameraEndPosY)
				{
					if (camera_move == false)
					{
						ub = true;
						float mod = (m_ListCameraEndPosY - m_ListViewPosY) / 3;
						if (mod < 7.0f)
						{
							mod = 7.0f;
						}
						m_ListCamera.transform.Translate(new Vector3(0, mod, 0));

						//　行き過ぎた時用
						if (m_ListCamera.transform.localPosition.y >= m_ListCameraEndPosY)
						{
							m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraEndPosY, 0);
						}
					}

					m_ListViewPosY = m_ListCameraEndPosY;
				}

				// The snap-back moves the camera outside the speed path, so collisions need their
				// own refresh here.
				if (ub)
				{
					// カメラの範囲を越えたときは当たり判定を更新する
					UpdateChildCollision(m_ItemRoot);
				}
			}
			else
			{
				//本来の位置より上
				if (m_ListViewPosY > m_ListCameraStartPosY)
				{
					m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraStartPosY, 0);
					m_ListViewPosY = m_ListCameraStartPosY;
				}

				// カメラ位置
				if (m_ListViewPosY < m_ListCameraEndPosY)
				{
					m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraEndPosY, 0);
					m_ListViewPosY = m_ListCameraEndPosY;
				}
			}

			// スライド力を落としていく
			m_ScrollSpeed *= 0.9f;
		}
		
		// Runs on every call; it does nothing unless the content overflows.
		SetScrollBarPos();

        return ret;
    }
    
    /// <summary>
    /// With scrolling enabled the camera starts at start plus offset, otherwise at start. A null
    /// root keeps the previous m_ItemRoot.
    /// </summary>
    public void InitScroll(GameObject item_root)
    {
        if (m_IsScrollEnable)
        {
            m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraStartPosY + m_CameraScrollStartOfsY, 0);
        }
        else
        {
            m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraStartPosY, 0);
        }

        if (item_root != null)
        {
            m_ItemRoot = item_root;
            UpdateChildCollision(item_root);
        }
        m_ListViewPosY = m_ListCamera.transform.localPosition.y;

        SetScrollBarPos();
    }

    /// <summary>
    /// Stops inertia and can return the camera to start. Collisions are not recomputed here.
    /// </summary>
    public void ResetScroll(bool camera_pos_reset = true)
    {
		ClearScrollSpeed();

        if (camera_pos_reset)
        {
            m_ListCamera.transform.localPosition = new Vector3(0, m_ListCameraStartPosY, 0);
        }
    }

    /// <summary>スクロールの動きを止める</summary>
	public void ClearScrollSpeed()
	{
		m_ScrollSpeed = 0.0f;
	}

    /// <summary>基準値からのスクロールオフセットを取得する</summary>
    public float GetScrollOffset()
    {
        return m_ListCamera.transform.localPosition.y - m_ListCameraStartPosY;
    }

    /// <summary>スクロールのオフセットを指定する</summary>
    public void SetScrollOffset(float posY)
    {
        // 視点位置を指定した場所に移動する
        Vector3 camPos = m_ListCamera.transform.localPosition;
        camPos.y = m_ListCameraStartPosY + posY;
        m_ListCamera.transform.localPosition = camPos;
    }


    /// <summary>カメラ（メニュー）の高さを取得する</summary>
	public float GetListCameraSizeH()
	{
		return m_ListCameraSizeH;
	}

    /// <summary>タッチ対象のアイテムインデックスを取得する</summary>
    public int GetTouchItemIdx()
	{
		return m_TouchItemIdx;
	}

    /// <summary>タッチ対象のコリジョン名を取得する</summary>
    public string GetTouchItemName()
    {
        if(m_TouchSprite != null)
        {
            return m_TouchSprite.GetCollisionName();
        }

        return string.Empty;
    }

    /// <summary>タッチ対象のMenuSpriteを取得する</summary>
    public MenuSpriteBase GetTouchSprite()
    {
        return m_TouchSprite;
    }

    /// <summary>スクロールバーとアイテムの表示オンオフを指定する</summary>
    public void RenderEnable(bool flag)
    {
        RenderEnableScrollBar(flag);
        m_ItemRoot.SetActive(flag);
    }

    /// <summary>スクロールバーの表示オンオフを指定する</summary>
    public void RenderEnableScrollBar(bool flag)
    {
        m_ScrollBar.gameObject.SetActive(flag);
    }

    /// <summary>スクロールバーのレイヤーを変更する</summary>
    public void SetLayerScrollBar(int layer)
    {
        m_ScrollBar.SetLayer(layer);
    }
    
    // Use this for initialization
	void Awake()
    {
	
	}

    void Start()
    {
	
	}
    
    // Update is called once per frame
	void Update()
    {
		// Without auto mode, the caller must call UpdateScroll each frame to get tap results.
		if( m_IsAutoUpdate )
		{
            UpdateScroll();
		}
    }
    
    void OnDestroy()
    {
        // RemoveCollision nulls the name, so a second call does nothing.
        RemoveCollision();
    }

    /// <summary>
    /// Also removes the bar, which may have been reparented elsewhere. The one-argument Destroy
    /// calls resolve to Unity's Object.Destroy. OnDestroy finds the name already null.
    /// </summary>
    public void Destroy()
    {
        m_ScrollBar.RemoveBarCollision();
        Destroy(m_ScrollBar.gameObject);
        RemoveCollision();
        Destroy(this.gameObject);
    }

    private void RemoveCollision()
    {
        TouchCollisionManager mgr = TouchCollisionManager.Instance;
        if (mgr != null && m_CollisionName != null)
        {
            mgr.Remove(m_CollisionName);
            m_CollisionName = null;
        }
    }

    public bool IsScrollEnable()
    {
        return m_IsScrollEnable;
    }

    public float GetScrollUpperOffset()
    {
        // Absolute distance of the camera from start; GetScrollLowerOffset measures the same from
        // end.
        return Mathf.Abs(m_ListCameraStartPosY - m_ListCamera.transform.localPosition.y);
    }

    public float GetScrollLowerOffset()
    {
        return Mathf.Abs(m_ListCameraEndPosY - m_ListCamera.transform.localPosition.y);
    }

    public float GetScrollEndOffset()
    {
        // Returns the absolute end Y, not a distance.
        return m_ListCameraEndPosY;
    }

    /// <summary>
    /// Tests Y only, inclusive, and ignores X. The centre Y equals ofs.y, so ofs.y 0 with size.y
    /// 400 accepts -200 to 200.
    /// </summary>
    public bool IsPosInScrollArea(Vector2 pos)
    {
        float halfOfsHeight = m_ViewRect.height / 2;
        if (m_ViewRect.center.y + halfOfsHeight < pos.y)
        {
            return false;
        }
        if (m_ViewRect.center.y - halfOfsHeight > pos.y)
        {
            return false;
        }
        return true;
    }

    public void AddCollisionList(string name)
    {
        // Captures the manager's current position as the unscrolled base position.
        AddCollisionList(name, TouchCollisionManager.Instance.GetPosition(name));
    }

    /// <summary>
    /// Adding any name switches hit search to name mode; an existing name has its base position
    /// replaced.
    /// </summary>
    public void AddCollisionList(string name, Vector2 pos)
    {
        m_UseCollisionName = true;
        if (m_UseCollisionList.ContainsKey(name))
        {
            m_UseCollisionList[name] = pos;
        }
        else
        {
            m_UseCollisionList.Add(name, pos);
        }
    }

    public void ClearCollisionList()
    {
        // Returns hit search to walking sprites under the item root.
        m_UseCollisionName = false;
        m_UseCollisionList.Clear();
    }

    public void SetCollisionPos(string name, Vector2 pos)
    {
        // Unknown names are ignored rather than added.
        if (m_UseCollisionList.ContainsKey(name))
        {
            m_UseCollisionList[name] = pos;
        }
    }

    /// <summary>
    /// Returns the key at that enumeration position, or null when the index is out of range.
    /// </summary>
    public string GetCollisionIndexName(int index)
    {
        int i = 0;
        foreach (KeyValuePair<string, Vector2> pair in m_UseCollisionList)
        {
            if (i == index)
            {
                return pair.Key;
            }
            ++i;
        }
        return null;
    }

    /// <summary>
    /// offset = -GetScrollOffset(). In name mode each collision goes to its base position plus
    /// offset. Example: scrolled to start-150 gives offset 150, so a base y of 40 becomes 190.
    /// </summary>
    private void UpdateChildCollision(GameObject item_root)
    {
        if (item_root == null)
        {
            return;
        }

        if (m_UseCollisionName)
        {
            TouchCollisionManager mgr = TouchCollisionManager.Instance;
            float offset = -GetScrollOffset();
            foreach (KeyValuePair<string, Vector2> pair in m_UseCollisionList)
            {
                Vector2 pos = pair.Value;
                mgr.SetGlobalPosition(pair.Key, new Vector2(pos.x, pos.y + offset));
            }
        }
        else
        {

            foreach (Transform child in item_root.transform)
            {
                GameObject work = child.gameObject;

                float offset = -GetScrollOffset();
                SetCollisionOffsetRecursively(work, offset, work.transform.localScale.y);
            }
        }
    }

    /// <summary>
    /// The offset is divided by a Y scale. At the top call this is the child's own scale; deeper
    /// down it is the parent's. Example: offset 150 with scale 2 gives 75. Recursion covers every
    /// depth.
    /// </summary>
    private void SetCollisionOffsetRecursively(GameObject obj, float offset, float parent_scale_y)
    {
        if (obj == null)
        {
            return;
        }
        MenuSpriteBase sprite = obj.GetComponent<MenuSpriteBase>();
        if (sprite != null)
        {
            sprite.SetCollisionPosOffset(new Vector2(0, (1.0f / parent_scale_y) * offset));
        }

        foreach (Transform child in obj.transform)
        {
            if (child != null)
            {
                GameObject work = child.gameObject;
                SetCollisionOffsetRecursively(work, offset, obj.transform.localScale.y);
            }
        }
    }

    /// <summary>子供の当たり判定の位置をスクロールの現在地で再計算する</summary>
    public void UpdateCollision()
    {
        UpdateChildCollision(m_ItemRoot);
    }

    /// <summary>子供が押し始まっていたら押し始まりとかをリセットする。
    /// 但しスクロールしてた場合はリセットされないようにする（スクロールしていたら押し始まりとかだめなので）</summary>
    private void ResetTouchItem()
    {
        if (m_UseCollisionName)
        {
            if (m_TouchItemIdx != -1)
            {
                // 要素でタッチ操作しているときはリセットする
                TouchCollisionManager.CollisionInfo info = TouchCollisionManager.Instance.GetCollisionInfo(GetCollisionIndexName(m_TouchItemIdx));
                if (info != null)
                {
                    // 要素タッチをクリアする
                    if (IsSlide())
                    {
                        info.state = TouchScreen.TouchState.None;
                    }

                    if (info.state == TouchScreen.TouchState.None)
                    {
                        // 要素タッチクリアナラタッチ対象アイテムの情報をクリアする
                        m_TouchItemIdx = -1;
                    }
                }
                else
                {
                    m_TouchItemIdx = -1;
                }
            }
        }
        else if (m_TouchSprite != null)
        {
            // 要素でタッチ操作しているときはリセットする
            if (IsSlide())
            {
                m_TouchSprite.ResetTouchState();
            }

            if (m_TouchSprite.GetCollisionState() == TouchScreen.TouchState.None)
            {
                // 要素タッチクリアナラタッチ対象アイテムの情報をクリアする
                m_TouchSprite = null;
                m_TouchItemIdx = -1;
            }
        }
    }
}
