/*
 * A bullet that plays the "shot_a" animation at speed 480. It never collides with enemies, and it
 * plays a hit sound after the base Hit handling.
 */
using UnityEngine;

public class DragonProjectile : Bullet
{
    protected override void Start()
    {
        base.Start();
        base.StartAnimation("shot_a");
        // Assigned after base.Start, so this speed replaces any value set there.
        m_velocity = 480f;
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
    }

    public override bool CheckEnemyCollision(Enemy enemy)
    {
        return false;
    }

    protected override void DoMove(int delta)
    {
        base.DoMove(delta);
    }

    public override void Hit(Bullet.HitTarget target)
    {
        base.Hit(target);
        Managers.AudioPlayer.PlaySound("dragon_projectile_hit");
    }
}
