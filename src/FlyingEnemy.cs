/*
 * An enemy that flies either left-right or up-down, chosen from the movement property in level
 * XML. Left-right flyers reuse the base horizontal motion and turn when they stray past maxdist1
 * left or maxdist2 right of their start. Up-down flyers are stepped here one millisecond at a
 * time. They bounce off the level's top and bottom, ceilings, ground, and the same distance
 * limits. Gravity applies only while falling, which Die sets, and soda pushes the flyer along its
 * own axis.
 */
using System;
using System.Globalization;
using UnityEngine;

public class FlyingEnemy : Enemy
{
    public enum FlyMovement
    {
        MOVEMENT_UP_DOWN,
        MOVEMENT_LEFT_RIGHT
    }

    public enum VerticalDirection
    {
        DIR_UP,
        DIR_DOWN
    }

    /// <summary>
    /// Stays left-right when the XML gives no movement property.
    /// </summary>
    protected FlyMovement m_movement = FlyMovement.MOVEMENT_LEFT_RIGHT;
    
    private Vector2 m_startPosition;
    /// <summary>
    /// Limits measured from the start position: maxdist1 to the left or upward, maxdist2 to the
    /// right or downward; zero means no limit.
    /// </summary>
    protected int m_maxdist1;
    protected int m_maxdist2;
    /// <summary>
    /// SetMovement zeroes whichever velocity cap the chosen axis doesn't use.
    /// </summary>
    protected float m_maxVerticalVelocity = 200;
    protected float m_verticalVelocity;
    protected VerticalDirection m_verticalDirection;
    
    protected override void Start()
    {
        base.Start();
        // Gravity is set here, but CheckGravity applies it only while falling.
        m_isFlyingEnemy = true;
        m_gravity = 500;
        // Distance limits are measured from this position.
        m_startPosition = m_position;
    }

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
        String movement = ParseXmlProperty(node, "movement");
        // Missing properties keep their defaults; any value other than "left-right" selects
        // up-down.
        if (movement != null)
        {
            if (movement == "left-right")
            {
                SetMovement(FlyMovement.MOVEMENT_LEFT_RIGHT);
            }
            else
            {
                SetMovement(FlyMovement.MOVEMENT_UP_DOWN);
            }
        }
        
        String maxdist1 = ParseXmlProperty(node, "maxdist1");
        if (maxdist1 != null)
        {
            // Parsed as a float and truncated, so "12.9" becomes 12.
            m_maxdist1 = (int)Convert.ToSingle(maxdist1, CultureInfo.InvariantCulture);
        }
        
