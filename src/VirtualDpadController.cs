/*
 * Turns keyboard, joystick and touch input into press, release and vertical swipe calls on the
 * inherited m_listener, and records held keys in the inherited m_activeKeys array. IncomingEvent
 * sorts touches by screen zone: the left half starts a floating pad, whose horizontal offset
 * presses left or right and whose large early vertical offset becomes a swipe; other zones press
 * fire, soda, gum or jump. Update draws the pad from the state IncomingEvent leaves, sets HUD
 * button visibility each frame, and turns the m_shoot flag into a single fire press or release.
 * Start creates the pad sprites and gets the HUD layer that Update uses.
 */
using UnityEngine;

public class VirtualDpadController : DPadController
{
	/// <summary>
	/// Values serve as indices into m_activeKeys and as the ids passed to IsKeyVisible; the
	/// listener is called with the matching DPadKey values instead.
	/// </summary>
	public enum Keys
	{
		KEY_LEFT	= 0,
		KEY_RIGHT	= 1,
		KEY_JUMP	= 2,
		KEY_FIRE	= 3,
		KEY_BUBBLE	= 4,
		KEY_SODA	= 5,
		KEY_PAUSE	= 6,
	};

	/// <summary>
	/// Dead zone for the pad: the horizontal offset must reach this, plus half the vertical offset
	/// while a swipe is still possible, to press left or right.
	/// </summary>
	private	float		m_fCenterRange	= 8;
	/// <summary>
	/// Largest horizontal offset kept, so the ball sprite moves at most 100 units from the pad
	/// centre.
	/// </summary>
	private	float		m_fPadRange		= 100f;
	/// <summary>
	/// Vertical offset beyond which a possible swipe becomes a swipe.
	/// </summary>
	private	float		m_fSwipeRange	= 50;

	/// <summary>
	/// Touch index owning the pad, or -1 for none.
	/// </summary>
	private	int			m_nPadFinger	= -1;
	/// <summary>
	/// Touch index of the last right-side press, or -1 for none.
	/// </summary>
	private	int			m_nJumpFinger	= -1;

	private	bool		m_bPadActive;
	private	Vector2		m_oPadStartPos;
	private	bool		m_bSwipeActive;
	/// <summary>
	/// True from the pad's first touch until left or right is first pressed; once cleared, that
	/// touch can no longer swipe.
	/// </summary>
	private	bool		m_bPossibleSwipe;
	private	float		m_fCurrentPadXDiff;
	private	bool		m_shoot = false;

	private	UIDisplayObject		m_oPadCenterSprite;
	private	UIDisplayObject		m_oPadBallSprite;

	private HudLayer			m_oHudLayer;
	
	/// <summary>
	/// Both sprites start hidden and are parented to the HUD layer; Update shows them only while
	/// the pad is active.
	/// </summary>
	protected override void Start()
	{
		m_bPadActive = false;
		base.Start();
		m_oHudLayer = HudLayer.GetHudLayer();

		m_oPadBallSprite = UIDisplayObject.Create("DPadBall", 0, 0, GfxManager.ZPOS_HUD, "dpad/Android_Joystick_Button_01", string.Empty);

		m_oPadBallSprite.SetUIVisible(false);
		m_oPadBallSprite.transform.parent = m_oHudLayer.gameObject.transform;
		
		m_oPadCenterSprite = UIDisplayObject.Create("DPadCenter", 0, 0, GfxManager.ZPOS_HUD, "dpad/Android_Joystick_BG_01", string.Empty);
		
		m_oPadCenterSprite.SetUIVisible(false);
		m_oPadCenterSprite.transform.parent = m_oHudLayer.gameObject.transform;
		
		m_oHudLayer.SetPauseButtonVisible(true);
	}
	
