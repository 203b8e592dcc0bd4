/*
 * Enemy that starts falling, walks on the ground, reverses at walls and, if afraid of heights, at
 * platform edges. It stops its movement state while falling. Turns set MOVE_TURN, and the end of
 * the turn animation resets m_timeSinceTurn and resumes walking. UpdateTimed adds up time while
 * moving so that edge turns are at least m_minTimeBetweenTurns apart. SetDirection also starts
 * movement and the matching walk animation.
 */
using UnityEngine;

public class GroundEnemy : Enemy
{
	public bool m_afraidOfHeights;
	public int m_minTimeBetweenTurns;					// Minimum time between turns

	protected int m_timeSinceTurn;						// Time since last turn (to avoid bad-looking situations)
	protected bool m_countTurnTime = true;	

	protected override void Start()
	{	
		base.Start();
		
		// Set after base.Start, so the enemy drops onto the ground before walking.
		m_state = CharacterState.STATE_FALLING;
	}
	
	public override void Parse(XMLNode node)
	{
		base.Parse(node);
		
		// Direction parsing is done in Enemy so every enemy type can use it
	}
	
	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
		
		// Each update spent falling, while not inactive, clears the move state through
		// OnGroundEnemyFall.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE && (m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
			OnGroundEnemyFall();
			
		// Time adds up only while some move state is set.
		if (m_countTurnTime && m_moveState != CharacterMoveState.MOVE_NONE && m_countTurnTime)
			m_timeSinceTurn += delta;
	}
	
	protected override bool CheckCollisionsLeftRight()
	{
		// An edge turn requires all of these: active, afraid of heights, not already turning, on
		// ground, at a platform end, and the minimum time since the last turn. Returning true
		// skips the base left/right check.
		if (m_active && m_afraidOfHeights && m_moveState != CharacterMoveState.MOVE_TURN && 
			(m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND && CheckPlatformEnd() && m_timeSinceTurn >= m_minTimeBetweenTurns)
		{
			ChangeDirection();
			return true;
		}
	
		return base.CheckCollisionsLeftRight();
	}
	
	protected override void CollisionOccured(CollisionSpecs type, Vector2 position, int collisionId, CollisionBoxType cbox)
	{
		base.CollisionOccured(type, position, collisionId, cbox);
        
		// Wall hits reverse direction only while on the ground.
		if ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND)
		{
			switch(type)
			{
    			case CollisionSpecs.COLLISION_LEFT_WALL:
    			case CollisionSpecs.COLLISION_RIGHT_WALL:
    				ChangeDirection();
    				break;
			}
		}
	}
	
	protected override void SetDirection(CharacterDirection dir)
	{
		base.SetDirection(dir);
		
		// After the base sets the direction, movement and the walk animation are started to match
		// it.
		ProcessDirection();
	}
	
	protected virtual void ProcessDirection()
	{
		switch(m_direction)
		{
			case CharacterDirection.DIR_LEFT:
				MoveLeft();
				StartAnimation(Charmap.ANIM_LEFT);
			break;
			
			case CharacterDirection.DIR_RIGHT:
				MoveRight();
				StartAnimation(Charmap.ANIM_RIGHT);
				break;
		}
	}	
	
	protected virtual void ChangeDirection()
	{
		switch(m_direction)
		{
			case CharacterDirection.DIR_LEFT:
				// Only the field is flipped here. Movement in the new direction resumes through
				// AnimationEnd setting MOVE_WALK.
				m_direction = CharacterDirection.DIR_RIGHT;
			break;
		
			case CharacterDirection.DIR_RIGHT:
				m_direction = CharacterDirection.DIR_LEFT;
				break;
		}
		SetMoveState(CharacterMoveState.MOVE_TURN);
	}
	
	protected virtual void OnGroundEnemyFall()
	{
		// MOVE_NONE stops UpdateAcceleration from changing speed. The velocity itself is not
		// zeroed here.
		SetMoveState(CharacterMoveState.MOVE_NONE);
	}
	
	public override void AnimationEnd()
	{
		switch(m_moveState)
		{
		case CharacterMoveState.MOVE_TURN:
			m_timeSinceTurn = 0;
			SetMoveState(CharacterMoveState.MOVE_WALK);
			break;
		}
	}
    
    public override void OnSodaCollision(ref Vector2 pushVector)
    {
        if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
        {
            // Only the horizontal part of the push is applied, and not while inactive.
            m_sodaPushForce.x = pushVector.x * SODA_JET_PUSH_FORCE;
        }
    }
}
