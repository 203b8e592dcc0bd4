using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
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
		ResetStatics();
		if (android)
		{
			Application.platform = RuntimePlatform.Android;
		}
		Program.BuildScene();
	}

	// The game's value and string statics as a new program has them, taken once before the first start.
	static Dictionary<FieldInfo, object> s_statics;

	static void ResetStatics()
	{
		if (s_statics == null)
		{
			s_statics = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(Game).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
			{
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsLiteral && !f.IsInitOnly && (f.FieldType.IsValueType || f.FieldType == typeof(string)))
					{
						s_statics[f] = f.GetValue(null);
					}
				}
			}
		}
		foreach (KeyValuePair<FieldInfo, object> field in s_statics)
		{
			field.Key.SetValue(null, field.Value);
		}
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

	// Boots, starts a level as a map marker does, and runs until play begins.
	protected static void PlayLevel(string file, string id)
	{
		Boot();
		Game.GetGame().StartLevel(file, id, 0, false);
		RunUntil(() => State == Game.GameState.GAME_STATE_PLAY, 600);
	}

	// Runs frames until the condition holds; fails past maxFrames.
	protected static void RunUntil(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !done(); i++)
		{
			Engine.Frame();
		}
		Assert.True(done(), "not reached in " + maxFrames + " frames");
	}

	protected static GianaLevel Level
	{
		get { return Game.GetGame().GetCurrentLevel(); }
	}

	protected static Giana Heroine
	{
		get { return Level.m_giana; }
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
		return Program.Run("show").Split('\n').ToList();
	}

	protected static bool IsShown(string part)
	{
		return Shown().Any(l => l.Contains(part));
	}
}
