// Stand-in for the Unity engine's NetworkView: names a GameObject across the peers by its viewID and sends RPCs to the object with the same viewID on the other side (through Network).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class NetworkView : Behaviour
	{
		// Every NetworkView made in this process; destroyed ones are dropped when met.
		private static readonly List<NetworkView> s_Views = new List<NetworkView>();

		private NetworkViewID m_ViewID;

		public NetworkView()
		{
			Register(this);
		}

		public NetworkViewID viewID
		{
			get { return m_ViewID; }
			set { m_ViewID = value; }
		}

		public Component observed { get; set; }
		public NetworkStateSynchronization stateSynchronization { get; set; } = NetworkStateSynchronization.ReliableDeltaCompressed;
		public int group { get; set; }

		public NetworkPlayer owner
		{
			get { return m_ViewID.owner; }
		}

		public bool isMine
		{
			get { return m_ViewID.isMine; }
		}

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			Network.SendRPC(this, name, (int)mode, -1, args);
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			Network.SendRPC(this, name, -1, target.index, args);
		}

		public bool SetScope(NetworkPlayer player, bool relevancy)
		{
			return true;
		}

		public static NetworkView Find(NetworkViewID viewID)
		{
			List<NetworkView> found = FindAll(viewID);
			return found.Count > 0 ? found[0] : null;
		}

		private static void Register(NetworkView view)
		{
			lock (s_Views)
			{
				if (!s_Views.Contains(view))
				{
					s_Views.Add(view);
				}
			}
		}

		// A view copied by Instantiate (field by field, without its constructor) registers when it wakes.
		private void Awake()
		{
			Register(this);
		}

		internal static List<NetworkView> FindAll(NetworkViewID viewID)
		{
			List<NetworkView> result = new List<NetworkView>();
			if (viewID.m_ID == 0)
			{
				return result;
			}
			lock (s_Views)
			{
				for (int i = s_Views.Count - 1; i >= 0; i--)
				{
					NetworkView v = s_Views[i];
					if (v == null)
					{
						// Destroyed (compares equal to null).
						s_Views.RemoveAt(i);
						continue;
					}
					if (v.m_ViewID == viewID && (object)v.gameObject != null)
					{
						result.Add(v);
					}
				}
			}
			result.Reverse();
			return result;
		}
	}
}
