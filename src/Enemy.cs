/*
 * Enemy character that stays dormant until its display rectangle reaches the screen, then walks,
 * speeds up and can be killed or popped. Each timed update checks activation, runs the base
 * character update only while active, advances a pop hop if one is running, and then applies
 * acceleration for the current move state. Deaths arrive through SendMessage with CHAR_MSG_DEAD
 * and a cause parameter, which picks the animation passed to Die. Die clears collision and ends in
 * STATE_INACTIVE. Pop dissolves a dead enemy, kills a live one, or starts a short hop that
 * restores the saved states when it lands.
 */
using UnityEngine;

public class Enemy : Character
{
	/// <summary>
	/// Bit values combined in m_enemyFlags. Hero tests the jump bit before a stomp, and SendMessage
	/// tests the bullet bit for CHAR_MSG_ATTACKED.
	/// </summary>
	public const int ENEMY_FLAG_NONE = 0;
	public const int ENEMY_FLAG_KILLABLE_BY_JUMP = 1;
	public const int ENEMY_FLAG_KILLABLE_BY_BULLET = 2;	
	
	/// <summary>
	/// Bit mask of ENEMY_FLAG_* values. GetOtherFlags returns it so Hero can read it without
	/// knowing this type.
	/// </summary>
	public int m_enemyFlags;
	public string m_soundDie;
	public float m_accelerationRate = 1f;
	public bool m_deadVisible = true;
	
	protected bool m_active;
	protected bool m_popped;
	protected float m_currentPopJumpVelocity;										// Jump velocity when popped
	/// <summary>
	/// Y position when the hop began. UpdatePop ends the hop once y is back at or past this value.
	/// </summary>
	private float m_popStartHeight;
	/// <summary>
	/// State and move state saved by Pop and restored by UpdatePop on landing.
	/// </summary>
	private CharacterState m_prePopState;
	private CharacterMoveState m_prePopMoveState;
	/// <summary>
	/// Negative, so the hop first moves toward smaller y and gravity in UpdatePop brings it back.
	/// </summary>
	protected float m_startPopJumpVelocity = -12f;
	
	private TiledLayer m_layer;
	
	protected GianaLevel m_level;
	
	protected int m_waterCollisionId = CollisionHandler.COLLISION_FLAG_WATER_SPLASH;	// Fixed id to check collisions with water.
	
	protected override void Start()
	{
		base.Start();
		
		ConstructInit();
		
		// CheckActivation reads m_level on every update, so it must be set before the first
		// UpdateTimed.
		m_level = Game.GetGame().GetCurrentLevel();
	}
	
	public override void Parse(XMLNode node)
	{
		base.Parse(node);
		
		// Any value other than "left", including a missing property, leaves the enemy facing
		// right.
		string direction = ParseXmlProperty(node, "direction");
		if (direction == "right")
		{
			SetDirection(CharacterDirection.DIR_RIGHT);
		} 
		else if (direction == "left")
		{
			SetDirection(CharacterDirection.DIR_LEFT);
		}
		else 
		{
			SetDirection(CharacterDirection.DIR_RIGHT);		
		}
			 
	}
	
	private void ConstructInit()
	{
		// The enemy flag is what makes Hero.CollisionWithGameObject treat this object as an enemy.
		m_flags |= GAMEOBJ_FLAG_ENEMY;
		m_collidesWithSoda = true;
	}
	
	protected override void UpdateTimed(int delta)
	{
		// Activation is tested on every update. Nothing in this class clears m_active, so once the
		// enemy has been on screen it stays active.
		CheckActivation();
		
		if (m_active)
			base.UpdateTimed(delta);
		else
			m_lastDirection = m_direction;
			
		if (m_popped)
			UpdatePop(delta);
			
		// Acceleration runs even when dormant or popped. In MOVE_NONE it changes nothing.
		UpdateAcceleration(delta);
	}
	
	public virtual void CheckActivation()
	{
		if (!m_active)
		{
            int posX = (int)m_position.x;
            int posY = (int)m_position.y;

            Vector2 levelPos = m_level.GetLevelPos();
            Rect displayRect = GetDisplayRect();

            // World position minus level scroll plus display-rect offset gives screen coordinates.
            // Example: posX 500, scroll 400, rect.x -8 gives displayX 92. The enemy activates when
            // any part of the rect overlaps the screen.
            int displayX = (int)(posX - levelPos.x + displayRect.x);
            int displayY = (int)(posY - levelPos.y + displayRect.y);

            if (displayX + displayRect.width >= 0 && displayY + displayRect.height >= 0 &&
                displayX < m_level.m_pixelScreenWidth && displayY < m_level.m_pixelScreenHeight)
				Activate();
		}
	}
	
