// Stand-in for the Unity engine: Application (the running player on this machine).
using System;
using System.IO;

namespace UnityEngine
{
	public partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		// Raised by Debug for every message, on the thread that logged it.
		public static event LogCallback logMessageReceived;

		// Set by Quit; EngineLoop.Run returns after the frame in which it was set.
		internal static bool quitRequested;

		// The player's bundle version (set in the project settings under Unity; the start may set it here).
		public static string version { get; set; } = "1.0";

		public static int targetFrameRate { get; set; } = -1;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		// The player's data folder: the folder the program runs from.
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); } }

		public static void Quit()
		{
			quitRequested = true;
		}

		// No browser here: the URL is logged.
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		internal static bool hasLogListeners { get { return logMessageReceived != null; } }

		// As in Unity, logMessageReceived hears the main thread only: the thread that runs the frames.
		internal static void CallLogCallback(string condition, string stackTrace, LogType type)
		{
			LogCallback callback = logMessageReceived;
			if (callback != null && (EngineLoop.s_mainThread == null || EngineLoop.s_mainThread == System.Threading.Thread.CurrentThread))
				callback(condition, stackTrace, type);
		}
	}
}
