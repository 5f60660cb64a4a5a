/*
 * Requests the text data for one language from "get/text". m_is_response_json is cleared before
 * Connect, which flags the reply as not JSON. ProcResult never converts the data; it only logs an
 * error after the base has run.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetTextData : ConnectBase
{
	public ConnectGetTextData( MonoBehaviour scene, string language, Callback proc )
	{
		Dictionary<string,string> param =  new Dictionary<string,string>();
		param.Add( "language", language );
		// The flag must be set before Connect is called, because Connect is the last step of the
		// constructor.
		m_is_response_json = false;
		Connect( scene, "get/text", param, proc );
	}

	~ConnectGetTextData()
	{
		Debug.Log( "~ConnectGetTextData()" );
	}

	protected override void DummyConnect()
	{
		m_response = "{\"server_time\":1412848705,\"result\":\"true\"}";
		base.DummyConnect();
	}

	// response is an http json.
	protected override void ProcResult( ResponseData response )
	{
		base.ProcResult(response);
		if(response.result)
		{
		}
		else if (response.error != null)
		{
			Debug.Log("error:"+response.error);
		}
	}
}
