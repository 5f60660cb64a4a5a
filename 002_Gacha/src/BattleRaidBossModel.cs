/*
 * Drives the raid boss robot's Animator: playing, detecting and resetting its attack, idle, run
 * and turn motions. The animation enum's integer order sets the attack index arithmetic, so
 * AttackMotionNum and GetAttackMotionLength depend on it. Serialized lists hold the transforms,
 * hit effects and weak-point settings that other battle code reads.
 */
using UnityEngine;
using System.Collections.Generic;


//==========================================================================
//ボスロボモデル
//==========================================================================
public class BattleRaidBossModel : BattleRoboModelBase
{
	//==============================================================
	//ボスロボ種類
	//==============================================================
    public enum RoboModelType {
		MecaGeorge,
	};

	//==============================================================
	//ボスロボモーション
	//==============================================================
	public enum RoboAnimationType {
        /// <summary>
        /// Order matters: Idle through WeakIdle take 0 to 6, then each attack takes four
        /// consecutive values (start, Trans, End, Combo) beginning at Attack1 = 7.
        /// </summary>
        Idle = 0,
        Run,
        Down,
        Turn,
        Damage,
        Stan,
        WeakIdle,
        Attack1,
        Attack1Trans,
        Attack1End,
        Attack1Combo,
        Attack2,
        Attack2Trans,
        Attack2End,
        Attack2Combo,
        Attack3,
        Attack3Trans,
        Attack3End,
        Attack3Combo,
        Attack4,
        Attack4Trans,
        Attack4End,
        Attack4Combo,
        Attack5,
        Attack5Trans,
        Attack5End,
        Attack5Combo,
        /// <summary>
        /// Its value, 27, becomes RoboAnimationTypeMax and marks the end of the attack range.
        /// </summary>
        blank, //なし
	};



	//現在の種類
    public RoboModelType RoboType = RoboModelType.MecaGeorge;

	//攻撃関係
	public static int RoboAnimationTypeMax = (int)RoboAnimationType.blank;
	public static int AttackAnimIndex = (int)RoboAnimationType.Attack1;
	/// <summary>
	/// This is the step from one attack's start to the next; with the defaults, AttackMotionNum =
	/// (27 - 7) / 4 = 5.
	/// </summary>
	public int AttackMotionOff = 4;
	//攻撃モーションの数
	public int AttackMotionNum { get { return  (RoboAnimationTypeMax - AttackAnimIndex) / AttackMotionOff; } }

	//ユニーク部位攻撃に使う
	public List<Transform> UniqueShotFireTransList;
	public List<Transform> UniqueShotBodyTransListX;
	public List<Transform> UniqueShotBodyTransListY;
	public List<Transform> UniqueGrenadeFireTransList;
	public List<Transform> UniqueMissileShotFireTransList;
	public List<Transform> UniqueCanonShotFireTransList;
	public List<Transform> UniqueRocketShotFireTransList;

	//足の下にあるダスト用のトランスリストを設定しておく
	public List<Transform> DustTransLeftList;
	public List<Transform> DustTransRightList;

	//向くときの角度
	public float TurnAngle = -1f;
	public float TurnSpeed;
	public float TurnAnimSpeed;

	//傷のトランスリスト
	public List<Transform> ScarList = new List<Transform>();
	//破壊によって消すトランスリスト
	public List<Transform> BrokenTransList = new List<Transform>();

	//当たったときのエフェクト
	[System.Serializable]
	public class HitEffectInfo
	{
		public GameObject effect;
		public float shakeStr;
		public float shakeTime;
		public float scale = 1f;
		public Sound.SE se;
	}
	public List<HitEffectInfo> HitEffect = new List<HitEffectInfo>();
	public List<Transform> HitTrans = new List<Transform>();
	public List<GameObject> AttackEffect = new List<GameObject>();
	//爆発までの時間
	public float DeadBombTime;

	//弱点用
	public int WeakAngle;
	public bool WeakReverse;
	public bool WeakDouble;

	//現在のアニメーションのNormalizedTimeを取る
	public float GetCurrentAnimNormalizedTime() {
		// Reads layer 0 only; for a looping state the value keeps growing past 1.
		return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
	}

	//攻撃モーション再生
	//(1オリジンIndex)
	public void PlayAttackMotion(int _attackMotionNo) {
		if(Animator) {
			// Jumps straight to the state named "AttackN_Trigger" and raises AttackTrigger, which
			// ResetAnimatorAttackParam lowers again.
			Animator.Play("Attack" + _attackMotionNo.ToString()+"_Trigger");
			Animator.SetBool("AttackTrigger", true);
		}
	}

	//指定モーションの再生時間取得値をとってくる
	public float GetAttackMotionLength(int _attackMotionNo) {
		// Motion numbers start at 1, so motion 3 maps to 7 + 2 * 4 = 15 in AnimationList.
		int index = AttackAnimIndex + (_attackMotionNo - 1) * AttackMotionOff; ;
		return AnimationList[index].length;
	}

	//アタックモーションが再生中かチェックする(1オリジンIndex)
	public bool IsPlayAttackMotion(int _attackMotionNo) {
		if(Animator) {
			// Compares against the same state name PlayAttackMotion plays, on layer 0.
			return Animator.GetCurrentAnimatorStateInfo(0).IsName("Attack" + _attackMotionNo.ToString() + "_Trigger");
		}
		return false;
	}

	//待機モーションを再生
	public void PlayIdle() {
		if(Animator) {
			Animator.Play("Idle");
		}
	}
	//アニメーターパラメータリセット（すべて）
	public void ResetAnimatorAllParam() {
		if(Animator) {
			// Resets the move parameters, then the attack parameters; both methods also check
			// Animator themselves.
			ResetAnimatorMoveParam();
			ResetAnimatorAttackParam();
		}
	}

	//アニメーターパラメータリセット（移動コマンドのみ）
	public void ResetAnimatorMoveParam() {
		if(Animator) {
			Animator.SetFloat("Run", 0f);
			Animator.SetFloat("Turn", 0f);
		}
	}
	//アニメーターパラメータリセット（攻撃コマンドのみ）
	public void ResetAnimatorAttackParam() {
		if(Animator) {
			//攻撃コマンドリセット
			for(int i = 0; i < AttackMotionNum; i++) {
				Animator.SetFloat("Attack" + (i+1).ToString(), 0f);
			}
			//攻撃TriggerをOFFに
			Animator.SetBool("AttackTrigger", false);
		}
	}

	//アタックモーションの数を取ってくる　※仮で、走り以降はループアタックのためモーション数を２で割る
	public int GetAttackAnimNum() {
		// Divides by 2 instead of AttackMotionOff and uses AnimationList.Count, so the result
		// follows the list length: 27 entries give (27 - 7) / 2 = 10.
		return (AnimationList.Count - AttackAnimIndex) / 2;
	}



	// Use this for initialization
	void Start () {
	
	}

}
