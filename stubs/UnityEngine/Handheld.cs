// Stand-in for the Unity engine's Handheld and FullScreenMovieControlMode: no movie is shown, the call returns at once.
namespace UnityEngine
{
	public enum FullScreenMovieControlMode
	{
		Full = 0,
		Minimal = 1,
		CancelOnInput = 2,
		Hidden = 3
	}

	public enum FullScreenMovieScalingMode
	{
		None = 0,
		AspectFit = 1,
		AspectFill = 2,
		Fill = 3
	}

	public sealed class Handheld
	{
		public static bool use32BitDisplayBuffer { get; set; } = true;

		public static bool PlayFullScreenMovie(string path)
		{
			return true;
		}

		public static bool PlayFullScreenMovie(string path, Color bgColor)
		{
			return true;
		}

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			return true;
		}

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			return true;
		}

		/// <summary>
		/// Does nothing here; on a phone, Unity's Vibrate makes the device vibrate.
		/// </summary>
		public static void Vibrate()
		{
		}

		public static void StartActivityIndicator()
		{
		}

		public static void StopActivityIndicator()
		{
		}
	}
}
