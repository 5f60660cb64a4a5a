/*
 * Describes a weapon model's type, anchor transforms and effects, and offers static lookups
 * between weapon ids, WeaponType values, robot animation types and attack categories. A static
 * constructor fills a fixed id-to-type dictionary: ids 1–4 for melee, 101–104 for guns and
 * 1001–1004 for launchers. GetWeaponTypeFromID and GetWeaponIDFromType read that dictionary in
 * each direction, falling back to blank or -1 and logging an error. GetWeaponPrefabPath scans the
 * robot weapon master table for a row matching both the main and the sub id.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 武器モデルクラス
/// </summary>
public class BattleWeaponModel : MonoBehaviour
{
	/// <summary>
	/// Enum values run in groups of four: 0–3, 4–7 and 8–11. Their order differs from the id order;
	/// for example, id 1 maps to Mace (3), while Knife (0) is id 2.
	/// </summary>
	public enum WeaponType
	{
		Knife		= 0,
		Blade		= 1,
		Sword		= 2,
		Mace		= 3,
		
		HandGun		= 4,
		MachineGun	= 5,
		Rifle		= 6,
		Gatling		= 7,
		
		Grenade		= 8,
		Cannon		= 9,
		Missile		= 10,
		Rocket		= 11,
		
		blank		= 12,
	}
	
	public int SubId;
	private static Dictionary<int, WeaponType> weaponIdTypeDict;
	/// <summary>
	/// Set to 12, the value of blank, which equals the count of real weapon types.
	/// </summary>
	public static int WeaponTypeMax;
	
	public WeaponType Type;
	
	
	public Animator Animator;
	public Transform ShotBodyTrans;
	public Transform ShotBodyTransSub;
	public Transform ShotFireTrans;
	public Transform TransOnHand;
	public Transform TransOnHandSub;
	public Transform TransOnChest;
	public Transform TransOnChestSub;
	
	public GameObject KnifeEffect;
	public GameObject KnifeEffect_2;
	public GameObject KnifeEffect_3;
	
	
	static BattleWeaponModel ()
	{
		weaponIdTypeDict = new Dictionary<int, WeaponType>();
		weaponIdTypeDict.Add(1, WeaponType.Mace);
		weaponIdTypeDict.Add(2, WeaponType.Knife);
		weaponIdTypeDict.Add(3, WeaponType.Sword);
		weaponIdTypeDict.Add(4, WeaponType.Blade);
		
		weaponIdTypeDict.Add(101, WeaponType.HandGun);
		weaponIdTypeDict.Add(102, WeaponType.Rifle);
		weaponIdTypeDict.Add(103, WeaponType.MachineGun);
		weaponIdTypeDict.Add(104, WeaponType.Gatling);
		
		weaponIdTypeDict.Add(1001, WeaponType.Grenade);
		weaponIdTypeDict.Add(1002, WeaponType.Rocket);
		weaponIdTypeDict.Add(1003, WeaponType.Cannon);
		weaponIdTypeDict.Add(1004, WeaponType.Missile);
		
		WeaponTypeMax = (int)WeaponType.blank;
	}
	
	
	public static string GetWeaponPrefabPath (int _mainId, int _subId)
	{
		string _path = string.Empty;
		M_robot_weapon[] list = ParameterM_robot_weapon.Get();
		// Scans every row without stopping, so the last matching row wins. int.Parse throws a
		// FormatException on a non-numeric id.
		foreach(M_robot_weapon data in list){
			if(int.Parse(data.main_id) == _mainId
				&& int.Parse(data.sub_id) == _subId){
				_path = data.model_path;
			}
		}
		// When nothing matches and subId is 0 or less, it retries once with subId 1. Since 1 is
		// positive, a second miss logs again and returns an empty string.
		if(_path == string.Empty)
		{
			Debug.LogError("invalid weapon mainId["+_mainId+"] subId["+_subId+"]");
			if(_subId <= 0){
				_path = GetWeaponPrefabPath(_mainId, 1);
			}
		}
		return _path;
	}
	
	
	/// <summary>
	/// Unknown ids, including 0 and negatives, return blank after logging.
	/// </summary>
	public static WeaponType GetWeaponTypeFromID (int _id)
	{
		if(weaponIdTypeDict.ContainsKey(_id)){
			return weaponIdTypeDict[_id];
		}else{
			Debug.LogError("invalid weapon id : "+_id);
			return WeaponType.blank;
		}
	}
	
	public static int GetWeaponIDFromType (WeaponType _type)
	{
		// This is a linear scan. Each type appears once in the dictionary, so the first match is
		// the only one. Blank has no id and returns -1.
		foreach(KeyValuePair<int, WeaponType> kvp in weaponIdTypeDict){
			if(kvp.Value == _type){
				return kvp.Key;
			}
		}
		Debug.LogError("invalid weapon type : "+_type);
		return -1;
	}
	
	
	/// <summary>
	/// ロボットのモーションタイプから使用武器を割り出す　扱いきれない武器（Gatling）の場合はデフォ武器で代用する
	/// </summary>
	/// <param name="_motionType">ロボットのモーションタイプ</param>
	/// <param name="_defWeaponType">デフォルト武器</param>
	/// <returns>使用武器</returns>
	public static WeaponType GetWeaponTypeFromMotionType (BattleRoboModel.RoboAnimationType _motionType, WeaponType _defWeaponType)
	{
		// Gatling comes from both the Gatling idle and run animations and from Shot3. Any
		// animation not listed returns _defWeaponType unchanged.
		switch(_motionType)
		{
		case BattleRoboModel.RoboAnimationType.Idle_Gatling:
		case BattleRoboModel.RoboAnimationType.Run_Gatling:
			return WeaponType.Gatling;
			
		case BattleRoboModel.RoboAnimationType.Knife0:
			return WeaponType.Knife;
		case BattleRoboModel.RoboAnimationType.Knife1:
			return WeaponType.Blade;
		case BattleRoboModel.RoboAnimationType.Knife2:
			return WeaponType.Sword;
		case BattleRoboModel.RoboAnimationType.Knife3:
			return WeaponType.Mace;
			
		case BattleRoboModel.RoboAnimationType.Shot0:
			return WeaponType.HandGun;
		case BattleRoboModel.RoboAnimationType.Shot1:
			return WeaponType.MachineGun;
		case BattleRoboModel.RoboAnimationType.Shot2:
			return WeaponType.Rifle;
		case BattleRoboModel.RoboAnimationType.Shot3:
			return WeaponType.Gatling;
			
		case BattleRoboModel.RoboAnimationType.Launcher0:
			return WeaponType.Grenade;
		case BattleRoboModel.RoboAnimationType.Launcher1:
			return WeaponType.Cannon;
		case BattleRoboModel.RoboAnimationType.Launcher2:
			return WeaponType.Missile;
		case BattleRoboModel.RoboAnimationType.Launcher3:
			return WeaponType.Rocket;
			
		default: return _defWeaponType;
		}
	}
	
	/// <summary>
	/// ロボットの攻撃カテゴリから選択できる武器を取得
	/// </summary>
	/// <param name="_atkType">ロボットの攻撃カテゴリ</param>
	/// <returns>使用可能な武器リスト</returns>
	public static WeaponType[] GetWeaponListFromAttackType (BattleRobo.RoboAttackType _atkType)
	{
		// New arrays are built on every call, in enum order within each group.
		WeaponType[] meleeList = new WeaponType[]{
			WeaponType.Knife,
			WeaponType.Blade,
			WeaponType.Sword,
			WeaponType.Mace
		};
		
		WeaponType[] shotList = new WeaponType[]{
			WeaponType.HandGun,
			WeaponType.MachineGun,
			WeaponType.Rifle,
			WeaponType.Gatling
		};
		
		WeaponType[] launcherList = new WeaponType[]{
			WeaponType.Grenade,
			WeaponType.Cannon,
			WeaponType.Missile,
			WeaponType.Rocket
		};
		
		// Kinsetu returns the first group, Jyuugeki the second and Syahou the third. Any other
		// attack type returns null, so callers must check for it.
		switch(_atkType){
		case BattleRobo.RoboAttackType.Kinsetu:
			return meleeList;
		case BattleRobo.RoboAttackType.Jyuugeki:
			return shotList;
		case BattleRobo.RoboAttackType.Syahou:
			return launcherList;
		default:
			break;
		}
		return null;
	}
}
