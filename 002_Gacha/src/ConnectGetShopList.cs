/*
 * Requests "get/shop/list" with no parameters. Here the base runs first, then the raw data is
 * logged on success or the error on failure. Nothing is parsed in this class.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetShopList : ConnectBase
{
	public ConnectGetShopList( MonoBehaviour scene, Callback proc )
	{
		Dictionary<string,string> param =  new Dictionary<string,string>();
		Connect( scene, "get/shop/list", param, proc );
	}

	~ConnectGetShopList()
	{
		Debug.Log( "~ConnectGetShopList()" );
	}

	protected override void DummyConnect()
	{
		m_response = "{\"server_time\":1381237069,\"result\":\"true\"}";
		base.DummyConnect();
	}

	// response is an http json.
	protected override void ProcResult( ResponseData response )
	{
		base.ProcResult(response);
		if(response.result)
		{
			Debug.Log(response.data);
		}
		else if (response.error != null)
		{
			Debug.Log("error:"+response.error);
		}
	}
}
