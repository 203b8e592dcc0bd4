using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Dir = Character.CharacterDirection;

// The enemies of levels 1-4 and 1-6: waking, patrols, looking, stomps, contact, shots, water, the chasing
// ghost, the bouncing ball and the piranha, and the enemies' bullets.
public class EnemyTests : GameTest
{
	// Left edges of the steps before the pens in level 1-4 (enemies01), and of the bug pen's walls.
	const float BUG_STEP = 1152, BUG_PEN_LEFT = 1216, BUG_PEN_RIGHT = 1408, OWL_STEP = 3328;

	static float X
	{
		get { return Heroine.GetPosition().x; }
	}

	static bool OnGround
	{
		get { return Heroine.GetState() == Character.CharacterState.STATE_GROUND; }
	}

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	static string Anim(Component c, int sprite = 0)
	{
		return c.GetComponents<AnimSprite>()[sprite].GetCurrentAnimationName();
	}

	// Holds right until she is at x.
	static void RunTo(float x)
	{
		Do("down RightArrow");
		RunUntil(() => X >= x, 900);
	}

	// A running jump from x, held to the landing.
	static void JumpOver(float x)
	{
		RunTo(x);
		Do("down Space");
		RunUntil(() => !OnGround, 10);
		RunUntil(() => OnGround, 200);
		Do("up Space");
	}

	// Jumps onto the step whose left edge is at x and stops on it.
	static void ClimbStep(float x)
	{
		RunTo(x - 40);
		Do("down Space");
		RunUntil(() => X >= x + 13, 60);
		Do("up RightArrow");
		RunUntil(() => OnGround, 120);
		Do("up Space");
	}

	// Hits the item block near the start from below and catches the power ball.
	static void TakePowerBall()
	{
		RunTo(340);
		Do("up RightArrow", "down Space", "frames 30", "up Space");
		RunUntil(() => GameObject.Find("ball") != null && Find<Ball>("ball").GetPosition().y == 640, 200);
		Do("down RightArrow");
		RunUntil(() => Heroine.IsPunk(), 300);
	}

	// From the bug pen's step: drops in while the bug walks away, and waits to land.
	static GroundEnemy DropIntoBugPen()
	{
		GroundEnemy bug = Find<GroundEnemy>("bug");
		ClimbStep(BUG_STEP);
		RunUntil(() => bug.GetDirection() == Dir.DIR_RIGHT && bug.GetPosition().x > 1300, 900);
		Do("down RightArrow", "frames 20", "up RightArrow");
		RunUntil(() => OnGround, 60);
		return bug;
	}

	[Fact]
	public void AnEnemyWakesOnScreenThenTurnsAtWallsAndAtLedgesWhenAfraid()
	{
		PlayLevel("enemies01", "1-4");
		GroundEnemy bug = Find<GroundEnemy>("bug");
		Do("frames 60");
		Assert.Equal(Character.CharacterMoveState.MOVE_NONE, bug.GetMoveState());
		Assert.Equal(1330f, bug.GetPosition().x);

		RunTo(1100);
		Assert.True(Level.IsSpriteOnScreen(bug.gameObject));
		Assert.True(bug.GetPosition().x < 1330f);
		Do("up RightArrow");
		RunUntil(() => bug.GetDirection() == Dir.DIR_RIGHT, 300);
		Assert.InRange(bug.GetPosition().x, BUG_PEN_LEFT, BUG_PEN_LEFT + 60);
		RunUntil(() => bug.GetDirection() == Dir.DIR_LEFT, 300);
		Assert.InRange(bug.GetPosition().x, BUG_PEN_RIGHT - 60, BUG_PEN_RIGHT);

		// the bug on the floating platform (x 2304..2623) turns at both of its ends
		JumpOver(1120);
		JumpOver(1560);
		RunTo(2200);
		Do("up RightArrow");
		GroundEnemy ledge = Find<GroundEnemy>("ledgebug");
		RunUntil(() => ledge.GetDirection() == Dir.DIR_LEFT, 300);
		Assert.InRange(ledge.GetPosition().x, 2556f, 2623f);
		RunUntil(() => ledge.GetDirection() == Dir.DIR_RIGHT, 400);
		Assert.InRange(ledge.GetPosition().x, 2304f, 2356f);
		Assert.Equal(448f, ledge.GetPosition().y);
	}

