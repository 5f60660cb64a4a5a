/*
 * Makes opening a box agree between two networked peers so that only one side receives it. While
 * connected, a local pickup only sends a request. Opening happens through OpenBoxAccept (own
 * pickup) or OpenBoxReject (pickup by the enemy). When both peers request at once, the server's
 * request wins. Offline, the base behaviour applies.
 */
using UnityEngine;
[RequireComponent(typeof(NetworkView))]
public class BattlePVPItemBox : BattleItemBox
{
	private bool m_request;

	protected override void OpenBox(bool _isGetEnemy = false)
	{
		if (PVPNetworkManager.IsAlive() && PVPNetworkManager.Instance.isConnected())
		{
			if (!this.m_request)
			{
				base.networkView.RPC("OpenBoxRequest", RPCMode.OthersBuffered, new object[0]);
				// m_request keeps further frames from sending duplicate requests until Accept or
				// Reject clears it.
				this.m_request = true;
			}
		}
		else
		{
			base.OpenBox(_isGetEnemy);
		}
	}

	[RPC]
	private void OpenBoxRequest()
	{
		// A pending local request means both peers touched the box. The server takes it and tells
		// the other peer to open it as the enemy's. The client opens it as the enemy's and tells
		// the server to accept. With no local request, the requester wins.
		if (this.m_request)
		{
			if (Network.isServer)
			{
				this.OpenBoxAccept();
				if (PVPNetworkManager.IsAlive() && PVPNetworkManager.Instance.isConnected())
				{
					base.networkView.RPC("OpenBoxReject", RPCMode.OthersBuffered, new object[0]);
				}
			}
			else
			{
				this.OpenBoxReject();
				if (PVPNetworkManager.IsAlive() && PVPNetworkManager.Instance.isConnected())
				{
					base.networkView.RPC("OpenBoxAccept", RPCMode.OthersBuffered, new object[0]);
				}
			}
		}
		else
		{
			this.OpenBoxReject();
			if (PVPNetworkManager.IsAlive() && PVPNetworkManager.Instance.isConnected())
			{
				base.networkView.RPC("OpenBoxAccept", RPCMode.OthersBuffered, new object[0]);
			}
		}
	}

	[RPC]
	private void OpenBoxAccept()
	{
		base.OpenBox(false);
		this.m_request = false;
	}

	[RPC]
	private void OpenBoxReject()
	{
		base.OpenBox(true);
		this.m_request = false;
	}

	public void SetNetworkViewID(NetworkViewID viewID)
	{
		base.networkView.viewID = viewID;
	}
}
