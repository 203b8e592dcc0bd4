using System;
using UnityEngine;
using Managers;

/// <summary>
/// Walks like a looking ground enemy and throws a bullet when the heroine is ahead of it and within
/// range, at most once per shooting delay.
/// </summary>
public class KillerOwl : LookingGroundEnemy
{
    public KillerOwl()
    {
    }

    protected override void Start()
    {
        base.Start();
        this.m_shotTime = 0L;
        this.m_shotFired = false;
        this.m_shooting = false;
        // Throws are at least 4000 ms apart. The bullet leaves after frame 4 of the throw
        // animation, and the range is 600 pixels horizontally.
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
        this.SetMoveState(Character.CharacterMoveState.MOVE_NONE);
        this.m_shotFired = false;
        this.m_shooting = true;
        this.StartAnimation((this.m_direction != Character.CharacterDirection.DIR_LEFT) ? "shoot_right" : "shoot_left");
        this.m_shotTime = Util.GetSystemTime();
    }

    private void Shoot()
    {
        GameObject original = (GameObject) UnityEngine.Resources.Load("prefabs/killerowlbullet", typeof(GameObject));
        if (original == null)
        {
            return;
        }
        Vector2 vector = default(Vector2);
        vector.y = this.m_position.y - 128F;
        // The bullet appears 128 below the owl's y and 32 pixels to the side, on the side opposite
        // the way it faces.
        vector.x = this.m_position.x + ((this.m_direction != Character.CharacterDirection.DIR_LEFT) ? -32F : 32F);
        GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
        gameObject.name = "bullet";
        // The bullet is parented to the owl's parent rather than to the owl, so it does not follow
        // the owl's transform.
        gameObject.transform.parent = base.transform.parent.transform;
        LevelObject component = gameObject.GetComponent<LevelObject>();
        KillerOwlBullet component2 = gameObject.GetComponent<KillerOwlBullet>();
        component2.Setup((this.m_direction != Character.CharacterDirection.DIR_LEFT) ? 1 : 0, base.GetComponent<Character>());
        component.SetPosition((int) vector.x, (int) vector.y);
        this.m_level.AddBullet(component2);
    }

    private void UpdateShooting(int delta)
    {
        if (this.m_active && (this.m_state & Character.CharacterState.STATE_INACTIVE) != Character.CharacterState.STATE_INACTIVE)
        {
            float num = Game.GetGame().GetCurrentLevel().m_giana.GetPosition().x - this.m_position.x;
            // Only the space ahead is checked. num is the heroine's x minus the owl's x, so facing
            // right needs 0 ≤ num < 600 and facing left needs -600 < num ≤ 0. Vertical distance is
            // not tested.
            if (((this.m_direction == Character.CharacterDirection.DIR_RIGHT && num >= 0F && num < this.m_shootingRange) || (this.m_direction == Character.CharacterDirection.DIR_LEFT && num <= 0F && num > -1F * this.m_shootingRange)) && Util.GetSystemTime() - this.m_shotTime > this.m_shootingDelay)
            {
                if (this.m_moveState == Character.CharacterMoveState.MOVE_TURN)
                {
                    this.m_timeSinceTurn = 0;
                }
                this.StartShot();
            }
            if (this.m_shooting)
            {
                // Turn time does not count while a throw is playing.
                this.m_countTurnTime = false;
                // One bullet per throw, spawned on the first frame past the shoot frame.
                // m_shotFired blocks repeats on later frames.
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
        // The end of the throw animation resumes walking. Other animation ends leave the state
        // unchanged.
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
