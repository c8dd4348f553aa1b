// Stand-in for the Unity engine: Debug. Messages go to the console (warnings and errors to standard error)
// and to Application.logMessageReceived.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public partial class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

		public static void LogException(Exception exception)
		{
			string condition = exception.GetType().Name + ": " + exception.Message;
			Console.Error.WriteLine(condition + Environment.NewLine + exception.StackTrace);
			Application.CallLogCallback(condition, exception.StackTrace ?? "", LogType.Exception);
		}

		// Nothing is drawn.
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

		static void Write(LogType type, object message)
		{
			string condition = message == null ? "Null" : message.ToString();
			if (type == LogType.Log)
				Console.Out.WriteLine(condition);
			else
				Console.Error.WriteLine(condition);
			if (Application.hasLogListeners)
				Application.CallLogCallback(condition, new StackTrace(2, true).ToString(), type);
		}
	}
}
