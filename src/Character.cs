using UnityEngine;

public class Character : LevelObject
{
	/// <summary>
	/// Values are bit flags tested with &amp;. SetState assigns only single values.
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

	private const int IGNORE_TOP_BLOCK_COLLISION_ROWS = 8;

	private const int MAX_RUNNABLE_COLLISION_PIXELS = 8;

	private const int MAX_CORRECT_POSITION_LIFT = 8;

	private const int FALL_CORRECT_POSITION_MARGIN = 6;

	private const int MAX_IGNORE_TOP_COLLISION_PIXELS = 16;

	private const int MAX_SLIDES = 2;

	private const int MIN_TILE_SIZE = 32;

	private const float TIME_SCALE_FACTOR = 0.001f;

	public CharacterDirection m_direction = CharacterDirection.DIR_RIGHT;

	public float m_maxHorizontalVelocity = 360f;

	public bool m_canWalkSlope = true;

	protected float m_maxFallingVelocity = 1200f;

	protected float m_gravity = 2000f;

	protected float m_fallingGravity = 1400f;

	protected float m_startJumpVelocity = 1140f;

	protected float m_jumpGravity = 2400f;

	protected float m_abortJumpVelocity = 200f;

	protected CharacterState m_state = CharacterState.STATE_GROUND;

	protected CharacterState m_newState = CharacterState.STATE_GROUND;

	protected float m_horizontalVelocity = 0f;

	protected float m_currentFallingVelocity = 0f;

	protected float m_startFallingVelocity = 0f;

	protected float m_currentJumpVelocity = 0f;

	protected CharacterMoveState m_moveState = CharacterMoveState.MOVE_NONE;

	protected CharacterMoveState m_newMoveState = CharacterMoveState.MOVE_NONE;

	protected CharacterJumpState m_jumpState = CharacterJumpState.JUMP_NONE;

	protected bool m_isShooting = false;

	protected int m_collisionLayerWidth = 0;

	protected int m_collisionLayerHeight = 0;

	protected int m_currentGroundCollisionId = 0;

	protected int m_groundCollisionBoxAdd = 0;

	protected bool m_blocked = false;

	protected bool m_dead = false;

	protected bool m_rebounding = true;

	protected bool m_isFlyingEnemy = false;

	protected CharacterDirection m_lastDirection = CharacterDirection.DIR_RIGHT;

	protected int m_slideRightCounter = 0;

	protected int m_slideLeftCounter = 0;

	protected Vector2 m_lastCollisionLeftRightChecked;

	protected Vector2 m_lastCollisionTopChecked;

	protected Rect m_collisionRect;

	protected Vector2 m_sodaPushForce;

