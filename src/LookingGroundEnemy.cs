/*
 * Ground enemy that stops to look up when the hero jumps close above it. It holds the look for
 * LOOKING_TIME and then returns to walking with its normal animation. The hero is found once in
 * Start through the "Player" tag, so a Player-tagged object with a Hero component must exist by
 * then. ChangeDirection flips the facing. While the enemy is looking, it keeps walking with the
 * look animation instead of entering the turn state.
 */
using UnityEngine;
using Managers;

public class LookingGroundEnemy : GroundEnemy
{
    public LookingGroundEnemy()
    {
    }

    protected override void Start()
    {
        base.Start();
        this.m_waterCollisionId = CollisionHandler.COLLISION_FLAG_WATER_SPLASH;
        this.m_player = GameObject.FindWithTag("Player");
        this.m_hero = this.m_player.GetComponent<Hero>();
    }

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);
        if ((this.m_state & Character.CharacterState.STATE_INACTIVE) != Character.CharacterState.STATE_INACTIVE)
        {
            if (!this.m_lookingAtGiana)
            {
                // The hero must be jumping, within 100 horizontally, and between 60 and 200 above
                // in y. For example, an enemy at y 500 reacts to a hero with y between 300 and
                // 440.
                if (this.m_hero.GetState() == Character.CharacterState.STATE_JUMPING && Mathf.Abs(this.m_hero.m_position.x - this.m_position.x) < WIDTH_DIFFERENCE && this.m_hero.m_position.y + MIN_HEIGHT_DIFFERENCE < this.m_position.y && this.m_hero.m_position.y + MAX_HEIGHT_DIFFERENCE > this.m_position.y)
                {
                    this.m_lookingAtGiana = true;
                    // The look timer starts here and is compared with LOOKING_TIME on later
                    // updates.
                    this.m_lookAnimTimer = Util.GetSystemTime();
                    // An empty sound name means no sound plays.
                    if (this.m_soundLook != string.Empty)
                    {
                        AudioPlayer.PlaySound(this.m_soundLook);
                    }
                    this.StartAnimation((this.m_direction != Character.CharacterDirection.DIR_LEFT) ? "look_right" : "look_left");
                    // A turn in progress is replaced by walking, so looking and turning do not
                    // overlap.
                    if (this.m_moveState == Character.CharacterMoveState.MOVE_TURN)
                    {
                        this.m_moveState = Character.CharacterMoveState.MOVE_WALK;
                    }
                }
            }
            else if (Util.GetSystemTime() - this.m_lookAnimTimer > LOOKING_TIME)
            {
                // After more than LOOKING_TIME, the enemy goes back to walking and to the plain
                // left or right animation.
                this.m_lookingAtGiana = false;
                this.m_moveState = Character.CharacterMoveState.MOVE_WALK;
                this.StartAnimation((this.m_direction != Character.CharacterDirection.DIR_LEFT) ? "right" : "left");
            }
        }
    }

    protected override void ChangeDirection()
    {
        switch (this.m_direction)
        {
            case Character.CharacterDirection.DIR_LEFT:
                this.m_direction = Character.CharacterDirection.DIR_RIGHT;
                break;

            case Character.CharacterDirection.DIR_RIGHT:
                this.m_direction = Character.CharacterDirection.DIR_LEFT;
                break;
        }
        // While looking, the move state is written directly and the look animation restarts on the
        // new side instead of going through SetMoveState with MOVE_TURN.
        if (this.m_lookingAtGiana)
        {
            this.m_moveState = Character.CharacterMoveState.MOVE_WALK;
            this.StartAnimation((this.m_direction != Character.CharacterDirection.DIR_LEFT) ? "look_right" : "look_left");
        }
        else
        {
            this.SetMoveState(Character.CharacterMoveState.MOVE_TURN);
        }
    }

    private const float MIN_HEIGHT_DIFFERENCE = 60F;

    private const float MAX_HEIGHT_DIFFERENCE = 200F;

    private const float WIDTH_DIFFERENCE = 100F;

    private const int LOOKING_TIME = 1000;

    public string m_soundLook;

    private bool m_lookingAtGiana;

    private long m_lookAnimTimer;

    private GameObject m_player;

    private Hero m_hero;
}
