/*
 * Holds inspector-set references: a character set object, minimap icon, NavMeshAgent and cockpit.
 */
using UnityEngine;

/// 各ロボットクラスに必要なコンポーネント類を外から貼り付けるためのクラス
public class BattleRoboOption : MonoBehaviour
{
    public GameObject CharaSet;
    public MiniMapIcon MapIcon;
    public NavMeshAgent NavMeshAgent;
    public BattleCockpit CockPit;
}
