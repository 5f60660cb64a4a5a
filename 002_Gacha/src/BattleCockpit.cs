/*
 * Drives the per-robot battle HUD: a floating icon with HP, stun and skill gauges that sits beside
 * its robot's on-screen position, is joined to it by a line, and is clamped to a screen frame.
 * Every instance registers in a shared static list, and the layout step reads the other entries'
 * robot and icon positions to push icons apart. CalcIconPosition2d computes nextIconPos2D,
 * UpdateNextIconPos commits it, ApplyRoboMoveToIcon carries the icon along with its robot, and
 * LateUpdate places the transform and refreshes the gauges. If all instances compute before any
 * commits, each one reads the others' unchanged icon positions.
 */
using UnityEngine;
using System.Collections.Generic;


public class BattleCockpit : MonoBehaviour
{
    /// <summary>
    /// Stiffness of the spring that pulls the icon toward its desired distance from its own robot.
    /// </summary>
    public const float MyRoboSpring = 800.0f;
    /// <summary>
    /// Used only as the inset of the clamp frame's lower (yMin) edge in ConvertFrameEdgePos.
    /// </summary>
    public const float MyFrontSpring = 200.0f;
    /// <summary>
    /// Stiffness of the push-out from other robots' bodies and from other icons when they overlap.
    /// </summary>
    public const float OtherSpring = 2000.0f;
    public const float FrontRadius = 120.0f;
    const bool revPow = true;
    /// <summary>
    /// Floor for the distance in the inverse-square repulsion, so a very close neighbour can't
    /// produce a huge force; also the inset of the clamp frame's upper edge.
    /// </summary>
    const float minDist = 150.0f;
    /// <summary>
    /// Neighbours and the camp spot farther than this add no repulsion.
    /// </summary>
    const float maxDist = 400.0f;
    const float moveSpeed = 1.0f;

    public GameObject NaviActive;
    public GameObject TargetObj;
    /// <summary>
    /// Its world height scales robot radii in _UpdatePosition2D, and Start caches its transform, so
    /// it must be assigned before Start runs.
    /// </summary>
    [HideInInspector] public BattleCamera BattleCamera;
    [HideInInspector] public Transform BattleCameraTrans;
    /// <summary>
    /// Orthographic HUD camera: its size and aspect define the clamp frame, and ScreenToWorldPoint
    /// maps screen points into its space.
    /// </summary>
    [HideInInspector] public Camera Camera2D;
    public CockpitLine cockpitLine;
    public GameObject IconBase;
    /// <summary>
    /// The paired arrays NaviLines, m_hpBases, SkillGauge, zakoHeikas and skillAttachBtn hold the
    /// left variant at index 0 and the right at index 1.
    /// </summary>
    public GameObject[] NaviLines;
    public Transform[] lineConnecter;

    public SsSprite m_hpSprite;
    public SsSprite m_stunSprite;
    public GameObject[] m_hpBases;
    /// <summary>
    /// Shown only for pilotless robots; Start destroys them and empties the array otherwise, so
    /// later loops over it do nothing.
    /// </summary>
    public SsSprite[] zakoHeikas;
    public SsSprite[] SkillGauge;

    public SsSprite CharFrame;
    public SsSprite CharBG;
    public BattleFaceIcon CharFaceHud;
    public Transform GaugeBase;
    public GameObject backAttackDisp;
    public GameObject weakAttackDisp;
    public SsSprite[] skillAttachBtn;
	public GameObject TokkoDispS;
	public GameObject TokkoDispL;

    /// <summary>
    /// Remembers whether HP is below 20%, so the blinking HP-base animation starts or stops only on
    /// the transition.
    /// </summary>
    bool isRedAlert = false;
    /// <summary>
    /// isIconFrameOut is set when ConvertFrameEdgePos had to move the icon; isRoboIconFrameOut when
    /// robot and icon are both off the frame.
    /// </summary>
    bool isIconFrameOut = false;
    bool isRoboIconFrameOut = false;
    bool isGameEnd = false;

    /// <summary>
    /// Depth of IconBase recorded in Awake. Placements keep it unless they add the per-instance
    /// offset.
    /// </summary>
    float m_FloatingIconBaseZ;

    BattleRobo m_TargetRobo;
    /// <summary>
    /// Set only when the target carries this component; used for the stun gauge.
    /// </summary>
    BattleRaidRobo m_TargetRaidRobo;
    /// <summary>
    /// Anchor projected to the screen. It stays null for unsupported robot types, which makes
    /// positioning and LateUpdate return early.
    /// </summary>
    Transform m_TargetHip;
    Vector3 m_TargetHipPrevPos;

    /// <summary>
    /// Position in instanceList at registration; gives this icon its own depth offset.
    /// </summary>
    private int instanceIndex = 0;

    SsSprite comboAttackSsS;

    SsSprite[] hpBaseSprite;
    Renderer HPBarRenderer;
    MaterialPropertyBlock cursorColorBlocker;
    public BattleButtonAnim SkillButtonFlash;
    bool chainBurstButtonDisp = false;

    /// <summary>
    /// The projected point is 3 world units above the anchor.
    /// </summary>
    Vector3 centerOffset = new Vector3(0, 3, 0);

    /// <summary>
    /// Only SKILL_OK and SKILL_OUT_RANGE give the button a distinct look; every other value resets
    /// it.
    /// </summary>
    enum STATE
    {
        NONE,
        BACK_ATTACK,
        SKILL_OK,
        SKILL_OUT_RANGE,
        ON_SKILL,
        COMBO_OK,
    }


