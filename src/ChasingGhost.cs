/*
 * Defines a ghost that idles at its spawn, chases the hero when she comes near and goes home when
 * she gets away or the ghost strays too far. Each update first runs a state machine on squared
 * distances, which avoids square roots. It then moves toward the target (the hero, or home while
 * returning) in CHASE and GO_HOME, and turns to face that target. The chase sound is rate-limited.
 */
using System;
using UnityEngine;

public class ChasingGhost : Ghost
{
	enum ChasingGhostState
	{
		GHOST_IDLE = 0,
		GHOST_CHASE,
		GHOST_GO_HOME,
		GHOST_WAIT
	};
	
	ChasingGhostState m_ghostState;
	
	/// <summary>
	/// The 360 trigger and the 440 stop distance form a band; a hero between them keeps the current
	/// state, so the ghost does not flicker between chasing and returning.
	/// </summary>
	static float s_followTriggerDistanceSquared = 360.0f*360.0f;	// Distance to catch up with giana's position
	static float s_stopFollowDistanceSquared = 440.0f* 440.0f;		// Distance to stop chasing giana and go home (pos at tmx)
	static float s_activeRadiusSquared = 1600.0f * 1600.0f;		// Max. distance from home positon to chase giana
	static float s_lookRadiusSquared = 468.0f * 468.0f;				// Distance to start look animation
	
	/// <summary>
	/// Per-axis speeds in px/s; vertical movement is a quarter of horizontal for the same direction
	/// component.
	/// </summary>
	static Vector2 s_ghostSpeed = new Vector2(240.0f, 60.0f);

	Vector2 m_homePosition;
	Vector2 m_targetPosition;
	Vector2 m_directionVector;
	
	bool m_looking;
	bool m_turnAnimation;
	
	long m_ghostSoundTimer;
	
	Giana m_giana;

	public ChasingGhost()
	{
	}

	protected override void Start()
	{
		base.Start();
		StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "left" : "right");
		// Home is captured after base.Start, from the position set by Parse.
		m_homePosition = m_position;
		
