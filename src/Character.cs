/*
 * Moves a platform character through a per-pixel collision layer read from CollisionHandler. The
 * layer's width and height are cached in Awake and clamp almost every probe. UpdateTimed takes a
 * one-shot soda push, then runs delta small steps, each scaled by TIME_SCALE_FACTOR. Each step
 * applies falling and jumping, checks ceilings while rising and walls while moving, and unless
 * still rising ends with CheckGravity, which finds ground or starts a fall. State changes go
 * through SetState and SetMoveState, which apply at once and start animations. Wall, ceiling and
 * ground hits are reported through CollisionOccured.
 */
using UnityEngine;

public class Character : LevelObject
{
	/// <summary>
	/// Each value is a separate bit and is mostly tested with masks, but SetState assigns one
	/// value, and JumpStart, JumpStop and UpdateMoveStateChanges compare with ==.
	/// </summary>
	public enum CharacterState
	{
		STATE_GROUND = 1,
		STATE_FALLING = 2,
		STATE_JUMPING = 4,
		STATE_INACTIVE = 8
	}

	public enum CharacterMoveState
	{
		MOVE_NONE,
		MOVE_WALK,
		MOVE_RUN,
		MOVE_SLOWDOWN,
		MOVE_TURN
	}

	public enum CharacterDirection
	{
		DIR_LEFT,
		DIR_RIGHT
	}

	public enum MessageParam
	{
		PARAM_DIE_NONE,
		PARAM_DIE_WATER,
		PARAM_DIE_FIRE,
		PARAM_DIE_COLLISION,
		PARAM_DIE_FALL,
		PARAM_DIE_BULLET
	}

	public enum MessageType
	{
		MESSAGE_NONE,
		MESSAGE_DIE
	}

	public enum Side
	{
		LEFT,
		RIGHT
	}

	public enum CharacterJumpState
	{
		JUMP_NONE,
		JUMP_START,
		JUMP_LOOP,
		JUMP_FALL_START,
		JUMP_FALL_START_OBSTACLE,
		JUMP_FALL_LOOP
	}

	public const int CHAR_MSG_DEAD = 1;
	public const int CHAR_MSG_DEAD_WATER = 1;
	public const int CHAR_MSG_DEAD_JUMPED = 3;
	public const int CHAR_MSG_DEAD_CRUSH = 4;
	public const int CHAR_MSG_ATTACKED = 5;

	/// <summary>
	/// Wall and ceiling probes start this many rows below the box top, so the top 8 rows of the box
	/// never block.
	/// </summary>
	private const int IGNORE_TOP_BLOCK_COLLISION_ROWS = 8;

	private const int MAX_RUNNABLE_COLLISION_PIXELS = 8;

	/// <summary>
	/// CorrectPosition searches at most this many rows above the row under the box.
	/// </summary>
	private const int MAX_CORRECT_POSITION_LIFT = 8;

	/// <summary>
	/// Margin passed to CorrectPosition when a fall ends on ground. It narrows the scanned columns
	/// on each side.
	/// </summary>
	private const int FALL_CORRECT_POSITION_MARGIN = 6;

	/// <summary>
	/// Width of the corner strips scanned by CheckCollisionsTop. It is used only when the character
	/// is not on a MIN_TILE_SIZE column.
	/// </summary>
	private const int MAX_IGNORE_TOP_COLLISION_PIXELS = 16;

	/// <summary>
	/// Number of corner slides allowed per side before that side's counter is set to -1.
	/// </summary>
	private const int MAX_SLIDES = 2;

	private const int MIN_TILE_SIZE = 32;

	/// <summary>
	/// Turns per-second velocities into per-step offsets, e.g. 360 * 0.001 = 0.36 pixels per step.
	/// </summary>
	private const float TIME_SCALE_FACTOR = 0.001f;

	public CharacterDirection m_direction = CharacterDirection.DIR_RIGHT;

	public float m_maxHorizontalVelocity = 360f;

	/// <summary>
	/// Selects the slope-climbing branch of CheckCollisionsLeftRight. It also lets CorrectPosition
	/// stand on Slope pixels.
	/// </summary>
	public bool m_canWalkSlope = true;

	/// <summary>
	/// Cap for m_currentFallingVelocity. Also the divisor of the fall-speed ratio that picks fall
	/// animations.
	/// </summary>
	protected float m_maxFallingVelocity = 1200f;

	/// <summary>
	/// Gravity in use, shared by falling and jumping. JumpStart replaces it with m_jumpGravity, and
	/// the start of a fall replaces it with m_fallingGravity.
	/// </summary>
	protected float m_gravity = 2000f;

	protected float m_fallingGravity = 1400f;

	protected float m_startJumpVelocity = 1140f;

	protected float m_jumpGravity = 2400f;

	/// <summary>
	/// JumpStop limits upward speed to this, which shortens a jump when it is released early.
	/// </summary>
	protected float m_abortJumpVelocity = 200f;

	protected CharacterState m_state = CharacterState.STATE_GROUND;

	/// <summary>
	/// Target state read by UpdateStateChanges. SetState writes it and applies it in the same call.
	/// </summary>
	protected CharacterState m_newState = CharacterState.STATE_GROUND;

	protected float m_horizontalVelocity = 0f;

	protected float m_currentFallingVelocity = 0f;

	/// <summary>
	/// Initial falling speed when a fall does not follow a descending jump.
	/// </summary>
	protected float m_startFallingVelocity = 0f;

	/// <summary>
	/// Negative means upward, since y grows downward. JumpStart sets it to -m_startJumpVelocity,
	/// and each step adds m_gravity.
	/// </summary>
	protected float m_currentJumpVelocity = 0f;

	protected CharacterMoveState m_moveState = CharacterMoveState.MOVE_NONE;

	protected CharacterMoveState m_newMoveState = CharacterMoveState.MOVE_NONE;

