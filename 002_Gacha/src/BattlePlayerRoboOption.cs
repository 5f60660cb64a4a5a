/*
 * Adds a move trail and a face icon reference to the normal robo option.
 */
using UnityEngine;

public class BattlePlayerRoboOption : BattleNormalRoboOption
{
	public MoveTrail2 MoveTrail;
	public BattleFaceIcon FaceIcon;	// プレイヤーの首のところに表示する表情
}
