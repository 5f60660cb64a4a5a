/*
 * Flies one arcing launcher shell. Shot works out speed, turn rate and an upward-tilted launch
 * direction from the firing distance, then places and shows the object. Each frame, Update steers
 * toward m_goalPos, moves forward and drops pooled smoke puffs. Update calls OnHit when the shell
 * comes near the goal, falls low to the ground, or reaches two seconds of flight; OnHit damages
 * targets inside a horizontal radius, hides the shell and plays the blast, sound and optional
 * camera shake. Start must run before Shot, because Shot uses the renderers and default scale that
 * Start caches.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleBulletLauncher : BattleBulletBase {
  const float bulletSpeed = 36; //弾速
  const float bulletHitRadius = 6; //弾の当たり判定の半径の距離

  /// <summary>
  /// Pooled smoke objects for the trail. Update moves them under the Spawner when it emits them, so
  /// they stay where they were dropped instead of following the shell.
  /// </summary>
  public List<GameObject> PointSmokeList;//弾のポイントの煙のプレファブ

  public bool IsSkillBullet;//必殺かどうか

  //弾のスピード
  float m_speed;
  //弾の角度更新スピード
  float m_rotSpeed;
  //初期設定された弾のスケール
  Vector3 m_defScale;
  //弾がヒットを司るトリガーだったかどうか
  bool m_hitTrg;
  //全ての描画用のコンポーネント
  Renderer[] m_renderers;
  //弾の角度更新スピード増加値
  float m_angleAddCnt;
  //弾が生成されてから精算した時間
  float m_shotCnt;
  //デフォルトの向きのオイレルのy軸の値
  float m_defRotY;
  //弾のホーミング効果が有効かどうか
  bool m_isHoming;
  //強制的に当たる弾かどうか
  bool m_isForceHit;
  //弾の着弾演出でカメラを揺らすかどうか
  bool m_isShakeCamera;
  //弾の煙を出すカウント
  float m_pointSmokeCnt;
  //角度の更新をロック
  bool m_isLockAngle;
  //弾を2発撃っているかどうか
  bool m_isDoubleShot;
  //初期角度の2dvector
  Vector2 m_toVec2d;
  //目標座標から逆算したスケール
  float m_scale = 1;
  //弾の座標
  Vector3 m_prevPos = new Vector3(0f, 0f, 0f);
  //着弾音
  Sound.SE m_hitSE;

  /// <summary>
  /// 初期化
  /// </summary>
  protected override void Start() {
    base.Start();
    // Renderers start hidden, and only Shot turns them back on.
    m_renderers = gameObject.GetComponentsInChildren<Renderer>();
    foreach (Renderer renderer in m_renderers) {
      renderer.enabled = false;
    }
    // Shot multiplies this cached baseline rather than the current scale, so firing a reused shell
    // again does not compound the scaling.
    m_defScale = gameObject.transform.localScale;
  }

  /// <summary>
  /// 開放時処理
  /// </summary>
  protected override void OnDestroy() {
    base.OnDestroy();
    foreach (GameObject go in PointSmokeList) {
      // Smoke still parented here is destroyed along with this object, but puffs moved under the
      // Spawner would outlive it, so they are destroyed here.
      if (go && go.transform.parent != transform) {
        Destroy(go);
      }
    }
  }

  /// <summary>
  /// 更新
  /// </summary>
  protected override void Update() {
    base.Update();
    if (!m_isActive) return;
    //目標への差を求める
    var pos = gameObject.transform.position;
    var diff = m_goalPos - pos;
    // m_prevPos is stored just before each move, so posDiff is last frame's step; a negative y
    // means the shell is descending.
    var posDiff = gameObject.transform.position - m_prevPos;
    // The shell counts as hit when it is within 2 units of the goal (squared distance under 4),
    // when it is falling below height 0.3, or when it has flown for 2 seconds.
    if (
        (diff.sqrMagnitude < 4) ||
        (posDiff.y < 0 && gameObject.transform.position.y < 0.3f) ||
        (m_shotCnt >= 2.0f)) {
      //当たったら
      OnHit();

      m_hitTrg = true;
      // Clearing m_isActive makes the early return skip later frames, so OnHit runs once per shot.
      m_isActive = false;
      return;
    }

    //弾の角度を目標へ向けて更新
    if (!m_isLockAngle) {
      var nowAngle = gameObject.transform.forward;
      var angle = Vector3.Angle(nowAngle, diff.normalized);
      if (angle < 0) {
        angle += 360;
      }
      // Turn budget for this frame in degrees: for example 360°/s at 1/60 s gives 6°.
      var rotSpeed = m_rotSpeed * Time.deltaTime;
      var goal = Quaternion.LookRotation(diff.normalized);
      // The shell snaps and locks when the remaining angle fits in one frame's budget. Without
      // homing, it also locks once the target's horizontal direction has swung 90° or more from
      // the launch direction.
      if (angle <= rotSpeed || (!m_isHoming && Mathf.Abs(Vector2.Angle(m_toVec2d, new Vector2(diff.x, diff.z))) >= 90)) {
        gameObject.transform.rotation = goal;
        m_isLockAngle = true;
      }
      else {
        // Slerp advances proportionally to angle, so this ratio turns exactly rotSpeed degrees:
        // with 90° left and 6° allowed, the ratio is 1/15.
        var ratio = (rotSpeed / angle);
        gameObject.transform.rotation = Quaternion.Slerp(
            gameObject.transform.rotation,
            goal,
            ratio
            );
        // Locks steering once the nose is within one frame's turn of straight down, so the shell
        // keeps diving.
        if (Vector3.Angle(gameObject.transform.forward, Vector3.down) < rotSpeed) {
          m_isLockAngle = true;
        }
      }
    }

    //弾のオイレルのY軸を調整（プレファブ側で必要な処理なので）
    if (!m_isHoming) {
      // Without homing, yaw is pinned to the launch yaw, so steering only tilts the shell within
      // its launch plane.
      var rot = gameObject.transform.localRotation.eulerAngles;
      rot.y = m_defRotY;
      gameObject.transform.localRotation = Quaternion.Euler(rot);
    }

    //下降中は角度更新速度を加速
    if (posDiff.y < 0) {
      // The multiplier compounds every descending frame and grows with time: with m_angleAddCnt
      // 0.5 and m_shotCnt 0.9, each frame multiplies by 1.25.
      m_rotSpeed *= (1 + m_angleAddCnt * (m_shotCnt / 1.8f));
      m_angleAddCnt += Time.deltaTime;
    }

    m_prevPos = gameObject.transform.position;

    //弾を進める
    gameObject.transform.position += gameObject.transform.forward * m_speed * Time.deltaTime;

    //弾のポイントの煙
    if (PointSmokeList.Count > 0) {
      //煙を生成
      if (m_pointSmokeCnt >= 0.02f) {
        // Emits at most one puff per tick: the first inactive pooled object if one is reached,
        // otherwise a finished one is restarted. Puffs that are still playing are skipped.
        foreach (GameObject go in PointSmokeList) {
          //アクティブでないゲームオブジェクトを探して生成
          if (!go.activeSelf) {
            go.transform.parent = Spawner.Instance().gameObject.transform;
            go.transform.position = gameObject.transform.position;
            go.transform.rotation = Quaternion.identity;
            // Scale is set only on first activation; reused puffs keep the size they already have.
            if (!m_isSkill) {
              go.transform.localScale = Vector3.one * 0.5f;
            }
            else {
              go.transform.localScale = Vector3.one;
            }
            go.SetActive(true);
            SsSprite smoke = go.GetComponentInChildren<SsSprite>();
            smoke.Speed = 1.5f;
            break;
          }

          SsSprite ssSprite = go.GetComponentInChildren<SsSprite>();
          if (!ssSprite.IsPlaying()) {
            //アニメーションが終わっていたら再利用して使う
            go.transform.parent = Spawner.Instance().gameObject.transform;
            go.transform.position = gameObject.transform.position;
            go.transform.rotation = Quaternion.identity;
            ssSprite.ResetAnimationStatus();
            ssSprite.Play();
            break;
          }
        }
        // The timer resets even when no puff was free, so emission is attempted at most every 0.02
        // s.
        m_pointSmokeCnt = 0;
      }
      else {
        m_pointSmokeCnt += Time.deltaTime;
      }
    }
    // Advances only while in flight; it drives both the 2-second timeout and the descent factor.
    m_shotCnt += Time.deltaTime;
  }

  /// <summary>
  /// 発射
  /// </summary>
  /// <param name="_attacker">攻撃者</param>
  /// <param name="_target">ターゲットオブジェクト</param>
  /// <param name="_damage">ダメージ値</param>
  /// <param name="_damageAdd">ダメージ上昇値</param>
  /// <param name="_from">発射地点</param>
  /// <param name="_to">攻撃先地点</param>
  /// <param name="_addRot">角度の追加値</param>
  /// <param name="_isSkill">必殺かどうか</param>
  public void Shot(
      GameObject _attacker,
      List<GameObject> _targetList,
      GameObject _mainTarget,
      float _damage,
      float _damageAdd,
      Vector3 _from,
      Vector3 _to,
      Vector3 _addRot,
      bool _isSkill,
      float _scale = 1f,
      Sound.SE _hitSE = Sound.SE.SE021_BTL_HIT1,
      bool _isForceHit = false,
      bool _isShakeCamera = false,
      bool _isHoming = false,
      BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank) {
    base.Shot(_attacker, _targetList, _mainTarget, _from, _to, _damage, _damageAdd, _isSkill, _attackType);
    var attackRobo = m_attacker.GetComponent<BattleRobo>();
    // Attackers whose model has a double launcher get the fanned launch vector and the 0.9 size
    // factor.
    if (attackRobo is BattleNormalRobo && (attackRobo as BattleNormalRobo).RoboModel.IsDoubleLauncher) {
      m_isDoubleShot = true;
    }

    m_scale = _scale;
    m_isForceHit = _isForceHit;
    m_isShakeCamera = _isShakeCamera;
    m_isHoming = _isHoming;
    m_hitSE = _hitSE;

    //弾の速度を計算する
    float dist = Vector3.Distance(_from, _to);
    //距離の割合計算
    float angleSrate = dist / 28;
    //0以下にならないように
    angleSrate = Mathf.Max(angleSrate, 0.01f);
    //1以上にならないように
    angleSrate = Mathf.Min(angleSrate, 1);
    //距離割合から弾の旋回時間を算出
    float angleSpeedSec = dist / 13 * angleSrate;
    //距離割合からスピードを算出
    float spdRate = dist / 26 * angleSrate;
    //最低旋回時間
    angleSpeedSec = Mathf.Max(angleSpeedSec, 1);
    //最低スピード倍率
    spdRate = 1.2f;
    //移動スピードを求める
    m_speed = bulletSpeed * spdRate;
    //移動スピードから指定秒数で目的方向に向く角度スピードを求める
    m_rotSpeed = 360 / angleSpeedSec;
    //最後にスケールを考慮にいれて計算
    m_speed *= m_scale;
    // Worked values: at distance 14, angleSrate is 0.5 and the turn time of 0.54 is raised to 1 s,
    // giving 360°/s. At distance 56, the turn time is 4.31 s, about 83.5°/s. Speed ends as 36 ×
    // 1.2 = 43.2 units/s, and both values then multiply by m_scale.
    m_rotSpeed *= m_scale;
    //必殺の場合は常時＋1.3倍
    if (_isSkill) {
      // A skill shot multiplies both values by 1.3, for example 43.2 to 56.16 units/s.
      m_speed *= 1.3f;
    }
    if (_isSkill) {
      m_rotSpeed *= 1.3f;
    }

    //初期ベクトルを求める
    var vec = _to - _from;
    //旋回時間により上方向を補正するかを算出するための距離割合計算
    var vecYSrate = dist / (_isHoming ? 30f : 20f);
    // The upward blend grows with distance and is clamped to 0.2–0.7: without homing, distance 10
    // gives 0.5 (halfway between the target direction and straight up), and distance 40 gives the
    // cap of 0.7.
    vecYSrate = Mathf.Max(vecYSrate, 0.2f);
    if (_isSkill && !IsSkillBullet) {
      vecYSrate = Mathf.Min(vecYSrate, 0.7f);
    }
    else {
      vecYSrate = Mathf.Min(vecYSrate, 0.7f);
    }

    //最終的なベクトル
    Vector3 calcVec;
    // The double-shot direction runs from a point 15 units behind the attacker to the muzzle at
    // the attacker's height. It follows the attacker's facing, spread outward by the muzzle's
    // sideways offset.
    if (m_isDoubleShot) {
      //2発撃ちの場合。座標を分かりやすくするためm_attackerの基準座標をだす
      var baseTo = new Vector3(_from.x, m_attacker.transform.position.y, _from.z);
      //baseToを元に攻撃対象がどの位の距離にいるのか割り出す
      var vecToRatio = baseTo - (m_attacker.transform.position - m_attacker.transform.forward * (15.0f));
      //計算したベクトルを単位ベクトルに変換して上ベクトルとの補間から最終ベクトルを求める
      calcVec = Vector3.Lerp(vecToRatio.normalized, Vector3.up, vecYSrate);
    }
    else {
      //最終ベクトルを求める
      calcVec = Vector3.Lerp(vec.normalized, Vector3.up, vecYSrate);
    }

    //目標角度記録
    m_toVec2d = new Vector2(vec.x, vec.z);
    //リセット
    m_isLockAngle = false;
    // Per-shot state is cleared here so a pooled shell can be fired again.
    m_hitTrg = false;
    m_isActive = true;
    m_shotCnt = 0;
    m_angleAddCnt = 0;
    // When effects are not displayed the shell stays invisible, but flight and damage still run.
    if (SingletonMonoBehaviour<BattleConfig>.Instance.DispEffect) {
      foreach (Renderer renderer in m_renderers) {
        renderer.enabled = true;
      }
    }
    gameObject.transform.position = m_startPos;
    //当たった感じを出したいのでゴールの地点で描画角度は固定にするために初期値を計算
    gameObject.transform.rotation = Quaternion.LookRotation(calcVec);
    //プレファブのスケール調整
    var rot = gameObject.transform.localRotation;
    // _addRot is added in local Euler angles after aiming at calcVec.
    rot.eulerAngles += _addRot;
    gameObject.transform.localRotation = rot;
    gameObject.transform.localScale = m_defScale * m_scale * (m_isDoubleShot ? 0.9f : 1);
    // Read after _addRot is applied, so Update's yaw pinning keeps the added yaw.
    m_defRotY = gameObject.transform.rotation.eulerAngles.y;
    // Matching m_prevPos to the start makes the first frame's posDiff zero, so a shell starting
    // low is not treated as falling.
    m_prevPos = gameObject.transform.position;
  }
  public void Shot(
      GameObject _attacker,
      GameObject _target,
      float _damage,
      float _damageAdd,
      Vector3 _from,
      Vector3 _to,
      Vector3 _addRot,
      bool _isSkill,
      float _scale = 1f,
      Sound.SE _hitSE = Sound.SE.SE021_BTL_HIT1,
      bool _isForceHit = false,
      bool _isShakeCamera = false,
      bool _isHoming = false,
      BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank) {
    // The single target becomes both the damage list and the main target.
    List<GameObject> targetList = new List<GameObject>();
    targetList.Add(_target);
    Shot(_attacker,
        targetList,
        _target,
        _damage,
        _damageAdd,
        _from,
        _to,
        _addRot,
        _isSkill,
        _scale,
        _hitSE,
        _isForceHit,
        _isShakeCamera,
        _isHoming,
        _attackType);
  }

  public void Shot(
      GameObject _attacker,
      List<GameObject> _targetList,
      float _damage,
      float _damageAdd,
      Vector3 _from,
      Vector3 _to,
      Vector3 _addRot,
      bool _isSkill,
      float _scale = 1f,
      Sound.SE _hitSE = Sound.SE.SE021_BTL_HIT1,
      bool _isForceHit = false,
      bool _isShakeCamera = false,
      bool _isHoming = false,
      BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank) {
    // With no main target, OnHit skips the offset toward the attacker and always drops the blast
    // to height 0.1.
    Shot(_attacker,
        _targetList,
        null,
        _damage,
        _damageAdd,
        _from,
        _to,
        _addRot,
        _isSkill,
        _scale,
        _hitSE,
        _isForceHit,
        _isShakeCamera,
        _isHoming,
        _attackType);
  }
  /// <summary>
  /// Reports active while any active smoke puff is still animating; otherwise defers to the base
  /// check.
  /// </summary>
  public override bool IsActive() {
    foreach (var go in PointSmokeList) {
      if (go && go.activeSelf) {
        var sp = go.GetComponentInChildren<SsSprite>();
        if (sp.IsPlaying()) {
          return true;
        }
      }
    }
    return base.IsActive();
  }

  /// <summary>
  /// 当たったときの処理
  /// </summary>
  protected override void OnHit() {
    base.OnHit();
    // Hit testing ignores height and compares only x and z.
    var pos2d = new Vector3(gameObject.transform.position.x, 0, gameObject.transform.position.z);
    foreach (var go in m_targetList) {
      var targetPos = new Vector3(go.transform.position.x, 0, go.transform.position.z);
      var diff = targetPos - pos2d;
      // Scales with the shell: at scale 1 targets within 6 units are hit, and at scale 1.5 within
      // 9.
      float hitRadius = bulletHitRadius * m_scale;
      // Forced-hit shots and targets with a BattleRaidRobo component take damage regardless of
      // distance.
      if (diff.sqrMagnitude < hitRadius * hitRadius || m_isForceHit || go.GetComponent<BattleRaidRobo>()) {
        // ボス擁する場合誤差多すぎてダメージ入らんよ
        Damage(go);
      }
    }
    //自身は表示切る
    foreach (var r in m_renderers) {
      r.enabled = false;
    }
    //当たったことを表現する
    var bomPos = gameObject.transform.position;
    if (m_mainTarget) {
      var posDiff = m_mainTarget.transform.position - m_attacker.transform.position;
      // Pulls the blast 1 unit back along the attacker-to-main-target direction, toward the
      // attacker.
      bomPos -= posDiff.normalized * 1;
    }
    if (!m_mainTarget || !m_mainTarget.GetComponent<BattleRaidRobo>()) {
      bomPos.y = 0.1f;
    }
    var eff = BattleEffects.Play("bom2", bomPos, Quaternion.identity);
    // Per axis the scale is s² − (s − 1) × 0.5: s = 1 gives 1, s = 2 gives 3.5, and s = 0.5 gives
    // 0.5.
    eff.transform.localScale = Vector3.one * m_scale * m_scale - Vector3.one * (m_scale - 1) * 0.5f;
    if (m_isDoubleShot) {
      eff.transform.localScale *= 0.9f;
    }
    if (m_isShakeCamera) {
      BattleManager.Instance.BattleCamera.Shake(m_scale * 1.4f, 0.3f);
    }
    // The sound comes from Shot and defaults to SE021_BTL_HIT1.
    SoundPlayer.PlaySE(m_hitSE);
  }
}
