/*
 * Projectile that flies at 600 without colliding with enemies or the environment. It turns its
 * sprite to face its direction of travel and destroys itself once more than 5000 has passed on
 * Util.GetSystemTime since Start. Hit does nothing.
 */
using System;
using UnityEngine;
using Managers;

public class KillerEyeBullet : Bullet
{
    public KillerEyeBullet()
    {
    }

    protected override void Start()
    {
        base.Start();
        this.StartAnimation("shot_fx");
        this.m_shotTime = Util.GetSystemTime();
        this.m_maxTime = 5000;
        this.m_angle = -57.295776F * Mathf.Atan2(this.m_directionVector.y, -this.m_directionVector.x);
        this.m_velocity = 600F;
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
        // The check runs after base.UpdateTimed, so the bullet still moves on its final frame.
        if (Util.GetSystemTime() - this.m_shotTime > this.m_maxTime)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        base.transform.localRotation = Quaternion.AngleAxis(360F - this.m_angle, Vector3.forward);
    }

    public override bool CheckEnemyCollision(Enemy enemy)
    {
        return false;
    }

    public override Bullet.EnvironmentCollision CheckEnvironmentCollision()
    {
        return Bullet.EnvironmentCollision.NONE;
    }

    protected override void DoMove(int delta)
    {
        base.DoMove(delta);
    }

    public override void Hit(Bullet.HitTarget target)
    {
    }

    private long m_shotTime;

    private int m_maxTime;

    private float m_angle;
}
