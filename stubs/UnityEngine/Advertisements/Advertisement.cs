// Stand-in for Unity Ads (UnityEngine.Advertisements): there is no ad network. Once initialized, every
// placement is ready; a shown ad "plays" for a short while (a timer checked at the start of each frame) and
// then reports Finished to its resultCallback.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public partial class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static partial class Advertisement
	{
		const float AdLength = 1f;

		static bool s_Initialized;
		// The ad on screen, if any, and when it ends.
		static ShowOptions s_Showing;
		static float s_EndTime;

		public static void Initialize(string gameId)
		{
			s_Initialized = true;
			Debug.Log("Unity Ads stand-in: initialized for game " + gameId);
		}

		public static bool IsReady(string placementId)
		{
			return s_Initialized && s_Showing == null;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("Unity Ads stand-in: showing " + placementId);
			s_Showing = showOptions ?? new ShowOptions();
			s_EndTime = Time.unscaledTime + AdLength;
		}

		[ModuleInitializer]
		internal static void Hook()
		{
			EngineLoop.onFrameStart += Tick;
		}

		static void Tick()
		{
			if (s_Showing == null || Time.unscaledTime < s_EndTime)
				return;
			ShowOptions finished = s_Showing;
			s_Showing = null;
			if (finished.resultCallback != null)
				finished.resultCallback(ShowResult.Finished);
		}
	}
}
