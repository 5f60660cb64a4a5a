/*
 * Places this marker on the minimap at the ground point under the center of the main camera's
 * view, stretched horizontally by the camera's aspect.
 */
using UnityEngine;

/** ミニマップ上にカメラの範囲を表示する
 *  
 *  アスペクト調整
 */
public class MiniMapCamRect : MonoBehaviour
{
    public GameObject test;

    Camera mainCam;
    Transform mainCamTrans;
    Transform myTrans;

    void Start()
    {
        mainCam = Camera.main;
        mainCamTrans = mainCam.transform;
        myTrans = transform;

        //アスペクト合わせ
        myTrans.localScale = new Vector3(mainCam.aspect, 1.0f, 1.0f);
    }

    void Update()
    {
        //カメラの向きを地面と同じ高さの平面に投影したベクトルを取る
        Vector3 proj = mainCamTrans.transform.forward;
        // Treats the ground as y 0: a camera at y 20 with forward.y of -0.5 gives rate -40 and
        // distance 40, which is the depth passed to ScreenToWorldPoint.
        float rate = mainCamTrans.position.y / proj.y;  //同じ高さの平面まで延ばす
        float dist = (proj * rate).magnitude; //距離にする

        //カメラ中央の座標を取る
        Vector3 screenPos = mainCam.ScreenToWorldPoint(new Vector3(mainCam.pixelWidth / 2, mainCam.pixelHeight / 2, dist));

        //ミニマップ上に現在位置を表示
        Vector3 minimapPos = MiniMap.WorldToMinimap(screenPos);
        myTrans.position = minimapPos;
    }
}
