using UnityEngine;

/*
 * Enemy: Killer bee
 * 
 * A honey bee that appears in Bubble Universe, as well as Desert Monster and X-Chrome.
 * From its appearances in the Giana Sisters games, they appear to be wasps, and not honey bees.
 * When it dies, it leaves a death animation, which can be identified as that of a "miniboss" object.
 */

public class KillerBee : FlyingEnemy
{
    private long m_shotTime;        // Time of last shot
    private bool m_shooting;        // Is bee shooting currently?
    private bool m_shotFired;       // Has shot been fired?

    private int m_shootingDelay;    // Time between shots
    private int m_shootFrameNumber; // At which frame is the shot fired?
    private float m_shootingRange;  // At which distance does the bee fire?

    private bool m_standStill;      // Don't fly, just stay in place

    private bool m_shootOnTurn;     // Shoot directly after turn around

    private AudioSource m_sound; // buzzing sound

    /// <summary>
    /// Start reads m_standStill to set the velocity caps, so a bee only stays in place if Parse has
    /// set the flag before Start runs.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // A zero shot time lets the first shot start as soon as Giana is in range, once the system
        // clock has passed m_shootingDelay.
        m_shotTime = 0;
        m_shooting = false;
        m_shotFired = false;

        // Compared with differences of Util.GetSystemTime values, so the delay is in that clock's
        // units.
        m_shootingDelay = 3000;
        m_shootFrameNumber = 3;
        m_shootingRange = 630.0f;