	protected override void Awake()
	{
		base.Awake();
		// Layer size is cached once, so CollisionHandler.Instance must already be set up before
		// Awake runs.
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

	protected override void UpdateTimed(int delta)
	{
		m_lastDirection = m_direction;
		base.UpdateTimed(delta);
		if ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND)
		{
			// Jump animation state is reset whenever the character is grounded.
			m_jumpState = CharacterJumpState.JUMP_NONE;
		}
		if ((m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)
		{
			return;
		}
		// The soda push is used once per call and then cleared.
		float num = m_sodaPushForce.x;
		m_sodaPushForce.x = 0f;
		if (m_direction == CharacterDirection.DIR_LEFT)
		{
			num = 0f - num;
		}
		// The push is mirrored when facing left because the step below is negated for left. A
		// world push of +50 therefore still moves right.
		float num2 = m_horizontalVelocity + num;
		// Each loop pass is one millisecond of a per-second velocity. Example: 360 becomes 0.36 px
		// per pass. The step is fixed for the whole call.
		float num3 = num2 * 0.001f;
		while (delta-- > 0)
		{
			// A push into a Normal wall stops the whole update for this call, including gravity
			// and animation.
			if (SodaPushesIntoWall(num))
			{
				break;
			}
			if ((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
			{
				float num4 = m_currentFallingVelocity * 0.001f;
				m_position.y += num4;
				if (m_currentFallingVelocity < m_maxFallingVelocity)
				{
					float num5 = m_gravity * 0.001f;
					m_currentFallingVelocity += num5;
					m_currentFallingVelocity = Mathf.Min(m_currentFallingVelocity, m_maxFallingVelocity);
				}
			}
			// CheckGravity in the previous pass can set INACTIVE after a fall below the level.
			if ((m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)
			{
				break;
			}
			if ((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
			{
				// Fall animation switches at 20% of max fall speed (240 of 1200), or at 70% (840)
				// after an obstacle.
				float num6 = m_currentFallingVelocity / m_maxFallingVelocity;
				if (m_jumpState == CharacterJumpState.JUMP_LOOP || m_jumpState == CharacterJumpState.JUMP_NONE || m_jumpState == CharacterJumpState.JUMP_START)
				{
					m_jumpState = CharacterJumpState.JUMP_FALL_START;
					if (!m_isShooting)
					{
						StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "fall_start_left" : "fall_start_right");
					}
				}
				else if (m_jumpState == CharacterJumpState.JUMP_FALL_START && num6 > 0.2f)
				{
					m_jumpState = CharacterJumpState.JUMP_FALL_LOOP;
					if (!m_isShooting)
					{
						StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "fall_loop_left" : "fall_loop_right");
					}
				}
				else if (m_jumpState == CharacterJumpState.JUMP_FALL_START_OBSTACLE && num6 > 0.7f)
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
				float num7 = m_currentJumpVelocity * 0.001f;
				float num8 = m_gravity * 0.001f;
				m_position.y += num7;
				m_currentJumpVelocity += num8;
				if (!CheckCollisionsJump())
				{
					// Jump loop starts once the rise speed drops below 60% of the start speed.
					// Example: 1140 falls below 684.
					float num9 = (0f - m_currentJumpVelocity) / m_startJumpVelocity;
					if (m_jumpState == CharacterJumpState.JUMP_NONE)
					{
						m_jumpState = CharacterJumpState.JUMP_START;
						if (!m_isShooting)
						{
							StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "jump_start_left" : "jump_start_right");
						}
					}
					else if (m_jumpState == CharacterJumpState.JUMP_START && num9 < 0.6f)
					{
						m_jumpState = CharacterJumpState.JUMP_LOOP;
						if (!m_isShooting)
						{
							StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "jump_loop_left" : "jump_loop_right");
						}
					}
				}
			}
			if (m_moveState != CharacterMoveState.MOVE_NONE)
			{
				m_position.x += ((m_direction != CharacterDirection.DIR_LEFT) ? num3 : (0f - num3));
				// Blocking stops the walk only on the ground, when not rebounding and not turning.
				// Otherwise the wall only corrects x.
				if (CheckCollisionsLeftRight() && !m_rebounding && (m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND && m_moveState != CharacterMoveState.MOVE_TURN)
				{
					m_blocked = true;
					SetMoveState(CharacterMoveState.MOVE_NONE);
					m_horizontalVelocity = 0f;
				}
			}
			// Ground is not tested while rising, only once jump velocity reaches zero or turns
			// downward.
			if ((m_state & CharacterState.STATE_JUMPING) != CharacterState.STATE_JUMPING || ((m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING && m_currentJumpVelocity >= 0f))
			{
				CheckGravity();
			}
		}
	}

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

	public virtual void JumpStart()
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE && m_state != CharacterState.STATE_FALLING && m_state != CharacterState.STATE_JUMPING)
		{
			m_blocked = false;
			// Clearing the ground id makes the next landing differ from it, so CheckGravity
			// reports a bottom collision.
			m_currentGroundCollisionId = 0;
			SetState(CharacterState.STATE_JUMPING);
			m_jumpState = CharacterJumpState.JUMP_START;
			m_currentJumpVelocity = 0f - m_startJumpVelocity;
			// Jump gravity holds until CheckGravity switches to falling gravity when falling
			// starts.
			m_gravity = m_jumpGravity;
		}
	}

	public virtual void JumpStop()
	{
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE && m_state == CharacterState.STATE_JUMPING)
		{
			// Caps the upward speed at 200 for a short hop. Slower rises and descents are left
			// unchanged.
			m_currentJumpVelocity = Mathf.Max(m_currentJumpVelocity, 0f - m_abortJumpVelocity);
		}
	}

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
		// m_state is briefly GROUND so the NONE to WALK change plays the walk animation. That
		// change needs m_state == GROUND. Landing always restarts walking.
		if (m_state == CharacterState.STATE_FALLING && m_newState == CharacterState.STATE_GROUND)
		{
			m_state = CharacterState.STATE_GROUND;
			SetMoveState(CharacterMoveState.MOVE_WALK);
			m_state = CharacterState.STATE_FALLING;
		}
		// Entering a fall sets MOVE_NONE, which stops the horizontal step in UpdateTimed until
		// landing.
		if (m_newState == CharacterState.STATE_FALLING)
		{
			MoveStop();
		}
		m_state = m_newState;
	}

