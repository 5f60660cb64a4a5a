/*
 * Shows a robot model for menus and applies its pose, equipment and look from the robot table.
 * SetID or Reload resolves the model name, destroys any current model and weapon, and starts
 * asynchronous asset-bundle loads. The load callbacks only set flags and fields. On the first
 * frame after they report completion, Update applies the stored position, angle, size, scale,
 * weapon, colour, motion, layer and shader, then the stored visibility. Setters store their values
 * so they also take effect on a model that arrives later, and a load counter discards callbacks
 * from superseded loads.
 */
using UnityEngine;

/// <summary>
/// ロボモデル表示
/// </summary>
public class MenuRoboModel : MonoBehaviour {

    BattleRoboModel m_RoboModel;
    GameObject m_WeaponPrefab;

    private int		m_ID;
    bool m_Visible;
    float m_Size;
    float m_Scale;
    Vector3 m_Angle;
	Vector3 m_Pos;
    int m_MotionID;
    int m_Frame;
	string m_RoboName;
    Shader m_Shader;
    /// <summary>
    /// Layer and shader names are read only in UpdateRoboModel, so set them before a load completes
    /// or call Reload afterwards.
    /// </summary>
    string m_LayerName = "Default";
    string m_ShaderName = string.Empty;
    BattleWeaponModel.WeaponType m_WeaponType;
	bool m_IsWaitMotion;

    /// <summary>
    /// Load callbacks raise m_IsLoaded, and Update raises m_LoadFinish once it has applied the
    /// result. m_LoadCount numbers each load so that only the latest load's callbacks take effect.
    /// </summary>
    bool m_IsLoaded;
    bool m_IsResourceError;
    bool m_LoadFinish;
    int m_LoadCount;
	
    /// <summary>
    /// インスタンス生成
    /// </summary>
    public static MenuRoboModel Create(GameObject parent)
    {
        Debug.Log("MenuRoboModel Create");

        // AddComponent runs Awake immediately on the new active object, so the defaults are set
        // before the caller receives the component.
        MenuRoboModel menu_robo_model = new GameObject("RoboModel").AddComponent<MenuRoboModel>();
        menu_robo_model.transform.parent = parent.transform;
        menu_robo_model.transform.position = new Vector3(0, 0, 0);
        return menu_robo_model;
    }

    void Awake()
    {
        //情報
        m_ID = -1;
        m_Size = 120.0f;
        // Defaults: model scale 120, a 200-degree turn about Y, no offset, container scale 1,
        // visible, and motion and frame 0.
        m_Angle = new Vector3(0.0f, 200.0f, 0.0f);
        m_Pos = new Vector3(0.0f,0.0f,0.0f);
        m_Scale = 1.0f;
        m_Visible = true;
        m_MotionID = 0;
        m_Frame = 0;

        m_WeaponType = BattleWeaponModel.WeaponType.Knife;
    }

    void OnDestroy()
    {
        Debug.Log("RoboData OnDestroy");
    }

    private void ChangeRoboModel(int id)
	{
		M_robot data = RobotTable.Get(id.ToString());
        
        //既存の機体は破棄(ビュー角の切り替えできるように追加)
        if (m_RoboModel != null)
        {
            // Destroy takes effect at the end of the frame. The weapon prefab is a loaded asset
            // rather than a scene instance, so it is removed at once with asset destruction
            // allowed.
            Destroy(m_RoboModel.gameObject);
            m_RoboModel = null;
        }


        //既存の武器破棄
        if (m_WeaponPrefab != null)
        {
            DestroyImmediate(m_WeaponPrefab, true);
            m_WeaponPrefab = null;
        }

		m_RoboName = data.disp_3d_image_id;
		
		// An empty or null display id falls back to one of two built-in model names, chosen by
		// whether weapon_sub_id is 2.
		if ( m_RoboName == string.Empty || m_RoboName == null ) {
            //格闘が無効の場合はガンバスターを設定、それ以外はコンゴウを設定
            if (int.Parse(data.weapon_sub_id) == 2)
            {
                m_RoboName = "GANBASU";
            }
            else
            {
                m_RoboName = "KONGOU";
            }
		} 
		
		// データがなければデフォルトモデルをロードする
		LoadModel();

	}

