using System;
using UnityEngine;
using UnityEngine.Purchasing;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty engine, with the game's shared lists and the stand-ins' switches cleared.</summary>
public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		EngineHost.Reset();
		EngineHost.PrintLog = false;
		Animal.allAnimals.Clear();
		Follower.allFollowers.Clear();
		UnityPurchasing.PayNextPurchases = false;
		UnityPurchasing.HoldPurchases = false;
		UniAndroidPermission.Refused = false;
		STAnalyticsEvent.Sent.Clear();
	}

	public void Dispose() { EngineHost.Reset(); }

	protected static void Frames(int count) { for (int i = 0; i < count; i++) EngineHost.Step(); }

	/// <summary>The largest value read after each of the frames: how far a pop overshoots.</summary>
	protected static float Peak(Func<float> value, int frames)
	{
		float top = 0;
		for (int i = 0; i < frames; i++)
		{
			EngineHost.Step();
			top = Mathf.Max(top, value());
		}
		return top;
	}

	/// <summary>A finger down for a frame, then lifted.</summary>
	protected static void Tap(float x, float y, int finger = 0)
	{
		EngineHost.TouchDown(finger, new Vector2(x, y));
		EngineHost.Step();
		EngineHost.TouchUp(finger);
		EngineHost.Step();
	}

	/// <summary>A finger down at the start, moved to the end over the given frames, then lifted.</summary>
	protected static void Drag(Vector2 from, Vector2 to, int frames = 10, int finger = 0)
	{
		EngineHost.TouchDown(finger, from);
		EngineHost.Step();
		for (int i = 1; i <= frames; i++)
		{
			EngineHost.TouchMove(finger, Vector2.Lerp(from, to, i / (float)frames));
			EngineHost.Step();
		}
		EngineHost.TouchUp(finger);
		EngineHost.Step();
	}
}
