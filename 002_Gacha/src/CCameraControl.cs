/*
 * Keeps a registry of scene cameras keyed by GameObject name and applies transform, projection and
 * viewport changes to them by that name, reached through a lazily found singleton. Start fills two
 * dictionaries, m_cameraList and m_cameraParams, which share the same keys and are added, removed
 * and cleared together. Each parameter entry is a snapshot taken when the camera is registered or
 * kept again. KeepCameraParam refreshes those snapshots, ResetCameraParam writes them back after
 * ending any shake, and Update jitters shaking cameras around a saved position every frame. Static
 * helpers fit a camera's viewport rect to a fixed design resolution on any screen size.
 */
using UnityEngine;
using System.Collections.Generic;


// カメラ操作スクリプト
public class CCameraControl : MonoBehaviour
{
    //=========================================================
    // メンバー定義

    // インスタンス
    protected static CCameraControl instance;

    // カメラリスト
    protected Dictionary<string, Camera> m_cameraList = new Dictionary<string, Camera>();

    // パラメータリスト
    protected Dictionary<string, CCameraParam> m_cameraParams = new Dictionary<string, CCameraParam>();




    //=========================================================
    // プロパティ定義

    //---------------------------------------------------------
    // インスタンス
    public static CCameraControl Instance
    {
        // Finds the component with FindObjectOfType on first access and caches it. While no
        // component exists, the error is logged and null is returned, so each later access
        // searches again.
        get
        {
            if (instance == null)
            {
                instance = (CCameraControl)FindObjectOfType(typeof(CCameraControl));
                if (instance == null)
                {
                    Debug.LogError("Instance Error");
                }
            }
            return instance;
        }
    }




    //=========================================================
    // カメラ処理

    //---------------------------------------------------------
    // コンストラクタ
    void Awake()
    {
    }

    //---------------------------------------------------------
    // 初期化
    void Start()
    {
        // カメラ検索
        SearchCamera();
    }

    //---------------------------------------------------------
    // 更新
    void Update()
    {
        // カメラシェイク更新
        UpdateCameraShake();
    }

    //---------------------------------------------------------
    // カメラ検索
    public void SearchCamera()
    {
        // カメラ設定クリア
        ClearCamera();

        // カメラを検索して設定
        Camera[] aCameraList = FindObjectsOfType(typeof(Camera)) as Camera[];
        // FindObjectsOfType returns only active objects. A camera whose GameObject was
        // deactivated, for example by SetCameraEnable, is therefore dropped from the registry when
        // this search runs again. The registry is cleared first because Dictionary.Add throws
        // ArgumentException on a name that is already present.
        foreach (Camera cam in aCameraList)
        {
            // Each camera is keyed by its GameObject name, so two active cameras with the same
            // name make AddCamera throw and leave the search unfinished. AddCamera also stores a
            // parameter snapshot taken at this moment through the static GetCameraParam(Camera)
            // overload.
            AddCamera(cam);
        }
    }

    //---------------------------------------------------------
    // 指定カメラを取得
    public Camera GetCamera(string name)
    {
        Camera camera = null;
        // Unknown names yield null rather than throwing, and the setters below rely on this to
        // silently ignore names that are not registered.
        if (m_cameraList.ContainsKey(name) == true)
        {
            camera = m_cameraList[name];
        }
        return camera;
    }

    //---------------------------------------------------------
    // 指定カメラのパラメータを取得
    public CCameraParam GetCameraParam(string name)
    {
        CCameraParam param = null;
        // Returns the stored snapshot object itself, not a copy. Fields the caller changes on it
        // are what ResetCameraParam later writes back to the camera.
        if (m_cameraParams.ContainsKey(name) == true)
        {
            param = m_cameraParams[name];
        }
        return param;
    }

    //---------------------------------------------------------
    // カメラをリストへ追加
    public void AddCamera(Camera camera)
    {
        // カメラを設定
        m_cameraList.Add(camera.name, camera);

        // パラメータを設定
        m_cameraParams.Add(camera.name, GetCameraParam(camera));
    }

