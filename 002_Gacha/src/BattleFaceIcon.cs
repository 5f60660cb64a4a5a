/*
 * Runs one HUD face icon per player robot: it shows HP and skill gauges, a low-HP alert and a
 * skill-ready flash, and turns taps and drags into robot commands. Awake registers the icon in a
 * shared static list and builds a four-vertex quad mesh, and Start places it in a row by the
 * robot's index in PlayerRoboList. A tap selects the robot and points the camera at it, while
 * dragging moves the icon and releasing raycasts from the drop point onto the floor to set a move
 * destination and an optional lock-on. A release that hits the floor also spawns a marker and
 * starts DrawLine, which shows and fades the quad from robot to target. UpdatePos sets the icon
 * position as the sum of base, drag and shake offsets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleFaceIcon : BattleButton {

	private enum STATE{
		IDLE,
		TOUCH,
		DRAG,
		RELEASE
	}
	
	//Instance
	private static List<BattleFaceIcon> instanceList = new List<BattleFaceIcon>( 15 );

	public GameObject LineEndPrefab;

	//Script Property
	public Transform IconTrans;
	public BattlePlayerRobo Robo;

	public SsSprite CharFrame;
	public SsSprite CharBG;
	private GameObject CharFace;
	public SsSprite HPGauge;
	public SsSprite SPGauge;
	public SsSprite GaugeFrame;
	public SsSprite SkillOK;
	
	//UI
	private Mesh lineMesh;
	private Vector3[] vertices;
	private Vector2[] uvs;
	private int[] triangles;
	private Renderer myLineRenderer;
	private Renderer SkillOKRenderer;
	private Material myLineMaterial;
	
	//Cache
	private Camera Camera3D;
	private BattleCamera battleCamera;
	private Vector3 basePosition;
	private Vector3 dragOffset;
	private Vector3 shakeOffset; 
	private bool lineEnable = false;
	private GameObject TargetEffect;

	//state
	private STATE state = STATE.IDLE;
	private bool isRedAlert = false;
	private bool isSkillOK = false;
	private Vector2 TouchStartPos;
	
	/// <summary>
	/// Squared so it can be compared with sqrMagnitude without a square root; the drag threshold is
	/// 20 units.
	/// </summary>
	private float DragTHSq = 20f * 20f;
	
	private IEnumerator lineDrawCoroutine = null;
	private bool isOnShake = false;
	
	//flag
	public bool enableButton { get; set; }
	
	/// <summary>
	/// A disabled icon also stops getting Update, so its gauges freeze along with its input.
	/// </summary>
	public static void EnableAll(bool enable){
		foreach( BattleFaceIcon instance in instanceList ) {
			instance.enabled = enable;
		}	
	}
	
	protected override void Awake (){
		base.Awake();
		instanceList.Add(this);
		
		Camera3D = Camera.main;
		battleCamera = Camera3D.GetComponent<BattleCamera>();
		
		//line mesh
		lineMesh = new Mesh();
		MeshFilter lineMeshFilter = GetComponent<MeshFilter>();
		lineMeshFilter.sharedMesh = lineMesh;
		lineMeshFilter.sharedMesh.name = "lineMesh";
		
		vertices = new Vector3[4];
		// Two triangles over vertices 0 and 2 at the line start and 1 and 3 at the end, as
		// DrawLine fills them.
		triangles = new int[]{0,1,2,2,1,3};
		uvs = new Vector2[4];
		
		lineMesh.vertices = vertices;
		lineMesh.uv = uvs;		
		lineMesh.triangles = triangles;
		
		myLineRenderer = GetComponent<Renderer>();
		myLineMaterial = myLineRenderer.sharedMaterial;
		
		SkillOKRenderer = SkillOK.renderer;
		
		enableButton = true;
	}
	
	private void OnDestroy (){
		instanceList.Remove(this);
		
		if ( IconTrans ){
			Destroy(IconTrans.gameObject);
		}
	}


	protected override void Start () {
		base.Start();
		
		IconTrans.parent = HudLayoutManager.Instance.GetFaceIconArea();
		
		int sortNum = BattleManager.Instance.PlayerRoboList.IndexOf(Robo.gameObject);
		int sortTotal = BattleManager.Instance.PlayerRoboList.Count;
		float unitInterval = 70; //icon size = 70
		// Centres the row on x = 0: with 3 robots and a 70 spacing, indices 0, 1 and 2 get x =
		// -70, 0 and 70.
		basePosition = new Vector3( -(sortTotal-1)*unitInterval/2+sortNum * unitInterval, 150f, -15);
		IconTrans.localPosition = basePosition;

		//--------キャラ顔--------
		int type = (int)Robo.AttackType;
		CharFrame.AnimFrame = type;
		
		CharFace = new GameObject("faceicon_chr_chr_ssa");
		CharFace.layer = LayerMask.NameToLayer("Battle2D");
		CharFace.transform.parent = IconTrans;
		CharFace.transform.localPosition = new Vector3(0,0,1);
		CharFace.transform.localRotation = Quaternion.identity;
		CharFace.transform.localScale = new Vector3(0.6f,0.6f,0.6f);

		SsSprite facespr = CharFace.AddComponent<SsSprite>();			
		facespr.Animation = SsAssetBundleManager.GetAnimation("faceicon_chr_chr_ssa");
		facespr.AnimFrame = DrawIcon.GetPilotIconId(Robo.PilotId, Robo.PilotRarity);
		facespr.PlayAtStart = false;
		facespr.Pause();
		facespr.UpdateAlways();
		
		UpdateRect();
	}
	
	protected override void Update (){
		//disable or enable Button
        if( enableButton ){
			base.Update();
        }
		// HP is drawn as lost HP: full HP gives frame 0 and zero HP gives the end frame; skill
		// charge is clamped to 0..1 first.
		HPGauge.AnimFrame = HPGauge._endAnimeFrame * (1f-Robo.HP_RATE);
		SPGauge.AnimFrame = Mathf.Clamp01( Robo.SkillChargeRate ) * HPGauge._endAnimeFrame;

		//ゲージのアニメ
		bool isHPAlert = ( Robo.HP_RATE < 0.2f );
		// Acts only when the alert state changes, so the frame animation is not restarted every
		// frame.
		if ( isHPAlert != isRedAlert ){
			//re play
			if ( isHPAlert ){
				GaugeFrame.Play();
			} else {
				GaugeFrame.Pause();
				GaugeFrame.AnimFrame = 0;
			}
			isRedAlert = isHPAlert;
		}
		
		bool isSkillReady = ( Robo.SkillChargeRate >= 1 );
		if ( isSkillReady ){
			// Cycles frames 10 to 39 at 30 per second; for example Time.time 1.5 gives 45 % 30 =
			// 15, so frame 25.
			SkillOK.AnimFrame = ( (int)(Time.time*30f) % 30 ) + 10; 
			SkillOKRenderer.enabled = true;
		} else {
			SkillOKRenderer.enabled = false;
		}
		isSkillOK = isSkillReady;
		
		//--
		if ( TargetEffect ){
			TargetEffect.layer = Robo.gameObject.layer;
			//hide target effect
			TargetEffect.renderer.enabled = Robo.IsActivePlayer();
		}

		//--
		if ( myLineRenderer ){
			myLineRenderer.gameObject.layer = Robo.gameObject.layer;
			if ( lineEnable ){
				//hide target line
				myLineRenderer.enabled = ( Robo.IsActivePlayer() && TargetEffect && TargetEffect.renderer.enabled );
			}
		}
		


	}
	
	protected override void UpdateRect (){
		
		// A 70 by 90 rectangle centred on the icon's world position.
		touchRect.Set( IconTrans.position.x - 35, IconTrans.position.y - 45, 70, 90 );
	}

	protected override void OnTouch ( Vector2 pos  ){
		base.OnTouch( pos );
		
		TouchStartPos = pos;
		dragOffset = Vector3.zero;
		state = STATE.TOUCH;
	}

	protected override void OnSwipe ( bool isInButton, Vector2 pos ){
		base.OnSwipe( isInButton, pos);
		
		//ドラッグしたかどうかの判定
		Vector2 diff = pos - TouchStartPos;
		// For example a move of (15, 15) has squared length 450, above 400, so the touch becomes a
		// drag and selects this robot.
		if ( state == STATE.TOUCH && diff.sqrMagnitude > DragTHSq ){
			//ドラッグしたら切替
			state = STATE.DRAG;
			BattleManager.Instance.SetActivePlayer(Robo);
		}
		
		if ( state == STATE.DRAG ){
			// The icon follows the finger, and its depth shifts by -50 while it is dragged.
			dragOffset = new Vector3(diff.x, diff.y, -50);
			UpdatePos();
		}
	}

	protected override void OnRelease ( bool isInButton, Vector2 pos ){
		base.OnRelease( isInButton, pos);
		
		// A touch that never became a drag counts as a tap; it returns before any raycast, and it
		// does nothing during a reinforcement pause.
		if ( state == STATE.TOUCH ){
			if ( !BattleManager.Instance.IsPause(PauseType.Reinforce) ){
				BattleManager.Instance.SetActivePlayer(Robo);
				battleCamera.SetSpot( Robo.transform.position, battleCamera.GetCurrentZoom(), 0.1f);
			}
			state = STATE.IDLE;
			return;
		}
		
		// The icon snaps back to its row slot before the drop point is used.
		dragOffset = Vector2.zero;
		UpdatePos();

		// The drop point goes from HUD world space to screen space, then a ray from the 3D camera
		// finds the floor under it.
		var screenPoint = HudCam.WorldToScreenPoint(pos);
		Ray ray = Camera3D.ScreenPointToRay( screenPoint );
		RaycastHit hit;

		int layer = 1 << LayerMask.NameToLayer("BattleFloor");
		float maxDistance = 1000f;
		
		if ( Physics.Raycast( ray, out hit, maxDistance, layer ) ){
			// Floor hits at a height of 0.2 or more are ignored.
			if ( hit.point.y < 0.2f ){
				//ナビメッシュ上にタッチしているかによらず、レイの交点を目標に移動させる
				Robo.SetMoveDestination(hit.point);
				
				// Looks for an enemy within 1.5 of the drop point; enemies flagged IsDisableRockon
				// are dropped so the robot only moves.
				BattleChara Target = BattleManager.Instance.GetTouchEnemy(screenPoint, 1.5f, false, false);
				if ( Target && Target is BattleRobo && (Target as BattleRobo).IsDisableRockon ) {
					Target = null;
				}
				if ( Target ){
					BattleManager.Instance.SetTouchEnemyCache(Target);
					BattleManager.Instance.SetActivePlayer(Robo);
					Robo.RockOn(Target.gameObject);
				}


				//移動先のマーキング
				Vector3 endPos = hit.point;
				endPos.y = 0.5f;
				// The old marker is removed so each icon keeps at most one.
				if ( TargetEffect ) Spawner.Destroy(TargetEffect);
				TargetEffect = Spawner.Spawn( LineEndPrefab, endPos, Quaternion.identity );

				//移動先までの線
				if ( lineDrawCoroutine != null ) StopCoroutine(lineDrawCoroutine);
				lineDrawCoroutine = DrawLine( Robo.transform.position, endPos, 1f, (Target)?true:false );
				StartCoroutine(lineDrawCoroutine);
			}
		}
		
		state = STATE.IDLE;
	}
	
	private IEnumerator DrawLine( Vector3 start, Vector3 end, float sec, bool lockon ){
		Vector3 lineDir = (end-start);
		// Crossing with up gives a horizontal side vector, and scaling it to 1.1 makes the quad
		// 2.2 wide.
		Vector3 widthVec = Vector3.Cross(lineDir, Vector3.up);
		
		widthVec = widthVec.normalized * 1.1f;
        vertices = lineMesh.vertices;
		uvs = lineMesh.uv;
		
		vertices[0] = start + widthVec;
		vertices[1] = end + widthVec;
		vertices[2] = start - widthVec;
		vertices[3] = end - widthVec;
		
		// The texture repeats once per 35.2 units of line, so a 70.4-unit line gets a uv length of
		// 2.
		float uvlength = lineDir.magnitude/1.1f/4f/2f/4f;
		//UVは 画像上でのUV座標(0-1) 1つあたり1/4*1/2に収めないと次の画像が映り込む
		uvs[0] = new Vector3(0, 0.099999994f);
		uvs[1] = new Vector3(uvlength, 0.099999994f);
		uvs[2] = new Vector3(0, 0.4f);
		uvs[3] = new Vector3(uvlength, 0.4f);
        
		
		lineMesh.vertices = vertices;
		lineMesh.uv = uvs;
		lineMesh.RecalculateBounds();
		
		myLineRenderer.enabled = true;
		lineEnable = true;
		float dispTime = 0f;
		
		while( dispTime < sec ) {
			dispTime += Time.deltaTime;
			
			Vector4 color = myLineMaterial.GetVector("_Color");
			// Alpha is set to -2 × elapsed time, so it reaches -2 after one second.
			color.w = - dispTime * 2f;
			myLineMaterial.SetVector("_Color",color);
			
			if( lockon && myLineRenderer.enabled){
				myLineMaterial.SetTexture("_MainTex", Robo.MoveTrail.redTexLine);
				myLineMaterial.SetTexture("_LineTex", Robo.MoveTrail.redTexLine2);
				Robo.MoveTrail.PointMaterial.SetTexture("_MainTex", Robo.MoveTrail.redTexLine);
			}
            //ポーズしたときに一瞬線が消えてしまう　dispTimeがseqを超えて戻らない
            if ( dispTime >= sec && Pauser.CurPauseTypeGrobal != PauseType.None ) {
                dispTime = 0f;
            }
			
			yield return null;
		}

        // Puts back the blue textures that the lock-on branch replaced.
        if ( lockon ){
			myLineMaterial.SetTexture("_MainTex", Robo.MoveTrail.blueTexLine);
			myLineMaterial.SetTexture("_LineTex", Robo.MoveTrail.blueTexLine2);
        }
		myLineRenderer.enabled = false;
		lineEnable = false;
	}

	public override void Reset(){
		base.Reset();
		
		// Clears the drag and shake offsets so the icon returns to its row slot.
		dragOffset = Vector2.zero;
		shakeOffset = Vector3.zero;
		UpdatePos();
	}

	
	/// <summary>
	/// Removes the destination marker and puts the trail point texture back to blue.
	/// </summary>
	public void Goal(){
		if ( TargetEffect ){
			Robo.MoveTrail.PointMaterial.SetTexture("_MainTex", Robo.MoveTrail.blueTexLine);
			Spawner.Destroy(TargetEffect);
			TargetEffect = null;
		}
	}
	
	public void	ResetTarget(){
		if ( TargetEffect ){
			Robo.MoveTrail.PointMaterial.SetTexture("_MainTex", Robo.MoveTrail.blueTexLine);
			Spawner.Destroy(TargetEffect);
			TargetEffect = null;
		}
	}
	
	/// <summary>
	/// Shows the icon as dead: HP gauge at its end frame, face and background greyed by a shader
	/// swap, alert stopped, skill flash hidden, and any offsets and marker cleared.
	/// </summary>
	public void	OnDead(){
		HPGauge.AnimFrame = HPGauge._endAnimeFrame;
		SPGauge.AnimFrame = 0;
		foreach (Material mat in CharFace.renderer.materials)
		{
			mat.shader = Shader.Find("SsMask/NonColorMixAlphaGray");
		}
		foreach (Material mat in CharBG.renderer.materials)
		{
			mat.shader = Shader.Find("SsMask/NonColorMixAlphaGray");
		}
		
		GaugeFrame.Pause();
		GaugeFrame.AnimFrame = 0;
		
		SkillOK.gameObject.SetActive(false);
		
		Reset();
		Goal();
	}

    public void OnDamage(){
		// Ignores damage during a running shake so shakes don't stack, and skips inactive objects
		// because they cannot start coroutines.
		if ( isOnShake ) return;
		if ( !gameObject.activeInHierarchy ) return;
         
        isOnShake = true;
        StartCoroutine( Shaker(0.25f, 4f, ()=>{ isOnShake = false; } ));
    } 
	
    /// <summary>
    /// Every 0.025 s the icon jumps to a random point within width of its slot. Each step takes
    /// only one frame's deltaTime off time, so at 60 fps a 0.25 s shake lasts about 15 steps.
    /// </summary>
    public IEnumerator Shaker( float time, float width, System.Action endCallBack  ) {
        
        while( time > 0f ) {

			shakeOffset = UnityEngine.Random.insideUnitCircle * width;
			UpdatePos();

			yield return new WaitForSeconds(0.025f);

			time -= Time.deltaTime;
        }
        
        shakeOffset = Vector3.zero;
        UpdatePos();
        
        endCallBack();
    }

	/// <summary>
	/// The only place that combines the three offsets.
	/// </summary>
	private void UpdatePos(){
		IconTrans.localPosition = basePosition + dragOffset + shakeOffset;
	}
}
