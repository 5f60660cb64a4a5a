/*
 * Collects every promote row matching both pilot id and rarity, in table order; an empty array
 * means no match. Get(idx) and Length re-read the table on each call.
 */
using System.Collections.Generic;

public class PilotRecipeTable : ParameterBaseInterface
{
	private static M_pilot_promote Get( int idx )
	{
		return( ParameterM_pilot_promote.Get()[idx] );
	}

	private static int Length()
	{
		return( ParameterM_pilot_promote.Get().Length );
	}

	public static M_pilot_promote[] Get(string pilot_id, string rarity)
	{
		List<M_pilot_promote> result = new List<M_pilot_promote>();

		for( int i = 0, count = Length(); i < count; ++i ) {
			M_pilot_promote tmp = Get( i );
			if( tmp.pilot_id == pilot_id && tmp.rarity == rarity ) {
				result.Add( tmp );
			}
		}

		return( result.ToArray() );
	}
}
