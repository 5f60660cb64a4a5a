/*
 * Holds the resource version number, 17000, separately from the build number.
 */
using UnityEngine;
//	リソースバージョン
public enum ResourceVersion
{
	Number = 17000,
}
