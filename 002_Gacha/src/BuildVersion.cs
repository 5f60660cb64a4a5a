/*
 * Holds the build number and internal build number, both currently 18751.
 */
using UnityEngine;
using Sound;

//	ビルドバージョン
public enum BuildVersion
{
	Number			=	18751,
	InternalNumber	=	18751,
}