    bool isSkillButtonEnable = true;
    bool enableDestination = true;
    /// <summary>
    /// Set by SetNaviActive. When true, the skill button may show even with DispSkillButtonAll off.
    /// </summary>
    bool isSelected = false;
    /// <summary>
    /// Set in Start. Disables the floating icon, positioning and the per-frame HUD updates.
    /// </summary>
    bool isRaidBoss = false;
    bool isPausePositionUpdate = false;
    public Transform Robo2DTrans;
    Transform IconTrans;
    /// <summary>
    /// If any of these three is set, LateUpdate disables SkillButtonFlash: off-frame, reinforce
    /// pause, or SetSkillButtonEnabled(false).
    /// </summary>
    bool skillInvalidOnEdge = false;
    bool skillInvalidReinforce = false;
    bool skillInvalidOther = false;
    Transform[] hpTrans = new Transform[2];
    Transform[] faceTrans = new Transform[2];
    Renderer[] HPBaseRenderer = new Renderer[2];
    Renderer[] SkillGaugeRenderer = new Renderer[2];



    /// <summary>
    /// Desired icon distance is HudRadius + RoboRadiusBase * heightRate + LineDistSpace, e.g. 60 +
    /// 80 * 1 + 15 = 155 when the camera is at baseCamHeight.
    /// </summary>
    public float HudRadius = 60.0f;
    public float RoboRadiusBase = 80.0f;
    public float LineDistSpace = 15.0f;
    public float baseCamHeight = 80.0f;

    /// <summary>
    /// Reset at the start of each _UpdatePosition2D call, so they hold only the last step's values
    /// and no velocity carries between frames.
    /// </summary>
    public Vector2 Acc = new Vector2(0, 0);
    public Vector2 Vel = new Vector2(0, 0);

    /// <summary>
    /// iconPos2D is the committed icon position and nextIconPos2D the pending one; MyCharaPos2D is
    /// the robot's projected point, and preRoboPos2D its previous value, used to carry the icon
    /// along.
    /// </summary>
    Vector2 iconPos2D;
    Vector2 nextIconPos2D;
    Vector2 MyCharaPos2D;
    Vector2 preRoboPos2D;
    /// <summary>
    /// When set, the next CalcIconPosition2d re-seeds the icon and runs 20 settling steps.
    /// </summary>
    bool initPos;
    /// <summary>
    /// True while the icon turns by more than 10 degrees toward its goal direction. It suppresses
    /// this icon's overlap pushes, and other icons ignore it.
    /// </summary>
    bool isRotating;

    STATE state;

    /// <summary>
    /// Allows only one gauge shake at a time.
    /// </summary>
    bool isOnShake = false;
    /// <summary>
    /// Starts true, so Start's SetSide(false) always takes effect.
    /// </summary>
    private bool isLeftSide = true;


    /// <summary>
    /// Runs one layout step and returns the new icon position without storing it, apart from
    /// setting isRotating, Acc and Vel. It picks a direction away from nearby robots and the camp
    /// spot, turns the icon about its robot toward it, adds a distance spring and overlap pushes,
    /// then moves the icon only along that direction.
    /// </summary>
    Vector2 _UpdatePosition2D(float deltaTime, bool init)
    {
        // Caps the step at 0.05 s so a long frame can't overshoot the springs.
        deltaTime = Mathf.Min(deltaTime, 0.05f);
        Vel = Vector2.zero;

        float z = transform.position.z;
        Acc = Vector2.zero;

        float baseCamHeight = this.baseCamHeight;
        // Scales robot radii with camera height: with baseCamHeight 80 and the camera at y 160,
        // heightRate is 0.5 and RoboRadius is 40.
        float heightRate = baseCamHeight / BattleCamera.transform.position.y;
        float RoboRadius = this.RoboRadiusBase * heightRate;

        Vector2 forceDir = Vector2.zero;


        // Sums an inverse-square push from each other active robot within maxDist, with the
        // distance floored at minDist. Its size is 10000 / dist1², so about 0.44 at 100 or 150
        // units and 0.11 at 300.
        foreach (var cp in instanceList)
        {
            if (cp == this)
                continue;
            if (cp.gameObject.activeInHierarchy == false)
                continue;
            Vector2 iroboPos2D = cp.MyCharaPos2D;
            Vector2 sa = MyCharaPos2D - iroboPos2D;
            float dist = sa.magnitude;
            if (dist > maxDist)
                continue;
            float dist1 = Mathf.Max(minDist, dist);
            if (dist1 > float.Epsilon)
                forceDir += 10000.0f * sa / dist / dist1 / dist1;
        }
        //target spot
        Vector2 spot_sa = MyCharaPos2D - BattleCockpitManager.campPos2D;
        float spot_dist = spot_sa.magnitude;
        // The camp spot pushes the same way as a robot.
        if (spot_dist <= maxDist)
        {
            float spot_dist1 = Mathf.Max(minDist, spot_dist);
            if (spot_dist1 > float.Epsilon)
            {
                forceDir += 10000.0f * spot_sa / spot_dist / spot_dist1 / spot_dist1;
            }
        }

        // Only the direction is used from here; the magnitudes just weigh the sources against each
        // other.
        forceDir.Normalize();

        // With nothing in range the sum is zero, so the icon keeps its current bearing from the
        // robot.
        if (forceDir == Vector2.zero)
            forceDir = (iconPos2D - MyCharaPos2D).normalized;
        float rotFactor = 1.0f;
        // Limits turning. frameRot 0.1 turns a tenth of the angle, but beyond 10 degrees it
        // becomes 1/angle, capping the turn at 1 degree per step. At 45 degrees, t = 1/45 and the
        // icon turns 1 degree; at 5 degrees it turns 0.5.
        float angle = Vector2.Angle(iconPos2D - MyCharaPos2D, forceDir);
        float frameRot = 0.1f;
        if (angle * frameRot > rotFactor)
        {
            frameRot = rotFactor / angle;
            isRotating = true;
        }
        else
            isRotating = false;

        // During initialisation the icon snaps fully to the new direction in one step.
        if (init)
            frameRot = 1.0f;
        Vector2 nv = Vector3.Slerp((iconPos2D - MyCharaPos2D).normalized, forceDir, frameRot);
        // Rotates the icon about the robot at its current distance; Slerp runs on Vector3 and the
        // result drops z.
        iconPos2D = MyCharaPos2D + nv * (iconPos2D - MyCharaPos2D).magnitude;

        // The spring target is the point at desire_dist from the robot on the icon's current side.
        // An icon 10 units too close gets an outward Acc of 10 * 800 = 8000.
        float desire_dist = (HudRadius + RoboRadius + LineDistSpace);
        Vector2 centerForce = (MyCharaPos2D - iconPos2D).normalized;
        Vector2 posAfter = MyCharaPos2D - centerForce * desire_dist;
        Acc = (posAfter - iconPos2D) * MyRoboSpring;

        // Overlap pushes are skipped while turning, so a turning icon can pass over others.
        if (!isRotating)
        {
            // Pushes the icon out of other robots' bodies. The factor falls linearly from 1 at the
            // robot's point to 0 at HudRadius plus that robot's scaled radius, and it multiplies
            // the unnormalised offset.
            foreach (var cp in instanceList)
            {
                if (cp == this)
                    continue;
                if (cp.gameObject.activeInHierarchy == false)
                    continue;
                float bounce_dist_in = HudRadius + cp.RoboRadiusBase * heightRate;
                Vector2 iroboPos2D = cp.MyCharaPos2D;
                Vector2 sa = iconPos2D - iroboPos2D;
                float dd = sa.sqrMagnitude;
                if (dd > bounce_dist_in * bounce_dist_in)
                    continue;
                float bForce = (bounce_dist_in - Mathf.Sqrt(dd)) / bounce_dist_in;
                Acc += sa * bForce * OtherSpring;
            }

            // Same push against other icons, skipping those that are themselves turning.
            foreach (var cp in instanceList)
            {
                if (cp == this)
                    continue;
                if (cp.gameObject.activeInHierarchy == false)
                    continue;
                if (cp.isRotating)
                    continue;
                float bounce_dist_in = HudRadius + cp.HudRadius;
                Vector2 sa = iconPos2D - cp.iconPos2D;
                float dd = sa.sqrMagnitude;
                if (dd > bounce_dist_in * bounce_dist_in)
                    continue;
                float bForce = (bounce_dist_in - Mathf.Sqrt(dd)) / bounce_dist_in;
                Acc += sa * bForce * OtherSpring;
            }
        }
        Vel += Acc * deltaTime;

        // Keeps only the motion along forceDir, so the icon slides in or out along that line. With
        // Acc 8000 aligned to forceDir at 1/60 s, Vel is about 133 and the move about 2.2 units.
        Vector2 nextIconPos = iconPos2D + forceDir * Vector2.Dot(forceDir, Vel * deltaTime);

        return nextIconPos;
    }
    
