using UnityEngine;

/*
 * Bullet: Killer owl bullet
 * 
 * Red object that flies in the direction it is thrown, then gravity makes it go down
 *  - Normal: Flight animation, towards right
 *  - Flipped horizontally: Flight animation, towards left
 *  - All bullets need to be set up by calling the Setup method
 */

public class KillerOwlBullet : Bullet
{
    protected override void Start()
    {
        base.Start();
        // A negative y starts the stone moving upward.
        m_directionVector.y = -0.8f;

        if (m_bulletDir == BULLET_DIR_LEFT)
            StartAnimation("fly_left");
        else
            StartAnimation("fly_right");

        // Speed is set here, after base.Start.
        m_velocity = 480;
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
    }

    // Accepts if this bullet can kill an enemy or not
    public override bool CheckEnemyCollision(Enemy enemy)
    {
        return false;
    }

    protected override void DoMove(int delta)
    {
        base.DoMove(delta);

        // Slow down to zero in y direction (go up) and then speed up quickly down
        m_directionVector.y += 3.0f * delta * 0.001f;
    }

    // Change effect on water landing
    public override void Hit(HitTarget target)
    {
        // Use the splash animation when landing in water.
        if (target == HitTarget.WATER)
        {
            // The "hit" name is remapped to "splash" before base.Hit, so it is in place when the
            // base hit handling runs.
            GlobalAnimSet anim_set = GetComponent<GlobalAnimSet>();
            anim_set.SetAnimName("hit", "splash");
        }
        // only play sound if stone is on screen
        if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(gameObject))
        {
            Managers.AudioPlayer.PlaySound("rock_down");
        }
        base.Hit(target);
    }
}