    //---------------------------------------------------------
    // カメラをリストから解除
    public void RemoveCamera(Camera camera)
    {
        // カメラを解除
        m_cameraList.Remove(camera.name);

        // パラメータを解除
        m_cameraParams.Remove(camera.name);
    }

    //---------------------------------------------------------
    // カメラのリストを全て解除
    public void ClearCamera()
    {
        // カメラを解除
        m_cameraList.Clear();

        // パラメータを解除
        m_cameraParams.Clear();
    }

    //---------------------------------------------------------
    // カメラの有効無効の設定
    public void SetCameraEnable(string name, bool enable)
    {
        // SetActive switches the whole GameObject, not only the Camera component. The camera stays
        // registered under its name either way.
        Camera camera = GetCamera(name);
        if (camera != null)
        {
            // 有効無効を切り替え
            camera.gameObject.SetActive(enable);
        }
    }

    //---------------------------------------------------------
    // カメラの座標設定
    public void SetCameraPosition(string name, Vector3 position)
    {
        // Position is local, relative to the parent. While the camera is shaking,
        // UpdateCameraShake rewrites localPosition from m_shakeBackup every frame, so a value set
        // here is replaced on the next Update.
        Camera camera = GetCamera(name);
        if (camera != null)
        {
            // 座標を設定
            camera.transform.localPosition = position;
        }
    }

    //---------------------------------------------------------
    // カメラの座標移動
    public void SetCameraMove(string name, Vector3 position)
    {
        // Adds an offset to the current local position, so repeated calls accumulate. For example,
        // (1, 2, 0) moved by (0, -0.5, 0) gives (1, 1.5, 0).
        Camera camera = GetCamera(name);
        if (camera != null)
        {
            // 座標を移動
            camera.transform.localPosition += position;
        }
    }

    //---------------------------------------------------------
    // カメラの座標保存
    public CCameraParam SaveCameraPosition(string name)
    {
        // Only m_position of the stored snapshot changes. A later ResetCameraParam returns the
        // camera to this position while restoring every other field from the older snapshot. The
        // name must be registered, because the camera and its snapshot are used directly.
        Camera camera = GetCamera(name);
        CCameraParam param = GetCameraParam(name);

        // 座標を保存
        param.m_position = new Vector3(camera.transform.localPosition.x, camera.transform.localPosition.y, camera.transform.localPosition.z);

        return param;
    }

    //---------------------------------------------------------
    // カメラの座標保存
    public CCameraParam SaveCameraPosition(string name, Vector3 position)
    {
        // Stores the given position in the snapshot instead of the camera's current one; the
        // camera itself is not moved.
        Camera camera = GetCamera(name);
        CCameraParam param = GetCameraParam(name);

        // 座標を保存
        param.m_position = new Vector3(position.x, position.y, position.z);

        return param;
    }

    //---------------------------------------------------------
    // カメラのシェイク開始
    public void StartCameraShake(string name, Vector3 position)
    {
        // Marks the stored snapshot as shaking, so the name must be registered. From the next
        // Update the camera is placed at m_shakeBackup plus a random offset each frame, until
        // EndCameraShake or ResetCameraParam runs.
        Camera camera = GetCamera(name);
        CCameraParam param = GetCameraParam(name);

        // シェイク開始
        param.m_shake = true;
        // Each component is a half-range for its axis. For example, (0.2, 0.1, 0) gives offsets in
        // [-0.2, 0.2] on x, [-0.1, 0.1] on y and none on z.
        param.m_shakeVec = position;
        // This is the centre of the shake. Calling this again while already shaking captures the
        // current jittered position as the new centre.
        param.m_shakeBackup = camera.transform.localPosition;
    }

    //---------------------------------------------------------
    // カメラのシェイク終了
    public void EndCameraShake(string name)
    {
        // Does nothing if the camera is not shaking. Otherwise it puts the camera back at the
        // position saved when the shake started and zeroes the shake values. The name must be
        // registered.
        Camera camera = GetCamera(name);
        CCameraParam param = GetCameraParam(name);

        // シェイク終了
        if (param.m_shake == true)
        {
            // シェイク前にカメラを戻す
            camera.transform.localPosition =
                new Vector3(param.m_shakeBackup.x, param.m_shakeBackup.y, param.m_shakeBackup.z);
            // Clearing the flag is what stops UpdateCameraShake from moving this camera.
            param.m_shake = false;
            param.m_shakeVec = new Vector3(0, 0, 0);
            param.m_shakeBackup = new Vector3(0, 0, 0);
        }
    }

