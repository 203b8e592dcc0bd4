using UnityEngine;

/*
 * Enemy: Killer eye
 * 
 * A floating eye that appears in Rocky Caves and Weird Worlds.
 * It looks and moves the same as a Looking Ball, except that it shoots in front of it from time to time.
 */


public class KillerEye : LookingGroundEnemy
{
    private long m_shotTime;        // Time of last shot
    private bool m_shooting;        // Is eye shooting currently?
    private bool m_shotFired;       // Has shot been fired?

    private int m_shootingDelay;    // Time between shots
    private int m_shootFrameNumber; // At which frame is the shot fired?
    /// <summary>
    /// Static, so every eye shares one range.
    /// </summary>
    private static float s_shootingRange = 200.0f;    // At which distance does the eye fire?

    protected override void Start()
    {
        base.Start();
        m_shotTime = 0;
        m_shotFired = false;
        m_shooting = false;

        m_shootingDelay = 4000;
        m_shootFrameNumber = 6;
    }

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
        UpdateShooting(delta);
    }

    // Start shooting animation, initialize parameters after a specific time (depends on position relative to Giana)
    private void StartShot()
    {
        SetMoveState(CharacterMoveState.MOVE_NONE);
        m_shotFired = false;
        m_shooting = true;
        StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "shoot_left" : "shoot_right");

        m_shotTime = Util.GetSystemTime();   // Store time when shooting started
    }

    // Spawns the actual bullet of the eye
    private void Shoot()
    {
        Managers.AudioPlayer.PlaySound("eye_shot");

        // Determine shooting position
        Vector2 shotPosition;
        // The bullet spawns 64 px up and 32 px toward the side the eye is not facing.
        shotPosition.y = m_position.y - 64;
        shotPosition.x = m_position.x + (m_direction == CharacterDirection.DIR_LEFT ? 32 : -32);    // opposite

        // Determine bullet's movement vector
        Vector2 giana = Game.GetGame().GetCurrentLevel().m_giana.GetPosition();
        Vector2 direction = giana - shotPosition;
        // The vector is scaled to length 1, so only the direction is passed on: (30, -40) becomes
        // (0.6, -0.8).
        direction /= Mathf.Sqrt(direction.x * direction.x + direction.y * direction.y);

        // Get object template from resources
        var prefab = (GameObject) Resources.Load("prefabs/killereyebullet", typeof(GameObject));
        if (prefab == null)
            return; // resource is missing

        // Create bullet object, move it to objects folder
        var bullet = (GameObject)Instantiate(prefab);
        bullet.name = "bullet";
        bullet.transform.parent = transform.parent.transform;

        LevelObject levelObject = bullet.GetComponent<LevelObject>();
        KillerEyeBullet eyeBullet = bullet.GetComponent<KillerEyeBullet>();

        // set up eye's bullet, use shotPosition vector for position
        eyeBullet.Setup(direction, GetComponent<Character>());
        levelObject.SetPosition((int)shotPosition.x, (int)shotPosition.y);

        m_level.AddBullet(eyeBullet);
    }

    // Check whether Giana collides with the shooting zone
    private bool IsGianaInShootingRange()
    {
        Vector2 giana = Game.GetGame().GetCurrentLevel().m_giana.GetPosition();

        // Distance between the eye and Giana
        Vector2 distance = giana - m_position;

        // Only dangerous within 150 pixels above or below the eye
        if (Mathf.Abs(distance.y) > 75 * 2) // one block up, one down
        {
            return false;
        }

        // Distance between the eye orientation and Giana's x coordinate
        //  Giana is in shooting range if distance between Giana and eye has the same sign as the eye direction
        if ((m_direction == CharacterDirection.DIR_RIGHT && distance.x >= 0 && distance.x < s_shootingRange) ||
            (m_direction == CharacterDirection.DIR_LEFT && distance.x <= 0 && distance.x > -s_shootingRange))
            return true;

        return false;
    }

    // Checks if eye is ready to shoot or not
    private void UpdateShooting(int delta)
    {
        // Unlike the bee, the eye has no falling check here.
        if (!m_active ||                                                                        // eye is inactive
            (m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)         // eye is deactivated
        {
            return;
        }

        if (IsGianaInShootingRange())
        {
            // Start shot if not currently shooting and time between shooting is over
            if (Util.GetSystemTime() - m_shotTime > m_shootingDelay)
            {
                // A shot that cuts a turn short resets the turn timer, so the next turn waits a
                // full interval.
                if (m_moveState == CharacterMoveState.MOVE_TURN)
                {
                    // set time since turn to zero to prevent turning intervall disruption 
                    // after interrupting a turning movement by a shot
                    m_timeSinceTurn = 0;
                }
                StartShot();
            }
        }
        if (m_shooting)
        {
            // prevent turning during shooting
            m_countTurnTime = false;
            if (!m_shotFired && GetCurrentAnimation().GetCurrentFrameNumber() > m_shootFrameNumber)
            {
                m_shotFired = true;
                Shoot();
            }
        }
        else
        {
            m_countTurnTime = true;
        }
    }

    // Handles resetting the state after shooting is ended 
    public override void AnimationEnd()
    {
        // The base handling runs first, then walking resumes if a shot animation just ended.
        base.AnimationEnd();
        if (m_shooting)
        {
            m_shooting = false;
            SetMoveState(CharacterMoveState.MOVE_WALK);
        }
    }
}
