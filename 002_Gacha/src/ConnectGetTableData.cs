/*
 * Downloads rows of a named table from "get/table/data". The request can page by offset and
 * row_count and also sends the table version, platform and a fixed revision. The members set
 * before Connect mark it as a GET without common parameters and as a table request, and give it a
 * 30 second timeout. ProcResult parses nothing: it logs an error on failure and calls the base
 * last.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ConnectGetTableData : ConnectBase
{
    public ConnectGetTableData( MonoBehaviour scene, string table_name, string offset, string row_count, string table_version, Callback proc )
    {
        // These members are assigned before Connect, so they are already set when Connect runs.
        m_isGetConnect = true;
        m_isNoUseCommonParam = true;
        Dictionary<string,string> param =  new Dictionary<string,string>();
        param.Add("table_name",table_name);
        // An empty offset or row_count is left out of the request. For example, offset "" with
        // row_count "100" sends only row_count.
        if(offset != string.Empty)
        {
            param.Add( "offset", offset);
        }
        if(row_count != string.Empty)
        {
            param.Add( "row_count", row_count);
        }
        param.Add( "table_version", table_version);
        param.Add( "platform", ConnectDefine.PLATFORM);
        // The revision is a constant, sent as its decimal string.
        param.Add( "revision", 18751.ToString());

        m_is_table_param = true;
        m_time_out_sec = 30.0f;
        Connect( scene, "get/table/data", param, proc );
    }

	~ConnectGetTableData()
	{
		Debug.Log( "~ConnectGetTableData()" );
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