    //---------------------------------------------------------
    // カメラシェイク更新
    void UpdateCameraShake()
    {
        // カメラがリストに一つも設定されていなければ制御しない
        if (m_cameraList.Count <= 0)
        {
            return;
        }

        // 全てのカメラをループで回す
        foreach (KeyValuePair<string, Camera> item in m_cameraList)
        {
            string camera_name = item.Key;
            // Indexes m_cameraParams directly, relying on both dictionaries sharing the same keys.
            if (m_cameraParams[camera_name].m_shake == true)
            {
                Camera camera = GetCamera(camera_name);
                // The offset is added to m_shakeBackup each frame rather than to the current
                // position, so the camera never drifts. With m_shakeBackup (0, 0, -10) and
                // m_shakeVec (0.2, 0, 0), x stays within [-0.2, 0.2] while y and z stay at 0 and
                // -10.
                CCameraParam param = GetCameraParam(camera_name);

                // シェイク値を算出
                Vector3 shakeVec = new Vector3(
                    Random.Range(-param.m_shakeVec.x, param.m_shakeVec.x),
                    Random.Range(-param.m_shakeVec.y, param.m_shakeVec.y),
                    Random.Range(-param.m_shakeVec.z, param.m_shakeVec.z));

                // カメラを制御
                camera.transform.localPosition = param.m_shakeBackup + shakeVec;
            }
        }
    }

    //---------------------------------------------------------
    // カメラの背景色
    public void SetBackGroundColor(string name, Color col)
    {
        // The colour is visible only where the camera clears to a solid colour.
        Camera camera = GetCamera(name);
        camera.backgroundColor = col;
    }

    //---------------------------------------------------------
    // カメラの回転
    public void SetCameraRotation(string name, Quaternion rotation)
    {
        // Sets the rotation relative to the parent, replacing any earlier rotation.
        Camera camera = GetCamera(name);
        if (camera != null)
        {
            // 回転を設定
            camera.transform.localRotation = rotation;
        }
    }

    //---------------------------------------------------------
    // カメラの回転
    public void SetCameraRotation(string name, Vector3 vec)
    {
        // The vector is Euler angles in degrees, which Quaternion.Euler applies in Z, X, Y order.
        // For example, (0, 90, 0) turns the camera to face along +X when its parent is unrotated.
        Camera camera = GetCamera(name);
        if (camera != null)
        {
            // 回転を設定
            camera.transform.localRotation = Quaternion.Euler(vec);
        }
    }

    //---------------------------------------------------------
    // カメラの回転
    public void SetCameraLookAt(string name, Vector3 target)
    {
        // Uses world up as the up hint.
        SetCameraLookAt(name, target, Vector3.up);
    }

    //---------------------------------------------------------
    // カメラの回転
    public void SetCameraLookAt(string name, Vector3 target, Vector3 up)
    {
        // Target is a world-space point. The camera's forward axis is turned to face it, and up
        // keeps the camera from rolling.
        Camera camera = GetCamera(name);
        if (camera != null)
        {
            // 注視点を設定
            camera.transform.LookAt(target, up);
        }
    }

    /// <summary>
    /// Aims at the transform's world position plus a world-space offset, for example a character's
    /// position plus (0, 1.5, 0) to look at head height. t must not be null, and world up is used.
    /// </summary>
    public void SetCameraLookAt(string name, Transform t, Vector3 add)
    {
        Camera camera = GetCamera(name);
        if (camera != null)
        {
            // 注視点を設定
            camera.transform.LookAt(t.position + add);
        }
    }
    //---------------------------------------------------------
    // カメラのスケール
    public void SetCameraScale(string name, Vector3 scale)
    {
        Camera camera = GetCamera(name);
        if (camera != null)
        {
            // スケール設定
            camera.transform.localScale = scale;
        }
    }