    /// <summary>
    /// Null when IconBase was not assigned, because Awake caches the transform only then.
    /// </summary>
    public Transform GetFloatingIconTrans()
    {
        return IconTrans;
    }
	
	/// <summary>
	/// With reset, re-arms initPos on reactivated cockpits so their icons re-settle on the next
	/// CalcIconPosition2d.
	/// </summary>
	static public void SetActiveAll( bool activate, bool reset = false )
	{
		foreach( BattleCockpit deleter in instanceList )
		{
			deleter.SetActive( activate );
			if( activate && reset )
				deleter.InitPos();
		}
	}
		
	/// <summary>
	/// Cockpits whose TargetObj is in _ignoreList keep their current visibility.
	/// </summary>
	static public void SetFloatingIconVisible( bool visible , List<GameObject> _ignoreList = null )
	{
		foreach( BattleCockpit cockpit in instanceList )
		{
			if( _ignoreList != null )
			{
				if( _ignoreList.Contains( cockpit.TargetObj ) )
					continue;
			}
            cockpit.FloatingIconVisible(visible);
		}
	}

    /// <summary>
    /// Raid bosses keep their icon and line hidden regardless.
    /// </summary>
    public void FloatingIconVisible(bool visible)
    {
        if (isRaidBoss)
            return;
        IconBase.SetActive(visible);
        cockpitLine.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Live cockpits, added in Awake and removed in OnDestroy; the layout reads the other entries.
    /// 15 is only the initial capacity.
    /// </summary>
    static public List<BattleCockpit> instanceList = new List<BattleCockpit>(15);
    static public void EnableHudFaceIconSwipe(bool enable)
    {
        foreach (var instance in instanceList)
        {
            if (instance.CharFaceHud)
                instance.CharFaceHud.enableButton = enable;
        }
    }

    /// <summary>
    /// Registers before Start, so other cockpits see it at once. hpBaseSprite mirrors m_hpBases
    /// index by index and leaves null where a slot is empty.
    /// </summary>
    void Awake()
    {
        instanceList.Add(this);
        instanceIndex = instanceList.Count - 1;
        if (m_hpBases != null && m_hpBases.Length > 0)
        {
            hpBaseSprite = new SsSprite[m_hpBases.Length];
            for (int i = 0; i < m_hpBases.Length; ++i)
            {
                if (m_hpBases[i])
                    hpBaseSprite[i] = m_hpBases[i].GetComponent<SsSprite>();
            }
        }
        if (IconBase)
        {
            IconTrans = IconBase.transform;
            m_FloatingIconBaseZ = IconTrans.position.z;
        }
    }

    void OnDestroy()
    {
        instanceList.Remove(this);
    }

    // Use this for initialization
    void Start()
    {
        // Configures the HUD for the target's robot type. For raid bosses it stops after finding
        // the anchor, so frames, sides, button state and initPos stay untouched and the icon is
        // never laid out.
        if (NaviActive)
            NaviActive.SetActive(false);

        m_TargetRobo = TargetObj.GetComponent<BattleRobo>();
        m_TargetRaidRobo = TargetObj.GetComponent<BattleRaidRobo>();

        {
            // A normal robo whose model is a raid boss gets a separate HP gauge prefab from
            // Resources, pointed at the same target, and the floating icon is hidden.
            var roboRaid = TargetObj.GetComponent<BattleNormalRobo>();
            if (roboRaid && roboRaid.RoboModel.IsRaidBoss)
            {
                var hpGaugeUp = Instantiate(Resources.Load("prefab/Battle/OutScene/Other/RareRaidBossHPGaugeUP")) as GameObject;
                var battleRaidBossHPGauge = hpGaugeUp.GetComponent<BattleRaidBossHPGauge>();
                battleRaidBossHPGauge.TargetObj = this.TargetObj;
                isRaidBoss = true;
                if (cockpitLine)
                    cockpitLine.gameObject.SetActive(false);
                if (IconBase)
                    IconBase.SetActive(false);
            }
        }
        if ((m_TargetRobo as BattleRaidRobo) != null)
        {
            isRaidBoss = true;
            if (cockpitLine)
                cockpitLine.gameObject.SetActive(false);
            if (IconBase)
                IconBase.SetActive(false);
        }


        // Picks the anchor: CenterTrans for raid robos, the model transform for normal ones. Any
        // other type logs an error and leaves the anchor null.
        if (m_TargetRobo as BattleRaidRobo != null)
        {
            m_TargetHip = m_TargetRobo.CenterTrans;
        }
        else if (m_TargetRobo as BattleNormalRobo != null)
        {
            var roboNormal = (BattleNormalRobo)m_TargetRobo;
            m_TargetHip = roboNormal.RoboModel.transform;
        }
        else
        {
            Debug.LogError("invalid type : " + m_TargetRobo.GetType());
        }

        BattleCameraTrans = BattleCamera.transform;

        if (isRaidBoss)
            return;

        bool isEnemy = (m_TargetRobo as BattleEnemyRobo != null
            || m_TargetRobo as BattleRaidRobo != null
            || m_TargetRobo as BattlePVPEnemyRobo != null);

        // The pilotless sprites use the AttackType value directly; CharFrame adds 3 to it for
        // enemies.
        int frameInd = (int)m_TargetRobo.AttackType;

        if (zakoHeikas.Length >= 2)
        {
            zakoHeikas[0].AnimFrame = frameInd;
            zakoHeikas[1].AnimFrame = frameInd;
        }

        if (isEnemy)
            frameInd = frameInd + 3;

        CharFrame.AnimFrame = frameInd;

        if ((m_TargetRobo as BattleRaidRobo) != null)
        {
            if (zakoHeikas.Length >= 2)
            {
                Destroy(zakoHeikas[0].gameObject);
                Destroy(zakoHeikas[1].gameObject);
                zakoHeikas = new SsSprite[0];
            }
        }
        else if ((m_TargetRobo as BattleNormalRobo) != null)
        {
            var roboNormal = (BattleNormalRobo)m_TargetRobo;
            // With no pilot, the frame and background are destroyed, the pilotless sprites are
            // shown, the icon's children are raised 40 units, and LineDistSpace drops to a third
            // (15 becomes 5), pulling the icon closer.
            if (roboNormal.PilotId <= 0)
            {
                Destroy(CharFrame.gameObject);
                Destroy(CharBG.gameObject);
                if (zakoHeikas.Length >= 2)
                {
                    zakoHeikas[0].gameObject.SetActive(true);
                    zakoHeikas[1].gameObject.SetActive(true);
                }

                if (IconBase != null)
                {
                    foreach (Transform child in IconBase.transform)
                    {
                        child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y + 40, child.localPosition.z);
                    }
                }
                LineDistSpace = LineDistSpace / 3;
            }
            else
            {
                // With a pilot, a paused face sprite is built under IconBase on the Battle2D
                // layer, showing the frame DrawIcon picks for the pilot id and rarity.
                GameObject tongueList = new GameObject("faceicon_chr_chr_ssa");
                tongueList.layer = LayerMask.NameToLayer("Battle2D");
                tongueList.transform.parent = IconBase.transform;
                tongueList.transform.localPosition = new Vector3(0, 10, 4);
                tongueList.transform.localRotation = Quaternion.identity;
                tongueList.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                SsSprite tongueSprite = tongueList.AddComponent<SsSprite>();
                tongueSprite.Animation = SsAssetBundleManager.GetAnimation("faceicon_chr_chr_ssa");
                tongueSprite.AnimFrame = DrawIcon.GetPilotIconId(roboNormal.PilotId, roboNormal.PilotRarity);
                tongueSprite.PlayAtStart = false;
                tongueSprite.Pause();
                tongueSprite.UpdateAlways();

                if (zakoHeikas.Length >= 2)
                {
                    Destroy(zakoHeikas[0].gameObject);
                    Destroy(zakoHeikas[1].gameObject);
                    zakoHeikas = new SsSprite[0];
                }

                if (CharBG)
                    CharBG.AnimFrame = isEnemy ? 1 : 0;
            }
        }
        else
        {
            Debug.LogError("invalid type : " + m_TargetRobo.GetType());
        }

        // Because isLeftSide starts true, this call always takes effect and shows the right-side
        // variants.
        SetSide(false);

        // SetState ignores a value equal to the current state, so state is set to SKILL_OK first
        // to force the NONE branch that resets the skill buttons.
        state = STATE.SKILL_OK;
        SetState(STATE.NONE);

        // For allies, the selection marker is aimed at the robot and moved under the robot's
        // parent.
        if (!isEnemy && NaviActive)
        {
            var RoboSelectionS = NaviActive.GetComponent<BattleRoboSelection>();
            if (RoboSelectionS)
            {
                RoboSelectionS.SetRoboAttackType(m_TargetRobo.AttackType);
                RoboSelectionS.SetTarget(m_TargetRobo.transform);
            }
            NaviActive.transform.parent = m_TargetRobo.transform.parent;
        }

        // Raid-tokkou player robos show the large marker when they are the main tokkou and the
        // small one otherwise; all others show neither.
        if (((m_TargetRobo as BattlePlayerRobo) != null) && (m_TargetRobo as BattleNormalRobo).IsRaidTokkou)
        {
            if ((m_TargetRobo as BattleNormalRobo).IsMainTokkou)
            {
                if (TokkoDispL != null)
                    TokkoDispL.SetActive(true);
                if (TokkoDispS != null)
                    TokkoDispS.SetActive(false);
            }
            else
            {
                if (TokkoDispL != null)
                    TokkoDispL.SetActive(false);
                if (TokkoDispS != null)
                    TokkoDispS.SetActive(true);
            }
        }
		else
		{
            if (TokkoDispL != null)
                TokkoDispL.SetActive(false);
            if (TokkoDispS != null)
                TokkoDispS.SetActive(false);
        }

        // Arms the 20-step settle for the first CalcIconPosition2d.
        initPos = true;
    }

