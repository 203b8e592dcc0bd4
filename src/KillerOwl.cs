/*
 * Ground enemy that keeps the inherited looking behaviour and also throws a bullet at Giana. It
 * throws when she is ahead of it within range and more than 4000 has passed on Util.GetSystemTime
 * since the last throw started. UpdateShooting starts the throw and releases the bullet once the
 * animation passes frame 4. AnimationEnd then returns the owl to walking. The flags m_shooting and
 * m_shotFired carry the throw across frames between StartShot, UpdateShooting and AnimationEnd.
 */
using System;
using UnityEngine;
using Managers;

public class KillerOwl : LookingGroundEnemy
{
    public KillerOwl()
    {
    }

    protected override void Start()
    {
        base.Start();
        // With m_shotTime at 0, the first throw can start as soon as Giana is in range, provided
        // the system time already exceeds the 4000 delay.
        this.m_shotTime = 0L;
        this.m_shotFired = false;
        this.m_shooting = false;
        this.m_shootingDelay = 4000;
        this.m_shootFrameNumber = 4;
        this.m_shootingRange = 600F;
    }

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
        this.UpdateShooting(delta);
    }

    private void StartShot()
    {
        this.m_timeSinceTurn = 0;
        AudioPlayer.PlaySound("killer_owl_throw");
        // The owl stands still for the whole throw. Walking resumes only in AnimationEnd.
        this.SetMoveState(Character.CharacterMoveState.MOVE_NONE);
        this.m_shotFired = false;
        this.m_shooting = true;
        this.StartAnimation((this.m_direction != Character.CharacterDirection.DIR_LEFT) ? "shoot_right" : "shoot_left");
        // The cooldown counts from the start of the throw, not from when the bullet is released.
        this.m_shotTime = Util.GetSystemTime();
    }

    private void Shoot()
    {
        // The prefab is loaded on every shot. If it is missing, the throw animation still plays
        // but no bullet appears.
        GameObject prefab = (GameObject) UnityEngine.Resources.Load("prefabs/killerowlbullet", typeof(GameObject));
        if (prefab == null)
        {
            return;
        }
        Vector2 shotPosition = default(Vector2);
        shotPosition.y = this.m_position.y - 128F;
        // The bullet starts 128 above the owl and 32 to the side: facing right gives x minus 32,
        // and facing left gives x plus 32.
        shotPosition.x = this.m_position.x + ((this.m_direction != Character.CharacterDirection.DIR_LEFT) ? -32F : 32F);
        GameObject bullet = UnityEngine.Object.Instantiate(prefab) as GameObject;
        bullet.name = "bullet";
        // The bullet is parented to the owl's parent rather than to the owl, so the owl's later
        // movement does not carry the bullet.
        bullet.transform.parent = base.transform.parent.transform;
        LevelObject levelObject = bullet.GetComponent<LevelObject>();
        KillerOwlBullet owlBullet = bullet.GetComponent<KillerOwlBullet>();
        owlBullet.Setup((this.m_direction != Character.CharacterDirection.DIR_LEFT) ? (int)Bullet.BulletDir.RIGHT : (int)Bullet.BulletDir.LEFT, base.GetComponent<Character>());
        levelObject.SetPosition((int) shotPosition.x, (int) shotPosition.y);
        // The level must receive the bullet through AddBullet as well as the scene.
        this.m_level.AddBullet(owlBullet);
    }

    private void UpdateShooting(int delta)
    {
        if (this.m_active && (this.m_state & Character.CharacterState.STATE_INACTIVE) != Character.CharacterState.STATE_INACTIVE)
        {
            float gianaOffsetX = Game.GetGame().GetCurrentLevel().m_giana.GetPosition().x - this.m_position.x;
            // Only the space ahead is checked. gianaOffsetX is the heroine's x minus the owl's x, so
            // facing right needs 0 ≤ gianaOffsetX < 600 and facing left needs -600 < gianaOffsetX ≤ 0.
            // Vertical distance is not tested.
            if (((this.m_direction == Character.CharacterDirection.DIR_RIGHT && gianaOffsetX >= 0F && gianaOffsetX < this.m_shootingRange) || (this.m_direction == Character.CharacterDirection.DIR_LEFT && gianaOffsetX <= 0F && gianaOffsetX > -this.m_shootingRange)) && Util.GetSystemTime() - this.m_shotTime > this.m_shootingDelay)
            {
                if (this.m_moveState == Character.CharacterMoveState.MOVE_TURN)
                {
                    this.m_timeSinceTurn = 0;
                }
                this.StartShot();
            }
            if (this.m_shooting)
            {
                // m_countTurnTime is false for the whole throw and true at any other time while
                // the owl is active.
                this.m_countTurnTime = false;
                // The shot is released on the first update after the animation passes frame 4.
                // m_shotFired keeps it to one bullet per throw.
                if (!this.m_shotFired && this.GetCurrentAnimation().GetCurrentFrameNumber() > this.m_shootFrameNumber)
                {
                    this.m_shotFired = true;
                    this.Shoot();
                }
            }
            else
            {
                this.m_countTurnTime = true;
            }
        }
    }

    public override void AnimationEnd()
    {
        base.AnimationEnd();
        // Only the end of a throw animation changes the state here; other animations end with just
        // the base behaviour.
        if (this.m_shooting)
        {
            this.m_shooting = false;
            this.SetMoveState(Character.CharacterMoveState.MOVE_WALK);
        }
    }

    private long m_shotTime;

    private bool m_shooting;

    private bool m_shotFired;

    private int m_shootingDelay;

    private int m_shootFrameNumber;

    private float m_shootingRange;
}
