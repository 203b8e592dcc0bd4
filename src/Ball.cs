/*
 * Defines a ground enemy that spawns facing the hero's current direction and plays an "up"
 * animation without moving. When that animation ends it switches to rolling and from then on uses
 * the ground-enemy update. Each direction change also restarts the rolling animation at the
 * mirrored frame, so the roll looks continuous after a turn.
 */
using UnityEngine;

public class Ball : GroundEnemy
{
	enum BallState
	{
		BALL_START = 0,
		BALL_ROLLING
	};
	
	BallState m_ballState;

    public Ball()
    {
    }
    
    protected override void Start()
    {
        base.Start();
		
		// The ball copies the hero's facing at spawn, so it rolls the way she was looking.
		m_direction = Game.GetGame().GetCurrentLevel().m_giana.GetDirection();
		
		m_collidesWithSoda = false;
		// Only the collectable flag is set; LevelObject.FLAG_FIREBALL has the same value.
		m_flags = LevelObject.GAMEOBJ_FLAG_COLLECTABLE;
		
		SetCollisionBox(new Rect(-32.0f, -32.0f, 64.0f, 32.0f));
		SetHeroCollisionBox(new Rect(-32.0f, -64.0f, 64.0f, 64.0f));
		
		StartAnimation ("up");
    }
    
    protected override void UpdateTimed(int delta)
    {
		// In BALL_START the transform is only synced to m_position, with no movement, until
		// AnimationEnd moves the state to BALL_ROLLING.
		switch (m_ballState)
		{
		case BallState.BALL_START:
			_UpdatePosition();
			break;
		
		case BallState.BALL_ROLLING:
			base.UpdateTimed(delta);
			break;
		}
    }
	
	protected override void ChangeDirection()
	{
		switch (m_direction)
		{
		case CharacterDirection.DIR_LEFT:
			m_direction = CharacterDirection.DIR_RIGHT;
			break;
			
		case CharacterDirection.DIR_RIGHT:
			m_direction = CharacterDirection.DIR_LEFT;
			break;
		}
		
		ProcessDirection();
	}
	
	protected override void ProcessDirection()
	{
		switch (m_direction)
		{
		case CharacterDirection.DIR_LEFT:
			MoveLeft();
			StartAnimationWithCorrectFrame("left");
			break;

		case CharacterDirection.DIR_RIGHT:
			MoveRight();
			StartAnimationWithCorrectFrame("right");
			break;
		}
	}
	
	void StartAnimationWithCorrectFrame(string animName)
	{
		// Mirrors the current frame index: with 8 frames and the current frame at 2, this gives 8
		// - 1 - 2 = 5.
		int frame = GetCurrentAnimation().GetMaxFrameNumber() - 1 - GetCurrentAnimation().GetCurrentFrameNumber();
		// Clamps the mirrored index into 0 to max-1, so a current frame number outside the range
		// still yields a valid frame.
		frame = Mathf.Min(frame, GetCurrentAnimation().GetMaxFrameNumber() - 1);
		frame = Mathf.Max(0, frame);
		StartAnimation(animName, frame);
	}
	
	public override void AnimationEnd()
	{
		switch (m_ballState)
		{
		case BallState.BALL_START:
			// This is the only transition, and it goes one way: after the "up" animation ends
			// once, the ball stays in BALL_ROLLING.
			StartAnimation(
				m_direction == CharacterDirection.DIR_RIGHT ? "right" : "left");
			m_ballState = BallState.BALL_ROLLING; 
			break;
		}
	}
};