    /// <summary>
    /// Shows the variant for the chosen side and hides the other. Arrays with fewer than two
    /// entries are left alone, and a call with the current side does nothing. Skill buttons toggle
    /// only their renderer, because ConvertFrameEdgePos uses their activation for off-frame hiding.
    /// </summary>
    public void SetSide(bool left)
    {
        if (isLeftSide == left)
            return;

        isLeftSide = left;
        int indL = left ? 0 : 1;
        int indR = left ? 1 : 0;

        if (NaviLines.Length >= 2)
        {
            NaviLines[indL].gameObject.SetActive(true);
            NaviLines[indR].gameObject.SetActive(false);
        }

        if (m_hpBases.Length >= 2)
        {
            m_hpBases[indL].gameObject.SetActive(true);
            m_hpBases[indR].gameObject.SetActive(false);
        }
        if (SkillGauge.Length >= 2)
        {
            SkillGauge[indL].gameObject.SetActive(true);
            SkillGauge[indR].gameObject.SetActive(false);
        }

        if (zakoHeikas.Length >= 2)
        {
            zakoHeikas[indL].gameObject.SetActive(true);
            zakoHeikas[indR].gameObject.SetActive(false);
        }

        if (skillAttachBtn.Length >= 2)
        {
            skillAttachBtn[indL].renderer.enabled = true;
            skillAttachBtn[indR].renderer.enabled = false;
        }
    }

