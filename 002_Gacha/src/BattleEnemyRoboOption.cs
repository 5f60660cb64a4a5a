/*
 * Empty subclass of the normal robo option, adding no members.
 */
using UnityEngine;

public class BattleEnemyRoboOption : BattleNormalRoboOption {

}
