/*
 * Plays the shipped levels through key presses and frame waits given to Do, then checks the game's
 * state: diamond and score counts, collision values at world points, shown objects, lives,
 * achievements and saved progress. Each test starts a level with PlayLevel, or from the menus with
 * Boot and clicks, and moves the heroine with RunTo, Jump and Hop, whose x targets are world pixel
 * positions tied to the layout of those levels. RunUntil waits on a condition with a frame bound
 * as its second argument. The punk tests share BecomePunk and the hazards01 tests share
 * CrossHazards, so moving a block or a hazard in those levels shifts every test built on them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Blocks hit from below, the power ball and shooting, gadgets and hazards, in the shipped levels
// blocks01 (1-3), hazards01 (1-5) and warp01 (4-3).
public class BlockTests : GameTest
{
	// Holds an arrow key until she passes x (bounded), then lets go; she slides a few pixels on.
	protected static void RunTo(float x)
	{
		// The direction is fixed once from where she starts, and the stop test checks the matching
		// side of x; from 100 with x = 250 she holds RightArrow until x >= 250, while starting
		// exactly at x picks LeftArrow and stops at once.
		bool right = Heroine.GetPosition().x < x;
		string key = right ? "RightArrow" : "LeftArrow";
		Do("down " + key);
		RunUntil(() => right ? Heroine.GetPosition().x >= x : Heroine.GetPosition().x <= x, 600);
		// The 30 frames after release let her slide to rest, so positions read right after RunTo
		// are settled ones.
		Do("up " + key, "frames 30");
	}

	// A standing jump with Space held, then the landing.
	protected static void Jump()
	{
		// Space held 20 frames and then 40 more frames give the jump time to hit a block overhead
		// and land before the next check.
		Do("down Space", "frames 20", "up Space", "frames 40");
	}

	// Runs right from where she stands and jumps once she passes x.
	protected static void Hop(float x)
	{
		Do("down RightArrow");
		RunUntil(() => Heroine.GetPosition().x >= x, 600);
		// Space goes down while RightArrow is still held, so the jump carries her forward.
		Do("down Space", "frames 40", "up Space", "frames 20", "up RightArrow", "frames 30");
	}

	// Runs right over the spikes, the water and the bridge pit of hazards01, landing past them.
	protected static void CrossHazards()
	{
		// Each hop starts where the last one landed, so the targets must stay in rising order: 380
		// before the spikes, 890 before the water, 1400 before the bridge pit.
		Hop(380);
		Hop(890);
		Hop(1400);
	}

	protected static bool Playing()
	{
		// Waiting on this after a death ends only once the level is in play again with her alive.
		return State == Game.GameState.GAME_STATE_PLAY && Heroine.IsAlive();
	}

	protected static int Collision(int x, int y)
	{
		return CollisionHandler.Instance.GetCollision(x, y);
	}

	protected static string TransitionAnim()
	{
		// Index 2 is the third AnimSprite on her object, the one whose animation name these tests
		// expect to end in _punk or _normal.
		return Heroine.GetComponents<AnimSprite>()[2].GetCurrentAnimationName();
	}

	protected static Enemy Walker()
	{
		// Looks up walker1 by name on each call; if Find gives null, the GetComponent call on it
		// throws.
		return GameObject.Find("walker1").GetComponent<Enemy>();
	}

	protected static bool Unlocked(AchievementsManager.AchievementId id)
	{
		return Progress.GetAchievementsManager().IsAchievementUnlocked(id);
	}

	// Hits the ball block (cells 18-20) from below, then chases the ball to take it.
	protected static void BecomePunk()
	{
		PlayLevel("blocks01", "1-3");
		// 610 puts her under the ball block; after the hit she runs on to 900 and back to 700 to
		// meet the ball, then waits up to 120 frames for the pickup.
		RunTo(610);
		Jump();
		RunTo(900);
		RunTo(700);
		RunUntil(() => Progress.IsPunk(), 120);
	}

	[Fact]
	public void HitsFromBelowPayAndUseUpBlocksWhileBricksHoldInNormalForm()
	{
		PlayLevel("blocks01", "1-3");
		Assert.NotEqual(31, Level.GetLayer(LayerType.Layer_Anim).GetTile(41, 14));
		RunTo(250);
		Jump();
		// One hit at 250 gives one diamond and 50 points, and the cell at (200, 460) reads 33
		// afterwards.
		Assert.Equal(1u, Progress.GetBlueDiamondsCount());
		Assert.Equal(50u, Progress.GetScore());
		Assert.Equal(33, Collision(200, 460));
		RunTo(430);
		Jump();
		// The brick at 430 holds (97) and pays nothing in normal form, while the punk test sees
		// the same cell become 0.
		Assert.Equal(97, Collision(400, 460));
		Assert.Equal(1u, Progress.GetBlueDiamondsCount());
		RunTo(1070);
		Jump();
		Jump();
		// Two hits on the block at 1070 take the count from 1 to 3, so it pays once per hit.
		Assert.Equal(3u, Progress.GetBlueDiamondsCount());
		RunTo(1260);
		// Before the hit the cell at (1250, 460) reads 72 with one diamondwall shown; the hit
		// makes it 97, shows a second one and brings the diamonds to 4.
		Assert.Equal(72, Collision(1250, 460));
		Assert.Single(Shown(), l => l.StartsWith("diamondwall"));
		Jump();
		Assert.Equal(97, Collision(1250, 460));
		Assert.Equal(2, Shown().Count(l => l.StartsWith("diamondwall")));
		Assert.Equal(4u, Progress.GetBlueDiamondsCount());
	}

	[Fact]
	public void TheWarpBlockLeadsToTheSecretLevelAfterItsDelay()
	{
		Boot();
		Click(500, 280);
		Click(500, 330);
		Do("frames 200");
		// The two clicks and 200 frames must reach the map before StartLevel is called directly.
		Assert.Equal(Game.GameState.GAME_STATE_MAP, State);
		Game.GetGame().StartLevel("warp01", "4-3");
		RunUntil(() => State == Game.GameState.GAME_STATE_PLAY, 600);
		RunTo(290);
		Jump();
		Assert.True(IsShown("warpblock"));
		Assert.True(Unlocked(AchievementsManager.AchievementId.ACHIEVEMENT_SECRET_AGENT));
		// The warp is not immediate: the state is still play right after the hit, and the map
		// comes only within the next 400 frames.
		Assert.Equal(Game.GameState.GAME_STATE_PLAY, State);
		RunUntil(() => State == Game.GameState.GAME_STATE_MAP, 400);
		// Leaving by warp completes 4-3 and unlocks 10-1, and the saved LevelProgress string holds
		// an entry starting "10-1,1,".
		Assert.Equal(GameProgress.LevelStatus.LEVEL_UNLOCKED, Progress.CheckLevelStatus("10-1"));
		Assert.Equal(GameProgress.LevelStatus.LEVEL_COMPLETED, Progress.CheckLevelStatus("4-3"));
		Assert.Contains("10-1,1,", PlayerPrefs.GetString("LevelProgress"));
	}

	[Fact]
	public void ThePowerBallMakesHerPunkAndHerShotKillsAWalker()
	{
		BecomePunk();
		Assert.EndsWith("_punk", TransitionAnim());
		Assert.True(Heroine.IsPunk());
		Assert.True(Unlocked(AchievementsManager.AchievementId.ACHIEVEMENT_PUNKER));
		RunTo(1150);
		// Waits until the walker is less than 140 pixels ahead of her, then taps LeftControl for
		// one frame to fire.
		RunUntil(() => Walker().GetPosition().x - Heroine.GetPosition().x < 140, 600);
		Do("down LeftControl", "frames 1", "up LeftControl");
		Assert.NotNull(GameObject.Find("gianashot_1"));
		RunUntil(() => !Walker().IsAlive(), 60);
		// The shot exists right after the tap and must be gone within 120 frames of the kill.
		RunUntil(() => GameObject.Find("gianashot_1") == null, 120);
		Assert.True(Unlocked(AchievementsManager.AchievementId.ACHIEVEMENT_SHOOTER));
	}

	[Fact]
	public void AHitInPunkFormTurnsHerBackAndSheBlinksUnhurtForFourSeconds()
	{
		BecomePunk();
		Do("down RightArrow");
		// Holding right with no jump walks her into the walker; the hit ends punk form instead of
		// killing her.
		RunUntil(() => !Progress.IsPunk(), 600);
		Assert.EndsWith("_normal", TransitionAnim());
		Assert.False(Heroine.IsPunk());
		Do("frames 120");
		// 120 frames later she is more than 64 pixels past the walker and alive; after 150 more
		// frames (270 in all, 4.5 s at 60 frames a second) walking back into it kills her.
		Assert.True(Walker().GetPosition().x < Heroine.GetPosition().x - 64);
		Assert.True(Heroine.IsAlive());
		Do("up RightArrow", "frames 150", "down LeftArrow");
		RunUntil(() => !Heroine.IsAlive(), 300);
	}

	[Fact]
	public void InPunkFormBrickAndRockWallsBreakAndTheRockBecomesGround()
	{
		BecomePunk();
		RunTo(430);
		Jump();
		// In punk form the brick cell at (400, 460) becomes 0 instead of staying 97.
		Assert.Equal(0, Collision(400, 460));
		RunTo(880);
		Jump();
		Assert.Equal(0, Collision(850, 460));
		Assert.NotNull(GameObject.Find("RockTest"));
		RunTo(1000);
		// After the rock at 880 clears, the cell below at (850, 600) must read 33 within 200
		// frames.
		RunUntil(() => Collision(850, 600) == 33, 200);
	}

	[Fact]
	public void SodaFromTheMachinePutsOutTheFireBreaksTheWallAndHoldsTheWalkerBack()
	{
		PlayLevel("hazards01", "1-5");
		CrossHazards();
		RunTo(2240);
		Jump();
		Assert.True(Game.GetGame().IsKeyVisible(5));
		RunTo(2420);
		Do("down C", "frames 1", "up C");
		RunUntil(() => GameObject.Find("SodaJet") != null, 60);
		// Key 5 shows after the machine hit and hides once C is used at 2420 and the jet appears.
		Assert.False(Game.GetGame().IsKeyVisible(5));
		RunUntil(() => GameObject.Find("fire") == null, 120);
		Do("down LeftArrow", "frames 12", "up LeftArrow");
		// The cell at (2700, 600) reaching 0 is taken as the wall broken.
		RunUntil(() => Collision(2700, 600) == 0, 120);
		Do("frames 30");
		// held and x are read after the wall opens; over 120 frames the walker must face left yet
		// drift no more than 10 pixels left of held, and with no key held her x must be unchanged
		// once the jet is gone.
		float held = Walker().GetPosition().x, x = Heroine.GetPosition().x;
		Do("frames 120");
		Assert.Equal(Character.CharacterDirection.DIR_LEFT, Walker().GetDirection());
		Assert.True(Walker().GetPosition().x > held - 10);
		RunUntil(() => GameObject.Find("sodajetelement") == null, 400);
		Assert.Equal(x, Heroine.GetPosition().x);
		Assert.True(Unlocked(AchievementsManager.AchievementId.ACHIEVEMENT_REFRESHED));
	}

	[Fact]
	public void TheBubbleFloatsFliesWithSpaceAndBurstsOnTheCeiling()
	{
		PlayLevel("hazards01", "1-5");
		CrossHazards();
		RunTo(1920);
		Jump();
		Assert.True(Game.GetGame().IsKeyVisible(4));
		Do("down X", "frames 1", "up X", "frames 30");
		Assert.EndsWith("bubble_stand", Heroine.GetCurrentAnimation().GetCurrentAnimationName());
		// y grows downwards: 640 is her standing height here, rising takes y below 420, and after
		// the burst she must land back on exactly 640.
		Assert.Equal(640f, Heroine.GetPosition().y);
		Do("down Space");
		RunUntil(() => Heroine.GetPosition().y < 420, 300);
		RunUntil(() => Heroine.GetCurrentAnimation().GetCurrentAnimationName().EndsWith("bubble_break"), 120);
		Do("up Space");
		RunUntil(() => Heroine.GetPosition().y == 640f && Heroine.GetState() == Character.CharacterState.STATE_GROUND, 300);
	}

	[Fact]
	public void SpikesKillWaterDrownsAfterItsAnimationAndAFallenBridgeDropsHerOut()
	{
		PlayLevel("hazards01", "1-5");
		RunTo(440);
		// Running to 440 with no jump meets the spikes, so she is already dead when RunTo returns.
		Assert.False(Heroine.IsAlive());
		RunUntil(Playing, 600);
		// Each death costs one life: 4 after the spikes, 3 after the water, 2 after the bridge.
		Assert.Equal(4, Progress.GetLives());
		Hop(380);
		Do("down RightArrow");
		RunUntil(() => !Heroine.IsAlive(), 600);
		Do("up RightArrow", "frames 100");
		// 100 frames after drowning the water animation still runs and the state is still play, so
		// the restart waits for it.
		Assert.EndsWith("die_water", Heroine.GetCurrentAnimation().GetCurrentAnimationName());
		Assert.Equal(Game.GameState.GAME_STATE_PLAY, State);
		RunUntil(Playing, 600);
		Assert.Equal(3, Progress.GetLives());
		Hop(380);
		Hop(890);
		// The bridge cell at (1500, 645) reads 97 until she stands on it at 1490, then clears to 0
		// within 60 frames and she falls out.
		Assert.Equal(97, Collision(1500, 645));
		RunTo(1490);
		RunUntil(() => Collision(1500, 645) == 0, 60);
		RunUntil(() => State != Game.GameState.GAME_STATE_PLAY, 300);
		RunUntil(Playing, 600);
		Assert.Equal(2, Progress.GetLives());
	}

	// The HUD string that shows the time left.
	static GlFontString TimeString()
	{
		// Finds the HUD label whose text equals the current time, so it only works once the label
		// shows the latest m_time.
		return Engine.Objects().Select(go => go.GetComponent<GlFontString>()).First(t => t != null && t.m_text == Level.m_time.ToString());
	}

	[Fact]
	public void TheSignShowsItsTextNearbyFireBurnsHerAndRunningOutOfTimeRestarts()
	{
		const string sign = "Springe mit der Leertaste und laufe mit den Pfeiltasten.", text = "text=\"" + sign + "\"";
		PlayLevel("hazards01", "1-5");
		RunTo(300);
		Assert.True(IsShown(text));
		// the line starts inside the view, not left of it
		GlFontString line = Engine.Objects().Select(go => go.GetComponent<GlFontString>()).First(t => t != null && t.m_text == sign);
		Assert.True((line.transform.position.x - Level.transform.position.x) / GameObject.Find("Global").GetComponent<GfxManager>().m_pixelScale >= Level.GetLevelPos().x);
		Hop(380);
		Hop(890);
		// After two hops she is far from the sign, so its text is hidden again.
		Assert.False(IsShown(text));
		Hop(1400);
		Do("down RightArrow");
		RunUntil(() => !Heroine.IsAlive(), 600);
		Do("up RightArrow", "frames 60");
		Assert.Contains("die_fire", Heroine.GetCurrentAnimation().GetCurrentAnimationName());
		RunUntil(Playing, 600);
		Assert.Equal(4, Progress.GetLives());
		// The bound is 120000 / 16 = 7500 frames, 125 s at 60 frames a second.
		RunUntil(() => Level.m_time == 21, 120000 / 16);
		Assert.Equal(Color.white, TimeString().GetComponent<Renderer>().material.GetColor("_Color"));
		RunUntil(() => Level.m_time == 20, 80);
		// The extra frame lets the label turn red after m_time reaches 20; at 21 it was still
		// white.
		Do("frames 1");
		Assert.Equal(Color.red, TimeString().GetComponent<Renderer>().material.GetColor("_Color"));
		RunUntil(() => Level.m_time == 0, 1300);
		// Reaching 0 does not kill her at once; the state must leave play within 2000 / 16 + 60 =
		// 185 frames, and the restart costs a life, 4 to 3.
		Assert.True(Heroine.IsAlive());
		RunUntil(() => State != Game.GameState.GAME_STATE_PLAY, 2000 / 16 + 60);
		RunUntil(Playing, 600);
		Assert.Equal(3, Progress.GetLives());
	}
}