    void OnEnable()
    {
    }

    /// <summary>
    /// On init it projects the anchor, seeds the icon at offset (80, -60), 100 units away, and runs
    /// 20 steps of 1/30 s, committing each. Otherwise it runs one 1/60 s step into nextIconPos2D
    /// and leaves the commit to UpdateNextIconPos.
    /// </summary>
    public void CalcIconPosition2d()
    {
        if (!m_TargetHip)
            return;

        if (isRaidBoss)
            return;

        if (isPausePositionUpdate)
            return;

        if (initPos)
        {
            MyCharaPos2D = Conver3Dto2DPosition(m_TargetHip.position + centerOffset);
            iconPos2D = nextIconPos2D = MyCharaPos2D + new Vector2(80.0f, -60.0f);
            preRoboPos2D = MyCharaPos2D;
            for (int i = 0; i < 20; i++)
            {
                nextIconPos2D = _UpdatePosition2D(1.0f / 30, true);
                iconPos2D = nextIconPos2D;
            }
        }
        else
        {
            nextIconPos2D = _UpdatePosition2D(1.0f / 60, false);
        }

        m_TargetHipPrevPos = m_TargetHip.position;
        initPos = false;
    }

    /// <summary>
    /// Returns pos unchanged when it is inside the frame. Otherwise it pulls pos toward the frame's
    /// origin onto the first edge it crosses. It also hides or restores the HUD parts when robot
    /// and icon are both outside, doing that work only when the state changes.
    /// </summary>
    Vector3 ConvertFrameEdgePos(Vector3 pos, Vector3 roboPos)
    {

        // The frame is centred on the 2D origin, with half-height equal to the orthographic size
        // and half-width that times aspect. Margins are 30 at the sides, 200 at the bottom and 150
        // at the top, and all drop to 0 while a skill plays.
        float frame2DHeight = Camera2D.orthographicSize;
        float frame2DWidth = Camera2D.orthographicSize * Camera2D.aspect;

        float topOffset = MyFrontSpring;
        float botOffset = minDist;
        float baseWidthMergin = 30f;
        if (BattleManager.Instance.RoboSkillManager.IsOnPlayingSkill())
        {
            topOffset = 0;
            botOffset = 0;
            baseWidthMergin = 0;
        }
        // With size 320 and aspect 1.5, the rect runs x from -450 to 450 and y from -120 to 170.
        Rect baseRect = new Rect(-frame2DWidth + baseWidthMergin, -frame2DHeight + topOffset, frame2DWidth * 2 - (baseWidthMergin * 2), frame2DHeight * 2 - topOffset - botOffset);


        bool rInFrame = baseRect.Contains(roboPos);
        bool hInFrame = baseRect.Contains(pos);
        // Hidden only when both are outside, so a robot at the edge keeps its HUD while its icon
        // is still on screen; the flag also blocks the skill flash.
        if (!rInFrame && !hInFrame)
        {
            if (!isRoboIconFrameOut)
            {
                foreach (SsSprite skb in skillAttachBtn)
                {
                    skb.gameObject.SetActive(false);
                }

                cockpitLine.renderer.enabled = false;
                foreach (GameObject naviLine in NaviLines)
                {
                    naviLine.renderer.enabled = false;
                }
                if (m_hpSprite)
                    m_hpSprite.renderer.enabled = false;
                if (m_stunSprite)
                    m_stunSprite.renderer.enabled = false;
                foreach (GameObject hpBase in m_hpBases)
                {
                    hpBase.renderer.enabled = false;
                }
                foreach (SsSprite heika in zakoHeikas)
                {
                    heika.renderer.enabled = false;
                }
                foreach (SsSprite gauge in SkillGauge)
                {
                    gauge.renderer.enabled = false;
                }
                skillInvalidOnEdge = true;
            }
            isRoboIconFrameOut = true;
        }
        else
        {
            if (isRoboIconFrameOut)
            {
                foreach (SsSprite skb in skillAttachBtn)
                {
                    skb.gameObject.SetActive(true);
                }
                cockpitLine.renderer.enabled = true;
                foreach (GameObject naviLine in NaviLines)
                {
                    naviLine.renderer.enabled = true;
                }
                if (m_hpSprite)
                    m_hpSprite.renderer.enabled = true;
                if (m_stunSprite)
                    m_stunSprite.renderer.enabled = true;
                foreach (GameObject hpBase in m_hpBases)
                {
                    hpBase.renderer.enabled = true;
                }
                foreach (SsSprite heika in zakoHeikas)
                {
                    heika.renderer.enabled = true;
                }
                foreach (SsSprite gauge in SkillGauge)
                {
                    gauge.renderer.enabled = true;
                }
                skillInvalidOnEdge = false;
            }
            isRoboIconFrameOut = false;

        }

        if (hInFrame)
        {
            isIconFrameOut = false;
            return pos;

        }

        // Each violated edge gives a candidate by scaling pos toward the origin until it meets
        // that edge, and the one nearest the origin wins. For pos (900, 100) in the rect above,
        // only the right edge applies: scaling by 450/900 gives (450, 50).
        Vector2 farPoint = Vector2.zero;

        float dist = float.MaxValue;

        if (pos.x <= baseRect.xMin)
        {   //左枠外
            float ahhl = Mathf.Abs(baseRect.xMin / pos.x);
            Vector2 hoge = new Vector2(baseRect.xMin, pos.y * ahhl);
            if (hoge.sqrMagnitude < dist)
            {
                farPoint = hoge;
                dist = hoge.sqrMagnitude;
            }
        }
        if (pos.x >= baseRect.xMax)
        {   //右枠外
            float ahhr = Mathf.Abs(baseRect.xMax / pos.x);
            Vector2 hoge = new Vector2(baseRect.xMax, pos.y * ahhr);
            if (hoge.sqrMagnitude < dist)
            {
                farPoint = hoge;
                dist = hoge.sqrMagnitude;
            }

        }
        if (pos.y <= baseRect.yMin)
        {   //下枠外
            float ahth = Mathf.Abs(baseRect.yMin / pos.y);
            Vector2 hoge = new Vector2(pos.x * ahth, baseRect.yMin);
            if (hoge.sqrMagnitude < dist)
            {
                farPoint = hoge;
                dist = hoge.sqrMagnitude;
            }

        }
        // frame2DHeight - botOffset equals baseRect.yMax.
        if (pos.y >= frame2DHeight - botOffset)
        {   //上枠外
            float aht = Mathf.Abs((baseRect.yMax) / pos.y);
            Vector2 hoge = new Vector2(pos.x * aht, frame2DHeight - botOffset);
            if (hoge.sqrMagnitude < dist)
            {
                farPoint = hoge;
                dist = hoge.sqrMagnitude;
            }
        }

        // z is kept from the input.
        pos.x = farPoint.x;
        pos.y = farPoint.y;
        isIconFrameOut = true;
        return pos;
    }

