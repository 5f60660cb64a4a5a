/// <summary>
/// The part of BattleRoboModel that holds its model type.
/// </summary>
public partial class BattleRoboModel
{
	/// <summary>
	/// 機体タイプ. The values are robot category ids (M_robot.category_id, tk_model_id,
	/// material_main_id and the RoboType of the stage files), turned into this type by int casts,
	/// so any category id is a valid value and the prefab of a model is looked up by it. They do not
	/// line up with BattleRaidBossModel.RoboModelType, which numbers the raid boss models apart.
	/// No value is named in code; blank (0) is "no category".
	/// </summary>
	public enum RoboModelType
	{
		blank = 0,
	}
}
