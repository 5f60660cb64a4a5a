// Stand-in for the Unity engine's navigation (NavMesh, NavMeshAgent, NavMeshHit, NavMeshPath): the whole ground is walkable and paths are straight lines.
namespace UnityEngine
{
	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathPartial = 1,
		PathInvalid = 2
	}

	public enum ObstacleAvoidanceType
	{
		NoObstacleAvoidance = 0,
		LowQualityObstacleAvoidance = 1,
		MedQualityObstacleAvoidance = 2,
		GoodQualityObstacleAvoidance = 3,
		HighQualityObstacleAvoidance = 4
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public int mask { get; set; }
		public bool hit { get; set; }
	}

	public sealed class NavMeshPath
	{
		internal Vector3[] m_Corners = new Vector3[0];
		internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

		public NavMeshPath()
		{
		}

		public Vector3[] corners
		{
			get { return (Vector3[])m_Corners.Clone(); }
		}

		public NavMeshPathStatus status
		{
			get { return m_Status; }
		}

		public int GetCornersNonAlloc(Vector3[] results)
		{
			int n = System.Math.Min(results.Length, m_Corners.Length);
			System.Array.Copy(m_Corners, results, n);
			return n;
		}

		public void ClearCorners()
		{
			m_Corners = new Vector3[0];
			m_Status = NavMeshPathStatus.PathInvalid;
		}

		internal void SetStraight(Vector3 from, Vector3 to)
		{
			m_Corners = new Vector3[] { from, to };
			m_Status = NavMeshPathStatus.PathComplete;
		}
	}

	public sealed class NavMesh
	{
		public const int AllAreas = -1;

		public static float avoidancePredictionTime { get; set; } = 2f;
		public static int pathfindingIterationsPerFrame { get; set; } = 100;

		// A straight path from source to target: the stand-in has no obstacles.
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			if (path == null)
			{
				return false;
			}
			path.SetStraight(sourcePosition, targetPosition);
			return true;
		}

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			// maxDistance is ignored and sampling always succeeds at the source point, unlike
			// Unity, which returns false when no NavMesh lies within maxDistance.
			hit = new NavMeshHit();
			hit.position = sourcePosition;
			hit.normal = Vector3.up;
			hit.distance = 0f;
			hit.mask = areaMask;
			hit.hit = true;
			return true;
		}

		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit();
			hit.position = targetPosition;
			hit.normal = Vector3.up;
			hit.distance = Vector3.Distance(sourcePosition, targetPosition);
			hit.mask = areaMask;
			hit.hit = false;
			return false;
		}

		// No edges anywhere: the closest "edge" is the point itself.
		public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit();
			hit.position = sourcePosition;
			hit.normal = Vector3.up;
			hit.distance = 0f;
			hit.mask = areaMask;
			hit.hit = true;
			return true;
		}

		public static int GetAreaFromName(string areaName)
		{
			// Any name gives area 0 here, unlike Unity, which returns -1 for a name that is not
			// defined.
			return 0;
		}

		public static int GetNavMeshLayerFromName(string layerName)
		{
			return 0;
		}
	}

	// Moves its transform straight toward the destination at its speed, once per frame (Update is called by the frame loop).
	public sealed class NavMeshAgent : Behaviour
	{
		private Vector3 m_Destination;
		private bool m_HasPath;
		private bool m_Stopped;
		private Vector3 m_Velocity;
		private NavMeshPath m_Path = new NavMeshPath();

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public bool autoBraking { get; set; } = true;
		public bool autoRepath { get; set; } = true;
		public bool autoTraverseOffMeshLink { get; set; } = true;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float baseOffset { get; set; }
		public int avoidancePriority { get; set; } = 50;
		public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public int walkableMask { get; set; } = -1;
		public int areaMask
		{
			get { return walkableMask; }
			set { walkableMask = value; }
		}

		public bool pathPending
		{
			// This is always false because paths are set at once. In Unity a path may still be
			// computing right after SetDestination.
			get { return false; }
		}

		public bool isPathStale
		{
			get { return false; }
		}

		public bool isOnNavMesh
		{
			get { return true; }
		}

		public bool isOnOffMeshLink
		{
			get { return false; }
		}

		public bool hasPath
		{
			get { return m_HasPath; }
		}

		public NavMeshPathStatus pathStatus
		{
			get { return m_HasPath ? NavMeshPathStatus.PathComplete : m_Path.status; }
		}

		public Vector3 destination
		{
			get { return m_HasPath ? m_Destination : transform.position; }
			set { SetDestination(value); }
		}

		public Vector3 nextPosition
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Vector3 steeringTarget
		{
			get { return m_HasPath ? m_Destination : transform.position; }
		}

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public Vector3 desiredVelocity
		{
			get
			{
				if (!m_HasPath || m_Stopped)
				{
					return Vector3.zero;
				}
				Vector3 d = m_Destination - transform.position;
				return d.magnitude > 0f ? d.normalized * speed : Vector3.zero;
			}
		}

		// The straight-line distance left; Infinity-free (0) when there is no path, as Unity gives once arrived.
		public float remainingDistance
		{
			get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; }
		}

		public bool isStopped
		{
			get { return m_Stopped; }
			set
			{
				m_Stopped = value;
				if (value)
				{
					m_Velocity = Vector3.zero;
				}
			}
		}

		public NavMeshPath path
		{
			get
			{
				NavMeshPath copy = new NavMeshPath();
				copy.m_Corners = m_Path.m_Corners;
				copy.m_Status = m_Path.m_Status;
				return copy;
			}
			set
			{
				if (value == null || value.m_Corners.Length == 0)
				{
					ResetPath();
					return;
				}
				SetPath(value);
			}
		}

		public bool SetDestination(Vector3 target)
		{
			m_Destination = target;
			m_HasPath = true;
			m_Path.SetStraight(transform.position, target);
			return true;
		}

		public bool SetPath(NavMeshPath path)
		{
			if (path == null || path.m_Corners.Length == 0)
			{
				return false;
			}
			return SetDestination(path.m_Corners[path.m_Corners.Length - 1]);
		}

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			return NavMesh.CalculatePath(transform.position, targetPosition, walkableMask, path);
		}

		public void ResetPath()
		{
			m_HasPath = false;
			m_Velocity = Vector3.zero;
			m_Path.ClearCorners();
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			ResetPath();
			return true;
		}

		public void Move(Vector3 offset)
		{
			transform.position = transform.position + offset;
		}

		public void Stop()
		{
			isStopped = true;
		}

		public void Stop(bool stopUpdates)
		{
			isStopped = true;
		}

		public void Resume()
		{
			m_Stopped = false;
		}

		public bool FindClosestEdge(out NavMeshHit hit)
		{
			return NavMesh.FindClosestEdge(transform.position, out hit, walkableMask);
		}

		public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
		{
			return NavMesh.Raycast(transform.position, targetPosition, out hit, walkableMask);
		}

		public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
		{
			// This samples at the agent's own position and ignores maxDistance, unlike Unity,
			// which samples along the current path up to maxDistance.
			return NavMesh.SamplePosition(transform.position, out hit, maxDistance, areaMask);
		}

		public void CompleteOffMeshLink()
		{
		}

		private void Update()
		{
			if (!m_HasPath || m_Stopped)
			{
				m_Velocity = Vector3.zero;
				return;
			}
			Vector3 pos = transform.position;
			Vector3 to = m_Destination - pos;
			float dist = to.magnitude;
			if (dist <= 0.0001f)
			{
				// Arrived: the path is used up.
				m_HasPath = false;
				m_Velocity = Vector3.zero;
				m_Path.ClearCorners();
				return;
			}
			if (dist <= stoppingDistance)
			{
				// Within the stopping distance the agent stands but keeps its path.
				m_Velocity = Vector3.zero;
				return;
			}
			// The agent moves at full speed from the first frame and turns instantly.
			// Acceleration, angularSpeed, autoBraking, radius and avoidance are ignored, unlike in
			// Unity's agent.
			float step = speed * Time.deltaTime;
			Vector3 dir = to / dist;
			Vector3 next = step >= dist ? m_Destination : pos + dir * step;
			// With updatePosition false the agent never advances, since nextPosition is the
			// transform's position. Unity keeps moving its simulated position in that case.
			if (updatePosition)
			{
				transform.position = next;
			}
			m_Velocity = Time.deltaTime > 0f ? (next - pos) / Time.deltaTime : Vector3.zero;
			if (updateRotation)
			{
				Vector3 flat = new Vector3(dir.x, 0f, dir.z);
				if (flat.sqrMagnitude > 0.000001f)
				{
					transform.rotation = Quaternion.LookRotation(flat);
				}
			}
			m_Path.SetStraight(next, m_Destination);
		}
	}
}