    //---------------------------------------------------------
    // カメラの深度
    public void SetCameraDepth(string name, float depth)
    {
        // Cameras with a higher depth render after, and so on top of, those with a lower one.
        Camera camera = GetCamera(name);
        if (camera != null)
        {
            // 深度設定
            camera.depth = depth;
        }
    }

    //---------------------------------------------------------
    // カメラの視界
    public void SetCameraFOV(string name, float fov)
    {
        // This is the vertical field of view in degrees, and it affects only perspective
        // rendering.
        Camera camera = GetCamera(name);
        if (camera != null)
        {
            // 視界設定
            camera.fieldOfView = fov;
        }
    }

    //---------------------------------------------------------
    // カメラのNearクリッピング
    public void SetCameraNearClip(string name, float nearClip)
    {
        // Geometry closer than this distance from the camera is not drawn.
        Camera camera = GetCamera(name);
        if (camera != null)
        {
            // Nearクリッピング設定
            camera.nearClipPlane = nearClip;
        }
    }

    //---------------------------------------------------------
    // カメラのFarクリッピング
    public void SetCameraFarClip(string name, float farClip)
    {
        // Geometry farther than this distance from the camera is not drawn.
        Camera camera = GetCamera(name);
        if (camera != null)
        {
            // Farクリッピング設定
            camera.farClipPlane = farClip;
        }
    }

    //---------------------------------------------------------
    // カメラのアスペクト比率
    public void SetCameraAspect(string name, float width, float height)
    {
        // An unknown name gives a null camera, which the static overload ignores.
        Camera camera = GetCamera(name);
        SetCameraAspect(camera, width, height);
    }

    //---------------------------------------------------------
    // カメラのアスペクト比率
    public static void SetCameraAspect(Camera camera, float width, float height)
    {
        // Fits a width x height design area into the screen without distortion. The smaller of the
        // two screen-to-design ratios is used, and the scaled area is centred with bars on the
        // other axis. For a 1080x1920 screen and a 640x1136 design, rate1 is 1.6875 and rate2
        // about 1.690, so rate is 1.6875. The area is then 1080x1917 pixels, and rect becomes x 0,
        // y about 0.00078, width 1, height about 0.9984.
        if (camera != null)
        {
            // 元になる横幅(width)を基準に倍率算出
            var rate1 = Screen.width / width;
            // 元になる縦幅(height)を基準に倍率算出
            var rate2 = Screen.height / height;
            // 上記の2つのうちより小さい方を採用して
            // 元のサイズに掛けて目的サイズを算出
            var rate = System.Math.Min(rate1, rate2);
            // 目的サイズを保持
            var w = (float)(width * rate);
            var h = (float)(height * rate);
            // 本スクリプトではH方向に座標を合わせるので
            // モバイル機器ごとのW/Hを算出
            var w_tmp = w;
            var h_tmp = h;
            // 中央配置の座標を計算
            var l = (Screen.width - w) / 2f;
            // Half the unused space on each axis becomes the offset, which is zero on the axis
            // that fits exactly.
            var t = (Screen.height - h) / 2f;
            var rect = new Rect(0, 0, 1, 1);
            // 0-1の範囲で再計算
            rect.x = l / Screen.width;
            // Dividing by the screen size turns pixels into the 0-1 viewport units that
            // Camera.rect expects, measured from the bottom-left corner.
            rect.y = t / Screen.height;
            rect.width = w_tmp / Screen.width;
            rect.height = h_tmp / Screen.height;
            Debug.Log(rect);
            // カメラのRectに適応
            camera.rect = rect;
            // With an orthographic camera this makes one world unit equal one design pixel
            // vertically; for example, height 1136 gives a size of 568.
            camera.orthographicSize = height / 2;
        }
    }

    //---------------------------------------------------------
    // カメラのビューポート
    public void SetCameraViewport(string name, float x, float y, float width, float height)
    {
        Camera camera = GetCamera(name);
        SetCameraViewport(camera, x, y, width, height);
    }

