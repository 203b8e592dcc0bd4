using System.Linq;
using UnityEngine;
using Xunit;

// The on-screen pad on Android, in level 1-7 "exits01": touches are clicks and drags.
public class TouchTests : GameTest
{
	static float X
	{
		get { return Heroine.GetPosition().x; }
	}

	static float Y
	{
		get { return Heroine.GetPosition().y; }
	}

	// A saved punk profile, started as Android, playing 1-7 once the screen has faded in.
	static void PlayAsPunk()
	{
		PlayerPrefs.SetInt("Init", 1);
		PlayerPrefs.SetString("LanguageCode", "de");
		PlayerPrefs.SetInt("NumLives", 5);
		PlayerPrefs.SetInt("IsPunk", 1);
		Restart(android: true);
		PlayLevel("exits01", "1-7");
		RunUntil(() => !Game.GetGame().IsFading(), 100);
	}

	// A tap on the right half: a jump, landed again.
	static void Jump()
	{
		Do("press 700 400", "frames 15", "release 700 400");
		RunUntil(() => Heroine.GetState() == Character.CharacterState.STATE_GROUND, 100);
	}

	[Fact]
	public void ThePadWalksJumpsFiresAndPauses()
	{
		PlayAsPunk();
		Assert.True(IsShown("DPadPause"));
		Assert.True(IsShown("DPadFire"));

		Do("press 200 600", "move 260 600", "frames 20");
		Assert.True(Level.IsWalkingRight());
		Assert.True(IsShown("DPadBall"));
		Do("release 260 600", "frames 30");
		Assert.False(Level.IsWalkingRight());
		Assert.True(X > 150);

		Do("press 700 400", "frames 10");
		Assert.True(Y < 600);
		Do("release 700 400", "frames 60");

		Do("press 900 700");
		RunUntil(() => Engine.Objects().Any(go => go.name.StartsWith("gianashot_")), 60);
		Do("release 900 700", "frames 60");

		Do("click 50 50");
		RunUntil(() => State == Game.GameState.GAME_STATE_PAUSE_MENU, 100);
		Assert.True(Game.GetGame().IsPaused());
	}

	// The gamepad's fire button holds fire until it is let go, and a tap on the fire zone whose
	// press and release both come before the pad's update leaves no fire held.
	[Fact]
	public void TheFireButtonHoldsFireAndAQuickTapLeavesNoneHeld()
	{
		PlayAsPunk();
		DPadController pad = GameObject.Find("DPadController").GetComponent<DPadController>();
		Do("down JoystickButton3", "frames 10");
		Assert.True(pad.IsKeyActive(DPadKey.KEY_FIRE));
		Do("up JoystickButton3", "frames 2");
		Assert.False(pad.IsKeyActive(DPadKey.KEY_FIRE));

		Vector2 fire = new Vector2(900, 700);
		pad.IncomingEvent(TouchEvent.TOUCH_EVENT_BEGIN, fire, fire, 1);
		pad.IncomingEvent(TouchEvent.TOUCH_EVENT_RELEASE, fire, fire, 1);
		Do("frames 2");
		Assert.False(pad.IsKeyActive(DPadKey.KEY_FIRE));
	}

	[Fact]
	public void TheSodaAndGumButtonsUseTheCollectedGadgets()
	{
		PlayAsPunk();
		Do("press 200 600", "move 260 600", "frames 18", "release 260 600", "frames 20");
		Jump();
		Assert.True(IsShown("DPadSoda"));
		Do("click 830 100");
		RunUntil(() => GameObject.Find("SodaJet") != null, 60);
		Assert.False(Game.GetGame().IsKeyVisible(5));
		Do("frames 400");

		Do("press 200 600", "move 260 600");
		RunUntil(() => X > 384, 100);
		Do("release 260 600", "frames 30");
		Jump();
		Assert.True(IsShown("DPadGum"));
		Do("click 950 100", "frames 5");
		Assert.False(Game.GetGame().IsKeyVisible(4));
		Assert.True(Progress.GetAchievementsManager().IsAchievementUnlocked(AchievementsManager.AchievementId.ACHIEVEMENT_BUBBLE_HEAD));
	}
}
