// Stand-in for the Unity engine: SystemInfo (describes a plain stand-in Android phone).
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static string deviceModel
		{
			get { return "StandIn Phone"; }
		}

		public static string deviceName
		{
			get { return "standin"; }
		}

		public static string operatingSystem
		{
			get { return "Android OS 4.4.2 / API-19"; }
		}

		public static string deviceUniqueIdentifier
		{
			get { return "00000000000000000000000000000000"; }
		}

		public static int systemMemorySize
		{
			get { return 2048; }
		}

		public static int graphicsMemorySize
		{
			get { return 512; }
		}

		public static int processorCount
		{
			get { return 4; }
		}

		public static string graphicsDeviceName
		{
			get { return "StandIn GPU"; }
		}

		public static bool supportsVibration
		{
			get { return false; }
		}
	}
}