	protected virtual void Activate()
	{
		m_active = true;
		// Walking starts here, and UpdateAcceleration ramps the speed up from it.
		SetMoveState(CharacterMoveState.MOVE_WALK);
	}
	
	protected virtual void UpdateAcceleration(int delta)
	{
		switch(m_moveState)
		{
			case CharacterMoveState.MOVE_WALK:
				// Speed grows by rate * delta * 0.6 each update. With rate 1 and delta 16 that is
				// 9.6 per update, capped at m_maxHorizontalVelocity, where the state switches to
				// MOVE_RUN.
				m_horizontalVelocity += m_accelerationRate * delta * 0.6f;
				if (m_horizontalVelocity > m_maxHorizontalVelocity)
				{
					m_horizontalVelocity = m_maxHorizontalVelocity;
					SetMoveState(CharacterMoveState.MOVE_RUN);
				}
				break;
			
			case CharacterMoveState.MOVE_TURN:
				// Turning holds the enemy still until AnimationEnd returns it to walking.
				m_horizontalVelocity = 0;
				break;
			
			case CharacterMoveState.MOVE_RUN:
				m_horizontalVelocity += m_accelerationRate * delta * 0.6f;
				if (m_horizontalVelocity > m_maxHorizontalVelocity)
				{
					m_horizontalVelocity = m_maxHorizontalVelocity;
					SetMoveState(CharacterMoveState.MOVE_RUN);
				}
				break;
			
			case CharacterMoveState.MOVE_SLOWDOWN:
				// Slowdown ignores m_accelerationRate and loses 0.6 per ms. At zero the state
				// becomes MOVE_NONE.
				m_horizontalVelocity -= delta * 0.6f;
				if (m_horizontalVelocity <= 0)
				{
					m_horizontalVelocity = 0;
					SetMoveState(CharacterMoveState.MOVE_NONE);
				}
				break;
		}
	}
	
	public override int GetOtherFlags()
	{
		return m_enemyFlags;
	}

