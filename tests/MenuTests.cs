/*
 * These tests drive the game through its menus with Boot, Click, Do and Restart from GameTest.
 * They check the current screen, the game state, PlayerPrefs and the labels on screen. A test that
 * needs a saved profile writes PlayerPrefs first and then calls Restart and Boot, so that the new
 * start reads those values. The other tests boot with a fresh profile. Clicks hit fixed screen
 * coordinates, so moving a button in a menu layout breaks the tests that click it.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Boot, the main menu and its screens, the profile and the saved progress.
public class MenuTests : GameTest
{
	// Layout positions of the buttons in the shipped menus.
	const int MENU_X = 500, PLAY_Y = 280, PROFILE_Y = 360, OPTIONS_Y = 440, HELP_Y = 520, CREDITS_Y = 600;
	/// <summary>
	/// One back position serves every screen left here: play, profile, options, help, credits and
	/// achievements.
	/// </summary>
	const int BACK_X = 100, BACK_Y = 700;

	[Fact]
	public void BootShowsTheSplashThenTheMainMenuAndWritesAFreshProfile()
	{
		// Ten frames in, before Boot, the splash screen is still the current screen.
		Do("frames 10");
		Assert.Equal(UserInterface.eScreens.SCREEN_STARTUP, CurrentScreen);
		Boot();
		Assert.Equal(Game.GameState.GAME_STATE_MAINMENU, State);
		Assert.True(IsShown("MainMenuDialog_play"));
		Assert.Equal("music_menu", Managers.AudioPlayer.GetStreamedName());
		// These are the values a first start saves: Init set to 1, the language code, and level
		// progress as comma-separated pairs, each pair ending in a comma.
		Assert.Equal(1, PlayerPrefs.GetInt("Init"));
		Assert.Equal("de", PlayerPrefs.GetString("LanguageCode"));
		Assert.Equal("1-1,1,1-2,0,", PlayerPrefs.GetString("LevelProgress"));
	}

	[Fact]
	public void ASecondStartReadsTheSavedProfile()
	{
		Boot();
		PlayerPrefs.SetInt("Score", 1234);
		PlayerPrefs.SetInt("NumLives", 3);
		// The Score and NumLives written between the two boots are only checked after Restart, so
		// the second start must read them from PlayerPrefs.
		Restart();
		Boot();
		Assert.Equal(1234u, Progress.GetScore());
		Assert.Equal(3, Progress.GetLives());
	}

	[Fact]
	public void EachMainMenuButtonOpensItsScreenAndBackReturns()
	{
		Boot();
		Click(MENU_X, PLAY_Y);
		Assert.Equal(UserInterface.eScreens.SCREEN_PLAY, CurrentScreen);
		Click(BACK_X, BACK_Y);
		Assert.Equal(UserInterface.eScreens.SCREEN_MAINMENU, CurrentScreen);
		Click(MENU_X, PROFILE_Y);
		Assert.Equal(UserInterface.eScreens.SCREEN_PROFILE, CurrentScreen);
		Click(BACK_X, BACK_Y);
		Assert.Equal(UserInterface.eScreens.SCREEN_MAINMENU, CurrentScreen);
		Click(MENU_X, OPTIONS_Y);
		Assert.Equal(UserInterface.eScreens.SCREEN_OPTIONS, CurrentScreen);
		Click(BACK_X, BACK_Y);
		Assert.Equal(UserInterface.eScreens.SCREEN_MAINMENU, CurrentScreen);
		// Going back through three screens returns the screen to the main menu, and the game state
		// also stays at the main menu.
		Assert.Equal(Game.GameState.GAME_STATE_MAINMENU, State);
	}

	// A layout with no images loads and hides its invisible label, a text that first overflows at
	// its end breaks at its last space, and a cleared column shows only its new lines.
	[Fact]
	public void LayoutsWrappedTextsAndColumnsOfTheInterface()
	{
		Boot();
		UIDialog.Create("TestDialog").Load("interface/test/labels");
		Do("frames 1");
		Assert.True(IsShown("text=\"shown\""));
		Assert.False(IsShown("text=\"hidden\""));

		GlFont font = GlFont.Create("TestFont");
		font.Init("medium");
		// 16 pixels a character, so "ab cd" passes 64 at its last character
		Assert.Equal(new[] { "ab", "cd" }, new WrappedText().WrapText("ab cd", font, 64));

		Click(MENU_X, PLAY_Y);
		// This second click, on the play screen, brings up the column named PlayRetroDialog_levels
		// that is looked up next.
		Click(500, 430);
		UIScrollableColumn column = GameObject.Find("PlayRetroDialog_levels").GetComponent<UIScrollableColumn>();
		column.Clear();
		column.Append("refilled");
		Do("frames 2");
		Assert.True(IsShown("text=\"refilled\""));
		Assert.False(IsShown("text=\"classicmode01\""));
	}

	// An animation's display rect holds all its frames, also one that starts further left and up.
	[Fact]
	public void AnAnimationsDisplayRectHoldsAllItsFrames()
	{
		Boot();
		AnimSpriteManager.LoadAnimSprite("gameobjects/widening");
		AnimSpriteManager.LoadedSprite sprite = new AnimSpriteManager.LoadedSprite();
		Assert.True(AnimSpriteManager.GetLoadedSprite("widening", ref sprite));
		// The rect starts at -16 on both axes and is 48 wide and high, so it reaches 32 on each
		// axis.
		Assert.Equal(new Rect(-16, -16, 48, 48), sprite.m_animDisplayRects[0]);
	}

	[Fact]
	public void HelpAndCreditsShowTheirTextsAndGoBack()
	{
		Boot();
		Click(MENU_X, HELP_Y);
		Assert.Equal(UserInterface.eScreens.SCREEN_HELP, CurrentScreen);
		Assert.True(IsShown("text=\"Laufe mit den Pfeiltasten,"));
		Click(BACK_X, BACK_Y);
		Click(MENU_X, CREDITS_Y);
		Assert.Equal(UserInterface.eScreens.SCREEN_CREDITS, CurrentScreen);
		Assert.True(IsShown("text=\"Ein kleines Jump-and-Run."));
		Click(BACK_X, BACK_Y);
		Assert.Equal(UserInterface.eScreens.SCREEN_MAINMENU, CurrentScreen);
	}

	[Fact]
	public void TheProfilePageShowsScoreAndAchievementsAndDeleteAsksFirst()
	{
		// With Init already set, the boot reads this profile instead of writing a fresh one.
		PlayerPrefs.SetInt("Init", 1);
		PlayerPrefs.SetString("LanguageCode", "de");
		PlayerPrefs.SetInt("Score", 750);
		PlayerPrefs.SetString("LevelProgress", "1-1,2,1-2,1,");
		PlayerPrefs.SetString("Achievements", "1,2");
		Restart();
		Boot();
		Click(MENU_X, PROFILE_Y);
		Assert.True(IsShown("text=\"750\""));
		Assert.True(IsShown("text=\"2\""));

		// delete, then no: nothing is lost
		Click(900, 700);
		Assert.True(IsShown("ProfileResetDialog_reset_no"));
		// On the reset dialog, the click at 400 answers no and the one at 700 answers yes.
		Click(400, 530);
		Assert.True(IsShown("ProfileDialog_delete"));
		Assert.Equal(750u, Progress.GetScore());

		// delete, then yes: the progress is reset and saved
		Click(900, 700);
		Click(700, 530);
		Assert.Equal(0u, Progress.GetScore());
		Assert.Equal(0, PlayerPrefs.GetInt("Score"));
		// After the reset, LevelProgress is the same string that a first start writes.
		Assert.Equal("1-1,1,1-2,0,", PlayerPrefs.GetString("LevelProgress"));
		Assert.Equal("", PlayerPrefs.GetString("Achievements"));
	}

	[Fact]
	public void TheAchievementsListShowsEveryAchievementWithCoinsOnTheUnlockedOnes()
	{
		PlayerPrefs.SetInt("Init", 1);
		PlayerPrefs.SetString("LanguageCode", "de");
		// The achievements pref stores ids as the enum's integer values, written as text.
		PlayerPrefs.SetString("Achievements", ((int)AchievementsManager.AchievementId.ACHIEVEMENT_FIRST_CLASS).ToString());
		Restart();
		Boot();
		Click(MENU_X, PROFILE_Y);
		Click(500, 530);
		// All 32 font strings exist with one achievement unlocked, so exactly one row shows the
		// coin texture.
		Assert.Equal(32, Engine.Objects().Count(go => go.GetComponent<GlFontString>() != null));
		Assert.True(IsShown("text=\"Erste Klasse\""));
		Assert.False(IsShown("text=\"Drachenhase\""));
		Assert.Single(Shown(), l => l.Contains("texture=coin"));

		// a drag up brings the last rows in and takes the first out
		Do("press 300 700", "move 300 300", "release 300 300", "press 300 700", "move 300 300", "release 300 300", "frames 5");
		Assert.True(IsShown("text=\"Drachenhase\""));
		Assert.False(IsShown("text=\"Erste Klasse\""));

		// Back from the achievements list leads to the profile page, not to the main menu.
		Click(800, 710);
		Assert.True(IsShown("ProfileDialog_delete"));
	}

	[Fact]
	public void TheSoundSwitchIsSavedAndReadBackOnTheNextStart()
	{
		Boot();
		Click(MENU_X, OPTIONS_Y);
		Click(500, 330);
		Assert.False(Game.GetGame().GetCurrentProfile().SoundEnabled());
		Click(BACK_X, BACK_Y);
		Assert.Equal(UserInterface.eScreens.SCREEN_MAINMENU, CurrentScreen);
		Program.Quit();
		// The saved 0 is checked after Program.Quit, and the next start has to read it back.
		Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled"));

		Restart();
		Boot();
		Assert.False(Game.GetGame().GetCurrentProfile().SoundEnabled());
		// The private static s_enabled flag of the audio player is read by reflection, so the
		// player itself is off and not only the profile flag.
		Assert.False((bool)typeof(Managers.AudioPlayer).GetField("s_enabled", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
		Click(MENU_X, OPTIONS_Y);
		// The same switch turns sound back on.
		Click(500, 330);
		Assert.True(Game.GetGame().GetCurrentProfile().SoundEnabled());
	}

	[Fact]
	public void TextsComeFromTheProfileLanguageFile()
	{
		Boot();
		Assert.Equal("Erste Klasse", Texts.GetTexts().Get("GS_74"));
		// A key with no entry gives an empty string.
		Assert.Equal("", Texts.GetTexts().Get("GS_9999"));
		Click(MENU_X, PROFILE_Y);
		Click(900, 700);
		// Each FontString line is cut after its text=" marker, which is six characters long, and
		// its closing quote is trimmed. A line ending text="abc" gives abc. The joined result must
		// equal GS_10.
		string shown = string.Join(" ", Shown().Where(l => l.StartsWith("FontString")).Select(l => l.Substring(l.IndexOf("text=\"") + 6).TrimEnd('"')));
		Assert.Equal(Texts.GetTexts().Get("GS_10"), shown);
	}
}
