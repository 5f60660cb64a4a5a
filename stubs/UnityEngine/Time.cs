// Stand-in for the Unity engine: Time. The frame loop (EngineHost.Step) advances it by a fixed 1/60 s a frame;
// realtimeSinceStartup is that same fixed clock unscaled, so runs are repeatable.
namespace UnityEngine
{
	public sealed class Time
	{
		internal const float kFrameSeconds = 1f / 60f;

		internal static float s_Time;
		internal static float s_DeltaTime;
		internal static float s_UnscaledTime;
		internal static float s_UnscaledDeltaTime;
		internal static float s_TimeScale = 1f;
		internal static int s_FrameCount;
		internal static float s_LevelLoadTime;
		internal static double s_RealTime;

		internal static void ResetClock()
		{
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_UnscaledTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_TimeScale = 1f;
			s_FrameCount = 0;
			s_LevelLoadTime = 0f;
			s_RealTime = 0.0;
		}

		internal static void Advance()
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = kFrameSeconds;
			s_UnscaledTime += kFrameSeconds;
			s_RealTime += kFrameSeconds;
			s_DeltaTime = kFrameSeconds * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		public static float time
		{
			get { return s_Time; }
		}

		public static float deltaTime
		{
			get { return s_DeltaTime; }
		}

		public static float smoothDeltaTime
		{
			get { return s_DeltaTime; }
		}

		public static float unscaledTime
		{
			get { return s_UnscaledTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_UnscaledDeltaTime; }
		}

		public static float fixedTime
		{
			get { return s_Time; }
		}

		public static float fixedDeltaTime
		{
			get { return kFrameSeconds * s_TimeScale; }
			set { }
		}

		public static float maximumDeltaTime { get; set; } = 1f / 3f;

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}

		public static int renderedFrameCount
		{
			get { return s_FrameCount; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_RealTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return s_Time - s_LevelLoadTime; }
		}

		public static int captureFramerate { get; set; }
	}
}
