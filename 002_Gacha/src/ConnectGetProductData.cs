/*
 * Requests product data from "get/product/data" with no parameters. On success it logs the raw
 * data, then passes ProductData to BillingItemData and ShortMessageData to ShortMessageManager.
 * Missing sections are skipped, and an error result is only logged.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetProductData : ConnectBase
{
	public ConnectGetProductData( MonoBehaviour scene, Callback proc )
	{
		Dictionary<string,string> param =  new Dictionary<string,string>();
		Connect( scene, "get/product/data", param, proc );
	}

	~ConnectGetProductData()
	{
		Debug.Log( "~ConnectGetProductData()" );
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
			// The raw data is logged before conversion, so the payload shows up in the log even
			// when neither section is present.
			Debug.Log(response.data);
		 	var data = response.data.ToObject();
			if( data != null && data.GetJsonType() != JsonType.None )
			{
				JsonData data_product = data.GetField( "ProductData" );
				if( data_product != null )
				{
					// Product data goes through a static parser on BillingItemData rather than
					// through a manager.
					BillingItemData.ParseJson(data_product);
				}
				JsonData short_message = data.GetField( "ShortMessageData" );
				if( short_message != null )
				{
					ShortMessageManager.ParseJson( short_message );
				}
			}
		}
		else if (response.error != null)
		{
			Debug.Log("error:"+response.error);
		}
	}
}
