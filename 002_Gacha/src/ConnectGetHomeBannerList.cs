/*
 * Posts an empty form to the home banner list path; this class reads nothing from a successful
 * reply.
 */
using System.Collections.Generic;
using LitJson;


using UnityEngine;

public class ConnectGetHomeBannerList : ConnectBase
{
    public ConnectGetHomeBannerList(MonoBehaviour scene, Callback proc)
    {
        Dictionary<string, string> l_send_data = new Dictionary<string, string> {
        };

        Connect(scene,  "get/home/banner/list", l_send_data, proc);
    }
    

    ~ConnectGetHomeBannerList()
    {
        Debug.Log("~ConnectGetHomeBannerList()");
    }

    protected override void DummyConnect()
    {
        // The canned reply carries only server_time and result.
        m_response = @"
{
    ""server_time"":1381237069,
    ""result"":""true""
}";
        base.DummyConnect();
    }
    

    protected override void ProcResult(ResponseData response)
    {
        base.ProcResult(response);

        if (response.result)
        {
        }
        else
        {
            // A failure is logged only when it carries error text.
            if (response.error != null)
            {
                Debug.Log("error:" + response.error);
            }
        }
    }
}
