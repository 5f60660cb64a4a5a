/*
 * Drives the battle camera. Init measures the offset from the camera to the floor point it looks
 * at, and positions are then mostly expressed as a ground spot plus a zoom distance travelled
 * along that offset. Each Update runs one path by priority: queued spot transitions, then player
 * chasing, then touch drag, flick and edge scroll on the map. It then applies pinch or
 * programmatic zoom and clamps the result to height and stage limits. LateUpdate either adds an
 * iTween shake offset or eases the camera toward m_cameraToPos, the target that every path writes.
 * Nothing moves until Init has been called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class BattleCamera : MonoBehaviour {
	public enum CameraType {
		ChaseMainPlayer,
		FreeOnMap
	}
	protected static BattleCamera instance;
	/// <summary>
	/// Looked up with FindObjectOfType on first access and cached; logs an error and returns null
	/// when the scene has no BattleCamera.
	/// </summary>
	public static BattleCamera Instance{
		get{
			if(instance == null) {
				instance = (BattleCamera)FindObjectOfType(typeof(BattleCamera));
				if (instance == null) {
					Debug.LogError("Instance Error");
				}
			}
			return instance;
		}
	}

	public BattleCamera.CameraType Type;
	public GameObject Player;
	public MotionBlur MotionBlur;

	public bool EnableBlur;
	public float DragValue;
	public float FlickValue;
	public float ZoomValue;
	public float ZoomMin;
	public float ZoomMax;
	public float ScrollAreaWidthX;
	public float ScrollAreaWidthY;
	public float ScrollSpeed;
	public bool IsEditorCamera;
	[HideInInspector] public float DefY;
	public float DefZ;

	/// <summary>
	/// Camera-minus-floor-hit vector set by Init. Zoom 0 puts the camera a full m_off away from its
	/// spot, and larger zoom values move it closer along the same line.
	/// </summary>
	Vector3 m_off;
	float m_offMag;
	float m_zoomValue;
	float m_addZoomValue;
	float m_manualZoomValue;
	float m_prevZoomValue;

	/// <summary>
	/// Pinch baseline. m_zoomPhase is 0 until the first two-finger frame and returns to 0 once
	/// fewer than two touches remain.
	/// </summary>
	float m_zoomDistOld;
	float m_zoomValueOld;
	int m_zoomPhase;
	Vector3 m_zoomStartPointWorld;
	Vector3 m_zoomStartCameraPos;

	bool m_lock;
	bool m_scrollLock;
	bool m_lockDuringTouch;
	bool m_scrollLockDuringTouch;
	bool m_isZoomNow;
	bool m_isZoomNowGrobal;
	bool m_isGameEnd;
	bool m_isGameStart;
	bool m_initEnd;
	bool m_zoomLock;

	Vector2 m_touchStartPos;
	Vector3 m_touchStartCameraPos;
	Vector3 m_touchStartSpot;
	Vector2 m_prevTouchPos;
	Vector3 m_cameraToPos;
	Vector3 m_frickVec;

	bool m_isSetSpot;
	bool m_resetCurSpot;
	float m_spotPar;

	float m_floorWidth;
	float m_floorHeight;

	Queue<SpotInfo> m_cameraSpotQueue = new Queue<SpotInfo>();
	/// <summary>
	/// Free-map touch state: -1 not yet seeded, 0 waiting for a touch, 1 dragging, 10 locked with
	/// edge scrolling.
	/// </summary>
	int m_updateStep = -1;

	GameObject	m_tweenObj;
	bool m_ignoreMoveArea;
	float m_stageMaxX;
	float m_stageMinX;
	float m_stageMaxZ;
	float m_stageMinZ;
	bool m_isMaxYover;
	bool m_isMinYover;
	bool m_isAreaOverTrg;
	bool m_isAreaOverPrev;
	Vector3 m_prevAdjustPos;

	public float GetStageMaxX(){
		return m_stageMaxX;
	}
	public float GetStageMinX(){
		return m_stageMinX;
	}
	public float GetStageMaxZ(){
		return m_stageMaxZ;
	}
	public float GetStageMinZ(){
		return m_stageMinZ;
	}

	void Awake(){
		DefY = transform.position.y;
		DefZ = transform.position.z;
	}

	// Use this for initialization
	void Start () {
		m_tweenObj = new GameObject("CameraTween");
		m_tweenObj.transform.parent = this.transform.parent;
		m_tweenObj.transform.position = Vector3.zero;
		m_tweenObj.transform.rotation = Quaternion.identity;

		// Scroll band widths are authored for a 320x480 screen and scaled here; on a 640-wide
		// screen a 40-pixel band becomes 80.
		float wp = Screen.width / 320f;
		float hp = Screen.height / 480f;
		ScrollAreaWidthX *= wp;
		ScrollAreaWidthY *= hp;

		if(MotionBlur){
			MotionBlur.enabled = false;
		}
		m_prevAdjustPos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {

		if(!m_initEnd){
			return;
		}

		// Spot transitions take priority over the game start/end gates and over input. Resetting
		// the step makes free-map mode wait for a fresh touch instead of resuming a drag.
		if(m_isSetSpot){
			UpdateSpot();
			AdjustPosOnArea();
			m_updateStep = 0;
			return;
		}

		if(m_isGameEnd){
			return;
		}
		if(!m_isGameStart){
			return;
		}


		switch (Type) {
		case CameraType.ChaseMainPlayer:
			UpdateChaseMainPlayer();
			break;
		case CameraType.FreeOnMap:
			UpdateFreeOnMap();
			break;
		}

		UpdateZoom();
		AdjustPosOnArea();	//ズーム後に必要
		// During-touch locks last only while the screen is held and are cleared on the first frame
		// without a touch.
		if(!BattleTouch.IsTouchScreen()){
			UnLockDuringTouch();
		}

	}

	void LateUpdate(){
		if(!m_initEnd){
			return;
		}
		UpdateTween();
	}

	public void Init(){

		// The camera must already face the BattleFloor layer within 1000 units; on a miss m_off is
		// left unchanged and only an error is logged.
		Ray ray = new Ray(gameObject.transform.position, gameObject.transform.forward);
		RaycastHit hit;
		float distance = 1000;
		int layerMask = 1 << LayerMask.NameToLayer("BattleFloor");

		if (Physics.Raycast (ray, out hit, distance, layerMask)) {

			m_off = gameObject.transform.position - hit.point;
			m_offMag = m_off.magnitude;
		}else{
			Debug.LogError("視線が床に当たるように初期配置してください");
		}

		SetMoveArea();

		// Update and LateUpdate return early until this flag is set.
		m_initEnd = true;
	}

	public void Lock(bool scrollLock = false){
		m_lock = true;
		m_scrollLock = scrollLock;
	}

	public void UnLock(){
		m_lock = false;
		m_scrollLock = false;
	}

	public void LockDuringTouch(bool scrollLock = false){
		m_lockDuringTouch = true;
		m_scrollLockDuringTouch = scrollLock;
	}

	public void UnLockDuringTouch(){
		m_lockDuringTouch = false;
		m_scrollLockDuringTouch = false;
	}

	public void SetBlur(float blur) {
		// Works only when EnableBlur is set and a MotionBlur is assigned; any value of 0 or less
		// switches the effect off.
		if(EnableBlur && (bool)MotionBlur){
			MotionBlur.enabled = blur > 0f;
			MotionBlur.blurAmount = blur;
		}
	}
	
	public void Shake(float _str,float _time)
	{
		StartCoroutine (ShakeCoroutine(_str,_time));
	}
	
	IEnumerator ShakeCoroutine(float _str,float _time){
		// iTween.Stop removes the running tween, but if its component is still attached, the
		// coroutine waits one frame and zeroes the tween object so the new vertical shake starts
		// from no offset.
		bool isReset = false;
		if(m_tweenObj.GetComponent<iTween>()){
			iTween.Stop(m_tweenObj,true);
		}
		if(m_tweenObj.GetComponent<iTween>()){
			isReset = true;
			yield return null;
		}

		if(isReset){
			m_tweenObj.transform.position = Vector3.zero;
		}
		
		iTween.ShakePosition(m_tweenObj,iTween.Hash("y",_str,"time",_time));
	}

	public void SetGameEnd(bool _isGameEnd){
		m_isGameEnd = _isGameEnd;
	}
	public void SetGameStart(bool _isGameStart){
		m_isGameStart = _isGameStart;
	}

	public void SetZoomLock(bool _isLock){
		m_zoomLock = _isLock;
	}

	public void SetIgnoreMoveArea(bool _ignore){
		m_ignoreMoveArea = _ignore;
	}

	
	/// <summary>
	/// Derives the zoom from the height of _pos. In FreeOnMap it also moves the touch state from -1
	/// to waiting-for-touch.
	/// </summary>
	public void ResetCameraPos(Vector3 _pos){
		m_cameraToPos = _pos;
		m_zoomValue = GetZoomValueFromCameraPos(_pos);
		m_manualZoomValue = m_zoomValue;
		if(Type == CameraType.FreeOnMap && m_updateStep < 0){
			m_updateStep = 0;
		}
	}

	public void SetSpot(Vector3 _spot,float _zoom = 0f,float _speed = 0.1f){
		// SetSpot replaces the whole queue and restarts progress, whereas AddSpot appends to it.
		m_cameraSpotQueue.Clear();
		m_spotPar = 0f;
		AddSpot(_spot, _zoom, _speed);
	}

	public void SetSpotFromPos(Vector3 _pos,float _speed = 0.1f){
		m_cameraSpotQueue.Clear();
		m_spotPar = 0f;
		AddSpotFromPos(_pos, _speed);
	}

	public void AddSpot(Vector3 _spot,float _zoom = 0f,float _speed = 0.1f){

		// Spots lie on the ground plane. OnCameraSpotStart is broadcast only when a sequence
		// begins, not for spots appended to one already running.
		_spot.y = 0f;
		m_cameraSpotQueue.Enqueue(new SpotInfo(_spot, _zoom, _speed));
		if(!m_isSetSpot){
			BattleManager.Instance.BattleRoot.BroadcastMessage("OnCameraSpotStart", SendMessageOptions.DontRequireReceiver);
		}

		m_isSetSpot = true;
	}

	public void AddSpotFromPos(Vector3 _pos,float _speed = 0.1f){
		float zoomValue = GetZoomValueFromCameraPos(_pos);
		Vector3 spot = GetSpotFromCameraPos(_pos, zoomValue);
		AddSpot(spot, zoomValue, _speed);
	}

	public void ResetCurSpot(){
		if(m_isSetSpot){
			// On the next UpdateSpot the current spot is dropped, however far the camera still is
			// from it.
			m_resetCurSpot = true;
		}
	}

	public Vector3 GetCurrentSpot(){
		return GetSpotFromCameraPos(m_cameraToPos, m_zoomValue);
	}
	public float GetCurrentZoom(){
		return m_zoomValue;
	}
	public Vector3 GetCurrentPosFromSpot(Vector3 _spot){
		return GetCameraPosFromSpot(_spot, m_zoomValue);
	}

	public Vector3 GetSpotFromCameraPos(Vector3 _pos,float _zoomValue){
		return _pos - m_off + m_off.normalized * _zoomValue;
	}

	public Vector3 GetCameraPosFromSpot(Vector3 _spot,float _zoomValue){
		return _spot + m_off - m_off.normalized * _zoomValue;
	}

	/// <summary>
	/// Places the camera m_offMag - zoom back from the spot, along the view direction tilted by
	/// half the field of view and an aspect-scaled sideways angle. AdjustPosOnArea uses this from
	/// the stage's max corner, and the Min variant with reversed tilt, as x/z bounds.
	/// </summary>
	public Vector3 GetCameraMaxZPosFromSpot(Vector3 _spot,float _zoomValue){
		Vector3 vec = -m_off.normalized;
		float half 	= Camera.main.fieldOfView*0.5f;
		float half2 = half *((float)Screen.width / Screen.height);
		vec = Quaternion.Euler(-half,0f,half2)*vec;
		vec = -vec*(m_offMag - _zoomValue);
		return _spot + vec;
	}

	public Vector3 GetCameraMinZPosFromSpot(Vector3 _spot,float _zoomValue){
		Vector3 vec = -m_off.normalized;
		float half 	= Camera.main.fieldOfView*0.5f;
		float half2 = half *((float)Screen.width / Screen.height);
		vec = Quaternion.Euler(half,0f,-half2)*vec;
		vec = -vec*(m_offMag - _zoomValue);
		return _spot + vec;
	}

	/// <summary>
	/// Assumes the spot lies at y 0 and converts height to zoom proportionally: with m_off.y 10,
	/// m_offMag 20 and camera y 5, half the height is gone, so zoom is 10.
	/// </summary>
	public float GetZoomValueFromCameraPos(Vector3 _pos){
		float pos_len_y = m_off.y - _pos.y;
		float par_pos_len = pos_len_y / m_off.y;
		float zoom = m_offMag * par_pos_len;
		return zoom;
	}
	
	public bool IsSetSpot(){
		return m_isSetSpot;
	}

	public float GetSpotPar(){
		return m_spotPar;
	}

	public Vector3 GetOff(){
		return m_off;
	}

	public void SetMoveArea(){
		// Uses the floor mesh's local bounds, centred on the world origin; a 40x40 mesh gives ±20
		// on both axes before margins.
		GameObject floor = GameObject.FindGameObjectWithTag ("MapFloorAtari");
		if (!floor) {
			Debug.LogError("NotFound MapFloorAtari.");
			return;
		}
		MeshFilter filter = floor.GetComponent<MeshFilter> ();
		Vector3 bounds_size = filter.sharedMesh.bounds.size;
		m_stageMaxX = bounds_size.x/2.0f;
		m_stageMinX =-bounds_size.x/2.0f;
		m_stageMaxZ = bounds_size.z/2.0f;
		m_stageMinZ =-bounds_size.z/2.0f;

		//微調整
		m_stageMaxX -= - 5f;
		m_stageMinX += - 5f;
		m_stageMaxZ -= IsEditorCamera ? - 5f :  3f;
		m_stageMinZ += IsEditorCamera ?   2f :  0f;

		Debug.Log("FloorSize : " + bounds_size.ToString());
	}

	public float GetManualZoomValue(){
		return m_manualZoomValue;
	}
	
	public void ForceUpdate(){
		Update();
	}

	public void ForceUpdateTween(){
		if(!m_initEnd){
			return;
		}
		UpdateTween();	
	}

	/// <summary>
	/// Divides the remaining camera-to-spot distance by rate^coef, where rate = 1 +
	/// _zoomValue/(m_offMag - ZoomMin) and coef normalises to 60 fps. For example, m_offMag 20,
	/// ZoomMin 0, zoom 10 and _zoomValue 2 give rate 1.1 and a remaining distance of 9.09, so the
	/// new zoom is about 10.91. UpdateZoom applies the result on the next Update.
	/// </summary>
	public void AddZoom(float _zoomValue){
		float coef = Time.deltaTime / 0.016666668f;
		//現在のズーム 0:近い ～ zoomtarget:遠い
		float currentZoom = m_offMag;
		//最大からの離れさ
		float t = currentZoom - ZoomMin;
		//近い視点は0なので、最大から最小までの長さ
		float sub = -ZoomMin;
		//現在の視点
		float zoomvalue = m_zoomValue + sub;
		float rate = 1f + _zoomValue / t;
		rate = Mathf.Pow(rate,coef);
		float l0 = t - zoomvalue;
		if(rate>0.0f) {
			l0 /= rate;
		} else {
			l0 *= rate;
		}
		zoomvalue = t - l0;
		
		m_addZoomValue = zoomvalue-sub;
		m_isZoomNowGrobal = true;
	}

	/// <summary>
	/// Follows the player horizontally but keeps the current camera height, which holds the zoom.
	/// </summary>
	void UpdateChaseMainPlayer(){
		Vector3 pos;
		pos.x = Player.transform.localPosition.x + m_off.x;
		pos.y = Player.transform.localPosition.y + m_off.y;
		pos.z = Player.transform.localPosition.z + m_off.z;
		//ズーム切り替えによる影響を省く為
		float oldy = transform.position.y;
		transform.position = pos;
		transform.position = new Vector3(transform.position.x,oldy,transform.position.z);
	}

	void UpdateFreeOnMap(){

		// A pinch suspends dragging and sends the state back to waiting, so dragging restarts from
		// fresh anchors afterwards.
		if(m_isZoomNow){
			m_updateStep = 0;
			return;
		}

		Vector2 mousePos = BattleTouch.GetTouchPos();
		Vector3 trgPos = m_cameraToPos;

		bool isScroll = false;

		// While either lock is set, the state is forced to edge scrolling every frame; step 10
		// returns to 0 once both locks clear.
		if(m_lock || m_lockDuringTouch){
			m_updateStep = 10;
		}

		switch (m_updateStep) {
		case -1:
			ResetCameraPos(this.transform.position);
			break;
			//開始
		case 0:
			if(BattleTouch.IsTouchScreen()){
				m_touchStartPos = mousePos;
				m_touchStartCameraPos = this.transform.position;
				m_touchStartSpot = GetCurrentSpot();
				m_frickVec = Vector3.zero;
				m_prevTouchPos = mousePos;
				m_updateStep++;
			}
			break;
			//ドラッグ中
		case 1:
			if(BattleTouch.IsTouchScreen()){
				// The start and current touches are mirrored through the screen centre and clamped
				// to the screen before projection. The new spot is the starting spot shifted by
				// the difference between the two floor points.
				Vector2 startScrPos = new Vector2(Screen.width - m_touchStartPos.x,Screen.height - m_touchStartPos.y);
				startScrPos.x = Mathf.Max(startScrPos.x,0f);
				startScrPos.x = Mathf.Min(startScrPos.x,Screen.width);
				startScrPos.y = Mathf.Max(startScrPos.y,0f);
				startScrPos.y = Mathf.Min(startScrPos.y,Screen.height);

				Vector3 startVec = m_touchStartSpot - GetLandPosFromScreenPos(startScrPos);
				
				Vector2 nowScrPos = new Vector2(Screen.width - mousePos.x,Screen.height - mousePos.y);
				nowScrPos.x = Mathf.Max(nowScrPos.x,0f);
				nowScrPos.x = Mathf.Min(nowScrPos.x,Screen.width);
				nowScrPos.y = Mathf.Max(nowScrPos.y,0f);
				nowScrPos.y = Mathf.Min(nowScrPos.y,Screen.height);
				Vector3 nowVec = GetLandPosFromScreenPos(nowScrPos);
				Vector3 vec = nowVec + startVec;
				vec.y = 0f;

				m_cameraToPos = GetCameraPosFromSpot(vec, m_zoomValue);
				// Only the last frame's screen movement is kept as the flick.
				m_frickVec = (Vector3)(mousePos - m_prevTouchPos);
				m_prevTouchPos = mousePos;
			}else{
				// On release, moves the target by that length times FlickValue along the
				// normalised direction from the camera to the target.
				float m = m_frickVec.magnitude * FlickValue;
				Vector3 normalize = m_cameraToPos - transform.position;
				normalize.Normalize();
				m_cameraToPos += normalize * m;
				m_updateStep = 0;
			}
			break;
		case 10:
			if(m_lock || m_lockDuringTouch){
				if(!m_scrollLock && !m_scrollLockDuringTouch){
					float ax = 0f;
					float ay = 0f;
					float coef = Time.deltaTime / 0.016666668f;
					// Scroll speed grows linearly with depth inside an edge band. A 40-pixel band
					// with the touch at x 10 gives ax = -30/40 = -0.75, so the target moves -0.75
					// × ScrollSpeed per 60 fps frame.
					if(mousePos.x < ScrollAreaWidthX){
						ax=-(ScrollAreaWidthX-mousePos.x) / ScrollAreaWidthX;
						isScroll = true;
					}
					if(mousePos.x >= (Screen.width-ScrollAreaWidthX)){
						ax=(ScrollAreaWidthX-(Screen.width-mousePos.x)) / ScrollAreaWidthX;
						isScroll = true;
					}
					if(mousePos.y < ScrollAreaWidthY){
						ay=-(ScrollAreaWidthY-mousePos.y) / ScrollAreaWidthY;
						isScroll = true;
					}
					if(mousePos.y >= (Screen.height-ScrollAreaWidthY)){
						ay=(ScrollAreaWidthY-(Screen.height-mousePos.y)) / ScrollAreaWidthY;
						isScroll = true;
					}
					m_cameraToPos.x += ScrollSpeed * ax * coef;
					m_cameraToPos.z += ScrollSpeed * ay * coef;
				}
			}else{
				m_updateStep = 0;
			}
			break;
		}

		// With factor 1 the lerp returns m_cameraToPos exactly, so the camera jumps to the target.
		float pos_par = 1f;
		transform.position = Vector3.Lerp(trgPos,m_cameraToPos,pos_par);
	}

	/// <summary>
	/// Only runs while m_isSetSpot is set, so a spot is always queued. Each frame, zoom, spot and
	/// progress move a fraction spd toward the front spot, so the approach slows exponentially. At
	/// speed 0.1 and 60 fps, m_spotPar passes 99 after 44 frames (100·(1 - 0.9^44) ≈ 99.03).
	/// </summary>
	void UpdateSpot()
	{
		SpotInfo spotInfo = m_cameraSpotQueue.Peek();
		float coef = Time.deltaTime / 0.016666668f;

		float spd = spotInfo.speed * coef;

		Vector3 oldSpot = GetCurrentSpot();
		Vector3 trgSpot = spotInfo.pos;

		m_zoomValue = Mathf.Lerp(m_zoomValue,spotInfo.zoom,spd);
		Vector3 resSpot = Vector3.Lerp(oldSpot,trgSpot,spd);
		resSpot.y = 0f;

		m_spotPar = Mathf.Lerp(m_spotPar,100f,spd);

		transform.position = GetCurrentPosFromSpot(resSpot);
		m_cameraToPos = gameObject.transform.position;

		float dis = spotInfo.speed;
		Vector3 lVec = trgSpot - oldSpot;

		// A spot finishes when the zoom is within 1 and the pre-step distance is under its speed
		// value, or when progress reached 99 or a reset was requested. OnCameraSpotEnd fires only
		// after the last spot.
		if(Mathf.Abs(spotInfo.zoom - m_zoomValue) < 1f || m_resetCurSpot || m_spotPar >= 99f){
			if(lVec.sqrMagnitude < (dis * dis) || m_resetCurSpot || m_spotPar >= 99f){
				m_spotPar = 0f;
				m_cameraSpotQueue.Dequeue();
				if(m_cameraSpotQueue.Count <= 0){
					BattleManager.Instance.BattleRoot.BroadcastMessage("OnCameraSpotEnd", SendMessageOptions.DontRequireReceiver);
					m_isSetSpot = false;
				}
				m_resetCurSpot = false;
			}
		}
	}

	void UpdateZoom(){

		// An AddZoom request overrides pinching and is consumed here; the flag is cleared at the
		// end, so each request lasts one frame.
		m_isZoomNow = m_isZoomNowGrobal;

		Vector3 oldSpot = GetCurrentSpot();
		float zoomDist = 0f;
		//Zoom変更時の補正を掛ける部分
		if(m_isZoomNowGrobal){
			m_zoomValue = m_addZoomValue;
			m_addZoomValue = 0f;
		}else if(!m_zoomLock){
			if(Input.touchCount >= 2){

				Vector2 touchA = Input.GetTouch(0).position;
				Vector2 touchB = Input.GetTouch(1).position;
				zoomDist = Vector2.Distance(touchA,touchB);
				
				// The first two-finger frame records the floor point under the pinch centre and
				// the baseline. While a height limit was hit, the baseline is re-captured every
				// frame so zoom continues from the clamped position.
				if(m_zoomPhase == 0){
					Vector2 center = touchA + (touchB - touchA) / 2f;
					m_zoomStartPointWorld = GetLandPosFromScreenPos(center);
					m_zoomStartCameraPos = transform.position;
					m_zoomValueOld = m_zoomValue;
					m_zoomDistOld = zoomDist;
					m_zoomPhase++;
				}else{
					if(m_isMaxYover || m_isMinYover){
						m_zoomStartCameraPos = transform.position;
						m_zoomValueOld = m_zoomValue;
						m_zoomDistOld = zoomDist;
					}
				}
				// With m_offMag 20, a start zoom of 10 and fingers spread to double their
				// distance, zoom becomes 20 - 10/2 = 15, which is closer.
				float par = zoomDist / m_zoomDistOld;
				float zoomValueAbs = m_offMag - m_zoomValueOld;
				float l0 = (zoomValueAbs / par - m_offMag)*-1f;
				m_zoomValue = l0;
				m_isZoomNow = true;
			}else{
				m_zoomPhase = 0;
			}
		}
		
		// If a height limit was hit, position is left to AdjustPosOnArea. Otherwise a pinch slides
		// the camera from its start position toward the pinched floor point, and other zooms keep
		// the same ground spot.
		if(!m_isMaxYover && !m_isMinYover){
			if(m_isZoomNow && !m_isZoomNowGrobal){
				Vector3 lVec = m_zoomStartPointWorld - transform.position;
				float distDif = m_zoomValue - m_zoomValueOld;
				Vector3 tr = m_zoomStartCameraPos + lVec.normalized * distDif;
				transform.position = tr;
			}else{
				transform.position = GetCurrentPosFromSpot(oldSpot);
			}

			m_cameraToPos = this.transform.position;
		}


		if(m_isZoomNow){
			m_manualZoomValue = m_zoomValue;
		}
		m_isZoomNowGrobal = false;

	}

	/// <summary>
	/// Does nothing while SetIgnoreMoveArea(true) is in effect. Otherwise it clamps height to the
	/// ZoomMin–ZoomMax range, then clamps x/z to the stage-corner bounds at that zoom, and resyncs
	/// the target, the zoom and the previous position.
	/// </summary>
	void AdjustPosOnArea()
	{
		bool isNearness = false;
		m_isAreaOverTrg = false;
		m_isAreaOverPrev = false;

		if(!m_ignoreMoveArea){
			

			Vector3 pos = this.transform.position;
			m_zoomValue = GetZoomValueFromCameraPos(pos);

			Vector3 maxPos = m_off - m_off.normalized * ZoomMax;
			m_isMaxYover = pos.y < maxPos.y;
			// The camera is pulled back along its last movement just far enough to reach the
			// limit. Previous y 5, current y 3 and limit 4 give rate 1/2, so it moves halfway
			// back. The tiny y value avoids dividing by zero.
			if(m_isMaxYover){
				Vector3 oldDist = m_prevAdjustPos - pos;
				if(oldDist.y == 0f){
					oldDist.y = 0.0001f;
				}
				float yDist = maxPos.y - pos.y;
				float rate = Mathf.Abs(yDist) / Mathf.Abs(oldDist.y);
				pos = pos + oldDist * rate;
				pos.y = maxPos.y;
				m_zoomValue = GetZoomValueFromCameraPos(pos);
				isNearness = true;
			}
			Vector3 minPos = m_off - m_off.normalized * ZoomMin;
			m_isMinYover = pos.y > minPos.y;
			if(m_isMinYover){
				Vector3 oldDist = m_prevAdjustPos - pos;
				if(oldDist.y == 0f){
					oldDist.y = 0.0001f;
				}
				float yDist = pos.y - minPos.y;
				float rate = Mathf.Abs(yDist) / Mathf.Abs(oldDist.y);
				pos = pos + oldDist * rate;
				pos.y = minPos.y;
				m_zoomValue = GetZoomValueFromCameraPos(pos);
				isNearness = true;
			}
			
			Vector3 zoommaxPos = GetCameraMaxZPosFromSpot(new Vector3(m_stageMaxX, 0f, m_stageMaxZ), m_zoomValue);
			Vector3 zoomminPos = GetCameraMinZPosFromSpot(new Vector3(m_stageMinX, 0f, m_stageMinZ), m_zoomValue);
			if(pos.x > zoommaxPos.x){
				isNearness = true;
			}
			if(pos.x < zoomminPos.x){
				isNearness = true;
			}
			if(pos.z > zoommaxPos.z){
				isNearness = true;
			}
			if(pos.z < zoomminPos.z){
				isNearness = true;
			}

			pos.x = Mathf.Min(pos.x,zoommaxPos.x);
			pos.x = Mathf.Max(pos.x,zoomminPos.x);
			pos.z = Mathf.Min(pos.z,zoommaxPos.z);
			pos.z = Mathf.Max(pos.z,zoomminPos.z);

			transform.position = pos;
			m_cameraToPos = this.transform.position;
			m_zoomValue = GetZoomValueFromCameraPos(transform.position);
			m_prevAdjustPos = transform.position;
		}
		m_isAreaOverTrg = isNearness && !m_isAreaOverPrev;
		m_isAreaOverPrev = isNearness;
	}

	/// <summary>
	/// Projects a screen point through the main camera onto BattleFloor; a miss within 1000 units
	/// logs an error and returns the world origin.
	/// </summary>
	Vector3 GetLandPosFromScreenPos(Vector2 _screenPos)
	{
		Ray ray = Camera.main.ScreenPointToRay(_screenPos);
		float distance = 1000;
		RaycastHit hit;
		int layerMask = 1 << LayerMask.NameToLayer("BattleFloor");
		if (Physics.Raycast (ray, out hit, distance, layerMask)) {
			return hit.point;
		}

		Debug.LogError("BattleFloorを広げてください");
		return Vector3.zero;
	}

	/// <summary>
	/// While an iTween runs, its object's position is added to the camera. Otherwise the tween
	/// object is zeroed and the camera eases 10% per frame toward m_cameraToPos.
	/// </summary>
	void UpdateTween()
	{
		if(m_tweenObj){
			if(m_tweenObj.GetComponent<iTween>()){
				transform.position += m_tweenObj.transform.position;
			}else{
				m_tweenObj.transform.position = Vector3.zero;
				transform.position = Vector3.Lerp(transform.position,m_cameraToPos ,0.1f);
			}
		}
	}

	/// <summary>
	/// Queued target: a ground point, a zoom, and a speed that serves both as the per-frame lerp
	/// fraction at 60 fps and as the arrival distance.
	/// </summary>
	public class SpotInfo
	{
		public Vector3 pos;
		public float zoom;
		public float speed;
		public SpotInfo(Vector3 _pos,float _zoom,float _speed){
			pos = _pos;
			zoom = _zoom;
			speed = _speed;
		}
	}
}
