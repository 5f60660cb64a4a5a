// Stand-in for the Unity engine: Debug. Every message goes to EngineHost.LogSink / EngineHost.LogLines.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public sealed class Debug
	{
		/// <summary>
		/// Fixed at true here; in Unity it is false in non-development player builds.
		/// </summary>
		public static bool isDebugBuild
		{
			get { return true; }
		}

		public static bool developerConsoleVisible { get; set; }

		public static void Log(object message)
		{
			EngineHost.WriteLog(LogType.Log, ToText(message), null);
		}

		public static void Log(object message, Object context)
		{
			EngineHost.WriteLog(LogType.Log, ToText(message), context);
		}

		public static void LogFormat(string format, params object[] args)
		{
			EngineHost.WriteLog(LogType.Log, string.Format(format, args), null);
		}

		public static void LogWarning(object message)
		{
			EngineHost.WriteLog(LogType.Warning, ToText(message), null);
		}

		public static void LogWarning(object message, Object context)
		{
			EngineHost.WriteLog(LogType.Warning, ToText(message), context);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			EngineHost.WriteLog(LogType.Warning, string.Format(format, args), null);
		}

		public static void LogError(object message)
		{
			EngineHost.WriteLog(LogType.Error, ToText(message), null);
		}

		public static void LogError(object message, Object context)
		{
			EngineHost.WriteLog(LogType.Error, ToText(message), context);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			EngineHost.WriteLog(LogType.Error, string.Format(format, args), null);
		}

		public static void LogException(Exception exception)
		{
			EngineHost.WriteException(exception, null);
		}

		public static void LogException(Exception exception, Object context)
		{
			EngineHost.WriteException(exception, context);
		}

		/// <summary>
		/// Only writes a log line here, unlike Unity, which pauses the editor.
		/// </summary>
		public static void Break()
		{
			EngineHost.WriteLog(LogType.Log, "Debug.Break()", null);
		}

		public static void ClearDeveloperConsole()
		{
		}

		/// <summary>
		/// This and every other DrawLine and DrawRay overload draw nothing here; Unity shows the
		/// lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
		{
		}

		static string ToText(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}
}
