using UnityEngine;

/*
 * Bullet: Killer bee bullet
 * 
 * Bullet of the killer bee and grey bee enemies. There are three directions:
 *  - Normal: Flight animation, towards right
 *  - Flipped horizontally: Flight animation, towards left
 *  - Down: Down arrow animation, goes straight down
 *  - All bullets need to be set up by calling the Setup method
 *  - Killer bee bullets can also kill Giana by falling on her
 */

public class KillerBeeBullet : Bullet
{
    protected override void Start()
    {
        base.Start();

        // Get animation settings component, if it exists
        GlobalAnimSet anim_set = GetComponent<GlobalAnimSet>();

        // Change animation settings
        if (anim_set != null)
        {
            // m_bulletDir is set by Setup before Start, and only the clip played as "fly" changes.
            // Without a GlobalAnimSet, or with another direction, "fly" keeps its default.
            switch (m_bulletDir)
            {
                case BULLET_DIR_LEFT:
                    anim_set.SetAnimName("fly", "shot_left");
                    break;

                case BULLET_DIR_RIGHT:
                    anim_set.SetAnimName("fly", "shot_right");
                    break;

                case BULLET_DIR_DOWN:
                    anim_set.SetAnimName("fly", "shot_down");
                    break;
            }
        }

        StartAnimation("fly");
        // Speed is set here, after base.Start.
        m_velocity = 320;
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
    }

    // Accepts if this bullet can kill an enemy or not
    public override bool CheckEnemyCollision(Enemy enemy)
    {
        // These bullets never kill enemies.
        return false;
    }

    protected override void DoMove(int delta)
    {
        base.DoMove(delta);
    }

    public override void Hit(HitTarget target)
    {
        // only play sound if bullet is on screen and is close enough to Giana
        if (Game.GetGame().GetCurrentLevel().IsSpriteNearScreen(gameObject, new Vector2(350, 100)))
        {
            Managers.AudioPlayer.PlaySound("bee_hit");
        }
        base.Hit(target);
    }
}
