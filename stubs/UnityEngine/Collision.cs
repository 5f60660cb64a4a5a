// Stand-in for the Unity engine: UnityEngine.Collision (collision message argument).
using System;

namespace UnityEngine
{
	public class Collision
	{
		private Collider m_Collider;

		public Collision()
		{
		}

		internal Collision(Collider collider)
		{
			m_Collider = collider;
		}

		public Collider collider { get { return m_Collider; } }
	}
}
