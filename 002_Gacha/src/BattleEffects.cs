/*
 * Holds a single scene instance that maps effect names to prefabs and plays them through the
 * Spawner object pool. Init must run once per battle before any Play. It fills the name table from
 * three inspector lists and registers one pool cache per entry. The named helpers look up a fixed
 * key such as "damage" or "cure", spawn the prefab, and then configure its BattleNumber or
 * BattleGetItem component. Play(GameObject) resets and starts any SpritesControler on the spawned
 * object and broadcasts OnStartBattleEffect to it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class BattleEffects : MonoBehaviour {

    // テーブル登録して使用できるエフェクトのリスト
    public List<BattleEffectItem> EffectList;

    // 共通エフェクトリスト
    public List<BattleEffectItem> CommonEffectList;

    // スキルエフェクトリスト
    public List<BattleEffectItem> SkillEffectList;

    // 初期化が完了しているか
    private bool m_init = false;

    // ゲーム中に使うエフェクトインデックス
    private Hashtable m_effectHashTable = new Hashtable();

	// Use this for initialization
    private static BattleEffects s_instance = null;
    /// <summary>
    /// The static methods reach the component only through this reference, so the component must be
    /// in the scene and awake before Init or Play runs.
    /// </summary>
    void Awake()
    {
        s_instance = this;
    }
    void Start ()
    {
    }
	
	// Update is called once per frame
	void LateUpdate ()
    {
	
	}

    /***********************
     * バトル開始時に実行（一度のみ）
     * バトルごとに必要なエフェクトを抜き出してセット
     * Instantiate利用時よりもCacheの生成分が少ない
     * @args nothing
     * @return nothing
     **********************/
    public static void Init()
    {
        if (!s_instance)
        { Debug.LogError("instance is null."); return; }

        // 今回の戦闘で必要なエフェクトのみ抜出
        s_instance.ExtractRequiredEffect();

        // ハッシュテーブル生成
        s_instance.MakeEffectHashTable();

        // オブジェクトプール初期化
        s_instance.InitObjectPool();
        // Set even when InitObjectPool returns early because no Spawner is enabled.
        s_instance.m_init = true;

    }

    /***********************
     * エフェクト制御（Spawnerを使用）
     * @args GameObject _obj : 生成するエフェクトのオブジェクト
     * @args Vector3 _pos : 生成位置
     * @args Quaternion _ang : 生成方向
     * @return GameObject : Spawnerから返却されるGameObject（基本は無視して良い）
     **********************/
    public static GameObject Play(GameObject _obj, Vector3 _pos, Quaternion _ang)
    {
        // Play refuses to spawn until Init has finished.
        if(!s_instance.m_init)
        { Debug.LogError("incomplete init."); return null; }

        GameObject effect = Spawner.Spawn(_obj, _pos, _ang);

        SpritesControler ssplayer = effect.GetComponent<SpritesControler>();
        if (ssplayer)
        {
            // Pooled objects keep their last animation state, so the animation is rewound before
            // it plays again.
            ssplayer.ResetAnimationStatus();
            ssplayer.Play();
        }

        // Lets any script on the effect reset itself on reuse. A missing receiver is not an error.
        effect.BroadcastMessage("OnStartBattleEffect", SendMessageOptions.DontRequireReceiver);

        return effect;
    }

    /***********************
     * エフェクト制御（Spawnerを使用）
     * @args string _name : エフェクト名
     * @args Vector3 _pos : 生成位置
     * @args Quaternion _ang : 生成方向
     * @return GameObject : Spawnerから返却されるGameObject（基本は無視して良い）
     **********************/
    public static GameObject Play(string _name, Vector3 _pos, Quaternion _ang)
    {
        if (!s_instance)
        { Debug.LogError("instance is null."); return null; }

        if(!s_instance.m_effectHashTable.Contains(_name))
        { Debug.LogError("MakeEffect : [" + _name + "] is not found !!"); return null; }

        // Looks the prefab up by name and returns null (after logging) for unknown names.
        return Play(s_instance.m_effectHashTable[_name] as GameObject, _pos, _ang);
    }
    public static GameObject Play(string _name, Vector3 _pos) { return Play(_name, _pos, Quaternion.identity); }

    /***********************
     * エフェクト削除
     * @args GameObject _obj : 削除するエフェクトのオブジェクト
     **********************/
    public static void Destroy(GameObject _obj)
    {
        Spawner.Destroy(_obj);
    }


    /***********************
     * ダメージ関係
     **********************/
    public static GameObject Damage(Vector3 _pos, int _damage, float scale, bool flash, bool myDamage)
    {
        // Zero or negative damage shows no number and returns null before any other check.
        if (_damage <= 0)
            return null;
        
        if (!s_instance)
        { Debug.LogError("instance is null."); return null;}

        if(!s_instance.m_effectHashTable.Contains("damage"))
        { Debug.LogError("MakeEffect : [damage] is not found !!"); return null; }

        // Only the value, scale, flash and font are set after spawning. BattleNumber.OnEnable has
        // already applied the previous font index, so SetFont re-applies the correct one.
        GameObject effect = Play(s_instance.m_effectHashTable["damage"] as GameObject, _pos, Quaternion.identity);

        BattleNumber bnum = effect.GetComponent<BattleNumber>();
        bnum.SetNumber( _damage );
        bnum.SetFontScale( scale );
        bnum.SetFlash( flash );
        // Selects font index 1 for the player's own damage and 0 otherwise. BattleNumber clamps
        // the index to its font list.
        bnum.SetFont( myDamage? 1 : 0 ); // とりあえず2つ用意してありまーす　^^

        return effect;
    }

    /***********************
     * 回復関係
     **********************/
    public static GameObject Cure(Vector3 _pos, int _cureValue)
    {
        if (!s_instance)
        { Debug.LogError("instance is null."); return null; }

        if (!s_instance.m_effectHashTable.Contains("cure"))
        { Debug.LogError("MakeEffect : [cure] is not found !!"); return null; }

        GameObject effect = Play(s_instance.m_effectHashTable["cure"] as GameObject, _pos, Quaternion.identity);

        BattleNumber bnum = effect.GetComponent<BattleNumber>();
        bnum.SetNumber( _cureValue );

        return effect;
    }


    public static GameObject CampCure(Vector3 _pos, int _cureValue)
    {
        if (!s_instance)
        { Debug.LogError("instance is null."); return null; }

        if (!s_instance.m_effectHashTable.Contains("campCure"))
        { Debug.LogError("MakeEffect : [campCure] is not found !!"); return null; }

        // Same flow as Cure, using the separate "campCure" prefab.
        GameObject effect = Play(s_instance.m_effectHashTable["campCure"] as GameObject, _pos, Quaternion.identity);

        BattleNumber bnum = effect.GetComponent<BattleNumber>();
        bnum.SetNumber(_cureValue);

        return effect;
    }

    /***********************
     * スキル発動エフェクト
     **********************/
    public static GameObject Skill(string _name)
    {
        if (!s_instance)
        { Debug.LogError("instance is null."); return null; }

        if(!s_instance.m_effectHashTable.Contains(_name))
        { Debug.LogError("MakeEffect : [" + _name + "] is not found !!"); return null; }

        // Skill effects always spawn at the world origin with no rotation.
        GameObject effect = Play(s_instance.m_effectHashTable[_name] as GameObject, Vector3.zero, Quaternion.identity);

        return effect;
    }

    /***********************
     * アイテムゲットエフェクト
     * @args int _itemId : アイテムID（アイイコン表示用）
     * @args Vector3 _pos : アイテムを取得した位置から始まる
     * @return GameObject : 生成したエフェクトのオブジェクト
     **********************/
    public static GameObject ItemGet(int _itemId, Vector3 _pos)
    {
        if (!s_instance)
        { Debug.LogError("instance is null."); return null; }

        if(!s_instance.m_effectHashTable.Contains("ItemGet2d"))
        { Debug.LogError("MakeEffect : [ItemGet2d] is not found !!"); return null; }

        // Both keys are checked before anything is spawned, so a missing prefab never leaves only
        // half of the effect on screen.
        if(!s_instance.m_effectHashTable.Contains("ItemGet3d"))
        { Debug.LogError("MakeEffect : [ItemGet3d] is not found !!"); return null; }

        // 2D表示
        GameObject effect = Play(s_instance.m_effectHashTable["ItemGet2d"] as GameObject, Vector3.zero, Quaternion.identity);
        BattleGetItem bgitem = effect.GetComponent<BattleGetItem>();
        bgitem.ItemId = _itemId;
        bgitem.InitPos = _pos;
        // Positions the 2D part from InitPos right after spawning.
        bgitem.UpdatePos();

        // 3D空中演出
        Vector3 fixPos = new Vector3(_pos.x, 0.0f, _pos.z);
        Play(s_instance.m_effectHashTable[ "ItemGet3d"] as GameObject, fixPos, Quaternion.identity);

        return effect;
    }

    /***********************
     * Instantiate機能で使うやつ
     * Spawner不要であれば使用しなくてよい
     **********************/
    void ExtractRequiredEffect()
    {
    }

    /***********************
     * ゲーム中使用するHashTable作成
     **********************/
    void MakeEffectHashTable()
    {
        // Names must be unique across all three lists, because Hashtable.Add throws on a duplicate
        // key. For the same reason, a second Init call would throw here.
        foreach (BattleEffectItem _item in EffectList)
        {
            m_effectHashTable.Add(_item.Name, _item.Object);
        }

        foreach (BattleEffectItem _item in CommonEffectList)
        {
            m_effectHashTable.Add(_item.Name, _item.Object);
        }

        foreach (BattleEffectItem _item in SkillEffectList)
        {
            m_effectHashTable.Add(_item.Name, _item.Object);
        }
    }

    /***********************
     * Spawner使用する
     **********************/
    void InitObjectPool()
    {
        Spawner _mgr = Spawner.Instance();

        // Without an enabled Spawner no caches are registered, and Init still marks the class as
        // initialised.
        if (_mgr == null || !_mgr.enabled)
        {
            return;
        }

        foreach (BattleEffectItem _item in EffectList)
        {
            ObjectCache _objcache = new ObjectCache();

            _objcache.prefab = _item.Object;
            // CacheMax sets how many pooled copies of this prefab Initialize creates.
            _objcache.cacheSize = _item.CacheMax;
            _mgr.GetCaches().Add(_objcache);
        }
        
        foreach (BattleEffectItem _item in CommonEffectList)
        {
            ObjectCache _objcache = new ObjectCache();

            _objcache.prefab = _item.Object;
            _objcache.cacheSize = _item.CacheMax;
            _mgr.GetCaches().Add(_objcache);
        }

        foreach (BattleEffectItem _item in SkillEffectList)
        {
            ObjectCache _objcache = new ObjectCache();

            _objcache.prefab = _item.Object;
            _objcache.cacheSize = _item.CacheMax;
            _mgr.GetCaches().Add(_objcache);
        }

        // キャッシュ作成
        _mgr.Initialize();
    }


    /***********************
     * 登録用クラス
     * 「使用できるエフェクト名」と「実行対象オブジェクト」を持つ
     **********************/
    [Serializable]
    public class BattleEffectItem
    {
        public GameObject Object;
        public String Name;

        // Spawner使用時
        public int CacheMax;
    }

}
