/*
 * Mounts weapon prefabs on a robot model, shows or hides the body parts tied to each weapon type,
 * and freezes the Animator on a chosen pose. AttachWeaponModel instantiates a prefab and moves its
 * hand or chest transforms onto the robot's anchor transforms. It stores the result in
 * WeaponModel, or in WeaponModelSub for the second copy that dual weapons get through one
 * recursive call. The pause methods check whether WeaponModel is set to decide whether weapon
 * clips apply, rebuild the override controller through InitAnimatorController, and then play a
 * state frozen at a given time. RoboAnimationType values are used as AnimationList indices, and a
 * value plus one is the number in a "Take NNN" clip name.
 */
using UnityEngine;
public partial class BattleRoboModel : BattleRoboModelBase
{
	/// <summary>
	/// Equals the value of blank, 20, which is the number of motion types listed before the blank
	/// entry.
	/// </summary>
	public static int RoboAnimationTypeMax = (int)RoboAnimationType.blank ;

	/// <summary>
	/// Main weapon, set by AttachWeaponModel when _isSub is false; the pause methods use only this
	/// weapon, and only to test Rocket. NonSerialized keeps it out of Unity serialization.
	/// </summary>
	[System.NonSerialized]
	private BattleWeaponModel _weaponModel = null;
	public BattleWeaponModel WeaponModel
	{
		get {
			return _weaponModel;
		}
		private set {
			_weaponModel = value;
		}
	}

	/// <summary>
	/// Second weapon, set only by AttachWeaponModel calls made with _isSub true.
	/// </summary>
	[System.NonSerialized]
	private BattleWeaponModel _weaponModelSub = null;
	public BattleWeaponModel WeaponModelSub
	{
		get {
			return _weaponModelSub;
		}
		private set {
			_weaponModelSub = value;
		}
	}
	
	public RoboModelType		RoboType;
	public Transform 			HandWeaponTrans;
	public Transform 			HandSubWeaponTrans;
	public Transform			CannonAttachTransR;
	public Transform			CannonAttachTransL;
	public Transform			GrenadeAttachTrans;
	public Transform			GrenadeSubAttachTrans;
	public Transform			MissileAttachTrans;
	public Transform			GatringAttachTrans;
	
	public Transform			ShieldTrans;
	public Transform			UniqueGunTrans;
	public Transform			UniqueShotFireTrans;
	public Transform			UniqueShotFireTransSub;
	/// <summary>
	/// SetWeaponType makes SyahouOnlyTrans active for Grenade, Cannon, Missile and Gatling, and
	/// NotSyahouOnlyTrans active for every other type.
	/// </summary>
	public Transform			SyahouOnlyTrans;
	public Transform			NotSyahouOnlyTrans;
	/// <summary>
	/// SetWeaponType shows each of these parts only when its weapon type is selected. If a part
	/// exists, IsAttachWeapon returns false for that type.
	/// </summary>
	public Transform			KnifeOnlyTrans;
	public Transform			BladeOnlyTrans;
	public Transform			SwordOnlyTrans;
	public Transform			MaceOnlyTrans;
	public Transform			HandGunOnlyTrans;
	public Transform			MachineGunOnlyTrans;
	public Transform			RifleOnlyTrans;
	public Transform			GatlingOnlyTrans;
	public Transform			GrenadeOnlyTrans;
	public Transform			CannonOnlyTrans;
	public Transform			MissileOnlyTrans;
	public Transform			RocketOnlyTrans;

	public GameObject			KnifeEffect;
	public GameObject			KnifeEffect_2;
	public GameObject			KnifeEffect_3;

	public Transform			DustTransLeft;
	public Transform			DustTransRight;
	
	/// <summary>
	/// IsDoubleWeapon reads the three Double flags, each paired with one attack type.
	/// </summary>
	public bool					IsRaidBoss = false;
	public bool					IsDoubleSword = false;
	public bool					IsDoubleGun = false;
	public bool					IsDoubleLauncher = false;
	
