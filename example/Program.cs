using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. It builds the play level, then reads one line at a time from
/// standard input and runs it on the device at 60 frames a second (screen pixels, origin bottom
/// left): tap X Y, drag X1 Y1 X2 Y2, hold X Y SECONDS, key escape, wait SECONDS; # starts a comment.
/// The game's log is printed as it runs, and after each line the bear's position and how many
/// animals follow it.
/// </summary>
public static class Program
{
	public static void Main()
	{
		EngineHost.PrintLog = true;
		Level.Build();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
				Console.WriteLine("unknown line: " + line);
			Console.WriteLine("bear " + Bear.Instance.transform.position + ", followers " + Follower.allFollowers.Count);
		}
	}

	static bool Run(string[] words)
	{
		if (words.Length == 2 && words[0] == "key" && words[1] == "escape")
		{
			EngineHost.KeysDown.Add(KeyCode.Escape);
			EngineHost.Step();
			return true;
		}
		float[] n = new float[words.Length - 1];
		for (int i = 1; i < words.Length; i++)
			if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i - 1])) return false;
		switch (words[0] + " " + n.Length)
		{
			case "tap 2":
				Press(new Vector2(n[0], n[1]), 0);
				return true;
			case "hold 3":
				Press(new Vector2(n[0], n[1]), n[2]);
				return true;
			case "drag 4":
				Vector2 from = new Vector2(n[0], n[1]), to = new Vector2(n[2], n[3]);
				EngineHost.TouchDown(0, from);
				EngineHost.Step();
				for (int i = 1; i <= 30; i++)
				{
					EngineHost.TouchMove(0, Vector2.Lerp(from, to, i / 30f));
					EngineHost.Step();
				}
				EngineHost.TouchUp(0);
				EngineHost.Step();
				return true;
			case "wait 1":
				EngineHost.Run(n[0]);
				return true;
		}
		return false;
	}

	/// <summary>A finger down for a frame (a tap), or held for the seconds, then lifted.</summary>
	static void Press(Vector2 position, float seconds)
	{
		EngineHost.TouchDown(0, position);
		EngineHost.Step();
		if (seconds > 0) EngineHost.Run(seconds);
		EngineHost.TouchUp(0);
		EngineHost.Step();
	}
}