	protected virtual bool CheckGravity()
	{
		// The clamp value equals the IsBelowLevel limit, so sinking past it always triggers the
		// death below.
		m_position.y = Mathf.Min(m_position.y, (float)m_collisionLayerHeight + GetDisplayRect().height);
		if (IsBelowLevel())
		{
			// 1 and 4 match MESSAGE_DIE and PARAM_DIE_FALL in the enums above.
			SendMessage(1, 4);
			SetState(CharacterState.STATE_INACTIVE);
			return true;
		}
		if (m_position.y >= 0f)
		{
			int currentGroundCollisionId = m_currentGroundCollisionId;
			if (CheckGround())
			{
				if (m_state == CharacterState.STATE_FALLING)
				{
					// Only a landing from a fall lifts the feet onto the surface, with a 6-pixel
					// side margin.
					CorrectPosition(6);
				}
				SetState(CharacterState.STATE_GROUND);
				// A bottom collision is reported only when the ground pixel id changed, not on
				// every grounded step.
				if (currentGroundCollisionId != m_currentGroundCollisionId)
				{
					CollisionOccured(CollisionSpecs.COLLISION_BOTTOM_WALL, new Vector2(m_position.x, m_position.y), m_currentGroundCollisionId, CollisionBoxType.CBOX_CORE);
				}
				m_position.y = Mathf.Ceil(m_position.y);
				return true;
			}
		}
		if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING)
		{
			// A downward jump speed carries over into the fall, so the descent does not restart
			// slower.
			m_currentFallingVelocity = ((m_currentJumpVelocity > 0f) ? m_currentJumpVelocity : m_startFallingVelocity);
			m_gravity = m_fallingGravity;
		}
		SetState(CharacterState.STATE_FALLING);
		return false;
	}

	protected virtual bool CheckPlatformEnd()
	{
		// True when the pixel just below the feet at the leading edge (right edge facing right,
		// left edge otherwise) is not solid.
		int num = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)Mathf.Floor(Mathf.Ceil(m_position.y) + 1f)));
		int num2 = (int)(Mathf.Ceil(m_position.x) + m_collisionBox.x);
		if (m_direction == CharacterDirection.DIR_RIGHT)
		{
			num2 += (int)m_collisionBox.width;
		}
		num2 = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, num2));
		bool result = !CollisionHandler.Instance.HasCollisionFlag(num2, num, CollisionType.Collide);
		return result;
	}

	protected virtual bool CheckGround()
	{
		// Finds ground in the row under the box. It scans from the box middle to the right edge,
		// then from the middle back to the left edge. Both edge columns are skipped. Example: left
		// 100 and width 32 give num2 = 100, num3 = 131 and num4 = 115. The scans then cover
		// 115..130 and 114..101.
		int num = (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + m_collisionBox.height);
		if (num >= m_collisionLayerHeight)
		{
			return false;
		}
		int num2 = 0;
		num2 = ((m_direction != CharacterDirection.DIR_LEFT) ? ((int)Mathf.Max(0f, Mathf.Ceil(m_position.x) + m_collisionBox.x)) : ((int)Mathf.Max(0f, Mathf.Floor(m_position.x) + m_collisionBox.x)));
		int num3 = (int)Mathf.Min(m_collisionLayerWidth - 1, (float)num2 + m_collisionBox.width - 1f);
		int num4 = Mathf.Max(1, num2 + (num3 - num2 >> 1));
		bool result = false;
		CollisionHandler instance = CollisionHandler.Instance;
		for (int i = num4; i < num3; i++)
		{
			int collision = instance.GetCollision(i, num);
			if ((collision & 0x20) == 32)
			{
				m_currentGroundCollisionId = instance.GetCollision(i, num);
				result = true;
				if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING || i <= 0)
				{
					continue;
				}
				// While falling, a hit is rejected when the inner neighbour column has an empty
				// pixel with a pixel carrying bits 0x20 and 2 just below it, anywhere in the next
				// 9 rows. The character then keeps falling instead of standing on that edge.
				for (int j = num; j <= num + 8; j++)
				{
					if (instance.GetCollision(i - 1, j) == 0 && (instance.GetCollision(i - 1, j + 1) & 0x20) == 32 && (instance.GetCollision(i - 1, j + 1) & 2) == 2)
					{
						m_currentGroundCollisionId = 0;
						return false;
					}
				}
			}
		}
		for (int num5 = num4 - 1; num5 > num2; num5--)
		{
			int collision2 = instance.GetCollision(num5, num);
			if ((collision2 & 0x20) == 32)
			{
				m_currentGroundCollisionId = instance.GetCollision(num5, num);
				result = true;
				if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING || num5 >= m_collisionLayerWidth)
				{
					continue;
				}
				for (int k = num; k <= num + 8; k++)
				{
					if (instance.GetCollision(num5 + 1, k) == 0 && (instance.GetCollision(num5 + 1, k + 1) & 0x20) == 32 && (instance.GetCollision(num5 + 1, k + 1) & 2) == 2)
					{
						m_currentGroundCollisionId = 0;
						return false;
					}
				}
			}
		}
		// Fallback probe, widened by m_groundCollisionBoxAdd on each side. It accepts ground only
		// if the row above holds no pixel with bits 1 and 0x20, so a box already sunk into such
		// pixels is not reported as standing.
		if (!result)
		{
			if (num > 0)
			{
				num2 = ((m_direction != CharacterDirection.DIR_LEFT) ? ((int)Mathf.Max(0f, Mathf.Ceil(m_position.x) + m_collisionBox.x - (float)m_groundCollisionBoxAdd)) : ((int)Mathf.Max(0f, Mathf.Floor(m_position.x) + m_collisionBox.x - (float)m_groundCollisionBoxAdd)));
				int num6 = (int)Mathf.Min(m_collisionLayerWidth - 1, (float)num2 + m_collisionBox.width - 1f + (float)(m_groundCollisionBoxAdd * 2));
				bool flag = true;
				for (int l = num2; l <= num6; l++)
				{
					if ((instance.GetCollision(l, num - 1) & 1) == 1 && (instance.GetCollision(l, num - 1) & 0x20) == 32)
					{
						flag = false;
						break;
					}
				}
				if (flag)
				{
					for (int m = num2; m <= num6; m++)
					{
						if ((instance.GetCollision(m, num) & 1) == 1 && (instance.GetCollision(m, num) & 0x20) == 32)
						{
							result = true;
							break;
						}
					}
				}
			}
			if (!result)
			{
				m_currentGroundCollisionId = 0;
			}
		}
		return result;
	}

	protected virtual bool CheckCollisionsLeftRight()
	{
		int num = (int)m_position.y;
		int num2 = (int)m_lastCollisionLeftRightChecked.y;
		int num3 = 0;
		int num4 = 0;
		if (m_direction == CharacterDirection.DIR_LEFT)
		{
			num3 = (int)Mathf.Floor(m_position.x);
			num4 = (int)Mathf.Floor(m_lastCollisionLeftRightChecked.x);
		}
		else
		{
			num3 = (int)Mathf.Ceil(m_position.x);
			num4 = (int)Mathf.Ceil(m_lastCollisionLeftRightChecked.x);
		}
		// Skips the whole scan while the rounded position is unchanged. Rounding follows the
		// facing (floor left, ceil right), so any new pixel column the leading side enters is
		// checked.
		if (num3 == num4 && num == num2)
		{
			return false;
		}
		m_lastCollisionLeftRightChecked = m_position;
		// Map edges: x stays within [box width / 2, layer width - box width].
		if (m_position.x < (float)((int)m_collisionBox.width >> 1))
		{
			m_position.x = (int)m_collisionBox.width >> 1;
			CollisionOccured(CollisionSpecs.COLLISION_LEFT_WALL, default(Vector2), 1, CollisionBoxType.CBOX_CORE);
			return true;
		}
		if (m_position.x > (float)m_collisionLayerWidth - m_collisionBox.width)
		{
			m_position.x = (float)m_collisionLayerWidth - m_collisionBox.width;
			CollisionOccured(CollisionSpecs.COLLISION_RIGHT_WALL, default(Vector2), 1, CollisionBoxType.CBOX_CORE);
			return true;
		}
		CollisionHandler instance = CollisionHandler.Instance;
		int num5 = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)Mathf.Ceil(m_position.x)));
		int num7;
		if (m_canWalkSlope)
		{
			if ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND && m_horizontalVelocity > 0f)
			{
				// Climbs slopes only when grounded with positive velocity. Each pixel with bit 2
				// in the leading column, from the row above the feet up to the box top, lifts the
				// character by 1.
				int num6 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) - 1f)));
				num7 = 0;
				int num8 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(m_position.y + m_collisionBox.y)));
				for (int num9 = num6; num9 >= num8; num9--)
				{
					if ((instance.GetCollision(num5, num9) & 2) == 2)
					{
						num7++;
					}
				}
				if (num7 > 0)
				{
					m_position.y -= num7;
					int num10 = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)(Mathf.Floor(m_position.x) + m_collisionBox.x)));
					int num11 = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)(Mathf.Floor(m_position.x) + m_collisionBox.x + m_collisionBox.width - 1f)));
					// After the lift, a pixel with bit 0x20 in the row 8 below the new box top
					// means the head would enter a ceiling. The lift is undone and the slope is
					// reported as a wall.
					int num12 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + 8f)));
					for (int num13 = num10; num13 <= num11; num13++)
					{
						if ((instance.GetCollision(num13, num12) & 0x20) == 32)
						{
							m_position.y += num7;
							CollisionOccured((m_direction == CharacterDirection.DIR_LEFT) ? CollisionSpecs.COLLISION_LEFT_WALL : CollisionSpecs.COLLISION_RIGHT_WALL, new Vector2(num13, num12), instance.GetCollision(num13, num12), CollisionBoxType.CBOX_CORE);
							return true;
						}
					}
				}
				// Steps down a slope. If the pixel under the feet is empty, it counts the empty
				// pixels in the next 9 rows. Fewer than 8 means ground is near, and the character
				// snaps down that far (3 empty gives floor(y + 3)). Otherwise this counts as a
				// ledge, left to gravity.
				num7 = (int)(m_position.y + 1f);
				if (instance.GetCollision(num5, num7) == 0 && m_position.y <= (float)m_collisionLayerHeight + m_collisionBox.y)
				{
					int num14 = 0;
					int num15 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + 1f)));
					int num16 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, num15 + 8));
					for (int num17 = num15; num17 <= num16; num17++)
					{
						if (instance.GetCollision(num5, num17) == 0)
						{
							num14++;
						}
					}
					if (num14 < 8)
					{
						m_position.y = Mathf.Floor(m_position.y + (float)num14);
					}
				}
			}
		}
		else
		{
			// Characters that cannot walk slopes probe half a box width ahead. A pixel with bits
			// 0x20 and 2 counts as a wall, so slopes block them.
			num5 = (int)Mathf.Ceil(m_position.x);
			num5 += (int)((m_direction != CharacterDirection.DIR_RIGHT) ? ((float)(-m_collisionBox.width) / 2f) : (m_collisionBox.width / 2f));
			num5 = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, num5));
			int num18 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) - 1f)));
			num7 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y)));
			for (int num19 = num18; num19 >= num7; num19--)
			{
				if ((instance.GetCollision(num5, num19) & 0x20) == 32 && (instance.GetCollision(num5, num19) & 2) == 2)
				{
					CollisionOccured((m_direction == CharacterDirection.DIR_LEFT) ? CollisionSpecs.COLLISION_LEFT_WALL : CollisionSpecs.COLLISION_RIGHT_WALL, default(Vector2), 1, CollisionBoxType.CBOX_CORE);
					return true;
				}
			}
		}
		num7 = Mathf.Max(0, (int)(Mathf.Floor(m_position.x) + m_collisionBox.x));
		int num20 = Mathf.Min(m_collisionLayerWidth - 1, (int)m_position.x);
		if (m_direction == CharacterDirection.DIR_LEFT)
		{
			int num21 = -1;
			int num22 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + m_collisionBox.height + (float)num21)));
			int num23 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + 8f)));
			bool flag = false;
			for (int num24 = num22; num24 >= num23; num24--)
			{
				flag = false;
				for (int num25 = num20; num25 >= num7; num25--)
				{
					// Only the perimeter of the scanned rectangle is tested, and interior pixels
					// are skipped. The top 8 rows of the box are never checked.
					if (num24 != num22 && num24 != num23 && num25 != num20 && num25 != num7)
					{
						continue;
					}
					if (instance.HasCollisionFlag(num25, num24, CollisionType.Collide) && !instance.HasCollisionFlag(num25, num24, CollisionType.Slope))
					{
						flag = true;
						break;
					}
					if (instance.HasCollisionFlag(num25, num24, CollisionType.Slope))
					{
						break;
					}
				}
				if (flag)
				{
					break;
				}
			}
			if (flag)
			{
				m_position.x = Mathf.Floor(m_position.x + 1f);
				CollisionOccured(CollisionSpecs.COLLISION_LEFT_WALL, default(Vector2), 1, CollisionBoxType.CBOX_CORE);
				// Stored one pixel off so the next call's rounded position differs from it and the
				// early return cannot skip the recheck.
				m_lastCollisionLeftRightChecked = new Vector2(m_position.x + 1f, m_position.y);
				return true;
			}
		}
		num7 = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.x) + m_collisionBox.x + m_collisionBox.width - 1f)));
		num20 = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)m_position.x));
		if (m_direction == CharacterDirection.DIR_RIGHT)
		{
			int num26 = -1;
			int num27 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + m_collisionBox.height + (float)num26)));
			int num28 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + 8f)));
			bool flag2 = false;
			for (int num29 = num27; num29 >= num28; num29--)
			{
				flag2 = false;
				for (int num30 = num20; num30 <= num7; num30++)
				{
					if (num29 != num27 && num29 != num28 && num30 != num20 && num30 != num7)
					{
						continue;
					}
					if (instance.HasCollisionFlag(num30, num29, CollisionType.Collide) && !instance.HasCollisionFlag(num30, num29, CollisionType.Slope))
					{
						flag2 = true;
						break;
					}
					// Reaching here with Collide means the pixel is also a slope, so this matches
					// the left-hand Slope test.
					if (instance.HasCollisionFlag(num30, num29, CollisionType.Collide))
					{
						break;
					}
				}
				if (flag2)
				{
					break;
				}
			}
			if (flag2)
			{
				m_position.x = Mathf.Ceil(m_position.x - 1f);
				CollisionOccured(CollisionSpecs.COLLISION_RIGHT_WALL, default(Vector2), 1, CollisionBoxType.CBOX_CORE);
				m_lastCollisionLeftRightChecked = new Vector2(m_position.x - 1f, m_position.y);
				return true;
			}
		}
		return false;
	}

	protected virtual bool CheckCollisionsTop(ref float pMoveVelocity)
	{
		int num = (int)m_position.y;
		int num2 = (int)m_lastCollisionTopChecked.y;
		int num3 = 0;
		int num4 = 0;
		if (m_direction == CharacterDirection.DIR_LEFT)
		{
			num3 = (int)Mathf.Floor(m_position.x);
			num4 = (int)Mathf.Floor(m_lastCollisionTopChecked.x);
		}
		else
		{
			num3 = (int)Mathf.Ceil(m_position.x);
			num4 = (int)Mathf.Ceil(m_lastCollisionTopChecked.x);
		}
		if (num3 == num4 && num == num2)
		{
			return false;
		}
		m_lastCollisionTopChecked = m_position;
		CollisionHandler instance = CollisionHandler.Instance;
		if (pMoveVelocity < 0f)
		{
			// Head probe row, 8 pixels below the box top. All ceiling tests below use this single
			// row.
			int num5 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + 8f)));
			if (num5 > 0)
			{
				// Width of the corner strip tested for sliding: 16 pixels, or 0 (no corner slide)
				// when the rounded x is a multiple of 32.
				int num6 = ((num3 % 32 != 0) ? 16 : 0);
				int num7 = (int)Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0f, Mathf.Floor(m_position.x) + m_collisionBox.x));
				int num8 = (int)Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0f, Mathf.Floor(m_position.x) + m_collisionBox.x + (float)num6));
				int num9 = -1;
				int num10 = 0;
				bool flag = false;
				for (int i = num7; i < num8; i++)
				{
					if (instance.HasCollisionFlag(i, num5, CollisionType.Collide))
					{
						if (i > num9)
						{
							num9 = i;
						}
						num10++;
					}
					else
					{
						flag = true;
					}
				}
				int num11 = 16;
				// The head only partly overlaps solid pixels, and the solid run ends on a 16-pixel
				// boundary (column % 16 == 15), so a ceiling corner is clipped on the left. The
				// character slides right by up to num10 pixels. Example: hits at 109..111 give
				// num9 = 111 and num10 = 3.
				if (flag && num10 > 0 && num9 % num11 == num11 - 1)
				{
					// At most 2 slides per side. Setting the counter to -1 turns sliding off for
					// that side, and nothing here sets it back to 0.
					if (m_slideLeftCounter != -1 && m_slideLeftCounter < 2 && num9 != -1)
					{
						m_slideLeftCounter++;
						// -1 means no free column was found, so the corner is treated as a full
						// ceiling hit.
						int num12 = CheckSpaceForEvasing(num10, Side.LEFT);
						if (num12 == -1)
						{
							CollisionOccured(CollisionSpecs.COLLISION_TOP_WALL, new Vector2(num9, num5), instance.GetCollision(num9, num5), CollisionBoxType.CBOX_CORE);
							pMoveVelocity = 0f;
							m_position.y = Mathf.Floor(m_position.y);
							CheckGravity();
							return true;
						}
						m_position.x = Mathf.Floor(m_position.x) + (float)num12;
					}
					else
					{
						m_slideLeftCounter = -1;
					}
				}
				int num13 = m_collisionLayerWidth;
				num10 = 0;
				num8 = (int)Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0f, Mathf.Floor(m_position.x) + m_collisionBox.x + m_collisionBox.width - (float)num6));
				num7 = (int)Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0f, Mathf.Floor(m_position.x) + m_collisionBox.x + m_collisionBox.width - 1f));
				flag = false;
				for (int num14 = num7; num14 >= num8; num14--)
				{
					if (instance.HasCollisionFlag(num14, num5, CollisionType.Collide))
					{
						if (num14 < num13)
						{
							num13 = num14;
						}
						num10++;
					}
					else
					{
						flag = true;
					}
				}
				// Mirror of the left case: the leftmost solid column starts a 16-pixel cell, so
				// the character slides left.
				if (flag && num10 > 0 && num13 % num11 == 0)
				{
					if (m_slideRightCounter != -1 && m_slideRightCounter < 2 && num13 != m_collisionLayerWidth)
					{
						m_slideRightCounter++;
						int num15 = CheckSpaceForEvasing(num10, Side.RIGHT);
						if (num15 == -1)
						{
							CollisionOccured(CollisionSpecs.COLLISION_TOP_WALL, new Vector2(num13, num5), instance.GetCollision(num13, num5), CollisionBoxType.CBOX_CORE);
							pMoveVelocity = 0f;
							m_position.y = Mathf.Floor(m_position.y);
							CheckGravity();
							return true;
						}
						m_position.x = Mathf.Floor(m_position.x) - (float)num15;
					}
					else
					{
						m_slideRightCounter = -1;
					}
				}
				// Full-width head test, inset by one pixel on the left. Invisible pixels count as
				// ceiling here but not in the corner tests.
				num7 = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)Mathf.Floor(m_position.x + m_collisionBox.x + 1f)));
				num8 = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)Mathf.Floor(m_position.x + m_collisionBox.x + m_collisionBox.width - 1f)));
				for (int j = num7; j <= num8; j++)
				{
					if (instance.HasCollisionFlag(j, num5, CollisionType.Collide) || instance.HasCollisionFlag(j, num5, CollisionType.Invsible))
					{
						CollisionOccured(CollisionSpecs.COLLISION_TOP_WALL, new Vector2(j, num5), instance.GetCollision(j, num5), CollisionBoxType.CBOX_CORE);
						// Zeroing the referenced jump velocity ends the rise. Because 0 >= 0,
						// UpdateTimed also runs CheckGravity on this step.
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

	public bool IsBelowLevel()
	{
		return m_position.y >= (float)m_collisionLayerHeight + GetDisplayRect().height;
	}

	/// <summary>
	/// Lifts y to the highest solid row found within 8 rows above the box bottom, with margin
	/// columns trimmed off each side. Characters that cannot walk slopes ignore slope pixels. y
	/// only ever decreases here.
	/// </summary>
	public override void CorrectPosition(int margin)
	{
		int num = Mathf.Max(0, (int)(Mathf.Floor(m_position.x) + m_collisionBox.x));
		int num2 = (int)Mathf.Min(m_collisionLayerWidth - 1, (float)(int)m_position.x + m_collisionBox.x + m_collisionBox.width);
		int num3 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + m_collisionBox.height)));
		int num4 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, num3 - 8));
		num2 -= margin;
		num += margin;
		for (int num5 = num3; num5 >= num4; num5--)
		{
			for (int num6 = num2; num6 >= num; num6--)
			{
				if (!CollisionHandler.Instance.HasCollisionFlag(num6, num5, CollisionType.Collide))
				{
					continue;
				}
				if (m_canWalkSlope || !CollisionHandler.Instance.HasCollisionFlag(num6, num5, CollisionType.Slope))
				{
					if ((float)num5 < m_position.y)
					{
						m_position.y = num5;
					}
					break;
				}
			}
		}
	}

	private int CheckSpaceForEvasing(int count, Side side)
	{
		// Tries the full shift first, then smaller ones. It checks only the single column the
		// leading edge would move into, over the box height with the bottom row excluded. The
		// result is the shift that fits, or -1.
		int num = (int)Mathf.Floor(m_position.x + (float)((side != Side.LEFT) ? (-count) : count));
		int num2 = (int)Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0f, Mathf.Floor(m_position.y) + m_collisionBox.y + m_collisionBox.height));
		int num3 = (int)Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0f, Mathf.Floor(m_position.y) + m_collisionBox.y));
		for (int i = 0; i <= count; i++)
		{
			// LEFT means the corner is on the left and the body moves right, so the right edge's
			// new column is tested. RIGHT tests the new left edge.
			int num4 = ((side != Side.LEFT) ? ((int)((float)(num + i) + m_collisionBox.x)) : ((int)((float)(num - i) + m_collisionBox.x + m_collisionBox.width)));
			num4 = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, num4));
			bool flag = true;
			for (int j = num3; j < num2; j++)
			{
				if (CollisionHandler.Instance.HasCollisionFlag(num4, j, CollisionType.Collide))
				{
					flag = false;
					break;
				}
			}
			if (flag)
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
	/// Tests the four box corners, each inset by one pixel, for pixels that are both Collide and
	/// Normal. Only a nonzero push is tested.
	/// </summary>
	protected bool SodaPushesIntoWall(float sodaVelocityModifier)
	{
		if (sodaVelocityModifier != 0f)
		{
			CollisionHandler instance = CollisionHandler.Instance;
			int num = Mathf.Min(m_collisionLayerWidth - 1, Mathf.Max(0, (int)(Mathf.Floor(m_position.x) + m_collisionBox.x + 1f)));
			int num2 = Mathf.Min(m_collisionLayerHeight - 1, Mathf.Max(0, (int)(Mathf.Ceil(m_position.y) + m_collisionBox.y + m_collisionBox.height - 1f)));
			if (instance.HasCollisionFlag(num, num2, CollisionType.Collide) && instance.HasCollisionFlag(num, num2, CollisionType.Normal))
			{
				return true;
			}
			num += (int)(m_collisionBox.width - 2f);
			if (instance.HasCollisionFlag(num, num2, CollisionType.Collide) && instance.HasCollisionFlag(num, num2, CollisionType.Normal))
			{
				return true;
			}
			num2 -= (int)(m_collisionBox.height - 2f);
			if (instance.HasCollisionFlag(num, num2, CollisionType.Collide) && instance.HasCollisionFlag(num, num2, CollisionType.Normal))
			{
				return true;
			}
			num -= (int)(m_collisionBox.width - 2f);
			if (instance.HasCollisionFlag(num, num2, CollisionType.Collide) && instance.HasCollisionFlag(num, num2, CollisionType.Normal))
			{
				return true;
			}
		}
		return false;
	}
}
