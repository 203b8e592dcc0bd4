/*
 * Defines an enemy that bounces straight up and down from its spawn point and never moves
 * sideways. Its state cycles DOWN → DOWN_END → UP_START → UP → DOWN. UpdateTimed moves it during
 * UP and DOWN. AnimationEnd advances the two ground phases once their "end_down" and "start_up"
 * animations finish.
 */
using System;
using UnityEngine;

public class BouncingBall : Enemy
{
	private const int BOUNCINGBALL_STATE_UP = 0;
	private const int BOUNCINGBALL_STATE_DOWN = 1;
	private const int BOUNCINGBALL_STATE_DOWN_END = 2;
	private const int BOUNCINGBALL_STATE_UP_START = 3;
	
	/// <summary>
	/// Apex height in level pixels above m_startPosition, twice the XML "jumpheight" property.
	/// </summary>
	private float m_jumpHeight;
	private int m_jumpDelay;
	private int m_bouncingBallState;
	private float m_verticalVelocity;
	private Vector2 m_startPosition;
	/// <summary>
	/// Peak vertical speed in pixels per second, scaled down near the apex by m_velocityRate.
	/// </summary>
	private float m_startVerticalVelocity = 600.0f;
	private float m_velocityRate = 1.0f;

	public BouncingBall()
	{
	}

	protected override void Start()
	{
		base.Start();
		
		m_verticalVelocity = m_startVerticalVelocity;
		m_startPosition = m_position;
		// Zero horizontal velocity keeps the ball in its spawn column.
		m_maxHorizontalVelocity = 0.0f;
		// Starting in DOWN at the spawn point means the first active update moves it below the
		// start and lands it at once, so the cycle opens with the landing animation.
		m_bouncingBallState = BOUNCINGBALL_STATE_DOWN;
		
		StartAnimation("move");
	}

	public override void Parse(XMLNode node)
	{
		base.Parse(node);
		
		string jumpHeight = ParseXmlProperty(node, "jumpheight");
		// The invariant culture makes "1.5" parse the same under any locale.
		m_jumpHeight = System.Convert.ToSingle(jumpHeight, System.Globalization.CultureInfo.InvariantCulture) * 2.0f;
		Debug.Log("Jumpheight: " + m_jumpHeight);
	}

	protected override void UpdateTimed(int delta)
	{
		CheckActivation();
		
		if (m_active)
		{
			_UpdatePosition();
			
			switch (m_bouncingBallState)
			{
			case BOUNCINGBALL_STATE_UP:
			case BOUNCINGBALL_STATE_DOWN:
				// slow down near the top of the jump
				m_velocityRate = 1.0f - (m_startPosition.y - m_position.y) / m_jumpHeight;
				m_velocityRate *= 2.0f;
				m_velocityRate = Mathf.Max(0.05f, m_velocityRate);
				m_velocityRate = Mathf.Min(1.0f, m_velocityRate);
				m_verticalVelocity = m_startVerticalVelocity * m_velocityRate;
				
				if (m_bouncingBallState == BOUNCINGBALL_STATE_UP)
				{
					// delta is milliseconds, so *0.001 turns px/s into pixels for this frame;
					// level y grows downward, so rising subtracts.
					m_position.y -= m_verticalVelocity * delta * 0.001f;
					
					if (m_startPosition.y - m_position.y > m_jumpHeight)
					{
						Debug.Log("UP -> DOWN " + (m_startPosition.y - m_position.y));
						// Clamps an overshoot to exactly the apex before turning around.
						m_position.y = m_startPosition.y - m_jumpHeight;
						m_bouncingBallState = BOUNCINGBALL_STATE_DOWN;
					}
				}
				else if (m_bouncingBallState == BOUNCINGBALL_STATE_DOWN)
				{
					m_position.y += m_verticalVelocity * delta * 0.001f;
					
					// Landing means passing below the spawn height. The landing sound plays only
					// when the ball is visible, and the position snaps back to the spawn point.
					if (m_startPosition.y - m_position.y < 0.0f)
					{
						if (m_level.IsSpriteOnScreen(gameObject))
						{
							Managers.AudioPlayer.PlaySound("ball_jump");
						}
						
						m_bouncingBallState = BOUNCINGBALL_STATE_DOWN_END;
						StartAnimation("end_down");
						m_position = m_startPosition;
					}
				}
				break;
				
			// Ground phases do nothing per frame and wait for AnimationEnd.
			case BOUNCINGBALL_STATE_UP_START:
				break;
				
			default:
				break;
			}
		}
	}

	public override void AnimationEnd()
	{
		switch (m_bouncingBallState)
		{
		case BOUNCINGBALL_STATE_DOWN_END:
			StartAnimation("start_up");
			m_bouncingBallState = BOUNCINGBALL_STATE_UP_START;
			break;
			
		case BOUNCINGBALL_STATE_UP_START:
			StartAnimation("move");
			m_bouncingBallState = BOUNCINGBALL_STATE_UP;
			break;
		}
	}

	/// <summary>
	/// Empty override: soda jets do not push this enemy.
	/// </summary>
	public override void OnSodaCollision(ref Vector2 pushVector)
	{
	}
};