    /// <summary>
    /// ロボモデルロード
    /// </summary>
    public void LoadModel()
    {
        m_IsLoaded = false;
        m_IsResourceError = false;
        m_LoadFinish = false;
        // Each call increments the counter and captures the new number. A callback whose number no
        // longer matches belongs to an earlier load and returns without touching any state.
        int load_no = ++m_LoadCount;
        AssetBundleManager.LoadResource(m_RoboName, (res) =>
        {
            if (load_no != m_LoadCount)
            {
                return;
            }
            // Raised before the null check, so a failed load still completes and Update marks it
            // finished with the error flag set.
            m_IsLoaded = true;
            if (res == null)
            {
                m_IsResourceError = true;
            }
            else
            {
                //表示
                GameObject robo = Instantiate(res) as GameObject;
                robo.transform.parent = gameObject.transform;
                robo.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                m_RoboModel = robo.GetComponent<BattleRoboModel>();


                // Lowered again so Update waits for the weapon. It is raised by the weapon
                // callback, even when that load fails, or at once when this robot takes no
                // attached weapon.
                m_IsLoaded = false;

                M_robot data = RobotTable.Get(m_ID.ToString());
                int wp_id = int.Parse (data.weapon_main_id);
                int sub_id = int.Parse(data.weapon_sub_id);
                BattleWeaponModel.WeaponType wp_type = BattleWeaponModel.GetWeaponTypeFromID(wp_id);
                BattleRobo.RoboAttackType atk_type = StageCreater.GetAttackTypeFromWeaponType(wp_type);

                //武器のロード
                if (m_RoboModel.IsAttachWeapon(wp_type))
                {
                    string prefab_path = BattleWeaponModel.GetWeaponPrefabPath(wp_id, sub_id);
                    AssetBundleManager.LoadResource(prefab_path, (res_weapon) =>
                    {
                        if (load_no != m_LoadCount)
                        {
                            return;
                        }
                        m_IsLoaded = true;
                        // A failed weapon load sets the error flag, so Update skips
                        // UpdateRoboModel and the model stays as instantiated. A successful load
                        // only stores the prefab for UpdateRoboModel to attach.
                        if (res_weapon == null)
                        {
                            m_IsResourceError = true;
                        }
                        else
                        {
                            //武器生成
                            m_WeaponPrefab = res_weapon as GameObject;
                        }
                    }, AssetBundleManager.TYPE.AD_HOC);
                }
                else
                {
                    m_IsLoaded = true;
                }
            }

        }, AssetBundleManager.TYPE.AD_HOC);

    }
    public bool IsLoaded()
    {
        // Reports whether Update has applied the load, which happens one or more frames after the
        // callbacks raise m_IsLoaded.
        return m_LoadFinish;
    }
    /// <summary>
    /// リソースエラー状態か？
    /// </summary>
    public bool IsResourceError()
    {
        return m_IsResourceError;
    }

    void Update()
    {
        // After a load has been applied, Update does nothing until LoadModel resets m_LoadFinish.
        if (m_LoadFinish)
        {
            return;
        }

        //作成終了したら
        if (m_IsLoaded)
        {
            m_LoadFinish = true;
            if ( !IsResourceError() )
		    {
			    UpdateRoboModel();	
        		
                //現在の表示非表示設定を設定
			    SetVisible( m_Visible );
		    }
        }
    }

