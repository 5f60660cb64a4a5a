/*
 * Animates a skill-area grid by writing tiling and a repeating sweep value into the renderer's
 * shared material every frame. This also runs in the editor. OnEnable hides the renderer until the
 * first Update has set the parameters. OnDestroy writes default values back because
 * shared-material changes affect every user of that material.
 */
using UnityEngine;


[ExecuteInEditMode]
public class BattleSkillArea : MonoBehaviour
{
    Material myMat;
    public float speed = 1.0f;
    public float LightDiv = 4.0f;
    public float LighGain = 0.4f;

    public float alpha = 0.5f;
    public float gridDiv = 3.0f;

    public Color color = Color.white;

    float myTime = 0.0f;

    Transform parent;
    void OnEnable()
    {
        myMat = renderer.sharedMaterial;
        parent = transform.parent;

        // Starting at 0.49 makes the first sweep about 0.51, so the animation begins mid-cycle.
        myTime = 0.49f;

        myMat.SetColor("_Color2", color);

        renderer.enabled = false;
    }

    void Update()
    {
        myTime += Time.deltaTime * speed;

        float sweep = myTime;
        sweep -= (int)sweep;
        // Sweeps from 1 down to 0 once per second at speed 1, then wraps. For example, a time of
        // 1.3 gives 0.7.
        sweep = 1.0f - sweep;

        myMat.mainTextureScale = new Vector2(gridDiv, gridDiv);
        // Packs light division, alpha, gain and sweep into the four components of the material's
        // _Color vector.
        myMat.SetVector("_Color", new Vector4(LightDiv, alpha, LighGain, sweep));
        renderer.enabled = true;

    }

    public void OnDestroy()
    {
        // Restores neutral tiling and _Color on the shared material.
        myMat.mainTextureScale = new Vector2(1, 1);
        myMat.SetVector("_Color", new Vector4(1, 1, 1, 1));
    }
}