    void InitPos()
    {
        initPos = true;
    }

    /// <summary>
    /// Maps a world point through the main camera's screen space into Camera2D's world space. A
    /// negative screen z means the point is behind the main camera, so its x and y are negated.
    /// This overload sets z; the private one returns only x and y.
    /// </summary>
    public Vector3 Conver3Dto2DPosition(Vector3 pos3D, float z)
    {
        var p2 = Camera.main.WorldToScreenPoint(pos3D);
        if (p2.z < 0)
        {
            p2.x = p2.x * -1;
            p2.y = p2.y * -1;
        }
        var p3 = Camera2D.ScreenToWorldPoint(p2);
        p3.z = z;
        return p3;
    }

    Vector2 Conver3Dto2DPosition(Vector3 pos3D)
    {
        var p2 = Camera.main.WorldToScreenPoint(pos3D);
        if (p2.z < 0)
        {
            p2.x = p2.x * -1;
            p2.y = p2.y * -1;
        }
        Vector2 p3 = (Vector2)Camera2D.ScreenToWorldPoint(p2);
        return p3;
    }

    /// <summary>
    /// Re-projects the robot, moves the 2D robot marker there at its own z, and shifts the icon by
    /// the same on-screen displacement so it follows the robot.
    /// </summary>
    public void ApplyRoboMoveToIcon()
    {
        if (!m_TargetHip)
            return;
        float z = Robo2DTrans.position.z;
        MyCharaPos2D = Conver3Dto2DPosition(m_TargetHip.position + centerOffset);
        Robo2DTrans.position = new Vector3(MyCharaPos2D.x, MyCharaPos2D.y, z);
        iconPos2D = iconPos2D + (MyCharaPos2D - preRoboPos2D);
        preRoboPos2D = MyCharaPos2D;
    }

    /// <summary>
    /// Commits the position computed by the last CalcIconPosition2d.
    /// </summary>
    public void UpdateNextIconPos()
    {
        iconPos2D = nextIconPos2D;
    }

