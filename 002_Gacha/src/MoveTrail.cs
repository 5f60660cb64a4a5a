/*
 * Draws a trail that follows a swipe across the floor and records sampled points into a queue
 * owned by the caller. Attach clears the trail and starts tracking. Update follows the touch until
 * it is released or the time runs out, then saves the final point and shows the end marker.
 * Rock-on freezes the trail's position and tints it. Goal clears the trail and ends the move.
 */
using UnityEngine;
public class MoveTrail : MonoBehaviour
{
	public GameObject EndPoint;

	public float PosSaveItvl;

	public float ReturnDistFromWall;

	private BattlePlayerRobo m_player;

	private TrailRenderer m_trailRenderer;

	private bool m_isAttach;

	private float m_attachCnt;

	private float m_attachTime;

	private bool m_isStart;

	private float m_posSaveCnt;

	private System.Collections.Generic.Queue<Vector3> m_swipePosQueue;

	private bool m_isHitWall;

	private bool m_isHitWallTrg;

	private Vector3 m_wallHitPos = new Vector3(0f, 0f, 0f);

	private bool m_isTrailReset;

	private RaycastHit m_rayHitCash = default(RaycastHit);

	private bool m_isRockon;

	private int m_layerPrevPause;

	private Color m_defColor;

	private Color m_rockOnColor = new Color32(byte.MaxValue, 30, 90, 128);

	private void Start()
	{
		this.m_trailRenderer = base.GetComponent<TrailRenderer>();
		// The starting tint is kept so that OnRockonExit and OnDestroy can put it back on the
		// renderer's material.
		this.m_defColor = this.m_trailRenderer.material.GetColor("_TintColor");
	}

	private void Update()
	{
		if (this.m_isAttach)
		{
			if (this.m_attachCnt >= this.m_attachTime || !BattleTouch.IsTouchScreen())
			{
				this.DispEndPoint(true);
				this.SavePos(base.gameObject.transform.position);
				this.m_attachCnt = 0f;
				this.m_isAttach = false;
			}
			else
			{
				this.UpdatePos();
				this.m_attachCnt += Time.deltaTime;
			}
		}
		this.UpdateEndPoint();
	}

	private void OnDestroy()
	{
		this.m_trailRenderer.material.SetColor("_TintColor", this.m_defColor);
	}

	public void Attach(BattlePlayerRobo _player, float _attachTime, ref System.Collections.Generic.Queue<Vector3> _posQueue)
	{
		// A negative time clears the existing trail. UpdatePos raises the time to float.MaxValue
		// after the next floor hit, so the new trail starts without the previous one.
		this.m_trailRenderer.time = -1f;
		this.m_trailRenderer.enabled = true;
		this.m_isTrailReset = false;
		this.m_player = _player;
		base.gameObject.transform.position = _player.gameObject.transform.position;
		this.m_attachTime = _attachTime;
		// The queue is stored, not copied. Points enqueued here appear in the caller's queue.
		this.m_swipePosQueue = _posQueue;
		this.m_isHitWall = false;
		this.m_isHitWallTrg = false;
		this.m_isStart = true;
		this.m_isAttach = true;
		this.DispEndPoint(false);
		this.OnRockonExit();
	}

	public void Goal()
	{
		if (this.m_isStart)
		{
			this.DispEndPoint(false);
			this.OnRockonExit();
			// A time of zero makes the trail vanish.
			this.m_trailRenderer.time = 0f;
			this.m_isStart = false;
			this.m_isAttach = false;
		}
	}

	public void SetDisp(bool isDisp)
	{
		if (this.m_isStart)
		{
			this.m_trailRenderer.enabled = isDisp;
			// Hiding always hides the end marker. Showing brings the marker back only when the
			// swipe has finished.
			if (!isDisp || !this.m_isAttach)
			{
				this.DispEndPoint(isDisp);
			}
		}
	}

	public bool IsAttach()
	{
		return this.m_isAttach;
	}

	public bool IsRockon()
	{
		return this.m_isRockon;
	}

	public bool IsMove()
	{
		return this.m_isStart;
	}

	/// <summary>
	/// Points are dropped while m_isHitWall is set.
	/// </summary>
	protected void SavePos(Vector3 _pos)
	{
		if (this.m_isHitWall)
		{
			return;
		}
		this.m_swipePosQueue.Enqueue(_pos);
	}

