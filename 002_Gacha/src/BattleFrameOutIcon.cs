/*
 * Keeps an off-screen marker for a 3D target on the 2D HUD layer. Each LateUpdate projects the
 * target through the main camera to screen space, then into the orthographic 2D camera's world,
 * and tests it against an inset screen rectangle. Inside that rectangle the Icons are hidden;
 * outside it, the point is pulled onto the border, the marker turns toward it, and OnAppear fires
 * on each change from hidden to shown.
 */
using UnityEngine;

public class BattleFrameOutIcon : MonoBehaviour
{
	private const float z_2d = -600f;
	
	public GameObject[] Icons;
	public Transform[] noRotates;
	
	public bool noDisappear;
	
	public bool doRotate = true;
	public float zOffset { get; set; }
	
	public Transform target;
	
	public float leftOffset;
	public float rightOffset;
	public float topOffset;
	public float buttomOffset;
	
	private Camera Camera2D;
	private Transform myTrans;
	
	private bool isActive;
	
	void Start () {
		Camera2D		= GameObject.FindGameObjectWithTag("2dCamera").GetComponent<Camera>();
		myTrans			= transform;
		
		if(!target){
			target = myTrans.parent;
		}
	}
	
	void LateUpdate () {
		
		if(!Camera.main){ return; }
		if(!Camera2D){ return; }
		Vector3 screenPos	= Camera.main.WorldToScreenPoint(target.position);
		// A z below zero means the target is behind the main camera, so x and y are negated before
		// the 2D conversion.
		if( screenPos.z < 0 ){
			screenPos.x *= -1;
			screenPos.y *= -1;
		}
		
		Vector3 world2Pos	= Camera2D.ScreenToWorldPoint(screenPos);
		
		float H					= Camera2D.orthographicSize;
		float W					= Camera2D.orthographicSize * Camera2D.aspect;
		// The rectangle is built around the origin, so it matches the view only while the 2D
		// camera is centred at x=0, y=0. Each offset moves one edge inward.
		Rect judge	= new Rect( -W+leftOffset , -H+buttomOffset , W*2-leftOffset-rightOffset , H*2-buttomOffset-topOffset );
		
		
		if(!noDisappear && judge.Contains( world2Pos )){
			foreach( GameObject obj in Icons ){ obj.SetActive(false); }
			
			isActive = false;
			return;
		}
		
		// For each edge the point is beyond, the point is scaled along the line from the origin
		// onto that edge, and the hit nearest the origin is kept. Example with W=5, H=3 and the
		// point at (-10,4): the left edge gives (-5,2) and the top edge gives (-7.5,3), so (-5,2)
		// wins.
		Vector2 point		= world2Pos;
		float minDist	= float.MaxValue;
		if( world2Pos.x <= judge.xMin){
			float rate	= Mathf.Abs(judge.xMin / world2Pos.x );
			Vector2 hitPos = new Vector2( judge.xMin , world2Pos.y*rate );
			if( hitPos.sqrMagnitude < minDist){
				point		= hitPos;
				minDist = hitPos.sqrMagnitude;
			}
		}
		
		if( world2Pos.x >= judge.xMax ){
			float rate	= Mathf.Abs(judge.xMax / world2Pos.x );
			Vector2 hitPos = new Vector2( judge.xMax , world2Pos.y*rate );
			if( hitPos.sqrMagnitude < minDist ){
				point	= hitPos;
				minDist = hitPos.sqrMagnitude;
			}
		}
		
		if( world2Pos.y <= judge.yMin ){
			float rate	= Mathf.Abs(judge.yMin / world2Pos.y );
			Vector2 hitPos = new Vector2( world2Pos.x*rate , judge.yMin );
			
			if( hitPos.sqrMagnitude < minDist ){
				point	= hitPos;
				minDist = hitPos.sqrMagnitude;
			}
		}
		
		
		if( world2Pos.y >= judge.yMax ){
			float rate	= Mathf.Abs(judge.yMax / world2Pos.y );
			Vector2 hitPos = new Vector2( world2Pos.x*rate , judge.yMax );
			
			if( hitPos.sqrMagnitude < minDist ){
				point	= hitPos;
				minDist = hitPos.sqrMagnitude;
			}
		}
		
		world2Pos.x	= point.x;
		world2Pos.y	= point.y;
		world2Pos.z	= 0;
		
		if(doRotate){
			// z is zeroed first so the marker's up axis points from the centre toward the border
			// point. The noRotates children are then reset to world identity.
			myTrans.rotation = Quaternion.FromToRotation(Vector3.up , world2Pos);
			
			foreach( Transform rotate in noRotates ){ rotate.rotation = Quaternion.identity;}
		}
		
		world2Pos.z = z_2d + zOffset;
		myTrans.position = world2Pos;
		
		// isActive starts false, so OnAppear also fires on the first frame the marker is shown.
		if(!isActive){
			OnAppear();
			isActive = true;
		}
		
		foreach( GameObject obj in Icons ){ obj.SetActive(true); }
	
	}
	
	protected virtual void OnAppear(){}
	
}
