/*
 * A hazard that kills the hero on touch with fire damage. A soda hit while burning starts the
 * "extinct" animation, and when that animation ends the fire stops colliding and destroys itself.
 */
using UnityEngine;

public class Fire : LevelObject
{
    private enum FireState
    {
        FIRE_BURNING,
        FIRE_EXTINGUISHING,
        FIRE_EXTINGUISHED
    }

    /// <summary>
    /// Starts as FIRE_BURNING, the enum's first value.
    /// </summary>
    private FireState m_fireState;

    protected override void Start()
    {
        base.Start();
        m_collidesWithSoda = true;

    }

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
    }

    public override void CollisionWithHero()
    {
        Game.GetGame().GetCurrentLevel().m_giana.SendMessage((int)ObjectMessage.MESSAGE_DIE, (int)DamageType.DAMAGE_FIRE);
    }

    public override void AnimationEnd()
    {
        switch(m_fireState)
        {
            case FireState.FIRE_EXTINGUISHING:
            {
                // Collision is switched off first, because Unity removes a destroyed object only
                // at the end of the frame.
                m_collide = false;
                Destroy(gameObject);
                break;
            }
        }
    }

    public override void OnSodaCollision(ref Vector2 pushVector)
    {
        switch (m_fireState)
        {
            case FireState.FIRE_BURNING:
            {
                StartAnimation("extinct");
                m_fireState = FireState.FIRE_EXTINGUISHING;
                break;
            }
            default:
                break;
        }
    }
}
