// Stand-in for the Unity engine: Caching (the asset bundle cache; always ready and empty here).
namespace UnityEngine
{
	public sealed class Caching
	{
		public static bool ready
		{
			get { return true; }
		}

		public static bool enabled { get; set; } = true;

		public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;

		public static long spaceFree
		{
			get { return maximumAvailableDiskSpace; }
		}

		public static long spaceOccupied
		{
			get { return 0; }
		}

		public static int expirationDelay { get; set; } = 150 * 24 * 3600;

		public static bool CleanCache()
		{
			return true;
		}

		public static bool IsVersionCached(string url, int version)
		{
			return false;
		}
	}
}
