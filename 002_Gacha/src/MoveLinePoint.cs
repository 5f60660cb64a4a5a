/*
 * Draws a line from a player robot to a marker that follows the touch point on the floor. Attach
 * starts tracking. Update moves the marker while the touch lasts and keeps both line ends current.
 * Goal hides the line. SetDisp has an effect only between Attach and Goal.
 */
using UnityEngine;
public class MoveLinePoint : MonoBehaviour
{
	public GameObject EndPoint;

	public bool DispEndPoint;

	private LineRenderer m_lineRenderer;

	private BattlePlayerRobo m_player;

	private bool m_isAttach;

	private float m_attachCnt;

	private float m_attachTime;

	private bool m_isStart;

	private RaycastHit m_rayHitCash = default(RaycastHit);

	private void Start()
	{
		this.m_lineRenderer = base.GetComponent<LineRenderer>();
		if (!this.DispEndPoint)
		{
			this.EndPoint.SetActive(false);
		}
	}

	private void Update()
	{
		if (this.m_isAttach)
		{
			// Tracking stops when the time runs out or when the touch is released. After that, the
			// marker stays where it is and the line keeps following the player.
			if (this.m_attachCnt >= this.m_attachTime || !BattleTouch.IsTouchScreen())
			{
				this.m_attachCnt = 0f;
				this.m_isAttach = false;
			}
			else
			{
				this.UpdatePos();
				this.m_attachCnt += Time.deltaTime;
			}
		}
		if (this.m_player)
		{
			this.m_lineRenderer.SetPosition(0, this.m_player.gameObject.transform.position);
			this.m_lineRenderer.SetPosition(1, base.gameObject.transform.position);
		}
		this.UpdateEndPoint();
	}

	/// <summary>
	/// The default time is float.MaxValue, so with no argument only releasing the touch ends
	/// tracking.
	/// </summary>
	public void Attach(BattlePlayerRobo _player, float _attachTime = 3.40282347E+38f)
	{
		this.m_player = _player;
		base.gameObject.transform.position = _player.gameObject.transform.position;
		this.m_attachTime = _attachTime;
		this.m_isStart = true;
		this.m_isAttach = true;
		this.m_lineRenderer.SetPosition(0, this.m_player.gameObject.transform.position);
		this.m_lineRenderer.SetPosition(1, base.gameObject.transform.position);
		this.SetDisp(true);
	}

	public void Goal()
	{
		if (this.m_isStart)
		{
			this.SetDisp(false);
			this.m_isStart = false;
			this.m_isAttach = false;
		}
	}

	public void SetDisp(bool isDisp)
	{
		if (this.m_isStart)
		{
			this.m_lineRenderer.enabled = isDisp;
			if (this.DispEndPoint)
			{
				this.EndPoint.SetActive(isDisp);
			}
		}
	}

	public bool IsAttach()
	{
		return this.m_isAttach;
	}

	protected void UpdatePos()
	{
		Vector3 touchPos = BattleTouch.GetTouchPos();
		Ray ray = Camera.main.ScreenPointToRay(touchPos);
		float maxDistance = 1000f;
		int mask = 1 << LayerMask.NameToLayer("BattleFloor");
		bool isFloorHit = false;
		mask |= 1 << LayerMask.NameToLayer("BattleWall");
		// Walls are in the mask so that they block the ray. The marker moves only when the first
		// hit is on the floor layer and below a height of 0.1. Otherwise it keeps its last
		// position.
		if (Physics.Raycast(ray, out this.m_rayHitCash, maxDistance, mask) && this.m_rayHitCash.point.y < 0.1f && this.m_rayHitCash.collider.gameObject.layer == LayerMask.NameToLayer("BattleFloor"))
		{
			isFloorHit = true;
		}
		if (isFloorHit)
		{
			base.gameObject.transform.position = this.m_rayHitCash.point;
			// The marker sits 1 unit above the floor hit.
			base.gameObject.transform.Translate(0f, 1f, 0f);
		}
	}

	protected void UpdateEndPoint()
	{
		if (!this.DispEndPoint)
		{
			return;
		}
		this.EndPoint.transform.position = base.gameObject.transform.position;
		this.EndPoint.transform.position += Vector3.up * 0.1f;
	}
}
