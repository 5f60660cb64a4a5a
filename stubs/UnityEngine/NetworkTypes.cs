// Stand-in for the Unity engine's legacy networking value types and enums (RPC attribute, RPCMode, NetworkPlayer, NetworkViewID, NetworkMessageInfo, peer/error/disconnect/reachability enums).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class RPC : Attribute
	{
		public RPC()
		{
		}
	}

	public enum RPCMode
	{
		Server = 0,
		Others = 1,
		OthersBuffered = 5,
		All = 2,
		AllBuffered = 6
	}

	public enum NetworkPeerType
	{
		Disconnected = 0,
		Server = 1,
		Client = 2,
		Connecting = 3
	}

	public enum NetworkConnectionError
	{
		NoError = 0,
		RSAPublicKeyMismatch = 21,
		InvalidPassword = 23,
		ConnectionFailed = 15,
		TooManyConnectedPlayers = 18,
		ConnectionBanned = 22,
		AlreadyConnectedToServer = 16,
		AlreadyConnectedToAnotherServer = -1,
		CreateSocketOrThreadFailure = -2,
		IncorrectParameters = -3,
		EmptyConnectTarget = -4,
		InternalDirectConnectFailed = -5,
		NATTargetNotConnected = 69,
		NATTargetConnectionLost = 71,
		NATPunchthroughFailed = 73
	}

	public enum NetworkDisconnection
	{
		LostConnection = 20,
		Disconnected = 19
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum NetworkStateSynchronization
	{
		Off = 0,
		ReliableDeltaCompressed = 1,
		Unreliable = 2
	}

	public enum NetworkLogLevel
	{
		Off = 0,
		Informational = 1,
		Full = 3
	}

	// A peer in the session: index 0 is the server, clients are numbered from 1 in the order they connect.
	public struct NetworkPlayer
	{
		internal int index;

		internal NetworkPlayer(int index)
		{
			this.index = index;
		}

		public NetworkPlayer(string ip, int port)
		{
			index = 0;
			NetworkPlayer[] all = Network.connections;
			for (int i = 0; i < all.Length; i++)
			{
				if (all[i].ipAddress == ip && all[i].port == port)
				{
					index = all[i].index;
				}
			}
		}

		public string ipAddress
		{
			get { return Network.PlayerAddress(index); }
		}

		public int port
		{
			get { return Network.PlayerPort(index); }
		}

		public string externalIP
		{
			get { return ipAddress; }
		}

		public int externalPort
		{
			get { return port; }
		}

		public string guid
		{
			get { return "player-" + index; }
		}

		public static bool operator ==(NetworkPlayer lhs, NetworkPlayer rhs)
		{
			return lhs.index == rhs.index;
		}

		public static bool operator !=(NetworkPlayer lhs, NetworkPlayer rhs)
		{
			return lhs.index != rhs.index;
		}

		public override bool Equals(object other)
		{
			return other is NetworkPlayer && ((NetworkPlayer)other).index == index;
		}

		public override int GetHashCode()
		{
			return index;
		}

		public override string ToString()
		{
			return index.ToString();
		}
	}

	// Identifies a NetworkView across the peers. Ids made by Network.AllocateViewID carry their owner
	// (id / 1000000 - 1); smaller ids (set by scene set-up) belong to the server.
	public struct NetworkViewID
	{
		internal const int OwnerStride = 1000000;

		internal int m_ID;

		// Not in Unity: a fixed id, as a scene gives its NetworkViews (for the host's scene set-up).
		public NetworkViewID(int id)
		{
			m_ID = id;
		}

		public static NetworkViewID unassigned
		{
			get { return new NetworkViewID(0); }
		}

		public int id
		{
			get { return m_ID; }
		}

		public NetworkPlayer owner
		{
			get { return new NetworkPlayer(m_ID >= OwnerStride ? m_ID / OwnerStride - 1 : 0); }
		}

		public bool isMine
		{
			get { return m_ID != 0 && owner.index == Network.player.index; }
		}

		public static bool operator ==(NetworkViewID lhs, NetworkViewID rhs)
		{
			return lhs.m_ID == rhs.m_ID;
		}

		public static bool operator !=(NetworkViewID lhs, NetworkViewID rhs)
		{
			return lhs.m_ID != rhs.m_ID;
		}

		public override bool Equals(object other)
		{
			return other is NetworkViewID && ((NetworkViewID)other).m_ID == m_ID;
		}

		public override int GetHashCode()
		{
			return m_ID;
		}

		public override string ToString()
		{
			return m_ID == 0 ? "ViewID 0 unassigned" : "ViewID " + m_ID;
		}
	}

	// Passed as the optional last parameter of an [RPC] method.
	public struct NetworkMessageInfo
	{
		internal double m_TimeStamp;
		internal NetworkPlayer m_Sender;
		internal NetworkViewID m_ViewID;

		public double timestamp
		{
			get { return m_TimeStamp; }
		}

		public NetworkPlayer sender
		{
			get { return m_Sender; }
		}

		public NetworkView networkView
		{
			get { return NetworkView.Find(m_ViewID); }
		}
	}
}
