/*
 * A platform that bobs around its start height until the hero touches it, then carries the hero
 * toward start plus distance. Each tick it sets the hero's y to its own. If the riding hero drops
 * below the level, it starts the target map once. Classic-mode targets go through the
 * classic_start sub-level, and other targets keep the current level's stats. After the hero
 * leaves, the platform moves back within its idle range and resumes bobbing. UpdateTimed drives
 * this state machine through DoGameplayStep, while CollisionWithHero and the passenger step set
 * the hero's riding flag.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class ExitElevator : LevelObject
{
    private enum ElevatorState
    {
        ES_IDLE,
        ES_PASSENGER,
        ES_RETURN
    }

    /// <summary>
    /// Set when a sub-level start is requested and never cleared, so the transfer happens at most
    /// once per instance.
    /// </summary>
    private bool m_transferInProgress;
    private ElevatorState m_elevatorState;
    private string m_target;
    /// <summary>
    /// Both distances come from XML multiplied by 4; a distance of 10 becomes 40 units.
    /// </summary>
    private float m_moveDistance;
    private float m_idleMoveDistance;
    /// <summary>
    /// Y value around which idle bobbing and the return step work.
    /// </summary>
    private Vector2 m_startPosition;
    /// <summary>
    /// Direction flag shared by idle bobbing and MoveTo: true means y is increasing.
    /// </summary>
    private bool m_idleMovingDown;
    private Giana m_passenger;
    
    protected override void Start()
    {
        base.Start();
        StartAnimation("idle");
        // Recorded here, so the idle range and travel distance are measured from where the level
        // placed the platform.
        m_startPosition = GetPosition();
        m_idleMovingDown = false;
        m_elevatorState = ElevatorState.ES_IDLE;
    }

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
        String target = ParseXmlProperty(node, "target");
        String moveDistance = ParseXmlProperty(node, "distance");
        String idleRange = ParseXmlProperty(node, "idlerange");
        
        m_target = target;
        m_moveDistance = Convert.ToSingle(moveDistance, CultureInfo.InvariantCulture) * 4f;
        m_idleMoveDistance = Convert.ToSingle(idleRange, CultureInfo.InvariantCulture) * 4f;
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
        DoGameplayStep(delta);
    }

    public override void CollisionWithHero()
    {
        // A touch while the hero isn't riding makes the hero this platform's passenger and moves
        // the hero's y onto the platform; touches while riding only move y onto it again.
        if (!Game.GetGame().GetCurrentLevel().m_giana.IsRidingElevator())
        {
            m_passenger = Game.GetGame().GetCurrentLevel().m_giana;
            m_passenger.SetOnElevator(true);
            m_passenger.SetPosition(new Vector2(m_passenger.GetPosition().x, GetPosition().y));
            m_elevatorState = ElevatorState.ES_PASSENGER;
        }
        else
        {
            m_passenger.SetPosition(new Vector2(m_passenger.GetPosition().x, GetPosition().y));
        }
    }

    /// <summary>
    /// Moves y toward destinationHeight by at most maxStep, lands exactly on it when within reach,
    /// and returns true once there. It also sets m_idleMovingDown to the direction taken, even when
    /// called by the passenger or return steps. Example: y 100, target 110, step 4 gives 104 and
    /// false; from y 108 it gives 110 and true.
    /// </summary>
    private bool MoveTo(float destinationHeight, float maxStep)
    {
        Vector2 pos = GetPosition();
        if (Mathf.Abs(pos.y - destinationHeight) <= maxStep)
        {
            pos.y = destinationHeight;
        }
        else
        {
            if (pos.y < destinationHeight)
            {
                m_idleMovingDown = true;
                pos.y += maxStep;
            }
            else
            {
                pos.y -= maxStep;
                m_idleMovingDown = false;
            }
        }
        SetPosition(pos);
        // Exact comparison is reliable because the arrival case assigns the destination directly.
        return pos.y == destinationHeight;
    }

    private void DoGameplayStep_Idle(int delta)
    {
        // A zero idle range keeps the platform still while idle.
        if (m_idleMoveDistance != 0)
        {
            if (m_idleMovingDown)
            {
                // Idle speed is 4*16 = 64 units per second; a 16 ms tick moves about 1.02 units.
                if (MoveTo(m_startPosition.y + m_idleMoveDistance, 4*16*delta*0.001f))
                {
                    m_idleMovingDown = false;
                }
            }
            else
            {
                if (MoveTo(m_startPosition.y - m_idleMoveDistance, 4*16*delta*0.001f))
                {
                    m_idleMovingDown = true;
                }
            }
        }

    }

    private void DoGameplayStep_Passenger(int delta)
    {
        // Once the hero is no longer riding, the platform switches to returning.
        if (!m_passenger.IsRidingElevator())
        {
            m_elevatorState = ElevatorState.ES_RETURN;
        }
        else
        {
            // Passenger speed is 128 units per second, twice the idle speed. After arrival, MoveTo
            // keeps the platform at start plus distance.
            MoveTo(m_startPosition.y + m_moveDistance, 4*32*delta*0.001f);
            m_passenger.SetPosition(new Vector2(m_passenger.GetPosition().x, GetPosition().y));
            // The transfer fires once, when the riding hero is below the level. Classic-mode
            // targets are unlocked and started under classic_start with fixed id and diamond
            // numbers. Other targets carry over the current level's name, id and red diamond
            // counts.
            if (!m_transferInProgress && m_passenger.IsBelowLevel())
            {
                m_transferInProgress = true;
                if (m_target.Contains("classicmode"))
                {
                    Game.GetGame().GetGameProgress().UnlockRetroLevel(m_target);
                    Game.GetGame().StartSubLevel("classic_start", "8-10", 
                        0, 1,
                        Game.GetGame().GetCurrentLevel().IsPerfect() ? Game.GameTaskParam.LEVEL_FINISHED_PERFECT : Game.GameTaskParam.LEVEL_FINISHED,
                        m_target, "0-0", 0, false);
                }
                else
                {
                    Game.GetGame().StartSubLevel(Game.GetGame().GetGameProgress().GetCurrentLevelName(), 
                        Game.GetGame().GetGameProgress().GetCurrentLevelId(),
                        Game.GetGame().GetCurrentLevel().GetRedDiamondsCollected(),
                        Game.GetGame().GetCurrentLevel().GetRedDiamondCount(),
                        Game.GetGame().GetCurrentLevel().IsPerfect() ? Game.GameTaskParam.LEVEL_FINISHED_PERFECT : Game.GameTaskParam.LEVEL_FINISHED,
                        m_target, "0-0", 0, false);
                }
            }
            
            // Decides whether the hero stays aboard. On ground, the hero is dropped when its
            // horizontal span no longer overlaps the platform's. Jumping or falling always drops
            // it, and any other state keeps it aboard.
            if (m_passenger.IsRidingElevator())
            {
                if ((m_passenger.GetState() & Character.CharacterState.STATE_GROUND) == Character.CharacterState.STATE_GROUND)
                {
                    // Spans are integer columns: the floored position plus the box offset, clamped
                    // to 0 and to the collision layer width minus one. Example: hero x 10.7, box x
                    // -4, width 8 gives 6 to 14.
                    int passengerFromX = (int)Mathf.Max(0, (int)Mathf.Floor(m_passenger.GetPosition().x) + m_passenger.GetCollisionBox().x);
                    int passengerToX = (int)Mathf.Min(Game.GetGame().GetCurrentLevel().GetCollisionLayer().GetWidth() - 1, passengerFromX + m_passenger.GetCollisionBox().width);

                    int elevatorFromX = (int)Mathf.Max(0, (int)Mathf.Floor(m_position.x) + m_collisionBox.x);
                    int elevatorToX = (int)Mathf.Min(Game.GetGame().GetCurrentLevel().GetCollisionLayer().GetWidth() - 1, elevatorFromX + m_collisionBox.width);

                    // Spans that share an edge column still overlap; only a gap between them drops
                    // the hero.
                    if (passengerToX < elevatorFromX || passengerFromX > elevatorToX)
                    {
                        m_passenger.SetOnElevator(false);
                    }
                    
                    
                }
                else if ((m_passenger.GetState() & Character.CharacterState.STATE_JUMPING) == Character.CharacterState.STATE_JUMPING ||
                    (m_passenger.GetState() & Character.CharacterState.STATE_FALLING) == Character.CharacterState.STATE_FALLING)
                {
                    m_passenger.SetOnElevator(false);
                }
                else
                {
                    m_passenger.SetOnElevator(true);
                }
            }
                

        }
    }

    private void DoGameplayStep_Return(int delta)
    {
        // Moves back at idle speed only until inside the idle range of the start height, then idle
        // bobbing resumes from that point.
        Vector2 pos = GetPosition();
        if (pos.y > m_startPosition.y + m_idleMoveDistance)
        {
            MoveTo(m_startPosition.y, 4*16*delta*0.001f);
        }
        else if (pos.y < m_startPosition.y - m_idleMoveDistance)
        {
            MoveTo(m_startPosition.y, 4*16*delta*0.001f);
        }
        else
        {
            m_elevatorState = ElevatorState.ES_IDLE;
        }
    }

    private void DoGameplayStep(int delta)
    {
        // Called every UpdateTimed; the state changes only inside the step methods and
        // CollisionWithHero.
        switch (m_elevatorState)
        {
            case ElevatorState.ES_IDLE:
                DoGameplayStep_Idle(delta);
                break;
            case ElevatorState.ES_PASSENGER:
                DoGameplayStep_Passenger(delta);
                break;
            case ElevatorState.ES_RETURN:
                DoGameplayStep_Return(delta);
                break;
        }
    }
}