		m_giana = Game.GetGame ().GetCurrentLevel().m_giana;
	}

	public override void Parse(XMLNode node) 
	{
		base.Parse(node);
	}
	
	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
		
		// Inactive ghosts neither change state nor move.
		if ((!(m_state & CharacterState.STATE_INACTIVE).Equals(CharacterState.STATE_INACTIVE)))
		{
			// Get distance to giana
			Vector2 gianaPos = m_giana.GetPosition();
			float distanceSquared = (m_position.x - gianaPos.x) * (m_position.x - gianaPos.x) + 
				(m_position.y - gianaPos.y) * (m_position.y - gianaPos.y);
			
			// States: IDLE waits at home, CHASE follows, WAIT holds still at the edge of its area,
			// GO_HOME returns.
			switch (m_ghostState)
			{
			case ChasingGhostState.GHOST_IDLE:
				if (distanceSquared < s_followTriggerDistanceSquared)
				{
					PlayGhostSound ();
					m_ghostState = ChasingGhostState.GHOST_CHASE;
					m_looking = false;
				}
				else if (!m_looking & (distanceSquared < s_lookRadiusSquared))
				{
					m_looking = true;
				}
				break;
				
			case ChasingGhostState.GHOST_CHASE:
				m_looking = false;
				
				// Check if the ghost still runs in the chasing area
				float homeDistanceSquared = (m_position.x - m_homePosition.x) * (m_position.x - m_homePosition.x) + 
					(m_position.y - m_homePosition.y) * (m_position.y - m_homePosition.y);
				
				// Ghost too far from home to keep chasing
				if (homeDistanceSquared > s_activeRadiusSquared)
				{
					// ... but close enough to not go home
					if (distanceSquared < s_stopFollowDistanceSquared)
					{
						// Past the 1600 radius from home, the ghost holds position while the hero
						// is still within 440.
						m_ghostState = ChasingGhostState.GHOST_WAIT;
					}
					else
					{
						m_ghostState = ChasingGhostState.GHOST_GO_HOME;
					}
				}
				// Giana too far away to chase
				else if (distanceSquared > s_stopFollowDistanceSquared)
				{
						// Hero beyond 440 ends the chase even inside the home radius.
						m_ghostState = ChasingGhostState.GHOST_GO_HOME;
				}
				break;
				
			case ChasingGhostState.GHOST_WAIT:
				// WAIT leads only to GO_HOME; the ghost chases again only after starting home and
				// seeing the hero come within 360.
				if (distanceSquared > s_stopFollowDistanceSquared)
				{
					m_ghostState = ChasingGhostState.GHOST_GO_HOME;
				}
				break;
				
			case ChasingGhostState.GHOST_GO_HOME:
				if (distanceSquared < s_followTriggerDistanceSquared)
				{
					m_looking = false;
					m_ghostState = ChasingGhostState.GHOST_CHASE;
					PlayGhostSound();
				}
				else
				{
					// Reset enemy to initial position when it reaches home
					float distanceToHomeSquared = (m_position.x - m_homePosition.x) * (m_position.x - m_homePosition.x) + 
						(m_position.y - m_homePosition.y) * (m_position.y - m_homePosition.y);
					
					// 50 is a squared distance, so within about 7.07 pixels the ghost snaps
					// exactly home and idles.
					if (distanceToHomeSquared < 50.0f)
					{
						m_position = m_homePosition;
						m_ghostState = ChasingGhostState.GHOST_IDLE;
					}
				}
				break;
			}
			
			// Chase or go home
			m_targetPosition = m_ghostState == ChasingGhostState.GHOST_GO_HOME ? m_homePosition : m_giana.GetPosition();
			// In IDLE and WAIT the target is still the hero, so the facing tracks her though the
			// ghost does not move.
			if (m_ghostState == ChasingGhostState.GHOST_CHASE || m_ghostState == ChasingGhostState.GHOST_GO_HOME)
			{
				
				m_directionVector = m_targetPosition - m_position;
				// Normalizes to unit length. Example: a target 300 right and 400 down gives length
				// 500 and direction (0.6, 0.8).
				m_directionVector /= Mathf.Sqrt((m_targetPosition.x - m_position.x) * (m_targetPosition.x - m_position.x) + 
				                                (m_targetPosition.y - m_position.y) * (m_targetPosition.y - m_position.y));
				
				// Continuing the example with delta 20 ms: x moves 0.6*240*0.02 = 2.88 and y moves
				// 0.8*60*0.02 = 0.96.
				m_position.x += m_directionVector.x * s_ghostSpeed.x * delta * 0.001f;
				m_position.y += m_directionVector.y * s_ghostSpeed.y * delta * 0.001f;
			}
			
			// The ghost faces left when the target is left of it.
			UpdateAnimation(m_targetPosition.x < m_position.x, false);
		}
	}
	
	private void UpdateAnimation(bool shouldLookLeft, bool shouldDisplayLookAnimation)
	{
		// Flips only on a mismatch, through the inherited ChangeDirection, so facing changes once
		// per crossing.
		if ( (shouldLookLeft && m_direction == CharacterDirection.DIR_RIGHT) || (!shouldLookLeft && m_direction == CharacterDirection.DIR_LEFT))
		{
			ChangeDirection();
		}
	}
	
	void PlayGhostSound()
	{
		// At most one sound per 2000 units of Util.GetSystemTime; the timer starts at 0, so the
		// first call plays once system time exceeds 2000.
		if ((Util.GetSystemTime () - m_ghostSoundTimer) > 2000)
		{
			Managers.AudioPlayer.PlaySound("ghost_sound");
			m_ghostSoundTimer = Util.GetSystemTime ();
		}
	}
};
