/*
 * Horizontal shot fired by Giana in a group, where index 1 is the lead shot that can hit enemies
 * and indices 2 to 4 are trailing shots that only animate. StartShot sets the speed, a small
 * vertical drift and the animation names from the direction and index. UpdateTimed ends a shot
 * once it has travelled past a limit derived from the screen width. It also lets Giana fire again
 * once the lead shot leaves the screen. When the lead shot hits, it passes the hit to every shot
 * registered through AddChildShot, so the trailing shots switch to their hit state with it.
 */
using System.Collections.Generic;
using UnityEngine;
using Managers;

public class GianaShot : Bullet
{
    public GianaShot()
    {
    }

    protected override void Start()
    {
        base.Start();
        // The limit is 62.5% of the level's pixel screen width, truncated; for example, a width of
        // 1024 gives 640 pixels.
        this.m_maxBulletDistance = (int) (Game.GetGame().GetCurrentLevel().m_pixelScreenWidth / 2F * 1.25F);
    }

    public void StartShoot(int dir, Character shooter, int index)
    {
        this.Setup(dir, shooter);
        // Each later index is 2.5% slower: index 1 gives 800, 2 gives 780, 3 gives 760 and 4 gives
        // 740, so the trailing shots fall behind the lead.
        this.m_velocity = 800F * (1F - (index - 1) * 0.025F);
        // Only the y of the direction vector is set, and this happens after Setup has run.
        this.m_directionVector.y = 0.2F;
        if (index == 1)
            this.m_canKill = true;
        else
            this.m_canKill = false;
        // The names are built as prefix, side and letter; for example, dir 1 with index 3 gives
        // "fly_r_C" and "hit_enemy_C". An index outside 1 to 4 adds no letter, and a dir other
        // than 0 or 1 adds no side and starts no fly animation.
        string flyAnimName = "fly_";
        string hitAnimName = "hit_enemy_";
        if (dir == 0)
            flyAnimName = flyAnimName + "l_";
        else if (dir == 1)
            flyAnimName = flyAnimName + "r_";
        if (index == 1)
        {
            flyAnimName = flyAnimName + "A";
            hitAnimName = hitAnimName + "A";
        }
        else if (index == 2)
        {
            flyAnimName = flyAnimName + "B";
            hitAnimName = hitAnimName + "B";
        }
        else if (index == 3)
        {
            flyAnimName = flyAnimName + "C";
            hitAnimName = hitAnimName + "C";
        }
        else if (index == 4)
        {
            flyAnimName = flyAnimName + "D";
            hitAnimName = hitAnimName + "D";
        }
        GlobalAnimSet globalAnimSet = base.GetComponent<GlobalAnimSet>();
        // The generic keys are remapped on this object's GlobalAnimSet, so the later
        // StartAnimation("hit") plays this shot's own clip.
        globalAnimSet.SetAnimName("hit", hitAnimName);
        if (dir == 0)
        {
            globalAnimSet.SetAnimName("fly_left", flyAnimName);
            this.StartAnimation("fly_left");
        }
        else if (dir == 1)
        {
            globalAnimSet.SetAnimName("fly_right", flyAnimName);
            this.StartAnimation("fly_right");
        }
    }

    protected override void UpdateTimed(int delta)
    {
        // This is recorded on every update while still in BULLET_START and before the base update
        // runs, so the distance counts from the last position before flight.
        if (this.m_state == BulletState.BULLET_START)
        {
            this.m_startPosition = this.m_position;
        }
        base.UpdateTimed(delta);
        // Flying past the limit is reported to the level as an environment hit.
        if (((this.m_state == BulletState.BULLET_FLY) && (Mathf.Abs(this.m_startPosition.x - this.m_position.x) > this.m_maxBulletDistance)))
        {
            Game.GetGame().GetCurrentLevel().BulletHit(this, Bullet.HitTarget.ENVIRONMENT);
        }
        else if (((this.m_state == BulletState.BULLET_FLY) && this.m_canKill))
        {
            // Only the lethal shot does this, and the flag is cleared first, so UnlockNextBullet
            // runs once, when the shot first goes off screen.
            if (((this.m_blockingNextShots && !Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(base.gameObject))))
            {
                this.m_blockingNextShots = false;
                Game.GetGame().GetCurrentLevel().m_giana.UnlockNextBullet();
            }
        }
    }

    public override bool CheckHeroCollision(Hero hero)
    {
        return false;
    }

    public override bool CheckEnemyCollision(Enemy enemy)
    {
        // Trailing shots never hit enemies.
        if (this.m_canKill)
        {
            return base.CheckEnemyCollision(enemy);
        }
        return false;
    }

    public override void Hit(Bullet.HitTarget target)
    {
        if (this.m_canKill)
        {
            // The sound plays only while the shot is visible.
            if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(base.gameObject))
            {
                if (target == Bullet.HitTarget.ENEMY)
                    AudioPlayer.PlaySound("gianashot_enemy_hit");
                else
                    AudioPlayer.PlaySound("gianashot_hit");
            }
            // If the shot is still blocking (it has not left the screen yet), the shooter is told
            // through BulletHit instead of UnlockNextBullet.
            if (this.m_blockingNextShots)
            {
                this.m_shooter.BulletHit();
            }
            // Tail shots have m_canKill false, so forwarding stops at one level and they only
            // switch to their hit animation.
            for (int i = 0; i < this.m_tail.Count; i++)
            {
                this.m_tail[i].Hit(target);
            }
        }
        this.m_state = BulletState.BULLET_HIT;
        this.StartAnimation("hit");
    }

    public void AddChildShot(GianaShot shot)
    {
        this.m_tail.Add(shot);
    }

    private Vector2 m_startPosition;

    private bool m_canKill;

    private int m_maxBulletDistance;

    private bool m_blockingNextShots = true;

    private List<GianaShot> m_tail = new List<GianaShot>();
}