    //---------------------------------------------------------
    // カメラのビューポート
    public static void SetCameraViewport(Camera camera, float x, float y, float width, float height)
    {
        // Values are viewport units from 0 to 1 with the origin at the bottom-left, copied
        // unchanged. For example, (0, 0, 0.5, 1) shows the camera on the left half of the screen.
        if (camera != null)
        {
            var rect = new Rect(0, 0, 1, 1);
            // 0-1の範囲で再計算
            rect.x = x;
            rect.width = width;
            rect.y = y;
            rect.height = height;
            // カメラのRectに適応
            camera.rect = rect;
        }
    }

    //---------------------------------------------------------
    // カメラのアスペクト比率
    public void SetCameraAspect(string name, float width, float height, Vector2 size, Vector2 anchor)
    {
        Camera camera = GetCamera(name);
        SetCameraAspect(camera, width, height, size, anchor);
    }

    // カメラのアスペクト比率
    public static void SetCameraAspect(Camera camera, float width, float height, Vector2 size, Vector2 anchor)
    {
        // Computes the same scale factor as the two-size overload, but the camera gets a window of
        // size (in design units) inside the fitted area. Anchor places that window: 0 at the left
        // or bottom edge of the area, 0.5 centred, 1 at the right or top. Unlike that overload,
        // orthographicSize is left as it is.
        if (camera != null)
        {
            // 元になる横幅(width)を基準に倍率算出
            var rate1 = Screen.width / width;
            // 元になる縦幅(height)を基準に倍率算出
            var rate2 = Screen.height / height;
            // 上記の2つのうちより小さい方を採用して
            // 元のサイズに掛けて目的サイズを算出
            var rate = System.Math.Min(rate1, rate2);
            // 目的サイズを保持
            var w = (float)(width * rate);
            var h = (float)(height * rate);
            // 本スクリプトではH方向に座標を合わせるので
            // モバイル機器ごとのW/Hを算出
            var window_width = size.x * rate;
            var window_height = size.y * rate;
            var w_tmp = window_width;
            var h_tmp = window_height;
            // 中央配置の座標を計算
            var l = (Screen.width - w) / 2f + (w - window_width) * anchor.x;
            var t = (Screen.height - h) / 2f + (h - window_height) * anchor.y;
            var rect = new Rect(0, 0, 1, 1);
            // 0-1の範囲で再計算
            rect.x = l / Screen.width;
            rect.y = t / Screen.height;
            rect.width = w_tmp / Screen.width;
            rect.height = h_tmp / Screen.height;
            // カメラのRectに適応
            camera.rect = rect;
        }
    }

    //---------------------------------------------------------
    // カメラに画面サイズを合わせる
    public static void SetCameraRect(Camera cam, Vector2 pos, Vector2 size)
    {
        // Sets the viewport for a design of 639 by 1136 units, where pos is an offset from the
        // centred position and size is the area to show, both in design units. orthographicSize is
        // then half of size.y.
        float tmp_left = pos.x;
        float tmp_up = pos.y;
        float tmp_width = size.x;
        float tmp_height = size.y;

        // This is the ratio of design height to design width, about 1.778.
        const float SCREEN_ASPECT = 1136.0f / 639f; // カメラのアスペクト比
        // スクリーンのアスペクト比
        float screenAspect = (float)Screen.height / Screen.width;
        // 出力ポートサイズ保存
        Rect screenRect = new Rect(0, 0, 1, 1);

        // 足元座標基準の座標へ修正
        float _top, _left;
        float _width, _height;

        // Heights and vertical positions are divided by 1136, and widths and horizontal positions
        // by 639, giving fractions of the design. Size (639, 1136) becomes the full 1 x 1.
        _top = (tmp_up) / 1136.0f;
        _left = (tmp_left) / 639.0f;
        _width = (tmp_width) / 639.0f;
        _height = (tmp_height) / 1136.0f;

        // When the screen's height-to-width ratio is below the design's, the horizontal fractions
        // shrink by that ratio over the design one, so the area keeps its proportions. On a
        // 1536x2048 screen, screenAspect is about 1.333 and the factor is 0.75, so a full-width
        // size of 639 becomes width 0.75.
        if (screenAspect < SCREEN_ASPECT) // narrow
        {
            _left = _left * screenAspect / SCREEN_ASPECT;
            _width = _width * screenAspect / SCREEN_ASPECT;
        }
        // The area is centred and pos shifts it from there. In that example x becomes (1 - 0.75) /
        // 2 = 0.125, leaving equal bars of 0.125 on each side.
        screenRect.x = _left + (1.0f - _width) / 2;
        screenRect.y = _top + (1.0f - _height) / 2;
        screenRect.width = _width;
        screenRect.height = _height;


        // カメラ出力領域の設定
        cam.rect = screenRect;

        // 投影方法の設定
        cam.orthographicSize = size.y / 2;
    }