	protected override void Update()
	{
		base.Update();
		// Joystick button 0 presses and releases jump directly, outside the touch logic.
		if (Input.GetKeyUp("joystick button 0"))
		{
			m_listener.OnPadRelease(DPadKey.KEY_JUMP);
			m_activeKeys[(int)Keys.KEY_JUMP] = false;
		}
		if (Input.GetKeyDown("joystick button 0"))
		{
			m_listener.OnPadPress(DPadKey.KEY_JUMP);
			m_activeKeys[(int)Keys.KEY_JUMP] = true;
		}
		// The fire button sets the shoot flag, as a touch on the fire zone does; the shoot-flag
		// block below presses and releases fire.
		if (Input.GetKeyUp("joystick button 3"))
		{
			m_shoot = false;
		}
		if (Input.GetKeyDown("joystick button 3"))
		{
			m_shoot = true;
		}

		// Arrow keys press left and right directly, without the pad's dead zone.
		if (Input.GetKeyUp("left"))
		{
			m_listener.OnPadRelease(DPadKey.KEY_LEFT);
			m_activeKeys[(int)Keys.KEY_LEFT] = false;
		}
		if (Input.GetKeyDown("left"))
		{
			m_listener.OnPadPress(DPadKey.KEY_LEFT);
			m_activeKeys[(int)Keys.KEY_LEFT] = true;
		}
		if (Input.GetKeyUp("right"))
		{
			m_listener.OnPadRelease(DPadKey.KEY_RIGHT);
			m_activeKeys[(int)Keys.KEY_RIGHT] = false;
		}
		if (Input.GetKeyDown("right"))
		{
			m_listener.OnPadPress(DPadKey.KEY_RIGHT);
			m_activeKeys[(int)Keys.KEY_RIGHT] = true;
		}

		// Up sends a swipe of +20 and down one of -20; releasing either ends the swipe.
		if (Input.GetKeyUp("up"))
		{
			m_listener.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
		}
		if (Input.GetKeyDown("up"))
		{
			m_listener.Swipe(SwipeDirection.SWIPE_VERTICALLY, 20);
		}

		if (Input.GetKeyUp("down"))
		{
			m_listener.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
		}
		if (Input.GetKeyDown("down"))
		{
			m_listener.Swipe(SwipeDirection.SWIPE_VERTICALLY, -20);
		}


		// X is scaled to screen space and Y is negated, and each sprite is centred by subtracting
		// half its size. The ball moves only in X: with start x 200 and offset 100, it sits at the
		// scaled 200, minus half its width, plus 100.
		if (m_bPadActive)
		{
			int nScreenX = UserInterface.GetScaledXPos((int)m_oPadStartPos.x);
			m_oPadCenterSprite.SetPosition(nScreenX - m_oPadCenterSprite.m_nWidth/2, (int)(-(m_oPadStartPos.y - m_oPadCenterSprite.m_nHeight/2)));
			m_oPadCenterSprite.SetUIVisible(true);

			// Adjust X
			m_oPadBallSprite.SetPosition(nScreenX - m_oPadBallSprite.m_nWidth/2 + (int)m_fCurrentPadXDiff, (int)(-(m_oPadStartPos.y - m_oPadBallSprite.m_nHeight/2)));
			m_oPadBallSprite.SetUIVisible(true);

		}
		else
		{
			m_oPadCenterSprite.SetUIVisible(false);
			m_oPadBallSprite.SetUIVisible(false);
		}

		// Set Fire
		if (Game.GetGame().GetGameProgress().IsPunk())
		{
			m_oHudLayer.SetFireButtonVisible(true);
		}
		else
		{
			m_oHudLayer.SetFireButtonVisible(false);
		}

		if (Game.GetGame().IsKeyVisible((int)Keys.KEY_SODA))
		{
			m_oHudLayer.SetSodaButtonVisible(true);
		}
		else
		{
			m_oHudLayer.SetSodaButtonVisible(false);
		}

		if (Game.GetGame().IsKeyVisible((int)Keys.KEY_BUBBLE))
		{
			m_oHudLayer.SetGumButtonVisible(true);
		}
		else
		{
			m_oHudLayer.SetGumButtonVisible(false);
		}

		// Sends one fire press when m_shoot turns true and one release when it turns false; the
		// m_activeKeys check stops repeats on later frames.
		if (m_shoot)
		{
			if (!m_activeKeys[(int)Keys.KEY_FIRE])
			{
				m_listener.OnPadPress(DPadKey.KEY_FIRE);
				m_activeKeys[(int)Keys.KEY_FIRE] = true;
			}
		}
		else
		{
			if (m_activeKeys[(int)Keys.KEY_FIRE])
			{
				m_listener.OnPadRelease(DPadKey.KEY_FIRE);
				m_activeKeys[(int)Keys.KEY_FIRE] = false;
			}
		}
	}

