/*
 * Drives a lock-on marker that follows a target, either as a ground mesh or as a sprite drawn by a
 * separate 2D camera, with an optional line from the player. Attach stores the player and target
 * and reveals the renderers on the first attach; Detach clears them and hides the marker.
 * SetPlayerActive toggles visibility unless the config says Always. While a target is set, Update
 * repositions the marker every frame, choosing the renderer from BattleConfig's position setting
 * each time.
 */
using UnityEngine;

public class BattleRockon : MonoBehaviour
{
    public MeshRenderer   SpriteRenderer;
    public MeshRenderer   MeshRenderer;
    public Camera         Camera2D;
    public Vector3        Offset;
    public bool           IsMainRockon;
    public bool           EnableLineRenderer;

    private LineRenderer  m_lineRenderer;
    private GameObject m_player;
    private GameObject m_target;
    /// <summary>
    /// Screen-space depth of the sprite when Start ran, used as the reference for scaling Offset.
    /// </summary>
    private float         m_defSrcZ;

    private bool        m_isAttach;
    private bool        m_isPlayerActive;

    // Use this for initialization
    void Awake()
    {
        m_lineRenderer = gameObject.GetComponent<LineRenderer>();
    }

    // Use this for initialization
    void Start()
    {
        Vector3 point2D = Camera.main.WorldToScreenPoint(SpriteRenderer.transform.position);
        m_defSrcZ = point2D.z;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_target)
        {
            if (SingletonMonoBehaviour<BattleConfig>.Instance.RockonPos == BattleConfig.RockonDispPos.Land)
            {
                Vector3 pos = m_target.transform.position;
                // Land mode pins the mesh just above the ground under the target.
                pos.y = 0.3f;
                MeshRenderer.transform.position = pos;
            }
            else
            {
                UpdateRockon2D();
            }

            if (m_player)
            {
                Vector3 myPos = m_player.GetComponent<BattleChara>().CenterTrans.position;
                Vector3 targetPos = m_target.GetComponent<BattleChara>().CenterTrans.position;
                
                if (SingletonMonoBehaviour<BattleConfig>.Instance.RockonPos == BattleConfig.RockonDispPos.Land)
                {
                    // In Land mode both line ends are flattened to just above the ground.
                    myPos.y = 0.1f;
                    targetPos.y = 0.1f;
                }
                
                if (EnableLineRenderer)
                {
                    m_lineRenderer.SetPosition(0, myPos);
                    m_lineRenderer.SetPosition(1, targetPos);
                }
            }
        }

    }

    /// <summary>
    /// Projects the target's centre to the screen with the main camera, then into the 2D camera's
    /// world, keeping the sprite's own z.
    /// </summary>
    void UpdateRockon2D()
    {
        if (m_target )
        {
            var z = SpriteRenderer.transform.position.z;
            var pos = m_target.GetComponent<BattleChara>().CenterTrans.position;
            Vector3 point2D = Camera.main.WorldToScreenPoint(pos);
            Vector3 point = Camera2D.ScreenToWorldPoint(point2D);
            point.z = z;
            
            float srcZ = point2D.z;
            // Keeps the depth away from zero while keeping its sign: a depth of 0 becomes 0.0001,
            // and a negative depth stays negative.
            float divZ = Mathf.Max(Mathf.Abs(srcZ), 0.0001f) * (srcZ < 0 ? -1 : 1);
            // Offset shrinks with distance: a reference depth of 10 and a target at depth 20
            // halves it.
            float scale = m_defSrcZ / divZ;
            
            SpriteRenderer.transform.position = point;
            SpriteRenderer.transform.position += Offset * scale;
        }
    }

    public void Attach(GameObject _player, GameObject _target, bool _isSkill = false)
    {
        var oldTarget = m_target;
        m_player = _player;
        m_target = _target;

        // Renderers are revealed only on the first attach, and only if the player is active, this
        // is a skill, or the mode is Always. m_isAttach is set either way, so a later
        // SetPlayerActive(true) can still reveal them.
        if(!m_isAttach)
        {
            if(m_isPlayerActive || _isSkill || SingletonMonoBehaviour<BattleConfig>.Instance.RockonDisp == BattleConfig.RockonDispType.Always)
            {
                if (SingletonMonoBehaviour<BattleConfig>.Instance.RockonPos == BattleConfig.RockonDispPos.Land)
                {
                    MeshRenderer.enabled = true;
                }
                else
                {
                    SpriteRenderer.enabled = true;
                }
                
                if (EnableLineRenderer)
                {
                    m_lineRenderer.enabled = true;
                }
            }
            m_isAttach = true;
        }

        // The main marker restarts its animation and plays the lock-on sound whenever the target
        // changes, including the first attach from no target.
        if(IsMainRockon && oldTarget != m_target)
        {
            var sprite = SpriteRenderer.GetComponent<SsSprite>();
            sprite.AnimFrame = 0;
            sprite.ResetAnimationStatus();
            sprite.Play();

			SoundPlayer.PlaySE(Sound.SE.SE035_BTL_LOCKON);
        }
        
        UpdateRockon2D();
    }
    /// <summary>
    /// Does nothing when not attached.
    /// </summary>
    public void Detach()
    {
        if (m_isAttach)
        {
            m_player = null;
            m_target = null;

            if (SingletonMonoBehaviour<BattleConfig>.Instance.RockonPos == BattleConfig.RockonDispPos.Land)
            {
                MeshRenderer.enabled = false;
            }
            else
            {
                SpriteRenderer.enabled = false;
            }

            if (EnableLineRenderer)
            {
                m_lineRenderer.enabled = false;
            }
            m_isAttach = false;
        }
    }

    public bool IsAttach()
    {
        return m_isAttach;
    }

    public void SetPlayerActive(bool _isPlyaerActive)
    {
        // In Always display mode visibility follows attach alone, so this call is ignored.
        if( SingletonMonoBehaviour<BattleConfig>.Instance.RockonDisp == BattleConfig.RockonDispType.Always )
        {
            return;
        }
        m_isPlayerActive = _isPlyaerActive;
        
        // Hiding always applies; showing only happens while attached.
        if(!_isPlyaerActive || m_isAttach)
        {
            if (SingletonMonoBehaviour<BattleConfig>.Instance.RockonPos == BattleConfig.RockonDispPos.Land)
            {
                MeshRenderer.enabled = _isPlyaerActive;
            }
            else
            {
                SpriteRenderer.enabled = _isPlyaerActive;
            }

            if (EnableLineRenderer)
            {
                m_lineRenderer.enabled = _isPlyaerActive;
            }
        }
    }

    public void OnPause(PauseType type)
    {
        // A skill pause removes the marker entirely instead of hiding it.
        if (type == PauseType.Skill)
        {
            Detach();
        }
    }
}
