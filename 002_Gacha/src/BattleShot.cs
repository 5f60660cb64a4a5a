/*
 * Fires bullets from a BattleBullets pool, choosing the firing behaviour by the concrete type of
 * the first bullet in the list. Start records that type once. Shot then takes the laser, launcher,
 * missile or machine-gun path: it finds inactive bullets, or uses the first bullet, and calls that
 * bullet's own Shot with the damage and geometry. Missiles are fired one after another through
 * delayed coroutines, each with its own launch offset and curve. The return value tells whether
 * enough bullets were found.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattleShot : MonoBehaviour {

    public BattleBullets Bullets;

    /// <summary>
    /// Every bullet in the list is treated as this one type.
    /// </summary>
    private Type m_bulletType;
    // Use this for initialization
    void Start()
    {
        // 弾リストの一発目の型を確認
        if (Bullets.BulletsList.Count > 0)
        {
            m_bulletType = Bullets.BulletsList[0].GetType();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    /*
     * 一点射撃
     */
    public bool Shot(GameObject _attacker, GameObject _target, Vector3 _from, Vector3 _to, int _damage, float _damageAdd, float _scale = 1.0f, float _interval = 0.0f, int _num = 1, StoreTransform _shotFireTrans = null, BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank, BattleWeaponModel.WeaponType _weaponType = BattleWeaponModel.WeaponType.blank)
    {
        List<GameObject> targetList = new List<GameObject>();
        // Wraps the single target in a list and also passes it as the main target to the list
        // overload.
        targetList.Add(_target);

        return Shot(_attacker, targetList, _from, _to, _damage, _damageAdd, _scale, _interval, _num, _shotFireTrans, _attackType, _weaponType, _target);
    }

    /*
     * 範囲複数へ同時に射撃
     */
    public bool Shot(GameObject _attacker, List<GameObject> _targetList, Vector3 _from, Vector3 _to, int _damage, float _damageAdd, float _scale = 1.0f, float _interval = 0.0f, int _num = 1, StoreTransform _shotFireTrans = null, BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank, BattleWeaponModel.WeaponType _weaponType = BattleWeaponModel.WeaponType.blank, GameObject _mainTarget = null)
    {
        BattleRobo robo = _attacker.GetComponent<BattleRobo>();
        // Null when the attacker is not a BattleNormalRobo. In that case the firing transform and
        // weapon type come from the parameters.
        BattleNormalRobo normalRobo = robo as BattleNormalRobo;

        if (!robo)
        {
            Debug.LogError("あり得ない筈。。");
            return false;
        }

        bool ret = false;

        // ビームライフル
        if (m_bulletType == typeof(BattleBulletLaser2))
        {
            // 弾リソースから非出現中の弾を抽出
            foreach (BattleBulletBase _b in Bullets.BulletsList)
            {
                if (!_b.IsActive())
                {
                    BattleBulletLaser2 b = _b as BattleBulletLaser2;
                    // Lasers fire one free bullet at the first target only, with a muzzle flash
                    // facing along the shot.
                    b.Shot(_attacker, _targetList[0], _damage, _damageAdd, _from, _to, false, _scale, _attackType);
                    ret = true;

                    // マズルフラッシュ
                    BattleEffects.Play("MuzzleFlash", _from, Quaternion.LookRotation(_to - _from));
                    break;
                }
            }
            if (!ret) { Debug.LogError("弾を増やしてください。"); }
        }
        else if (m_bulletType == typeof(BattleBulletLauncher))
        {
            // 弾リソースから非出現中の弾を抽出
            foreach (BattleBulletBase _b in Bullets.BulletsList)
            {
                if (!_b.IsActive())
                {
                    Sound.SE seHitID = Sound.SE.SE021_BTL_HIT1;

                    // The weapon type picks the firing sound and the hit sound. Cannons get the
                    // heavier hit sound, and every other type keeps SE021.
                    BattleWeaponModel.WeaponType WeaponType = normalRobo? normalRobo.WeaponType : _weaponType;
                    switch (WeaponType)
                    {
                        case BattleWeaponModel.WeaponType.Cannon:SoundPlayer.PlaySE(Sound.SE.SE018_BTL_CANNON2); seHitID = Sound.SE.SE022_BTL_HIT2; break;
                        case BattleWeaponModel.WeaponType.Grenade:SoundPlayer.PlaySE(Sound.SE.SE017_BTL_CANNON1); break;
                        case BattleWeaponModel.WeaponType.Rocket: SoundPlayer.PlaySE(Sound.SE.SE017_BTL_CANNON1); break;
                    }

                    BattleBulletLauncher b = _b as BattleBulletLauncher;
                    b.Shot(_attacker, _targetList, _mainTarget, _damage, _damageAdd, _from, _to, Vector3.zero, false, _scale, seHitID, false, false, false, _attackType);
                    ret = true;
                    break;
                }
            }
            if (!ret) { Debug.LogError("弾を増やしてください。"); }
        }
        else if (m_bulletType == typeof(BattleBulletMissile))
        {
            // Up to eight launch offsets in the shooter's frame, in two rows of four.
            Vector2[] offTable = new Vector2[]
            { 
                new Vector2(-0.8f, 0.2f),new Vector2(-0.4f, 0.2f), new Vector2(0.4f, 0.2f), new Vector2(0.8f, 0.2f),
                new Vector2(-0.8f, -0.2f), new Vector2(-0.4f, -0.2f), new Vector2(0.4f, -0.2f), new Vector2(0.8f, -0.2f)
            };

            // 弾リソースから非出現中の弾を抽出
            int shotCount = 0;
            // Chosen once per volley, so all missiles in the volley share one curve pattern.
            int rnd = UnityEngine.Random.Range(0, 100);
            int delayIdx = 0;
            foreach (BattleBulletBase _b in Bullets.BulletsList)
            {
                if (!_b.IsActive())
                {
                    BattleBulletMissile b = _b as BattleBulletMissile;

                    // Start, direction and target position are read when the missile actually
                    // fires, so a delayed missile follows movement of the shooter and the target.
                    Action fire = () =>
                    {
                        // キャラの始点に誘導させる
                        Vector3 start = normalRobo ? normalRobo.GetShotFireTrans(false).position : _shotFireTrans.position;
                        Vector3 shotDir = normalRobo ? normalRobo.GetShotFireTrans(false).forward : _shotFireTrans.forward;

                        // Every closure shares the same delayIdx, which each firing increments.
                        // Successive missiles therefore take successive offset slots in the order
                        // the delayed calls run.
                        Vector3 off3d = new Vector3(offTable[delayIdx].x, offTable[delayIdx].y, 1.0f);
                        start += Quaternion.LookRotation(shotDir) * off3d;
                        Vector3 end = _targetList[0].GetComponent<BattleChara>().CenterTrans.position;

                        float dist = Vector3.Distance(start, end);

                        float[] deltaOff = new float[] {-80, -40, 40, 80};
                        // rnd % 2 shifts the pattern by one slot. For example, rnd 37 with
                        // delayIdx 0 picks -40, and the next missile picks 40.
                        int offIdx = (rnd % 2 + delayIdx) % deltaOff.Length;
                        float off = deltaOff[offIdx] + UnityEngine.Random.Range(-30.0f,30.0f);
                        // Scales the sideways bend with distance. With -40, a random term of 0 and
                        // a distance of 28, the result is -40 × 1 × 0.6 = -24.
                        off *= dist / 28;

                        off *= 0.6f;
                        Vector3 moveOff = new Vector3(0.0f, off, 0.0f);
                        b.Shot(_attacker, _targetList, _mainTarget, _damage, _damageAdd, start, end, moveOff, false, _scale, false, false, true, _attackType);

                        SoundPlayer.PlaySE(Sound.SE.SE019_BTL_CANNON3);

                        delayIdx++;
                    };

                    // Missile n fires after n × _interval seconds. For example, an interval of 0.1
                    // with three missiles gives delays of 0, 0.1 and 0.2 s.
                    StartCoroutine(DelayShot(fire, shotCount * _interval));
                    shotCount++;
                    if (shotCount >= _num)
                    {
                        break;
                    }
                }
            }
            // Succeeds only when _num free missiles were found.
            if (shotCount >= _num) { ret = true; }
            else { Debug.LogError("弾を増やしてください。"); }
        }
        else if (m_bulletType == typeof(BattleBulletMachingun))
        {
            if (Bullets.BulletsList.Count <= 0) { Debug.LogError("弾を増やしてください。"); }

            // The machine gun always uses the first bullet and passes _interval to it, which
            // handles the repeated firing itself.
            BattleBulletMachingun b = Bullets.BulletsList[0] as BattleBulletMachingun;

            // 射撃方向に真っ直ぐ進む弾専用はおまじないが必要
            Quaternion rot = Quaternion.LookRotation(normalRobo ? normalRobo.GetShotFireTrans(false).forward : _shotFireTrans.forward);

            b.Shot(_attacker, _targetList[0], _damage, _damageAdd, _from, _to, rot, _interval, false, _scale, _attackType);
            ret = true;
        }
        else
        {
            Debug.LogError("invalid bullet type : " + m_bulletType.ToString());
        }

        return ret;
    }

    /// <summary>
    /// Runs the firing closure after the delay. The delay runs on this component, so disabling it
    /// stops pending missiles.
    /// </summary>
    IEnumerator DelayShot(Action _func, float _delayTime)
    {
        yield return new WaitForSeconds(_delayTime);

        _func();
    }
}
