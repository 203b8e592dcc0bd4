/*
 * Tests of the world map, of level loading from files and of basic play on levels 1-1 and 1-2,
 * checked through game states, the collision grid, the texts that "show" lists and PlayerPrefs.
 * GoToMap and DragLeft wrap click and drag sequences, and Meshes collects the tile group meshes
 * used to watch tile animation. Several tests set PlayerPrefs, then call Restart, so that the next
 * boot reads the profile, and they check that progress and the map cell are still there after a
 * further Restart.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The world map and the first levels, from the menu to the level summary.
public class LevelTests : GameTest
{
	// Screen positions of the shipped map's markers and of its back button.
	const int MARKER_1_1_X = 176, MARKER_1_2_X = 576, MARKER_Y = 296;

	static void GoToMap()
	{
		// Clicks at y 280 and then y 330 on the main menu open the map. The 60 extra frames let
		// the map settle before any marker is tapped.
		Boot();
		Click(500, 280);
		Click(500, 330);
		RunUntil(() => State == Game.GameState.GAME_STATE_MAP, 400);
		Do("frames 60");
	}

	static float X
	{
		get { return Heroine.GetPosition().x; }
	}

	[Fact]
	public void TheMapStartsAnUnlockedLevelAndIgnoresALockedOne()
	{
		Boot();
		Click(500, 280);
		Click(500, 330);
		Assert.Equal(Game.GameState.GAME_STATE_LOADING_MAP, State);
		RunUntil(() => State == Game.GameState.GAME_STATE_MAP, 400);
		Assert.Equal("music_0", Managers.AudioPlayer.GetStreamedName());

		// On a fresh profile 1-2 is locked, so the game is still on the map 60 frames after the
		// tap.
		Click(MARKER_1_2_X, MARKER_Y);
		Do("frames 60");
		Assert.Equal(Game.GameState.GAME_STATE_MAP, State);

		Click(MARKER_1_1_X, MARKER_Y);
		RunUntil(() => State == Game.GameState.GAME_STATE_LOADING_LEVEL, 100);
		RunUntil(() => CurrentScreen == UserInterface.eScreens.SCREEN_LEVEL_START, 300);
		Assert.True(IsShown("text=\"1-1\""));
		Assert.True(IsShown("text=\"5\""));
		RunUntil(() => State == Game.GameState.GAME_STATE_PLAY, 300);
		Assert.Equal("grass01", PlayerPrefs.GetString("CurrentLevel"));
	}

	[Fact]
	public void TheMapBackButtonLeavesAndSpaceStartsTheLastUnlockedLevel()
	{
		GoToMap();
		// Clicks the map's back button.
		Click(950, 700);
		RunUntil(() => CurrentScreen == UserInterface.eScreens.SCREEN_MAINMENU, 200);
		Assert.Equal(Game.GameState.GAME_STATE_MAINMENU, State);

		Click(500, 280);
		Click(500, 330);
		RunUntil(() => State == Game.GameState.GAME_STATE_MAP, 400);
		// With no marker tapped, Space starts a level, and the test expects grass01 (1-1).
		Do("frames 60", "down Space", "frames 2", "up Space");
		RunUntil(() => State == Game.GameState.GAME_STATE_LOADING_LEVEL, 100);
		Assert.Equal("grass01", Progress.GetCurrentLevelName());
	}

	[Fact]
	public void ALevelIsBuiltFromItsFile()
	{
		PlayLevel("grass01", "1-1");
		Assert.NotNull(GameObject.Find("LevelProject"));
		Assert.NotNull(GameObject.Find("Horizon"));
		Assert.NotNull(GameObject.Find("ForegroundLayer"));
		CollisionHandler collision = CollisionHandler.Instance;
		// The grid is 64 tiles of 32 pixels, 2048 in all, and GetCollision takes pixel
		// coordinates.
		Assert.Equal(64 * 32, collision.GetWidth());
		Assert.Equal(0x21, collision.GetCollision(100, 650));
		Assert.Equal(0, collision.GetCollision(100, 600));
		Assert.Equal(0, collision.GetCollision(100, 24 * 32 + 5));
		// This cell (256, 576) reads 0 in the diamond test once the first blue diamond is taken.
		Assert.Equal(0x40, collision.GetCollision(8 * 32, 18 * 32));

		// the animated tile shows its next frame after its 200 ms
		Vector2[][] uvs = Meshes().Select(m => m.uv.ToArray()).ToArray();
		Do("frames 15");
		Assert.Contains(Meshes(), m => !m.uv.SequenceEqual(uvs[System.Array.IndexOf(Meshes(), m)]));
	}

	// The parts a level file may leave out read as absent, gid 1 is its tileset's first tile, and a
	// block's grid tiles change over its width and height.
	[Fact]
	public void OptionalPartsFirstTilesAndGridTilesOfALevel()
	{
		PlayLevel("grass01", "1-1");
		// A map element with no properties yields null for a missing property.
		Assert.Null(TiledManager.Instance.ParseXmlProperty(XMLParser.Parse("<map width=\"1\"/>"), "horizon"));
		TiledTileset tileset = TiledTileset.Create();
		// The only tile element, id 2, is the one reported as animated.
		tileset.Parse(XMLParser.Parse("<tileset firstgid=\"1\" tilewidth=\"32\" tileheight=\"32\"><image source=\"tiles/gp.png\" width=\"128\" height=\"160\"/><tile id=\"2\"/></tileset>").GetNode("tileset>0"));
		Assert.True(tileset.IsAnimatedTile(2));

		// The layer data holds two 32-bit little-endian gids, 1 and 2. With firstgid 1, GetTile
		// returns gid minus 1, which gives 0 and 1.
		string cells = System.Convert.ToBase64String(new byte[] { 1, 0, 0, 0, 2, 0, 0, 0 });
		TiledLayer layer = TiledLayer.Create("first_tiles");
		layer.Parse(XMLParser.Parse("<layer width=\"2\" height=\"1\"><properties><property name=\"tileset\" value=\"gp\"/></properties><data>" + cells + "</data></layer>").GetNode("layer>0"));
		Assert.Equal(0, layer.GetTile(0, 0));
		Assert.Equal(1, layer.GetTile(1, 0));

		// three wide and two high from grass01's ground at cell (0, 20), tile 2
		TiledLayer gp = Level.GetLayer(LayerType.Layer_GP);
		// The arguments are passed as a block position, its size of 3 by 2, and the source cell
		// (0, 20).
		Level.UpdateGridTile(new Vector2(1, 0), new Vector2(3, 2), new Vector2(0, 20));
		Assert.Equal(3, gp.GetTile(2, 21));
		Assert.Equal(2, gp.GetTile(0, 22));
	}

	// A horizon's numbers are written with '.', whatever the device's number format.
	[Fact]
	public void AHorizonReadsItsNumbersWhateverTheLocale()
	{
		Boot();
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		// With ',' as the decimal separator and '.' as the group separator, a culture-sensitive
		// parse of "0.5" would skip the '.' and give 5, so a correct 0.5 shows that the file is
		// read with the invariant format.
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo before = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = comma;
		HorizonManager horizon = new GameObject("Horizon").AddComponent<HorizonManager>();
		try
		{
			horizon.Load("levels/shared/horizon/parallax");
		}
		finally
		{
			// The culture is restored even if Load throws, so later tests do not run under the
			// comma format.
			CultureInfo.CurrentCulture = before;
		}
		Assert.Equal(new Vector2(0.5f, 0.25f), horizon.m_aScrollFactors[0]);
	}

	static Mesh[] Meshes()
	{
		// Each object named group_ is expected to have a MeshFilter; one without it would throw
		// here.
		return Engine.Objects().Where(go => go.name.StartsWith("group_")).Select(go => go.GetComponent<MeshFilter>().sharedMesh).ToArray();
	}

	[Fact]
	public void TheHeroineWalksRunsJumpsAndLooksByKeyboard()
	{
		// 1-2 is taller than the screen, so the view follows her up and down.
		PlayLevel("grass02", "1-2");
		float start = X;
		// Walking shows after 6 frames and running after 46 in all, and 30 frames of running
		// should cover 170 to 190 pixels.
		Do("down RightArrow", "frames 6");
		Assert.Equal(Character.CharacterMoveState.MOVE_WALK, Heroine.GetMoveState());
		Do("frames 40");
		Assert.Equal(Character.CharacterMoveState.MOVE_RUN, Heroine.GetMoveState());
		float before = X;
		Do("frames 30");
		Assert.InRange(X - before, 170f, 190f);
		// Reversing the key while she runs gives the turn state within 3 frames.
		Do("up RightArrow", "down LeftArrow", "frames 3");
		Assert.Equal(Character.CharacterMoveState.MOVE_TURN, Heroine.GetMoveState());
		Do("up LeftArrow", "frames 60");
		Assert.True(X > start);

		// y grows downward, so the minimum y is the top of the jump and a smaller level position
		// means that the view has moved up.
		float ground = Heroine.GetPosition().y;
		float view = Level.GetLevelPos().y;
		float top = ground, viewTop = view;
		Do("down Space");
		for (int i = 0; i < 60; i++)
		{
			Do("frames 1");
			top = Mathf.Min(top, Heroine.GetPosition().y);
			viewTop = Mathf.Min(viewTop, Level.GetLevelPos().y);
		}
		Do("up Space", "frames 60");
		Assert.InRange(ground - top, 250f, 290f);
		Assert.True(viewTop < view - 200);
		float hop = ground;
		// A 3-frame tap of Space must rise less than half as high as the held jump.
		Do("down Space", "frames 3", "up Space");
		for (int i = 0; i < 60; i++)
		{
			Do("frames 1");
			hop = Mathf.Min(hop, Heroine.GetPosition().y);
		}
		Assert.True(ground - hop < (ground - top) / 2);

		// Holding UpArrow or DownArrow moves the view more than 100 pixels from where it was at
		// the start.
		Do("down UpArrow", "frames 30");
		Assert.True(Level.GetLevelPos().y < view - 100);
		Do("up UpArrow", "down DownArrow", "frames 60");
		Assert.True(Level.GetLevelPos().y > view + 100);
		Do("up DownArrow");
	}

	[Fact]
	public void DiamondsCountOnTheHudAndTheRedOnesMakeTheExitFlagPerfect()
	{
		PlayLevel("grass01", "1-1");
		Do("down RightArrow");
		RunUntil(() => Progress.GetBlueDiamondsCount() == 1, 200);
		// One blue diamond scores 50, so twelve make 600.
		Assert.Equal(50u, Progress.GetScore());
		Assert.Equal(0, CollisionHandler.Instance.GetCollision(8 * 32, 18 * 32));
		RunUntil(() => Level.m_redDiamonds == 1, 200);
		Assert.True(IsShown("text=\"1 / 1\""));
		RunUntil(() => Progress.GetBlueDiamondsCount() == 12, 200);
		Assert.Equal(600u, Progress.GetScore());
		Do("frames 2");
		Assert.True(IsShown("text=\"12\""));
		Assert.True(IsShown("text=\"600\""));
		Assert.True(IsShown("text=\"x 5\""));
		LevelObject flag = GameObject.FindWithTag("ExitFlag").GetComponent<LevelObject>();
		Assert.Equal("perfect", flag.GetComponent<AnimSprite>().GetCurrentAnimationName());
	}

	[Fact]
	public void AHundredBlueDiamondsGiveALifeAndTheDiamondAchievement()
	{
		// Boots first so the prefs file is set up, then restarts so the game reads the 99s.
		Boot();
		PlayerPrefs.SetInt("NumDiamands", 99);
		PlayerPrefs.SetInt("AchDiamonds", 99);
		Restart();
		PlayLevel("grass01", "1-1");
		Assert.False(Progress.GetAchievementsManager().IsAchievementUnlocked(AchievementsManager.AchievementId.ACHIEVEMENT_DIAMOND_FEVER));
		Do("down RightArrow");
		// The hundredth diamond raises the lives from 5 to 6 and sets the count back to 0.
		RunUntil(() => Progress.GetLives() == 6, 200);
		Assert.Equal(0u, Progress.GetBlueDiamondsCount());
		Assert.True(Progress.GetAchievementsManager().IsAchievementUnlocked(AchievementsManager.AchievementId.ACHIEVEMENT_DIAMOND_FEVER));
	}

	[Fact]
	public void TheExitFinishesTheLevelUnlocksTheNextAndTheProgressIsKept()
	{
		GoToMap();
		Click(MARKER_1_1_X, MARKER_Y);
		RunUntil(() => State == Game.GameState.GAME_STATE_PLAY, 600);
		Do("down RightArrow");
		RunUntil(() => X > 1200, 400);
		// Holding Space for 40 frames from x 1200 carries her to the exit.
		Do("down Space", "frames 40", "up Space");
		RunUntil(() => CurrentScreen == UserInterface.eScreens.SCREEN_LEVEL_SUMMARY, 600);
		Do("up RightArrow");
		Assert.Equal(GameProgress.LevelStatus.LEVEL_PERFECT, Progress.GetLastLevelStatus());
		Assert.True(IsShown("text=\"PERFECT\""));
		Assert.True(IsShown("text=\"" + Progress.GetScore() + "\""));
		Assert.True(Progress.GetAchievementsManager().IsAchievementUnlocked(AchievementsManager.AchievementId.ACHIEVEMENT_FIRST_CLASS));

		Do("frames 60");
		// Clicks the summary's button that leads to the map.
		Click(512, 630);
		RunUntil(() => State == Game.GameState.GAME_STATE_MAP, 400);
		Assert.Equal(GameProgress.LevelStatus.LEVEL_PERFECT, Progress.CheckLevelStatus("1-1"));
		Assert.NotEqual(GameProgress.LevelStatus.LEVEL_LOCKED, Progress.CheckLevelStatus("1-2"));
		// CurrentLevel is cleared once she is back on the map.
		Assert.Equal("", PlayerPrefs.GetString("CurrentLevel"));
		uint score = Progress.GetScore();

		// The new start reads everything from the prefs file, so an unlocked 1-2 and the same
		// score show that both were saved.
		Restart();
		Boot();
		Assert.NotEqual(GameProgress.LevelStatus.LEVEL_LOCKED, Progress.CheckLevelStatus("1-2"));
		Assert.Equal(score, Progress.GetScore());
	}

	// A drag of 200 in steps, as a finger moves.
	static void DragLeft()
	{
		Do("press 700 400");
		// Ten moves of 20 pixels each, from 680 down to 500.
		for (int x = 680; x >= 500; x -= 20)
		{
			Do("move " + x + " 400");
		}
		Do("release 500 400", "frames 120");
	}

	[Fact]
	public void ADragOrAnExitMarkerScrollsTheMapAndTheCellIsKept()
	{
		Boot();
		// Unlocks entries up to 2-1, so the map can scroll to a second cell.
		PlayerPrefs.SetString("LevelProgress", "1-1,1,1-2,0,1-9,0,2-1,1,");
		Restart();
		GoToMap();
		Assert.Equal(new Vector2(1, 3), WorldMap.GetCurrentPosition());

		// a long press on a marker is no tap, and a drag that rewinds keeps the saved cell
		Do("press " + MARKER_1_1_X + " " + MARKER_Y, "frames 30", "release " + MARKER_1_1_X + " " + MARKER_Y, "frames 60");
		Assert.Equal(Game.GameState.GAME_STATE_MAP, State);
		// A 40-pixel drag is too short to change the cell, and the view springs back.
		Do("press 700 400", "move 680 400", "move 660 400", "release 660 400", "frames 120");
		Assert.Equal(new Vector2(1, 3), WorldMap.GetCurrentPosition());
		Assert.Equal(1, PlayerPrefs.GetInt("WorldX"));

		DragLeft();
		Assert.Equal(new Vector2(2, 3), WorldMap.GetCurrentPosition());
		Assert.Equal(2, PlayerPrefs.GetInt("WorldX"));

		// the exit marker at group 2's left edge leads back
		Click(32, 291);
		Do("frames 60");
		Assert.Equal(new Vector2(1, 3), WorldMap.GetCurrentPosition());
		DragLeft();

		// After the restart the map opens at the cell last saved by DragLeft, (2, 3).
		Restart();
		GoToMap();
		Assert.Equal(new Vector2(2, 3), WorldMap.GetCurrentPosition());
	}
}
