/*
 * Shows a floating damage or heal number that is spawned from a pool. Each time it is enabled, it
 * tilts its launch velocity at random, lifts itself by an offset and restarts its timer. It then
 * moves under optional gravity, alternates fonts when flashing, and returns itself to the Spawner
 * after lifeTime seconds. BattleEffects sets the number, scale, flash and font right after
 * spawning.
 */
using UnityEngine;

public class BattleNumber : MonoBehaviour {

    public TextMesh textMesh;                   // 表示テキストメッシュ

    public Font[] flashFont;                    // ゴールドテンの時の色とか

    public Font[] baseFont;                     // 通常時の色とか

    private Transform tr;                       // キャッシュ

    private float myTime;

    public float lifeTime = 1.0f;                // 寿命

    public bool enableGA = true;                  // 重力使用

    public float ga = 40f;                       // 重力加速度

    public float randamDegree = 20f;            // 拡散角

    public Vector3 off = new Vector3(0.0f, 3.0f, 0.0f);

    public Vector3 Velocity = new Vector3(0.0f,20.0f,0.0f);

    private Vector3 defVel;

    private float defFontSize;

    private bool isFlash;                       // 点滅中か

    private float flashTimer;

    private int fontIndex = 0;

    // Use this for initialization
    void Awake()
    {
        // Keeps the inspector velocity and character size as bases, so random tilts and scale
        // changes do not build up across pool reuses.
        defVel = Velocity;

        defFontSize = textMesh.characterSize;

        isFlash = false;
    }

    void Start()
    {
        if (!tr) { tr = gameObject.transform; }
    }
	
    void OnEnable()
    {
        myTime = 0.0f;

        // 角度ランダム付加（正面方向に回転）
        Quaternion rot = Quaternion.Euler(UnityEngine.Random.Range(-randamDegree, randamDegree), 0.0f, UnityEngine.Random.Range(-randamDegree, randamDegree));
        // Rotates the base velocity by up to ±randamDegree about X and Z. This spreads successive
        // numbers apart.
        Velocity = rot * defVel;

        // Adds to the spawn position, so the offset is applied on each enable.
        gameObject.transform.position += off;

        flashTimer = 0.0f;

        // fontIndex and isFlash are not reset here, so they keep their last values until SetFont
        // or SetFlash runs again.
        textMesh.font = baseFont[fontIndex];
    }

	// Update is called once per frame
	void Update ()
    {
	    // 一定時間で強制返却
        myTime += Time.deltaTime;

        if (myTime > lifeTime)
        {
            Spawner.Destroy(gameObject);
        }

        // 移動
        tr.position += Velocity * Time.deltaTime;

        if (enableGA)
        {
            // Gravity lowers the upward speed, giving an arc. With 20 up and ga 40, the number
            // peaks after about 0.5 s.
            Velocity.y -= ga * Time.deltaTime;
        }

        if(isFlash && flashFont != null)
        {
            flashTimer += Time.deltaTime;
            // Toggles every 0.1 s. Subtracting the step instead of zeroing it keeps the rhythm
            // even when frames are long.
            if (flashTimer > 0.1f)
            {
                flashTimer -= 0.1f;
                // Alternates between the base and flash font of the same index, so flashFont needs
                // at least fontIndex + 1 entries.
                if (textMesh.font == baseFont[fontIndex])
                {
                    textMesh.font = flashFont[fontIndex];
                }
                else
                {
                    textMesh.font = baseFont[fontIndex];
                }
            }
        }
	}

    // 値設定
    public void SetNumber(int num)
    {
        textMesh.text = num.ToString();
    }

    // 文字スケール設定
    public void SetFontScale(float scale)
    {
        // Scales from the size captured in Awake. A scale of 1 always restores the original size.
        textMesh.characterSize = defFontSize * scale;
    }

    // 点滅の有無
    public void SetFlash(bool enable)
    {
        isFlash = enable;
    }

    // フォントの種類（基本的に戦力、集団で変える）
    public void SetFont(int index)
    {
        // For example, with three base fonts an index of 5 becomes 2 and an index of -1 becomes 0.
        fontIndex = Mathf.Clamp(index, 0, baseFont.Length - 1);
        textMesh.font = baseFont[fontIndex];
    }
}