	protected CharacterJumpState m_jumpState = CharacterJumpState.JUMP_NONE;

	/// <summary>
	/// While true, the jump and fall animations are not started. The jump states still advance.
	/// </summary>
	protected bool m_isShooting = false;

	protected int m_collisionLayerWidth = 0;

	protected int m_collisionLayerHeight = 0;

	/// <summary>
	/// Raw collision value of the pixel last found under the feet. 0 means no ground, and a change
	/// raises a bottom-wall event in CheckGravity.
	/// </summary>
	protected int m_currentGroundCollisionId = 0;

	/// <summary>
	/// Extra columns on each side used only by the fallback probe of CheckGround.
	/// </summary>
	protected int m_groundCollisionBoxAdd = 0;

	/// <summary>
	/// Set when a wall stops a grounded walk. JumpStart clears it.
	/// </summary>
	protected bool m_blocked = false;

	protected bool m_dead = false;

	/// <summary>
	/// While true, a wall hit does not stop horizontal movement.
	/// </summary>
	protected bool m_rebounding = true;

	protected bool m_isFlyingEnemy = false;

	/// <summary>
	/// Direction at the start of the frame, saved before base.UpdateTimed can change m_direction.
	/// </summary>
	protected CharacterDirection m_lastDirection = CharacterDirection.DIR_RIGHT;

	/// <summary>
	/// Counts corner slides per side, up to MAX_SLIDES. A value of -1 blocks further slides on that
	/// side until something else resets it.
	/// </summary>
	protected int m_slideRightCounter = 0;

	protected int m_slideLeftCounter = 0;

	/// <summary>
	/// Position of the last wall check. A call that lands on the same pixel column and row returns
	/// at once.
	/// </summary>
	protected Vector2 m_lastCollisionLeftRightChecked;

	protected Vector2 m_lastCollisionTopChecked;

	protected Rect m_collisionRect;

	/// <summary>
	/// Only x is used. UpdateTimed adds it to the horizontal velocity for one frame and then zeroes
	/// it.
	/// </summary>
	protected Vector2 m_sodaPushForce;

