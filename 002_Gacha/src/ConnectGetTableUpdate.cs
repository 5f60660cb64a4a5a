/*
 * Asks "get/table/data/update" with no parameters and parses nothing itself. A failed result with
 * an error is logged, then base.ProcResult runs last.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetTableUpdate : ConnectBase
{
	public ConnectGetTableUpdate( MonoBehaviour scene, Callback proc )
	{
		Dictionary<string,string> param =  new Dictionary<string,string>();
		Connect( scene, "get/table/data/update", param, proc );
	}

	~ConnectGetTableUpdate()
	{
		Debug.Log( "~ConnectGetTableUpdate()" );
	}

	protected override void DummyConnect()
	{
		m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
		base.DummyConnect();
	}

	// response is an http json.
	protected override void ProcResult( ResponseData response )
	{
		if(response.result)
		{
		}
		else if (response.error != null)
		{
			Debug.Log("error:"+response.error);
		}
		base.ProcResult(response);
	}
}