        m_accelerationRate = 10.0f;
        // Zero caps keep a standstill bee in place; it still turns and shoots.
        m_maxHorizontalVelocity = m_standStill ? 0 : 260.0f;
        m_maxVerticalVelocity = m_standStill ? 0 : 260.0f;
    }

    // Extends existing Parse function by reading the "standstill" xml node
    public override void Parse(XMLNode node)
    {
        base.Parse(node);
        string standstill = ParseXmlProperty(node, "standstill");

        m_standStill = false;
        if (standstill == "true")
        {
            m_standStill = true;
        }
    }

    protected override void UpdateTimed(int delta)
    {
        // Update sound
        if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE &&       // Bee is not deactivated
            (m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING)           // Bee is not falling
        {
            // The buzz is started once and kept in m_sound. Destroy takes effect at the end of the
            // frame, after which Unity's null comparison treats m_sound as null, so the sound
            // starts again when the bee comes back on screen.
            if (m_level.IsSpriteOnScreen(gameObject))   // visible on screen
            {
                // Start playing buzzing sound
                if (m_sound == null)
                {
                    m_sound = Managers.AudioPlayer.PlayMultiSound("bee_fly", true);
                }
            }
            else if (m_sound != null && m_sound.isPlaying)
            {
                // Stop playing buzzing sound
                m_sound.Stop();
                Destroy(m_sound.gameObject);
            }
        }

        // Update character type logic
        base.UpdateTimed(delta);

        // Shooting runs only while the bee is active and neither inactive nor falling;
        // UpdateShooting and AnimationEnd check the same flags again.
        if (m_active &&                                     // Bee is active
            (m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE &&       // Bee is not deactivated
            (m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING)           // Bee is not falling
            UpdateShooting(delta);
    }

    // Start shooting animation, initialize parameters after a specific time (depends on position relative to Giana)
    private void StartShot()
    {
        m_shootOnTurn = false;
        m_shotFired = false;
        m_shooting = true;

        // Stop bee at current position
        m_verticalVelocity = 0;
        // Vertical velocity and move state are cleared so the bee hangs still during the shot;
        // AnimationEnd sets MOVE_WALK again.
        m_moveState = CharacterMoveState.MOVE_NONE;

        if (m_movement == FlyMovement.MOVEMENT_LEFT_RIGHT)
        {
            // Bee flies only horizontally, shoot down
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "shoot_down_left" : "shoot_down_right");
        }
        else if (m_movement == FlyMovement.MOVEMENT_UP_DOWN)
        {
            // Bee flies only vertically, shoot horizontal
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "shoot_left" : "shoot_right");
        }

        // The delay counts from the start of the shot animation, not from the bullet spawn.
        m_shotTime = Util.GetSystemTime();   // Store time when shooting started
    }

    // Spawns the actual bullet of the bee
    private void Shoot()
    {
        // Get sprite form resources, store in unity object
        if (m_level.IsSpriteOnScreen(gameObject))
        {
            Managers.AudioPlayer.PlaySound("bee_shot");
        }

        var prefab = (GameObject)Resources.Load("prefabs/killerbeebullet", typeof(GameObject));
        if (prefab == null)
            return; // Resource is missing

        var bullet = (GameObject)Instantiate(prefab);
        // set bee bullet's directory attributes:
        // dir == 0 (dir_left):     bullet flies left and up/down (depending on bee's orientation)
        // dir == 1 (dir_right):    bullet flies right and up/down (depending of bee's orientation)
        // dir == 2 (dir_down):     bullet flies down only
        int dir;
        Vector2 pos;

        bullet.name = "bullet";
        bullet.transform.parent = transform.parent.transform;

        // bee moves only horizontally, bullet flies down
        if (m_movement == FlyMovement.MOVEMENT_LEFT_RIGHT)
        {
            dir = (int)Bullet.BulletDir.DOWN;    // down
            // A horizontally flying bee drops its bullet 32 px behind its facing side and 64 px
            // lower; a bee at (100, 200) facing left spawns it at (132, 264).
            pos.x = m_position.x + (m_direction == CharacterDirection.DIR_LEFT ? 32 : -32);   // opposite
            pos.y = m_position.y + 64;    // down
        }
        else
        {
            // A vertically flying bee fires 96 px ahead and 16 px up; at (100, 200) facing right
            // the bullet starts at (196, 184).
            dir = m_direction == CharacterDirection.DIR_LEFT ? (int)Bullet.BulletDir.LEFT : (int)Bullet.BulletDir.RIGHT;   // back for BULLET_DIR_LEFT, front for BULLET_DIR_RIGHT
            pos.x = m_position.x + (m_direction == CharacterDirection.DIR_LEFT ? -96.0f : 96.0f);    // front
            pos.y = m_position.y - 16;    // top
        }

        LevelObject levelObject = bullet.GetComponent<LevelObject>();
        KillerBeeBullet beeBullet = bullet.GetComponent<KillerBeeBullet>();
        // Setup runs in the same frame as Instantiate and so before the bullet's Start, which
        // needs the direction to pick its animation.
        beeBullet.Setup(dir, GetComponent<Character>());
        levelObject.SetPosition((int)pos.x, (int)pos.y);

        m_level.AddBullet(beeBullet);
    }

    // Checks if bee is ready to shoot or not
    private void UpdateShooting(int delta)
    {
        if ((m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE ||       // Bee is deactivated
            (m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)       // Bee is falling
        {
            return;
        }

        if (!IsGianaInShootingRange())
        {
            return; // Giana is too close or remote or not in front of the bee
        }

        // Start shot if not currently shooting and time between shooting is over or when bee stays on turn
        if (m_shootOnTurn || Util.GetSystemTime() - m_shotTime > m_shootingDelay)
        {
            StartShot();
        }

        // Shoot
        if (m_shooting && !m_shotFired && GetCurrentAnimation().GetCurrentFrameNumber() > m_shootFrameNumber)
        {
            m_shotFired = true;
            Shoot();
        }
    }

    // Handles resetting the state after shooting or turning is ended 
    public override void AnimationEnd()
    {
        if ((m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE ||       // Bee is deactivated
            (m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)       // Bee is falling
        {
            return;
        }

        // A finished turn arms an immediate shot and resumes flying in the new direction.
        if (m_moveState == CharacterMoveState.MOVE_TURN)
        {
            m_shootOnTurn = true;
            m_moveState = CharacterMoveState.MOVE_WALK;
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
        }
        else if (m_shooting)
        {
            m_shooting = false;
            m_moveState = CharacterMoveState.MOVE_WALK;
            StartAnimation(m_direction == CharacterDirection.DIR_LEFT ? "left" : "right");
        }
    }

    #region Collision functions
    // Set bigger collision box and spawn miniboss explosion animation object
    protected override void Die(string anim)
    {
        // make collision box bigger
        SetCollisionBox(new UnityEngine.Rect(-44, -100, 88, 100));

        // The buzz must stop on any death, because UpdateTimed only stops it while the bee is
        // active and off screen.
        if (m_sound != null)
        {
            m_sound.Stop();
            Destroy(m_sound.gameObject);
        }

        // A water death skips the explosion and base.Die and plays its own animation and sound.
        if (anim != "die_water")
        {
            var deathAnim = AnimSprite.CreateFromXML(gameObject, "explosion", "gameobjects/killerbee", true);
            deathAnim.SetPos(m_position);
            deathAnim.PlayAnim("shot_hit");

            base.Die(anim);
        }
        else
        {
            StartAnimation("die_water");
            Managers.AudioPlayer.PlaySound("water_fall");
        }
    }

    protected override void ChangeDirection()
    {
        base.ChangeDirection();
    }

    protected override void ChangeVerticalDirection()
    {
        // Store whether bee should shoot again after the turn around is complete
        m_shootOnTurn = true;
        base.ChangeVerticalDirection();
    }

    // Occurs when enemy collides with something
    // When bee touches water at the bottom, it drowns
    protected override void CollisionOccured(CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox)
    {
        // The bitmask test needs every bit of m_waterCollisionId set in collisionId.
        if (specs == CollisionSpecs.COLLISION_BOTTOM_WALL && (collisionId & m_waterCollisionId) == m_waterCollisionId)
        {
            // The bee is moved 32 px down into the water before drowning. It is set inactive after
            // Die, which stops both the buzz update and shooting.
            m_position.y += 32;
            SetCurrentAnimSpriteIndex(1);
            Die("die_water");
            SetState(CharacterState.STATE_INACTIVE);
        }
        else
        {
            base.CollisionOccured(specs, position, collisionId, cbox);
        }
    }
    #endregion

    // Check whether Giana collides with the shooting zone
    private bool IsGianaInShootingRange()
    {
        // Facing right, Giana counts as in range from 300 px behind to just under 630 px ahead;
        // with the bee at x = 1000 that is 700 <= x < 1630. No vertical limit applies.
        Vector2 giana = m_level.m_giana.GetPosition();

        // Distance between the bee and Giana
        Vector2 distance = giana - m_position;

        // Distance between the bee orientation and Giana's x coordinate
        //  Giana is in shooting range if distance between Giana and bee has the same sign as the bee direction
        if ((m_direction == CharacterDirection.DIR_RIGHT && distance.x >= -300 && distance.x < m_shootingRange) ||
            (m_direction == CharacterDirection.DIR_LEFT && distance.x <= 300 && distance.x > -m_shootingRange))
            return true;

        return false;
    }
}
