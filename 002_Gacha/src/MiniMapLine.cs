using UnityEngine;

/** ミニマップ上にカメラの見えている範囲を線で表示する
 *
 *  The four screen corners of the main camera are cast onto the ground (y = 0) and the footprint
 *  is drawn on the minimap as a closed line. The HUD slides in and out, so HudLayoutManager calls
 *  ResetCamParam to take the cameras' current state.
 */
public class MiniMapLine : MonoBehaviour
{
    LineRenderer line;
    Camera mainCam;
    Vector3[] screenCorners = new Vector3[4];

    void Start()
    {
        line = GetComponent<LineRenderer>();
        if (line)
        {
            line.SetVertexCount(5);
        }
        ResetCamParam();
    }

    /// <summary>
    /// カメラの情報を取り直す
    /// </summary>
    public void ResetCamParam()
    {
        mainCam = Camera.main;
        if (!mainCam)
        {
            return;
        }
        screenCorners[0] = new Vector3(0, 0, 0);
        screenCorners[1] = new Vector3(mainCam.pixelWidth, 0, 0);
        screenCorners[2] = new Vector3(mainCam.pixelWidth, mainCam.pixelHeight, 0);
        screenCorners[3] = new Vector3(0, mainCam.pixelHeight, 0);
        UpdateLine();
    }

    void LateUpdate()
    {
        UpdateLine();
    }

    void UpdateLine()
    {
        if (!line || !mainCam)
        {
            return;
        }
        Vector3 first = Vector3.zero;
        for (int i = 0; i < 4; i++)
        {
            Ray ray = mainCam.ScreenPointToRay(screenCorners[i]);
            Vector3 ground;
            // A ray that does not go down toward the ground is cut at the far plane.
            if (ray.direction.y < 0)
            {
                ground = ray.origin + ray.direction * (-ray.origin.y / ray.direction.y);
            }
            else
            {
                ground = ray.origin + ray.direction * mainCam.farClipPlane;
                ground.y = 0;
            }
            Vector3 pos = MiniMap.WorldToMinimap(ground, transform.position.z);
            pos.z = transform.position.z;
            line.SetPosition(i, pos);
            if (i == 0)
            {
                first = pos;
            }
        }
        line.SetPosition(4, first);
    }
}