    /// <summary>
    /// ロボの情報を更新
    /// (ロボ切り替えも対応)
    /// </summary>
    public void UpdateRoboModel()
	{
		if (m_RoboModel == null)
        {
            return;
        }
        
        M_robot data = RobotTable.Get(m_ID.ToString());

        SetPosition(m_Pos);
        SetModelAngle(m_Angle.x, m_Angle.y, m_Angle.z);
        SetSize( m_Size );
        SetScale( m_Scale );

        //アニメーションイベントの受信先を設定
        m_RoboModel.AnimEventReceiver = m_RoboModel.Animator.gameObject.AddComponent<RoboAnimEventReceiver>();
        m_RoboModel.AnimEventReceiver.SendTarget = m_RoboModel.gameObject;

        // モデルの足がモデルルートより下にあるので上にあげてモデルルートを0に近づける
        Transform pos_n = UtilityFunc.FindChildRecursively( m_RoboModel.transform, "Hips");
        // Offsets the model by the Hips bone's local position times -m_Size. Hips at (0, -0.5, 0)
        // with size 120 places the model at (0, 60, 0). The bone lookup result is used without a
        // null check.
        Vector3 model_pos = pos_n.localPosition * -m_Size;
        m_RoboModel.transform.localPosition = model_pos;


        int wp_id = int.Parse (data.weapon_main_id);
        int sub_id = int.Parse(data.weapon_sub_id);
        BattleWeaponModel.WeaponType wp_type = BattleWeaponModel.GetWeaponTypeFromID(wp_id);
        BattleRobo.RoboAttackType atk_type = StageCreater.GetAttackTypeFromWeaponType(wp_type);

        //武器のアタッチ
        if (m_RoboModel.IsAttachWeapon(wp_type) )
        {
			if(m_WeaponPrefab)
			{
                m_RoboModel.AttachWeaponModel(m_WeaponPrefab);
			}
        }

        //武器種類判別
        m_RoboModel.SetWeaponType(wp_type);
        m_RoboModel.SetShield(int.Parse(data.shield_main_id) > 0 ? true : false);

        //EX装備によって色変更
        m_RoboModel.SetExColor(int.Parse(data.color_main_id));

        m_WeaponType = wp_type;
        m_MotionID = 0;
        m_Frame = 0;
        // TryParse leaves 0 when the table text is not a number, so motion and frame fall back to
        // 0.
        int.TryParse(data.detail_motion_name, out m_MotionID);
        int.TryParse(data.detail_frame_count, out m_Frame);

		//最初だけ返事モーションをする
		if(!m_IsWaitMotion)
		{
	        UpdateRoboMotion();
		}
		else
		{
			SetWaitMotion();
		}

        // Deactivates the first active object named BlobShadow anywhere in the scene, not only
        // under this model.
        GameObject shadow = GameObject.Find("BlobShadow");
        if (shadow != null)
        {
            shadow.SetActive(false);
        }

        MenuSceneBase.SetLayer(gameObject, LayerMask.NameToLayer(m_LayerName), true);
        
        //ロボットにのみシェーダーを設定
        if (m_ShaderName != string.Empty)
        {
            // Each skinned and plain mesh renderer of the model gets its own material copy through
            // .material. The copy is retinted with fixed greys of 195/255 and 154/255 and a
            // shininess of 0.9. A name that Shader.Find cannot resolve leaves the materials
            // unchanged.
            m_Shader = Shader.Find(m_ShaderName);

            //色を設定
            Color diffuse = new Color32(195, 195, 195, 255);
            Color spec = new Color32(154, 154, 154, 255);

            if (m_Shader != null )
            {
                SkinnedMeshRenderer[] sm = m_RoboModel.GetComponentsInChildren<SkinnedMeshRenderer>();
                if (sm != null)
                {
                    foreach (SkinnedMeshRenderer smr in sm)
                    {
                        if (smr == null)
                        {
                            continue;
                        }

                        Material mat = smr.material;
                        mat.shader = m_Shader;
                        mat.SetColor("_Color", diffuse);
                        mat.SetColor("_SpecColor", spec);
                        mat.SetFloat("_Shininess", 0.9f);
                        smr.material = mat;
                    }
                }

                MeshRenderer[] mr = m_RoboModel.GetComponentsInChildren<MeshRenderer>();
                if (mr != null)
                {
                    foreach (MeshRenderer meshr in mr)
                    {
                        if (meshr == null)
                        {
                            continue;
                        }

                        Material mat = meshr.material;
                        mat.shader = m_Shader;
                        mat.SetColor("_Color", diffuse);
                        mat.SetColor("_SpecColor", spec);
                        mat.SetFloat("_Shininess", 0.9f);
                        meshr.material = mat;
                    }
                }
            }
        }
    }

    public void SetID(string id)
    {
		// int.Parse throws on text that is not a whole number.
		SetID(int.Parse(id));
	}
	
	/// <summary>
	/// 指定したIDのロボ情報にセットする
	/// 情報が違うときはロボを作り変える
	/// </summary>
    public void SetID(int id)
    {
		// IDs below 1 are ignored, and an ID equal to the current one does nothing. Reload
		// rebuilds the same robot.
		if( id < 1 )
		{
			//本来のロボ番号になる前は設定しない
			return;
		}
		
        //IDが違ったら変える
        if (m_ID != id)
        {
            m_ID = id;
            ChangeRoboModel(id);
        }
     }
     

    /// <summary>
    /// モデル再生成
    /// </summary>
    public void Reload()
    {
        ChangeRoboModel(m_ID);
    }

