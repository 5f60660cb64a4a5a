/*
 * Spins the object about its local Y axis every frame and moves its uniform scale from a start
 * value toward an end value at a fixed rate. OnEnable resets the scale to the start size each time
 * the object is enabled. SetSizeParam can restart the scale animation with new values, and
 * ChangeMaterial swaps the renderer's shared material from a preset list.
 */
using UnityEngine;

public class AnimateRotSize : MonoBehaviour
{
    public Material[] changeMat; //チェンジマテリアル

    /// <summary>
    /// Index of the material last applied; it starts at 0, so a first ChangeMaterial(0) call
    /// changes nothing.
    /// </summary>
    int m_currentMaterial;

    public float rotSpeed = 30; //回転スピード
    public float sizeSpeed = 10; //拡大率
    public float StartSize = 2; //開始スケール
    public float EndScale = 1; //終了スケール

    /// <summary>
    /// Assigned in OnEnable, so SetSizeParam needs the component to have been enabled at least
    /// once.
    /// </summary>
    Transform trans;

    // Use this for initialization
    void OnEnable()
    {
        trans = gameObject.transform;
        trans.localScale = new Vector3(StartSize, StartSize, StartSize);
    }

    // Update is called once per frame
    void Update()
    {
        //時間指定でスケーリング
        float scale = trans.localScale.x;
        // Scaling runs only while the sign of sizeSpeed points from the current X scale toward
        // EndScale. With the defaults (start 2, end 1, speed +10), 2 < 1 is false, so only the
        // rotation runs.
        if ((sizeSpeed > 0.0f && scale < EndScale) || (sizeSpeed < 0.0f && scale > EndScale))
        {
            scale += Time.deltaTime * sizeSpeed;
            // Clamps an overshoot. For example, start 0.5, end 1, speed 10 and a 0.1 s frame give
            // 1.5, which is set back to 1.
            if ((sizeSpeed > 0.0f && scale > EndScale) || (sizeSpeed < 0.0f && scale < EndScale))
            {
                scale = EndScale;
            }
            trans.localScale = new Vector3(scale, scale, scale);
        }

        //回転
        float rot = Time.deltaTime * rotSpeed;
        trans.Rotate(0f, rot, 0f);

    }

    //マテリアルを外部から設定
    public void ChangeMaterial(int index)
    {
        // Reapplying the current index is skipped.
        if (changeMat.Length > index && m_currentMaterial != index)
        {
            renderer.sharedMaterial = changeMat[index];
            m_currentMaterial = index;
        }
    }

    //スプライト初期スケール、限界スケール、速度を設定
    public void SetSizeParam(float start, float end, float speed)
    {
        StartSize = start;
        EndScale = end;
        sizeSpeed = speed;
        // Applies the start size at once, so the next Update animates from it toward the new end.
        trans.localScale = new Vector3(start, start, start);
    }
}
