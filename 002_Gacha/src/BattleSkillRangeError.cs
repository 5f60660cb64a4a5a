/*
 * Plays a two-stage circle effect on the shared material and then returns the parent object to the
 * Spawner pool. OnEnable hides the renderer and starts a coroutine. The first stage eases a scroll
 * value from 0.04 to 1 over widenTime. The second stage fades alpha and gain linearly to zero over
 * deleteTime. OnDestroy writes default material values back because the material is shared.
 */
using UnityEngine;
using System.Collections;


[ExecuteInEditMode]
public class BattleSkillRangeError : MonoBehaviour
{
    Material myMat;

    public float widenTime = 0.5f;
    public float deleteTime = 1.0f;
    public float LighGain = 0.4f;

    public float alpha = 0.5f;
    public float gridDiv = 0.4f;

    float myTime = 0.0f;

    Transform parent;

    float LightDiv
    {
        // Follows the parent's size. For example, a parent X scale of 10 gives 7.
        get { return transform.parent.localScale.x * 0.7f; }
    }

    void OnEnable()
    {
        myMat = renderer.sharedMaterial;
        parent = transform.parent;

        myTime = 0.0f;

        renderer.enabled = false;

        // The coroutine restarts from time 0 on each enable, for example when the pooled object is
        // reused.
        StartCoroutine(UpdateCircle());
    }

    IEnumerator UpdateCircle()
    {
        
        myMat.mainTextureScale = new Vector2(gridDiv, gridDiv);
        renderer.enabled = true;
        for (; ; )
        {
            myTime += Time.deltaTime;
            if (myTime > widenTime)
            {
                break;
            }

            // Eases quickly at first. For example, at 0.25 s of 0.5 s, t becomes 0.5 and the
            // result is 0.96 × 0.75 + 0.04 = 0.76.
            float scroll = OutQuad(myTime, widenTime, 1.0f, 0.04f);

            myMat.SetVector("_Color", new Vector4(LightDiv, alpha, LighGain, scroll));
            yield return null;
        }

        // Ensures the last value is exactly 1, since the loop exits before reaching it.
        myMat.SetVector("_Color", new Vector4(LightDiv, alpha, LighGain, 1.0f));

        myTime = 0.0f;
        for (; ; )
        {
            myTime += Time.deltaTime;
            if (myTime > deleteTime)
            {
                break;
            }

            // Linear fade. For example, 0.25 s into a 1 s fade gives 0.75.
            float scroll = (deleteTime - myTime)/deleteTime;

            myMat.SetVector("_Color", new Vector4(LightDiv, alpha*scroll, LighGain*scroll, 1.0f));
            yield return null;
        }

        // Returns the whole parent to the pool once the fade ends.
        Spawner.Destroy(transform.parent.gameObject);
    }

    public void OnDestroy()
    {
        myMat.mainTextureScale = new Vector2(1, 1);
        myMat.SetVector("_Color", new Vector4(1, 1, 1, 1));
    }




    float OutCubic(float t, float totaltime, float max, float min)
    {
        max -= min;
        t = (t / totaltime) - 1;
        // Cubic ease-out from min to max over totaltime, using the same parameters as OutQuad.
        return max * (t * t * t + 1) + min;
    }

    float OutQuad(float t, float totaltime, float max, float min)
    {
        max -= min;
        t /= totaltime;
        // Quadratic ease-out: equals min at t = 0 and max at t = totaltime.
        return -max * t * (t - 2) + min;
    }
}