    //---------------------------------------------------------
    // カメラパラメータクラス
    public class CCameraParam
    {
        // 座標
        public Vector3 m_position;
        // 回転
        public Vector3 m_rotation;
        // スケール
        public Vector3 m_scale;
        // 背景色
        public Color m_bgColor;
        // viewport座標
        public Rect m_viewport;
        // Nearクリッピング
        public float m_nearClip;
        // Farクリッピング
        public float m_farClip;
        // 視界
        public float m_fov;
        // 正投 or 透投
        public bool m_ortho;
        // orthographic size
        public float m_orthoSize;
        // 深度
        public float m_depth;
        // HDR
        public bool m_hdr;
        // シェイク
        public bool m_shake;
        // シェイク値
        public Vector3 m_shakeVec;
        // シェイク元値
        public Vector3 m_shakeBackup;

        // コンストラクタ
        public CCameraParam()
        {
        }

        /// <summary>
        /// The shake fields are not parameters here and keep their defaults: m_shake false and zero
        /// vectors.
        /// </summary>
        public CCameraParam(
              Vector3 position,
              Vector3 rotation,
              Vector3 scale,
              Color bgColor,
              Rect viewport,
              float nearClip,
              float farClip,
              float fov,
              bool ortho,
              float orthoSize,
              float depth,
              bool hdr
        )
        {
            m_position = position;
            m_rotation = rotation;
            m_scale = scale;
            m_bgColor = bgColor;
            m_viewport = viewport;
            m_nearClip = nearClip;
            m_farClip = farClip;
            m_fov = fov;
            m_ortho = ortho;
            m_orthoSize = orthoSize;
            m_depth = depth;
            m_hdr = hdr;
        }
    }

    //---------------------------------------------------------
    // カメラパラメータのキープ
    public void KeepCameraParam()
    {
        // Replaces each stored snapshot with a new one taken from the camera now. The new objects
        // start with m_shake false, so a shake in progress no longer moves its camera.
        foreach (KeyValuePair<string, Camera> item in m_cameraList)
        {
            m_cameraParams[item.Key] = GetCameraParam(item.Value);
        }
    }

    //---------------------------------------------------------
    // カメラパラメータのキープ
    public CCameraParam KeepCameraParam(string name)
    {
        // Does the same for one camera, found by comparing names, and returns the fresh snapshot.
        foreach (KeyValuePair<string, Camera> item in m_cameraList)
        {
            if (name.Equals(item.Key) == true)
            {
                CCameraParam param = GetCameraParam(item.Value);
                m_cameraParams[item.Key] = param;
                return param;
            }
        }

        // Returned when no camera is registered under the name.
        return null;
    }

    //---------------------------------------------------------
    // カメラパラメータのリセット
    public void ResetCameraParam()
    {
        // Ending the shake first puts the camera back at its pre-shake position and clears the
        // flag, so UpdateCameraShake will not move the camera after the snapshot is written.
        // SetCameraParam then overwrites the position as well, with the one in the snapshot.
        foreach (KeyValuePair<string, CCameraParam> item in m_cameraParams)
        {
            // Shakeを停止（値を戻す）
            EndCameraShake(item.Key);

            // カメラパラメータをもとに戻す
            SetCameraParam(m_cameraList[item.Key], item.Value);
        }
    }