	public override void IncomingEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex)
	{
		base.IncomingEvent(touchEvent, position, lastPosition, nTouchIndex);

		if (touchEvent == TouchEvent.TOUCH_EVENT_BEGIN)
		{
			// The pause zone lies inside the left half and is checked first, so a touch there
			// starts no pad; only its release is handled.
			if (IsValidPausePosition(position))
			{
				// No Action
			}
			else if (IsValidDPadPosition(position))
			{
				// A second finger in the left half is ignored while the pad is held.
				if (m_bPadActive == false)
				{
					m_bPadActive = true;
					m_oPadStartPos = position;
					m_nPadFinger = nTouchIndex;
					m_fCurrentPadXDiff = 0;
					m_bPossibleSwipe = true;
				}
			}
			else
			{
				// Zones are tried in the order fire, soda, gum, and each counts only while its
				// button is shown; any other right-side touch presses jump.
				if (Game.GetGame().GetGameProgress().IsPunk() && IsValidFirePosition(position))
				{
					m_shoot = true;
				}
				else if (Game.GetGame().IsKeyVisible((int)Keys.KEY_SODA) && IsValidSodaExtraPosition(position))
				{
					m_listener.OnPadPress(DPadKey.KEY_SODA);
					m_activeKeys[(int)Keys.KEY_SODA] = true;
				}
				else if (Game.GetGame().IsKeyVisible((int)Keys.KEY_BUBBLE) && IsValidGumExtraPosition(position))
				{
					m_listener.OnPadPress(DPadKey.KEY_BUBBLE);
					m_activeKeys[(int)Keys.KEY_BUBBLE] = true;
				}
				else
				{
					m_listener.OnPadPress(DPadKey.KEY_JUMP);
					m_activeKeys[(int)Keys.KEY_JUMP] = true;
				}
				// Every right-half press is tied to this finger, so its release ends jump, fire, soda
				// or gum, whichever it started.
				m_nJumpFinger = nTouchIndex;
			}
		}
		else if (touchEvent == TouchEvent.TOUCH_EVENT_MOVE)
		{
			// Only the pad finger drives the pad, and only until a swipe has begun.
			if (m_bPadActive && nTouchIndex == m_nPadFinger && m_bSwipeActive == false)
			{
				float fDiffX = position.x - m_oPadStartPos.x;
				float fDiffY = position.y - m_oPadStartPos.y;
				if (fDiffX > m_fPadRange)
				{
					fDiffX = m_fPadRange;
				}
				else if (fDiffX < -m_fPadRange)
				{
					fDiffX = -m_fPadRange;
				}

				// UI:

				m_fCurrentPadXDiff = fDiffX;

				// Input
				float fRange = m_fCenterRange;
				// Example: with fDiffY 40 the range is 8 + 20 = 28, so an fDiffX of 20 still
				// presses nothing.
				if (m_bPossibleSwipe)
				{
					// We are not sure what kind of swipe this "could" be, but normally the user would swipe up,
					// and this would change the diffY a lot
					fRange += Mathf.Abs(fDiffY/2);
				}

				// Crossing the threshold releases the opposite side before pressing this one, so
				// left and right are never held together.
				if (fDiffX >= fRange)
				{
					if (m_activeKeys[(int)Keys.KEY_LEFT])
					{
						m_listener.OnPadRelease(DPadKey.KEY_LEFT);
						m_activeKeys[(int)Keys.KEY_LEFT] = false;
					}
					if (m_activeKeys[(int)Keys.KEY_RIGHT] == false)
					{
						m_listener.OnPadPress(DPadKey.KEY_RIGHT);
						m_activeKeys[(int)Keys.KEY_RIGHT] = true;
					}
					m_bPossibleSwipe = false;
				}
				else if (fDiffX <= -fRange)
				{
					if (m_activeKeys[(int)Keys.KEY_RIGHT])
					{
						m_listener.OnPadRelease(DPadKey.KEY_RIGHT);
						m_activeKeys[(int)Keys.KEY_RIGHT] = false;
					}
					if (m_activeKeys[(int)Keys.KEY_LEFT] == false)
					{
						m_listener.OnPadPress(DPadKey.KEY_LEFT);
						m_activeKeys[(int)Keys.KEY_LEFT] = true;
					}
					m_bPossibleSwipe = false;
				}
				else
				{
					// Back inside the dead zone, both sides are released.
					if (m_activeKeys[(int)Keys.KEY_LEFT])
					{
						m_listener.OnPadRelease(DPadKey.KEY_LEFT);
						m_activeKeys[(int)Keys.KEY_LEFT] = false;
					}
					if (m_activeKeys[(int)Keys.KEY_RIGHT])
					{
						m_listener.OnPadRelease(DPadKey.KEY_RIGHT);
						m_activeKeys[(int)Keys.KEY_RIGHT] = false;
					}

					if (m_bPossibleSwipe)
					{
						// Are we swiping?
						bool bSwipe = false;
						// Example: with fDiffY -60 the range is 8 + 30 = 38, so the swipe fires if
						// fDiffX stays between -38 and 38.
						if (fDiffY < -m_fSwipeRange || fDiffY > m_fSwipeRange)
						{
							bSwipe = true;
						}
						if (bSwipe && !m_bSwipeActive)
						{
							m_bSwipeActive = true;
							// The swipe amount is this move's step in Y, not the total offset from
							// the start.
							float fSwipeDiffY = position.y - lastPosition.y;
							m_listener.Swipe(SwipeDirection.SWIPE_VERTICALLY, (int)(-fSwipeDiffY));
							// We no longer need the D-Pad. Disable it.
							m_bPadActive = false;
						}
					}
				}
			}
		}
		else if (touchEvent == TouchEvent.TOUCH_EVENT_RELEASE)
		{
			// Pause is released only when no pad or swipe is in progress.
			if (m_bPadActive == false && m_bSwipeActive == false && IsValidPausePosition(position))
			{
				m_listener.OnPadRelease(DPadKey.KEY_PAUSE);
				m_activeKeys[(int)Keys.KEY_PAUSE] = false;
			}
			// Releasing the pad finger lets go of any held direction and ends a running swipe.
			if (nTouchIndex == m_nPadFinger)
			{
				m_bPadActive = false;
				if (m_activeKeys[(int)Keys.KEY_LEFT])
				{
					m_listener.OnPadRelease(DPadKey.KEY_LEFT);
					m_activeKeys[(int)Keys.KEY_LEFT] = false;
				}
				if (m_activeKeys[(int)Keys.KEY_RIGHT])
				{
					m_listener.OnPadRelease(DPadKey.KEY_RIGHT);
					m_activeKeys[(int)Keys.KEY_RIGHT] = false;
				}

				if (m_bSwipeActive)
				{
					m_bSwipeActive = false;
					m_listener.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
				}

				m_nPadFinger = -1;
			}

			if (nTouchIndex == m_nJumpFinger)
			{
				if (m_activeKeys[(int)Keys.KEY_JUMP])
				{
					m_listener.OnPadRelease(DPadKey.KEY_JUMP);
					m_activeKeys[(int)Keys.KEY_JUMP] = false;
				}
				if (m_activeKeys[(int)Keys.KEY_SODA])
				{
					m_listener.OnPadRelease(DPadKey.KEY_SODA);
					m_activeKeys[(int)Keys.KEY_SODA] = false;
				}
				if (m_activeKeys[(int)Keys.KEY_BUBBLE])
				{
					m_listener.OnPadRelease(DPadKey.KEY_BUBBLE);
					m_activeKeys[(int)Keys.KEY_BUBBLE] = false;
				}
				// Cleared even before Update has turned it into a press, so a quick tap leaves
				// no fire held.
				m_shoot = false;
				m_nJumpFinger = -1;
			}
		}
	}

	/// <summary>
	/// Screen zones are fixed coordinate bounds on the touch position.
	/// </summary>
	private bool IsValidDPadPosition(Vector2 oPosition)
	{
		// Needs to be in left half of screen
		if (oPosition.x < 512f)
		{
			return true;
		}
		return false;
	}

	private bool IsValidJumpPosition(Vector2 oPosition)
	{
		return !IsValidDPadPosition(oPosition);
	}

	private bool IsValidFirePosition(Vector2 oPosition)
	{
		// Fire zone: x at least 768 and y at least 576.
		if (oPosition.x >= 768f && oPosition.y >= 576f)
		{
			return true;
		}
		return false;
	}

	private bool IsValidSodaExtraPosition(Vector2 oPosition)
	{
		// Soda zone: x from 768 to 896 and y at most 192; at x 896 it overlaps gum, and soda wins
		// because it is tested first.
		if (oPosition.x >= 768f && oPosition.x <= 896f && oPosition.y <= 192f)
		{
			return true;
		}
		return false;
	}

	private bool IsValidGumExtraPosition(Vector2 oPosition)
	{
		// Gum zone: x at least 896 and y at most 192.
		if (oPosition.x >= 896f && oPosition.y <= 192f)
		{
			return true;
		}
		return false;
	}
	
	private bool IsValidPausePosition(Vector2 oPosition)
	{
		// Pause zone: x at most 128 and y at most 96.
		if (oPosition.x <= 128f && oPosition.y <= 96f)
		{
			return true;
		}
		return false;
	}
}
