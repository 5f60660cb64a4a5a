using UnityEngine;

public class DummyParameterBase : ScriptableObject
{
	//-----------------------------------------------------------------------------

	/// <summary>
	/// Gets or sets a value indicating whether this instance is local debug.
	/// </summary>
	/// <value><c>true</c> if this instance is local debug; otherwise, <c>false</c>.</value>
	public static bool IsLocalDebug{
		set{ s_isLocalDebug = value;}
		// Always false whatever the setter stored, so Get() is never sent to the bundled asset by
		// this flag.
		get{return false;}
	}
	static bool s_isLocalDebug = false;
	
	protected static string GetAssetsPath()
	{
		// Resources path prefix. Callers append the class name, e.g. "parameter/ParameterM_attr".
		return "parameter/";
	}
}