    protected virtual void Die(string anim) 
	{
        // Die only acts while STATE_INACTIVE is not set in m_state, so further death messages have
        // no effect once it is set.
        if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
			OnKilledByHero();

            m_dead = true;

            MoveStop();

            m_collide = false;

            // An empty animation name, as used for crushing, skips all visuals and sounds.
            if (anim != string.Empty)
			{

				// A falling enemy always dissolves, whatever animation was asked for. Pop(true)
				// sets STATE_FALLING first to take this path.
				if ((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
				{
					Managers.AudioPlayer.PlaySound("dissolve");

					// Indexing [0] requires at least one AnimSprite. The second sprite, if
					// present, carries the effect animation.
					AnimSprite[] animSprites = GetComponents<AnimSprite>();
					AnimSprite mainSprite = animSprites[0];

					mainSprite.Hide(true);

					if (animSprites.Length > 1)
					{
						AnimSprite secondarySprite = animSprites[1];
						secondarySprite.PlayAnim("Dissolve");
					}
				}
				else
				{
					// Water deaths hide the main sprite and play the water animation on the second
					// sprite. Other names play on the character itself.
					if (anim != "die_water") StartAnimation(anim);
					else
					{
						AnimSprite[] animSprites = GetComponents<AnimSprite>();
						AnimSprite mainSprite = animSprites[0];

						mainSprite.Hide(true);
						
						if (animSprites.Length > 1)
						{
							AnimSprite secondarySprite = animSprites[1];
							secondarySprite.PlayAnim("normal_l_die_water");
						}
					}

					// Water deaths always use the water sound. Other deaths use m_soundDie unless
					// it is empty.
					if (anim == "die_water") Managers.AudioPlayer.PlaySound("water_fall");
					else if (m_soundDie != string.Empty) 
						Managers.AudioPlayer.PlaySound(m_soundDie);
				}
			
			}

			SetState(CharacterState.STATE_INACTIVE);
        }
    }

	/// <summary>
	/// When the turn animation finishes, walking resumes. Endings in other move states are ignored.
	/// </summary>
	public override void AnimationEnd()
	{
		switch(m_moveState)
		{
		case CharacterMoveState.MOVE_TURN:
			SetMoveState(CharacterMoveState.MOVE_WALK);
			break;
		}
	}
	
	protected override void CollisionOccured(CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox)
	{
		base.CollisionOccured(specs, position, collisionId, cbox);
        
		// A landing counts as water when the collision id contains every bit of
		// m_waterCollisionId.
		if (specs == CollisionSpecs.COLLISION_BOTTOM_WALL && (collisionId & m_waterCollisionId) == m_waterCollisionId)
			SendMessage(Character.CHAR_MSG_DEAD, Character.CHAR_MSG_DEAD_WATER);
	}
	
	public override void SendMessage(int message, int param)
	{
		switch(message)
		{
			case Character.CHAR_MSG_DEAD:
			{
				
				switch(param)
				{
					case Character.CHAR_MSG_DEAD_WATER:
						// Moves the enemy 32 pixels toward larger y before the water death
						// animation.
						m_position.y += 32f;
						Die("die_water");
					break;
					
					case Character.CHAR_MSG_ATTACKED:
						// A bullet hit kills only enemies with the bullet flag. Others ignore it.
						if ((m_enemyFlags & Enemy.ENEMY_FLAG_KILLABLE_BY_BULLET) == Enemy.ENEMY_FLAG_KILLABLE_BY_BULLET)
						{
							// The death animation faces away from the enemy's direction: a
							// left-facing enemy plays "die_right".
							Die(m_direction == CharacterDirection.DIR_LEFT ? "die_right" : "die_left");
						}
					break;

					case Character.CHAR_MSG_DEAD_CRUSH:
						// A crushed enemy is hidden and dies with no animation or sound.
						SetVisible(false);
						Die(string.Empty);	
					break;

					default:   // Default is die by pressed. Ie. like Hero's Kick Shield
						Die(m_direction == CharacterDirection.DIR_LEFT ? "die_right" : "die_left");
					break;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Pop from soda jet, out of the screen or other reasons
	/// </summary>
	/// <param name="kill">If TRUE, kill the enemy instead of pop</param>
	public void Pop(bool kill)
	{
		// For an enemy that is already dead, Pop only plays the dissolve effect, and only if
		// m_deadVisible is set. No state changes.
		if (m_dead)
		{
			if (m_deadVisible)
			{
				Managers.AudioPlayer.PlaySound("dissolve");

				AnimSprite[] animSprites = GetComponents<AnimSprite>();
				AnimSprite mainSprite = animSprites[0];

				mainSprite.Hide(true);

				if (animSprites.Length > 1)
				{
					AnimSprite secondarySprite = animSprites[1];
					secondarySprite.PlayAnim("Dissolve");
				}
			}
		}
		else if (kill)
		{
			m_state = CharacterState.STATE_FALLING;					// HARDCODE: Jump over any palform of the screen
			Die("dissolve");
		}
		else if (!m_popped)
		{
			// The current animation name is read before the state changes and started again
			// afterwards, so the popped enemy keeps the same animation.
			string animName = GetCurrentAnimationName();
			
			m_prePopState = m_state;
			m_prePopMoveState = m_moveState;
			
			SetState(CharacterState.STATE_INACTIVE);
			SetMoveState(CharacterMoveState.MOVE_NONE);
			
			StartAnimation(animName);
			
			m_currentPopJumpVelocity = m_startPopJumpVelocity;
			m_popStartHeight = m_position.y;
			
			// Collision stays off for the whole hop. A second Pop during the hop is ignored by the
			// check above.
			m_popped = true;
			m_collide = false;
		}
	}
	
	public void UpdatePop(int delta)
	{
		// Velocity gains 0.033 per ms, but position moves by the full velocity each update. With
		// delta 16 the gain is 0.528 per update, so the -12 start takes about 23 updates to stop
		// rising.
		m_currentPopJumpVelocity += 33f * delta * 0.001f;
		m_position.y += m_currentPopJumpVelocity;
			
		// On landing, y is snapped to the start height and collision is restored. A saved TURN or
		// NONE becomes WALK so the enemy moves again.
		if (m_position.y >= m_popStartHeight)
		{
			m_position.y = m_popStartHeight;
			m_popped = false;
			m_collide = true;
			
			m_currentPopJumpVelocity = 0;
			
			if (m_prePopMoveState == CharacterMoveState.MOVE_TURN)
				m_prePopMoveState = CharacterMoveState.MOVE_WALK;
				
			if (m_prePopMoveState == CharacterMoveState.MOVE_NONE)
				m_prePopMoveState = CharacterMoveState.MOVE_WALK;
			
			SetState(m_prePopState);
			SetMoveState(m_prePopMoveState);
		}
	}
	
	protected virtual void OnKilledByHero()
	{
		// The kill is passed on to a GianaGameObject component on the same object, if one exists.
		GianaGameObject gianaObject = gameObject.GetComponent<GianaGameObject>();
		if (gianaObject != null)
		{
			gianaObject.OnKilledByHero();
		}
	}
}