    /// <summary>
    /// モデルの表示設定
    /// </summary>
    public void SetVisible(bool flg)
    {
        // Stored so Update applies it once a pending load finishes. With no model yet, only the
        // flag changes.
        m_Visible = flg;
        //モデルが表示状態ならば表示非表示を更新する
        if (m_RoboModel != null)
        {
            m_RoboModel.gameObject.SetActive(flg);
        }
        // Showing the model re-applies the stored pose or the wait motion, because reactivating
        // the object may not keep it.
        if (flg)
        {
            if (m_IsWaitMotion)
            {
                SetWaitMotion();
            }
            else
            {
                UpdateRoboMotion();
            }
        }
    }

    /// <summary>
    /// 影の設定
    /// </summary>
    public void SetShadow(bool flg)
    {
        GameObject shadow = GameObject.Find("BlobShadow");
        if (shadow != null)
        {
            shadow.SetActive(flg);
        }
    }

    /// <summary>
    /// レイヤー名を設定
    /// </summary>
    public void SetLayerName(string name)
    {
        m_LayerName = name;
    }

    /// <summary>
    /// メッシュ用のシェーダー名を設定
    /// </summary>
    public void SetShaderName(string name)
    {
        m_ShaderName = name;
    }

    /// <summary>
    /// モーションの更新
    /// </summary>
    public void UpdateRoboMotion()
    {
		if( m_RoboModel == null )
		{
			return;
		}

		m_RoboModel.SetPause( m_MotionID, m_WeaponType, m_Frame);
    }

	public void SetWaitMotion()
	{
		if( m_RoboModel == null )
		{
			return;
		}

		m_RoboModel.SetIdlePause(m_WeaponType);
	}
    /// <summary>
    /// 角度初期化
    /// </summary>
    public void SetAngle(float angle)
    {
		// Rotates the container about Y only, separately from the per-model rotation set by
		// SetModelAngle.
		this.gameObject.transform.localRotation = Quaternion.Euler(0.0f, angle, 0.0f);
    }
    /// <summary>
    /// ロボットごとの角度
    /// </summary>
    public void SetModelAngle( Vector3 angle )
    {
        //ロボットごとに向きが微妙に変わるので調整を行う
        m_Angle = angle;
        // The angle is kept so UpdateRoboModel re-applies it to a model loaded later.
        if ( m_RoboModel != null )
        {
            m_RoboModel.transform.localRotation = Quaternion.Euler(m_Angle.x, m_Angle.y, m_Angle.z);
        }
    }
    public void SetModelAngle( float x, float y, float z )
    {
       SetModelAngle( new Vector3( x, y, z ) );
    }
    public Vector3 GetModelAngle()
    {
        // Needs a loaded model, because m_RoboModel is used without a null check, as in
        // SetModelPosition and GetModelPosition.
        return m_RoboModel.transform.localRotation.eulerAngles;
    }
    /// <summary>
    /// モデルの位置設定
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        m_Pos = pos;
        // The position is multiplied by the current container scale, so (10, 0, 0) at scale 2
        // becomes (20, 0, 0). SetScale does not re-apply it, so call SetScale first when changing
        // both.
        this.gameObject.transform.localPosition = pos * m_Scale;
    }
    /// <summary>
    /// モデルのみの位置設定
    /// </summary>
    public void SetModelPosition(Vector3 pos)
    {
        m_RoboModel.transform.localPosition = pos;
    }
    /// <summary>
    /// モデルの位置取得
    /// </summary>
    public Vector3 GetPosition()
    {
        return this.gameObject.transform.localPosition;
    }
    /// <summary>
    /// モデルの位置取得(ロボットのみの位置)
    /// </summary>
    public Vector3 GetModelPosition()
    {
        return m_RoboModel.transform.localPosition;
    }

	/// <summary>
	/// サイズを直接指定
	/// </summary>
    public void SetSize( float size )
    {
        // Uniform scale of the model itself, separate from the container scale set by SetScale. It
        // is re-applied when a model loads.
        m_Size = size;
        if (m_RoboModel != null)
        {
            m_RoboModel.transform.localScale = new Vector3( size, size, size );
        }
    }

	/// <summary>
	/// 親オブジェクト側のスケール設定
	/// </summary>
    public void SetScale( float scale )
    {
        m_Scale = scale;
        this.gameObject.transform.localScale = new Vector3( m_Scale, m_Scale, m_Scale );
	}

    public void SetIsWaitMotion( bool enable )
    {
        // Only recorded here. It takes effect at the next UpdateRoboModel or SetVisible(true).
        m_IsWaitMotion = enable;
    }
}
