// Stand-in for the Unity engine: UnityEngine.Rigidbody (keeps its settings; no simulation, the game only makes bodies kinematic).
using System;

namespace UnityEngine
{
	public sealed class Rigidbody : Component
	{
		private bool m_IsKinematic;

		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
	}
}