    //---------------------------------------------------------
    // カメラパラメータのリセット
    public void ResetCameraParam(string name)
    {
        // Works like the overload without a name, but only for the entry whose key equals name; an
        // unknown name does nothing.
        foreach (KeyValuePair<string, CCameraParam> item in m_cameraParams)
        {
            if (name.Equals(item.Key) == true)
            {
                // Shakeを停止（値を戻す）
                EndCameraShake(item.Key);
                // カメラパラメータをもとに戻す
                SetCameraParam(m_cameraList[item.Key], item.Value);
                break;
            }
        }
    }

    //---------------------------------------------------------
    // カメラパラメータの取得
    public static CCameraParam GetCameraParam(Camera camera)
    {
        // Returns null for a null camera; otherwise it returns a new snapshot copying the camera's
        // current state.
        CCameraParam param = null;

        if (camera != null)
        {
            param = new CCameraParam();
            param.m_position = camera.transform.localPosition;
            // Rotation is captured in world space while position and scale are local.
            // SetCameraParam writes it back the same way, so capture and restore stay consistent.
            param.m_rotation = camera.transform.eulerAngles;
            param.m_scale = camera.transform.localScale;
            param.m_bgColor = camera.backgroundColor;
            param.m_viewport = camera.rect;
            param.m_nearClip = camera.nearClipPlane;
            param.m_farClip = camera.farClipPlane;
            param.m_fov = camera.fieldOfView;
            param.m_ortho = camera.orthographic;
            param.m_orthoSize = camera.orthographicSize;
            param.m_depth = camera.depth;
            param.m_hdr = camera.hdr;
        }

        return param;
    }

    //---------------------------------------------------------
    // カメラパラメータの設定
    public static void SetCameraParam(Camera camera, CCameraParam param)
    {
        // Writes every snapshot field except the shake fields back to the camera. param must not
        // be null.
        if (camera != null)
        {
            camera.transform.localPosition = param.m_position;
            camera.transform.eulerAngles = param.m_rotation;
            camera.transform.localScale = param.m_scale;
            camera.backgroundColor = param.m_bgColor;
            camera.rect = param.m_viewport;
            camera.nearClipPlane = param.m_nearClip;
            camera.farClipPlane = param.m_farClip;
            camera.fieldOfView = param.m_fov;
            camera.orthographic = param.m_ortho;
            camera.orthographicSize = param.m_orthoSize;
            camera.depth = param.m_depth;
            camera.hdr = param.m_hdr;
        }
    }

    //---------------------------------------------------------
    // カメラクリッピング設定
    public static void SetCameraClipping(Camera camera, float x, float y, float w, float h)
    {
            // Uses the same design-space mapping as SetCameraRect, but takes position and size as
            // separate floats. All four rect fields are overwritten, so the starting value read
            // from camera.rect does not survive. orthographicSize becomes h / 2.
            const float SCREEN_ASPECT = 1136.0f / 639f; // カメラのアスペクト比

            float tmp_left = x;
            float tmp_up = y;
            float tmp_width = w;
            float tmp_height = h;

            // スクリーンのアスペクト比
            float screenAspect = (float)Screen.height / Screen.width;

            // 出力ポートサイズ保存
            Rect screenRect = camera.rect;

            // 足元座標基準の座標へ修正
            float _top, _left;
            float _width, _height;

            _top = (tmp_up) / 1136.0f;
            _left = (tmp_left) / 639.0f;
            _width = (tmp_width) / 639.0f;
            _height = (tmp_height) / 1136.0f;

            if (screenAspect < SCREEN_ASPECT) // narrow
            {
                _left = _left * screenAspect / SCREEN_ASPECT;
                _width = _width * screenAspect / SCREEN_ASPECT;
            }
            screenRect.x = _left + (1.0f - _width) / 2;
            screenRect.y = _top + (1.0f - _height) / 2;
            screenRect.width = _width;
            screenRect.height = _height;

            // カメラ出力領域の設定
            camera.rect = screenRect;

            // 投影方法の設定
            camera.orthographicSize = h / 2;

    }

}