	/// <summary>
	/// Caches the layer size. Every clamp and bound check below depends on these values, so they
	/// must be set before any movement.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_collisionLayerWidth = CollisionHandler.Instance.GetWidth();
		m_collisionLayerHeight = CollisionHandler.Instance.GetHeight();
	}

	protected override void Start()
	{
		base.Start();
	}

	public override void Parse(XMLNode node)
	{
		base.Parse(node);
	}

	/// <summary>
	/// Advances the character by delta steps. Each step works on fields shared with the collision
	/// methods, and those methods may change state in the middle of the loop.
	/// </summary>
	protected override void UpdateTimed(int delta)
	{
		m_lastDirection = m_direction;
		base.UpdateTimed(delta);
		// Being grounded resets the jump animation state, so the next fall or jump starts its
		// animation sequence again.
		if ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND)
		{
			m_jumpState = CharacterJumpState.JUMP_NONE;
		}
		// An inactive character skips all physics for this frame, including the pending soda push.
		if ((m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)
		{
			return;
		}
		// The push is negated when facing left because the step is subtracted for that direction.
		// Either way it moves the character toward +x. Example: velocity 360, push 100, facing
		// left gives a step of 0.26, so x drops by 0.26 rather than 0.36.
		float sodaPush = m_sodaPushForce.x;
		m_sodaPushForce.x = 0f;
		if (m_direction == CharacterDirection.DIR_LEFT)
		{
			sodaPush = -sodaPush;
		}
		float velocity = m_horizontalVelocity + sodaPush;
		// The step is fixed for the whole frame. Setting m_horizontalVelocity to 0 on a wall hit
		// takes effect only from the next frame, but MOVE_NONE stops movement at once.
		float step = velocity * TIME_SCALE_FACTOR;
		while (delta-- > 0)
		{
			// While a push is active, a box corner inside a Normal and Collide pixel ends the rest
			// of the frame's steps.
			if (SodaPushesIntoWall(sodaPush))
			{
				break;
			}
			if ((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
			{
				// Position moves before velocity grows. With the cap of 1200 and falling gravity
				// of 1400, speed grows by 1.4 per step until it reaches 1200.
				m_position.y += m_currentFallingVelocity * TIME_SCALE_FACTOR;
				if (m_currentFallingVelocity < m_maxFallingVelocity)
				{
					m_currentFallingVelocity += m_gravity * TIME_SCALE_FACTOR;
					m_currentFallingVelocity = Mathf.Min(m_currentFallingVelocity, m_maxFallingVelocity);
				}
			}
			// CheckGravity in the previous step can make the character inactive after it falls
			// below the level. The remaining steps are then dropped.
			if ((m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)
			{
				break;
			}
			if ((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
			{
				// Ratio of fall speed to the cap, from 0 to 1. The fall loop starts above 0.2 (240
				// of 1200). After an obstacle it starts above 0.7 (840).
				float fallSpeedRatio = m_currentFallingVelocity / m_maxFallingVelocity;
				if (m_jumpState == CharacterJumpState.JUMP_LOOP || m_jumpState == CharacterJumpState.JUMP_NONE || m_jumpState == CharacterJumpState.JUMP_START)
				{
					m_jumpState = CharacterJumpState.JUMP_FALL_START;
					if (!m_isShooting)
					{
						StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "fall_start_left" : "fall_start_right");
					}
				}
				else if (m_jumpState == CharacterJumpState.JUMP_FALL_START && fallSpeedRatio > 0.2f)
				{
					m_jumpState = CharacterJumpState.JUMP_FALL_LOOP;
					if (!m_isShooting)
					{
						StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "fall_loop_left" : "fall_loop_right");
					}
				}
				else if (m_jumpState == CharacterJumpState.JUMP_FALL_START_OBSTACLE && fallSpeedRatio > 0.7f)
				{
					m_jumpState = CharacterJumpState.JUMP_FALL_LOOP;
					if (!m_isShooting)
					{
						StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "fall_loop_left" : "fall_loop_right");
					}
				}
			}
			if ((m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING)
			{
				// A jump starts at -1140. With jump gravity of 2400, each step adds 2.4, so the
				// rise lasts about 475 steps unless the head hits something.
				m_position.y += m_currentJumpVelocity * TIME_SCALE_FACTOR;
				m_currentJumpVelocity += m_gravity * TIME_SCALE_FACTOR;
				if (!CheckCollisionsJump())
				{
					// Starts at 1 and falls as the rise slows. The loop animation starts below
					// 0.6, that is once velocity is above -684.
					float riseSpeedRatio = -m_currentJumpVelocity / m_startJumpVelocity;
					if (m_jumpState == CharacterJumpState.JUMP_NONE)
					{
						m_jumpState = CharacterJumpState.JUMP_START;
						if (!m_isShooting)
						{
							StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "jump_start_left" : "jump_start_right");
						}
					}
					else if (m_jumpState == CharacterJumpState.JUMP_START && riseSpeedRatio < 0.6f)
					{
						m_jumpState = CharacterJumpState.JUMP_LOOP;
						if (!m_isShooting)
						{
							StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "jump_loop_left" : "jump_loop_right");
						}
					}
				}
			}
			// Moves along the facing direction. A wall stops the character only when it is not
			// rebounding, is grounded and is not turning.
			if (m_moveState != CharacterMoveState.MOVE_NONE)
			{
				m_position.x += (m_direction != CharacterDirection.DIR_LEFT) ? step : -step;
				if (CheckCollisionsLeftRight() && !m_rebounding && (m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND && m_moveState != CharacterMoveState.MOVE_TURN)
				{
					m_blocked = true;
					SetMoveState(CharacterMoveState.MOVE_NONE);
					m_horizontalVelocity = 0f;
				}
			}
			// While a jump still rises (negative velocity), ground is not probed. Otherwise the
			// character would snap onto ground it passes on the way up.
			if ((m_state & CharacterState.STATE_JUMPING) != CharacterState.STATE_JUMPING || ((m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING && m_currentJumpVelocity >= 0f))
			{
				CheckGravity();
			}
		}
	}

	/// <summary>
	/// Only turns the character. Velocity and move state are left as they are.
	/// </summary>
	public virtual void MoveLeft()
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			m_direction = CharacterDirection.DIR_LEFT;
		}
	}

	public virtual void MoveRight()
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			m_direction = CharacterDirection.DIR_RIGHT;
		}
	}

	public virtual void MoveStop()
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			SetMoveState(CharacterMoveState.MOVE_NONE);
		}
	}

	/// <summary>
	/// Starts only when the state is not exactly falling or jumping. Clearing the ground id makes
	/// the next landing raise a bottom-wall event even on the same ground.
	/// </summary>
	public virtual void JumpStart()
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE && m_state != CharacterState.STATE_FALLING && m_state != CharacterState.STATE_JUMPING)
		{
			m_blocked = false;
			m_currentGroundCollisionId = 0;
			SetState(CharacterState.STATE_JUMPING);
			m_jumpState = CharacterJumpState.JUMP_START;
			m_currentJumpVelocity = -m_startJumpVelocity;
			m_gravity = m_jumpGravity;
		}
	}

	public virtual void JumpStop()
	{
		// Only clamps upward speed. Example: -900 becomes -200, while -100 or any downward speed
		// stays unchanged.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE && m_state == CharacterState.STATE_JUMPING)
		{
			m_currentJumpVelocity = Mathf.Max(m_currentJumpVelocity, -m_abortJumpVelocity);
		}
	}

	/// <summary>
	/// Applies the new state at once. Callers rely on m_state being updated when SetState returns.
	/// </summary>
	protected void SetState(CharacterState state)
	{
		m_newState = state;
		UpdateStateChanges();
	}

	protected void SetMoveState(CharacterMoveState state)
	{
		m_newMoveState = state;
		UpdateMoveStateChanges();
	}

	/// <summary>
	/// Assigns the new move state. Only three transitions start an animation: walk or run to turn,
	/// turn to walk, and none to walk while exactly grounded.
	/// </summary>
	protected virtual void UpdateMoveStateChanges()
	{
		if (m_moveState == m_newMoveState)
		{
			return;
		}
		switch (m_moveState)
		{
		case CharacterMoveState.MOVE_WALK:
		case CharacterMoveState.MOVE_RUN:
			if (m_newMoveState == CharacterMoveState.MOVE_TURN)
			{
				StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "turn_left" : "turn_right");
			}
			break;
		case CharacterMoveState.MOVE_TURN:
			if (m_newMoveState == CharacterMoveState.MOVE_WALK)
			{
				StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "left" : "right");
			}
			break;
		case CharacterMoveState.MOVE_NONE:
			if (m_newMoveState == CharacterMoveState.MOVE_WALK && m_state == CharacterState.STATE_GROUND)
			{
				StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "left" : "right");
			}
			break;
		}
		m_moveState = m_newMoveState;
	}

	protected virtual void UpdateStateChanges()
	{
		if (m_state == m_newState)
		{
			return;
		}
		// On landing, m_state is set to ground for a moment so that the MOVE_NONE to MOVE_WALK
		// branch starts the walk animation. It is then set back so the final assignment below
		// works as before. A landing therefore always resumes walking.
		if (m_state == CharacterState.STATE_FALLING && m_newState == CharacterState.STATE_GROUND)
		{
			m_state = CharacterState.STATE_GROUND;
			SetMoveState(CharacterMoveState.MOVE_WALK);
			m_state = CharacterState.STATE_FALLING;
		}
		// Entering a fall sets MOVE_NONE, so the character stops moving sideways until it lands.
		if (m_newState == CharacterState.STATE_FALLING)
		{
			MoveStop();
		}
		m_state = m_newState;
	}

	/// <summary>
	/// Returns true when ground is found or the character dies below the level, and false when it
	/// is (or starts) falling.
	/// </summary>
	protected virtual bool CheckGravity()
	{
		// The clamp makes y equal to the IsBelowLevel threshold at most, and reaching that
		// threshold counts as below the level.
		m_position.y = Mathf.Min(m_position.y, m_collisionLayerHeight + GetDisplayRect().height);
		if (IsBelowLevel())
		{
			SendMessage((int)MessageType.MESSAGE_DIE, (int)MessageParam.PARAM_DIE_FALL);
			SetState(CharacterState.STATE_INACTIVE);
			return true;
		}
		// Above the top of the layer (negative y), ground is not probed and the character falls.
		if (m_position.y >= 0f)
		{
			int lastGroundCollisionId = m_currentGroundCollisionId;
			if (CheckGround())
			{
				if (m_state == CharacterState.STATE_FALLING)
				{
					// A landing lifts the character out of ground it sank into during the last
					// step.
					CorrectPosition(FALL_CORRECT_POSITION_MARGIN);
				}
				SetState(CharacterState.STATE_GROUND);
				if (lastGroundCollisionId != m_currentGroundCollisionId)
				{
					CollisionOccured(CollisionSpecs.COLLISION_BOTTOM_WALL, new Vector2(m_position.x, m_position.y), m_currentGroundCollisionId, CollisionBoxType.CBOX_CORE);
				}
				// Ceiling keeps the feet on a whole pixel, so wall and ground probes use the same
				// row on the next step.
				m_position.y = Mathf.Ceil(m_position.y);
				return true;
			}
		}
		if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING)
		{
			// A fall that follows a descending jump keeps the jump speed. Otherwise it starts at
			// m_startFallingVelocity. A jump stopped by a ceiling has velocity 0 here and so uses
			// m_startFallingVelocity.
			m_currentFallingVelocity = ((m_currentJumpVelocity > 0f) ? m_currentJumpVelocity : m_startFallingVelocity);
			m_gravity = m_fallingGravity;
		}
		SetState(CharacterState.STATE_FALLING);
		return false;
	}

	/// <summary>
	/// Probes the pixel one row below ceil(y) at the front edge of the box: the right edge when
	/// facing right, the left edge otherwise. Returns true when that pixel has no Collide flag.
	/// </summary>
	protected virtual bool CheckPlatformEnd()
	{
		int row = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)Mathf.Floor(Mathf.Ceil(m_position.y) + 1f)));
		int column = (int)(Mathf.Ceil(m_position.x) + m_collisionBox.x);
		if (m_direction == CharacterDirection.DIR_RIGHT)
		{
			column += (int)m_collisionBox.width;
		}
		column = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, column));
		return !CollisionHandler.Instance.HasCollisionFlag(column, row, CollisionType.Collide);
	}

	protected virtual bool CheckGround()
	{
		// Finds ground in the row under the box. It scans from the box middle to the right edge,
		// then from the middle back to the left edge. Both edge columns are skipped. Example: left
		// 100 and width 32 give left = 100, right = 131 and middle = 115. The scans then cover
		// 115..130 and 114..101.
		int row = (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + m_collisionBox.height);
		// A row past the bottom of the layer never counts as ground.
		if (row >= m_collisionLayerHeight)
		{
			return false;
		}
		// Facing left rounds x down and facing right rounds it up, matching the rounding used by
		// the wall checks for that direction.
		int left = (m_direction != CharacterDirection.DIR_LEFT) ? ((int)Mathf.Max(0f, Mathf.Ceil(m_position.x) + m_collisionBox.x)) : ((int)Mathf.Max(0f, Mathf.Floor(m_position.x) + m_collisionBox.x));
		int right = (int)Mathf.Min(m_collisionLayerWidth - 1, left + m_collisionBox.width - 1f);
		int middle = Mathf.Max(1, left + (right - left >> 1));
		bool result = false;
		CollisionHandler instance = CollisionHandler.Instance;
		for (int i = middle; i < right; i++)
		{
			int collision = instance.GetCollision(i, row);
			if ((collision & (int)CollisionType.Collide) == (int)CollisionType.Collide)
			{
				// Each hit overwrites the id. After both scans it holds the leftmost hit in the
				// left half, or the rightmost hit in the right half if the left half had none.
				m_currentGroundCollisionId = instance.GetCollision(i, row);
				result = true;
				if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING || i <= 0)
				{
					continue;
				}
				// While falling, a hit is rejected when the inner neighbour column has an empty
				// pixel with a Collide and Slope pixel just below it, anywhere in the next 9 rows.
				// The character then keeps falling instead of standing on that edge.
				for (int j = row; j <= row + 8; j++)
				{
					if (instance.GetCollision(i - 1, j) == 0 && instance.HasCollisionFlag(i - 1, j + 1, CollisionType.Collide) && instance.HasCollisionFlag(i - 1, j + 1, CollisionType.Slope))
					{
						m_currentGroundCollisionId = 0;
						return false;
					}
				}
			}
		}
		// Mirror of the scan above, for the left half. The rejection test looks at the neighbour
		// column to the right.
		for (int i = middle - 1; i > left; i--)
		{
			int collision = instance.GetCollision(i, row);
			if ((collision & (int)CollisionType.Collide) == (int)CollisionType.Collide)
			{
				m_currentGroundCollisionId = instance.GetCollision(i, row);
				result = true;
				if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING || i >= m_collisionLayerWidth)
				{
					continue;
				}
				for (int k = row; k <= row + 8; k++)
				{
					if (instance.GetCollision(i + 1, k) == 0 && instance.HasCollisionFlag(i + 1, k + 1, CollisionType.Collide) && instance.HasCollisionFlag(i + 1, k + 1, CollisionType.Slope))
					{
						m_currentGroundCollisionId = 0;
						return false;
					}
				}
			}
		}
		// Fallback probe, widened by m_groundCollisionBoxAdd on each side. It accepts ground only
		// if the row above holds no Normal and Collide pixel, so a box already sunk into such
		// pixels is not reported as standing.
		if (!result)
		{
			if (row > 0)
			{
				left = (m_direction != CharacterDirection.DIR_LEFT) ? ((int)Mathf.Max(0f, Mathf.Ceil(m_position.x) + m_collisionBox.x - m_groundCollisionBoxAdd)) : ((int)Mathf.Max(0f, Mathf.Floor(m_position.x) + m_collisionBox.x - m_groundCollisionBoxAdd));
				int widenedRight = (int)Mathf.Min(m_collisionLayerWidth - 1, left + m_collisionBox.width - 1f + m_groundCollisionBoxAdd * 2);
				bool clearAbove = true;
				for (int l = left; l <= widenedRight; l++)
				{
					if (instance.HasCollisionFlag(l, row - 1, CollisionType.Normal) && instance.HasCollisionFlag(l, row - 1, CollisionType.Collide))
					{
						clearAbove = false;
						break;
					}
				}
				if (clearAbove)
				{
					for (int m = left; m <= widenedRight; m++)
					{
						if (instance.HasCollisionFlag(m, row, CollisionType.Normal) && instance.HasCollisionFlag(m, row, CollisionType.Collide))
						{
							result = true;
							break;
						}
					}
				}
			}
			// A fallback hit leaves the previous ground id in place, so CheckGravity raises no new
			// bottom-wall event for it.
			if (!result)
			{
				m_currentGroundCollisionId = 0;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns true when a layer bound, a wall or a blocking slope stops sideways movement. The
	/// character is then pushed back and CollisionOccured is called.
	/// </summary>
	protected virtual bool CheckCollisionsLeftRight()
	{
		int checkY = (int)m_position.y;
		int lastCheckedY = (int)m_lastCollisionLeftRightChecked.y;
		int checkX;
		int lastCheckedX;
		if (m_direction == CharacterDirection.DIR_LEFT)
		{
			checkX = (int)Mathf.Floor(m_position.x);
			lastCheckedX = (int)Mathf.Floor(m_lastCollisionLeftRightChecked.x);
		}
		else
		{
			checkX = (int)Mathf.Ceil(m_position.x);
			lastCheckedX = (int)Mathf.Ceil(m_lastCollisionLeftRightChecked.x);
		}
		// A recheck within the same pixel is skipped. Each direction rounds toward its movement so
		// that a new pixel is detected as soon as it is entered.
		if (checkX == lastCheckedX && checkY == lastCheckedY)
		{
			return false;
		}
		m_lastCollisionLeftRightChecked = m_position;
		// Keeps the box inside the layer. The left bound is half the box width and the right bound
		// is the layer width minus the full box width. Both raise a wall event with id 1.
		if (m_position.x < ((int)m_collisionBox.width >> 1))
		{
			m_position.x = (int)m_collisionBox.width >> 1;
			CollisionOccured(CollisionSpecs.COLLISION_LEFT_WALL, default(Vector2), 1, CollisionBoxType.CBOX_CORE);
			return true;
		}
		if (m_position.x > m_collisionLayerWidth - m_collisionBox.width)
		{
			m_position.x = m_collisionLayerWidth - m_collisionBox.width;
			CollisionOccured(CollisionSpecs.COLLISION_RIGHT_WALL, default(Vector2), 1, CollisionBoxType.CBOX_CORE);
			return true;
		}
		CollisionHandler instance = CollisionHandler.Instance;
		int probeX = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)Mathf.Ceil(m_position.x)));
		if (m_canWalkSlope)
		{
			if ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND && m_horizontalVelocity > 0f)
			{
				// Climbs slopes only when grounded with positive velocity. Each Slope pixel in the
				// leading column, from the row above the feet up to the box top, lifts the
				// character by 1.
				int bottom = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) - 1f)));
				int lift = 0;
				int top = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(m_position.y + m_collisionBox.y)));
				for (int row = bottom; row >= top; row--)
				{
					if (instance.HasCollisionFlag(probeX, row, CollisionType.Slope))
					{
						lift++;
					}
				}
				if (lift > 0)
				{
					// Example: three Slope pixels in the leading column lift y by 3.
					m_position.y -= lift;
					int boxLeft = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)(Mathf.Floor(m_position.x) + m_collisionBox.x)));
					int boxRight = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)(Mathf.Floor(m_position.x) + m_collisionBox.x + m_collisionBox.width - 1f)));
					// After the lift, a Collide pixel in the row 8 below the new box top means the
					// head would enter a ceiling. The lift is undone and the slope is reported as a
					// wall.
					int headRow = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + IGNORE_TOP_BLOCK_COLLISION_ROWS)));
					for (int column = boxLeft; column <= boxRight; column++)
					{
						if (instance.HasCollisionFlag(column, headRow, CollisionType.Collide))
						{
							m_position.y += lift;
							CollisionOccured((m_direction == CharacterDirection.DIR_LEFT) ? CollisionSpecs.COLLISION_LEFT_WALL : CollisionSpecs.COLLISION_RIGHT_WALL, new Vector2(column, headRow), instance.GetCollision(column, headRow), CollisionBoxType.CBOX_CORE);
							return true;
						}
					}
				}
				// Walking down a slope: when the pixel below the feet is empty, the code counts
				// empty pixels in the 9 rows under the feet. Fewer than 8 snaps y down by that
				// count, e.g. 3 empty rows move y to floor(y + 3). Otherwise the fall is left to
				// CheckGravity.
				int belowFeet = (int)(m_position.y + 1f);
				if (instance.GetCollision(probeX, belowFeet) == 0 && m_position.y <= m_collisionLayerHeight + m_collisionBox.y)
				{
					int emptyRows = 0;
					int firstRow = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + 1f)));
					int lastRow = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, firstRow + 8));
					for (int row = firstRow; row <= lastRow; row++)
					{
						if (instance.GetCollision(probeX, row) == 0)
						{
							emptyRows++;
						}
					}
					if (emptyRows < 8)
					{
						m_position.y = Mathf.Floor(m_position.y + emptyRows);
					}
				}
			}
		}
		else
		{
			// Characters that cannot walk slopes probe half a box width ahead. A Collide and Slope
			// pixel counts as a wall, so slopes block them.
			probeX = (int)Mathf.Ceil(m_position.x);
			probeX += (int)((m_direction != CharacterDirection.DIR_RIGHT) ? (-m_collisionBox.width / 2f) : (m_collisionBox.width / 2f));
			probeX = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, probeX));
			int bottom = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) - 1f)));
			int top = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y)));
			for (int row = bottom; row >= top; row--)
			{
				if (instance.HasCollisionFlag(probeX, row, CollisionType.Collide) && instance.HasCollisionFlag(probeX, row, CollisionType.Slope))
				{
					CollisionOccured((m_direction == CharacterDirection.DIR_LEFT) ? CollisionSpecs.COLLISION_LEFT_WALL : CollisionSpecs.COLLISION_RIGHT_WALL, default(Vector2), 1, CollisionBoxType.CBOX_CORE);
					return true;
				}
			}
		}
		// Left-side wall scan. It runs from the box bottom up to 8 rows below the top, and from
		// the center column leftwards. Only the bottom and top rows are scanned in full; other
		// rows test just the center and left edge columns.
		int left = Mathf.Max(0, (int)(Mathf.Floor(m_position.x) + m_collisionBox.x));
		int center = Mathf.Min(m_collisionLayerWidth - 1, (int)m_position.x);
		if (m_direction == CharacterDirection.DIR_LEFT)
		{
			int bottomRow = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + m_collisionBox.height - 1f)));
			int topRow = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + IGNORE_TOP_BLOCK_COLLISION_ROWS)));
			bool blocked = false;
			for (int row = bottomRow; row >= topRow; row--)
			{
				blocked = false;
				for (int column = center; column >= left; column--)
				{
					if (row != bottomRow && row != topRow && column != center && column != left)
					{
						continue;
					}
					// A Collide pixel without Slope is a wall, while a Slope pixel ends this row's
					// scan, so walls behind a slope pixel in that row are not seen.
					if (instance.HasCollisionFlag(column, row, CollisionType.Collide) && !instance.HasCollisionFlag(column, row, CollisionType.Slope))
					{
						blocked = true;
						break;
					}
					if (instance.HasCollisionFlag(column, row, CollisionType.Slope))
					{
						break;
					}
				}
				if (blocked)
				{
					break;
				}
			}
			if (blocked)
			{
				// Pushes the character back by up to one pixel to the right. The recorded check
				// position is set one pixel further on.
				m_position.x = Mathf.Floor(m_position.x + 1f);
				CollisionOccured(CollisionSpecs.COLLISION_LEFT_WALL, default(Vector2), 1, CollisionBoxType.CBOX_CORE);
				m_lastCollisionLeftRightChecked = new Vector2(m_position.x + 1f, m_position.y);
				return true;
			}
		}
		// Right-side mirror of the scan above, used when facing right. The center column is
		// clamped here, unlike in the left-side scan.
		int right = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.x) + m_collisionBox.x + m_collisionBox.width - 1f)));
		center = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)m_position.x));
		if (m_direction == CharacterDirection.DIR_RIGHT)
		{
			int bottomRow = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + m_collisionBox.height - 1f)));
			int topRow = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + IGNORE_TOP_BLOCK_COLLISION_ROWS)));
			bool blocked = false;
			for (int row = bottomRow; row >= topRow; row--)
			{
				blocked = false;
				for (int column = center; column <= right; column++)
				{
					if (row != bottomRow && row != topRow && column != center && column != right)
					{
						continue;
					}
					if (instance.HasCollisionFlag(column, row, CollisionType.Collide) && !instance.HasCollisionFlag(column, row, CollisionType.Slope))
					{
						blocked = true;
						break;
					}
					// Reached only for pixels that have Slope as well as Collide. They end this
					// row's scan.
					if (instance.HasCollisionFlag(column, row, CollisionType.Collide))
					{
						break;
					}
				}
				if (blocked)
				{
					break;
				}
			}
			if (blocked)
			{
				// Pushes the character back by up to one pixel to the left.
				m_position.x = Mathf.Ceil(m_position.x - 1f);
				CollisionOccured(CollisionSpecs.COLLISION_RIGHT_WALL, default(Vector2), 1, CollisionBoxType.CBOX_CORE);
				m_lastCollisionLeftRightChecked = new Vector2(m_position.x - 1f, m_position.y);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Handles head collisions while moving up (pMoveVelocity &lt; 0). It first tries to slide
	/// around a clipped ceiling corner, then treats any Collide or Invisible pixel over the inner
	/// columns as a ceiling. A ceiling hit zeroes the caller's velocity through the ref and starts
	/// a fall.
	/// </summary>
	protected virtual bool CheckCollisionsTop(ref float pMoveVelocity)
	{
		int checkY = (int)m_position.y;
		int lastCheckedY = (int)m_lastCollisionTopChecked.y;
		int checkX;
		int lastCheckedX;
		if (m_direction == CharacterDirection.DIR_LEFT)
		{
			checkX = (int)Mathf.Floor(m_position.x);
			lastCheckedX = (int)Mathf.Floor(m_lastCollisionTopChecked.x);
		}
		else
		{
			checkX = (int)Mathf.Ceil(m_position.x);
			lastCheckedX = (int)Mathf.Ceil(m_lastCollisionTopChecked.x);
		}
		if (checkX == lastCheckedX && checkY == lastCheckedY)
		{
			return false;
		}
		m_lastCollisionTopChecked = m_position;
		CollisionHandler instance = CollisionHandler.Instance;
		if (pMoveVelocity < 0f)
		{
			int headRow = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + IGNORE_TOP_BLOCK_COLLISION_ROWS)));
			if (headRow > 0)
			{
				// Corner strips are scanned only when x is not a multiple of MIN_TILE_SIZE. For
				// aligned x the width is 0 and both corner loops run zero times.
				int cornerWidth = (checkX % MIN_TILE_SIZE != 0) ? MAX_IGNORE_TOP_COLLISION_PIXELS : 0;
				int scanStart = (int)Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0f, Mathf.Floor(m_position.x) + m_collisionBox.x));
				int scanEnd = (int)Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0f, Mathf.Floor(m_position.x) + m_collisionBox.x + cornerWidth));
				int lastSolid = -1;
				int solidCount = 0;
				bool freeFound = false;
				for (int i = scanStart; i < scanEnd; i++)
				{
					if (instance.HasCollisionFlag(i, headRow, CollisionType.Collide))
					{
						if (i > lastSolid)
						{
							lastSolid = i;
						}
						solidCount++;
					}
					else
					{
						freeFound = true;
					}
				}
				int cellSize = 16;
				// The head only partly overlaps solid pixels, and the solid run ends on a 16-pixel
				// boundary (column % 16 == 15), so a ceiling corner is clipped on the left. The
				// character slides right by up to solidCount pixels. Example: hits at 109..111
				// give lastSolid = 111 and solidCount = 3.
				if (freeFound && solidCount > 0 && lastSolid % cellSize == cellSize - 1)
				{
					if (m_slideLeftCounter != -1 && m_slideLeftCounter < MAX_SLIDES && lastSolid != -1)
					{
						m_slideLeftCounter++;
						int shift = CheckSpaceForEvasing(solidCount, Side.LEFT);
						// -1 means no free column was found within reach. The corner is then
						// treated as a full ceiling hit.
						if (shift == -1)
						{
							CollisionOccured(CollisionSpecs.COLLISION_TOP_WALL, new Vector2(lastSolid, headRow), instance.GetCollision(lastSolid, headRow), CollisionBoxType.CBOX_CORE);
							pMoveVelocity = 0f;
							m_position.y = Mathf.Floor(m_position.y);
							CheckGravity();
							return true;
						}
						m_position.x = Mathf.Floor(m_position.x) + shift;
					}
					else
					{
						m_slideLeftCounter = -1;
					}
				}
				// Right corner: the code scans from the box's right edge leftwards over
				// cornerWidth columns. A solid run that starts on a 16-pixel boundary is clipped
				// on the right, and the character slides left by the returned shift.
				int firstSolid = m_collisionLayerWidth;
				solidCount = 0;
				scanEnd = (int)Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0f, Mathf.Floor(m_position.x) + m_collisionBox.x + m_collisionBox.width - cornerWidth));
				scanStart = (int)Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0f, Mathf.Floor(m_position.x) + m_collisionBox.x + m_collisionBox.width - 1f));
				freeFound = false;
				for (int i = scanStart; i >= scanEnd; i--)
				{
					if (instance.HasCollisionFlag(i, headRow, CollisionType.Collide))
					{
						if (i < firstSolid)
						{
							firstSolid = i;
						}
						solidCount++;
					}
					else
					{
						freeFound = true;
					}
				}
				if (freeFound && solidCount > 0 && firstSolid % cellSize == 0)
				{
					if (m_slideRightCounter != -1 && m_slideRightCounter < MAX_SLIDES && firstSolid != m_collisionLayerWidth)
					{
						m_slideRightCounter++;
						int shift = CheckSpaceForEvasing(solidCount, Side.RIGHT);
						if (shift == -1)
						{
							CollisionOccured(CollisionSpecs.COLLISION_TOP_WALL, new Vector2(firstSolid, headRow), instance.GetCollision(firstSolid, headRow), CollisionBoxType.CBOX_CORE);
							pMoveVelocity = 0f;
							m_position.y = Mathf.Floor(m_position.y);
							CheckGravity();
							return true;
						}
						m_position.x = Mathf.Floor(m_position.x) - shift;
					}
					else
					{
						m_slideRightCounter = -1;
					}
				}
				// Full ceiling test over the inner columns, skipping both box edges. y is rounded
				// to the nearest pixel, and the zeroed velocity makes CheckGravity start the fall
				// at m_startFallingVelocity.
				scanStart = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)Mathf.Floor(m_position.x + m_collisionBox.x + 1f)));
				scanEnd = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)Mathf.Floor(m_position.x + m_collisionBox.x + m_collisionBox.width - 1f)));
				for (int j = scanStart; j <= scanEnd; j++)
				{
					if (instance.HasCollisionFlag(j, headRow, CollisionType.Collide) || instance.HasCollisionFlag(j, headRow, CollisionType.Invisible))
					{
						CollisionOccured(CollisionSpecs.COLLISION_TOP_WALL, new Vector2(j, headRow), instance.GetCollision(j, headRow), CollisionBoxType.CBOX_CORE);
						pMoveVelocity = 0f;
						m_position.y = Mathf.Floor(m_position.y + 0.5f);
						CheckGravity();
						return true;
					}
				}
			}
		}
		return false;
	}

	protected virtual bool CheckCollisionsJump()
	{
		// Passes the jump velocity by reference so that a ceiling hit zeroes it directly.
		return CheckCollisionsTop(ref m_currentJumpVelocity);
	}

	public CharacterState GetState()
	{
		return m_state;
	}

	public CharacterMoveState GetMoveState()
	{
		return m_moveState;
	}

	protected override void CollisionOccured(CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox)
	{
		base.CollisionOccured(specs, position, collisionId, cbox);
	}

	protected virtual void SetDirection(CharacterDirection direction)
	{
		m_direction = direction;
	}

	/// <summary>
	/// True once y reaches the layer height plus the display height. CheckGravity clamps y to that
	/// threshold and treats reaching it as falling out of the level.
	/// </summary>
	public bool IsBelowLevel()
	{
		return m_position.y >= m_collisionLayerHeight + GetDisplayRect().height;
	}

	/// <summary>
	/// Scans from the row just under the box up to 8 rows higher. Columns run from right to left
	/// and are narrowed by margin on each side. In each row, the first Collide pixel that counts
	/// (any pixel if slopes are walkable, otherwise non-Slope only) sets y to that row if the row
	/// is higher. The topmost solid row in range wins. Example: left 100, right 132, margin 6 scan
	/// columns 126 to 106.
	/// </summary>
	public override void CorrectPosition(int margin)
	{
		int left = Mathf.Max(0, (int)(Mathf.Floor(m_position.x) + m_collisionBox.x));
		int right = (int)Mathf.Min(m_collisionLayerWidth - 1, (int)m_position.x + m_collisionBox.x + m_collisionBox.width);
		int bottom = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + m_collisionBox.height)));
		int top = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, bottom - MAX_CORRECT_POSITION_LIFT));
		right -= margin;
		left += margin;
		for (int row = bottom; row >= top; row--)
		{
			for (int column = right; column >= left; column--)
			{
				if (!CollisionHandler.Instance.HasCollisionFlag(column, row, CollisionType.Collide))
				{
					continue;
				}
				if (m_canWalkSlope || !CollisionHandler.Instance.HasCollisionFlag(column, row, CollisionType.Slope))
				{
					if (row < m_position.y)
					{
						m_position.y = row;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Looks for a free column near the far edge of the box after a shift of count pixels away from
	/// the side. LEFT shifts right and RIGHT shifts left. Columns are tested from the outermost
	/// inward, over the box height. The first free one returns count - i, and -1 means all count +
	/// 1 columns are blocked.
	/// </summary>
	private int CheckSpaceForEvasing(int count, Side side)
	{
		int shiftedX = (int)Mathf.Floor(m_position.x + ((side != Side.LEFT) ? (-count) : count));
		int bottom = (int)Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0f, Mathf.Floor(m_position.y) + m_collisionBox.y + m_collisionBox.height));
		int top = (int)Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0f, Mathf.Floor(m_position.y) + m_collisionBox.y));
		for (int i = 0; i <= count; i++)
		{
			// Example: side LEFT, count 3, x 100, box.x -16, width 32. This gives shiftedX 103,
			// and the tested columns are 119, 118, 117, 116. If 119 is blocked and 118 is free,
			// the result is 2.
			int column = (side != Side.LEFT) ? ((int)(shiftedX + i + m_collisionBox.x)) : ((int)(shiftedX - i + m_collisionBox.x + m_collisionBox.width));
			column = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, column));
			bool free = true;
			for (int j = top; j < bottom; j++)
			{
				if (CollisionHandler.Instance.HasCollisionFlag(column, j, CollisionType.Collide))
				{
					free = false;
					break;
				}
			}
			if (free)
			{
				return count - i;
			}
		}
		return -1;
	}

	public override int GetOtherFlags()
	{
		return base.GetOtherFlags();
	}

	/// <summary>
	/// Does nothing in this class. The method is virtual so derived types can react to bullet hits.
	/// </summary>
	public virtual void BulletHit()
	{
	}

	public bool IsJumping()
	{
		return (m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING;
	}

	public bool IsFalling()
	{
		return (m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING;
	}

	public float GetHorizontalVelocity()
	{
		return m_horizontalVelocity;
	}

	public CharacterDirection GetDirection()
	{
		return m_direction;
	}

	public bool IsAlive()
	{
		return !m_dead;
	}

	/// <summary>
	/// Returns false when there is no push. Otherwise it tests four points near the box corners and
	/// returns true on the first Normal and Collide pixel. The points are the bottom row, the row
	/// one below the top, one column in from the left and the right edge column.
	/// </summary>
	protected bool SodaPushesIntoWall(float sodaVelocityModifier)
	{
		if (sodaVelocityModifier != 0f)
		{
			CollisionHandler instance = CollisionHandler.Instance;
			int x = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)(Mathf.Floor(m_position.x) + m_collisionBox.x + 1f)));
			int y = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + m_collisionBox.height - 1f)));
			if (instance.HasCollisionFlag(x, y, CollisionType.Collide) && instance.HasCollisionFlag(x, y, CollisionType.Normal))
			{
				return true;
			}
			x += (int)(m_collisionBox.width - 2f);
			if (instance.HasCollisionFlag(x, y, CollisionType.Collide) && instance.HasCollisionFlag(x, y, CollisionType.Normal))
			{
				return true;
			}
			y -= (int)(m_collisionBox.height - 2f);
			if (instance.HasCollisionFlag(x, y, CollisionType.Collide) && instance.HasCollisionFlag(x, y, CollisionType.Normal))
			{
				return true;
			}
			x -= (int)(m_collisionBox.width - 2f);
			if (instance.HasCollisionFlag(x, y, CollisionType.Collide) && instance.HasCollisionFlag(x, y, CollisionType.Normal))
			{
				return true;
			}
		}
		return false;
	}
}
