/*
 * Drives the battle HUD: it slides nine anchor groups of HUD objects between the viewport edges
 * and an off-screen offset as a fade state advances, copies the camp HP and heal-stock rates into
 * two sprite frames, and shows the stage countdown. In the final thirty seconds it switches to a
 * red timer that pulses and plays a sound each second. Touch input is read as a long tap by a
 * coroutine that waits through timed phases and shows a ring effect following the finger. On
 * release it calls SetGatheringPoint, which either makes every living player robot lock onto an
 * enemy or spreads them on a circle around a floor point found by GetLayCastPos. Start must run
 * before any fade, since it caches the viewport half-sizes that UpdatePosition reads. FadeIn turns
 * the timer on, and OnBattleStart, OnGameEnd and enableAssembly decide whether long taps are
 * checked.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Sound;

public class HudLayoutManager : MonoBehaviour
{
    /// <summary>
    /// Tap time limit in seconds: the double-tap window and the length of the last long-tap phase;
    /// in the long-tap effect, the third argument given to SetSizeParam is the ring size divided by
    /// it.
    /// </summary>
    private const float TAP_TIME_TH = 0.3f;

    /// <summary>
    /// Slide state read by Update: FADE_IN lowers outRate toward 0 (on screen), FADE_OUT raises it
    /// toward 1 (pushed out), and STABLE leaves positions alone.
    /// </summary>
    public enum STATE
    {
        STABLE,
        FADE_IN,
        FADE_OUT
    }
    protected static HudLayoutManager instance;

    /// <summary>
    /// Lazy lookup: the first access searches the scene with FindObjectOfType and caches the
    /// result; when none exists it logs an error, returns null and searches again on the next
    /// access.
    /// </summary>
    public static HudLayoutManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (HudLayoutManager)FindObjectOfType(typeof(HudLayoutManager));
                if (instance == null)
                {
                    Debug.LogError("Instance Error");
                }
            }
            return instance;
        }
    }
    /// <summary>
    /// Anchor groups for UpdatePosition: each array's objects are placed on the matching viewport
    /// corner, edge midpoint or center, keeping their own local z.
    /// </summary>
    public GameObject[] LeftTop;
    public GameObject[] CenterTop;
    public GameObject[] RightTop;
    public GameObject[] LeftCenter;
    public GameObject[] CenterCenter;
    public GameObject[] RightCenter;
    public GameObject[] LeftBottom;
    public GameObject[] CenterBottom;
    public GameObject[] RightBottom;

    /// <summary>
    /// Half-height and half-width of the 2D camera's view in world units, cached by Start and used
    /// by UpdatePosition as the anchor offsets.
    /// </summary>
    private float vpHeight;
    private float vpWidth;

    /// <summary>
    /// Sprites whose AnimFrame Update sets from the camp's HP and heal-stock rates while a camp is
    /// assigned.
    /// </summary>
    public SsSprite baseHP;
    public SsSprite baseCP;
    public BattleCamp camp;

    public Transform FaceIconGarage;

    public TextMesh StageTimer;
    public TextMesh StageTimerRed;
    public GameObject TimerBase;

    /// <summary>
    /// Whichever of StageTimer or StageTimerRed is currently shown; Start points it at StageTimer
    /// and Update swaps it when the minute count reaches or leaves zero.
    /// </summary>
    private TextMesh currentTimer;

    private bool isGameEnd = false;


    public void SetCamp(BattleCamp _camp)
    {
        this.camp = _camp;
    }

    /// <summary>
    ///  カスタマイズ描画
    /// </summary>
	public void UpdateWeponIconDisp()
    {
        var option = LogManager.GetOptionData();
        // Shows or hides the weapon icon's renderer from the saved BattleIconDisp option; Start
        // calls this once.
        this.weaponIcon.renderer.enabled = option.BattleIconDisp;
    }

    public Transform GetFaceIconArea()
    {
        return this.FaceIconGarage;
    }
    /// <summary>
    /// Last state applied by EnableFaceIconArea; it starts true, so a first call with true does
    /// nothing.
    /// </summary>
    private bool FaceIconAreaEnable = true;
    public void EnableFaceIconArea(bool enable)
    {
        // Redundant calls are skipped; when FaceIconGarage is missing the stored state is left
        // unchanged, so a later call with the same value tries again.
        if (this.FaceIconAreaEnable == enable)
        {
            return;
        }
        if (!this.FaceIconGarage)
        {
            return;
        }

        this.FaceIconGarage.gameObject.SetActive(enable);
        BattleFaceIcon.EnableAll(enable);
        FaceIconAreaEnable = enable;
    }
    /// <summary>
    /// Prefabs that Init instantiates as children of this HUD.
    /// </summary>
    public GameObject[] childPrefabs;

    /// <summary>
    /// Raid attack icons; Init shows at most one of them, chosen by the raid attack type.
    /// </summary>
    public GameObject IconRaidAtack4;
    public GameObject IconRaidAtack8;

    /// <summary>
    /// Once set to true, Update stops starting new long-tap checks.
    /// </summary>
    public void OnGameEnd(bool end)
    {
        this.isGameEnd = end;
    }


    void Awake()
    {
        // Squared pixel thresholds, compared against squared distances so no square root is
        // needed: on a 1080-pixel-high screen the double-tap limit is 43.2 px (1866.24 squared)
        // and the long-tap drift limit is 16.2 px (262.44 squared).
        DOUBLE_TAP_DIST_TH_SQ = Screen.height * 0.04f * (Screen.height * 0.04f);
        LONG_TAP_DIST_TH_SQ = Screen.height * 0.015f * (Screen.height * 0.015f);
    }

   
    Camera Camera2D;
    Camera Camera3D;
    Transform Camera3DTrans;

    /// <summary>
    /// The context menu entry lets Start be rerun from the inspector. Without an object tagged
    /// 2dCamera, Start returns before caching anything, so the cameras, viewport sizes and
    /// currentTimer stay unset.
    /// </summary>
    [ContextMenu("再配置")]
    void Start()
    {
        GameObject go = GameObject.FindGameObjectWithTag("2dCamera");
        if (!go)
        {
            return;
        }
        Camera2D = go.GetComponent<Camera>();
        battleTouch = GameObject.FindGameObjectWithTag("BattleTouch").GetComponent<BattleTouch>();
        vpHeight = Camera2D.orthographicSize;
        // Orthographic size is the half-height, so multiplying by the aspect gives the half-width;
        // for example, size 5 at aspect 1.6 gives 8.
        vpWidth = Camera2D.orthographicSize * Camera2D.aspect;
        // outRate starts at 1, so this first placement puts the HUD pushed off screen until a
        // fade-in.
        this.UpdatePosition();
        minimapLine = GetComponentInChildren<MiniMapLine>();
        UpdateWeponIconDisp();
        Camera3D = Camera.main;
        Camera3DTrans = Camera3D.transform;

        currentTimer = StageTimer;
    }

    //ゲーム開始時に表示するHUDを作成
    public void Init()
    {
        StageTimer.gameObject.SetActive(true);
        var trans = gameObject.transform;
        // Each child prefab is parented here with zero local position, identity rotation and unit
        // scale, so it sits exactly at the HUD's origin.
        foreach (var childPrefab in childPrefabs)
        {
            GameObject childObj = Instantiate(childPrefab);
            Transform childTrans = childObj.transform;
            childTrans.parent = trans;
            childTrans.localPosition = Vector3.zero;
            childTrans.localRotation = Quaternion.identity;
            childTrans.localScale = Vector3.one;
        }

        // Both raid icons are hidden first, so outside raids, or for any other attack type,
        // neither one shows.
        IconRaidAtack4.SetActive(false);
        IconRaidAtack8.SetActive(false);
        if (BattleSetting.instance.m_BattleType==BattleSetting.BATTLE_TYPE.RAID)
        {
            if (RaidStatusManager.Battle.m_AtkType == RaidStatusManager.ATK_TYPE.FULL) {
                IconRaidAtack4.SetActive(true);
            } else if (RaidStatusManager.Battle.m_AtkType == RaidStatusManager.ATK_TYPE.ITEM_ATK) {
                IconRaidAtack8.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Uses outRate as a slide fraction: each group moves outward from its anchor by half the
    /// viewport size times outRate. With vpHeight 5, vpWidth 8 and outRate 1, LeftTop lands at
    /// (-12, 7.5) instead of (-8, 5) at outRate 0. CenterCenter never moves, and the other center
    /// groups move along one axis only.
    /// </summary>
    private void UpdatePosition()
    {
        //端から端までを1とした時の比率
        float disappearRatioH = vpHeight / 2 * outRate;
        float disappearRatioW = vpWidth / 2 * outRate;
        foreach (var go in LeftTop)
        {
            go.transform.localPosition = new Vector3(-vpWidth - disappearRatioW, vpHeight + disappearRatioH, go.transform.localPosition.z);
        }
        foreach (var go in CenterTop)
        {
            go.transform.localPosition = new Vector3(0, vpHeight + disappearRatioH, go.transform.localPosition.z);
        }
        foreach (var go in RightTop)
        {
            go.transform.localPosition = new Vector3(+vpWidth + disappearRatioW, vpHeight + disappearRatioH, go.transform.localPosition.z);
        }
        foreach (var go in LeftCenter)
        {
            go.transform.localPosition = new Vector3(-vpWidth - disappearRatioW, 0, go.transform.localPosition.z);
        }
        foreach (var go in CenterCenter)
        {
            go.transform.localPosition = new Vector3(0, 0, go.transform.localPosition.z);
        }
        foreach (var go in RightCenter)
        {
            go.transform.localPosition = new Vector3(+vpWidth + disappearRatioW, 0, go.transform.localPosition.z);
        }
        foreach (var go in LeftBottom)
        {
            go.transform.localPosition = new Vector3(-vpWidth - disappearRatioW, -vpHeight - disappearRatioH, go.transform.localPosition.z);
        }
        foreach (var go in CenterBottom)
        {
            go.transform.localPosition = new Vector3(0, -vpHeight - disappearRatioH, go.transform.localPosition.z);
        }
        foreach (var go in RightBottom)
        {
            go.transform.localPosition = new Vector3(+vpWidth + disappearRatioW, -vpHeight - disappearRatioH, go.transform.localPosition.z);
        }
    }

    public STATE state = STATE.STABLE;

    /// <summary>
    /// 0 means fully on screen and 1 fully pushed out; Update's clamps and the zero-second paths of
    /// FadeIn and FadeOut keep it in that range.
    /// </summary>
    private float outRate = 1.0f;

    /// <summary>
    /// Fraction of the slide covered per second, set by FadeIn and FadeOut to 1/sec.
    /// </summary>
    private float speed = 1.0f;
    void Update()
    {
        switch (this.state)
        {
            case STATE.FADE_IN:
                // For example, FadeIn(0.5) sets speed to 2, so outRate falls from 1 to 0 in half a
                // second. The overshoot is clamped before the state returns to STABLE, and
                // positions are still updated on that last frame.
                outRate -= Time.deltaTime * speed;
                if (outRate <= 0)
                {
                    outRate = 0;
                    this.state = STATE.STABLE;
                }
                this.UpdatePosition();
                if (minimapLine)
                {
                    // While the HUD slides, the minimap line's camera parameters are reset every
                    // frame.
                    minimapLine.ResetCamParam();
                }
                break;
            case STATE.FADE_OUT:
                outRate += Time.deltaTime * speed;
                if (outRate >= 1)
                {
                    outRate = 1;
                    this.state = STATE.STABLE;
                }
                this.UpdatePosition();
                if (minimapLine)
                {
                    minimapLine.ResetCamParam();
                }
                break;
            case STATE.STABLE:
            default:
                break;
        }

        //camが外れていても動くよう自力で更新
        if (this.camp)
        {
            // Frames run opposite to the rate: HP_RATE 0.75 gives frame 25, full HP gives frame 0
            // and empty gives frame 100.
            this.baseHP.AnimFrame = 100.0f - camp.HP_RATE * 100.0f;
            this.baseCP.AnimFrame = 100.0f - camp.HealStockRate * 100.0f;
        }

        //自軍タイマー
        if (doTimer)
        {
            // Minutes and remaining seconds are truncated from the stage timer: 125.7 gives 2 and
            // 5, shown with minutes padded to width 2 and seconds to two digits.
            var minites = (int)BattleManager.Instance.GetStageTimer() / 60;
            var seconds = (int)BattleManager.Instance.GetStageTimer() - (minites * 60);
            
            //切り替え
            if (minites == 0 && !isRedTimer)
            {
                isRedTimer = true;
                this.currentTimer.gameObject.SetActive(false);
                currentTimer = StageTimerRed;
                this.currentTimer.transform.localScale = Vector3.one;
                currentTimer.gameObject.SetActive(true);
            }
            if (minites != 0 && isRedTimer)
            {
                this.currentTimer.gameObject.SetActive(false);
                isRedTimer = false;
                currentTimer = StageTimer;
                currentTimer.gameObject.SetActive(true);
            }
            this.currentTimer.text = string.Format("{0,2}：{1:00}", minites, seconds);

            //カウントダウン
            if (isRedTimer && seconds <= 30)
            {
                if (preSec != seconds)
                {
                    StartCoroutine(TimerScaler(currentTimer.transform, 1.25f, 0.5f));
                    SoundPlayer.PlaySE(SE.SE009_BTL_COUNTDOWN);
                }
                preSec = seconds;
            }
        }

        //ロングタップ判定
        if (isBattleStart && !this.isGameEnd && enableAssembly)
        {
            this.UpdateLongTap();
        }

        //レイヤーを揃える
        if (TargetEffect)
        {
            var leader = BattleManager.Instance.PlayerRoboList[0];
            TargetEffect.layer = leader.layer;
        }
    }

    private BattleChara TocuhEnemyCache;
    /// <summary>
    /// Bit flags for the active pause types, combined by OnPause and cleared one flag at a time by
    /// OnResume.
    /// </summary>
    private PauseType m_curPauseType;

    private bool _enableAssembly = true;
    /// <summary>
    /// Read by Update before starting long-tap checks; it defaults to allowing them.
    /// </summary>
    public bool enableAssembly
    {
        get { return _enableAssembly; }
        set { _enableAssembly = value; }
    }

    private float prevTouchTime = 0.0f;
    private float DOUBLE_TAP_DIST_TH_SQ;
    private Vector2 prevTouchPos = Vector2.zero;

    /// <summary>
    /// A touch that starts within TAP_TIME_TH of the last tap caches the enemy under the finger,
    /// dropping robots that have lock-on disabled. A tap released within that time and within
    /// DOUBLE_TAP_DIST_TH_SQ of the previous tap, with no pause active, sends the squad to that
    /// enemy or to the floor point under the finger. Every tap release updates the stored time and
    /// position.
    /// </summary>
    private void UpdateDoubleTap()
    {
        //最初のタップ
        float elapsedTime = Time.time - prevTouchTime;
        if (elapsedTime < TAP_TIME_TH && BattleTouch.IsTouchTrg())
        {
            // 敵ならロックオンしておく
            TocuhEnemyCache = BattleManager.Instance.GetTouchEnemy(1.5f, false, false);
            if (TocuhEnemyCache &&
                TocuhEnemyCache is BattleRobo && ((TocuhEnemyCache as BattleRobo).IsDisableRockon))
            {
                TocuhEnemyCache = null;
            }
        }

        //ダブルタップ
        if (BattleTouch.IsTapTrg())
        {
            Vector2 pos_2d = BattleTouch.GetTouchPos();
            float dist_sq = Vector2.SqrMagnitude(pos_2d - prevTouchPos);
            if (m_curPauseType == PauseType.None &&
                elapsedTime < TAP_TIME_TH && dist_sq < DOUBLE_TAP_DIST_TH_SQ)
            {
                if (TocuhEnemyCache)
                {
                    // 敵が存在したら敵が集合する
                    SetGatheringPoint(TocuhEnemyCache.transform.position, TocuhEnemyCache);
                }
                else
                {
                    Vector3 pos_3d;
                    if (GetLayCastPos(pos_2d, out pos_3d))
                    {
                        SetGatheringPoint(pos_3d, null);
                    }
                }
            }
            prevTouchPos = pos_2d;
            prevTouchTime = Time.time;
        }
    }

    /// <summary>
    /// タッチしたフィールドの座標を取得
    /// </summary>
    /// <param name="pos_2d"></param>
    /// <returns></returns>
    private bool GetLayCastPos(Vector2 pos_2d, out Vector3 pos_3d)
    {
        // pos_3d is zero on every failed return, including when no player camp exists.
        pos_3d = Vector3.zero;
        if (!BattleManager.Instance.PlayerCamp)
        {
            return false;
        }

        // Casts from the main camera through the screen point, against the BattleFloor layer only,
        // up to 1000 units.
        Ray ray = Camera.main.ScreenPointToRay(pos_2d);
        int layerMask = 1 << LayerMask.NameToLayer("BattleFloor");
        float maxDistance = 1000.0f;
        RaycastHit hit;
        bool sccess = false;
        // The camps' touch colliders are switched on for the cast and switched off again
        // afterwards, whether or not the ray hits, so the method leaves them disabled.
        BattleManager.Instance.PlayerCamp.TouchCol.GetComponent<Collider>().enabled = true;
        foreach (var enemyCamp in BattleManager.Instance.EnemyCampList)
        {
            enemyCamp.TouchCol.GetComponent<Collider>().enabled = true;
        }
        // Only hits lower than 0.2 in height count as floor.
        if (Physics.Raycast(ray, out hit, maxDistance, layerMask))
        {
            if (hit.point.y < 0.2f && hit.collider.gameObject.layer == LayerMask.NameToLayer("BattleFloor")) // ちゃんと床判定とったりとか
            {
                pos_3d = hit.point;
                sccess = true;
            }
        }
        BattleManager.Instance.PlayerCamp.TouchCol.GetComponent<Collider>().enabled = false;
        foreach (var enemyCamp in BattleManager.Instance.EnemyCampList)
        {
            enemyCamp.TouchCol.GetComponent<Collider>().enabled = false;
        }
        return sccess;
    }

    /// <summary>
    /// Starts the long-tap coroutine when exactly one finger is down and none is already running;
    /// isLongTapping is cleared only when that coroutine ends. It returns early only when the pause
    /// flags equal Skill exactly.
    /// </summary>
    private void UpdateLongTap()
    {
        if (m_curPauseType == PauseType.Skill)
        {
            return;
        }
        if (BattleTouch.GetTouchCount() == 1 && !isLongTapping)
        {
            isLongTapping = true;
            StartCoroutine(LogTapProgress2());
        }
    }

    private bool LongTapComplete = false;

    /// <summary>
    /// True from the moment a long tap is confirmed until the finger is released or the tap is
    /// cancelled.
    /// </summary>
    public bool isLongTapComplete
    {
        get { return LongTapComplete; }
    }

    private float LONG_TAP_DIST_TH_SQ;      //指が移動したらタップ扱いしない間隔
    // ロングタップの進行度を測定するコルーチン
    private IEnumerator LogTapProgress2()
    {
        // The phases are: 0.05 s with one finger and no player under it, then 0.25 s without
        // drifting past LONG_TAP_DIST_TH_SQ, then TAP_TIME_TH with a ring tracking the finger.
        // Only after that is the long tap complete; the ring keeps tracking until release, which
        // sets the gathering point. A finger count change in the last two stages cancels the tap,
        // while failing the first two phases only waits for all fingers to lift.
        float periodTime = Time.time;       //タッチ継続時間
        bool isAlreadyTouch = false;        //ロングタップ無効
        bool isRetrial = false;             //キャンセル

        //少し様子を見る
        while (Time.time - periodTime < 0.05f)
        {
            if (BattleTouch.GetTouchCount() != 1)
            {
                isAlreadyTouch = true;
                break;
            }
            if (BattleManager.Instance.HasTouchPlayerCache())
            {
                isAlreadyTouch = true;
                break;
            }
            yield return null;
        }

        if (!isAlreadyTouch)
        {
            //タッチ開始位置
            Vector2 startPos = BattleTouch.GetTouchPos();

            //半分の時間タッチし続ける
            periodTime = Time.time;       //タッチ継続時間
            while (Time.time - periodTime < 0.25f)
            {
                if (BattleTouch.GetTouchCount() != 1)
                {
                    isAlreadyTouch = true;
                    break;
                }
                if (Vector2.SqrMagnitude(startPos - BattleTouch.GetTouchPos()) > LONG_TAP_DIST_TH_SQ)
                {
                    isAlreadyTouch = true;
                    break;
                }
                if (BattleManager.Instance.HasTouchPlayerCache())
                {
                    isAlreadyTouch = true;
                    break;
                }
                yield return null;
            }
        }

        if (!isAlreadyTouch)
        {
            periodTime = Time.time;       //タッチ継続時間


            //オブジェクトが残ってるのはやめとく　バグるし
            if (TargetEffect)
            {
                Destroy(TargetEffect);
            }

            //エフェクト生成
            Vector3 pos_3d;
            // The ring is spawned even when the ray misses, at the zero point raised to 0.2, with
            // its renderer hidden.
            bool hit = GetLayCastPos(BattleTouch.GetTouchPos(), out pos_3d);
            pos_3d.y = 0.2f;
            TargetEffect = Instantiate(LineEndPrefab, pos_3d, Quaternion.identity) as GameObject;
            AnimateRotSize TargetScript = TargetEffect.GetComponent<AnimateRotSize>();
            Renderer TargetRenderer = TargetEffect.GetComponent<Renderer>();
            
            Transform EffectTrans = TargetEffect.transform;
            // Ring size scales with camera height: a camera at y 80 gives 2.5 and one at y 40
            // gives 1.25.
            float ringSize = 2.5f * Camera3DTrans.position.y / 80f;
            TargetScript.SetSizeParam(0, ringSize, ringSize / TAP_TIME_TH);
            TargetScript.rotSpeed = 0;
            if (!hit)
            {
                TargetRenderer.enabled = false;
            }


            // The camera lock taken here is released by UnLockDuringTouch on both the completed
            // path and the cancelled path.
            BattleCamera.Instance.LockDuringTouch(false);

            //残りの半分も指を動かなければロングタップ
            while (Time.time - periodTime < TAP_TIME_TH) //0.3
            {
                if (BattleTouch.GetTouchCount() != 1)
                {
                    isRetrial = true;
                    break;
                }
                // レイキャストでとれたらリングを表示
                Vector3 pos;
                if (GetLayCastPos(BattleTouch.GetTouchPos(), out pos))
                {
                    TargetRenderer.enabled = true;
                    pos.y = 0.2f;
                    EffectTrans.position = pos;
                }
                else
                {
                    TargetRenderer.enabled = false;
                }
                yield return null;
            }

            if (!isRetrial)
            {
                LongTapComplete = true;
                TargetScript.rotSpeed = 360;

                BattleChara tempTouchEnemy = null;

                //ロングタップして指を離すまでループ
                while (!BattleTouch.IsDragEndTrg())
                {
                    if (BattleTouch.GetTouchCount() != 1)
                    {
                        //キャンセル
                        isRetrial = true;
                        break;
                    }

                    if (!isSetForceAssemblyPos)
                    {
                        // The pick radius is half the ring size (2.4/4.8), for example 1.25 for a
                        // 2.5 ring. While a forced assembly position is set, the pick is not
                        // refreshed, so tempTouchEnemy keeps its last value, which is null if the
                        // position was forced from the start.
                        tempTouchEnemy = BattleManager.Instance.GetTouchEnemy(ringSize * 2.4f/4.8f, true, false);
                    }
                    if (tempTouchEnemy &&
                        tempTouchEnemy is BattleRobo && ((tempTouchEnemy as BattleRobo).IsDisableRockon))
                    {
                        tempTouchEnemy = null;
                    }

                    if (tempTouchEnemy)
                    {
                        // Material 1 marks an enemy target and material 0 a floor point.
                        TargetScript.ChangeMaterial(1);
                    }
                    else
                    {
                        TargetScript.ChangeMaterial(0);
                    }

                    //集合ポイントのサイズ指定
                    if (tempTouchEnemy && tempTouchEnemy as BattleCamp)
                    {
                        // A camp target gets a ring 1.3 times larger.
                        EffectTrans.localScale = new Vector3(ringSize * 1.3f, ringSize * 1.3f, ringSize * 1.3f);
                    }
                    else
                    {
                        EffectTrans.localScale = new Vector3(ringSize, ringSize, ringSize);
                    }

                    //レイキャストでとれたらリングを表示位置更新
                    Vector3 pos;
                    if (GetLayCastPos(BattleTouch.GetTouchPos(), out pos))
                    {
                        TargetRenderer.enabled = true;
                        pos.y = 0.2f;
                        EffectTrans.position = pos;
                    }
                    else
                    {
                        TargetRenderer.enabled = false;
                    }
                    yield return null;
                }

                if (!isRetrial)
                {
                    // On release, an enemy under the ring takes priority. Otherwise the floor
                    // under the finger is used, and if that ray misses, the ring is destroyed and
                    // no move is given.
                    LongTapComplete = false;

                    //集合座標とエフェクトを更新
                    if (tempTouchEnemy)
                    {
                        // 敵が存在したら敵が集合する
                        SetGatheringPoint(tempTouchEnemy.transform.position, tempTouchEnemy);
                    }
                    else
                    {
                        Vector3 pos;
                        if (GetLayCastPos(BattleTouch.GetTouchPos(), out pos))
                        {
                            SetGatheringPoint(pos, null);
                        }
                        else
                        {
                            Destroy(TargetEffect);
                        }
                    }
                    BattleCamera.Instance.UnLockDuringTouch();
                }
            }
        }

        if (isRetrial)
        {
            // 指を動かしたり、チャージ開始でタッチ判定終了しても来る
            if (TargetEffect)
            {
                Destroy(TargetEffect);
            }
            // isLongTapping is cleared only after every finger lifts, so the same held touch
            // cannot start another check.
            while (BattleTouch.GetTouchCount() != 0)
            {
                yield return null;
            }

            BattleCamera.Instance.UnLockDuringTouch();
            isLongTapping = false;
            LongTapComplete = false;
        }
        else
        {
            // タッチしたままここまで来たらロングタップ無効でタッチ判定終了まで待つ
            while (BattleTouch.GetTouchCount() != 0)
            {
                yield return null;
            }
            // On this path the camera was either never locked or was already unlocked after the
            // release.
            isLongTapping = false;
        }
    }



    /// <summary>
    /// Set by SetForceAssmblyPos: gathering points within 8 units of forceAssemblyPos snap to it,
    /// and points farther away are refused.
    /// </summary>
    private bool isSetForceAssemblyPos = false;
    private Vector3 forceAssemblyPos = new Vector3();
    /// <summary>
    /// 最大どこまで集合可能かを強制指定する
    /// </summary>
    public void SetForceAssmblyPos(Vector3 pos)
    {
        this.isSetForceAssemblyPos = true;
        this.forceAssemblyPos = pos;
    }
    public void ClearForceAssmblyPos()
    {
        this.isSetForceAssemblyPos = false;
    }
    /// <summary>
    /// Squared distance limit: 64 is 8 units.
    /// </summary>
    private float forceAsseblyDistTh = 8 * 8;


    /// <summary>
    /// Clears any multi-move group and the old target effect, then either locks every living player
    /// robot onto chara or, when chara is null, gives each one a destination around pos. With a
    /// forced assembly position, a pos more than 8 units away is refused after those clears, so no
    /// new effect appears and no sound plays.
    /// </summary>
    private void SetGatheringPoint(Vector3 pos, BattleChara chara)
    {
        BattleManager.Instance.ClearMultiMoveGroup();

        if (TargetEffect)
        {
            Destroy(TargetEffect);
        }

        if (isSetForceAssemblyPos)
        {
            if (Vector3.SqrMagnitude(pos - forceAssemblyPos) > forceAsseblyDistTh)
            {
                return; //距離が遠いので指定できない
            }
            pos = forceAssemblyPos;
        }

        //生存してる数をかぞえる
        var aliveCount = 0;
        foreach (var playerObj in BattleManager.Instance.PlayerRoboList)
        {
            if (!playerObj.GetComponent<BattlePlayerRobo>().IsDead())
            {
                aliveCount++;
            }
        }

        //一機の時は集合なし
        float[] units = new float[] { 0, 0, 2, 3, 4, 5 };
        // Circle radius by living count: 0 or 1 alive gives 0, so a lone robot goes to pos itself;
        // 2 to 5 give the same number, and more than 5 stays at 5.
        float assemblyDist = units[Mathf.Clamp(aliveCount, 0, 5)];
        // The angle step divides 360 degrees by the whole list count, dead robots included, and
        // starts at 90 degrees; it advances only for living robots. For example, 3 robots all
        // alive give radius 3 and steps of 120 degrees, so the x/z offsets are (0, 3), (-2.6,
        // -1.5) and (2.6, -1.5).
        float plusRot = Mathf.Deg2Rad * (360.0f / BattleManager.Instance.PlayerRoboList.Count);
        float nowRot = (90.0f/180) * (float)(Math.PI);
        BattlePlayerRobo stabAsLeader = null;

        //集合先のパーティで現在操作キャラが数名でも含まれているかどうか
        bool hasActiveChara = false;
        foreach (var playerObj in BattleManager.Instance.PlayerRoboList)
        {
            var script = playerObj.GetComponent<BattlePlayerRobo>();
            if(script.IsDead())
            {
                continue;
            }
            // The first living robot becomes the fallback leader.
            if(!stabAsLeader)
            {
                stabAsLeader = script;
            }
            if (script.IsActivePlayer())
            {
                hasActiveChara = true;
            }
            if (chara)
            {
                playerObj.GetComponent<BattlePlayerRobo>().RockOn(chara.gameObject, false); //ロックオン
            }
            else
            {
                // 敵が存在せず、集合座標が指定された
                Vector3 point = new Vector3(pos.x + assemblyDist * Mathf.Cos(nowRot), pos.y, pos.z + assemblyDist * Mathf.Sin(nowRot));
                nowRot  += plusRot;
                playerObj.GetComponent<BattlePlayerRobo>().SetMoveDestination(point);
            }
        }

        //今操作している味方が集合先にいないのなら味方のリーダーを操作対象に変える
        if (!hasActiveChara && stabAsLeader)
        {
            // If none of the living robots is the active player, control moves to the first living
            // one.
            stabAsLeader.SetActivePlayer(true);
        }

        // The effect sits at height 0.5 whatever pos.y is.
        Vector3 pos_ = pos; pos_.y = 0.5f;
        TargetEffect = Instantiate(LineEndPrefab, pos_, Quaternion.identity) as GameObject;

        if (chara)         // ロックオンの場合
        {
            TargetEffect.GetComponent<AnimateRotSize>().ChangeMaterial(1);
            TargetEffect.GetComponent<AnimateRotSize>().EndScale = 0; // 小さくして消してしまう
        }
        else
        {
            // 集合チェック開始
            TargetEffect.GetComponent<BattleAssemblyPoint>().StartAssemblyCheck();
        }
        SoundPlayer.PlaySE(SE.SE037_BTL_WAY_DECIDE);
    }


    /// <summary>
    /// タイマースケール
    /// </summary>
    private IEnumerator TimerScaler(Transform trans, float maxSize, float sec)
    {
        // The scale falls linearly from maxSize to 1 over sec seconds and is then set exactly to
        // 1: with 1.25 and 0.5, the scale is 1.125 at 0.25 s.
        float elapsedTime = 0;

        while (elapsedTime < sec)
        {
            float size = (maxSize - 1) * (1 - elapsedTime / sec) + 1;
            trans.localScale = new Vector3(size, size, size);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        trans.localScale = Vector3.one;
    }

    /// <summary>
    /// With sec of 0 or less, the HUD snaps fully on screen at once; otherwise Update slides it
    /// over sec seconds. A positive stage time turns on doTimer and the timer objects; otherwise
    /// the timer objects are hidden and doTimer is left as it was.
    /// </summary>
    public void FadeIn(float sec)
    {
        this.state = STATE.FADE_IN;

        if (sec <= 0)
        {
            this.speed = 1.0f;
            this.outRate = 0.0f;
            this.UpdatePosition();
            state = STATE.STABLE;
        }
        else
        {
            this.speed = 1.0f / sec;
        }

        //タイマー表示
        if (StageCreater.GetStageBaseInfo().stageTime > 0)
        {
            doTimer = true;
            TimerBase.gameObject.SetActive(true);
            StageTimer.gameObject.SetActive(true);
        }
        else
        {
            TimerBase.gameObject.SetActive(false);
            StageTimer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does the same as FadeIn in the other direction, without the timer handling: it snaps off
    /// screen when sec is 0 or less and otherwise slides over sec seconds.
    /// </summary>
    public void FadeOut(float sec)
    {
        this.state = STATE.FADE_OUT;
        if (sec <= 0)
        {
            this.speed = 1.0f;
            this.outRate = 1.0f;
            this.UpdatePosition();
            state = STATE.STABLE;
        }
        else
        {
            this.speed = 1.0f / sec;
        }
    }


    /// <summary>
    /// Pause types are combined as bit flags, so overlapping pauses accumulate and each resume
    /// clears only its own flag.
    /// </summary>
    public void OnPause(PauseType type)
    {
        m_curPauseType |= type;
    }
    public void OnResume(PauseType type)
    {
        m_curPauseType &= ~type;
    }
    /// <summary>
    /// Last second handled by the countdown; 99 never matches a real seconds value from 0 to 59.
    /// </summary>
    private int preSec = 99;

    //ミニマップ表示
    private MiniMapLine minimapLine;

    public GameObject LineEndPrefab;
    private GameObject TargetEffect;
    /// <summary>
    /// Set while LogTapProgress2 runs, so only one instance runs at a time.
    /// </summary>
    private bool isLongTapping = false;
    public GameObject weaponIcon;

    /// <summary>
    /// Set by FadeIn when the stage has a time limit; no code in this class clears it.
    /// </summary>
    private bool doTimer = false;
    private bool isRedTimer = false;

    private bool isBattleStart = false;
    public void OnBattleStart()
    {
        this.isBattleStart = true;
    }
    private BattleTouch battleTouch;
}
