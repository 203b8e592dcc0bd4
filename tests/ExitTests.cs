/*
 * Tests of death, game over, pausing and exits, driven by held keys, clicks at screen points and
 * frame loops that wait for a game state. Profile writes a saved profile and restarts the program
 * so the game reads it. A test that uses Profile must call it before PlayLevel or Boot, because
 * Restart rebuilds the engine and scene. Level changes are awaited as a loading state followed by
 * a play state, and menus are clicked only after the fade has ended.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Death and checkpoints, game over, the pause menu, the other exits, retro levels and achievements,
// mostly in level 1-7 "exits01".
public class ExitTests : GameTest
{
	/// <summary>
	/// Reads Level anew on each call, so it follows her into a sublevel or a retro level after a
	/// level change.
	/// </summary>
	static float X
	{
		get { return Heroine.GetPosition().x; }
	}

	// A saved profile with 1-7 unlocked.
	static void Profile(params string[] keys)
	{
		PlayerPrefs.SetInt("Init", 1);
		PlayerPrefs.SetString("LanguageCode", "de");
		PlayerPrefs.SetInt("NumLives", 5);
		PlayerPrefs.SetString("LevelProgress", "1-1,2,1-2,2,1-7,1,");
		PlayerPrefs.SetInt("WorldX", 1);
		PlayerPrefs.SetInt("WorldY", 3);
		// Arguments come in name and value pairs, so an odd count throws. A value made only of
		// digits is stored as an int, anything else as a string: ("NumLives", "0") sets an int,
		// while ("RetroLevels", "classicmode01") sets a string.
		for (int i = 0; i < keys.Length; i += 2)
		{
			if (keys[i + 1].All(char.IsDigit))
			{
				PlayerPrefs.SetInt(keys[i], int.Parse(keys[i + 1]));
			}
			else
			{
				PlayerPrefs.SetString(keys[i], keys[i + 1]);
			}
		}
		// The prefs are written to the same file that the restarted program reads at start-up.
		Restart();
	}

	// Runs right until x passes the given value, then jumps.
	static void JumpAt(float x)
	{
		// Does not press RightArrow itself, so the caller must already be holding it; Space is
		// held for 30 frames.
		RunUntil(() => X > x, 400);
		Do("down Space", "frames 30", "up Space");
	}

	// From the start of 1-7: over the pit, through the local exit, to entry 2 behind the wall.
	static void ToEntry2()
	{
		PlayLevel("exits01", "1-7");
		Do("down RightArrow");
		JumpAt(560);
		// RightArrow is still held when this returns, so the next JumpAt keeps her running.
		RunUntil(() => X >= 1344, 300);
	}

	// Waits for the level that an exit or a tap started.
	static void NextLevel()
	{
		// The loading state is awaited first, so a play state left over from before the exit
		// cannot satisfy the second wait.
		RunUntil(() => State == Game.GameState.GAME_STATE_LOADING_LEVEL, 400);
		RunUntil(() => State == Game.GameState.GAME_STATE_PLAY, 600);
	}

	// Screens and the pause key take input only once the fade is over.
	static void Settle()
	{
		RunUntil(() => !Game.GetGame().IsFading(), 100);
	}

	static void Pause(string key)
	{
		Settle();
		Do("down " + key, "frames 2", "up " + key);
		// Waits for the fade to end as well, so a click made next reaches the pause menu's
		// buttons.
		RunUntil(() => State == Game.GameState.GAME_STATE_PAUSE_MENU && !Game.GetGame().IsFading(), 200);
	}

	[Fact]
	public void ADeathCostsALifeAndRestartsAtTheLastCheckpointWithItsRedDiamonds()
	{
		PlayLevel("exits01", "1-7");
		Do("down RightArrow");
		// She keeps running to her death, and the restarting state marks the death.
		RunUntil(() => State == Game.GameState.GAME_STATE_RESTARTING_LEVEL, 400);
		Do("up RightArrow");
		RunUntil(() => State == Game.GameState.GAME_STATE_PLAY, 400);
		Assert.Equal(4, Progress.GetLives());
		Assert.Equal(480f, X);
		Assert.Equal(1u, Level.m_redDiamonds);
		// The cell at tile (8, 18), in pixels (256, 576), stays cleared after the restart.
		Assert.Equal(0, CollisionHandler.Instance.GetCollision(8 * 32, 18 * 32));
		Assert.Equal(1, PlayerPrefs.GetInt("RespawnEntryId"));
	}

	[Fact]
	public void WithNoLifeLeftTheGameIsOverThenTheMapOrTheRetroListFollows()
	{
		// With no lives the first death ends the game. The 30 blue diamonds let the test check
		// that game over sets them back to 0 and the lives back to 5.
		Profile("NumLives", "0", "NumDiamands", "30");
		PlayLevel("exits01", "1-7");
		Do("down RightArrow");
		RunUntil(() => CurrentScreen == UserInterface.eScreens.SCREEN_GAME_OVER, 400);
		Do("up RightArrow");
		Settle();
		Assert.Equal(Game.GameState.GAME_STATE_GAME_OVER_SCREEN, State);
		Assert.Equal(5, Progress.GetLives());
		Assert.Equal(0u, Progress.GetBlueDiamondsCount());
		Click(500, 530);
		RunUntil(() => State == Game.GameState.GAME_STATE_MAP, 400);

		// The second half starts a retro level directly with no lives, where game over leads to
		// the retro list in the main menu instead of the map.
		Progress.SetLives(0);
		Settle();
		Game.GetGame().StartLevel("classicmode01", "1", 0, false);
		RunUntil(() => State == Game.GameState.GAME_STATE_PLAY, 600);
		Do("down RightArrow");
		RunUntil(() => CurrentScreen == UserInterface.eScreens.SCREEN_GAME_OVER, 400);
		Do("up RightArrow");
		Settle();
		Click(500, 530);
		RunUntil(() => CurrentScreen == UserInterface.eScreens.SCREEN_PLAY_RETRO, 200);
		Assert.Equal(Game.GameState.GAME_STATE_MAINMENU, State);
	}

	[Fact]
	public void ThePauseMenuHoldsTheLevelAndItsButtonsLeadOut()
	{
		PlayLevel("exits01", "1-7");
		// She walks and then stands for 30 frames, so x is fixed before the pause.
		Do("down RightArrow", "frames 30", "up RightArrow", "frames 30");
		float x = X;
		Pause("P");
		Assert.Equal(UserInterface.eScreens.SCREEN_PAUSE, CurrentScreen);
		Assert.True(Game.GetGame().IsPaused());
		Do("frames 60");
		Assert.Equal(x, X);

		// The pause menu's buttons are at y 280 resume, 360 options, 440 main menu and 520 map,
		// and (60, 700) is the options screen's back button.
		Click(500, 360);
		Assert.Equal(UserInterface.eScreens.SCREEN_OPTIONS, CurrentScreen);
		Assert.Equal(Game.GameState.GAME_STATE_OPTIONS, State);
		Click(60, 700);
		Assert.Equal(UserInterface.eScreens.SCREEN_PAUSE, CurrentScreen);
		Click(500, 280);
		RunUntil(() => State == Game.GameState.GAME_STATE_PLAY, 300);
		Assert.False(Game.GetGame().IsPaused());
		Assert.Equal(x, X);

		Pause("Escape");
		Click(500, 440);
		RunUntil(() => CurrentScreen == UserInterface.eScreens.SCREEN_MAINMENU, 200);
		Assert.Equal(Game.GameState.GAME_STATE_MAINMENU, State);
		// A destroyed Unity object converts to false, so this holds both when the level is gone
		// and when it is null.
		Assert.False(Level);
		Assert.Null(GameObject.Find("LevelProject"));
	}

	[Fact]
	public void ThePauseMenuMapButtonReleasesTheLevelAndLoadsTheMap()
	{
		PlayLevel("exits01", "1-7");
		Pause("P");
		Click(500, 520);
		RunUntil(() => State == Game.GameState.GAME_STATE_MAP, 400);
		Assert.False(Game.GetGame().IsPaused());
		Assert.Null(GameObject.Find("LevelProject"));
	}

	[Fact]
	public void ALocalExitTeleportsAndASublevelExitCreditsTheParentLevel()
	{
		Profile();
		PlayLevel("exits01", "1-7");
		Do("down RightArrow");
		JumpAt(560);
		RunUntil(() => X > 1000, 300);
		int frames = 0;
		// The 100-frame bound stops the loop if the teleport never comes.
		while (X < 1344 && frames++ < 100)
		{
			Do("frames 1");
		}
		// The jump comes at full white, after the 500 ms fade.
		Assert.InRange(frames, 28, 40);
		Assert.Equal(1344f, X);

		NextLevel();
		Assert.Equal("exits01sub", Game.GetGame().GetCurrentLevelName());
		Assert.True(Level.IsSubLevel());
		Assert.Equal("exits01", Game.GetGame().m_parentLevelName);
		Assert.Equal("1-7", Game.GetGame().GetCurrentLevelId());
		// The sublevel carries the parent's red diamond tally: 1 found of 2.
		Assert.Equal(1, Level.GetRedDiamondsCollected());
		Assert.Equal(2, Level.GetRedDiamondCount());

		Do("up RightArrow", "down RightArrow");
		RunUntil(() => CurrentScreen == UserInterface.eScreens.SCREEN_LEVEL_SUMMARY, 600);
		Do("up RightArrow");
		Assert.Equal(2, Level.GetRedDiamondsCollected());
		Assert.Equal(GameProgress.LevelStatus.LEVEL_COMPLETED, Progress.CheckLevelStatus("1-7"));
		// The parent level name is cleared once the summary has been reached.
		Assert.Equal("", Game.GetGame().m_parentLevelName);
	}

	[Fact]
	public void TheElevatorCarriesHerDownIntoTheSublevel()
	{
		ToEntry2();
		// She is still running from ToEntry2, so this jump lands her on the elevator.
		JumpAt(1400);
		RunUntil(() => Heroine.IsRidingElevator(), 200);
		Do("up RightArrow");
		NextLevel();
		Assert.Equal("exits01sub", Game.GetGame().GetCurrentLevelName());
		Assert.True(Level.IsSubLevel());
		Assert.Equal("exits01", Game.GetGame().m_parentLevelName);
		Assert.Equal(96f, X);
	}

	[Fact]
	public void ARetroExitUnlocksAndStartsItsRetroLevel()
	{
		// classicmode01 is already unlocked, so the retro exit adds classicmode02 and starts it.
		Profile("RetroLevels", "classicmode01");
		ToEntry2();
		JumpAt(1400);
		JumpAt(1820);
		NextLevel();
		Do("up RightArrow");
		Assert.Equal("classicmode02", Game.GetGame().GetCurrentLevelName());
		Assert.Contains("classicmode02", Progress.GetUnlockedRetroLevels());
		Assert.Equal("2", Progress.GetCurrentLevelId());
		Assert.Equal(100, Level.GetTime());
	}

	[Fact]
	public void ThePlayScreenListsTheRetroLevelsAndATapStartsOne()
	{
		Boot();
		// A click at y 280 on the main menu, then one at y 430, opens the retro list.
		Click(500, 280);
		Click(500, 430);
		Assert.True(IsShown("PlayRetroDialog_back"));
		Assert.True(IsShown("text=\"classicmode01\""));
		Assert.True(IsShown("text=\"classicmode02\""));
		// the third line
		Click(500, 160);
		Assert.Equal(Game.GameState.GAME_STATE_LOADING_LEVEL, State);
		RunUntil(() => State == Game.GameState.GAME_STATE_PLAY, 600);
		Assert.Equal("classicmode03", Game.GetGame().GetCurrentLevelName());
		Assert.True(Level.IsSubLevel());
		Assert.Equal(1, Level.GetRedDiamondCount());
	}

	[Fact]
	public void AchievementsUnlockInPlayAndAreSaved()
	{
		PlayLevel("exits01", "1-7");
		Do("down RightArrow");
		RunUntil(() => X > 170, 100);
		Do("up RightArrow", "down Space", "frames 15", "up Space");
		// The short jump is expected to make key 5 visible; C is pressed only after she has
		// landed.
		RunUntil(() => Game.GetGame().IsKeyVisible(5), 100);
		RunUntil(() => Heroine.GetState() == Character.CharacterState.STATE_GROUND, 100);
		Do("down C", "frames 2", "up C");
		Assert.True(Progress.GetAchievementsManager().IsAchievementUnlocked(AchievementsManager.AchievementId.ACHIEVEMENT_REFRESHED));
		// The achievement and the jump count are checked in PlayerPrefs only after Program.Quit.
		Program.Quit();
		Assert.Equal(((int)AchievementsManager.AchievementId.ACHIEVEMENT_REFRESHED).ToString(), PlayerPrefs.GetString("Achievements"));
		Assert.Equal(1, PlayerPrefs.GetInt("AchJumps"));
	}
}
