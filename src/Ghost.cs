/*
 * A looking ground enemy that stays put. Start zeroes gravity and horizontal speed, and the
 * gravity, ground, edge, wall and jump checks all report nothing. SendMessage ignores every
 * message, so death messages have no effect on it.
 */
using UnityEngine;

public class Ghost : LookingGroundEnemy
{
    protected override void Start()
    {
        base.Start();
        m_gravity = 0.0f;
        m_horizontalVelocity = 0;
        m_maxHorizontalVelocity = 0;
    }

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
    }

    protected override bool CheckGravity()
    {
        return false;
    }

    public override void SendMessage(int message, int param)
    {
    }

    protected override bool CheckPlatformEnd()
    {
        return false;
    }

    protected override bool CheckGround()
    {
        return false;
    }

    protected override bool CheckCollisionsLeftRight()
    {
        return false;
    }

    protected override bool CheckCollisionsJump()
    {
        return false;
    }

    protected override void OnGroundEnemyFall()
    {
    }
}
