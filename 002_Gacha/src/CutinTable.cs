/// <summary>
/// Finds the M_cut_in row whose cut_in_id equals the given number. It first tries array index
/// cutinId as a shortcut, then scans every row, and returns null if none matches.
/// </summary>
class CutinTable
{
//	=================================================================
// Data GET
	public static M_cut_in Get(int cutinId)
	{	
		M_cut_in[] cutinMaster = ParameterM_cut_in.Get();

		string cutinIdStr = cutinId.ToString();
		//  まずは  cut_in_id=={ namber }  で探す
		if( cutinId >= 0 && cutinId < cutinMaster.Length && cutinMaster[cutinId].cut_in_id == cutinIdStr ){
			return cutinMaster[cutinId];
		}
		//  無ければ全部見て  cut_in_id=={ namber }  を探す
		foreach( M_cut_in master in cutinMaster ){
			if( master.cut_in_id == cutinIdStr ){
				return master;
			}
		}
		return null;
	}
}
