// The start: makes the scene objects that the Unity scene held, then runs the engine loop on typed commands.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	// Global with GfxManager, the sprite manager, then Game: its Start runs last of the three.
	public static void BuildScene()
	{
		new GameObject("Global").AddComponent<GfxManager>();
		new GameObject("AnimSpriteManager").AddComponent<AnimSpriteManager>();
		new GameObject("Game").AddComponent<Game>();
	}

	public static int Main(string[] args)
	{
		TextReader input = Console.In;
		foreach (string arg in args)
		{
			if (arg == "--android")
			{
				Application.platform = RuntimePlatform.Android;
			}
			else
			{
				input = new StreamReader(arg);
			}
		}
		BuildScene();
		string line;
		while ((line = input.ReadLine()) != null)
		{
			Console.Write(Run(line));
		}
		Quit();
		return 0;
	}

	// The end of the input closes the program normally, as the player's quit did: the profile is saved.
	public static void Quit()
	{
		Game.GetGame().OnApplicationEnd();
	}

	// One typed command; returns what it prints. Positions are in the 1024x768 layout, origin top left.
	public static string Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
		{
			return "";
		}
		float x = words.Length > 2 ? float.Parse(words[1], CultureInfo.InvariantCulture) * Screen.width / 1024f : 0;
		float y = words.Length > 2 ? (768 - float.Parse(words[2], CultureInfo.InvariantCulture)) * Screen.height / 768f : 0;
		switch (words[0])
		{
			case "frames":
				Engine.Frames(int.Parse(words[1]));
				return "";
			case "down":
				Engine.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				return "";
			case "up":
				Engine.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				return "";
			case "click":
				Engine.MouseDown(x, y);
				Engine.Frame();
				Engine.MouseUp(x, y);
				Engine.Frame();
				return "";
			case "press":
				Engine.MouseDown(x, y);
				Engine.Frame();
				return "";
			case "move":
				Engine.MouseMove(x, y);
				Engine.Frame();
				return "";
			case "release":
				Engine.MouseUp(x, y);
				Engine.Frame();
				return "";
			case "show":
				return string.Join("\n", Engine.Drawn(Text)) + "\n";
		}
		return "unknown command: " + line + "\n";
	}

	// The text a font string shows, for the listing.
	static string Text(GameObject go)
	{
		GlFontString fontString = go.GetComponent<GlFontString>();
		return fontString != null ? " text=\"" + fontString.m_text + "\"" : "";
	}
}