        String maxdist2 = ParseXmlProperty(node, "maxdist2");
        if (maxdist2 != null)
        {
            m_maxdist2 = (int)Convert.ToSingle(maxdist2, CultureInfo.InvariantCulture);
        }

    }

    protected void SetMaxdist(int maxdist1, int maxdist2)
    {
        m_maxdist1 = maxdist1;
        m_maxdist2 = maxdist2;
    }

    protected void SetMovement(FlyMovement movement)
    {
        m_movement = movement;
        // reset the other velocity
        if (movement == FlyMovement.MOVEMENT_UP_DOWN)
        {
            m_maxHorizontalVelocity = 0;
        }
        else
        {
            m_maxVerticalVelocity = 0;
        }
    }

    protected void SetVerticalDirection(VerticalDirection dir)
    {
        m_verticalDirection = dir;
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
        // Inactive enemies skip all flight logic.
        if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
        {
            if (m_movement == FlyMovement.MOVEMENT_LEFT_RIGHT)
            {
                // Turns once the offset from start exceeds the limit on the side it is heading
                // toward. Example: start x 100 and maxdist1 50, heading left, turns at x below 50.
                if ((m_direction == CharacterDirection.DIR_LEFT && m_maxdist1 != 0 && 
                    m_startPosition.x - m_position.x > m_maxdist1) || 
                    (m_direction == CharacterDirection.DIR_RIGHT && m_maxdist2 != 0 && 
                    m_position.x - m_startPosition.x > m_maxdist2))
                {
                    ChangeDirection();
                }
            }
            else
            {
                // The soda push is consumed so it acts for one tick only. Going up, it is negated,
                // so a push toward larger y slows an upward flyer and speeds a downward one.
                float push = m_sodaPushForce.y;
                m_sodaPushForce.y = 0f;
                if (m_verticalDirection == VerticalDirection.DIR_UP)
                {
                    push = -push;
                }

                float vel = m_verticalVelocity + push;
                
                // Converts units per second into units per millisecond; the loop below moves that
                // far once per elapsed millisecond. Example: velocity 200 and delta 16 give 16
                // steps of 0.2, 3.2 units in all.
                float distance = vel * 0.001f;

                // Leaving on a turn stops any further distance being applied in this tick.
                while (delta-- > 0)
                {
                    // A flyer with no move state runs through the loop without moving.
                    if (m_moveState != CharacterMoveState.MOVE_NONE)
                    {
                        if (m_verticalDirection == VerticalDirection.DIR_UP)
                        {
                            m_position.y -= distance;

                            // Passing the top of the level turns it around.
                            if ((m_position.y + m_collisionBox.y) < 0)
                            {
                                ChangeVerticalDirection();
                                break;
                            }
                        
                            // CheckCollisionsTop takes the velocity by ref, so the sign is flipped
                            // around the call and restored only when no turn happens; a turn
                            // zeroes the velocity anyway.
                            m_verticalVelocity = -m_verticalVelocity;   // HACK: Reverse for collider and back
                            if(CheckCollisionsTop(ref m_verticalVelocity) || 
                                    (m_maxdist1 != 0 && m_startPosition.y - m_position.y > m_maxdist1))
                            {
                                ChangeVerticalDirection();
                                break;
                            }

                            m_verticalVelocity = -m_verticalVelocity;
                        }
                        else if (m_verticalDirection == VerticalDirection.DIR_DOWN)
                        {
                            m_position.y += distance;
                            
                            // Passing the bottom of the collision layer turns it around.
                            if ((m_position.y + m_collisionBox.y + m_collisionBox.height) > m_collisionLayerHeight)
                            {
                                ChangeVerticalDirection();
                                break;
                            }
                            
                            // Ground below, or passing maxdist2 below the start, also turns it.
                            if (CheckGround() || 
                                (m_maxdist2 != 0 && m_position.y - m_startPosition.y > m_maxdist2))
                            {
                                ChangeVerticalDirection();
                                break;
                            }
                            
                        }
                    }
                }
                
                
            }
        }
    }

    /// <summary>
    /// Up-down flyers change vertical speed here; left-right ones use the base acceleration.
    /// Walking gains 0.6 of the acceleration rate per ms and switches to running at the cap.
    /// Running stays capped. Turning holds speed at zero until the turn animation ends. Slowing
    /// loses 0.6 per ms and stops at zero.
    /// </summary>
    protected override void UpdateAcceleration(int delta)
    {
        // vertical velocity
        if (m_movement == FlyMovement.MOVEMENT_UP_DOWN)
        {
            switch (m_moveState)
            {
                case CharacterMoveState.MOVE_WALK:
                    m_verticalVelocity += m_accelerationRate * delta * 0.6f;
                    if (m_verticalVelocity > m_maxVerticalVelocity)
                    {
                        m_verticalVelocity = m_maxVerticalVelocity;
                        SetMoveState(CharacterMoveState.MOVE_RUN);
                    }
                    break;
                case CharacterMoveState.MOVE_TURN:
                    m_verticalVelocity = 0;
                    break;
                case CharacterMoveState.MOVE_RUN:
                    m_verticalVelocity += m_accelerationRate * delta * 0.6f;
                    if (m_verticalVelocity > m_maxVerticalVelocity)
                    {
                        m_verticalVelocity = m_maxVerticalVelocity;
                    }
                    break;
                case CharacterMoveState.MOVE_SLOWDOWN:
                    m_verticalVelocity -= delta * 0.6f;
                    if (m_verticalVelocity <= 0)
                    {
                        m_verticalVelocity = 0;
                        SetMoveState(CharacterMoveState.MOVE_NONE);
                    }
                    break;
                    
            }
        }
        else
        {
            base.UpdateAcceleration(delta);
        }
    }

    protected override bool CheckCollisionsLeftRight()
    {
        if (m_movement == FlyMovement.MOVEMENT_LEFT_RIGHT)
        {
            return base.CheckCollisionsLeftRight();
        }

        // Up-down flyers skip horizontal wall checks.
        return false;
    }

    /// <summary>
    /// Swaps left and right. A falling enemy only changes its fall animation; otherwise it enters
    /// MOVE_TURN, which AnimationEnd turns back into walking.
    /// </summary>
    protected virtual void ChangeDirection()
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
        if ((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
        {
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "fall_left" : "fall_right");
        }
        else
        {
            SetMoveState(CharacterMoveState.MOVE_TURN);
        }
    }

    /// <summary>
    /// Zeroing the speed makes the flyer accelerate from rest in the new direction.
    /// </summary>
    protected virtual void ChangeVerticalDirection()
    {
        m_verticalVelocity = 0;
        switch (m_verticalDirection)
        {
            case VerticalDirection.DIR_UP:
                m_verticalDirection = VerticalDirection.DIR_DOWN;
                break;
            case VerticalDirection.DIR_DOWN:
                m_verticalDirection = VerticalDirection.DIR_UP;
                break;
        }
    }

    protected override void CollisionOccured(CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox)
    {
        base.CollisionOccured(specs, position, collisionId, cbox);
        // Reacts only while jumping or on ground. Side walls turn left-right flyers. A bottom wall
        // makes the enemy inactive, which stops flight updates and AnimationEnd handling.
        if ((m_state & (CharacterState.STATE_JUMPING | CharacterState.STATE_GROUND)) != 0)
        {
            switch (specs)
            {
                case CollisionSpecs.COLLISION_LEFT_WALL:
                case CollisionSpecs.COLLISION_RIGHT_WALL:
                    if (m_movement == FlyMovement.MOVEMENT_LEFT_RIGHT)
                    {
                        ChangeDirection();
                    }
                    break;
                case CollisionSpecs.COLLISION_BOTTOM_WALL:
                    SetState(CharacterState.STATE_INACTIVE);
                    StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "die_left" : "die_right");
                    break;
            }
        }
    }

    /// <summary>
    /// Setting a direction also starts moving that way and plays the matching animation.
    /// </summary>
    protected override void SetDirection(CharacterDirection dir)
    {
        base.SetDirection(dir);
        ProcessDirection();
    }

    /// <summary>
    /// Gravity is skipped unless falling, so a flyer stays aloft until it dies.
    /// </summary>
    protected override bool CheckGravity()
    {
        if ((m_state & CharacterState.STATE_FALLING) != 0)
        {
            return base.CheckGravity();
        }

        return false;
    }

    public override void AnimationEnd()
    {
        // Inactive enemies ignore animation ends, so a death animation doesn't lead back to
        // walking.
        if ((m_state & CharacterState.STATE_INACTIVE) != 0)
        {
            return;
        }
        switch (m_moveState)
        {
            case CharacterMoveState.MOVE_TURN:
                SetMoveState(CharacterMoveState.MOVE_WALK);
                break;
        }
        
    }

    protected virtual void ProcessDirection()
    {
        switch (m_direction)
        {
            case CharacterDirection.DIR_LEFT:
                MoveLeft();
                StartAnimation("left");
                break;
            case CharacterDirection.DIR_RIGHT:
                MoveRight();
                StartAnimation("right");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles only death messages. Water moves it 32 units lower and plays die_water. Acid plays
    /// the fall animation. An explosion kills only enemies flagged bombable. Other damage types and
    /// messages are ignored.
    /// </summary>
    public override void SendMessage(int message, int param)
    {
        switch (message)
        {
            case (int)ObjectMessage.MESSAGE_DIE:
                switch ((DamageType)param)
                {
                    case DamageType.DAMAGE_WATER:
                    {
                        m_position.y += 32f;
                        Die("die_water");
                        break;
                    }
                    case DamageType.DAMAGE_ACID:
                    {
                        Die(m_direction == CharacterDirection.DIR_LEFT ? "fall_left" : "fall_right");
                        break;
                    }
                    case DamageType.DAMAGE_EXPLOSION:
                    {
                        if ((m_enemyFlags & (uint)ENEMY_FLAGS.FLAG_TYPE_BOMBABLE) == (uint)ENEMY_FLAGS.FLAG_TYPE_BOMBABLE)
                        {
                            Die(m_direction == CharacterDirection.DIR_LEFT ? "fall_left" : "fall_right");
                        }
                        break;
                    }
                    default:
                        break;
                }
                break;
            default:
                break;
        }
    }

    protected override void Die(String anim)
    {
        // The inactive check keeps an inactive enemy from dying. Dying reports the kill, plays the
        // die sound if one is set, sets the falling state so gravity applies, and turns collision
        // off.
        if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
        {
            OnKilledByHero();
            
            if (m_soundDie != string.Empty)
            {
                Managers.AudioPlayer.PlaySound(m_soundDie);
            }
            
            SetState(CharacterState.STATE_FALLING);
            m_collide = false;
            StartAnimation(anim);

        }
    }

    /// <summary>
    /// Copies the pending m_newState into m_state whenever they differ, with nothing else done on
    /// the change.
    /// </summary>
    protected override void UpdateStateChanges()
    {
        if (m_state != m_newState)
        {
            m_state = m_newState;
        }
    }

    public override void OnSodaCollision(ref Vector2 pushVector)
    {
        // Inactive enemies ignore soda. The push is scaled by SODA_JET_PUSH_FORCE along the
        // flyer's own axis; UpdateTimed uses the vertical part once.
        if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
        {
            if (m_movement == FlyMovement.MOVEMENT_UP_DOWN)
            {
                m_sodaPushForce.y = pushVector.y * SODA_JET_PUSH_FORCE;
            }
            else
            {
                m_sodaPushForce.x = pushVector.x * SODA_JET_PUSH_FORCE;
            }
        }
        else
        {
            Debug.Log("inactive");
        }
    }
}
