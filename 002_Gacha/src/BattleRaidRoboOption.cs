/*
 * Empty subclass of BattleRoboOption, adding no members.
 */
using UnityEngine;

public class BattleRaidRoboOption : BattleRoboOption {

}