	protected void UpdatePos()
	{
		if (this.m_trailRenderer.time < 0f && this.m_isTrailReset)
		{
			this.m_trailRenderer.time = 3.40282347E+38f;
			this.m_isTrailReset = false;
		}
		Vector3 position = base.gameObject.transform.position;
		Vector3 touchPos = BattleTouch.GetTouchPos();
		Ray ray = Camera.main.ScreenPointToRay(touchPos);
		float maxDistance = 1000f;
		int mask = 1 << LayerMask.NameToLayer("BattleFloor");
		bool isFloorHit = false;
		mask |= 1 << LayerMask.NameToLayer("BattleItem");
		mask |= 1 << LayerMask.NameToLayer("BattleCamp");
		// The camp touch colliders are enabled only for this raycast so that camps, together with
		// items and walls, can block it. Only a floor hit below 0.2 counts.
		this.m_player.BattleManager.PlayerCamp.TouchCol.GetComponent<Collider>().enabled = true;
		foreach (BattleCamp camp in this.m_player.BattleManager.EnemyCampList)
		{
			camp.TouchCol.GetComponent<Collider>().enabled = true;
		}
		mask |= 1 << LayerMask.NameToLayer("BattleWall");
		if (Physics.Raycast(ray, out this.m_rayHitCash, maxDistance, mask) && this.m_rayHitCash.point.y < 0.2f && this.m_rayHitCash.collider.gameObject.layer == LayerMask.NameToLayer("BattleFloor"))
		{
			isFloorHit = true;
		}
		this.m_player.BattleManager.PlayerCamp.TouchCol.GetComponent<Collider>().enabled = false;
		foreach (BattleCamp camp in this.m_player.BattleManager.EnemyCampList)
		{
			camp.TouchCol.GetComponent<Collider>().enabled = false;
		}
		if (isFloorHit)
		{
			position = this.m_rayHitCash.point;
			// Trail points are kept at a fixed height of 1.
			position.y = 1f;
			this.m_isTrailReset = true;
		}
		// When the touch first misses the floor, the last floor position is saved and the wall
		// flags are set. On the next frame that reaches the else branch, m_isHitWallTrg clears
		// both flags.
		if (!isFloorHit && !this.m_isHitWall)
		{
			this.SavePos(position);
			this.m_wallHitPos = position;
			this.m_isHitWall = true;
			this.m_isHitWallTrg = true;
		}
		else
		{
			if (this.m_isHitWallTrg)
			{
				this.m_isHitWallTrg = false;
				this.m_isHitWall = false;
			}
			// Points are sampled every PosSaveItvl seconds. The frame that saves resets the
			// counter without adding that frame's deltaTime.
			if (this.m_posSaveCnt >= this.PosSaveItvl)
			{
				this.SavePos(position);
				this.m_posSaveCnt = 0f;
			}
			else
			{
				this.m_posSaveCnt += Time.deltaTime;
			}
		}
		// While locked on, the trail object does not move, but sampling continues.
		if (!this.m_isRockon)
		{
			base.gameObject.transform.position = position;
		}
	}

	protected void UpdateEndPoint()
	{
		this.EndPoint.transform.position = base.gameObject.transform.position;
		this.EndPoint.transform.position += Vector3.up * 0.1f;
	}

	protected void DispEndPoint(bool isDisp)
	{
		// The end marker is never shown while locked on.
		if (isDisp && this.IsRockon())
		{
			return;
		}
		this.EndPoint.SetActive(isDisp);
	}

	public void OnRockonEnter()
	{
		if (!this.m_isRockon)
		{
			this.m_isRockon = true;
			this.m_trailRenderer.material.SetColor("_TintColor", this.m_rockOnColor);
		}
	}

	public void OnRockonExit()
	{
		if (this.m_isRockon)
		{
			this.m_isRockon = false;
			this.m_trailRenderer.material.SetColor("_TintColor", this.m_defColor);
		}
	}

	/// <summary>
	/// These methods are receivers for the OnPause and OnResume messages, and their bodies are
	/// empty.
	/// </summary>
	public void OnPause(PauseType type)
	{
	}

	public void OnResume(PauseType type)
	{
	}
}
