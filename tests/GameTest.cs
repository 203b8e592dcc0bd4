using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the start's scene code on a fresh engine and PlayerPrefs file.
public abstract class GameTest : IDisposable
{
	protected readonly string m_prefs = Path.GetTempFileName();

	protected GameTest()
	{
		File.Delete(m_prefs);
		Engine.PlayerPrefsPath = m_prefs;
		Restart();
	}

	public void Dispose()
	{
		File.Delete(m_prefs);
	}

	// A new start of the program on the same PlayerPrefs file.
	protected static void Restart(bool android = false)
	{
		AnimSpriteManager.Cleanup();
		Engine.Reset();
		if (android)
		{
			Application.platform = RuntimePlatform.Android;
		}
		Program.BuildScene();
	}

	protected static void Do(params string[] commands)
	{
		foreach (string c in commands)
		{
			Program.Run(c);
		}
	}

	// Boots to the main menu.
	protected static void Boot()
	{
		Do("frames 300");
		Assert.Equal(UserInterface.eScreens.SCREEN_MAINMENU, CurrentScreen);
	}

	// A click, then the frames a button and a screen change take.
	protected static void Click(int x, int y)
	{
		Do("click " + x + " " + y, "frames 80");
	}

	protected static UserInterface.eScreens CurrentScreen
	{
		get { return UserInterface.GetGui().GetCurrentScreenId(); }
	}

	protected static Game.GameState State
	{
		get { return Game.GetGame().GetState(); }
	}

	protected static GameProgress Progress
	{
		get { return Game.GetGame().GetGameProgress(); }
	}

	protected static List<string> Shown()
	{
		return Engine.Drawn(go => go.GetComponent<GlFontString>() != null ? " text=\"" + go.GetComponent<GlFontString>().m_text + "\"" : "");
	}

	protected static bool IsShown(string part)
	{
		return Shown().Any(l => l.Contains(part));
	}
}