	[Fact]
	public void ALookingEnemyLooksUpWhileSheJumpsOverItThenWalksOn()
	{
		PlayLevel("enemies01", "1-4");
		JumpOver(1120);
		JumpOver(1560);
		ClimbStep(OWL_STEP);
		LookingGroundEnemy owl = Find<LookingGroundEnemy>("owl");
		for (int i = 0; i < 10 && !Anim(owl).StartsWith("look_"); i++)
		{
			Do("down Space", "frames 3", "up Space");
			RunUntil(() => OnGround || Anim(owl).StartsWith("look_"), 60);
		}
		Assert.StartsWith("look_", Anim(owl));
		RunUntil(() => !Anim(owl).StartsWith("look_"), 90);
		Assert.Contains(Anim(owl), new[] { "left", "right" });
	}

	[Fact]
	public void AStompKillsTheEnemyScoresAndSheBouncesOverItsHarmlessRemains()
	{
		PlayLevel("enemies01", "1-4");
		GroundEnemy bug = Find<GroundEnemy>("bug");
		ClimbStep(BUG_STEP);
		RunUntil(() => bug.GetMoveState() == Character.CharacterMoveState.MOVE_TURN && bug.GetPosition().x < 1300, 900);
		Do("down RightArrow");
		RunUntil(() => !bug.IsAlive(), 60);
		Assert.Equal(Character.CharacterState.STATE_INACTIVE, bug.GetState());
		Assert.Equal(100u, Progress.GetScore());
		Assert.True(Progress.GetAchievementsManager().IsAchievementUnlocked(AchievementsManager.AchievementId.ACHIEVEMENT_BUG));
		Do("frames 2");
		Assert.True(Heroine.IsJumping());

		RunTo(BUG_PEN_RIGHT - 40);
		Assert.True(Heroine.IsAlive());
		Program.Quit();
		Assert.Equal(1, PlayerPrefs.GetInt("AchKills"));
	}

	[Fact]
	public void TouchingAnEnemyOtherwiseKillsHer()
	{
		PlayLevel("enemies01", "1-4");
		GroundEnemy bug = DropIntoBugPen();
		Assert.True(Heroine.IsAlive());
		RunUntil(() => !Heroine.IsAlive(), 300);
		Assert.True(bug.IsAlive());
		Assert.Equal(0u, Progress.GetScore());
	}

	[Fact]
	public void AShotKillsAShootableEnemyAndAFlyerTakesItUnhurt()
	{
		PlayLevel("enemies01", "1-4");
		TakePowerBall();
		GroundEnemy bug = DropIntoBugPen();
		Do("down LeftControl", "frames 2", "up LeftControl");
		RunUntil(() => !bug.IsAlive(), 60);
		Assert.Equal("die_left", Anim(bug));

		// over the pen's right wall, then a shot at the bee: it stops the shot above the ground and flies on
		RunTo(1370);
		Do("down Space");
		RunUntil(() => X > 1450, 60);
		Do("up RightArrow");
		RunUntil(() => OnGround, 120);
		Bee bee = Find<Bee>("bee");
		RunUntil(() => bee.GetPosition().x < 1680, 200);
		Do("up Space", "down LeftControl", "frames 2", "up LeftControl");
		Assert.True(FollowBullet<GianaShot>(X).y < 640);
		Assert.True(bee.IsAlive());
	}

	[Fact]
	public void AnEnemyThatWalksIntoWaterDrowns()
	{
		PlayLevel("enemies01", "1-4");
		JumpOver(1120);
		JumpOver(1560);
		RunTo(2400);
		Do("up RightArrow");
		GroundEnemy diver = Find<GroundEnemy>("diver");
		RunUntil(() => !diver.IsAlive(), 300);
		Assert.Equal(480f, diver.GetPosition().y);
		Assert.InRange(diver.GetPosition().x, 2950f, 3020f);
		Assert.Equal("normal_l_die_water", Anim(diver, 1));
	}