    // Last update
    void LateUpdate()
    {
        // Places the icon and refreshes the HUD after movement. It needs a main camera and an
        // anchor, and skips raid bosses.
        if (!Camera.main)
            return;

        if (!m_TargetHip)
            return;

        if (isRaidBoss)
            return;

        Vector3 nextIconPos = new Vector3(iconPos2D.x, iconPos2D.y, m_FloatingIconBaseZ);
        Vector3 pos = ConvertFrameEdgePos(nextIconPos, MyCharaPos2D);

        // Icons at the frame edge or mid-turn get a depth offset of 10 per instance index (20 for
        // index 1), so overlapping icons don't share a depth.
        if (isIconFrameOut || isRotating)
            pos.z = m_FloatingIconBaseZ + 10 * (instanceIndex + 1);

        IconTrans.position = pos;

        // Side switching has a 60-unit dead band, tested on the unclamped icon. On the left it
        // flips once the icon's x reaches the robot's x + 30; on the right it flips back only
        // below the robot's x - 30. With the robot at 0 and the icon at 20, either side is kept.
        if (isLeftSide)
            SetSide(MyCharaPos2D.x + 30.0f > nextIconPos.x);
        else
            SetSide(MyCharaPos2D.x - 30.0f > nextIconPos.x);

        // Connector for the current side; the line runs from the 2D robot marker to it.
        var lineConnecterLocalTrans = lineConnecter[isLeftSide ? 0 : 1].position;

        Vector2 hudLocalPos = (Vector2)(IconTrans.localPosition + lineConnecterLocalTrans);
        cockpitLine.SetPos(Robo2DTrans.position, lineConnecterLocalTrans);

        // The frame rises as HP falls: with an end frame of 100 and HP_RATE 0.25, it shows frame
        // 75.
        if (m_hpSprite)
        {
            m_hpSprite.AnimFrame = m_hpSprite._endAnimeFrame * (1.0f - m_TargetRobo.HP_RATE);
            m_hpSprite.UpdateAlways();
        }
        // The stun gauge updates only for raid-robo targets.
        if (m_stunSprite && m_TargetRaidRobo)
        {
            m_stunSprite.AnimFrame = m_stunSprite._endAnimeFrame * (1.0f - m_TargetRaidRobo.GetStunRate());
            m_stunSprite.UpdateAlways();
        }

        if (hpBaseSprite != null)
        {
            // Below 20% HP the bases loop frames 10 to 30; on recovery they pause at frame 0.
            bool isNewRed = m_TargetRobo.HP_RATE < 0.2f;
            if (isNewRed != isRedAlert)
            {
                if (isNewRed)
                {
                    foreach (var hpBase in hpBaseSprite)
                    {
                        hpBase.SetStartEndFrame(10, 30);
                        hpBase.ResetAnimationStatus();
                        hpBase.Play();
                    }
                }
                else
                {
                    foreach (var hpBase in hpBaseSprite)
                    {
                        hpBase.Pause();
                        hpBase.AnimFrame = 0;
                    }
                }
                isRedAlert = isNewRed;
            }
        }

        BattleNormalRobo roboPlayer = m_TargetRobo as BattleNormalRobo;

        if (SkillGauge.Length >= 2 && roboPlayer)
        {
            // Both gauges show the charge rate clamped to 0..1 as frames 0..100.
            SkillGauge[0].AnimFrame = Mathf.Clamp01(roboPlayer.SkillChargeRate) * 100;
            SkillGauge[1].AnimFrame = Mathf.Clamp01(roboPlayer.SkillChargeRate) * 100;
        }

        // A robo already using its skill comes first. Otherwise, since && binds tighter than ||,
        // the next test passes on the four player conditions together or on chainBurstButtonDisp
        // alone. The burst flag suffices even without a BattleNormalRobo, and the inner check then
        // gives SKILL_OUT_RANGE.
        if (roboPlayer && roboPlayer.IsOnSkill())
        {
            SetState(STATE.ON_SKILL);
        }
        else if (roboPlayer && // CONDITION: ROBO MUST BE PLAYER
              (roboPlayer && roboPlayer.EnableRoboSkill() && isSkillButtonEnable) && // CONDITION: EXECUTABLE BY ROBO
                        BattleManager.Instance.RoboSkillManager.IsOnSkill() == false && // CONDITION: SKILL IS NOT EXECUTED
              (SingletonMonoBehaviour<BattleConfig>.Instance.DispSkillButtonAll || isSelected) ||
                        chainBurstButtonDisp) // CONDITION: SELECTABLE, OR BURST IS OK
        {
            if (roboPlayer && roboPlayer.ExistTargetOnSkillRange())
            {
                SetState(STATE.SKILL_OK);
            }
            else
            {
                SetState(STATE.SKILL_OUT_RANGE);
            }
        }
        else
        {
            SetState(STATE.NONE);
        }

        // Back and weak attack markers show only while no skill pause is active.
        if (backAttackDisp)
        {
            if (roboPlayer && roboPlayer.IsDuringBackAttack() && !BattleManager.Instance.IsPause(PauseType.Skill))
                backAttackDisp.SetActive(true);
            else
                backAttackDisp.SetActive(false);
        }
        if (weakAttackDisp)
        {
            if (roboPlayer && roboPlayer.IsDuringWeakAttack() && !BattleManager.Instance.IsPause(PauseType.Skill))
                weakAttackDisp.SetActive(true);
            else
                weakAttackDisp.SetActive(false);
        }

        // The selection marker follows the robot's layer.
        if (NaviActive && m_TargetRobo)
            NaviActive.layer = m_TargetRobo.gameObject.layer;

        // Any of the three invalid flags disables the skill flash.
        if (SkillButtonFlash)
        {
            if (skillInvalidOnEdge || skillInvalidReinforce || skillInvalidOther)
                SkillButtonFlash.enabled = false;
            else
                SkillButtonFlash.enabled = true;
        }
    }

