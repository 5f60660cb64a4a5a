/*
 * Applies one leader skill to one side of a battle. Awake caches the skill and skill-level master
 * tables in static fields. The static SetLeaderSkill then looks up the skill's type and its three
 * level parameters in those tables and writes bonuses onto the robots, camps or skill manager held
 * by BattleManager.Instance. The tables key ids and levels as strings, so the integer arguments
 * are compared through ToString. Because the tables are filled only in Awake, an instance must
 * have woken before SetLeaderSkill is called; with null tables the first foreach throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleLeaderSkillManager : MonoBehaviour {

	/// <summary>
	/// The numeric order is the contract with the master data: type_id is parsed to int and cast
	/// straight to this enum, so None is 0, KinsetuAttackUp is 1 and so on. Inserting or reordering
	/// members changes which effect every stored type_id selects.
	/// </summary>
	private enum SkillType {
		None,					//無し
		KinsetuAttackUp,		//近接攻撃力アップ
		JyuugekiAttackUp,		//銃撃攻撃力アップ
		SyahouAttackUp,			//射砲攻撃力アップ
		KinsetuHpUp,			//近接ＨＰアップ
		JyuugekiHpUp,			//銃撃ＨＰアップ
		SyahouHpUp,				//射砲ＨＰアップ
		KinsetuSpeedUp,			//近接移動速度アップ
		JyuugekiSpeedUp,		//銃撃移動速度アップ
		SyahouSpeedUP,			//射砲移動速度アップ
		LeaderAttackUpKinsetu,	//リーダー近接攻撃力アップ
		LeaderAttackUpJyuugeki,	//リーダー銃撃攻撃力アップ
		LeaderAttackUpSyahou,	//リーダー射砲攻撃力アップ
		CampHpUp,				//拠点ＨＰアップ
		CampHealUp,				//拠点回復量アップ
		DecDamageAll,			//全属性被ダメージカット
		DecDamageKinsetu,		//近接被ダメージカット
		DecDamageJyuugeki,		//銃撃被ダメージカット
		DecDamageSyahou,		//射砲被ダメージカット
		AddChainBurstValue,	//チェーンバースト上昇加算値
		AddSkillTimer,			//スキルタイマー上昇
		StatusUpMissionStart,	//戦闘開始時パワー値加算
		StatusUpPinch,			//ピンチ時ステータスアップ
		EnemyCampHpDown,		//敵拠点ＨＰダウン
		RegeneLeaderHp,		//リーダーHP再生
		AllBossStatusDown,		//全ボスステータスダウン
	};

	private static M_leader_skill_level[] s_leaderSkillLevelTable;
	private static M_leader_skill[] s_leaderSkillTable;
	
	void Awake() {
		s_leaderSkillTable = ParameterM_leader_skill.Get();
		s_leaderSkillLevelTable = ParameterM_leader_skill_level.Get();
	}

	//! リーダースキルをセットする.
	public static void SetLeaderSkill(int _skillId, int _skillLevel, bool _isEnemy = false) {
		// All three parameters default to 0, so a level missing from the level table still runs
		// the effect, but with zero values.
		SkillType _skillType = SkillType.None;
		float _skillParam1 = 0.0f;
		float _skillParam2 = 0.0f;
		float _skillParam3 = 0.0f;
		// There is no break here: every row is scanned and the last row whose id matches wins.
		// int.Parse throws on a non-numeric type_id.
		foreach (M_leader_skill _skill in s_leaderSkillTable) {
			if (_skill.id == _skillId.ToString()) {
				_skillType = (SkillType) int.Parse(_skill.type_id);
			}
		}
		// An unknown id leaves _skillType at None. Only an error is logged and execution continues
		// into the switch, whose default branch logs again and applies nothing.
		if (_skillType <= 0)
		{
			Debug.LogError("invalid skillId : " + _skillId.ToString());
		}
		
		// Unlike the skill lookup, this loop stops at the first row that matches both id and
		// level.
		foreach (M_leader_skill_level _lv in s_leaderSkillLevelTable) {
			if (_lv.leader_skill_id == _skillId.ToString() && _lv.level == _skillLevel.ToString()) {
				_skillParam1 = float.Parse(_lv.value1);
				_skillParam2 = float.Parse(_lv.value2);
				_skillParam3 = float.Parse(_lv.value3);
				break;
			}
		}
		// Every object in the chosen list must carry a BattleNormalRobo; otherwise GetComponent
		// gives null and the member accesses below throw.
		List<GameObject> _roboList = _isEnemy ? BattleManager.Instance.EnemyRoboList : BattleManager.Instance.PlayerRoboList;
		
		switch (_skillType) {
			//近接攻撃力アップ
		case SkillType.KinsetuAttackUp:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				if (_normalRobo.AttackType == BattleRobo.RoboAttackType.Kinsetu) {
					// The bonus is assigned, not added, and the float parameter is truncated
					// toward zero, so 15.9 becomes 15. The three speed cases do the same with
					// AddSpeedOnLeaderSkill.
					_normalRobo.AddDamageOnLeaderSkill = (int)_skillParam1;
				}
			}
			break;
			//銃撃攻撃力アップ
		case SkillType.JyuugekiAttackUp:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				if (_normalRobo.AttackType == BattleRobo.RoboAttackType.Jyuugeki) {
					_normalRobo.AddDamageOnLeaderSkill = (int)_skillParam1;
				}
			}
			break;
			//射砲攻撃力アップ
		case SkillType.SyahouAttackUp:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				if (_normalRobo.AttackType == BattleRobo.RoboAttackType.Syahou) {
					_normalRobo.AddDamageOnLeaderSkill = (int)_skillParam1;
				}
			}
			break;
			//近接ＨＰアップ
		case SkillType.KinsetuHpUp:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				if (_normalRobo.AttackType == BattleRobo.RoboAttackType.Kinsetu) {
					// The HP cases add to current HP instead, so applying the same skill twice
					// stacks the bonus.
					_normalRobo.HP += (int)_skillParam1;
				}
			}
			break;
			//銃撃ＨＰアップ
		case SkillType.JyuugekiHpUp:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				if (_normalRobo.AttackType == BattleRobo.RoboAttackType.Jyuugeki) {
					_normalRobo.HP += (int)_skillParam1;
				}
			}
			break;
			//射砲ＨＰアップ
		case SkillType.SyahouHpUp:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				if (_normalRobo.AttackType == BattleRobo.RoboAttackType.Syahou) {
					_normalRobo.HP += (int)_skillParam1;
				}
			}
			break;
			//近接移動速度アップ
		case SkillType.KinsetuSpeedUp:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				if (_normalRobo.AttackType == BattleRobo.RoboAttackType.Kinsetu) {
					_normalRobo.AddSpeedOnLeaderSkill = (int)_skillParam1;
				}
			}
			break;
			//銃撃移動速度アップ
		case SkillType.JyuugekiSpeedUp:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				if (_normalRobo.AttackType == BattleRobo.RoboAttackType.Jyuugeki) {
					_normalRobo.AddSpeedOnLeaderSkill = (int)_skillParam1;
				}
			}
			break;
			//射砲移動速度アップ
		case SkillType.SyahouSpeedUP:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				if (_normalRobo.AttackType == BattleRobo.RoboAttackType.Syahou) {
					_normalRobo.AddSpeedOnLeaderSkill = (int)_skillParam1;
				}
			}
			break;
			//リーダー攻撃力アップ
		case SkillType.LeaderAttackUpKinsetu:
		case SkillType.LeaderAttackUpJyuugeki:
		case SkillType.LeaderAttackUpSyahou:
			// The count covers every robot of the matching attack type in the list, including the
			// leader when it matches.
			int _attackerCount = 0;
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				if ( _skillType == SkillType.LeaderAttackUpKinsetu && _normalRobo.AttackType == BattleRobo.RoboAttackType.Kinsetu )
				{
					_attackerCount++;
				}
				else if (_skillType == SkillType.LeaderAttackUpJyuugeki && _normalRobo.AttackType == BattleRobo.RoboAttackType.Jyuugeki )
				{
					_attackerCount++;
				}
				else if (_skillType == SkillType.LeaderAttackUpSyahou && _normalRobo.AttackType == BattleRobo.RoboAttackType.Syahou )
				{
					_attackerCount++;
				}
			}
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				// Only robots flagged IsLeader receive the bonus; if none is flagged, the count is
				// computed but nothing is set.
				if (_normalRobo.IsLeader) {
					// Example: attack 100, three matching robots and param1 0.2 give an added
					// 100 * (0.3 + 0.2) = 50.
					_normalRobo.AddDamageOnLeaderSkill = _normalRobo.AttackValue * ((_attackerCount/10.0f)+_skillParam1);
				}
			}
			break;
			//拠点ＨＰアップ
		case SkillType.CampHpUp:
			// This case and CampHealUp change PlayerCamp whatever _isEnemy is.
			BattleManager.Instance.PlayerCamp.HP += (int)_skillParam1;
			break;
			//拠点回復量アップ
		case SkillType.CampHealUp:
			BattleManager.Instance.PlayerCamp.HealStock += (int)_skillParam1;
			break;
			//全被ダメージカット
		case SkillType.DecDamageAll:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				// Damage-cut parameters are percentages turned into fractions, so 25 gives 0.25.
				// The cut is set on every robot in the list, not only on those of one attack type.
				_normalRobo.DownDamageOnLeaderSkill = _skillParam1 / 100.0f;
			}
			break;
			//近接被ダメージカット
		case SkillType.DecDamageKinsetu:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				_normalRobo.DownDamageKinsetuOnLeaderSkill = _skillParam1 / 100.0f;
			}
			break;
			//銃撃被ダメージカット
		case SkillType.DecDamageJyuugeki:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				_normalRobo.DownDamageJyuugekiOnLeaderSkill = _skillParam1 / 100.0f;
			}
			break;
			//射砲被ダメージカット
		case SkillType.DecDamageSyahou:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				_normalRobo.DownDamageSyahouOnLeaderSkill = _skillParam1 / 100.0f;
			}
			break;
			//チェーンバースト上昇加算値
		case SkillType.AddChainBurstValue:
			// Written once to the RoboSkillManager as the raw parameter, not per robot.
			BattleManager.Instance.RoboSkillManager.ChainBurstAddValueOnLeaderSkill = _skillParam1;
			break;
			//スキルタイマー上昇
		case SkillType.AddSkillTimer:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				// param1 is a percentage passed on as a fraction, so 50 becomes 0.5.
				_normalRobo.AddSkillTimer(_skillParam1 / 100.0f);
			}
			break;
			//戦闘開始時パワー値加算
		case SkillType.StatusUpMissionStart:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				_normalRobo.AddStatusOnStartTime(_skillParam1, _skillParam2, _skillParam2, _skillParam3);
			}
			break;
			//ピンチ時ステータスアップ
		case SkillType.StatusUpPinch:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				// Pinch bonuses are added with +=, so they accumulate across calls; both
				// parameters are passed through unscaled.
				_normalRobo.AddDamageOnPinch += _skillParam1;
				_normalRobo.AddSpeedOnPinch += _skillParam2;
			}
			break;
			//拠点ＨＰダウン
		case SkillType.EnemyCampHpDown:
			// Example: a camp at 1000 HP with param1 10 gives a rate of 0.1 and loses
			// RoundToInt(100) = 100, ending at 900. Every camp in EnemyCampList is reduced,
			// whatever _isEnemy is.
			float _damageRate = _skillParam1 / 100.0f;

			foreach (BattleCamp _camp in BattleManager.Instance.EnemyCampList) {
				_camp.HP -= Mathf.RoundToInt (_camp.HP * _damageRate);
			}
			break;
			//リーダーHP再生
		case SkillType.RegeneLeaderHp:
			foreach (GameObject _robo in _roboList ) {
				BattleNormalRobo _normalRobo = _robo.GetComponent<BattleNormalRobo>();
				if (_normalRobo.IsLeader) {
					// param1 is stored unscaled; param2 is a percentage stored as a fraction, so 5
					// becomes 0.05.
					_normalRobo.RegeneHpTimeOnLeaderSkill = _skillParam1;
					_normalRobo.RegeneHpValueOnLeaderSkill = _skillParam2 / 100.0f;
				}
			}
			break;
			//全ボスステータスダウン
		case SkillType.AllBossStatusDown:
			// Only a player-side leader skill acts here; when _isEnemy is true the case does
			// nothing.
			if (_isEnemy) break;
			// A new list is built so that reinforcements are included without altering
			// BattleManager's own lists.
			List<GameObject> _enemyRoboList = new List<GameObject>();
			_enemyRoboList.AddRange(BattleManager.Instance.EnemyRoboList);
			_enemyRoboList.AddRange(BattleManager.Instance.ReinforceEnemyList);
			foreach (GameObject _robo in _enemyRoboList) {
				BattleRobo _enemyRobo = _robo.GetComponent<BattleRobo>();
				// Targets are bosses among BattleEnemyRobo plus every BattleRaidRobo; other
				// enemies are left alone. Robots here need a BattleRobo component rather than a
				// BattleNormalRobo.
				if ((_enemyRobo is BattleEnemyRobo && ((BattleEnemyRobo)_enemyRobo).IsBoss) || _enemyRobo is BattleRaidRobo ) {
					if (_enemyRobo is BattleRaidRobo || ( _enemyRobo is BattleEnemyRobo && (_enemyRobo as BattleEnemyRobo).IsRareRaid )  )
					{
						// The extra rate is read and parsed again for each qualifying robot.
						// Example: HP 10000, param2 20 and a rate of 0.5 remove RoundToInt(10000 *
						// 0.2 * 0.5) = 1000 HP.
						float rate = float.Parse(RaidCommonParam.Get(RaidCommonParam.ParamType.SnakeEyeHpDownRate));

						_enemyRobo.HP -= Mathf.RoundToInt(_enemyRobo.HP * (_skillParam2 / 100.0f) * rate);
					}
					else
					{
						// Other bosses lose param2 percent of their current HP, so 20 takes 2000
						// from 10000.
						_enemyRobo.HP -= Mathf.RoundToInt(_enemyRobo.HP * (_skillParam2 / 100.0f));
					}
					// Attack and speed penalties are negative offsets of param1 and param3
					// percent, so attack 200 with param1 10 gives -20. Both are assigned,
					// replacing any earlier value.
					_enemyRobo.AddDamageOnLeaderSkill = -_enemyRobo.AttackValue * (_skillParam1 / 100.0f);
					_enemyRobo.AddSpeedOnLeaderSkill = -_enemyRobo.MoveSpeed * (_skillParam3 / 100.0f);
				}
			}
			break;
		// None, and any int cast outside the declared members, land here.
		default:
			Debug.LogWarning("invalid skillId : " + _skillId.ToString());
			break;
		}
	}
}