	/// <summary>
	/// Pairs Kinsetu with IsDoubleSword, Jyuugeki with IsDoubleGun and Syahou with
	/// IsDoubleLauncher. AttachWeaponModel uses the result to decide whether the sub hand also gets
	/// a weapon.
	/// </summary>
	public bool IsDoubleWeapon(BattleRobo.RoboAttackType _attackType)
	{
		if(IsDoubleSword && _attackType == BattleRobo.RoboAttackType.Kinsetu){
			return true;
		}
		if(IsDoubleGun && _attackType == BattleRobo.RoboAttackType.Jyuugeki){
			return true;
		}
		if(IsDoubleLauncher && _attackType == BattleRobo.RoboAttackType.Syahou){
			return true;
		}
		return false;
	}
	
	void Start()
	{
		// TouchCol must be assigned. The shared RoboColScale string is parsed as a float, so a
		// non-numeric value throws. Example: radius 0.5 with scale "1.2" gives 0.6.
		SphereCollider col = TouchCol.GetComponent<SphereCollider>();
		if (col) {
			col.radius = col.radius * float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.RoboColScale));
		}
	}
	
	/// <summary>
	/// Returns true when the anchor for the type exists and that type's OnlyTrans part does not.
	/// Rocket and the hand weapons, Gatling included, check HandWeaponTrans. Grenade, Cannon (right
	/// side) and Missile check their own anchors. Unknown types log an error and return false.
	/// </summary>
	public bool IsAttachWeapon(BattleWeaponModel.WeaponType _weaponType)
	{
		bool isAttach = false;
		switch (_weaponType) 
		{
		case BattleWeaponModel.WeaponType.Knife:
			if (HandWeaponTrans && !KnifeOnlyTrans) {
				isAttach = true;
			}	break;
		case BattleWeaponModel.WeaponType.Blade:
			if (HandWeaponTrans && !BladeOnlyTrans) {
				isAttach = true;
			}	break;
		case BattleWeaponModel.WeaponType.Sword:
			if (HandWeaponTrans && !SwordOnlyTrans) {
				isAttach = true;
			}	break;
		case BattleWeaponModel.WeaponType.Mace:
			if (HandWeaponTrans && !MaceOnlyTrans) {
				isAttach = true;
			}	break;
		case BattleWeaponModel.WeaponType.HandGun:
			if (HandWeaponTrans && !HandGunOnlyTrans) {
				isAttach = true;
			}	break;
		case BattleWeaponModel.WeaponType.Rifle:
			if (HandWeaponTrans && !RifleOnlyTrans) {
				isAttach = true;
			}	break;
		case BattleWeaponModel.WeaponType.MachineGun:
			if (HandWeaponTrans && !MachineGunOnlyTrans) {
				isAttach = true;
			}	break;
		case BattleWeaponModel.WeaponType.Gatling:
			if (HandWeaponTrans && !GatlingOnlyTrans) {
				isAttach = true;
			}	break;
		case BattleWeaponModel.WeaponType.Grenade:
			if (GrenadeAttachTrans && !GrenadeOnlyTrans) {
				isAttach = true;
			}	break;
		case BattleWeaponModel.WeaponType.Cannon:
			if (CannonAttachTransR && !CannonOnlyTrans) {
				isAttach = true;
			}	break;
		case BattleWeaponModel.WeaponType.Missile:
			if (MissileAttachTrans && !MissileOnlyTrans) {
				isAttach = true;
			}	break;
		case BattleWeaponModel.WeaponType.Rocket:
			if (HandWeaponTrans && !RocketOnlyTrans) {
				isAttach = true;
			}	break;
		default: 
			Debug.LogError("invalid type : "+_weaponType);
			break;
		}
		return isAttach;
	}
	
	public BattleWeaponModel AttachWeaponModel(GameObject _weaponPrefab, bool _isSub = false)
	{
		// The prefab's local pose is saved before reparenting, because setting transform.parent
		// keeps the world pose; reapplying the saved values makes the authored pose relative to
		// the robot.
		GameObject weaponObj = Instantiate(_weaponPrefab);
		BattleWeaponModel weaponModel = weaponObj.GetComponent<BattleWeaponModel>();
		Vector3		weaponPos = weaponObj.transform.localPosition;
		Quaternion 	weaponRot = weaponObj.transform.localRotation;
		Vector3		weaponScale = weaponObj.transform.localScale;
		
		Vector3		localPos1 = new Vector3();
		Quaternion	localRot1 = new Quaternion();
		Vector3		localScale1 = new Vector3();
		
		weaponObj.transform.parent = this.gameObject.transform;
		weaponObj.transform.localPosition = weaponPos;
		weaponObj.transform.localRotation = weaponRot;
		weaponObj.transform.localScale = weaponScale;
		
		// The hand part's authored pose is read before it is moved to a hand anchor and written
		// back afterwards, so it becomes an offset from that anchor. The sub part's pose goes into
		// localPos1 and the related locals.
		if (weaponModel.TransOnHand) {
			weaponPos = weaponModel.TransOnHand.localPosition;
			weaponRot = weaponModel.TransOnHand.localRotation;
			weaponScale = weaponModel.TransOnHand.localScale;
			if (weaponModel.TransOnHandSub) {
				localPos1 = weaponModel.TransOnHandSub.localPosition;
				localRot1 = weaponModel.TransOnHandSub.localRotation;
				localScale1 = weaponModel.TransOnHandSub.localScale;
			}
			
			// In the sub call the prefab's main hand part is placed on the sub hand anchor.
			if (_isSub) {
				weaponModel.TransOnHand.parent = HandSubWeaponTrans;
			}
			else {
				weaponModel.TransOnHand.parent = HandWeaponTrans;
				// For a double weapon with a sub hand anchor, the prefab's own sub part moves to
				// the sub hand. If the prefab has no sub part, a second copy is attached with
				// _isSub true, which fills WeaponModelSub. That call never recurses again, because
				// the hand branch recurses only when _isSub is false.
				if(IsDoubleWeapon(StageCreater.GetAttackTypeFromWeaponType(weaponModel.Type)) && HandSubWeaponTrans){
					if (weaponModel.TransOnHandSub) {
						weaponModel.TransOnHandSub.parent = HandSubWeaponTrans;
					}else{
						AttachWeaponModel(_weaponPrefab, true);
					}
				}else {
					// A single weapon hides the sub shot body and the sub hand part.
					if (weaponModel.ShotBodyTransSub) {
						weaponModel.ShotBodyTransSub.gameObject.SetActive(false);
					}
					if (weaponModel.TransOnHandSub) {
						weaponModel.TransOnHandSub.gameObject.SetActive(false);
					}
				}
			}
			weaponModel.TransOnHand.localPosition = weaponPos;
			weaponModel.TransOnHand.localRotation = weaponRot;
			weaponModel.TransOnHand.localScale = weaponScale;
			
			if (weaponModel.TransOnHandSub) {
				weaponModel.TransOnHandSub.localPosition = localPos1;
				weaponModel.TransOnHandSub.localRotation = localRot1;
				weaponModel.TransOnHandSub.localScale = localScale1;
			}
		}
		
		if (weaponModel.TransOnChest) {
			weaponPos = weaponModel.TransOnChest.localPosition;
			weaponRot = weaponModel.TransOnChest.localRotation;
			weaponScale = weaponModel.TransOnChest.localScale;
			if (weaponModel.TransOnChestSub) {
				localPos1 = weaponModel.TransOnChestSub.localPosition;
				localRot1 = weaponModel.TransOnChestSub.localRotation;
				localScale1 = weaponModel.TransOnChestSub.localScale;
			}
			
			// Cannon puts the main chest part on the right anchor and the sub part on the left. On
			// the main call, Grenade attaches a second copy when GrenadeSubAttachTrans exists. Any
			// other type logs an error, and its chest part stays under the weapon object.
			switch (weaponModel.Type) 
			{
			case BattleWeaponModel.WeaponType.Cannon: 
				weaponModel.TransOnChest.parent = CannonAttachTransR; 
				weaponModel.TransOnChestSub.parent = CannonAttachTransL; 
				break;
			case BattleWeaponModel.WeaponType.Grenade:
				if(_isSub){
					weaponModel.TransOnChest.parent = GrenadeSubAttachTrans;
				}else{
					weaponModel.TransOnChest.parent = GrenadeAttachTrans;
					if(GrenadeSubAttachTrans){
						AttachWeaponModel(_weaponPrefab, true);
					}
				}
				break; 
			case BattleWeaponModel.WeaponType.Missile: 
				weaponModel.TransOnChest.parent = MissileAttachTrans; 
				break;
			case BattleWeaponModel.WeaponType.Gatling: 
				weaponModel.TransOnChest.parent = GatringAttachTrans; 
				break;
			default: 
				Debug.LogError("invalid type : "+weaponModel.Type);
				break;
			}
			
			// Restores the pose read before reparenting, as the hand branch does.
			weaponModel.TransOnChest.localPosition = weaponPos;
			weaponModel.TransOnChest.localRotation = weaponRot;
			weaponModel.TransOnChest.localScale = weaponScale;
			
			if (weaponModel.TransOnChestSub) {
				weaponModel.TransOnChestSub.localPosition = localPos1;
				weaponModel.TransOnChestSub.localRotation = localRot1;
				weaponModel.TransOnChestSub.localScale = localScale1;
			}
		}
		
		// In a dual-weapon call, the recursive sub call sets WeaponModelSub before the outer call
		// sets WeaponModel.
		if (_isSub) {
			WeaponModelSub = weaponModel;
		}
		else {
			WeaponModel = weaponModel;
		}
		
		return weaponModel;
	}
	
	public void SetWeaponType(BattleWeaponModel.WeaponType _weaponType)
	{
		// These four types count as launcher-style weapons for the Syahou parts.
		if (_weaponType == BattleWeaponModel.WeaponType.Grenade ||
			_weaponType == BattleWeaponModel.WeaponType.Cannon ||
			_weaponType == BattleWeaponModel.WeaponType.Missile ||
			_weaponType == BattleWeaponModel.WeaponType.Gatling) 
		{
			if (SyahouOnlyTrans) {
				SyahouOnlyTrans.gameObject.SetActive(true);
			}
			if (NotSyahouOnlyTrans) {
				NotSyahouOnlyTrans.gameObject.SetActive(false);
			}
		}
		else {
			if (SyahouOnlyTrans) {
				SyahouOnlyTrans.gameObject.SetActive(false);
			}
			if (NotSyahouOnlyTrans) {
				NotSyahouOnlyTrans.gameObject.SetActive(true);
			}
		}
		
		// Each part that is assigned is active only when the type matches, and unassigned parts
		// are skipped. For example, Rifle shows RifleOnlyTrans and hides every other OnlyTrans
		// part.
		if (KnifeOnlyTrans) {
			KnifeOnlyTrans.gameObject.SetActive(_weaponType == BattleWeaponModel.WeaponType.Knife);
		}
		if (BladeOnlyTrans) {
			BladeOnlyTrans.gameObject.SetActive(_weaponType == BattleWeaponModel.WeaponType.Blade);
		}
		if (SwordOnlyTrans) {
			SwordOnlyTrans.gameObject.SetActive(_weaponType == BattleWeaponModel.WeaponType.Sword);
		}
		if (MaceOnlyTrans) {
			MaceOnlyTrans.gameObject.SetActive(_weaponType == BattleWeaponModel.WeaponType.Mace);
		}
		if (HandGunOnlyTrans) {
			HandGunOnlyTrans.gameObject.SetActive(_weaponType == BattleWeaponModel.WeaponType.HandGun);
		}
		if (MachineGunOnlyTrans) {
			MachineGunOnlyTrans.gameObject.SetActive(_weaponType == BattleWeaponModel.WeaponType.MachineGun);
		}
		if (RifleOnlyTrans) {
			RifleOnlyTrans.gameObject.SetActive(_weaponType == BattleWeaponModel.WeaponType.Rifle);
		}
		if (GatlingOnlyTrans) {
			GatlingOnlyTrans.gameObject.SetActive(_weaponType == BattleWeaponModel.WeaponType.Gatling);
		}
		if (GrenadeOnlyTrans) {
			GrenadeOnlyTrans.gameObject.SetActive(_weaponType == BattleWeaponModel.WeaponType.Grenade);
		}
		if (CannonOnlyTrans) {
			CannonOnlyTrans.gameObject.SetActive(_weaponType == BattleWeaponModel.WeaponType.Cannon);
		}
		if (MissileOnlyTrans) {
			MissileOnlyTrans.gameObject.SetActive(_weaponType == BattleWeaponModel.WeaponType.Missile);
		}
		if (RocketOnlyTrans) {
			RocketOnlyTrans.gameObject.SetActive(_weaponType == BattleWeaponModel.WeaponType.Rocket);
		}
	}
	
	public void SetShield(bool _set)
	{
		if (ShieldTrans) {
			ShieldTrans.gameObject.SetActive(_set);
		}
	}
	
	/// <summary>
	/// The id is cast without a range check; an unlisted value reaches the default case in the
	/// overload below and logs an error.
	/// </summary>
	public void SetPause(int _motionId, BattleWeaponModel.WeaponType _weaponType, int _frame = 0)
	{
		SetPause((RoboAnimationType)_motionId, _weaponType, _frame);
	}
	
	public void SetPause(RoboAnimationType _motionType, BattleWeaponModel.WeaponType _weaponType, int _frame = 0)
	{
		// Down, Idle_Weak, Damage, Final and blank have no pause handler and log an error.
		switch (_motionType) {
		case RoboAnimationType.Idle:
		case RoboAnimationType.Idle_Gatling:
			SetIdlePause(_weaponType, _frame);
			break;
		case RoboAnimationType.Run:
		case RoboAnimationType.Run_Gatling:
			SetRunPause(_weaponType, _frame);
			break;
		case RoboAnimationType.Knife0:
		case RoboAnimationType.Knife1:
		case RoboAnimationType.Knife2:
		case RoboAnimationType.Knife3:
		case RoboAnimationType.Shot0:
		case RoboAnimationType.Shot1:
		case RoboAnimationType.Shot2:
		case RoboAnimationType.Shot3:
		case RoboAnimationType.Launcher0:
		case RoboAnimationType.Launcher1:
		case RoboAnimationType.Launcher2:
		case RoboAnimationType.Launcher3:
			SetAttackPause(_weaponType, _frame);
			break;
		default: Debug.LogError("invalid motionType : " + _motionType);
			break;
		}
	}
	
	public void SetIdlePause(BattleWeaponModel.WeaponType _weaponType, int _frame = 0)
	{
		// Weapon clip overrides apply only once a main weapon has been attached.
		InitAnimatorController(_weaponType, (WeaponModel != null) ? true : false);
		
		// _frame is divided by 60 and clamped to the range 0..1, then passed to Play as the
		// normalized time. For example, 30 gives 0.5 and 90 gives 1.
		float frame = _frame / 60.0f;
		frame = Mathf.Max(frame, 0);
		frame = Mathf.Min(frame, 1);
		
		Animator.SetFloat("Run", 0);
		Animator.SetFloat("Attack", 0);
		Animator.Play("Idle", 0, frame);
		// Speed 0 holds the state at that time, which makes the pose a still.
		Animator.speed = 0;
		
		// A Rocket's shot body is turned -20 degrees about Y for idle and run; SetAttackPause sets
		// it back to 0.
		if(WeaponModel && WeaponModel.Type == BattleWeaponModel.WeaponType.Rocket && WeaponModel.ShotBodyTrans){
			WeaponModel.ShotBodyTrans.localRotation = Quaternion.AngleAxis(-20, Vector3.up);
		}
	}
	
	public void SetRunPause(BattleWeaponModel.WeaponType _weaponType, int _frame = 0)
	{
		InitAnimatorController(_weaponType, (WeaponModel != null) ? true : false);
		
		float frame = _frame / 60.0f;
		frame = Mathf.Max(frame, 0);
		frame = Mathf.Min(frame, 1);
		
		Animator.SetFloat("Run", 1);
		Animator.SetFloat("Attack", 0);
		Animator.Play("Run", 0, frame);
		Animator.speed = 0;
		
		if(WeaponModel && WeaponModel.Type == BattleWeaponModel.WeaponType.Rocket && WeaponModel.ShotBodyTrans){
			WeaponModel.ShotBodyTrans.localRotation = Quaternion.AngleAxis(-20, Vector3.up);
		}
	}
	
	public void SetAttackPause(BattleWeaponModel.WeaponType _weaponType, int _frame = 0)
	{
		InitAnimatorController(_weaponType, (WeaponModel != null) ? true : false);
		
		float frame = _frame / 60.0f;
		frame = Mathf.Max(frame, 0);
		frame = Mathf.Min(frame, 1);
		
		// The attack type from the weapon type is sent to the Animator as AttackType and also
		// chooses which state to play.
		BattleRobo.RoboAttackType attackType = StageCreater.GetAttackTypeFromWeaponType(_weaponType);
		Animator.SetInteger("AttackType", (int)attackType);
		Animator.SetFloat("Run", 0);
		Animator.SetFloat("Attack", 1);
		
		switch (attackType) {
		case BattleRobo.RoboAttackType.Kinsetu:		Animator.Play("Knife", 0, frame); 	break;
		case BattleRobo.RoboAttackType.Jyuugeki:	Animator.Play("Shot", 0, frame);	break;
		case BattleRobo.RoboAttackType.Syahou:		Animator.Play("Launcher", 0, frame);break;
		default: Debug.LogError("invalid type : " + attackType);
			break;
		}
		
		Animator.speed = 0;
		
		if(WeaponModel && WeaponModel.Type == BattleWeaponModel.WeaponType.Rocket && WeaponModel.ShotBodyTrans){
			WeaponModel.ShotBodyTrans.localRotation = Quaternion.AngleAxis(0, Vector3.up);
		}
	}
	
	public void InitAnimatorController(BattleWeaponModel.WeaponType _weaponType, bool _useWeapon)
	{
		// Each call copies the current controller. The as-cast gives null when that controller is
		// not an AnimatorOverrideController, and the loop is then skipped.
		AnimatorOverrideController oAc = Instantiate(Animator.runtimeAnimatorController) as AnimatorOverrideController;
		if (oAc) {
			for (int i = 0; i < oAc.clips.Length; i++) {
				string take = oAc.clips[i].originalClip.name;
				// Setting an override to null restores the original clip, so earlier weapon
				// choices are cleared before the new ones are applied.
				oAc[take] = null;
				// The clip name gives the motion: "Take 004" becomes 4, which gives index 3,
				// Knife0. int.Parse throws if the rest of a name is not a number.
				string motionId = take.Replace("Take ", string.Empty);
				int index = int.Parse(motionId) - 1;
				
				switch ((RoboAnimationType)index) {
				case RoboAnimationType.Idle: 
					if (_weaponType == BattleWeaponModel.WeaponType.Gatling && _useWeapon) {
						oAc[take] = AnimationList[(int)RoboAnimationType.Idle_Gatling];
					}
					break;
				case RoboAnimationType.Run: 
					if (_weaponType == BattleWeaponModel.WeaponType.Gatling && _useWeapon) {
						AnimationClip clip = AnimationList[(int)RoboAnimationType.Run_Gatling];
						oAc[take] = clip;
						// RunAnim is updated only for an equipped Gatling; otherwise it keeps its
						// earlier value.
						RunAnim = clip;
					}
					break;
				case RoboAnimationType.Knife0: 
					if (_weaponType == BattleWeaponModel.WeaponType.Blade) {
						// The Knife0 slot takes the Knife1 to Knife3 clips (indices 4 to 6) for
						// Blade, Sword and Mace; Knife keeps the original clip. The Shot0 and
						// Launcher0 slots follow the same pattern.
						oAc[take] = AnimationList[index+1];
					}
					else if (_weaponType == BattleWeaponModel.WeaponType.Sword) {
						oAc[take] = AnimationList[index+2];
					}
					else if (_weaponType == BattleWeaponModel.WeaponType.Mace) {
						oAc[take] = AnimationList[index+3];
					}
					break;
				case RoboAnimationType.Shot0:  
					if (_weaponType == BattleWeaponModel.WeaponType.MachineGun) {
						oAc[take] = AnimationList[index+1];
					}
					else if (_weaponType == BattleWeaponModel.WeaponType.Rifle) {
						oAc[take] = AnimationList[index+2];
					}
					else if (_weaponType == BattleWeaponModel.WeaponType.Gatling) {
						oAc[take] = AnimationList[index+3];
					}
					break;
				case RoboAnimationType.Launcher0: 
					if (_weaponType == BattleWeaponModel.WeaponType.Cannon) {
						oAc[take] = AnimationList[index+1];
					}
					else if (_weaponType == BattleWeaponModel.WeaponType.Missile) {
						oAc[take] = AnimationList[index+2];
					}
					else if (_weaponType == BattleWeaponModel.WeaponType.Rocket) {
						oAc[take] = AnimationList[index+3];
					}
					break;
				}
			}
		}
		// Replaces the Animator's controller with the new copy, so every pause call builds a new
		// controller.
		Animator.runtimeAnimatorController = oAc;
	}
	
	/// <summary>
	/// Needs the current controller to be an override controller, such as one built by
	/// InitAnimatorController. Example: _org Run (1) addresses "Take 002", which is then given
	/// AnimationList[(int)_to].
	/// </summary>
	public void ChangeOverrideAnim(RoboAnimationType _org, RoboAnimationType _to)
	{
		AnimatorOverrideController oAc = Animator.runtimeAnimatorController as AnimatorOverrideController;
		
		int orgId = (int)_org+1;
		
		string orgTake = "Take " + orgId.ToString("D3");
		
		oAc[orgTake] = AnimationList[(int)_to];
	}
	
	/// <summary>
	/// A value is both an AnimationList index and, plus one, the number in a "Take NNN" clip name.
	/// </summary>
	public enum RoboAnimationType
	{
		Idle 	= 0,
		Run		= 1,
		Down	= 2,
		Knife0	= 3,
		Knife1	= 4,
		Knife2	= 5,
		Knife3	= 6,
		Shot0	= 7,
		Shot1	= 8,
		Shot2	= 9,
		Shot3	= 10,
		Launcher0 = 11,
		Launcher1 = 12,
		Launcher2 = 13,
		Launcher3 = 14,
		Idle_Gatling = 15,
		Run_Gatling = 16,
		Idle_Weak = 17,
		Damage = 18,
		Final = 19,
		blank = 20,
	}
}