    /// <summary>
    /// Only a change of state does button work; BACK_ATTACK and ON_SKILL share the NONE look.
    /// </summary>
    void SetState(STATE _state)
    {
        if (state == _state)
            return;
        state = _state;

        switch (_state)
        {
            case STATE.SKILL_OK:
                ChangeSkillOKButton(STATE.SKILL_OK);
                break;
            case STATE.SKILL_OUT_RANGE:
                ChangeSkillOKButton(STATE.SKILL_OUT_RANGE);
                break;
            case STATE.NONE:
            case STATE.BACK_ATTACK:
            case STATE.ON_SKILL:
            default:
                ChangeSkillOKButton(STATE.NONE);
                break;
        }
    }

    /// <summary>
    /// Applies the look to every skill button, and opens or closes the flash once per button.
    /// </summary>
    void ChangeSkillOKButton(STATE _state)
    {
        foreach (SsSprite skb in skillAttachBtn)
        {
            if (_state == STATE.SKILL_OUT_RANGE)
            {
                // Out of range: held paused on frame 60.
                skb.SetStartEndFrame(60, 60);
                skb.ResetAnimationStatus();
                skb.AnimFrame = 60;
                skb.Pause();
                if (SkillButtonFlash)
                    SkillButtonFlash.Open();
            }
            else if (_state == STATE.SKILL_OK)
            {
                // A button below frame 10 plays from 0, otherwise from 10; both run to 40.
                if (skb.AnimFrame < 10)
                    skb.SetStartEndBackFrame(0, 40, 10);
                else
                    skb.SetStartEndFrame(10, 40);
                skb.ResetAnimationStatus();
                skb.Play();
                if (SkillButtonFlash)
                    SkillButtonFlash.Open();
            }
            else
            {
                // Reset: paused at frame 0 with the flash closed.
                skb.AnimFrame = 0;
                skb.Pause();
                if (SkillButtonFlash)
                    SkillButtonFlash.Close();
            }
        }
    }

    public void SetActive(bool _active)
    {
        gameObject.SetActive(_active);
    }

    /// <summary>
    /// Also sets isSelected, which lets LateUpdate show the skill button when DispSkillButtonAll is
    /// off.
    /// </summary>
    public void SetNaviActive(bool _active)
    {
        if (_active)
        {
            if (NaviActive)
                NaviActive.SetActive(true);
            isSelected = true;
        }
        else
        {
            if (NaviActive)
                NaviActive.SetActive(false);
            isSelected = false;
        }
    }

    /// <summary>
    /// Consumes the touch: a true result resets the flash, so one touch is reported only once.
    /// </summary>
    public bool isSkillButtonTouched()
    {
        if (!SkillButtonFlash)
            return false;
        bool f = false;
        if (SkillButtonFlash.isTouched())
            f = true;

        if (f)
            SkillButtonFlash.Reset();
        return f;
    }

    /// <summary>
    /// Read in each LateUpdate; true makes the skill button show regardless of the other
    /// conditions.
    /// </summary>
    public void SetChainBurstButtonDisp(bool _disp)
    {
        chainBurstButtonDisp = _disp;
    }

    /// <summary>
    /// The face icon reacts to every hit, but the gauge shakes one at a time because the
    /// coroutine's callback clears isOnShake. Inactive objects are skipped, since Unity can't start
    /// coroutines on them.
    /// </summary>
    public void OnDamage()
    {
        if (CharFaceHud)
            CharFaceHud.OnDamage();

        if (isOnShake)
            return;
        if (!GaugeBase)
            return;
        if (!gameObject.activeSelf)
            return;

        isOnShake = true;

        StartCoroutine(UtilityFunc.Shaker2D(GaugeBase, 0.25f, 6.0f, () => isOnShake = false));
    }

    /// <summary>
    /// A reinforce pause blocks the skill flash until OnResume.
    /// </summary>
    public void OnPause(PauseType type)
    {
        if (type == PauseType.Skill)
        {
        }
        if (type == PauseType.Reinforce)
        {
            skillInvalidReinforce = true;
        }
    }

    /// <summary>
    /// Ending a reinforce pause re-allows the skill flash and re-enables the face HUD component.
    /// </summary>
    public void OnResume(PauseType type)
    {
        if (type == PauseType.Skill)
        {
        }
        if (type == PauseType.Reinforce)
        {
            skillInvalidReinforce = false;
            if (CharFaceHud)
                CharFaceHud.enabled = true;
        }
    }

    public void OnDead()
    {
        if (CharFaceHud)
        {
            CharFaceHud.OnDead();
        }
    }

    /// <summary>
    /// Disabling sets skillInvalidOther, which LateUpdate reads to turn off the flash.
    /// </summary>
    public void SetSkillButtonEnabled(bool enabled)
    {
        skillInvalidOther = !enabled;
    }

    public void SetFaceThumbnailEbabled(bool enabled)
    {
        if (CharFaceHud)
            CharFaceHud.enableButton = enabled;
    }

    /// <summary>
    /// Disables the face button before resetting it, so it can't be swiped during Reset and Goal.
    /// </summary>
    public void ResetFaceThumbnail()
    {
        if (CharFaceHud)
        {
            CharFaceHud.enableButton = false;
            CharFaceHud.Reset();
            CharFaceHud.Goal();
        }
    }

	/// <summary>
	/// Blocks the skill button and resets the face thumbnail when the battle ends.
	/// </summary>
	public void OnGameEnd()
	{
		SetSkillButtonEnabled(false);
		ResetFaceThumbnail();
		isGameEnd = true;
	}
}
