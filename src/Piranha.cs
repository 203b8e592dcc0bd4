/*
 * Enemy that jumps out of the water from its start position and rises by a configured height. It
 * then turns, falls at twice the rising speed, splashes, stays hidden for a configured delay and
 * repeats. UpdateTimed moves the piranha and handles the UP, DOWN and INVISIBLE transitions.
 * AnimationEnd moves TURN to DOWN and SPLASH to INVISIBLE, so the cycle depends on those
 * animations finishing. A second AnimSprite shows water drops; it is shown when a jump starts and
 * hidden when the fall begins. The jump height and delay are read from XML.
 */
using System;
using System.Globalization;
using UnityEngine;
using Managers;

public class Piranha : Enemy
{
    public Piranha()
    {
    }

    protected override void Start()
    {
        base.Start();
        GameObject globalObject = GameObject.Find("Global");
        GfxManager gfxManager = globalObject.GetComponent<GfxManager>();
        float pixelScale = gfxManager.m_pixelScale;
        this.m_startPosition = this.m_position;
        // 60 is added to the height Parse produced; for example, jumpheight "2,5" becomes 2.5 × 4
        // = 10 and then 70.
        this.m_jumpHeight += 60F;
        // The delay is converted from seconds to the millisecond-style count used with
        // Util.GetSystemTime: 1.5 becomes 1500.
        this.m_jumpDelay = (int) (this.m_jumpDelaySeconds * 1000F);
        this.m_maxHorizontalVelocity = 0F;
        // The cycle begins hidden. m_timer starts at 0, so the first jump comes as soon as the
        // system time passes the delay.
        this.m_piranhaState = PIRANHA_STATE_INVISIBLE;
        this.StartAnimation("up");
        AnimSprite[] animSprites = base.GetComponents<AnimSprite>();
        // This relies on a second AnimSprite component on the same object; with only one, the
        // index is out of range.
        this.m_waterDrops = animSprites[1];
        this.m_waterDrops.SetOffset(new Vector3(0F, -pixelScale * 32F, 0F));
        this.m_waterDrops.PlayAnim("drops");
    }

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
        string jumpHeight = ParseXmlProperty(node, "jumpheight");
        string jumpDelay = ParseXmlProperty(node, "jumpdelay");
        // Commas are turned into points, so "1,5" and "1.5" both parse under the invariant
        // culture.
        jumpHeight = jumpHeight.Replace(",", ".");
        jumpDelay = jumpDelay.Replace(",", ".");
        this.m_jumpHeight = Convert.ToSingle(jumpHeight, CultureInfo.InvariantCulture);
        this.m_jumpDelaySeconds = Convert.ToSingle(jumpDelay, CultureInfo.InvariantCulture);
        this.m_jumpHeight *= 4F;
    }

    protected override void UpdateTimed(int delta)
    {
        // base.UpdateTimed is not called; all movement comes from the switch below.
        this.CheckActivation();
        this._UpdatePosition();
        if (this.m_active)
        {
            switch (this.m_piranhaState)
            {
                case PIRANHA_STATE_UP:
                    // Rising lowers y, and the speed is scaled by delta in thousandths; for
                    // example, delta 20 moves the piranha 6.
                    this.m_position.y -= this.m_verticalVelocity * delta * 0.001F;
                    // The position is clamped to exactly the jump height, so an overshooting frame
                    // does not raise the peak.
                    if (this.m_startPosition.y - this.m_position.y > this.m_jumpHeight)
                    {
                        this.m_position.y = this.m_startPosition.y - this.m_jumpHeight;
                        this.m_piranhaState = PIRANHA_STATE_TURN;
                        if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(base.gameObject))
                        {
                            AudioPlayer.PlaySound("piranha_snap");
                        }
                        this.StartAnimation("turn");
                    }
                    break;

                case PIRANHA_STATE_TURN:
                case PIRANHA_STATE_SPLASH:
                    break;

                case PIRANHA_STATE_DOWN:
                    // Falling is twice as fast; delta 20 moves the piranha 12.
                    this.m_position.y += 2F * this.m_verticalVelocity * delta * 0.001F;
                    // Once below the start, the piranha snaps back to it, stops colliding, and
                    // restarts the timer for the hidden delay.
                    if (this.m_startPosition.y - this.m_position.y < 0F)
                    {
                        this.m_piranhaState = PIRANHA_STATE_SPLASH;
                        this.StartAnimation("splash");
                        if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(base.gameObject))
                        {
                            AudioPlayer.PlaySound("water_fall");
                        }
                        this.m_collide = false;
                        this.m_position = this.m_startPosition;
                        this.m_timer = Util.GetSystemTime();
                    }
                    break;

                case PIRANHA_STATE_INVISIBLE:
                    if (Util.GetSystemTime() - this.m_timer > this.m_jumpDelay)
                    {
                        // Collision is only on from the start of a jump until the splash.
                        this.m_collide = true;
                        this.m_piranhaState = PIRANHA_STATE_UP;
                        this.StartAnimation("up");
                        if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(base.gameObject))
                        {
                            AudioPlayer.PlaySound("water_fall");
                        }
                        this.m_waterDrops.Hide(false);
                    }
                    break;

                default:
                    break;
            }
        }
    }

    public override void AnimationEnd()
    {
        switch (this.m_piranhaState)
        {
            // While still rising, the "up" animation restarts with a snap sound each time it ends.
            case PIRANHA_STATE_UP:
                if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(base.gameObject))
                {
                    AudioPlayer.PlaySound("piranha_snap");
                }
                this.StartAnimation("up");
                break;

            case PIRANHA_STATE_TURN:
                this.m_piranhaState = PIRANHA_STATE_DOWN;
                this.m_waterDrops.Hide(true);
                this.StartAnimation("down");
                break;

            case PIRANHA_STATE_SPLASH:
                this.m_piranhaState = PIRANHA_STATE_INVISIBLE;
                this.StartAnimation("invisible");
                break;

            default:
                break;
        }
    }

    public override void SendMessage(int message, int param)
    {
        switch (message)
        {
            case Character.CHAR_MSG_DEAD:
                // Death during the rise cuts the jump short into the turn and fall. In other
                // states the message has no effect here.
                if (this.m_piranhaState == PIRANHA_STATE_UP)
                {
                    this.m_piranhaState = PIRANHA_STATE_TURN;
                    this.StartAnimation("turn");
                }
                break;
            default:
                break;
        }
    }

    public override void OnSodaCollision(ref Vector2 pushVector)
    {
        // Soda is handled the same as a death message.
        this.SendMessage(Character.CHAR_MSG_DEAD, 0);
    }

    private const int PIRANHA_STATE_UP = 0;

    private const int PIRANHA_STATE_TURN = 1;

    private const int PIRANHA_STATE_DOWN = 2;

    private const int PIRANHA_STATE_SPLASH = 3;

    private const int PIRANHA_STATE_INVISIBLE = 4;

    private float m_jumpHeight;

    private int m_jumpDelay;

    private float m_verticalVelocity = 300F;

    private int m_piranhaState;

    private long m_timer;

    private Vector2 m_startPosition;

    private float m_jumpDelaySeconds;

    private AnimSprite m_waterDrops;
}
