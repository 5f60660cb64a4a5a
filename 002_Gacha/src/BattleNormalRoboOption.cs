/*
 * Empty subclass of BattleRoboOption; keeps its component reference fields unchanged.
 */
using UnityEngine;

public class BattleNormalRoboOption : BattleRoboOption
{
}
