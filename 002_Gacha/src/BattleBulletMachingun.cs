/*
 * Produces machine-gun fire as one short-lived visual per call, with damage paced by time. Each
 * Shot call makes the bullet visible at the start position for about one frame. Damage lands only
 * when the interval countdown has run out, so the caller must keep calling Shot to advance the
 * countdown. Each hit damages every target, counts toward GetShotNum and plays a jittered impact
 * effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleBulletMachingun : BattleBulletBase {
  public Renderer[] RendererList;
  float m_scale = 1;

  //発射間隔
  float m_bulletInterval;
  //弾の発射数
  int m_bulletCnt;
  //当たった回数
  int m_shotNum;

  /// <summary>
  /// 初期化処理
  /// </summary>
  protected override void Start() {
    base.Start();
  }

  /// <summary>
  /// 更新
  /// </summary>
  protected override void Update() {
    base.Update();
    // Shot sets m_bulletCnt to 0. The first Update only increments it, and the next one hides the
    // bullet and deactivates it.
    if (m_bulletCnt > 0) {
      SetDisp(false);
      m_isActive = false;
    }
    m_bulletCnt++;
  }

  /// <summary>
  /// 撃つ
  /// </summary>
  /// <param name="_attacker">攻撃者</param>
  /// <param name="_target">ターゲットオブジェクト</param>
  /// <param name="_damage">ダメージ値</param>
  /// <param name="_damageAdd">ダメージ上昇値</param>
  /// <param name="_from">発射地点</param>
  /// <param name="_to">攻撃先地点</param>
  /// <param name="_rot">初期角度</param>
  /// <param name="_interval">発射間隔</param>
  public void Shot(
      GameObject _attacker,
      List<GameObject> _targetList,
      GameObject _mainTarget,
      float _damage,
      float _damageAdd,
      Vector3 _from,
      Vector3 _to,
      Quaternion _rot,
      float _interval,
      bool _isSkill,
      float _scale = 1,
      BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank) {
    base.Shot(_attacker, _targetList, _mainTarget, _from, _to, _damage, _damageAdd, _isSkill, _attackType);
    m_scale = _scale;
    // The countdown ticks only inside Shot: after a hit with interval 0.1, repeated calls subtract
    // their frame times until the value reaches 0 or less, and the next call hits.
    if (m_bulletInterval <= 0) {
      OnHit();
      m_bulletInterval = _interval;
    }
    else {
      m_bulletInterval -= Time.deltaTime;
    }
    if (SingletonMonoBehaviour<BattleConfig>.Instance.DispEffect) {
      SetDisp(true);
    }
    gameObject.transform.position = m_startPos;
    gameObject.transform.rotation = _rot;
    m_isActive = true;
    m_bulletCnt = 0;
  }

  public void Shot(
      GameObject _attacker,
      GameObject _target,
      float _damage,
      float _damageAdd,
      Vector3 _from,
      Vector3 _to,
      Quaternion _rot,
      float _interval,
      bool _isSkill,
      float _scale = 1,
      BattleRobo.RoboAttackType _attackType = BattleRobo.RoboAttackType.blank) {
    List<GameObject> targetList = new List<GameObject>();
    targetList.Add(_target);
    Shot(_attacker, targetList, _target, _damage, _damageAdd, _from, _to, _rot, _interval, _isSkill, _scale, _attackType);
  }

  public void ShotIntervalReset() {
    // Makes the next Shot hit immediately.
    m_bulletInterval = 0;
  }

  /// <summary>
  /// 当たった回数の初期化
  /// </summary>
  public void ShotNumReset() {
    m_shotNum = 0;
  }

  /// <summary>
  /// 当たった回数を取得。
  /// </summary>
  public int GetShotNum() {
    return m_shotNum;
  }

  /// <summary>
  /// 表示
  /// </summary>
  /// <param name="_isDisp">表示状態</param>
  private void SetDisp(bool _isDisp) {
    foreach (Renderer r in RendererList) {
      r.enabled = _isDisp;
    }
  }

  /// <summary>
  /// 当たったときの処理
  /// </summary>
  protected override void OnHit() {
    base.OnHit();
    // Counts hits until ShotNumReset clears it.
    m_shotNum++;
    foreach (var go in m_targetList) {
      // Every listed target is damaged with no distance test.
      Damage(go);
    }

    //当たったときのエフェクト
    var pos = m_goalPos;
    if (m_mainTarget) {
      var posDiff = m_mainTarget.transform.position - m_attacker.transform.position;
      // Pulls the effect 1 unit back toward the attacker.
      pos -= posDiff.normalized * 1;
    }
    pos.x += UnityEngine.Random.Range(-1.8f, 1.8f);
    pos.y += UnityEngine.Random.Range(-1.8f, 1.8f);
    pos.z += UnityEngine.Random.Range(-1.8f, 1.8f);
    // Jitters each axis by up to ±1.8 and keeps the effect at least 1 unit high.
    pos.y = Mathf.Max(pos.y, 1);

    if (m_isSkill) {
      BattleManager.Instance.BattleCamera.Shake(m_scale * 0.8f, 0.2f);
      var eff = BattleEffects.Play("bom2_skill", pos, Quaternion.identity);
      eff.transform.localScale = Vector3.one * m_scale;
      SoundPlayer.PlaySE(Sound.SE.SE068_SKILL_05);
    }
    else if (m_mainTarget && m_mainTarget.GetComponent<BattleChara>().IsDead()) {
      BattleEffects.Play("DownTriggerBomb", pos, Quaternion.identity);
    }
    else {
      BattleEffects.Play("bom1", pos, Quaternion.identity);
    }
  }
}
