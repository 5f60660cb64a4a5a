/*
 * Flies one arcing missile that, with no homing, keeps its launch yaw. Shot derives speed, turn
 * rate and an upward-tilted launch direction from the firing distance, places the missile and
 * shows it, and can pause it at once. Each frame, Update steers toward m_goalPos, moves forward
 * and drops pooled smoke puffs; near the goal, falling low, or after 2 seconds, it calls OnHit.
 * OnHit damages targets within 6 horizontal units, hides the missile and plays the blast, sound
 * and optional camera shake. Start must run before Shot, which uses the renderers and default
 * scale that Start caches.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleBulletMissile : BattleBulletBase {
  const float bulletSpeed = 36; //弾速
  const float bulletHitRadius = 6; //弾の当たり判定の距離

  /// <summary>
  /// Pooled trail objects, reparented to the Spawner when emitted so they stay where they were
  /// dropped.
  /// </summary>
  public List<GameObject> PointSmokeList;//弾のポイントの煙のプレファブ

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

  //弾の座標
  Vector3 m_prevPos = new Vector3(0f, 0f, 0f);
  //目標座標から逆算したスケール
  float m_scale = 1;

  /// <summary>
  /// 初期化
  /// </summary>
  protected override void Start() {
    base.Start();
    m_renderers = gameObject.GetComponentsInChildren<Renderer>();
    foreach (Renderer renderer in m_renderers) {
      renderer.enabled = false;
    }
    // Shot scales from this baseline so repeated shots do not compound.
    m_defScale = gameObject.transform.localScale;
  }

  /// <summary>
  /// 開放時処理
  /// </summary>
  protected override void OnDestroy() {
    base.OnDestroy();
    foreach (GameObject go in PointSmokeList) {
      // Puffs moved under the Spawner would outlive the missile, so they are destroyed explicitly.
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
    // m_prevPos is set just before each move, so this is last frame's step, and a negative y means
    // descending.
    var posDiff = gameObject.transform.position - m_prevPos;
    // The missile counts as hit within 2 units of the goal, when falling below height 0.3, or
    // after 2 seconds of flight.
    if (
        (diff.sqrMagnitude < 4) ||
        (posDiff.y < 0 && gameObject.transform.position.y < 0.3f) ||
        (m_shotCnt >= 2.0f)) {
      //当たったら
      OnHit();

      m_hitTrg = true;
      // Stops later updates so OnHit runs once per shot.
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
      // Degrees allowed this frame: 360°/s at 1/60 s is 6°.
      var rotSpeed = m_rotSpeed * Time.deltaTime;
      var goal = Quaternion.LookRotation(diff.normalized);
      // Snaps and stops steering when the rest of the turn fits in one frame. Unlike the launcher
      // shell, there is no overshoot lock, nose-down lock or descent acceleration.
      if (angle <= rotSpeed) {
        gameObject.transform.rotation = goal;
        m_isLockAngle = true;
      }
      else {
        // Slerp moves proportionally to angle, so the ratio turns exactly rotSpeed degrees: 6° of
        // a remaining 60° is 0.1.
        var ratio = (rotSpeed / angle);
        gameObject.transform.rotation = Quaternion.Slerp(
            gameObject.transform.rotation,
            goal,
            ratio
            );
      }
    }

    //弾のオイレルのY軸を調整（プレファブ側で必要な処理なので）
    if (!m_isHoming) {
      // Without homing, yaw stays at the launch yaw and only the pitch follows the target.
      var rot = gameObject.transform.localRotation.eulerAngles;
      rot.y = m_defRotY;
      gameObject.transform.localRotation = Quaternion.Euler(rot);
    }

    m_prevPos = gameObject.transform.position;

    //弾を進める
    gameObject.transform.position += gameObject.transform.forward * m_speed * Time.deltaTime;

    //弾のポイントの煙
    if (PointSmokeList.Count > 0) {
      //煙を生成
      if (m_pointSmokeCnt >= 0.02f) {
        // At most one puff per tick: the first inactive one reached is activated, otherwise the
        // first finished one is restarted, and playing ones are skipped.
        foreach (GameObject go in PointSmokeList) {
          //アクティブでないゲームオブジェクトを探して生成
          if (!go.activeSelf) {
            go.transform.parent = Spawner.Instance().gameObject.transform;
            go.transform.position = gameObject.transform.position;
            go.transform.rotation = Quaternion.identity;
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
        // Reset even if no puff was free, so attempts happen about every 0.02 s.
        m_pointSmokeCnt = 0;
      }
      else {
        m_pointSmokeCnt += Time.deltaTime;
      }
    }
    // Counts flight time for the 2-second timeout.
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
  /// <param name="_isHoming">ホーミング効果が有効かどうか</param>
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
      float _scale = 1,
      bool _isForceHit = false,
      bool _isShakeCamera = false,
      bool _isHoming = false,
      BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank) {
    base.Shot(_attacker, _targetList, _mainTarget, _from, _to, _damage, _damageAdd, _isSkill, _attackType);
    m_scale = _scale;
    m_isForceHit = _isForceHit;
    m_isShakeCamera = _isShakeCamera;
    m_isHoming = _isHoming;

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
    spdRate = Mathf.Max(spdRate, 1.2f);
    //最低スピード倍率
    spdRate = 1.2f;
    //移動スピードを求める
    m_speed = bulletSpeed * spdRate;
    //移動スピードから指定秒数で目的方向に向く角度スピードを求める
    m_rotSpeed = 360 / angleSpeedSec;
    //最後にスケールを考慮にいれて計算
    m_speed *= m_scale;
    // At distance 14 the turn time is clamped up to 1 s, giving 360°/s; at distance 28 it is 2.15
    // s, about 167°/s. Speed is 36 × 1.2 = 43.2 units/s, and both values then scale with m_scale.
    m_rotSpeed *= m_scale;
    //必殺の場合は常時2.2倍
    if (_isSkill) {
      // A skill missile multiplies speed and turn rate by 2.2, for example 43.2 to 95.04 units/s.
      m_speed *= 2.2f;
    }
    if (_isSkill) {
      m_rotSpeed *= 2.2f;
    }

    //初期ベクトルを求める
    var vec = _to - _from;
    //旋回時間により上方向を補正するかを算出するための距離割合計算
    var vecYSrate = dist / (_isHoming ? 30f : 20f);
    // The blend toward straight up grows with distance: without homing, distance 10 gives 0.5; the
    // cap is 0.6, or 0.66 for skills.
    vecYSrate = Mathf.Max(vecYSrate, 0.2f);
    //1以上にならないように
    vecYSrate = Mathf.Min(vecYSrate, _isSkill ? 0.66f : 0.6f);
    //最終ベクトルを求める
    var calcVec = Vector3.Lerp(vec.normalized, Vector3.up, vecYSrate);
    //リセット
    m_isLockAngle = false;
    // Per-shot state is cleared so a pooled missile can be fired again.
    m_hitTrg = false;
    m_isActive = true;
    m_shotCnt = 0;
    m_angleAddCnt = 0;
    // Hidden when effects are off, though flight and damage still run.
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
    // _addRot is applied after aiming, in local Euler angles.
    rot.eulerAngles += _addRot;
    gameObject.transform.localRotation = rot;
    gameObject.transform.localScale = m_defScale * m_scale;
    // Captured after _addRot, so Update's yaw pinning keeps the added yaw.
    m_defRotY = gameObject.transform.rotation.eulerAngles.y;
    // A zero first-frame step keeps a low start from counting as a fall.
    m_prevPos = gameObject.transform.position;

    // A non-skill missile fired while the global pause flags include Skill pauses itself
    // immediately; skill missiles keep flying.
    if (!_isSkill && (Pauser.CurPauseTypeGrobal & PauseType.Skill) == PauseType.Skill) {
      OnPause(PauseType.Skill);
    }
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
      float _scale = 1,
      bool _isForceHit = false,
      bool _isShakeCamera = false,
      bool _isHoming = false,
      BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank) {
    List<GameObject> targetList = new List<GameObject>();
    // The single target is both the damage list and the main target.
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
      float _scale = 1,
      bool _isForceHit = false,
      bool _isShakeCamera = false,
      bool _isHoming = false,
      BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank) {
    // A null main target means OnHit always drops the blast to height 0.1.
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
        _isForceHit,
        _isShakeCamera,
        _isHoming,
        _attackType);
  }
  /// <summary>
  /// Stays active while any active smoke puff is still animating, then defers to the base check.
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
    var pos2d = new Vector3(gameObject.transform.position.x, 0, gameObject.transform.position.z);
    foreach (var go in m_targetList) {
      var targetPos = new Vector3(go.transform.position.x, 0, go.transform.position.z);
      var diff = targetPos - pos2d;
      // Horizontal-only test with a fixed radius of 6 (36 squared) that does not scale with
      // m_scale; forced hits skip it.
      if (diff.sqrMagnitude < 36 || m_isForceHit) {
        Damage(go);
      }
    }
    //自身は表示切る
    foreach (var r in m_renderers) {
      r.enabled = false;
    }
    //当たったことを表現する
    var bomPos = gameObject.transform.position;
    // The blast sits at height 0.1 unless the main target has a BattleRaidRobo component, and it
    // is not pulled toward the attacker.
    if (!m_mainTarget || !m_mainTarget.GetComponent<BattleRaidRobo>()) {
      bomPos.y = 0.1f;
    }
    var eff = BattleEffects.Play("bom2", bomPos, Quaternion.identity);
    // Effect size follows m_scale directly, so scale 2 doubles it.
    eff.transform.localScale = Vector3.one * m_scale;
    if (m_isShakeCamera) {
      BattleManager.Instance.BattleCamera.Shake(m_scale * 1.4f, 0.3f);
    }
    // The hit sound is fixed rather than chosen by Shot.
    SoundPlayer.PlaySE(Sound.SE.SE021_BTL_HIT1);
  }
}
