/*
 * Holds battle display settings (effects, lock-on marker mode and position, skill-button
 * visibility) on a singleton component.
 */
using UnityEngine;

public class BattleConfig : SingletonMonoBehaviour<BattleConfig>
{
    public bool DispEffect = true;
	
	public RockonDispType RockonDisp = RockonDispType.OnDouble;
	public RockonDispPos RockonPos = RockonDispPos.Center;
	
	public bool DispSkillButtonAll = true;

    public enum RockonDispType
    {
        Always,     // 常に表示
        OnActive,   // 攻撃可能な時のみ表示
        OnDouble,   // 切り替わったとき1ターンだけ追加表示
    }
    
    public enum RockonDispPos
    {
        Land,   // 足下
        Center, // 中心
    }

    protected override void Init()
    {
        // Keeps this object across scene loads, so settings changed once persist between battles.
        DontDestroyOnLoad(gameObject);
    }
}
