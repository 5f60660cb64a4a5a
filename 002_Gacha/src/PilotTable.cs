/*
 * Looks up pilot master rows: rarity rows by pilot id and rarity, pilot rows by id, each by a
 * linear scan that logs and returns null on no match. It also formats rates as percentages and
 * resolves pilot names.
 */
using UnityEngine;



using LitJson;

public class PilotTable
{
	public static M_pilot_rarity[] Get()
	{
		return( ParameterM_pilot_rarity.Get() );
	}

	public static M_pilot_rarity Get(int pilot_id, int rarity)
	{
		// Ints become decimal strings, so pilot 7 at rarity 3 matches rows with "7" and "3".
		return Get(pilot_id.ToString(), rarity.ToString());
	}
	public static M_pilot_rarity Get(string pilot_id, string rarity)
	{
		M_pilot_rarity[] tables = Get();
		for( int i = 0, num = tables.Length; i < num; i++ ) {
			if( tables[i].pilot_id == pilot_id && tables[i].rarity == rarity ) {
				return tables[i];
			}
		}
		
		Debug.Log("PilotTable: GetString(pilot_id = "+pilot_id+") Not found" );
		return null;
	}

	public static M_pilot GetPilot(int pilot_id) {
		return GetPilot( pilot_id.ToString() );
	}

	public static M_pilot GetPilot(string pilot_id)
	{
		M_pilot[] array = ParameterM_pilot.Get();
		for( int i = 0, num = array.Length; i < num; i++ ) {
			if( array[i].id == pilot_id ) {
				return( array[i] );
			}
		}

		Debug.Log("PilotTable: GetPilot(pilot_id = "+pilot_id+") Not found" );
		return null;
	}
	
	/// <summary>
	/// Input is a fraction: 0.125 gives "12.50%". The double.Parse call uses the invariant culture.
	/// </summary>
	public static string GetParcentTxt(string val)
	{
		return( GetParcentTxt( double.Parse(val, System.Globalization.CultureInfo.InvariantCulture) ) );
	}
	public static string GetParcentTxt(double val)
	{
		// F2 formats with the current culture, so the decimal separator can differ from the
		// invariant parse above.
		return( (val * 100).ToString("F2") + "%" );
	}

	public static string GetPilotName(string pilot_id)
	{
		// The name comes from the pilot's first rarity row, whatever its rarity; no row gives
		// empty text.
		M_pilot_rarity[] tables = Get();
		for( int i = 0; i < tables.Length; ++i ) {
			if( tables[i].pilot_id == pilot_id ) {
				return StringTable.Instance.GetText(tables[i].name_text_id);
			}
		}

		return string.Empty;
	}
}