	[Fact]
	public void TheChasingGhostChasesHerAndGoesHomeWhenSheIsAway()
	{
		PlayLevel("enemies02", "1-6");
		ChasingGhost ghost = Find<ChasingGhost>("chasingghost");
		Vector2 home = ghost.GetPosition();
		RunTo(700);
		RunUntil(() => ghost.GetPosition().x > home.x + 100, 200);
		Assert.True(ghost.GetPosition().y > home.y + 40);
		RunTo(2000);
		Do("up RightArrow");
		RunUntil(() => ghost.GetPosition().x == home.x && ghost.GetPosition().y == home.y, 600);
		Assert.True(Heroine.IsAlive());
	}

	[Fact]
	public void TheBouncingBallAndThePiranhaKeepTheirRhythm()
	{
		PlayLevel("enemies01", "1-4");
		JumpOver(1120);
		JumpOver(1560);
		JumpOver(3296);
		JumpOver(3856);
		JumpOver(4384);
		RunTo(4936);
		Do("up RightArrow");
		BouncingBall ball = Find<BouncingBall>("bouncingball");
		Piranha piranha = Find<Piranha>("piranha");
		List<int> landings = new List<int>();
		List<int> tops = new List<int>();
		float ballTop = 640, fishTop = 700;
		string lastBall = "", lastFish = "";
		for (int frame = 0; frame < 700; frame++)
		{
			Do("frames 1");
			ballTop = Mathf.Min(ballTop, ball.GetPosition().y);
			fishTop = Mathf.Min(fishTop, piranha.GetPosition().y);
			if (Anim(ball) == "end_down" && lastBall != "end_down")
			{
				landings.Add(frame);
			}
			if (Anim(piranha) == "turn" && lastFish != "turn")
			{
				tops.Add(frame);
			}
			if (Anim(piranha) == "invisible")
			{
				Assert.False(piranha.IsColliding());
			}
			lastBall = Anim(ball);
			lastFish = Anim(piranha);
		}
		Assert.Equal(440f, ballTop);
		Assert.Equal(440f, fishTop);
		Assert.True(landings.Count >= 4 && tops.Count >= 3);
		Assert.Single(landings.Zip(landings.Skip(1), (a, b) => b - a).Distinct());
		Assert.InRange(tops.Zip(tops.Skip(1), (a, b) => b - a).Max() - tops.Zip(tops.Skip(1), (a, b) => b - a).Min(), 0, 1);
		Assert.True(Heroine.IsAlive());
	}

	// The objects of class T in the level (not the prefab templates, which have no parent).
	static IEnumerable<T> Live<T>() where T : Component
	{
		return Engine.Objects().Where(go => go.transform.parent != null).Select(go => go.GetComponent<T>()).Where(c => c != null);
	}

	// Follows the next bullet of class T made right of x from its creation to its end; returns where it ended.
	static Vector2 FollowBullet<T>(float x) where T : LevelObject
	{
		T bullet = null;
		RunUntil(() => (bullet = Live<T>().FirstOrDefault(b => b.GetPosition().x > x)) != null, 400);
		Vector2 last = bullet.GetPosition();
		RunUntil(() =>
		{
			if (bullet)
			{
				last = bullet.GetPosition();
			}
			return !bullet;
		}, 400);
		return last;
	}

	[Fact]
	public void KillerBeeOwlAndEyeBulletsEndOnWallsAndHurtHer()
	{
		PlayLevel("enemies02", "1-6");
		RunTo(2342);
		Do("up RightArrow");
		Vector2 drop = FollowBullet<KillerBeeBullet>(0);
		Assert.InRange(drop.y, 640f, 650f);

		// the up-down bee shoots away from her, into the wall at x 3616
		RunTo(3200);
		Do("up RightArrow");
		Vector2 shot = FollowBullet<KillerBeeBullet>(3400);
		Assert.InRange(shot.x, 3600f, 3630f);

		// the owl's rock lands in front of her; the eye aims at her
		JumpOver(3350);
		Do("up RightArrow");
		Vector2 rock = FollowBullet<KillerOwlBullet>(0);
		Assert.InRange(rock.y, 640f, 650f);
		Assert.True(rock.x > X + 40);
		Assert.True(Heroine.IsAlive());
		JumpOver(4034);
		RunTo(4944);
		RunUntil(() => Live<KillerEyeBullet>().Any(), 300);
		RunUntil(() => !Heroine.IsAlive(), 60);
	}
}
