/// <summary>
/// Reads the dog tag master table; the id overload scans it in order and returns the first row
/// whose id matches, or null.
/// </summary>
public class DogtagTable
{
	/// <summary>
	/// マスタデータ取得
	/// </summary>
	public static M_dog_tag[] Get()
	{
		return ParameterM_dog_tag.Get();
	}
	/// <summary>
	/// マスタデータ取得
	/// </summary>
	public static M_dog_tag Get(string id)
	{
		M_dog_tag[] array = Get();

		for( int i=0; i < array.Length; ++i ) {
			if( array[i].id == id ) {
				return array[i];
			}
		}

		return null;
	}
}
