/*
 * Player character that turns input calls into move states, changes horizontal speed per move
 * state and picks animations on state and move-state changes. Each update first applies any bounce
 * queued by a stomp, then runs the base update and acceleration. It then tests overlaps against
 * the object list from SetGameObjects, advances the damage blink and scans the collision layer for
 * collectables. An enemy contact either kills the enemy from above and queues a bounce, or starts
 * the blink through DeadlyCollision. UpdateScore, OnHeroEvent, CollectOccured and the look methods
 * are empty here for subclasses to fill.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hero : Character
{
	/// <summary>
	/// Events passed to OnHeroEvent. A stomp raises both kill events, and the following update
	/// raises the bounce event.
	/// </summary>
	public enum HeroEvent
	{
		HERO_EVENT_ENEMY_KILLED = 0,
		HERO_EVENT_ENEMY_KILLED_BY_JUMP,
		HERO_EVENT_BOUNCE_OFF_ENEMY
	};

	protected enum LookDirection
	{
		LOOK_NONE = 0,
		LOOK_UP,
		LOOK_DOWN
	};
	
	/// <summary>
	/// Bits in m_heroState, tested and cleared independently.
	/// </summary>
	protected const int HERO_DEFAULT = 0;
	protected const int HERO_BLINKING = 1;		// Blinking after deadly collision
	protected const int HERO_BOUNCE_JUMP = 2;	// Flag to perform another jump on enemy's head
	
	private const int MAX_JUMP_ON_ENEMY_PIXELS_TOLERANCE = 12;	// It will only count as jump if the hero's bottom is no more than this number of pixels below the enemy's top
	
	private const int HERO_BLINK_FRAME_TIME = 800;		// Blink frame change time
	private const int HERO_BLINK_FULL_TIME = 4000;		// Blink full time
	
	/// <summary>
	/// Margins in pixels added around the collision box by CheckCollectables.
	/// </summary>
	private const int HERO_COLLECT_RANGE_Y = 30;
	private const int HERO_COLLECT_RANGE_X = 10;
	
	/// <summary>
	/// Per-ms rates used in UpdateTimed. The matching constants below hold the same default values.
	/// </summary>
	protected float m_accelerationRate = 1.2f;
	protected float m_slowdownRate = 3.4f;
	protected float m_turnRate = 0.8f;

    protected const float ACCELERATION_RATE             = 1.2f;
    protected const float SLOWDOWN_RATE                 = 3.4f;
    protected const float TURN_RATE                     = 0.8f;

    protected const float BUBBLE_ACCELERATION_RATE      = 0.1f;
    protected const float BUBBLE_SLOWDOWN_RATE          = 0.05f;
    protected const float BUBBLE_TURN_RATE              = 0.2f;
	protected int m_heroState;
	
	protected LookDirection m_lookDir;
	protected int m_lookOffset;
	
	protected int m_bounceCount;											// Counter for bouncing off the heads of enemies. It's only for visual effects purpose (make things show mario-like)
			
	private long m_blinkFrameStart, m_blinkStart;										// System timers
	
	protected bool m_blink;													// Draw blinking after deadly collision
	protected bool m_actionKeyActive;										// Is action key active - aka. the Jump key

	/// <summary>
	/// Scanned by CheckCollisionsWithGameObjects. It must be set through SetGameObjects before the
	/// hero first collides, because a foreach over a null list throws.
	/// </summary>
	private List< LevelObject > m_gameObjects;
	
	protected override void Start()
	{
		base.Start();
		m_rebounding = false;
	}
	
	public void SetGameObjects(List< LevelObject > list)
	{
		m_gameObjects = list;
	}
	
	protected override void UpdateTimed(int delta)
	{
		// HACK: This is hack for hero to jump on eneny's skull
		if ((m_heroState & HERO_BOUNCE_JUMP) == HERO_BOUNCE_JUMP)
		{
			m_bounceCount++;
			OnHeroEvent(Hero.HeroEvent.HERO_EVENT_BOUNCE_OFF_ENEMY);
			
			SetState(CharacterState.STATE_JUMPING);
			m_jumpState = CharacterJumpState.JUMP_START;
			
			// Holding the jump key gives a full jump on the bounce, otherwise a short -180 hop.
			// Gravity is set for the jump as well.
			m_currentJumpVelocity = m_actionKeyActive ? -m_startJumpVelocity : -180;
			m_gravity = 1600;
			
			// The flag is cleared so each stomp gives exactly one bounce.
			m_heroState &= ~HERO_BOUNCE_JUMP;
		}
					
		base.UpdateTimed(delta);
		
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			switch(m_moveState)
			{
				case CharacterMoveState.MOVE_WALK:
					// Hero rates are not scaled by 0.6 like Enemy's: with delta 16 and rate 1.2,
					// speed grows by 19.2 per update until capped, then MOVE_RUN starts.
					m_horizontalVelocity += delta * m_accelerationRate;
					if (m_horizontalVelocity > m_maxHorizontalVelocity)
					{
						m_horizontalVelocity = m_maxHorizontalVelocity;
						SetMoveState(CharacterMoveState.MOVE_RUN);
					}
					break;
				
				case CharacterMoveState.MOVE_TURN:
					// A turn slows at the turn rate. When speed drops below zero, the direction
					// flips and walking starts again from zero.
					m_horizontalVelocity -= delta * m_turnRate;
					if (m_horizontalVelocity < 0)
					{
						m_horizontalVelocity = 0;
						m_direction = (m_direction == CharacterDirection.DIR_LEFT ? CharacterDirection.DIR_RIGHT : CharacterDirection.DIR_LEFT);
						SetMoveState(CharacterMoveState.MOVE_WALK);
					}
					break;
				
				case CharacterMoveState.MOVE_RUN:
					// Running only clamps the speed and keeps MOVE_RUN.
					m_horizontalVelocity += delta * m_accelerationRate;
					if (m_horizontalVelocity > m_maxHorizontalVelocity)
					{
						m_horizontalVelocity = m_maxHorizontalVelocity;
					}
					break;
				
				case CharacterMoveState.MOVE_SLOWDOWN:
					m_horizontalVelocity -= delta * m_slowdownRate;
					if (m_horizontalVelocity <= 0)
					{
						m_horizontalVelocity = 0;
						SetMoveState(CharacterMoveState.MOVE_NONE);
					}
					break;
			}
		}


		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			// Object overlaps are tested after movement. CheckGravity also calls this test.
			CheckCollisionsWithGameObjects();
		}
	
		if ((m_heroState & HERO_BLINKING) == HERO_BLINKING)
		{
			// m_blinkFrameStart restarts every 800 ms to drive the fade. m_blinkStart keeps the hit
			// time and ends blinking after 4000 ms.
			if (Util.GetSystemTime() - m_blinkFrameStart >= HERO_BLINK_FRAME_TIME)
			{
				m_blinkFrameStart = Util.GetSystemTime();
			}
			
			if (Util.GetSystemTime() - m_blinkStart >= HERO_BLINK_FULL_TIME)
			{
				m_blink = false;
				ResetColor();
				m_heroState &= ~HERO_BLINKING;
			}
		}
					
		// Collectables are scanned on every update, even while inactive.
		CheckCollectables();
		
		if (m_blink)
		{
			// val goes from 0 to -1 across each 800 ms frame, so abs(1 + 2val) falls from 1 to 0
			// and back to 1. At 200 ms it is 0.5, giving grey 0.25 with alpha 0.5.
			float val = (float)(m_blinkFrameStart - Util.GetSystemTime())/HERO_BLINK_FRAME_TIME;
			val = Mathf.Abs(1 + val * 2);
			
			SetColor(new Color(0.5f * val, 0.5f * val, 0.5f * val, val * 1));
		}
		
	}

	protected override void CollisionOccured(CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox)
	{
		base.CollisionOccured(specs, position, collisionId, cbox);
	}
	
	protected virtual void Respawn(Vector2 position, CharacterDirection dir)
	{
		// Puts the hero back at a position standing still, and clears death, bounce and blink
		// state.
		m_position = position;
		m_direction = dir;
		SetState(CharacterState.STATE_GROUND);
		SetMoveState(CharacterMoveState.MOVE_NONE);
		m_jumpState = CharacterJumpState.JUMP_NONE;
		m_heroState = HERO_DEFAULT;
		
		m_dead = false;
		m_blink = false;
		ResetColor();
	}
	
	protected virtual void CollectOccured(LevelObject gameObject)
	{
		
	}
	
	public override void MoveLeft()
	{
		// Input is ignored while inactive.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			if (m_direction == CharacterDirection.DIR_RIGHT)	// Turn around if going right
			{
				// Pressing away from the current direction clears m_blocked, so the hero can leave
				// a wall.
				m_blocked = false;
			}
		
			// A skidding turn happens only while running or slowing down to the right. Otherwise
			// the facing changes at once.
			if (m_direction == CharacterDirection.DIR_RIGHT && (m_moveState == CharacterMoveState.MOVE_SLOWDOWN || m_moveState == CharacterMoveState.MOVE_RUN))
			{
				SetMoveState(CharacterMoveState.MOVE_TURN);
			}
			else	// If not turning just make sure we are going left
			{
				m_direction = CharacterDirection.DIR_LEFT;
				if (!m_blocked)
					SetMoveState(CharacterMoveState.MOVE_WALK);
			}
		}
	}
	
	public override void MoveRight()
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			if (m_direction == CharacterDirection.DIR_LEFT)	// Turn around if going left
			{
				m_blocked = false;
			}
		
			if (m_direction == CharacterDirection.DIR_LEFT && (m_moveState == CharacterMoveState.MOVE_SLOWDOWN || m_moveState == CharacterMoveState.MOVE_RUN))
			{
				SetMoveState(CharacterMoveState.MOVE_TURN);
			}
			else	// If not turning just make sure we are going right
			{
				m_direction = CharacterDirection.DIR_RIGHT;
				if (!m_blocked)
					SetMoveState(CharacterMoveState.MOVE_WALK);
			}
		}
	}
	
	public override void MoveStop()
	{
		// Releasing input slows the hero down rather than stopping at once, and only if it was
		// moving.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE && m_moveState != CharacterMoveState.MOVE_NONE)
			SetMoveState(CharacterMoveState.MOVE_SLOWDOWN);
	}
	
	protected override void UpdateStateChanges()
	{
		// While inactive, pending state changes are not applied and m_state stays unchanged.
		if ((m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)
			return;
	
		if (m_state != m_newState)
		{
			switch(m_state)
			{
				case CharacterState.STATE_FALLING:
				case CharacterState.STATE_JUMPING:
					switch(m_newState)
					{
						// Landing resets the bounce count, jump state and slide counters, then
						// picks a ground animation from the move state.
						case CharacterState.STATE_GROUND:
							m_bounceCount = 0;
							m_jumpState = CharacterJumpState.JUMP_NONE;
							
							m_slideLeftCounter = 0;
							m_slideRightCounter = 0;
							
							switch(m_moveState)
							{
								case CharacterMoveState.MOVE_WALK:
								case CharacterMoveState.MOVE_SLOWDOWN:
									StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_LEFT : Charmap.ANIM_RIGHT);
									break;
								
								case CharacterMoveState.MOVE_RUN:
									StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_RUN_LEFT : Charmap.ANIM_RUN_RIGHT);
									break;
								
								default:
									StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_STAND_LEFT : Charmap.ANIM_STAND_RIGHT);
									break;
							}
							break;
						
						case CharacterState.STATE_JUMPING:
							break;
							
						// A fall that begins from a jump plays the obstacle fall-start animation.
						case CharacterState.STATE_FALLING:
							StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_FALL_START_OBSTACLE_LEFT : Charmap.ANIM_FALL_START_OBSTACLE_RIGHT);
							break;
					}
					break;
					
				case CharacterState.STATE_GROUND:
					if (m_newState == CharacterState.STATE_JUMPING)
					{
						StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_JUMP_START_LEFT : Charmap.ANIM_JUMP_START_RIGHT);
						m_jumpState = CharacterJumpState.JUMP_START;
					}
					break;
			}
			
			if (m_newState == CharacterState.STATE_FALLING)
			{
				// Starting to fall clears m_blocked.
				m_blocked = false;
			}
		
			m_state = m_newState;
		}
	}
	
	protected override bool CheckGravity()
	{
		bool value = base.CheckGravity();
		
		// Adds an object overlap test after each gravity step.
		CheckCollisionsWithGameObjects();
		
		return value;
	}
	
	protected override void UpdateMoveStateChanges()
	{
		if (m_moveState != m_newMoveState)
		{
			// Ground animations are chosen only outside a jump. During a jump, any move-state
			// change restarts the animation for the current jump state.
			if (m_jumpState == CharacterJumpState.JUMP_NONE)
			{
				switch(m_moveState)
				{
					case CharacterMoveState.MOVE_NONE:
						if (m_newMoveState == CharacterMoveState.MOVE_WALK && m_state == CharacterState.STATE_GROUND && !m_blocked)
							StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_LEFT : Charmap.ANIM_RIGHT);
						break;
					
					case CharacterMoveState.MOVE_SLOWDOWN:
						switch(m_newMoveState)
						{
							case CharacterMoveState.MOVE_TURN:
								// The turn animation is named for the new facing: a hero facing
								// right plays ANIM_TURN_LEFT.
								StartAnimation(m_direction == CharacterDirection.DIR_RIGHT ? Charmap.ANIM_TURN_LEFT : Charmap.ANIM_TURN_RIGHT);
								break;
								
							case CharacterMoveState.MOVE_NONE:
								if (m_state == CharacterState.STATE_GROUND)	
									StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_STAND_LEFT : Charmap.ANIM_STAND_RIGHT);
								break;
								
							case CharacterMoveState.MOVE_RUN:
								if (m_state == CharacterState.STATE_GROUND)
									StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_RUN_LEFT : Charmap.ANIM_RUN_RIGHT);
								break;
								
							case CharacterMoveState.MOVE_WALK:
								if (m_state == CharacterState.STATE_GROUND)
								StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_LEFT : Charmap.ANIM_RIGHT);
								break;
						}
						break;
					
					case CharacterMoveState.MOVE_WALK:
						switch(m_newMoveState)
						{
							case CharacterMoveState.MOVE_NONE:
								if (m_state == CharacterState.STATE_GROUND)	
									StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_STAND_LEFT : Charmap.ANIM_STAND_RIGHT);
									
								break;
								
							case CharacterMoveState.MOVE_RUN:
								if (m_state == CharacterState.STATE_GROUND) 
									StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_RUN_LEFT : Charmap.ANIM_RUN_RIGHT);
						
								break;
						}
						break;
					
					case CharacterMoveState.MOVE_RUN:
						if (m_state == CharacterState.STATE_GROUND)
						{
							switch(m_newMoveState)
							{
								case CharacterMoveState.MOVE_WALK:
								case CharacterMoveState.MOVE_SLOWDOWN:
									StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_LEFT : Charmap.ANIM_RIGHT);
									break;
								
								case CharacterMoveState.MOVE_NONE:
									StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_STAND_LEFT : Charmap.ANIM_STAND_RIGHT);
									break;
							}
						}
						break;
					
					case CharacterMoveState.MOVE_TURN:
						// After a turn, any new move state except MOVE_NONE plays the walk
						// animation while on the ground.
						if (m_newMoveState != CharacterMoveState.MOVE_NONE && m_state == CharacterState.STATE_GROUND)
							StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_LEFT : Charmap.ANIM_RIGHT);
						break;
					
					default:
						break;
				}
			}
			else	// JUMP
			{
				switch(m_jumpState)
				{
					case CharacterJumpState.JUMP_START:
						StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_JUMP_START_LEFT : Charmap.ANIM_JUMP_START_RIGHT);
						break;
						
					case CharacterJumpState.JUMP_LOOP:
						StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_JUMP_LOOP_LEFT : Charmap.ANIM_JUMP_LOOP_RIGHT);
						break;
						
					case CharacterJumpState.JUMP_FALL_START:
						StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_FALL_START_LEFT : Charmap.ANIM_FALL_START_RIGHT);
						break;
						
					case CharacterJumpState.JUMP_FALL_START_OBSTACLE:
						StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_FALL_START_OBSTACLE_LEFT : Charmap.ANIM_FALL_START_OBSTACLE_RIGHT);
						break;
						
					case CharacterJumpState.JUMP_FALL_LOOP:
						StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? Charmap.ANIM_FALL_LOOP_LEFT : Charmap.ANIM_FALL_LOOP_RIGHT);
						break;
				}	
			}					
					
			m_moveState = m_newMoveState;
		}
	}
	
	private void CheckCollisionsWithGameObjects()
	{
		// No overlap test while the hero itself has collision off.
		if (!IsColliding())
			return;

		// Transform hero collision box to world coordinates
		m_collisionRect = m_collisionBox;
		// m_collisionRect stays in world coordinates after this, and CollisionWithGameObject reads
		// it for the stomp test.
		m_collisionRect.x += m_position.x;
		m_collisionRect.y += m_position.y;

		foreach (LevelObject gameObject in m_gameObjects)
		{
			// Null entries and objects with collision off are skipped.
			if (gameObject == null)
				continue;

			if (gameObject.IsColliding())
			{
				// Each object gives a separate box for hero tests, moved by its position into
				// world space.
				Rect rect = gameObject.GetHeroCollisionBox();
				
				// Transform object collision box to world coordinates
				rect.x += gameObject.GetPosition().x;
				rect.y += gameObject.GetPosition().y;
				
				if (Util.RectsIntersect(m_collisionRect, rect))
				{
					CollisionWithGameObject(gameObject, rect);
				}
			}
		}
	}
	
	protected virtual void CollisionWithGameObject(LevelObject gameObject, Rect gameObjectRect)
	{
		int gameObjectFlags = gameObject.GetFlags();
		
		if ((gameObjectFlags & LevelObject.GAMEOBJ_FLAG_ENEMY) == LevelObject.GAMEOBJ_FLAG_ENEMY)
		{
			int enemyFlags = gameObject.GetOtherFlags();
			Vector2 enemyPos = gameObject.GetPosition();
			
			// A stomp needs the jump flag and an enemy position with larger y than the hero's.
			if ((enemyFlags & Enemy.ENEMY_FLAG_KILLABLE_BY_JUMP) == Enemy.ENEMY_FLAG_KILLABLE_BY_JUMP && enemyPos.y > m_position.y)	// Hero's current moving position (may be = speed * delta)
			{
				// Hero bottom minus enemy top. Example: hero y 100, height 32 gives bottom 132. An
				// enemy top at 122 gives 10, within 12, so it is a stomp. An enemy top at 118
				// gives 14, so the hero is hurt.
				int collisionOffset = (int)(m_collisionRect.y + m_collisionRect.height - gameObjectRect.y);
				
				if (collisionOffset <= MAX_JUMP_ON_ENEMY_PIXELS_TOLERANCE)	// If Hero lands on enemy's top
				{
					gameObject.SendMessage(Character.CHAR_MSG_DEAD, Character.CHAR_MSG_DEAD_JUMPED);
					
					UpdateScore(100);
					OnHeroEvent(Hero.HeroEvent.HERO_EVENT_ENEMY_KILLED);
					OnHeroEvent(Hero.HeroEvent.HERO_EVENT_ENEMY_KILLED_BY_JUMP);
					
					// The bounce is applied at the start of the next UpdateTimed. Returning here
					// skips the collectable check and CollisionWithHero.
					m_heroState |= HERO_BOUNCE_JUMP;
					return;
				}
			}
				
			// Any other enemy contact hurts the hero.
			DeadlyCollision(LETHAL_PARAM_NORMAL);
		}
		
		if ((gameObjectFlags & LevelObject.GAMEOBJ_FLAG_COLLECTABLE) == LevelObject.GAMEOBJ_FLAG_COLLECTABLE)
		{
			CollectOccured(gameObject);
		}
		
		// Every overlap that is not a stomp notifies the object.
		gameObject.CollisionWithHero();
	}
	
	private void CheckCollectables()
	{		
		int startX = (int)(m_position.x + m_collisionBox.x);
		int startTestX = startX - HERO_COLLECT_RANGE_X;
		
		// Example: position (100,200), box x 4, y -40, width 24. Then startX 104, startTestX 94,
		// endX 118, endTestX 138, startY 199, startTestY 229, endY 160, endTestY 130. Rows 229
		// down to 131 and columns 94 to 137 are scanned, with the inner zone at x 104..118 and y
		// 160..199.
		int endX = (int)(startTestX + m_collisionBox.width);
		int endTestX = endX + HERO_COLLECT_RANGE_X + 10;
		
		startX = Mathf.Max(0, startX);
		endX = Mathf.Min(m_collisionLayerWidth - 1, endX);
		startTestX = Mathf.Max(0, startTestX);
		endTestX = Mathf.Min(m_collisionLayerWidth - 1, endTestX);
		
		int startY = (int)(m_position.y -1);
		int startTestY = startY + HERO_COLLECT_RANGE_Y;
		
		int endY = (int)(m_position.y + m_collisionBox.y);
		int endTestY = endY - HERO_COLLECT_RANGE_Y;
		
		startY = Mathf.Min(m_collisionLayerHeight - 1, startY);
		endY = Mathf.Max(0, endY);
		startTestY = Mathf.Min(m_collisionLayerHeight - 1, startTestY);
		endTestY = Mathf.Max(0, endTestY);

		CollisionHandler collision = CollisionHandler.Instance;

		bool testBreakY = false;	
		bool testBreakX = false;
	
		for (int j = startTestY; j > endTestY; j--)
		{
			testBreakY = (j <= startY && j >= endY);
			for (int i = startTestX; i < endTestX; i++)
			{
				// A nonzero cell without the Collide bit counts as a collectable.
				if (collision.GetCollision(i, j) != 0 && ((collision.GetCollision(i, j) & (int)CollisionType.Collide) != (int)CollisionType.Collide))
				{
					// Margin hits are reported as CBOX_EXTENDED and the scan continues. The first
					// inner-zone hit is reported as CBOX_CORE and ends the scan.
					testBreakX = testBreakY && i >= startX && i <= endX;
					
					CollisionOccured(CollisionSpecs.COLLISION_COLLECTABLE, new Vector2(i, j), collision.GetCollision(i, j), testBreakX ? CollisionBoxType.CBOX_CORE : CollisionBoxType.CBOX_EXTENDED);
					
					if (testBreakX)
						return;
				}
			}
		}
	}
	
	protected virtual void UpdateScore(int score)
	{
	}
	
	public virtual void OnHeroEvent(HeroEvent heroEvent)
	{
	}
	
	public int GetLookOffset()
	{
		return m_lookOffset;
	}
	
	public bool IsJumping()
	{
		// Falling counts as jumping too.
		return ((m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING ||
				(m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING);
	}
	
	public virtual void DeadlyCollision(int param)
	{
		// A hit while already blinking changes nothing, so the blink is not restarted. This class
		// does not kill the hero here.
		if ((m_heroState & HERO_BLINKING) != HERO_BLINKING)
		{
			m_heroState |= HERO_BLINKING;
			m_blink = true;
			m_blinkFrameStart = Util.GetSystemTime();
			m_blinkStart = m_blinkFrameStart;
		}
	}
	
	public virtual void LookUp(int move)
	{
	}
	
	public virtual void LookDown(int move)
	{
	}
	
	public virtual void LookEnd()
	{
	}
}
