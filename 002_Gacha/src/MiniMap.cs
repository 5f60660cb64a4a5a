/*
 * Maps world positions into a fixed-size minimap window at the top-left of the 2D HUD camera view,
 * using static state shared by every caller. Start caches this object's transform, the HUD
 * camera's half-extents and the window center. UpdateMinimapScale fits the stage bounds into the
 * window. WorldToMinimap reads all of these, so both must run before its results are meaningful.
 */
using UnityEngine;

public class MiniMap : MonoBehaviour
{
    public static float scale = 0.75f;
    private static Vector3 _windowCenter;
    private static Vector3 _windowSize = new Vector3(122,172, 1);
    private static Vector3 _worldCenter = new Vector3(0, 0, 0);

    private static Camera _hudCam;
    private static Transform trans;

    private static float vpHeight;
    private static float vpWidth;

    void Start()
    {
        trans = this.gameObject.transform;

        GameObject go = GameObject.FindGameObjectWithTag("2dCamera");
        if (!go)
        {
            return;
        }
        _hudCam = go.GetComponent<Camera>();
        vpHeight = _hudCam.orthographicSize;
        vpWidth = _hudCam.orthographicSize * _hudCam.aspect;

        // The window center lies half a window inside the left and top viewport edges, with a z 10
        // less than this object's.
        _windowCenter = new Vector3(_windowSize.x / 2 - vpWidth, -_windowSize.y / 2 + vpHeight, 0);
        _windowCenter.z = this.transform.position.z - 10.0f;
    }
    //ステージのデータが確定した直後に呼び出してもらう
    public static void UpdateMinimapScale()
    {
        float XDist = StageCreater.GetStageBaseInfo().stageMaxX - StageCreater.GetStageBaseInfo().stageMinX;
        float ZDist = StageCreater.GetStageBaseInfo().stageMaxZ - StageCreater.GetStageBaseInfo().stageMinZ;
        _worldCenter.x = (StageCreater.GetStageBaseInfo().stageMaxX + StageCreater.GetStageBaseInfo().stageMinX)/2.0f;
        // _worldCenter.y holds the stage's Z center, because the map's y axis shows world z.
        _worldCenter.y = (StageCreater.GetStageBaseInfo().stageMaxZ + StageCreater.GetStageBaseInfo().stageMinZ) / 2.0f;
        // Fits the larger stage span: an X range of 200 and a Z range of 100 give min(0.61, 1.72)
        // = 0.61.
        scale = Mathf.Min(_windowSize.x / XDist, _windowSize.y / ZDist);
    }

    public static Vector3 WorldToMinimap(Vector3 worldPos, float offsetZ = 0)
    {
        Vector3 offset = new Vector3(trans.position.x + vpWidth, trans.position.y - vpHeight, 0);
        Vector3 pos = worldPos - _worldCenter;
        // World x and z become map x and y; offsetZ is scaled along with them.
        Vector3 result = new Vector3(pos.x, worldPos.z - _worldCenter.y, offsetZ);
        result = (result * scale) + _windowCenter + offset;

        //はみ出し防止
        result.x = Mathf.Clamp(result.x, -vpWidth + offset.x, -vpWidth + _windowSize.x + offset.x);
        result.y = Mathf.Clamp(result.y, vpHeight - _windowSize.y + offset.y, vpHeight + offset.y);


        return result;
    }
}
