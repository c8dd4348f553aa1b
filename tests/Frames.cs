using System;
using System.Threading;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Runs the game's frames for the tests. Frames are paced a little, so that the stand-ins' real sockets keep up with
/// game time (a request times out after 30 s of it).
/// </summary>
public static class Frames
{
	public static void RunUntil(Func<bool> done, int maxFrames = 3000, string what = "the condition", Action each = null)
	{
		for (int frame = 0; frame < maxFrames && !done(); frame++)
		{
			if (each != null)
			{
				each();
			}
			EngineLoop.RunFrame();
			Thread.Sleep(1);
		}
		Assert.IsTrue(done(), "waited " + maxFrames + " frames for " + what);
	}
}
